/*
 * Drives a character through the seesaw part: run to the launch point, tell the part it is ready,
 * and once its state passes START do a chain of jumps timed against the seesaw's sprite animation.
 * A first jump goes to the seesaw, jumpCount minus one more bounce in place, and a last jump
 * returns to the start; the state then waits for the part's END state and celebrates. JumpRoutine
 * does the per-frame arc and reports speed and height to a callback that triggers the landing
 * effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_DeviceSeesaw : CharacterState_DecopartsBase
{
    DeviceSeesaw nyankoStatue;
    DeviceSeesaw.RoutineParam routineParam;
    DeviceSeesaw.RouteParam routeParam;
    DeviceSeesaw.ActionType actionType = DeviceSeesaw.ActionType.NUM;

    public CharacterState_Decoparts_DeviceSeesaw(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_DeviceSeesaw)
    { }

    public override void OnFinished()
    {
        RestoreShadow();

        if (decoparts != null)
        {
            if (routineParam != null)
                ((DeviceSeesaw)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
        }
        base.OnFinished();
    }

    /// <summary>
    /// Resets the part's scale and rotation to identity before the base handling of a moved part.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (DeviceSeesaw.RoutineParam)param_;
        nyankoStatue = decoparts.GetComponent<DeviceSeesaw>();
        switch (routineParam.actionType)
        {
            case DeviceSeesaw.ActionType.IN:
                {
                    RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
                    yield return null;
                }
                break;
        }
    }

    IEnumerator InRoutine(DeviceSeesaw.RoutineParam param, bool resumed)
    {

        GotoRunning(objManager.m_Coord + new Vector2Int(1, 0));
        yield return null;
        GotoRunningLiner(param.entryPoint, true, true);
        yield return null;
        GotoRunningLiner(TransformPoint(param.param.path[0]), true, true);
        yield return null;
        GotoRunningLiner(TransformPoint(param.param.path[1]), true, true);
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        PlayLoop(CharaAnime.Wait);
        yield return null;
        // Signals the part that the character stands at the launch point; the jump starts only
        // after the part's state passes START.
        nyankoStatue.SetReadyComplete(true);

        while (!nyankoStatue.IsOverState(DeviceSeesaw.STATE.START))
        {
            yield return null;
        }
        RunAsyncAndBlockedResume(CharaJumpRoutine(param, resumed));
        yield return null;
        while (!nyankoStatue.CheckState(DeviceSeesaw.STATE.END))
        {
            yield return null;
        }
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }
        PlayAnimeAsync(CharaAnime.Glad, 3);
        yield return null;
    }

    /// <summary>
    /// Jump chain in part-local points: path[1] to path[2], bounces at path[2], then path[2] back
    /// to path[0].
    /// </summary>
    IEnumerator CharaJumpRoutine(DeviceSeesaw.RoutineParam param, bool resumed)
    {
        Character chara = character;
        if (chara == null)
        {
            yield break;
        }
        if (!nyankoStatue.IsTurned())
        {
            chara.Direction = Character.DIRECTION.Left;
        }
        else
        {
            chara.Direction = Character.DIRECTION.Right;
        }
        PlayAnimeAsync(CharaAnime.Jump1);
        yield return null;
        HideShadow();

        // Shared by the jump callbacks so each jump's landing effects fire once.
        bool landingPending = true;
        RunAsyncAndBlockedResume(JumpRoutine(TransformPoint(param.param.path[1]), TransformPoint(param.param.path[2]), nyankoStatue.jumpStartSpeed, nyankoStatue.gravity, 1.0f,
            (nowSpeed, height) =>
            {
                // Landing is detected on the way down once height falls to the part's landing
                // threshold.
                if (nowSpeed < 0 && height <= nyankoStatue.landing)
                {
                    if (landingPending)
                    {
                        landingPending = false;
                        // Only the first landing reports the character as standing on the seesaw.
                        nyankoStatue.SetCharaStanding(true);
                        nyankoStatue.PlaySeesawAnimation("DEVICESEESAW_SpriteAnimation_Play1");
                        animeManager.Play(CharaAnime.Jump3);
                    }
                }
            }));
        yield return null;
        RestoreShadow();
        yield return null;

        PlayLoop(CharaAnime.Wait);
        // After each landing the character idles until the seesaw's animation reaches the second
        // clip, which launches the next jump.
        while (true)
        {
            if (nyankoStatue.CheckSeesawAnimation("DEVICESEESAW_SpriteAnimation_Play2"))
            {
                PlayLoop(CharaAnime.Jump1);
                HideShadow();
                break;
            }
            yield return null;
        }

        // With jumpCount 3 this loop runs twice, giving three bounces on the seesaw before the
        // final jump.
        for (int i = 0; i < nyankoStatue.jumpCount - 1; ++i)
        {
            landingPending = true;
            RunAsyncAndBlockedResume(JumpRoutine(TransformPoint(param.param.path[2]), TransformPoint(param.param.path[2]), nyankoStatue.jumpStartSpeed, nyankoStatue.gravity, 1.0f, (nowSpeed, height) =>
            {
                if (nowSpeed < 0 && height <= nyankoStatue.landing)
                {
                    if (landingPending)
                    {
                        landingPending = false;
                        nyankoStatue.PlaySeesawAnimation("DEVICESEESAW_SpriteAnimation_Play1");
                        animeManager.Play(CharaAnime.Jump3);
                    }
                }
            }));
            yield return null;
            RestoreShadow();
            yield return null;
            PlayLoop(CharaAnime.Wait);
            while (true)
            {
                if (nyankoStatue.CheckSeesawAnimation("DEVICESEESAW_SpriteAnimation_Play2"))
                {
                    PlayLoop(CharaAnime.Jump1);
                    HideShadow();
                    break;
                }
                yield return null;
            }
        }
        landingPending = true;
        // The last jump takes 1.5 seconds; its callback runs on the first frame and only sets the
        // facing back toward the start.
        RunAsyncAndBlockedResume(JumpRoutine(TransformPoint(param.param.path[2]), TransformPoint(param.param.path[0]), nyankoStatue.jumpStartSpeed, nyankoStatue.gravity, 1.5f, (nowSpeed, height) =>
        {
            if (landingPending)
            {
                landingPending = false;
                if (!nyankoStatue.IsTurned())
                {
                    chara.Direction = Character.DIRECTION.BackRight;
                }
                else
                {
                    chara.Direction = Character.DIRECTION.Back;
                }
            }
        }));
        yield return null;
        // Reports the end of the chain to the part, which the InRoutine loop waits on through the
        // END state.
        nyankoStatue.SetCharaFinish(true);
        yield return null;

    }

    /// <summary>
    /// Horizontal motion interpolates from pos1 to pos2 over max seconds; vertical motion adds
    /// nowSpeed each frame and loses gravity times frame time from the speed.
    /// </summary>
    IEnumerator JumpRoutine(Vector3 pos1, Vector3 pos2, float speed, float gravity, float max = 1.0f, System.Action<float, float> _onUpdate = null)
    {
        float time = 0;
        float height = 0;
        var nowSpeed = speed;
        animeManager.Play(CharaAnime.Jump2);
        while (true)
        {
            nowSpeed -= gravity * Time.deltaTime;
            // Height is clamped at 0, so after touching down the character slides on the ground
            // until the horizontal time is used up.
            height = Mathf.Max(height + nowSpeed, 0);
            // Example per frame with speed 0.3 and 0.1 lost each frame: heights 0.2, 0.3, 0.3,
            // 0.2, 0.0, landing on the fifth frame.
            time = Mathf.Min(time + Time.deltaTime, max);
            Vector3 pos = Vector3.Lerp(pos1, pos2, time / max);
            SetPosition(pos + new Vector3(0, height, 0));
            if (_onUpdate != null)
            {
                _onUpdate(nowSpeed, height);
            }
            // The jump ends only when both the arc has landed and the full duration has passed.
            if (height <= 0 && time >= max)
            {
                _onUpdate(nowSpeed, height);
                height = 0;
                break;
            }
            yield return null;
        }
    }
}
