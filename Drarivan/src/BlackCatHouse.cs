/*
 * Manages a decoration with parallel per-entry arrays of positions and timings. IsUsable claims
 * the first free entry near the character, records it as a bit in used, and builds a RoutineParam
 * from that entry's values for the state held in changeState. Finish releases the bit, lowers the
 * count of characters inside, and turns the light objects off once that count reaches zero. With
 * simultaneousUse off, a single user blocks every entry; with it on, each entry is held
 * separately.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlackCatHouse : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 actionPoint;

		public Vector3 middlePoint;

		public Vector3 exitPoint;

		public float crawlTime;

		public float actionTime;

		public float situpTime;

		public float actionStartTiming;

		public int useFlag;

		public float minSitTime;

		public float maxSitTime;
	}

	[Serializable]
	public class AdjustExitPoint
	{
		public float time;

		public float zValue;
	}

	[SerializeField]
	private float minSitTime = 5f;

	[SerializeField]
	private float maxSitTime = 10f;

	[SerializeField]
	private bool simultaneousUse;

	[SerializeField]
	public Vector3[] entryPoints;

	[SerializeField]
	public Vector3[] middlePoints;

	[SerializeField]
	public Vector3[] sitPoints;

	[SerializeField]
	public Vector3[] exitPoints;

	[SerializeField]
	private float[] sitTimes;

	[SerializeField]
	private float[] sitStartTimings;

	[SerializeField]
	private float[] crawlTimes;

	[SerializeField]
	private List<GameObject> lightOnObjects;

	/// <summary>
	/// Bit i set means entry point i is in use.
	/// </summary>
	private int used;

	/// <summary>
	/// Raised on each successful IsUsable and lowered on each Finish; SetLight(false) acts only
	/// when it is 0.
	/// </summary>
	private int m_EnteringCount;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_BlackCatHouse;

	[SerializeField]
	private bool enableAdjustPoint;

	[SerializeField]
	private AdjustExitPoint m_adjustExitPoint;

	public bool EnableAdjustPoint => enableAdjustPoint;

	public AdjustExitPoint adjustExitPoint => m_adjustExitPoint;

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
		// Example: with simultaneousUse on and 3 entry points, all busy means used equals 7; with
		// it off, any set bit is enough.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation()
	{
		if (!simultaneousUse)
		{
			return IsBusy();
		}
		return IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return ((1 << entryPointIndex) & used) != 0;
		}
		return used != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
		m_EnteringCount = 0;
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
		m_EnteringCount--;
		SetLight(isEnable: false);
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (!simultaneousUse && used != 0)
		{
			return null;
		}
		Vector3 charaOffset = chara.transform.localPosition - base.transform.localPosition;
		// Entries are tried in array order, so the lowest-index free entry in range wins;
		// middlePoints, sitPoints, exitPoints, sitTimes, sitStartTimings and crawlTimes each need
		// at least as many elements as entryPoints.
		for (int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int entryBit = 1 << i;
			// The Vector2 conversion drops z, so only the x and y distance counts.
			if ((entryBit & used) == 0 && !(Vector2.SqrMagnitude(entryPoint - charaOffset) > ENTRY_DISTANCE_LIMIT_SQR))
			{
				used |= entryBit;
				RoutineParam param = new RoutineParam();
				m_EnteringCount++;
				param.crawlTime = crawlTimes[i];
				param.actionStartTiming = sitStartTimings[i];
				param.actionTime = sitTimes[i];
				// Both actionTime and situpTime come from sitTimes.
				param.situpTime = sitTimes[i];
				param.actionPoint = RevisionTurn(sitPoints[i]);
				param.entryPoint = entryPoint;
				param.middlePoint = RevisionTurn(middlePoints[i]);
				param.exitPoint = RevisionTurn(exitPoints[i]);
				param.useFlag = entryBit;
				param.minSitTime = minSitTime;
				param.maxSitTime = maxSitTime;
				return CreateParam(changeState, param);
			}
		}
		return null;
	}

	public void SetLight(bool isEnable)
	{
		if (isEnable)
		{
			lightOnObjects.ForEach(delegate(GameObject lightObject)
			{
				lightObject.SetActive(value: true);
			});
		}
		else if (!isEnable && m_EnteringCount == 0)
		{
			lightOnObjects.ForEach(delegate(GameObject lightObject)
			{
				lightObject.SetActive(value: false);
			});
		}
	}

	/// <summary>
	/// Unlike SetLight, this ignores m_EnteringCount.
	/// </summary>
	public void SetLightForce(bool isEnable)
	{
		lightOnObjects.ForEach(delegate(GameObject lightObject)
		{
			lightObject.SetActive(isEnable);
		});
	}
}
