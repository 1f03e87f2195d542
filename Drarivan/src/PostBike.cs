/*
 * Sets up a parade of post bikes on Start, using a grid size of one, the configured animation time
 * and its character state, and mirrors seat offsets on horizontally turned cars.
 */
using UnityEngine;

public class PostBike : ParadeBase
{
	public float AnimeTime = 1.0f; 

	//================================================================================
	// 親クラスのメソッドオーバーライド
	//-------------------------------------------------
	// パレード設定
	//-------------------------------------------------
	void Start()
	{
		SetGridSize( 1 );
		SetAnimeTime( AnimeTime );
		SetCharacterState( CharacterState.Decoparts_PostBike );
		// ステートは引き継ぐ(null指定)
		int index = 0;
		// Seat slots are numbered across all cars in order, each passed null. Example: cars with 2
		// and 3 seats get indices 0–1 and 2–4.
		for( int i = 0; i < paradeCars.Length; ++i )
		{
			for( int j = 0; j < paradeCars[i].nyankoPos.Length; ++j )
			{
				paradeCars[i].SetRideCharaList( null, index, j );
				++index;
			}
		}
	}

	//-------------------------------------------------
	// 補正後の位置を返す
	//-------------------------------------------------
	protected override Vector3 GetCarsPosition( ParadeCarBase parade, Vector3 pos )
	{
		// On a horizontally turned car, the x of the seat offset is negated.
		if( parade.IsHTurn() == true )
		{
			//今回は乗る側が向き替えるので方向がおかしくなっちゃう
			pos.x = -pos.x;
		}
		return pos;
	}
}
