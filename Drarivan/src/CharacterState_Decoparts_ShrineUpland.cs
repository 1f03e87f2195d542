/*
 * Plays a character's visit to a shrine decoration as a small state machine: WAIT moves straight
 * to ACTION, ACTION walks through the param's action list, FINISH walks back and leaves, and ABORT
 * ends the loop. The param comes from the decoration's Assign call, not from the routine argument.
 * m_Released stops OnFinished and OnDecopartsMoving from calling Finish again once it has already
 * been called by either of them or by _Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ShrineUpland : CharacterState_DecopartsBase
{
	private			ShrineUpland				m_Deco;
	private			ShrineUpland.RoutineParam	m_Param;
	private			ShrineUpland.MoveState		m_CurrentState;
	private			bool						m_Released;

	public CharacterState_Decoparts_ShrineUpland( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_ShrineUpland )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		playing		= false;

		if( !m_Released && m_Deco != null && m_Param != null )
		{
			m_Released	= true;
			m_Deco.Finish( m_Param.useMask );
			m_Deco.StopBellAnimation();
		}
	}

	// 降りるときに自動で呼ばれます
	protected override IEnumerator OnDecopartsMoving()
	{
		playing		= false;

		if( !m_Released && m_Deco != null && m_Param != null )
		{
			m_Released	= true;
			m_Deco.Finish( m_Param.useMask );
			m_Deco.StopBellAnimation();
		}

		return base.OnDecopartsMoving();
	}

	// ここからが本舞台
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Deco			= decoparts.GetComponent<ShrineUpland>();
		m_Param			= m_Deco.Assign( character );
		m_Released		= false;

		m_CurrentState = ShrineUpland.MoveState.WAIT;

		m_Deco.Accept();

		playing			= true;

		// Each pass runs the handler for the current state, and the handler sets the next state;
		// an unknown state becomes ABORT.
		while( !RequestingAbort() )
		{
			switch( m_CurrentState )
			{
			// 祈りモーションへの移行待ち
			case ShrineUpland.MoveState.WAIT :
				RunAsyncAndBlockedResume( _Wait() );
				yield return null;
				break;

			// 常設アニメ
			case ShrineUpland.MoveState.ACTION :
				RunAsyncAndBlockedResume( _Action() );
				yield return null;
				break;

			// 終了モーション
			case ShrineUpland.MoveState.FINISH :
				RunAsyncAndBlockedResume( _Finish() );
				yield return null;
				break;

			default :
				m_CurrentState	= ShrineUpland.MoveState.ABORT;
				yield return null;
				break;
			}

			if( m_CurrentState == ShrineUpland.MoveState.ABORT )
			{
				playing = false;
				break;
			}
		}

		yield return null;
	}

	//--------------------------------------
	// Private
	//--------------------------------------

	private IEnumerator _Wait()
	{
		m_CurrentState		= ShrineUpland.MoveState.ACTION;

		yield return null;
	}

	private IEnumerator _Action()
	{
		// Walks the actions in list order and skips null entries.
		if( m_Param.actions.Count > 0 && m_Param.actions != null )
		{
			int				index					= 0;

			while( index < m_Param.actions.ToArray().Length )
			{
				if( m_Param.actions[index] != null )
				{
					ShrineUpland.ActionParam action	= m_Param.actions[index];
					Vector3		fromPosition		= GetPosition();
					Vector3		toPosition			= action.p;
					// Rotation is mirrored when the shrine is turned.
					float		charaRotate			= ( !m_Deco.IsTurned() ) ? action.charaRotate : -action.charaRotate;
					float		speed				= action.speed;


					var beforeDirection = character.Direction;
					// Faces toward the target, and isRight flips the side: moving to a smaller x
					// with isRight false faces left.
					character.SetLeftOrRight( ( fromPosition.x > toPosition.x ) ^ action.isRight );
					character.SetFrontOrBack( action.isFront );
					var currentDirection = character.Direction;

					if( currentDirection != beforeDirection )
					{
						animeManager.UpdateImage();
					}

					// Stay actions snap to the point and run a sub-routine chosen by anime: Wait
					// runs _Worship and Sing runs _View, while any other anime only snaps.
					if( action.isStay )
					{
						SetPosition( toPosition );
						switch( action.anime )
						{
						case CharaAnime.Wait:
							RunAsyncAndBlockedResume( _Worship() );
							yield return null;
							break;
						case CharaAnime.Sing:
							RunAsyncAndBlockedResume( _View() );
							yield return null;
							break;
						}
					}
					else
					{
						// Move duration is the XY distance divided by speed: a move of (3, 4) at
						// speed 2 takes 2.5 s, and any z difference is ignored.
						PlayLoopAnimeAndTransformAsync( action.anime, toPosition, charaRotate, ((Vector2)( toPosition - fromPosition )).magnitude / speed );
					}

					yield return null;
				}
				index++;
			}
		}
		m_CurrentState		= ShrineUpland.MoveState.FINISH;

		yield return null;
	}

	private IEnumerator _Finish()
	{
		// Reverses the action list in place so the way back runs last to first, stopping at the
		// first action marked isEnd.
		m_Param.actions.Reverse();

		foreach( var action in m_Param.actions )
		{
			if( action.isEnd ) break;

			SetLookDirection( action.p );
			KeepGotoNoNormalize( action.p );

			yield return null;
		}

		SetLookDirection( m_Param.endPoint );
		KeepGotoNoNormalize( m_Param.endPoint );

		yield return null;

		// Marked released before Finish so that a later OnFinished does not repeat it.
		m_Released			= true;
		m_Deco.Finish( m_Param.useMask );

		SetLookDirection( m_Param.exitPoint );
		KeepGotoNoNormalize( m_Param.exitPoint );

		yield return null;

		m_CurrentState		= ShrineUpland.MoveState.ABORT;

		yield return null;
	}

	/// <summary>
	/// Rings the bell, plays PaintNonBlush, then holds Wait for three seconds unless aborted.
	/// </summary>
	private IEnumerator _Worship()
	{
		m_Deco.PlayBellAnimation();

		PlayAnimeAsync( CharaAnime.PaintNonBlush );
		yield return null;

		animeManager.PlayLoop( CharaAnime.Wait, false );

		WaitForSecondWithRequestingAbort( 3f );
		yield return null;
	}

	private IEnumerator _View()
	{
		// 繰り返す回数
		int		actionCount		= 4;

		while( actionCount > 0 )
		{
			LookAround( 2.0f );
			yield return null;

			animeManager.PlayLoop( CharaAnime.Wait, false );

			WaitForSecondWithRequestingAbort( 1.0f );
			yield return null;

			// 0 and 3 play FarmCare and 2 and 4 play GladMute2, two in five each, which leaves
			// Sing one in five.
			switch( UnityEngine.Random.Range( 0, 5 ) )
			{
			default :
			case 0 :
			case 3 :
				PlayAnimeAsync( CharaAnime.FarmCare );
				yield return null;
				break;

			case 1 :
				PlayAnimeAsync( CharaAnime.Sing, 4 );
				yield return null;
				break;

			case 2 :
			case 4 :
				PlayAnimeAsync( CharaAnime.GladMute2, 2 );
				yield return null;
				break;
			}

			actionCount--;
			yield return null;
		}

		yield return null;
	}
}
