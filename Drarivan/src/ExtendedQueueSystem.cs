/*
 * Keeps one character per wait slot in an array sized from waitPoints in Awake, so the inspector
 * arrays must be set before Awake runs. A character claims a slot with Assign, steps one slot
 * toward the head with MoveNextWaitPoint or two with SkipWaitPoint past a sleeper, and gives its
 * slot up with ReleaseWaitPointSafe; each move empties the old cell before filling the new one.
 * Positions come from waitPoints and shortCutPoints, which are passed through the
 * DecopartsManager's TransformPoint. TryAccept with Update limits how often a new guest is taken
 * in.
 */
using UnityEngine;

/// <summary>
/// The line in front of an attraction for CharacterState_Decoparts_ExtendedQueueSystem, kept the way QueueSystem keeps
/// its own: slot 0 is the head, "next" is one slot closer to it (index - 1), "prev" the slot behind (index + 1).
/// Sits beside the attraction's DecopartsManager.
/// </summary>
public class ExtendedQueueSystem : MonoBehaviour {
	[SerializeField] public int lookToDecoparts;  // デコパーツ方向を見る分岐率.
	[SerializeField] public int turnParsent;  // ターン分岐率.
	[SerializeField] public int danceParsent;  // ダンス分岐率.
	[SerializeField] public bool fixedSleepDirection;
	[SerializeField] public bool sleepDirection;
	[SerializeField] public Vector3 entryPoint;  // 出現開始場所.
	[SerializeField] public Vector3[] shortCutPoints;  // ショートカット先.
	[SerializeField] public Vector3[] waitPoints;  // 停止位置.
	[SerializeField] public CharacterState transitionState;
	[SerializeField] public float minCheckInterval = 0.1f;
	[SerializeField] public float maxCheckInterval = 0.5f;
	[SerializeField] public float minSleepTime = 5.0f;
	[SerializeField] public float maxSleepTime = 10.0f;
	[SerializeField] public float actionInterval = 1.5f;
	[SerializeField] public float minLookAround = 3.0f;
	[SerializeField] public float maxLookAround = 5.0f;
	[SerializeField] public int sleepParsent = 30;
	[SerializeField] public int lookAroundParsent = 10;
	[SerializeField] public int skippedParsentOnSkippable = 30;
	[SerializeField] public int wakeupParsentOnSkippable = 30;
	[SerializeField] public float acceptInterval = 0.8f;  // お客受け取りの最低間隔.

	private DecopartsManager decoparts;
	private CharacterState_Decoparts_ExtendedQueueSystem[] charas = null;
	/// <summary>
	/// Counts down in Update, and TryAccept refuses while it is above zero. It starts at zero, so
	/// the first call is accepted.
	/// </summary>
	private float acceptIntervalTimer;

	public class RoutineParam {
		public int waitPointIndex;
		public ExtendedQueueSystem extendedQueueSystem;
	}

	void Awake() {
		// One cell per waitPoints entry: cell i holds the character at slot i, or null.
		// GetSkipPointPosition indexes shortCutPoints with the same slot numbers.
		charas = new CharacterState_Decoparts_ExtendedQueueSystem[waitPoints.Length];
		decoparts = GetComponent<DecopartsManager>();
	}

	void Update() {
		// The timer only counts down while it is positive, so it stops at or just below zero
		// instead of running far negative.
		if (0 < acceptIntervalTimer) {
			acceptIntervalTimer -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Example with acceptInterval 0.8: an accepted call sets the timer to 0.8, so later calls are
	/// refused until about 0.8 seconds of Update deltas have passed.
	/// </summary>
	public bool TryAccept() {
		if (0 < acceptIntervalTimer) {
			return false;
		}
		acceptIntervalTimer = acceptInterval;
		return true;
	}

	public bool Assign(CharacterState_Decoparts_ExtendedQueueSystem chara, RoutineParam param) {
		chara.WaitPointIndex = param.waitPointIndex;
		// A false result means the slot is already held by another character.
		if (charas[chara.WaitPointIndex] != null) {
			return false;
		}
		charas[chara.WaitPointIndex] = chara;
		return true;
	}

	public void ReleaseWaitPointSafe(CharacterState_Decoparts_ExtendedQueueSystem chara) {
		// Clears the cell only if it still holds this character, so a repeated release does not
		// evict whoever took the slot since. A negative index is skipped.
		if (chara != null && chara.WaitPointIndex >= 0 && charas[chara.WaitPointIndex] == chara) {
			charas[chara.WaitPointIndex] = null;
		}
	}

	public bool IsTop(CharacterState_Decoparts_ExtendedQueueSystem chara) { return 0 == chara.WaitPointIndex; }
	/// <summary>
	/// Slot numbers grow away from the head: next is index - 1, toward slot 0, and prev is index +
	/// 1.
	/// </summary>
	public int NextWaitPoint(int index) { return index - 1; }
	public int PrevWaitPoint(int index) { return index + 1; }
	public bool IsWaited(int index) { return charas[index] != null; }

	public CharacterState_Decoparts_ExtendedQueueSystem GetNextChara(CharacterState_Decoparts_ExtendedQueueSystem chara) {
		// The head, slot 0, has nothing ahead of it, so null is returned there without reading
		// charas[-1].
		return 0 >= chara.WaitPointIndex ? null : charas[chara.WaitPointIndex - 1];
	}

	public Vector3 GetWaitPointPosition(CharacterState_Decoparts_ExtendedQueueSystem chara) {
		return decoparts.TransformPoint(waitPoints[chara.WaitPointIndex]);
	}

	public Vector3 GetNextWaitPointPosition(CharacterState_Decoparts_ExtendedQueueSystem chara) {
		return decoparts.TransformPoint(waitPoints[NextWaitPoint(chara.WaitPointIndex)]);
	}

	public Vector3 GetPrevWaitPointPosition(CharacterState_Decoparts_ExtendedQueueSystem chara) {
		return decoparts.TransformPoint(waitPoints[PrevWaitPoint(chara.WaitPointIndex)]);
	}

	public Vector3 GetSkipPointPosition(CharacterState_Decoparts_ExtendedQueueSystem chara) {
		return decoparts.TransformPoint(shortCutPoints[chara.WaitPointIndex]);
	}

	// 後ろのお客が寝ているか.
	public bool IsSleepingPrevChara(CharacterState_Decoparts_ExtendedQueueSystem chara) {
		int index = PrevWaitPoint(chara.WaitPointIndex);
		// The length check keeps the last slot from reading past the array. An empty slot behind,
		// or one whose character is awake, gives false.
		return index < charas.Length && charas[index] != null && charas[index].Sleeping;
	}

	public void WalkupPrevChara(CharacterState_Decoparts_ExtendedQueueSystem chara) {
		charas[PrevWaitPoint(chara.WaitPointIndex)].WakeUp();
	}

	public void WalkupNextChara(CharacterState_Decoparts_ExtendedQueueSystem chara) {
		var nextChara = charas[NextWaitPoint(chara.WaitPointIndex)];
		if (nextChara != null) {
			nextChara.WakeUp();
		}
	}

	public void MoveNextWaitPoint(CharacterState_Decoparts_ExtendedQueueSystem chara) {
		// Clears the old cell before the decrement, so the character is never listed in two slots.
		charas[chara.WaitPointIndex] = null;
		--chara.WaitPointIndex;
		charas[chara.WaitPointIndex] = chara;
	}

	// 2つ前が空いていて、すぐ前が寝ていれば追い越せる.
	public bool IsSkippable(CharacterState_Decoparts_ExtendedQueueSystem chara) {
		int index = chara.WaitPointIndex;
		// Example: a character at slot 3 passes if slot 2 holds a sleeper and slot 1 is empty. The
		// test 1 < index keeps index - 2 at 0 or above.
		return 1 < index && charas[index - 1] != null && charas[index - 1].Sleeping && charas[index - 2] == null;
	}

	public void SkipWaitPoint(CharacterState_Decoparts_ExtendedQueueSystem chara) {
		charas[chara.WaitPointIndex] = null;
		// The sleeper keeps its slot and is only marked BeSkiped. The skipping character lands two
		// slots ahead, in the cell that IsSkippable found empty.
		charas[chara.WaitPointIndex - 1].BeSkiped = true;
		chara.WaitPointIndex -= 2;
		charas[chara.WaitPointIndex] = chara;
	}
}
