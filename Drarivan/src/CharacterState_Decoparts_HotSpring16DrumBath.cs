/*
 * Runs one drum bath user through the route, which is turned from decoration-local to world
 * points. An IN character splashes, hops 0.6 units above the last route point, sinks back into it
 * and turns the steam on. Any other type crouches facing back with the smoke on and now and then
 * plays a smoked reaction. After 10 to 20 seconds, or an abort, the character turns its effect
 * off. A bather first jumps back to the point before the spot. Both then walk the route in reverse
 * to the entry point. OnFinished hands the use flag, the character and its index back to the
 * decoration.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Drum bath: the IN character jumps into the drum and soaks in the steam, an OUT character
/// crouches by the firebox and stokes the fire.
/// </summary>
public class CharacterState_Decoparts_HotSpring16DrumBath : CharacterState_DecopartsBase
{
    HotSpring16DrumBath m_Decoparts;
    HotSpring16DrumBath.RoutineParam m_Param;

    public CharacterState_Decoparts_HotSpring16DrumBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HotSpring16DrumBath)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useFlag, character, m_Param.index);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (HotSpring16DrumBath)decoparts;
        m_Param = (HotSpring16DrumBath.RoutineParam)param_;
        Vector3[] path = TransformPoint(m_Param.param.path);
        bool bath = m_Param.actionType == HotSpring16DrumBath.ActionType.IN;

        GotoWalkLinerNoNormalize(m_Param.entryPoint);
        yield return null;
        // The last route point is the spot itself: the inside of the drum, or the firebox.
        GotoWalkLinerNoNormalize(path);
        yield return null;

        playing = true;
        // The character now stands on the last route point, which is the spot.
        Vector3 spot = GetPosition();
        if (bath)
        {
            // 釜に飛び込む
            m_Decoparts.StartSplashParticle();
            // The jump peaks 0.6 units above the spot, and the sit-down move lowers it back in 0.3
            // seconds.
            PlayJumpMotionAsync(spot + new Vector3(0f, 0.6f, 0f));
            yield return null;
            HideShadow();
            PlayAnimeAndMoveAsync(CharaAnime.Sitdown, spot, 0.3f);
            yield return null;
            m_Decoparts.SetSteamParticle(true);
            character.SetFront();
            PlayLoop(CharaAnime.Sit);
        }
        else
        {
            // 火の番をする
            character.SetBack();
            SetDirection();
            m_Decoparts.SetSmokeParticle(true);
            PlayLoop(CharaAnime.Crouch);
        }

        float time = Random.Range(10f, 20f);
        while (time > 0f && !RequestingAbort())
        {
            time -= Time.deltaTime;
            // A 1 in 300 chance per frame, so at 60 frames per second about once every 5 seconds.
            if (!bath && Random.Range(0, 300) == 0)
            {
                PlayAnimeAsync(CharaAnime.Smoked);
                yield return null;
                PlayLoop(CharaAnime.Crouch);
            }
            yield return null;
        }

        if (bath)
        {
            PlaySitupAnimeAsync();
            yield return null;
            // The steam only stays up while somebody else is still soaking.
            m_Decoparts.SetSteamParticle(false);
            // Lands on the point before the spot, or on the entry point when the route has a
            // single point.
            PlayJumpMotionAsync(path.Length > 1 ? path[path.Length - 2] : m_Param.entryPoint);
            yield return null;
            RestoreShadow();
            PlayAnimeAsync(CharaAnime.FarmCare);
            yield return null;
        }
        else
        {
            m_Decoparts.SetSmokeParticle(false);
        }
        playing = false;

        // Reverses the array in place, so the walk back runs from the spot toward the start of the
        // route.
        System.Array.Reverse(path);
        GotoRunningOrWalkNoNormalizeIfAbort(path);
        yield return null;
        GotoRunningOrWalkNoNormalizeIfAbort(m_Param.entryPoint);
        yield return null;
        SetNormalizePosition();
    }
}
