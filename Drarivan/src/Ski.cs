/*
 * Hands each arriving cat a RoutineParam cloned from m_Param, with one use bit from used. The
 * queue is tracked in m_WaitCharacters by index, where a smaller index is nearer the lift.
 * WaitPoint seats a cat in the first free slot, and WaitCheck tells whether a slot ahead has
 * opened. Finish frees the cat's queue slot, waitCharacter and use bit together.
 */
using System;
using UnityEngine;

/// <summary>
/// スキー場: 猫は待機列に並び、先頭からリフトに乗って山頂へ行き、衣装ごとのコースを滑り降りる
/// </summary>
public class Ski : DecopartsManager
{
	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Vector3 subridewaitPoint;	// リフト前の待機場所
		public Vector3 ridewaitPoint;		// リフトを待つ場所
		[NonSerialized] public int useFlag;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	/// <summary>
	/// 衣装。time が一番小さいものから選ばれ、選ばれると time が戻されて、時間と共に減る
	/// </summary>
	[Serializable]
	public class ChangeClothInfo
	{
		public int Index;
		public float time;
	}

	[Serializable]
	public class SpurRouteInfo
	{
		public Vector3 Point;
		public CharaAnime AnimeKind;
		public float TimeLength = 1f;
		public bool Loop;
		public bool Anger;
	}

	public Vector3[] entryPoints;
	public Vector3[] waitPoints;		// 待機列。0 がリフトに一番近い
	public Vector3 sitOffSet;			// リフトに座る位置
	public SkiLift[] skiLift;
	public Vector3[] liftPoints;		// リフトの通るポイント
	public ChangeClothInfo[] changeClothes;
	public SpurRouteInfo[] spurRoute01_01;
	public SpurRouteInfo[] spurRoute01_02;
	public SpurRouteInfo[] spurRoute01_03;
	public SpurRouteInfo[] spurRoute01_04;
	public SpurRouteInfo[] spurRoute02_01;
	public SpurRouteInfo[] spurRoute02_02;
	public SpurRouteInfo[] spurRoute02_03;
	public SpurRouteInfo[] spurRoute02_04;
	public SpurRouteInfo[] spurRoute03_01;
	public SpurRouteInfo[] spurRoute03_02;
	public SpurRouteInfo[] spurRoute03_03;
	public SpurRouteInfo[] spurRoute03_04;
	[SerializeField] private RoutineParam m_Param;

	[NonSerialized] public Character waitCharacter;	// 先頭でリフトに乗ろうとしている猫
	private Character[] m_WaitCharacters;			// 待機列の各位置にいる猫
	private Character[] m_Users;					// useFlag のビットごとの猫
	private int used;

	protected override void Awake()
	{
		base.Awake();
		m_WaitCharacters = new Character[waitPoints.Length];
		// Both arrays match waitPoints in length, so the number of cats taken at once equals the
		// queue length.
		m_Users = new Character[waitPoints.Length];
	}

	protected override void Update()
	{
		base.Update();
		foreach (var cloth in changeClothes) {
			// Clamped at zero, so an outfit left unused long enough settles at 0.
			cloth.time = Mathf.Max(0f, cloth.time - Time.deltaTime);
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
		// With three wait points this is 7, meaning bits 0 to 2 are all set.
		return used == (1 << m_Users.Length) - 1;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Every entry counts as busy only when the whole queue is taken; the index is ignored.
		return IsAllBusy();
	}

	protected override Param IsUsable(Character chara)
	{
		// There is no distance check: any cat is taken while a bit is free.
		for (int i = 0; i < m_Users.Length; i++) {
			int flag = 1 << i;
			if ((used & flag) != 0) {
				continue;
			}
			used |= flag;
			m_Users[i] = chara;
			// MemberwiseClone gives each cat its own copy, so turning its points leaves m_Param as
			// it was set.
			RoutineParam param = (RoutineParam)m_Param.Clone();
			param.subridewaitPoint = RevisionTurn(param.subridewaitPoint);
			param.ridewaitPoint = RevisionTurn(param.ridewaitPoint);
			param.useFlag = flag;
			return CreateParam(CharacterState.Decoparts_Ski, param);
		}
		return null;
	}

	/// <summary>
	/// 猫の待機位置 (配置物からのオフセット)。まだ並んでいなければ一番前の空きに並ばせる。空きが無ければ success は false
	/// </summary>
	public Vector3 WaitPoint(Character chara, ref bool success)
	{
		int i = WaitPointNumber(chara);
		if (i < 0) {
			// IndexOf with null finds the front-most empty slot.
			i = Array.IndexOf(m_WaitCharacters, null);
			if (i < 0) {
				success = false;
				return Vector3.zero;
			}
			m_WaitCharacters[i] = chara;
		}
		success = true;
		return RevisionTurn(waitPoints[i]);
	}

	public int WaitPointNumber(Character chara)
	{
		return Array.IndexOf(m_WaitCharacters, chara);
	}

	/// <summary>
	/// 前に空きがあって詰められるか
	/// </summary>
	public bool WaitCheck(Character chara)
	{
		int n = WaitPointNumber(chara);
		// For a cat at slot 2, slots 0 and 1 are checked. A cat at the front, or one not queued
		// (-1), runs no loop and gets false.
		for (int i = 0; i < n; i++) {
			if (m_WaitCharacters[i] == null) {
				return true;
			}
		}
		return false;
	}

	public void FreeLiftWaitCharacter(Character chara)
	{
		int i = WaitPointNumber(chara);
		if (i >= 0) {
			m_WaitCharacters[i] = null;
		}
	}

	public void Finish(int useFlag)
	{
		for (int i = 0; i < m_Users.Length; i++) {
			// Each user bit set in useFlag is handled, so one call can free several cats.
			if ((useFlag & (1 << i)) == 0 || m_Users[i] == null) {
				continue;
			}
			FreeLiftWaitCharacter(m_Users[i]);
			if (waitCharacter == m_Users[i]) {
				waitCharacter = null;
			}
			m_Users[i] = null;
		}
		used &= ~useFlag;
	}
}
