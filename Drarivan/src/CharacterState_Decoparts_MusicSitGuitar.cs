/*
 * Plays the acoustic guitar decoration while seated. The character runs along movePoints, which
 * are offsets from the decoration's local position. It then slides onto the sit point and
 * alternates two short animations while the guitar sounds, for m_param.time seconds or until an
 * abort. Finally it slides to the last move point and walks back to the entry point. The guitar is
 * registered and its sound started only while the character is seated, and both are undone before
 * it stands. SitDownAction and SitUpAction are the 0.2-second position blends used for the seat
 * transitions.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_MusicSitGuitar : CharacterState_DecopartsBase
{
	private DecoMusicAcousticGuitar.RoutineParam m_param;

	private	Vector3				defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_MusicSitGuitar( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_MusicSitGuitar )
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
		m_param = (DecoMusicAcousticGuitar.RoutineParam)param_;

		Vector3 basePosition = decoparts.transform.localPosition;

		DecoMusicAcousticGuitar	guitar = ( DecoMusicAcousticGuitar ) decoparts;

		Vector3 fromPosition = basePosition + m_param.entryPoint;
		// endPosition reads the last move point, so movePoints needs at least one entry; an empty
		// array throws here.
		Vector3 endPosition = basePosition + m_param.movePoints[m_param.movePoints.Length-1];

		foreach( Vector3 p in m_param.movePoints )
		{
			GotoRunningLinerNoNormalize( basePosition + p );
			yield return null;
		}

		HideShadow();

		if( decoparts.IsTurned() == false )
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		// The routine blocks on the sit-down blend, so the guitar only starts once the character
		// is on sitPoint.
		RunAsyncAndBlockedResume( SitDownAction( basePosition + m_param.sitPoint ) );
		yield return null;

		guitar.PlaySound();
		guitar.RegistGuitar();

		PlayAnimeAsync( CharaAnime.TeaPourEnd );
		yield return null;

		WaitForSecondWithRequestingAbort(0.5f);
		yield return null;

		float t = m_param.time;
		// The timing uses Time.fixedTime. For example, with t = 5 the loop keeps going while
		// fixedTime is at most startTime + 5. Aborts are checked only between full
		// TeaPourBegin/TeaPourEnd pairs, so a pair always plays to the end.
		float startTime = Time.fixedTime;
		while( startTime + t >= Time.fixedTime )
		{
			if( RequestingAbort() )
			{
				break;
			}

			PlayAnimeAsync( CharaAnime.TeaPourBegin, 1 );
			yield return null;

			PlayAnimeAsync( CharaAnime.TeaPourEnd );
			yield return null;
		}
		guitar.StopSound();
		guitar.UnregistGuitar();

		PlayLoop( CharaAnime.Sit2 );

		WaitForSecondWithRequestingAbort( 0.2f );
		yield return null;

		RunAsyncAndBlockedResume( SitUpAction( endPosition ) );
		yield return null;

		RestoreShadow();

		GotoWalkLinerNoNormalize( fromPosition, null, 1.0f );

		yield return null;
	}

	IEnumerator	SitDownAction( Vector3 targetPos )
	{
		Vector3 basePos = GetPosition();

		float t = 0;
		float time = 0.2f;

		animeManager.Play( CharaAnime.Sitdown );
		while( t < time )
		{
			t += Time.deltaTime;
			// t / time can pass 1 on the last frame, but Vector3.Lerp clamps it. The SetPosition
			// after the loop pins the exact target. For example, with deltaTime 0.05 the steps are
			// 0.25, 0.5, 0.75 and 1.0.
			SetPosition( Vector3.Lerp( basePos, targetPos, t / time ) );

			yield return null;
		}

		SetPosition( targetPos );

		PlayLoop( CharaAnime.Sit2 );

		// The Sit2 pose is held for another 0.2 seconds before returning to the caller.
		t = 0.2f;
		while( t > 0.0f )
		{
			t-=Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator	SitUpAction( Vector3 targetPos )
	{
		float time = 0.2f;
		Vector3 basePos = GetPosition();
		animeManager.Play( CharaAnime.Situp );

		float t = 0;

		while( t < time )
		{
			t += Time.deltaTime;
			// Same clamped blend as SitDownAction, this time from the seat back to targetPos, the
			// last move point.
			SetPosition( Vector3.Lerp( basePos, targetPos, t / time ) );

			yield return null;
		}

		SetPosition( targetPos );

		PlayLoop( CharaAnime.Wait );

		yield return null;
	}
}
