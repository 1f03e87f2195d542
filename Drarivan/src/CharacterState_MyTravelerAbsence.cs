/*
 * Parks the player's traveler at an optional waiting position in an idle pose. It then polls every
 * frame until the traveler controller exists and its base point reports MyTravelerWait, asks the
 * base point to restart the traveler, and ends.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_MyTravelerAbsence : CharacterStateBase
{
    private Parameter m_param = null;

    public CharacterState_MyTravelerAbsence( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.MyTravelerAbsence, CharacterStateType.Work )
    {
    }

    public override IEnumerator Routine( object param, bool resumed )
    {
        // A null param leaves the character where it already stands. Any other object type makes
        // the cast throw.
        this.m_param = (CharacterState_MyTravelerAbsence.Parameter)param;
        if ( null != this.m_param )
        {
            this.SetPosition( this.m_param.waitPos );
        }
        base.character.SetFront();
        base.character.SetRight();
        base.PlayLoop( CharaAnime.Wait );
        yield return null;
        while ( true )
        {
            // The controller null check repeats every frame, so this state can start before the
            // controller exists.
            if ( EL_Singleton<TravelerController>.GetInstance() != null && EL_Singleton<TravelerController>.GetInstance().GetBasePoint().MyTravelerWait )
            {
                break;
            }
            yield return null;
        }
        EL_Singleton<TravelerController>.GetInstance().GetBasePoint().RestartMyTraveler();
        yield break;
    }

    public class Parameter
    {
        public Vector3 waitPos;
    }
}
