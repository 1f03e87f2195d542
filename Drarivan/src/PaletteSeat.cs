/*
 * Manages a seat that several characters can use at once. IsUsable reserves the first free entry
 * point within reach as one bit of the used mask and returns world-space route points for the sit
 * routine, and Finish releases that bit. SetPaint shows the paint sprite and passes the chosen
 * color index to the PaletteSeat_paint component, which also reports how many colors are mixed.
 */
using UnityEngine;

public class PaletteSeat : DecopartsManager {
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3 middlePoint;
		public Vector3 centerPoint;
		public Vector3 tumblePoint;
		public Vector3 slipPoint;
		public Vector3 exitPoint;

		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
	}

	// 複数人座れるかどうか
	[SerializeField] private bool simultaneousUse = true;
	// 入口
	[SerializeField] public Vector3[] entryPoints;

	[SerializeField] public Vector3[] sitPoints;
	[SerializeField] public Vector3[] middlePoints;
	[SerializeField] public Vector3 m_CenterPoint;
	[SerializeField] public Vector3 m_ExitPoint;
	[SerializeField] public Vector3 m_SlipPoint;
	[SerializeField] public Vector3 m_TumblePoint;
	[SerializeField] private float[] sitTimes;

	// 演出タイミング
	[SerializeField] private float[] sitStartTimings;

	// 最低周期・最大周期
	[SerializeField] private float minSitTime = 5f;
	[SerializeField] private float maxSitTime = 10f;

	// ペイントのオブジェクト
	[SerializeField] public exSprite m_Paint;
	[SerializeField] public PaletteSeat_paint m_Timer;

	// 変更する状態
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_PaletteSeat;

	// 利用者フラグ
	int used = 0;

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() {
		return used != 0;
	}

	public override bool IsAllBusy() {
		// With simultaneous use, full means every entry bit is set, e.g. 2 entry points need used
		// == 3.
		return (simultaneousUse == false && used != 0) || (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
	}

	public override bool IsPlayingAnimation() {
		if( simultaneousUse == false ) {
			return IsBusy();
		}
		return IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		if(simultaneousUse) {
			return ((1 << entryPointIndex) & used) != 0;
		}
		return used != 0;
	}

	protected override void Awake() {
		base.Awake();
		// The paint sprite starts hidden and only appears once SetPaint is called.
		m_Paint.gameObject.SetActive(false);
		used = 0;
	}

	// 引数された値(0,1,2)からBitFlugを割り出す
	public void SetPaint(int index) {
		m_Paint.gameObject.SetActive(true);
		m_Timer.SetFlagAndColor(index);
	}

	public int GetMixedColorCount() {
		return m_Timer.GetMixedColorCount();
	}

	public void Finish(int useFlag) {
		// Clears only the bit given, leaving other users' reservations in place.
		used &= ~useFlag;
	}

	// キャラクターが自分を利用できるか確認する
	// 利用できる場合はParam
	// 利用できない場合はnull
	protected override DecopartsManager.Param IsUsable(Character chara) {
		if( simultaneousUse == false ) {
			if(used != 0) {
				return null;
			}
		}

		Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;

		for(int i = 0;i < entryPoints.Length;i++) {
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			// Entry i owns bit 1<<i. The bit is set before the param is returned, so the entry
			// stays reserved until Finish gets useFlag back.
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
			PaletteSeat.RoutineParam paramCh = new PaletteSeat.RoutineParam();

			// sitPoints and middlePoints are read at index i without a length check, so both need
			// at least as many entries as entryPoints. The center, tumble, slip and exit points
			// are shared by every entry.
			paramCh.actionPoint = TransformPoint(sitPoints[i]);
			paramCh.entryPoint = TransformPoint(entryPoints[i]);
			paramCh.middlePoint = TransformPoint(middlePoints[i]);
			paramCh.centerPoint = TransformPoint(m_CenterPoint);
			paramCh.tumblePoint = TransformPoint(m_TumblePoint);
			paramCh.slipPoint = TransformPoint(m_SlipPoint);
			paramCh.exitPoint = TransformPoint(m_ExitPoint);

			paramCh.useFlag = flag; 
			paramCh.minSitTime = minSitTime;
			paramCh.maxSitTime = maxSitTime;

			return CreateParam(changeState, paramCh);
		}

		return null;
	}
}
