/*
 * A pond decoration part with a boat. A character claims an entry and is given a full route:
 * entry, jump start, the shared jump points, jump finish and exit, along with the sit and landing
 * spots. Occupancy is the `used` bitmask. By default simultaneousUse is false, so one user blocks
 * the whole pond. Boat animation, ripple spawning and the ripple sound run only when the public
 * methods are called.
 */
using UnityEngine;

//-------------------------------------------------------------------
//デコパーツ　くつろぎの部屋　おおきい　池

public class BigPond : DecopartsManager
{
    /// <summary>
    /// When false, IsUsable, IsAllBusy and IsBusyByEntryPoint all treat any set bit as the whole
    /// pond being taken.
    /// </summary>
    [SerializeField]
    private bool simultaneousUse = false;//同時にご利用いただけるかどうか
    [SerializeField]
    private float minSitTime = 5.0f;
    [SerializeField]
    private float maxSitTime = 10.0f;

    //-------------------------------------------------------------------
    [SerializeField]
    private Vector3[] entryPoint = null;             //入り口
    [SerializeField]
    private Vector3[] jumpStartPoint = null;         //ジャンプを開始する場所
    [SerializeField]
    private Vector3[] jumpPoint = null;              //ジャンプした時の場所
    [SerializeField]
    private Vector3[] jumpFinishPoint = null;        //ジャンプが完了場所
    [SerializeField]
    private Vector3[] exitPoint = null;              //出口
    [SerializeField]
    private Vector3 landingPoint = Vector3.zero;     //もともとのボートに戻る場所
    [SerializeField]
    private Vector3 sitPoint = Vector3.zero;         //座る場所

    [SerializeField]
    private Animation boat = null;                   //ボート
    [SerializeField]
    private GameObject ripple = null;                //生成するエフェクトのオブジェクト
    [SerializeField]
    private Vector3[] ripplePosition = null;         //エフェクトの場所


    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_BigPond; //キャラクター変更状態

    private int used = 0;
    private System.Collections.Generic.List<bool> entry = new System.Collections.Generic.List<bool>();

    //-------------------------------------------------------------------
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpStartPoint;
        public Vector3 jumpFinishPoint;
        /// <summary>
        /// Fixed at three slots. IsUsable writes one slot per configured jumpPoint, so the
        /// configured array must hold no more than three entries.
        /// </summary>
        public Vector3[] jumpPoint = new Vector3[3];
        public Vector3 exitPoint;
        public Vector3 landingPoint;
        public Vector3 sitPoint;

        public float minSitTime;
        public float maxSitTime;
        public int sitPro;

        public int useFlag = 0;
        public bool isSit = false;
    };

    /// <summary>
    /// 接続ポイント数を返す
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoint);
    }

    /// <summary>
    /// 使用フラグが立っていたらtrueを返す
    /// </summary>
    public override bool IsBusy()
    {
        return (used != 0) ? true : false;
    }

    /// <summary>
    /// 使用している入り口をすべて使っていればtrueを返す
    /// </summary>
    public override bool IsAllBusy()
    {
        // Without simultaneous use, any user fills the pond. With it, every entry bit must be set;
        // for example, 2 entries need used == 3.
        return (!simultaneousUse && used != 0)
            || (simultaneousUse && used == ((1 << entryPoint.Length) - 1)) ? true : false;
    }

    /// <summary>
    /// 指定された入り口の番号に使用フラグが立っていればtrueを返す
    /// </summary>
    /// <param name="entryPointIndex"></param>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse == true)
        {
            return ((used & (1 << entryPointIndex)) == 0) ? false : true;
        }

        return (used == 0) ? false : true;
    }

    /// <summary>
    /// アニメーションを再生しているかどうかの判定　デコパーツのインスタンス単位で行う
    /// コンテンツ・デコパーツで対応して下さい
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    //使用フラグを下す
    public void Finish(int useFlag)
    {
        used &= ~useFlag;
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

    //-----------------------------------
    //使えるかどうか
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // Exits early in exclusive mode so that a second character is never placed while one is
        // inside.
        if (simultaneousUse == false && used != 0)
        {
            return null;
        }

        Vector3 target = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < entryPoint.Length; ++i)
        {
            // The entry comes from the turned array, and the jump start, jump finish and exit are
            // read at the same index i. Those arrays must therefore be at least as long as
            // entryPoint.
            Vector3 entry = GetEntryPoints()[i];
            Vector3 jump0 = RevisionTurn(jumpStartPoint[i]);
            Vector3 jump1 = RevisionTurn(jumpFinishPoint[i]);
            Vector3 exit = RevisionTurn(exitPoint[i]);

            int entryPointFlag = 1 << i;
            if ((entryPointFlag & used) != 0)
            {
                continue;
            }

            if ((entry - target).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // Claimed before returning, so Finish(useFlag) is the only way to free it.
            used |= entryPointFlag;
            //------------
            RoutineParam param = new RoutineParam();
            param.entryPoint = entry;
            param.jumpStartPoint = jump0;
            // The jump points are shared by every entry rather than indexed by i.
            for (int n = 0; n < jumpPoint.Length; ++n)
            {
                param.jumpPoint[n] = RevisionTurn(jumpPoint[n]);
            }
            param.jumpFinishPoint = jump1;
            param.exitPoint = exit;
            param.sitPoint = RevisionTurn(sitPoint);
            param.landingPoint = RevisionTurn(landingPoint);
            param.minSitTime = minSitTime;
            param.maxSitTime = maxSitTime;
            //------------
            if (i == 0) { param.isSit = false; } else { param.isSit = true; }
            param.useFlag = entryPointFlag;
            return CreateParam(changeState, param);
        }

        return null;
    }

    // 監督アニメーションが再生中かどうかを返す
    public bool IsAnimating()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null. A
        // destroyed part, or one without an Animation component, reports true here.
        if (this == null)
        {
            return true;
        }

        Animation animation = this.GetComponent<Animation>();

        if (animation == null)
        {
            return true;
        }

        return animation.isPlaying;
    }

    //ボートが沈むアニメーションスタート
    public void LandingAnimation()
    {
        // Plays the named clip on the boat's Animation. The clip has to exist under that name on
        // the boat.
        boat.Play("Boat_Landing");
    }
    //浮いているアニメーションへ
    public void StayAnimation()
    {
        boat.Play("Boat_Staying");
    }
    //ボートのアニメーションを止める
    public void BoatAnimationStop()
    {
        boat.Stop();
        // Besides stopping, this puts the boat back at a fixed local offset so a half-played clip
        // doesn't leave it displaced.
        boat.transform.localPosition = new Vector3(0, 0, -0.01f);
    }

    //波紋の発生
    public void PlayRipple()
    {
        // Without a ripple prefab the method returns before the sound is played.
        if (ripple == null)
        {
            return;
        }
        for (int i = 0; i < ripplePosition.Length; ++i)
        {
            // One ripple instance per configured position, each parented to the pond and placed at
            // its turned position. The sound plays once after all are spawned.
            GameObject obj = Instantiate(ripple);
            obj.transform.parent = this.transform;
            obj.transform.localPosition = RevisionTurn(ripplePosition[i]);
        }

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
    }

}
