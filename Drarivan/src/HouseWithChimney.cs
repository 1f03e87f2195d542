/*
 * Lets up to m_MaxEnteringCount characters enter a house through one entry point, counting
 * occupants in m_EnteringCount. Each instance registers in a static list, from which
 * GetRandomDecoHouse picks a fixed house that is not full. IsUsable increments the count and
 * returns a new RoutineParam with turned points and timing values, and Finish decrements it and
 * switches lights and smoke off once the house is empty. Door and animation locking use request
 * counters, so overlapping users must call open and close, or lock and unlock, in pairs.
 * CanExitRoom spaces exits apart in time.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class HouseWithChimney : DecopartsManager {
	/// <summary>
	/// A new one is built for each entry in IsUsable, with its points already passed through
	/// RevisionTurn.
	/// </summary>
	public class RoutineParam {
		public Vector3 entryPoint;

		public Vector3 thresholdPoint;
		public Vector3 stayPoint;

		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
	}
	
	[SerializeField]
	private	float						m_ThresholdPointReachTime = 0.8f;
	[SerializeField]
	private	float						m_StayPointReachTime = 0.8f;
	[SerializeField]
	private	float						m_StayAnimTime = 0.8f;

	[SerializeField] private	Vector3		m_EntryPoint;	
	[SerializeField] private	Vector3		m_ThresholdPoint;	
	[SerializeField] private	Vector3		m_StayPoint;	

	/// <summary>
	/// At 0 or below, IsAllBusy is true from the start, so IsUsable always returns null.
	/// </summary>
	[SerializeField] private	int			m_MaxEnteringCount = 2;	
	[SerializeField] private	int			m_MinStayCount = 3;	
	[SerializeField] private	int			m_MaxStayCount = 5;	

	[SerializeField] private	GameObject	m_CloseDoorObject = null;
	[SerializeField] private	GameObject	m_OpenDoorObject = null;

	[SerializeField] private	GameObject	m_LightOnObject = null;
	[SerializeField] private	GameObject	m_LightOffObject  = null;

	[SerializeField]private 	List<ParticleEmitter> 	m_SmokeParticles = null;

	/// <summary>
	/// Minimum number of seconds between two exits that CanExitRoom allows.
	/// </summary>
	[SerializeField]private 	float 					m_ExitRoomInterval = 1.0f;

	/// <summary>
	/// Shared by all instances; Awake adds each one and OnDestroy removes it.
	/// </summary>
	private static List<HouseWithChimney>	decoHouses = new List<HouseWithChimney>();

	private int  m_OpenDoorRequestCount = 0;

	private int	m_EnteringCount = 0;

	private int	m_LockRequestCount = 0;

	/// <summary>
	/// Starting at 0 means the first exit is allowed once Time.time exceeds the interval.
	/// </summary>
	private float	m_LastExitTime = 0;

	public override Vector3[] GetEntryPoints() {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy() {
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy() {
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// There is only one entry point, so the index is ignored.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i) {
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	public void Finish() {
		// Decrementing before SetLight and SetSmog lets the last leaver see a count of 0 and
		// switch both off.
		m_EnteringCount--;
		SetLight(false);
		SetSmog(false);
	}

	protected override void Awake() {
		base.Awake();
		m_EnteringCount = 0;
		decoHouses.Add(this);
	}

	private void OnDestroy() {
		decoHouses.Remove(this);
	}
	
	public static HouseWithChimney GetRandomDecoHouse() {
		if (decoHouses.Count == 0) {
			return null;
		}

		// Destroyed houses that are still listed compare equal to null and are skipped, as are
		// houses whose objManager is not fixed or that are full.
		var houses = decoHouses.Where(house => ((house != null) && (house.objManager != null) && house.objManager.IsFixed() && (!house.IsAllBusy()))).ToArray();
		if (houses.Length > 0) {
			// The integer Range excludes its maximum, so each candidate has an equal chance.
			return houses[UnityEngine.Random.Range(0, houses.Length)];
		}
		return null;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if ( IsAllBusy())
		{
			return null;
		}
		   
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;

		Vector3 entryPos = RevisionTurn(m_EntryPoint);

		if ((entryPos - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
			return null;
		}

		if ( 0 < m_MaxEnteringCount)
		{
			// Counted here and released by Finish.
			m_EnteringCount++;

			RoutineParam param = new RoutineParam();

			param.entryPoint = RevisionTurn(m_EntryPoint);

			param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			param.stayPoint = RevisionTurn(m_StayPoint);
			
			param.thresholdPointReachTime = m_ThresholdPointReachTime;
			param.stayPointReachTime = m_StayPointReachTime;
			param.stayAnimTime = m_StayAnimTime;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;

			return CreateParam(CharacterState.Decoparts_HouseWithChimney, param);
		}
      
		return null;
	}

	public void RequestLockAnimation(bool isLock) {
		if (isLock) {
			// Animations stay blocked while the counter is above 0, so every true needs a matching
			// false.
			m_LockRequestCount++;
		} else {
			m_LockRequestCount--;
		}
	}

	public void OpenDoor() {
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		m_OpenDoorRequestCount++;
	}

	public void CloseDoor() {
		m_OpenDoorRequestCount--;

		// The door closes only after every opener has closed: two OpenDoor calls followed by one
		// CloseDoor leave it open.
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	public void ResetDoor() {
		// Forces the closed, dark state whatever the counters say, even if someone is inside.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
		SetLightForce(false);
		SetSmogForce(false);
	}

	public void SetLight(bool isEnable)
	{
		if ( isEnable)
		{
			m_LightOnObject.SetActive(true);
			m_LightOffObject.SetActive(false);
		}
		else
		{
			// Turns off only when nobody is inside.
			if (!isEnable && (m_EnteringCount == 0))
			{
				m_LightOnObject.SetActive(false);
				m_LightOffObject.SetActive(true);
			}
		}
	}
	private void SetLightForce(bool isEnable)
	{
		m_LightOnObject.SetActive(isEnable);
		m_LightOffObject.SetActive(!isEnable);
	}

	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke => {
			if (isEnable) {
				smoke.emit = true;
			} else {
				// As with the light, smoke stops only when the house is empty.
				if (!isEnable && (m_EnteringCount == 0)) {
					smoke.emit = false;
				}
			}
		});
	}

	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke => {
			smoke.emit = isEnable;
		});
	}
		
	public bool CanExitRoom() {
		// With an interval of 1.0 and a last exit at 5.0, this returns false until Time.time
		// passes 6.0; a true result also records the time, so each call that returns true uses up
		// the slot.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}		
		return false;
	}
	
	public void PlayTapAnimation() {
		if ( IsAnimating() || IsLockingAnimation())
		{
			return;
		}
		
		if (GetComponent<Animation>().GetClip("DecopartsTap") != null) {
			GetComponent<Animation>().Play("DecopartsTap");
		}
		if (GetComponent<Animation>().GetClip("DecopartsTap2") != null) {
			GetComponent<Animation>().Play("DecopartsTap2");
		}
	}
	
	public void PlayAnimation() {
		if ( IsAnimating() || IsLockingAnimation())
		{
			return;
		}
		
		// The integer Range excludes its maximum: with 4 clips, index is 0, 1 or 2.
		int index = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
	    GetComponent<Animation>().Play("DecoHouse" + index);
	}

	public bool IsAnimating() {
		// A destroyed object compares equal to null in Unity, so it counts as animating, which
		// blocks playback.
		if (this == null) {
            return true;
        }
        var animation = GetComponent<Animation>();
        if (animation == null) {
            return true;
        }
        return animation.isPlaying;
	}
	
	private bool IsLockingAnimation() {
		// True while any lock request is still unmatched.
		return (m_LockRequestCount > 0);
	}
}
