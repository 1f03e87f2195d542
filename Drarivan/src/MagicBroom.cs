/*
 * Sets up a broom parade: on Start it sets a grid size of 1, the animation time and the character
 * state, then clears every ride slot of every car, numbering the slots with a counter that runs
 * across all cars. GetCarsPosition mirrors x for horizontally turned cars.
 */
using UnityEngine;

public class MagicBroom : ParadeBase {

    public float AnimeTime = 1.0f;

    void Start()
    {
        SetGridSize(1);
        SetAnimeTime(AnimeTime);
        SetCharacterState(CharacterState.Decoparts_MagicBroom);

        int cnt = 0;
        for (int i = 0; i < paradeCars.Length; i++)
        {
            for (int j = 0; j < paradeCars[i].nyankoPos.Length; j++)
            {
                paradeCars[i].SetRideCharaList(null, cnt, j);
                cnt++;
            }
        }
    }

	protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos)
    {
        if (parade.IsHTurn())
        {
            pos.x = -pos.x;
        }
        return pos;
    }
}
