/*
 * Gives characters walk, sit or sleep actions on a jungle gym, one per entry point, with each
 * entry tracked as one bit of m_playingBitFlag. IsUsable claims the first free entry in reach and
 * fills a RoutineParam from the walk, sit or sleep data that entry's index selects; Finish clears
 * the given mask. All the busy queries read that same bit set, so animation is enabled only while
 * no entry is taken.
 */
using System;
using UnityEngine;

public class JungleGym : DecopartsManager
{
    [SerializeField]
    private Vector3[] m_entryPoints;

    [SerializeField]
    private JungleGym.WalkParams[] m_Walks;

    [SerializeField]
    private JungleGym.SitParams[] m_SitParams;

    [SerializeField]
    private JungleGym.SleepParams[] m_Sleeps;

    /// <summary>
    /// Bit i is set while entry i is taken.
    /// </summary>
    private int m_playingBitFlag;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_entryPoints);
    }

    public override bool IsBusy()
    {
        return this.m_playingBitFlag != 0;
    }

    public override bool IsAllBusy()
    {
        // Example: 8 entries give (1 << 8) - 1 = 255, so this is true only when all 8 bits are
        // set.
        int allMask = (1 << this.m_entryPoints.Length) - 1;
        return (this.m_playingBitFlag & allMask) == allMask;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (this.m_playingBitFlag & 1 << entryPointIndex) != 0;
    }

    /// <summary>
    /// Reports playing only when every entry is taken, whereas IsAnimationEnable needs every entry
    /// free.
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return this.IsAllBusy();
    }

    public override bool IsAnimationEnable()
    {
        return !this.IsBusy();
    }

    protected override void Awake()
    {
        base.Awake();
        this.m_playingBitFlag = 0;
        this.attractsWhenCall = 4;
    }

    /// <summary>
    /// Clears every bit in useMask; passing a RoutineParam's useMask frees that entry.
    /// </summary>
    public void Finish(int useMask)
    {
        this.m_playingBitFlag &= ~useMask;
    }

    /// <summary>
    /// Scans entries in order and claims the first free one whose turned entry point is within
    /// ENTRY_DISTANCE_LIMIT_SQR in full 3D. Returns null otherwise.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;
        for (int i = 0; i < this.m_entryPoints.Length; i++)
        {
            if (!this.IsBusyByEntryPoint(i))
            {
                Vector3 entryPoint = RevisionTurn(this.m_entryPoints[i]);
                if ((entryPoint - charaPos).sqrMagnitude <= DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR)
                {
                    JungleGym.RoutineParam routineParam = new JungleGym.RoutineParam();
                    // Stored as the turned local offset, without TransformPoint.
                    routineParam.entryPoint = entryPoint;
                    // Index fixes the action. Entry 0 walks with m_Walks[0]; entries 1 to 6 sit
                    // with m_SitParams[i - m_Walks.Length]; entry 7 sleeps with m_Sleeps[i - sit
                    // count - walk count], which is m_Sleeps[0] with 1 walk and 6 sits. Any entry
                    // past 7 gets only its entry point and mask.
                    switch (i)
                    {
                        case 0:
                            {
                                // Each path point is turned so the walk mirrors with the part.
                                Vector3[] walkPathes = new Vector3[this.m_Walks[i].pathes.Length];
                                for (int j = 0; j < this.m_Walks[i].pathes.Length; j++)
                                {
                                    walkPathes[j] = this.RevisionTurn(this.m_Walks[i].pathes[j]);
                                }
                                routineParam.walkPathes = walkPathes;
                                routineParam.walkActionIndex = this.m_Walks[i].actionIndex;
                                routineParam.minWalkActionTime = this.m_Walks[i].minTime;
                                routineParam.maxWalkActionTime = this.m_Walks[i].maxTime;
                                routineParam.animeType = CharaAnime.Walk;
                                break;
                            }
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                            routineParam.sitPoint = this.RevisionTurn(this.m_SitParams[i - this.m_Walks.Length].point);
                            routineParam.sitRotatePoint = this.RevisionTurn(this.m_SitParams[i - this.m_Walks.Length].rotatePoint);
                            routineParam.sitLandPoint = this.RevisionTurn(this.m_SitParams[i - this.m_Walks.Length].landPoint);
                            routineParam.minSitTime = this.m_SitParams[i - this.m_Walks.Length].minTime;
                            routineParam.maxSitTime = this.m_SitParams[i - this.m_Walks.Length].maxTime;
                            routineParam.animeType = CharaAnime.Sit;
                            break;
                        case 7: 
                            routineParam.sleepPoint = this.RevisionTurn(this.m_Sleeps[i - this.m_SitParams.Length - this.m_Walks.Length].point);
                            routineParam.minSleepTime = this.m_Sleeps[i - this.m_SitParams.Length - this.m_Walks.Length].minTime;
                            routineParam.maxSleepTime = this.m_Sleeps[i - this.m_SitParams.Length - this.m_Walks.Length].maxTime;
                            routineParam.animeType = CharaAnime.Sleeping;
                            break;
                    }
                    routineParam.useMask = 1 << i;
                    this.m_playingBitFlag |= routineParam.useMask;
                    return base.CreateParam(CharacterState.Decoparts_JungleGym, routineParam);
                }
            }
        }
        return null;
    }

    [Serializable]
    public class WalkParams
    {
        public int actionIndex;

        public Vector3[] pathes;

        public float minTime;

        public float maxTime;
    }

    [Serializable]
    public class SitParams
    {
        public Vector3 landPoint;

        public Vector3 rotatePoint;

        public Vector3 point;

        public float minTime;

        public float maxTime;
    }

    [Serializable]
    public class SleepParams
    {
        public Vector3 point;

        public float minTime;

        public float maxTime;
    }

    /// <summary>
    /// Only the fields for the chosen animeType are filled; the rest keep their defaults.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;

        public int walkActionIndex;

        public Vector3[] walkPathes;

        public float minWalkActionTime;

        public float maxWalkActionTime;

        public Vector3 sitPoint;

        public Vector3 sitRotatePoint;

        public Vector3 sitLandPoint;

        public float minSitTime;

        public float maxSitTime;

        public Vector3 sleepPoint;

        public float minSleepTime;

        public float maxSleepTime;

        public int useMask;

        public CharaAnime animeType;
    }
}
