/*
 * Drives a character to the domino part and triggers it: run along entry and path points, face the
 * part, play a push animation, start the part's falling sequence, wait for it to report done,
 * celebrate, and wait until the part clears its done flag. Only the IN action type runs anything;
 * OnFinished hands the use flag, character and index back to the part through Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_DeviceDomino : CharacterState_DecopartsBase
{
    DeviceDomino nyankoStatue;
    DeviceDomino.RoutineParam routineParam;
    DeviceDomino.RouteParam routeParam;
    DeviceDomino.ActionType actionType = DeviceDomino.ActionType.NUM;

    public CharacterState_Decoparts_DeviceDomino(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_DeviceDomino)
    { }

    public override void OnFinished()
    {
        RestoreShadow();

        if (decoparts != null)
        {
            if (routineParam != null)
                ((DeviceDomino)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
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
        routineParam = (DeviceDomino.RoutineParam)param_;
        nyankoStatue = decoparts.GetComponent<DeviceDomino>();
        switch(routineParam.actionType)
        {
            case DeviceDomino.ActionType.IN:
                {
                    RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
                    yield return null;
                }
                break;
        }
    }

    IEnumerator InRoutine(DeviceDomino.RoutineParam param, bool resumed)
    {

        // The first leg targets the grid cell one step along x from the object manager's
        // coordinate.
        GotoRunning(objManager.m_Coord + new Vector2Int(1, 0));
        yield return null;
        GotoRunningLiner(param.entryPoint, true, true);
        yield return null;
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
        yield return null;
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]), true);
        yield return null;

        // The character faces left toward an unturned part and right toward a turned one.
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

        PlayAnimeAsync(CharaAnime.StarCake_Front_01);
        yield return null;
        PlayLoop(CharaAnime.Wait);
        nyankoStatue.StartDownRoutine();

        yield return null;
        // Polled once per frame until the part's sequence sets DominoFinish.
        while (!nyankoStatue.DominoFinish)
        {
            yield return null;
        }
        PlayAnimeAsync(CharaAnime.Glad, 3);
        yield return null;

        PlayLoop(CharaAnime.Wait);
        // Keeps the state alive until the part resets DominoFinish, so the next trigger starts
        // from a cleared flag.
        while (nyankoStatue.DominoFinish)
        {
            yield return null;
        }
    }
}
