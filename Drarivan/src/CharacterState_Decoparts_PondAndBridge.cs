/*
 * Chooses one of three pond activities from the param's actionType, and every activity starts by
 * walking to middlePoint. Crossing the bridge follows the bridge route picked by index, converted
 * by the pond, and ends at actionPoint on the far side. Watching fish and sleeping walk to
 * actionPoint, face the pond and act for a random time. They then walk back through middlePoint to
 * entryPoint. The pond and param are kept in fields so that OnFinished can release the slot named
 * by useFlag.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 池と橋: 橋を渡る(途中で止まったり転んだり)、池の魚を眺める、池のそばで眠る
/// </summary>
public class CharacterState_Decoparts_PondAndBridge : CharacterState_DecopartsBase
{
    private PondAndBridge m_Pond;
    private PondAndBridge.RoutineParam m_Param;

    public CharacterState_Decoparts_PondAndBridge(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PondAndBridge)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (m_Pond != null && m_Param != null)
        {
            m_Pond.Finish(m_Param.useFlag);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Pond = (PondAndBridge)decoparts;
        m_Param = (PondAndBridge.RoutineParam)param_;

        KeepGotoNoNormalize(m_Param.middlePoint);
        yield return null;

        playing = true;
        if (m_Param.actionType == PondAndBridge.ActionType.WalkThroughBridge)
        {
            // 橋の経路を渡って向こう岸(actionPoint)まで行く
            Vector3[] route = (m_Param.index < m_Pond.m_BridgeRoute.Length) ? m_Pond.m_BridgeRoute[m_Param.index].getRoute() : null;
            if (route != null)
            {
                route = m_Pond.AdjustPosArray(m_Pond.TransformPoint(route), m_Param.index);
                for (int i = 0; i < route.Length; i++)
                {
                    GotoWalkLinerNoNormalize(route[i]);
                    yield return null;

                    // 真ん中で止まって池をのぞく
                    if (i == route.Length / 2 && Random.Range(0, 100) < m_Pond.StopCenterBridge)
                    {
                        character.SetFront();
                        PlayLoop(CharaAnime.Crouch);
                        WaitForSecondWithRequestingAbort(Random.Range(m_Param.minActionTime, m_Param.maxActionTime));
                        yield return null;
                    }
                    else if (Random.Range(0, 100) < m_Pond.Prob_tumble)
                    {
                        PlayAnimeAsync(CharaAnime.Tumble);
                        yield return null;
                    }
                }
            }
            GotoWalkLinerNoNormalize(m_Param.actionPoint);
            yield return null;
            playing = false;
            // A crossing ends on the far side and does not return to the entry point.
            yield break;
        }

        GotoWalkLinerNoNormalize(m_Param.actionPoint);
        yield return null;
        SetLookDirectionLR(decoparts.transform.localPosition);

        float actionTime = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
        if (m_Param.actionType == PondAndBridge.ActionType.WatchFishes)
        {
            character.SetBack();
            PlayLoop(CharaAnime.Crouch);
            // Now and then the fish make a ripple in front of the watching character.
            for (float t = 0f; t < actionTime && !RequestingAbort(); t += 2f)
            {
                if (m_Param.ripple != null && Random.Range(0, 2) == 0)
                {
                    GameObject ripple = GameObject.Instantiate(m_Param.ripple);
                    ripple.SetParent(decoparts.transform);
                    // The ripple is placed halfway between the action point and the pond's centre.
                    ripple.transform.position = Vector3.Lerp(m_Param.actionPoint, decoparts.transform.localPosition, 0.5f);
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
                }
                WaitForSecondWithRequestingAbort(2f);
                yield return null;
            }
        }
        else
        {
            SetDirection(Random.value < 0.5f);
            PlayAnimeAsync(CharaAnime.SleepBegin);
            yield return null;
            PlaySleepingAnimeWithRequestingAbort(actionTime);
            yield return null;
            PlayAnimeAsync(CharaAnime.SleepEnd);
            yield return null;
        }
        playing = false;

        GotoWalkLinerNoNormalize(m_Param.middlePoint);
        yield return null;
        GotoWalkLinerNoNormalize(m_Param.entryPoint);
        yield return null;
    }
}
