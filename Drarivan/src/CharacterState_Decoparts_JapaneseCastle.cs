/*
 * Runs a character's visit to a castle ornament in one of two modes picked by the param's action
 * type. Entering mode opens the door and runs inside. The character sits with light and smoke on
 * through a random number of building animations, then waits until the building allows leaving and
 * runs back out. Ride mode jumps along a curve onto the roof, walks to a sleeping point, sleeps,
 * and jumps back down. Door steps are wrapped in RequestLockAnimation true/false pairs.
 * OnDecopartsMoving uses the cached entry point to put the character back when the building is
 * moved.
 */
using System.Collections;
using UnityEngine;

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

	/// <summary>
	/// When the building is moved, the shadow comes back, the character is placed at the entry
	/// point, and the ornament's scale, rotation and door are reset before the base handling runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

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

		// An action type other than these two ends the routine at once.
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
	/// Starts the tap animation, waits animTime seconds by adding up frame deltas, then waits one
	/// more second.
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
	/// Like the first stay animation, but plays the regular animation and ends with a random 0.1 to
	/// 0.5 second pause.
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
	/// Sets facing for entering (back; left when the object manager has turned, else right) or for
	/// leaving (front, with the sides mirrored).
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

		// Locks the building's animation and waits until any running one ends before the door
		// opens; the lock is released only after the door has closed behind the character.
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
		m_Decoparts.RequestLockAnimation(false);

		playing	=	true;
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);

		animeManager.Play(CharaAnime.Sit);
		// Nudges the character 0.1 forward on z while seated; the matching 0.1 back before leaving
		// cancels it.
		Vector3	sitDownPosition	=	character.transform.localPosition;
		sitDownPosition			+=	Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);

		UpdateCharacterDivision(false);

		RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime), null);
		yield return null;

		// Random.Range on ints excludes the upper bound, so minStayCount 2 and maxStayCount 5 give
		// 2 to 4 stay animations after the first one; an abort request ends the loop early.
		for (int stayCount = Random.Range(m_Param.minStayCount, m_Param.maxStayCount); 0 < stayCount && !RequestingAbort(); --stayCount)
		{
			RunAsyncAndBlockedResume(_StayAnimation(m_Param.stayAnimTime), null);
			yield return null;
		}

		m_Decoparts.RequestLockAnimation(true);
		while (m_Decoparts.IsAnimating() || !m_Decoparts.CanExitRoom())	yield return null;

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

		SetNormalizePosition();

		RunAsyncAndBlockedResume(m_Decoparts.PlayCloseDoorAnimation(), null);
		yield return null;
		m_Decoparts.RequestLockAnimation(false);

		// Four equally likely outcomes: 0, 1 and 2 each pick a reaction, and 3 plays none.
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
			// Jump path from entry to landing; the middle control point is their midpoint lifted
			// by twice Character.JumpVector.
			Bezier2										bezier		=	new Bezier2(entryPosition, (entryPosition + landingPosition) * 0.5f + Character.JumpVector * 2, landingPosition);
			// Right is set when the landing lies at larger x and Back when it lies at larger y; 0
			// leaves that flag unset. The same facing is applied again after Jump1, before the
			// airborne part.
			character.Direction = (entryPosition.x < landingPosition.x ? Character.DIRECTION.Right : 0) | (entryPosition.y < landingPosition.y ? Character.DIRECTION.Back : 0);
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			character.Direction = (entryPosition.x < landingPosition.x ? Character.DIRECTION.Right : 0) | (entryPosition.y < landingPosition.y ? Character.DIRECTION.Back : 0);
			animeManager.Play(CharaAnime.Jump2);
			{
				float	limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				{
					float	t	=	0.0f;
					// The position is set before t advances, so the first frame sits at the curve
					// start. The last frame's t/limit stays below 1, so the end point is set after
					// the loop.
					while (t < limit)
					{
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
				// Sleep lasts a random time between minSleepSec and maxSleepSec, cut short by an
				// abort request.
				float	limit	=	Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);
				while (time < limit)
				{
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
		yield return null;
		{
			// The return jump runs the curve the other way. The comparisons are inverted, so Right
			// and Back are set when the entry lies at equal or larger x or y.
			var										bezier		=	new Bezier2(landingPosition, (landingPosition + entryPosition) * 0.5f + Character.JumpVector * 2, entryPosition);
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

		// The return loop stops short of t = 1, so the character is snapped onto the entry point
		// before Jump3.
		SetPosition(entryPosition);
		
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		yield return null;
	}
}
