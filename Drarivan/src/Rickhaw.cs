/*
 * Assigns characters to seats on the Rickhaw decoration and tracks who sits where. IsUsable claims
 * the first free entry point within ENTRY_DISTANCE_LIMIT_SQR of the character by setting its bit
 * in used. It returns a RoutineParam holding that seat's entry, jump and ride points plus the sit
 * and turn ranges. The character state then registers through Assign, can find the opposite seat
 * with GetPartner, and leaves through Release and Finish. Seat 0 is the rider seat, which
 * m_IsRiderAssign tracks, and IsOnRickhaw swaps which of two objects is shown.
 */
using UnityEngine;

public class Rickhaw : DecopartsManager {
	[SerializeField]
	private Vector3[] m_EntryPoints;
	[SerializeField]
	private Vector3[] m_JumpPoints;
	[SerializeField]
	private Vector3[] m_RidePoints;
	[SerializeField]
	private Vector3 m_LookPoint;

	[SerializeField]
	private float minSitTime = 5.0f;
	[SerializeField]
	private float maxSitTime = 10.0f;

	[SerializeField]
	private int minTurm = 2;
	[SerializeField]
	private int maxTurm = 4;

	[SerializeField]
	public float maxWaitTime = 10.0f;
	[SerializeField]
	public float waitActionInterval = 0.5f;

	public bool m_IsPlaying = false;
	public bool m_IsRiderAssign = false;

	/// <summary>
	/// One slot per entry point, sized in Awake, holding the character state in that seat.
	/// </summary>
	CharacterState_Decoparts_Rickhaw[] charas;

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_Rickhaw;

	[SerializeField]
	private GameObject onRickhaw;
	[SerializeField]
	private GameObject offRickhaw;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 ridePoint;
		public Vector3 lookPoint;
		public float minSitTime;
		public float maxSitTime;
		public int characterIndex;
		public int minTurm;
		public int maxTurm;
	}

	/// <summary>
	/// Bit mask of taken seats, with bit i for entry point i.
	/// </summary>
	int used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		return ((1 << entryPointIndex) & used) != 0;
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish( RoutineParam param )
	{
		int characterIndex = param.characterIndex;
		// Masking with 0x1f keeps the shift within the 0 to 31 bits of an int. The seat's slot is
		// emptied and the rider flag cleared whichever seat finished.
		used &= ~(1 << (characterIndex & 0x1f));
		charas[characterIndex] = null;
		m_IsRiderAssign = false;
	}

	public void IsOnRickhaw(bool isOn)
	{
		if(isOn)
		{
			onRickhaw.SetActive(true);
			offRickhaw.SetActive(false);
		}
		else
		{
			onRickhaw.SetActive(false);
			offRickhaw.SetActive(true);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// IsUsable reads m_JumpPoints and m_RidePoints with the same index i, so each needs at
		// least as many elements as m_EntryPoints.
		charas = new CharacterState_Decoparts_Rickhaw[m_EntryPoints.Length];
		used = 0;
	}

	public void Assign(CharacterState_Decoparts_Rickhaw chara, RoutineParam param)
	{
		charas[param.characterIndex] = chara;

		// Only seat 0 counts as the rider.
		if(param.characterIndex == 0)
		{
			m_IsRiderAssign = true;
		}
	}

	public void Release(CharacterState_Decoparts_Rickhaw chara, RoutineParam param)
	{
		int index = param.characterIndex;
		// The slot is emptied only if this character still holds it, so a late Release from a
		// replaced character leaves the new one in place.
		if (charas[index] == chara)
			charas[index] = null;

		if(index == 0)
		{
			m_IsRiderAssign = false;
		}
	}

	public CharacterState_Decoparts_Rickhaw GetPartner(RoutineParam param)
	{
		int index = param.characterIndex;
		// Mirror seat: with 2 entry points, index 0 gets seat 1 and index 1 gets seat 0. With an
		// odd count, the middle seat gets itself.
		return charas[m_EntryPoints.Length - (1 + index)];
	}

	public int GetPartnerCount(RoutineParam param)
	{
		int count = 0;
		// Counts every filled slot, the caller's own included.
		foreach( CharacterState_Decoparts_Rickhaw chara in charas ) {
			if( chara != null ) {
				count++;
			}
		}
		
		return count;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Here the character's offset is turn-corrected and the raw entry points are compared
		// against it, whereas GetEntryPoints corrects the points themselves.
		Vector3 dist = RevisionTurn(chara.transform.localPosition - base.transform.localPosition);
		for (int i = 0; i < m_EntryPoints.Length; ++i)
		{
			int index = 1 << i;
			if ((index & used) != 0)
				continue;

			if ((m_EntryPoints[i] - dist).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			// The seat is claimed at once, so later calls skip it until Finish clears the bit.
			used |= index;
			RoutineParam param = new RoutineParam();
			param.entryPoint = this.TransformPoint(m_EntryPoints[i]);
			param.jumpPoint = this.TransformPoint(m_JumpPoints[i]);
			param.ridePoint = this.TransformPoint(m_RidePoints[i]);
			param.lookPoint = this.TransformPoint(m_LookPoint);
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			param.minTurm = minTurm;
			param.maxTurm = maxTurm;
			param.characterIndex = i;
			return CreateParam(changeState, param);
		}
		// Null means every seat is taken or out of reach.
		return null;
	}
}
