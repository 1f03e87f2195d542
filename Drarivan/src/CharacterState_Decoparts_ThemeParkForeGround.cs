/*
 * Walks a character to a spot in front of a theme park bowl decoration and waits there a random
 * time between minActionTime and maxActionTime. It then runs back to the entry point. The
 * parameter is stored in a field so that OnFinished can call Finish with its useMask.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ThemeParkForeGround : CharacterState_DecopartsBase
{
    private ThemeParkForeGround.RoutineParam param = null;
    private ThemeParkForeGround.BowlType type;

    public CharacterState_Decoparts_ThemeParkForeGround(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ThemeParkForeGround)
    {

    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (decoparts != null
            && param != null)
        {
            (decoparts as ThemeParkForeGround).Finish(param.useMask);
        }
    }

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        param = _param as ThemeParkForeGround.RoutineParam;
        var basePosition = decoparts.transform.localPosition;
        var entryPoint = basePosition + param.entryPoint;
        var sitEndPoint = basePosition + param.sitPoint;
        type = param.bowlType;
        // The character's z is set to the sit point's z before running, so the run stays in that
        // depth plane.
        character.SetFront();
        SetDirection(false);
        var pos = character.transform.localPosition;
        pos.z = sitEndPoint.z;
        character.transform.localPosition = pos;
        yield return null;

        GotoRunningLinerNoNormalize(sitEndPoint, false, 1.0f, false);
        yield return null;
        // Index 0 faces Right and other indices face Left; both flip when the decoration is
        // turned.
        if (param.index == 0)
        {
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
        }
        else
        {
            if (decoparts.IsTurned())
            {
                character.Direction = Character.DIRECTION.Right;
            }
            else
            {
                character.Direction = Character.DIRECTION.Left;
            }
        }

        animeManager.PlayLoop(CharaAnime.Wait);
        WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime,
                                                      param.maxActionTime));
        yield return null;

        // The return target takes the sit point's z so the run back stays in the same plane; e.g.
        // entry (1,0,3) with sit z 5 becomes (1,0,5).
        pos = entryPoint;
        pos.z = sitEndPoint.z;
        entryPoint = pos;
        yield return null;

        GotoRunningLinerNoNormalize(entryPoint, false, 1.0f, false);
        yield return null;
    }
}
