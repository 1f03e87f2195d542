/*
 * Sends a visiting traveler from grid (0, 11) along a fixed two-point route to the boat, cheers
 * there while a boat repair is in progress, and then runs back the same way.
 * FisheryManager.RegistTraveler acts as a shared flag: a traveler arriving while it is set ends at
 * once, and the routine clears the flag after the cheer step. The cheer happens only when the
 * passed timeScale is above the repair scale already in effect. The care request is sent
 * afterwards whenever a traveler model exists, whether or not the cheer ran.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_TravelerCheerBoat : CharacterStateBase
{
    private readonly Vector3 ROUTE_POS = new Vector3( -43.07f, 11.55f, 0 );
    private readonly Vector3 TARGET_POS = new Vector3( -52.50f, 17.15f, 0 );

    public CharacterState_TravelerCheerBoat( Character chara, CharacterAnimeManager anime, object param, bool resume )
                : base( chara, anime, CharacterState.TravelerCheerBoat, CharacterStateType.Work )
    {
        RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
        DefaultTapReaction = TapReactionContext.CreateImmediate( () => { } );
    }

    public override IEnumerator Routine( object param, bool resumed )
    {
        Parameter p = (Parameter)param;
        TravelerCharaModel traveler = (TravelerCharaModel)character.SubParam.GetParam();
        Vector3 targetPos = MapController.I.GetPositionByCoord( 0, 11 );
        // The flag is tested before any movement, so a traveler turned away here never leaves its
        // spot.
        if( FisheryManager.sInstance.RegistTraveler ) yield break;
        FisheryManager.sInstance.RegistTraveler = true;

        GotoRunning( new Vector2Int( 0, 11 ), true);
        yield return null;

        GotoRunningLiner( ROUTE_POS, false, true );
        yield return null;

        GotoRunningLiner( TARGET_POS, false, true );
        yield return null;

        // Example: with a current scale of 1 and a p.timeScale of 2, the scale rises to 2 and the
        // cheer starts. An equal or lower value skips straight to clearing the flag.
        if( FisheryManager.sInstance.RepairTimeScale < p.timeScale && FisheryManager.IsUsingBoatRepairing() ) {
            FisheryManager.sInstance.UpdateRepairTime( p.timeScale );
            // The particle is parented to the character, so it follows the character during the
            // cheer and is destroyed right after it.
            var particle = character.CreateGameObject( ResUtils.LoadResource( "FlashParticle" ) );
            particle.transform.parent = character.transform;
            particle.transform.localPosition = new Vector3( -4.44f, 3.55f, -5 );
            character.SetLeft();character.SetBack();
            RunAsyncAndBlockedResume( CheerAction() );
            yield return null;
            character.DestroyGameObject( particle );
            particle = null;
        }
        FisheryManager.sInstance.RegistTraveler = false;
        if( traveler != null ) {
            WebRequest.sInstance.ReqTravelerCare( traveler.id, Drarivan.Models.UserTravelerActionTypeModel.CHEER_BOAT , (x) => { }, () => { });
        }

        GotoRunningLiner( ROUTE_POS, false, true );
        yield return null;

        GotoRunning( new Vector2Int( 0, 11 ), true);
        yield return null;
    }

    IEnumerator CheerAction()
    {
        WaitForSeconds sigWait = new WaitForSeconds( 1 );

        // Runs at most 20 rounds and stops early as soon as no boat repair is running. Integer
        // Range(0, 3) picks among the three cases, and only case 1 holds for a full second.
        for( int i = 0 ; i < 20 ; ++ i ) {
            if( !FisheryManager.IsUsingBoatRepairing() ) break;
            int act = Random.Range(0, 3);
            character.SetBack();
            switch( act ) {
                case 0:
                    PlayAnimeAsync( CharaAnime.GladMute2, 2 );
                    yield return null;
                    continue;
                case 1:
                    PlayLoop( CharaAnime.Wait );
                    yield return sigWait;
                    continue;
                case 2:
                    PlayAnimeAsync( CharaAnime.Turn, 2 );
                    yield return null;
                    continue;
            }
        }
    }

    public class Parameter
    {
        public float timeScale;
    }
}
