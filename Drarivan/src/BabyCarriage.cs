/*
 * Lets a single character use a baby carriage, with one entry point and a sleep flag as the whole
 * occupancy state. IsUsable sets the flag when the character is close enough, and hands out
 * rotated entry, sit and sleep points plus the sheet setting for changeState; Finish clears it.
 * OpenBlind and CloseBlind each leave exactly one of the two blind objects active.
 */
using UnityEngine;


public class BabyCarriage : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public Vector3 sleepPoint;
		public bool isOpenSheet;
    }

	[SerializeField]
	public Vector3 entryPoint;
	[SerializeField]
	public Vector3 sitPoint;
	[SerializeField]
	public Vector3 sleepPoint;

	[SerializeField]
	public float sitTime = 0.8f;
	[SerializeField]
	public float sitStartTiming = 0.7f;
	[SerializeField]
	public float minSleepTime = 10.0f;
	[SerializeField]
	public float maxSleepTime = 20.0f;

	/// <summary>
	/// Set by IsUsable and cleared by Finish. Every busy check returns it, so a second character is
	/// refused until Finish.
	/// </summary>
	private bool sleep = false;

    [SerializeField]
    private GameObject closeBlindObject = null;
    [SerializeField]
    private GameObject openBlindObject = null;
    [SerializeField]
    private bool m_isOpenSheet = false;

    [SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_BabyCarriage;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { entryPoint });
	}

	public override bool IsBusy()
	{
		return sleep;
	}
	public override bool IsAllBusy()
	{
		return sleep;
	}
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	public void Finish()
	{
		sleep = false;
	}


	protected override void Awake()
	{
		base.Awake();
		this.sleep = false;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (sleep)
		{
			return null;
		}

		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		Vector3 thresholdPoint = RevisionTurn(entryPoint);
		if ((thresholdPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}

		// The flag is claimed before the param is handed out, so the carriage stays blocked until
		// Finish is called.
		this.sleep = true;
		RoutineParam param = new RoutineParam();
		param.entryPoint = thresholdPoint;
		param.sitPoint = RevisionTurn(sitPoint);
		param.sleepPoint = RevisionTurn(sleepPoint);
        param.isOpenSheet = m_isOpenSheet;
		
		return CreateParam(changeState, param);
    }

    public void OpenBlind()
    {
        openBlindObject.SetActive(true);
        closeBlindObject.SetActive(false);
    }

    public void CloseBlind()
    {
        closeBlindObject.SetActive(true);
        openBlindObject.SetActive(false);
    }
}
