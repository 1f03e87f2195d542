/*
 * A decoration part whose parallel per-entry arrays give each entry point its own route and
 * action. When simultaneousUse is off, one character uses the house at a time; when it is on, each
 * entry point is bit i of used and can be taken on its own. IsUsable picks the first free entry
 * near the character, sets its bit, and copies that index's converted points and timings, plus the
 * shared tuning values, into a RoutineParam. Its useFlag must be handed back to Finish. TapAction
 * plays a random tap sound, and PlaySE plays a random action sound only while objectRenderer is
 * visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeachHouse : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 turnPoint;
		public Vector3 turnEndPoint;
		public Vector3 breakPoint;
		public Vector3 breakEndPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float actionTime;
		public float actionStartTiming;
		public int useFlag;

		public float minActionTime;
		public float maxActionTime;
		public float minPlayTime;
		public float maxPlayTime;
		public float poseProbability;

		public Vector3 jumpOffset;
		public Vector3 reverseTurnOffset;
		public float sittingTime;
	}

	public enum ActionType {
		SIT_AROUND,
		RANDOM_POSE,
		JUMP_SLEEP,
	}

	[SerializeField]
	private bool simultaneousUse;

	/// <summary>
	/// All the per-entry arrays below are read with the same index i in IsUsable, so each needs at
	/// least as many elements as entryPoints.
	/// </summary>
	[SerializeField]
	private Vector3[] entryPoints;
	[SerializeField]
	private Vector3[] middlePoints;
	[SerializeField]
	private Vector3[] turnPoints;
	[SerializeField]
	private Vector3[] turnEndPoints;
	[SerializeField]
	private Vector3[] breakPoints;
	[SerializeField]
	private Vector3[] breakEndPoints;
	[SerializeField]
	private Vector3[] actionPoints;
	[SerializeField]
	private ActionType[] ActionTypes;
	[SerializeField]
	private float[] sitTimes;
	[SerializeField]
	private float[] sitStartTimings;
	[SerializeField]
	private float[] sittingTimes;

	// アクションによるアニメーション再生時に上方向へ補正する量を決める
	[SerializeField]
	private Vector3 jumpOffset;
	[SerializeField]
	private Vector3 reverseTurnOffset;

	// パラメータたち
	[SerializeField]
	private float minActionTime = 5f;
	[SerializeField]
	private float maxActionTime = 10f;
	[SerializeField]
	private float minPlayTime = 3f;
	[SerializeField]
	private float maxPlayTime = 10f;
	[SerializeField]
	private float poseProbability = 0.1f;

	private int used;

	[SerializeField]
	protected List<SoundManager.SE> tapSE;

	[SerializeField]
	protected List<SoundManager.SE> actionSE;
	[SerializeField]
	private Renderer objectRenderer;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy () {
		// For example, with three entry points and simultaneous use, the house is full only when
		// used is 0b111 (7); in single use any set bit means full.
		return ((!simultaneousUse && used != 0) ||
			(simultaneousUse && used == ((1 << entryPoints.Length) - 1)));
	}

	public override bool IsPlayingAnimation () {
		// In single use the house counts as playing as soon as anyone is in; in simultaneous use
		// only once every entry is taken.
		return !simultaneousUse ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		if (simultaneousUse) {
			return (((1 << entryPointIndex) & used) != 0);
		} else {
			return used != 0;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	public override void TapAction()
	{
		if (tapSE.Count != 0) {
			// The integer Range excludes its upper bound, so any tap sound in the list can be
			// picked.
			int SEindex = Random.Range(0, tapSE.Count);
			EL_Singleton<SoundManager>.GetInstance().Play(tapSE[SEindex], -1);
		}
	}
	public void PlaySE()
	{
		if (actionSE.Count != 0) {
			int SEindex = Random.Range(0, actionSE.Count);
			if (objectRenderer.isVisible) {
				EL_Singleton<SoundManager>.GetInstance().Play(actionSE[SEindex], -1);
			}
		}
	}

	public void Finish(int useFlag)
	{
		// Clears only the caller's bit, so other entries in simultaneous use stay taken.
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		// Single use turns a second character away here; simultaneous use goes on to the per-entry
		// bit check.
		if (!simultaneousUse && used != 0) {
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < entryPoints.Length; ++i) {
			Vector3 point = RevisionTurn(entryPoints[i]);
			int flag = 1 << i;
			if ((flag & used) != 0) {
				continue;
			}
			if ((point - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// The bit is set before the character moves, so no other character can claim this
			// entry meanwhile.
			used |= flag;
			RoutineParam param = new RoutineParam();
			param.entryPoint	= TransformPoint(entryPoints[i]);
			param.middlePoint	= TransformPoint(middlePoints[i]);
			param.turnPoint		= TransformPoint(turnPoints[i]);
			param.turnEndPoint	= TransformPoint(turnEndPoints[i]);
			param.breakPoint	= TransformPoint(breakPoints[i]);
			param.breakEndPoint	= TransformPoint(breakEndPoints[i]);
			param.actionPoint	= TransformPoint(actionPoints[i]);
			param.actionType	= ActionTypes[i];
			// The sit timings become the action time and action start timing that go to the
			// character state.
			param.actionTime    = sitTimes[i];
            param.actionStartTiming = sitStartTimings[i];
			param.sittingTime	= sittingTimes [i];
			param.useFlag		= flag;
			param.minActionTime	= minActionTime;
			param.maxActionTime	= maxActionTime;
			param.minPlayTime	= minPlayTime;
			param.maxPlayTime	= maxPlayTime;
			param.poseProbability = poseProbability;
			// The shared offsets and tuning values are copied unchanged for every entry.
			param.jumpOffset	= jumpOffset;
			param.reverseTurnOffset	= reverseTurnOffset;
			return CreateParam(CharacterState.Decoparts_BeachHouse, param);
		}
		return null;
	}
}
