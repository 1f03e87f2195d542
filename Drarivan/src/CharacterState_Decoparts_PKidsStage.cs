/*
 * Keeps a character as a stage audience member. AssignVisitor gives it a spot; each frame it runs
 * to the spot if it is off it, and reacts when it is on it. A reaction queued through Action plays
 * only if the character is on its spot before period ends; otherwise it is dropped. During a
 * performer entry the character cheers, and during a performance it plays a glad motion at random
 * intervals. The loop ends on abort, a performer abort or Quit, and _Exit then runs it to the
 * nearest exit point.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_PKidsStage : CharacterState_DecopartsBase
{
  PKidsStage stage;
  PKidsStage.RoutineParam param;
  PKidsStage.Visitor visitor;
  PKidsStage.VisitorAction action;
  /// <summary>
  /// Game time up to which the queued action may still play.
  /// </summary>
  long period;
  bool quit;

  public CharacterState_Decoparts_PKidsStage(Character chara, CharacterAnimeManager anime, object param, bool resume
    ) : base(chara, anime, CharacterState.Decoparts_PKidsStage) {}

  public override void OnFinished()
  {
    playing = false;
    if(stage != null && visitor != null) {
      stage.ReleaseVisitor(visitor);
    }
    SetNormalizePosition();
    base.OnFinished();
  }

  public void Action(PKidsStage.VisitorAction action_, long period_ = -1L)
  {
    // The default -1 means a deadline of GameController.GetAfterTime(0.5f).
    if(period_ == -1L) {
      period_ = GameController.GetAfterTime(0.5f);
    }
    action = action_;
    period = period_;
  }

  Vector3 _TransformPoint(Vector3 p)
  {
    return stage.TransformPoint(p);
  }

  public void Quit()
  {
    quit = true;
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    stage = (PKidsStage)decoparts;
    param = (PKidsStage.RoutineParam)param_;
    visitor = stage.AssignVisitor(character, this);
    if(visitor == null) {
      PlayAnimeAsync(CharaAnime.Angry, /*loop=*/false);
      yield return null;
      QuitCurrentState();
      yield return null;
    }

    float actionInterval = UnityEngine.Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);

    playing = true;
    while(!RequestingAbort() && !stage.IsPerformerAbort() && !quit) {
      Vector3 target = stage.GetVisitorPosition(visitor);
      // A squared distance below 1e-3 means within about 0.032 units of the spot.
      if((target - GetPosition()).sqrMagnitude < 1e-3f) {
        if(action != PKidsStage.VisitorAction.None) {
          if(GameController.GetNowTime() < period) {
            RunAsyncAndBlockedResume(_Action());
            yield return null;
          }
          action = PKidsStage.VisitorAction.None;
        }
        else {
          if(stage.EntryPerformer) {
            stage.PlayCheerSE();
            PlayAnimeAsync(CharaAnime.GladMute2, /*times=*/UnityEngine.Random.Range(1, 4), /*loop=*/false);
            yield return null;
            WaitAsync(UnityEngine.Random.Range(0.1f, 0.4f), true);
            yield return null;
          }
          else {
            // The interval counts down only while on the spot with no performer entering.
            actionInterval -= Time.deltaTime;
            if(stage.NowPerformance && actionInterval < 0.0f) {
              actionInterval = UnityEngine.Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
              PlayAnimeAsync(CharaAnime.GladMute2, /*loop=*/false);
              yield return null;
              PlayLoop(CharaAnime.Wait);
            }
          }
        }
        WaitAsync(UnityEngine.Random.Range(0.1f, 0.4f), false);
        yield return null;
      }
      else {
        GotoRunningLinerNoNormalize(target, /*normalAdjustment=*/false);
        yield return null;
        SetLookDirection(stage.GetLookPoint());
        animeManager.PlayLoop(CharaAnime.Wait);
      }
    }
    playing = false;
    if(stage.IsPerformerAbort()) {
      // Range(0,100) gives 0–99, so a performer abort brings heartbreak 80% of the time, anger
      // 10%, and no reaction 10%.
      int random = UnityEngine.Random.Range(0, 100);
      if(random < 80) {
        PlayAnimeAsync(CharaAnime.Heartbroken, /*times=*/8, /*loop=*/false);
        yield return null;
      } else if(random < 90) {
        PlayAnimeAsync(CharaAnime.Angry, /*loop=*/false);
        yield return null;
      }
    }
    RunAsyncAndBlockedResume(_Exit());
    yield return null;
  }

  IEnumerator _Action()
  {
    switch(action) {
    case PKidsStage.VisitorAction.Glad:
      PlayAnimeAsync(CharaAnime.GladMute2, /*times=*/UnityEngine.Random.Range(2, 4), /*loop=*/false);
      yield return null;
      break;
    case PKidsStage.VisitorAction.AngryOrHeartBroken:
      PlayAngryOrHeartBrokenAnimeAsync();
      yield return null;
      break;
	default:
	  break;
    }
    PlayLoop(CharaAnime.Wait);
  }

  IEnumerator _Exit()
  {
    Vector3 decoBasePosition = decoparts.transform.localPosition;

    // Revision when deco has been flipped.
    Vector2 charaPosition = (Vector2)(stage.RevisionTurn(GetPosition() - decoBasePosition));

    Vector2[] dList = new Vector2[]{
      new Vector2(0.5f, 1.0f), new Vector2(0.5f, -1.0f), new Vector2(0.5f, 1.0f)
    };
    float[] tList = new float[]{
      0.0f, 0.0f, 6.0f
    };
    float eps = 1e-3f;
    float[,] limit = new float[,]{
      {0.0f-eps, 2.5f+eps}, {-6.0f-eps, 0.0f+eps}, {-6.0f-eps, -4.5f+eps}};

    float[,] cList = new float[,]{
      {0.5f, 0.0f}, {-0.5f, 0.0f}, {0.5f, 6.0f}
    };
    // If every line is rejected, this stays zero, which is the decoration's base position after
    // conversion.
    Vector2 nearExitPoint = Vector3.zero;
    float distance = float.MaxValue;
    for(int i = 0; i < dList.Length; ++i) {
      float x = Vector2.Dot(dList[i], charaPosition) + tList[i];
      if(x < limit[i, 0] || limit[i, 1] < x) continue;
      float y = cList[i, 0] * x + cList[i, 1];
      Vector2 p = new Vector2(x, y);
      float newDistance = (p - charaPosition).sqrMagnitude;
      // Only a strictly greater distance is skipped, so a tie goes to the later line.
      if(newDistance > distance) continue;
      nearExitPoint = p;
      distance = newDistance;
    }

    Vector3 exitPoint = stage.RevisionTurn(nearExitPoint);

    exitPoint += decoBasePosition;
    // z is rebuilt from y minus 0.2 rather than kept from the conversion.
    exitPoint.z = exitPoint.y - 0.2f;

    GotoRunningOrWalkNoNormalizeIfAbort(exitPoint);
    yield return null;
  }
}
