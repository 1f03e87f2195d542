/*
 * Sends a visiting traveler to a processing facility to speed up the first waiting item by
 * cheering. The routine bails out if the facility's wait list is empty, checked both before and
 * after the run to grid (0, 11), or if the first item already has a time coefficient of 2 or more.
 * Otherwise it steps by TARGET_OFFSET, raises that coefficient to 2, has the facility recompute
 * wait times, and runs CheerAction with a flash particle created by the facility. It then releases
 * the particles, sends the care request and runs back. Routine must set m_factory before the
 * cheer, because CheerAction reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_TravelerCheerLure : CharacterStateBase
{
    private readonly Vector3 TARGET_OFFSET = new Vector3(-4, 2, 0);
    private ProcessingFacilityManager m_factory = null;

    public CharacterState_TravelerCheerLure(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.TravelerCheerLure, CharacterStateType.Work)
    {
        RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
        DefaultTapReaction = TapReactionContext.CreateImmediate(() => { });
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        Parameter p = (Parameter)param;
        TravelerCharaModel traveler = (TravelerCharaModel)character.SubParam.GetParam();

        ObjectManager target = p.factory;
        m_factory = target.GetComponent<ProcessingFacilityManager>();
        List<FacilityWaitItem> createList = m_factory.GetWaitItemList();
        Vector3 targetPos = MapController.I.GetPositionByCoord(0, 11);

        if (createList == null || createList.Count <= 0) yield break;

        GotoRunning(new Vector2Int(0, 11), true);
        yield return null;

        if (createList == null || createList.Count <= 0) yield break;
        // An entry whose item is NONE passes this check, so the traveler still walks over and
        // cheers, but the coefficient below is left unchanged.
        if (createList[0].item != ItemList.NONE && createList[0].timeCoefficient >= 2) yield break;

        // The offset is added to wherever the run ended, not to a fixed map point.
        GotoRunningLiner(GetPosition() + TARGET_OFFSET, false, true);
        yield return null;
        if (createList != null && createList.Count > 0 && createList[0] != null && createList[0].item != ItemList.NONE && createList[0].timeCoefficient < 2)
        {
            createList[0].timeCoefficient = 2;
        }

        // Runs even when the coefficient was not changed.
        m_factory.UpdateWaitTimeList();

        var particle = m_factory.CreateParticle("FlashParticle");
        particle.transform.localPosition = new Vector3(-2.39f, 3.28f, -5);

        character.SetLeft();
        character.SetBack();

        RunAsyncAndBlockedResume(CheerAction());
        yield return null;

        m_factory.ReleaseAllParticle();

        if (traveler != null)
        {
            WebRequest.sInstance.ReqTravelerCare(traveler.id, Drarivan.Models.UserTravelerActionTypeModel.CHEER_LURE, (x) => { }, () => { });
        }
        GotoRunning(new Vector2Int(0, 11), true);
        yield return null;
    }

    IEnumerator CheerAction()
    {
        WaitForSeconds wait = new WaitForSeconds(1);

        // The list is fetched again each round, so the cheer ends as soon as the facility has
        // nothing waiting, or after 20 rounds.
        for (int i = 0; i < 20; ++i)
        {
            List<FacilityWaitItem> createList = m_factory.GetWaitItemList();
            if (createList == null || createList.Count <= 0) break;

            int act = Random.Range(0, 3);
            character.SetBack();
            switch (act)
            {
                case 0:
                    PlayAnimeAsync(CharaAnime.GladMute2, 2);
                    yield return null;
                    continue;
                case 1:
                    PlayLoop(CharaAnime.Wait);
                    yield return wait;
                    continue;
                case 2:
                    PlayAnimeAsync(CharaAnime.Turn, 2);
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
