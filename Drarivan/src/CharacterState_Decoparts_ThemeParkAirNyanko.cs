/*
 * Takes a character through a theme park attraction decoration. It runs along the door path,
 * enters through the door, then sits and hops inside while the attraction animates for
 * param.viewSec seconds. It then walks the same path back out to the entry point. DecopartsRoutine
 * caches the attraction, its parameter and the entry point for OnFinished and OnDecopartsMoving,
 * which finish or reset the attraction. Only the WINDOW action type starts a routine; any other
 * ends it at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_ThemeParkAirNyanko : CharacterState_DecopartsBase
{
    private ThemeParkAirNyanko m_Decoparts = null;
    private ThemeParkAirNyanko.RoutineParam m_Param = null;
    private Vector3 m_EntryPos = Vector3.zero;

    public CharacterState_Decoparts_ThemeParkAirNyanko(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ThemeParkAirNyanko)
    {

    }

    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useMask);
        }
    }

    /// <summary>
    /// Puts the character back at the cached entry point and resets the attraction's scale,
    /// rotation, door and window before the base routine runs.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        SetPosition(m_EntryPos);
        if (m_Decoparts != null)
        {
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_Decoparts.ResetDoor();
            m_Decoparts.CloseWindow();
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = decoparts as ThemeParkAirNyanko;
        m_Param = param_ as ThemeParkAirNyanko.RoutineParam;
        m_EntryPos = m_Param.entryPoint;
        switch (m_Param.actionType)
        {
            case ThemeParkAirNyanko.ActionType.WINDOW:
                RunAsyncAndBlockedResume(_WindowMode(), null, null);
                yield return null;
                break;
        }
    }

    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        else
        {
            character.SetFront();
            if (objManager.HasTurned)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }

    IEnumerator _WindowMode()
    {
        var param = m_Param.enteringAndWindowParams;
        List<Vector3> toDoorPositions = param.toDoorPoints;
        List<Vector3> thresholdPosition = param.thresholdPoints;
        Vector3 stayPosition = param.stayPoint;

        // 入口の前の位置までノルマ移動
        GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1.0f, false);
        yield return null;

        UpdateCharacterDivision(true);

        animeManager.Play(CharaAnime.Wait);

        yield return new WaitForSeconds(0.5f);

        // Takes the animation lock and waits for the attraction to go idle before opening the
        // door.
        m_Decoparts.RequestLockAnimation(true);
        while (m_Decoparts.IsAnimating())
        {
            yield return null;
        }
        m_Decoparts.OpenDoor();

        // ドアの手前から置き
        for (int i = 0; i < thresholdPosition.Count; i++)
        {
            GotoRunningLinerNoNormalize(thresholdPosition[i], false, 1.0f, false);
            yield return null;
        }
        yield return null;
        GotoRunningLinerNoNormalize(stayPosition, false, 1.0f, false);
        yield return null;
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);

        playing = true;

        m_Decoparts.SetLight(true);
        m_Decoparts.SetSmog(true);

        animeManager.Play(CharaAnime.Sit);
        // 窓から見える外の景色前に移動
        Vector3 sitDownPosition = character.transform.localPosition;
        // Moves the sitting spot 0.1 along z from where the character stopped; e.g. z 2.0 becomes
        // 2.1.
        sitDownPosition.z += 0.1f;
        SetPosition(sitDownPosition);
        UpdateCharacterDivision(false);
        // viewSec is a countdown that loses each frame's deltaTime during the animation wait, the
        // waitSec wait and the closing frame. It is checked only at the top of the loop, so a
        // started cycle always runs to its end. E.g. viewSec 5 with 3 s cycles runs two cycles,
        // and a negative viewSec runs none.
        float t = param.viewSec;
        while (t >= 0.0f)
        {
            // Each cycle starts the attraction animation and an async jump in place, waits until
            // the animation ends, then waits waitSec more.
            m_Decoparts.PlayDecoAnimation();
            PlayJumpMotionAsync(sitDownPosition, DEFAULT_JUMP_SPEED, 1.0f);
            yield return null;

            // デコパーツアニメーション再生中は待機
            float waitTime = 0.0f;
            while (m_Decoparts.IsAnimating())
            {
                PlayAnimeAsync(CharaAnime.Wait);
                t -= Time.deltaTime;
                yield return null;
            }
            // デコパーツアニメーション後の待機時間を待つ
            while (waitTime < param.waitSec)
            {
                PlayAnimeAsync(CharaAnime.Wait);
                waitTime += Time.deltaTime;
                t -= Time.deltaTime;
                yield return null;
            }

            t -= Time.deltaTime;
            yield return null;
        }

        m_Decoparts.RequestLockAnimation(true);
        // Leaves only when the attraction is idle and CanExitRoom allows it.
        while (m_Decoparts.IsAnimating()
               || m_Decoparts.CanExitRoom() == false)
        {
            yield return null;
        }

        playing = false;

        m_Decoparts.SetLight(false);
        m_Decoparts.SetSmog(false);
        m_Decoparts.OpenDoor();
        // List.Reverse works in place, so the threshold points and then the door path are walked
        // in the opposite order.
        thresholdPosition.Reverse();
        for (int i = 0; i < thresholdPosition.Count; i++)
        {
            GotoRunningLinerNoNormalize(thresholdPosition[i], false, 1.0f, false);
            yield return null;
        }
        toDoorPositions.Reverse();
        GotoRunningLinerNoNormalize(toDoorPositions.ToArray(), false, 1.0f, false);
        yield return null;
        GotoRunningLinerNoNormalize(m_EntryPos, false, 1.0f, false);
        yield return null;
        // The position is normalized only after reaching the entry point; then the door closes and
        // the lock is released.
        SetNormalizePosition();
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);

        // r is 0–3: cases 0–2 each play a reaction and 3 plays none.
        int r = Random.Range(0, 4);
        switch (r)
        {
        case 0:
            PlayAnimeAsync(CharaAnime.Glad);
            yield return null;
            break;
        case 1:
            PlayAnimeAsync(CharaAnime.FarmCare);
            yield return null;
            break;
        case 2:
            PlayAnimeAsync(CharaAnime.Tumble);
            yield return null;
            PlayAnimeAsync(CharaAnime.Surprise);
            yield return null;
            break;
        }
        yield return null;
    }
}
