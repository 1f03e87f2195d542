/*
 * Takes a character through a visit to a dog house. It runs to a start point, moves into a lying
 * pose, lies for a random time, moves out and returns to the entry point, then finishes the dog
 * house. The dog house and its parameters are kept in fields so that OnFinished and
 * OnDecopartsMoving can call Finish if the visit is cut short.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnoopyDogHouse : CharacterState_DecopartsBase
{
	SnoopyDogHouse		dogHouse = null;
	SnoopyDogHouse.RoutineParam	param = null;

	public CharacterState_Decoparts_SnoopyDogHouse(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnoopyDogHouse)
	{
	}
	public override void OnFinished()
	{
		if(dogHouse != null) dogHouse.Finish();
		base.OnFinished();
	}
	protected override IEnumerator OnDecopartsMoving ()
	{
		if(dogHouse != null) dogHouse.Finish();
		return base.OnDecopartsMoving ();
	}
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		param = (SnoopyDogHouse.RoutineParam)param_;
		dogHouse = (SnoopyDogHouse)decoparts;

		GotoRunningLinerNoNormalize( param.layStartPoint, false);
		yield return null;

		{
			Vector3  p = Vector3.zero;
			p = param.layPoint;
			SetLookDirection(p);
			PlayAnimeAndMoveAsync( CharaAnime.Lay, p, dogHouse.sittingTime);
			yield return null;
		}

		// Half the time the character turns toward the entry point while lying; otherwise it keeps
		// facing the lay point.
		if( Random.value < 0.5f)
		{
			SetLookDirection( param.entryPoint );
		}
		PlayLoop( CharaAnime.Lay);
		
		// Float Random.Range includes both ends, so minLayTime 2 and maxLayTime 5 give anything
		// from 2.0 to 5.0 seconds.
		float layTime = Random.Range( dogHouse.minLayTime, dogHouse.maxLayTime);
		WaitForSecondWithRequestingAbort( layTime);
		yield return null;


		{
			Vector3  p = Vector3.zero;
			p = param.layEndPoint;
			PlayAnimeAndMoveAsync( CharaAnime.Lay ,p, dogHouse.sittingTime);
			yield return null;
		}

		GotoRunningOrWalkNoNormalizeIfAbort( param.entryPoint);
		dogHouse.Finish();
	}
}
