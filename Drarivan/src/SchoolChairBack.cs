/*
 * Lets one character at a time sit on a chair. IsUsable picks a random seat index and accepts the
 * character only if it stands within one unit of that seat's entry point. It then sets used and
 * returns a RoutineParam with turn-adjusted points, sit timings and a random sit duration. Finish
 * clears used so the next character can sit.
 */
using UnityEngine;

public class SchoolChairBack : DecopartsManager {

	public class RoutineParam
    {
		public Vector3 entryPoint = Vector3.zero;
		public Vector3 middlePoint = Vector3.zero;
		public Vector3 actionPoint = Vector3.zero;
		public Vector3 exitPoint = Vector3.zero;

		public float sitStartTiming = 0.0f;
        public float sitdownTime = 0.0f;
        public float situpTime = 0.0f;

		public float actionTime = 0.0f;
    };

    [SerializeField]
    bool simultaneousUse = false;

    [SerializeField]
    private float minSitTime = 5.0f;
    [SerializeField]
    private float maxSitTime = 10.0f;

    [SerializeField]
    public Vector3[] entryPoints = null;
    [SerializeField]
    public Vector3[] middlePoints = null;
    [SerializeField]
    public Vector3[] sitPoints = null;
    [SerializeField]
    public Vector3[] exitPoints = null;

    [SerializeField]
    public float sitStartTiming;
    [SerializeField]
    public float sitdownTime;
    [SerializeField]
    public float situpTime;

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_SchoolChairBack;

    /// <summary>
    /// Single flag behind every busy query; seats are not tracked separately, so one occupant
    /// blocks them all.
    /// </summary>
    private bool used = false;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy()
    {
        return used;
    }

    public override bool IsAllBusy()
    {
        return IsBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (IsBusy());
    }

    protected override void Awake() {
        base.Awake();

        used = false;
    }

    public void Finish()
    {
        used = false;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if(used)
            return null;

        Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;

        // Only this one random seat is tried, so a character standing near a different seat is
        // rejected on this call. middlePoints, sitPoints and exitPoints need at least
        // entryPoints.Length elements.
        int i = UnityEngine.Random.Range(0, entryPoints.Length);

        Vector3 entryPos = RevisionTurn(entryPoints[i]);
        Vector3 exitPos = RevisionTurn(exitPoints[i]);

        // Compares the squared distance with 1.0, which means within one unit in local space.
        if ((entryPos - charaPos).sqrMagnitude > 1.0f)
            return null;

        used = true;

        RoutineParam rp = new RoutineParam();
        rp.entryPoint = RevisionTurn(entryPoints[i]);
        rp.middlePoint = RevisionTurn(middlePoints[i]);
        rp.actionPoint = RevisionTurn(sitPoints[i]);
        rp.exitPoint = exitPos;
        rp.sitStartTiming = this.sitStartTiming;
        rp.sitdownTime = this.sitdownTime;
        rp.situpTime = this.situpTime;
        // Random sit duration between minSitTime and maxSitTime, 5 to 10 with the defaults.
        rp.actionTime = UnityEngine.Random.Range(this.minSitTime, this.maxSitTime);

        return CreateParam(this.changeState, rp);
    }
}
