/*
 * Lets up to three characters use a house at once, one customer slot each. IsUsable picks a random
 * free slot and checks that the character stands near that slot's entry point. It then marks the
 * slot busy in a bitmask and returns a route of transformed points for the character state to
 * follow. Doors, windows and lights are grouped per slot and toggled by the slot index. Finish
 * releases the slot and closes up its objects, and calls ResetAll once no slot is busy.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PastelHouse : DecopartsManager {
	/// <summary>
	/// Each value serves as an index into every per-slot array and as a bit position in m_useBit
	/// and m_doorBit; MAX means no free slot.
	/// </summary>
	public enum ActionType {
		CUSTOMER_00,
		CUSTOMER_01,
		CUSTOMER_02,

		MAX
	}
	
	/// <summary>
	/// Each bit is 1 shifted by the matching ActionType value, e.g. CUSTOMER_02 gives 1 &lt;&lt; 2
	/// = 4, so BIT_ALL is 1 | 2 | 4 = 7.
	/// </summary>
	public enum ActionTypeBit {
		BIT_CUSTOMER_00             = (1 << 0),
		BIT_CUSTOMER_01             = (1 << 1),
		BIT_CUSTOMER_02             = (1 << 2),

		BIT_ALL					= (BIT_CUSTOMER_00 | BIT_CUSTOMER_01 | BIT_CUSTOMER_02),
	}
	

	[SerializeField] private Transform				m_Main;
	/// <summary>
	/// Indexed by ActionType, so this array needs an entry for every slot up to CUSTOMER_02 or the
	/// getter throws.
	/// </summary>
	[SerializeField] private Vector3[]				m_EntryPoints;
	[SerializeField] private Vector3[]				m_TargetPoints;
	[SerializeField] private Vector3[]				m_RestPoints;
	[SerializeField] private Vector3[]				m_ReadyPoints;
	[SerializeField] private Vector3[]				m_ActionPoints;
	/// <summary>
	/// Unlike the other point arrays, chimney and roof points are shared by all slots and passed
	/// whole.
	/// </summary>
	[SerializeField] private Vector3[]				m_ChimneyPoints;
	[SerializeField] private Vector3[]				m_RoofPoints;
	[SerializeField] private Vector3[]				m_LeavePoints;
	[SerializeField] private GameObjects[]			m_Lights;
	[SerializeField] private WindowGameObjects[]	m_OpenableWindows;
	[SerializeField] private DoorGameObjects[]		m_Doors;
	
	/// <summary>
	/// Bit n is set while slot n is taken: IsUsable sets it and Finish clears it.
	/// </summary>
	private int										m_useBit;
	/// <summary>
	/// Records which slots have their doors open, for IsOpenDoor.
	/// </summary>
	private int										m_doorBit;
	
	[Serializable]
	public class GameObjects {
		public GameObject[] objs;
		public GameObjects(GameObject[] _objs) { objs = _objs; }
	}
	[Serializable]
	public class WindowGameObjects {
		public Windows[] objs;
		public WindowGameObjects(Windows[] _objs) { objs = _objs; }
	}
	[Serializable]
	public class DoorGameObjects {
		public Doors[] objs;
		public DoorGameObjects(Doors[] _objs) { objs = _objs; }
	}
	
	[Serializable]
	public class Windows {
		public GameObject open;
		public GameObject close;
		public Windows(GameObject _open, GameObject _close) { open=_open; close=_close; }
	}
	[Serializable]
	public class Doors {
		public GameObject open;
		public GameObject close;
		public Doors(GameObject _open, GameObject _close) { open=_open; close=_close; }
	}	

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 targetPoint;
		public Vector3 restPoint;
		public Vector3 readyPoint;
		public Vector3 actionPoint;
		public Vector3[] chimneyPoints;
		public Vector3[] roofPoints;
		public Vector3 leavePoint;
		public ActionType type;
	}

	/// <summary>
	/// Awake clears both masks; Init does not, so a disable and enable keeps slot and door state.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		m_useBit = 0;
		m_doorBit = 0;
		Init();
	}

	private void OnEnable() {
		Init();
	}
	
	/// <summary>
	/// Stopping before starting keeps a single OnUpdate running, since Init runs from both Awake
	/// and OnEnable.
	/// </summary>
	private void Init() {
		ResetAll();
		StopCoroutine("OnUpdate");
		StartCoroutine("OnUpdate");
	}
	
	public override bool IsBusy() {
		return (0 != m_useBit);
	}
	public override bool IsAllBusy() {
		// True only when all three slot bits are set, e.g. m_useBit 7; 3 means slot 2 is still
		// free.
		return ((int)ActionTypeBit.BIT_ALL == (m_useBit & (int)ActionTypeBit.BIT_ALL));
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		// The index is used directly as a bit position, so entry point n belongs to slot n.
		int bit = (1 << entryPointIndex);
		return (bit == (m_useBit & bit));
	}
	
	private IEnumerator OnUpdate() {
		yield return null;
	}
	
	private void ResetAll() {
	}
	
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoints);
	}
	
	public void Finish(ActionType _type) {
		// Frees the slot before resetting its objects; ResetAll runs only after the last busy slot
		// finishes.
		m_useBit &= ~(1 << (int)_type);
		CloseDoor(_type);
		LightDown(_type);
		CloseWindow(_type);
		if (0 == m_useBit) {
			ResetAll();
		}
	}

	protected override Param IsUsable(Character chara) {
		if (IsAllBusy()) { return null; }
		
		// A random free slot is chosen before the distance check, so a nearby character can be
		// refused if that slot's entry is far.
		ActionType type = GetFreeAction();
		if (ActionType.MAX == type) { return null; }
		Vector3 relativePos = chara.transform.localPosition - this.transform.localPosition;
		Vector3 entryPoint = RevisionTurn(GetEntryPoint(type));
		// Squared distances are compared, e.g. an offset of (3,0,4) gives 25.
		if (ENTRY_DISTANCE_LIMIT_SQR < (entryPoint - relativePos).sqrMagnitude) { return null; }
		
		// The slot is claimed only after the distance check passes, so refused characters hold no
		// slot.
		m_useBit |= (1 << (int)type);
		
		RoutineParam param = new RoutineParam();
		param.entryPoint = TransformPoint(GetEntryPoint(type));
		param.type = type;
		param.targetPoint = TransformPoint(GetTargetPoint(type));
		param.restPoint = TransformPoint(GetRestPoint(type));
		param.readyPoint = TransformPoint(GetReadyPoint(type));
		param.actionPoint = TransformPoint(GetActionPoint(type));
		param.chimneyPoints = Array.ConvertAll(m_ChimneyPoints, p => {return TransformPoint(p);});
		param.roofPoints = Array.ConvertAll(m_RoofPoints, p => {return TransformPoint(p);});
		param.leavePoint = TransformPoint(GetLeavePoint(type));
		
		return CreateParam(CharacterState.Decoparts_PastelHouse, param); 
	}
	
	public ActionType GetFreeAction() {
		// Returns MAX at once when every bit is set.
		if (!IsFreeAction(ActionTypeBit.BIT_ALL)) { return ActionType.MAX; }
		
		Dictionary<int, int> dict = new Dictionary<int, int>(){
			{(int)ActionTypeBit.BIT_CUSTOMER_00, (int)ActionType.CUSTOMER_00},
			{(int)ActionTypeBit.BIT_CUSTOMER_01, (int)ActionType.CUSTOMER_01},
			{(int)ActionTypeBit.BIT_CUSTOMER_02, (int)ActionType.CUSTOMER_02},
		};
		// Sorting by a fresh Guid shuffles the keys, so the free slot is picked at random instead
		// of always the lowest.
		List<int> keys = dict.Keys
			.OrderBy(key => Guid.NewGuid())
			.ToList();
		foreach(int i in keys) {
			if (IsFreeAction((ActionTypeBit)i)) { return (ActionType)dict[i]; }
		}
		return ActionType.MAX;
	}
	
	private bool IsFreeAction(ActionTypeBit _typeBit) {
		return ((int)_typeBit != (m_useBit & (int)_typeBit));
	}
	
	private Vector3 GetEntryPoint(ActionType _type) {
		// Throws when the array is shorter than the slot index needs, e.g. two entries and
		// CUSTOMER_02 gives 2 < 3.
		if (m_EntryPoints.Count() < (int)_type + 1) {
			throw new Exception("unknown action type");
		}
		return m_EntryPoints[(int)_type];
	}
	
	private Vector3 GetTargetPoint(ActionType _type) {
		if (m_TargetPoints.Count() < (int)_type + 1) {
			throw new Exception("unknown action type");
		}
		return m_TargetPoints[(int)_type];
	}
	
	private Vector3 GetRestPoint(ActionType _type) {
		if (m_RestPoints.Count() < (int)_type + 1) {
			throw new Exception("unknown action type");
		}
		return m_RestPoints[(int)_type];
	}
	
	private Vector3 GetReadyPoint(ActionType _type) {
		if (m_ReadyPoints.Count() < (int)_type + 1) {
			throw new Exception("unknown action type");
		}
		return m_ReadyPoints[(int)_type];
	}
	
	private Vector3 GetActionPoint(ActionType _type) {
		if (m_ActionPoints.Count() < (int)_type + 1) {
			throw new Exception("unknown action type");
		}
		return m_ActionPoints[(int)_type];
	}

	private Vector3 GetLeavePoint(ActionType _type) {
		if (m_LeavePoints.Count() < (int)_type + 1) {
			throw new Exception("unknown action type");
		}
		return m_LeavePoints[(int)_type];
	}
	
	public DoorGameObjects GetDoors(ActionType _type) {
		if (m_Doors.Count() < (int)_type + 1) {
			throw new Exception("unknown action type");
		}
		return m_Doors[(int)_type];
	}
	
	public WindowGameObjects GetWindows(ActionType _type) {
		if (m_OpenableWindows.Count() < (int)_type + 1) {
			throw new Exception("unknown action type");
		}
		return m_OpenableWindows[(int)_type];
	}

	public GameObjects GetLights(ActionType _type) {
		if (m_Lights.Count() < (int)_type + 1) {
			throw new Exception("unknown action type");
		}
		return m_Lights[(int)_type];
	}
	
	public void OpenDoor(ActionType _type) {
		// The door bit is set even when the slot has no door objects.
		m_doorBit |= (1 << (int)_type);
		Doors[] doors = GetDoors(_type).objs;
		if (0 == doors.Length) { return; }
		foreach(Doors door in doors) {
			// Null halves are skipped, so a door may have only an open or only a closed object.
			if (null != door.open) { door.open.SetActive(true); }
			if (null != door.close) { door.close.SetActive(false); }
		}
	}
	
	public void CloseDoor(ActionType _type) {
		m_doorBit &= ~(1 << (int)_type);
		Doors[] doors = GetDoors(_type).objs;
		if (0 == doors.Length) { return; }
		foreach(Doors door in doors) {
			if (null != door.open) { door.open.SetActive(false); }
			if (null != door.close) { door.close.SetActive(true); }
		}
	}
	
	public bool IsOpenDoor(ActionType _type) {
		int bit = (1 << (int)_type);
		return (bit == (m_doorBit & bit));
	}

	/// <summary>
	/// Windows keep no state bit, unlike doors.
	/// </summary>
	public void OpenWindow(ActionType _type) {
		Windows[] windows = GetWindows(_type).objs;
		if (0 == windows.Length) { return; }
		foreach(Windows window in windows) {
			if (null != window.open) { window.open.SetActive(true); }
			if (null != window.close) { window.close.SetActive(false); }
		}
	}
	
	public void CloseWindow(ActionType _type) {
		Windows[] windows = GetWindows(_type).objs;
		if (0 == windows.Length) { return; }
		foreach(Windows window in windows) {
			if (null != window.open) { window.open.SetActive(false); }
			if (null != window.close) { window.close.SetActive(true); }
		}
	}
	
	/// <summary>
	/// Activates every light object listed for the slot; an empty list returns early.
	/// </summary>
	public void LightUp(ActionType _type) {
		GameObject[] lights = GetLights(_type).objs;
		if (0 == lights.Length) { return; }
		foreach(GameObject light in lights) {
			light.SetActive(true);
		}
	}
	
	/// <summary>
	/// Called from Finish for the slot being released.
	/// </summary>
	public void LightDown(ActionType _type) {
		GameObject[] lights = GetLights(_type).objs;
		if (0 == lights.Length) { return; }
		foreach(GameObject light in lights) {
			light.SetActive(false);
		}
	}

}
