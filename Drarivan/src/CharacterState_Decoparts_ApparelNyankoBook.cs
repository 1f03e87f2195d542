/*
 * Runs a cat through the clothes-making book, one action at a time, until the book sends END or
 * the state is aborted. DecopartsRoutine plays an action with _Action, which walks the route,
 * loops an animation and then waits. ChangePrivateState fills changeRoutine, which ends that wait,
 * and the loop then runs the stored action next. OnFinished reports the routine's use flag and
 * entry index back to the book before the base class records the last use time.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 洋服づくりの本: 表紙で待ち、企画書・寸法書・制作・完成の各ページで本に指示された行動をする
/// </summary>
public class CharacterState_Decoparts_ApparelNyankoBook : CharacterState_DecopartsBase
{
	private ApparelNyankoBook book;
	private ApparelNyankoBook.RoutineParam routineParam;
	private ApparelNyankoBook.RoutineParam changeRoutine;

	public CharacterState_Decoparts_ApparelNyankoBook(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_ApparelNyankoBook) {}

	public override void OnFinished()
	{
		RestoreShadow();
		// Both fields are set only once DecopartsRoutine starts, so a state that ends earlier
		// skips the book's Finish call.
		if (book != null && routineParam != null) {
			book.Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	// ページと入口番号から行動を決める
	private ApparelNyankoBook.ActionType _GetSeasonAction(ApparelNyankoBook.SEASON season, int index)
	{
		switch (season) {
		// The entry index picks one of the page's consecutive actions, so this relies on the enum
		// order. For example, index 6 on COVER gives 6 % 4 = 2, which is COVER_WAIT_1 + 2.
		// Completion has two actions, so it uses % 2.
		case ApparelNyankoBook.SEASON.COVER:		return ApparelNyankoBook.ActionType.COVER_WAIT_1 + index % 4;
		case ApparelNyankoBook.SEASON.PLANING:		return ApparelNyankoBook.ActionType.PLANING;
		case ApparelNyankoBook.SEASON.MEASUREMENT:	return ApparelNyankoBook.ActionType.MEASURE_CRAWL + index % 4;
		case ApparelNyankoBook.SEASON.CREATE:		return ApparelNyankoBook.ActionType.CREATE_POOL + index % 4;
		case ApparelNyankoBook.SEASON.COMPLETION:	return ApparelNyankoBook.ActionType.COMPLETION_LEFT + index % 2;
		}
		// Any season without a case, NUM included, falls back to WAIT.
		return ApparelNyankoBook.ActionType.WAIT;
	}

	/// <summary>
	/// 次の行動を予約する。type が NUM ならページから決める
	/// </summary>
	public void ChangePrivateState(ApparelNyankoBook.ActionType type, ApparelNyankoBook.SEASON season = ApparelNyankoBook.SEASON.NUM)
	{
		if (type == ApparelNyankoBook.ActionType.NUM) {
			// This needs routineParam and book, which are set only inside DecopartsRoutine.
			type = _GetSeasonAction(season, routineParam.index);
		}
		// The index, use flag and entry point carry over, so the cat keeps its slot across
		// actions.
		var next = new ApparelNyankoBook.RoutineParam();
		next.season = season;
		next.index = routineParam.index;
		next.useFlag = routineParam.useFlag;
		next.entryPoint = routineParam.entryPoint;
		next.actionType = type;
		next.param = book.GetRouteParam(type, routineParam.index);
		changeRoutine = next;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (ApparelNyankoBook.RoutineParam)param_;
		book = decoparts.GetComponent<ApparelNyankoBook>();
		playing = true;
		// _Action returns only when changeRoutine is set or an abort is requested. The null check
		// below therefore breaks only on abort.
		while (!RequestingAbort()) {
			RunAsyncAndBlockedResume(_Action(routineParam));
			yield return null;
			if (changeRoutine == null || changeRoutine.actionType == ApparelNyankoBook.ActionType.END) {
				break;
			}
			routineParam = changeRoutine;
			changeRoutine = null;
		}
		playing = false;
	}

	private CharaAnime _GetAnime(ApparelNyankoBook.ActionType type)
	{
		switch (type) {
		case ApparelNyankoBook.ActionType.PLANING:			return CharaAnime.Paint;
		case ApparelNyankoBook.ActionType.MEASURE_CRAWL:	return CharaAnime.Sleeping;
		case ApparelNyankoBook.ActionType.MEASURE_SIT:		return CharaAnime.Sit;
		case ApparelNyankoBook.ActionType.CREATE_POOL:		return CharaAnime.Paint;
		case ApparelNyankoBook.ActionType.CREATE_SLEEP:		return CharaAnime.Sleeping;
		case ApparelNyankoBook.ActionType.CREATE_CHEST:		return CharaAnime.Pickup;
		case ApparelNyankoBook.ActionType.CREATE_TORSO:		return CharaAnime.Touch;
		case ApparelNyankoBook.ActionType.COMPLETION_LEFT:
		case ApparelNyankoBook.ActionType.COMPLETION_RIGHT:
			// The completion pose depends on the book's success flag.
			return book.CheckSuccessFlag() ? CharaAnime.GladPose : CharaAnime.Heartbroken2;
		}
		return CharaAnime.Wait;
	}

	// 1つの行動: 経路を歩いてアニメーションし、本に終わったことを知らせて次の指示を待つ
	private IEnumerator _Action(ApparelNyankoBook.RoutineParam param)
	{
		var type = param.actionType;
		if (type == ApparelNyankoBook.ActionType.WAIT) {
			GotoRunningLiner(param.entryPoint);
			yield return null;
		}
		if (param.param != null && param.param.path != null && param.param.path.Length > 0) {
			if (type == ApparelNyankoBook.ActionType.EXIT) {
				// EXIT places the cat at the first route point at once instead of walking the
				// route.
				SetNormalizePosition(TransformPoint(param.param.path[0]));
			}
			else {
				GotoRunningLinerNoNormalize(TransformPoint(param.param.path));
				yield return null;
			}
		}
		if (type == ApparelNyankoBook.ActionType.MEASURE_BACK || type == ApparelNyankoBook.ActionType.WAIT) {
			character.Direction = decoparts.IsTurned() ? Character.DIRECTION.Back : Character.DIRECTION.BackRight;
		}
		CharaAnime anime = _GetAnime(type);
		PlayLoop(anime);
		yield return null;
		if (type == ApparelNyankoBook.ActionType.PLANING) {
			book.EmitButtonParticle();
		}
		if (type == ApparelNyankoBook.ActionType.CREATE_CHEST) {
			// Random.Range with int arguments excludes 4, so the second argument is 0 to 3.
			book.SetActiveChestBox(param.index % 4, Random.Range(0, 4), true);
		}
		book.DecLockRefCount();
		// The same looping animation keeps playing until the next action is stored or the state is
		// aborted.
		while (changeRoutine == null && !RequestingAbort()) {
			PlayLoop(anime);
			yield return null;
		}
	}
}
