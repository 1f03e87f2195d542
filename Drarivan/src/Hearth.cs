/*
 * Hands out sitting slots at a hearth, one per entry point, tracked as bits in used. With
 * simultaneousUse false, the first character locks the whole hearth; with it true, each entry is
 * reserved on its own. IsUsable reserves a bit and returns a RoutineParam holding it, and passing
 * that useFlag to Finish releases it.
 */
using UnityEngine;

public class Hearth : DecopartsManager {

	[SerializeField] private bool			simultaneousUse;	// 同時使用可能(ちゃぶ台)
	
	[SerializeField] private float			minSitTime		=5f;
	[SerializeField] private float			maxSitTime		=10f;
	[SerializeField] private CharacterState	changeState		=CharacterState.Decoparts_Hearth;
	[SerializeField] public Vector3[]		entryPoints;
	[SerializeField] public Vector3[		]	middlePoints;

	[SerializeField] public Vector3[		]	sitPoints;		// 座る位置
	[SerializeField] private float[ 		]	sitTimes;		// 座らせている時間
	[SerializeField] private float[ 		]	sitStartTimings;// 立ち上がる時間
	
	
	
	// 計算用のルーチンパラメータ
	public class RoutineParam {
		public Vector3		entryPoint;			// 入り口ポイント -> 監視用
		public Vector3		actionPoint;		// 遊びポイント -> カメラ視野確認用のみ使用
		public Vector3		middlePoint;		// 移動用
		public float		actionTime;			// 座らせている時間
		public float		situpTime;			// 徐々に立ち上がる時間
		public float		actionStartTiming;	// 立ち上がる時間
		public float		action2StartTiming;	// 立ち上がる時間
		public int			useFlag;			// ビットフラグ
	
		public float		minSitTime;
		public float		maxSitTime;
	}
	private int			used;			// 使用中ビットフラグ

	// 二次元的な入り口座標を得る
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( entryPoints );
	}
	// 使用中か
	public override bool IsBusy() {
		return used != 0;
	}
	public override bool IsAllBusy() {
		// Exclusive mode is all busy with any user; shared mode needs every entry bit, e.g. three
		// entries need used == 7.
		return (simultaneousUse == false && used != 0) || (simultaneousUse == true && used == ((1<<entryPoints.Length)-1));
	}
	public override bool IsPlayingAnimation() {
		return simultaneousUse ? IsAllBusy() : IsBusy();	// 詰まりが酷いので
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		// In exclusive mode, any reservation makes every entry report busy.
		return simultaneousUse ? (((1<<entryPointIndex) & used) != 0) : used != 0;
	}
	
	
	// 初期化
	protected override void Awake() {
		base.Awake();
		used = 0;
	}

	// 終了
	public void Finish( int useFlag ) {
		used &= ~(useFlag);
		
	}

	// 使えるかどうかを調査
	protected override DecopartsManager.Param IsUsable( Character chara ) {
		// An exclusive hearth already in use accepts nobody else.
		if ( ! simultaneousUse && used != 0 ) { return null; }
		Vector3		chrPos = chara.transform.localPosition - transform.localPosition;
		for ( int i = 0 ; i < entryPoints.Length ; i++ ) {
			Vector3 entryPoint = RevisionTurn( entryPoints[i] );
			int				j	= 1 << i;
			if ( ( j & used ) != 0 ) {
				continue;
			}
			// 距離判定
			if ( ( entryPoint - chrPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}
			used |= j;	// 使用済みフラグを立てる
			RoutineParam param = new RoutineParam();
			param.actionStartTiming	= sitStartTimings[i];							// 立ち上がる時間
			param.actionTime		= sitTimes[i];									// 座らせている時間
			// situpTime is filled from sitTimes too, so both times match for a slot.
			param.situpTime			= sitTimes[i];									// 徐々に立ち上がる時間
	
			param.actionPoint		= RevisionTurn( sitPoints[ i ] );				// 座る位置
			param.entryPoint		= entryPoint;									// 入り口ポイント -> 監視用
			param.middlePoint		= RevisionTurn( middlePoints[ i ] );			// 移動用
			param.useFlag			= j;											// 使用フラグ
			
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;

			return CreateParam( changeState, param );
		}
		return null;
	}
}
