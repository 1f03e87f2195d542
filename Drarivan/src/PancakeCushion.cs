/*
 * Runs a cushion that characters either sit on or dive onto. IsUsable reserves the first free
 * entry point within reach as a bit in used, picks Sit or Dive for it and packs the per-entry
 * timings and points into a RoutineParam. Finish releases the bit, and EmmitDustParticle plays the
 * dust effect when one is assigned.
 */
using UnityEngine;

public class PancakeCushion : DecopartsManager {

	public enum ActionType {
		Sit, Dive
	}

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 actionPoint;

		public ActionType actionType;

		// 行動時間
		public float actionTime;

		public float situpTime;
		public float actionStartTiming;
		public float action2StartTiming;

		public float diveParsent;
		public float diveJumpHeight;
		public Vector3 diveLandingOffset;
		public Vector3 diveLookPoint;
		public int useFlag;

		public float minSitTime;
		public float maxSitTime;
	}

	// 入口
	[SerializeField] public Vector3[] entryPoints;

	[SerializeField] public Vector3[] sitPoints;
	[SerializeField] public Vector3[] divePoints;

	[SerializeField] private float[] sitTimes;

	// 演出タイミング
	[SerializeField] private float[] sitStartTimings;
	[SerializeField] private float diveParsent;
	[SerializeField] private float[] diveTimes;

	// 演出タイミング
	[SerializeField] private float[] diveStartTimings;
	[SerializeField] private float[] diveJumpHeight;
	[SerializeField] private float[] diveAnimeSwitchTimings;
	[SerializeField] private float[] diveSitupTimes;
	[SerializeField] private Vector3[] diveLandingOffset;
	[SerializeField] private Vector3[] diveLookPoints;

	// 利用者フラグ
	int used = 0;

	// 煙が出ます
	[SerializeField] private ParticleSystem dustParticle;

	// 複数人座れるかどうか
	[SerializeField] private bool simultaneousUse = true;

	// 最低周期・最大周期
	[SerializeField] private float minSitTime = 5f;
	[SerializeField] private float maxSitTime = 10f;

	// 変更する状態
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_PancakeCushion;

	/// <summary>
	/// ダストパーティクルを出す（外からは座布団→スポンジみたいな扱い）
	/// </summary>
	public void EmmitDustParticle() {
		if(dustParticle != null) {
			dustParticle.Play();
		}
	}

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() {
		return used != 0;
	}

	public override bool IsAllBusy() {
		// Only bits for entries with a sit point count, e.g. 2 sit points give mask 3, so used ==
		// 1 is not all busy but used == 3 is.
		int value = (1 << sitPoints.Length) - 1;
		return ((used & value) == value);
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		if(simultaneousUse) {
			return ((used & (1 << entryPointIndex)) != 0);
		}
		return used != 0;
	}

	protected override void Awake() {
		base.Awake();
		// 使われているかどうか
		used = 0;
	}

	public void Finish(int useFlag) {
		used &= ~ useFlag;
	}

	// キャラクターが自分を利用できるか確認する
	// 利用できる場合はParam
	// 利用できない場合はnull
	protected override DecopartsManager.Param IsUsable(Character chara) {
		Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;

		// Every free entry is checked regardless of simultaneousUse, so several characters may
		// hold different entries at once.
		for(int i = 0;i < entryPoints.Length;i++) {
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			int flag = 1 << i;
			if((used & flag) != 0) {
				continue;
			}

			// 距離制限
			if((entryPoint - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// 使用フラグ設定
			used |= flag;

			// DecopartsManager.Paramを生成する.
			PancakeCushion.RoutineParam paramCh = new PancakeCushion.RoutineParam();



			// 座布団用に変更
			// 「SITに入るか」を初期化
			bool isNextSit = true;
			// 「SITあり」なとき
			bool isSitActive = ((i < sitPoints.Length) && sitPoints[i] != Vector3.zero);
			// 「DIVEあり」かどうか
			bool isDiveActive = ((i < divePoints.Length) && divePoints[i] != Vector3.zero);

			// Random.value lies in 0..1, so diveParsent is the dive chance: with 0.3, values below
			// 0.3 (about 30%) dive and the rest sit. If only one kind is present, that kind is
			// used. If neither is, isNextSit is false and the dive branch runs, so the dive arrays
			// must cover index i.
			if(isSitActive && isDiveActive){
				isNextSit = Random.value >= diveParsent;
			} else {
				isNextSit = isSitActive;
			}

			if(isNextSit) {
				paramCh.actionStartTiming = sitStartTimings[i];
				paramCh.actionTime = sitTimes[i];
				paramCh.situpTime = sitTimes[i];
				paramCh.actionPoint = RevisionTurn(sitPoints[i]);
				paramCh.entryPoint = entryPoint;
				paramCh.actionType = PancakeCushion.ActionType.Sit;
			} else {

				paramCh.actionStartTiming = diveStartTimings[i];
				paramCh.actionTime = diveTimes[i];
				// Only the sit and dive points pass through RevisionTurn; diveLandingOffset and
				// diveLookPoints are copied as authored.
				paramCh.actionPoint = RevisionTurn(divePoints[i]);
				paramCh.situpTime = diveSitupTimes[i];
				paramCh.action2StartTiming = diveAnimeSwitchTimings[i];

				paramCh.diveParsent = diveParsent;
				paramCh.diveJumpHeight = diveJumpHeight[i];
				paramCh.diveLandingOffset = diveLandingOffset[i];
				paramCh.entryPoint = entryPoint;
				paramCh.diveLookPoint = diveLookPoints[i];
				paramCh.actionType = PancakeCushion.ActionType.Dive;
			}
			paramCh.useFlag = flag; 
			paramCh.minSitTime = minSitTime;
			paramCh.maxSitTime = maxSitTime;

			return CreateParam(changeState, paramCh);
		}

		return null;
	}
}
