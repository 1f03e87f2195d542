/*
 * Decoration used by one cat at a time: IsUsable refuses while any bit in used is set, so IsBusy,
 * IsAllBusy and IsBusyByEntryPoint all reduce to used != 0. The claiming cat gets its action
 * point, the fixed wait time and its bit, and Finish later clears that bit. The named clip is
 * started, checked and stopped through the three DecoAnimation methods.
 */
using UnityEngine;

/// <summary>
/// おばけの井戸: 猫がのぞき込むと井戸のアニメーションが始まり、終わるとおばけに驚いて逃げる
/// </summary>
public class GhostWell : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 actionPoint;
		public float waitTime;
		public int useFlag;
	}

	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Vector3[] actionPoints;
	[SerializeField] private float waitTime = 5f;
	[SerializeField] private Animation m_DecoAnimation;
	[SerializeField] private string m_DecoAnimationName = "GhostWell";
	private int used;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used != 0; }
	/// <summary>
	/// Here, playing means the well clip is running, not that the seats are full.
	/// </summary>
	public override bool IsPlayingAnimation() { return IsDecoAnimationPlaying(); }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return used != 0; }

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	public void PlayDecoAnimation()
	{
		m_DecoAnimation.Play(m_DecoAnimationName);
	}

	public bool IsDecoAnimationPlaying()
	{
		return m_DecoAnimation.IsPlaying(m_DecoAnimationName);
	}

	public void ResetDecoAnimation()
	{
		m_DecoAnimation.Stop();
	}

	protected override Param IsUsable(Character chara)
	{
		// Any claimed point blocks every other cat.
		if (used != 0) {
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i) {
			if ((RevisionTurn(entryPoints[i]) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			used |= 1 << i;
			var param = new RoutineParam();
			param.actionPoint = RevisionTurn(actionPoints[i]);
			param.waitTime = waitTime;
			// The same bit set in used is passed on, so Finish(useFlag) frees the well again.
			param.useFlag = 1 << i;
			return CreateParam(CharacterState.Decoparts_GhostWell, param);
		}
		return null;
	}
}
