/*
 * Runs a two-pet melon game with one slot per entry point: slot 0 gets WATER_MELON and the stick,
 * and any other slot gets WATCHER. IsUsable reserves a free slot near the pet in m_UseBit and
 * returns a param with converted points. Assign records the pet's state so GetPartner can find the
 * other pet. Release clears that record only if it still belongs to the caller, while Finish frees
 * both the bit and the record. SetWaterMelon, ResetParam and the stick methods change the props.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// すいか割り: one pet takes the stick and walks blindfolded toward the melon while the other
/// guides it; a hit breaks the melon, which comes back afterwards.
/// </summary>
public class WaterMelonBust : DecopartsManager
{
	public enum ActionType
	{
		WATER_MELON,	// 棒を持って割る
		WATCHER,		// 応援する
	}

	public class RoutineParam
	{
		public ActionType type;
		public int useMask;
		public int characterIndex;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3 correctPoint;	// すいかの前
		public Vector3 incorrectPoint;	// 外れの方向
	}

	[SerializeField] private Vector3[] m_EntryPoints;		// 0: 割る人, 1: 応援する人
	[SerializeField] private Vector3[] m_ActionPoints;
	[SerializeField] private Vector3 m_CorrectPoint;
	[SerializeField] private Vector3 m_IncorrectPoint;
	[SerializeField] private GameObject m_Stick;			// 置いてある棒
	[SerializeField] private Animation m_StickAnimation;	// 振り下ろす棒
	[SerializeField] private GameObject m_WaterMelon;
	[SerializeField] private GameObject m_BrokenWaterMelon;
	[SerializeField] private float m_BreakTime = 1.0f;		// 割れる演出の時間
	[SerializeField] public float maxWaitTime = 10f;			// 相手を待つ時間
	[SerializeField] public float waitActionInterval = 2f;
	[SerializeField] public float lookAroundTime = 2f;		// 目隠しで探す時間

	private int m_UseBit;
	/// <summary>
	/// Sized in Awake to the number of entry points, holding one state per slot.
	/// </summary>
	private CharacterState_Decoparts_WaterMelonBust[] m_AssignedCharacter;

	protected override void Awake()
	{
		base.Awake();
		m_AssignedCharacter = new CharacterState_Decoparts_WaterMelonBust[m_EntryPoints.Length];
	}

	public override Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPoints); }
	public override bool IsBusy() { return m_UseBit != 0; }
	public override bool IsAllBusy() { return m_UseBit == (1 << m_EntryPoints.Length) - 1; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return ((1 << entryPointIndex) & m_UseBit) != 0; }

	public void Finish(RoutineParam param)
	{
		m_UseBit &= ~param.useMask;
		m_AssignedCharacter[param.characterIndex] = null;
	}

	public void Assign(CharacterState_Decoparts_WaterMelonBust chara, RoutineParam param)
	{
		m_AssignedCharacter[param.characterIndex] = chara;
	}

	public void Release(CharacterState_Decoparts_WaterMelonBust chara, RoutineParam param)
	{
		// Clears the slot only if this pet still owns it, so a pet that has since taken the slot
		// is not removed.
		if (m_AssignedCharacter[param.characterIndex] == chara)
		{
			m_AssignedCharacter[param.characterIndex] = null;
		}
	}

	public CharacterState_Decoparts_WaterMelonBust GetPartner(RoutineParam param)
	{
		// Assumes exactly two slots, since 1 - index maps 0 to 1 and 1 to 0. The result is null
		// while the partner slot is unclaimed.
		return m_AssignedCharacter[1 - param.characterIndex];
	}

	public void SetStickActive(bool active)
	{
		m_Stick.SetActive(active);
	}

	public void PlayStickAnimation()
	{
		m_StickAnimation.Play();
	}

	/// <summary>
	/// Breaks the melon (bust) or puts a whole one back, and waits while it changes.
	/// </summary>
	public IEnumerator SetWaterMelon(bool bust)
	{
		m_WaterMelon.SetActive(!bust);
		m_BrokenWaterMelon.SetActive(bust);
		// Both objects switch at once, before the wait; a caller that yields on this resumes after
		// m_BreakTime.
		yield return new WaitForSeconds(m_BreakTime);
	}

	/// <summary>
	/// すいかと棒を元に戻す
	/// </summary>
	public void ResetParam()
	{
		m_WaterMelon.SetActive(true);
		m_BrokenWaterMelon.SetActive(false);
		m_StickAnimation.Stop();
	}

	protected override Param IsUsable(Character chara)
	{
		// Returns early when every slot is taken, before any distance checks.
		if (IsAllBusy())
		{
			return null;
		}
		// The distance test uses entry points turned by RevisionTurn, while the returned param
		// receives points converted by TransformPoint.
		Vector3 distance = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			int mask = 1 << i;
			if ((mask & m_UseBit) != 0 || (RevisionTurn(m_EntryPoints[i]) - distance).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.type = i == 0 ? ActionType.WATER_MELON : ActionType.WATCHER;
			param.useMask = mask;
			param.characterIndex = i;
			param.entryPoint = TransformPoint(m_EntryPoints[i]);
			param.actionPoint = TransformPoint(m_ActionPoints[i]);
			param.correctPoint = TransformPoint(m_CorrectPoint);
			param.incorrectPoint = TransformPoint(m_IncorrectPoint);
			m_UseBit |= mask;
			return CreateParam(CharacterState.Decoparts_WaterMelonBust, param);
		}
		return null;
	}
}
