/*
 * Stores path points relative to this object and returns them in world position. The array is
 * allocated once and recomputed only when the position has changed since the last call, so every
 * caller shares it.
 */
using UnityEngine;

public class FishPath : MonoBehaviour {

	//-----------------------------------------------
	// Property

	[SerializeField]
	public Vector3[] Points		= new Vector3[]{};

	//-----------------------------------------------
	// Field

	Vector3[] path;				// パス
	Vector3 beforePosition 	= Vector3.zero;	//１フレーム前の位置

	//-----------------------------------------------
	// Function
	
	/// <summary>
	/// パス取得
	/// </summary>
	public Vector3[] GetPath(){
		this._ResetPosition();
		return this.path;
	}
	
	/// <summary>
	/// 位置再設定
	/// </summary>
	void _ResetPosition(){
		Vector3 position	= this.transform.position;
		// バッファリングを行う
		if( path == null ){
			path		= new Vector3[ this.Points.Length ];
		}else if( this.beforePosition == position ){
			return;
		}
		this.beforePosition = position;
		
		// パスの数だけ処理する
		for( int i = 0; i < this.Points.Length; i++ ){
			// Only the position is added; the transform's rotation and scale are ignored.
			this.path[ i ] = position + this.Points[ i ];
		}	
	}
}
