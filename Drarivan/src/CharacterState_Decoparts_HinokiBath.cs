/*
 * Runs one bather in a tub. The first bather, or one bathing alone, waits for any lid animation to
 * end and then opens the lid. A lone bather jumps to the play point, spends a random number of
 * terms splashing or resting, then sinks to the sit point. When others are in the tub, the
 * character jumps in, sits for a while and stands up again. Either way it then jumps out to the
 * exit. The shadow stays off while the character is in the water. When the decoration is moved,
 * the lid is reset and the tub's parameters are reset too.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ひのき風呂: 蓋を開けて湯に入る。ひとりなら湯の中で跳ねて遊び、肩まで浸かってから出る
/// </summary>
public class CharacterState_Decoparts_HinokiBath : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set in DecopartsRoutine; the null checks elsewhere cover a routine that never started.
	/// </summary>
	HinokiBath hinoki = null;
	HinokiBath.RoutineParam routineParam = null;

	public CharacterState_Decoparts_HinokiBath( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.Decoparts_HinokiBath )
	{
	}

	public override void OnFinished()
	{
		animeManager.SetActiveShadow( true );
		RestoreShadow();
		// Finish lowers the bather count and closes the lid after the last one.
		if( hinoki != null && routineParam != null )
		{
			hinoki.Finish( routineParam.useMask );
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if( hinoki != null )
		{
			hinoki.LidSetDefault();
			hinoki.PlayLidCloseAnimation( true );
			hinoki.ResetParam();
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = ( HinokiBath.RoutineParam )param_;
		hinoki = ( HinokiBath )decoparts;
		// Every route point is an offset from the decoration's local position.
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + routineParam.entryPoint;
		Vector3 sitPosition = basePosition + routineParam.sitPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;

		playing = true;
		// 最初に入る子が蓋を開ける
		if( routineParam.lonely || routineParam.catCount == 1 )
		{
			// Faces toward the sit point, for example an entry at x=2 with the seat at x=1 gives
			// Left, combined with Back.
			character.Direction = ( entryPosition.x > sitPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right ) | Character.DIRECTION.Back;
			PlayLoop( CharaAnime.Wait );
			// Waits out any running lid animation, then waits again for the opening to finish.
			while( hinoki.IsLidAnimation() ) { yield return null; }
			hinoki.PlayLidOpenAnimation();
			if( routineParam.smog != null ) routineParam.smog.SetActive( true );
			while( hinoki.IsLidAnimation() ) { yield return null; }
		}

		animeManager.SetActiveShadow( false );
		if( routineParam.lonely )
		{
			// ひとりの時は湯の中で遊ぶ
			Vector3 playPosition = basePosition + routineParam.playPoint;
			SetLookDirection( playPosition );
			PlayJumpMotionAsync( playPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, _Ripple );
			yield return null;

			// Play ends at whichever comes first, the time limit or termCount, which runs from
			// termCountMin to termCountMax minus one. Time is only checked between terms.
			float endTime = Time.time + Random.Range( routineParam.playingMinTime, routineParam.playingMaxTime );
			int termCount = Random.Range( routineParam.termCountMin, routineParam.termCountMax );
			for( int term = 0; term < termCount && Time.time < endTime && !RequestingAbort(); term++ )
			{
				character.SetFront();
				// jumpRate is the percent chance that a term is spent splashing rather than resting.
				if( Random.Range( 0, 100 ) < routineParam.jumpRate )
				{
					int jumpCount = Random.Range( routineParam.jumpCountMin, routineParam.jumpCountMax );
					for( int i = 0; i < jumpCount && !RequestingAbort(); i++ )
					{
						PlayAnimeAsync( CharaAnime.GladMute );
						yield return null;
						_Ripple();
					}
				}
				// Every term ends with one Wait animation.
				PlayAnimeAsync( CharaAnime.Wait );
				yield return null;
			}

			// 肩まで浸かる
			SetLookDirectionLR( sitPosition );
			PlayAnimeAndMoveAsync( CharaAnime.Sitdown, sitPosition, routineParam.sitTime );
			yield return null;
			PlayLoop( CharaAnime.HalfSitting );
			// Stays half-seated for a random time; an abort cuts it short.
			WaitForSecondWithRequestingAbort( Random.Range( routineParam.closeMinTime, routineParam.closeMaxTime ) );
			yield return null;
		}
		else
		{
			Vector3 jumpPosition = basePosition + routineParam.jumpPoint;
			SetLookDirection( jumpPosition );
			PlayJumpMotionAsync( jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, _Ripple );
			yield return null;

			character.Direction = ( entryPosition.x > sitPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right ) | Character.DIRECTION.Front;
			// With sitStartTiming 0.5 the character is placed halfway between the jump and sit
			// points before it sits down.
			Vector3 middlePosition = Vector3.Lerp( jumpPosition, sitPosition, routineParam.sitStartTiming );
			SetPosition( middlePosition );
			PlayAnimeAndMoveAsync( CharaAnime.Sitdown, sitPosition, routineParam.sitTime );
			yield return null;
			PlayLoop( CharaAnime.Sit );
			WaitForSecondWithRequestingAbort( Random.Range( routineParam.actionMinTime, routineParam.actionMaxTime ) );
			yield return null;

			PlayAnimeAndMoveAsync( CharaAnime.Situp, jumpPosition, routineParam.sitTime );
			yield return null;
		}
		playing = false;

		// 湯から上がって出口へ
		SetLookDirection( exitPosition );
		// Makes a ripple where it leaves the water.
		_Ripple();
		PlayJumpMotionAsync( exitPosition );
		yield return null;
		animeManager.SetActiveShadow( true );

		// A draw of 0 to 59 (60 percent) gives GladMute, otherwise FarmCare.
		PlayAnimeAsync( Random.Range( 0, 100 ) < 60 ? CharaAnime.GladMute : CharaAnime.FarmCare );
		yield return null;
	}

	/// <summary>
	/// Also passed as the landing callback to the jumps into the water.
	/// </summary>
	void _Ripple()
	{
		if( routineParam.ripple != null )
		{
			hinoki.CreateParticle( routineParam.ripple, character.transform.position );
		}
	}
}
