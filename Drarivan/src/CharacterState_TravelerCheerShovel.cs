/*
 * Sends a visiting traveler to the shovel processing facility at grid (9, 29) to raise the first
 * waiting item's time coefficient to 2 and cheer while it is processed. The routine leaves early
 * if the wait list is empty or the first item already has a coefficient of 2 or more. The boost,
 * particle, cheer and care request all happen only if, once the traveler reaches its spot, the
 * first item is still real and still below 2. On every branch that gets past the early checks, it
 * ends by running back to grid (9, 29). m_factory is set here and read by CheerAction on each
 * round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_TravelerCheerShovel : CharacterStateBase
{
    private readonly Vector3 POS_OFFSET = new Vector3(0, 0, 30);
    private ProcessingFacilityManager m_factory = null;

    public CharacterState_TravelerCheerShovel(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.TravelerCheerShovel, CharacterStateType.Work)
    {
        RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
        DefaultTapReaction = TapReactionContext.CreateImmediate(() => { });
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        Parameter p = (Parameter)param;
        TravelerCharaModel traveler = (TravelerCharaModel)character.SubParam.GetParam();

        ObjectManager target = p.shovelFactory;
        m_factory = target.GetComponent<ProcessingFacilityManager>();
        List<FacilityWaitItem> createList = m_factory.GetWaitItemList();
        Vector3 targetPos = MapController.I.GetPositionByCoord(10, 29);

        // Checked before moving, so a facility with nothing waiting costs no walk.
        if (createList == null || createList.Count <= 0) yield break;

        GotoRunning(new Vector2Int(9, 29), true);
        yield return null;

        if (createList == null || createList.Count <= 0)
        { yield break; }
        else if (createList[0].item != ItemList.NONE && createList[0].timeCoefficient >= 2)
        { yield break; }
        else
        {
            // The spot is the world position of grid (9, 29) moved 30 along z, not the position
            // where the run ended.
            GotoRunningLiner(MapController.I.GetPositionByCoord(9, 29) + POS_OFFSET, true, false);
            yield return null;

            // Rechecked after the move. An entry whose item is NONE skips the whole boost and
            // cheer and falls through to the run back.
            if (createList != null && createList.Count > 0 && createList[0].item != ItemList.NONE && createList[0].timeCoefficient < 2)
            {
                createList[0].timeCoefficient = 2;
                m_factory.UpdateWaitTimeList();

                var particle = m_factory.CreateParticle("FlashParticle");
                particle.transform.localPosition = new Vector3(-1.10f, 2.69f, -5);

                character.SetRight();
                character.SetFront();

                RunAsyncAndBlockedResume(CheerAction());
                yield return null;

                if (traveler != null)
                {
                    WebRequest.sInstance.ReqTravelerCare(traveler.id, Drarivan.Models.UserTravelerActionTypeModel.CHEER_SHOVEL, (x) => { }, () => { });
                }
                // Particles are released only after the care request is issued, and both happen
                // only inside this branch.
                m_factory.ReleaseAllParticle();
            }
        }
        GotoRunning(new Vector2Int(9, 29), true);
        yield return null;
    }

    IEnumerator CheerAction()
    {
        WaitForSeconds sigWait = new WaitForSeconds(1);

        // Runs up to 20 rounds and stops once the facility's wait list is empty. Range(0, 4) picks
        // one of four reactions.
        for (int i = 0; i < 20; ++i)
        {
            List<FacilityWaitItem> createList = m_factory.GetWaitItemList();
            if (createList == null || createList.Count <= 0) break;

            int act = Random.Range(0, 4);
            switch (act)
            {
                case 0:
                    PlayAnimeAsync(CharaAnime.Glad, 2);
                    yield return null;
                    continue;
                case 1:
                    PlayAnimeAsync(CharaAnime.Sing, 2);
                    yield return null;
                    continue;
                case 2:
                    PlayAnimeAsync(CharaAnime.SigPoseReserve);
                    yield return null;
                    PlayLoop(CharaAnime.SigPose);
                    yield return sigWait;
                    PlayAnimeAsync(CharaAnime.SigPoseReserve);
                    yield return null;
                    continue;
                case 3:
                    PlayAnimeAsync(CharaAnime.GachaMukHandclap, 2);
                    yield return null;
                    continue;
            }
        }
    }

    public class Parameter
    {
        public ObjectManager shovelFactory;
    }
}
