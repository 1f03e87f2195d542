/*
 * Drives a character through a seesaw decoration: it goes to its sit start point, then runs back
 * and forth on the board, or stands and watches the jumping character once the seesaw is in jump
 * mode. Both phases run for at least two seconds and then for as long as the seesaw reports it is
 * rowed. Afterwards it plays a Glad or FarmCare reaction, or an angry or heartbroken one if
 * aborted, and heads back to the entry point. OnFinished hands the same RoutineParam back to the
 * seesaw through Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_Seesaw2 : CharacterState_DecopartsBase
{
	private Seesaw.RoutineParam	routineParam;
	private Seesaw				seesaw;
	/// <summary>
	/// Offset added to the board parameter while t is increasing, so the character is placed 0.2
	/// ahead of t in that direction.
	/// </summary>
	private float				timerDiff	= 0.2f;

	public CharacterState_Decoparts_Seesaw2( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_Seesaw2 )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished ();
		RestoreShadow();
		SetRotate( 0.0f );

		// Both fields are set only when DecopartsRoutine runs, so a state finished before that
		// skips the seesaw Finish call.
		if( seesaw != null && routineParam != null )
		{
			seesaw.Finish( routineParam );
		}
	}
	
	private SeesawBoard.CharaTransform _GetTransform()
	{
		return seesaw.GetCatTransform( routineParam );
	}

	private IEnumerator _Walking()
	{
		Vector3			move	= seesaw.GetCenterCharaPosition( 0.5f );

		SetLookDirection( move );
		PlayJumpMotionAsync( move, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return	null;

		// t is the position along the board, clamped to 0..1 and starting at 0.4; turn true means
		// t is increasing.
		bool		turn		= true;
		float		t			= 0.4f;
		float		speed		= Random.Range( seesaw.minSpeedByCenterChara, seesaw.maxSpeedByCenterChara );
		float		time		= 2.0f;
		bool		wait		= false;

		animeManager.PlayLoop( CharaAnime.Run, false );

		// Leaves on abort or jump mode, or once the two-second minimum has passed and the seesaw
		// is no longer rowed.
		while( !RequestingAbort() && ( seesaw.IsRowed() || time > 0.0f ) && !seesaw.IsJumpeMode() )
		{
			float		dt		= Time.deltaTime;
			time				-= dt;

			// While waiting, t is frozen; running resumes only when the seesaw reports an edge
			// angle.
			if( wait == true )
			{
				if( animeManager.IsPlaying() == false )
				{
					animeManager.PlayLoop( CharaAnime.Wait, false );
				
				}

				if( seesaw.IsEdgeAngular() == true )
				{
					animeManager.PlayLoop( CharaAnime.Run, false );

					wait	= false;
				}
			}

			if( wait == false )
			{
				// Example: speed 0.5 at dt 0.02 moves t by 0.01 per frame, so a full sweep from 0
				// to 1 takes 100 frames.
				t	+= ( turn == false ) ? -speed * dt : speed * dt;
			}

			{
				var		beforeWait	= wait;

				// Reaching either end clamps t, reverses direction and gives a
				// centerCharaAsyncParsent-in-100 chance of pausing at that end.
				if( t < 0.0f )
				{
					t		= 0.0f;
					turn	= true;
					wait	= Random.Range( 0, 100 ) < seesaw.centerCharaAsyncParsent;
				}
				else
				if( t > 1.0f )
				{
					t		= 1.0f;
					turn	= false;
					wait	= Random.Range( 0, 100 ) < seesaw.centerCharaAsyncParsent;
				}

				// Runs only on the frame a pause begins: rolls under 20 out of 100 face front and
				// play FarmCare; the rest loop Wait.
				if( wait == true && wait != beforeWait )
				{
					if( Random.Range(0,100) < 20 )
					{
						character.SetFront();
						animeManager.Play( CharaAnime.FarmCare );
					}
					else
					{
						animeManager.PlayLoop( CharaAnime.Wait, false );
					}
				}
			}

			move	= seesaw.GetCenterCharaPosition( turn == false ? t : t + timerDiff );

			SetLookDirection( move );
			SetPosition( move );
			yield return null;
		}
		
		SetLookDirection( routineParam.sitStartPoint );
		PlayJumpMotionAsync( routineParam.sitStartPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;
	}

	protected override IEnumerator	DecopartsRoutine( object param_, bool resumed )
	{
		routineParam	= (Seesaw.RoutineParam)param_;
		seesaw			= decoparts.GetComponent<Seesaw>();
		
		KeepGotoNoNormalize( routineParam.sitStartPoint );

		yield return null;

		bool		watched		= false;

		if( !RequestingAbort() )
		{
			if( seesaw.IsJumpeMode() == false )
			{
				RunAsyncAndBlockedResume( _Walking() );
				yield return null;
			}
		
			// Reached after walking ends, or directly if jump mode was already on; watched forces
			// the Glad reaction below.
			if( !RequestingAbort() && seesaw.IsJumpeMode() )
			{
				float		time		= 2.0f;
				bool		glad		= false;
				
				watched					= true;

				while( !RequestingAbort() && ( seesaw.IsRowed() || time > 0.0f ) )
				{
					float	dt			= Time.deltaTime;
					time				-= dt;

					Vector3?	p		= seesaw.GetJumpCharaPosition();

					if( p != null )
					{
						var		jp		= (Vector3)p;

						// キャラを左右向かせます
						var		left	= jp.x < GetPosition().x;
						character.SetLeftOrRight( left );
						// Faces front when exactly one of left and IsTurned holds, so a turned
						// seesaw swaps front and back for the same side.
						character.SetFrontOrBack( left ^ seesaw.IsTurned() );

						// GladMute2 plays once each time the jumping character appears; a null
						// position clears glad so the next appearance plays it again.
						if( glad == false )
						{
							animeManager.Play( CharaAnime.GladMute2, 2, () => { animeManager.PlayLoop( CharaAnime.Wait, false ); } );
						}

						glad	= true;
					}
					else
					{
						animeManager.PlayLoop( CharaAnime.Wait, false );
						glad	= false;
					}

					yield return null;
				}
			}
		}

		if( !RequestingAbort() )
		{
			// Without watching, Random.Range(0,2) gives an even chance of Glad or FarmCare.
			if( watched || Random.Range(0,2) == 0 )
			{
				PlayAnimeAsync( CharaAnime.Glad, 3 );
			}
			else
			{
				PlayAnimeAsync( CharaAnime.FarmCare );
			}
			
			yield return null;
		}
		else
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
		}

		GotoRunningOrWalkNoNormalizeIfAbort( routineParam.entryPoint );
		yield return null;
	}
}
