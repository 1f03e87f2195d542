/*
 * Walks the character into a sand decoration and lays it down, then starts the decoration's begin
 * animation. The character then sits or sleeps for a random time before the decoration's end
 * animation plays and the character walks back out. The routine parameter is kept in a field so
 * that OnFinished can replay the end animation and call Finish with the mask flag, even if the
 * routine stopped partway.
 */
using System.Collections;

using UnityEngine;


public class CharacterState_Decoparts_SandBath : CharacterState_DecopartsBase
{
    // - メンバ変数 - /////////////////////////////////
    private SandBath.RoutineParam param;

    // - メンバ関数 - /////////////////////////////////

    // コンストラクタ
    public CharacterState_Decoparts_SandBath(
        Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_SandBath)
    {}

    //! 終了時
    public override void OnFinished()
    {
        base.OnFinished();

        // Both are set only once the routine has started, so a state that never reached
        // DecopartsRoutine skips the decoration cleanup.
        if (null != decoparts && null != param)
        {
            // 砂を元に戻して場所を空ける
            ((SandBath)decoparts).PlayEndAnimation(param.decoAnimation);
            ((SandBath)decoparts).Finish(param.useMask);
        }
    }

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        this.param = (SandBath.RoutineParam)_param;
        SandBath sandBath = (SandBath)decoparts;

        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPoint = basePosition + param.entryPoint;
        Vector3 middlePoint = basePosition + param.middlePoint;
        Vector3 actionPoint = basePosition + param.actionPoint;

        // 砂場の手前まで移動
        GotoWalkLinerNoNormalize(middlePoint);
        yield return null;

        // 砂に横たわる
        SetLookDirectionLR(actionPoint);
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, actionPoint);
        yield return null;

        playing = true;
        // 砂をかける
        sandBath.PlayBeginAnimation(param.decoAnimation);

        // sleepPro is a percentage: draws up to sleepPro sleep, the rest sit.
        if (UnityEngine.Random.Range(0, 100) > param.sleepPro)
        {
            animeManager.PlayLoop(CharaAnime.Sit, false);
            // The duration is drawn between minActionTime and maxActionTime, the same as in the
            // sleep branch.
            WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));
            yield return null;
            PlaySitupAnimeAsync();
            yield return null;
        }
        else
        {
            PlayAnimeAsync(CharaAnime.SleepBegin, false);
            yield return null;
            animeManager.PlayLoop(CharaAnime.Sleeping, false);
            WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));
            yield return null;
            PlayAnimeAsync(CharaAnime.SleepEnd, false);
            yield return null;
        }

        // 砂から出る
        sandBath.PlayEndAnimation(param.decoAnimation);
        // Cleared as soon as the sand's end animation starts, before the character stands up and
        // walks out.
        playing = false;

        PlayAnimeAsync(CharaAnime.FarmCare);
        yield return null;

        // The exit retraces the entry path: middle point first, then entry point.
        GotoWalkLinerNoNormalize(middlePoint);
        yield return null;
        GotoWalkLinerNoNormalize(entryPoint);
        yield return null;
    }
}
