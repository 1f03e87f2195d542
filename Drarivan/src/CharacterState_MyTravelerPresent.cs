/*
 * Runs the player's traveler to path node 2 of its base point, shows the present box, then idles
 * forever. It plays a Glad animation first after one second and after that at random intervals of
 * five to ten seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_MyTravelerPresent : CharacterStateBase
{
    public CharacterState_MyTravelerPresent( Character chara, CharacterAnimeManager anime, object param, bool resume )
                : base( chara, anime, CharacterState.MyTravelerPresent, CharacterStateType.Work )
    {
    }

    public override IEnumerator Routine( object param, bool resumed )
    {
        TravelerBasePoint basePoint = EL_Singleton<TravelerController>.GetInstance().GetBasePoint();

        List<TransNode> pathList = basePoint.GetPath();

        int curPathNo = 2;
        GotoRunningLinerNoNormalize( pathList [ curPathNo ].transform.localPosition, false, 1f );
        yield return null;
        character.SetFront();
        character.SetLeft();
        PlayLoop( CharaAnime.Wait );
        yield return null;

        float timer = 1.0f;

        basePoint.ShowPresentBox( true );

        while( true )
        {
            timer -= Time.deltaTime;

            if( timer <= 0.0f )
            {
                // Float Random.Range includes both ends, so the next cheer comes 5 to 10 seconds
                // after this one.
                timer = UnityEngine.Random.Range( 5.0f, 10.0f );

                PlayAnimeAsync( CharaAnime.Glad, 2 );
                yield return null;

                PlayLoop( CharaAnime.Wait );
            }

            yield return null;
        }
    }
}
