/*
 * Seats customers at a crepe shop, one per entry slot, and tracks occupied slots as bits in sits.
 * IsUsable refuses everyone while the attached ProcessingFacilityManager is wrapping or building.
 * Otherwise it gives the first unoccupied slot to a character that has a Customer component and
 * marks that slot's bit. The returned RoutineParam carries the seat point, sit timings, the min
 * and max action times and the facility, and Finish with its useMask frees the seat.
 * IsPlayingAnimation reports true when every seat is taken or the shop is closed.
 */
using UnityEngine;

/// <summary>
/// クレープ屋の動作
/// </summary>
public class CrepeShop : DecopartsManager {
    public class RoutineParam {
        /// <summary>
        /// クレープ屋に入場する位置
        /// </summary>
        public Vector3 entryPoint;
        /// <summary>
        /// 椅子に座る位置
        /// </summary>
        public Vector3 sitPoint;
        /// <summary>
        /// 寝る位置
        /// </summary>
        public Vector3 sleepPoint;
        /// <summary>
        /// 椅子に座っている時間
        /// </summary>
        public float sitTime;
        public float sitStartTiming;
        /// <summary>
        /// 寝るときのフラグ
        /// </summary>
        public bool sleep;
        /// <summary>
        /// このオブジェクトを使用中かどうかを示すビットフラグ 
        /// </summary>
        public int useMask;
        public float minActionTime;
        public float maxActionTime;
        public ProcessingFacilityManager facility;
    }
    /// <summary>
    /// キャラクターが登場する位置
    /// </summary>
    [SerializeField]
    Vector3[] entryPoints = null;

    /// <summary>
    /// 変更するステート
    /// </summary>
    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_CrepeShop;
    /// <summary>
    /// X軸方向に並んで座る位置
    /// </summary>
    [SerializeField]
    Vector3[] sitPoints = null;
    /// <summary>
    /// 寝る位置
    /// </summary>
    [SerializeField]
    Vector3 sleepPoint = new Vector3();
    /// <summary>
    /// 座っている位置の使用中フラグ
    /// </summary>
    private int sits;
    /// <summary>
    /// 座っている時間
    /// </summary>
    [SerializeField]
    float sitTime = 0.8F;
    /// <summary>
    /// 座り始めるタイミング
    /// </summary>
    [SerializeField]
    float sitStartTimiing = 0.7f;

    [SerializeField]
    float sideSitTime = 0.8f;
    [SerializeField]
    float sideSitStartTiming = 0.7f;

    [SerializeField]
    float minSitTime = 5.0f;
    [SerializeField]
    float maxSitTime = 10.0f;

    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>trueで使用中</returns>
    public override bool IsBusy()
    {
        return sits != 0;
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>trueですべて使用中</returns>
    public override bool IsAllBusy()
    {
        // Seats are counted from sitPoints, e.g. two seats give mask 3, while IsUsable sets bits
        // by entryPoints index.
        int allsit = (1 << sitPoints.Length)-1;
        return (sits & allsit) == allsit;
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>true使用</returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Reads the same bit that IsUsable sets for entry index i.
        return (sits & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        // A closed shop is reported as playing even when seats are free.
        if ( IsAllBusy() || IsCrepeShopClose() )
			return true;

		return false;
    }

    protected override void Awake() {
        base.Awake();
        sits = 0;
    }

    /// <summary>
    /// ユーザ終了処理
    /// </summary>
    public void Finish(int useMask) {
        // Clears only the given bits, leaving other seated customers in place.
        sits &= ~useMask;
    }

    protected override Param IsUsable(Character chara) {
        if ( IsCrepeShopClose() )
			return null;

		// Slot choice depends only on the occupancy bit and the Customer check; the character's
		// position is not consulted here.
		for (int i = 0; i < entryPoints.Length; i++) {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            int userMask = 1 << i;
            if ((sits & userMask) != 0) {
                continue;
            }
            // The check does not depend on i, so a character without a Customer component falls
            // through every slot and receives null.
            var customer = chara.GetComponent<Customer>();
            if (customer == null) {
                continue;
            }

            var param = new RoutineParam();
            param.entryPoint = entryPoint;
            param.sitStartTiming = sitStartTimiing;
            param.sitTime = sitTime;
            // The seat comes from sitPoints at the entry index, so sitPoints needs at least as
            // many elements as entryPoints.
            param.sitPoint = RevisionTurn(sitPoints[i]);
            param.useMask = userMask;
            param.sleep = false;
            param.minActionTime = minSitTime;
            param.maxActionTime = maxSitTime;
            // Null when no ProcessingFacilityManager is attached, the same case IsCrepeShopClose
            // treats as open.
            param.facility = GetComponent<ProcessingFacilityManager>();
            // この位置を使用中に
            sits |= param.useMask;

            return CreateParam(changeState, param);
        }
        return null;
    }

    //Crepe屋が使える状態ならfalse
    public bool IsCrepeShopClose()
    {
        // Without a facility component the shop counts as open; it is closed only while the
        // facility reports wrapping or IsBuilding.
        ProcessingFacilityManager facility = GetComponent<ProcessingFacilityManager>();
        if ( facility != null )
        {
            if (facility.IsWrapping() || facility.IsBuilding)
                return true;
        }
        return false;
    }
}
