using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_JapaneseCafe : CharacterState_DecopartsBase
{
	private JapaneseCafe								m_cafe;
	private JapaneseCafe.RoutineParam					m_Param;
	private Vector3										m_BasePos;
	private Vector3										m_EntryPos;
	private Vector3										m_ActionPos;
	private Vector3										m_ActionStartPos;
	private int											m_Index;
	private bool										isEatMode;
	private Vector3										m_foodPosition;
	private Vector3										m_sitUpPos;
	private float										time;
	private	float										timer = 1f;

	public CharacterState_Decoparts_JapaneseCafe(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_JapaneseCafe)
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);

		// Clears the seated flag and brings back the shadow hidden while seated, so the move
		// starts in the normal walking look.
		playing = false;
		animeManager.SetActiveShadow(true);

		// The cafe can be null if the state moves before DecopartsRoutine assigned it.
		if (m_cafe != null)
			m_cafe.HideFood(m_Index);

		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow(true);
		if (m_cafe != null)
		{
			// m_Param is only set by DecopartsRoutine, so Finish is skipped when the routine never
			// started.
			if (m_Param != null)
				m_cafe.Finish(m_Param.useMask);

			m_cafe.HideFood(m_Index);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_cafe = (JapaneseCafe)decoparts;
		m_Param = (JapaneseCafe.RoutineParam)param_;
		m_BasePos = m_cafe.CacheTrans.localPosition;
		m_EntryPos = m_BasePos + m_Param.entryPoint;
		m_ActionPos = m_BasePos + m_Param.sitPoint;
		// sitStartTiming is a 0 to 1 fraction along entry->sit; at 0.5 the character walks to the
		// midpoint and the sit animation covers the rest.
		m_ActionStartPos = Vector3.Lerp(m_EntryPos, m_ActionPos, m_Param.sitStartTiming);
		m_Index = m_Param.index;
		isEatMode = m_Param.isEatMode;
		m_foodPosition = m_BasePos + m_Param.foodPosition;
		m_sitUpPos = m_BasePos + m_Param.actionPoint;

		KeepGotoNoNormalize(m_ActionStartPos);
		yield return null;

		SetDirection(false);
		// The shadow is hidden while seated; every exit path (routine end, OnFinished,
		// OnDecopartsMoving) turns it back on.
		animeManager.SetActiveShadow(false);

		playing = true;

		// Sit down
		RunAsyncAndBlockedResume(_SitDownToPos(), null);
		yield return null;

		RunAsyncAndBlockedResume(_MainAction(), null);
		yield return null;
		if (!isEatMode)
		{
			// Sit up
			RunAsyncAndBlockedResume(_SitUpToPos(), null);
			yield return null;
		}
		playing = false;
		animeManager.SetActiveShadow(true);

		GotoWalkLinerNoNormalize(m_EntryPos);
		yield return null;
	}

	private IEnumerator _SitDownToPos()
	{
		animeManager.Play(CharaAnime.Sitdown);
		float total = 0f;
		// sitTime is the divisor here; if it is 0 or less the loop never runs and the final
		// SetPosition jumps straight to the sit point.
		float limit = m_Param.sitTime;
		while (total < limit)
		{
			total += Time.deltaTime;
			// total / limit passes 1 on the last frame, and Vector3.Lerp clamps to 1, so the step
			// past the end stays on the sit point.
			SetPosition(Vector3.Lerp(m_ActionStartPos, m_ActionPos, total / limit));
			yield return null;
		}
		SetPosition(m_ActionPos);
		yield return null;
	}

	private IEnumerator _MainAction()
	{
		if (isEatMode)
		{
			RunAsyncAndBlockedResume(_EatIce(), null);
			yield return null;
		}
		else
		{
			RunAsyncAndBlockedResume(_OverSleep(), null);
			yield return null;
		}
	}

	private IEnumerator _EatIce()
	{
		// The loop runs at most once because of the break at the end, so RequestingAbort is only
		// checked before the first bite, plus inside the minimum sitting wait.
		while (!RequestingAbort())
		{
			WaitForSecond(2f);
			yield return null;

			// eat 1
			m_cafe.PlayFoodAnime(m_Index, 0, CharaAnime.EatBegin);
			PlayAnimeAsync(CharaAnime.EatBegin);
			yield return null;
			m_cafe.PlayFoodAnime(m_Index, 0, CharaAnime.EatWait);
			PlayLoop(CharaAnime.EatWait);
			yield return null;

			WaitForSecond(Random.Range(1f, 3f));
			yield return null;

			// eat 2
			m_cafe.PlayFoodAnime(m_Index, 1, CharaAnime.EatMiddle);
			PlayAnimeAsync(CharaAnime.EatMiddle);
			yield return null;
			PlayLoop(CharaAnime.EatWait);
			yield return null;

			WaitForSecond(Random.Range(1f, 3f));
			yield return null;

			// eat 3
			m_cafe.PlayFoodAnime(m_Index, 1, CharaAnime.EatMiddle);
			PlayAnimeAsync(CharaAnime.EatMiddle);
			yield return null;
			PlayLoop(CharaAnime.EatWait);
			yield return null;

			WaitForSecond(Random.Range(1f, 3f));
			yield return null;

			// eat 4
			m_cafe.PlayFoodAnime(m_Index, 2, CharaAnime.EatMiddle);
			PlayAnimeAsync(CharaAnime.EatMiddle);
			yield return null;
			m_cafe.PlayFoodAnime(m_Index, 2, CharaAnime.Wait);
			PlayLoop(CharaAnime.EatWait);
			yield return null;

			WaitForSecond(Random.Range(1f, 3f));
			yield return null;

			// eat 5
			PlayAnimeAsync(CharaAnime.EatEnd);
			yield return null;

			// eating end
			m_cafe.EatEnd(m_Index);

			// sit anime
			PlayLoop(CharaAnime.Sit);
			yield return null;

			WaitForSecond(1f);
			yield return null;

			// min sitting time
			WaitForSecondWithRequestingAbort(m_Param.minSittingTime);
			yield return null;

			// eat end
			m_cafe.VanishFoodAll(m_Index);
			break;
		}
		yield return null;
	}

	private IEnumerator _OverSleep()
	{
		PlayAnimeAsync(CharaAnime.SleepBegin);
		SetLookDirection(m_EntryPos);

		// When the café is turned, the facing and the x offsets are mirrored, so the sleeping pose
		// leans the same way in both orientations.
		if (m_cafe.IsTurned())
			character.Direction = Character.DIRECTION.Left;
		else
			character.Direction = Character.DIRECTION.Right;

		// Lifts 0.4 and shifts 0.2 sideways toward the table for the sleeping pose; the later
		// SetPosition subtracts the same amounts, so the two must stay equal.
		Vector3 now = GetPosition();
		now.y += 0.4f;

		if (!m_cafe.IsTurned())
			now.x += 0.2f;
		else
			now.x -= 0.2f;

		SetPosition(now);
		yield return null; // pc sleeping

		animeManager.PlayLoop(CharaAnime.Sleeping, false);
		WaitForSecond(5f);
		yield return null;

		// The melt stages 1 to 3 come 5 seconds apart, which with the first 5-second sleep gives
		// about 20 seconds asleep.
		m_cafe.MeltingIceAnimation(m_Index, 1);
		WaitForSecond(5f);
		yield return null;

		m_cafe.MeltingIceAnimation(m_Index, 2);
		WaitForSecond(5f);
		yield return null;

		m_cafe.MeltingIceAnimation(m_Index, 3);
		WaitForSecond(5f);
		yield return null;

		PlayAnimeAsync(CharaAnime.SleepEnd);
		WaitForSecond(animeManager.GetAnimeLength(CharaAnime.SleepEnd));
		yield return null;

		now = GetPosition();
		now.y -= 0.4f;

		if (!m_cafe.IsTurned())
			now.x -= 0.2f;
		else
			now.x += 0.2f;

		SetPosition(now);
		animeManager.PlayLoop(CharaAnime.Sit2, false);
		WaitForSecond(2f);
		yield return null; // show ice

		animeManager.Play(CharaAnime.Situp);
		// Moves from the sit point to actionPoint while Situp plays, so in sleep mode the
		// character leaves from there instead of from the sit start point.
		RunAsyncAndBlockedResume(_GoToPos(m_sitUpPos), null);
		WaitForSecond(animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null; // sit up

		animeManager.PlayLoop(CharaAnime.Wait, false);
		WaitForSecond(Random.Range(1f, 4f));
		yield return null; // wait

		// look at food
		JapaneseCafe.FoodObject food = m_cafe.GetFoodObject(m_Index);
		// Turns toward the food only while the cafe still returns a food object for this seat.
		if (food != null)
		{
			SetLookDirection(m_foodPosition);
		}

		// foods wait
		PlayLoop(CharaAnime.Wait);
		WaitForSecond(Random.Range(2f, 5f));
		yield return null;

		character.SetFront();
		WaitForSecond(0.5f);
		yield return null;
		PlayAnimeAsync(CharaAnime.Angry);
		yield return null; // angry

		// wait
		PlayLoop(CharaAnime.Wait);
		WaitForSecond(0.5f);
		yield return null;

		// icePlate vanish
		m_cafe.VanishFoodAll(m_Index);
		yield return null;
	}

	private IEnumerator _SitUpToPos()
	{
		animeManager.Play(CharaAnime.Situp);
		_GoToPos(m_ActionStartPos);
		yield return null;
	}

	private IEnumerator _GoToPos(Vector3 point)
	{
		float total = 0f;
		float limit = m_Param.sitTime;
		while (total < limit)
		{
			total += Time.deltaTime;
			SetPosition(Vector3.Lerp(m_ActionPos, point, total / limit));
			yield return null;
		}
		SetPosition(point);
		yield return null;
	}
}

public class CharacterState_Decoparts_JapaneseCastle : CharacterState_DecopartsBase
{
	private JapaneseCastle				m_Decoparts					=	null;
	private JapaneseCastle.RoutineParam	m_Param						=	null;
	private Vector3						m_EntryPos					=	Vector3.zero;

	public CharacterState_Decoparts_JapaneseCastle(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_JapaneseCastle)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();

		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);		
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		// Returns the character to the entry point and resets the building's scale, rotation and
		// door before the base move logic runs, so a move in the middle of an animation leaves no
		// half-open state.
		SetPosition(m_EntryPos);
		if (m_Decoparts)
		{
			m_Decoparts.transform.localScale		=	Vector3.one;
			m_Decoparts.transform.localRotation		=	Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts	=	(JapaneseCastle)decoparts;
		m_Param		=	(JapaneseCastle.RoutineParam)param_;
		m_EntryPos	=	m_Param.entryPoint;

		switch (m_Param.actionType)
		{
			case JapaneseCastle.ActionType.ENTERING:
				{
					RunAsyncAndBlockedResume(_StayMode(), null);
					yield return null;
				}
				break;
	
			case JapaneseCastle.ActionType.RIDE:
				{
					RunAsyncAndBlockedResume(_RideMode(), null);
					yield return null;
				}
				break;
		}
	}

	/// <summary>
	/// Plays the tap animation first, waits animTime, then a fixed 1 second before the repeated
	/// stays.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		var		decoHouse	=	(JapaneseCastle)decoparts;
		float	now			=	0;
		float	limit		=	animTime;

		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(1);
	}

	/// <summary>
	/// Each stay waits animTime plus a random 0.1 to 0.5 second gap, so the loops do not repeat
	/// exactly in step.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		var		decoHouse	=	(JapaneseCastle)decoparts;
		float	now			=	0;
		float	limit		=	animTime;

		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering: the back faces the camera, turned toward the building; leaving: the front faces
	/// the camera, turned the other way. HasTurned mirrors both.
	/// </summary>
	private void					UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.HasTurned)
				character.SetLeft();
			else
				character.SetRight();
		}
		else
		{
			character.SetFront();
			if (objManager.HasTurned)
				character.SetRight();
			else
				character.SetLeft();
		}
	}

	private IEnumerator				_StayMode()
	{
		Vector3	entryPosition		=	m_Param.entryPoint;
		Vector3	thresholdPosition	=	m_Param.thresholdPoint;
		Vector3	stayPosition		=	m_Param.stayPoint;

		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);

		// Locks the building's own animations and waits for any running one to end so the door
		// animation does not overlap a tap animation.
		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())	yield return null;
		RunAsyncAndBlockedResume(m_Decoparts.PlayOpenDoorAnimation(), null);
		yield return null;

		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return null;
		GotoRunningLinerNoNormalize(stayPosition);
		yield return null;

		RunAsyncAndBlockedResume(m_Decoparts.PlayCloseDoorAnimation(), null);
		yield return null;
		// Unlocks only after the door has closed, so the stay animations can start.
		m_Decoparts.RequestLockAnimation(false);

		playing	=	true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);

		animeManager.Play(CharaAnime.Sit);
		Vector3	sitDownPosition	=	character.transform.localPosition;
		// Nudges the character 0.1 along +z once seated, and the matching Vector3.back step before
		// leaving undoes it, so the two offsets must stay equal or the character drifts each
		// visit.
		sitDownPosition			+=	Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);

		UpdateCharacterDivision(false);

		RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime), null);
		yield return null;

		// Random.Range with ints excludes the upper bound, so this loops minStayCount to
		// maxStayCount-1 times; for example 2 and 5 gives 2, 3 or 4 loops, and equal bounds give
		// minStayCount.
		for (int stayCount = Random.Range(m_Param.minStayCount, m_Param.maxStayCount); 0 < stayCount && !RequestingAbort(); --stayCount)
		{
			RunAsyncAndBlockedResume(_StayAnimation(m_Param.stayAnimTime), null);
			yield return null;
		}

		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())	yield return null;

		// Reverses the 0.1 forward nudge from sitting down so the walk out starts from the
		// original stay position.
		Vector3	sitUpPosition	=	character.transform.localPosition;
		sitUpPosition			+=	Vector3.back * 0.1f;
		SetPosition(sitUpPosition);

		playing	=	false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);

		RunAsyncAndBlockedResume(m_Decoparts.PlayOpenDoorAnimation(), null);
		yield return null;

		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return null;
		GotoRunningLinerNoNormalize(entryPosition);
		yield return null;

		// The walk used unnormalized positions; this returns the character to normal placement
		// once outside.
		SetNormalizePosition();

		RunAsyncAndBlockedResume(m_Decoparts.PlayCloseDoorAnimation(), null);
		yield return null;
		m_Decoparts.RequestLockAnimation(false);

		// Range(0, 4) yields 0 to 3; case 3 has no branch, so about one time in four no reaction
		// plays.
		switch (Random.Range(0, 4))
		{
			case 0:
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
				break;

			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
				break;

			case 2:
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
		}
	}

	private IEnumerator				_RideMode()
	{
		Vector3	entryPosition		=	m_Param.entryPoint;
		Vector3	landingPosition		=	m_Param.landingPoint;
		Vector3	sleepPosition		=	m_Param.sleepPoint;

		HideShadow();

		#region 建物の上に着地
		{
			// The control point sits at the midpoint lifted by twice JumpVector, so the quadratic
			// curve arcs over the gap between the two points.
			Bezier2										bezier		=	new Bezier2(entryPosition, (entryPosition + landingPosition) * 0.5f + Character.JumpVector * 2, landingPosition);
			// Direction is built as flags: Right when the landing point is further right, Back
			// when it is higher on screen, and 0 (no flag) otherwise.
			character.Direction = (entryPosition.x < landingPosition.x ? Character.DIRECTION.Right : 0) | (entryPosition.y < landingPosition.y ? Character.DIRECTION.Back : 0);
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			// Set again after Jump1 so the direction for Jump2 is still the one pointing at the
			// landing point.
			character.Direction = (entryPosition.x < landingPosition.x ? Character.DIRECTION.Right : 0) | (entryPosition.y < landingPosition.y ? Character.DIRECTION.Back : 0);
			animeManager.Play(CharaAnime.Jump2);
			{
				float	limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				{
					float	t	=	0.0f;
					while (t < limit)
					{
						// t is clamped by the loop, so the curve stops short of 1; the SetPosition
						// after the loop snaps onto the exact landing point.
						SetPosition(bezier.GetPointAtTime(t / limit));
						t	+=	Time.deltaTime;
						yield return null;
					}
				}
			}
			SetPosition(bezier.GetPointAtTime(1.0f));
		}
		#endregion

		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;
		// Short pause on the half-sitting pose as the landing recoil.
		yield return new WaitForSeconds(0.2f);//着地時の反動

		#region 建物の上で眠る
		SetLookDirection(sleepPosition);
		GotoWalkLinerNoNormalize(sleepPosition);
		yield return null;

		SetDirection(true);
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Sleeping);
		{
			float	time	=	0f;
			{
				float	limit	=	Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);
				while (time < limit)
				{
					// An abort request cuts the sleep short but still runs the wake-up and jump
					// down.
					if (RequestingAbort())	break;
					time	+=	Time.deltaTime;
					yield return null;
				}
			}
		}
		
		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
		#endregion
		
		#region 建物の上から着地
		SetLookDirection(landingPosition);
		GotoWalkLinerNoNormalize(landingPosition);
		// Walks back to the roof landing point so the jump down starts where the jump up ended.
		yield return null;
		{
			var										bezier		=	new Bezier2(landingPosition, (landingPosition + entryPosition) * 0.5f + Character.JumpVector * 2, entryPosition);
			// The flags are inverted compared with the jump up, because this jump goes from the
			// roof back to the entry point.
			character.Direction = (entryPosition.x < landingPosition.x ? 0 : Character.DIRECTION.Right) | (entryPosition.y < landingPosition.y ? 0 : Character.DIRECTION.Back);
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			character.Direction = (entryPosition.x < landingPosition.x ? 0 : Character.DIRECTION.Right ) | (entryPosition.y < landingPosition.y ? 0 : Character.DIRECTION.Back);
			animeManager.Play(CharaAnime.Jump2);
			{
				float	limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				{
					float	t	=	0.0f;
					while (t < limit)
					{
						SetPosition(bezier.GetPointAtTime(t / limit));
						t	+=	Time.deltaTime;
						yield return null;
					}
				}
			}
		}
		#endregion

		// Snaps to the entry point because the last loop step stops short of t = 1.
		SetPosition(entryPosition);
		
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		yield return null;
	}
}

public class CharacterState_Decoparts_JapaneseCastle2 : CharacterState_DecopartsBase
{
	private JapaneseCastle2				m_Decoparts = null;
	private JapaneseCastle2.RoutineParam m_Param = null;
	private Vector3						m_EntryPos = Vector3.zero;

	public CharacterState_Decoparts_JapaneseCastle2(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_JapaneseCastle2)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();

		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		SetPosition(m_EntryPos);
		if (m_Decoparts)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (JapaneseCastle2)decoparts;
		m_Param = (JapaneseCastle2.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;

		switch (m_Param.actionType)
		{
			case JapaneseCastle2.ActionType.ENTERING:
				{
					RunAsyncAndBlockedResume(_StayMode(), null);
					yield return null;
				}
				break;

			case JapaneseCastle2.ActionType.RIDE:
				{
					RunAsyncAndBlockedResume(_RideMode(), null);
					yield return null;
				}
				break;
		}
	}

	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		var decoHouse = (JapaneseCastle2)decoparts;
		float now = 0;
		float limit = animTime;

		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(1);
	}

	protected IEnumerator _StayAnimation(float animTime)
	{
		var decoHouse = (JapaneseCastle2)decoparts;
		float now = 0;
		float limit = animTime;

		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.HasTurned)
				character.SetLeft();
			else
				character.SetRight();
		}
		else
		{
			character.SetFront();
			if (objManager.HasTurned)
				character.SetRight();
			else
				character.SetLeft();
		}
	}

	private IEnumerator _StayMode()
	{
		Vector3 entryPosition = m_Param.entryPoint;
		Vector3[] thresholdPositions = m_Param.thresholdPoints;
		Vector3 stayPosition = m_Param.stayPoint;

		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);

		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating())	yield return null;
		m_Decoparts.OpenDoor();
		yield return null;

		foreach (var p in thresholdPositions)
		{
			GotoRunningLinerNoNormalize(p);
			yield return null;
		}
		GotoRunningLinerNoNormalize(stayPosition);
		yield return null;

		m_Decoparts.CloseDoor();
		yield return null;
		m_Decoparts.RequestLockAnimation(false);

		playing = true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);

		animeManager.Play(CharaAnime.Sit);
		Vector3 sitDownPosition = character.transform.localPosition;
		sitDownPosition += Vector3.forward*0.1f;
		SetPosition(sitDownPosition);

		UpdateCharacterDivision(false);

		RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime), null);
		yield return null;

		for (int stayCount = Random.Range(m_Param.minStayCount, m_Param.maxStayCount); 0 < stayCount && !RequestingAbort(); --stayCount)
		{
			RunAsyncAndBlockedResume(_StayAnimation(m_Param.stayAnimTime), null);
			yield return null;
		}

		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())	yield return null;

		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back*0.1f;
		SetPosition(sitUpPosition);

		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);

		m_Decoparts.OpenDoor();
		yield return null;

		// Array.Reverse works in place on the array taken from m_Param.thresholdPoints, so the
		// exit walks the same doorway points in reverse order.
		System.Array.Reverse(thresholdPositions);
		GotoRunningLinerNoNormalize(thresholdPositions);
		yield return null;

		GotoRunningLinerNoNormalize(entryPosition);
		yield return null;

		SetNormalizePosition();

		m_Decoparts.CloseDoor();
		yield return null;
		m_Decoparts.RequestLockAnimation(false);

		switch (Random.Range(0, 4))
		{
			case 0:
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
				break;

			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
				break;

			case 2:
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
				break;
		}
	}

	private IEnumerator _RideMode()
	{
		Vector3 entryPosition = m_Param.entryPoint;
		Vector3[] landingPositions = m_Param.landingPoints;
		Vector3 sleepPosition = m_Param.sleepPoint;

		HideShadow();

		Vector3 beforePosition = entryPosition;
		#region 建物の上に着地
		// Jumps through each landing point in order, each jump starting from the last point
		// reached.
		foreach (var landingPosition in landingPositions)
		{
			{
				Bezier2 bezier = new Bezier2(beforePosition, (beforePosition + landingPosition) * 0.5f + Character.JumpVector * 2, landingPosition);
				character.Direction = (beforePosition.x < landingPosition.x ? Character.DIRECTION.Right : 0) | (beforePosition.y < landingPosition.y ? Character.DIRECTION.Back : 0);
				PlayAnimeAsync(CharaAnime.Jump1);
				yield return null;
				character.Direction = (beforePosition.x < landingPosition.x ? Character.DIRECTION.Right : 0) | (beforePosition.y < landingPosition.y ? Character.DIRECTION.Back : 0);
				animeManager.Play(CharaAnime.Jump2);
				{
					float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
					{
						float t = 0.0f;
						while (t < limit)
						{
							SetPosition(bezier.GetPointAtTime(t / limit));
							t += Time.deltaTime;
							yield return null;
						}
					}
				}
				SetPosition(bezier.GetPointAtTime(1.0f));
			}

			animeManager.PlayLoop(CharaAnime.HalfSitting);
			yield return null;
			yield return new WaitForSeconds(0.2f);//着地時の反動
			beforePosition = landingPosition;
		}
		#endregion

		#region 建物の上で眠る
		SetLookDirection(sleepPosition);
		GotoWalkLinerNoNormalize(sleepPosition);
		yield return null;

		SetDirection(true);
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Sleeping);
		{
			float time = 0f;
			{
				float limit = Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);
				while (time < limit)
				{
					if (RequestingAbort())	break;
					time += Time.deltaTime;
					yield return null;
				}
			}
		}

		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
		#endregion

		#region 建物の上から着地
		// The way down starts from the last landing point only; landingPoints must hold at least
		// one entry or this index fails.
		var lastLandingPosition = landingPositions[landingPositions.Length - 1];
		SetLookDirection(lastLandingPosition);
		GotoWalkLinerNoNormalize(lastLandingPosition);
		yield return null;
		{
			var bezier = new Bezier2(lastLandingPosition, (lastLandingPosition + entryPosition) * 0.5f + Character.JumpVector * 2, entryPosition);
			character.Direction = (entryPosition.x < lastLandingPosition.x ? 0 : Character.DIRECTION.Right) | (entryPosition.y < lastLandingPosition.y ? 0 : Character.DIRECTION.Back);
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			character.Direction = (entryPosition.x < lastLandingPosition.x ? 0 : Character.DIRECTION.Right) | (entryPosition.y < lastLandingPosition.y ? 0 : Character.DIRECTION.Back);
			PlayLoop(CharaAnime.FastTurn);
			{
				// The descent lasts four FastTurn cycles, a spin during the fall instead of the
				// single Jump2.
				float limit = animeManager.GetAnimeLength(CharaAnime.FastTurn)*4;
				{
					float t = 0.0f;
					while (t < limit)
					{
						SetPosition(bezier.GetPointAtTime(t / limit));
						t += Time.deltaTime;
						yield return null;
					}
				}
			}
		}
		#endregion

		SetPosition(entryPosition);

		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		yield return null;
	}
}
