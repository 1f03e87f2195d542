/*
 * Lets characters run predefined routes through a maze decoration. Each element of paramList is
 * one route slot, tracked by one bit in m_Used. IsUsable gives a nearby character a copy of the
 * first free route with its points converted to world space, and Finish with that useMask releases
 * the slot. The bell methods play a begin or end clip, and only when the Animation and both clip
 * names are set.
 */
using UnityEngine;
using System.Collections.Generic;

public class HugeMaze : DecopartsManager {

	[System.Serializable]
	public class ActionParam : System.ICloneable {
		public Vector3 p;				// position
		public float speed = 1.0f;		// speed rate
		public float actionRate = 1.0f;	// action rate
		public int actionCount = 1;		// action count. e.g. turn

		public CharaAnime anime;

		public bool isFront;
		public bool isRight;
		public bool isStay;
		public bool isJump;

		public float charaRotate;
		public bool isEnd;
		
		public object Clone() {
			return this.MemberwiseClone();
		}
	}

	[System.Serializable]
	public class RoutineParam : System.ICloneable {
		public Vector3 entryPoint;
		public Vector3 endPoint;
		public Vector3 exitPoint;
		public List<ActionParam> actions;

		public int index;
		public int useMask;

		/**
		 * Necessary to clone
		 * because as class is ref type, ref type's member is also considered as "ref type".
		 * */
		private static ActionParam[] ActionClone(ActionParam[] actions) {
			ActionParam[] cloned_actions = new ActionParam[actions.Length];
			for (int i = 0; i < cloned_actions.Length; i++) {
				cloned_actions[i] = (ActionParam)actions[i].Clone();
			}
			return cloned_actions;
		}

		/**
		 * Deep copy only one hierarchy
		 * */
		private static Vector3 PosClone(Vector3 pos) {
			return new Vector3(pos.x, pos.y, pos.z);
		}

		public object Clone() {
			// shallow copy
			RoutineParam cloned = (RoutineParam)this.MemberwiseClone();
			// deep copy
			cloned.entryPoint = PosClone(this.entryPoint);
			cloned.endPoint = PosClone(this.endPoint);
			cloned.exitPoint = PosClone(this.exitPoint);
			// A new list of cloned ActionParam objects lets IsUsable rewrite each action's p
			// without changing the serialized template.
			cloned.actions = new List<ActionParam>(ActionClone(actions.ToArray()));
			return cloned;
		}
	}

	public enum MoveState {
		WAIT,
		ACTION,
		FINISH,
		ABORT
	}

	/// <summary>
	/// Route templates in local space. The element index is the slot number and the bit position in
	/// m_Used.
	/// </summary>
	[SerializeField] public RoutineParam[] paramList;

	[SerializeField] private string beginAnimName = string.Empty;
	[SerializeField] private string endAnimName = string.Empty;

	/// <summary>
	/// Bit i set means route i is taken. m_UseCount counts granted routes in parallel.
	/// </summary>
	private int m_Used;
	private int m_UseCount;
	[SerializeField] private Animation bellAnimation;

	public override Vector3[] GetEntryPoints() {
		List<Vector3> entryPoints = new List<Vector3>();
		for (int i = 0; i < paramList.Length; i++) {
			entryPoints.Add(paramList[i].entryPoint);
		}
		return RevisionTurn(entryPoints.ToArray());
	}

	public override bool IsBusy() {
		return (m_Used != 0);
	}

	public override bool IsAllBusy() {
		// Example: 3 routes are all busy only when m_Used equals 7 (0b111).
		return (m_Used == ((1 << paramList.Length) - 1));
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return ((1 << entryPointIndex & m_Used) != 0);
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	protected override void Awake () {
		base.Awake ();
		m_UseCount = 0;
	}
	
	/// <summary>
	/// Clears the route's bit and lowers the count. useFlag should be the useMask that IsUsable
	/// returned.
	/// </summary>
	public void Finish(int useFlag) {
		--m_UseCount;
		m_Used &= ~useFlag;
	}

	private bool _Full() {
		return (m_UseCount > (paramList.Length - 1));
	}

	/// <summary>
	/// Both clip names are required even though only the begin clip is played here, so begin and
	/// end always come as a pair.
	/// </summary>
	public void PlayBellAnimation() {
		if (bellAnimation == null|| beginAnimName == string.Empty || endAnimName == string.Empty) {
			return;
		}

		bellAnimation.Stop();
		bellAnimation.Play(beginAnimName);
	}

	public void StopBellAnimation() {
		if (bellAnimation == null|| beginAnimName == string.Empty || endAnimName == string.Empty) {
			return;
		}

		bellAnimation.Stop();
		bellAnimation.Play(endAnimName);
	}

	protected override DecopartsManager.Param IsUsable(Character chara) {
		Vector3 distance = chara.transform.localPosition - this.transform.localPosition;
		// Routes are tried in index order. A route is granted only if it is free and its turned
		// entry point is within ENTRY_DISTANCE_LIMIT_SQR of the character.
		for (int i = 0; i < paramList.Length; i++) {
			Vector3 entryPoint = RevisionTurn(paramList[i].entryPoint);
			int mask = (1 << i);
			if ((mask & m_Used) != 0) continue;
			if ((entryPoint - distance).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

			// Works on a clone so the template in paramList keeps its local-space points for later
			// callers.
			System.Object o = paramList[i].Clone();
			RoutineParam routineParams = (RoutineParam)o;

			// The bit is set before returning, so the same route cannot be granted twice until
			// Finish clears it.
			m_Used |= mask;

			// Convert local to world space
			routineParams.entryPoint = TransformPoint(routineParams.entryPoint);
			routineParams.endPoint = TransformPoint(routineParams.endPoint);
			routineParams.exitPoint = TransformPoint(routineParams.exitPoint);
			routineParams.useMask = mask;
			// ToArray copies only the references, so converting each ActionParam here updates the
			// objects held in routineParams.actions.
			_NormalizeActionParams(routineParams.actions.ToArray());
			m_UseCount++;
			return CreateParam(CharacterState.Decoparts_HugeMaze, routineParams);
		}
		return null;
	}

	private void _NormalizeActionParams(ActionParam[] actions) {
		for (int i = 0; i < actions.Length; i++) {
			actions[i].p = TransformPoint(actions[i].p);
		}
	}

	private void _NormalizePositions(Vector3 pos) {
		pos = TransformPoint(pos);
	}

	private void _NormalizePositions(List<Vector3> poses) {
		for (int i = 0; i < poses.Count; i++) {
			poses[i] = TransformPoint(poses[i]);
		}
	}
}
