/*
 * Runs a character through one of two MiniIslandStarIsland actions, chosen by
 * routineParam.actionType. CHAIR jumps to path[0], sits down onto path[1] for 6 to 12 seconds,
 * stands back up to path[0] and jumps to the entry point. GLAD moves the character to the statue's
 * depth, runs to the stepping stone at path[0], jumps in place spawning paired ripples with a
 * sound, and runs back to the entry point. OnFinished restores the shadow and passes useFlag, the
 * character and index to Finish. OnDecopartsMoving resets the decoparts scale and rotation before
 * the base snap move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_MiniIslandStarIsland : CharacterState_DecopartsBase {
  private MiniIslandStarIsland nyankoStatue = null;
	
  /// <summary>
  /// Filled from the routine argument in DecopartsRoutine; OnFinished skips Finish while it is
  /// still null.
  /// </summary>
  private MiniIslandStarIsland.RoutineParam routineParam = null;

  private MiniIslandStarIsland.RouteParam routeParam = null;
	
  // コンストラクタ
  public CharacterState_Decoparts_MiniIslandStarIsland(Character chara, CharacterAnimeManager anime, object param, bool resume) :
    base(chara, anime, CharacterState.Decoparts_MiniIslandStarIsland) {
  }
	
  public override void OnFinished() {

    // シャドウを戻す
    RestoreShadow();

    if (decoparts != null && routineParam != null) {
      ((MiniIslandStarIsland)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
    }

    base.OnFinished();
  }

  // デコパーツに移動するためにスナップ移動
  // WaitForConcreteNextState()でStateCollision_GotoDecoparts.stateがSWRUN_QUITなら呼ばれる
  protected override IEnumerator OnDecopartsMoving() {
    // シャドウを戻す
    RestoreShadow();

    // 回転とスケールを戻す
    if (decoparts != null) {
      // Scale and rotation go back to identity before the base snap move runs.
      decoparts.transform.localScale = Vector3.one;
      decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    RunAsyncAndBlockedResume(base.OnDecopartsMoving());

    yield return null;
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
    routineParam = (MiniIslandStarIsland.RoutineParam) param_;
    nyankoStatue = decoparts.GetComponent<MiniIslandStarIsland>();
    routeParam = routineParam.routeParam;
    // Any other action type plays nothing, and the routine ends at once.
    switch(routineParam.actionType) {
      case MiniIslandStarIsland.ActionType.CHAIR :
        RunAsyncAndBlockedResume(ChairRoutine(routineParam, resumed));
        yield return null;
        break;
      case MiniIslandStarIsland.ActionType.GLAD :
        RunAsyncAndBlockedResume(GladRoutine(routineParam, resumed));
        yield return null;
        break;
    }
  }
	
  private IEnumerator ChairRoutine(MiniIslandStarIsland.RoutineParam param, bool resumed) {
    // 入口へ移動
    if (decoparts.IsTurned()) {
      character.Direction = Character.DIRECTION.Back;
    }
    else {
      character.Direction = Character.DIRECTION.BackRight;
    }
    // path points are local and converted with TransformPoint, while entryPoint is used as given.
    PlayJumpMotionAsync(TransformPoint(routeParam.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
    yield return null;
		
    // 座る
    if (decoparts.IsTurned()) {
      character.Direction = Character.DIRECTION.Right;
    }
    else {
      character.Direction = Character.DIRECTION.Left;
    }
    PlayLoopAnimeAndMoveAsync(CharaAnime.Sitdown, TransformPoint(routeParam.path[1]));
    yield return null;
    PlayLoop(CharaAnime.Sit);
    yield return null;
		
    // Float Random.Range includes both ends, and the sit is counted down by frame time, so it
    // lasts 6 to 12 seconds.
    var time = Random.Range(6.0f, 12.0f);
    while (time > 0) {
      time -= Time.deltaTime;
      yield return null;
    }
		
    if (decoparts.IsTurned()) {
      character.Direction = Character.DIRECTION.Right;
    }
    else {
      character.Direction = Character.DIRECTION.Left;
    }
    PlayLoopAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(routeParam.path[0]));
    yield return null;

    PlayLoop(CharaAnime.Wait);
    yield return null;

    // 出口に戻る
    PlayJumpMotionAsync(routineParam.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
    yield return null;
  }
	
  private IEnumerator GladRoutine(MiniIslandStarIsland.RoutineParam param, bool resumed) {
    int term_count = 0;
    // Integer Random.Range(3, 3) yields 3, as does the inner playCount, so GLAD plays three terms
    // of three jumps each, nine in total, unless an abort cuts it short.
    int term_playCount = Random.Range(3, 3);
    Vector3 TargetPsn = TransformPoint(routeParam.path[0]);		// 変換済みの踏み石の座標
		
    #region 子供キャラの位置を変更
    Vector3 pos = this.character.transform.localPosition;		// キャラの位置を取得
    // Copying the statue's z puts the character at the statue's depth before the run to the stone.
    pos.z = this.nyankoStatue.transform.localPosition.z;		// 立て看板の z 軸をコピーする
    this.character.transform.localPosition = pos;				// キャラの位置を再設定する
    #endregion
		
    #region 踏み石まで移動
    GotoRunningLinerNoNormalize(
      TargetPsn, true/* FromExit */, 1, false);
    yield return null;
    #endregion

    #region 動作
    // Abort is checked only between jumps and terms, so a GladMute or Wait already playing runs to
    // its end first.
    while (term_count < term_playCount && !RequestingAbort()) {
      int count = 0;
      int playCount = Random.Range(3, 3);

      int lastRippleCount = -1;
			
      while (count < playCount && !RequestingAbort()) {
        animeManager.Play(CharaAnime.GladMute);
				
        exSpriteAnimation anime = animeManager.exSpriteAnime;  // 現在のアニメーション
				
        while (animeManager.IsPlaying()) {
          // 波紋生成
          if (anime.GetCurFrameIndex() == 6 && lastRippleCount != count) {
					
            // 波紋のインスタンス生成
            GameObject ripple = GameObject.Instantiate(nyankoStatue.ripple);
            GameObject ripple1 = GameObject.Instantiate(nyankoStatue.ripple);
						
            // 親に找石を設定
            ripple.SetParent(decoparts.transform);
            // Both ripples are parented to the decoparts and then placed at the stone's world
            // position.
            ripple1.SetParent(decoparts.transform);
						
            ripple.transform.position = TargetPsn;
            ripple1.transform.position = TargetPsn;
						
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
						
            lastRippleCount = count;
          }
          yield return null;
        }

        count++;
        yield return null;
      }

      // 待機状態へ
      animeManager.Play(CharaAnime.Wait);
      while (animeManager.IsPlaying()) {
        yield return null;
      }

      term_count++;
      yield return null;
    }
    #endregion

    #region 踏み石から移動
    GotoRunningLinerNoNormalize(
      routineParam.entryPoint, true/* FromExit */, 1, false);
    yield return null;
    #endregion
  }
}
