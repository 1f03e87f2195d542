/*
 * Configures a one-cell parade decoration with a settable AnimeTime, clears every seat slot at
 * start, and mirrors a car's x position when that car is turned.
 */
using UnityEngine;

/// <summary>
/// ミニカー.
/// </summary>
public class VehicleMiniCar : ParadeBase
{
	public float AnimeTime = 1.0f;

	void Start () {
		SetGridSize(1);
		SetAnimeTime(AnimeTime);
        SetCharacterState(CharacterState.Decoparts_VehicleMiniCar);

		// 猫　リストアの設定.
		int i = 0;
		for ( int a = 0; a < paradeCars.Length; ++a ){
			for ( int b = 0; b < paradeCars[a].nyankoPos.Length; ++b ) {
				paradeCars[a].SetRideCharaList( null, i, b );
				++i;

			}

		}
	}

	protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos){
        if (parade.IsHTurn()) {
			pos.x = -pos.x;
		}
		return pos;
	}
}
