/********************************
 * 
 * 対象オブジェクトがある方角を向く。
 * 
 * サメ、しっぽ、つの等
 * 
 ********************************/

using UnityEngine;

public class LookToFront : MonoBehaviour {
	
	[SerializeField]
	private Vector2 baseDirection;
	
	[SerializeField]
	private FishShadow shadow;
	
	/// <summary>
	/// Position at the last applied rotation. Movement is measured from here, and it only advances
	/// when Update turns the object or SetLookDirection runs.
	/// </summary>
	private Vector3 beforePosition;
	
	public float AngleGap;
	
	[SerializeField]
	private float param;  // Shark: 2.0

	// 角度制限を行うか
	[SerializeField]
	public bool limitRotate = true;
	[SerializeField]
	public float maxRotateDegree = 30.0f;
	

	/*
	 強制的に方角を指定して向かせる。
	 */
	public void SetLookDirection( Vector2 direction ){
		transform.localRotation = _GetRotate( direction );
		// Resetting the baseline keeps Update from immediately turning back toward the earlier
		// movement.
		beforePosition = transform.position;
	}

	/*
	 方向を制限しつつ指定の方角を向く。（ForceMove用）
	 */
	public void SetLookDirectionWithLimit( Vector2 direction , float limit){
		// Turns at most limit degrees per call and leaves beforePosition unchanged.
		transform.localRotation = Quaternion.RotateTowards( transform.localRotation, _GetRotate( direction ), limit );
	}
	
	/*
	 global方向から値を取得
	 */
	private Quaternion _GetRotate( Vector2 direction ){
		direction.Normalize();
		// Directions within about 8 degrees of baseDirection (a dot product above 0.99 for unit
		// vectors) snap to no rotation.
		var rotate = Vector2.Dot( direction, baseDirection ) > 0.99f ?
			Quaternion.identity : 
			Quaternion.FromToRotation( baseDirection, direction );
		
		return rotate;
	}
	
	private void Update(){
		var current = transform.position;	// 現在位置
		var direction = (Vector2)( current - beforePosition );
		var rotate = _GetRotate( direction );
		
		if( beforePosition != current && transform.localRotation != rotate ) {
				var	Angle		= this.transform.localRotation;
				var newAngle	= _GetRotate( direction );
	
				float	oldAngleZ = ( Angle.eulerAngles.z );
				float 	newAngleZ = ( newAngle.eulerAngles.z );
	
				// Takes the short way round: an old angle of 350 and a new one of 10 differ by
				// -340, so the new angle becomes 370 and the turn is +20 degrees.
				if( Mathf.Abs( newAngleZ - oldAngleZ ) > 180 ) {
						newAngleZ = Mathf.Sign( newAngleZ - oldAngleZ ) * -360.0f + ( newAngleZ );
				}
				
				float	setAngleZ;
				
				if (limitRotate) {
					// maxRotateDegree is therefore in degrees per second: at 30 and 60 fps, each
					// frame turns at most 0.5 degrees.
					float	limitAngle	= Time.deltaTime * maxRotateDegree;
	
					setAngleZ = Mathf.Clamp( newAngleZ, oldAngleZ - limitAngle, oldAngleZ + limitAngle);
				}
				else {
					setAngleZ	= newAngleZ;	
				}
				// Angle still left to turn after clamping; zero when rotation is unlimited.
				AngleGap	= ( newAngleZ - setAngleZ );
				
				transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, setAngleZ );
				
				beforePosition = current;
		}
		else{
			AngleGap = 0; //動きが止まっている時は常にゼロにする事で倒れを防ぐ。
		}
	}
}
