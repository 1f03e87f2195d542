/*
 * Lets characters pass under the arch by handing out entry slots, and plays the bell and heart
 * effects. Each entry index owns one bit of m_UseMask. Indices 0 and 2 count as the left side and
 * 1 and 3 as the right, and only one character per side may be entering at a time. IsUsable claims
 * a bit and a side flag and builds a RoutineParam for the routine. The routine must later call
 * Finish with the same index and mask to free both. Update hides the hearts once their clip ends,
 * or at once while the part is being moved.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeddingArch : DecopartsManager
{
	private int m_UseMask;					// 利用しているかどうかのマスク
	private bool m_IsEnteringLeft;			// 左側進入中フラグ
	private bool m_IsEnteringRight;			// 右側進入中フラグ

	private const int MAX_ENTRY_COUNT = 2;	// アーチに進入できるキャラクターの最大数
	private const int BELL_SOUND_COUNT = 2;
	
	[SerializeField] private GameObject m_Bell;		// ベル
	[SerializeField] private exSpriteAnimation m_BellAnim;	// ベルアニメーション

	[SerializeField] private Animation m_LeftHeart; 			// 左側ハートアニメーション
	[SerializeField] private Animation m_RightHeart; 			// 右側ハートアニメーション

	[SerializeField] private List<Vector3> m_EntryPoints;		// キャラクターの進入点
	[SerializeField] private List<Vector3> m_ThresholdPoints;	// キャラクターのくぐるポイント
	[SerializeField] private List<Vector3> m_ExitPoints;		// キャラクターの退場点

	/// <summary>
	/// Per-character route handed to the arch routine; useMask is the single bit to pass back to
	/// Finish.
	/// </summary>
	public class RoutineParam
	{
		public int index;
		public int useMask;
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 exitPoint;
		public bool isLeft;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy()
	{
		return (m_UseMask != 0);
	}

	public override bool IsAllBusy()
	{		
		// Low bits for every entry point; for example, 4 points give (1 << 4) - 1 = 15, so all
		// four slots must be taken.
		var mask = (1 << m_EntryPoints.Count) - 1;
		return ((m_UseMask & mask) == mask);
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((m_UseMask & (1 << entryPointIndex)) != 0);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	public void Finish(int index , int useMask)
	{
		// Clears only the given bit, while the side flag is chosen from index, so index and
		// useMask must come from the same RoutineParam.
		m_UseMask &= ~useMask;

		if(index == 0 || index == 2)
		{
			m_IsEnteringLeft = false;
		}
		else if(index == 1 || index == 3)
		{
			m_IsEnteringRight = false;
		}
	}

	public void StartBellAction()
	{
		// Restarting a running clip rewinds the bell to its start, and the sound plays on every
		// call.
		if(m_BellAnim.IsPlaying("WeddingArchBell"))
		{
			m_BellAnim.Stop();
			m_BellAnim.Play("WeddingArchBell");
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.WEDDINGARCH,-1);
		}
		else
		{
			m_BellAnim.Play("WeddingArchBell");
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.WEDDINGARCH,-1);
		}
	}


	public void ForceStopBellAction()
	{
		m_BellAnim.Stop();
	}

	public void RequestLeftHeartAnimation(){
		if( m_LeftHeart.isPlaying ){
			m_LeftHeart.Stop();
		}
		m_LeftHeart.gameObject.SetActive(true);
		m_LeftHeart.Play();
	}

	public void RequestRightHeartAnimation(){
		if( m_RightHeart.isPlaying ){
			m_RightHeart.Stop();
		}
		m_RightHeart.gameObject.SetActive(true);
		m_RightHeart.Play();
	}

	protected override void Awake()
	{
		base.Awake();
		m_UseMask = 0;
		m_IsEnteringLeft = false;
		m_IsEnteringRight = false;
	}

	protected override void Update()
	{
		base.Update();

		// Once placed, each heart stays visible only while its clip runs.
		if(objManager.IsFixed()){
			/* ハートアニメーションが座標設置に影響するので強制制御 */
			if(m_RightHeart.gameObject.activeSelf && !m_RightHeart.isPlaying){
				m_RightHeart.gameObject.SetActive(false);
			}
			
			if(m_LeftHeart.gameObject.activeSelf && !m_LeftHeart.isPlaying){
				m_LeftHeart.gameObject.SetActive(false);
			}
		}else{
			/* 動かしている最中はハート表示を強制的に切る */
			m_RightHeart.gameObject.SetActive(false);
			if( m_RightHeart.isPlaying ){
				m_RightHeart.Stop();
			}
			
			m_LeftHeart.gameObject.SetActive(false);
			if( m_LeftHeart.isPlaying ){
				m_LeftHeart.Stop();
			}
		}
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if(IsAllBusy())
		{
			return null;
		}

		// Character offset from the arch, compared below with each entry point after RevisionTurn.
		Vector3 diff = chara.transform.localPosition - transform.localPosition;

		for(int i = 0;i < m_EntryPoints.Count;++i){
			if(IsBusyByEntryPoint(i)){
				continue;
			}
			
			// A side that is already entering blocks both of its indices, even if their bits are
			// free.
			if(i == 0 || i == 2){
				if(m_IsEnteringLeft){
					continue;
				}
			}else if(i == 1 || i == 3){
				if(m_IsEnteringRight){
					continue;
				}
			}
			
			Vector3 entryPointDiff = RevisionTurn(m_EntryPoints[i]);
			if((entryPointDiff - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			
			var param = new RoutineParam();
			param.index = i;
			param.useMask = (1 << i);
			// Route points go through TransformPoint, while the distance test above uses the
			// RevisionTurn offset.
			param.entryPoint = TransformPoint(m_EntryPoints[i]);
			param.thresholdPoint = TransformPoint(m_ThresholdPoints[i]);
			param.exitPoint = TransformPoint(m_ExitPoints[i]);

			// Claimed before returning, so the next caller sees this slot and this side as taken.
			m_UseMask |= param.useMask;
			if(i == 0 || i == 2)
			{
				m_IsEnteringLeft = true;
				param.isLeft = true;
			}
			else if(i == 1 || i == 3)
			{
				m_IsEnteringRight = true;
				param.isLeft = false;
			}
			
			return CreateParam(CharacterState.Decoparts_WeddingArch,param);		
		}
		
		return null;
	}
}
