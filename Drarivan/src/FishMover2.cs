/*
 * Drives a fish's idle wandering along a FishPath. Setup places the fish near a random path point,
 * loads movement limits for its move type and picks a first goal. Update waits out a random
 * interval, turns toward the goal within a per-frame limit and moves forward. It picks a new goal
 * once the fish is within about 0.7 units of the current one.
 */
using UnityEngine;

/// <summary>
/// 回遊時の魚の動き
/// </summary>
public class FishMover2 : MonoBehaviour {

	//-----------------------------------------------
	// Link

	[SerializeField]
	public FishMoveParam.Param Param;

	//-----------------------------------------------
	// Property

	[SerializeField]
	iTween.EaseType moveEaseType;

	//-----------------------------------------------
	// Field

	FishPath path;						// 回遊パス
	Vector2 targetPosition;				// Fishの移動先
	[SerializeField]
	float moveSpeed;					// 現在のスピード
	[SerializeField]
	float moveSpeedScale;				// スピードスケール
	float moveInterval;
	Vector2 moveVector;
	bool turnLeft					= true;
	
	//-----------------------------------------------
	// Function
	
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup( FishPath path, FishListParam.InnerClass param ){
		this.path		= path;
		
		// パスからランダムで開始
		Vector3[] p_pos = path.GetPath();
		Vector3 basePosition 	= p_pos[ UnityEngine.Random.Range( 0, p_pos.Length ) ];
		this.transform.position	= basePosition + (Vector3)( UnityEngine.Random.insideUnitCircle * 2 );
		this.targetPosition		= basePosition;
		
		// パラメータ読み込み
		this.Param				= FishingController.GetFishMoveParam( param.MoveType );
		
		// 奥行きを整える
		this.transform.localPosition = this._NormalizePosition( this.transform.localPosition );
		
		// 回転整形
		this.transform.localRotation = Quaternion.Euler( 0, 0, Random.Range( 0f, 360f ) );
		
		// 目標ベクトルを生成
		this._ResetRandomMoveParam();
	}

	/// <summary>
	/// ランダム値リセット
	/// </summary>
	void _ResetRandomMoveParam(){
		// インターバル
		moveInterval		= Random.Range( this.Param.MinMoveInterval, this.Param.MaxMoveInterval );
		
		// 回遊パスを取得
		Vector3[] p_pos = path.GetPath();

		// 目標位置を抽選
		Vector2 fromPosition	= this.transform.position;
		Vector2 toPosition		= p_pos[ Random.Range( 0, p_pos.Length ) ];
		float moveLength		= Random.Range( this.Param.MinMoveLength, this.Param.MaxMoveLength );
		Vector2 toVector 		= toPosition - fromPosition;
		// The goal is moveLength along the direction to a random path point, not the point itself.
		// For example, a point 3 units away with moveLength 1 gives a goal 1 unit that way.
		this.targetPosition 	= toVector.normalized * moveLength + fromPosition;

		// 回転する方向
		float cross = Vector3.Cross( this.transform.localRotation * Vector3.up, toVector ).z;
		// A negative z of the cross product means the goal lies clockwise of the heading, which
		// sets turnLeft, and Update then decreases the z angle.
		turnLeft = cross < 0;

		// 魚のスピードを割り当て
		moveSpeed = Random.Range( this.Param.MinSpeed, this.Param.MaxSpeed );

		// スピードスケールをリセット
		this.moveSpeedScale = 2f;
	}

	/// <summary>
	/// 奥行き整形
	/// </summary>
	Vector3 _NormalizePosition( Vector3 p ){
		p.z				= p.y + 100f;
		return p;
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update () {
		float deltaTime = Time.deltaTime;
		
		// SetInterval
		moveInterval	-= deltaTime;
		// The fish holds still until the interval expires, then moves every frame until it
		// arrives, which resets the interval.
		if( moveInterval > 0 ) return;

		// 到着チェック
		Vector2 basePosition = (Vector2)this.transform.position;
		if( ( basePosition - targetPosition ).sqrMagnitude < 0.5f ){
			this._ResetRandomMoveParam();
			return;
		}

		// それぞれのベース設定
		Vector3 position		= this.transform.position;
		Vector2 position2d		= (Vector2)position;
		Quaternion rotation		= this.transform.localRotation;

		// 回転情報
		Quaternion destRotation	= Quaternion.FromToRotation( Vector3.up, (Vector3)(targetPosition - position2d) );
		
		// 角度補正
		float euler			= rotation.eulerAngles.z;
		float destEuler		= destRotation.eulerAngles.z;
		// moveInterval is zero or negative here, so the allowance shifts linearly, by
		// RotateLimitTimeParam per second, with the time spent moving.
		float rotateLimit	= ( Param.RotateLimit - moveInterval * Param.RotateLimitTimeParam ) * deltaTime;
		
		// Unwraps the target angle so the two angles differ by at most 180 degrees. For example, a
		// current angle of 350 and a target of 10 become 350 and 370.
		if( Mathf.Abs( euler - destEuler ) > 180 ){
			destEuler += ( euler <= destEuler ) ? -360 : 360;
		}
		
		float rotateLimit2	= 3;
		float rot;
		if( turnLeft ){
			// When turning left, the angle snaps to the goal only if the goal lies within
			// rotateLimit below or 3 degrees above the current angle. Otherwise the angle keeps
			// decreasing, even the long way round. A right turn mirrors this.
			rot = ( ( euler - rotateLimit <= destEuler ) && ( destEuler <= euler + rotateLimit2 ) ) ? destEuler : euler - rotateLimit;
		}else{
			rot = ( ( euler - rotateLimit2 <= destEuler ) && ( destEuler <= euler + rotateLimit ) ) ? destEuler : euler + rotateLimit;
		}
		
		Quaternion destQ	= Quaternion.Euler( 0, 0, rot );

		// 位置計算
		position += destQ * Vector3.up * ( moveSpeed * deltaTime * this.moveSpeedScale );

		// 移動を反映
		this.transform.position = position;
		
		// 奥行きを整える
		this.transform.localPosition = this._NormalizePosition( this.transform.localPosition );
		
		// 回転を反映
		this.transform.localRotation = destQ;
		
		// 一定まで減らす
		if( this.moveSpeedScale > 0.50f ){
			// This step runs per frame, not per second, so going from 2 down to about 0.5 takes
			// about 1500 frames.
			this.moveSpeedScale -= 0.001f;
		}
	}
}
