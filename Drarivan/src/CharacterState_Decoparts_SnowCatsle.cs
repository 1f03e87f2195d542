/*
 * Has a character walk to the snow castle's action point, spend time there and walk back to the
 * entry point. If param.fixedFlag is set, it does rounds of picking up and putting snow. Otherwise
 * a roll against sleepPro picks crouching or sleeping for a random time. The castle is finished
 * with param.useMask when the state ends or the castle is moved.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnowCatsle : CharacterState_DecopartsBase
{
	SnowCatsle	snowCatsle = null;
	SnowCatsle.RoutineParam	param = null;

	public CharacterState_Decoparts_SnowCatsle( Character chara, CharacterAnimeManager anime, object param, bool resume) : base( chara, anime, CharacterState.Decoparts_SnowCatsle)
	{
	}
	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null && param != null)
		{
			((SnowCatsle)decoparts).Finish( param.useMask);
		}
	}
	protected override IEnumerator OnDecopartsMoving ()
	{
		if( snowCatsle != null && param != null)
		{
			snowCatsle.Finish( param.useMask);
		}

		return base.OnDecopartsMoving ();
	}

	protected override IEnumerator DecopartsRoutine( object _param, bool resumed)
	{
		param = (SnowCatsle.RoutineParam)_param;
		snowCatsle = (SnowCatsle)decoparts;

		Vector3  basePosition = decoparts.transform.localPosition;
		Vector3  entryPosition = basePosition + param.entryPoint;
		Vector3  actionPosition = basePosition + param.actionPoint;

		character.SetFront();

		SetDirection( false);

		GotoWalkLinerNoNormalize( actionPosition);
		yield return null;

		// sleepPro acts as a percentage: Random.Range(0, 100) gives 0 to 99 and anything above
		// sleepPro crouches, so sleepPro 30 sleeps on 31 rolls in 100.
		int random = param.sleepPro;

		if( param.fixedFlag)
		{
			// Each round is one Pickup then action_count Put animations. Both counts come from
			// integer Random.Range, which excludes the maximum, and an abort request stops both
			// loops.
			for( int term_count = Random.Range( param.minTermCount, param.maxTermCount), term_playCount = 0; term_playCount < term_count && RequestingAbort() == false; ++term_playCount)
			{
				SetLookDirection( decoparts.GetCenter());
				PlayAnimeAsync( CharaAnime.Pickup, false);
				yield return null;
				
				for( int action_count = Random.Range( param.minActionCount, param.maxActionCount), action_playCount = 0; action_playCount < action_count && RequestingAbort() == false; ++action_playCount)
				{
					SetLookDirection( decoparts.GetCenter());
					PlayAnimeAsync( CharaAnime.Put, false);
					yield return null;
				}
			}
		}
		else if( Random.Range(0, 100) > random)
		{
			animeManager.PlayLoop( CharaAnime.Crouch, false);
			WaitForSecondWithRequestingAbort( Random.Range( param.minActionTime, param.maxActionTime));
			yield return null;
		}
		else
		{
			SetLookDirectionLR( decoparts.transform.localPosition, true);
			PlayAnimeAsync( CharaAnime.SleepBegin, false);
			yield return null;
			
			animeManager.PlayLoop( CharaAnime.SleepingOpenEye, false);
			WaitForSecondWithRequestingAbort( Random.Range( param.minActionTime, param.maxActionTime));
			yield return null;
		}

		GotoWalkLiner( entryPosition);
		yield return null;
	}
}
