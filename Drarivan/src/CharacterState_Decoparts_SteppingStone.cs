/*
 * Moves a character across stepping stones. With no running path it jumps to the jump point and
 * then to the end point; with a path it runs through each point in order and then to the end
 * point. OnFinished calls the decoration's Finish when one is attached.
 */
#pragma warning disable 1633

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SteppingStone : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_SteppingStone( Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base( chara, anime, CharacterState.Decoparts_SteppingStone )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null )
		{
			((SteppingStone)decoparts).Finish();
		}

		RestoreShadow();
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		SteppingStone.RoutineParam routineParam = (SteppingStone.RoutineParam)param_;

		if( routineParam.runningPath == null )
		{
			SetLookDirection( routineParam.endPoint );
			PlayJumpMotionAsync( routineParam.jumpPoint );
			yield return null;

			PlayJumpMotionAsync( routineParam.endPoint );
			yield return null;
		}
		else
		{
			Vector3[] path = routineParam.runningPath;
			SetLookDirection( routineParam.endPoint );

			for( int runningPointIndex = 0; runningPointIndex < path.Length; ++ runningPointIndex )
			{
				// Each leg's duration is the distance from the current position divided by running
				// speed; for example, 3 units at speed 1.5 gives 2 seconds. An empty path goes
				// straight to the run to endPoint.
				float length = (GetPosition() - path[runningPointIndex]).magnitude;
				PlayAnimeAndMoveAsync( CharaAnime.Run, path[runningPointIndex], length / character.RunningSpeed);
				yield return null;
			}

			GotoRunningLinerNoNormalize( routineParam.endPoint );
			yield return null;
		}

		character.ForceTryUseDcopartsFrame = 3;
	}
}
