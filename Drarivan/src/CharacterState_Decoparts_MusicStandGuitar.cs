/*
 * Plays the electric guitar decoration while standing. The character runs along movePoints, which
 * are offsets from the decoration's local position, and faces according to the decoration's turned
 * flag. It then plays the guitar sound with the FishingCatching loop for m_param.time seconds or
 * until an abort is requested. After two short waits it stops the sound, unregisters the guitar
 * and walks back to the entry point.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_MusicStandGuitar : CharacterState_DecopartsBase
{
	private DecoMusicElectricGuitar.RoutineParam m_param;

	private	Vector3				defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_MusicStandGuitar( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_MusicStandGuitar )
	{
	}

	public override void OnFinished()
	{
		GotoWalkLiner( defaultPosition );
		RestoreShadow();
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		playing = false;

		if( decoparts != null )
		{
			decoparts.OnFinish();
		}

		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine( System.Object param_, bool resumed )
	{
		m_param = (DecoMusicElectricGuitar.RoutineParam)param_;

		Vector3 basePosition = decoparts.transform.localPosition;

		DecoMusicElectricGuitar	guitar = ( DecoMusicElectricGuitar ) decoparts;

		Vector3 fromPosition = basePosition + m_param.entryPoint;

		foreach( Vector3 p in m_param.movePoints )
		{
			GotoRunningLinerNoNormalize( basePosition + p );
			yield return null;
		}

		if( decoparts.IsTurned() == false )
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		// Starting the sound and registering the guitar happen together, and they are undone
		// together after the countdown.
		guitar.PlaySound();
		guitar.RegistGuitar();

		PlayLoop( CharaAnime.FishingCatching );

		float t = m_param.time;

		// An abort breaks out of the countdown early, but the sound is still stopped and the
		// guitar unregistered below.
		while( t > 0.0f )
		{
			if( RequestingAbort() )
			{
				break;
			}

			t-=Time.deltaTime;
			yield return null;
		}

		WaitForSecondWithRequestingAbort( 0.5f );

		yield return null;

		guitar.StopSound();
		guitar.UnregistGuitar();

		WaitForSecondWithRequestingAbort( 0.2f );
		yield return null;

		// fromPosition is the entry point relative to the decoration, so the character leaves the
		// way it came in.
		GotoWalkLinerNoNormalize( fromPosition, null, 1.0f );

		yield return null;
	}
}
