/*
 * Runs a pumpkin box that holds one character at a time. IsUsable accepts the character when any
 * entry point is within reach, marks the box used, and returns the jump, sleep and exit points
 * together with the sleep and lid timings, the percentage chances and both animations. Finish
 * frees the box.
 */
using UnityEngine;

/// <summary>
/// かぼちゃの箱: 1匹が飛び込んで中で眠り、ふたが開いたり閉じたりする
/// </summary>
public class HalloweenPumpkinBox : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 jumpPoint;
		public Vector3 sleepPoint;
		public Vector3 exitPoint;
		public Animation pumpkinBox_LidAnimation;
		public Animation parentAnimation;
		public float sleepingMinTime;
		public float sleepingMaxTime;
		public float closeMinTime;
		public float closeMaxTime;
		public int sleepLibCloseRate;	// 眠っている間にふたが閉まる確率(%)
		public int jumpRate;			// 箱ごと跳ねる確率(%)
	}

	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Vector3 jumpPoint;
	[SerializeField] public Vector3 sleepPoint;
	[SerializeField] public Vector3 exitPoint;
	[SerializeField] private Animation m_LidAnimation;
	[SerializeField] private Animation m_ParentAnimation;
	[SerializeField] private float m_SleepingMinTime = 5f;
	[SerializeField] private float m_SleepingMaxTime = 10f;
	[SerializeField] private float m_CloseMinTime = 2f;
	[SerializeField] private float m_CloseMaxTime = 4f;
	[SerializeField] private int m_SleepLidCloseRate = 50;
	[SerializeField] private int m_JumpRate = 30;
	private bool use;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return use; }
	public override bool IsAllBusy() { return use; }
	public override bool IsPlayingAnimation() { return use; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return use; }

	public void Finish()
	{
		use = false;
	}

	protected override Param IsUsable(Character chara)
	{
		if (use) {
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		// Every entry leads to the same jump, sleep and exit points, so only reaching one of them
		// matters.
		foreach (var entry in entryPoints) {
			if ((RevisionTurn(entry) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			use = true;
			var param = new RoutineParam();
			// These points go through RevisionTurn only, not through TransformPoint as the entry
			// points of the other parts do.
			param.jumpPoint = RevisionTurn(jumpPoint);
			param.sleepPoint = RevisionTurn(sleepPoint);
			param.exitPoint = RevisionTurn(exitPoint);
			param.pumpkinBox_LidAnimation = m_LidAnimation;
			param.parentAnimation = m_ParentAnimation;
			param.sleepingMinTime = m_SleepingMinTime;
			param.sleepingMaxTime = m_SleepingMaxTime;
			param.closeMinTime = m_CloseMinTime;
			param.closeMaxTime = m_CloseMaxTime;
			param.sleepLibCloseRate = m_SleepLidCloseRate;
			param.jumpRate = m_JumpRate;
			return CreateParam(CharacterState.Decoparts_HalloweenPumpkinBox, param);
		}
		return null;
	}
}
