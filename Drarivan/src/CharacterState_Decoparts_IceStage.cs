/*
 * Makes a character a spectator of an IceStage. DecopartsRoutine asks the stage for a visitor
 * slot, and with no slot it plays Angry and ends. Otherwise it loops until abort, a performer
 * abort or Quit. On each pass it runs to its slot if the slot has moved, plays a reaction queued
 * by Action if period has not passed, cheers while a performer enters, or cheers now and then
 * during a performance. On leaving it heads to the nearest entry point, and OnFinished hands the
 * slot back.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// IceStage の観客: 割り当てられた場所に集まって応援し、指示があれば反応し、終わったら帰る
/// </summary>
public class CharacterState_Decoparts_IceStage : CharacterState_DecopartsBase
{
  IceStage stage;
  IceStage.Visitor visitor;
  IceStage.VisitorAction action;
  long period;
  bool quit;

  public CharacterState_Decoparts_IceStage(Character chara, CharacterAnimeManager anime, object param, bool resume
    ) : base(chara, anime, CharacterState.Decoparts_IceStage) {}

  public override void OnFinished()
  {
    playing = false;
    if(stage != null && visitor != null) {
      stage.ReleaseVisitor(visitor);
    }
    SetNormalizePosition();
    base.OnFinished();
  }

  // period までに実行する反応を受け付ける
  public void Action(IceStage.VisitorAction action_, long period_)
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
    stage = (IceStage)decoparts;
    visitor = stage.AssignVisitor(character, this);
    if(visitor == null) {
      PlayAnimeAsync(CharaAnime.Angry, /*loop=*/false);
      yield return null;
      yield break;
    }

    float actionInterval = Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
    playing = true;
    while(!RequestingAbort() && !stage.IsPerformerAbort() && !quit) {
      Vector3 target = stage.GetVisitorPosition(visitor);
      // The slot position is checked again on every pass. A squared distance of 1e-3 is about 0.03
      // units, and any gap at least that large makes the character run there before doing anything
      // else.
      if((target - GetPosition()).sqrMagnitude >= 1e-3f) {
        GotoRunningLinerNoNormalize(target, /*normalAdjustment=*/false);
        yield return null;
        SetLookDirection(stage.GetLookPoint());
        animeManager.PlayLoop(CharaAnime.Wait);
        continue;
      }
      if(action != IceStage.VisitorAction.None) {
        // A queued reaction whose period has passed is dropped without playing, but it is still
        // cleared.
        if(GameController.GetNowTime() < period) {
          if(action == IceStage.VisitorAction.Glad) {
            PlayAnimeAsync(CharaAnime.GladMute2, /*times=*/Random.Range(2, 4), /*loop=*/false);
          }
          else {
            PlayAngryOrHeartBrokenAnimeAsync();
          }
          yield return null;
          PlayLoop(CharaAnime.Wait);
        }
        action = IceStage.VisitorAction.None;
      }
      else if(stage.EntryPerformer) {
        stage.PlayCheerSE();
        PlayAnimeAsync(CharaAnime.GladMute2, /*times=*/Random.Range(1, 4), /*loop=*/false);
        yield return null;
      }
      else {
        // The countdown runs on every idle pass but only restarts when it fires during a
        // performance. After a long wait outside one, the first idle pass in a performance cheers
        // at once.
        actionInterval -= Time.deltaTime;
        if(stage.NowPerformance && actionInterval < 0.0f) {
          actionInterval = Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
          PlayAnimeAsync(CharaAnime.GladMute2, /*loop=*/false);
          yield return null;
          PlayLoop(CharaAnime.Wait);
        }
      }
      // Each pass ends with a short pause of 0.1 to 0.4 seconds, so the loop still waits even when
      // nothing plays.
      WaitAsync(Random.Range(0.1f, 0.4f), false);
      yield return null;
    }
    playing = false;
    if(stage.IsPerformerAbort()) {
      // 演者が抜けたらがっかりする
      PlayAngryOrHeartBrokenAnimeAsync();
      yield return null;
    }
    // 一番近い入口から帰る
    Vector3 local = stage.InverseTransformPoint(GetPosition());
    GotoRunningOrWalkNoNormalizeIfAbort(stage.TransformPoint(Util.GetNearPoint(local, stage.entryPoints)));
    yield return null;
  }
}
