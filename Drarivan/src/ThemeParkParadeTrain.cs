/*
 * Sets up a parade train with a grid size of 2, a 2-second animation time and the train character
 * state. It clears every rider slot, numbering them in sequence across all cars, and mirrors car
 * positions in x for turned cars.
 */
using UnityEngine;

public class ThemeParkParadeTrain : ParadeBase
{
    // Use this for initialization
    void Start()
    {
        SetGridSize(2);
        SetAnimeTime(2.0f);
        SetCharacterState(CharacterState.Decoparts_ThemeParkParadeTrain);

        int no = 0;
        for (int i = 0; i < paradeCars.Length; i++)
        {
            for (int j = 0; j < paradeCars[i].nyankoPos.Length; j++)
            {
                // no keeps counting across cars, so with two cars of 3 seats each the slots are
                // numbered 0 to 5.
                paradeCars[i].SetRideCharaList(null, no, j);

                no++;
            }
        }
    }

    // 反転している場合はXの値を反転する
    protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos)
    {
        if (parade.IsHTurn())
        {
            pos.x = -pos.x;
        }

        return pos;
    }
}
