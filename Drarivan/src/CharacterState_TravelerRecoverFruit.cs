/*
 * Sends a visiting traveler to a tree that is waiting to regrow, to help it along. The traveler
 * runs to the tree, makes five throwing moves from spots just left or right of it, each spawning a
 * delayed tree particle, then updates the regrow, celebrates, sends the care request and runs
 * back. m_param is kept as a field because BootParticle reads the tree from it after Routine has
 * moved on.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_TravelerRecoverFruit : CharacterStateBase
{
    private Parameter m_param;

	public CharacterState_TravelerRecoverFruit( Character chara, CharacterAnimeManager anime, object param, bool resume )
                : base( chara, anime, CharacterState.TravelerRecoverFruit, CharacterStateType.Work )
    {
        RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
        DefaultTapReaction = TapReactionContext.CreateImmediate(() => { });
    }

    public override IEnumerator Routine( object param, bool resumed )
    {
        m_param = (Parameter)param;
        TravelerCharaModel traveler = (TravelerCharaModel)character.SubParam.GetParam();

        ObjectManager target = m_param.target.GetComponent<ObjectManager>();
        // The tree's popup is locked and the regrow registered before the move. LockedPopUp is
        // cleared at the very end, or when the routine quits early.
        UIController.AXPopUpClose();
        m_param.target.LockedPopUp = true;
        m_param.target.RegistRegrow();

        GotoRunning( MapController.I.Position2NearCoord( target.transform.position ), true);
        yield return null;

        // If the tree state changed during the run, the routine clears LockedPopUp and quits.
        if( null == m_param.target || TreeManager.TreeState.SIGN_REGROW != m_param.target.m_State ) {
            if( null != m_param.target ) {
                m_param.target.LockedPopUp = false;
            }
            yield break;
        }

        // The two throwing spots sit 1.06 to either side of the tree and 0.78 above its position.
        Vector3 targetRight = target.transform.position + new Vector3( 1.06f, 0.78f, 0 );
        Vector3 targetLeft = target.transform.position + new Vector3( -1.06f, 0.78f, 0 );

        // -1 matches neither side, so the first round always moves to a spot.
        int moveNo = -1;

        character.SetDirectionByVector( (target.transform.position - character.transform.position).normalized );
        for( int i = 0 ; i < 5 ; ++ i ) {
            int no = Random.Range(0, 2);

            // Picking the same side as last time skips the move and only throws again.
            if( no != moveNo )
            {
                moveNo = no;
                GotoRunningLiner( no == 0 ? targetLeft : targetRight, true, true );
                yield return null;
                character.SetLeftOrRight(no == 1);
            }

			// Started on the TravelerController rather than on this state, so the particle
			// coroutine runs independently of this routine's own pacing.
			EL_Singleton<TravelerController>.GetInstance().StartCoroutine ( BootParticle (0.2f, character.IsRight () ) );
            PlayAnimeAsync( CharaAnime.Tamaire );
            yield return null;

            PlayLoop( CharaAnime.Wait );

            // Holds the wait pose for about one second between throws, so the five throws take at
            // least five seconds.
            for( float t = 1 ; t > 0 ; t -= Time.deltaTime ) {
                yield return null;
            }
        }

        m_param.target.UpdateRegrow();

        PlayAnimeAsync( CharaAnime.Glad, 2 );
        yield return null;
        if( traveler != null ) {
            WebRequest.sInstance.ReqTravelerCare( traveler.id, Drarivan.Models.UserTravelerActionTypeModel.REPAIR_TREE, (x) => {}, () => {} );
        }

        GotoRunning(target, Vector3.zero, true);
        yield return null;

        m_param.target.LockedPopUp = false;
    }

    /// <summary>
    /// Waits 0.5 s, then spawns the particle under the tree at a small x offset that is mirrored by
    /// side. If the particle has a OneShot component, it passes time (0.2 s from the caller) to it.
    /// </summary>
    IEnumerator BootParticle( float time ,bool isRight)
    {
        GameObject particle = null;
        for( float timer = 0.5f ; timer > 0 ; timer -= Time.deltaTime ) {
            yield return null;
        }
		particle = EL_Singleton<TravelerController>.GetInstance().CreateCareTreeParticle( isRight );


        particle.transform.parent = m_param.target.transform;
        particle.transform.localScale = Vector3.one;
        particle.transform.localPosition = new Vector3( ( !isRight ) ? 0.1f : -0.1f , 2.28f , -0.1f );

        OneShot oneshot = particle.GetComponent<OneShot>();
        if( oneshot != null ) {
            oneshot.SetOneShot( time );
        }
    }

    public class Parameter
    {
        public TreeManager target;
    }
}
