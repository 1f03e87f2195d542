/*
 * Puts a character on a parade decoration and keeps it riding. The character runs to the entry
 * point, jumps to the action point, moves to the seat position the decoration returns for its
 * index, and sits. It then copies position, facing and loop animation from the decoration every
 * frame until the decoration reports FINISH or an abort is requested. The component and parameters
 * are kept in fields so OnFinished can pass useFlag back.
 */
#pragma warning disable 1633

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StarShooting : CharacterState_DecopartsBase
{
	private ParadeBase m_deco;
	private ParadeBase.RoutineParam m_param;
	private Vector3 m_entryPos;

	public CharacterState_Decoparts_StarShooting( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_StarShooting )
	{
	}

	/// <summary>
	/// Resets the decoration's scale to one and its rotation to identity, then runs the base moving
	/// routine.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if( decoparts != null )
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	public override void OnFinished()
	{
		RestoreShadow();
		if( decoparts != null && m_param != null )
		{
			m_deco.Finish( m_param.useFlag );
		}
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_deco = decoparts.GetComponent< ParadeBase >();
		m_param = (ParadeBase.RoutineParam)param_;

		var fromPosition = m_param.entryPoint;
		var toPosition = m_param.actionPoint;

		GotoRunningLinerNoNormalize( fromPosition, false );
		yield return null;

		//	登場モーション
		if( m_deco.IsTurned() == true )
		{
			// Turned decoration: the character faces BackRight for the jump, otherwise Back; after
			// landing, the same test picks Right or Left.
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		PlayJumpMotionAsync( toPosition );
		yield return null;

		//	No.4はちょっと向きちげーだよ
		if( m_deco.IsTurned() == true )
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		//	決められた位置まで移動する
		var pos = m_deco.UpdatePosition(character.gameObject, m_param.index );
		PlayAnimeAndMoveAsync( CharaAnime.Wait, pos, - 1.0f );
		yield return null;

		//	車に乗る
		m_deco.SetSitDown( m_param.index, true, character );
		PlayLoop( CharaAnime.Wait );
		yield return null;

		//	動きは車にまかせて、UpdatePositionで移動し続ける
		while( ! m_deco.IsState( ParadeBase.State.FINISH ) )
		{
			// On abort the decoration is asked to finish and the loop is left at once, instead of
			// waiting for FINISH.
			if( RequestingAbort() == true )
			{
				m_deco.ReqFinish();
				break;		//	抜けないとRequestingAbortがループし続けるのでだめなのだ
			}

			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index );

			//	車の向きとアニメを適用
			var ride = m_deco.GetRideCar(m_param.index );
			ParadeCarBase car = null;
			if( ride != null )
			{
				car = ride.car;
				if( car != null )
				{
					character.Direction = car.GetNowDirection();
					PlayLoop( car.GetCharaAnime() );
				}
			}

			yield return null;
        }
	}
}
