/*
 * Drives a character through a visit to an Xmas15HugeTree decoration. The character runs to the
 * entry point and waits in a looping glad pose for twice the tree's waitTimeOnTop. CType then
 * picks one of three routes, and the visit ends with one random reaction animation. Each route
 * goes to the middle point, then to the action point, and holds there for GetPlayTime with playing
 * set true before returning to the entry point. The BOOT variant tilts the character. OnFinished
 * and OnDecopartsMoving both reset the tilt and the shadow, and OnDecopartsMoving uses m_EndPoint
 * to place the character next to the moved decoration.
 */
using UnityEngine;
using System.Collections;


public class CharacterState_Decoparts_Xmas15HugeTree : CharacterState_DecopartsBase
{
	private Xmas15HugeTree.RoutineParam		m_Param;
	private Xmas15HugeTree					m_Decoparts;

	/// <summary>
	/// Offset from the decoration's local position. It stays zero until DecopartsRoutine copies
	/// endPoint from the param.
	/// </summary>
	private Vector3							m_EndPoint = Vector3.zero;

	// -------------------------------------------------------
	public CharacterState_Decoparts_Xmas15HugeTree( Character chara, CharacterAnimeManager anime, object param, bool resume ) 
		: base ( chara, anime, CharacterState.Decoparts_Xmas15HugeTree ) {}


	// -------------------------------------------------------
	// override
	// -------------------------------------------------------
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		// Clears any tilt left by the BOOT variant when the state ends partway through.
		SetRotate( 0f );
		animeManager.SetActiveShadow( true );

		// m_Param is null if the state ends before DecopartsRoutine ran.
		if (decoparts != null && m_Param != null)
		{
			( (Xmas15HugeTree)decoparts ).Finish( m_Param.useFlag, m_Param.index );
		}
	}
	// -------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate( 0f );
		animeManager.SetActiveShadow( true );

		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

			( (Xmas15HugeTree)decoparts ).KillPlay();

			// Places the character at the end point relative to the decoration's new local
			// position.
			SetPosition( decoparts.transform.localPosition + m_EndPoint );
		}

		// This method contains no yield, so it is not an iterator. The resets above run as soon as
		// it is called, and the base enumerator is returned unchanged.
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Decoparts = (Xmas15HugeTree)decoparts;

		m_Param = (Xmas15HugeTree.RoutineParam)param_;

		var entryPoint = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		m_EndPoint		= m_Param.endPoint;

		GotoRunningLiner( entryPoint, false, true );

		animeManager.PlayLoop( CharaAnime.GladMute );

		// WaitForSeconds uses scaled game time. The wait is twice the tree's waitTimeOnTop.
		yield return new WaitForSeconds( m_Decoparts.waitTimeOnTop * 2f );

		Xmas15HugeTree.ActionType type = m_Param.CType;

		// A CType outside these three cases skips straight to the random animation.
		switch( type )
		{
			case Xmas15HugeTree.ActionType.SIT_ADDTIPS:
			{
				RunAsyncAndBlockedResume( _HugeTreeRoute( m_Param, m_Decoparts ) );
				yield return null;
			}break;

			case Xmas15HugeTree.ActionType.SIT_NORMAL:
			{
				RunAsyncAndBlockedResume( _NormalSitRoute( m_Param, m_Decoparts ) );
				yield return null;
			}break;

			case Xmas15HugeTree.ActionType.SING:
			{
				RunAsyncAndBlockedResume( _NormalSingRoute( m_Param, m_Decoparts ) );
				yield return null;
			}break;
		}

		RunAsyncAndBlockedResume( _RandomAnimation() );
		yield return null;
	}

	private IEnumerator _HugeTreeRoute( Xmas15HugeTree.RoutineParam pParam, Xmas15HugeTree decoparts )
	{
		m_Decoparts = decoparts;
		m_Param		= pParam;

		var entryPoint = m_Decoparts.transform.localPosition + m_Param.entryPoint;

		var middlePoint	= m_Decoparts.transform.localPosition + m_Param.middlePoint;

		var actionPoint	= m_Decoparts.transform.localPosition + m_Param.actionPoint;

		var data = m_Param.Tips;

		var type = data.PType;

		SetLookDirection( middlePoint );

		PlayJumpMotionAsync( middlePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;

		// rotTime is multiplied by elapsed seconds to give degrees of tilt. For example, rotTime
		// 90 over a SitTime of 1 second reaches about 90 degrees.
		float rotTime = m_Decoparts.RotateTime;

		var ignoreRotate = data.IgnoreRotate;

		m_Decoparts.HugeTreePlayBGM();
		data.TargetRotateClear();

		{
			// Faces Right when the action point lies right of the entry, otherwise Left. It adds
			// Front unless the entry is at least 0.3 above the action point, in which case it adds
			// BackRight. For example, entry.y 1.0 and action.y 0.5 give 1.0 < 0.8, which is false,
			// so BackRight.
			var sitDirection = 
			(
				  (entryPoint.x < actionPoint.x ? Character.DIRECTION.Right		: Character.DIRECTION.Left)
				| (entryPoint.y < actionPoint.y + 0.3f ? Character.DIRECTION.Front	: Character.DIRECTION.BackRight)
			);
			character.Direction = sitDirection;
		}

		animeManager.PlayLoop( type == Xmas15HugeTree.HugeTreeTipsType.BOOT ? CharaAnime.Glad : CharaAnime.Sitdown );

		{
			float t = 0;
			var time = m_Decoparts.SitTime;
			while( t < time )
			{
				t += Time.deltaTime;

				SetPosition( Vector3.Lerp( middlePoint, actionPoint, t / time ) );
				if( type == Xmas15HugeTree.HugeTreeTipsType.BOOT && !ignoreRotate )
				{
					// The tilt sign flips when the decoration is turned. Tilting is skipped
					// entirely when the tips data sets IgnoreRotate.
					character.transform.rotation = Quaternion.Euler( 0f, 0f, !m_Decoparts.IsTurned() ? 0f + (t * rotTime) : 0f - (t * rotTime) );
				}

				yield return null;
			}
		}

		if( type == Xmas15HugeTree.HugeTreeTipsType.BOOT )
		{
			// After the move, BOOT snaps to the final RotateZ, negated when turned. This happens
			// even with IgnoreRotate, because that flag is not checked here.
			character.transform.rotation = Quaternion.Euler( 0f, 0f, !m_Decoparts.IsTurned() ? data.RotateZ : -data.RotateZ );
		}

		animeManager.PlayLoop( type == Xmas15HugeTree.HugeTreeTipsType.BOOT ? CharaAnime.Glad : CharaAnime.Sit );

		SetPosition( actionPoint );

		// The tips data points at this character only while the play runs. It is cleared again
		// once the play ends.
		data.Actor		= this.character;

		playing = true;
		float playTime	= m_Decoparts.GetPlayTime();

		{
			float time		= 0f;
			float interval	= 0f;
			// An effect is created whenever interval is zero: once at the start, then after each
			// reset, which comes roughly every tenth of the play time. A 5-second play time gives
			// about one effect per 0.5 seconds, and each effect costs one extra frame.
			float timer		= playTime / 10.0f;
			// An abort request ends the play loop early, and the check after the loop then stops
			// the decoration's play.
			while( time < playTime && !RequestingAbort() )
			{
				time += Time.deltaTime;
				if( interval == 0f )
				{
					m_Decoparts.CreateEffect();
					yield return null;
				}

				interval += Time.deltaTime;
				if( interval > timer )
				{
					interval = 0f;
				}
				yield return null;
			}
		}
		yield return null;

		playing = false;
		if( RequestingAbort() )
		{
			m_Decoparts.KillPlay();
		}

		data.Actor = null;

		{
			var sitDirection = 
			(
				  (entryPoint.x < actionPoint.x ? Character.DIRECTION.Right		: Character.DIRECTION.Left)
				| (entryPoint.y < actionPoint.y + 0.3f ? Character.DIRECTION.Front	: Character.DIRECTION.BackRight)
			);
			character.Direction = sitDirection;
		}

		animeManager.PlayLoop( type == Xmas15HugeTree.HugeTreeTipsType.BOOT ? CharaAnime.TryingToSealEnd : CharaAnime.Situp );

		{
			float t = 0;
			var time = m_Decoparts.SitTime;
			while( t < time )
			{
				t += Time.deltaTime;

				SetPosition( Vector3.Lerp( actionPoint, middlePoint, t / time ) );
				if( type == Xmas15HugeTree.HugeTreeTipsType.BOOT && !ignoreRotate )
				{
					// Runs the tilt back from RotateZ toward zero while the character returns to
					// the middle point.
					character.transform.rotation = Quaternion.Euler( 0f, 0f, !m_Decoparts.IsTurned() ? data.RotateZ - (t * rotTime) : -data.RotateZ + (t * rotTime) );
				}
				yield return null;
			}
		}

		// Frame-based steps seldom land exactly on zero, so the remaining tilt is cleared
		// explicitly.
		SetRotate( 0f );

		SetPosition( middlePoint );
		SetLookDirection( entryPoint );

		PlayJumpMotionAsync( entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;
	}

	private IEnumerator _NormalSitRoute( Xmas15HugeTree.RoutineParam pParam, Xmas15HugeTree decoparts )
	{
		m_Decoparts = decoparts;
		m_Param		= pParam;

		var entryPoint = m_Decoparts.transform.localPosition + m_Param.entryPoint;

		var middlePoint	= m_Decoparts.transform.localPosition + m_Param.middlePoint;

		var actionPoint	= m_Decoparts.transform.localPosition + m_Param.actionPoint;

		SetLookDirection( middlePoint );

		GotoRunningLiner( middlePoint, false, true );
		yield return null;

		{
			var sitDirection = 
			(
				  (entryPoint.x < actionPoint.x ? Character.DIRECTION.Right		: Character.DIRECTION.Left)
				| (entryPoint.y < actionPoint.y + 0.3f ? Character.DIRECTION.Front	: Character.DIRECTION.BackRight)
			);
			character.Direction = sitDirection;
		}

		animeManager.PlayLoop( CharaAnime.Sitdown );

		{
			float t = 0;
			var time = m_Decoparts.SitTime;
			while( t < time )
			{
				t += Time.deltaTime;

				SetPosition( Vector3.Lerp( middlePoint, actionPoint, t / time ) );
				yield return null;
			}
		}

		animeManager.PlayLoop( CharaAnime.Sit );

		SetPosition( actionPoint );

		m_Decoparts.HugeTreePlayBGM();
		playing = true;
		// The play time comes from the decoration. playing stays true only for this wait.
		WaitForSecondWithRequestingAbort( m_Decoparts.GetPlayTime() );
		yield return null;

		playing = false;

		{
			var sitDirection = 
			(
				  (entryPoint.x < actionPoint.x ? Character.DIRECTION.Right		: Character.DIRECTION.Left)
				| (entryPoint.y < actionPoint.y + 0.3f ? Character.DIRECTION.Front	: Character.DIRECTION.BackRight)
			);
			character.Direction = sitDirection;
		}

		animeManager.PlayLoop( CharaAnime.Situp );

		{
			float t = 0;
			var time = m_Decoparts.SitTime;
			while( t < time )
			{
				t += Time.deltaTime;

				SetPosition( Vector3.Lerp( actionPoint, middlePoint, t / time ) );
				yield return null;
			}
		}

		SetPosition( middlePoint );
		SetLookDirection( entryPoint );

		GotoRunningLiner( entryPoint, false, true );
		yield return null;
	}

	private IEnumerator _NormalSingRoute( Xmas15HugeTree.RoutineParam pParam, Xmas15HugeTree decoparts )
	{
		m_Decoparts = decoparts;
		m_Param		= pParam;

		var entryPoint = m_Decoparts.transform.localPosition + m_Param.entryPoint;

		var middlePoint	= m_Decoparts.transform.localPosition + m_Param.middlePoint;

		var actionPoint	= m_Decoparts.transform.localPosition + m_Param.actionPoint;

		SetLookDirection( middlePoint );

		GotoRunningLiner( middlePoint, false, true );
		yield return null;

		var _direction = 
		(
			  (entryPoint.x < actionPoint.x ? Character.DIRECTION.Right : Character.DIRECTION.Left)
			| (entryPoint.y < actionPoint.y + 0.3f ? Character.DIRECTION.Front : Character.DIRECTION.BackRight)
		);
		character.Direction = _direction;

		animeManager.PlayLoop( CharaAnime.Sing );
		// Unlike the sit route, the singing route snaps straight onto the action point with no
		// transition.
		SetPosition( actionPoint );

		m_Decoparts.HugeTreePlayBGM();
		playing = true;
		WaitForSecondWithRequestingAbort( m_Decoparts.GetPlayTime() );
		yield return null;

		playing = false;

		SetLookDirection( entryPoint );
		GotoRunningLiner( entryPoint, false, true );
		yield return null;
	}

	private IEnumerator _RandomAnimation()
	{
		// The integer range 0 to 3 excludes 3, so the three cases are equally likely.
		switch( Random.Range( 0, 3 ) )
		{
			case 0:
			{
				PlayAnimeAsync( CharaAnime.Glad );
				yield return null;
			}break;

			case 1:
			{
				PlayAnimeAsync( CharaAnime.FarmCare );
				yield return null;
			}break;
			case 2:
			{
				PlayAnimeAsync( CharaAnime.Surprise );
				yield return null;
			}break;
		}
		yield return null;
	}
}
