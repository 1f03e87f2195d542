/*
 * Sends a character to paint on a StarFesBigBamboo deco part for a random time, then cheer for 3
 * seconds and walk back to the entry point. The entry and paint points in the routine parameter
 * are offsets added to the part's local position. OnFinished returns the stored parameter's use
 * mask to the part after the base cleanup.
 */
using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// デコパーツを使う用の ステートマスィーン
/// </summary>
public class CharacterState_Decoparts_StarFesBigBamboo : CharacterState_DecopartsBase
{
    /// <summary>
    /// パラメータ
    /// </summary>
    StarFesBigBamboo.RoutineParam param;


    /// <summary>
    /// 初回起動
    /// </summary>
    /// <param name="chara"></param>
    /// <param name="anime"></param>
    /// <param name="param"></param>
    /// <param name="resume"></param>
    public CharacterState_Decoparts_StarFesBigBamboo(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_StarFesBigBamboo)
    {
        return;
    }


    /// <summary>
    /// 終了時に呼び出される
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && param != null)
        {
            ((StarFesBigBamboo)decoparts).Finish(param.useMask);
        }

        return;
    }


    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        //パラメータキャスト
        param = (StarFesBigBamboo.RoutineParam)_param;
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPoint = basePosition + param.entryPoint;
        Vector3 paintEndPoint = basePosition + param.paintPoint;

        character.SetFront();
        SetDirection();

        GotoWalkLinerNoNormalize(paintEndPoint, null, 1.5f);
        yield return null;

        SetDirection(param.isReverse);
        animeManager.PlayLoop(CharaAnime.Paint);

        // The float Random.Range includes both ends, so painting lasts from minActionTime to
        // maxActionTime seconds; for example, 4 and 8 give any length from 4 to 8.
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));
        yield return null;

        animeManager.PlayLoop(CharaAnime.Glad);

        WaitForSecondWithRequestingAbort(3f);
        yield return null;

        GotoWalkLiner(entryPoint);
        yield return null;
    }
}
