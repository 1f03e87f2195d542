/*
 * Runs a reward decoration that takes one character at a time, and only while the reward state
 * from Rain2FrogEventUtil is LEVEL5. IsUsable sets the in-use flag that GetEntryPoints, IsBusy and
 * the animation checks read, and Finish clears it. Each frame, Update ticks every frog and
 * re-initialises when the object manager reports it is not fixed. It also asks all frogs to
 * disappear on the frame the state first becomes LEVEL4 or LEVEL5, judged against the state kept
 * from the previous frame.
 */
using UnityEngine;

/// <summary>
/// CCR報酬装飾家
/// </summary>
public class Rain2FrogEventReward : DecopartsManager
{
	/// <summary>
	/// 行動を選択する状態
	/// </summary>
	public enum ACTION_TYPE
	{
		NONE	= -2,
		WAIT	= -1,
		GLAD	= 0,
		DANCE	= 1,
		SING	= 2,
		MAX,
	}

	#region 定数、変数
	[SerializeField] private Vector3 m_EntryPoint;
	[SerializeField] private Vector3 m_waitPoint;
	[SerializeField] private Vector3 m_viewPoint;

	// 装飾家を使用しているか
	private bool						m_IsUsing;

	/// <summary>
	/// Compared with m_NowState in Update to find the frame on which the reward state changes.
	/// </summary>
	private Rain2FrogEventUtil.STATE	m_PrevState;		// 前回の状態保持
	[SerializeField] private EventBreedRain2Frog[] m_frogs;		// 描画するカエル

	/// <summary>
	/// Re-queried on every read, so separate reads within one call can see a state that has just
	/// changed.
	/// </summary>
	private Rain2FrogEventUtil.STATE m_NowState {
		get {
			return Rain2FrogEventUtil.GetRewardState();
		}
	}

	private Rain2FrogEventUtil.STATE LEVEL4 {
		get {
			return Rain2FrogEventUtil.STATE.LEVEL4;
		}
	}

	private Rain2FrogEventUtil.STATE LEVEL5 {
		get {
			return Rain2FrogEventUtil.STATE.LEVEL5;
		}
	}
	#endregion 定数、変数

	#region DecopartsManagerインターフェース実装
	/// <summary>
	/// 入り口座標を取得
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		// Returning null offers no entry point while a character is using the decoration or the
		// state is not LEVEL5.
		if (m_IsUsing) return null;
		if (m_NowState != LEVEL5) return null;
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public Vector3 GetEntryPoint() {
		return TransformPoint(m_EntryPoint);
	}

	public Vector3 GetWaitPoint() {
		return TransformPoint(m_waitPoint);
	}

	public Vector3 GetViewPoint() {
		return TransformPoint(m_viewPoint);
	}
	
	public ObjectManager GetObjectManager()
	{
		return objManager;
	}

	/// <summary>
	/// 使用中かを返す
	/// </summary>
	/// <returns>使用中か</returns>
	public override bool IsBusy()
	{
		return m_IsUsing;
	}

	/// <summary>
	/// すべての入り口が使用中かを返す。
	/// </summary>
	/// <returns></returns>
	public override bool IsAllBusy()
	{
		return this.IsBusy();
	}

	/// <summary>
	/// 入り口番号で使用中かを返す
	/// </summary>
	/// <param name="entryPointIndex"></param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// The index is ignored because the decoration has only the single entry point
		// m_EntryPoint.
		return this.IsBusy();
	}

	/// <summary>
	/// 装飾家のアニメーションを再生中かを返す。
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation()
	{
		return this.IsAllBusy ();
	}
	/// <summary>
	/// 終了処理
	/// </summary>
	public void Finish()
	{
		m_IsUsing = false;
	}
	#endregion DecopartsManagerインターフェース実装

	#region MonoBehaviourメソッド
	protected override void Awake()
	{
		base.Awake();

		Initialize();
	}

	protected override void Update()
	{ 
		base.Update();

		foreach (EventBreedRain2Frog frog in m_frogs) {
			frog.OnUpdate();
		}
		// 表示位置、向きを変更されていた場合は無効化
		if (objManager != null && !objManager.IsFixed())
		{
			// Initialize clears the in-use flag and asks every frog to disappear, and this repeats
			// every frame for as long as IsFixed returns false.
			Initialize();
		}

		// 状態が切り替わった場合はリセットする
		if (m_PrevState != LEVEL5 && m_NowState == LEVEL5) {
			ResetObject();
			//アニマル配置
			UpdateLevel5();
		}
		if (m_PrevState != LEVEL4 && m_NowState == LEVEL4) {
			ResetObject();
		}
		// Must come after both checks so that the next frame compares against this frame's state.
		m_PrevState = m_NowState;
	}

	protected override void OnChangePosition()
	{
		Initialize();
	}

	protected override void OnChangeTurn()
	{
		Initialize();
	}

	public override void OnObjectTurn()
	{
	}

	private void UpdateLevel5() {
		for (int i = 0; i < m_frogs.Length; i++) {
		}
	}
	#endregion MonoBehaviourメソッド

	private void Initialize()
	{
		m_IsUsing = false;
		ResetObject();
	}

	/// <summary>
	/// 使用できる場合はそれぞれの処理を行うこと
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy()) return null;
		if (m_NowState != LEVEL5) return null;

		// キャラと入り口の距離を確認
		Vector3 charaLocalPosition = (chara.transform.localPosition - this.transform.localPosition);
		// Squared distances are compared, so no square root is needed; a character that is too far
		// away is refused before the flag is set.
		if (((RevisionTurn(m_EntryPoint)) - charaLocalPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) return null;

		// Set before the parameters are returned, so IsUsable, GetEntryPoints and IsBusy treat the
		// decoration as taken until Finish runs.
		m_IsUsing = true;

		CharacterState state = CharacterState.EventBreedRain2Frog_Free;
		Param returnParam = new Param (this, this, state);
		return CreateParam(state, returnParam);
	}

	/// <summary>
	/// アニメーションしていいか
	/// </summary>
	/// <returns></returns>
	public override bool IsAnimationEnable() { 
		return (this.IsBusy() == false);
	}

	/// <summary>
	/// タップ演出のアニメーション
	/// </summary>
	public void PlayTapAnimation() {
		if (m_IsUsing == false) {
			if (m_NowState == LEVEL5) {
				var animation = this.GetComponent<Animation>();
				animation.Play("DecopartsTap");
			}
		}
	}

	/// <summary>
	/// 次に実行するアニメーションの取得
	/// </summary>
	/// <param name="prevActionType"></param>
	/// <returns></returns>
	public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType)
	{
		// With int arguments Range returns 0 to 99, so GLAD gets 34 values (0–33), DANCE gets 33
		// (34–66) and SING gets 33 (67–99); prevActionType plays no part in the choice.
		int percent = UnityEngine.Random.Range(0, 100);
		if (percent <= 33) {
			return ACTION_TYPE.GLAD;
		}
		else if (percent <= 66) {
			return ACTION_TYPE.DANCE;
		}
		else {
			return ACTION_TYPE.SING;
		}
	}

	/// <summary>
	/// 隠す
	/// </summary>
	public void ResetObject()
	{
		ResetAnimal();
	}
	/// <summary>
	/// （再）表示
	/// </summary>
	public void StartObject()
	{
		StartAnimal();
	}
	/// <summary>
	/// Animal全部消す。
	/// </summary>
	private void ResetAnimal() 
	{
		for ( int i = 0; i < m_frogs.Length; ++i ) {
			m_frogs[i].RequestDisappear();
		}
	}
	/// <summary>
	/// Animal全部表示
	/// </summary>
	private void StartAnimal() 
	{
		for ( int i = 0; i < m_frogs.Length; ++i ) {
			m_frogs[i].RequestAppear ();
		}
	}

	/// <summary>
	/// ターン処理
	/// </summary>
	/// <param name="p"></param>
	/// <returns></returns>
	private Vector3 TurnPosition(Vector3 p)
	{
		// Mirrors x only when IsTurned is true; for example, (2, 0, 1) becomes (-2, 0, 1).
		return (!IsTurned()) ? (p) : (new Vector3(p.x * -1, p.y, p.z));
	}
}
