/*
 * Drives one character through a staged Cinderella-book scene on a CinderellaBook decoration part,
 * one action at a time. DecopartsRoutine reads the starting RoutineParam, caches the
 * CinderellaBook component and dispatches on the action type; each action coroutine moves, turns
 * and animates the character, calls DecLockRefCount once its staged part is done, then idles until
 * ChangePrivateState records the next action. Several characters in one scene keep in step through
 * the statue's shared sub-state counter: one routine calls AddSubState and the others wait until
 * GetSubState passes a threshold. OnFinished hands the routine's index and useFlag back to the
 * statue and puts the character's default accessories back unless the shoes stage already did so.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_CinderellaBook : CharacterState_DecopartsBase
{
	/// <summary>
	/// Component of the current decoration part, taken in DecopartsRoutine; ChangePrivateState and
	/// every action routine use it, so it must be set before they run.
	/// </summary>
	private CinderellaBook nyankoStatue;

	/// <summary>
	/// Parameters of the action now running; replaced by changeRoutine whenever the dispatch loop
	/// takes a pending change.
	/// </summary>
	private CinderellaBook.RoutineParam routineParam;

	private CinderellaBook.RouteParam routeParam;

	/// <summary>
	/// NUM here stands for no action type.
	/// </summary>
	private CinderellaBook.ActionType actionType = CinderellaBook.ActionType.NUM;

	/// <summary>
	/// Pending routine and route built by ChangePrivateState; the dispatch loop moves them into
	/// routineParam and routeParam and then sets both back to null.
	/// </summary>
	private CinderellaBook.RoutineParam changeRoutine;

	private CinderellaBook.RouteParam changeRoute;

	/// <summary>
	/// NUM means no change is pending; every action routine's last loop spins while this is NUM, so
	/// setting it is what lets a routine end.
	/// </summary>
	private CinderellaBook.ActionType changeAction = CinderellaBook.ActionType.NUM;

	private string nowHeadName = string.Empty;

	private string nowBodyName = string.Empty;

	/// <summary>
	/// Set by ShoesPrincesRoutine once it has put the default accessories back, so OnFinished does
	/// not do it a second time.
	/// </summary>
	private bool resetAccessory;

	/// <summary>
	/// Default accessory list handed to SetSpecialAccessory and SetAccDefaultPart; left as an empty
	/// list when there is no character or no accessory manager.
	/// </summary>
	private List<Accessory> accList = new List<Accessory>();

	public CharacterState_Decoparts_CinderellaBook(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_CinderellaBook)
	{
		// Both checks are needed: a missing character or a missing AccessoryManager would
		// otherwise fail in the constructor.
		if (chara != null && chara.m_AccessoryManager != null)
		{
			accList = chara.m_AccessoryManager.GetAccessoryList();
		}
	}

	public override void OnFinished()
	{
		// Undoes any HideShadow left by ShoesPrincesRoutine if the state ends while the character
		// is sitting.
		RestoreShadow();
		// routineParam is null until DecopartsRoutine has run, so Finish is only called for a
		// routine that actually started.
		if (decoparts != null && routineParam != null)
		{
			(decoparts as CinderellaBook).Finish(routineParam.useFlag, character, routineParam.index);
		}
		if (!resetAccessory && nyankoStatue != null)
		{
			// nyankoStatue is set by DecopartsRoutine; finishing before the routine ever ran
			// skips this restore.
			nyankoStatue.ReleaseSpecialAccessory(character);
			nyankoStatue.SetAccDefaultPart(character.m_AccessoryManager, accList, true);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Shadow and transform are reset before the base moving routine runs, so a part taken
		// mid-scene starts at unit scale with zero rotation.
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	/// <summary>
	/// Records the next action for the dispatch loop without running it. The action comes from
	/// GetSeasonAction for the current index and season, and an explicit type other than NUM
	/// overrides it; for example ChangePrivateState(END) ends the loop whatever the season. Needs
	/// nyankoStatue and routineParam to be set by DecopartsRoutine first.
	/// </summary>
	public void ChangePrivateState(CinderellaBook.ActionType type, CinderellaBook.SEASON season = CinderellaBook.SEASON.NUM)
	{
		changeAction = nyankoStatue.GetSeasonAction(this.routineParam.index, season);
		if (type != CinderellaBook.ActionType.NUM)
		{
			changeAction = type;
		}
		// This local shadows the field, so the current values are read through this.routineParam.
		CinderellaBook.RoutineParam routineParam = new CinderellaBook.RoutineParam();
		// The route is looked up with the final action, after the override, so path and action
		// always match.
		changeRoute = nyankoStatue.GetRouteParam(changeAction, this.routineParam.index);
		routineParam.season = season;
		routineParam.index = this.routineParam.index;
		routineParam.useFlag = this.routineParam.useFlag;
		// Entry points are held relative to the statue; adding its localPosition moves the entry
		// into the same parent space as the character, e.g. entry (1,0,0) with statue at (5,0,2)
		// gives (6,0,2).
		routineParam.entryPoint = nyankoStatue.GetEntryPoints()[routineParam.index] + nyankoStatue.transform.localPosition;
		routineParam.actionType = changeAction;
		routineParam.param = changeRoute;
		// Assigned after changeAction, but the loop only reads them after a yield, so the three
		// pending fields are complete by the time they are used.
		changeRoutine = routineParam;
	}

	/// <summary>
	/// Dispatch loop: each pass starts the routine for the current type and yields once. After that
	/// a pending change, if any, replaces type, routineParam and routeParam. With no change pending
	/// the same type is selected again. A starting actionType of NUM skips the loop entirely.
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (CinderellaBook.RoutineParam)param_;
		// Taken here and not in the constructor, because decoparts is only known once the routine
		// runs.
		nyankoStatue = decoparts.GetComponent<CinderellaBook>();
		CinderellaBook.ActionType type = routineParam.actionType;
		while (type != CinderellaBook.ActionType.NUM)
		{
			switch (type)
			{
			case CinderellaBook.ActionType.WAIT:
				RunAsyncAndBlockedResume(WaitRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.IN:
				RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.OUT:
				RunAsyncAndBlockedResume(OutRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.EXIT:
				RunAsyncAndBlockedResume(ExitRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.HOUSE_PRINCES:
				RunAsyncAndBlockedResume(HousePrincesRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.HOUSE_WITCH:
				RunAsyncAndBlockedResume(HouseWitchRoutine(routineParam, resumed));
				break;
			// HOUSE_WAIT, PARTY_WAIT and CASTLE_WAIT all share ActorWaitRoutine: stand at the
			// first path point and hold.
			case CinderellaBook.ActionType.HOUSE_WAIT:
				RunAsyncAndBlockedResume(ActorWaitRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.PARTY_PRINCES:
				RunAsyncAndBlockedResume(PartyPrincesRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.PARTY_PRINCE:
				RunAsyncAndBlockedResume(PartyPrinceRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.PARTY_GUEST_1:
			case CinderellaBook.ActionType.PARTY_GUEST_2:
			case CinderellaBook.ActionType.PARTY_GUEST_3:
			case CinderellaBook.ActionType.PARTY_GUEST_4:
				RunAsyncAndBlockedResume(PartyGuestRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.PARTY_WAIT:
				RunAsyncAndBlockedResume(ActorWaitRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.CASTLE_PRINCES:
				RunAsyncAndBlockedResume(CastlePrincesRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.CASTLE_PRINCE:
				RunAsyncAndBlockedResume(CastlePrinceRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.CASTLE_WAIT:
				RunAsyncAndBlockedResume(ActorWaitRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.SHOES_PRINCES:
				RunAsyncAndBlockedResume(ShoesPrincesRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.SHOES_PRINCE:
				RunAsyncAndBlockedResume(ShoesPrinceRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.SHOES_GUEST_1:
			case CinderellaBook.ActionType.SHOES_GUEST_2:
			case CinderellaBook.ActionType.SHOES_GUEST_3:
			case CinderellaBook.ActionType.SHOES_GUEST_4:
				RunAsyncAndBlockedResume(ShoesGuestRoutine(routineParam, resumed));
				break;
			case CinderellaBook.ActionType.SHOES_WAIT:
				RunAsyncAndBlockedResume(ShoesWaitRoutine(routineParam, resumed));
				break;
			default:
				break;
			// END does nothing in the switch; the loop leaves only when END arrives as a change,
			// so a starting END spins one frame per pass until a change is made.
			case CinderellaBook.ActionType.END:
				break;
			}
			yield return null;
			if (changeAction != CinderellaBook.ActionType.NUM)
			{
				type = changeAction;
				routineParam = changeRoutine;
				routeParam = changeRoute;
				// Clearing the pending fields right after use stops one ChangePrivateState call
				// from being applied twice.
				changeAction = CinderellaBook.ActionType.NUM;
				changeRoutine = null;
				changeRoute = null;
				if (type == CinderellaBook.ActionType.END)
				{
					yield return null;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Runs to the entry point and then along the whole route path, adds the character to the
	/// statue's waiting list, faces the book, releases one lock count and loops the Wait animation
	/// until a change arrives.
	/// </summary>
	private IEnumerator WaitRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint);
		yield return null;
		// This overload takes the whole path array, so every point is converted by TransformPoint
		// and followed in order.
		GotoRunningLiner(TransformPoint(param.param.path), true);
		yield return null;
		nyankoStatue.AddWaitCharacter(character);
		// Each facing is mirrored by IsTurned: an unturned part gives BackRight, a turned part
		// gives Back. The same pattern sets every direction below.
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.BackRight : Character.DIRECTION.Back);
		yield return null;
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			PlayLoop(CharaAnime.Wait);
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
	}

	/// <summary>
	/// Jumps to the entry point, then holds until the statue's effect-wait flag drops before
	/// releasing its lock count.
	/// </summary>
	private IEnumerator InRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		PlayJumpMotionAsync(param.entryPoint);
		yield return null;
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.BackRight : Character.DIRECTION.Back);
		yield return null;
		while (nyankoStatue.IsEffectWaitFlag())
		{
			yield return null;
		}
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			PlayLoop(CharaAnime.Wait);
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
	}

	/// <summary>
	/// Releases the lock count at once and does nothing else until the next action is set.
	/// </summary>
	private IEnumerator OutRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Waits for the statue's effect to finish, then puts the character directly on the first path
	/// point with no movement.
	/// </summary>
	private IEnumerator ExitRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (nyankoStatue.IsEffectWaitFlag())
		{
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);
		SetNormalizePosition(TransformPoint(param.param.path[0]));
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			PlayLoop(CharaAnime.Wait);
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
	}

	private IEnumerator CoverRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]));
		yield return null;
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		PlayLoop(CharaAnime.Wait);
		yield return null;
		float time = 3f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Places the character on the first route point with no movement, releases the lock count and
	/// holds.
	/// </summary>
	private IEnumerator ActorWaitRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		SetNormalizePosition(TransformPoint(param.param.path[0]));
		yield return null;
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Either plays the witch's part itself through seasonObjs[1] when slot 1 is free, or keeps in
	/// step with the character running HouseWitchRoutine. Counting from zero, the three GetSubState
	/// waits in the else branch are passed by the three AddSubState calls in HouseWitchRoutine, and
	/// the AddSubState below in turn frees that routine's wait past 3.
	/// </summary>
	private IEnumerator HousePrincesRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		float time = 3f;
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.BackRight : Character.DIRECTION.Back);
		SetPosition(TransformPoint(param.param.path[0]));
		PlayLoop(CharaAnime.Sit2);
		yield return null;
		time = 1f;
		// Countdown pattern used throughout: time drops by Time.deltaTime each frame, so 1f lasts
		// about 60 frames at 60 fps.
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		// IsUsed(1) is false when no character fills slot 1; this routine then drives the witch
		// object and particles itself.
		if (!nyankoStatue.IsUsed(1))
		{
			// The 0.2 lift is added to the route point before TransformPoint, so it is a lift in
			// the statue's local space.
			Vector3 pos = TransformPoint(param.param.path[0] + Vector3.up * 0.2f);
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, pos, -1f);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight);
			yield return null;
			CinderellaBook.RouteParam route = nyankoStatue.GetRouteParam(CinderellaBook.ActionType.HOUSE_WITCH);
			Vector3 pos3 = Vector3.zero;
			// With no HOUSE_WITCH route the particle falls back to the statue origin, one unit up.
			if (route != null)
			{
				pos3 = nyankoStatue.RevisionTurn(route.path[0]);
			}
			Vector3 pos2 = pos3 + Vector3.up * 1f;
			nyankoStatue.EmitArrivalPartile1(pos2, true);
			time = 1f;
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			nyankoStatue.seasonObjs[1].SetWitchAct(true);
			nyankoStatue.EmitArrivalPartile1(Vector3.zero, false);
			time = 2f;
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			nyankoStatue.seasonObjs[1].PlayWitchStick();
			time = 1f;
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
		}
		else
		{
			// Waits for the witch character's first AddSubState before standing up.
			while (nyankoStatue.GetSubState() <= 0)
			{
				yield return null;
			}
			Vector3 pos = TransformPoint(param.param.path[0] + Vector3.up * 0.2f);
			PlayAnimeAndMoveAsync(CharaAnime.Situp2, pos, -1f);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight);
			yield return null;
			while (nyankoStatue.GetSubState() <= 1)
			{
				yield return null;
			}
			PlayAnimeAsync(CharaAnime.GladMute2, 1);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			while (nyankoStatue.GetSubState() <= 2)
			{
				yield return null;
			}
		}
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		yield return null;
		// Turns the character's position into an offset from the decoration part; for example
		// character (5,0,3) and part (4,0,1) give (1,2,2), two units above the character.
		Vector3 pos1 = character.transform.localPosition - decoparts.transform.localPosition + Vector3.up * 2f;
		nyankoStatue.EmitStartParticle(pos1, true);
		time = 1f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.SetSpecialAccessory(CinderellaBook.ActionType.HOUSE_PRINCES, character, accList);
		yield return null;
		bool loadFailed = false;
		// Waits at most ten seconds for the accessory load and leaves early when the load reports
		// failure; ReqVisible is called in every case.
		time = 10f;
		while (!character.m_AccessoryManager.IsLoadComplete(out loadFailed) && time > 0f)
		{
			if (loadFailed)
			{
				break;
			}
			time -= Time.deltaTime;
			yield return null;
		}
		character.m_AccessoryManager.ReqVisible();
		time = 1f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.EmitStartParticle(Vector3.zero, false);
		time = 1f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.GladMute2, 3);
		yield return null;
		if (!nyankoStatue.IsUsed(1))
		{
			nyankoStatue.seasonObjs[1].PlayWitchStick();
		}
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight);
		yield return null;
		// Advances the shared sub-state before the pumpkin animation; this is what lets
		// HouseWitchRoutine pass its final wait.
		nyankoStatue.AddSubState();
		nyankoStatue.PlayPumpkinAnim();
		PlayLoop(CharaAnime.Wait);
		while (!nyankoStatue.CheckPumpkinAnimFinish())
		{
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.GladMute2, 3);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		time = 1f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Witch side of the house stage: hides the statue's own slot-1 character, plays the arrival
	/// particles, puts the witch accessory on and raises the sub-state three times so the prince
	/// character can follow each step.
	/// </summary>
	private IEnumerator HouseWitchRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		float time = 5f;
		SetPosition(TransformPoint(param.param.path[0]));
		// The statue's built-in slot-1 figure is hidden while this character takes its place, then
		// shown again after the arrival effect.
		nyankoStatue.SetCharaVisible(1, false, true);
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		PlayLoop(CharaAnime.Wait);
		yield return null;
		time = 2f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		Vector3 pos = character.transform.localPosition - decoparts.transform.localPosition + Vector3.up * 1f;
		nyankoStatue.EmitArrivalPartile1(pos, true);
		time = 1f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.AddSubState();
		nyankoStatue.SetCharaVisible(1, true, true);
		nyankoStatue.SetSpecialAccessory(CinderellaBook.ActionType.HOUSE_WITCH, character, accList);
		yield return null;
		bool loadFailed = false;
		time = 10f;
		while (!character.m_AccessoryManager.IsLoadComplete(out loadFailed) && time > 0f)
		{
			if (loadFailed)
			{
				break;
			}
			time -= Time.deltaTime;
			yield return null;
		}
		character.m_AccessoryManager.ReqVisible();
		time = 1f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		// The same pos is passed with false to stop the effect started above.
		nyankoStatue.EmitArrivalPartile1(pos, false);
		nyankoStatue.AddSubState();
		time = 3f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.Witch, false);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return null;
		nyankoStatue.AddSubState();
		// Held here until HousePrincesRoutine calls AddSubState after its pumpkin step.
		while (nyankoStatue.GetSubState() <= 3)
		{
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.Witch, false);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return null;
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Party stage for the lead character: starts the statue's guest figures for each free guest
	/// slot (2 to 5, guest indexes 0 to 3), walks to path[1], dances with the prince, checks the
	/// clock three times and runs back to path[0]. The route needs at least three points.
	/// </summary>
	private IEnumerator PartyPrincesRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		float time = 10f;
		SetPosition(TransformPoint(param.param.path[0]));
		PlayLoop(CharaAnime.Wait);
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.BackRight : Character.DIRECTION.Back);
		yield return null;
		if (!nyankoStatue.IsUsed(2))
		{
			nyankoStatue.seasonObjs[2].PlayGuest(0, 1);
		}
		if (!nyankoStatue.IsUsed(3))
		{
			nyankoStatue.seasonObjs[2].PlayGuest(1, 1);
		}
		if (!nyankoStatue.IsUsed(4))
		{
			nyankoStatue.seasonObjs[2].PlayGuest(2, 1);
		}
		if (!nyankoStatue.IsUsed(5))
		{
			nyankoStatue.seasonObjs[2].PlayGuest(3, 1);
		}
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[1]));
		yield return null;
		PlayLoop(CharaAnime.Wait);
		if (!nyankoStatue.IsUsed(1))
		{
			// With no prince character the counter jumps by three at once, e.g. from 0 to 3,
			// passing every `<= 2` wait in PartyGuestRoutine without the two-party handshake.
			nyankoStatue.AddSubState(3);
			nyankoStatue.seasonObjs[2].PlayPrinceAnime("CINDERELLABOOK_Party_PrincePoyo");
			time = 1f;
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			GotoWalkLinerNoNormalize(TransformPoint(param.param.path[2]));
			yield return null;
			nyankoStatue.seasonObjs[2].PlayPrinceSpriteAnime("CINDERELLABOOK_Party_PrinceDance");
		}
		else
		{
			// Handshake with PartyPrinceRoutine: this call takes the counter to 1, the prince
			// answers with 2, and the call below makes 3.
			nyankoStatue.AddSubState();
			while (nyankoStatue.GetSubState() <= 1)
			{
				yield return null;
			}
			GotoWalkLinerNoNormalize(TransformPoint(param.param.path[2]));
			yield return null;
			nyankoStatue.AddSubState();
			while (nyankoStatue.GetSubState() <= 2)
			{
				yield return null;
			}
		}
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		PlayLoop(CharaAnime.CinderellaDance);
		yield return null;
		time = 10f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (!nyankoStatue.IsUsed(1))
		{
			nyankoStatue.seasonObjs[2].PlayPrinceSpriteAnime("CINDERELLABOOK_Party_PrinceWait");
		}
		PlayLoop(CharaAnime.Wait);
		// Three passes of 0.5 s right and 0.5 s left, about three seconds of looking around before
		// the clock sound.
		for (int i = 0; i < 3; i++)
		{
			character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
			time = 0.5f;
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
			time = 0.5f;
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
		}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ClockTower);
		PlayAnimeAsync(CharaAnime.Surprise, false);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]));
		yield return null;
		PlayLoop(CharaAnime.Wait);
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Prince side of the party: waits for the first sub-state step, cheers and answers with its
	/// own AddSubState, then dances once the counter passes 2.
	/// </summary>
	private IEnumerator PartyPrinceRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		SetPosition(TransformPoint(param.param.path[0]));
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		while (nyankoStatue.GetSubState() <= 0)
		{
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.Glad, 2);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		nyankoStatue.AddSubState();
		while (nyankoStatue.GetSubState() <= 2)
		{
			yield return null;
		}
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		PlayLoop(CharaAnime.CinderellaDance);
		yield return null;
		float time = 10f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		PlayLoop(CharaAnime.Wait);
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Guest at the party: turns at random until the counter passes 2, then cheers in roughly
	/// one-second rounds for about ten seconds.
	/// </summary>
	private IEnumerator PartyGuestRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		SetPosition(TransformPoint(param.param.path[0]));
		PlayLoop(CharaAnime.Wait);
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		yield return null;
		float time = 10f;
		float waitTime = 1f;
		// time drops inside this loop but the loop ends only on the sub-state.
		while (nyankoStatue.GetSubState() <= 2)
		{
			// The int overload excludes the upper bound, so random is 0 or 1 and exactly one of
			// the two glance branches runs per pass.
			int random = Random.Range(0, 2);
			if (random == 0)
			{
				character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
				waitTime = Random.Range(0.2f, 0.5f);
				while (waitTime > 0f)
				{
					time -= Time.deltaTime;
					waitTime -= Time.deltaTime;
					yield return null;
				}
			}
			if (random == 1)
			{
				character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight);
				waitTime = Random.Range(0.2f, 0.5f);
				while (waitTime > 0f)
				{
					time -= Time.deltaTime;
					waitTime -= Time.deltaTime;
					yield return null;
				}
			}
			character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
			waitTime = Random.Range(1f, 1.5f);
			while (waitTime > 0f)
			{
				time -= Time.deltaTime;
				waitTime -= Time.deltaTime;
				yield return null;
			}
			yield return null;
		}
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		time = 10f;
		waitTime = 1f;
		// Each pass takes off 1 plus about one second of waiting plus a frame, so ten seconds
		// gives about five Glad plays.
		while (time > 0f)
		{
			PlayAnimeAsync(CharaAnime.Glad, 2);
			yield return null;
			time -= 1f;
			character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
			PlayLoop(CharaAnime.Wait);
			waitTime = 1f;
			while (waitTime > 0f)
			{
				time -= Time.deltaTime;
				waitTime -= Time.deltaTime;
				yield return null;
			}
			time -= Time.deltaTime;
			yield return null;
		}
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Castle stage: places the prince sprite on the first route point, runs path[1] and path[2],
	/// dives to path[3] where the glass shoes appear, then runs path[4] and path[5]. The route
	/// needs at least six points.
	/// </summary>
	private IEnumerator CastlePrincesRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		SetPosition(TransformPoint(param.param.path[0]));
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		GameObject princeSprite = nyankoStatue.seasonObjs[3].GetPrinceSprite();
		if (princeSprite != null)
		{
			princeSprite.transform.localPosition = nyankoStatue.RevisionTurn(param.param.path[0]);
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
		float time = 3f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		for (int i = 1; i < 3; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Dive, TransformPoint(param.param.path[3]), 1f);
		yield return null;
		nyankoStatue.SetGlassShoesObj(true);
		PlayAnimeAsync(CharaAnime.Surprise, false);
		yield return null;
		// With no prince character the sprite follows the whole turned path; otherwise AddSubState
		// frees CastlePrinceRoutine's wait.
		if (!nyankoStatue.IsUsed(1))
		{
			nyankoStatue.PrinceSpriteAnim(nyankoStatue.seasonObjs[3].GetPrinceSprite(), nyankoStatue.RevisionTurn(param.param.path));
		}
		else
		{
			nyankoStatue.AddSubState();
		}
		for (int i = 4; i < 6; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Waits for the AddSubState call in CastlePrincesRoutine, then runs to path[1] and path[2]
	/// with an extra 0.8 argument.
	/// </summary>
	private IEnumerator CastlePrinceRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		SetPosition(TransformPoint(param.param.path[0]));
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		while (nyankoStatue.GetSubState() <= 0)
		{
			yield return null;
		}
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]), true, 0.8f);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[2]), true, 0.8f);
		yield return null;
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Shoes stage: takes the special accessory off at once, walks path[0] to path[4], sits at
	/// path[5] with the shadow hidden, stands at path[6], jumps to path[7] and crouches for ten
	/// seconds. The route needs eight points, and its two AddSubState calls are the two steps
	/// ShoesPrinceRoutine and ShoesGuestRoutine wait on.
	/// </summary>
	private IEnumerator ShoesPrincesRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		SetPosition(TransformPoint(param.param.path[0]));
		PlayLoop(CharaAnime.Wait);
		nyankoStatue.ReleaseSpecialAccessory(character);
		nyankoStatue.SetAccDefaultPart(character.m_AccessoryManager, accList, true);
		// Recorded so OnFinished skips the second restore.
		resetAccessory = true;
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight);
		yield return null;
		if (!nyankoStatue.IsUsed(1))
		{
			nyankoStatue.seasonObjs[4].PlayPrinceAnime("CINDERELLABOOK_Party_PrincePoyo");
		}
		PlayLoop(CharaAnime.Wait);
		float time = 3f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.Surprise, false);
		yield return null;
		for (int i = 0; i < 5; i++)
		{
			GotoWalkLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
		if (!nyankoStatue.IsUsed(1))
		{
			nyankoStatue.seasonObjs[4].PlayPrinceAnime("CINDERELLABOOK_Party_PrincePoyo");
		}
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		// Shadow hidden while seated; RestoreShadow below, or in OnFinished if the state ends
		// first, brings it back.
		HideShadow();
		PlayLoop(CharaAnime.Sit);
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[5]), 0.5f);
		yield return null;
		nyankoStatue.AddSubState();
		PlayLoop(CharaAnime.Sit);
		time = 3f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		RestoreShadow();
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[6]), 0.5f);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return null;
		time = 1f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayJumpMotionAsync(TransformPoint(param.param.path[7]));
		yield return null;
		if (!nyankoStatue.IsUsed(1))
		{
			nyankoStatue.seasonObjs[4].PlayPrinceSpriteAnime("CINDERELLABOOK_Shoes_PrinceGlad");
		}
		// Guest slots 2 to 5 map to particle indexes 0 to 3; a particle is only emitted where no
		// character fills the slot.
		if (!nyankoStatue.IsUsed(2))
		{
			nyankoStatue.EmitShoesParticle(0, nyankoStatue.seasonObjs[4].GetGuest1Position() + Vector3.up);
		}
		if (!nyankoStatue.IsUsed(3))
		{
			nyankoStatue.EmitShoesParticle(1, nyankoStatue.seasonObjs[4].GetGuest2Position() + Vector3.up);
		}
		if (!nyankoStatue.IsUsed(4))
		{
			nyankoStatue.EmitShoesParticle(2, nyankoStatue.seasonObjs[4].GetGuest3Position() + Vector3.up);
		}
		if (!nyankoStatue.IsUsed(5))
		{
			nyankoStatue.EmitShoesParticle(3, nyankoStatue.seasonObjs[4].GetGuest4Position() + Vector3.up);
		}
		nyankoStatue.AddSubState();
		PlayLoop(CharaAnime.Crouch);
		time = 10f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Waits for both sub-state steps from ShoesPrincesRoutine, cheers, holds three seconds and
	/// releases the lock count.
	/// </summary>
	private IEnumerator ShoesPrinceRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		SetPosition(TransformPoint(param.param.path[0]));
		PlayLoop(CharaAnime.Wait);
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		yield return null;
		while (nyankoStatue.GetSubState() <= 0)
		{
			yield return null;
		}
		while (nyankoStatue.GetSubState() <= 1)
		{
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.Glad, 3);
		yield return null;
		float time = 3f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Guest in the shoes stage: stands at the statue's guest position for its index and cheers
	/// five times, each after a random 0.5 to 1 s pause. Indexes other than 2 to 5 keep the
	/// transformed first route point.
	/// </summary>
	private IEnumerator ShoesGuestRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		Vector3 pos = TransformPoint(param.param.path[0]);
		if (param.param.index == 2)
		{
			// Guest positions are statue-relative; adding the statue's localPosition moves them
			// into the character's space.
			pos = nyankoStatue.seasonObjs[4].GetGuest1Position() + nyankoStatue.transform.localPosition;
		}
		if (param.param.index == 3)
		{
			pos = nyankoStatue.seasonObjs[4].GetGuest2Position() + nyankoStatue.transform.localPosition;
		}
		if (param.param.index == 4)
		{
			pos = nyankoStatue.seasonObjs[4].GetGuest3Position() + nyankoStatue.transform.localPosition;
		}
		if (param.param.index == 5)
		{
			pos = nyankoStatue.seasonObjs[4].GetGuest4Position() + nyankoStatue.transform.localPosition;
		}
		// Only the z of the route point is added, as a depth offset; x and y come from the guest
		// position.
		pos.z += param.param.path[0].z;
		SetPosition(pos);
		PlayLoop(CharaAnime.Wait);
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		yield return null;
		while (nyankoStatue.GetSubState() <= 0)
		{
			yield return null;
		}
		while (nyankoStatue.GetSubState() <= 1)
		{
			yield return null;
		}
		int count = 5;
		// The particle point is two units nearer in z than the character. For example guest
		// (1,0,2), statue (10,0,0) and path z 0.5 give pos (11,0,2.5), then (11,0,0.5), and the
		// particle at (1,1,0.5).
		pos.z -= 2f;
		while (count > 0)
		{
			float time = Random.Range(0.5f, 1f);
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			if (param.param.index == 2)
			{
				nyankoStatue.seasonObjs[4].EmitShoesParticle1(pos - nyankoStatue.transform.localPosition + Vector3.up);
			}
			if (param.param.index == 3)
			{
				nyankoStatue.seasonObjs[4].EmitShoesParticle2(pos - nyankoStatue.transform.localPosition + Vector3.up);
			}
			if (param.param.index == 4)
			{
				nyankoStatue.seasonObjs[4].EmitShoesParticle3(pos - nyankoStatue.transform.localPosition + Vector3.up);
			}
			if (param.param.index == 5)
			{
				nyankoStatue.seasonObjs[4].EmitShoesParticle4(pos - nyankoStatue.transform.localPosition + Vector3.up);
			}
			PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			count--;
		}
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Places the character, waits three seconds, releases the lock count and holds until the next
	/// action is set.
	/// </summary>
	private IEnumerator ShoesWaitRoutine(CinderellaBook.RoutineParam param, bool resumed)
	{
		SetPosition(TransformPoint(param.param.path[0]));
		character.Direction = ((!decoparts.IsTurned()) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		float time = 3f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		if (nyankoStatue != null)
		{
			nyankoStatue.DecLockRefCount();
		}
		while (changeAction == CinderellaBook.ActionType.NUM)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Returns the field itself, so callers share the list this state passes to the statue.
	/// </summary>
	public List<Accessory> GetAccList()
	{
		return accList;
	}
}
