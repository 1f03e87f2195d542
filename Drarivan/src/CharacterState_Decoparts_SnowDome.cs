/*
 * Walks a character to the snow dome's sit point, crouches or sleeps for a random time between
 * OnActionStart and OnActionEnd on the dome, then walks back to the entry point. The dome is
 * finished with param.useMask when the state ends or the dome is moved. The move path also clears
 * playing and shows the shadow again.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnowDome : CharacterState_DecopartsBase
{
	SnowDome		m_deco = null;
	SnowDome.RoutineParam	param = null;

	public CharacterState_Decoparts_SnowDome(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnowDome)
	{
	}
	protected override IEnumerator OnDecopartsMoving ()
	{
		RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null, null);
		playing = false;
		animeManager.SetActiveShadow(true);
		if( m_deco != null)
		{
			m_deco.Finish( param.useMask);
		}
		yield return null;
	}
	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null && param != null)
		{
			((SnowDome)decoparts).Finish( param.useMask);
		}
	}
	protected override IEnumerator DecopartsRoutine( object _param, bool resumed)
	{
		// GetComponent returns null when decoparts has no SnowDome component.
		m_deco = decoparts.GetComponent<SnowDome>();
		param = (SnowDome.RoutineParam)_param;

		Vector3  basePosition = decoparts.transform.localPosition;
		Vector3  entryPoint = basePosition + param.entryPoint;
		Vector3  sitEndPoint = basePosition + param.sitPoint;

		character.SetFront();

		SetDirection(false);

		GotoWalkLinerNoNormalize( sitEndPoint);
		yield return null;

		m_deco.OnActionStart();

		int random = param.sleepPro;
		// A roll from 0 to 99 above sleepPro crouches and anything else sleeps; sleepPro 70 sleeps
		// on 71 rolls in 100.
		if( Random.Range(0, 100) > random)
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

		m_deco.OnActionEnd();

		GotoWalkLiner( entryPoint);
		yield return null;
	}
}
