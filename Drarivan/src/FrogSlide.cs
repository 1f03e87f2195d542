/*
 * Offers a slide that characters can start when they stand near its single entry point, with at
 * most maxUseCount uses at a time. IsUsable makes a per-use copy of the serialized route sets and
 * converts their points with TransformPoint. It then takes a free slot and counts the use, and
 * Finish and SetNotUsingIndex give the count and the slot back. TrySetSemaphore is a separate flag
 * that one caller can hold and that is freed two seconds after a release request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FrogSlide : DecopartsManager
{
	[System.Serializable]
	public class Route : System.ICloneable
	{
		public Vector3 p;

		public bool front;

		public MoveType moveType;

		public float slideSpeed;

		public float runningSpeed = 1f;

		public bool end;

		public bool reversePoint;

		public bool reverseSuccess;

		public bool reverseLR;

		public float charaRotate;

		public object Clone()
		{
			// Route holds only value-type fields, so MemberwiseClone yields a fully independent
			// copy of each point.
			return MemberwiseClone();
		}
	}

	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public Route[] routes;

		public Route[] slide;

		public Route[] jumpPath1;

		public Route[] jumpPath2;

		public Route[] reverse;

		public Route[] reverse2;

		public int index;

		public float offsetZ;

		private static Route[] RoutesClone(Route[] routes)
		{
			// Reading Length throws NullReferenceException on a null array, so all six arrays in
			// param must be assigned.
			Route[] clones = new Route[routes.Length];
			for (int i = 0; i < clones.Length; i++)
			{
				clones[i] = (Route)routes[i].Clone();
			}
			return clones;
		}

		public object Clone()
		{
			RoutineParam clone = (RoutineParam)MemberwiseClone();
			// Each array is rebuilt with copied elements so that converting the clone's points in
			// IsUsable never changes the serialized param.
			clone.routes = RoutesClone(routes);
			clone.slide = RoutesClone(slide);
			clone.jumpPath1 = RoutesClone(jumpPath1);
			clone.jumpPath2 = RoutesClone(jumpPath2);
			clone.reverse = RoutesClone(reverse);
			clone.reverse2 = RoutesClone(reverse2);
			return clone;
		}
	}

	public enum MoveType
	{
		Running,
		Walk,
		Jump,
		Slide,
		Tumble,
		WaitMove,
		LawJump
	}

	public float jumpSpeed = 7.2f;

	public float slideSpeed = 4.2f;

	public float endParsent = 30f;

	public float waitTimeOnTop = 0.5f;

	public float reverseParsent = 100f;

	public float slideParsent = 85f;

	public float jumpPath1Parsent = 2.5f;

	public float jumpPath2Parsent = 2.5f;

	private bool busy;

	private int useCount;

	public Vector3 entryPoint;

	public Vector3 sitdownOffset;

	public float sitdownTime;

	public Vector3 tumbleOffset;

	public float tumbleTime;

	public int maxUseCount;

	private List<bool> isUsingIndex = new List<bool>();

	public Vector3 baseOffset = new Vector3(-0.2f, -0.1f, 0.012f);

	public Vector3 baseOffset2 = new Vector3(0.2f, 0.1f, 0f);

	[SerializeField]
	public RoutineParam param;

	private bool semaphore;

	public override Vector3[] GetEntryPoints()
	{
		return new Vector3[1] { RevisionTurn(entryPoint) };
	}

	public override bool IsBusy()
	{
		// With maxUseCount 2 and two uses running this is true, and a maxUseCount of 0 keeps the
		// slide busy at all times. The other busy queries in this class all defer here.
		return useCount >= maxUseCount;
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		semaphore = false;
	}

	public void Finish()
	{
		useCount--;
		busy = false;
	}

	public void SetResetIsUsingIndex()
	{
		isUsingIndex.Clear();
	}

	public void SetNotUsingIndex(int index)
	{
		if (index < isUsingIndex.Count)
		{
			isUsingIndex[index] = false;
		}
	}

	private void _NormalizeRoutes(Route[] routes)
	{
		for (int i = 0; i < routes.Length; i++)
		{
			routes[i].p = TransformPoint(routes[i].p);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsBusy())
		{
			return null;
		}
		// Both positions are local to the same parent, so the difference is the character's offset
		// from the slide, compared with the turned entry point.
		Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;
		Vector3 entryPos = RevisionTurn(entryPoint);
		if ((entryPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		// Working on a copy keeps param in its authored coordinates, so its points are never
		// converted more than once across uses.
		RoutineParam routineParam = (RoutineParam)param.Clone();
		_NormalizeRoutes(routineParam.routes);
		_NormalizeRoutes(routineParam.slide);
		_NormalizeRoutes(routineParam.jumpPath1);
		_NormalizeRoutes(routineParam.jumpPath2);
		_NormalizeRoutes(routineParam.reverse);
		_NormalizeRoutes(routineParam.reverse2);
		useCount++;
		// Reuses the lowest freed slot before growing the list: [true,false,true] yields slot 1,
		// while [true,true] appends and yields slot 2.
		int slot = -1;
		int i = 0;
		for (int count = isUsingIndex.Count; i < count; i++)
		{
			if (!isUsingIndex[i])
			{
				isUsingIndex[i] = true;
				slot = i;
				break;
			}
		}
		if (slot < 0)
		{
			isUsingIndex.Add(true);
			slot = isUsingIndex.Count - 1;
		}
		routineParam.index = slot;
		return CreateParam(CharacterState.Decoparts_FrogSlide, routineParam);
	}

	public bool TrySetSemaphore(bool flag = true)
	{
		if (!flag)
		{
			// A release takes effect only after DelayReset's two-second wait but is reported as
			// successful at once, while an acquire fails whenever the flag is already held.
			StartCoroutine("DelayReset");
			return true;
		}
		if (!semaphore)
		{
			semaphore = true;
			return true;
		}
		return false;
	}

	private IEnumerator DelayReset()
	{
		yield return new WaitForSeconds(2f);
		semaphore = false;
	}
}
