/*
 * Lets one character at a time ride a cloud decoration. A single m_IsUsing flag stands for the
 * whole object, so every busy query returns that flag and IsUsable gives out at most one claim
 * until Finish resets it. A claim takes the first entry point within ENTRY_DISTANCE_LIMIT_SQR of
 * the character. It pairs that entry with the first step and sit points and the timing values in a
 * RoutineParam for the CloudRide state. Param1 to Param6 expose extra inspector values read-only,
 * and the tap methods play named Animation clips only when nothing is playing.
 */
using UnityEngine;

public class CloudRide : DecopartsManager {
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 stepPoint;
		public Vector3 sitPoint;
		public float lookAroundMinTime;
		public float lookAroundMaxTime;
		public float sitParsent;
		public float minSitTime;
		public float maxSitTime;
		public float stayAnimTime;
	};
	
	[SerializeField]
	private Vector3[] m_EntryPoints;
	/// <summary>
	/// Only element 0 of m_StepPoints and m_SitPoints is read, whichever entry matched, so each
	/// array needs at least one element.
	/// </summary>
	[SerializeField]
	private Vector3[] m_StepPoints;
	[SerializeField]
	private Vector3[] m_SitPoints;
	[SerializeField]
	private float m_LookAroundMinTime = 1.5f;
	[SerializeField]
	private float m_LookAroundMaxTime = 5f;
	[SerializeField]
	private float m_SitParsent = 0.5f;
	[SerializeField]
	private float m_MinSitTime = 5f;
	[SerializeField]
	private float m_MaxSitTime = 0f;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_CloudRide;
	[SerializeField]
	private float m_param1 = 0f;
	[SerializeField]
	private float m_param2 = 0f;
	[SerializeField]
	private float m_param3 = 0f;
	[SerializeField]
	private float m_param4 = 0f;
	[SerializeField]
	private float m_param5 = 0f;
	[SerializeField]
	private float m_param6 = 0f;
	
	/// <summary>
	/// True from a successful IsUsable until Finish; this one flag covers all entry points.
	/// </summary>
	private bool m_IsUsing;

	/// <summary>
	/// Read-only access to the serialized values m_param1 to m_param6.
	/// </summary>
	public float Param1 {
		get {
			return m_param1;
		}
	}
	
	public float Param2 {
		get {
			return m_param2;
		}
	}
	
	public float Param3 {
		get {
			return m_param3;
		}
	}
	
	public float Param4 {
		get {
			return m_param4;
		}
	}
	
	public float Param5 {
		get {
			return m_param5;
		}
	}
	
	public float Param6 {
		get {
			return m_param6;
		}
	}
	
	private Animation animation;
	/// <summary>
	/// Looks up the Animation component on first use and caches it.
	/// </summary>
	public Animation m_Animation
	{
		get {
			if (animation == null) {
				animation = this.GetComponent<Animation>();
			}
			return animation;
		}
	}

	/// <summary>
	/// 次のステートで使用するパラメータをVector3配列型で返します。
	/// </summary>
	/// <returns>The entry points.</returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}
	
	/// <summary>
	/// このデコパーツを使用しているかどうかを取得します。
	/// このデコパーツに出現するなんらかのキャラが、真のときに使用中。
	/// </summary>
	/// <returns>True の時、このデコパーツを使用しているキャラが存在います。</returns>
	public override bool IsBusy()
	{
		return m_IsUsing;
	}
	
	/// <summary>
	/// このデコパーツの利用可能なエントリーポイントの、全てのエントリーポイントを使用中かどうかを取得します。
	/// </summary>
	/// <returns>True の時、このデコパーツのエントリー数一杯のキャラが、います。</returns>
	public override bool IsAllBusy()
	{
		return IsBusy();
	}
	
	/// <summary>
	/// IsBusyByEntryPoint ですが、指定したエントリーポイントのみを評価します。
	/// </summary>
	/// <returns>指定したエントリーポイントのみを評価した結果。</returns>
	/// <param name="entryPointIndex">Entry point index.</param>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// The index is ignored, because one flag covers every entry.
		return IsAllBusy();
	}
	
	/// <summary>
	/// このデコパーツが表示を変更中、あるいは表示を変更する予定なのかを取得します。
	/// Effect_SetAnimation などで、要求されます。
	/// </summary>
	/// <returns>真のとき、表示を変更します。</returns>
	public override bool IsPlayingAnimation()
	{
		return this.IsAllBusy();
	}
	
	protected override void Awake()
	{
		base.Awake();
		m_IsUsing = false;
	}
	
	public void Finish()
	{
		m_IsUsing = false;
	}
	
	/// <summary>
	/// 次のキャラが出現するとき、出現位置に、登録済みのデコパーツが存在している場合に呼ばれます。
	/// 利用可能かどうかを判定します。
	/// </summary>
	/// <param name="chara">そのデコパーツに訪れるキャラクター.</param>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 subposition = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; ++i) {
			// 誰かがこのデコパーツを利用中かどうか判定します。
			if (m_IsUsing) {
				continue;
			}

			Vector3 start = RevisionTurn(m_EntryPoints[i]);

			// キャラの座標とデコパーツの座標との距離を計算し、制限内かどうかを判定します。
			if ((start - subposition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// 制限内ならば、RoutineParam を作成し、デコパーツを使用状態にします。
			CloudRide.RoutineParam param = new CloudRide.RoutineParam();
			param.entryPoint = start;
			param.stepPoint = RevisionTurn(m_StepPoints[0]);
			param.sitPoint = RevisionTurn(m_SitPoints[0]);
			param.lookAroundMinTime = m_LookAroundMinTime;
			param.lookAroundMaxTime = m_LookAroundMaxTime;
			param.sitParsent = m_SitParsent;
			param.minSitTime = m_MinSitTime;
			param.maxSitTime = m_MaxSitTime;

			// Claims the whole cloud, so later calls return null until Finish.
			m_IsUsing = true;
			
			return CreateParam(this.changeState, param);
		}
		return null;
	}

	public bool IsAnimating()
	{
		// Unity's == reports a destroyed component as null. Answering true here keeps the play
		// methods from touching its Animation.
		if (this == null) {
			return true;
		}
		
		return m_Animation.isPlaying;
	}

	public void PlayTapAnimation()
	{
		if (!IsAnimating()) {
			// Does nothing when the clip is missing or another clip is still playing.
			if (m_Animation.GetClip("DecopartsTap3") != null) {
				m_Animation.Play("DecopartsTap3");
			}
		}
	}

	/// <summary>
	/// Uses the same guards as PlayTapAnimation, with a different clip.
	/// </summary>
	public void PlayAnimationByCharacter()
	{
		if (!IsAnimating()) {
			if (m_Animation.GetClip("DecopartsTap2") != null) {
				m_Animation.Play("DecopartsTap2");
			}
		}
	}
}
