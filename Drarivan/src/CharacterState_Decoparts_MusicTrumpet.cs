/*
 * Plays the trumpet decoration. The character runs along movePoints, which are offsets from the
 * decoration's local position, faces Right or Left by the turned flag, and loops FishWait while
 * the trumpet sounds. This lasts m_param.time seconds or until an abort is requested. It then
 * stops and unregisters the trumpet, returns to Wait and walks back to the entry point.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_MusicTrumpet : CharacterState_DecopartsBase
{
	private DecoMusicTrumpet.RoutineParam m_param;

	private	Vector3				defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_MusicTrumpet( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_MusicTrumpet )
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
		m_param = (DecoMusicTrumpet.RoutineParam)param_;

		Vector3 basePosition = decoparts.transform.localPosition;
		DecoMusicTrumpet	trumpet = ( DecoMusicTrumpet ) decoparts;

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

		// Sound start and registration are paired with StopSound and UnregistTrumpet after the
		// countdown.
		trumpet.PlaySound();
		trumpet.RegistTrumpet();

		PlayLoop( CharaAnime.FishWait );

		float t = m_param.time;

		// The countdown is reduced by frame time. An abort only ends it early; cleanup and the
		// walk back still follow.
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
		trumpet.UnregistTrumpet();

		PlayLoop( CharaAnime.Wait );

		yield return null;

		GotoWalkLinerNoNormalize( fromPosition, null, 1.0f );

		yield return null;
	}
}
