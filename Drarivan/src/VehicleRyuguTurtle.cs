/*
 * Sets up a one-cell parade vehicle with an inspector-tunable animation time, clears every seat in
 * Start, and mirrors car offsets on x whenever a car reports a horizontal turn.
 */
using UnityEngine;

public class VehicleRyuguTurtle : ParadeBase
{
	public float AnimeTime = 0.5f;
	void Start()
	{
		// グリッドのサイズを設定
		SetGridSize( 1 );
		SetAnimeTime( AnimeTime );
		// 状態を設定
		SetCharacterState( CharacterState.Decoparts_VehicleRyuguTurtle );

		int index = 0;
		for( int i = 0; i < paradeCars.Length; i++ )
		{
			for( int j = 0; j < paradeCars[i].nyankoPos.Length; j++ )
			{
				paradeCars[ i ].SetRideCharaList( null, index, j );
				index++;
			}
		}
	}
	protected override Vector3 GetCarsPosition( ParadeCarBase parade, Vector3 pos )
	{
		if( parade.IsHTurn() )
		{
			pos.x = -pos.x;
		}
		return pos;
	}
}
