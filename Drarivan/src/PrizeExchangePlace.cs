/*
 * Runs a prize exchange booth whose entry slots are each tagged Clerk or Customer. IsUsable claims
 * the first free entry near a character, sets its bit in used and returns that slot's walking
 * points. The character state then registers with Assign, finds the other slot's occupant through
 * GetPartner, and leaves with Release or Finish. Helpers drive the ball and lottery visuals. Awake
 * must run first, because it builds the slot array and caches the animations and the ball's start
 * position.
 */
using UnityEngine;

/// <summary>
/// 金券交換所の挙動.
/// </summary>
public class PrizeExchangePlace : DecopartsManager {
	public enum ActionType {
		Clerk,
		Customer,
	}
	/// <summary>
	/// 金券交換所に使用されるアニメーション名.
	/// </summary>
	private const string ANIM_NAME = "PrizeExchangePlace_Ball" ;

	/// <summary>
	/// 入口.
	/// </summary>
	[SerializeField]
	public Vector3[] entryPoints;
	/// <summary>
	/// しゃがむ寸前の位置.
	/// </summary>
	[SerializeField]
	public Vector3[] middlePoints;
	/// <summary>
	/// しゃがむ位置.
	/// </summary>
	[SerializeField]
	public Vector3[] actionPoints;
	/// <summary>
	/// 各入口の種類.
	/// </summary>
	[SerializeField]
	private ActionType[] types;

	/// <summary>
	/// Sprite whose exSpriteAnimation component Awake caches for PlayLotteryAnimation.
	/// </summary>
	[SerializeField]
	private exSprite lottery;
	/// <summary>
	/// 金券交換所に使用されるＧＯ.
	/// </summary>
	[SerializeField]
	private GameObject ball;
	/// <summary>
	/// 同時に使用するかどうか.
	/// </summary>
	[SerializeField]
	private bool simultaneousUse = true;
	/// <summary>
	/// 「当たり玉」の色.
	/// </summary>
	[SerializeField]
	public Color winningBallColor;
	/// <summary>
	/// 「ハズレ玉」の色.
	/// </summary>
	[SerializeField]
	public Color losingBallColor;

	/// <summary>
	/// アクションが終了するまで待機する間隔.
	/// </summary>
	[SerializeField]
	public float waitActionInterval = 0.5f;
	/// <summary>
	/// 待機する時間の最大値.
	/// </summary>
	[SerializeField]
	public float maxWaitTime = 10f ;
	/// <summary>
	/// 客が当たる確率.
	/// </summary>
	[SerializeField]
	public float winningRate = 0.5f ;
	/// <summary>
	/// ランダムな待機回数の最小値.
	/// </summary>
	[SerializeField]
	public int minActionCount = 20;
	/// <summary>
	/// ランダムな待機回数の最大値.
	/// </summary>
	[SerializeField]
	public int maxActionCount = 30;

	/// <summary>
	/// One slot per entry point, indexed by the same number as the bit in used.
	/// </summary>
	private CharacterState_Decoparts_PrizeExchangePlace[] charas;

	private int used;

	private exSpriteAnimation lotteryAnimation;
	private Animation ballAnimation;
	private Vector3 ballDefaultPos;

	public void SetBallColor(bool win) {
		if(win) {
			ball.GetComponent<exSprite>().color = winningBallColor;
			// Both values are set so that the shown sprite color and the color stored in
			// NonColorChange agree.
			ball.transform.GetComponent<NonColorChange>().m_DefaultColor = winningBallColor ;
		}
		else {
			ball.GetComponent<exSprite>().color = losingBallColor;
			ball.transform.GetComponent<NonColorChange>().m_DefaultColor = losingBallColor ;
		}
	}

	public void PlayBallAnimation() {
		ball.SetActive(true) ;
		// Stopping first makes the clip restart from the beginning when the ball is already
		// moving.
		if(ballAnimation.isPlaying) {
			ballAnimation.Stop();
		}
		if(IsTurned()) {
			// A turned booth plays the clip named with the "___turn" suffix.
			ballAnimation.Play(ANIM_NAME+"___turn");
		}
		else {
			ballAnimation.Play(ANIM_NAME);
		}
	}

	public void ResetBallParam() {
		ballAnimation.Stop() ;
		// The stored start position is turn-corrected, so on a turned booth the ball returns to
		// the mirrored spot.
		ball.transform.localPosition = RevisionTurn( ballDefaultPos );
		ball.SetActive(false) ;
	}

	public void PlayLotteryAnimation() {
		lotteryAnimation.Play(lotteryAnimation.defaultAnimation.name);
	}

	/// <summary>
	/// Ruleで使用する入り口を返す.
	/// </summary>
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( entryPoints ) ;
	}
	/// <summary>
	/// Ruleで使用中がどうかを返す.
	/// </summary>
	public override bool IsBusy() {
		return (used != 0);
	}
	/// <summary>
	/// 全部使用中かどうかを返す.
	/// </summary>
	public override bool IsAllBusy() {
		// With two entry points, every slot is busy when used equals 3.
		return ( used == ((1 << entryPoints.Length)-1) );
	}
	/// <summary>
	/// アニメーション再生中がどうか返す.
	/// </summary>
	public override bool IsPlayingAnimation() {
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )  {
		// Shift binds tighter than &, so this tests (1 << entryPointIndex) against used.
		return ( ( 1 << entryPointIndex & used ) != 0 ) ; 
	}

	public void Finish( RoutineParam param )  {
		var index	= param.characterIndex;
		// Unlike Release, this frees the bit and empties the slot whichever character sits in it.
		used &= ~(1 << (index & 31));
		charas[index] = null ;
	}

	protected override void Awake() {
		base.Awake();
		charas = new CharacterState_Decoparts_PrizeExchangePlace[entryPoints.Length] ;
		used = 0;

		lotteryAnimation = lottery.transform.GetComponent<exSpriteAnimation>();
		ballAnimation    = UnityUtils.GetComponent<Animation>(ball.transform, true);
		ballDefaultPos   = ball.transform.localPosition ;
	}

	public void Assign( CharacterState_Decoparts_PrizeExchangePlace chara, RoutineParam param ) {
		charas[param.characterIndex] = chara;
	}

	public void Release( CharacterState_Decoparts_PrizeExchangePlace chara, RoutineParam param ) {
		var index	= param.characterIndex;
		// A character only clears its own slot, so a later occupant of the same index is kept.
		if( charas[index] == chara ) {
			charas[index] = null;
		}
	}

	public CharacterState_Decoparts_PrizeExchangePlace GetPartner( RoutineParam param ) {
		// Pairs slot 0 with slot 1, so characterIndex must be 0 or 1 and the array must hold at
		// least two entries.
		return charas[1-param.characterIndex];
	}

	/// <summary>
	/// デコパーツの状態（使用できるか）をチェックして、オレの番なら戻り値を返す
	/// </summary>
	protected override DecopartsManager.Param IsUsable( Character chara ) {
		// Here the character's offset is turn-corrected and compared with the raw entry points.
		var charaPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		for(int i = 0; i < entryPoints.Length; i++) {
			int useFlag = 1<<i ;
			if((useFlag & used) != 0) continue;
			
			if( ( entryPoints[i]-charaPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			
			used |= useFlag;
	
			var prm = new RoutineParam();
			prm.entryPoint  = TransformPoint(entryPoints[i]) ;
			// middlePoints, actionPoints and types are read with the same i, so each needs at
			// least as many elements as entryPoints.
			prm.middlePoint = TransformPoint(middlePoints[i]) ;
			prm.actionPoint = TransformPoint(actionPoints[i]) ;
			prm.characterIndex = i ;
			prm.type = types[i];

			return CreateParam( CharacterState.Decoparts_PrizeExchangePlace , prm );
		}
		return null ;
	}

	/// <summary>
	/// ルーチンでパラメーターとして持たせるクラス.
	/// </summary>
	public class RoutineParam {
		public int characterIndex ;

		public Vector3 entryPoint ;
		public Vector3 middlePoint ;
		public Vector3 actionPoint ;
		public ActionType type;
	}

}
