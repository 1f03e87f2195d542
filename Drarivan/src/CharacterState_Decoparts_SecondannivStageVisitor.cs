/*
 * Claims a visitor slot, runs to that slot's wait position and reacts to the stage until aborted
 * or told to Quit, then leaves. Action and Quit only set fields; the loop polls them between
 * random pauses of 0.1–0.4 s. OnFinished releases the slot and normalises the position.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 2周年ステージの観客: 開始点から待機点へ行って応援し、終わったら終了点へ帰る
/// </summary>
public class CharacterState_Decoparts_SecondannivStageVisitor : CharacterState_DecopartsBase
{
	private StageSecondanniv stage;
	private StageSecondanniv.Visitor visitor;
	private StageSecondanniv.VisitorAction action;
	private long period;
	private bool quit;

	public CharacterState_Decoparts_SecondannivStageVisitor(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_SecondannivStageVisitor) {}

	public override void OnFinished()
	{
		playing = false;
		if (stage != null && visitor != null) {
			stage.ReleaseVisitor(visitor);
		}
		SetNormalizePosition();
		base.OnFinished();
	}

	public void Action(StageSecondanniv.VisitorAction action_, long period_)
	{
		action = action_;
		period = period_;
	}

	public void Quit()
	{
		quit = true;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		stage = (StageSecondanniv)decoparts;
		visitor = stage.AssignVisitor(character, this);
		// With no free slot, the character shows anger and ends without setting playing.
		if (visitor == null) {
			PlayAnimeAsync(CharaAnime.Angry, false);
			yield return null;
			yield break;
		}
		playing = true;
		GotoRunningLinerNoNormalize(stage.GetVisitorFromPosition(visitor), false);
		yield return null;
		GotoRunningLinerNoNormalize(stage.GetVisitorWaitPosition(visitor), false);
		yield return null;
		SetLookDirection(stage.GetLookPoint());
		PlayLoop(CharaAnime.Wait);

		while (!RequestingAbort() && !quit) {
			if (action != StageSecondanniv.VisitorAction.None) {
				// An action only plays while the current time is before period; either way it is
				// cleared below, so a late action is dropped.
				if (GameController.GetNowTime() < period) {
					if (action == StageSecondanniv.VisitorAction.Glad) {
						// Integer Range(1, 3) yields 1 or 2.
						PlayAnimeAsync(CharaAnime.GladMute2, Random.Range(1, 3), false);
					}
					else {
						PlayAngryOrHeartBrokenAnimeAsync();
					}
					yield return null;
					PlayLoop(CharaAnime.Wait);
				}
				action = StageSecondanniv.VisitorAction.None;
			}
			else if (stage.IsPerformerEntering) {
				// Cheers at every poll while IsPerformerEntering stays true; a performer clears it
				// on reaching its start point.
				stage.PlayCheerSE();
				PlayAnimeAsync(CharaAnime.GladMute2, false);
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}
			WaitAsync(Random.Range(0.1f, 0.4f), false);
			yield return null;
		}
		playing = false;
		// Checked when leaving, so visitors react if any performer aborted.
		if (stage.IsAnyPerformerAbort()) {
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
		}
		GotoRunningOrWalkNoNormalizeIfAbort(stage.GetVisitorToPosition(visitor));
		yield return null;
	}
}
