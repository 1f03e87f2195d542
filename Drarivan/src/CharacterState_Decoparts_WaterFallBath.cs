/*
 * Drives a character through a waterfall bath decoration. The character jumps from the entry point
 * to the middle point, walks to the action point under the water, and idles there for a random
 * time with rare reactions. It then walks back to the middle point and jumps out to the entry
 * point. The routine parameter is stored when the routine starts, and OnFinished and
 * OnDecopartsMoving read it again to finish the decoration or switch the splash off.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WaterFallBath : CharacterState_DecopartsBase
{
    private WaterFallBath deco;

    private WaterFallBath.RoutineParam param;

    private WaterFallBath.WaterFallBathType type;

    public CharacterState_Decoparts_WaterFallBath(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_WaterFallBath)
    {
    }
    public override void OnFinished()
    {
        base.OnFinished();
        // param is only assigned inside DecopartsRoutine, so a state that ends before the routine
        // has run finishes nothing.
        if (decoparts != null && param != null)
        {
            (decoparts as WaterFallBath).Finish(param.useMask);
        }
    }
    protected override IEnumerator OnDecopartsMoving()
    {
        // The splash is switched off before the base movement coroutine is handed back.
        if (decoparts != null && param != null)
        {
            (decoparts as WaterFallBath).SetSplashEnable(param.headAnimation, false);
        }
        return base.OnDecopartsMoving();
    }
    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        this.deco = base.decoparts.GetComponent<WaterFallBath>();
        this.param = (_param as WaterFallBath.RoutineParam);
        // All three points are offsets from the decoration's local position, e.g. base (2,0,5)
        // plus entryPoint (-1,0,0) gives (1,0,5).
        Vector3 basePosition = base.decoparts.transform.localPosition;
        Vector3 entryPoint = basePosition + this.param.entryPoint;
        Vector3 middlePoint = basePosition + this.param.middlePoint;
        Vector3 actionPoint = basePosition + this.param.actionPoint;
        this.type = this.param.bathType;
        this.SetLookDirection(middlePoint);
        this.PlayJumpMotionAsync(middlePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;
        this.deco.CreateParticle(middlePoint);
        this.deco.SetSplashEnable(this.param.headAnimation, true);
        this.deco.PlayHeadAnimation(this.param.headAnimation);
        this.GotoWalkLinerNoNormalize(actionPoint, null, 1f);
        yield return null;
        base.character.SetFront();
        base.SetDirection(false);
        float t = 0f;
        float time = UnityEngine.Random.Range(this.param.minActionTime, this.param.maxActionTime);
        // t gains only one frame's deltaTime per pass, but every pass yields at least twice, so
        // the real stay runs longer than the drawn time.
        while (t < time)
        {
            // A value below 0.01 (about 1%) plays SurpriseMute, a value from 0.01 to below 0.02
            // (another 1%) plays FarmCare, and anything else only keeps the Wait loop.
            float actionRate = UnityEngine.Random.value;
            this.animeManager.PlayLoop(CharaAnime.Wait, false);
            yield return null;
            if (actionRate < 0.01f)
            {
                this.PlayAnimeAsync(CharaAnime.SurpriseMute, false);
                yield return null;
            }
            else if (actionRate < 0.02f)
            {
                this.PlayAnimeAsync(CharaAnime.FarmCare, false);
                yield return null;
            }
            t += UnityEngine.Time.deltaTime;
            yield return null;
        }
        this.GotoWalkLiner(middlePoint, null);
        yield return null;
        this.deco.SetSplashEnable(this.param.headAnimation, false);
        this.PlayJumpMotionAsync(entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
        yield return null;
    }
}
