/*
 * Seats one character on a tier. It runs to the entry point, jumps onto its seat, marks the seat
 * taken and sits or lies down. It then waits for the song, plays its role's loop until the state
 * becomes FINISH, and finally gets up and jumps back down. sitDown makes sure the seat flags are
 * undone only once, whether LeaveSeat runs at the end of the routine, when the decoration is moved
 * or in OnFinished.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ひな段2：段に座って、曲が流れている間だけ歌ったり踊ったりする
/// </summary>
public class CharacterState_Decoparts_Hinadan2 : CharacterState_DecopartsBase {

	private Hinadan2 hinadan;
	private Hinadan2.RoutineParam routineParam;
	/// <summary>
	/// True from the moment the seat flags are set until LeaveSeat clears them.
	/// </summary>
	private bool sitDown = false;

	public CharacterState_Decoparts_Hinadan2( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Hinadan2 ) {
	}

	public override void OnFinished() {
		base.OnFinished();
		RestoreShadow();
		// Both stay null if the routine never started, so there is no seat to give back.
		if ( hinadan != null && routineParam != null ) {
			LeaveSeat();
			hinadan.Finish( routineParam.useFlag );
		}
	}

	protected override IEnumerator OnDecopartsMoving() {
		RestoreShadow();
		if ( hinadan != null && routineParam != null ) {
			LeaveSeat();
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	// 座布団の人形を戻して席を空ける
	private void LeaveSeat() {
		// A second call, for example OnFinished after the routine already left the seat, returns
		// here.
		if ( !sitDown ) {
			return;
		}
		sitDown = false;
		hinadan.SetHideCat( routineParam.index, false );
		hinadan.SetSitDown( routineParam.index, false );
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed ) {
		hinadan = (Hinadan2)decoparts;
		routineParam = (Hinadan2.RoutineParam)param_;

		GotoRunningLinerNoNormalize( routineParam.entryPoint );
		yield return null;

		// 段へ飛び乗る
		HideShadow();
		GotoJumpLinerNoNormalize( routineParam.actionPoint );
		yield return null;

		character.SetFront();
		SetDirection();
		hinadan.SetHideCat( routineParam.index, true );
		hinadan.SetSitDown( routineParam.index, true );
		sitDown = true;

		if ( routineParam.actionType == Hinadan2.ActionType.SLEEP ) {
			// SLEEP needs at least two sleepPoint entries and walks them in order.
			GotoWalkLinerNoNormalize( routineParam.sleepPoint[ 0 ] );
			yield return null;
			GotoWalkLinerNoNormalize( routineParam.sleepPoint[ 1 ] );
			yield return null;
			PlayAnimeAsync( CharaAnime.SleepBegin );
			yield return null;
			animeManager.PlayLoop( CharaAnime.Sleeping );
		}else {
			PlayAnimeAsync( CharaAnime.Sitdown );
			yield return null;
			animeManager.PlayLoop( CharaAnime.Sit );
		}

		// 曲が始まるまで待つ
		while ( !RequestingAbort() && !hinadan.IsState( Hinadan2.State.BGMPLAYING ) && !hinadan.IsState( Hinadan2.State.FINISH ) ) {
			yield return null;
		}

		// Also set after an abort ends the wait.
		playing = true;
		// SLEEP keeps its Sleeping loop, and SITAROUND falls to the default case and keeps
		// sitting.
		if ( routineParam.actionType != Hinadan2.ActionType.SLEEP ) {
			switch ( routineParam.actionType ) {
				case Hinadan2.ActionType.SONG:		PlaySitupAnimeAsync(); yield return null; animeManager.PlayLoop( CharaAnime.Sing ); break;
				case Hinadan2.ActionType.MAINDANCE:	PlaySitupAnimeAsync(); yield return null; animeManager.PlayLoop( CharaAnime.Dance ); break;
				case Hinadan2.ActionType.BACKDANCE:	PlaySitupAnimeAsync(); yield return null; animeManager.PlayLoop( CharaAnime.HipDance ); break;
				// GUEST shakes while still seated, so it sits up only when leaving.
				case Hinadan2.ActionType.GUEST:		animeManager.PlayLoop( CharaAnime.SitShake ); break;
				default: break;
			}
		}

		// 曲が終わるまで
		while ( !RequestingAbort() && !hinadan.IsState( Hinadan2.State.FINISH ) ) {
			yield return null;
		}
		playing = false;

		// The singers and dancers already stood up, so only the sleepers and the still-seated
		// types need a getting-up step.
		if ( routineParam.actionType == Hinadan2.ActionType.SLEEP ) {
			PlayAnimeAsync( CharaAnime.SleepEnd );
			yield return null;
			GotoWalkLinerNoNormalize( routineParam.actionPoint );
			yield return null;
		}else if ( routineParam.actionType == Hinadan2.ActionType.SITAROUND || routineParam.actionType == Hinadan2.ActionType.GUEST ) {
			PlaySitupAnimeAsync();
			yield return null;
		}
		LeaveSeat();

		character.SetFront();
		GotoJumpLinerNoNormalize( routineParam.entryPoint );
		yield return null;
		RestoreShadow();
		SetNormalizePosition();
	}
}
