/*
 * Plays a character through a water park decoration as a scripted list of steps. DecopartsRoutine
 * walks action.actionParam in order and dispatches each step by ACTION_TYPE to a helper coroutine:
 * walk, hop across, jump, exit, celebrate, possible fall, or fountain reaction. Each step's
 * ActionPoint is an offset from the park's local position. A MISTAKE step may make the character
 * fall into the water and set the mistake flag; the remaining steps are then skipped and the
 * character leaves through mistakeExitPoint. _JumpTo and _MistakeJump both play Jump1, then move
 * the character along a Bezier2 arc while Jump2 plays.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WaterPark : CharacterState_DecopartsBase
{
    private WaterPark.RoutineParam routineParam;

    private WaterPark park;

    /// <summary>
    /// Set only by _MistakeJump. Once true, DecopartsRoutine runs the mistake exit and stops, and
    /// _JumpTo spawns a ripple at takeoff.
    /// </summary>
    private bool mistake;

    /// <summary>
    /// The pool GetRandomAnime draws from for the optional reaction before a jump.
    /// </summary>
    private CharaAnime[] randomAnimes = new CharaAnime[]
    {
        CharaAnime.Glad,
        CharaAnime.FarmCare,
        CharaAnime.Surprise
    };

    public CharacterState_Decoparts_WaterPark(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_WaterPark)
    {
    }
    public override void OnFinished()
    {
        // routineParam is only assigned in DecopartsRoutine, so a state finished before then skips
        // Finish.
        if (base.decoparts != null && this.routineParam != null)
        {
            (this.decoparts as WaterPark).Finish(this.routineParam.usemask);
        }
        base.OnFinished();
        this.playing = false;
    }
    protected override IEnumerator OnDecopartsMoving()
    {
        // The base moving coroutine is handed to RunAsyncAndBlockedResume, and playing is cleared.
        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        this.playing = false;
        yield return null;
    }
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.routineParam = (param_ as WaterPark.RoutineParam);
        this.park = (WaterPark)base.decoparts;
        WaterPark.Action action = this.routineParam.action;
        this.playing = true;
        int i = 0;
        // Steps run strictly in array order. Each type is tested with its own if, and since a step
        // has one type, exactly one helper runs for it.
        while (i < action.actionParam.Length)
        {
            WaterPark.ACTION_TYPE nextActionType = action.actionParam[i].ActionType;
            WaterPark.ActionParam param = action.actionParam[i];
            // The world target is the park's local position plus the step offset, e.g. park at
            // (10,0,3) with ActionPoint (2,0,-1) gives (12,0,2).
            Vector3 nextPoint = this.park.CacheTrans.localPosition + param.ActionPoint;
            if (nextActionType == WaterPark.ACTION_TYPE.MOVE)
            {
                this.RunAsyncAndBlockedResume(this._Move(nextPoint), null, null);
                yield return null;
            }
            if (nextActionType == WaterPark.ACTION_TYPE.GO_ACROSS)
            {
                this.RunAsyncAndBlockedResume(this._GoAcross(param), null, null);
                yield return null;
            }
            if (nextActionType == WaterPark.ACTION_TYPE.JUMP)
            {
                this.RunAsyncAndBlockedResume(this._Jump(param), null, null);
                yield return null;
            }
            if (nextActionType == WaterPark.ACTION_TYPE.EXIT)
            {
                this.RunAsyncAndBlockedResume(this._Exit(param), null, null);
                yield return null;
            }
            if (nextActionType == WaterPark.ACTION_TYPE.JUMP_COMPLETE)
            {
                this.RunAsyncAndBlockedResume(this._JumpComplete(), null, null);
                yield return null;
            }
            if (nextActionType == WaterPark.ACTION_TYPE.MISTAKE)
            {
                this.RunAsyncAndBlockedResume(this._Mistake(action), null, null);
                yield return null;
            }
            if (nextActionType == WaterPark.ACTION_TYPE.SURPRISE)
            {
                this.RunAsyncAndBlockedResume(this._Surprise(), null, null);
                yield return null;
            }
            // Checked after every step, but only a MISTAKE step can set it; the mistake exit then
            // replaces all remaining steps.
            if (this.mistake)
            {
                this.RunAsyncAndBlockedResume(this._ExitWhenMistake(action), null, null);
                yield return null;
                break;
            }
            i++;
        }
        yield return null;
        yield break;
    }
    private IEnumerator _GoAcross(WaterPark.ActionParam param)
    {
        // A GO_ACROSS step hops when its anime is Jump1 and walks slowly otherwise.
        if (param.ActionAnime == CharaAnime.Jump1)
        {
            Vector3 point = param.ActionPoint + this.park.CacheTrans.localPosition;
            this.RunAsyncAndBlockedResume(this._JumpTo(point, param.ActionType), null, null);
            yield return null;
        }
        else
        {
            this.RunAsyncAndBlockedResume(this._GoAcrossSlowWalk(param), null, null);
            yield return null;
        }
        if (param.ActionAnime == CharaAnime.Glad)
        {
            // Random.Range with ints excludes the maximum, so Glad plays 1 to 3 times.
            int repeat = UnityEngine.Random.Range(1, 4);
            for (int i = 0; i < repeat; i++)
            {
                this.PlayAnimeAsync(CharaAnime.Glad, false);
                yield return null;
            }
        }
        yield break;
    }

    private IEnumerator _GoAcrossSlowWalk(WaterPark.ActionParam param)
    {
        // Half the 1f speed that _Exit walks with.
        float walkSpeed = 0.5f;
        Vector3 nextPoint = param.ActionPoint + this.park.CacheTrans.localPosition;
        this.GotoWalkLinerNoNormalize(nextPoint, null, walkSpeed);
        yield return null;

        // Values 0–4 out of 0–9 give a 50% chance to stand in the Wait loop for about 2 seconds
        // after arriving.
        if (UnityEngine.Random.Range(0, 10) < 5)
        {
            this.PlayLoop(CharaAnime.Wait);
            float t = 0f;
            while (t < 2f)
            {
                t += Time.deltaTime;
                yield return null;
            }
        }

        yield break;
    }

    private IEnumerator _Jump(WaterPark.ActionParam param)
    {
        // If an animation is still running, a Wait is played first.
        if (this.animeManager.IsPlaying())
        {
            this.PlayAnimeAsync(CharaAnime.Wait, false);
            yield return null;
        }
        // Passing 40 gives a 40% chance of a random reaction before the jump.
        this.RunAsyncAndBlockedResume(this._PlayRandomAnime(40f), null, null);
        yield return null;
        Vector3 exitPosition = param.ActionPoint + this.park.CacheTrans.localPosition;
        this.RunAsyncAndBlockedResume(this._JumpTo(exitPosition, param.ActionType), null, null);
        yield return null;
        yield break;
    }

    /// <summary>
    /// percent is 0–99, so prob is the chance in percent; the default 80 plays a reaction on values
    /// 0–79.
    /// </summary>
    private IEnumerator _PlayRandomAnime(float prob = 80)
    {
        int percent = UnityEngine.Random.Range(0, 100);
        if (percent < prob)
        {
            CharaAnime anime = this.GetRandomAnime();
            this.PlayAnimeAsync(anime, false);
            yield return null;
            this.animeManager.PlayLoop(CharaAnime.Wait, false);
        }
        yield break;
    }

    private IEnumerator _JumpTo(Vector3 exitPosition, WaterPark.ACTION_TYPE type)
    {
        this.SetLookDirection(exitPosition);
        // The control point is the midpoint raised by twice JumpVector, e.g. from (0,0,0) to
        // (4,0,0) with a JumpVector of (0,1,0) it sits at (2,2,0).
        Bezier2 bezier_a = new Bezier2(this.GetPosition(), (this.GetPosition() + exitPosition) * 0.5f + Character.JumpVector * 2f, exitPosition);
        this.animeManager.Play(CharaAnime.Jump1, null, false);
        // The character stays in place while the Jump1 takeoff plays.
        while (this.animeManager.IsPlaying())
        {
            yield return null;
        }
        // When jumping out after a fall, a ripple is spawned at the takeoff position, parented to
        // the park. Its x offset is mirrored when the park is turned.
        if (this.mistake)
        {
            UnityEngine.GameObject ripple = this.park.ripple;
            if (ripple != null)
            {
                Vector3 offset = this.park.rippleOffset;
                if (this.park.IsTurned())
                {
                    offset.x = offset.x * -1f;
                }
                Vector3 charaPosition = this.GetPosition();
                Vector3 effectPosition = charaPosition + offset;
                UnityEngine.GameObject rip = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(ripple);
                rip.transform.position = effectPosition;
                rip.transform.rotation = Quaternion.identity;
                rip.SetParent(this.park.CacheTrans);
                rip.SetActive(true);
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
            }
        }
        this.animeManager.Play(CharaAnime.Jump2, null, false);
        float time_a = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
        float t_a = 0f;
        this.HideShadow();
        while (this.animeManager.IsPlaying())
        {
            // rate is elapsed time over the Jump2 length, clamped to 0..1, e.g. a 0.5 s Jump2 at t
            // 0.25 puts the character at the arc's midpoint.
            float rate = Mathf.Clamp01(t_a / time_a);
            this.SetPosition(bezier_a.GetPointAtTime(rate));
            t_a += Time.deltaTime;
            yield return null;
        }
        // Snapping to exitPosition makes the landing exact even when the animation ends before
        // rate reaches 1.
        this.SetPosition(exitPosition);
        this.animeManager.Play(CharaAnime.Jump3, null, false);
        this.RestoreShadow();
        while (this.animeManager.IsPlaying())
        {
            yield return null;
        }
        // Only GO_ACROSS landings add a Wait loop with a 2 second wait.
        if (type == WaterPark.ACTION_TYPE.GO_ACROSS)
        {
            this.PlayLoop(CharaAnime.Wait);
            this.WaitForSecond(2f);
            yield return null;
        }
        yield return null;
    }

    private IEnumerator _Exit(WaterPark.ActionParam param)
    {
        Vector3 nextPoint = param.ActionPoint + this.park.CacheTrans.localPosition;
        // An exit marked Jump1 calls Jump and ends at once without yielding.
        if (param.ActionAnime == CharaAnime.Jump1)
        {
            this.Jump(nextPoint, true, true);
            yield break;
        }
        this.GotoWalkLinerNoNormalize(nextPoint, null, 1f);
        yield return null;
        if (param.ActionAnime == CharaAnime.Glad)
        {
            this.PlayAnimeAsync(CharaAnime.Glad, false);
            yield return null;
        }
        yield break;
    }

    private IEnumerator _Move(Vector3 nextPoint)
    {
        this.GotoRunningLinerNoNormalize(new Vector3[]
        {
            nextPoint
        }, false, 1f, false);
        yield return null;
    }

    private IEnumerator _JumpComplete()
    {
        this.PlayAnimeAsync(CharaAnime.Glad, false);
        yield return null;
    }

    private IEnumerator _Mistake(WaterPark.Action action)
    {
        // Values 0–1 out of 0–9 give a 20% chance of a fall; otherwise nothing happens and mistake
        // stays false.
        if (UnityEngine.Random.Range(0, 10) < 2)
        {
            this.RunAsyncAndBlockedResume(this._MistakeJump(action), null, null);
            yield return null;
        }
        yield return null;
    }

    private IEnumerator _ExitWhenMistake(WaterPark.Action action)
    {
        Vector3[] exitPoints = action.mistakeExitPoint;
        int i = 0;
        while (i < exitPoints.Length)
        {
            Vector3 point = exitPoints[i];
            Vector3 exitPosition = point + this.park.CacheTrans.localPosition;
            // The first exit point is reached by jumping out of the water, then the character
            // walks on through each later point in order.
            if (i == 0)
            {
                this.RunAsyncAndBlockedResume(this._JumpTo(exitPosition, WaterPark.ACTION_TYPE.EXIT), null, null);
                yield return null;
            }
            this.GotoWalkLiner(exitPosition, null);
            yield return null;
            i++;
        }
        yield break;
    }

    private IEnumerator _MistakeJump(WaterPark.Action action)
    {
        // Set first so DecopartsRoutine takes the mistake exit right after this step.
        this.mistake = true;
        Vector3 exitPosition = action.mistakePoint + this.park.CacheTrans.localPosition;
        this.SetLookDirection(exitPosition);
        this.character.SetBack();
        Bezier2 bezier_a = new Bezier2(this.GetPosition(), (this.GetPosition() + exitPosition) * 0.5f + Character.JumpVector * 2f, exitPosition);
        this.animeManager.Play(CharaAnime.Jump1, null, false);
        while (this.animeManager.IsPlaying())
        {
            yield return null;
        }
        this.animeManager.Play(CharaAnime.Jump2, null, false);
        float time_a = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
        float t_a = 0f;
        UnityEngine.Transform water = this.park.WaterTrans;
        this.HideShadow();
        while (this.animeManager.IsPlaying())
        {
            float rate = Mathf.Clamp01(t_a / time_a);
            this.SetPosition(bezier_a.GetPointAtTime(rate));
            // During the arc, z is pinned 0.01 past the water's z on every frame.
            if (water != null)
            {
                Vector3 p = this.character.transform.position;
                Vector3 position = water.position;
                p.z = position.z + 0.01f;
                this.character.transform.position = p;
            }
            t_a += Time.deltaTime;
            yield return null;
        }

        //波紋エフェクト
        UnityEngine.GameObject ripple = this.park.ripple;
        if (ripple != null)
        {
            Vector3 offset = this.park.rippleOffset;
            if (this.park.IsTurned())
            {
                offset.x = offset.x * -1f;
            }
            Vector3 charaPosition = this.GetPosition();
            Vector3 effectPosition = charaPosition + offset;
            UnityEngine.GameObject rip = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(ripple);
            rip.transform.position = effectPosition;
            rip.transform.rotation = Quaternion.identity;
            rip.SetParent(this.park.CacheTrans);
            rip.SetActive(true);
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
        }

        this.SetPosition(exitPosition);
        this.RestoreShadow();
        if (water != null)
        {
            Vector3 p = this.character.transform.position;
            // After landing, the character's z is placed at the water's z plus action.Offset.
            p.z = water.position.z + action.Offset;
            this.character.transform.position = p;
        }
        this.animeManager.PlayLoop(CharaAnime.Tumble1, false);
        // The character tumbles for 1 to 4 seconds.
        this.WaitForSecond(UnityEngine.Random.Range(1f, 4f));
        yield return null;
        // Values 0–4 out of 0–9 choose Surprise; the rest keep Heartbroken2, a 50/50 split.
        CharaAnime nextAnim = CharaAnime.Heartbroken2;
        if (UnityEngine.Random.Range(0, 10) < 5)
        {
            nextAnim = CharaAnime.Surprise;
        }
        this.PlayAnimeAsync(nextAnim, false);
        this.WaitForSecond(this.animeManager.GetAnimeLength(nextAnim));
        yield return null;
        yield break;
    }
    /// <summary>
    /// Returns one of the three entries in randomAnimes.
    /// </summary>
    private CharaAnime GetRandomAnime()
    {
        return ArrayUtility_.RandomElement<CharaAnime>(this.randomAnimes);
    }
    private IEnumerator _Surprise()
    {
        // The step does nothing when there is no park or no nearby fountain.
        if (this.park == null)
        {
            yield break;
        }
        WaterParkFountainAnimation fountain = this.park.GetNearyFountain(this.character.transform.position);
        if (fountain == null)
        {
            yield break;
        }
        this.SetLookDirection(this.park.CacheTrans.localPosition + fountain.CacheTrans.localPosition);
        this.PlayLoop(CharaAnime.Wait);
        this.WaitForSecond(1f);
        yield return null;
        // The int range excludes 15, so there are 10 to 14 Glad plays, each followed by a 0.1
        // second Wait.
        int repeat = UnityEngine.Random.Range(10, 15);
        for (int i = 0; i < repeat; i++)
        {
            this.PlayAnimeAsync(CharaAnime.Glad, false);
            this.WaitForSecond(this.animeManager.GetAnimeLength(CharaAnime.Glad));
            yield return null;
            this.animeManager.Play(CharaAnime.Wait);
            this.WaitForSecond(0.1f);
            yield return null;
        }
        // After the last repeat, this waits for any running animation to end before settling into
        // the Wait loop.
        while (this.animeManager.IsPlaying())
        {
            yield return null;
        }
        this.animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return null;
        yield break;
    }
}
