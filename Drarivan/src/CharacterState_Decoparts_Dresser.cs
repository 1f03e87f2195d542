/*
 * Drives a character through a dresser's sit action. It runs out along the dresser's path, sits at
 * the last path point with its shadow hidden, fidgets for a while, then stands and retraces the
 * path. OnFinished and OnDecopartsMoving both restore the shadow first, and OnDecopartsMoving also
 * resets the dresser's scale and rotation before running the base handling.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Dresser : CharacterState_DecopartsBase
{
    private Dresser nyankoDeco;
    private Dresser.RoutineParam routineParam;
    private Dresser.RouteParam routeParam;

    private Dresser.ActionType actionType = Dresser.ActionType.NUM;
		

    public CharacterState_Decoparts_Dresser(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.Decoparts_Dresser)
    {
    }

    public override void OnFinished()
    {
        RestoreShadow();

        if (decoparts != null && routineParam != null)
        {
            ((Dresser) decoparts).Finish(routineParam.useFlag, character, routineParam.index);
        }

        base.OnFinished();
    }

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
        routineParam = (Dresser.RoutineParam) param_;
        nyankoDeco = decoparts.GetComponent<Dresser>();

        var action = routineParam.actionType;

        // Only the SIT action has a routine. Any other action type ends the state at once.
        if (action == Dresser.ActionType.SIT)
        {
            RunAsyncAndBlockedResume(SitRoutine(routineParam, resumed));

            yield return null;
        }
    }

    private IEnumerator SitRoutine(Dresser.RoutineParam param, bool resumed)
    {
        // The first move targets the grid cell one step along x from the object's coordinate,
        // before the path points are followed through TransformPoint.
        GotoRunning(objManager.m_Coord + new Vector2Int(1, 0));

        yield return null;

        // Walks every path point except the last, which is the seat. The path needs at least two
        // points because both the seat and the point before it are indexed from the end. With four
        // points this visits 0, 1 and 2, sits at 3, stands at 2 and walks back through 1 and 0.
        for (var i = 0; i < param.param.path.Length - 1; i++)
        {
            GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
            yield return null;
        }

        if (!nyankoDeco.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }
        HideShadow();
        PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(param.param.path[param.param.path.Length - 1]), 0.5f);

        yield return null;

        PlayLoop(CharaAnime.Sit2);
			
        // Sits for 10 to 12 seconds; every 1 to 2 seconds the shake timer resets and a back shake
        // plays once before the sitting loop resumes.
        var time = Random.Range(10f, 12f);
        var timeWait = Random.Range(1f, 2f);
			
        while (time > 0)
        {
            time -= Time.deltaTime;
            timeWait-= Time.deltaTime;
			
            if (timeWait <= 0) {
                timeWait = Random.Range(1f, 2f);
                PlayAnimeAsync(CharaAnime.SitShakeBack, false);
                yield return null;
                PlayLoop(CharaAnime.Sit2);
            }
            yield return null;
        }

	    if (!nyankoDeco.IsTurned())
	    {
		    character.Direction = Character.DIRECTION.Left;
	    }
	    else
	    {
		    character.Direction = Character.DIRECTION.Right;
	    }
	    PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[param.param.path.Length - 2]), 0.5f);

        yield return null;

        RestoreShadow();

        // Starts at Length - 3 because the stand-up already placed the character on point Length -
        // 2; with two points this loop does not run.
        for (var i = param.param.path.Length - 3; i >= 0; i--)
        {
            GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
            yield return null;
        }
    }
}
