/*
 * A single-seat chair. IsUsable takes one character that stands within range of the turned entry
 * point, sets sleep, and returns the entry, sit and sleep points. Every busy query reads sleep,
 * and Finish clears it so the next character can sit.
 */
using UnityEngine;

public class BeachChair : DecopartsManager
{
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_BeachChair;
	[SerializeField]
	public Vector3 entryPoint;
	[SerializeField]
	public Vector3 sitPoint;
	[SerializeField]
	public Vector3 sleepPoint;
    [SerializeField]
    public float sitTime = 0.8f;           //カウチに座る時間
    [SerializeField]
    public float sitStartTiming = 0.7f;    //カウチの座るアニメ開始タイミング
    [SerializeField]
    public float minSleepTime = 10.0f;      //寝てる時間 最小値
    [SerializeField]
    public float maxSleepTime = 20.0f;      //寝てる時間 最大値
    [SerializeField]
    public float maxSwingSpeed = 30.0f;     //摩擦によるブランコの最高速度
    [SerializeField]
    public float swingAccele = 10.0f;        //加速度(使わない)
    [SerializeField]
    public float swingCofficient = 1.2f;    //ブランコ(振り子運動遅延)  予備動作で取得した角度に(ui.angle / Swing)が最高速度となる。
    [SerializeField]
    public float firstSwingSpeed = 10.0f;   //最初の加速度
	[SerializeField]
	public float maxSwingAngle = 60.0f;     //ブランコのふられる角度
	[SerializeField]
	public float swingOffset = 1.2f;        //ブランコの初期オフセット

	private bool sleep;


	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public Vector3 sleepPoint;
	}


	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { entryPoint });
	}

	public override bool IsBusy()
	{
		return sleep;
	}

	public override bool IsAllBusy () {
		return sleep;
	}

	public override bool IsBusyByEntryPoint (int i) {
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
		sleep = false;
	}

	protected override Param IsUsable(Character chara)
	{
		if (sleep) {
			return null;
		}
		Vector3 vec = chara.transform.localPosition - transform.localPosition;

		Vector3 pos = RevisionTurn(entryPoint);
		if ((pos-vec).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
			return null;
		}

		// The seat counts as taken from the moment the character is accepted, not from when it
		// sits.
		sleep = true;
		RoutineParam param = new RoutineParam();
		// These points are turned offsets from the chair, passed through RevisionTurn only and not
		// through TransformPoint.
		param.entryPoint	= pos;
		param.sitPoint		= RevisionTurn(sitPoint);
		param.sleepPoint	= RevisionTurn(sleepPoint);
		return CreateParam(changeState, param);
	}
	
}
