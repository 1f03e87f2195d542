/*
 * Keeps a line of waiting characters on waitPoints, with slot 0 at the front. charas mirrors
 * waitPoints slot for slot, while each CharacterState_Decoparts_QueueSystem carries its own
 * WaitPointIndex, so every move must update both: MoveNextWaitPoint steps one slot forward and
 * SkipWaitPoint jumps two past a sleeping neighbour. IsUsable offers a free wait point under the
 * character, Assign then claims it, and TryAccept limits how often characters are taken in. The
 * entry points and the IsUsable test apply the x mirror used when the object has turned.
 */
using System;
using UnityEngine;

public class QueueSystem : MonoBehaviour {
	// オプション.
	[SerializeField]
	public int lookToDecoparts;  // デコパーツ方向を見る分岐率.
	[SerializeField]
	public int turnParsent;  // ターン分岐率.
	[SerializeField]
	public int danceParsent;  // ダンス分岐率.

	// 停止待ちのお客が起床する時に、FaceDirectionが回転してしまうので、それを固定する.
	[SerializeField]
	public bool fixedSleepDirection;
	[SerializeField]
	public bool sleepDirection;

	private ObjectManager objManager;
	private DecopartsManager decoparts; // 必ずQueueSystem+'Script'なクラスを生成する必要がある.

	// お客受け取りの最低間隔.
	private float acceptIntervalTimer;
	[SerializeField]
	public Vector3 entryPoint;  // 出現開始場所.
	[SerializeField]
	public Vector3[] shortCutPoints;  // ショートカット先.
	[SerializeField]
	public Vector3[] waitPoints;  // 停止位置.
	private CharacterState_Decoparts_QueueSystem[] charas = null;

	// InitializeCustomerScript時やDecopartsに戻る時の状態.
	[SerializeField]
	public CharacterState transitionState;
	//-----------------------------------------------------
	[SerializeField]
	public float minCheckInterval = 0.1f;  // 状態チェック間隔最小.
	[SerializeField]
	public float maxCheckInterval = 0.5f;  // 状態チェック間隔最大.
	[SerializeField]
	public float minSleepTime = 5.0f;  // 停止状態最小.
	[SerializeField]
	public float maxSleepTime = 10.0f;  // 停止状態最大.
	[SerializeField]
	public float actionInterval = 1.5f;  // スキップ、受け入れる時のインターバル.
	[SerializeField]
	public float minLookAround = 3.0f;  // きょろきょろ最小.
	[SerializeField]
	public float maxLookAround = 5.0f;  // きょろきょろ最大.
	[SerializeField]
	public int sleepParsent = 30;  // 寝る.
	[SerializeField]
	public int lookAroundParsent = 10;  // きょろきょろするパーセント.
	[SerializeField]
	public int skippedParsentOnSkippable = 30;  // スキップされるパーセント.
	[SerializeField]
	public int wakeupParsentOnSkippable = 30;  // スキップ可能時に起き上がるパーセント.
	[SerializeField]
	public float acceptInterval = 0.8f;  // お客受け取りの最低間隔.

	void Awake () {
		charas = new CharacterState_Decoparts_QueueSystem[waitPoints.Length];  // charasの数と制御をwaitPointsの配列と同期.
		objManager = GetComponent<ObjectManager>();
		decoparts = GetComponent<DecopartsManager>();  // 必ずQueueSystem+'Script'なクラスを作る.
	}

	// お客を受け取れるかチェック.
	public bool TryAccept() {
		if (0 < acceptIntervalTimer) {
			return false;
		}

		// Starting the timer here makes later calls fail until Update has counted it down past
		// zero, about acceptInterval seconds later. It may end slightly below zero.
		acceptIntervalTimer = acceptInterval;
		return true;
	}

	void Update() {
		// タイマーを回す.
		if (0 < acceptIntervalTimer) {
			acceptIntervalTimer -= Time.deltaTime;
		}
	}

	// 後ろのお客が寝ているか.
	public bool IsSleepingPrevChara(CharacterState_Decoparts_QueueSystem chara) {
		// Behind means one slot further from the front, which is a higher index.
		int currIndex = chara.WaitPointIndex + 1;  // 終端チェック.
		if ((charas.Length <= currIndex) || (charas[currIndex] == null)) {
			return false;
		}
		return charas[currIndex].Sleeping;
	}

	// 前のお客を起こす.
	public void WalkupPrevChara(CharacterState_Decoparts_QueueSystem chara) {
		// There is no bounds or null check here, so callers must know someone stands behind, for
		// example from IsSleepingPrevChara.
		charas[chara.WaitPointIndex + 1].WakeUp();
	}

	// 配列が入っているかどうか.
	public bool IsWaited(int index) {
		return (charas[index] != null);
	}

	// WAIT_POINTの座標取得.
	public Vector3 GetWaitPointPosition(CharacterState_Decoparts_QueueSystem chara) {
		return decoparts.TransformPoint(waitPoints[chara.WaitPointIndex]);  // decopartsを見つけてワールド変換.
	}

	// 次のWAIT_POINTの座標取得.
	public Vector3 GetNextWaitPointPosition(CharacterState_Decoparts_QueueSystem chara) {
		// Next is one slot toward the front, so this must not be called for the front character,
		// whose next index would be -1.
		int index = NextWaitPoint(chara.WaitPointIndex);
		return decoparts.TransformPoint(waitPoints[index]);  // decopartsを見つけてワールド変換.
	}

	// 前のWAIT_POINTの座標取得.
	public Vector3 GetPrevWaitPointPosition(CharacterState_Decoparts_QueueSystem chara) {
		int index = PrevWaitPoint(chara.WaitPointIndex);
		return decoparts.TransformPoint(waitPoints[index]);  // decopartsを見つけてワールド変換.
	}

	// スキップ用WAIT_POINTの座標取得.
	public Vector3 GetSkipPointPosition(CharacterState_Decoparts_QueueSystem chara) {
		return decoparts.TransformPoint(shortCutPoints[chara.WaitPointIndex]);  // decopartsを見つけてワールド変換.
	}

	// 次のお客を起こす.
	public void WalkupNextChara(CharacterState_Decoparts_QueueSystem chara) {
		int nextIndex = NextWaitPoint(chara.WaitPointIndex);
		var nextChara = charas[nextIndex];
		if (nextChara != null) {
			nextChara.WakeUp();
		}
	}

	// 次のお客を取得.
	public CharacterState_Decoparts_QueueSystem GetNextChara(CharacterState_Decoparts_QueueSystem chara) {
		int index = chara.WaitPointIndex;
		if (0 >= index) {
			return null;
		}
		return charas[index - 1];
	}

	// 次のWAIT_POINTへ配置移動する.
	public void MoveNextWaitPoint(CharacterState_Decoparts_QueueSystem chara) {
		// Indexを1つ前に移動してから配置する.
		// 0 ... Top
		charas[chara.WaitPointIndex + 0] = null;
		// The slot ahead is overwritten, so it must be empty: a character at 3 clears slot 3 and
		// takes slot 2.
		--chara.WaitPointIndex;
		charas[chara.WaitPointIndex + 0] = chara;
	}

	// WAIT_POINTの解放(サニタイズ).
	public void ReleaseWaitPointSafe(CharacterState_Decoparts_QueueSystem chara) {
		if (chara == null) {
			return;
		}
		var index = chara.WaitPointIndex;
		// Clears the slot only if it still holds this character, so a stale index cannot empty
		// someone else's slot.
		if (charas[index] == chara) {
			charas[index] = null;
		}
	}

	// 先頭かどうか.
	public bool IsTop(CharacterState_Decoparts_QueueSystem chara) {
		return (0 == chara.WaitPointIndex);
	}

	// 次のWAIT_POINT.
	public int NextWaitPoint(int index) {
		return (index - 1);  // 0 = Top.
	}

	// 前のWAIT_POINT.
	public int PrevWaitPoint(int index) {
		return (index + 1);  // 0 = Top.
	}

	// walkupできる状態か、aheadのinSleepingをチェックする.
	public bool IsSkippable(CharacterState_Decoparts_QueueSystem chara) {
		// 先頭ではない.
		int index = chara.WaitPointIndex;
		// An index of at least 2 keeps index - 2 in range. With index 4, a sleeping character at 3
		// and an empty slot 2 give true.
		if (1 >= index) {
			return false;
		}

		// 近いAheadが寝てるかどうか.
		var nearAhead = charas[index - 1];
		if (nearAhead == null) {
			return false;
		}
		if (!nearAhead.Sleeping) {
			return false;
		}

		var farAhead = charas[index - 2];
		if (farAhead != null) {
			return false;
		}

		return true;
	}

	// WAIT_POINTのスキップ.
	public void SkipWaitPoint(CharacterState_Decoparts_QueueSystem chara) {
		// Assumes IsSkippable held: the sleeper ahead is flagged as skipped, and this character
		// jumps from, say, slot 4 to slot 2.
		charas[chara.WaitPointIndex] = null;
		charas[chara.WaitPointIndex - 1].BeSkiped = true;
		chara.WaitPointIndex -= 2;  // 2個スキップ.
		charas[chara.WaitPointIndex] = chara;
	}

	// WAIT_POINTの位置を割り当て　0はtop、未使用の場所でないとfalse.
	public bool Assign(CharacterState_Decoparts_QueueSystem chara, RoutineParam param) {
		// The index is written even when the slot is taken and false is returned.
		chara.WaitPointIndex = param.waitPointIndex;
		if (charas[chara.WaitPointIndex] != null) {
			return false;
		}
		charas[chara.WaitPointIndex] = chara;
		return true;
	}

	public DecopartsManager.Param IsUsable(Character chara) {
		// The character's offset is mirrored instead of the wait points. Mirroring x keeps
		// distances, so the result is the same. The squared limit of 0.1 means about 0.32 units.
		var localPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		for (int i = 0; i < waitPoints.Length; ++i) {
			if (charas[i] != null) {
				continue;
			}

			var wp = waitPoints[i];
			if ((wp - localPos).sqrMagnitude > 0.1f) {
				continue;
			}

			var routineParam = new RoutineParam()
			{
				waitPointIndex = i,
				queueSystem = this,
			};

			// The Param always names Decoparts_QueueSystem and the DecopartsManager found on the
			// same GameObject in Awake, not transitionState.
			return new DecopartsManager.Param(decoparts, routineParam, CharacterState.Decoparts_QueueSystem);
		}

		return null;
	}

	// 出現エントリーポイント.
	public Vector3[] GetEntryPoints() {
		return RevisionTurn(waitPoints);
	}

	// 何か使われていれば無条件でtrue.
	public bool Any() {
		foreach (var c in charas) {
			if (c != null) {
				return true;
			}
		}
		return false;
	}

	// お客が使用中かチェック.
	public bool IsBusyByEntryPoint(int entryPointIndex) {
		return (charas[entryPointIndex] != null);  // 使用中かどうか配列でチェック.
	}

	// 回転してる判定用.
	public bool IsTurned() {
		return (null != objManager) && objManager.HasTurned;
	}

	// Turnを考慮した計算.
	public Vector3 RevisionTurn(Vector3 p) {
		if (!IsTurned()) {
			return p;
		}

		// Only x flips: (1.5, 0, 2) becomes (-1.5, 0, 2).
		p.x = -p.x;
		return p;
	}

	public Vector3[] RevisionTurn(Vector3[] p) {
		// Builds a new array and leaves the input array as it was.
		return Array.ConvertAll(p, RevisionTurn);
	}

	// CharacterState_Decoparts_QueueSystemのStartに渡るパラメータ.
	public class RoutineParam {
		public int waitPointIndex;
		public QueueSystem queueSystem;
	}
}
