/*
 * Hands out tower actions, one character per m_Param slot, picked at random among free slots
 * without regard to where the character stands. Each assignment is a cloned RoutineParam with its
 * path in world space, its bit in used and its index among slots of the same type. NIGHT_FLY slots
 * also set the top flag, which Finish clears. Three balloon objects are hidden at Awake and are
 * shown, moved and restored through the balloon methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タワー: 行動(登る・展望台・ギャラリー・見物・夜の屋上と風船)ごとに一匹ずつ猫を受け付ける。
/// 風船は 2F・1F・2F_2 の三つ
/// </summary>
public class TokyoTower : DecopartsManager
{
	public enum ActionType
	{
		CLIMB_1F,
		CLIMB_2F,
		ON_TOWER,
		GALLERY,
		NIGHT_TOP,
		GUEST_LEFT,
		GUEST_RIGHT,
		NIGHT_FLY,
	}

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public ActionType type;
		public Vector3[] path;			// 配置物からのローカル座標。割り当て時にワールドへ変換
		[NonSerialized] public int index;	// 同じ行動の中での番号
		[NonSerialized] public int useMask;

		public object Clone()
		{
			RoutineParam param = (RoutineParam)MemberwiseClone();
			// The copy gets its own path array, so work on an assigned path leaves the serialized
			// m_Param entry as it was.
			param.path = (Vector3[])path.Clone();
			return param;
		}
	}

	private const int BALLOON_2F = 0;
	private const int BALLOON_1F = 1;
	private const int BALLOON_2F_2 = 2;

	public Vector3[] entryPoints;
	public Vector3[] elevatorPath;		// エレベーターまでの道
	public Vector3 elevatorPoint;		// エレベーター
	[SerializeField] private RoutineParam[] m_Param;
	[SerializeField] private GameObject[] m_Balloons = new GameObject[3];	// 2F, 1F, 2F_2
	private Vector3[] m_BalloonDefaults;
	private int used;
	private int m_FlyMask;		// 屋上から飛ぶ猫のビット
	private bool m_TopFlag;		// 屋上を飛ぶ猫が使っている間 true

	protected override void Awake()
	{
		base.Awake();
		m_BalloonDefaults = new Vector3[m_Balloons.Length];
		for (int i = 0; i < m_Balloons.Length; i++) {
			if (m_Balloons[i] != null) {
				// Default positions are taken before anything moves a balloon, and _RestoreBalloon
				// relies on them.
				m_BalloonDefaults[i] = m_Balloons[i].transform.localPosition;
				m_Balloons[i].SetActive(false);
			}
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
		// Example: five slots give a full mask of 31.
		return used == (1 << m_Param.Length) - 1;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// The entry index isn't used. Any entry counts as busy only when every slot is taken.
		return IsAllBusy();
	}

	protected override Param IsUsable(Character chara)
	{
		List<int> free = new List<int>();
		for (int i = 0; i < m_Param.Length; i++) {
			if ((used & (1 << i)) == 0) {
				free.Add(i);
			}
		}
		if (free.Count == 0) {
			return null;
		}
		// The int Range excludes the upper bound, so any free slot can be picked.
		int n = free[UnityEngine.Random.Range(0, free.Count)];
		RoutineParam param = (RoutineParam)m_Param[n].Clone();
		param.path = TransformPoint(param.path);
		param.useMask = 1 << n;
		param.index = 0;
		// Counts earlier slots of the same type. Example: types CLIMB_1F, GALLERY, CLIMB_1F with n
		// = 2 give index 1.
		for (int i = 0; i < n; i++) {
			if (m_Param[i].type == param.type) {
				param.index++;
			}
		}
		used |= param.useMask;
		if (param.type == ActionType.NIGHT_FLY) {
			m_FlyMask |= param.useMask;
			SetTopFlag(true);
		}
		return CreateParam(CharacterState.Decoparts_TokyoTower, param);
	}

	public void Finish(int useMask)
	{
		used &= ~useMask;
		// Only a mask containing a fly bit touches the top flag. Other actions finishing leave it
		// set.
		if ((m_FlyMask & useMask) != 0) {
			m_FlyMask &= ~useMask;
			SetTopFlag(false);
		}
	}

	public void SetTopFlag(bool flag)
	{
		m_TopFlag = flag;
	}

	public bool CheckTopFlag()
	{
		return m_TopFlag;
	}

	/// <summary>
	/// The param argument is not used. Each wrapper only selects one of the three balloons.
	/// </summary>
	public void ShowBalloon(RoutineParam param, bool show)			{ _ShowBalloon(BALLOON_2F, show); }
	public void ShowBalloon1F(RoutineParam param, bool show)		{ _ShowBalloon(BALLOON_1F, show); }
	public void ShowBalloon2F_2(RoutineParam param, bool show)		{ _ShowBalloon(BALLOON_2F_2, show); }
	public void SetBalloon(RoutineParam param, Vector3 position)	{ _SetBalloon(BALLOON_2F, position); }
	public void SetBalloon1F(RoutineParam param, Vector3 position)	{ _SetBalloon(BALLOON_1F, position); }
	public void SetBalloon2F_2(RoutineParam param, Vector3 position){ _SetBalloon(BALLOON_2F_2, position); }
	public void RestorerBalloon()		{ _RestoreBalloon(BALLOON_2F); }
	public void RestorerBalloon1F()		{ _RestoreBalloon(BALLOON_1F); }
	public void RestorerBalloon2F_2()	{ _RestoreBalloon(BALLOON_2F_2); }

	private void _ShowBalloon(int i, bool show)
	{
		if (m_Balloons[i] != null) {
			m_Balloons[i].SetActive(show);
		}
	}

	/// <summary>
	/// 風船を猫の位置に合わせる (奥行きはそのまま)
	/// </summary>
	private void _SetBalloon(int i, Vector3 position)
	{
		if (m_Balloons[i] != null) {
			Transform t = m_Balloons[i].transform;
			// Only x and y follow the given position. z stays the balloon's own, so its draw depth
			// is unchanged.
			t.position = new Vector3(position.x, position.y, t.position.z);
		}
	}

	/// <summary>
	/// 風船を元の位置に戻す
	/// </summary>
	private void _RestoreBalloon(int i)
	{
		if (m_Balloons[i] != null) {
			m_Balloons[i].transform.localPosition = m_BalloonDefaults[i];
		}
	}
}
