/*
 * Lets a character sit and play the piano, counting users instead of using a bitmask because there
 * is one entry point. IsUsable raises m_EnteringCount up to m_MaxEnteringCount and gives the
 * routine its turned points, play-time range, sit timing and object manager. PianoPlaySE starts
 * the sound chosen by SType and lowers the BGM. Finish lowers the count and calls PianoStopSE,
 * which stops that sound and restores the BGM volume.
 */
using UnityEngine;

public class WeddingPiano : DecopartsManager
{
	[SerializeField] private int m_MaxEnteringCount = 1;
	private int m_EnteringCount;

	[SerializeField] private Vector3 m_EntryPoint;
	[SerializeField] private Vector3 m_PlayPoint;
	[SerializeField] private Vector3 m_ExitPoint;
	[SerializeField] private float m_MinPlayTime = 30f;
	[SerializeField] private float m_MaxPlayTime = 60f;
	[SerializeField] private float m_SitTime;					// 座る動作に掛かる時間
	[SerializeField] private float m_SitStartTiming;			// 座る開始地点

	[SerializeField] private ObjectManager m_ObjectManager;	// カメラ制御に必要

	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_WeddingPiano;

	public enum SoundType { WEDDING, XMAS2015, }
	[SerializeField] public SoundType SType = SoundType.WEDDING;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 playPoint;
		public Vector3 exitPoint;
		public ObjectManager objectManager;
		public float minPlayTime;
		public float maxPlayTime;
		public float sitTime;
		public float sitStartTimings;
	}

	public override Vector3[] GetEntryPoints()
	{
		var entryPoints = new Vector3[]{m_EntryPoint};
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return (m_EnteringCount > 0);
	}

	public override bool IsAllBusy()
	{
		return (m_EnteringCount >= m_MaxEnteringCount);
	}

	public override bool IsBusyByEntryPoint(int i)
	{
		// With a single entry point the index is ignored, and the piano counts as busy only when
		// it is full.
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		// Clamped, so extra Finish calls leave the count at 0 instead of going negative.
		m_EnteringCount = (m_EnteringCount >= 1 ? m_EnteringCount - 1 : 0);

		PianoStopSE();
	}


	public void PianoStopSE(){
		EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM(0f, false, null);
		if( SType == SoundType.WEDDING ){
			EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.WEDDINGPIANO);
		}else if( SType == SoundType.XMAS2015 ){
			// XMAS2015 plays and stops the bgm member instead of a fixed effect.
			EL_Singleton<SoundManager>.GetInstance().StopSE(bgm);
		}
	}

	public void PianoPlaySE(){
		if( SType == SoundType.WEDDING ){
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.WEDDINGPIANO, -1 );
		}else if( SType == SoundType.XMAS2015 ){
			EL_Singleton<SoundManager>.GetInstance().Play( bgm, -1 );
		}
		
		// Lowering the BGM here pairs with FadeToDefaultVolumeBGM in PianoStopSE.
		EL_Singleton<SoundManager>.GetInstance().FadeToLowVolumeBGM(1f, null);
	}

	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount = 0;
		SoundDelayLoad( SoundManager.SE.WEDDINGPIANO );
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if(IsAllBusy())
		{
			return null;
		}

		Vector3 diff = chara.transform.localPosition - transform.localPosition;

		Vector3 entryPointDiff = RevisionTurn(m_EntryPoint);
		if(m_EnteringCount >= m_MaxEnteringCount)
		{
			return null;
		}

		if((entryPointDiff - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}

		m_EnteringCount ++;

		var param = new RoutineParam();
		// The entry point reuses the RevisionTurn offset already used for the distance test.
		param.entryPoint = entryPointDiff;
		param.playPoint = RevisionTurn(m_PlayPoint);
		param.exitPoint = RevisionTurn(m_ExitPoint);
		param.minPlayTime = m_MinPlayTime;
		param.maxPlayTime = m_MaxPlayTime;
		param.sitTime = m_SitTime;
		param.sitStartTimings = m_SitStartTiming;
		param.objectManager = m_ObjectManager;
		
		return CreateParam(changeState, param);		
	}

	public bool IsAnimating()
	{
		// Unity's overloaded equality makes this true for a destroyed object, which is reported as
		// animating, as is a missing Animation component.
		if(this == null)
		{
			return true;
		}

		var animation = GetComponent<Animation>();
		if(animation == null)
		{
			return true;
		}

		return animation.isPlaying;
	}
}
