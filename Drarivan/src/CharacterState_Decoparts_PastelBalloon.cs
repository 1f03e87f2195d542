/*
 * Drives a character riding a parade deco part. It runs to the entry point and then to the action
 * point, turning left or right after each by whether the deco is turned, then sits while moving
 * into its seat for slot m_param.index. Each frame until the parade reaches FINISH, it copies the
 * seat position and takes direction and loop animation from that slot's ride car. DecopartsRoutine
 * sets m_deco and m_param, which OnFinished reads to call Finish with useFlag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_PastelBalloon : CharacterState_DecopartsBase
{
    private ParadeBase m_deco;
    private ParadeBase.RoutineParam m_param;

    private Vector3 m_entryPos;

    public CharacterState_Decoparts_PastelBalloon(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PastelBalloon)
    {
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    public override void OnFinished()
    {
        RestoreShadow();

        // m_param stays null until DecopartsRoutine has run, so a state finished before its
        // routine started skips Finish.
        if ((decoparts != null) && (m_param != null))
        {
            m_deco.Finish(m_param.useFlag);
        }

        base.OnFinished();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_deco = decoparts.GetComponent<ParadeBase>();
        m_param = (ParadeBase.RoutineParam)param_;

        Vector3 fromPosition = m_param.entryPoint;
        Vector3 toPosition = m_param.actionPoint;

        GotoRunningLinerNoNormalize(fromPosition);
        yield return null;

        // Facing is chosen after arriving: a turned deco gives Left, otherwise Right.
        if (m_deco.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        GotoRunningLinerNoNormalize(toPosition);
        yield return null;

        // Facing is set again after reaching the action point, by the same rule.
        if (m_deco.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        // UpdatePosition gives the current seat position for this slot, and the character plays
        // Sit2 while moving onto it.
        Vector3 pos = m_deco.UpdatePosition(character.gameObject, m_param.index);
        PlayAnimeAndMoveAsync(CharaAnime.Sit2, pos, -1f);
        yield return null;

        // The slot is only marked as sat in once the character has arrived on the seat.
        m_deco.SetSitDown(m_param.index, true, character);

        PlayLoop(CharaAnime.Sit2);
        yield return null;


        // On an abort request the deco is asked to finish and the loop breaks at once, without
        // waiting for FINISH.
        while (!m_deco.IsState(ParadeBase.State.FINISH))
        {
            if (RequestingAbort())
            {
                m_deco.ReqFinish();
                break;
            }

            // The position is re-read every frame so the character follows its moving seat.
            character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);

            // If the slot has no ride or no car, direction and loop animation stay as they were
            // last set.
            ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
            ParadeCarBase car = null;
            if (ride != null)
            {
                car = ride.car;
                if (car != null)
                {
                    character.Direction = car.GetNowDirection();
                    PlayLoop(car.GetCharaAnime());
                }
            }

            yield return null;
        }
    }

}
