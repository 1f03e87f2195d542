/*
 * Runs a pumpkin-house decoration that characters enter through numbered slots. IsUsable picks a
 * free slot near the character, sets its bit in m_UsedMask and packs that slot's turn-corrected
 * points and timing settings into a RoutineParam. Finish clears the bit. CanExitRoom spaces exits
 * apart in time, and the other methods play tap, idle and random background animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Halloween16PumpkinHouse : DecopartsManager
{
	/// <summary>
	/// Per-use route and timing data; useMask must be passed back to Finish when the visit ends.
	/// </summary>
	public class RoutineParam
	{
		public int useMask;
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public Vector3 sitPoint;
		public Vector3 sitLookPoint;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
	}

	/// <summary>
	/// Slot i uses the i-th entry of each of the five point lists, so the others need at least as
	/// many entries as this one.
	/// </summary>
	[SerializeField]
	protected List<Vector3> m_EntryPoints;

	[SerializeField]
	protected List<Vector3> m_ThresholdPoints;

	[SerializeField]
	protected List<Vector3> m_StayPoints;
	
	[SerializeField]
	protected List<Vector3> m_SitPoints;
	
	[SerializeField]
	protected List<Vector3> m_SitLookPoints;

	[SerializeField]
	protected float m_ThresholdPointReachTime = 0.8f;
	
	[SerializeField]
	protected float m_StayPointReachTime = 0.8f;
	
	[SerializeField]
	protected float m_StayAnimTime = 0.8f;
	
	[SerializeField]
	protected int m_MinStayCount = 3;
	
	[SerializeField]
	protected int m_MaxStayCount = 5;

	[SerializeField]
	protected float m_ExitRoomInterval = 1.0f;

	[SerializeField]
	protected GameObject m_LightUpWindow;
	
	[SerializeField]
	protected GameObject m_LightDownWindow;

	[SerializeField]
	protected Animation[] m_AnimationList;

	[SerializeField]
	private float m_AnimeMinTime = 4.0f;
	
	[SerializeField]
	private float m_AnimeMaxTime = 20.0f;
	
	[SerializeField]
	private bool m_isStayAnimation = true;

	[SerializeField]
	private int m_subAnimeProb = 20;

	[SerializeField]
	private List<Animation> m_subAnimation = new List<Animation>();

	private int m_UsedMask;
	private int m_OpenDoorRequestCount;
	private float m_LastExitTime;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	// 使用中かどうか
	public override bool IsBusy() 
	{
		return (m_UsedMask != 0);
	}

	// 全エントリーポイントが使用中かどうか
	public override bool IsAllBusy() 
	{
		int checkMask = (1 << m_EntryPoints.Count) - 1;

		return ((m_UsedMask & checkMask) == checkMask);
	}
	
	// エントリーポイントが使用中かどうか
	public override bool IsBusyByEntryPoint( int entryPointIndex ) 
	{
		return ((m_UsedMask & (1 << entryPointIndex)) != 0);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish( int useMask )
	{
		m_UsedMask &= ~useMask;
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		m_UsedMask = 0;
	}

	protected override DecopartsManager.Param IsUsable( Character chara ) 
	{
		if(IsAllBusy()) {
			return null;
		}
		
		// Claims the first free slot in list order whose entry point lies within
		// ENTRY_DISTANCE_LIMIT_SQR of the character. Example: slot 0 busy and slot 1 near gives
		// useMask 2.
		for(int i = 0;i < m_EntryPoints.Count;++i) {
			if(IsBusyByEntryPoint(i)) {
				continue;
			}
			
			Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
			
			// キャラクタの現在位置が入口に近いかどうか
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			if((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			RoutineParam param = new RoutineParam();

			param.entryPoint = entryPoint;
			param.thresholdPoint = RevisionTurn(m_ThresholdPoints[i]);
			param.stayPoint = RevisionTurn(m_StayPoints[i]);
			param.sitPoint = RevisionTurn(m_SitPoints[i]);
			param.sitLookPoint = RevisionTurn(m_SitLookPoints[i]);
			param.thresholdPointReachTime = m_ThresholdPointReachTime;
			param.stayPointReachTime = m_StayPointReachTime;
			param.stayAnimTime = m_StayAnimTime;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;
			param.useMask = 1 << i;

			m_UsedMask |= param.useMask;

			return CreateParam(CharacterState.Decoparts_Halloween16PumpkinHouse,param);
		}

		return null;
	}
	
	/// <summary>
	/// Allows at most one exit per m_ExitRoomInterval seconds, and only a true result records the
	/// time. Example: interval 1.0 and an exit at 10.0 give false until Time.time passes 11.0.
	/// </summary>
	public bool CanExitRoom()
	{
		if(Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}
		
		return false;
	}

	public void PlayTapAnimation()
	{
		if(!IsAnimating()) {
			if(GetComponent<Animation>().GetClip("DecopartsTap") != null) {
				GetComponent<Animation>().Play("DecopartsTap");
			}
			// Unity's Animation.Play stops clips on the same layer by default, so if both tap
			// clips share a layer the second replaces the first.
			if(GetComponent<Animation>().GetClip("DecopartsTap2") != null) {
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	public virtual void PlayAnimation()
	{
		if(!IsAnimating() && m_isStayAnimation) {
			// Integer Random.Range excludes its upper bound, so with 4 clips i is 0, 1 or 2.
			int i = Random.Range(0,GetComponent<Animation>().GetClipCount()-1);
			GetComponent<Animation>().Play("DecoHouse"+i);
		}
	}

	/// <summary>
	/// Runs for a random span between m_AnimeMinTime and m_AnimeMaxTime, starting one idle clip at
	/// a time and waiting out its length. A clip already playing is retried next frame, and an
	/// empty list ends after one frame.
	/// </summary>
	public virtual IEnumerator RandomAnimationPlay()
	{
		if(m_AnimationList.Length != 0)
		{
			float time = Random.Range(m_AnimeMinTime,m_AnimeMaxTime);
			float t = 0.0f;
			while(t < time)
			{
				// t grows by one frame's delta per pass, plus the length of any clip waited for.
				t += Time.deltaTime;
				int count = Random.Range(0,m_AnimationList.Length);
				if(!m_AnimationList[count].isPlaying)
				{
					m_AnimationList[count].Play();
					yield return new WaitForSeconds(m_AnimationList[count].clip.length);//アニメーション終了まで待機
					t += m_AnimationList[count].clip.length;
				}
				else
				{
					yield return null;
				}
			}
		}
		yield return null;
	}

	// サブアニメーションをランダム再生
	public virtual IEnumerator RandomSubAnimation()
	{
		// Stops as soon as no slot is in use, and ends at once if none was in use when started.
		if (m_subAnimation.Count != 0)
		{
			// キャラが居る時は動く
			while(IsBusy())
			{
				foreach (var anim in m_subAnimation)
				{
					if (!anim.isPlaying)
					{
						// p runs 0..99 and the test is inclusive, so m_subAnimeProb 20 gives a
						// 21-in-100 chance per check.
						int p = Random.Range(0, 100);
						if (p <= m_subAnimeProb)
							anim.Play();
					}
				}

				// 待機
				yield return new WaitForSeconds(0.5f);
				
			}
		}
	}

	private void StopAnimate()
	{
		if(m_AnimationList != null && m_AnimationList.Length != 0)
		{
			for(int i = 0; i < m_AnimationList.Length; i++)
			{
				m_AnimationList[i].Stop();
			}
		}
	}

	public bool IsAnimating()
	{
        // A destroyed object or a missing Animation counts as animating, which makes the tap and
        // idle methods do nothing.
        if (this == null) return true;
		Animation a = GetComponent<Animation>();
        if (a == null) return true;
		return a.isPlaying;
	}
}
