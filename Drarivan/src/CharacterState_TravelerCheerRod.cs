/*
 * Sends a visiting traveler from grid (0, 11) through a fixed route point to a spot by the fishing
 * rods. If a rod is under repair and no repair scale is set yet, it cheers there, then runs back
 * the same way. The rod repair scale is set to 0.5 before the cheer starts, so a later traveler
 * finds IsRepairRodScale true and only walks the route. The care request is sent only when the
 * cheer actually ran, and the flash particle is parented to the character only for the cheer's
 * duration.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_TravelerCheerRod : CharacterStateBase
{
    private readonly Vector3 ROUTE_POS = new Vector3( -43.07f, 11.55f, 0 );
    private readonly Vector3 TARGET_POS = new Vector3( -48.25f, 14.30f, 0 );

    public CharacterState_TravelerCheerRod( Character chara, CharacterAnimeManager anime, object param, bool resume )
                : base( chara, anime, CharacterState.TravelerCheerRod, CharacterStateType.Work )
    {
        RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
        DefaultTapReaction = TapReactionContext.CreateImmediate( () => { } );
    }

    public override IEnumerator Routine( object param, bool resumed )
    {
        Parameter p = (Parameter)param;
        TravelerCharaModel traveler = (TravelerCharaModel)character.SubParam.GetParam();

        ObjectManager target = p.factory;
        Vector3 targetPos = MapController.I.GetPositionByCoord( 0, 11 );

        GotoRunning( new Vector2Int( 0, 11 ), true);
        yield return null;

        GotoRunningLiner( ROUTE_POS, false, true );
        yield return null;

        GotoRunningLiner( TARGET_POS, false, true );
        yield return null;

        if( !FishingController.IsRepairRodScale() && FishingController.IsRepairingRodExist()) {
            // Set before the cheer begins, so the scale stays at 0.5 even if the cheer stops
            // early.
            FishingController.SetRepairRodScale( 0.5f );
            var particle = character.CreateGameObject( ResUtils.LoadResource( "FlashParticle" ) );
            particle.transform.parent = character.transform;
            particle.transform.localPosition = new Vector3( 2.24f, 2.42f, -5 );
            character.SetRight();character.SetFront();
            RunAsyncAndBlockedResume( CheerAction() );
            yield return null;
            character.DestroyGameObject( particle );
            particle = null;
            if( traveler != null ) {
                WebRequest.sInstance.ReqTravelerCare( traveler.id, Drarivan.Models.UserTravelerActionTypeModel.CHEER_ROD , (x) => { }, () => { });
            }
        }
        GotoRunningLiner( ROUTE_POS, false, true );
        yield return null;

        GotoRunning( new Vector2Int( 0, 11 ), true);
        yield return null;
    }

    IEnumerator CheerAction()
    {
        WaitForSeconds sigWait = new WaitForSeconds( 1 );

        // Runs at most 20 rounds and ends early once no rod is being repaired. Integer Range(0, 4)
        // gives the four cases 0 to 3.
        for( int i = 0 ; i < 20 ; ++ i ) {
            if( !FishingController.IsRepairingRodExist() ) break;
            int act = Random.Range(0, 4);
            switch( act ) {
                case 0:
                    PlayAnimeAsync( CharaAnime.Glad, 2 );
                    yield return null;
                    continue;
                case 1:
                    PlayAnimeAsync( CharaAnime.Sing, 2 );
                    yield return null;
                    continue;
                case 2:
                    // Case 2 plays SigPoseReserve, holds the looping SigPose for one second
                    // through the cached WaitForSeconds, then plays SigPoseReserve again.
                    PlayAnimeAsync( CharaAnime.SigPoseReserve );
                    yield return null;
                    PlayLoop( CharaAnime.SigPose );
                    yield return sigWait;
                    PlayAnimeAsync( CharaAnime.SigPoseReserve );
                    yield return null;
                    continue;
                case 3:
                    PlayAnimeAsync( CharaAnime.GachaMukHandclap, 2 );
                    yield return null;
                    continue;
            }
        }
    }

    public class Parameter
    {
        public ObjectManager factory;
    }
}
