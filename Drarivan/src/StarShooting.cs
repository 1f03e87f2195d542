/*
 * A parade that, on Start, sets grid size, animation time and character state, then clears each
 * seat of each car with an index that runs on across cars; it also mirrors car offsets
 * horizontally for turned cars.
 */
using UnityEngine;

public class StarShooting : ParadeBase
{	
	/////////////////////////////////////////////////////////////////////////////
	// 生成直後
	private void Start()
	{
		SetGridSize(1);
        SetAnimeTime(1);
        SetCharacterState(CharacterState.Decoparts_StarShooting);

        int cnum = 0;
        // cnum runs across all cars: with 2 seats on car 0 and 3 on car 1, car 0 gets 0–1 and car
        // 1 gets 2–4.
        for(int i=0;i<paradeCars.Length;i++){
        	for(int j=0;j<paradeCars[i].nyankoPos.Length;j++){
        		paradeCars[i].SetRideCharaList(null,cnum,j);
        		cnum++;
        	}
        }
	}

	/// <summary>
	/// 車の位置情報取得
	/// </summary>
	/// <returns>The cars position.</returns>
	protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos)
	{
		if (parade.IsHTurn())
		{
			// A turned car mirrors its offset, e.g. (1.5, 0, 0) becomes (-1.5, 0, 0).
			pos.x = -pos.x;
		}
		

		return pos;
	}
}
