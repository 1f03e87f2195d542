/*
 * Trampoline decoration used by one character at a time. IsUsable claims it for a character near
 * any turned entry point and passes the turned jump position and exit points to the
 * Decoparts_FunassyiTrampoline state. Finish clears both use and Jumping. The busy checks read
 * use, while IsPlayingAnimation reads Jumping.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ふなっしーのトランポリン: 1匹ずつ跳ねて、終わったら出口のどれかへ降りる
/// </summary>
public class FunassyiTrampoline : DecopartsManager
{
	// ばねの計算パラメータ(CharacterState_Decoparts_FunassyiTrampoline が使う)
	public float param1;
	public float param2;
	public float param3;
	public float param4;
	public float param5;
	public float param6;
	[SerializeField] private Vector3[] entryPoint;
	[SerializeField] private Vector3 jumpPosition = new Vector3(0, 2.0f, -0.1f);
	[SerializeField] private Vector3[] exitPoint;
	[SerializeField] public List<SoundManager.SE> m_ActionSE = new List<SoundManager.SE>();

	private bool use;
	public bool Jumping;	// ジャンプ中

	public class RoutineParam
	{
		public Vector3 jumpPosition;
		public Vector3[] exitPoint;
	}

	public void Finish()
	{
		use = false;
		Jumping = false;
	}

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoint); }
	public override bool IsBusy() { return use; }
	public override bool IsAllBusy() { return use; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return use; }
	public override bool IsPlayingAnimation() { return Jumping; }

	public void PlaySE()
	{
		// An empty list plays nothing. Otherwise the int Range excludes Count, so any element can
		// be picked.
		if (0 < m_ActionSE.Count) {
			EL_Singleton<SoundManager>.GetInstance().Play(m_ActionSE[Random.Range(0, m_ActionSE.Count)], -1);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (use) {
			return null;
		}
		Vector3 charaDelta = chara.transform.localPosition - transform.localPosition;
		foreach (Vector3 localPos in entryPoint) {
			// Entry points out of reach are skipped. The first one close enough wins, and which
			// entry it was is not recorded.
			if ((RevisionTurn(localPos) - charaDelta).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			use = true;
			var prm = new RoutineParam();
			prm.jumpPosition = RevisionTurn(jumpPosition);
			prm.exitPoint = RevisionTurn(exitPoint);
			return CreateParam(CharacterState.Decoparts_FunassyiTrampoline, prm);
		}
		return null;
	}
}
