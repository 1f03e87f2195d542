/*
 * Moves a fish along a quadratic Bezier arc to a target point, driven by an iTween value that goes
 * from 0 to 1 and is reported on each update. Setup spawns ripples with splash sounds, builds the
 * curve and starts the tween. On completion the fish stops facing the camera, resets its rotation,
 * starts shaking and invokes the stored callback.
 */
using UnityEngine;

/// <summary>
/// ジャンプ先決定型Fish誘発アニメーション
/// </summary>
public class FishJump : MonoBehaviour {

	//-----------------------------------------------
	// Property

	[SerializeField]
	Vector3 jumpOffset				= new Vector3( 0, 3, 0 );
	[SerializeField]
	public float jumpTime			= 1f;
	[SerializeField]
	iTween.EaseType easeType		= iTween.EaseType.easeInOutQuint; 
	public float JumpProgress		= 1f;

    CharacterState_Fishing2 fishingCat;

    [SerializeField]
    private float rippleRadius;
    [SerializeField]
    private int rippleCount;

	//-----------------------------------------------
	// Field

	System.Action onFinishJump;
	Bezier2 pathController;

	//-----------------------------------------------
	// Function

	/// <summary>
	/// 波紋生成
	/// </summary>
	void _CreateRipple(){
		Vector3 position = this.transform.position;
		for( int i = 0; i < rippleCount; i++ ){
			// insideUnitCircle is 2D, so ripples spread only in X and Y within rippleRadius, and
			// one splash sound plays per ripple.
			Vector3 offset = Random.insideUnitCircle * rippleRadius;
			TouchController.CreateRipple( position + offset, false );
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.FishSplashUp, -1 );
		}
	}
	
	/// <summary>
	/// ジャンプ設定
	/// </summary>
	public void Setup( Vector3 targetPosition, System.Action onFinishJump ){
		// 波紋を生成
		this._CreateRipple();
		
		this.onFinishJump = onFinishJump;
		
		// ベジェ曲線を取得
		Vector3 baseFrom 	= transform.position;
		Vector3 baseTo 		= targetPosition;
		// The control point sits 70% of the way toward the target, lifted by jumpOffset. For
		// example, a jump from (0,0,0) to (10,0,0) with offset (0,3,0) puts it at (7,3,0), so the
		// arc peaks nearer the landing spot.
		Vector3 baseCenter 	= (baseFrom * 0.3f + baseTo * 0.7f) + ( jumpOffset );
		this.pathController = new Bezier2( baseFrom, baseCenter, baseTo );
		// This value is overwritten by the tween's progress, starting from 0, on its first update.
		this.JumpProgress	= 1f;
		
		// ジャンプまでの動きを設定し飛ばす
		iTween.ValueTo( this.gameObject, iTween.Hash(
			"from",		0.0f,
			"to",		1f,
			"time",		jumpTime,
			"easetype",	easeType,
			"onupdate",	"_JumpUpdate",
			"oncomplete","_OnComplete"
		));
	}
	
	/// <summary>
	/// Ease駆動更新
	/// </summary>
	void _JumpUpdate( float progress ){
		this.JumpProgress = progress;
		Vector3 position = this.pathController.GetPointAtTime( progress );
		transform.position = position;
	}
	
	/// <summary>
	/// ジャンプが終わった時の処理
	/// </summary>
	void _OnComplete(){
		// カメラ向け解除
		this.GetComponent<LookToFront>().enabled = false;
		transform.localRotation = Quaternion.identity;
		// 揺れを開始
		this.GetComponent<Fish>().StartShake();
		// 存在していればコールバックを呼ぶ
		if( this.onFinishJump != null ){
			this.onFinishJump.Invoke();
		}
	}
}
