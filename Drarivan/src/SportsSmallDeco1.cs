/*
 * Drives one small sports prop, such as a flag pole, step platform, vaulting box or mat, as a part
 * characters can enter. IsUsable claims the first free entry point in reach, marks its bit in used
 * and packs that index's rotated points, timings and shared settings into a RoutineParam for the
 * changeState character state. Finish clears the bit and, for flag poles, shows the first flag
 * again at its start position. A flag pole holds two flags: FlagReverse chooses the one shown, and
 * FlagMove raises it as a coroutine. Door requests are counted, so a door closes only once every
 * open has been matched.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 小物系玩具①
/// </summary>
public class SportsSmallDeco1 : DecopartsManager
{
	
	public enum DECOTYPE
	{
		FLAGPOLE,			// フラッグポール
		PLATFORM,			// 段差台
		TOBIBAKO,			// 跳び箱
		GYMNASTICMAT,		// マット
		SEVEN_NYANKO,		// セブンニャンコ （暫定対応）
		SREFRIGE_RATOR,
	}
	
	/// <summary>
	/// Built fresh for each entry. exitPoint and sitPoint are filled only for the vaulting box and
	/// mat types and stay zero otherwise.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public Vector3 exitPoint;
		public Vector3 sitPoint;
		public Vector3 jumpOffset;
		public float actionTime;
		public float actionStartTiming;
		public float minActionTime;
		public float maxActionTime;
		public float poseProbability;
		public int useFlag;
	}
	
	[SerializeField]
	private DECOTYPE m_TargetDecoType;
	
	public DECOTYPE TargetDecoType{ get{return m_TargetDecoType;} }
	
	[SerializeField]
	public Vector3 sleepStartOffset;
	
	/// <summary>
	/// Index i here lines up with middlePoints, actionPoints, sitTimes and sitStartTimings, plus
	/// exitPoints and sitPoints for the box and mat, so those arrays need at least as many entries.
	/// </summary>
	[SerializeField]
	private Vector3[] entryPoints;
	[SerializeField]
	private Vector3[] middlePoints;
	[SerializeField]
	private Vector3[] actionPoints;
	
	[SerializeField]
	private float[] sitTimes;
	
	[SerializeField]
	private float[] sitStartTimings;
	
	[SerializeField]
	private bool simultaneousUse;
	
	[SerializeField]
	private Vector3 jumpOffset;
	
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_SportsSmallDeco1;
	
	public float waitTimeOnTop = 0.5f;
	
	public float minActionTime = 5f;
	
	public float maxActionTime = 10f;
	
	
	[SerializeField]
	private float poseProbability = 0.1f;
	
	public bool Playing{get;set;}

	[SerializeField]
	protected List<SoundManager.SE> tapSE;

	[SerializeField]
	protected List<SoundManager.SE> actionSE;
	
	[System.Serializable]
	public class FlagPole
	{
		public GameObject	flags;			// フラッグ
		public Vector3		startPosition;	// フラッグ位置
		public Vector3		endPosition;	// フラッグ位置
		public float		speed;			// フラッグ上がるスピード
		public float		reversePer;		// 反対側上がるフラッグ確率
	}
	
	[SerializeField]
	private FlagPole[] m_FlagPole;
	[SerializeField]
	private float flagMoveTime;
	
	[SerializeField]
	private Vector3[] exitPoints;
	
	[SerializeField]
	private Vector3[] sitPoints;
	
	[SerializeField]
	public Vector3 sitOffset;
	
	[SerializeField]
	public Vector3 tumbleOffset;
	
	[SerializeField]
	private GameObject m_DoorOpenObject;
	
	[SerializeField]
	private GameObject m_DoorCloseObject;
	[SerializeField]
	private int m_OpenDoorRequestCount = 0;
	
	private int used;
	
	protected override void Awake()
	{
		base.Awake();
		
		used = 0;
		Playing = false;
		if(this.CanDecoFlag())
		{
			FlagReverse = false;
			_FlagDisplay();
			// Each flag's start position is taken from where it sits in the scene, so _ResetFlag
			// later returns it there.
			for(int i = 0; i < m_FlagPole.Length; i++)
				m_FlagPole[i].startPosition = m_FlagPole[i].flags.transform.localPosition;
		}
	}
	
	public override void TapAction()
	{
		if(tapSE.Count > 0)
		{
			int sIndex = Random.Range(0, tapSE.Count);
			EL_Singleton<SoundManager>.GetInstance().Play(tapSE[sIndex], -1);
		}
	}
	
	public void PlaySE()
	{
		if(actionSE.Count > 0)
		{
			int sIndex = Random.Range(0, actionSE.Count);
			EL_Singleton<SoundManager>.GetInstance().Play(actionSE[sIndex], -1);
		}
	}
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	public override bool IsAllBusy()
	{
		// With simultaneous use the part is full only when every entry bit is set; three entry
		// points need used == 7. Otherwise any set bit makes it full.
		return (!simultaneousUse && used != 0) ||
		(simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}
	
	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if(simultaneousUse)
		{
			return (((1 << entryPointIndex) & used) != 0);
		}
		
		return used != 0;
	}
	
	public void Finish(int useFlag)
	{
		// Only the caller's bits are cleared, but Playing is reset for everyone.
		used &= ~useFlag;
		
		if(this.CanDecoFlag())
		{
			FlagDisplayOnReset();
		}
		
		Playing = false;
	}
	
	public void OpenDoor()
	{
		if (m_DoorCloseObject != null && m_DoorOpenObject != null)
		{
			m_DoorCloseObject.SetActive(false);
			m_DoorOpenObject.SetActive(true);
			m_OpenDoorRequestCount++;
		}
	}
	
	public void CloseDoor()
	{
		// Each call decrements, and the closed object returns only when the count lands exactly on
		// zero, so two OpenDoor calls need two CloseDoor calls.
		m_OpenDoorRequestCount--;
		if (m_OpenDoorRequestCount == 0 && m_DoorCloseObject != null && m_DoorOpenObject != null) 
		{
			m_DoorCloseObject.SetActive(true);
			m_DoorOpenObject.SetActive(false);
		}
	}
	
	public void ResetDoor()
	{
		// Only the SREFRIGE_RATOR type resets, which also drops any pending open requests.
		if(m_DoorCloseObject != null && m_DoorOpenObject != null && this.CanDecoRator())
		{
			m_OpenDoorRequestCount = 0;
			m_DoorCloseObject.SetActive(true);
			m_DoorOpenObject.SetActive(false);
		}
	}
	
	private bool CanDecoFlag()
	{
		return (TargetDecoType == DECOTYPE.FLAGPOLE && m_FlagPole.Length > 0);
	}
	
	private bool CanDecoRator()
	{
		return TargetDecoType == DECOTYPE.SREFRIGE_RATOR;
	}
	
	public bool FlagReverse { get; set; }
	
	/// <summary>
	/// Needs two flags: FlagReverse picks index 1, otherwise index 0.
	/// </summary>
	private FlagPole GetCurrentFlag()
	{
		FlagPole flag = null;
		if(!FlagReverse)
			flag = m_FlagPole[0];
		else
			flag = m_FlagPole[1];
		
		return flag;
	}
	
	private void _FlagDisplay()
	{
		if(this.CanDecoFlag())
		{
			int shownIndex = this.FlagReverse ? 1 : 0;
			for(int i = 0; i < m_FlagPole.Length; i++)
			{
				if(shownIndex == i)
					m_FlagPole[i].flags.SetActive(true);
				else
					m_FlagPole[i].flags.SetActive(false);
			}
		}
	}
	
	public void FlagDisplayOnReset()
	{
		this.FlagReverse = false;
		this._FlagDisplay();
		this._ResetFlag();
	}
	
	/// <summary>
	/// Does nothing for parts that are not flag poles, and in that case the callback is not called
	/// either.
	/// </summary>
	public IEnumerator FlagMove(float time,System.Action callback = null)
	{
		if(this.CanDecoFlag())
		{
			FlagPole pFlag = GetCurrentFlag();
			_FlagDisplay();
			float t = 0f;
			float _t = time;
			
			while (t < time)
			{
				t += Time.deltaTime;
				// Lerp clamps its fraction to 1 and starts from the current position each frame,
				// so the flag eases in. With time 1 and speed 2, the fraction reaches 1 after 0.5
				// s and the flag sits at endPosition.
				pFlag.flags.transform.localPosition = Vector3.Lerp(pFlag.flags.transform.localPosition, pFlag.endPosition, t / _t * pFlag.speed);
				yield return null;
			}
			
			if (callback != null)
			{
				callback();
			}
			
			yield return null;
		}
	}

	[SerializeField]
	public float thresholdPointReachTime = 0.6f;
	
	private void _ResetFlag()
	{
		for(int i = 0; i < m_FlagPole.Length; i++)
		{
			m_FlagPole[i].flags.transform.localPosition = m_FlagPole[i].startPosition;
		}
	}
	
	/// <summary>
	/// 跳び箱に飛び込むかどうか
	/// </summary>
	public bool CanJumpTobibako()
	{
		// Range(0, 100) gives 0 to 99 and the test is strict, so a percent of 50 yields true only
		// for 51 to 99, 49 times in 100. The same holds for CanTumbleMat with matPercent.
		return Random.Range(0, 100) > this.tobibakoPercent;
	}
	
	/// <summary>
	/// マットに飛び込むかどうか
	/// </summary>
	public bool CanTumbleMat()
	{
		return Random.Range(0, 100) > this.matPercent;
	}
	
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		
		// Entry is refused here when the part is full. Otherwise the per-bit
		// checks below decide.
		if (IsAllBusy()) 
			return null;
		
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		
		for(int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 basePoint = RevisionTurn(entryPoints[i]);
			
			int flag = 1 << i;
			// Taken entry points are skipped, then ones beyond ENTRY_DISTANCE_LIMIT_SQR from the
			// character, so the first free point in reach wins.
			if((flag & used) != 0)
				continue;
			
			if((basePoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;
			
			// The bit is claimed before the param is built. Finish, given rparam.useFlag, clears
			// it again.
			used |= flag;
			
			RoutineParam rparam = new RoutineParam();
			rparam.entryPoint = RevisionTurn(entryPoints[i]);
			rparam.middlePoint = RevisionTurn(middlePoints[i]);
			rparam.actionPoint = RevisionTurn(actionPoints[i]);
			if(this.TargetDecoType == DECOTYPE.TOBIBAKO || this.TargetDecoType == DECOTYPE.GYMNASTICMAT)
			{
				rparam.exitPoint = RevisionTurn(exitPoints[i]);
				rparam.sitPoint = RevisionTurn(sitPoints[i]);
			}
			rparam.actionTime = sitTimes[i];
			rparam.actionStartTiming = sitStartTimings[i];
			rparam.useFlag = flag;
			rparam.minActionTime = minActionTime;
			rparam.maxActionTime = maxActionTime;
			rparam.poseProbability = poseProbability;
			rparam.jumpOffset = jumpOffset;
			
			return CreateParam(changeState, rparam);
		}
		return null;
	}
	//飛び込み確率
	[SerializeField]
	private float tobibakoPercent = 50f;
	[SerializeField]
	private float matPercent = 50f;
}
