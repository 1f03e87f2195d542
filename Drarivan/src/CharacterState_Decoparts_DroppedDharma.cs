/*
 * Sends a character to a dropped dharma, has it strike with a hammer up to three times, and plays
 * a glad or an angry or heartbroken reaction before it walks back to the entry point. Success is
 * rolled once, after a two-second wait. That one result drives each strike callback, the repair
 * animation played by OnDecopartsMoving and OnFinished, and the reaction. playing is true from
 * arrival at the action point until the reaction ends, and OnDecopartsMoving clears it.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_DroppedDharma : CharacterState_DecopartsBase
{
    private DroppedDharma m_Deco;
    private DroppedDharma.RoutineParam m_Param;
    private DroppedDharma.DroppedDharmaType m_Type;
    private bool success;

    public CharacterState_Decoparts_DroppedDharma(Character chara, CharacterAnimeManager anime, object param,
        bool resume) :
        base(chara, anime, CharacterState.Decoparts_DroppedDharma)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (m_Deco != null && m_Param != null)
        {
            m_Deco.PlayRepairAnimation(success);
            m_Deco.Finish(m_Param.useMask);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        playing = false;

        if (m_Deco != null && m_Param != null)
        {
            m_Deco.PlayRepairAnimation(success);
        }

        return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        m_Deco = decoparts.GetComponent<DroppedDharma>();
        m_Param = (DroppedDharma.RoutineParam) _param;

        var basePosition = decoparts.transform.localPosition;
        var entryPoint = basePosition + m_Param.entryPoint;
        var actionPoint = basePosition + m_Param.actionPoint;

        m_Type = m_Param.type;

        character.SetFront();
        SetDirection(false);
        GotoWalkLinerNoNormalize(actionPoint);
        yield return null;

        playing = true;

        character.SetFront();
        SetDirection(true);
        animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return new WaitForSeconds(2f);

        // success stays false if the state ends before this roll, so the repair animation then
        // receives false; a succeedRate of 0 never succeeds.
        success = Random.value < m_Param.succeedRate;

        // i runs from 1 to 3, one hammer strike each. On failure, the first strike plays the
        // break-all animation and the loop stops after its pause.
        for (var i = 1; i < 4; i++)
        {
            if (RequestingAbort())
                break;

            // Copied into a local so each callback keeps its own strike number: a C# for loop
            // shares one i across iterations, so a callback run later would see the changed value.
            var index = i;

            CharacterAnimeManager.CALLBACK_INFO[] callbacks =
            {
                new CharacterAnimeManager.CALLBACK_INFO(0, () =>
                {
                    if (success)
                        m_Deco.PlayStrikeAnimation(index);
                    else
                        m_Deco.PlayBreakAllAnimation();
                })
            };

            PlayAnimeAsync(CharaAnime.StrikeWithHammer, callbacks);

            yield return null;

            PlayLoop(CharaAnime.Wait);

            var now = 0f;
            var limit = Random.Range(0f, 1f);

            while (now < limit)
            {
                now += Time.deltaTime;

                yield return null;
            }

            if (!success)
                break;

            if (Random.value < m_Param.restRate)
                PlayAnimeAsync(CharaAnime.FarmCare, false);

            yield return null;
        }

        if (success)
        {
            PlayAnimeAsync(CharaAnime.GladMute2, 3, false);
            yield return null;
        }
        else
        {
            PlayAngryOrHeartBrokenAnimeAsync();
            yield return null;
        }

        playing = false;

        GotoWalkLiner(entryPoint);
        yield return null;
    }
}
