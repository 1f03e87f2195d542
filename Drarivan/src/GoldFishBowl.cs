/*
 * Offers a set of seats at a bowl, where seat i pairs entryPoints[i] with sitPoints[i] and owns
 * bit i of sits. IsUsable gives a nearby character the first free seat in range and passes this
 * part's sit-time range, sleepPro and currentBowlType in a RoutineParam. Finish frees the bits it
 * was given.
 */
using UnityEngine;

public class GoldFishBowl : DecopartsManager
{
    public enum BowlType
    {
        DEFAULT,
        GRASSFLOAT,
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitPoint;
        public int useMask;
        public float minActionTime;
        public float maxActionTime;
        public int sleepPro;
        public BowlType bowlType = BowlType.DEFAULT;
    }

    /// <summary>
    /// Indexed together with sitPoints, so sitPoints needs at least as many entries as this array.
    /// </summary>
    [SerializeField] private Vector3[] entryPoints;
    [SerializeField] private Vector3[] sitPoints;
    [SerializeField] private CharacterState changeState = CharacterState.Decoparts_GoldFishBowl;
    [SerializeField] private float sideSitTime = 0.8f;
    [SerializeField] private float sideSitStartTiming = 0.7f;
    [SerializeField] private float minSitTime = 5.0f;
    [SerializeField] private float maxSitTime = 10.0f;
    [SerializeField] private int sleepPro = 50;
    [SerializeField] private BowlType currentBowlType = BowlType.DEFAULT;

    /// <summary>
    /// Bitmask of taken seats, with bit i for seat i.
    /// </summary>
    private int sits;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy()
    {
        return sits != 0;
    }

    /// <summary>
    /// For example, 2 sit points give mask 3; with only seat 0 taken, sits is 1, so the bowl is not
    /// all busy and IsBusyByEntryPoint(1) is false.
    /// </summary>
    public override bool IsAllBusy()
    {
        var value = (1 << sitPoints.Length) - 1;
        return (sits & value) == value;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (sits & (1 << entryPointIndex)) != 0;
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

    /// <summary>
    /// Taken seats are skipped inside the loop, and null comes back when no seat is both free and
    /// within ENTRY_DISTANCE_LIMIT_SQR of the character's local offset.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        var diff = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; ++i)
        {
            var entry = RevisionTurn(entryPoints[i]);
            var mask = 1 << i;

            if ((sits & mask) != 0)
            {
                continue;
            }
            if ((entry - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // minSitTime and maxSitTime become the action-time range.
            var param = new RoutineParam
            {
                entryPoint = entry,
                sitPoint = RevisionTurn(sitPoints[i]),
                useMask = mask,
                minActionTime = minSitTime,
                maxActionTime = maxSitTime,
                sleepPro = this.sleepPro,
                bowlType = this.currentBowlType
            };

            // The seat is marked taken before returning; Finish(useMask) frees it again.
            sits |= param.useMask;
            return CreateParam(changeState, param);
        }

        return null;
    }
}
