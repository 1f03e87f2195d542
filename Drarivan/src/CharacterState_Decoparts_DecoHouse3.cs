/*
 * Drives a character through a visit to a house-type deco part, choosing one of three routes by
 * the runtime type of the routine parameter. A chimney house in stay mode gets a jump onto a seat,
 * a timed sit and a jump back. A clock tower or a DecoHouse3 gets a walk-in route: entry point to
 * threshold to stay point, with the door open and the house animation locked, then a random number
 * of stay cycles seated, the same legs walked in reverse, and a random reaction. DecopartsRoutine
 * must run first, because it stores m_Param, the shadow sprite and defaultPosition, which
 * OnDecopartsMoving and OnFinished read later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_DecoHouse3 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Routine parameter kept from DecopartsRoutine, so OnFinished and OnDecopartsMoving can tell
	/// which house variant the character is using.
	/// </summary>
	private object m_Param;
	/// <summary>
	/// Character position captured when a walk-in route starts; OnDecopartsMoving puts the
	/// character back here. It stays Vector3.zero if only the chimney route has run.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;
	/// <summary>
	/// Shadow sprite under the character; the chimney stay route hides it with alpha 0.
	/// </summary>
	private exSprite m_Shadow;

	public CharacterState_Decoparts_DecoHouse3(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DecoHouse3)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			// The chimney house is picked by parameter type rather than part type, because its
			// Finish needs the seat index carried in the parameter.
			if (m_Param is DecoHouseWithChimney.RoutineParam)
			{
				DecoHouseWithChimney.RoutineParam param = (DecoHouseWithChimney.RoutineParam)m_Param;
				if (param != null)
				{
					((DecoHouseWithChimney)decoparts).Finish(param.sitIndex);
				}
			}
			else if (decoparts is Halloween15ClockTower)
			{
				((Halloween15ClockTower)decoparts).Finish();
			}
			else
			{
				((DecoHouse3)decoparts).Finish();
			}
		}
		
		// Undoes the alpha-0 shadow set by the chimney stay route; the other routes never change
		// the shadow's colour.
		if (m_Shadow != null )
		{
			m_Shadow.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
	}

	/// <summary>
	/// When the part moves while in use, snaps the character to defaultPosition, resets the part's
	/// scale and rotation and its door, then blocks on the base handling.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition(defaultPosition);
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		if (decoparts != null)
		{
			if (decoparts is DecoHouseWithChimney)
			{
				((DecoHouseWithChimney)decoparts).ResetDoor();

				// For the chimney house the character is placed at the entry point relative to the
				// part's current position, so it ends up beside the moved house rather than at
				// defaultPosition.
				if (m_Param != null && m_Param is DecoHouseWithChimney.RoutineParam )
				{
					Vector3 basePosition = decoparts.transform.localPosition;
					SetPosition(basePosition + ((DecoHouseWithChimney.RoutineParam)m_Param).entryPoint);
				}
			}
			else if (decoparts is Halloween15ClockTower)
			{
				((Halloween15ClockTower)decoparts).DecoPartsMove();
			}
			else
			{
				((DecoHouse3)decoparts).ResetDoor();
			}
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = param_;
		// Finds a child named "Shadow" on the character; the route expects it to exist and to
		// carry an exSprite.
		m_Shadow = this.character.transform.Find("Shadow").GetComponent<exSprite>();
		// Only chimney parameters with isStayMode take the seat route, and the shadow stays hidden
		// until OnFinished.
		if (param_ is DecoHouseWithChimney.RoutineParam && ((DecoHouseWithChimney.RoutineParam)param_).isStayMode)
		{
			m_Shadow.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			RunAsyncAndBlockedResume(_WithChimneyStayAnimation((DecoHouseWithChimney.RoutineParam)param_), null);
			yield return null;
		}
		else if (param_ is Halloween15ClockTower.RoutineParam)
		{
			RunAsyncAndBlockedResume(_HalloweenCloclTowerRoute((Halloween15ClockTower.RoutineParam)param_), null);
			yield break;
		}
		else
		{
			// Any other parameter is cast to DecoHouse3.RoutineParam and the part to DecoHouse3,
			// so a parameter of another type throws InvalidCastException here.
			DecoHouse3.RoutineParam param = (DecoHouse3.RoutineParam)param_;
			DecoHouse3 r_decoHouse = (DecoHouse3)decoparts;
			defaultPosition = GetPosition();
			// The three way points are offsets from the part's local position, so the route
			// follows the house wherever it is placed.
			Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
			Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
			Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;

			bool isAutoDirection = param.isAutoDirection;

			UpdateCharacterDivision(true);
			// With auto direction the character faces along the entry-to-threshold x step,
			// overriding the side set just above: threshold x 2 and entry x 5 give -3, so it faces
			// left.
			if (isAutoDirection)
			{
				float speakingVectorX = thresholdPosition.x - entryPosition.x;
				if (speakingVectorX < 0.0f)
				{
					character.SetLeft();
				}
				else
				{
					character.SetRight();
				}
			}

			PlayLoop(CharaAnime.Wait);
			yield return new WaitForSeconds(0.5f);

			// Locks the house's own animation and waits for any running one to end, so the door
			// opens only once the house is idle.
			r_decoHouse.RequestLockAnimation(true);

			while (r_decoHouse.IsAnimating())
			{
				yield return null;
			}

			r_decoHouse.OpenDoor();
			animeManager.Play(CharaAnime.Run, null, false);
			// Each walk leg adds Time.deltaTime and lerps by now/limit; Vector3.Lerp clamps t, so
			// the last frame lands exactly on the target. With limit 1.0 and 0.3 s frames, t runs
			// 0.3, 0.6, 0.9, then 1.2 clamped to 1. A limit of 0 or less skips the leg and leaves
			// the character where it is.
			for (float now = 0.0f, limit = param.thresholdPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 nextPos = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
				SetPosition(nextPos);
				yield return null;
			}
			yield return null;

			animeManager.Play(CharaAnime.Run, null, false);
			for (float now = 0.0f, limit = param.stayPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 nextPos = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);
				SetPosition(nextPos);
				yield return null;
			}
			yield return null;

			// Door closes and the lock is released once the character is inside; playing stays
			// true only during the seated phase.
			r_decoHouse.CloseDoor();
			r_decoHouse.RequestLockAnimation(false);
			playing = true;

			animeManager.Play(CharaAnime.Sit, null, false);


			// The 0.1 forward nudge while seated is cancelled by the matching 0.1 back nudge when
			// the character stands up.
			Vector3 sitDownPosition = character.transform.localPosition;
			sitDownPosition = sitDownPosition + Vector3.forward*0.1f;
			SetPosition(sitDownPosition);

			// Seated pose faces front, on the side opposite to the entering pose.
			UpdateCharacterDivision(false);

			RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime), null);
			yield return null;


			// Integer Random.Range excludes its upper bound, so min 2 and max 5 give 2, 3 or 4
			// stay cycles; an abort request ends the loop early.
			for (int stayCount = UnityEngine.Random.Range(param.minStayCount, param.maxStayCount); stayCount > 0 && !RequestingAbort(); --stayCount)
			{
				RunAsyncAndBlockedResume(_StayAnimation(param.stayAnimTime), null);
				yield return null;
			}

			// Locks again and waits until the house is idle and CanExitRoom allows leaving, before
			// the character stands up.
			r_decoHouse.RequestLockAnimation(true);

			while (r_decoHouse.IsAnimating() || !r_decoHouse.CanExitRoom())
			{
				yield return null;
			}

			Vector3 sitUpPosition = character.transform.localPosition;
			sitUpPosition = sitUpPosition + Vector3.back*0.1f;
			SetPosition(sitUpPosition);
			

			// Exit facing follows the stay-to-threshold x step, the reverse of the inner entry
			// leg.
			if (isAutoDirection)
			{
				float speakingVectorX = thresholdPosition.x - stayPosition.x;
				if (speakingVectorX < 0.0f)
				{
					character.SetLeft();
				}
				else
				{
					character.SetRight();
				}
			}
			playing = false;

			
			r_decoHouse.OpenDoor();
			animeManager.Play(CharaAnime.Run, null, false);

			for (float now = 0.0f, limit = param.stayPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 nextPos = Vector3.Lerp(stayPosition, thresholdPosition, now / limit);
				SetPosition(nextPos);
				yield return null;
			}
			yield return null;

			// Position is normalized between the two exit legs, once the character is back at the
			// threshold.
			SetNormalizePosition();

			animeManager.Play(CharaAnime.Run, null, false);

			for (float now = 0.0f, limit = param.thresholdPointReachTime; now < limit; )
			{
				now += Time.deltaTime;
				Vector3 nextPos = Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
				SetPosition(nextPos);
				yield return null;
			}
			yield return null;

			r_decoHouse.CloseDoor();
			r_decoHouse.RequestLockAnimation(false);

			// Draws 0 to 3; a draw of 3 matches no case, so one time in four the route ends with
			// no reaction animation.
			switch (UnityEngine.Random.Range(0, 4))
			{
				case 0:
					PlayAnimeAsync(CharaAnime.Glad, false);
					yield return null;
					break;
				case 1:
					PlayAnimeAsync(CharaAnime.FarmCare, false);
					yield return null;
					break;
				case 2:
					PlayAnimeAsync(CharaAnime.Tumble, false);
					yield return null;
					PlayAnimeAsync(CharaAnime.Surprise, false);
					yield return null;
					break;

			}

		}
	}

	/// <summary>
	/// First seated cycle: plays the house's tap animation, waits animTime seconds of frame time,
	/// then calls WaitForSecondWithRequestingAbort for 1 second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation( float animTime )
	{
		DecoHouse3 r_decoHouse = (DecoHouse3)decoparts;

		r_decoHouse.PlayTapAnimation();
		for ( float now = 0.0f, limit = animTime; now < limit; )
		{
			now += Time.deltaTime;
			yield return null;
		}

		WaitForSecondWithRequestingAbort( 1.0f );
		yield return null;
	}

	/// <summary>
	/// One later stay cycle: plays the house animation, waits animTime, then pauses a random 0.1 to
	/// 0.5 seconds.
	/// </summary>
	protected IEnumerator _StayAnimation( float animTime )
	{
		DecoHouse3 r_decoHouse = (DecoHouse3)decoparts;

		r_decoHouse.PlayAnimation();
		for ( float now = 0.0f, limit = animTime; now < limit; )
		{
			now += Time.deltaTime;
			yield return null;
		}		

		yield return new WaitForSeconds( UnityEngine.Random.Range( 0.1f, 0.5f ) );
	}

	/// <summary>
	/// Entering gives a back-facing pose and leaving a front-facing one. objManager.HasTurned
	/// mirrors the side, and the leaving side is always opposite to the entering side.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();

			if (objManager.HasTurned)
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

			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}

	/// <summary>
	/// The parameter shadows the field of the same name. Way points are offsets from the part's
	/// position: the jump lands on sitLandPoint, the character turns at sitRotatePoint and slides
	/// to sitPoint.
	/// </summary>
	private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param)
	{
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.entryPoint;
		Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;
		Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;
		Vector3 sitPosition = basePosition + m_Param.sitPoint;
		{
			// The jump arc is a quadratic Bezier whose control point is the midpoint of the two
			// ends raised by twice Character.JumpVector.
			Bezier2 jumpBezier = new Bezier2(entryPosition, (entryPosition + sitLandPosition) * 0.5f + Character.JumpVector * 2.0f, sitLandPosition);
			character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back;
			PlayAnimeAsync(CharaAnime.Jump1, false);
			yield return null;
			character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back;
			animeManager.Play(CharaAnime.Jump2, null, false);
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			// Each frame sets the point before advancing t, so the loop stops short of t = 1; the
			// SetPosition after it lands the character exactly on sitLandPosition.
			for (float t = 0.0f; t < limit; )
			{
				SetPosition(jumpBezier.GetPointAtTime(t / limit));
				t += Time.deltaTime;
				yield return null;
			}
			SetPosition(jumpBezier.GetPointAtTime(1.0f));
		}

		animeManager.PlayLoop(CharaAnime.HalfSitting, false);
		yield return null;

		WaitForSecond(0.2f);

		yield return null;

		character.SetFront();
		animeManager.PlayLoop(CharaAnime.HalfSitting, false);
		yield return null;

		WaitForSecond(0.2f);

		yield return null;

		// Faces toward the seat, snaps to the rotate point, then moves to sitPosition over the
		// length of the Sitdown animation.
		character.Direction = ((sitLandPosition.x < sitPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front;
		SetPosition(sitRotatePosition);
		WaitForSecond(0.4f);
		yield return null;

		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;

		animeManager.PlayLoop(CharaAnime.Sit, false);
		// Seated time is a random float between minSitTime and maxSitTime, cut short by an abort
		// request.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minSitTime, m_Param.maxSitTime));
		yield return null;

		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;

		{
			// The return jump mirrors the first one, from the landing point back to the entry
			// point, facing front toward the entry side; the loop stops short of t = 1, so the
			// character is then placed on entryPosition.
			Bezier2 jumpBezier = new Bezier2(sitLandPosition, (sitLandPosition + entryPosition) * 0.5f + Character.JumpVector * 2.0f, entryPosition);
			character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Front;
			PlayAnimeAsync(CharaAnime.Jump1, false);
			yield return null;
			character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Front;
			character.SetFront();
			animeManager.Play(CharaAnime.Jump2, null, false);
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			for (float t = 0.0f; t < limit; )
			{
				SetPosition(jumpBezier.GetPointAtTime(t / limit));
				t += Time.deltaTime;
				yield return null;
			}
		}
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3, false);
		yield return null;
	}

	/// <summary>
	/// Clock tower copy of the DecoHouse3 walk-in, with the stay cycles written inline. CloseDoor
	/// gets false after entering and true after leaving.
	/// </summary>
	private IEnumerator _HalloweenCloclTowerRoute( Halloween15ClockTower.RoutineParam param_ )
	{
		Halloween15ClockTower.RoutineParam param = param_;

		defaultPosition = GetPosition();
		Halloween15ClockTower r_decoHouse = (Halloween15ClockTower)decoparts;
		Vector3 entryPosition;
		Vector3  thresholdPosition;
		Vector3  stayPosition;

		entryPosition = decoparts.transform.localPosition + param.entryPoint;
		thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
		stayPosition = decoparts.transform.localPosition + param.stayPoint;

		// Same facing rules as the DecoHouse3 route, but with no auto-direction override.
		UpdateCharacterDivision(true);

		PlayLoop(CharaAnime.Wait);

		yield return new WaitForSeconds(0.5f);

		r_decoHouse.RequestLockAnimation(true);

		while (r_decoHouse.IsAnimating())
		{
			yield return null;
		}
				
	   r_decoHouse.OpenDoor() ;
	   animeManager.Play(CharaAnime.Run, null, false);
	   for (float now = 0.0f, limit = param.thresholdPointReachTime; now < limit; )
	   {
		   now += Time.deltaTime;
		   Vector3 nextPos = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
		   SetPosition(nextPos);
		   yield return null;
	   }
	   yield return null;

	
	   animeManager.Play(CharaAnime.Run, null, false);
	   for (float now = 0.0f, limit = param.stayPointReachTime; now < limit; )
	   {
		   now += Time.deltaTime;
		   Vector3 nextPos = Vector3.Lerp( thresholdPosition, stayPosition, now / limit);
		   SetPosition( nextPos );
		   yield return null;
	   }
	   yield return null;
	   
	   r_decoHouse.CloseDoor(false);
	   r_decoHouse.RequestLockAnimation(false);
	   playing = true;

	  	   
	   animeManager.Play(CharaAnime.Sit, null, false);
	   Vector3 sitDownPosition = character.transform.localPosition;
	   sitDownPosition = sitDownPosition + Vector3.forward*0.1f;
	   SetPosition(sitDownPosition);


	   UpdateCharacterDivision(false);



	   // First seated cycle: tap animation, stayAnimTime of frame time, then a 1 second wait that
	   // an abort can cut short.
	   r_decoHouse.PlayTapAnimation();
	   for ( float now = 0.0f, limit = param.stayAnimTime; now < limit; )
	   {
		   now += Time.deltaTime;
		   yield return null;
	   }
	   
	   WaitForSecondWithRequestingAbort( 1.0f );
	   yield return null;

	   
	   // Stay cycles follow the same count rule as the DecoHouse3 route: the maximum is excluded,
	   // and an abort stops the loop early.
	   for (int stayCount = UnityEngine.Random.Range(param.minStayCount, param.maxStayCount); stayCount > 0 && !RequestingAbort(); --stayCount)
	   {
		   r_decoHouse.PlayAnimation();
		   for ( float now = 0.0f, limit = param.stayAnimTime; now < limit; )
		   {
			   now += Time.deltaTime;
			   yield return null;
		   }

		   yield return new WaitForSeconds( UnityEngine.Random.Range( 0.1f, 0.5f ) );
		   yield return null;
	   }
	   
	   r_decoHouse.RequestLockAnimation(true);

	   // Same exit gate as the DecoHouse3 route: the lock is held, then the route waits until the
	   // tower is idle and CanExitRoom is true.
	   while (r_decoHouse.IsAnimating() || !r_decoHouse.CanExitRoom())
	   {
		   yield return null;
	   }
	
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition = sitUpPosition + Vector3.back*0.1f;
		SetPosition(sitUpPosition);
		playing = false;

		
	   r_decoHouse.OpenDoor() ;
	   animeManager.Play(CharaAnime.Run, null, false);
	   for (float now = 0.0f, limit = param.stayPointReachTime; now < limit; )
	   {
		   now += Time.deltaTime;
		   Vector3 nextPos = Vector3.Lerp(stayPosition, thresholdPosition, now / limit );
		   SetPosition( nextPos );
		   yield return null;
	   }
	   yield return null;
	   
	   SetNormalizePosition();
	   
	   animeManager.Play(CharaAnime.Run, null, false);
	   for (float now = 0.0f, limit = param.thresholdPointReachTime; now < limit; )
	   {
		   now += Time.deltaTime;
		   Vector3 nextPos = Vector3.Lerp(thresholdPosition, entryPosition , now / limit);
		   SetPosition( nextPos );
		   yield return null;
	   }
	   yield return null;
	  
	   r_decoHouse.CloseDoor(true);
	   r_decoHouse.RequestLockAnimation(false);


	   // A draw of 3 plays no reaction, as in the DecoHouse3 route.
	   switch (UnityEngine.Random.Range(0, 4))
	   {
	   case 0:
			PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
			break;
	   case 1:
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
			break;
	   case 2:
			PlayAnimeAsync(CharaAnime.Tumble,   false);
			yield return null;
			PlayAnimeAsync(CharaAnime.Surprise, false);
			yield return null;
			break;
		  
	   }
	   yield return null;
	}
}
