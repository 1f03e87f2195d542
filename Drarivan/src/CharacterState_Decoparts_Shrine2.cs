/*
 * Pairs two characters at a shrine decoration. Each one runs through toSitPoints to its sit point,
 * registers with Assign, and waits up to maxWaitTimeSec for GetPartner to return another state.
 * With a partner it turns to one side, starts the shrine BGM, crouches for sitTimeSec, stops the
 * BGM and reacts; alone, it plays Heartbroken. Either way it calls Release and walks out through
 * toExitPoints to exitPoint, and OnFinished also calls Release and Finish so an interrupted state
 * still reports to the shrine.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Shrine2 : CharacterState_DecopartsBase
{
	private			Shrine2					m_Decoparts;
	private			Shrine2.RoutineParam	m_Param;

	/// <summary>
	/// Copied from the param in DecopartsRoutine so that OnDecopartsMoving can snap the character
	/// back to it.
	/// </summary>
	private			Vector3					m_EntryPos;

	public CharacterState_Decoparts_Shrine2( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_Shrine2 )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		RestoreShadow();

		if( m_Decoparts != null && m_Param != null )
		{
			m_Decoparts.Release( this, m_Param );
			m_Decoparts.Finish( m_Param.useMask, m_Param.characterIndex );
		}
	}
	
	// 降りるときに自動で呼ばれます
	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition( m_EntryPos );

		RestoreShadow();

		if( decoparts != null )
		{
			// Resets the decoration's scale and rotation before it is moved.
			decoparts.transform.localScale		= Vector3.one;
			decoparts.transform.localRotation	= Quaternion.Euler(Vector3.zero);
		}
		
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	// ここからが本舞台
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Decoparts		= (Shrine2)decoparts;
		m_Param			= (Shrine2.RoutineParam)param_;
		m_EntryPos		= m_Param.entryPoint;

		var decoPos	= m_Decoparts.transform.localPosition;

		foreach( var p in m_Param.toSitPoints )
		{
			GotoRunningLinerNoNormalize( p );
			yield return null;
		}

		GotoRunningLinerNoNormalize( m_Param.sitPoint );
		yield return null;

		m_Decoparts.Assign( this, m_Param );

		RunAsyncAndBlockedResume( _Wait() );
		yield return null;

		// 祈りの待機の情報を取ると呼びかける
		if( !RequestingAbort() && _GetPartner() != null )
		{
			// Faces Left on a turned shrine and Right otherwise.
			if( m_Decoparts.IsTurned() )
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
			WaitForSecondWithRequestingAbort( 1.0f );
			yield return null;

			m_Decoparts.RequestPlayBGM();
			yield return null;

			animeManager.PlayLoop( CharaAnime.Crouch, false );

			WaitForSecondWithRequestingAbort( m_Param.sitTimeSec );
			yield return null;

			m_Decoparts.RequestStopBGM();
			yield return null;

			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
		}

		m_Decoparts.Release( this, m_Param );
		playing = false;

		// 戻る
		foreach( var p in m_Param.toExitPoints )
		{
			GotoWalkLinerNoNormalize( p );
			yield return null;
		}
		
		GotoWalkLinerNoNormalize( m_Param.exitPoint );
		yield return null;
	}

	private CharacterState_Decoparts_Shrine2 _GetPartner()
	{
		return m_Decoparts.GetPartner( m_Param );
	}

	private IEnumerator _Wait()
	{
		animeManager.PlayLoop( CharaAnime.Wait, false );

		float		actionTimer		= 0.0f;
		float		limit			= m_Param.maxWaitTimeSec;

		// Ends when a partner appears, on abort, or when limit runs out.
		while( _GetPartner() == null && !RequestingAbort() && limit > 0.0f )
		{
			float	dt		= Time.deltaTime;

			actionTimer		-= dt;
			limit			-= dt;

			// actionTimer starts at 0, so the first frame already fires; after that it fires every
			// waitActionInterval.
			if( actionTimer < 0.0f )
			{
				// If no character is heading to the decoration, one free character is sent toward
				// it; otherwise limit changes by half of actionTimer, which is negative here, so
				// -0.02 removes 0.01 s.
				if( decoparts.GetGotoDecopartsChara() == 0 )
				{
					character.GotoFreeCatToDecoparts( objManager, false, 1 );
				}
				else
				{
					limit	+= actionTimer * 0.5f;
				}

				var beforeDirection = character.Direction;
				
				character.SetLeftOrRight( Random.Range(0,2) == 0 );
				character.SetFrontOrBack( Random.Range(0,2) == 0 );

				actionTimer			= m_Param.waitActionInterval;

				// The image is refreshed only when the random turn changed the direction.
				if( character.Direction != beforeDirection )
				{
					animeManager.UpdateImage();
				}
			}

			yield return null;
		}

		if( _GetPartner() == null )
		{
			PlayAnimeAsync( CharaAnime.Heartbroken, 3 );
			yield return null;
		}
	}
}
