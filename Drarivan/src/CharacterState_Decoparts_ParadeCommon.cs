/*
 * Seats one character on a ParadeBase decoration and keeps it riding until the parade reaches
 * FINISH. The character runs to the entry and action points and jumps onto the seat given by
 * routineParam.index. On each frame it then takes its position from the parade, and its facing and
 * loop animation from the car it rides, if any. An abort request asks the parade to finish and
 * stops the following.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ParadeCommon : CharacterState_DecopartsBase
{
	private ParadeBase unique;
	private ParadeBase.RoutineParam routineParam;

	public CharacterState_Decoparts_ParadeCommon(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ParadeCommon)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();

		// Tells the parade this use is over only if the routine got as far as storing its
		// parameter.
		if (decoparts != null && routineParam != null)
		{
			((ParadeBase)decoparts).Finish(routineParam.useFlag);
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
		routineParam = (ParadeBase.RoutineParam)param_;
		unique = decoparts.GetComponent<ParadeBase>();

		Vector3 fromPosition = routineParam.entryPoint;
		Vector3 toPosition  = routineParam.actionPoint;

		GotoRunningLinerNoNormalize(fromPosition);
		yield return null;
		GotoRunningLinerNoNormalize(toPosition);
		yield return null;

		// The facing before the jump depends on whether the parade is turned.
		if( unique.IsTurned() )
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}

		var pos = unique.UpdatePosition(character.gameObject, routineParam.index);
		PlayJumpMotionAsync(pos);
		yield return null;

		unique.SetSitDown(routineParam.index, true, character);
		PlayLoop(CharaAnime.Wait);
		yield return null;

		// Follows the parade each frame until it reports FINISH, whether the parade got there on
		// its own or through ReqFinish after an abort.
		while( !unique.IsState(ParadeBase.State.FINISH) )
		{
			if (RequestingAbort())
			{
				unique.ReqFinish();
				break;
			}

			character.transform.localPosition = unique.UpdatePosition(character.gameObject, routineParam.index);

			var ride = unique.GetRideCar(routineParam.index);
			ParadeCarBase car = null;
			// Without a ride or a car, the character keeps its last facing and animation while
			// still following the seat position.
			if( ride != null )  car = ride.car;
			if( car != null )
			{
				character.Direction = car.GetNowDirection();
				PlayLoop( car.GetCharaAnime() );
			}
			yield return null;
		}
		yield return null;
	}

}
