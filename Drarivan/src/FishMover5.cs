/*
 * Makes a wandering fish notice the float and dart at it. ApproachFloat turns the behaviour on or
 * off. Each Update checks whether the float lies inside a radius and view cone. On sight, the fish
 * turns off FishMover2, moves straight at the float at pickSpeed and reports a hit when its head
 * comes within pickLength.
 */
using UnityEngine;

/// <summary>
/// ルアー釣りにおける魚の壱の動き
/// </summary>
public class FishMover5 : MonoBehaviour {
	
	//-----------------------------------------------
	// Link

	Fish fish;
	FishMover2 mover2;
	LookToFront lookToFront;

	[SerializeField]
	float pickSpeed             = 2f;
	[SerializeField]
	float pickLength            = 0.5f;
	[SerializeField]
	float discoveryRadius;
	[SerializeField]
	float discoveryDegree;
	Float fishingFloat;
	FishingPoint fishingPoint;

	//-----------------------------------------------
	// Field

	float discoveryRadianCos;
	bool enter;
	bool locking;
	
	//-----------------------------------------------
	// Get/Set
	
	public void SetParam( FishListParam.InnerClass param ){
		this.discoveryDegree	= param.VisionDegree;
		// Caches the cosine of the largest angle allowed off the heading, so the cone test needs
		// no trigonometry; for example, 60 degrees gives 0.5.
		this.discoveryRadianCos = Mathf.Cos( discoveryDegree * Mathf.Deg2Rad );
	}
	
	//-----------------------------------------------
	// Function
	
	void Awake(){
		this.fish = this.GetComponent<Fish>();
		this.mover2	= this.GetComponent<FishMover2>();
		this.lookToFront = this.GetComponent<LookToFront>();
	}
	
	/// <summary>
	/// ウキへの接近開始
	/// </summary>
	public void ApproachFloat( bool enter, Float fishingFloat, FishingPoint fishingPoint ){
		this.fishingFloat	= fishingFloat;
		this.fishingPoint	= fishingPoint;

		this.enter = enter;
		if( !this.enter ){
			this.enabled = false;
			// Clearing the lock on exit re-enables FishMover2.
			this._SetLocking( false );
			return;
		}
		this.enabled = true;
	}
	
	/// <summary>
	/// 自分がロック状態かどうか
	/// </summary>
	bool _IsLocking(){
		return this.locking;
	}
	
	/// <summary>
	/// ロック状態を変更する
	/// </summary>
	void _SetLocking( bool active ){
		// ふわふわチェンジ
		this.locking = active;
		mover2.enabled = !active;
		// Camera facing is turned off in both states; while locked, Update steers the facing
		// through SetLookDirection instead.
		lookToFront.enabled = false;
		
		// アニメ変更
		if( !active ){
			this.fish.SetAnime( FishShadow.AnimeType.stay );
			
		// ふわふわとめる
		}else{
			this.fish.SetAnime( FishShadow.AnimeType.swim );
		}
	}
	
	/// <summary>
	/// ウキが見えているかどうか
	/// </summary>
	bool _IsFloatVisiable(){

        // ウキが無かったり、見えていなかったり
        if (!this.fishingPoint.IsFishing() || this.fishingFloat == null || !this.fishingFloat.gameObject.activeSelf || (this.fishingPoint != null && this.fishingPoint.IsAlreadyHiting() )) {
			return false;
			
		}

		// 平面のみで判定
		Vector3 position 	= this.transform.position;
		Vector3 floatPos 	= this.fishingFloat.transform.position;
		position.z	= 0;
		floatPos.z	= 0;
		
		// ポジション差分
		Vector3 distance	= floatPos - position;
		float magnitude		= distance.magnitude;
		
		// 視界半径範囲外
		if( magnitude > this.discoveryRadius * this.mover2.Param.Vision ){
			return false;
		}
		
		// 向いている方向
		Vector3 forward		= transform.rotation * Vector3.up;
		
		// 視界アングル範囲外
		float dot			= Vector3.Dot( forward, distance );
		// Forward has unit length, so this test is cos(angle) ≥ discoveryRadianCos, done without
		// normalizing distance.
		if( dot < (this.discoveryRadianCos * magnitude ) ){
			return false;
		}

		return true;
	}
	
	void Update(){
		bool visible	= this._IsFloatVisiable();
		
		if( !this._IsLocking() ){
			if( !visible ){
				return;
			}
			this._SetLocking( true );
		}else{
			if( !visible ){
				this._SetLocking( false );
				return;
			}
		}

		// 平面のみで判定
		Vector2 position 		= (Vector2)this.fishingFloat.transform.position;
        Vector2 eyePosition		= (Vector2)this._GetEyePosition();
        float deltaTime			= Time.deltaTime;
		
		// 速度情報を取得
		Vector2 direction1	= position - eyePosition;
		lookToFront.SetLookDirection( direction1 );
		// Dividing by len makes the step a unit direction times pickSpeed per second.
		float len = direction1.magnitude;

		// The hit test uses the head transform, not the body, and compares squared lengths.
		if (((Vector2)this.fish.GetHeadTransform().position - position).sqrMagnitude < this.pickLength * this.pickLength){
			this.fishingPoint.FishHit(this.fish);
		}

		// 突撃速度
		this.transform.localPosition += (Vector3)(direction1 * ( this.pickSpeed / len * deltaTime ));
	}
	
	/// <summary>
	/// 視野取得
	/// </summary>
	Vector3 _GetEyePosition(){
		return this.transform.position;
    }
    
}
