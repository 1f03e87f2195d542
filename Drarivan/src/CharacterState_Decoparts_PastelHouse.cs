/*
 * Plays one of three customer visits to a house deco, chosen by the param type. Each runs to the
 * target point, polls until that type's door is open, goes in to the rest point, closes the door
 * and lights that type's room. Green crawls to the ready and action points, jumps over roof point
 * 1 to chimney point 1, sits there lowered by 0.4, then jumps back over roof points 1 and 2 to the
 * leave point. Yellow and Pink crawl to the window, open it, stay, close it, and leave by the door
 * back to the entry point. OnDecopartsMoving and OnFinished both restore the shadow and call
 * Finish with the type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_PastelHouse : CharacterState_DecopartsBase
{
    private PastelHouse m_Deco;
    private PastelHouse.RoutineParam m_Param;

    /// <summary>
    /// Counts down Pink's eight-second stay at the window.
    /// </summary>
    private float m_timer;

    public CharacterState_Decoparts_PastelHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PastelHouse)
    {
    }

    /// <summary>
    /// Entering faces the back, leaving faces the front; a turned object swaps which side is used.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (this.objManager.HasTurned) character.SetRight();
            else character.SetLeft();
        }
        else
        {
            character.SetFront();
            if (this.objManager.HasTurned) character.SetLeft();
            else character.SetRight();
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        this.playing = false;

        RestoreShadow();
        animeManager.SetActiveShadow(true);

        if (decoparts != null) ((PastelHouse)decoparts).Finish(m_Param.type);

        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();

        RestoreShadow();
        animeManager.SetActiveShadow(true);

        if (decoparts != null) ((PastelHouse)decoparts).Finish(m_Param.type);
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Deco = decoparts.GetComponent<PastelHouse>();
        m_Param = (PastelHouse.RoutineParam)param_;

        switch (m_Param.type)
        {
            case PastelHouse.ActionType.CUSTOMER_00:
                RunAsyncAndBlockedResume(GreenAction());
                break;
            case PastelHouse.ActionType.CUSTOMER_01:
                RunAsyncAndBlockedResume(YellowAction());
                break;
            case PastelHouse.ActionType.CUSTOMER_02:
                RunAsyncAndBlockedResume(PinkAction());
                break;
            default: throw new System.Exception("unknown customer type");
        }

        yield return null;
    }

    private IEnumerator GreenAction()
    {
        // Throws before any movement when there are fewer than three chimney points.
        if (m_Param.chimneyPoints.Length < 3) throw new System.Exception("require => 3 chimney points");

        UpdateCharacterDivision(false);
        SetDirection(true);

        character.SetFront();

        GotoRunningLinerNoNormalize(m_Param.targetPoint);
        yield return null;

        m_Deco.OpenDoor(m_Param.type);
        // Polls once per frame with no limit, so the routine stays here until the door reports
        // open.
        while (!m_Deco.IsOpenDoor(m_Param.type))
        {
            yield return null;
        }

        character.SetBack();

        GotoRunningLinerNoNormalize(m_Param.restPoint);
        yield return null;

        m_Deco.CloseDoor(m_Param.type);
        m_Deco.LightUp(m_Param.type);

        PlayLoop(CharaAnime.CrawlBack);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.readyPoint, 4f));
        yield return null;

        PlayLoop(CharaAnime.CrawlBack);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.actionPoint, 4f));
        yield return null;

        UpdateCharacterDivision(false);

        GotoJumpLinerNoNormalize(m_Param.roofPoints[1], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        // Facing the back with the same side rule as leaving, toward the chimney.
        character.SetBack();

        if (objManager.HasTurned) character.SetLeft();
        else character.SetRight();

        GotoJumpLinerNoNormalize(m_Param.chimneyPoints[1], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        UpdateCharacterDivision(true);

        PlayLoop(CharaAnime.Sit);

        // The sit offset is applied at once, so the following move targets the very position just
        // set. Example: chimney at y 3.0 gives a sit at y 2.6.
        Vector3 sitDownPosition = GetPosition();
        sitDownPosition -= Vector3.up * 0.4f;
        SetPosition(sitDownPosition);

        RunAsyncAndBlockedResume(_MoveLinearAsync(sitDownPosition, 12f));
        yield return null;

        // Adds back the same 0.4, returning y 2.6 to 3.0 before the jumps out.
        Vector3 standUpPosition = GetPosition();
        standUpPosition += Vector3.up * 0.4f;
        SetPosition(standUpPosition);

        character.SetFront();

        if (objManager.HasTurned) character.SetRight();
        else character.SetLeft();

        GotoJumpLinerNoNormalize(m_Param.roofPoints[1], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
        UpdateCharacterDivision(false);

        GotoJumpLinerNoNormalize(m_Param.roofPoints[2], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        GotoJumpLinerNoNormalize(m_Param.leavePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        // The light goes off only after the character has reached the leave point.
        m_Deco.LightDown(m_Param.type);
        yield return null;
    }

    private IEnumerator YellowAction()
    {
        UpdateCharacterDivision(false);
        SetDirection(true);

        character.SetFront();

        GotoRunningLinerNoNormalize(m_Param.targetPoint);
        yield return null;

        m_Deco.OpenDoor(m_Param.type);
        while (!m_Deco.IsOpenDoor(m_Param.type))
        {
            yield return null;
        }

        character.SetBack();

        GotoRunningLinerNoNormalize(m_Param.restPoint);
        yield return null;

        m_Deco.CloseDoor(m_Param.type);
        m_Deco.LightUp(m_Param.type);

        PlayLoop(CharaAnime.CrawlFront);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.readyPoint, 4f));
        yield return null;

        // Facing the back with the entering side while the window opens and the character crawls
        // in.
        UpdateCharacterDivision(true);
        m_Deco.OpenWindow(m_Param.type);
        PlayLoop(CharaAnime.CrawlFront);
        // All three crawls target actionPoint, with 4f, 8f and 4f passed in turn.
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.actionPoint, 4f));
        yield return null;

        UpdateCharacterDivision(true);
        PlayLoop(CharaAnime.CrawlFront);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.actionPoint, 8f));
        yield return null;

        UpdateCharacterDivision(true);
        PlayLoop(CharaAnime.CrawlFront);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.actionPoint, 4f));
        yield return null;

        // The window is closed before heading back to the rest point and the door.
        m_Deco.CloseWindow(m_Param.type);

        GotoRunningLinerNoNormalize(m_Param.restPoint);
        yield return null;

        // Unlike the way in, the door is not polled here before the character moves through it.
        m_Deco.OpenDoor(m_Param.type);

        character.SetBack();

        GotoRunningLinerNoNormalize(m_Param.leavePoint);
        yield return null;

        m_Deco.CloseDoor(m_Param.type);

        // The light goes off after the door closes and before the return to the entry point.
        m_Deco.LightDown(m_Param.type);

        GotoRunningLinerNoNormalize(m_Param.entryPoint);
        yield return null;
    }

    private IEnumerator PinkAction()
    {
        UpdateCharacterDivision(false);
        SetDirection(true);

        character.SetFront();

        GotoRunningLinerNoNormalize(m_Param.targetPoint);
        yield return null;

        m_Deco.OpenDoor(m_Param.type);
        while (!m_Deco.IsOpenDoor(m_Param.type))
        {
            yield return null;
        }

        character.SetBack();

        GotoRunningLinerNoNormalize(m_Param.restPoint);
        yield return null;

        m_Deco.CloseDoor(m_Param.type);

        m_Deco.LightUp(m_Param.type);

        PlayLoop(CharaAnime.CrawlBack);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.readyPoint, 4f));
        yield return null;

        m_Deco.OpenWindow(m_Param.type);

        PlayLoop(CharaAnime.CrawlFront);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.actionPoint, 4f));
        yield return null;

        character.SetFront();

        PlayLoop(CharaAnime.CrawlFront);

        // 待ち時間
        m_timer = 8f;
        // Waits eight seconds of frame time; unlike the bubble wait, the loop stops as soon as the
        // timer reaches zero.
        while (m_timer > 0f)
        {
            m_timer -= Time.deltaTime;
            yield return null;
        }

        PlayLoop(CharaAnime.CrawlFront);
        // Crawls back to the ready point before the window is closed.
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.readyPoint, 4f));
        yield return null;

        m_Deco.CloseWindow(m_Param.type);

        GotoRunningLinerNoNormalize(m_Param.restPoint);
        yield return null;

        m_Deco.OpenDoor(m_Param.type);

        character.SetBack();

        GotoRunningLinerNoNormalize(m_Param.leavePoint);
        yield return null;

        m_Deco.CloseDoor(m_Param.type);

        // The light goes off after the door closes, then the character returns to the entry point.
        m_Deco.LightDown(m_Param.type);

        GotoRunningLinerNoNormalize(m_Param.entryPoint);
        yield return null;
    }
}
