/*
 * Runs a character through a chain of actions on a picture-book decoration, one _Action at a time.
 * Each action moves the character, loops an animation and calls DecLockRefCount on the book. It
 * then keeps looping until ChangePrivateState stores a new param in changeRoutine or an abort is
 * requested. DecopartsRoutine then swaps that param in and starts the next action. It stops when
 * nothing was queued or the queued type is END. OnFinished hands the last param's useFlag and
 * index back to the book.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 絵本: 入口で待ち、ページ(季節)が変わるたびに本から指示された行動をして、表紙に戻ったら終わる
/// </summary>
public class CharacterState_Decoparts_PictureBook : CharacterState_DecopartsBase
{
	// 季節ごとの行動数(ActionType は季節ごとに8つずつ並んでいる)
	private const int SEASON_ACTION_NUM = 8;

	private PictureBook book;
	private PictureBook.RoutineParam routineParam;
	private PictureBook.RoutineParam changeRoutine;

	public CharacterState_Decoparts_PictureBook(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PictureBook) {}

	public override void OnFinished()
	{
		RestoreShadow();
		if (book != null && routineParam != null) {
			book.Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	/// <summary>
	/// 次の行動を予約する。type が NUM なら季節と入口番号から行動を決める
	/// </summary>
	public void ChangePrivateState(PictureBook.ActionType type, PictureBook.SEASON season = PictureBook.SEASON.NUM)
	{
		if (type == PictureBook.ActionType.NUM) {
			// With season 1 and index 10, the type is COVER_TREE_SPRING + 8 + 2, the third action
			// in the second season block. The modulo keeps the offset inside one season's eight
			// actions.
			type = (PictureBook.ActionType)((int)PictureBook.ActionType.COVER_TREE_SPRING + (int)season * SEASON_ACTION_NUM + routineParam.index % SEASON_ACTION_NUM);
		}
		// routineParam must already be set by DecopartsRoutine, because index, useFlag and
		// entryPoint are copied from it. The new action starts only after the running one sees
		// changeRoutine.
		var next = new PictureBook.RoutineParam();
		next.season = season;
		next.index = routineParam.index;
		next.useFlag = routineParam.useFlag;
		next.entryPoint = routineParam.entryPoint;
		next.actionType = type;
		changeRoutine = next;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (PictureBook.RoutineParam)param_;
		book = decoparts.GetComponent<PictureBook>();
		playing = true;
		while (!RequestingAbort()) {
			RunAsyncAndBlockedResume(_Action(routineParam));
			yield return null;
			if (changeRoutine == null || changeRoutine.actionType == PictureBook.ActionType.END) {
				break;
			}
			routineParam = changeRoutine;
			changeRoutine = null;
		}
		playing = false;
	}

	private CharaAnime _GetAnime(PictureBook.ActionType type)
	{
		// Picks the animation by substring of the enum name, checked in this order, so a name
		// holding both BENCH and TREE gets Sit. A name matching none of them that is not WAIT or
		// OUT gets Glad.
		string name = type.ToString();
		if (name.Contains("BENCH")) return CharaAnime.Sit;
		if (name.Contains("SHEET")) return CharaAnime.Sleeping;
		if (name.Contains("POOL")) return CharaAnime.SwimLoop;
		if (name.Contains("IGLOO")) return CharaAnime.Crouch;
		if (name.Contains("TREE") || name.Contains("GROUND")) return CharaAnime.Wait;
		if (type == PictureBook.ActionType.WAIT || type == PictureBook.ActionType.OUT) return CharaAnime.Wait;
		return CharaAnime.Glad;
	}

	// 1つの行動: 経路を歩いてアニメーションし、本に終わったことを知らせて次の指示を待つ
	private IEnumerator _Action(PictureBook.RoutineParam param)
	{
		if (param.actionType == PictureBook.ActionType.WAIT) {
			GotoRunningLiner(param.entryPoint);
			yield return null;
			character.Direction = decoparts.IsTurned() ? Character.DIRECTION.Back : Character.DIRECTION.BackRight;
		}
		else {
			var route = book.GetRouteParam(param.actionType);
			// A missing route or an empty path skips the move, and the character animates where it
			// stands.
			if (route != null && route.path != null && route.path.Length > 0) {
				GotoRunningLinerNoNormalize(TransformPoint(route.path));
				yield return null;
			}
		}
		CharaAnime anime = _GetAnime(param.actionType);
		PlayLoop(anime);
		yield return null;
		book.DecLockRefCount();
		// Only this wait ends the action, so a book that never calls ChangePrivateState keeps the
		// character here until an abort.
		while (changeRoutine == null && !RequestingAbort()) {
			PlayLoop(anime);
			yield return null;
		}
	}
}
