/*
 * Has a character hide in an Easter egg box. It runs to the entry point and the first path point,
 * jumps to the second, crouches for five to ten seconds, then cheers and jumps back to the entry
 * point. Only the IN action runs; other action types end the routine without moving. The shadow is
 * restored on finishing and when the box moves. The box's scale and rotation are reset when it
 * moves, and Finish receives the flag, the character and the index.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_EasterEggBox : CharacterState_DecopartsBase
{
    private EasterEggBox nyankoStatue;
    private EasterEggBox.RoutineParam routineParam;
    private EasterEggBox.RouteParam routeParam;

    private EasterEggBox.ActionType actionType = EasterEggBox.ActionType.NUM;
		

    public CharacterState_Decoparts_EasterEggBox(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.Decoparts_EasterEggBox)
    {
    }

    public override void OnFinished()
    {
        RestoreShadow();

        if (decoparts != null && routineParam != null)
        {
            ((EasterEggBox) decoparts).Finish(routineParam.useFlag, character, routineParam.index);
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
        routineParam = (EasterEggBox.RoutineParam) param_;
        nyankoStatue = decoparts.GetComponent<EasterEggBox>();

        var action = routineParam.actionType;

        if (action == EasterEggBox.ActionType.IN)
        {
            RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));

            yield return null;
        }
    }
		
    private IEnumerator InRoutine(EasterEggBox.RoutineParam param, bool resumed)
    {
        // The entry point is used directly, while path points go through TransformPoint.
        GotoRunningLiner(param.entryPoint);

        yield return null;

        GotoRunningLiner(TransformPoint(param.param.path[0]));

        yield return null;

        // Facing is BackRight for the jump in and Left while crouching, or Back and then Right
        // when the box is turned.
        if (!nyankoStatue.IsTurned())
        {
	        character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
	        character.Direction = Character.DIRECTION.Back;
        }

        PlayJumpMotionAsync(TransformPoint(param.param.path[1]));
        yield return null;

        if (!nyankoStatue.IsTurned())
        {
	        character.Direction = Character.DIRECTION.Left;
        }
        else
        {
	        character.Direction = Character.DIRECTION.Right;
        }

        PlayLoop(CharaAnime.Crouch);
        yield return null;

        var time = Random.Range(5f, 10f);
			
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        PlayLoop(CharaAnime.Wait);

        yield return null;

        // A 0.2 second pause in the wait pose separates the crouch from the cheer.
        time = 0.2f;

        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
			
        PlayAnimeAsync(CharaAnime.Glad, 2, false);

        yield return null;

        // Jumps out straight to the entry point; the path points are not retraced.
        PlayJumpMotionAsync(param.entryPoint);

        yield return null;
    }
}
