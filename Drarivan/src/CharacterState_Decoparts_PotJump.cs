/*
 * Drives a cat through one visit to a pot-jump deco part: it runs to the entry point, hops up onto
 * the seat, sits for a random while, then hops back down. DecopartsRoutine stores the routine
 * parameters, and OnFinished later passes them to the part's Finish together with the character.
 * The shadow is hidden while the cat is up on the part, so OnFinished and OnDecopartsMoving both
 * restore it, however the visit ends.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class CharacterState_Decoparts_PotJump : CharacterState_DecopartsBase
{
  private PotJump nyankoStatue;
  private PotJump.RoutineParam routineParam;

  public CharacterState_Decoparts_PotJump(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_PotJump)
  {
  }

  public override void OnFinished()
  {
    // Restore the shadow first, because the visit may end while the cat is still on the part with
    // its shadow hidden.
    this.RestoreShadow();
    // routineParam is set only once DecopartsRoutine has begun, so a state that ends before then
    // skips Finish.
    if (this.decoparts != null && this.routineParam != null)
      ((PotJump) this.decoparts).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
    base.OnFinished();
  }

  protected override IEnumerator OnDecopartsMoving()
  {
    this.RestoreShadow();
    if (this.decoparts != null)
    {
      // Reset the part's scale and rotation to identity before the base moving logic runs.
      this.decoparts.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
      this.decoparts.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
    }
    this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), (TapReactionContext) null, (Action) null);
    yield return (object) null;
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    this.routineParam = (PotJump.RoutineParam) param_;
    this.nyankoStatue = this.decoparts.GetComponent<PotJump>();
    this.GotoRunningLinerNoNormalize(this.routineParam.entryPoint, false, 1f, false);
    yield return (object) null;
    if (this.decoparts.IsTurned())
      this.character.Direction = Character.DIRECTION.Back;
    else
      this.character.Direction = Character.DIRECTION.BackRight;
    yield return (object) null;
    this.PlayAnimeAsync(CharaAnime.Wait, false);
    yield return (object) null;
    this.HideShadow();
    // The target is half a unit above the seat, so the later Sit move lowers the cat by 0.5 onto
    // sitPoint.
    this.PlayJumpMotionAsync(this.routineParam.sitPoint + Vector3.up * 0.5f, CharacterStateBase.DEFAULT_JUMP_SPEED, CharacterStateBase.DEFAULT_JUMP_HEIGHT, (Action) null);
    yield return (object) null;
    if (this.decoparts.IsTurned())
      this.character.Direction = Character.DIRECTION.Right;
    else
      this.character.Direction = Character.DIRECTION.Left;
    yield return (object) null;
    this.HideShadow();
    this.PlayAnimeAndMoveAsync(CharaAnime.Sit, this.routineParam.sitPoint, -1f);
    yield return (object) null;
    // Random.Range with floats gives a sit time of 5 to 10 seconds. The loop counts it down frame
    // by frame, and abort requests do not cut it short.
    float remainTime = UnityEngine.Random.Range(5f, 10f);
    this.PlayLoop(CharaAnime.Sit);
    while (remainTime > 0.0)
    {
      remainTime -= Time.deltaTime;
      yield return (object) null;
    }
    this.PlayLoop(CharaAnime.Situp);
    // Rise back to the same point the jump landed on, half a unit above the seat, and jump to
    // entryPoint from there.
    this.PlayAnimeAndMoveAsync(CharaAnime.Situp, this.routineParam.sitPoint + Vector3.up * 0.5f, -1f);
    yield return (object) null;
    this.RestoreShadow();
    this.PlayLoop(CharaAnime.Wait);
    this.WaitForSecond(1f);
    yield return (object) null;
    this.PlayJumpMotionAsync(this.routineParam.entryPoint, CharacterStateBase.DEFAULT_JUMP_SPEED, CharacterStateBase.DEFAULT_JUMP_HEIGHT, (Action) null);
    yield return (object) null;
  }
}
