/*
 * Sets up a parade decoration, two cells wide by default, that characters board by jumping from a
 * start to an end position with a fixed arc height. IsUsable accepts characters only while the
 * parade is unlocked and in READY, claims a free entry bit in used and returns an AnimalParam
 * carrying that entry's jump data.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 動物の森用.
/// </summary>
public class VehicleAnimal : ParadeBase
{

	/// <summary>
	/// 専用パラメータ.
	/// </summary>
	public class AnimalParam : RoutineParam
	{
		public Vector3 jumpStartPos;
		public Vector3 jumpEndPos;
		public float jumpHeight;
	}


	#region SerializeVariable



	// 動物の森への飛び乗り開始位置
	[SerializeField]
	private List<Vector3> m_jumpStartPos;

	// 動物の森への飛び乗り先
	[SerializeField]
	private List<Vector3> m_jumpEndPos;

	// ジャンプの高さ
	[SerializeField]
	private float m_jumpHeight = 1.2f;

	#endregion


	// グリッドサイズ.
	[SerializeField]
	private int m_GridSze = 2;


	private void Start ()
	{
		SetGridSize(m_GridSze);
		SetAnimeTime(1f); // ちょっと長めに設定しているので、利用者的にはちょうどいいんじゃね？
		SetCharacterState(CharacterState.Decoparts_VehicleAnimal);

		// 猫　リストアの設定.
		int i = 0;
		// Slot numbers run on across cars, so the first seat of the second car follows the last
		// seat of the first car.
		for ( int a = 0; a < paradeCars.Length; ++a ){
			for ( int b = 0; b < paradeCars[a].nyankoPos.Length; ++b ) {
				paradeCars[a].SetRideCharaList( null, i, b );
				++i;
				
			}
			
		}
	}

	/// <summary>
	/// ゲームオブジェクト全体の座標を取得
	/// </summary>
	public Vector3 GetPosition()
	{
		// Needs at least one element in paradeCars.
		return this.transform.localPosition + paradeCars [0].transform.localPosition;
	}
	



	

	
	protected override Param IsUsable( Character chara )
	{
		if (lockFlag) {
			return null;
		}

		if( state != State.READY ){
			return null;
		}

		var offset = chara.transform.localPosition - this.transform.localPosition;

		for( int i = 0; i < entryPoints.Length; i++ )
		{
			var entryPoint = RevisionTurn( entryPoints[i] );

			int flag = 1 << i;
			if( ( flag & used ) != 0 )
			{
				continue;
			}

			var v = entryPoint - offset;
			float dist = new Vector2( v.x, v.y ).sqrMagnitude;
			// 0.05 is a squared distance, so the character must stand within about 0.22 units of
			// the entry point in x and y.
			if (dist > 0.05f )
			{
				continue;
			}

			used |= flag;

			var p = new AnimalParam();
			p.catObj 			= chara.gameObject;
			p.index 			= i;
			p.useFlag 			= flag;
			p.entryPoint 		= TransformPoint( entryPoints[i] );
			// Jump positions get RevisionTurn but not TransformPoint, unlike entryPoint; both
			// lists need an element for each entry index.
			p.jumpStartPos		= RevisionTurn( m_jumpStartPos[i] );
			p.jumpEndPos		= RevisionTurn( m_jumpEndPos[i] );
			p.jumpHeight		= m_jumpHeight;

			return CreateParam( characterState, p );
		}

		return null;
	}


	protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos){
        if (parade.IsHTurn()) {
			pos.x = -pos.x;
		}
		return pos;
	}
}
