/*
 * Walks the character along a path into its work spot. If the line is not running, it pulls the
 * lever to start the belt and the BGM. While the lever is on or a box is active, the worker acts
 * whenever a box is at its own station. It then walks the same path back.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// おもちゃ工房: レバーを入れてベルトを動かし、流れてくるおもちゃを作業1(釘打ち)・作業2(プレス)で仕上げる
/// </summary>
public class CharacterState_Decoparts_ToyWorkShop : CharacterState_DecopartsBase
{
	private ToyWorkShop m_WorkShop;
	private ToyWorkShop.RoutineParam m_Param;

	public CharacterState_Decoparts_ToyWorkShop( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_ToyWorkShop )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if( m_WorkShop != null && m_Param != null )
		{
			m_WorkShop.Finish( m_Param.useFlag, character, m_Param.index );
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Param = ( ToyWorkShop.RoutineParam )param_;
		m_WorkShop = ( ToyWorkShop )decoparts;
		// The same array is walked in and then reversed for the way back.
		Vector3[] path = m_WorkShop.TransformPoint( m_Param.param.path );

		KeepGotoNoNormalize( m_Param.entryPoint );
		yield return null;
		GotoWalkLinerNoNormalize( path );
		yield return null;

		// 生産中でなければレバーを入れてベルトを動かす
		character.SetBack();
		playing = true;
		if( !m_WorkShop.CheckLeverFlag() && !m_WorkShop.IsActivePresentBox() )
		{
			PlayAnimeAsync( CharaAnime.Pickup );
			yield return null;
			m_WorkShop.SetLeverFlag( true );
			m_WorkShop.BeltActive( true );
			m_WorkShop.PlayBGM();
		}

		// Works on each toy while it passes this worker's section, until production is over.
		while( ( m_WorkShop.CheckLeverFlag() || m_WorkShop.IsActivePresentBox() ) && !RequestingAbort() )
		{
			if( m_Param.actionType == ToyWorkShop.ActionType.WORK1 && m_WorkShop.IsWork1PresentBox() )
			{
				PlayAnimeAsync( CharaAnime.ToyWorkShopFront );
				yield return null;
			}
			else if( m_Param.actionType == ToyWorkShop.ActionType.WORK2 && m_WorkShop.IsWork2PresentBox() )
			{
				// The press sound plays only when no request is pending, so one request sounds
				// once however many frames it stays set.
				if( !m_WorkShop.CheckPressRequest() )
				{
					m_WorkShop.SetPressRequestFlag( true );
					m_WorkShop.PressSound();
				}
				PlayAnimeAsync( CharaAnime.StrikeWithHammer );
				yield return null;
			}
			else
			{
				// A WORK2 worker with nothing to press clears the request, so the next box can
				// raise it again.
				if( m_Param.actionType == ToyWorkShop.ActionType.WORK2 ) m_WorkShop.SetPressRequestFlag( false );
				PlayLoop( CharaAnime.Wait );
				yield return null;
			}
		}
		m_WorkShop.SetPressRequestFlag( false );
		playing = false;

		PlayAnimeAsync( RequestingAbort() ? CharaAnime.Wait : CharaAnime.GladMute );
		yield return null;

		// Array.Reverse flips the array in place, so the walk retraces the way in.
		System.Array.Reverse( path );
		GotoWalkLinerNoNormalize( path );
		yield return null;
		GotoWalkLinerNoNormalize( m_Param.entryPoint );
		yield return null;
	}
}
