/*
 * Offers a pond-and-bridge decoration to characters. IsUsable finds a free entry point near the
 * character, reserves it as one bit in used, and passes a RoutineParam with transformed route
 * points and an action type to CreateParam. The reservation lasts until Finish is called with that
 * param's useFlag. With simultaneousUse off, a single reservation blocks the whole part; with it
 * on, each entry point is reserved on its own, one bit per index.
 */
using UnityEngine;
using System;
using System.Linq;

public class PondAndBridge : DecopartsManager
{
    // ========================================
	// ENUM
	public enum ActionType
	{
		WalkThroughBridge = 0,
		WatchFishes	= 1,
		SleepNearbyPond = 2,
	};

	// ========================================
	// クラス
	[Serializable] public class MakeRoute
	{
		public Vector3[] m_Route = null;

		/// <summary>
		/// An empty route array gives null rather than the empty array.
		/// </summary>
		public Vector3[] getRoute()
		{
			if (m_Route.Length < 1) return null;
			return m_Route;
		}
	}
	/// <summary>
	/// Built by IsUsable for each reservation; useFlag carries the single reserved bit back to
	/// Finish, and index is the entry index the points came from.
	/// </summary>
	public class RoutineParam
	{
		public Vector3  entryPoint;
		public Vector3  middlePoint;
		public Vector3  actionPoint;
		public ActionType actionType;
		public GameObject ripple;
		public int      useFlag;
		public float	minActionTime;
		public float	maxActionTime;
		public int		index = 0;
	};

	// ========================================
	// member
	[SerializeField] bool					simultaneousUse      = false;           // 二匹同時に使用可能にする
    [SerializeField] public Vector3[]       entryPoints          = null;            // 通路→池の出入り口の座標
    [SerializeField] public Vector3[]       middlePoints         = null;            // 池の出入口から目標地点までの座標
	[SerializeField] public Vector3[]		actionPoints		 = null;			// 目標地点の座標
	[SerializeField] ActionType[]			ActionTypes			 = null;			// 行動種類

	[SerializeField] GameObject             m_Ripple			 = null;			// 波紋

	[SerializeField] float[] offsetOfEachChara = null;

	/// <summary>
	/// Bitmask of reserved entry points, bit i for entryPoints[i]; reset in Awake and cleared bit
	/// by bit in Finish.
	/// </summary>
	int used = 0;
	
	[SerializeField] public MakeRoute[] m_BridgeRoute;		// 経路作成用

	[SerializeField] public int Prob_tumble = 30;					// コケる確率
	[SerializeField] public int StopCenterBridge = 25;			// 橋の真ん中で止まる確率

	CharacterState changeState = CharacterState.Decoparts_PondAndBridge;

	[SerializeField] float	minActionTime = 5.0f;
	[SerializeField] float	maxActionTime = 10.0f;
    // ========================================
	// Function
	
	//-------------------------------------------------
	// リビジョンした取得
	//-------------------------------------------------
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	//-------------------------------------------------
	// 利用チェック
	//-------------------------------------------------
    public override bool IsBusy()
    {
        return used != 0;
    }

	//-------------------------------------------------
	// 利用チェック
	//-------------------------------------------------
    public override bool IsAllBusy()
    {
        // With simultaneousUse on, every bit must be set: three entry points give (1 << 3) - 1 =
        // 7, so used must equal 7. With it off, any set bit counts as all busy.
        return (simultaneousUse == false && used != 0) || (simultaneousUse && used == (1 << entryPoints.Length) - 1);
    }

	//-------------------------------------------------
	// 動作アニメーションチェック
	//-------------------------------------------------
    public override bool IsPlayingAnimation()
    {
        // With simultaneousUse off, any reservation means animating; with it on, only when every
        // entry point is taken.
        return simultaneousUse == false ? IsBusy() : IsAllBusy();
    }

	//-------------------------------------------------
	// 入口が使われているかチェック
	//-------------------------------------------------
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		if (simultaneousUse) {
			return (1 << entryPointIndex & used) != 0;
		}
		// Without simultaneous use, one reservation makes every entry point report busy.
		return used != 0;
	}


	//-------------------------------------------------
	// 個体差による座標補正.
	//-------------------------------------------------
	Vector3 AdjustPos(Vector3 pos, int index)
	{
		// Shifts only z, by the offset stored at this entry index. An index past the end of
		// offsetOfEachChara leaves the point unchanged. Example: offsets {0.1, -0.2} with index 1
		// add -0.2 to z, and with index 2 add 0.
		var offset = 0.0f;
		if(index < offsetOfEachChara.Length){
			offset = offsetOfEachChara.ElementAtOrDefault(index);
		}

		pos.z += offset;
		return pos;
	}

	//-------------------------------------------------
	// 個体差による座標補正.
	//-------------------------------------------------
	public Vector3[] AdjustPosArray(Vector3[] array, int index)
	{
		// Builds a new array, so the input array is left unmodified.
		Vector3[] arrayAdjusted = new Vector3[array.Length];
		for (int i = 0; i < array.Length; ++i) {
			arrayAdjusted[i] = AdjustPos(array[i], index);
		}
		return arrayAdjusted;
	}

    // ================================================================================
    // unity override

    //-------------------------------------------------
    // 初期化
    //-------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

	//-------------------------------------------------
	// 終了
	//-------------------------------------------------
	public void Finish( int useFlag )
    {
        // Clears only the bits in useFlag. Example: used 5 (entries 0 and 2) with Finish(4) leaves
        // 1, so entry 0 stays reserved.
        used &= ~useFlag;
    }

	
    // ================================================================================
    // DecopartsManager override
    protected override Param IsUsable(Character chara)
    {
		// 同時使用不可で既に利用中ならNG
        if (simultaneousUse == false && used != 0) {
            return null;
        }

        // This is the character's position relative to this part in the shared parent space, and
        // it is compared with RevisionTurn of each entry point.
        Vector3 relativePos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++) {
            Vector3 point = RevisionTurn(entryPoints[i]);
            int flag = 1 << i;
            if ((flag & used) != 0) {
                continue;
            }
			
            // The limit is a squared distance, so no square root is taken; entries outside it are
            // skipped.
            if ((point - relativePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }
			
			// The bit is set before the param is built. The first free, close entry wins, and the
			// next IsUsable call sees it as taken.
			used |= flag;

			var param = new RoutineParam();
			// Only bridge walks get the per-index z offset, and only on the middle and action
			// points. The entry point is never offset, and the other action types use the raw
			// points.
			if( ActionTypes[i] == ActionType.WalkThroughBridge ){
				var middlePointAdjusted = AdjustPos(middlePoints[i], i);
				var actionPointAdjusted = AdjustPos(actionPoints[i], i);

				param.entryPoint  	= TransformPoint(entryPoints[i]);
				param.middlePoint 	= TransformPoint(middlePointAdjusted);
				param.actionPoint 	= TransformPoint(actionPointAdjusted);
			}
			else{
				param.entryPoint  	= TransformPoint(entryPoints[i]);
				param.middlePoint 	= TransformPoint(middlePoints[i]);
				param.actionPoint 	= TransformPoint(actionPoints[i]);
			}
			param.actionType  	= ActionTypes[i];
			param.ripple      	= m_Ripple;
			param.useFlag		= flag;
			// Every param gets the same serialized min and max action time.
			param.minActionTime = minActionTime;
			param.maxActionTime = maxActionTime;
			param.index			= i;

            return CreateParam(changeState, param);
        }
        // Null when every entry is taken or too far away.
        return null;
    }
}
