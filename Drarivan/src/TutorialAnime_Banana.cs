/*
 * Tutorial animation whose Action step plays the seeding sound effect.
 */
using UnityEngine;

public class TutorialAnime_Banana : TutorialAnimeBase
{
    void Action()
    {
        SoundManager.GetInstance().Play(SoundManager.SE.Seeding);
    }
}
