/*
 * Runs a row of chairs that rattle while nobody sits. Entry point i owns bit 1 << i of used, along
 * with the middle and action points at the same index. IsUsable hands the first free slot within
 * reach to the character. MoveCharacter keeps a list of sitting characters, and the swing runs
 * only while that list is empty and the part is fixed in place. TweenKill resets the swing phase
 * and puts every chair back upright.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ハロウィンの椅子: 誰も座っていない間は椅子がカタカタ揺れ、座ると止まる
/// </summary>
public class HalloweenChairs : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public float actionTime;
		public float minActionTime;
		public float maxActionTime;
		public int useFlag;
	}

	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Vector3[] middlePoints;
	[SerializeField] public Vector3[] actionPoints;
	[SerializeField] private float actionTime = 0.65f;
	[SerializeField] private float minActionTime = 5f;
	[SerializeField] private float maxActionTime = 10f;
	[SerializeField] private Transform[] m_Chairs;			// 揺れる椅子
	[SerializeField] private float m_SwingAngle = 5f;		// 揺れ幅(度)
	[SerializeField] private float m_SwingSpeed = 10f;		// 揺れの速さ
	private List<Character> m_Sitting = new List<Character>();
	private bool m_Move = true;
	private float m_Time = 0f;
	private int used;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return used != 0; }
	/// <summary>
	/// The house counts as full only when every slot bit is set, for example 7 for three entry
	/// points.
	/// </summary>
	public override bool IsAllBusy() { return used == (1 << entryPoints.Length) - 1; }
	public override bool IsPlayingAnimation() { return m_Sitting.Count > 0; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	// 椅子を揺らすかどうか
	public void MoveDeco(bool move)
	{
		// Swinging cannot be turned back on by this call while anyone is still sitting.
		m_Move = move && m_Sitting.Count == 0;
	}

	// 座っている猫を登録/解除する(座っている猫がいる間は揺らさない)
	public void MoveCharacter(Character chara, bool move)
	{
		if (move) {
			m_Sitting.Remove(chara);
		}
		else if (!m_Sitting.Contains(chara)) {
			m_Sitting.Add(chara);
		}
		// Recomputed after every change, so the last character to stand up restarts the swing.
		m_Move = m_Sitting.Count == 0;
	}

	// 揺れを止めて椅子を元の向きに戻す
	public void TweenKill()
	{
		// m_Move is left as it was, so Update swings the chairs again from phase 0 on the next
		// frame if it is still true.
		m_Time = 0f;
		foreach (var chair in m_Chairs) {
			chair.localRotation = Quaternion.identity;
		}
	}

	protected override void Update()
	{
		base.Update();
		if (!m_Move || objManager == null || !objManager.IsFixed()) {
			return;
		}
		m_Time += Time.deltaTime;
		for (int i = 0; i < m_Chairs.Length; i++) {
			// Each chair's phase is shifted by its index. With m_Time 0, chair 0 sits at 0 degrees
			// and chair 1 at sin(1)*5, about 4.2 degrees, both within plus or minus m_SwingAngle.
			m_Chairs[i].localRotation = Quaternion.Euler(0f, 0f, Mathf.Sin(m_Time * m_SwingSpeed + i) * m_SwingAngle);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i) {
			int useFlag = 1 << i;
			// A slot is skipped when its bit is taken or its rotated entry point is out of reach,
			// so the first free slot in reach wins.
			if ((useFlag & used) != 0 || (RevisionTurn(entryPoints[i]) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			used |= useFlag;
			var param = new RoutineParam();
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.middlePoint = TransformPoint(middlePoints[i]);
			param.actionPoint = TransformPoint(actionPoints[i]);
			param.actionTime = actionTime;
			param.minActionTime = minActionTime;
			param.maxActionTime = maxActionTime;
			param.useFlag = useFlag;
			// useFlag carries only this slot's bit, and Finish needs that value back to free the
			// slot.
			return CreateParam(CharacterState.Decoparts_HalloweenChairs, param);
		}
		return null;
	}
}
