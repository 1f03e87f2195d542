/*
 * Lets characters use a sleeping bag through inspector-set entry points. The used field is a
 * bitmask with bit i for entry point i. IsUsable reserves the first free entry the character
 * stands near, fills a RoutineParam from the parallel point and timing arrays, and hands it on
 * through CreateParam with changeState. Finish clears that bit again. Unless simultaneousUse is
 * set, any reservation blocks the whole bag. Three child objects show the closed, open and
 * sleeping looks and are switched by the reset and toggle methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class FesSleepingBag : DecopartsManager
{
	/// <summary>
	/// Per-use data for the character routine; useFlag is the single bit that must later be passed
	/// to Finish.
	/// </summary>
	public new class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public Vector3 sleepPoint;
		public Vector3 jumpOffset;
		public float actionTime;
		public float actionStartTiming;
		public float minActionTime;
		public float maxActionTime;
		public float minPlayTime;
		public float maxPlayTime;
		public float poseProbability;
		public int useFlag;
	}

	//---------------------------------------------------------
	// inspector set parameters

	[SerializeField]
	public Vector3 sleepStartOffset;

	[SerializeField]
	Vector3[]	entryPoints;

	[SerializeField]
	Vector3[]	middlePoints;

	[SerializeField]
	Vector3[]	sleepPoints;

	[SerializeField]
	Vector3[]	actionPoints;

	[SerializeField]
	float[]		sitTimes;

	[SerializeField]
	float[]		sitStartTimings;

	[SerializeField]
	bool		simultaneousUse;

	[SerializeField]
	CharacterState	changeState		= CharacterState.Decoparts_FesSleepingBag;

	[SerializeField]
	public float	waitTimeOnTop		= 0.5f;

	[SerializeField]
	public float	minActionTime		= 5.0f;

	[SerializeField]
	public float	maxActionTime		= 10.0f;

	[SerializeField]
	float minPlayTime = 3.0f;
	[SerializeField]
	float maxPlayTime = 10.0f;

	[SerializeField]
	float poseProbability = 10.0f / 100.0f;

	[SerializeField]
	Vector3 jumpOffset;

	[SerializeField]
	float diffY;

	[SerializeField]
	protected List<SoundManager.SE> tapSE;

	[SerializeField]
	protected List<SoundManager.SE> actionSE;

	[SerializeField]
	Renderer		objectRenderer;

	//---------------------------------------------------------

	int used;

	[SerializeField] GameObject m_OpenFesSleepingBag;
	[SerializeField] GameObject m_CloseFesSleepingBag;
	[SerializeField] GameObject m_SleepingFesSleepingBag;

	//---------------------------------------------------------

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	public override bool IsBusy()
	{
		return ( used != 0 );
	}

	public override bool IsAllBusy()
	{
		if ( !simultaneousUse && used != 0 )	return true;

		// With three entry points the full mask is (1 << 3) - 1 = 7, so the bag counts as all busy
		// only when bits 0, 1 and 2 are all set.
		if (  simultaneousUse && used == ( ( 1 << entryPoints.Length ) - 1 ) )	return true;

		return false;
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Shift binds tighter than &, so this tests (1 << entryPointIndex) & used.
		return simultaneousUse ? ( ( 1 << entryPointIndex & used ) != 0 ) : ( used != 0 );
	}

	//---------------------------------------------------------

	protected override void Awake()
	{
		base.Awake();

		used = 0;
	}

	public override void TapAction()
	{
		if (0 < tapSE.Count)
		{
			int index = Random.Range(0, tapSE.Count);
			SoundManager.SE se = tapSE[index];
			EL_Singleton<SoundManager>.GetInstance().Play(se, -1);
		}
	}

	public void PlaySE()
	{
		if (0 < actionSE.Count)
		{
			int index = Random.Range(0, actionSE.Count);
			SoundManager.SE se = actionSE[index];

			// The action sound plays only while the renderer is visible to some camera, whereas
			// the tap sound plays regardless.
			if (objectRenderer.isVisible)
			{
				EL_Singleton<SoundManager>.GetInstance().Play(se, -1);
			}
		}
	}

	//---------------------------------------------------------

	public void Finish( int useFlag )
	{
		// Clears only the given bits; a flag that is not set leaves used unchanged.
		used &= ~useFlag;
	}

	//---------------------------------------------------------

	protected override Param IsUsable( Character chara )
	{
		if ( !simultaneousUse && used != 0 )
		{
			return	null;
		}

		// The character's offset from this object is compared with the turned entry point using
		// squared distances, which avoids a square root.
		Vector3 local_posiiton = chara.transform.localPosition - transform.localPosition;

		for ( int i = 0; i < entryPoints.Length; ++i )
		{
			Vector3 entry_point = RevisionTurn( entryPoints[ i ] );

			// 他が使用中か
			int use_flag = 1 << i;
			if ( ( use_flag & used ) != 0 )	continue;

			// エントリーポイントに一定以内に居るかどうか
			if ( ( entry_point - local_posiiton ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )	continue;

			// ロックする
			used |= use_flag;

			// The bit is already set at this point, so the routine must call Finish with useFlag,
			// or this entry stays locked.
			RoutineParam routine_param = new RoutineParam();
			// middlePoints, actionPoints, sleepPoints, sitTimes and sitStartTimings are indexed by
			// i and need at least entryPoints.Length elements.
			routine_param.entryPoint = TransformPoint( entryPoints[ i ] );  // 店内スペースに変換
			routine_param.middlePoint = TransformPoint( middlePoints[ i ] );
			routine_param.actionPoint = TransformPoint( actionPoints[ i ] );
			routine_param.sleepPoint  = TransformPoint( sleepPoints[i] );
			routine_param.actionTime = sitTimes[ i ];
			routine_param.actionStartTiming = sitStartTimings[ i ];
			routine_param.useFlag = use_flag;
			// These are float copies taken per reservation, so later inspector edits do not change
			// a routine already started.
			routine_param.minActionTime = minActionTime;
			routine_param.maxActionTime = maxActionTime;
			routine_param.minPlayTime = minPlayTime;
			routine_param.maxPlayTime = maxPlayTime;
			routine_param.poseProbability = poseProbability;
			routine_param.jumpOffset = jumpOffset;

			return	CreateParam( changeState, routine_param );
		}

		// Reached when every entry is taken or the character is too far from all of them.
		return	null;
	}

	public void ResetFesSleepingBag()
	{
		// Returns to the closed look, with only the closed object active.
		m_SleepingFesSleepingBag.SetActive(false);
		m_OpenFesSleepingBag.SetActive(false);
		m_CloseFesSleepingBag.SetActive(true);
	}

	public void FesSleepingBagToggle(bool visible)
	{
		// The sleeping object is left as it is.
		m_OpenFesSleepingBag.SetActive(visible);
		m_CloseFesSleepingBag.SetActive(!visible);
	}

	public void FesSleeping(bool visible)
	{
		// The closed object is left as it is.
		m_SleepingFesSleepingBag.SetActive(visible);
		m_OpenFesSleepingBag.SetActive(!visible);
	}
}
