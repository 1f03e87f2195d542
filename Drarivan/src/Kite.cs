/*
 * Tracks a kite decoration where each entry point can hold one character, using one bit per spot
 * in the sits mask. IsUsable reserves the first free, nearby spot and returns its RoutineParam
 * through CreateParam. Finish later clears those bits, and every busy query reads the same mask,
 * so a spot stays taken until Finish gets the useMask that IsUsable stored. Separate methods
 * switch between the static object and the Appear, Disappear and Flying clips.
 */
using UnityEngine;

public class Kite : DecopartsManager
{
    [SerializeField] private Vector3[] entryPoints;
    [SerializeField] private Vector3[] actionPoints;
    /// <summary>
    /// Bit i is set while entry point i is reserved; zero means nobody is using the kite.
    /// </summary>
    private int sits;
    [SerializeField] private GameObject stableObject;
    [SerializeField] private Animation kiteAnimation;

    [SerializeField] private CharacterState changeState = CharacterState.Decoparts_Kite;

    [SerializeField] private float sideSitTime = 0.8f;
    [SerializeField] private float sideSitStartTiming = 0.7f;

    [SerializeField] private float minSitTime = 5;
    [SerializeField] private float maxSitTime = 10;
    [SerializeField] private int sleepPro = 50;
    [SerializeField] private KiteType currentBowlType;
    [SerializeField] private string ANIM_PREFIX = string.Empty;

    public enum KiteType
    {
        DEFAULT = 0
    }

    /// <summary>
    /// Data handed to the character routine; useMask is the bit that must be passed back to Finish.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public int useMask;
        public float minActionTime;
        public float maxActionTime;
        public int sleepPro;
        public KiteType bowlType;
    }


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
        // One bit per action point: with 3 action points (1 << 3) - 1 = 7, so the kite is all busy
        // only when bits 0, 1 and 2 are set.
        int mask = (1 << actionPoints.Length) - 1;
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


    public void PlayAppearAnimation()
    {
        // Does nothing unless both objects are assigned and a prefix is set, because clip names
        // are built as prefix plus a suffix.
        if ((stableObject == null) || (kiteAnimation == null) || (ANIM_PREFIX == string.Empty))
        {
            return;
        }

        stableObject.SetActive(false);

        kiteAnimation.Stop();
        kiteAnimation.Play(ANIM_PREFIX + "_Appear");
    }


    public void PlayDisappearAnimation()
    {
        if ((stableObject == null) || (kiteAnimation == null) || (ANIM_PREFIX == string.Empty))
        {
            return;
        }

        kiteAnimation.Stop();
        kiteAnimation.Play(ANIM_PREFIX + "_Disappear");

        // The static object is shown again as soon as the disappear clip starts.
        stableObject.SetActive(true);
    }


    public void PlayFlyingAnimation()
    {
        if ((stableObject == null) || (kiteAnimation == null) || (ANIM_PREFIX == string.Empty))
        {
            return;
        }

        kiteAnimation.Stop();
        kiteAnimation.Play(ANIM_PREFIX + "_Flying");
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

    protected override Param IsUsable(Character chara)
    {
        // Character offset from the kite, compared against entry points that are passed through
        // RevisionTurn.
        Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < (entryPoints.Length); ++i)
        {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);

            int useMask = (1 << i);
            if ((sits & useMask) != 0)
            {
                continue;
            }

            if (((entryPoint - charaPosition).sqrMagnitude) > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            RoutineParam routineParam = new RoutineParam();
            routineParam.entryPoint = entryPoint;
            routineParam.actionPoint = RevisionTurn(actionPoints[i]);
            routineParam.useMask = useMask;
            routineParam.minActionTime = minSitTime;
            routineParam.maxActionTime = maxSitTime;
            routineParam.sleepPro = sleepPro;
            routineParam.bowlType = currentBowlType;

            // The bit is set before returning so no second character can claim the same spot; null
            // is returned when no free spot is close enough.
            sits |= routineParam.useMask;

            return CreateParam(changeState, routineParam);
        }
        return null;
    }
}
