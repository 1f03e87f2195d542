/*
 * Runs a step-ladder visit. The character jumps from the entry point onto the step point and
 * waits, then either sits at the sit point for a random time or looks around, and finally jumps
 * back and walks to the entry point. All three points are offsets from the decoration's local
 * position and are kept in fields, because the jump and main coroutines that DecopartsRoutine runs
 * in order read them.
 */
#pragma warning disable 1633

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StepLadder : CharacterState_DecopartsBase
{
	private StepLadder m_Deco;
	private StepLadder.RoutineParam m_Param;

	private Vector3 m_BasePos;
	private Vector3 m_EntryPos;
	private Vector3 m_ActionPos;
	private Vector3 m_SitPos;

	public CharacterState_Decoparts_StepLadder( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_StepLadder )
	{
	}

	/// <summary>
	/// Runs the base moving routine, then clears playing and restores the shadow that
	/// DecopartsRoutine changed for the ladder phases.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		playing = false;
		RestoreShadow();
		yield return null;
	}

	/// <summary>
	/// Restores the shadow after the base finish handling, which covers exits before
	/// DecopartsRoutine turns it back on, and then tells the ladder it is done.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();

		if( m_Deco != null )
		{
			m_Deco.Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Deco = (StepLadder)decoparts;
		m_Param = (StepLadder.RoutineParam)param_;

		m_BasePos = decoparts.transform.localPosition;
		m_EntryPos = m_BasePos + m_Param.entryPoint;
		m_ActionPos = m_BasePos + m_Param.stepPoint;
		m_SitPos = m_BasePos + m_Param.sitPoint;

		// The shadow is off and playing is set only for the three ladder phases; both are undone
		// before the walk back.
		SetDirection( false );
		animeManager.SetActiveShadow( false );
		playing = true;
		RunAsyncAndBlockedResume(_JumpTo());
		yield return null;
		RunAsyncAndBlockedResume(_MainRoutine());
		yield return null;
		RunAsyncAndBlockedResume(_JumpFrom());
		yield return null;
		playing = false;
		animeManager.SetActiveShadow( true );

		GotoWalkLinerNoNormalize( m_EntryPos );
		yield return null;
	}

	private IEnumerator _MainRoutine()
	{
		PlayLoop( CharaAnime.Wait );
		yield return null;
		WaitForSecondWithRequestingAbort( 1.0f );
		yield return null;
		PlayAnimeAsync( CharaAnime.GladMute, 2, false );
		yield return null;

		//	座ってる
		if( Random.value >= m_Param.sitParsent )
		{
			// Reached with a chance of about 1 - sitParsent, since Random.value lies in 0..1. For
			// example, a sitParsent of 0.3 sits about 70% of the time.
			SetDirection( true );
			Character.DIRECTION sitDirection;
			// An entry point left of the step point gives Right|Back, otherwise Left|Back.
			if( m_EntryPos.x < m_ActionPos.x )
			{
				sitDirection = Character.DIRECTION.Right | Character.DIRECTION.Back;
			}
			else
			{
				sitDirection = Character.DIRECTION.Left | Character.DIRECTION.Back;
			}

			character.Direction = sitDirection;
			PlayAnimeAndMoveAsync( CharaAnime.Sitdown, m_SitPos, - 1.0f );
			yield return null;
			WaitForSecondWithRequestingAbort( Random.Range( m_Param.minSitTime, m_Param.maxSitTime ) );
			yield return null;
			PlayAnimeAndMoveAsync( CharaAnime.Situp, m_ActionPos, - 1.0f );
			yield return null;
		}
		//	あたりを見てる
		else
		{
			float lookAroundTime = Random.Range( m_Param.lookAroundMinTime, m_Param.lookAroundMaxTime );
			LookAround( lookAroundTime );
			yield return null;
			PlayLoop( CharaAnime.Wait );
			yield return null;
			WaitForSecond( 0.5f );
			yield return null;
			PlayAnimeAsync( CharaAnime.FarmCare, 2, false );
			yield return null;
		}
	}

	private IEnumerator _JumpTo()
	{
		// The control point is the midpoint plus twice Character.JumpVector. For example, entry
		// (0,0,0) and step (2,0,0) give a control point of (1,0,0) plus 2·JumpVector.
		Bezier2 bezier = new Bezier2( m_EntryPos, (m_EntryPos + m_ActionPos) * 0.5f + (Character.JumpVector * 2), m_ActionPos );

		// Not turned: an entry left of the step gives Right|Front, otherwise Left|Back. Turned: an
		// entry right of the step gives Left|Front, otherwise Right|Back. The same facing is set
		// again before Jump2.
		if( m_Deco.IsTurned() == true )
		{
			character.Direction = ((m_EntryPos.x > m_ActionPos.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | ((m_EntryPos.x > m_ActionPos.x) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
		}
		else
		{
			character.Direction = ((m_EntryPos.x < m_ActionPos.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | ((m_EntryPos.x < m_ActionPos.x) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
		}
		PlayAnimeAsync( CharaAnime.Jump1, false );
		yield return null;
		if( m_Deco.IsTurned() == true )
		{
			character.Direction = ((m_EntryPos.x > m_ActionPos.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | ((m_EntryPos.x > m_ActionPos.x) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
		}
		else
		{
			character.Direction = ((m_EntryPos.x < m_ActionPos.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | ((m_EntryPos.x < m_ActionPos.x) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
		}
		animeManager.Play( CharaAnime.Jump2 , null , false );

		float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
		float now = 0.0f;
		// Position follows the curve at now/limit, so the jump lasts one Jump2 clip. The loop
		// stops short of time 1, so the end point is set afterwards.
		while( now < limit )
		{
			SetPosition( bezier.GetPointAtTime( now / limit ) );
			now += Time.deltaTime;
			yield return null;
		}
		SetPosition( bezier.GetPointAtTime( 1.0f ) );
		yield return null;
		animeManager.PlayLoop( CharaAnime.HalfSitting, false );
		yield return null;
		WaitForSecond( 0.2f );
		yield return null;
	}

	private IEnumerator _JumpFrom()
	{
		Bezier2 bezier = new Bezier2( m_ActionPos, (m_ActionPos + m_EntryPos) * 0.5f + (Character.JumpVector * 2), m_EntryPos );

		// Facing is the reverse of _JumpTo's in each case. For example, not turned with the entry
		// left of the step gives Left|Back.
		if( m_Deco.IsTurned() == true )
		{
			character.Direction = ((m_EntryPos.x > m_ActionPos.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | ((m_EntryPos.x > m_ActionPos.x) ? Character.DIRECTION.Back : Character.DIRECTION.Front);
		}
		else
		{
			character.Direction = ((m_EntryPos.x < m_ActionPos.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | ((m_EntryPos.x < m_ActionPos.x) ? Character.DIRECTION.Back : Character.DIRECTION.Front);
		}
		PlayAnimeAsync( CharaAnime.Jump1, false );
		yield return null;
		if( m_Deco.IsTurned() == true )
		{
			character.Direction = ((m_EntryPos.x > m_ActionPos.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | ((m_EntryPos.x > m_ActionPos.x) ? Character.DIRECTION.Back : Character.DIRECTION.Front);
		}
		else
		{
			character.Direction = ((m_EntryPos.x < m_ActionPos.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | ((m_EntryPos.x < m_ActionPos.x) ? Character.DIRECTION.Back : Character.DIRECTION.Front);
		}
		animeManager.Play( CharaAnime.Jump2 , null , false );

		float limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
		float now = 0.0f;
		while( now < limit )
		{
			SetPosition( bezier.GetPointAtTime( now / limit ) );
			now += Time.deltaTime;
			yield return null;
		}
		// Snaps to the entry point, which is the curve's end, because the loop never samples time
		// 1.
		SetPosition( m_EntryPos );
		PlayAnimeAsync( CharaAnime.Jump3, false );
		yield return null;
	}
}
