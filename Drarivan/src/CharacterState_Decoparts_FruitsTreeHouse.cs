/*
 * Drives a character into a single-door tree house decopart, seats it for a random number of house
 * animation cycles, and walks it back out the same way it came. Waypoints are the house's local
 * position plus offsets from the routine parameter. That parameter also supplies the leg
 * durations, the stay animation length and the stay counts. Before each door opening the house
 * animation is locked, and the routine waits for the house to go idle. Moving the house puts the
 * character back at its start position and notifies the house through DecopartsMoved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// フルーツの木の家に入り、座って待機した後に退場する処理。
/// </summary>
public class CharacterState_Decoparts_FruitsTreeHouse : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_FruitsTreeHouse(
    Character chara,
    CharacterAnimeManager anime,
    object param,
    bool resume) :
    base(chara, anime, CharacterState.Decoparts_FruitsTreeHouse)
    {}


    /// <summary>
    /// パラメータの保管。
    /// </summary>
    object m_Param = null;
    /// <summary>
    /// 影のスプライト。
    /// </summary>
    exSprite m_Shadow = null;
    /// <summary>
    /// 開始時の位置。
    /// </summary>
    Vector3 defaultPosition = Vector3.zero;


    public override void OnFinished()
    {
        base.OnFinished();
        // Finish takes no usage flag here and runs whenever decoparts is set, even if the routine
        // never started.
        if (decoparts != null)
        {
            FruitsTreeHouse f = (FruitsTreeHouse)decoparts;
            f.Finish();
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        SetPosition(defaultPosition);

        if (decoparts != null)
        {
            // Scale and rotation go back to identity before the house is told through
            // DecopartsMoved that it moved.
            decoparts.transform.localScale    = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

            FruitsTreeHouse f = (FruitsTreeHouse)decoparts;
            f.DecopartsMoved();
        }

        RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
        yield return null;
    }

    /// <summary>
    /// Enters and leaves by the same door, retracing the entry path in reverse.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // The raw parameter is kept in m_Param before it is cast below.
        m_Param = param_;

        // Throws if the character has no child named "Shadow" with an exSprite.
        m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();

        // Both casts throw if the parameter or decoparts are of another type.
        FruitsTreeHouse.RoutineParam routineParam = (FruitsTreeHouse.RoutineParam)param_;
        FruitsTreeHouse decoHouse = (FruitsTreeHouse)decoparts;

        // Waypoints are offsets from the house's current local position, read once; only three are
        // needed because the same door is used both ways.
        Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
        Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;

        // Stored so the character can be put back here if the house is moved mid-routine.
        defaultPosition = GetPosition();


        //入室時の向きに設定。
        UpdateCharacterDivision(true);

        // The character holds a waiting pose for half a second, then the house animation is locked
        // and the routine waits until the house is idle before the door opens.
        PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(0.5f);

        //開閉アニメーションを止める。
        decoHouse.RequestLockAnimation(true);
        while (decoHouse.IsAnimating()) yield return null;

        //小屋の出入口を開ける。
        decoHouse.OpenDoor();

        animeManager.PlayLoop(CharaAnime.Run, false);
        {
            // Entry leg timed by the parameter's thresholdPointReachTime; progress is elapsed time
            // over the limit, and Vector3.Lerp clamps it on the last frame.
            for (float now = 0, limit = routineParam.thresholdPointReachTime; now < limit; )
            {
                now += Time.deltaTime;
                Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
                SetPosition(position);
                yield return null;
            }
        }
        yield return null;

        animeManager.PlayLoop(CharaAnime.Run, false);
        {
            for (float now = 0, limit = routineParam.stayPointReachTime; now < limit; )
            {
                now += Time.deltaTime;
                Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);
                // Inside the house, z is pinned 0.09 in front of the house so the character draws
                // within it.
                position.z = decoparts.transform.localPosition.z + 0.09f;
                SetPosition(position);
                yield return null;
            }
        }
        yield return null;

        //小屋の出入口を閉める。
        decoHouse.CloseDoor();

        // The lock is released once the door has closed behind the character.
        decoHouse.RequestLockAnimation(false);

        // playing stays true while the character is seated and is cleared when it stands.
        playing = true;

        //座った状態に切り替え。

        animeManager.Play(CharaAnime.Sit, null, false);

        // Sitting moves the character back in depth; the matching step on standing up undoes it.
        Vector3 sitDownPosition = character.transform.localPosition;
        sitDownPosition += Vector3.forward * 0.1f;

        SetPosition(sitDownPosition);

        // Once seated, the character turns to the front, with the side opposite to its entry side.
        UpdateCharacterDivision(false);

        // The first seated cycle uses the tap animation, and later cycles use the regular one.
        RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
        yield return null;

        // The integer Random.Range excludes maxStayCount, and an abort request ends the cycles
        // early.
        for (int stayCount = Random.Range(routineParam.minStayCount, routineParam.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)
        {
            // With minStayCount 1 and maxStayCount 3, the count is 1 or 2.
            RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
            yield return null;
        }

        // Leaving locks the house animation again and waits until the house is idle and
        // CanExitRoom is true before the character stands.
        decoHouse.RequestLockAnimation(true);
        
        //退場できる状態になるまで待つ。
        while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom()) yield return null;

        //座った状態から立った状態に変化させる。
        Vector3 sitUpPosition = character.transform.localPosition;
        sitUpPosition += Vector3.back * 0.1f;
        // Standing moves back 0.1 in z, cancelling the seated offset, and then the same door
        // reopens.
        SetPosition(sitUpPosition);
        playing = false;
        decoHouse.OpenDoor();

        //戻る移動。
        animeManager.PlayLoop(CharaAnime.Run, false);
        {
            // The way back retraces the stay leg in reverse, at the same fixed inside depth.
            for (float now = 0, limit = routineParam.stayPointReachTime; now < limit; )
            {
                now += Time.deltaTime;
                Vector3 position = Vector3.Lerp(stayPosition, thresholdPosition, now / limit);
                position.z = decoparts.transform.localPosition.z + 0.09f;
                SetPosition(position);
                yield return null;
            }
        }
        yield return null;

        //座標の補正。
        SetNormalizePosition();

        animeManager.PlayLoop(CharaAnime.Run, false);
        {
            // The last leg goes from the threshold back to the entry point, timed like the entry
            // leg.
            for (float now = 0, limit = routineParam.thresholdPointReachTime; now < limit; )
            {
                now += Time.deltaTime;
                Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
                // The way out is drawn in front of the threshold rather than at the house depth
                // used inside.
                position.z = thresholdPosition.z + -0.15f;
                SetPosition(position);
                yield return null;
            }
        }
        yield return null;

        // The door closes and the lock is released only after the character is back at the entry
        // point.
        decoHouse.CloseDoor();

        decoHouse.RequestLockAnimation(false);

        // Values 0 to 2 pick a reaction; 3 matches no case, so that run ends with none.
        switch (Random.Range(0, 4))
        {
            case 0: PlayAnimeAsync(CharaAnime.Glad, false); yield return null; break;
            case 1: PlayAnimeAsync(CharaAnime.FarmCare, false); yield return null; break;

            case 2: PlayAnimeAsync(CharaAnime.Tumble, false); yield return null; PlayAnimeAsync(CharaAnime.Surprise, false); yield return null; break;
        }
    }
    /// <summary>
    /// Starts the house tap animation, waits its length, then starts a one-second wait that can be
    /// cut short by an abort.
    /// </summary>
    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        FruitsTreeHouse decoHouse = (FruitsTreeHouse)decoparts;

        decoHouse.PlayTapAnimation();
        for (float now = 0, limit = animTime; now < limit; )
        {
            now += Time.deltaTime;
            yield return null;
        }

        WaitForSecondWithRequestingAbort(1.0f);
        yield return null;
    }
    /// <summary>
    /// Plays the house's regular animation, waits animTime of frame time, then pauses for a random
    /// 0.1 to 0.5 seconds.
    /// </summary>
    protected IEnumerator _StayAnimation(float animTime)
    {
        FruitsTreeHouse decoHouse = (FruitsTreeHouse)decoparts;

        decoHouse.PlayAnimation();
        for (float now = 0, limit = animTime; now < limit; )
        {
            now += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
    }
    /// <summary>
    /// Entering calls SetBack and leaving calls SetFront, and the side flips with
    /// objManager.HasTurned: true gives left on entry and right on exit, false the reverse.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.HasTurned) character.SetLeft();
            else                         character.SetRight();
        }
        else
        {
            character.SetFront();
            if (objManager.HasTurned) character.SetRight();
            else                         character.SetLeft();
        }
    }
}
