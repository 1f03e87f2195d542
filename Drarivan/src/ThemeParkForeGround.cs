/*
 * Manages a seating part whose seats are tracked as bits in sits. IsUsable picks the first free
 * seat whose turned entry point is within ENTRY_DISTANCE_LIMIT_SQR of the character, sets its bit
 * and returns the sit position and timing through CreateParam. Finish clears the bits again.
 * entryPoints and sitPoints are parallel arrays indexed by seat.
 */
using UnityEngine;

public class ThemeParkForeGround : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitPoint;
        /// <summary>
        /// Single seat bit, 1 &lt;&lt; index, which Finish clears.
        /// </summary>
        public int useMask;
        public float minActionTime;
        public float maxActionTime;
        /// <summary>
        /// Copied from the serialized sleepPro setting, 50 by default.
        /// </summary>
        public int sleepPro;
        public BowlType bowlType;
        public int index;
    }
    public enum BowlType
    {
        DEFAULT,            //　茶色い器。基本これ
        GRASSFLOAT,			// 緑色の器
    };

    [SerializeField]
    private Vector3[] entryPoints;
    [SerializeField]
    private Vector3[] sitPoints;
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_ThemeParkForeGround;
    [SerializeField]
    private float sideSitTime = 0.8f;
    [SerializeField]
    private float sideSitStartTiming = 0.7f;
    [SerializeField]
    private float minSitTime = 5.0f;
    [SerializeField]
    private float maxSitTime = 10.0f;
    [SerializeField]
    private int sleepPro = 50;
    [SerializeField]
    private BowlType currentBowlType = BowlType.DEFAULT;
    /// <summary>
    /// Bitmask of occupied seats. Bit i is set from IsUsable until Finish clears it.
    /// </summary>
    private int sits;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy()
    {
        return (sits != 0);
    }

    public override bool IsAllBusy()
    {
        // The mask comes from the sitPoints count. For example, 2 seats give 0b11, so all busy
        // means both bits are set.
        int mask = (1 << sitPoints.Length) - 1;
        return ((sits & mask) == mask);
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ((sits & (1 << entryPointIndex)) != 0);
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    protected override void Awake()
    {
        base.Awake();

        sits = 0;
    }

    public void Finish(int useMask)
    {
        sits &= ~useMask;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // There is no early full check; the loop below skips occupied seats itself and returns
        // null if none qualifies.
        Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; i++)
        {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            {
                int mask = 1 << i;
                if ((sits & mask) != 0)
                {
                    continue;
                }

                if ((entryPoint - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                {
                    continue;
                }

                // チケットの登録
                RoutineParam routineParam = new RoutineParam();
                routineParam.entryPoint = entryPoint;
                routineParam.sitPoint = RevisionTurn(sitPoints[i]);
                routineParam.useMask = mask;
                routineParam.minActionTime = minSitTime;
                routineParam.maxActionTime = maxSitTime;
                routineParam.sleepPro = sleepPro;
                routineParam.bowlType = currentBowlType;
                routineParam.index = i;
                // The seat is marked taken before returning, so the next caller is offered another
                // seat.
                sits |= routineParam.useMask;
                return CreateParam(changeState, routineParam);
            }
        }

        return null;
    }
}
