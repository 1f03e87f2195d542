/*
 * Lets characters reserve seats in a bath object and hands each one a routine parameter set for
 * the Decoparts_HinokiBath state. IsUsable picks the first free entry point near the character,
 * increments catCount and sets that seat's bit in the sits mask. Finish undoes both, and once
 * catCount reaches zero it closes the lid and hides the smog. With no one seated, a random roll
 * can start a solo routine that claims every bit, so nobody else can join until it finishes. Awake
 * captures the lid's Animation and default position, which the lid helpers use.
 */
using UnityEngine;

public class HinokiBath : DecopartsManager {
	[SerializeField] Vector3[] m_EntryPoints = null;
	[SerializeField] Vector3[] m_JumpPoints = null;
	/// <summary>
	/// The length of this array sets how many bits IsAllBusy checks. In the shared case it is
	/// indexed by entry point, like the jump and exit arrays, so each of them must be at least as
	/// long as m_EntryPoints.
	/// </summary>
	[SerializeField] Vector3[] m_SitPoints = null;
	[SerializeField] Vector3 m_PlayPoint = Vector3.zero;
	[SerializeField] Vector3[] m_ExitPoints = null;
	[SerializeField] Vector3 m_ParticlePoint = Vector3.zero;
	[SerializeField] GameObject m_HinokiLid = null;
	[SerializeField] GameObject m_HinokiBath = null;
	[SerializeField] GameObject m_Fire;
	[SerializeField] GameObject m_Smog;
	[SerializeField] public GameObject m_RippleParticle = null;
	//ソロで入るとき
	const CharacterState changeState = CharacterState.Decoparts_HinokiBath;
	[SerializeField] float m_ActionMinTime = 30.0f;
	[SerializeField] float m_ActionMaxTime = 60.0f;
	[SerializeField] float m_SitTime = 0.8f;
	[SerializeField] float m_SitStartTiming = 0.7f;
	[SerializeField] float m_SideSitTime = 0.8f;
	[SerializeField] float m_SideSitStartTiming = 0.7f;
	[SerializeField] float m_PlayingMinTime = 30.0f;
	[SerializeField] float m_PlayingMaxTime = 60.0f;
	[SerializeField] int m_CloseMinTime = 10;
	[SerializeField] int m_CloseMaxTime = 20;
	[SerializeField] int m_JumpRate = 50;
	[SerializeField] int m_TermCountMin = 1;
	[SerializeField] int m_TermCountMax = 4;
	[SerializeField] int m_JumpCountMin = 3;
	[SerializeField] int m_JumpCountMax = 3;

	/// <summary>
	/// Bit mask of reserved seats: bit i is set for entry point i, and every bit (-1) is set while
	/// a solo routine runs.
	/// </summary>
	int sits;
	string LID_OPEN_ANIM = "HinokiBath_Open";
	string LID_CLOSE_ANIM = "HinokiBath_Close";
	/// <summary>
	/// Number of characters admitted since the last reset; Finish closes the lid when it drops to
	/// zero.
	/// </summary>
	int catCount;
	private Vector3 m_LidDefaultPosition;
	private Animation m_LidAnimation;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints );
	}

	//Object全体の使用中かどうか
	public override bool IsBusy() {
		return sits != 0;
	}
	//全てのEntryPointが埋まっているかどうか
	public override bool IsAllBusy()
	{
		// Mask of the low bits, one per sit point. With 3 sit points this is (1<<3)-1 = 7, so all
		// three bits must be set. A solo mask of -1 always satisfies it.
		int sitCheck = (1 << this.m_SitPoints.Length) - 1;
		return (this.sits & sitCheck) == sitCheck;
	}
	//指定されたEntryPointが埋まっているかどうか
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (this.sits & (1 << entryPointIndex)) != 0;
	}

	public class RoutineParam{
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 sitPoint;
		public Vector3 playPoint;
		public Vector3 exitPoint;
		public Vector3 particlePoint;
		public bool lonely;
		public float sitStartTiming;
		public float sitTime;
		public float actionMinTime;
		public float actionMaxTime;
		public float playingMinTime;
		public float playingMaxTime;
		public float closeMinTime;
		public float closeMaxTime;
		public int termCountMin;
		public int termCountMax;
		public int jumpCountMin;
		public int jumpCountMax;
		public int jumpRate;
		public int catCount;
		public int index;
		public int useMask;
		public GameObject ripple;
		public GameObject fire;
		public GameObject smog;
	}

	public override bool IsPlayingAnimation()
	{
		return this.IsAllBusy();
	}

	//肩まで浸かる終了処理
	public void Finish(int useMask){
		catCount--;
		// A solo mask of -1 empties every bit at once.
		sits &= ~useMask;
		if (catCount == 0) {
			this.PlayLidCloseAnimation();
			m_Smog.SetActive(false);
		}
	}

	protected override void Awake() {
		base.Awake();
		sits = 0;
		catCount = 0;
		m_LidDefaultPosition = m_HinokiLid.transform.localPosition;
		m_LidAnimation = this.m_HinokiLid.GetComponent<Animation>();
	}

	protected override Param IsUsable( Character chara ) {
		//全てのEntryPointが埋まっていたらはじく
		if (IsAllBusy()) {
			return null;
		}
		// Offset of the character from the object, compared below against the turn-corrected entry
		// points.
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		for( int i = 0; i < m_EntryPoints.Length; i++ ) {
			Vector3 entryPoint = RevisionTurn( m_EntryPoints[ i ] );
			Vector3 exitPoint = RevisionTurn( m_ExitPoints[ i ] );
			//すでに使用中ならはじく
			int mask = 1 << i;
			if( ( sits & mask ) != 0 ) {
				continue;
			}
			//近くのEntryPointが見つからないならはじく
			if( ( entryPoint - pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}

			//ここまできたら、見つかったEntryPointを予約する
			catCount++;
			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.exitPoint = exitPoint;
			// Random.Range with ints returns 0 to 99, so a CenterSleepOnWhiteBench of 30 gives a
			// 30% chance. The solo branch is only considered when no seat is reserved at all.
			if( sits == 0 && Random.Range( 0, 100 ) < chara.Param.CenterSleepOnWhiteBench ) {
				//体の中心が位置する場所に、ルーティンに必要なものを設定する
				bool isCenterIndex = ( m_SitPoints.Length / 2 == i );
				param.sitStartTiming = isCenterIndex ? m_SitStartTiming : m_SideSitStartTiming;
				param.sitTime = isCenterIndex ? m_SitTime : m_SideSitTime;
				param.sitPoint = RevisionTurn( m_SitPoints[ m_SitPoints.Length / 2 ] );
				param.useMask = -1; //すべての方向で使用中とみなす
				param.lonely = true; //全てのEntryPointが期限切れになってもこのルーティンを終わらせない
				param.playPoint = RevisionTurn( m_PlayPoint );
				param.playingMinTime = m_PlayingMinTime;
				param.playingMaxTime = m_PlayingMaxTime;
				param.jumpRate = this.m_JumpRate;
				param.jumpCountMin = this.m_JumpCountMin;
				param.jumpCountMax = this.m_JumpCountMax;
				param.termCountMin = this.m_TermCountMin;
				param.termCountMax = this.m_TermCountMax;
				param.closeMinTime = this.m_CloseMinTime;
				param.closeMaxTime = this.m_CloseMaxTime;
			}else{
				param.sitStartTiming = m_SitStartTiming;
				param.sitTime = m_SitTime;
				// Shared mode uses this seat's own jump and sit points and reserves only its own
				// bit.
				param.jumpPoint = RevisionTurn( m_JumpPoints[ i ] );
				param.sitPoint = RevisionTurn( m_SitPoints[ i ] );
				param.particlePoint = this.m_ParticlePoint;
				param.useMask = mask;
				param.lonely = false;
				param.actionMinTime = m_ActionMinTime;
				param.actionMaxTime = m_ActionMaxTime;
				param.closeMinTime = this.m_CloseMinTime;
				param.closeMaxTime = this.m_CloseMaxTime;
			}
			param.ripple = this.m_RippleParticle;
			param.fire = this.m_Fire;
			param.smog = this.m_Smog;
			param.catCount = catCount;
			param.index = i;

			//それと同時に、EntryPointを使用中にしておく
			sits |= param.useMask;
			return CreateParam( changeState, param );
		}
		return null;
	}	
	
	public bool IsAnimating()
	{
		// Unity's overloaded equality makes this true for a destroyed component, which is then
		// reported as still animating.
		if ( this == null ) {
			// 本来ここにはこない
			return true;
		}

		// Checks the Animation on this object itself, not the lid; a missing component also counts
		// as animating.
		Animation anim = this.GetComponent<Animation> ();
		if ( anim == null ) {
			return true;
		}

		return anim.isPlaying;
	}

	public bool IsLidAnimation()
	{
		return this.m_LidAnimation.isPlaying;
	}

	public void LidSetDefault()
	{
		this.m_HinokiLid.transform.localPosition = this.m_LidDefaultPosition;
		this.m_HinokiLid.transform.rotation = Quaternion.Euler(Vector3.zero);
	}

	public void PlayLidOpenAnimation()
	{
		// An open request that arrives mid-animation is dropped, not queued.
		if (this.m_LidAnimation.isPlaying == false) {
			this.m_LidAnimation.Play (LID_OPEN_ANIM);
		}
	}
	public void PlayLidCloseAnimation(bool forceToPlay = false)
	{
		// 強制再生の指示があったときには再生中でも一旦止めて再度再生する
		if (this.m_LidAnimation.isPlaying == false) {
			this.m_LidAnimation.Play (LID_CLOSE_ANIM);
		}
		// This runs after the start above, so a forced call restarts the close clip even if it was
		// started during this same call.
		if (this.m_LidAnimation.isPlaying) {
			if (forceToPlay == true) {
				this.m_LidAnimation.Stop ();
				this.m_LidAnimation.Play (LID_CLOSE_ANIM);
			}
		}
	}

	public void CreateParticle( GameObject particle, Vector3 pos)
	{
		// While the bath renderer is not visible to any camera, nothing is spawned and no sound is
		// played.
		if (!m_HinokiBath.GetComponent<Renderer>().isVisible) {
			return;
		}
		GameObject ripple = Instantiate( particle );
		ripple.SetParent( transform );
		ripple.transform.position = pos;
		// Keeps the local x and y from the world position set above, but pins local z to -0.01.
		Vector3 v = ripple.transform.localPosition;
		ripple.transform.localPosition = new Vector3( v.x, v.y, -0.01f );
		ripple.SetActive( true );
        SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
	}

	public void ResetParam(){
		// Only the counter is reset; the bits in sits are left as they are.
		catCount = 0;
	}
}
