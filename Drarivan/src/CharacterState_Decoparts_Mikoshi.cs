/*
 * Moves a character over a Mikoshi along scripted routes. DecopartsRoutine first walks
 * m_Param.route and waits on top. If a WAIT route set goAction, it then plays the m_Param.action
 * routes. When no visited route had end set, the character is switched to GotoDecoparts and Exit
 * is called; when one did, it jumps back to entryPoint plus m_BaseOffset. The public exit and
 * goAction flags carry results from _GoRoutes back to DecopartsRoutine. The Mikoshi tracks this
 * character by m_Param.index, which OnFinished hands back to Finish.
 */
using UnityEngine;
using System.Collections;


// 神輿に乗る
public class CharacterState_Decoparts_Mikoshi : CharacterState_DecopartsBase {

  private Mikoshi.RoutineParam m_Param = null;
  private Mikoshi m_Decoparts = null;

  public bool exit = false;
  public bool goAction = false;

  // 前の移動タイプを保存
  Mikoshi.ActionType beforeActionType;

  Vector3 defaultPosition = Vector3.zero;

  // コンストラクタ
  public CharacterState_Decoparts_Mikoshi(Character chara, CharacterAnimeManager anime, object param, bool resume) :
    base(chara, anime, CharacterState.Decoparts_Mikoshi) {
  }

  // 終了時に呼ばれるハンドラ
  public override void OnFinished() {
    base.OnFinished();

    if (decoparts != null && m_Param != null) {
      ((Mikoshi)decoparts).Finish(m_Param.index);
    }
  }

  // デコパーツに移動するためにスナップ移動
  // WaitForConcreteNextState()でStateCollision_GotoDecoparts.stateがSWRUN_QUITなら呼ばれる
  protected override IEnumerator OnDecopartsMoving() {
    // The base snap move finishes first; only then is playing cleared, the shadow restored and the
    // Mikoshi's play stopped with KillPlay.
    RunAsyncAndBlockedResume(base.OnDecopartsMoving());
    playing = false;
    RestoreShadow();

    if (decoparts != null) {
      ((Mikoshi)decoparts).KillPlay();
    }
    yield return null;
  }

  // 上に乗る
  protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
    // 解析するために型キャスト
    m_Decoparts = (Mikoshi)decoparts;
    m_Param = (Mikoshi.RoutineParam)param_;

    playing = true;

    RunAsyncAndBlockedResume(_GoRoutes(m_Param.route));
    yield return null;

    animeManager.PlayLoop(CharaAnime.Wait, false);
    yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);
    yield return null;

    // An abort skips both the action routes and the exit handling, so the routine simply ends
    // after the wait.
    if (!RequestingAbort()) {
      if (goAction) {
        goAction = false;
        RunAsyncAndBlockedResume(_GoRoutes(m_Param.action));
        yield return null;
      }

      // Reached when no visited route had end set, including when a WAIT route cut the first pass
      // short and the action routes carried no end.
      if (!exit) {
        // 戻り
        character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager));
        yield return null;

        Exit();

        yield return null;
      }

      if (exit) {
        SetLookDirection(m_Param.entryPoint);

        PlayJumpMotionAsync(m_Param.entryPoint + m_Decoparts.m_BaseOffset, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
      }
    }
  }



  // 指定した移動情報から移動
  private IEnumerator _GoRoutes(Mikoshi.Route[] routes, bool reverse = false) {
    // Routes run in order. A WAIT route, or any route with end set, stops the loop early with
    // yield break.
    for (int i = 0; i < routes.Length; i++) {
      // 通過点
      var route = routes[i];

      // 前回の座標
      var fromPosition = GetPosition();
      // 移動先
      var toPosition = route.p + m_Decoparts.m_BaseOffset;
      // 移動速度
      var moveSpeed = character.WalkSpeed;

      // ランニングアニメーション
      CharaAnime animeType = CharaAnime.Run;

      // 方向転換
      character.Direction = _GetDirection(fromPosition, toPosition);

      // 移動時間を調整

      Mikoshi.ActionType moveType = route.actionType;

      switch (moveType) {
        // 通常移動
        case Mikoshi.ActionType.RUN:
          moveSpeed = character.RunningSpeed * route.runningSpeed;
          // Duration is planar distance over speed, with z dropped by the Vector2 cast. For
          // example, a 3 unit move at RunningSpeed 2 times runningSpeed 1.5 takes 1 second.
          var time = ((Vector2)(toPosition - fromPosition)).magnitude / moveSpeed;
          PlayLoopAnimeAndTransformAsync(animeType, toPosition, 0, time);

          yield return null;
          break;
        case Mikoshi.ActionType.WAIT:
          animeType = CharaAnime.Glad;
          character.Direction = (m_Decoparts.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right);
          animeManager.Play(CharaAnime.Wait);
          yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);
          // Registers this route with the Mikoshi, then polls GetLastRouteAction every frame, so
          // the character cheers until the Mikoshi reports the action.
          m_Decoparts.SetCurrentLastRoute(route, m_Param.index);
          route.action = true;
          while (!m_Decoparts.GetLastRouteAction()) {
            animeManager.PlayLoop(animeType);
            yield return null;
          }
          goAction = true;
          // Ends _GoRoutes here, so routes after a WAIT are never reached and its end flag is not
          // read.
          yield break;
        case Mikoshi.ActionType.ACTION:
          #region 動作
          // animation
          animeType = CharaAnime.Mikoshi;
          float a_time = animeManager.GetAnimeLength(animeType);
          float p_time = m_Decoparts.m_PlayTime;
          float a_time_watch = 0f;
          float interval = 0f;
          float n_time = 0f;
          float actionTime = 0f;
          // m_CallCats flips on each ACTION route. A visitor is summoned only while CanVisitor is
          // true, and the flag is cleared before SummonVisitor, so this happens once.
          m_Decoparts.m_CallCats = !m_Decoparts.m_CallCats;
          if (m_Decoparts.CanVisitor) {
            m_Decoparts.CanVisitor = false;
            m_Decoparts.SummonVisitor(character);
          }
          character.Direction = (m_Decoparts.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right);
          animeManager.Play(CharaAnime.Wait);

          yield return new WaitForSeconds(m_Decoparts.m_WaitTimeOnTop);

          // 反転方向
          if (route.flip) {
            character.FlipLR();
            character.Direction = (m_Decoparts.IsTurned() ? Character.DIRECTION.BackRight : Character.DIRECTION.BackLeft);
          }

          // 開始
          animeManager.Play(CharaAnime.MikoshiBegin);

          m_Decoparts.HandsUp();

          yield return null;

          // Runs for m_PlayTime seconds. With interval at 0, actionTime is reset on every frame
          // with a positive deltaTime, so PlayLoop and DecoMove are called again each frame.
          // CatsBgm fires each time a_time_watch passes one length of the Mikoshi animation.
          while (n_time < p_time) {
            if (actionTime == 0f) {
              animeManager.PlayLoop(animeType);
              m_Decoparts.DecoMove();
            }
            if (a_time_watch > a_time) {
              a_time_watch = 0f;
              m_Decoparts.m_CallCats = true;
              m_Decoparts.CatsBgm();
            }
            n_time += Time.deltaTime;
            actionTime += Time.deltaTime;
            a_time_watch += Time.deltaTime;
            if (interval < actionTime) {
              actionTime = 0;
            }
            yield return null;
          }

          // 終了
          animeManager.PlayLoop(CharaAnime.MikoshiEnd);

          m_Decoparts.HandsDown();
          yield return null;

          #endregion
          break;

        default:
            // わざとだよ
            break;
      }

      // 終点 :: 全て終わったら終了にする
      if (route.end) {
        // A route with end set makes DecopartsRoutine jump back to the entry point instead of
        // switching state.
        exit = true;
        yield break;
      }

      // 前のアクションを保存
      beforeActionType = moveType;
    }
  }

  // 向きを取得
  private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to) {
    // 移動量から向き情報に
    Character.DIRECTION dir =
      (Character.DIRECTION)
      (((from.x < to.x) ? 1 : 0) |
       ((from.y < to.y + 0.3f) ? 2 : 0));

    // Bit 1 is set when moving right, and bit 2 when the target is less than 0.3 below the start.
    // For example, from (0,0) to (1,-0.5) gives 1|0 = 1, which is cast straight to DIRECTION.
    return dir;
  }
}
