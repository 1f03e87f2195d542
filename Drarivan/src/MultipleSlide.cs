/*
 * Runs a multi-lane slide decoration, tracking claimed entry slots in the bitmask used and
 * counting concurrent riders in m_UseCount. IsUsable claims the first free entry point near a
 * character and clones that slot's template RoutineParam so the serialized paramList is never
 * edited. It shifts the clone's points by the slot's z offset and converts them to world space,
 * adding baseOffset scaled by the current rider count. Finish must later be called with the
 * returned useMask to free the slot and decrement the count. A separate isUsingIndex list hands
 * out reusable small indices, and CreateParticle spawns effects only while the renderer is
 * visible.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Decoparts managed: MultipleSlide
/// </summary>
public class MultipleSlide : DecopartsManager
{

    private const int MAX_USE_COUNT = 3; // MAP上に配置できるMultipleSlideは最大三つで固定

	public float jumpSpeed = 7.2f;
    public float slideSpeed = 4.2f;

    public float endParsent = 30f;
    public float waitTimeOnTop = 0.5f;

    //MSlideで使われている変数
    private bool m_IsBusy = false;
    /// <summary>
    /// Number of riders currently claimed; it scales baseOffset so that, for example, the third
    /// concurrent rider is shifted by 2 * (0, 0, 0.012) = (0, 0, 0.024).
    /// </summary>
    private int m_UseCount = 0;

    private int index;
    /// <summary>
    /// Slot bitmask in which bit i means entry point i is taken.
    /// </summary>
    private int used;

	public float m_Speed = 0.12f;
	public float reverseParsent = 100f;
	public float slideParsent = 85f;
	public float jumpPath1Parsent = 2.5f;
	public float jumpPath2Parsent = 2.5f;
	/// <summary>
	/// First-fit flag list: slot i is true while index i is handed out.
	/// </summary>
	private List<bool> isUsingIndex = new List<bool>(); //個々のMSlideが猫を使用しているか

	//MSlideEntry情報
	public List<Vector3> m_EntryPoints;
	public List<Vector3> m_ExitPoints;

    /// <summary>
    /// 乗ったか
    /// </summary>
    public Vector3 sitdownOffset;

	public float sitdownTime;

    /// <summary>
    /// 下に落ちる
    /// </summary>
    public Vector3 tumbleOffset;

	public float tumbleTime;

    [SerializeField]
    public List<RoutineParam> paramList;

    [SerializeField]
    public GameObject ripple;

    [SerializeField]
    public GameObject bigRipple;

    [SerializeField]
    public Renderer renderer;

    /// <summary>
    /// MultipleSlideの状態
    /// </summary>
    public enum MoveState
    {
        GO_LANDING_POINT = 0,
        WAIT_LANDING_POINT,

        GO_TOP_POINT_3,
        WAIT_TOP_POINT_3,

        GO_TOP_POINT_2,
        WAIT_TOP_POINT_2,

        GO_TOP_POINT_1,
        WAIT_TOP_POINT_1,

        SLIDING,

        FINISH,
        ABORT,
    }

    /// <summary>
    /// One template per entry slot, stored in paramList at the same index as m_EntryPoints and
    /// m_ExitPoints.
    /// </summary>
    [System.Serializable]
    public class RoutineParam : System.ICloneable
    {
        //お椀に入るまでのポイント
        public List<Vector3> goLandingPoints;

        //お椀に入る
        // 着陸ポイント
        public Vector3 landingPoint;

        //最初の行動の始まり
        public List<Vector3> goTop3Points;

        //最初の行動
        // 行先1
        public Vector3 top3Point;

        //二回目の行動の始まり
        public List<Vector3> goTop2Points;

        //二回目の行動
        // 行先2
        public Vector3 top2Point;

        //最後の行動の始まり
        public List<Vector3> goTop1Points;

        //最後の行動
        // 行先3
        public Vector3 top1Point;

        //残り位置としてのすべり台部分
        public List<Route> slidingPoints;

        public Vector3 exitPoint;

        public int index;
        /// <summary>
        /// Holds the single bit claimed in IsUsable, which is passed back to Finish to release the
        /// slot.
        /// </summary>
        public int useMask;

        private static Route[] RoutesClone(Route[] routes)
        {
            Route[] newRoutes = new Route[routes.Length];

            for (int i = 0; i < newRoutes.Length; i++)
            {
                newRoutes[i] = (Route)routes[i].Clone();
            }

            return newRoutes;
        }

        private static Vector3 PosClone(Vector3 pos)
        {
            return new Vector3(pos.x, pos.y, pos.z);
        }

		//座標を共有しないようにRoutineParamはCloneして使う
		public object Clone()
        {
            // MemberwiseClone copies only references, so each list is replaced with a new one; the
            // sliding Route objects are cloned as well because _NormalizeRoutes rewrites their p
            // in place.
            RoutineParam newParam = (RoutineParam)MemberwiseClone();
            newParam.goLandingPoints = new List<Vector3>(goLandingPoints);
            newParam.landingPoint = PosClone(landingPoint);
			newParam.goTop3Points = new List<Vector3>(goTop3Points);
			newParam.top3Point = PosClone(top3Point);
			newParam.goTop2Points = new List<Vector3>(goTop2Points);
			newParam.top2Point = PosClone(top2Point);
			newParam.goTop1Points = new List<Vector3>(goTop1Points);
			newParam.top1Point = PosClone(top1Point);

			newParam.slidingPoints = new List<Route>(RoutesClone(slidingPoints.ToArray()));

			return newParam;
        }
    }

    [System.Serializable]
    public class Route : System.ICloneable
    {
        public Vector3 p;
        public bool isFront;
        public bool isRight;
        public float slideSpeed;
        public bool end;

        public bool reversePoint;
        public bool reverseSuccess;
        public bool reverseLR;

		public float charaRotate;
		public float runningSpeed = 1.0f;


		/// <summary>
		/// A shallow copy is enough because every field is a value type.
		/// </summary>
		public object Clone()
        {
            return MemberwiseClone();
        }
    }

    [SerializeField]
    private float[] offsetOfEachChara = new float[3];


    public Vector3 baseOffset = new Vector3(0f, 0f, 0.012f);

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_MultipleSlide;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray()); // 回転は掛けてある点を返す
	}

	public override bool IsBusy( )
    {
		return used != 0;
    }

	public override bool IsAllBusy()
	{
		// With paramList.Count 3 the mask is 7; the & ignores any bits above it.
		int i = (1 << paramList.Count) - 1;
		return (used & i) == i;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
		return (used & (1 << entryPointIndex)) != 0;
    }

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

    protected override void Awake()
    {
        base.Awake();
		used = 0;
    }

    public void Finish(int useMask)
    {
        // Clears every bit in useMask but decrements the rider count once, so each claim needs
        // exactly one call.
        used &= ~useMask;
		//使用状態を戻す
		m_UseCount--;
		m_IsBusy = false;
    }

	protected override Param IsUsable(Character chara)
    {
		// Unlike MortarAndMallet, RevisionTurn is applied to each entry point rather than to this
		// offset.
		Vector3 pos = chara.transform.localPosition - transform.localPosition;	                                                                  // ローカル座標とってる

        for (int i = 0; i < m_EntryPoints.Count; i++)
        {
            int pattern = 1 << i;
			if ((pattern & used) != 0)
            {
                continue;
            }
            Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);                                                                            // 猫が入れる一番近い位置
            if ((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)                                                                       // 猫とエントリーポイントが離れすぎていたら入らない
            {
                continue;
            }

			//指定したパターンのパラメータを取り出す
			RoutineParam param = (RoutineParam)paramList[i].Clone();

			//指定したパターンのパラメータを編集
			//重なり防止のためのオフセットを追加
			param.goLandingPoints = AdjustPosList(param.goLandingPoints, i);                                                                  // 着地点までのルート
			param.landingPoint = AdjustPos(param.landingPoint, i);                                                                            // 着地点

			param.goTop3Points = AdjustPosList(param.goTop3Points, i);
			param.top3Point = AdjustPos(param.top3Point, i);

			param.top2Point = AdjustPos(param.top2Point, i);

			param.goTop1Points = AdjustPosList(param.goTop1Points, i);
			param.top1Point = AdjustPos(param.top1Point, i);

			// 他のキャラと衝突ないように、1キャラ1キャラ少しずつずらしてある
			_NormalizePositions(param.goLandingPoints);
			// Order of steps: the slot z shift in local space, then baseOffset * m_UseCount, then
			// TransformPoint; m_UseCount is read before the increment below, so the first rider
			// gets no extra offset.
			param.landingPoint = TransformPoint(param.landingPoint + baseOffset * m_UseCount);
			_NormalizePositions(param.goTop3Points);
			param.top3Point = TransformPoint(param.top3Point + baseOffset * m_UseCount);
			_NormalizePositions(param.goTop2Points);
			param.top2Point = TransformPoint(param.top2Point + baseOffset * m_UseCount);
			_NormalizePositions(param.goTop1Points);
			param.top1Point = TransformPoint(param.top1Point + baseOffset * m_UseCount);

			// ToArray copies the list but not the Route objects, so rewriting p through the array
			// also updates param.slidingPoints.
			_NormalizeRoutes(param.slidingPoints.ToArray());                                                                                  // すべり台部分
			// The exit point gets neither the slot shift nor the rider offset.
			param.exitPoint = TransformPoint(m_ExitPoints[i]);                                                                                // 滑った後の出口の絶対ポジション

			// The claim is recorded only after all offsets are computed, which keeps this rider's
			// offset based on the riders that came before it.
			m_UseCount++;
			param.index = 0;
			param.useMask = pattern;
			used |= pattern;

			return CreateParam(changeState, param);
        }
        return null;
    }

    private void _NormalizeRoutes(Route[] routes)
    {
        // ルートの補正
        for (int i = 0; i < routes.Length; i++)
        {
			// Rewrites each Route in place, converting its point to world space with this rider's
			// offset.
			routes[i].p = TransformPoint(
			routes[i].p + baseOffset * m_UseCount// 他のキャラと衝突ないように、1キャラ1キャラ少しずつずらしてある
			);
        }
    }

    private void _NormalizePositions(Vector3 pos)
    {
		pos = TransformPoint(
		pos + baseOffset * m_UseCount // 他のキャラと衝突ないように、1キャラ1キャラ少しずつずらしてある
		);
	}

    private void _NormalizePositions(List<Vector3> poses)
    {
        for (int i = 0; i < poses.Count; i++)
        {
            // Vector3 is a struct, so the result must be written back through the indexer to
            // change the list.
            poses[i] = TransformPoint(
            poses[i] + baseOffset * m_UseCount        // 他のキャラと衝突ないように、1キャラ1キャラ少しずつずらしてある
            );
        }

    }

    private Vector3 AdjustPos(Vector3 pos, int index)
    {
        float z = 0;
        if (index < offsetOfEachChara.Length)
            z = offsetOfEachChara.ElementAtOrDefault(index);

        // pos is a copy, so the caller's vector is unchanged until the returned value is assigned.
        pos.z += z;

        return pos;
    }

    private List<Vector3> AdjustPosList(List<Vector3> posList, int index)
    {
        List<Vector3> adjustedPosList = new List<Vector3>();
        foreach (var pos in posList)
        {

            adjustedPosList.Add(AdjustPos(pos, index));
        }

        return adjustedPosList;
    }

	#region UsingIndex
	/// <summary>
	/// 未使用のインデックスを使用中にして返す
	/// 空きがなければ新しく追加する
	/// </summary>
	public int getCatIndex()
	{
		// Example: for flags [true, false, true] this claims and returns 1; for [true, true] it
		// appends a flag and returns 2.
		int cat_index = -1;
		for (int i = 0, l = isUsingIndex.Count; i < l; i++)
		{
			if (isUsingIndex[i] == false)
			{
				isUsingIndex[i] = true;
				cat_index = i;
				break;
			}
		}
		if (cat_index < 0)
		{
			isUsingIndex.Add(true);
			cat_index = isUsingIndex.Count - 1;
		}

		return cat_index;
	}

	/// <summary>
	/// リセットするよ
	/// </summary>
	public void SetResetIsUsingIndex()
	{
		// After Clear, numbering restarts at 0, and indices handed out earlier are no longer
		// tracked.
		isUsingIndex.Clear();
	}

	/// <summary>
	/// 指定したインデックスを未使用に戻す
	/// </summary>
	public void SetNotUsingIndex(int index)
	{
		// An index past the end of the list is ignored.
		if (index < isUsingIndex.Count)
		{
			isUsingIndex[index] = false;
		}
	}
	#endregion

	public void CreateParticle(GameObject particle, Vector3 pos)
    {
        //画面に映っていない時はエフェクトを出さない
        if (renderer.isVisible == false) return;
        

        var effect =Instantiate(particle);
        effect.SetParent(this.transform);

        // World position is set after parenting, so the effect appears at pos whatever the
        // parent's transform.
        effect.transform.position = pos;

        var p = effect.transform.localPosition;
        effect.transform.localPosition = new Vector3(p.x, p.y, p.z);

        effect.SetActive(true);
        // Plays one ripple sound for each effect spawned.
        SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
    }
}
