/*
 * Runs a character through a float decoration in one of three ways, picked by the param's
 * actionType. Pull jumps onto the action point and repeats a rickshaw pull. Cheer walks there and
 * plays a glad animation. Jump jumps on, sits for a while and gets up. Each way then heads back to
 * the entry point. OnFinished and OnDecopartsMoving turn the shadow on, restore it and call Finish
 * with useFlag, which also undoes the shadow Pull switches off on its way out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

// 装飾用継承
public class CharacterState_Decoparts_DecoFloat : CharacterState_DecopartsBase
{
    private DecoFloat.RoutineParam routineParam = null;

    // コンストラクタ
    public CharacterState_Decoparts_DecoFloat(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_DecoFloat)
    { }

    public override void OnFinished()
    {
        base.OnFinished();
        animeManager.SetActiveShadow(true);
        RestoreShadow();
        // 装飾のFinish処理を念のためここで再度呼びだす
        if (decoparts != null && routineParam != null)
        {
            ((DecoFloat)decoparts).Finish(routineParam.useFlag);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // クリティカル演出などが始まったときの割り込み
        animeManager.SetActiveShadow(true);
        RestoreShadow();

        if (decoparts != null && routineParam != null)
        {
            ((DecoFloat)decoparts).Finish(routineParam.useFlag);
        }

        return base.OnDecopartsMoving();
    }

    // BGオブジェクトごとのアクション
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (DecoFloat.RoutineParam)param_;
        Vector3 basePosition = decoparts.transform.localPosition;
        DecoFloat deco =  decoparts.GetComponent<DecoFloat>();

        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition = basePosition + routineParam.actionPoint;

        if(routineParam.actionType == DecoFloat.ActionType.Pull)
        {
            SetLookDirection(toPosition);
            // The shadow is hidden only during the jump and shown again once the character is set
            // on the action point.
            animeManager.SetActiveShadow(false);
            PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;

            SetPosition(toPosition);
            animeManager.SetActiveShadow(true);
            // Facing depends only on x: an entry left of the action point faces FrontRight,
            // otherwise BackLeft.
            Character.DIRECTION charaDirection = fromPosition.x < toPosition.x ?
                                    Character.DIRECTION.FrontRight : Character.DIRECTION.BackLeft;
            character.Direction = charaDirection;

            // 行動回数
            int actionCount = UnityEngine.Random.Range(routineParam.minActionCount, routineParam.maxActionCount);

            // The int Random.Range excludes its upper bound: min 2 and max 4 give 2 or 3 rounds,
            // and equal bounds give exactly that count.
            for (int count = 0; count < actionCount; count++)
            {
                PlayLoop(CharaAnime.Standby_Rickshaw);
                // Both waits in a round can end early on an abort request, but the loop itself
                // never checks for one, so every round still runs.
                WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(2.0f, 5.0f));
                yield return null;

                PlayLoop(CharaAnime.Rickshaw);
                yield return null;
                WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
                yield return null;
                PlayAnimeAsync(CharaAnime.FarmCare, false);
                yield return null;
            }
        }
        else if(routineParam.actionType == DecoFloat.ActionType.Cheer)
        {
            KeepGotoNoNormalize(toPosition);
            yield return null;

            SetLookDirection(deco.GetCenter());

            // 行動回数
            int actionCount = UnityEngine.Random.Range(routineParam.minActionCount, routineParam.maxActionCount);

            // Cheer has no wait between rounds; each round is one Glad call followed by a yield.
            for (int count = 0; count < actionCount; count++)
            {
                PlayAnimeAsync(CharaAnime.Glad, 2, false);
                yield return null;
            }
        }
        else if(routineParam.actionType == DecoFloat.ActionType.Jump)
        {
            SetLookDirection(toPosition);
            PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;

            float actionTime = UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime);

            animeManager.Play(CharaAnime.Sitdown, null);
            for(float t = 0, time = deco.sitDownTime; t < time; )
            {
                t += Time.deltaTime;
                // Lerp starts from the current position each frame, so each step covers t/time of
                // the remaining distance. The last step, with t/time clamped to 1, lands on the
                // action point.
                SetPosition(Vector3.Lerp(GetPosition(), toPosition, t / time));
                yield return null;
            }

            animeManager.PlayLoop(CharaAnime.Sit, false);

            // 何秒か待ってから起き上がる
            WaitForSecondWithRequestingAbort(actionTime);
            yield return null;

            // 起きる
            animeManager.Play(CharaAnime.Situp, null);
            for(float t = 0, time = deco.sitDownTime; t < time; )
            {
                t += Time.deltaTime;
                // Here the current position is the Lerp target. Early frames put the character
                // near the action point plus sitOffset, and as t/time reaches 1 the result is the
                // current position, so the character stops where it is.
                SetPosition(Vector3.Lerp(toPosition + deco.sitOffset, GetPosition(), t / time));
                yield return null;
            }
            yield return null;
        }

        // 前後を決定
        SetLookDirectionLR(fromPosition, false);

        if(routineParam.actionType == DecoFloat.ActionType.Pull)
        {
            // Pull jumps back with the shadow off and does not switch it on again here; OnFinished
            // does.
            animeManager.SetActiveShadow(false);
            PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;
        }
        else if(routineParam.actionType == DecoFloat.ActionType.Cheer)
        {
            // Cheer and Jump issue their return with no following yield, so the routine ends right
            // after the call.
            KeepGotoNoNormalize(fromPosition);
        }
        else if(routineParam.actionType == DecoFloat.ActionType.Jump)
        {
            SetLookDirection(fromPosition);
            PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        }
    }
}
