/*
 * Seats a character on a Moon16Ornament. It runs to entryPoint, faces the ornament, sets the
 * ornament's flag, and jumps to half a unit above sitPoint. It then sits down onto sitPoint with
 * the shadow hidden, loops EatMiddle for 5 to 10 seconds, rises, shows the shadow, clears the flag
 * and jumps back to entryPoint. OnFinished restores the shadow and calls Finish with useFlag, the
 * character and index. OnDecopartsMoving resets the decoparts scale and rotation before the base
 * snap move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_Moon16Ornament : CharacterState_DecopartsBase {
  private Moon16Ornament nyankoStatue = null;
	
  private Moon16Ornament.RoutineParam routineParam = null;

  // コンストラクタ
  public CharacterState_Decoparts_Moon16Ornament(Character chara, CharacterAnimeManager anime, object param, bool resume) :
    base(chara, anime, CharacterState.Decoparts_Moon16Ornament) {
  }
	
  public override void OnFinished() {

    // シャドウを戻す
    RestoreShadow();

    if (decoparts != null && routineParam != null) {
      ((Moon16Ornament)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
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
      decoparts.transform.localScale = Vector3.one;
      decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    RunAsyncAndBlockedResume(base.OnDecopartsMoving());

    yield return null;
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
    routineParam = (Moon16Ornament.RoutineParam) param_;
    nyankoStatue = decoparts.GetComponent<Moon16Ornament>();
	  
    // 入口へ移動
    GotoRunningLinerNoNormalize(routineParam.entryPoint, false, 1, false);
    yield return null;
		
    // Both the approach and seated facings are mirrored when the decoparts is turned.
    if (decoparts.IsTurned()) {
      character.Direction = Character.DIRECTION.Back;
    }
    else {
      character.Direction = Character.DIRECTION.BackRight;
    }

    yield return null;

    // The flag stays raised for the whole stay on the ornament and is cleared just before the jump
    // back.
    nyankoStatue.SetFlag(true);
    PlayAnimeAsync(CharaAnime.Wait, false);
    yield return null;

    // 影を非表示
    HideShadow();

    // The jump lands 0.5 above sitPoint, Sit then moves down onto it, and Sitdown later moves back
    // up to the same raised point.
    PlayJumpMotionAsync(routineParam.sitPoint + Vector3.up * 0.5f, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
    yield return null;
		
    // 座る
    if (decoparts.IsTurned()) {
      character.Direction = Character.DIRECTION.Right;
    }
    else {
      character.Direction = Character.DIRECTION.Left;
    }
    yield return null;
    // 影を隠す
    HideShadow();
    this.PlayAnimeAndMoveAsync(CharaAnime.Sit, routineParam.sitPoint);
    yield return null;
		
    // Float Random.Range includes both ends; the time is counted down by frame time while
    // EatMiddle loops.
    float time = Random.Range(5.0f, 10.0f);
    PlayLoop(CharaAnime.EatMiddle);
    while (time > 0.0f) {
      time -= Time.deltaTime;
      yield return null;
    }

    PlayAnimeAndMoveAsync(CharaAnime.Sitdown, routineParam.sitPoint + Vector3.up * 0.5f);
    yield return null;

    // 影を表示
    RestoreShadow();
    PlayAnimeAsync(CharaAnime.Wait, false);
    yield return null;

    WaitForSecond(1.0f);
    yield return null;
    nyankoStatue.SetFlag(false);
    
    // 出口に戻る
    PlayJumpMotionAsync(routineParam.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
    yield return null;
  }
}
