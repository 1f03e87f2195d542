/*
 * Sends a character to a StarFesDome deco part, either to crouch at the sit point or to walk a
 * waypoint route there and lie down to sleep, each for a random time from the parameter. It then
 * walks the character back to the entry point. Points are offsets from the part's local position,
 * and OnFinished returns the stored use mask to the part after the base cleanup.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// デコパーツを使う用の ステートマスィーン
/// </summary>
public class CharacterState_Decoparts_StarFesDome : CharacterState_DecopartsBase
{
    /// <summary>
    /// 初回起動
    /// </summary>
    /// <param name="chara"></param>
    /// <param name="anime"></param>
    /// <param name="param"></param>
    /// <param name="resume"></param>
    public CharacterState_Decoparts_StarFesDome(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_StarFesDome)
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
            ((StarFesDome)decoparts).Finish(param.useMask);
        }

        return;
    }


    StarFesDome.RoutineParam param;

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        //パラメータキャスト
        param = (StarFesDome.RoutineParam)_param;
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPoint = basePosition + param.entryPoint;
        Vector3 sitEndPoint = basePosition + param.sitPoint;



        character.SetFront();
        SetDirection();

        // param.type is cast to ActionType, and any value other than SIT takes the sleeping path.
        if ((StarFesDome.ActionType)param.type == StarFesDome.ActionType.SIT)
        {
            GotoWalkLinerNoNormalize(sitEndPoint);
            yield return null;


            character.SetBack();
            SetDirection();


            animeManager.PlayLoop(CharaAnime.Crouch);

            WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));

            yield return null;
        }
        else
        {
            foreach (Vector3 p in param.wayPoint)
            {
                GotoWalkLinerNoNormalize(p + basePosition);
                yield return null;
            }

            GotoWalkLinerNoNormalize(sitEndPoint);
            yield return null;


            // Turns the character toward the part's own position before it lies down.
            SetLookDirectionLR(decoparts.transform.localPosition, true);

            PlayAnimeAsync(CharaAnime.SleepBegin);
            yield return null;


            animeManager.PlayLoop(CharaAnime.SleepingOpenEye);

            WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));

            yield return null;


            // The return walks the same waypoints in reverse order, ending at the first one before
            // the final walk to the entry point. With an empty list, both walks go straight.
            for (int i = param.wayPoint.Count - 1; i >= 0; i--)
            {
                GotoWalkLinerNoNormalize(param.wayPoint[i] + basePosition);
                yield return null;
            }
        }

        GotoWalkLiner(entryPoint);
        yield return null;
    }
}
