/*
 * Offers each ActionParam as a slot with its own bit in used. _UpdatePoints turns the serialized
 * local points into world lists, and runs on every move or turn and again in IsUsable. IsUsable
 * then picks a random free slot and passes only its index and mask. The balloon helpers show, move
 * and reset each slot's balloon, resetting to the position saved in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タワー: 行動(展望フロア・展望塔・ギャラリー)ごとに一匹ずつ猫を受け付ける。
/// 経路はローカル座標で持ち、配置・回転が変わる度にワールド座標の一覧を作り直す
/// </summary>
public class SkyTree : DecopartsManager
{
	public enum ActionType
	{
		CLIMB,
		ON_TOWER,
		GALLERY,
	}

	[Serializable]
	public class ActionParam
	{
		public ActionType m_ActionType;
		public Vector3 entryPoint;
		public Vector3 exitPoint;
		public List<Vector3> inRoutePoints = new List<Vector3>();
		public List<Vector3> actionPoints = new List<Vector3>();
		public List<Vector3> outRoutePoints = new List<Vector3>();
		public GameObject balloon;		// 展望塔から飛ぶ風船

		/// <summary>
		/// World-space copies, rebuilt by _UpdatePoints and not saved with the prefab.
		/// </summary>
		[NonSerialized] public List<Vector3> InRoutePointList = new List<Vector3>();
		[NonSerialized] public List<Vector3> ActionPointList = new List<Vector3>();
		[NonSerialized] public List<Vector3> OutRoutePointList = new List<Vector3>();
		[NonSerialized] public Vector3 balloonDefault;
	}

	[Serializable]
	public class ClimbSettingParam
	{
		public float climbSec = 3f;		// 昇り降りにかかる時間
		public int minAction = 2;
		public int maxAction = 5;
	}

	public class RoutineParam
	{
		public int index;
		public int useMask;
	}

	public ActionParam[] m_ActionParams;
	public ClimbSettingParam m_ClimbSettingParam = new ClimbSettingParam();
	public List<Vector3> EntryPointList = new List<Vector3>();
	public List<Vector3> ExitPointList = new List<Vector3>();
	private int used;

	protected override void Awake()
	{
		base.Awake();
		foreach (var action in m_ActionParams) {
			if (action.balloon != null) {
				// Saves the local start position before hiding the balloon, so RestorerBalloon can
				// return it there.
				action.balloonDefault = action.balloon.transform.localPosition;
				action.balloon.SetActive(false);
			}
		}
	}

	protected override void OnChangePosition()
	{
		_UpdatePoints();
	}

	protected override void OnChangeTurn()
	{
		_UpdatePoints();
	}

	private void _UpdatePoints()
	{
		EntryPointList.Clear();
		ExitPointList.Clear();
		foreach (var action in m_ActionParams) {
			EntryPointList.Add(TransformPoint(action.entryPoint));
			ExitPointList.Add(TransformPoint(action.exitPoint));
			action.InRoutePointList = TransformPointList(action.inRoutePoints);
			action.ActionPointList = TransformPointList(action.actionPoints);
			action.OutRoutePointList = TransformPointList(action.outRoutePoints);
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		// ToArray returns a new array on each call.
		return EntryPointList.ToArray();
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		return used == (1 << m_ActionParams.Length) - 1;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Entry point i is the entry of m_ActionParams[i], so its bit is the same as that slot's
		// bit.
		return (used & (1 << entryPointIndex)) != 0;
	}

	protected override Param IsUsable(Character chara)
	{
		// There is no distance check here; any cat is taken while a slot is free.
		List<int> free = new List<int>();
		for (int i = 0; i < m_ActionParams.Length; i++) {
			if ((used & (1 << i)) == 0) {
				free.Add(i);
			}
		}
		if (free.Count == 0) {
			return null;
		}
		// Rebuilt here as well, so the lists match the current placement when the slot is handed
		// out.
		_UpdatePoints();
		RoutineParam param = new RoutineParam();
		// Random.Range on ints excludes the upper bound, so every free index can come up. With
		// free = [0, 2], each is picked about half the time.
		param.index = free[UnityEngine.Random.Range(0, free.Count)];
		param.useMask = 1 << param.index;
		used |= param.useMask;
		return CreateParam(CharacterState.Decoparts_SkyTree, param);
	}

	public void Finish(int useMask)
	{
		used &= ~useMask;
	}

	public void ShowBalloon(RoutineParam param, bool show)
	{
		GameObject balloon = m_ActionParams[param.index].balloon;
		if (balloon != null) {
			balloon.SetActive(show);
		}
	}

	/// <summary>
	/// 風船を猫の位置に合わせる (奥行きはそのまま)
	/// </summary>
	public void SetBalloon(RoutineParam param, Vector3 position)
	{
		GameObject balloon = m_ActionParams[param.index].balloon;
		if (balloon != null) {
			balloon.transform.position = new Vector3(position.x, position.y, balloon.transform.position.z);
		}
	}

	/// <summary>
	/// 飛んでいない風船を元の位置に戻す
	/// </summary>
	public void RestorerBalloon()
	{
		foreach (var action in m_ActionParams) {
			// Balloons still shown are skipped, so a balloon in flight keeps its place.
			if (action.balloon != null && !action.balloon.activeSelf) {
				action.balloon.transform.localPosition = action.balloonDefault;
			}
		}
	}
}
