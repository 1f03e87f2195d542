/*
 * Runs one character through a numbered slot of an Aniv3rdStage decoration part as a coroutine
 * state machine. DecopartsRoutine reads the RoutineParam it is given, fetches the Aniv3rdStage
 * component and dispatches one sub-routine for the current ActionType. Most sub-routines place or
 * walk the character, play an animation, call DecLockRefCount on the shared Aniv3rdStage and then
 * idle until changeAction stops being NUM. ChangePrivateState queues the next action in
 * changeAction, changeRoutine and changeRoute, and the main loop swaps these in after a
 * sub-routine returns. OnFinished hands the slot's index and useFlag back to the part through
 * Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class CharacterState_Decoparts_Aniv3rdStage : CharacterState_DecopartsBase {
	/// <summary>
	/// Aniv3rdStage component taken from decoparts in DecopartsRoutine; ChangePrivateState and the
	/// sub-routines dereference it, so it must be set before they run.
	/// </summary>
	private Aniv3rdStage nyankoStatue = null;

	/// <summary>
	/// Parameters of the action now running; its index picks the slot for GetSeasonAction,
	/// GetRouteParam and GetEntryPoints, and OnFinished reads its index and useFlag.
	/// </summary>
	private Aniv3rdStage.RoutineParam routineParam;
	/// <summary>
	/// Receives changeRoute whenever the main loop applies a queued change.
	/// </summary>
	private Aniv3rdStage.RouteParam routeParam;

	/// <summary>
	/// Pending RoutineParam built by ChangePrivateState; the main loop moves it into routineParam
	/// and then clears it to null.
	/// </summary>
	private Aniv3rdStage.RoutineParam changeRoutine;
	/// <summary>
	/// Pending route from ChangePrivateState; moved into routeParam and cleared together with
	/// changeRoutine.
	/// </summary>
	private Aniv3rdStage.RouteParam changeRoute;

	/// <summary>
	/// Seconds that the timed routines count down by Time.deltaTime before they call
	/// DecLockRefCount; at a steady 60 fps, 8 seconds is about 480 frames.
	/// </summary>
	private float oneTime = 8;

	private Aniv3rdStage.ActionType actionType = Aniv3rdStage.ActionType.NUM;
	/// <summary>
	/// NUM means no change is queued; every idle loop in the sub-routines polls this field, and any
	/// other value ends that loop.
	/// </summary>
	private Aniv3rdStage.ActionType changeAction = Aniv3rdStage.ActionType.NUM;

	/// <summary>
	/// The param and resume arguments are not used here; only the state id is passed on to the base
	/// class.
	/// </summary>
	public CharacterState_Decoparts_Aniv3rdStage( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Aniv3rdStage ) { }

	/// <summary>
	/// The shadow is restored first because ShopGuestRoutine hides it and the state can finish
	/// before that routine reaches its own RestoreShadow. Finish runs only when both decoparts and
	/// routineParam exist, so a state that ends before DecopartsRoutine has assigned routineParam
	/// skips it.
	/// </summary>
	public override void OnFinished() {
		RestoreShadow();

		if( decoparts != null && routineParam != null ) {
			((Aniv3rdStage)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
		}
		base.OnFinished();
	}

	/// <summary>
	/// Resets the part's scale and rotation to identity before handing control to the base moving
	/// coroutine.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving() {
		RestoreShadow();
		if( this.decoparts != null ) {
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}


	/// <summary>
	/// Maps the current slot index to an action: with a season it picks the entering action, with
	/// SEASON.NUM it picks the leaving action. Only indices 0 to 16 match; any other index,
	/// including the -1 used when routineParam is null, returns NUM. For example, index 8 with SEA
	/// first becomes STAIRS_DANCE_WAIT and is then overwritten to STAIRS_DANCE_RIGHT, while index 8
	/// with NUM gives EXIT.
	/// </summary>
	public Aniv3rdStage.ActionType GetSeasonAction( Aniv3rdStage.SEASON season ){
		Aniv3rdStage.ActionType type = Aniv3rdStage.ActionType.NUM;
		int index = -1;
		if( routineParam != null ){
			index = routineParam.index;
		}

		// 現在地から入る時
		if( season != Aniv3rdStage.SEASON.NUM ){
			// 入る
			if( index == 0 ){
				// The first pass sets a waiting action by slot group: 0 to 3 WAIT, 4 to 6
				// ROOF_DANCE_WAIT, 7 to 10 STAIRS_DANCE_WAIT, 11 to 16 GUEST_WAIT. The season
				// blocks below overwrite it for ISLAND1, SEA, SHOP and ISLAND2, so any other
				// season value keeps these waiting actions.
				type = Aniv3rdStage.ActionType.WAIT;
			}
			if( index == 1 ){
				type = Aniv3rdStage.ActionType.WAIT;
			}
			if( index == 2 ){
				type = Aniv3rdStage.ActionType.WAIT;
			}
			if( index == 3 ){
				type = Aniv3rdStage.ActionType.WAIT;
			}
			if( index == 4 ){
				type = Aniv3rdStage.ActionType.ROOF_DANCE_WAIT;
			}
			if( index == 5 ){
				type = Aniv3rdStage.ActionType.ROOF_DANCE_WAIT;
			}
			if( index == 6 ){
				type = Aniv3rdStage.ActionType.ROOF_DANCE_WAIT;
			}
			if( index == 7 ){
				type = Aniv3rdStage.ActionType.STAIRS_DANCE_WAIT;
			}
			if( index == 8 ){
				type = Aniv3rdStage.ActionType.STAIRS_DANCE_WAIT;
			}
			if( index == 9 ){
				type = Aniv3rdStage.ActionType.STAIRS_DANCE_WAIT;
			}
			if( index == 10 ){
				type = Aniv3rdStage.ActionType.STAIRS_DANCE_WAIT;
			}
			if( index == 11 ){
				type = Aniv3rdStage.ActionType.GUEST_WAIT;
			}
			if( index == 12 ){
				type = Aniv3rdStage.ActionType.GUEST_WAIT;
			}
			if( index == 13 ){
				type = Aniv3rdStage.ActionType.GUEST_WAIT;
			}
			if( index == 14 ){
				type = Aniv3rdStage.ActionType.GUEST_WAIT;
			}
			if( index == 15 ){
				type = Aniv3rdStage.ActionType.GUEST_WAIT;
			}
			if( index == 16 ){
				type = Aniv3rdStage.ActionType.GUEST_WAIT;
			}

			// 離島1
			if( season == Aniv3rdStage.SEASON.ISLAND1 ){
				// ISLAND1 slots 0 to 3 alternate ISLAND1_LEFT for even and ISLAND1_RIGHT for odd
				// indices. Slots 4 to 16 follow the same pattern in all four season blocks:
				// ROOF_DANCE, then STAIRS_DANCE_LEFT for 7 and 10, STAIRS_DANCE_RIGHT for 8 and 9,
				// then GUEST.
				if( index == 0 ){
					type = Aniv3rdStage.ActionType.ISLAND1_LEFT;
				}
				if( index == 1 ){
					type = Aniv3rdStage.ActionType.ISLAND1_RIGHT;
				}
				if( index == 2 ){
					type = Aniv3rdStage.ActionType.ISLAND1_LEFT;
				}
				if( index == 3 ){
					type = Aniv3rdStage.ActionType.ISLAND1_RIGHT;
				}
				if( index == 4 ){
					type = Aniv3rdStage.ActionType.ROOF_DANCE;
				}
				if( index == 5 ){
					type = Aniv3rdStage.ActionType.ROOF_DANCE;
				}
				if( index == 6 ){
					type = Aniv3rdStage.ActionType.ROOF_DANCE;
				}
				if( index == 7 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_LEFT;
				}
				if( index == 8 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_RIGHT;
				}
				if( index == 9 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_RIGHT;
				}
				if( index == 10 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_LEFT;
				}
				if( index == 11 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 12 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 13 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 14 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 15 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 16 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
			}
			// 海辺
			if( season == Aniv3rdStage.SEASON.SEA ){
				// At the SEA, slot 0 gets SEA_SHIP and slots 1 to 3 get SEA_BEACH1.
				if( index == 0 ){
					type = Aniv3rdStage.ActionType.SEA_SHIP;
				}
				if( index == 1 ){
					type = Aniv3rdStage.ActionType.SEA_BEACH1;
				}
				if( index == 2 ){
					type = Aniv3rdStage.ActionType.SEA_BEACH1;
				}
				if( index == 3 ){
					type = Aniv3rdStage.ActionType.SEA_BEACH1;
				}
				if( index == 4 ){
					type = Aniv3rdStage.ActionType.ROOF_DANCE;
				}
				if( index == 5 ){
					type = Aniv3rdStage.ActionType.ROOF_DANCE;
				}
				if( index == 6 ){
					type = Aniv3rdStage.ActionType.ROOF_DANCE;
				}
				if( index == 7 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_LEFT;
				}
				if( index == 8 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_RIGHT;
				}
				if( index == 9 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_RIGHT;
				}
				if( index == 10 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_LEFT;
				}
				if( index == 11 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 12 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 13 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 14 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 15 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 16 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
			}
			// ショップ
			if( season == Aniv3rdStage.SEASON.SHOP ){
				// At the SHOP, slot 0 gets SHOP_GUEST and slots 1 to 3 get SHOP_DANCE.
				if( index == 0 ){
					type = Aniv3rdStage.ActionType.SHOP_GUEST;
				}
				if( index == 1 ){
					type = Aniv3rdStage.ActionType.SHOP_DANCE;
				}
				if( index == 2 ){
					type = Aniv3rdStage.ActionType.SHOP_DANCE;
				}
				if( index == 3 ){
					type = Aniv3rdStage.ActionType.SHOP_DANCE;
				}
				if( index == 4 ){
					type = Aniv3rdStage.ActionType.ROOF_DANCE;
				}
				if( index == 5 ){
					type = Aniv3rdStage.ActionType.ROOF_DANCE;
				}
				if( index == 6 ){
					type = Aniv3rdStage.ActionType.ROOF_DANCE;
				}
				if( index == 7 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_LEFT;
				}
				if( index == 8 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_RIGHT;
				}
				if( index == 9 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_RIGHT;
				}
				if( index == 10 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_LEFT;
				}
				if( index == 11 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 12 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 13 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 14 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 15 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 16 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
			}
			// 離島2
			if( season == Aniv3rdStage.SEASON.ISLAND2 ){
				// On ISLAND2, slot 0 gets ISLAND2_HOUSE and slots 1 to 3 get ISLAND2_GLAD.
				if( index == 0 ){
					type = Aniv3rdStage.ActionType.ISLAND2_HOUSE;
				}
				if( index == 1 ){
					type = Aniv3rdStage.ActionType.ISLAND2_GLAD;
				}
				if( index == 2 ){
					type = Aniv3rdStage.ActionType.ISLAND2_GLAD;
				}
				if( index == 3 ){
					type = Aniv3rdStage.ActionType.ISLAND2_GLAD;
				}
				if( index == 4 ){
					type = Aniv3rdStage.ActionType.ROOF_DANCE;
				}
				if( index == 5 ){
					type = Aniv3rdStage.ActionType.ROOF_DANCE;
				}
				if( index == 6 ){
					type = Aniv3rdStage.ActionType.ROOF_DANCE;
				}
				if( index == 7 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_LEFT;
				}
				if( index == 8 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_RIGHT;
				}
				if( index == 9 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_RIGHT;
				}
				if( index == 10 ){
					type = Aniv3rdStage.ActionType.STAIRS_DANCE_LEFT;
				}
				if( index == 11 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 12 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 13 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 14 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 15 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
				if( index == 16 ){
					type = Aniv3rdStage.ActionType.GUEST;
				}
			}
		}

		// エリアから出る時
		else{
			// Leaving: slots 0 to 3 and 7 to 10 get EXIT, whose routine retraces the WAIT or
			// STAIRS_DANCE_WAIT route; 4 to 6 get ROOF_EXIT and 11 to 16 get GUEST_EXIT.
			if( index == 0 ){
				type = Aniv3rdStage.ActionType.EXIT;
			}
			if( index == 1 ){
				type = Aniv3rdStage.ActionType.EXIT;
			}
			if( index == 2 ){
				type = Aniv3rdStage.ActionType.EXIT;
			}
			if( index == 3 ){
				type = Aniv3rdStage.ActionType.EXIT;
			}
			if( index == 4 ){
				type = Aniv3rdStage.ActionType.ROOF_EXIT;
			}
			if( index == 5 ){
				type = Aniv3rdStage.ActionType.ROOF_EXIT;
			}
			if( index == 6 ){
				type = Aniv3rdStage.ActionType.ROOF_EXIT;
			}
			if( index == 7 ){
				type = Aniv3rdStage.ActionType.EXIT;
			}
			if( index == 8 ){
				type = Aniv3rdStage.ActionType.EXIT;
			}
			if( index == 9 ){
				type = Aniv3rdStage.ActionType.EXIT;
			}
			if( index == 10 ){
				type = Aniv3rdStage.ActionType.EXIT;
			}
			if( index == 11 ){
				type = Aniv3rdStage.ActionType.GUEST_EXIT;
			}
			if( index == 12 ){
				type = Aniv3rdStage.ActionType.GUEST_EXIT;
			}
			if( index == 13 ){
				type = Aniv3rdStage.ActionType.GUEST_EXIT;
			}
			if( index == 14 ){
				type = Aniv3rdStage.ActionType.GUEST_EXIT;
			}
			if( index == 15 ){
				type = Aniv3rdStage.ActionType.GUEST_EXIT;
			}
			if( index == 16 ){
				type = Aniv3rdStage.ActionType.GUEST_EXIT;
			}
		}
		return type;
	}

	/// <summary>
	/// Queues the next action for the running DecopartsRoutine. An explicit type wins unless it is
	/// NUM or EXIT; in those cases the season mapping decides. For example, type EXIT with season
	/// NUM on slot 5 resolves to ROOF_EXIT, so a plain exit request still follows the roof path.
	/// routineParam and nyankoStatue must already be set, because DecopartsRoutine assigns them.
	/// </summary>
	public void ChangePrivateState( Aniv3rdStage.ActionType type, Aniv3rdStage.SEASON season = Aniv3rdStage.SEASON.NUM ){
		// changeAction is written before the rest of the pending state is built; this is done
		// without a yield, so changeRoutine is ready by the time any coroutine sees the new value.
		changeAction = GetSeasonAction( season );
		if( type != Aniv3rdStage.ActionType.NUM && type != Aniv3rdStage.ActionType.EXIT ){
			changeAction = type;
		}
		Aniv3rdStage.RoutineParam param = new Aniv3rdStage.RoutineParam();
		// The route is looked up for the resolved action and the current slot, so the same slot
		// can have different paths for different actions.
		changeRoute = nyankoStatue.GetRouteParam( changeAction, routineParam.index );
		param.season = season;
		param.index = routineParam.index;
		param.useFlag = routineParam.useFlag;
		// The entry point is the slot's offset plus the part's localPosition. InRoutine jumps to
		// it directly without TransformPoint. param.index must lie inside the GetEntryPoints
		// array.
		param.entryPoint = nyankoStatue.GetEntryPoints()[ param.index ] + nyankoStatue.transform.localPosition;
		param.actionType = changeAction;
		param.param = changeRoute;
		changeRoutine = param;

		// A route whose useRefCount is false adds no lock reference, and a missing route always
		// adds one; the sub-routines that call DecLockRefCount each do so once per run.
		if( param.param != null ){
			if( param.param.useRefCount ){
				nyankoStatue.AddLockRefCount();
			}
		}
		else{
			nyankoStatue.AddLockRefCount();
		}
	}

	/// <summary>
	/// Starts from the action in the passed RoutineParam; if that is NUM the loop body never runs.
	/// When a sub-routine returns with no change queued, the same action is dispatched again with
	/// the same parameters. The loop ends only through the break taken after END is swapped in.
	/// </summary>
	protected override IEnumerator DecopartsRoutine( System.Object param_, bool resumed ) {
		// A null param_ makes the cast yield null and the next line's actionType access throw a
		// NullReferenceException; a parameter of another type throws an InvalidCastException here.
		routineParam = (Aniv3rdStage.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<Aniv3rdStage>();
		Aniv3rdStage.ActionType type = routineParam.actionType;

		while( type != Aniv3rdStage.ActionType.NUM ){
			switch( type ){
				case Aniv3rdStage.ActionType.WAIT: {
						RunAsyncAndBlockedResume( WaitRoutine( routineParam, resumed ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.STAIRS_DANCE_WAIT:{
						RunAsyncAndBlockedResume( StairsWaitRoutine( routineParam, resumed ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.GUEST_WAIT:{
						RunAsyncAndBlockedResume( GuestWaitRoutine( routineParam, resumed ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.ROOF_DANCE_WAIT:{
						RunAsyncAndBlockedResume( RoofDanceWaitRoutine( routineParam, resumed ) );
						yield return null;
						break;
					}
				// STAGE_WAIT and ISLAND1_RIGHT both run StageWaitRoutine with side true, and
				// ISLAND1_LEFT runs it with false; the flag sets which way the character faces.
				case Aniv3rdStage.ActionType.STAGE_WAIT:{
						RunAsyncAndBlockedResume( StageWaitRoutine( routineParam, true ) );
						yield return null;
						break;
					}

				// The season routines receive true in their side parameter but do not read it.
				case Aniv3rdStage.ActionType.SEA_SHIP:{
						RunAsyncAndBlockedResume( SeaShipRoutine( routineParam, true ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.SEA_BEACH1:{
						RunAsyncAndBlockedResume( SeaBeach1Routine( routineParam, true ) );
						yield return null;
						break;
					}

				case Aniv3rdStage.ActionType.SHOP_GUEST:{
						RunAsyncAndBlockedResume( ShopGuestRoutine( routineParam, true ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.SHOP_DANCE:{
						RunAsyncAndBlockedResume( ShopDanceRoutine( routineParam, true ) );
						yield return null;
						break;
					}

				case Aniv3rdStage.ActionType.ISLAND2_HOUSE:{
						RunAsyncAndBlockedResume( Island2HouseRoutine( routineParam, true ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.ISLAND2_GLAD:{
						RunAsyncAndBlockedResume( Island2GladRoutine( routineParam, true ) );
						yield return null;
						break;
					}

				case Aniv3rdStage.ActionType.ISLAND1_LEFT:{
						RunAsyncAndBlockedResume( StageWaitRoutine( routineParam, false ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.ISLAND1_RIGHT:{
						RunAsyncAndBlockedResume( StageWaitRoutine( routineParam, true ) );
						yield return null;
						break;
					}

				case Aniv3rdStage.ActionType.GUEST:{
						RunAsyncAndBlockedResume( GuestRoutine( routineParam, resumed ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.ROOF_DANCE:{
						RunAsyncAndBlockedResume( RoofDanceRoutine( routineParam, resumed ) );
						yield return null;
						break;
					}
				// STAIRS_DANCE_LEFT passes true and STAIRS_DANCE_RIGHT passes false, but
				// StairsDanceRoutine does not read side, so both run the same steps.
				case Aniv3rdStage.ActionType.STAIRS_DANCE_LEFT:{
						RunAsyncAndBlockedResume( StairsDanceRoutine( routineParam, true ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.STAIRS_DANCE_RIGHT:{
						RunAsyncAndBlockedResume( StairsDanceRoutine( routineParam, false ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.IN:{
						RunAsyncAndBlockedResume( InRoutine( routineParam, resumed ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.OUT:{
						RunAsyncAndBlockedResume( OutRoutine( routineParam, resumed ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.GUEST_EXIT:{
						RunAsyncAndBlockedResume( GuestExitRoutine( routineParam, resumed ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.ROOF_EXIT:{
						RunAsyncAndBlockedResume( RoofExitRoutine( routineParam, resumed ) );
						yield return null;
						break;
					}
				case Aniv3rdStage.ActionType.EXIT:{
						RunAsyncAndBlockedResume( ExitRoutine( routineParam, resumed ) );
						yield return null;
						break;
					}
				// END and unlisted types only wait one frame before the change check below.
				case Aniv3rdStage.ActionType.END:{
						yield return null;
						break;
					}
				default: {
						yield return null;
						break;
					}
			}
			// The pending values are consumed and reset to NUM or null, so a single
			// ChangePrivateState call is applied only once; a swap to END ends the coroutine.
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				type = changeAction;
				routineParam = changeRoutine;
				routeParam = changeRoute;

				changeAction = Aniv3rdStage.ActionType.NUM;
				changeRoutine = null;
				changeRoute = null;
				if( type == Aniv3rdStage.ActionType.END ){
					yield return null;
					break;
				}
			}
		}
	}
	/// <summary>
	/// Walks the whole route, faces right (left when the part is turned), calls DecLockRefCount and
	/// then loops the Wait animation until a change is queued.
	/// </summary>
	private IEnumerator WaitRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		GotoRunningLinerNoNormalize( TransformPoint( param.param.path ), true );
		yield return null;
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}
		else{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			PlayLoop( CharaAnime.Wait );
			yield return null;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;
	}

	/// <summary>
	/// Snaps to the first route point and faces away from the camera with the StarCake_Back_00 loop
	/// while the shadow is hidden. It counts down oneTime, calls DecLockRefCount, waits for a
	/// change, and only then brings the shadow back.
	/// </summary>
	private IEnumerator ShopGuestRoutine( Aniv3rdStage.RoutineParam param, bool side ) {
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Back;
		}
		else{
			character.Direction = Character.DIRECTION.BackRight;
		}
		SetPosition( TransformPoint( param.param.path[0] ) );
		yield return null;

		HideShadow();
		PlayLoop( CharaAnime.StarCake_Back_00 );
		yield return null;

		float time = oneTime;
		while( time > 0 ){
			time -= Time.deltaTime;
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			yield return null;
		}
		RestoreShadow();
		PlayLoop( CharaAnime.Wait );
		yield return null;
	}
	/// <summary>
	/// Snaps to path[0] and crawls for oneTime seconds before calling DecLockRefCount; it keeps the
	/// crawl loop after the change arrives.
	/// </summary>
	private IEnumerator Island2HouseRoutine( Aniv3rdStage.RoutineParam param, bool side ) {
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}
		else{
			character.Direction = Character.DIRECTION.Left;
		}
		SetPosition( TransformPoint( param.param.path[0] ) );
		PlayLoop( CharaAnime.CrawlFront );
		yield return null;
		float time = oneTime;
		while( time > 0 ){
			time -= Time.deltaTime;
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			yield return null;
		}
		PlayLoop( CharaAnime.CrawlFront );
		yield return null;
	}
	/// <summary>
	/// Same timing as the other snap routines, using the Glad loop while waiting and switching back
	/// to Wait once a change is queued.
	/// </summary>
	private IEnumerator Island2GladRoutine( Aniv3rdStage.RoutineParam param, bool side ) {
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}
		else{
			character.Direction = Character.DIRECTION.Left;
		}
		SetPosition( TransformPoint( param.param.path[0] ) );
		PlayLoop( CharaAnime.Glad );
		yield return null;

		float time = oneTime;
		while( time > 0 ){
			time -= Time.deltaTime;
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			yield return null;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;
	}
	/// <summary>
	/// Places the character at path[0], then plays HipDance for oneTime seconds before the lock
	/// call and the wait for a change.
	/// </summary>
	private IEnumerator ShopDanceRoutine( Aniv3rdStage.RoutineParam param, bool side ) {
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}
		else{
			character.Direction = Character.DIRECTION.Left;
		}

		SetPosition( TransformPoint( param.param.path[0] ) );
		yield return null;
		PlayLoop( CharaAnime.HipDance );
		yield return null;

		float time = oneTime;
		while( time > 0 ){
			time -= Time.deltaTime;
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			yield return null;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;
	}
	/// <summary>
	/// Places the character at path[0] with the Glad loop. The countdown, DecLockRefCount and
	/// change wait are the same as in the other season routines.
	/// </summary>
	private IEnumerator SeaShipRoutine( Aniv3rdStage.RoutineParam param, bool side ) {
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}
		else{
			character.Direction = Character.DIRECTION.Left;
		}
		SetPosition( TransformPoint( param.param.path[0] ) );
		yield return null;
		PlayLoop( CharaAnime.Glad );
		yield return null;
		float time = oneTime;
		while( time > 0 ){
			time -= Time.deltaTime;
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			yield return null;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;
	}
	/// <summary>
	/// Same steps as ShopDanceRoutine: snap to path[0], HipDance, countdown, DecLockRefCount, then
	/// wait for a change.
	/// </summary>
	private IEnumerator SeaBeach1Routine( Aniv3rdStage.RoutineParam param, bool side ) {
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}
		else{
			character.Direction = Character.DIRECTION.Left;
		}

		SetPosition( TransformPoint( param.param.path[0] ) );
		yield return null;
		PlayLoop( CharaAnime.HipDance );
		yield return null;

		float time = oneTime;
		while( time > 0 ){
			time -= Time.deltaTime;
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			yield return null;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;
	}
	/// <summary>
	/// With side true the character faces Left on an unturned part, and with false it faces Right;
	/// turning the part swaps both. For example, ISLAND1_LEFT passes false and faces Right on an
	/// unturned part. PairDance is replayed on every frame of the idle loop.
	/// </summary>
	private IEnumerator StageWaitRoutine( Aniv3rdStage.RoutineParam param, bool side ) {
		if( side ){
			if( !decoparts.IsTurned() ){
				character.Direction = Character.DIRECTION.Left;
			}
			else{
				character.Direction = Character.DIRECTION.Right;
			}
		}
		else{
			if( !decoparts.IsTurned() ){
				character.Direction = Character.DIRECTION.Right;
			}
			else{
				character.Direction = Character.DIRECTION.Left;
			}
		}
		SetPosition( TransformPoint( param.param.path[0] ) );
		yield return null;
		PlayLoop( CharaAnime.PairDance );
		yield return null;

		float time = oneTime;
		while( time > 0 ){
			time -= Time.deltaTime;
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			PlayLoop( CharaAnime.PairDance );
			yield return null;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;
	}

	/// <summary>
	/// Same steps as WaitRoutine but for the stair slots: run the route, face sideways, call
	/// DecLockRefCount, then loop Wait.
	/// </summary>
	private IEnumerator StairsWaitRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		GotoRunningLinerNoNormalize( TransformPoint( param.param.path ), true );
		yield return null;
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}
		else{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			PlayLoop( CharaAnime.Wait );
			yield return null;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;
	}
	/// <summary>
	/// Runs the route and then faces Back, or BackRight on a turned part, before calling
	/// DecLockRefCount and idling.
	/// </summary>
	private IEnumerator GuestWaitRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		GotoRunningLinerNoNormalize( TransformPoint( param.param.path ), true );
		yield return null;
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Back;
		}
		else{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			PlayLoop( CharaAnime.Wait );
			yield return null;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;
	}
	/// <summary>
	/// Needs a route of at least six points. Points 0 to 2 are run one at a time. The stair flag on
	/// the shared Aniv3rdStage then serializes the move to path[3] and the jump to path[4], so only
	/// one character holds it. Checking and setting the flag with no yield in between keeps two
	/// coroutines from both passing the check. The flag is cleared before the run to path[5].
	/// </summary>
	private IEnumerator RoofDanceWaitRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		for( int i = 0; i < 3; i++ ){
			GotoRunningLinerNoNormalize( TransformPoint( param.param.path[i] ), true );
			yield return null;
		}
		PlayLoop( CharaAnime.Wait );

		while( nyankoStatue.CheckStairFlag() ){
			yield return null;
		}
		nyankoStatue.SetStairFlag( true );
		// SetFront is called once the character owns the stair flag and before it faces sideways.
		character.SetFront();
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}
		else{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;

		PlayAnimeAndMoveAsync( CharaAnime.Wait, TransformPoint( param.param.path[3] ) );
		yield return null;
		PlayJumpMotionAsync( TransformPoint( param.param.path[4] ) );
		yield return null;

		nyankoStatue.SetStairFlag( false );
		GotoRunningLinerNoNormalize( TransformPoint( param.param.path[5] ), true );
		yield return null;
		PlayLoop( CharaAnime.Wait );
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}
		else{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			PlayLoop( CharaAnime.Wait );
			yield return null;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;
	}
	/// <summary>
	/// Jumps straight to entryPoint, which ChangePrivateState already offset by the part's
	/// position. Unlike the other routines, an unturned part gives Back and a turned part gives
	/// BackRight. DecLockRefCount waits until the part's effect wait flag clears.
	/// </summary>
	private IEnumerator InRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		PlayJumpMotionAsync( param.entryPoint );
		yield return null;
		if( decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Back;
		}
		else{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;

		while( nyankoStatue.IsEffectWaitFlag() ){
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			PlayLoop( CharaAnime.Wait );
			yield return null;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;
	}
	/// <summary>
	/// Calls DecLockRefCount at once, with no move or animation, and then waits for the next queued
	/// action.
	/// </summary>
	private IEnumerator OutRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			yield return null;
		}
	}
	/// <summary>
	/// After the change arrives this routine keeps working, so the queued action starts only when
	/// it returns. It waits until the part lists this slot as a roof character and the stair flag
	/// is free. It then takes the flag, removes the slot from the roof list, runs to path[0] and
	/// jumps to path[1] before releasing the flag.
	/// </summary>
	private IEnumerator RoofExitRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		PlayLoop( CharaAnime.Wait );
		yield return null;
		while( nyankoStatue.IsEffectWaitFlag() ){
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			PlayLoop( CharaAnime.Wait );
			yield return null;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;

		while( !nyankoStatue.IsRoofCharaNow( param.index ) ){
			yield return null;
		}
		while( nyankoStatue.CheckStairFlag() ){
			yield return null;
		}
		nyankoStatue.SetStairFlag( true );
		nyankoStatue.RemoveRoofChara( param.index );

		GotoRunningLinerNoNormalize( TransformPoint( param.param.path[0] ), true );
		yield return null;
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Back;
		}
		else{
			character.Direction = Character.DIRECTION.BackRight;
		}
		PlayJumpMotionAsync( TransformPoint( param.param.path[1] ) );
		yield return null;
		nyankoStatue.SetStairFlag( false );
	}
	/// <summary>
	/// After the change arrives, walks the slot's GUEST route backwards, so a path A, B, C is run
	/// as C, B, A, returning the character the way it came.
	/// </summary>
	private IEnumerator GuestExitRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		PlayLoop( CharaAnime.Wait );
		yield return null;
		while( nyankoStatue.IsEffectWaitFlag() ){
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			PlayLoop( CharaAnime.Wait );
			yield return null;
		}
		Aniv3rdStage.RouteParam entryRoute = nyankoStatue.GetRouteParam( Aniv3rdStage.ActionType.GUEST, param.index );
		List<Vector3> revPath = new List<Vector3>( entryRoute.path );
		revPath.Reverse();
		GotoRunningLinerNoNormalize( TransformPoint( revPath.ToArray() ), true );
		yield return null;
		PlayLoop( CharaAnime.Wait );
		yield return null;
	}
	/// <summary>
	/// Waits for the effect flag, calls DecLockRefCount and waits for a change, then walks the
	/// slot's entry route in reverse before the queued action runs.
	/// </summary>
	private IEnumerator ExitRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		PlayLoop( CharaAnime.Wait );
		yield return null;
		while( nyankoStatue.IsEffectWaitFlag() ){
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			PlayLoop( CharaAnime.Wait );
			yield return null;
		}
		// Assumes one of the WAIT or STAIRS_DANCE_WAIT routes exists for this slot; if both are
		// null, entryRoute.path throws.
		Aniv3rdStage.RouteParam entryRoute = nyankoStatue.GetRouteParam( Aniv3rdStage.ActionType.WAIT, param.index );
		if( entryRoute == null ){
			entryRoute = nyankoStatue.GetRouteParam( Aniv3rdStage.ActionType.STAIRS_DANCE_WAIT, param.index );
		}
		List<Vector3> revPath = new List<Vector3>( entryRoute.path );
		revPath.Reverse();
		GotoRunningLinerNoNormalize( TransformPoint( revPath.ToArray() ), true );
		yield return null;

		PlayLoop( CharaAnime.Wait );
		yield return null;
	}
	/// <summary>
	/// Faces the stage and idles without calling DecLockRefCount. Random.Range with int bounds
	/// returns 0 to 99, so the test passes for 0 or 1, a 2 in 100 chance per frame to play
	/// GladMute2 once before going back to the Wait loop.
	/// </summary>
	private IEnumerator GuestRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Back;
		}
		else{
			character.Direction = Character.DIRECTION.BackRight;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			if( Random.Range( 0, 100 ) <= 1 ){
				PlayAnimeAsync( CharaAnime.GladMute2, false );
				yield return null;
				PlayLoop( CharaAnime.Wait );
			}
			yield return null;
		}
	}
	/// <summary>
	/// Sets the side facing and loops Sing until a change is queued, then switches to Wait; it
	/// makes no lock call.
	/// </summary>
	private IEnumerator RoofDanceRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}
		else{
			character.Direction = Character.DIRECTION.Left;
		}

		PlayLoop( CharaAnime.Sing );
		yield return null;

		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			yield return null;
		}

		PlayLoop( CharaAnime.Wait );
		yield return null;
	}
	/// <summary>
	/// Alternates a one-shot Glad with the Wait loop on each pass until a change is queued; the
	/// side parameter is not read.
	/// </summary>
	private IEnumerator StairsDanceRoutine( Aniv3rdStage.RoutineParam param, bool side ) {
		if( !decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}
		else{
			character.Direction = Character.DIRECTION.Left;
		}

		PlayLoop( CharaAnime.Wait );
		yield return null;

		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			PlayAnimeAsync( CharaAnime.Glad, false );
			yield return null;

			PlayLoop( CharaAnime.Wait );
			yield return null;
		}
	}
	/// <summary>
	/// Snaps to path[0], faces right (left when the part is turned), waits 3 seconds instead of
	/// oneTime, then calls DecLockRefCount and waits for a change.
	/// </summary>
	private IEnumerator StandLeftRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		SetPosition( TransformPoint( param.param.path[0] ) );
		if( decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Left;
		}
		else{
			character.Direction = Character.DIRECTION.Right;
		}

		PlayLoop( CharaAnime.Wait );
		yield return null;

		float time = 3;
		while( time > 0 ){
			time -= Time.deltaTime;
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			yield return null;
		}
	}
	/// <summary>
	/// Jumps to path[0] instead of snapping, with facing opposite to StandLeftRoutine; the 3-second
	/// countdown and lock call are the same.
	/// </summary>
	private IEnumerator StandRightRoutine( Aniv3rdStage.RoutineParam param, bool resumed ) {
		PlayJumpMotionAsync( TransformPoint( param.param.path[0] ) );
		if( decoparts.IsTurned() ){
			character.Direction = Character.DIRECTION.Right;
		}
		else{
			character.Direction = Character.DIRECTION.Left;
		}

		PlayLoop( CharaAnime.Wait );
		yield return null;

		float time = 3;
		while( time > 0 ){
			time -= Time.deltaTime;
			yield return null;
		}

		if( nyankoStatue != null ){
			nyankoStatue.DecLockRefCount();
		}
		while( true ){
			if( changeAction != Aniv3rdStage.ActionType.NUM ){
				break;
			}
			yield return null;
		}
	}
}
