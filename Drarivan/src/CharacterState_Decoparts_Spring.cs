/*
 * Rides a Spring decoration: the cat jumps onto it and, for the Sit action, sits and swings as a
 * simple damped pendulum that moves both the character and the spring body each frame. The swing
 * is pumped for actionTime and then braked until it is nearly still. The saved pose is then put
 * back, and the cat stands and jumps off to the exit point. OnFinished and OnDecopartsMoving zero
 * the rotations through _ResetSpring, which does nothing until the routine has found the
 * SpringView.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Spring : CharacterState_DecopartsBase 
{
	private Spring.RoutineParam routineParam = null;
	private SpringView body = null;

	public CharacterState_Decoparts_Spring( Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base(chara, anime, CharacterState.Decoparts_Spring)
	{}

	public override void OnFinished ()
	{
		base.OnFinished ();
		_ResetSpring();

		// Finish is sent only once the routine has cast and stored its parameters.
		if (decoparts != null &&
		    routineParam != null)
		{
			((Spring)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		_ResetSpring();
		RestoreShadow();
		return base.OnDecopartsMoving();
	}

	private void _ResetSpring()
	{
		if( body != null )
		{
			SetRotate( 0 );
			body.SetSpringBodyRotate( 0 );
		}
	}

	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		routineParam = (Spring.RoutineParam)param_;
		
		Vector3 basePosition   = decoparts.transform.localPosition;
		Spring spring          = (Spring)decoparts;
		Vector3 fromPosition   = basePosition + routineParam.entryPoint;
		Vector3 exitPosition   = basePosition + routineParam.exitPoint;
		Vector3 toPosition     = basePosition + routineParam.actionPoint;
		body                   = decoparts.GetComponent<SpringView>();

		SetDirection( false );
		character.SetFront();
		PlayJumpMotionAsync( basePosition + routineParam.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;

		if( routineParam.actionType == Spring.ActionType.Sit )
		{
			playing = true;
			SetDirection( true );

			Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front;
			character.Direction = sitDirection;

			PlayAnimeAndMoveAsync( CharaAnime.Sitdown, basePosition + routineParam.actionPoint, -1.0f );
			yield return null;

			float t                  = 0.0f;
			float time               = routineParam.actionTime;
			Vector3 rotateAxis       = new Vector3( 0.0f, 0.0f, 1.0f );
			Vector3 charaOffsetPositionBase = GetPosition();
			float charaOffsetRotateBase     = GetRotate();

			float angle              = 0.0f;
			// The initial speed is negated on a turned spring so that it swings the mirrored way.
			float swingSpeed         = decoparts.IsTurned() ? -spring.firstSwingSpeed : spring.firstSwingSpeed;

			while( true )
			{
				Vector3 swingOffset                  = new Vector3( 0, spring.swingOffset, 0 );
				Vector3 swingCharaOffsetPositionBase = spring.springBody.transform.parent.localPosition;
				float swingAccele                    = spring.swingAccele;
				float swingCoefficient               = spring.swingCoefficient;
				float charaCoefficient               = spring.charaCoefficient;

				float dt                             = Time.deltaTime;
				// Each frame simulates only one eighth of the frame time, times timeScale: dt
				// 0.016 with timeScale 1 gives 0.002. t counts this scaled time against
				// actionTime.
				int partition = 8;
				dt = dt / partition * spring.timeScale;

				// The acceleration always points back toward angle zero.
				float accele = angle > 0 ? -swingAccele : swingAccele;
				
				if( t < time && RequestingAbort() == false )
				{
					// While pumping, acceleration that agrees with the current speed is scaled by
					// swingCoefficient. Afterwards the opposing acceleration is scaled instead,
					// and the loop exits once both speed and angle are under 2.
					if( accele * swingSpeed > 0 )
					{
						accele *= swingCoefficient;
					}
				}
				else
				{
					if( accele * swingSpeed < 0 )
					{
						accele *= swingCoefficient;
					}

					if( Mathf.Abs(swingSpeed) < 2.0f && Mathf.Abs(angle) < 2.0f )
					{
						break;
					}
				}

				swingSpeed += accele * dt;
				angle += swingSpeed * dt;
				// Angle and speed are clamped to the spring's limits after every step.
				angle = Mathf.Clamp( angle, -spring.maxSwingAngle, spring.maxSwingAngle );
				swingSpeed = Mathf.Clamp( swingSpeed, -spring.maxSwingSpeed, spring.maxSwingSpeed );

				// The seat offset rotates with the angle and is mirrored in x. Its depth is fixed
				// at -0.015.
				Vector3 offset = Quaternion.AngleAxis( -angle, rotateAxis ) * swingOffset;
				offset.x = - offset.x;
				body.SetSpringBodyRotate( angle * swingCoefficient );
				
				SetRotate( (charaOffsetRotateBase + angle) * charaCoefficient );
				offset.z = -0.015f;
				SetPosition( swingCharaOffsetPositionBase + offset ); 
				
				t += dt;
				yield return null;
			}

			// Restores the pose captured before the swing began.
			SetRotate( charaOffsetRotateBase );
			SetPosition( charaOffsetPositionBase );
			body.SetSpringBodyRotate( 0 );
			yield return null;
		}

		PlayAnimeAndMoveAsync( CharaAnime.Situp, basePosition + routineParam.jumpPoint, -1.0f );
		yield return null;

		playing = false;
		SetLookDirectionLR( toPosition, false );
		PlayJumpMotionAsync( exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;
	}
}
