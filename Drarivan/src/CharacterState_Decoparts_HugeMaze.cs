/*
 * Plays a maze run. Each step in m_Param.actions is acted out in order: a stay-and-play, a jump,
 * or a looped move with rotation. At the goal the bell rings and Glad plays. _Finish then walks
 * back through the actions from the last one until a step flagged isEnd, goes to endPoint,
 * releases the item and heads to exitPoint. m_CurrentState tracks the phase. _Finish sets it to
 * ABORT once it has released the item, so OnFinished knows not to release it again.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 巨大迷路: 経路の動作を順に演じてゴールで鐘を鳴らし、isEnd の地点まで引き返して出口へ向かう
/// </summary>
public class CharacterState_Decoparts_HugeMaze : CharacterState_DecopartsBase
{
	private			HugeMaze				m_Deco;
	private			HugeMaze.RoutineParam	m_Param;
	private			HugeMaze.MoveState		m_CurrentState;

	public CharacterState_Decoparts_HugeMaze( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_HugeMaze )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		playing		= false;
		// The route is released once, here or on the way out in _Finish.
		if( m_Deco != null && m_Param != null && m_CurrentState != HugeMaze.MoveState.ABORT )
		{
			m_Deco.Finish( m_Param.useMask );
			m_Deco.StopBellAnimation();
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Deco			= ( HugeMaze )decoparts;
		m_Param			= ( HugeMaze.RoutineParam )param_;
		m_CurrentState	= HugeMaze.MoveState.ACTION;
		playing			= true;

		RunAsyncAndBlockedResume( _Action() );
		yield return null;

		m_CurrentState	= HugeMaze.MoveState.FINISH;
		RunAsyncAndBlockedResume( _Finish() );
		yield return null;
	}

	private IEnumerator _Action()
	{
		foreach( HugeMaze.ActionParam action in m_Param.actions )
		{
			if( RequestingAbort() ) yield break;

			Vector3		fromPosition		= GetPosition();
			Vector3		toPosition			= action.p;
			// When m_Deco.IsTurned() is true the step's rotation is negated, so a charaRotate of
			// 15 becomes -15.
			float		charaRotate			= ( !m_Deco.IsTurned() ) ? action.charaRotate : -action.charaRotate;

			// The side depends on whether the move heads toward a smaller x. An isRight step flips
			// that choice through the XOR.
			character.SetLeftOrRight( ( fromPosition.x > toPosition.x ) ^ action.isRight );
			character.SetFrontOrBack( action.isFront );
			animeManager.UpdateImage();

			if( action.isStay )
			{
				// その場で actionCount 回演じる; actionRate scales how long each play lasts.
				SetPosition( toPosition );
				for( int i = 0; i < action.actionCount && !RequestingAbort(); i++ )
				{
					PlayAnimeAndWaitTime( action.anime, animeManager.GetAnimeLength( action.anime ) * action.actionRate );
					yield return null;
				}
			}
			else if( action.isJump )
			{
				PlayJumpMotionAsync( toPosition, DEFAULT_JUMP_SPEED * action.speed );
				yield return null;
			}
			else
			{
				// The duration is the 2D distance divided by speed. A move of 3 in x and 4 in y at
				// speed 2 lasts 2.5, and z is ignored because of the Vector2 cast.
				PlayLoopAnimeAndTransformAsync( action.anime, toPosition, charaRotate, ((Vector2)( toPosition - fromPosition )).magnitude / action.speed );
				yield return null;
			}
		}
		SetRotate( 0f );

		// ゴール
		m_Deco.PlayBellAnimation();
		PlayAnimeAsync( CharaAnime.Glad );
		yield return null;
	}

	private IEnumerator _Finish()
	{
		// An abort in _Action leaves by yield break before its SetRotate(0), so the rotation is
		// also cleared here.
		SetRotate( 0f );
		// Walks back along the route until the first step marked isEnd, then to endPoint.
		for( int i = m_Param.actions.Count - 1; i >= 0; i-- )
		{
			// With no step marked isEnd, every action point is revisited in reverse order before
			// endPoint.
			if( m_Param.actions[i].isEnd ) break;
			SetLookDirection( m_Param.actions[i].p );
			KeepGotoNoNormalize( m_Param.actions[i].p );
			yield return null;
		}

		SetLookDirection( m_Param.endPoint );
		KeepGotoNoNormalize( m_Param.endPoint );
		yield return null;

		m_Deco.Finish( m_Param.useMask );
		m_Deco.StopBellAnimation();
		m_CurrentState	= HugeMaze.MoveState.ABORT;

		SetLookDirection( m_Param.exitPoint );
		KeepGotoNoNormalize( m_Param.exitPoint );
		yield return null;
	}
}
