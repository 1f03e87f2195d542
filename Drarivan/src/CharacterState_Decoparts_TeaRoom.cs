/*
 * Drives a character through a tea room decoration in one of two modes picked by the routine
 * parameter. SIT glides onto a seat, sits for a random 10–20 seconds and walks back. ENTERING
 * walks in through the door, sits at the tea point for a random stay and walks back out to the
 * entry point. DecopartsRoutine caches the room, its parameter and the entry point in fields, and
 * OnFinished and OnDecopartsMoving use them to finish or reset the room. Door moves are bracketed
 * by RequestLockAnimation(true) and (false), and the light and smog are on only while the
 * character is inside.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TeaRoom : CharacterState_DecopartsBase
{
    /// <summary>
    /// Both fields stay null until DecopartsRoutine has run, which is why OnFinished and
    /// OnDecopartsMoving check them before touching the room.
    /// </summary>
    private TeaRoom m_Decoparts = null;
    private TeaRoom.RoutineParam m_Param = null;
    /// <summary>
    /// Cached entry point: the spot the character is put back to when the room is moved, and the
    /// final target when it leaves.
    /// </summary>
    private Vector3 m_EntryPos = Vector3.zero;

    public CharacterState_Decoparts_TeaRoom(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_TeaRoom)
    {

    }

    /// <summary>
    /// The base cleanup runs and the shadow is restored first; Finish with the parameter's useMask
    /// is called only when a routine has stored both the room and its parameter.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();
        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useMask);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // Puts the character back at the entry point and returns the room to its resting state
        // (unit scale, zero rotation, door reset, window closed) before the base moving routine
        // runs.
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
        // The parameter is read without a null check, so a TeaRoom.RoutineParam is required; an
        // action type other than SIT or ENTERING falls through and the routine ends at once.
        m_Decoparts = decoparts as TeaRoom;
        m_Param = param_ as TeaRoom.RoutineParam;
        m_EntryPos = m_Param.entryPoint;
        switch (m_Param.actionType)
        {
        case TeaRoom.ActionType.SIT:
            RunAsyncAndBlockedResume(_SitMode(), null, null);
            yield return null;
            break;
        case TeaRoom.ActionType.ENTERING:
            RunAsyncAndBlockedResume(_StayMode(), null, null);
            yield return null;
            break;
        }
    }

    /// <summary>
    /// Entering puts the character at the back and leaving at the front; the left/right side flips
    /// when the object manager has turned, so the two layouts mirror each other.
    /// </summary>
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

    IEnumerator _SitMode()
    {
        var param = m_Param.sittingParams;
        Vector3 fromPosition = m_Param.entryPoint;
        Vector3 toPosition = param.sitPoint;
        // Faces Left when the seat has the larger x and Right otherwise; e.g. entry x 1 and seat x
        // 3 give Left.
        Character.DIRECTION sitDirection =
            (fromPosition.x < toPosition.x
             ? Character.DIRECTION.Left : Character.DIRECTION.Right);

        character.Direction = sitDirection;
        animeManager.Play(CharaAnime.Sitdown);

        float t = 0.0f;
        float time = 0.5f;

        // Glides onto the seat over 0.5 s. Vector3.Lerp clamps t/time at 1, so with 0.2 s frames
        // the steps are 0.4, 0.8 and 1.0 of the way, and the SetPosition after the loop snaps
        // exactly onto the seat.
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(fromPosition, toPosition, t / time));
            yield return null;
        }

        animeManager.PlayLoop(CharaAnime.Sit);
        SetPosition(toPosition);

        WaitForSecondWithRequestingAbort(Random.Range(10.0f, 20.0f));

        yield return null;

        // Turns back toward the entry before standing, then glides off the seat in 0.25 s, twice
        // as fast as sitting down.
        SetLookDirectionLR(fromPosition, false);
        animeManager.Play(CharaAnime.Situp);

        t = 0.0f;
        time = 0.25f;
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(toPosition, fromPosition, t / time));
            yield return null;
        }

        SetPosition(fromPosition);

        GotoWalkLinerNoNormalize(fromPosition, null);
        yield return null;
    }

    IEnumerator _StayMode()
    {
        var param = m_Param.enteringParams;
        Vector3 thresholdPosition = param.thresholdPoint;
        Vector3 stayPosition = param.stayPoint;
        Vector3 teaPosition = param.teaPoint;
        // The point 80% of the way from the stay point to the tea point; stay (0,0,0) and tea
        // (1,0,0) give (0.8,0,0). The character walks there before sliding into the seat.
        Vector3 middlePosition = Vector3.Lerp(stayPosition, teaPosition, 0.8f);

        UpdateCharacterDivision(true);

        animeManager.Play(CharaAnime.Wait);

        yield return new WaitForSeconds(0.5f);

        // Waits for any running room animation to end under the lock before the door opens.
        m_Decoparts.RequestLockAnimation(true);
        while (m_Decoparts.IsAnimating())
        {
            yield return null;
        }
        RunAsyncAndBlockedResume(m_Decoparts.OpenDoor(), null, null);
        yield return null;
        GotoRunningLinerNoNormalize(thresholdPosition, false, 1.0f, false);
        yield return null;
        GotoRunningLinerNoNormalize(stayPosition, false, 1.0f, false);
        yield return null;
        RunAsyncAndBlockedResume(m_Decoparts.CloseDoor(), null, null);
        yield return null;
        m_Decoparts.RequestLockAnimation(false);

        // playing is true only from the door closing behind the character until it has walked back
        // to the stay point.
        playing = true;

        m_Decoparts.SetLight(true);
        m_Decoparts.SetSmog(true);
        character.Direction = (stayPosition.x < teaPosition.x
                               ? Character.DIRECTION.Right : Character.DIRECTION.Left);

        GotoWalkLinerNoNormalize(middlePosition, null);
        yield return null;
        SetDirection(true);

        animeManager.Play(CharaAnime.Sitdown);

        float t = 0.0f;
        // Sitting down and standing up both take param.sitTime; a value of zero skips the glide
        // loops.
        float time = param.sitTime;

        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(middlePosition, teaPosition, t / time));
            yield return null;
        }

        animeManager.PlayLoop(CharaAnime.Sit);

        WaitForSecondWithRequestingAbort(Random.Range(param.minStaySec, param.maxStaySec));

        yield return null;

        animeManager.Play(CharaAnime.Situp);

        t = 0.0f;
        time = param.sitTime;

        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(teaPosition, middlePosition, t / time));
            yield return null;
        }

        SetPosition(middlePosition);

        m_Decoparts.RequestLockAnimation(true);
        // Leaves only when the room is idle and CanExitRoom allows it, under the same lock as on
        // entry.
        while (m_Decoparts.IsAnimating()
               || m_Decoparts.CanExitRoom() == false)
        {
            yield return null;
        }


        // Faces the opposite way from the walk in, toward the stay point.
        character.Direction = (stayPosition.x < teaPosition.x
                               ? Character.DIRECTION.Left : Character.DIRECTION.Right);

        GotoWalkLinerNoNormalize(stayPosition, null);
        yield return null;
        playing = false;

        m_Decoparts.SetLight(false);
        m_Decoparts.SetSmog(false);
        RunAsyncAndBlockedResume(m_Decoparts.OpenDoor(), null, null);
        yield return null;
        GotoRunningLinerNoNormalize(thresholdPosition, false, 1.0f, false);
        yield return null;
        GotoRunningLinerNoNormalize(m_EntryPos, false, 1.0f, false);
        yield return null;
        // The position is normalized only after reaching the entry point; then the door closes and
        // the lock is released.
        SetNormalizePosition();
        RunAsyncAndBlockedResume(m_Decoparts.CloseDoor(), null, null);
        yield return null;
        m_Decoparts.RequestLockAnimation(false);

        // The int overload of Random.Range excludes 4, so r is 0–3: cases 0–2 each play a reaction
        // and 3 plays none.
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
    }
}
