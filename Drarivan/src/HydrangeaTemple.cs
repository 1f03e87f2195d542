/*
 * Runs a temple decoration that characters enter along inspector-defined routes, using per-route
 * isEntry flags and an enteringCount like the tree and adding a run speed to each hand-out. While
 * any route is taken, Update starts a rain coroutine on a fixed interval, and each coroutine
 * spawns a rain line and a drop at one shared random point. Door objects switch between open and
 * closed by paired SetActive calls. The full Finish resets all routes and closes both doors.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HydrangeaTemple : DecopartsManager
{
	[SerializeField] private List<ActionRoute>	actionRoute = null;
	[SerializeField]
	private GameObject m_RainLine = null;
	[SerializeField]
	private List<Transform> m_RainLinePoints;
	[SerializeField]
	private GameObject m_RainDrop = null;
	[SerializeField]
	private List<Transform> m_RainDropPoints;
	public GameObject m_closeDoor;
	public GameObject m_openDoor;
	public GameObject m_closeDeckDoor;
	public GameObject m_openDeckDoor;

	[SerializeField] 
	private CharacterState	changeState = CharacterState.Decoparts_HydrangeaTemple;
	
	[SerializeField]
	private float m_RainDropInterval = 1.5f;
	[SerializeField]
	private float runSpeed = 0.7f;

	[Serializable]
	public class ActionRoute
	{
		public Vector3	entryPoint;
		public List<Vector3>	actionPoint;
		public Vector3	exitPoint;
	}

	public float	m_ActionTimeJumpStone = 1f;
	public	class	RoutineParam
	{
		public int	entryIndex;
		public Vector3	entryPoint;
		public List<Vector3>	actionPoint;
		public Vector3	exitPoint;
		public float runSpeed;
	}

	/// <summary>
	/// One flag per route, added in Awake; it must stay the same length as actionRoute.
	/// </summary>
	private List<bool>	isEntry = new List<bool>();
	
	public enum ActionType
	{
		IN_HOUSE = 0,
		IN_HOUSE_TO_DECK,
		DECK,
		END,
	}

	private int enteringCount; // 入るロジックがあるためAllBusyを計算するデコパーツ.

	/// <summary>
	/// Starts at 0, so the first busy frame starts a coroutine at once. For example, with an
	/// interval of 1.5 and busy from time 10, coroutines start at 10, 11.5 and 13, and each drop
	/// appears 1.5 seconds after its start.
	/// </summary>
	private float nextRainTime;

	public override Vector3[] GetEntryPoints()
	{
		List<Vector3>	temp = new List<Vector3>();
	
		foreach(ActionRoute candidate in actionRoute)
		{
			temp.Add(candidate.entryPoint);
		}
	
		return	RevisionTurn(temp.ToArray());
	}
	
	public	override bool IsBusy()
	{
		return enteringCount > 0;
	}

	public	override bool IsAllBusy()
	{
		return enteringCount >= actionRoute.Count;
	}

	//	エントリーポイントの番号から使用中かを返す
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return	isEntry[entryPointIndex];
	}

	//	黒雲がかかっているならPlayingAnimation扱いにしております
	public override bool IsPlayingAnimation()
	{
		// Depends on the count, not on route total; for example, with three routes, two entrants
		// already count as playing while IsAllBusy still needs three.
		return (enteringCount >= 2);
	}

	public void Finish()
	{
		enteringCount = 0;

		for (int index = 0; index < actionRoute.Count; ++index)
		{
			isEntry[index] = false;
		}

		// Closing both doors here returns the temple to its closed look; Finish(int) leaves the
		// doors as they are.
		CloseDoor();
		CloseDeckDoor();
	}
	
	public void Finish(int index)
	{
		enteringCount--;
		isEntry[index] = false;
	}

	protected override void Awake()
	{
		base.Awake();

		enteringCount = 0;

		for (int index = 0; index < actionRoute.Count; ++index)
		{
			isEntry.Add(false);
		}
	}

	protected override void Update()
	{
		base.Update();
		// The timer does not advance while idle, so when the temple becomes busy again the first
		// coroutine starts immediately if nextRainTime has already passed.
		if (!IsBusy())
		{
			return;
		}
		if (Time.time < nextRainTime)
		{
			return;
		}
		nextRainTime = Time.time + m_RainDropInterval;
		// One new coroutine starts every m_RainDropInterval while busy. Each one spawns a single line and drop
		// after m_RainDropInterval.
		StartCoroutine(CreateRainDrop());
	}

	protected override Param IsUsable(Character chara)
	{
		//	全部使用中なら返す
		if(IsAllBusy())
		{
			return	null;
		}

		//	キャラクタの相対位置取得
		Vector3 charaPoint = chara.transform.localPosition - this.transform.localPosition;

		for(int index = 0; index < actionRoute.Count; ++index)
		{
			//	使用中は飛ばす
			if (isEntry[index])
			{
				continue;	
			}

			// Entry points come from GetEntryPoints already turn-adjusted, unlike the action and
			// exit points flipped below.
			Vector3 entryPoint = GetEntryPoints()[index];
			List<Vector3> actionPoint = actionRoute[index].actionPoint;
			Vector3 exitPoint = actionRoute[index].exitPoint;

			// 距離判定
			// ユーザに使用されていなくても自分がスポーンした位置から離れすぎていたら無視
			if ((entryPoint - charaPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			//	!!	HugePoolと同様にここでisEntry[index]をtrueにしておこう。
			isEntry[index] = true;

			// プレイヤーが触られたら情報をRoutineParamに詰めて返す
			RoutineParam routineParam = new RoutineParam();
			
			// エントリーポイントを左右に応じて反転処理
			routineParam.entryIndex = index;
			routineParam.entryPoint = entryPoint;

			// 登りポイントを左右に応じて反転処理
			List<Vector3> actionPointRevision = new List<Vector3>();
			for(int i = 0; i < actionPoint.Count; i++)
			{
				actionPointRevision.Add(RevisionTurn(actionPoint[i]));
			}
			routineParam.actionPoint = actionPointRevision;

			// 出口を左右に応じて反転処理
			Vector3 exitPointRevision = RevisionTurn(exitPoint);
			routineParam.exitPoint = exitPointRevision;
			// Copied into each hand-out so the runner gets the inspector value as it was at claim
			// time.
			routineParam.runSpeed = runSpeed;
			// Raised together with the isEntry flag so the busy checks stay in agreement.
			enteringCount++;

			return	CreateParam(changeState, routineParam);
		}
		return	null;
	}

	public bool IsAnimating()
	{
		if (this == null)
		{
			return true;
		}

 		Animation me = GetComponent<Animation>();
		
		if (me == null)
		{
			return true;
		}

		return	me.isPlaying;
	}

	public void OpenDoor()
	{
		// Each pair is toggled together so that one object of the open and closed pair shows.
		m_closeDoor.SetActive(false);
		m_openDoor.SetActive(true);
	}

	public void CloseDoor()
	{
		m_closeDoor.SetActive(true);
		m_openDoor.SetActive(false);
	}

	public void OpenDeckDoor()
	{
		m_closeDeckDoor.SetActive(false);
		m_openDeckDoor.SetActive(true);
	}

	public void CloseDeckDoor()
	{
		m_closeDeckDoor.SetActive(true);
		m_openDeckDoor.SetActive(false);
	}
	public IEnumerator CreateRainDrop()
	{
		yield return new WaitForSeconds(m_RainDropInterval);

		// The index drawn from m_RainDropPoints also picks from m_RainLinePoints, so the line list
		// needs at least as many entries as the drop list.
		int randomId = UnityEngine.Random.Range(0, m_RainDropPoints.Count);

		GameObject rainline = Instantiate(m_RainLine);
		rainline.transform.parent = transform;
		// Copies the marker's localPosition into the temple's local space after parenting.
		rainline.transform.localPosition = m_RainLinePoints[randomId].transform.localPosition;

		GameObject raindrop = Instantiate(m_RainDrop);
		raindrop.transform.parent = transform;
		raindrop.transform.localPosition = m_RainDropPoints[randomId].transform.localPosition;

		// Keeps the coroutine alive until the rain line object is destroyed, which Unity's null
		// comparison detects.
		while (rainline != null)
		{
			yield return null;
		}
	}
}
