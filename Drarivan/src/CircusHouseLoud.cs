/*
 * Drives a house that takes up to three characters at once: entry 0 slides through, and entries 1
 * and 2 go in and stay. IsUsable finds a free entry near the character and deep-clones the shared
 * RoutineParam template. It shifts and converts the clone's points to world space, sets that
 * entry's bit in m_UseMask and counts the character in m_EnteringCount. Finish clears the bit, and
 * when the count reaches zero it turns the light off and stops the wheel and gondola. Doors and
 * animation locks are reference counts, so overlapping visitors don't undo each other. Every awake
 * instance is kept in a static list for random picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class CircusHouseLoud : DecopartsManager {
	public enum ActionType {
		SLIDE,
		ENTERING,
		ENTERING2,
	}

	[SerializeField]
	static int MAX_ENTERING_AND_SLIDE_COUNT = 1;
	[SerializeField]
	static int MAX_ENTERING_COUNT = 2;
	/// <summary>
	/// Three actions: index 0 is the slide, and 1 and 2 are the two entering variants;
	/// offsetOfEachChara is sized to match.
	/// </summary>
	static int MAX_ACTION_COUNT = MAX_ENTERING_AND_SLIDE_COUNT + MAX_ENTERING_COUNT;
	[SerializeField]
 	public Vector3 sitdownOffset;

	[SerializeField]
	private List<Vector3> m_EntryPoints;

	[SerializeField]
	public RoutineParam param;

	// doors and lights objects
	[SerializeField]
	List<GameObject> m_CloseDoorObjects;
	[SerializeField]
	List<GameObject> m_OpenDoorObjects;
	[SerializeField]
	List<GameObject> m_LightOnObjects;
	[SerializeField]
	List<GameObject> m_LightOffObjects;
	[SerializeField]
	List<ParticleEmitter> m_ConfettiParticles;
	[SerializeField]
	List<Vector3> m_ConfettiParticlePosition;
	bool m_ConfettiInstantiated;
	[SerializeField]
	List<GameObject> m_CloseWindowObjects;
	[SerializeField]
	List<GameObject> m_OpenWindowObjects;
	[SerializeField]
	List<string> m_GondolaAnimationNames;
	[SerializeField]
	List<string> m_WheelAnimationNames;
	[SerializeField]
	List<exSpriteAnimation> wheelAnimations;
	[SerializeField]
	Animation gondolaAnimation;

	[SerializeField]
	List<GameObject> m_PhenomObjects;

	/// <summary>
	/// Counts OpenDoor calls not yet matched by CloseDoor; the door shows closed again only when
	/// this returns to zero.
	/// </summary>
	int m_OpenDoorRequestCount;
	[SerializeField]
	float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];
	[SerializeField]
	float m_ExitRoomInterval = 1f;

	/// <summary>
	/// Characters handed a routine and not yet finished; lights and confetti are not switched off
	/// while this is above zero.
	/// </summary>
	int m_EnteringCount;
	int m_LockRequestCount;
	float m_LastExitTime;

	/// <summary>
	/// Houses registered in Awake and removed in OnDestroy, so GetRandomDecoHouse can choose among
	/// them.
	/// </summary>
	static List<CircusHouseLoud> decoHouses = new List<CircusHouseLoud>();

	/// <summary>
	/// One bit per entry point: bit i is set while a character runs the routine started from entry
	/// i.
	/// </summary>
	int m_UseMask;

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy() {
		return m_UseMask != 0; 
	}
	/// <summary>
	/// Example with three entry points: allMask is (1 &lt;&lt; 3) - 1 = 7. With entries 0 and 2
	/// taken the mask is 5, and 5 &amp; 7 is not 7, so the house is not all busy.
	/// </summary>
	public override bool IsAllBusy() {
		int allMask = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & allMask) == allMask; 
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return (m_UseMask & (1 << entryPointIndex)) != 0; 
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}
		
	/// <summary>
	/// Call once per routine with the useMask from its RoutineParam, so both the bit and the
	/// entering count go back. The light and ferris animations stop only after the last character
	/// has finished.
	/// </summary>
	public void Finish(int useMask) {
		m_UseMask &= ~useMask;

		m_EnteringCount--;
		if(m_EnteringCount == 0) {
			SetLight(false);

			StopFerrisAnimations();
		}
	}

	protected override void Awake() {
		base.Awake();

		m_UseMask = 0;
		m_EnteringCount = 0;

		decoHouses.Add(this);
		// Cached for IsAnimating and ResetPhenomObject.
		decoAnimation = GetComponent<Animation>();
	}

	private void OnDestroy() {
		decoHouses.Remove(this);
	}

	/// <summary>
	/// Destroyed Unity objects compare equal to null, so stale entries are filtered out. Only fixed
	/// houses with a free entry qualify. Integer Random.Range excludes its upper bound, so any
	/// index from 0 to Length-1 can be picked.
	/// </summary>
	public static CircusHouseLoud GetRandomDecoHouse() {
		if (decoHouses.Count == 0) {
			return null;
		}

		var decos = decoHouses.Where(house =>
			house != null &&
			house.objManager != null &&
			house.objManager.IsFixed() &&
			house.IsAllBusy() == false
		).ToArray();
		if (decos.Length <= 0) {
			return null;
		}

		return decos[UnityEngine.Random.Range(0, decos.Length)];
	}

	protected override Param IsUsable(Character chara) {

		// 아무것도 쓸수 없다면 중단
		if (IsAllBusy())
			return null;
			
		// The serialized template is cloned below before any change, so per-character offsets and
		// world conversion never alter it.
		var routine = param;

		// This offset is not turned; the entry point is turned with RevisionTurn instead before
		// the distance check.
		Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;
		
		for (int i = 0; i < MAX_ACTION_COUNT; i++) {
			// 쓰고 있는 포인트이면 패스
			if (IsBusyByEntryPoint(i))
				continue;

			// 진입 포지션에 가까운가?
			Vector3 entryPos = RevisionTurn(m_EntryPoints[i]);
			if ((entryPos - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			// Clone param 
			RoutineParam param = (RoutineParam)routine.Clone();
			// Kept in the param so Finish can clear exactly this entry's bit.
			param.useMask = (1 << i);
			param.entryPoint = TransformPoint(m_EntryPoints[i]);

			if (i == 0) {
				param.actionType = ActionType.SLIDE;
				// AdjustPosList returns new lists shifted along local z. _NormalizePositions then
				// converts them to world space in place.
				param.enteringAndSlideParams.toDoorPoints = AdjustPosList(param.enteringAndSlideParams.toDoorPoints, i);
				param.enteringAndSlideParams.thresholdPoints = AdjustPosList(param.enteringAndSlideParams.thresholdPoints, i);
				param.enteringAndSlideParams.actionPoints = AdjustPosList(param.enteringAndSlideParams.actionPoints, i);
				// Route is a class, so transforming the elements of this temporary array changes
				// the cloned Route objects held in slidingPoints.
				_NormalizeRoutes(param.enteringAndSlideParams.slidingPoints.ToArray());
				param.enteringAndSlideParams.exitPoint = AdjustPos(param.enteringAndSlideParams.exitPoint, i);

				_NormalizePositions(param.enteringAndSlideParams.toDoorPoints);
				_NormalizePositions(param.enteringAndSlideParams.thresholdPoints);
				_NormalizePositions(param.enteringAndSlideParams.actionPoints);

				param.enteringAndSlideParams.exitPoint = TransformPoint(param.enteringAndSlideParams.exitPoint);
			
			} else if (i == 1) {
				param.actionType = ActionType.ENTERING;
				param.enteringParams[0].toDoorPoints = AdjustPosList(param.enteringParams[0].toDoorPoints, i);
				param.enteringParams[0].thresholdPoints = AdjustPosList(param.enteringParams[0].thresholdPoints, i);
				param.enteringParams[0].actionPoints = AdjustPosList(param.enteringParams[0].actionPoints, i);
				param.enteringParams[0].stayPoint = AdjustPos(param.enteringParams[0].stayPoint, i);

				_NormalizePositions(param.enteringParams[0].toDoorPoints);
				_NormalizePositions(param.enteringParams[0].thresholdPoints);
				_NormalizePositions(param.enteringParams[0].actionPoints);
				param.enteringParams[0].stayPoint = TransformPoint(param.enteringParams[0].stayPoint);

			} else {
				param.actionType = ActionType.ENTERING2;
				param.enteringParams[1].toDoorPoints = AdjustPosList(param.enteringParams[1].toDoorPoints, i);
				param.enteringParams[1].thresholdPoints = AdjustPosList(param.enteringParams[1].thresholdPoints, i);
				param.enteringParams[1].actionPoints = AdjustPosList(param.enteringParams[1].actionPoints, i);
				param.enteringParams[1].stayPoint = AdjustPos(param.enteringParams[1].stayPoint, i);

				_NormalizePositions(param.enteringParams[1].toDoorPoints);
				_NormalizePositions(param.enteringParams[1].thresholdPoints);
				_NormalizePositions(param.enteringParams[1].actionPoints);
				param.enteringParams[1].stayPoint = TransformPoint(param.enteringParams[1].stayPoint);
			}

			m_UseMask |= param.useMask;
			m_EnteringCount++;

			return CreateParam(CharacterState.Decoparts_CircusHouseLoud, param);
		}

		return null;
	}

	[Serializable]
	public class Route : ICloneable {
		public Vector3 p;
		public bool isFront;
		public bool isRight;
		public float slideSpeed;
		public float runningSpeed = 1f;
		public bool end;

		public bool reversePoint;
		public bool reverseSuccess;
		public bool reverseLR;

		public float charaRotate;

		/// <summary>
		/// Every field is a value type, so a memberwise copy is independent of the source.
		/// </summary>
		public object Clone() {
			return MemberwiseClone();
		}
	}
	[Serializable]
	public class EnteringAndSlide : ICloneable {
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public List<Vector3> actionPoints;
		public List<Route> slidingPoints;
		public Vector3 exitPoint;

		Route[] RoutesClone(Route[] routes) {
			Route[] ret = new Route[routes.Length];
			for (int i = 0; i < ret.Length; i++)
				ret[i] = (Route)routes[i].Clone();
			return ret;
		}

		Vector3 PosClone(Vector3 pos) {
			return new Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// The lists are copied into new lists and the routes are cloned one by one, so converting
		/// the clone's points leaves the template's points untouched.
		/// </summary>
		public object Clone() {
			var clone = (EnteringAndSlide)MemberwiseClone();
			clone.toDoorPoints = new List<Vector3>(toDoorPoints);
			clone.thresholdPoints = new List<Vector3>(thresholdPoints);
			clone.actionPoints = new List<Vector3>(actionPoints);
			clone.slidingPoints = new List<Route>(RoutesClone(slidingPoints.ToArray()));
			clone.exitPoint = PosClone(exitPoint);
			return clone;
		}
	}

	[Serializable]
	public class Entering : ICloneable {
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public List<Vector3> actionPoints;
		public Vector3 stayPoint;
		public int minStaySec = 3;
		public int maxStaySec = 5;

		Vector3 PosClone(Vector3 pos) {
			return new Vector3(pos.x, pos.y, pos.z);
		}
		
		public object Clone() {
			var clone = (Entering)MemberwiseClone();
			clone.toDoorPoints = new List<Vector3>(toDoorPoints);
			clone.thresholdPoints = new List<Vector3>(thresholdPoints);
			clone.actionPoints = new List<Vector3>(actionPoints);
			clone.stayPoint = PosClone(stayPoint);
			return clone;
		}
	}

	[Serializable]
	public class RoutineParam : ICloneable {
		public int index;
		public int useMask;
		public Vector3 entryPoint;

		public ActionType actionType;
		public EnteringAndSlide enteringAndSlideParams;
		public List<Entering> enteringParams;
		
		EnteringAndSlide SlideClone(EnteringAndSlide slide) {
			return (EnteringAndSlide)slide.Clone();
		}

		Entering[] EnteringClone(Entering[] enter) {
			var ret = new Entering[enter.Length];
			for (int i = 0; i < ret.Length; i++)
				ret[i] = (Entering)enter[i].Clone();
			return ret;
		}

		Vector3 PosClone(Vector3 pos) {
			return new Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// The nested EnteringAndSlide and each Entering are deep-copied by their own Clone, giving
		/// IsUsable a private copy per character.
		/// </summary>
		public object Clone() {
			var clone = (RoutineParam)MemberwiseClone();
			clone.entryPoint = PosClone(entryPoint);
			clone.enteringAndSlideParams = SlideClone(enteringAndSlideParams);
			clone.enteringParams = new List<Entering>(EnteringClone(enteringParams.ToArray()));
			return clone;
		}
	}

	void _NormalizeRoutes(Route[] routes) {
		for (int i = 0; i < routes.Length; ++i)
		{
			routes[i].p = TransformPoint(routes[i].p);
		}
	}

	void _NormalizePositions(Vector3 pos) {
		pos = TransformPoint(pos);
	}
	/// <summary>
	/// Writes back through the indexer, so afterwards the caller's list itself holds world-space
	/// points.
	/// </summary>
	void _NormalizePositions(List<Vector3> poses) {
		for (int i = 0; i < poses.Count; ++i)
		{
			poses[i] = TransformPoint(poses[i]);
		}
	}

	/* doors and lights
	 */
	public void PlayWheelAnimations() {
		// Wheel animation i plays the name at index i, so m_WheelAnimationNames needs at least as
		// many entries as wheelAnimations.
		for (int i = 0; i < wheelAnimations.Count; ++i) {
			var animName = m_WheelAnimationNames[i];
			wheelAnimations[i].Play(animName);
		}
	}

	public void PlayGondolaAnimation() {
		if (gondolaAnimation != null && m_GondolaAnimationNames.Count > 0)
		{
			// Stopping first restarts the clip from the beginning; a turned house plays the clip
			// name with the ___turn suffix.
			if (gondolaAnimation.isPlaying) {
				gondolaAnimation.Stop();
			}
			if (IsTurned()) {
				gondolaAnimation.Play(m_GondolaAnimationNames[0]+"___turn");
			}
			else {
				gondolaAnimation.Play(m_GondolaAnimationNames[0]);
			}
		}
	}

	public void StopFerrisAnimations() {
		if (gondolaAnimation != null && gondolaAnimation.isPlaying)
		{
			gondolaAnimation.Stop();
		}
		wheelAnimations.ForEach(anim => anim.Stop());
	}

	/// <summary>
	/// Idle animations are allowed only while no entry is in use.
	/// </summary>
	public override bool IsAnimationEnable() {
		return IsBusy() == false;
	}

	/// <summary>
	/// Calls must be paired: each true raises the count and each false lowers it. PlayTapAnimation
	/// and PlayAnimation do nothing while the count is above zero.
	/// </summary>
	public void RequestLockAnimation(bool isLock) {
		if (isLock) {
			++m_LockRequestCount;
		}else {
			--m_LockRequestCount;
		}
	}

	/// <summary>
	/// Shifts local z by this entry's offset, or by 0 when index is past the array. Example:
	/// offsets {0, 0.5, -0.5}, index 1 and z 2 give z 2.5. This runs before TransformPoint, so the
	/// shift is along the house's own z.
	/// </summary>
	Vector3 AdjustPos(Vector3 pos, int index) {
		float offset = 0f;
		if (index < offsetOfEachChara.Length) {
			offset = offsetOfEachChara.ElementAtOrDefault(index);
		}
		pos.z += offset;
		return pos;
	}
	List<Vector3> AdjustPosList(List<Vector3> posList, int index) {
		var adjusted = new List<Vector3>();
		foreach (var pos in posList) {
			adjusted.Add(AdjustPos(pos, index));
		}
		return adjusted;
	}
	Vector3[] AdjustPosArray(Vector3[] array, int index) {
		var newArray = new Vector3[array.Length];
		for (int i = 0; i < array.Length; i++) {
			newArray[i] = AdjustPos(array[i], index);
		}
		return newArray;
	}

	/// <summary>
	/// Example: two characters open the door, so the count is 2. The first CloseDoor leaves 1 and
	/// the door stays open; the second reaches 0 and closes it.
	/// </summary>
	public void OpenDoor() {
		m_CloseDoorObjects.ForEach(o => o.SetActive(false));
		m_OpenDoorObjects.ForEach(o => o.SetActive(true));
		++m_OpenDoorRequestCount;
	}

	public void CloseDoor() {
		--m_OpenDoorRequestCount;
		if (m_OpenDoorRequestCount == 0) {
			m_CloseDoorObjects.ForEach(o => o.SetActive(true));
			m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		}
	}

	/// <summary>
	/// Forces the closed state and zeroes the count, and turns lights and confetti off regardless
	/// of m_EnteringCount.
	/// </summary>
	public void ResetDoor() {
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		SetLightForce(false);
		SetConfettiForce(false);
	}

	public void ResetPhenomObject() {
		m_PhenomObjects.ForEach(o => o.SetActive(false));
		if (decoAnimation.isPlaying)
		{
			decoAnimation.Stop();
		}
	}


	public void OpenWindow() {
		m_CloseWindowObjects.ForEach(o => o.SetActive(false));
		m_OpenWindowObjects.ForEach(o => o.SetActive(true));
	}

	public void CloseWindow() {
		m_CloseWindowObjects.ForEach(o => o.SetActive(true));
		m_OpenWindowObjects.ForEach(o => o.SetActive(false));
	}

	public void SetLight(bool isEnable) {
		if (isEnable) {
			m_LightOnObjects.ForEach(o => o.SetActive(true));
			m_LightOffObjects.ForEach(o => o.SetActive(false));
		} else if (isEnable == false && m_EnteringCount == 0) {
			// Reached only when no character is counted, so one leaving character does not darken
			// the house for the others.
			m_LightOnObjects.ForEach(o => o.SetActive(false));
			m_LightOffObjects.ForEach(o => o.SetActive(true));
		}
	}
	/// <summary>
	/// Ignores m_EnteringCount, for ResetDoor.
	/// </summary>
	void SetLightForce(bool isEnable) {
		m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
		m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
	}

	public void SetConfetti(bool isEnable) {
		if(m_ConfettiParticles == null || m_ConfettiParticles.Count == 0) return;
		m_ConfettiParticles.ForEach(confetti => {
			for(int i = 0; i < m_ConfettiParticles.Count; i++) {
				// On the first call each template is instantiated once per position index, so two
				// templates give four copies parented to the house. m_ConfettiInstantiated is set
				// after the loop, so later calls skip this. m_ConfettiParticlePosition needs at
				// least as many entries as m_ConfettiParticles.
				if (!m_ConfettiInstantiated) {
					GameObject particle = GameObject.Instantiate(confetti.gameObject);
					particle.SetParent(transform);
					particle.transform.localPosition = RevisionTurn(m_ConfettiParticlePosition[i]);
					particle.SetActive(true);
				}
				// Emission is set on the listed emitters themselves, and stops only when no
				// character remains.
				if (isEnable) {
					confetti.emit = true;
				} else if (isEnable == false && m_EnteringCount == 0) {
					confetti.emit = false;
				}
			}
		});
		m_ConfettiInstantiated = true;
	}
	void SetConfettiForce(bool isEnable) {
		m_ConfettiParticles.ForEach(confetti => confetti.emit = isEnable);
	}

	/// <summary>
	/// One rate limit shared by all occupants. With an interval of 1 and a last exit at 10.0,
	/// Time.time 10.6 returns false; at 11.2 it returns true and records 11.2.
	/// </summary>
	public bool CanExitRoom() {
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}

		return false;
	}

	Animation decoAnimation;
	public void PlayTapAnimation() {
		// Skipped while any clip is playing or a lock request is outstanding.
		if (!IsAnimating() && !IsLockingAnimation())
		{
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap");
			}
			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	public void PlayAnimation() {
		if (!IsAnimating() && !IsLockingAnimation()) {
			// Integer Random.Range excludes its upper bound, so with 4 clips this picks DecoHouse0
			// to DecoHouse2.
			int i = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() -1 );
			GetComponent<Animation>().Play("DecoHouse" + i);
		}
	}

	public bool IsAnimating() {
		// A destroyed component compares equal to null here. Reporting true makes callers treat it
		// as animating and avoids reading decoAnimation.
		if(this == null) return true;
		return decoAnimation.isPlaying;
	}

	bool IsLockingAnimation() {
		return m_LockRequestCount > 0;
	}
}
