/*
 * A parasol decoration part where characters sit under it. The `sits` bitmask holds one bit per
 * occupied entry. IsUsable sets a bit and hands the character a sit point, a stay range and
 * sleepPro, and Finish clears the bit again. While anyone sits, Update starts a rain coroutine on
 * a fixed interval. Each coroutine spawns one rain line and one drop at a randomly picked pair of
 * points.
 */
using UnityEngine;
using System.Collections.Generic;

//-------------------------------------------------------------------
//デコパーツ　くつろぎの部屋　おおきい　パラソル
public class BigUmbrella : DecopartsManager
{
    [SerializeField]
    private Vector3[] entryPoints = null;          //入り口
    [SerializeField]
    private Vector3[] sitPoints = null;            //座る場所
    /// <summary>
    /// Bit i is set while entry i is taken. Awake resets it, IsUsable sets bits and Finish clears
    /// them.
    /// </summary>
    private int sits = 0;

    //雨の演出
    [SerializeField]
    private GameObject m_RainLine = null;//原点の簾。シャンデリアみたいに下がる。のアセットのオブジェクト
    [SerializeField]
    private List<Transform> m_RainLinePoints = null;//簾の座標
    [SerializeField]
    private GameObject m_RainDrop = null;//しずくのアセットのオブジェクト
    [SerializeField]
    private List<Transform> m_RainDropPoints = null;//しずくの座標

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_BigUmbrella;        //状態の差し替え
    [SerializeField]
    private float sideSitTime = 0.8f;                     //サイドで座る状態の再生時間
    [SerializeField]
    private float sideSitStartTiming = 0.7f;           //サイドで座る状態を再生しだす時間0.0~1.0の間
    [SerializeField]
    private float minSitTime = 5.0f;
    [SerializeField]
    private float maxSitTime = 10.0f;
    /// <summary>
    /// Copied unchanged into each RoutineParam for the character to use.
    /// </summary>
    [SerializeField]
    private int sleepPro = 50;
    [SerializeField]
    private float m_RainDropInterval = 1.5f;
    /// <summary>
    /// Starts at 0, so the first rain coroutine is started on the first frame in which someone is
    /// sitting.
    /// </summary>
    private float m_NextRainDropTime;

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitPoint;
        public int useMask = 0;
        public float minActionTime;
        public float maxActionTime;
        public int sleepPro;
    };


    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// 全体で一か所でも使用されていたらtrueを返す
    /// </summary>
    public override bool IsBusy()
    {
        return (sits != 0) ? true : false;
    }

    /// <summary>
    /// 全体で全部が使用されていたらtrueを返す
    /// </summary>
    public override bool IsAllBusy()
    {
        // Built from sitPoints.Length. For example, 2 sit points give 3, and both bits must be set
        // for the part to count as all busy.
        int busyFlag = (1 << sitPoints.Length) - 1;
        return ((sits & busyFlag) == busyFlag) ? true : false;
    }

    /// <summary>
    /// 指定されたポイントが使用されているかどうかを返す
    /// </summary>
    /// <param name="entryPointIndex"></param>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ((sits & (1 << entryPointIndex)) == 0) ? false : true;
    }

    /// <summary>
    /// アニメーションを再生しているかどうかの判定　デコパーツのインスタンス単位で行う
    /// コンテンツ・デコパーツで対応して下さい
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    //-------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        sits = 0;
    }

    //-------------------------------------------
    /// <summary>
    /// 使用ビットフラグで指定されたビットを下す
    /// </summary>
    /// <param name="useMask"></param>
    public void Finish(int useMask)
    {
        // Clears only this user's bit. The rain keeps coming while any other bit is still set.
        sits &= ~useMask;
    }
    protected override void Update()
    {
        base.Update();

        //座ってたらエフェクト追加
        if (IsBusy() && Time.time >= m_NextRainDropTime)
        {
            // One CreateRainDrop coroutine starts every m_RainDropInterval while anyone sits,
            // each delayed by m_RainDropInterval.
            m_NextRainDropTime = Time.time + m_RainDropInterval;
            StartCoroutine(CreateRainDrop());
        }
    }

    //-----------------------------------
    //デコパーツが使えるかどうかを返す
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        Vector3 target = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; ++i)
        {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);

            int entryPointFlag = 1 << i;
            // Taken entries are skipped before the distance test.
            if ((sits & entryPointFlag) != 0)
            {
                continue;
            }
            if ((entryPoint - target).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            //------------ キャラクター遷移情報の生成
            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;
            // sitPoints is read at the entry index, so it needs at least as many elements as
            // entryPoints.
            param.sitPoint = RevisionTurn(sitPoints[i]);                                        //座る位置
            param.useMask = entryPointFlag;                                                                       //開始使用ビットフラグ
            param.minActionTime = minSitTime;                                                //最低滞在時間
            param.maxActionTime = maxSitTime;
            param.sleepPro = sleepPro;                                                           //居眠りする確率
            // The bit is claimed last, just before returning, and Finish(useMask) must be called
            // to free it.
            sits |= param.useMask;

            return CreateParam(changeState, param);
        }

        return null;
    }


    public System.Collections.IEnumerator CreateRainDrop()
    {
        yield return new WaitForSeconds(m_RainDropInterval);
        // One random index is used for both lists, so m_RainLinePoints must hold at least as many
        // elements as m_RainDropPoints.
        int randomId = Random.Range(0, m_RainDropPoints.Count);

        //簾を追加
        GameObject rainline = Instantiate(m_RainLine);
        rainline.transform.parent = this.transform;
        rainline.transform.localPosition = m_RainLinePoints[randomId].transform.localPosition;

        //しずくを追加
        GameObject raindrop = Instantiate(m_RainDrop);
        raindrop.transform.parent = this.transform;
        raindrop.transform.localPosition = m_RainDropPoints[randomId].transform.localPosition;

        // The coroutine stays alive until the rain line is destroyed, since a destroyed object
        // compares equal to null. The drop is not watched.
        while (rainline != null)
        {
            yield return null;
        }
    }
}
