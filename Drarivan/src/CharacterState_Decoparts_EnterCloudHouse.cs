/*
 * Takes a character into a CloudHouse decoration, keeps it seated for a random number of stay
 * animations, then brings it out to the entry point with a random reaction. Around each pass
 * through the doorway, the routine opens and closes the house door and locks the house animation.
 * The shadow is hidden during both jumps. defaultPosition is captured when the routine starts, and
 * OnDecopartsMoving puts the character back there when the house is moved. OnFinished tells the
 * house to finish and turns the shadow back on.
 */
using System.Collections;
using UnityEngine;
using System;

public class CharacterState_Decoparts_EnterCloudHouse : CharacterState_DecopartsBase {
	const string DOOR_NAME = "Objects/CloseDoor/Door";
	CloudHouse.RoutineParam routineParam;
	/// <summary>
	/// Stays Vector3.zero until DecopartsRoutine records the starting position.
	/// </summary>
	Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_EnterCloudHouse (Character chara, CharacterAnimeManager anime, object param, bool resume) : base (chara, anime, CharacterState.Decoparts_EnterCloudHouse)
	{
	}

	public override void OnFinished ()
	{
		base.OnFinished();
		if(decoparts != null){
			((CloudHouse)decoparts).Finish();
			// The shadow is switched off for entry and exit, so it is turned back on here in case
			// the state ends midway.
			animeManager.SetActiveShadow( true );
		}
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		// Puts the character back where the routine began, and resets the house's scale, rotation
		// and door before the base moving routine runs.
		SetPosition( defaultPosition );

		if( decoparts != null )
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );

			((CloudHouse)decoparts).ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		animeManager.SetActiveShadow( true );

		yield return null;
	}

	//根本コルーチン
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed){
		routineParam = (CloudHouse.RoutineParam)param_;


		CloudHouse cloudHouse = (CloudHouse)decoparts;

		defaultPosition = GetPosition ();
		
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;

		// Gives a back-facing sprite before entering; the false call after sitting switches to
		// front-facing.
		UpdateCharacterDivision( true );
		animeManager.Play ( CharaAnime.Wait );
		cloudHouse.RequestOpenDoor( true );
		yield return null;

		WaitForSecond( 0.5f );
		yield return null;

		cloudHouse.RequestLockAnimation(true);
		animeManager.SetActiveShadow( false );
		//小屋の扉のアニメ、階段により開始時間をずらす
		Vector3[] stairs = cloudHouse.getStairsPos();
		cloudHouse.OpenDoor();

		// Picks an entry path. With more than one stair, about 50% of entries climb every stair,
		// about 40% (0.5 × 0.8) jump to the top stair only, and the rest jump to the landing. With
		// one stair or none, the landing path is always used.
		if ( UnityEngine.Random.Range( 0, 100 ) < 50 && stairs.Length > 1 )
		{
			for ( int i = 0; i < stairs.Length; i++ )
			{
				//雲を使えば下から上に上がる
				PlayJumpMotionAsync( stairs[ i ], 14.4f, 0.3f );
				yield return null;
			}
			//雲を使えば下から上に上がる
			PlayJumpMotionAsync( cloudHouse.getJumpPosition(), routineParam.jumpSpeed, routineParam.jumpHeight );
			yield return null;

			GotoRunningLinerNoNormalize( stayPosition, false, 1, false );
			yield return null;
		}
		else if( UnityEngine.Random.Range( 0, 100 ) < 80 && stairs.Length > 1 )
		{
			//雲を使えば下から上に上がる
			PlayJumpMotionAsync( stairs[stairs.Length-1], 10.8f, 0.4f );
			yield return null;

			//雲を使えば下から上に上がる
			PlayJumpMotionAsync( cloudHouse.getJumpPosition(), routineParam.jumpSpeed, routineParam.jumpHeight );
			yield return null;

			GotoRunningLinerNoNormalize( stayPosition, false, 1, false );
			yield return null;
		}
		else
		{
			//雲を使えば下から上に上がる
			PlayJumpMotionAsync( cloudHouse.getLandingPosition(), 10.8f, 0.1f );
			yield return null;

			//雲を使えば下から上に上がる
			PlayJumpMotionAsync( cloudHouse.getJumpPosition(), routineParam.jumpSpeed, routineParam.jumpHeight );
			yield return null;
		}

		// 入場完了
		cloudHouse.RequestOpenDoor(false);
		cloudHouse.CloseDoor();
		cloudHouse.RequestLockAnimation(false);

		if(character.transform.localPosition != stayPosition){
			SetPosition(stayPosition);
		}

		playing = true;
		animeManager.Play(CharaAnime.Sit);
		Vector3 sitDownPosition = character.transform.localPosition;
		// Shifts 0.1 forward on z while seated; the matching back shift before leaving cancels it.
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition( sitDownPosition );

		UpdateCharacterDivision( false );

		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
		yield return null;

		// 停止待機
		for(int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount); stayCount > 0 && ! RequestingAbort(); stayCount--){
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
			yield return null;
		}

		// 退場開始
		cloudHouse.RequestLockAnimation(true);
		// Leaving waits until the house is not animating and reports that the room can be exited.
		while ( cloudHouse.IsAnimating() || cloudHouse.CanExitRoom() == false)
		{
			yield return null;
		}

		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f; 
		SetPosition( sitUpPosition );

		playing = false;

		cloudHouse.RequestOpenDoor( true );
		cloudHouse.OpenDoor();
		//扉アニメうごかす
		GotoWalkLinerNoNormalize( cloudHouse.getJumpPosition(), null );
		yield return null;
		// Snaps onto the jump position, offset on z by NORMALIZE_POSITION_REVISION, before the
		// jump back out.
		SetPosition( cloudHouse.getJumpPosition() + new Vector3( 0, 0, NORMALIZE_POSITION_REVISION ) );

		SetLookDirection( entryPosition );
		animeManager.SetActiveShadow( false );
		PlayJumpMotionAsync( entryPosition, DEFAULT_JUMP_SPEED, 0.01f );
		yield return null;

		animeManager.SetActiveShadow( true );
		cloudHouse.RequestOpenDoor( false );
		cloudHouse.CloseDoor();
		cloudHouse.RequestLockAnimation( false );

		// Range(0, 4) gives 0 to 3 and case 3 has no branch, so one exit in four ends without a
		// reaction.
		switch ( UnityEngine.Random.Range( 0, 4 ))
		{
		case 0:
			PlayAnimeAsync( CharaAnime.Glad );
			yield return null;
			break;
			
		case 1:
			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
			break;
			
		case 2:
			PlayAnimeAsync( CharaAnime.Tumble );
			yield return null;
			PlayAnimeAsync( CharaAnime.Surprise );
			yield return null;
			break;
		}
		
	}

	/// <summary>
	/// Plays the house's tap animation, waits animTime, then waits one more second; this runs only
	/// once, for the first stay.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		CloudHouse decoHouse = (CloudHouse)decoparts;
		float now = 0f;
		float limit = animTime;

		decoHouse.PlayTapAnimation();

		while (now < limit) {
			now += Time.deltaTime;
			yield return null;
		}

		WaitForSecond(1.0f);
		yield return null;
	}

	protected IEnumerator _StayAnimation(float animTime)
	{
		CloudHouse decoHouse = (CloudHouse)decoparts;
		float now = 0f;
		float limit = animTime;

		decoHouse.PlayAnimation();

		while (now < limit) {
			now += Time.deltaTime;
			yield return null;
		}

		// A random pause of 0.01 to 0.5 seconds separates the repeated stay animations.
		WaitForSecond(UnityEngine.Random.Range(0.01f, 0.5f));
		yield return null;
	}

	/// <summary>
	/// Entering sets a back-facing sprite, left when objManager reports HasTurned and right
	/// otherwise. Leaving sets a front-facing sprite with the opposite side.
	/// </summary>
	private void UpdateCharacterDivision( bool IsEnteringRoom){
		if (IsEnteringRoom)
		{
			character.SetBack();
			if ( objManager.HasTurned )
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		else
		{
			character.SetFront();
			if ( objManager.HasTurned )
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}
}
