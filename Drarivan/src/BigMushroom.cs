/*
 * A mushroom decoration part with two entries: entry 0 leads to a sit routine and entry 1 to a
 * sleep routine. m_playingBitFlag holds one bit per occupied entry. IsUsable sets the bit for the
 * entry it gives out and Finish clears it with the `useMask` stored in RoutineParam.
 * IsAnimationEnable refuses new access while any entry is in use, so the part accepts one
 * character at a time through that check.
 */
using UnityEngine;

//-------------------------------------------------------------------
/// <summary>
/// デコパーツ　くつろぎの部屋　えのき　よわいおばけきのこ
/// </summary>
public class BigMushroom : DecopartsManager
{
    //////////////////////////////////////////////////////////////////////
    // 公開パラメータ
    [SerializeField]
    private Vector3[] m_EntryPoints;//キャラクターの座標
    /// <summary>
    /// Indexed by entry number, so entry 0 reads m_SitParams[0].
    /// </summary>
    [SerializeField]
    private SitParams[] m_SitParams;
    /// <summary>
    /// Indexed by the entry number minus m_SitParams.Length. With one sit entry, entry 1 reads
    /// m_Sleeps[0].
    /// </summary>
    [SerializeField]
    private SleepParams[] m_Sleeps;
    //////////////////////////////////////////////////////////////////////

    private int m_playingBitFlag;

    //-----------------------
    [System.Serializable]
    public class SitParams
    {
        public Vector3 sitPoint;
        public Vector3 sitLandPoint;
        public float sitTiming;
        public float sitTime;
        public float minTime;
        public float maxTime;
    }
    [System.Serializable]
    public class SleepParams
    {
        public Vector3 point;
        public float minTime;
        public float maxTime;
    }
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitPoint;
        public Vector3 sitLandPoint;
        public float sitTiming;
        public float sitTime;
        public float minSitTime;
        public float maxSitTime;
        public Vector3 sleepPoint;
        public float minSleepTime;
        public float maxSleepTime;

        public int useMask;
        public CharaAnime animeType;
    }

    /// <summary>
    /// 接続ポイント数を返す
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }
    /// <summary>
    /// 全体で一カ所でも使用されていたらtrueを返す
    /// </summary>
    public override bool IsBusy()
    {
        return (m_playingBitFlag != 0) ? true : false;
    }

    /// <summary>
    /// 全体で全部が使用されていたらtrueを返す
    /// </summary>
    public override bool IsAllBusy()
    {
        // Mask covering all entries. For example, 2 entries give (1 << 2) - 1 = 3.
        int busyFlag = (1 << m_EntryPoints.Length) - 1;
        return ((m_playingBitFlag & busyFlag) == busyFlag) ? true : false;
    }

    /// <summary>
    /// 指定されたポイントが使用されているかを返す
    /// </summary>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ((m_playingBitFlag & (1 << entryPointIndex)) == 0) ? false : true;
    }

    /// <summary>
    /// アニメーションを再生しているかどうかの判定　デコパーツのインスタンス単位で行う
    /// コンテンツ・デコパーツで対応して下さい
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }
    /// <summary>
    /// キャラクターのアクセスを受付けるかどうかの判定
    /// </summary>
    public override bool IsAnimationEnable()
    {
        // Returns false as soon as one entry is taken, even though IsAllBusy may still be false.
        return (IsBusy() == true) ? false : true;
    }

    protected override void Awake()
    {
        base.Awake();
        m_playingBitFlag = 0;
        // Assigned after base.Awake, so it replaces any value the base set there.
        attractsWhenCall = 2;
    }

    public void Finish(int useMask)
    {
        // Clears only the bits in useMask and leaves the other entries occupied.
        m_playingBitFlag = m_playingBitFlag & ~useMask;
    }


    //-----------------------------------
    //使えるかどうか
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        Vector3 target = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Length; ++i)
        {
            // Occupied entries are skipped before the distance test.
            if (IsBusyByEntryPoint(i) == true)
            {
                continue;
            }
            Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);

            if ((entryPoint - target).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;

            // Only entries 0 and 1 get routine data. Any other index returns a param with just
            // entryPoint, useMask and the default animeType.
            switch (i)
            {
                case 0:
                    param.sitPoint = RevisionTurn(m_SitParams[i].sitPoint);
                    param.sitLandPoint = RevisionTurn(m_SitParams[i].sitLandPoint);
                    param.sitTiming = m_SitParams[i].sitTiming;
                    param.sitTime = m_SitParams[i].sitTime;
                    param.minSitTime = m_SitParams[i].minTime;
                    param.maxSitTime = m_SitParams[i].maxTime;
                    param.animeType = CharaAnime.Sit;
                    break;
                case 1:
                    // Example: with m_SitParams.Length = 1, i = 1 gives index 0 into m_Sleeps.
                    param.sleepPoint = RevisionTurn(m_Sleeps[i - m_SitParams.Length].point);
                    param.minSleepTime = m_Sleeps[i - m_SitParams.Length].minTime;
                    param.maxSleepTime = m_Sleeps[i - m_SitParams.Length].maxTime;
                    param.animeType = CharaAnime.Sleeping;
                    break;
            }

            // The entry's bit is stored for Finish and claimed right away, so the next character
            // looks at the other entries.
            param.useMask = (1 << i);
            m_playingBitFlag |= param.useMask;

            return CreateParam(CharacterState.Decoparts_BigMushroom, param);
        }

        // Null means no free entry lies within ENTRY_DISTANCE_LIMIT_SQR of the character.
        return null;
    }
}
