/*
 * Drives a hooked fish during the fight around a fishing circle, keeping its position as
 * positionOffset from the circle centre. Each Update varies speed in a rise-and-fall cycle and
 * steers toward toPosition in four turn-limited sub-steps. It then drifts the fish toward the
 * character by a pull force and maps the offset to world space with pathScale. Setup must run
 * before Update, and CollideBlock forces a sharp turn and a new goal.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// ガチ釣り用の魚の動き
/// </summary>
public class FishMover7 : MonoBehaviour {

	//-----------------------------------------------
	// Link

	Fish fish;
	LookToFront lookToFront;
	FishingCircleController circle;
	float minRippleEmission;
	float maxRippleEmission;
	Vector2 positionOffset;
	[SerializeField]
	public FishFightParam.Param fightParam;
	FishingPoint point;
	Character cat;
	CharacterState_Fishing2 fishingCat;
	Vector2 catToCircle;          // 猫から見たサークルの方向

	//-----------------------------------------------
	// Field

	public Vector2 toPosition;		// 移動目標の地点
	[SerializeField]
	private ParticleEmitter rippleParticle;
	private float moveSpeedSpanUpdateTimer;
	[SerializeField]
	private float moveSpeedSpan;
	float moveTime;
	public float minSpeed;
	[SerializeField]
	iTween.EaseType easeType 		= iTween.EaseType.linear;
	Tween.EasingFunctionVector3 easeFunction = Tween.linear;
	[SerializeField]
	float offsetRadiusScale			= 1f;
	[SerializeField]
	float curveCosineLimit			= 0.2f;
	float quickTurnTimer;
	bool forceQuickTurn;
	int beforeLevel					= -1;

	//-----------------------------------------------
	// Property

	[SerializeField]
	int loopCount					= 20;				// 抽選回数
	[SerializeField]
	float maxLimitSpeedFromAngleGap	= 0.3f;	// 迴転によるスピードペナルティ=3割
	[SerializeField]
	float maxGapAngle				= 30;	// ペナルティ上限迴転+=30度
	[SerializeField]
	Vector2 pathScale				= new Vector2( 0.5f, 0.5f );		// 2Dスケール0.5
	[SerializeField]
	float moveSpeed					= 4f;
	[SerializeField]
	float limitNextMoveDistance		= 0.5f;					// 達した判定
	[SerializeField]
	float minMoveSpeedSpan			= 0.8f;
	[SerializeField]
	float maxMoveSpeedSpan			= 2.0f;
	[SerializeField]
	float minMoveSpeed				= 2;
	[SerializeField]
	float maxMoveSpeed				= 6;
	[SerializeField]
	iTween.EaseType moveEaseType	= iTween.EaseType.linear;
	[SerializeField]
	float minMoveLength             = 2f;        // これ以下移動は振り直す
	[SerializeField]
	float slowSpeedLimit            = 0.1f;
	[SerializeField]
	float slowSpeedMultiplier       = 0.25f;
	[SerializeField]
	float pullTimer                 = 2f;
	[SerializeField]
	float pullInterval              = 2f;
	[SerializeField]
	float catPullPowerMultipier     = 2f;
	[SerializeField]
	float catPower;   // Catの引き寄せ率
	[SerializeField]
	float rotateLimit               = 180f; // 角度最大速度

	// cos,sinテーブル関数を作る
	static float[] cosTable;
	static float[] sinTable;
	
	/// <summary>
	/// Each construction refills the shared 1024-entry tables, where entry i holds the cosine and
	/// sine of 2πi/1024.
	/// </summary>
	FishMover7(){
		int sep	= 1024;
		cosTable = new float[ sep ];
		sinTable = new float[ sep ];
		for( int i = 0; i < sep; i++ ){
			float p = Mathf.PI * 2.0f * i / sep;
			cosTable[ i ] = Mathf.Cos( p );
			sinTable[ i ] = Mathf.Sin( p );
		}
	}
	
	//-----------------------------------------------
	// Function
	
	void Awake(){
		this.fish = this.GetComponent<Fish>();
		this.lookToFront = this.GetComponent<LookToFront>();
        this.minRippleEmission = this.rippleParticle.minEmission;
        this.maxRippleEmission = this.rippleParticle.maxEmission;
	}
	
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup( FishingPoint point, FishingCircleController fishingCircle, string[] fightTypes, Character cat, FishingRod rod ){
		this.point		= point;
		this.cat		= cat;
		this.fishingCat	= this.cat.GetStateClass<CharacterState_Fishing2>();
		this.lookToFront.enabled = false;
		this.circle		= fishingCircle;

		this.fightParam = FishingController.GetFishFightParam( fightTypes[0] );
		this._NormalizePosition();
		this.positionOffset = (Vector2)( this.transform.position - this.circle.transform.position );

        var targetFish = this.GetComponent<Fish>();

        this.minMoveSpeed = targetFish.m_FishInfo.MinSpeed;
        this.maxMoveSpeed = targetFish.m_FishInfo.MaxSpeed;

        this._SetFightParam( rod );
		this._ResetMoveParam();

        //猫からみたサークルの方向
        this.catToCircle = ( (Vector2)( this.circle.transform.position - this.cat.transform.position ) ).normalized;

    }
	
	/// <summary>
	/// 奥行きに高さを掛ける
	/// </summary>
	void _NormalizePosition(){
		Vector3 position 	= this.transform.localPosition;
		position.z			= position.y + this.point.zOffset;
		this.transform.localPosition = position;
	}

	/// <summary>
	/// 予定地点を決める
	/// </summary>
	void _ResetMoveParam( bool collideBlock = false ){
		Vector2 destination = Vector2.zero;
		Vector2 forward		= this.transform.localRotation * Vector3.up;		// 現在向いている方向
		bool preventBlockage = false;	// 前回か今回の目標がCenterの場合は中心通過判定をしない
		int sightRingLevel	= 0;
		while( true ){
			int level			= Random.Range( 0, this.fightParam.SumRatio );
			int i;
			// Makes a weighted pick of a ring level. For example, with Ratio {2,3,5} and level 4:
			// 4≥2 leaves 2, and 2<3 stops at i=1. Level 0, the centre, is never picked twice in a
			// row.
			for( i = 0; level >= this.fightParam.Ratio[ i ]; level -= this.fightParam.Ratio[ i ], i ++ );
			if( this.beforeLevel == 0 && i == 0 ) continue;
			preventBlockage |= ( this.beforeLevel == 0 || i == 0 );
			this.beforeLevel	= i;
			sightRingLevel		= i;
			break;
		}
		
		// 非円周の場合は中間で良い
		float radius = 0;
		if( sightRingLevel > 0 ){
			// Level n above zero targets ring n-1 plus offsetRadiusScale; level 0 keeps a radius
			// of 0, so every candidate is the centre.
			radius = this.circle.GetRadius( sightRingLevel - 1 ) + offsetRadiusScale;
		}
		radius *= this.fightParam.MoveRadiusScale;
		
		// ここでの予定地点
		Vector2 destination1	= this.positionOffset;
		Vector2 vector1		= destination1.normalized;
		
		// loopCount回まで抽選
		for( int i = 0; i < loopCount; i++ ){
			// Candidates lie on an ellipse half as tall as it is wide. If none of the loopCount
			// tries passes, the last draw is used anyway.
			int idx = Random.Range( 0, cosTable.Length );
			destination	= new Vector2( cosTable[ idx ], sinTable[ idx ] * 0.5f ) * radius;
			Vector2 moveVector2	= destination - destination1;
            float len = moveVector2.magnitude;

			// ぶつかった地点からの移動で、目標地点が進行方向後ろの場合・・・
			if( collideBlock && Vector2.Dot( vector1, moveVector2 ) > ( -0.3f * len ) ){
				// 持続条件を満たす為続行
				continue;
			}
			
			// 目的地が距離条件を満たす場合
			if( len >= this.minMoveLength ){
				// 動いた後の方向ベクトルが進行方向と近い場合
				if( collideBlock || Vector2.Dot( forward, moveVector2 ) > ( this.curveCosineLimit * len ) ){

                    //DodgeCenterの確率で中心を通過する軌道を避ける
                    if (!preventBlockage && Random.value <= this.fightParam.DodgeCenter && this._IsThroughCenter(destination, destination1))
                    {
                        continue;
                    }
                    
					// ループを抜ける
					break;
				}
			}
		}
		
		// 新規割当
		this.toPosition			= destination;
	}

    private bool _IsThroughCenter(Vector2 a, Vector2 b)
    {
        a = Vector2.Scale(a, new Vector2(1f, 2f));
        b = Vector2.Scale(b, new Vector2(1f, 2f));

        // Works in circular space, with y doubled to undo the ellipse. It is true when the move
        // from b to a heads toward the centre and the line's distance from the centre, taken by a
        // cross product, is under the innermost radius.
        return Vector2.Dot((a - b).normalized, -b) > 0 && Mathf.Abs((a - b).normalized.x * -b.y - (a - b).normalized.y * -b.x) < circle.GetRadius(0);
    }
	
	/// <summary>
	/// 釣竿のステータスを参照し、パラメータを再計算。
	/// </summary>
	void _SetFightParam( FishingRod rod ){
		int movementSum = 0;

		FishingRodParam.Param param = rod.param;

		for( int i = 0; i < rod.param.Ratio.Length; i++ ){

			int sum = param.Ratio[ i ] + this.fightParam.Ratio[ i ];
			// Each merged weight is at least 1, so no level becomes impossible and SumRatio stays
			// positive.
			sum = Mathf.Max( sum, 1 );

			this.fightParam.Ratio[ i ] = sum;

			movementSum += sum;
		}

		this.fightParam.SumRatio			= movementSum;
        this.fightParam.DodgeCenter += param.DodgeCenter;
        this.fightParam.MinSpeedOffset		+= param.MinSpeedOffset;
        this.fightParam.MoveRadiusScale		*= param.MoveRadiusScale;
		// Mathf.Max makes LimitMinSpeed and LimitMaxSpeed floors for the adjusted speeds.
		this.minMoveSpeed						= Mathf.Max( minMoveSpeed + param.MinSpeed, FishingController.sInstance.LimitMinSpeed );
		this.maxMoveSpeed						= Mathf.Max( maxMoveSpeed + param.MaxSpeed, FishingController.sInstance.LimitMaxSpeed );
	}

	/// <summary>
	/// 移動スピードを更新
	/// </summary>
	void _UpdateMoveSpeed(){
		this.moveSpeedSpanUpdateTimer		-= Time.deltaTime;

		if( moveSpeedSpanUpdateTimer < 0 ){
			moveSpeedSpan				= Random.Range( minMoveSpeedSpan, maxMoveSpeedSpan );
			moveSpeedSpanUpdateTimer	= moveSpeedSpan;
		}
		
		float progress;
		if( moveSpeedSpan != 0 ){
			moveTime 	= ( moveTime + Time.deltaTime ) % this.moveSpeedSpan;
			progress	= this.moveTime / moveSpeedSpan;
		}else{
			moveTime = 0;
			progress = 0;
		}
		
		// Doubling and folding makes progress rise and fall once per span. For example, a quarter
		// span gives 0.5, and three quarters gives 1.5, which folds to 0.5.
		progress 			+= progress;
		if( progress > 1 ){
			progress = 2 - progress;
		}
		
		// スピード割り当て
		this.minSpeed = Mathf.Lerp( this.maxMoveSpeed, this.minMoveSpeed, 
			Mathf.Clamp01( this.positionOffset.magnitude / this.circle.GetMaxRadius() + this.fightParam.MinSpeedOffset ) );
		// minSpeed tends toward maxMoveSpeed near the centre and toward minMoveSpeed at the outer
		// ring, shifted by MinSpeedOffset. Speed and ripple emission then follow progress.
		this.moveSpeed 		= Tween.GetEasingFunction( this.moveEaseType )( this.minSpeed, this.maxMoveSpeed, progress );

        //パーティクルの設定
        this.rippleParticle.maxEmission = Mathf.Lerp(minRippleEmission, maxRippleEmission, progress);
    }

	/// <summary>
	/// 更新
	/// </summary>
	void Update(){
		// スピードを更新
		this._UpdateMoveSpeed();
		
		float deltaTime	= Time.deltaTime;
		this.pullTimer -= deltaTime;
		this.quickTurnTimer		-= deltaTime;
		
		// 速度が小さい場合は処理速度を更に下げる
		if( this.moveSpeed < this.slowSpeedLimit ){
			deltaTime *= this.slowSpeedMultiplier;
		}
		
		// キャラクター引き寄せ力
		float rpower		= this.catPower;
		
		// 引っ張り中か？
		if( this.fishingCat.IsPulling() || 
		        ( this.pullTimer < 0 && !fishingCat.IsPulling() && Vector2.Dot( (Vector2)( this.transform.rotation * Vector3.up ), this.catToCircle ) > 0.9f ) ){
			// A pull happens while the character is pulling. It also happens once pullTimer runs
			// out and the fish heads away from the character within about 26 degrees. Either way
			// the timer restarts and the pull force grows.
			this.fishingCat.PullFishingRod();
			this.pullTimer 	= this.pullInterval;
			rpower			*= this.catPullPowerMultipier;
		}
		
		// 方向変換速度エミュレート
		float rotateLimit	= this.rotateLimit;
		if( forceQuickTurn ||
		        ( this.quickTurnTimer < 0 && this.moveSpeed > ( this.minMoveSpeed + this.maxMoveSpeed ) * 0.5f ) ){
			// Multiplies the turn rate by ten for this frame; it is triggered by CollideBlock or,
			// every QuickTurnFreq seconds, by speed above the middle of the range.
			this.quickTurnTimer 		= this.fightParam.QuickTurnFreq;
			rotateLimit				*= 10;
			forceQuickTurn			= false;
		}
		
		// 目標に着いたら次の地点を決める
		if( ( this.positionOffset - this.toPosition ).sqrMagnitude < this.limitNextMoveDistance * this.limitNextMoveDistance ){
			this._ResetMoveParam();
		}

		// 現在目指している方向を取得
		int div				= 4;
		deltaTime			/= div;
		Vector2 vector2		= Vector3.zero;
		Quaternion q2		= this.transform.localRotation;
		float rot			= q2.eulerAngles.z;
		float sumOfMove		= 0;
		for( int i = 0; i < div; i++ ){
			Vector2 vector1	= this.toPosition - this.positionOffset;
			// Angle in degrees where 0 points along +y, matching Quaternion.Euler(0,0,angle) * up,
			// and wrapped into 0 to 360.
			float destRot	= ( Mathf.Atan2( -vector1.x, vector1.y ) * Mathf.Rad2Deg + 360 ) % 360;
			
			if( Mathf.Abs( destRot - rot ) > 180 ){
				destRot		+= Mathf.Sign( destRot - rot ) * -360;
			}
			
			// 今回移動距離
			float moveDistance = this.moveSpeed * deltaTime;
			
			// 角度限界
			float angleLimit	= moveDistance * rotateLimit;
			float angle			= Mathf.Clamp( destRot, rot - angleLimit, rot + angleLimit );
			float gap			= Mathf.Abs( angle - destRot );
			
			// 最終的なクオータニオン
			q2					= Quaternion.Euler( 0, 0, angle );
			// An unfinished turn slows the move. With the defaults of 30 and 0.3, a 15-degree gap
			// gives a rate of 0.85.
			float rate			= 1 - ( Mathf.Min( gap, this.maxGapAngle ) / this.maxGapAngle * maxLimitSpeedFromAngleGap );
			
			// 最終移動ベクトル
			sumOfMove			+= moveDistance * rate;
			Vector2 spanVector2	= (Vector2)( q2 * Vector3.up * ( moveDistance * rate ) );
			this.positionOffset	+= spanVector2;
			vector2				+= spanVector2;
			rot					= angle;
		}
		
		// キャラクターから見た座標を取得
		Vector2 v2	= (Vector2)( this.cat.transform.position - this.circle.transform.position ) - this.positionOffset;
		// deltaTime is already a quarter of the frame time here, so the drift per frame is rpower
		// times that quarter.
		this.positionOffset += v2.normalized * ( rpower * deltaTime );
		
		// 移動を反映
		this.transform.position	= circle.transform.position + (Vector3)Vector2.Scale( this.positionOffset, this.pathScale );
	
		// 回転を反映
		this.transform.localRotation = q2;
		
		// 奥行きを整える
		this._NormalizePosition();
	}

	/// <summary>
	/// 弾かれる
	/// </summary>
	public void CollideBlock(){
		forceQuickTurn			= true;
		this._ResetMoveParam( true );
	}
}
