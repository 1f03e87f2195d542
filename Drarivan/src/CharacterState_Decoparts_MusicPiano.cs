/*
 * Plays the piano decoration. The character is placed directly at the entry point beside the
 * piano, turned toward it with its shadow hidden, and loops the Piano animation while the
 * decoration plays its sound. This lasts m_param.time seconds or until an abort is requested. The
 * sound is then stopped and the character walks back to the entry point. OnDecopartsMoving clears
 * playing and calls the decoration's OnFinish before the base moving routine.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_MusicPiano : CharacterState_DecopartsBase
{
	private DecoMusicPiano.RoutineParam m_param;

	private	Vector3				defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_MusicPiano( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_MusicPiano )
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
		m_param = (DecoMusicPiano.RoutineParam)param_;

		Vector3 basePosition = decoparts.transform.localPosition;
		DecoMusicPiano	trumpet = ( DecoMusicPiano ) decoparts;

		Vector3 fromPosition = basePosition + m_param.entryPoint;
		// SetPosition places the character at once, so no route is walked to reach the piano.
		SetPosition( fromPosition );

		HideShadow();

		if( decoparts.IsTurned() )
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		animeManager.PlayLoop( CharaAnime.Piano );
		trumpet.PlaySound();

		float t = m_param.time;
		// An abort only breaks out of the countdown, so StopSound and the walk back still run.
		while( t > 0.0f )
		{
			if( RequestingAbort() )
			{
				break;
			}

			t-=Time.deltaTime;
			yield return null;
		}

		trumpet.StopSound();
		PlayLoop( CharaAnime.Wait );
		yield return null;

		RestoreShadow();

		GotoWalkLinerNoNormalize( fromPosition, null, 1.0f );

		yield return null;
	}

	/// <summary>
	/// When entering, the character is set to Back plus Right if objManager has turned, otherwise
	/// Left. When leaving, it is set to Front with the sides swapped.
	/// </summary>
	private void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		if( IsEnteringRoom )
		{
			character.SetBack();

			if( objManager.HasTurned )
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
		else
		{
			character.SetFront();

			if( objManager.HasTurned )
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
	}
}
