/*
 * Runs one stirrer at the hot water tub. The character walks to the entry point and along the
 * route, then turns front or back by its type. It reports itself ready by index and waits until
 * the decoration reaches PLAY or END. While PLAY lasts it loops the stirring animation for its
 * side and makes a ripple once per animation length. It then cheers and walks the route back.
 * OnFinished passes the use flag, the character and its index to Finish.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Hot water stirring: everyone takes a board at the tub, and once all are ready they stir the
/// water together until the session ends.
/// </summary>
public class CharacterState_Decoparts_HotSpring16HotWater : CharacterState_DecopartsBase
{
    HotSpring16HotWater m_Decoparts;
    HotSpring16HotWater.RoutineParam m_Param;

    public CharacterState_Decoparts_HotSpring16HotWater(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HotSpring16HotWater)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useFlag, character, m_Param.index);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (HotSpring16HotWater)decoparts;
        m_Param = (HotSpring16HotWater.RoutineParam)param_;
        Vector3[] path = TransformPoint(m_Param.param.path);
        bool front = m_Param.actionType == HotSpring16HotWater.ActionType.FRONT;

        GotoWalkLinerNoNormalize(m_Param.entryPoint);
        yield return null;
        GotoWalkLinerNoNormalize(path);
        yield return null;

        // 板を持って並ぶ
        if (front) character.SetFront(); else character.SetBack();
        SetDirection(!front);
        PlayLoop(CharaAnime.Wait);
        // Only reported once the character stands in place.
        m_Decoparts.SetReady(m_Param.index);

        // END also ends the wait, so a session that has already ended skips the stirring.
        while (!RequestingAbort() && !m_Decoparts.IsState(HotSpring16HotWater.STATE.PLAY) && !m_Decoparts.IsState(HotSpring16HotWater.STATE.END))
        {
            yield return null;
        }

        // 湯もみ
        playing = true;
        CharaAnime anime = front ? CharaAnime.HotWaterItaFront : CharaAnime.HotWaterItaBack;
        // Starting at zero makes a ripple on the first frame; with a 1.2 second loop the next ones
        // follow about every 1.2 seconds.
        float interval = 0f;
        while (!RequestingAbort() && m_Decoparts.IsState(HotSpring16HotWater.STATE.PLAY))
        {
            PlayLoop(anime);
            interval -= Time.deltaTime;
            if (interval <= 0f)
            {
                interval = animeManager.GetAnimeLength(anime);
                m_Decoparts.CreateRipple(character.transform.position, m_Param.index);
            }
            yield return null;
        }
        playing = false;

        PlayAnimeAsync(CharaAnime.Glad);
        yield return null;

        // Reversed in place, so the route is walked back from the tub end.
        System.Array.Reverse(path);
        GotoRunningOrWalkNoNormalizeIfAbort(path);
        yield return null;
        GotoRunningOrWalkNoNormalizeIfAbort(m_Param.entryPoint);
        yield return null;
        SetNormalizePosition();
    }
}
