/*
 * Sends a visitor to a Turret2. It runs to the entry offset, then jumps onto the action point and
 * drums while the turret plays. The entry, action and exit points are the turret's local position
 * plus offsets from the VisitorParam. After play, or on the 70% angry branch of a failed visit,
 * the character jumps down to the exit point. The other 30% of failed visits quit from where the
 * character stands.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TurretVisitor2 : CharacterStateBase
{
	public CharacterState_Decoparts_TurretVisitor2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		:base(chara, anime, CharacterState.Decoparts_TurretVisitor2, CharacterStateType.Play)
    {
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
    }

    private Turret2 turret2 = null;


    private bool _IsContinued()
    {
        return (turret2 != null && turret2.Playing && !RequestingAbort());
    }

    public override IEnumerator Routine(object param_, bool resumed)
	{
        Turret2.VisitorParam param = (Turret2.VisitorParam)param_;
        turret2 = param.turret2;

        Vector3 basePosition = turret2.transform.localPosition;

        Vector3 entryPosition = basePosition + param.offset;
        Vector3 actionPosition = basePosition + param.actionPoint;
        Vector3 exitPosition = basePosition + param.exitPoint;

        GotoRunning(turret2.GetComponent<ObjectManager>(), param.offset);
        yield return null;


        // Faces the action point and away from the viewer. With entry x 2 and action x 0 this
        // gives Left|Back, and the exit jumps use the mirrored side with Front, here Right|Front.
        character.Direction = (entryPosition.x > actionPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Back;
        PlayJumpMotionAsync(actionPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        if (turret2 == null)
        {
			PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
            QuitCurrentState();
            yield return null;
        }

        bool played = false;
        while (_IsContinued())
        {
            // Random.Range(0,100) yields 0 to 99, so 80 of the 100 values pick the drum animation.
            int ran = Random.Range(0,100);
            played = true;
            if(ran < 80)
            {
			    PlayAnimeAsync(CharaAnime.DrumNoTool);
			    yield return null;
            }
            else
            {
			    PlayAnimeAsync(CharaAnime.GladMute);
                yield return null;
            }

            character.SetFront();
            if(Random.Range(0,2)==0)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }

        // A visit that never entered the loop counts as aborted, so it gets no cheer and no
        // timestamp.
        bool abort = (RequestingAbort() || !played);

        if( turret2 != null && !abort )
        {
            PlayAnimeAsync(CharaAnime.GladMute, 5);
            yield return null;

            // Turns back toward the entry side and toward the viewer before the jump down to the
            // exit point.
            character.Direction = (entryPosition.x > actionPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front;
            PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;
            character.LastUseDecopartsTime = GameController.GetNowTime();
        }
        else if(Random.Range(0, 100) < 70)
        {
			PlayAnimeAsync(CharaAnime.Angry);
            yield return null;

            character.Direction = (entryPosition.x > actionPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front;
            PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;
        }

        QuitCurrentState();
        yield return null;
    }
}
