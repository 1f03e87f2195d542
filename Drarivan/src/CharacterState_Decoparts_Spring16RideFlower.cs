/*
 * Rides a flower decoration. The cat jumps on and rocks for 8.4 seconds, following the rotation of
 * the swing animation. It then celebrates for 2 to 3 seconds, jumps off and walks past the exit
 * point. The position at the start of the routine is remembered so that OnFinished can walk the
 * cat back to it. Finish is called on the flower both at the normal end and from
 * OnDecopartsMoving.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Spring16RideFlower : CharacterState_DecopartsBase
{
	private Spring16RideFlower.RoutineParam  m_param 	= null;
	private Vector3 defaultPosition                   	= Vector3.zero;

	public CharacterState_Decoparts_Spring16RideFlower( Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base(chara, anime, CharacterState.Decoparts_Spring16RideFlower)
	{}
	
	public override void OnFinished ()
	{
		SetRotate(0);
		GotoWalkLiner(defaultPosition, null);
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		base.OnFinished();
	}
	
	protected override IEnumerator OnDecopartsMoving ()
	{
		SetRotate(0);
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		playing = false;
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if( decoparts != null )
		{
			((Spring16RideFlower)decoparts).Finish();
		}
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		Spring16RideFlower.RoutineParam routineParam = (Spring16RideFlower.RoutineParam) param_;

		m_param                                      = routineParam;
		Animation swingAnimation                     = routineParam.swingAnimation;
		// Saved so that OnFinished can return the cat here.
		defaultPosition                              = GetPosition();

		Vector3 jumpPosition  = decoparts.transform.localPosition + routineParam.jumpPoint;
		Vector3 exitPosition  = decoparts.transform.localPosition + routineParam.exitPoint;

		playing = true;
		UpdateCharacterDivision(true);
		SetDirection(true);
		character.SetBack();
		HideShadow();

		PlayJumpMotionAsync( jumpPosition, 
		                    DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		yield return null;

		// おずおずしている
		animeManager.PlayLoop(CharaAnime.Crouch);
		float mozomozotime = 8.4f; // 揺れる時間
		float mozomozodeltatime = 0.0f;
		Vector3 basePos = GetPosition();
		while( mozomozodeltatime < mozomozotime )
		{
			mozomozodeltatime += Time.deltaTime;
			swingAnimation.Play( "spring16rideflower_swing" );
			Quaternion Quat = swingAnimation.transform.localRotation;
			Vector3 angle = Quat.eulerAngles;
			// The character hangs on a radius of 2 around a pivot 2 units above basePos. At angle
			// 0 the offset cancels to basePos, and at 90 degrees it lands at basePos plus (-2, -2,
			// 0).
			Vector3 pos = Quaternion.AngleAxis(angle.z, Vector3.forward) * (Vector3.up * 2.0f);
			SetPosition( basePos + pos - Vector3.up * 2.0f );
			SetRotate(swingAnimation.transform.localRotation.eulerAngles.z);
			yield return null;
		}
		swingAnimation.Stop();
		// Snaps back to the jump point once the rocking ends.
		SetPosition(jumpPosition);

		// キャラクターがはしゃぐ
		float yointime = Random.Range( 2.0f, 3.0f ); // はしゃぐ時間
		float yoindeltatime = 0.0f;
		while( yoindeltatime < yointime )
		{
			yoindeltatime += Time.deltaTime;
			animeManager.PlayLoop(CharaAnime.Glad);
			yield return null;
		}

		// ぴょんぴょんしている
		animeManager.Stop();
		animeManager.PlayLoop(CharaAnime.Crouch);
		yield return null;
		SetDirection(false);
		character.SetFront();
		PlayJumpMotionAsync( exitPosition,
		                    DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT );
		HideShadow();
		yield return null;

		RestoreShadow();
		playing = false;
		if( decoparts != null )
		{
			((Spring16RideFlower)decoparts).Finish();
		}

		GotoWalkLinerNoNormalize( exitPosition, null, 1.0f );
		yield return null;
	}

	/// <summary>
	/// Entering faces back, to the right when the object is turned and to the left otherwise.
	/// Leaving faces front with the sides swapped.
	/// </summary>
	private void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		if( IsEnteringRoom )
		{
			character.SetBack();

			if( objManager.HasTurned )
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
		else
		{
			character.SetFront();

			if( objManager.HasTurned )
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
	}
}
