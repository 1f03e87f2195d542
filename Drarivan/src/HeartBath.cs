/*
 * Runs a bath with several seats that share one entry point. IsUsable admits a nearby character
 * into the lowest free seat and reserves it in sits. It hands over seat-specific stair, sit and
 * exit points along with the ripple settings, and Finish frees the seat again. CreateHeartEffect
 * spawns effects next to the bath and tracks them. Update drops the ones whose animation has
 * ended, and moving or turning the object destroys all of them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HeartBath : DecopartsManager
{
	public class RoutineParam
	{
		public int index;
		public Vector3 entryPoint;
		public Vector3 stairPoint;
		public Vector3 sitPoint;
		public Vector3 exitPoint;
		public float sitTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public GameObject ripple;
		public Vector3 ripplePoint;
		public Vector3 ripplePoint1;
	}

	[SerializeField]
	private float m_ThresholdPointReachTime = 0.05f;
	[SerializeField]
	private Vector3 m_EntryPoint;
	[SerializeField]
	private Vector3 m_StairPoint;
	[SerializeField]
	private Vector3 m_StayPoint;
	[SerializeField]
	private Vector3[] sitPoints;
	[SerializeField]
	private float m_SitTime = 0.05f;


	/// <summary>
	/// Parallel to sitPoints and sized from it in Awake; true marks a taken seat.
	/// </summary>
	private bool[] sits;
	[SerializeField]
	private Vector3 m_ExitPoint;

	[SerializeField]
	private GameObject m_Ripple;

	[SerializeField]
	private Vector3 m_RipplePoint;

	[SerializeField]
	private Vector3 m_RipplePoint1;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_HeartBath;

	/// <summary>
	/// Per-seat z offsets for the stair and exit points; seats beyond its length get no offset.
	/// </summary>
	[SerializeField]
	private float[] offsetOfEachChara;

	[SerializeField]
	private GameObject m_HeartEffectPrefab;
	private List<GameObject> m_HeartEffectList = new List<GameObject>();


	// ? 到達判定地点
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	// 村やガーデンの中で位置を動かした際にコールされる
	protected override void OnChangePosition()
	{
		Clear();
	}

	// ヴィラやコテージで左右を反転された際にコールされる
	protected override void OnChangeTurn()
	{
		Clear();
	}

	// ? 使用中かどうか
	public override bool IsBusy()
	{
		for (int i = 0; i < sitPoints.Length; i++)
		{
			if (sits[i])
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// With no sit points this returns true, so IsUsable never admits anyone.
	/// </summary>
	public override bool IsAllBusy()
	{
		for (int i = 0; i < sitPoints.Length; i++)
		{
			if (!sits[i])
			{
				return false;
			}
		}

		return true;
	}

	// ? 指定した到達ポイントが使用中かどうか
	public override bool IsBusyByEntryPoint(int i)
	{
		// Ignores the index: the single entry point counts as busy only when every seat is taken.
		return IsAllBusy();
	}

	// ? アニメーション中かどうか
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	//アニメーション終了時に呼ぶ
	public void Finish(int n)
	{
		if (this.sits != null)
		{
			// Out-of-range indexes and a missing array are ignored.
			if (n >= 0 && this.sits.Length > n)
			{
				this.sits[n] = false;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		sits = new bool[sitPoints.Length];
	}

	Vector3 AdjustPos(Vector3 pos, int index)
	{
		float offset = 0f;
		if (index < offsetOfEachChara.Length)
		{
			offset = offsetOfEachChara.ElementAtOrDefault(index);
		}

		// Example: a stair point with z 1.0 and offsets [0, 0.1] gives seat 1 a z of 1.1.
		pos.z = pos.z + offset;
		return pos;
	}

	//利用開始判定
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy()) // 満席なので使用しない
		{
			return null;
		}

		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		
		for (int i = 0; i < sitPoints.Length; ++i)
		{
			if (sits[i]) continue;

			// The distance check does not depend on the seat, so a far character gets null at
			// once.
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) return null;

			this.sits[i] = true;
			
			RoutineParam routineParam = new RoutineParam();

			Vector3 stair = AdjustPos(m_StairPoint, i);
			Vector3 exit = AdjustPos(m_ExitPoint, i);

			routineParam.index = i;
			routineParam.entryPoint = entryPoint;
			routineParam.stairPoint = RevisionTurn(stair);
			routineParam.sitPoint = RevisionTurn(sitPoints[i]);
			routineParam.exitPoint = RevisionTurn(exit);
			routineParam.sitTime = m_SitTime;
			
			routineParam.ripple = m_Ripple;
			// The ripple points are passed without RevisionTurn, unlike the route points.
			routineParam.ripplePoint = m_RipplePoint;
			routineParam.ripplePoint1 = m_RipplePoint1;

			return CreateParam(changeState, routineParam);
		}

		return null;
	}

	public bool IsAnimating()
	{
		// A destroyed component compares equal to null in Unity; that case, like a missing
		// Animation, counts as animating.
		if (this == null)
			return true;

		var anim = GetComponent<Animation>();

		if (anim == null)
			return true;

		return anim.isPlaying;
	}

	public bool CreateHeartEffect(Vector3 pos)
	{
		if (m_HeartEffectPrefab == null)
			return false;

		var i = Instantiate(m_HeartEffectPrefab);
		if (i == null)
			return false;
		// Parented to this object's parent, so the effect sits beside the bath and pos is in the
		// parent's space.
		i.transform.parent = this.transform.parent;
		i.transform.localPosition = pos;
		m_HeartEffectList.Add(i);
		return true;
	}

	void Clear()
	{
		for (int i = 0; i < m_HeartEffectList.Count; i++)
		{
			if (m_HeartEffectList[i] != null)
			{
				Destroy(m_HeartEffectList[i]);
			}
		}
		m_HeartEffectList.Clear();
	}

	void UpdateEffect()
	{
		for (int i = 0; i < m_HeartEffectList.Count; i++)
		{
			if (m_HeartEffectList[i] != null)
			{
				var anim = m_HeartEffectList[i].GetComponent<Animation>();
				if (anim != null)
				{
					// Only effects with an Animation that has stopped are removed; null entries
					// and effects without an Animation stay until Clear.
					if (!anim.isPlaying)
					{
						Destroy(m_HeartEffectList[i]);
						m_HeartEffectList.RemoveAt(i);
						// Steps back after RemoveAt so that the element shifted into index i is
						// not skipped.
						i--;
					}
				}
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		UpdateEffect();
	}
}
