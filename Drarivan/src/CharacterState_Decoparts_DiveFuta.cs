/*
 * Plays a character's turn on the hay futon: it jumps from the entry point into the futon, sits
 * for a random time, rises, jumps back out to the entry point, reacts and walks to the exit. The
 * stage positions are offsets in the RoutineParam added to the decoparts' localPosition. They are
 * computed once at routine start into fields that _JumpTo and _JumpFrom read. The lid opens before
 * the jump in and closes after the jump out. Finish with useMask releases the device at the end of
 * the routine, or when the decoparts start moving. OnFinished walks the character back to where it
 * stood when the routine began.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 干し草布団で遊んでいるキャラクター
/// </summary>
public class CharacterState_Decoparts_DiveFuta : CharacterState_DecopartsBase
{
    private DiveFuta goemon = null;

    private DiveFuta.RoutineParam routineParam = null;
    /// <summary>
    /// Position at routine start; OnFinished walks back to it.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;
    private Vector3 entryPosition;
    private Vector3 jumpPosition;
    private Vector3 sitPosition;
    private Vector3 playPosition;
    private Vector3 exitPosition;

    public CharacterState_Decoparts_DiveFuta(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_DiveFuta)
    {
    }

    public override void OnFinished()
    {
        GotoWalkLiner(defaultPosition);
        animeManager.SetActiveShadow(true);
        this.RestoreShadow();
        base.OnFinished();
    }

    /// <summary>
    /// The method has no yield, so its body runs as soon as it is called. It starts the base
    /// routine, clears playing, turns the shadow back on, and releases the device if a routine had
    /// begun.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        playing = false;
        animeManager.SetActiveShadow(true);
        RestoreShadow();

        if (decoparts != null && this.routineParam != null)
        {
            var device = decoparts as DiveFuta;
            device.Finish(routineParam.useMask);
        }
        return base.OnDecopartsMoving();
    }
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.routineParam = (DiveFuta.RoutineParam)param_;
        this.goemon = decoparts as DiveFuta;
        defaultPosition = GetPosition();

        Vector3 basePosition = decoparts.transform.localPosition;
        entryPosition = basePosition + routineParam.entryPoint;
        jumpPosition = basePosition + routineParam.jumpPoint;
        sitPosition = basePosition + routineParam.sitPoint;
        playPosition = basePosition + routineParam.playPoint;
        exitPosition = basePosition + routineParam.exitPoint;

        Vector3 offsetPosition = new Vector3(0.0f, 1.0f, 0.0f);

        float sitMinTime = routineParam.actionMinTime;
        float sitMaxTime = routineParam.actionMaxTime;

        playing = true;
        // Direction is a flag value: Left or Right depending on which side of the sit point the
        // entry lies, combined with Back.
        character.Direction = ((entryPosition.x > sitPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Back;
        goemon.PlayLidOpenAnimation();
        animeManager.SetActiveShadow(false);
        RunAsyncAndBlockedResume(_JumpTo(jumpPosition));
        yield return null;

        Character.DIRECTION sitDirection = (entryPosition.x > sitPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
        character.Direction = sitDirection;
        PlayAnimeAndMoveAsync(CharaAnime.Sit, sitPosition);
        yield return null;

        // 座る
        float sitTime = Random.Range(sitMinTime, sitMaxTime);
        WaitForSecondWithRequestingAbort(sitTime);
        yield return null;

        // 起き上がる
        animeManager.Play(CharaAnime.Situp);
        // t can pass sitUpTime on the last frame. Lerp clamps at 1, and the SetPosition after the
        // loop snaps exactly to jumpPosition.
        float t = 0.0f;
        float sitUpTime = 0.2f;
        while (t < sitUpTime)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(sitPosition, jumpPosition, t / sitUpTime)); ;
            yield return null;
        }
        SetPosition(jumpPosition);

        // The jump out starts one unit above the jump point (offsetPosition), not at the jump
        // point itself.
        RunAsyncAndBlockedResume(_JumpFrom(jumpPosition + offsetPosition));
        yield return null;
        if (goemon != null)
        {
            goemon.PlayLidCloseAnimation();
        }
        //wait escaping blanket
        yield return null;
        // Range(0, 100) gives 0 to 99, so 60 draws in 100 play GladMute and the rest play
        // FarmCare.
        if (Random.Range(0, 100) < 60)
        {
            PlayAnimeAsync(CharaAnime.GladMute, 3, false);
            yield return null;
        }
        else
        {
            PlayAnimeAsync(CharaAnime.FarmCare, false);
            yield return null;
        }

        playing = false;

        if (decoparts != null)
        {
            var device = decoparts as DiveFuta;
            device.Finish(routineParam.useMask);
        }

        GotoWalkLinerNoNormalize(exitPosition, null, 1.0f);

        yield return null;
    }
    /// <summary>
    /// Jumps from entryPosition into the futon and settles into HalfSitting. Facing is set both
    /// before and after Jump1. Both IsTurned branches pick the same side unless the two x values
    /// are equal: then a turned device faces Right, otherwise Left.
    /// </summary>
    private IEnumerator _JumpTo(Vector3 toPosition)
    {
        // Quadratic arc with its control point at the midpoint, raised by twice
        // Character.JumpVector. Progress runs over the length of the Jump2 animation. The end
        // point is set after the loop because now rarely lands exactly on limit, and a zero length
        // skips the loop.
        Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + toPosition) * 0.5f + Character.JumpVector * 2.0f, toPosition);

        // 先にジャンプ向きを調整しておく
        if (goemon.IsTurned())
        {
            character.Direction = ((entryPosition.x > toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = ((entryPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back;
        }

        PlayAnimeAsync(CharaAnime.Jump1, false);
        yield return null;

        if (goemon.IsTurned())
        {
            character.Direction = ((entryPosition.x > toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = ((entryPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back;
        }

        animeManager.Play(CharaAnime.Jump2);

        float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
        float now = 0.0f;
        while (now < limit)
        {
            Vector3 position = bezier.GetPointAtTime(now / limit);
            SetPosition(position);

            now += Time.deltaTime;
            yield return null;
        }
        SetPosition(bezier.GetPointAtTime(1.0f));
        yield return null;
        animeManager.PlayLoop(CharaAnime.HalfSitting);
        yield return null;
        WaitForSecond(0.2f);
        yield return null;
    }
    /// <summary>
    /// Arc back from fromPosition to entryPosition with the same lift and timing as _JumpTo. The
    /// character faces toward entryPosition. With equal x values, a turned device gives Left and an
    /// unturned one Right. It snaps to entryPosition and then plays Jump3 as the landing.
    /// </summary>
    private IEnumerator _JumpFrom(Vector3 fromPosition)
    {
        Bezier2 bezier = new Bezier2(fromPosition, (fromPosition + entryPosition) * 0.5f + Character.JumpVector * 2.0f, entryPosition);

        // ジャンプ向きを直す
        if (goemon.IsTurned())
        {
            character.Direction = (entryPosition.x > fromPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = (entryPosition.x < fromPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
        }

        // ジャンプ開始
        PlayAnimeAsync(CharaAnime.Jump1, false);
        yield return null;

        if (goemon.IsTurned())
        {
            character.Direction = (entryPosition.x > fromPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = (entryPosition.x < fromPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
        }

        animeManager.Play(CharaAnime.Jump2);

        float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
        float now = 0.0f;
        while (now < limit)
        {
            Vector3 position = bezier.GetPointAtTime(now / limit);
            SetPosition(position);

            now += Time.deltaTime;
            yield return null;
        }
        SetPosition(entryPosition);

        PlayAnimeAsync(CharaAnime.Jump3, false);
        yield return null;
    }
}
