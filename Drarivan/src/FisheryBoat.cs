/*
 * Drives the boat in use at the fishing harbor. AddCatController and ResumeCatController ask
 * CatController for one crew member per needed person, each given a copy of the route numbered by
 * boarding order. AddRidingCat counts boarders; when the count reaches m_NeedCat during RIDING, it
 * sets FISHING and sails the boat out with MoveBoat, which sets OUTFISHING on arrival.
 * TakeRidingCat counts the crew off and ends the work once none remain in END.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 漁船（使用中の船の見た目・移動と、乗り込む猫の数を管理）
/// </summary>
public class FisheryBoat : MonoBehaviour
{
	// 猫の移動方法
	public enum AnimState
	{
		WALK,
		JUMP,
	}

	// 船上での猫の動作
	public enum ActionType
	{
		WAIT,
		SIT,
		SLEEP,
		GLAD,
		SITSHAKE,
		DRUMNOTOOL,
		SITSIDESHAKE,
		SING,
	}

	[Serializable]
	public class PointData
	{
		public Vector3		Point;
		public AnimState	anime;
		public bool			isStep;

		public PointData(Vector3 point, AnimState anime, bool isStep)
		{
			this.Point	= point;
			this.anime	= anime;
			this.isStep	= isStep;
		}
	}

	[Serializable]
	public class CharaAnimeData
	{
		public ActionType	anime;
		public bool			isLookBack;
		public bool			isLookLeft;
		public float		minActionTime;
		public float		maxActionTime;
		public Vector3		offset;
	}

	/// <summary>
	/// 漁に出る猫1匹分の経路（numberは乗り込む順番）
	/// </summary>
	[Serializable]
	public class CompleteRouteParam
	{
		public int					number;
		public Vector3				offset;
		public Vector3				entryPoint;
		public List<Vector3>		middlePoint;
		public Vector3				lastPoint;
		public Vector3				boatOffset;
		public Vector3				boatLandingPoint;
		public List<PointData>		boatMiddlePoint;
		public List<PointData>		boatReturnPoint;
		public Vector3				boatActionPoint;
		public List<CharaAnimeData>	actionAnime;
		public List<CharaAnimeData>	resultAnime;
		public float				jumpMoveSpeed;

		public CompleteRouteParam Copy(int number)
		{
			// MemberwiseClone makes a shallow copy, so the point and animation lists are shared
			// with m_CompleteRoute. Only number differs from cat to cat.
			CompleteRouteParam param = (CompleteRouteParam)MemberwiseClone();
			param.number = number;
			return param;
		}
	}

	[Serializable]
	public class RepairPointData
	{
		public enum TYPE
		{
			MOVE,
			ACTION,
		}

		public Vector3	Point;
		public TYPE		type;
		public bool		isStep;

		public RepairPointData(Vector3 point, TYPE type, bool isStep)
		{
			this.Point	= point;
			this.type	= type;
			this.isStep	= isStep;
		}
	}

	/// <summary>
	/// 修理する猫の経路
	/// </summary>
	[Serializable]
	public class RepairRouteParam
	{
		public Vector3					boatOffset;
		public Vector3					landingPoint;
		public List<RepairPointData>	actionPoint;
		public float					jumpMoveSpeed;
	}

	// 乗り込む猫の経路（猫ごとに番号を変えて使う）
	[SerializeField] private CompleteRouteParam	m_CompleteRoute;
	public RepairRouteParam						RepairRoute;

	public GameObject	m_Rope;
	public Vector3		m_PopupOffset;
	public float		m_MoveSpeed = 5f;
	// 沖（画面外）の位置
	[SerializeField] private Vector3		m_OutsidePosition;
	[SerializeField] private GameObject	m_Sandbag;
	[SerializeField] private GameObject	m_RichFlag;
	[SerializeField] private GameObject	m_NormalTexture;
	[SerializeField] private GameObject	m_BrokenTexture;

	[HideInInspector] public Vector3	m_OriginPosition;
	[HideInInspector] public bool		visiable = true;
	[HideInInspector] public int		m_NeedCat;

	private int m_RidingCat;
	private int m_WaitCatCount;

	private void Awake()
	{
		// Captured once in Awake. ChangeUsingBoat moves the boat back here when it is not
		// resuming.
		m_OriginPosition = transform.position;
	}

	/// <summary>
	/// 乗組員を呼ぶ
	/// </summary>
	public List<Character> AddCatController(int needPeople)
	{
		m_NeedCat = needPeople;
		List<Character> cats = new List<Character>();
		for (int i = 0; i < needPeople; i++)
		{
			// Cats that CatController does not return are left out of the list, but m_NeedCat
			// still counts them, and AddRidingCat waits for that full number.
			Character cat = CatController.Fishery(m_CompleteRoute.Copy(i));
			if (cat != null)
			{
				cats.Add(cat);
			}
		}
		return cats;
	}

	/// <summary>
	/// 再起動時、漁に出ている乗組員を船の上に戻す
	/// </summary>
	public List<Character> ResumeCatController(int needPeople)
	{
		m_NeedCat = needPeople;
		// The riding count starts at the full crew, so TakeRidingCat can count the crew off
		// without each one boarding through AddRidingCat.
		m_RidingCat = needPeople;
		List<Character> cats = new List<Character>();
		for (int i = 0; i < needPeople; i++)
		{
			Character cat = CatController.ResumeFishery(m_CompleteRoute.Copy(i));
			if (cat != null)
			{
				cats.Add(cat);
			}
		}
		return cats;
	}

	public void ResetRidingCat()
	{
		m_RidingCat = 0;
	}

	/// <summary>
	/// 全員乗ったら出港
	/// </summary>
	public void AddRidingCat()
	{
		m_RidingCat++;
		FisheryManager manager = FisheryManager.sInstance;
		// The state check stops extra boarders from starting the trip again once the state has
		// left RIDING.
		if (m_RidingCat >= m_NeedCat && manager.m_FisheryState == FisheryManager.FisheryState.RIDING)
		{
			manager.SetState(FisheryManager.FisheryState.FISHING);
			StartCoroutine(MoveBoat(m_OutsidePosition, m_MoveSpeed, FisheryManager.FisheryState.OUTFISHING, true));
		}
	}

	/// <summary>
	/// 全員降りたら漁は終わり
	/// </summary>
	public void TakeRidingCat()
	{
		m_RidingCat--;
		FisheryManager manager = FisheryManager.sInstance;
		if (m_RidingCat <= 0 && manager.m_FisheryState == FisheryManager.FisheryState.END)
		{
			// The count is clamped to zero, so the next trip counts up from zero even if more cats
			// got off than were counted aboard.
			m_RidingCat = 0;
			manager.SetState(FisheryManager.FisheryState.NONE);
			manager.IsWorkingCat = false;
		}
	}

	public int GetWaitCatCount()
	{
		return m_WaitCatCount;
	}

	public void AddWaitCatCount()
	{
		m_WaitCatCount++;
	}

	public void ResetWaitCatCount()
	{
		m_WaitCatCount = 0;
	}

	/// <summary>
	/// 目標まで一定速度で進み、着いたら漁の状態を変える。出港時は土嚢を下ろす
	/// </summary>
	public IEnumerator MoveBoat(Vector3 target, float speed, FisheryManager.FisheryState endState, bool isDeparture)
	{
		if (isDeparture)
		{
			SetActiveSandbag(false);
		}
		// Stops within 0.01 units (squared distance 0.0001). Each frame the boat moves speed *
		// deltaTime toward target, or snaps onto it when the remaining distance is shorter, so it
		// never overshoots. Example: speed 5 at 0.02 seconds per frame moves 0.1 units a frame.
		while ((transform.position - target).sqrMagnitude > 0.0001f)
		{
			Vector3 delta = target - transform.position;
			float step = speed * Time.deltaTime;
			transform.position = (delta.magnitude <= step) ? target : transform.position + delta.normalized * step;
			yield return null;
		}
		transform.position = target;
		// The state changes only after arrival, so whatever reacts to endState finds the boat at
		// target.
		FisheryManager.sInstance.SetState(endState);
	}

	public void SetPositionOutSide()
	{
		transform.position = m_OutsidePosition;
	}

	public void SetActiveSandbag(bool isActive)
	{
		if (m_Sandbag != null)
		{
			m_Sandbag.SetActive(isActive);
		}
	}

	public void SetRichFlag(bool isActive)
	{
		if (m_RichFlag != null)
		{
			m_RichFlag.SetActive(isActive);
		}
	}

	/// <summary>
	/// Shows exactly one of the broken and normal looks; either one is skipped if it is not
	/// assigned.
	/// </summary>
	public void SetActiveBrokenTexture(bool isBroken)
	{
		if (m_BrokenTexture != null)
		{
			m_BrokenTexture.SetActive(isBroken);
		}
		if (m_NormalTexture != null)
		{
			m_NormalTexture.SetActive(!isBroken);
		}
	}
}
