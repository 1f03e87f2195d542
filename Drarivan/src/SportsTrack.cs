/*
 * Lets characters run the sports track part. IsUsable gives a character the first free entry slot
 * within reach and clones that slot's RoutineParam template. It shifts the template's points by a
 * per-slot z offset and by baseOffset scaled with the current user count, runs them through
 * TransformPoint and hands the result to the track character state. The used bit mask, m_UseCount
 * and the charas array record who holds each slot; Assign, Release and GetPartner let runners find
 * one another, and Finish frees the slot. SummonVisitor places nearby free cats as spectators, and
 * getCatIndex with its reset helpers hands out reusable indices.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// スポーツトラック
/// </summary>
public class SportsTrack : DecopartsManager
{
	public enum MoveState
	{
		GO_LANDING_POINT,	// 着地点に向かう
		WAIT_LANDING_POINT,	// 着地点で待機
		GO_TOP_POINT_3,		// 頭が来る所に向かう
		WAIT_TOP_POINT_3,	// 一定の距離をあけて頭が来る所で待機
		GO_TOP_POINT_2,		// 頭が来る所に向かう
		WAIT_TOP_POINT_2,	// 一定の距離をあけて頭が来る所で待機
		GO_TOP_POINT_1,		// 頭が来る所に向かう
		WAIT_TOP_POINT_1,	// 一定の距離をあけて頭が来る所で待機
		SLIDING,			// すべり台
		FINISH,				// すべり終了
		ABORT,				// 中止
		WAIT_PARTNER,		// どちらかが中止になったら・・・
	}
	
	/// <summary>
	/// 経路
	/// </summary>
	[System.Serializable]
	public class Route : System.ICloneable
	{
		public Vector3 p;
		public bool isFront;
		public bool isRight;
		public bool end;
		public bool finish;
		public bool jump;
		public bool reversePoint;
		public bool reverseSuccess;
		public bool reverseLR;
		public float charaRotate;
		public CharaAnime[] anime;
		public float runningMinSpeed = 1f;
		public float runningMaxSpeed = 1f;
		public float tumbleRate = 0.5f;
		
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// 経路
	/// </summary>
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		// 着地点まで行ってから着地点に向かうまでの待機場所
		public List<Vector3> goLandingPoints;
		// 着地点
		public Vector3 landingPoint;
		// 着地点から上３へ移動しながら待機する直前の場所
		public List<Vector3> goTop3Points;
		// 上３
		public Vector3 top3Point;
		// 上３で合流の時の移動経路
		public List<Vector3> goTop2Points;
		// 上２
		public Vector3 top2Point;
		// 着地点から上１へ移動しながら待機する直前の場所リスト
		public List<Vector3> goTop1Points;
		// 上１
		public Vector3 top1Point;
		// すべり台で動く際の移動経路
		public List<Route> runningPoints;
		// 出口
		public Vector3 exitPoint;
		
		/// <summary>
		/// index is the slot number and useMask its bit, 1 &lt;&lt; index. Finish uses both to free
		/// the slot.
		/// </summary>
		public int index;
		public int useMask;

		public object Clone()
		{
			// Each point list is copied into a new list, so normalizing a clone in IsUsable leaves
			// the serialized template in paramList as it was. Vector3 is a struct, so PosClone is
			// a plain copy.
			RoutineParam result = (RoutineParam)this.MemberwiseClone();
			result.goLandingPoints = new List<Vector3>(goLandingPoints);
			result.landingPoint = PosClone(landingPoint);
			result.goTop3Points = new List<Vector3>(goTop3Points);
			result.top3Point = PosClone(top3Point);
			result.goTop2Points = new List<Vector3>(goTop2Points);
			result.top2Point = PosClone(top2Point);
			result.goTop1Points = new List<Vector3>(goTop1Points);
			result.top1Point = PosClone(top1Point);
			result.runningPoints = new List<Route>(RoutesClone(runningPoints.ToArray()));
			return result;
		}

		static Route[] RoutesClone(Route[] routes)
		{
			Route[] newRoutes = new Route[routes.Length];
			for(int i = 0; i < newRoutes.Length; ++i)
			{
				newRoutes[i] = (Route)routes[i].Clone();
			}
			return newRoutes;
		}
		static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}
	}
	
	/// <summary>
	/// Visitorのパラメータ
	/// </summary>
	public class VisitorParam
	{
		public SportsTrack m_Instance;
		public Vector3 m_Offset;
		public Vector3 m_ActionPoint;
		public Vector3 m_ExitPoint;
	}
	
	public bool Playing{get;private set;}
	public float jumpSpeed = 7.2f;
	public float slideSpeed = 4.2f;
	public float endParsent = 30f;
	public Vector3 baseOffset = new Vector3(0, 0, 0.012f);
	public float waitTimeOnTop = 0.5f;
	/// <summary>
	/// 目的地に到着するまでの待機時間
	/// </summary>
	public float waitActionInterval = 0.5f;
	/// <summary>
	/// 目的地に到着してからの待機最大時間
	/// </summary>
	public float maxWaitTime = 10f;
	public float m_Speed = 0.12f;
	public float reverseParsent = 100f;
	public float slideParsent = 85f;
	public float jumpPath1Parsent = 2.5f;
	public float jumpPath2Parsent = 2.5f;
	private const int MAX_USE_COUNT = 3; // 最大使用人数（縄跳び）
	private bool m_IsBusy;
	/// <summary>
	/// Counts current users. IsUsable scales baseOffset by it before incrementing, so with the
	/// default z of 0.012 the first entrant gets no shift and the third gets 0.024.
	/// </summary>
	private int m_UseCount;
	public List<Vector3> m_EntryPoints;
	public List<Vector3> m_ExitPoints;
	
	private List<bool> isUsingIndex = new List<bool>();
	
	[SerializeField]
	private List<Vector3> m_VisitorPoints;
	[SerializeField]
	private List<Vector3> m_VisitorStartPoints;
	[SerializeField]
	private List<Vector3> m_VisitorExitPoints;
	/// <summary>
	/// Per-slot z shift added by AdjustPos; slots beyond its length get none.
	/// </summary>
	[SerializeField]
	private float[] offsetOfEachChara = new float[MAX_USE_COUNT];
	
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_SportsTrack;
	
	public Vector3 sitdownOffset;
	public float sitdownTime;
	public Vector3 tumbleOffset;
	public float tumbleTime;
	public float tumbleRate = 0.5f;
	
	private int index; // ぼんやり見てる子の配置index
	/// <summary>
	/// Sized to the entry point count in Awake and indexed by slot. It is filled through Assign and
	/// emptied by Release and Finish.
	/// </summary>
	private CharacterState_Decoparts_SportsTrack[] charas;
	
	[SerializeField]
	public List<RoutineParam> paramList;
	
	private int used;
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}
	
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	public override bool IsAllBusy()
	{
		// All slots are taken when the low paramList.Count bits are set; three templates give a
		// mask of 7.
		int count = 1 << paramList.Count;
		int result = count - 1;
		return (used & result) == result;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (used & (1 << entryPointIndex)) != 0;
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}
	
	[SerializeField]
	public Renderer renderer;
	[SerializeField]
	public GameObject goalObject;
	[SerializeField]
	public Animation decoAnimation;
	
	protected override void Awake()
	{
		base.Awake();
		
		charas = new CharacterState_Decoparts_SportsTrack[m_EntryPoints.Count];
		used = 0;
		goalObject.SetActive(false);
	}
	
	public void Finish(RoutineParam param)
	{
		// Frees the slot's bit and character, sets Playing false through LeaveVisitor, and lowers
		// the user count used for offsets.
		used &= ~param.useMask;
		charas[param.index] = null;
		
		// 見物も消してイベント終了
		LeaveVisitor();
		--m_UseCount;
		m_IsBusy = false;
	}
	
	public void Assign(CharacterState_Decoparts_SportsTrack chara, RoutineParam param)
	{
		charas[param.index] = chara;
	}
	
	public void Release(CharacterState_Decoparts_SportsTrack chara, RoutineParam param)
	{
		var index = param.index;
		// Clears the slot only if the given character still holds it, so a newer occupant is not
		// removed.
		if(charas[index] == chara)
		{
			charas[index] = null;
		}
	}
	
	public CharacterState_Decoparts_SportsTrack GetPartner(RoutineParam param)
	{
		var index = param.index;
		// Slots 0 and 1 are each other's partners. This expects index 0 or 1, since any other
		// value reads outside the array.
		return charas[1 - index];
	}
	
	public void SummonVisitor(Character player)
	{
		Playing = true;
		
		// Asks for one cat per visitor start point, leaving out the player. Only the start points
		// are shuffled, in place, so each call pairs them afresh with the action and exit points
		// at the same index.
		Character[] cats = CatController.GetNearFreeCat(this.transform.localPosition, m_VisitorStartPoints.Count, new Character[]{player});
		ArrayUtility_.Shuffle(m_VisitorStartPoints);
		
		for(int i = 0; i < cats.Length; i++)
		{
			VisitorParam param = new VisitorParam();
			param.m_Instance = this;
			param.m_Offset = RevisionTurn(m_VisitorStartPoints[i]);
			param.m_ActionPoint = RevisionTurn(m_VisitorPoints[i]);
			param.m_ExitPoint = RevisionTurn(m_VisitorExitPoints[i]);
			// Cats already running on the track keep their state.
			if(cats[i].State != CharacterState.Decoparts_SportsTrack)
				cats[i].ChangeState(CharacterState.Decoparts_SportsTrackVisitor, param);
		}
	}
	
	public void LeaveVisitor()
	{
		Playing = false;
	}
	
#region DecopartsManager
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// 3つあるのでそれぞれ
		var pos = chara.transform.localPosition - this.transform.localPosition;
		
		for(int i = 0; i < m_EntryPoints.Count; ++i)
		{
			int flag = 1 << i;
			
			if ((used & flag) != 0)
				continue;
			
			Vector3 basePoint = RevisionTurn(m_EntryPoints[i]);
			
			if((basePoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;
			
			// Clone first, because the steps below overwrite the lists and routes of the param
			// they are given.
			RoutineParam param = (RoutineParam)paramList[i].Clone();
			
			// goTop2Points gets no per-slot shift here, only the shared normalization below.
			param.goLandingPoints = AdjustPosList(param.goLandingPoints, i);
			param.landingPoint = this.AdjustPos(param.landingPoint, i);
			param.goTop3Points = AdjustPosList(param.goTop3Points, i);
			param.top3Point = this.AdjustPos(param.top3Point, i);
			param.top2Point = this.AdjustPos(param.top2Point, i);
			param.goTop1Points = AdjustPosList(param.goTop1Points, i);
			param.top1Point = this.AdjustPos(param.top1Point, i);
			
			_NormalizePositions(param.goLandingPoints);
			// m_UseCount is read before the increment below, so each entrant's points are lifted
			// by baseOffset times the number of users already on.
			param.landingPoint = TransformPoint(param.landingPoint + baseOffset * (float)m_UseCount);
			_NormalizePositions(param.goTop3Points);
			param.top3Point = TransformPoint(param.top3Point + baseOffset * (float)m_UseCount);
			_NormalizePositions(param.goTop2Points);
			param.top2Point = TransformPoint(param.top2Point + baseOffset * (float)m_UseCount);
			_NormalizePositions(param.goTop1Points);
			param.top1Point = TransformPoint(param.top1Point + baseOffset * (float)m_UseCount);

			// ToArray copies references, so the new p values land on the cloned routes still held
			// in runningPoints.
			_NormalizeRoutes(param.runningPoints.ToArray());
			// The exit point gets neither the per-slot shift nor baseOffset.
			param.exitPoint = TransformPoint(m_ExitPoints[i]);
			++m_UseCount;
			param.index = i;
			param.useMask = flag;
			used |= flag;
			return CreateParam(changeState, param);
		}
		return null;
	}
	
	void _NormalizeRoutes(Route[] routes)
	{
		for(int i = 0; i < routes.Length; ++i)
		{
			routes[i].p = TransformPoint(routes[i].p + baseOffset * (float)m_UseCount);
		}
	}

	void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint(pos + baseOffset * (float)m_UseCount);
	}

	void _NormalizePositions(List<Vector3> poses)
	{
		for(int i = 0; i < poses.Count; ++i)
		{
			poses[i] = TransformPoint(poses[i] + baseOffset * (float)m_UseCount);
		}
	}

	/// <summary>
	/// The index is bounds-checked, and ElementAtOrDefault returns 0 past the end. With offsets {0,
	/// 0.1, 0.2}, slot 1 moves z by 0.1.
	/// </summary>
	Vector3 AdjustPos(Vector3 pos, int index)
	{
		float offset = 0f;
		if(index < offsetOfEachChara.Length)
		{
			offset = offsetOfEachChara.ElementAtOrDefault(index);
		}
		pos.z += offset;
		return pos;
	}

	List<Vector3> AdjustPosList(List<Vector3> posList, int index)
	{
		List<Vector3> result = new List<Vector3>();
		foreach(var pos in posList)
		{
			result.Add(AdjustPos(pos, index));
		}
		return result;
	}
#endregion
	
	/// <summary>
	/// 移動中動物が使ったIndexを取得
	/// </summary>
	public int getCatIndex()
	{
		// Reuses the lowest free index or appends a new one: [true, false] gives 1, and [true,
		// true] grows the list and gives 2.
		int result = -1;
		int count = isUsingIndex.Count;
		
		for (int i = 0; i < count; i++)
		{
			if (!isUsingIndex[i])
			{
				isUsingIndex[i] = true;
				result = i;
				break;
			}
		}
		
		if (result < 0)
		{
			this.isUsingIndex.Add(true);
			result = this.isUsingIndex.Count - 1;
		}
		
		return result;
	}
	
	/// <summary>
	/// 移動中動物が使ったIndexのリセット
	/// </summary>
	public void SetResetIsUsingIndex()
	{
		this.isUsingIndex.Clear();
	}
	
	/// <summary>
	/// 移動中動物が使ったIndexのなくす
	/// </summary>
	public void SetNotUsingIndex(int index)
	{
		// Indices at or past the end are ignored.
		if (index < this.isUsingIndex.Count)
		{
			isUsingIndex[index] = false;
		}
	}
	
	public void CreateParticle(GameObject particle, Vector3 pos)
	{
		// Nothing is spawned and no sound plays while the track's renderer is off screen.
		if(!renderer.isVisible)
			return;
		
		var inst = Instantiate(particle);
		inst.SetParent(this.transform);
		inst.transform.position = pos;
		var ipos = inst.transform.localPosition;
		inst.transform.localPosition = new Vector3(ipos.x, ipos.y, ipos.z);
		
		inst.SetActive(true);
		
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
	}
	
	public void PlayGoalTapeAnimation(bool end)
	{
		// true plays the goal-tape end clip and false plays the begin clip.
		if(end)
			decoAnimation.Play("SportsTrack_GoalTape_End");
		else
			decoAnimation.Play("SportsTrack_GoalTape_Begin");
	}
}
