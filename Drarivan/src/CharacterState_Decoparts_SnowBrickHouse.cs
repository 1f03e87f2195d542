/*
 * Plays one of two visits to a snow brick house, chosen by routineParam.state. In one, the
 * character enters and sits inside for several animations, then leaves. In the other, it goes
 * behind the house, jumps onto the roof, slides down a route and jumps off to an exit point. The
 * house's own animations are locked while the door is used. A slide waits until
 * SemaphoreForSlide(true) succeeds and releases it with false afterwards. OnDecopartsMoving and
 * OnFinished undo what the routine leaves behind: shadow, position, door, light and slide flag.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnowBrickHouse : CharacterState_DecopartsBase
{
	SnowBrickHouse.RoutineParam routineParam = null;
	SnowBrickHouse decoHouse = null;

	/// <summary>
	/// Only NyankoEnteringHouse sets this; during a slide it keeps its zero default.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_SnowBrickHouse( Character chara, CharacterAnimeManager anime, object param, bool resume) : base( chara, anime, CharacterState.Decoparts_SnowBrickHouse)
	{
	}
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		if(decoparts != null)((SnowBrickHouse)decoparts).Finish();
	}
	/// <summary>
	/// Puts the character back at defaultPosition and resets the house's scale, rotation, door,
	/// slide flag and light before running the base handling.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving ()
	{
		SetPosition(defaultPosition);
		RestoreShadow();
		if(decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((SnowBrickHouse)decoparts).ResetDoor();
			((SnowBrickHouse)decoparts).SemaphoreForSlide(false);
			((SnowBrickHouse)decoparts).SetLight(false, true);
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null, null);
		yield return null;
	}
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (SnowBrickHouse.RoutineParam)param_;
		decoHouse = (SnowBrickHouse)decoparts;

		// Any other state runs nothing, and the routine ends at once.
		if(routineParam.state == SnowBrickHouse.AnimeState.EnteringHouse)
		{
			RunAsyncAndBlockedResume( NyankoEnteringHouse( resumed), null, null);
		}
		else if(routineParam.state == SnowBrickHouse.AnimeState.Sliding)
		{
			RunAsyncAndBlockedResume( NyankoSlidingAtRoof( resumed), null, null);
		}
		yield return null;
	}
	
	IEnumerator NyankoSlidingAtRoof(bool resumed)
	{
		Vector3 basePosition = decoHouse.transform.localPosition;
		playing = true;

		RunAsyncAndBlockedResume( GoBehindTheHouse(), null, null);
		yield return null;

		Vector3 jumpPos = decoHouse.GetRoofPoint();

		// Direction follows the roof point's x relative to the character: a roof point further
		// along +x gives Left.
		character.Direction = (jumpPos.x > character.transform.localPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
		// The shadow is hidden for the jump onto the roof and shown again after it.
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync( jumpPos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		animeManager.SetActiveShadow(true);

		RunAsyncAndBlockedResume( LetsSliding(), null, null);
		yield return null;

		Vector3 exitPosition = decoHouse.GetExitPoint();
		SetLookDirection(exitPosition);
		PlayJumpMotionAsync( exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;

		playing = false;
	}

	IEnumerator GoBehindTheHouse()
	{
		Vector3[] route = decoHouse.GetRouteForBehindTheHouse();
		
		for( int i = 0; i < route.Length; ++i)
		{
			GotoRunningLinerNoNormalize( route[i], false);
			yield return null;
		}
	}

	IEnumerator LetsSliding()
	{
		Vector3[] route = decoHouse.GetSLideRoute();
		float[] slideTime = decoHouse.GetSlideTime();

		KeepGotoNoNormalize( decoHouse.GetWaitPoint());
		yield return null;

		animeManager.PlayLoop( CharaAnime.Wait, false);

		//door sliding
		bool flag = false;
		// Polls every frame, facing front, until SemaphoreForSlide(true) returns true.
		while( !flag)
		{
			UpdateCharacterDivision( flag);
			flag = decoHouse.SemaphoreForSlide( true);
			yield return null;
		}
		
		// Segment i takes slideTime[i-1] seconds, so slideTime needs at least route.Length - 1
		// entries. A 3-point route with times 1 and 2 slides for 3 seconds.
		SetPosition(route[0]);
		for( int i = 1; i < route.Length; ++i)
		{
			float t = 0f;
			animeManager.PlayLoop( CharaAnime.Sit, false);
			SetLookDirection( route[i]);
			while( t < slideTime[i-1])
			{
				Vector3 pos = Vector3.Lerp( route[i - 1], route[i], t / slideTime[i - 1]);
				SetPosition(pos);
				t += Time.deltaTime;
				yield return null;
			}
		}
		// Releases the slide flag so another slide can start.
		flag = decoHouse.SemaphoreForSlide( false);
	}
	
	IEnumerator NyankoEnteringHouse(bool resumed)
	{
		// Records where the character stood, so OnDecopartsMoving can put it back.
		defaultPosition = GetPosition();
		Vector3 basePosition = decoHouse.transform.localPosition;

		// The routine's points are offsets from the house's local position.
		Vector3 entryPosition = basePosition + routineParam.entryPoint;
		Vector3 thresholdPosition = basePosition + routineParam.thresholdPoint;
		Vector3 stayPosition = basePosition + routineParam.stayPoint;

		UpdateCharacterDivision( true);

		animeManager.Play( CharaAnime.Wait);

		yield return new WaitForSeconds(0.5f);

		// Locks the house's own animations and waits for any running one to end before opening the
		// door.
		decoHouse.RequestLockAnimation(true);

		while(decoHouse.IsAnimating())
		{
			yield return null;
		}

		decoHouse.OpenDoor();

		animeManager.Play( CharaAnime.Run);

		// now/limit can pass 1 on the last frame, but Vector3.Lerp clamps t to 0..1. With limit
		// 0.5 and 0.2-second frames, the third step gives 1.2 and lands exactly on
		// thresholdPosition.
		for( float now = 0f, limit = routineParam.thresholdPointReachTime; now < limit; )
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp( entryPosition, thresholdPosition, now / limit);
			SetPosition( position);
			yield return null;
		}
		yield return null;

		animeManager.Play( CharaAnime.Run);

		for( float now = 0f, limit = routineParam.stayPointReachTime; now < limit; )
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp( thresholdPosition, stayPosition, now / limit);
			SetPosition( position);
			yield return null;
		}
		yield return null;

		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);


		playing = true;

		decoHouse.SetLight(true, false);
		animeManager.Play( CharaAnime.Sit);

		// Moves 0.1 forward along z while sitting and 0.1 back when standing, so the two offsets
		// cancel.
		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);

		UpdateCharacterDivision( false);

		RunAsyncAndBlockedResume( _FirstStayAnimation( routineParam.stayAnimTime), null, null);
		yield return null;

		// Integer Random.Range excludes the maximum, so minStayCount 2 and maxStayCount 5 give 2
		// to 4 stay animations; an abort request ends them early.
		for( int stayCount = Random.Range( routineParam.minStayCount, routineParam.maxStayCount); stayCount > 0 && RequestingAbort() == false; --stayCount)
		{
			RunAsyncAndBlockedResume( _StayAnimation( routineParam.stayAnimTime), null, null);
			yield return null;
		}

		decoHouse.RequestLockAnimation(true);
		// The character leaves only when the house is not animating and CanExitRoom allows it.
		while(decoHouse.IsAnimating() || decoHouse.CanExitRoom() == false)
		{
			yield return null;
		}
		
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);

		playing = false;

		decoHouse.SetLight(false, false);
		decoHouse.OpenDoor();

		animeManager.Play( CharaAnime.Run);

		for( float now = 0f, limit = routineParam.stayPointReachTime; now < limit; )
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp( stayPosition, thresholdPosition, now / limit);
			SetPosition( position);
			yield return null;
		}
		yield return null;
		
		SetNormalizePosition();
		animeManager.Play( CharaAnime.Run);

		for( float now = 0f, limit = routineParam.thresholdPointReachTime; now < limit; )
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp( thresholdPosition, entryPosition, now / limit);
			SetPosition( position);
			yield return null;
		}
		yield return null;

		decoHouse.CloseDoor();

		decoHouse.RequestLockAnimation(false);

		// Range(0, 4) yields 0 to 3; case 3 has no branch, so about a quarter of exits play no
		// reaction.
		switch( Random.Range( 0, 4))
		{
		case 0:
			{
				PlayAnimeAsync( CharaAnime.Glad, false);
				yield return null;

			}break;
		case 1:
			{
				PlayAnimeAsync( CharaAnime.FarmCare, false);
				yield return null;

			}break;
		case 2:
			{
				PlayAnimeAsync( CharaAnime.Tumble, false);
				yield return null;

				PlayAnimeAsync( CharaAnime.Surprise, false);
				yield return null;

			}break;
		}
	}

	/// <summary>
	/// Starts the house's tap animation, waits animTime seconds, then one more second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation( float animTime)
	{
		SnowBrickHouse decoHouse = (SnowBrickHouse)decoparts;

		float now = 0f;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		while( now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(1.0f);
	}

	/// <summary>
	/// After each stay animation there is a random extra pause of 0.1 to 0.5 seconds.
	/// </summary>
	protected IEnumerator _StayAnimation( float animTime)
	{
		SnowBrickHouse decoHouse = (SnowBrickHouse)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while( now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds( Random.Range( 0.1f, 0.5f));
	}

	/// <summary>
	/// Entering faces back and leaving faces front, each on the opposite left/right side;
	/// objManager.HasTurned swaps which side that is.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if(IsEnteringRoom)
		{
			character.SetBack();
			if(objManager.HasTurned)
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
			if(objManager.HasTurned)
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
