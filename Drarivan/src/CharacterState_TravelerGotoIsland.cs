/*
 * Brings a traveler onto the island by parachute. It is placed at startPos with the parachute
 * shown and its shadow hidden, holds a pose for waitTime, then descends to landPos over MOVE_TIME
 * seconds. On landing, the parachute is hidden and the shadow restored. The player's own traveler
 * then switches to MyTravelerPresent or MyTraveler depending on hasPresent; any other traveler
 * runs to nearGrid and starts its default walk.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_TravelerGotoIsland : CharacterStateBase
{
    private readonly float MOVE_TIME = 14;
    private Parameter m_param;

    public CharacterState_TravelerGotoIsland( Character chara, CharacterAnimeManager anime, object param, bool resume )
                : base( chara, anime, CharacterState.TravelerGotoIsland, CharacterStateType.Work )
    {
    }

    public override IEnumerator Routine( object param, bool resumed )
    {
        TravelerParam subParam = (TravelerParam)character.SubParam;

        m_param = (Parameter)param;

        SetPosition( m_param.startPos );

        subParam.Parachute.SetActive( true );
        animeManager.SetActiveShadow( false );

        character.SetFront();
        character.SetRight();
        PlayLoop( CharaAnime.GladPose );
        yield return null;

        // 動き出す前の待機
        WaitAsync( m_param.waitTime );
        yield return null;

        {
            Vector3 s = m_param.startPos;
            Vector3 e = m_param.landPos;

            // t counts down from 14 to 0, so rate falls from 1 to 0. x follows a plain linear
            // blend from s.x to e.x (at rate 0.5 it sits halfway), while y follows the eased curve
            // and z is pinned to e.z.
            float t = MOVE_TIME;
            while ( t > 0 )
            {
                // 前半(t/MOVE_TIME>0.5f) の時も直線移動になるように補正する

                float rate = t / MOVE_TIME;
                Vector3 p = Vector3.Lerp( s, e, Util.EasingCubicOut( rate, 1.0f, 0.0f ) );
                float pY = p.y; 
                float pX = Vector3.Lerp( e, s, rate ).x;

                SetPosition( new Vector3( pX, pY, e.z ) );

                t -= Time.deltaTime;
                yield return null;
            }

            // The loop stops on the first frame where t is at or below zero, so this snaps the
            // character exactly onto landPos.
            SetPosition( e );
        }

        // myTravelerは座標正規化しない
        if( !character.IsMyTraveler() ) {
            SetNormalizePosition();
        }

        animeManager.SetActiveShadow( true );

        subParam.Parachute.SetActive( false );

        PlayAnimeAsync( CharaAnime.Glad, 3 );
        yield return null;

        if(character.IsMyTraveler()) {
            Tutorial_Traveler.SetComeMyTraveler();
            if ( m_param.hasPresent )
                ChangeState( CharacterState.MyTravelerPresent );
            else
                ChangeState( CharacterState.MyTraveler );

            // The player's traveler ends here and never runs to nearGrid.
            yield break;
        }

        Tutorial_Traveler.SetComeOtherTraveler();
        GotoRunning( m_param.nearGrid, true);
        yield return null;
        character.DefaultWalk();
    }

    public class Parameter
    {
        public Vector2Int nearGrid;

        public Vector3 startPos;
        public Vector3 landPos;

        public float waitTime;

        public bool hasPresent;
    }
}
