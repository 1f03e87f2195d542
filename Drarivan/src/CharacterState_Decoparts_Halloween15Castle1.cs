/*
 * Drives a character through one of three scripted visits to a castle decoration part, chosen by
 * the routine parameter's action type. The three visits are a room stay, a stay with a
 * window-peeking show, and a chain of jumps onto landing points followed by a rest.
 * DecopartsRoutine caches the part, the parameter and the entry point in fields, then hands
 * control to the chosen coroutine through RunAsyncAndBlockedResume. The stay and window visits
 * lock the part's animation while the door is used, set playing, light and smog while inside, and
 * leave by walking their path backwards. OnDecopartsMoving and OnFinished rely on the cached
 * fields to reset or finish the part.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_Halloween15Castle1 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Entry point copied from the routine parameter; OnDecopartsMoving puts the character back
	/// here. It stays zero until DecopartsRoutine has run.
	/// </summary>
	Vector3	m_EntryPos = Vector3.zero;

	/// <summary>
	/// Both fields are filled by DecopartsRoutine and are null before it, which is why OnFinished
	/// and OnDecopartsMoving test them first.
	/// </summary>
	Halloween15Castle1					m_Decoparts;
	Halloween15Castle1.RoutineParam		m_Param;

	public CharacterState_Decoparts_Halloween15Castle1(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Halloween15Castle1)
	{}

	public override void OnFinished()
	{
		base.OnFinished();
		// Undoes the HideShadow of the ride visit; the part is finished with the parameter's mask
		// only if the routine actually started.
		RestoreShadow();
		if(m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	/// <summary>
	/// When the part is moved mid-visit, the character is snapped to the entry point and the part's
	/// scale, rotation, door, phenomenon object and window are reset before the base moving routine
	/// runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetPosition(m_EntryPos);
		if(m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
			m_Decoparts.ResetPhenomObject();
			m_Decoparts.CloseWindow();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts	= (Halloween15Castle1)decoparts;
		m_Param		= (Halloween15Castle1.RoutineParam)param_;
		m_EntryPos	= m_Param.entryPoint;
		
		// Any action type other than these three runs nothing and the routine ends at once.
		switch(m_Param.actionType)
		{
		case Halloween15Castle1.ActionType.WINDOW:	RunAsyncAndBlockedResume(_WindowMode());	yield return null;	break;
		case Halloween15Castle1.ActionType.ENTERING:RunAsyncAndBlockedResume(_StayMode());		yield return null;	break;
		case Halloween15Castle1.ActionType.RIDE:	RunAsyncAndBlockedResume(_RideMode());		yield return null;	break;
		}
	}

	/// <summary>
	/// Picks the facing for the door: entering faces Back plus Left when the object manager has
	/// turned, otherwise Back plus Right; leaving mirrors this with Front. For example, HasTurned
	/// false and entering gives Back and Right.
	/// </summary>
	void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if(IsEnteringRoom)
		{
			character.SetBack();
			if(objManager.HasTurned){
				character.SetLeft();
			}
			else{
				character.SetRight();
			}
		}
		else
		{
			character.SetFront();
			if(objManager.HasTurned){
				character.SetRight();
			}
			else{
				character.SetLeft();
			}
		}
	}

	/// <summary>
	/// Window visit: enter the room as in the stay visit, start the phenomenon animation, then peek
	/// out of the window either lying prone or standing, and finally leave the room and escape.
	/// </summary>
	IEnumerator _WindowMode()
	{
		var	param				= m_Param.enteringAndWindowParams;
		var toDoorPositions		= param.toDoorPoints;
		var thresholdPosition	= param.thresholdPoints;
		var stayPosition		= param.stayPoint;

		GotoRunningLinerNoNormalize(toDoorPositions.ToArray());				yield return null;
		UpdateCharacterDivision(true);
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		// The door is only opened once the part's animation is locked and has stopped, so door
		// animations do not overlap other part animations.
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating())									yield return null;
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition.ToArray());			yield return null;
		GotoRunningLinerNoNormalize(stayPosition);							yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		animeManager.Play(CharaAnime.Sit);
		// Sitting shifts the character 0.1 along local z from where it stopped; a stop at (1, 2,
		// 0) becomes (1, 2, 0.1).
		Vector3	sitDownPosition = character.transform.localPosition;
		sitDownPosition	+= Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);
		m_Decoparts.PlayPhenomAnimation();										// 心霊現象を発生させる
		// Prone branch: teleports to the window's from point, then moves through the threshold
		// point to the to point and back, with the window opened before and closed after.
		if(param.isLieProne)
		{
			PlayLoop(CharaAnime.LieProne);		yield return null;
			yield return new WaitForSeconds(2f);
			SetPosition(param.windowFromPoint);									yield return null;
			m_Decoparts.OpenWindow();											yield return null;
			// 覗く動作
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowThresholdPoint, 0.2f);	yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowToPoint, 0.2f);			yield return null;
			PlayLoop(CharaAnime.Lay);											yield return null;
			// Peek time is a random float between minViewSec and maxViewSec; the wait can be cut
			// short by an abort request.
			WaitForSecondWithRequestingAbort(Random.Range(param.minViewSec, param.maxViewSec));		yield return null;
			// 覗く終了
			PlayLoop(CharaAnime.LieProne);										yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowThresholdPoint, 0.2f);	yield return null;
			PlayAnimeAndMoveAsync(CharaAnime.LieProne, param.windowFromPoint, 0.2f);		yield return null;
			m_Decoparts.CloseWindow();											yield return null;
			SetPosition(param.stayPoint);										yield return null;
			yield return new WaitForSeconds(2f);								yield return null;
		}
		else
		{
			// Standing branch: walks from the window's from point through the threshold to the to
			// point, opens the window, then faces right when the to point lies to the right of the
			// threshold and left otherwise.
			SetLookDirection(param.windowFromPoint);		PlayLoop(CharaAnime.Wait);		yield return null;
			yield return new WaitForSeconds(2f);
			KeepGotoNoNormalize(param.windowFromPoint);					yield return null;
			SetLookDirection(param.windowThresholdPoint);
			KeepGotoNoNormalize(param.windowThresholdPoint);			yield return null;
			SetLookDirection(param.windowToPoint);
			KeepGotoNoNormalize(param.windowToPoint);					yield return null;
			KeepGotoNoNormalize(param.windowToPoint);					yield return null;
			m_Decoparts.OpenWindow();									yield return null;
			// 覗く動作
			character.Direction =
				(param.windowThresholdPoint.x < param.windowToPoint.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
			PlayLoop(CharaAnime.Wait);									yield return null;
			yield return new WaitForSeconds(2f);
			// Random.value lies in 0 to 1, so about 60% of visits play the sign pose (reserve, 2 s
			// loop, reserve) and the rest play the Witch animation.
			if(Random.value < 0.6f)
			{
				PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve);		yield return null;
				animeManager.PlayLoop(CharaAnime.SigPose);
				WaitForSecondWithRequestingAbort(2f);					yield return null;
				PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve);		yield return null;
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Witch);						yield return null;
			}
			// The fever animation starts after either pose, then the character waits 2 s before
			// closing the window and walking back.
			m_Decoparts.PlayFeverAnimation();
			PlayLoop(CharaAnime.Wait);									yield return null;
			yield return new WaitForSeconds(2f);
			// 覗く終了
			m_Decoparts.CloseWindow();									yield return null;
			SetLookDirection(param.windowThresholdPoint);
			KeepGotoNoNormalize(param.windowThresholdPoint);			yield return null;
			SetLookDirection(param.windowFromPoint);
			KeepGotoNoNormalize(param.windowFromPoint);					yield return null;
			SetPosition(param.stayPoint);								yield return null;
			yield return new WaitForSeconds(2f);						yield return null;
		}
		// Leaving waits until the part is idle and also allows exiting the room, so the character
		// cannot walk out during a part animation.
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())						yield return null;
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition.ToArray());				yield return null;
		// The door path is reversed so that, after the threshold points, the character walks from
		// the door back toward the entry point.
		toDoorPositions.Reverse();
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray());					yield return null;
		GotoRunningLinerNoNormalize(m_EntryPos);								yield return null;
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		// Random.Range with int bounds returns 0 to 3: 0 and 1 play FarmCare, 2 plays Tumble then
		// Surprise, 3 plays nothing.
		switch(Random.Range(0, 4))
		{
		case 0:
		case 1:	PlayAnimeAsync(CharaAnime.FarmCare);		yield return null;			break;
		case 2:	PlayAnimeAsync(CharaAnime.Tumble);			yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);		yield return null;			break;
		}

		// Unlike the stay visit, the window visit ends by escaping from the part's center.
		Escape(decoparts.GetCenter());
		yield return null;
	}
	
	/// <summary>
	/// Stay visit: same door entry and exit as the window visit, with a sitting wait in between of
	/// a random length from minStaySec to maxStaySec that an abort request can shorten.
	/// </summary>
	IEnumerator _StayMode()
	{
		var param					= m_Param.enteringParams;
		var toDoorPositions			= param.toDoorPoints;
		var thresholdPositions  	= param.thresholdPoints;
		var stayPosition			= param.stayPoint;
		
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray());				yield return null;
		UpdateCharacterDivision(true);
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating())									yield return null;
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPositions.ToArray());			yield return null;
		GotoRunningLinerNoNormalize(stayPosition);							yield return null;
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		animeManager.Play(CharaAnime.Sit);
		Vector3	sitDownPosition = character.transform.localPosition;
		sitDownPosition	+= Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);
		WaitForSecondWithRequestingAbort(Random.Range(param.minStaySec, param.maxStaySec));	yield return null;
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())		yield return null;
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		m_Decoparts.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPositions.ToArray());			yield return null;
		toDoorPositions.Reverse();
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray());				yield return null;
		GotoRunningLinerNoNormalize(m_EntryPos);							yield return null;
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		// Values 0 to 3: Glad, FarmCare, Tumble then Surprise, or nothing for 3.
		switch(Random.Range(0, 4))
		{
		case 0:	PlayAnimeAsync(CharaAnime.Glad);			yield return null;			break;
		case 1:	PlayAnimeAsync(CharaAnime.FarmCare);		yield return null;			break;
		case 2:	PlayAnimeAsync(CharaAnime.Tumble);			yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);		yield return null;			break;
		}
	}
	
	/// <summary>
	/// Ride visit: jumps from point to point over the landing points, walks to the sleep point and
	/// crouches for a random time, walks back to the last landing point, then jumps straight down
	/// to the entry point.
	/// </summary>
	IEnumerator _RideMode()
	{
		var param			= m_Param.ridingParams;
		var entryPosition	= m_Param.entryPoint;
		var landingPositions= param.landingPoints;
		var	sleepPosition	= param.sleepPoint;
		
		// The shadow stays hidden for the whole ride; OnFinished and OnDecopartsMoving restore it.
		HideShadow();
		for(int i = 0; i < landingPositions.Length; i++)
		{
			var	landingPosition	= landingPositions[i];
			var basePosition	= GetPosition();
			// ここで　Jump1　から　Jump2　へ繋げる必要がある
			Bezier2 bezier = new Bezier2(basePosition, (basePosition + landingPosition) * 0.5f + Character.JumpVector * 2f, landingPosition);
			// Faces right when the landing is further along x and back when it is higher in y.
			// Jumping from (0,0) to (2,1) gives Right and Back.
			character.Direction = ((basePosition.x < landingPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) |
									((basePosition.y < landingPosition.y) ? Character.DIRECTION.Back : Character.DIRECTION.Front);
			PlayAnimeAsync(CharaAnime.Jump1);		yield return null;
			character.Direction = ((basePosition.x < landingPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) |
									((basePosition.y < landingPosition.y) ? Character.DIRECTION.Back : Character.DIRECTION.Front);
			animeManager.Play(CharaAnime.Jump2);
			// The jump lasts exactly the Jump2 clip length: t / limit runs from 0 toward 1 along
			// the curve, then the final SetPosition snaps to the end point.
			float	limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			float	t = 0f;
			while(t < limit)
			{
				SetPosition(bezier.GetPointAtTime(t / limit));
				t	+= Time.deltaTime;	yield return null;
			}
			SetPosition(bezier.GetPointAtTime(1f));
			animeManager.PlayLoop(CharaAnime.HalfSitting);
			yield return null;
			yield return new WaitForSeconds(0.2f);
		}
		
		SetLookDirection(sleepPosition);
		GotoWalkLinerNoNormalize(sleepPosition);			yield return null;
		animeManager.PlayLoop(CharaAnime.Crouch);
		WaitForSecondWithRequestingAbort(Random.Range(param.minSleepSec, param.maxSleepSec));	yield return null;
		
		// The return starts from the last landing point, which is the highest one reached, rather
		// than retracing every jump.
		SetLookDirection(landingPositions[landingPositions.Length - 1]);
		GotoWalkLinerNoNormalize(landingPositions[landingPositions.Length - 1]);	yield return null;
		// 登ってきた逆の順番でベジ接線を計算して移動する
		var basePoint	= landingPositions[landingPositions.Length - 1];
		{
			// ここで　Jump1　から　Jump2　へ繋げる
			Bezier2 bezier = new Bezier2(basePoint, (basePoint + entryPosition) * 0.5f + Character.JumpVector * 2f, entryPosition);
			// Facing for the way down: Left if the entry point lies left of the start, else Right;
			// Front if it lies lower, else Back.
			character.Direction = ((entryPosition.x < basePoint.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | 
									((entryPosition.y < basePoint.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
			PlayAnimeAsync(CharaAnime.Jump1);		yield return null;
			character.Direction = ((entryPosition.x < basePoint.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | 
									((entryPosition.y < basePoint.y) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
			animeManager.Play(CharaAnime.Jump2);

			float	limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			float	t = 0f;
			while(t < limit)
			{
				SetPosition(bezier.GetPointAtTime(t / limit));
				t	+= Time.deltaTime;	yield return null;
			}
		}
		// Snaps exactly onto the entry point, since the loop stops just before t reaches the clip
		// length, then plays the Jump3 landing.
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3);			yield return null;
		yield return null;
	}
}
