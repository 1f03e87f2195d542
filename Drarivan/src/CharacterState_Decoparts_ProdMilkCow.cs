/*
 * Seats a cat on a milk-cow deco part for a random time while the part plays its sprite animation.
 * Every route point is an offset added to the part's local position. The cat jumps to the middle
 * point, sits down onto the action point, rises back and jumps to the exit. The shadow is off for
 * the whole visit, so OnFinished and OnDecopartsMoving both switch it back on, stop the sprite
 * animation and call Finish with useMask.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ProdMilkCow : CharacterState_DecopartsBase
{
  private ProdMilkCow spring;
  private ProdMilkCow.RoutineParam routineParam;

  public CharacterState_Decoparts_ProdMilkCow(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_ProdMilkCow)
  {
  }

  public override void OnFinished()
  {
    this.animeManager.SetActiveShadow(true);
    this.RestoreShadow();
    if (this.decoparts != null)
    {
      ((ProdMilkCow) this.decoparts).StopSpriteAnimation();
      if (this.routineParam != null)
        ((ProdMilkCow) this.decoparts).Finish(this.routineParam.useMask);
    }
    base.OnFinished();
  }

  protected override IEnumerator OnDecopartsMoving()
  {
    this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), (TapReactionContext) null, (Action) null);
    this.playing = false;
    this.animeManager.SetActiveShadow(true);
    this.RestoreShadow();
    if (this.decoparts != null)
    {
      ((ProdMilkCow) this.decoparts).StopSpriteAnimation();
      ((ProdMilkCow) this.decoparts).Finish(this.routineParam.useMask);
    }
    // Having no yield, this is an ordinary method: its body runs as soon as it is called, and the
    // caller receives a new enumerator from the base routine.
    return base.OnDecopartsMoving();
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    this.routineParam = (ProdMilkCow.RoutineParam) param_;
    this.spring = (ProdMilkCow) this.decoparts;
    // Example: a part at (4,0,2) and an entryPoint of (1,0,0) give an entryPosition of (5,0,2).
    Vector3 basePosition = this.decoparts.transform.localPosition;
    Vector3 entryPosition = basePosition + this.routineParam.entryPoint;
    Vector3 middlePosition = basePosition + this.routineParam.middlePoint;
    Vector3 actionPosition = basePosition + this.routineParam.actionPoint;
    Vector3 exitPosition = basePosition + this.routineParam.exitPoint;
    this.playing = true;
    this.animeManager.SetActiveShadow(false);
    if (this.decoparts.IsTurned())
      this.character.Direction = Character.DIRECTION.Right;
    else
      this.character.Direction = Character.DIRECTION.Left;
    this.PlayJumpMotionAsync(middlePosition, CharacterStateBase.DEFAULT_JUMP_SPEED, CharacterStateBase.DEFAULT_JUMP_HEIGHT, (Action) null);
    yield return (object) null;
    // Face along the line from the entry point to the action point.
    if (entryPosition.x < actionPosition.x)
      this.character.Direction = Character.DIRECTION.Right;
    else
      this.character.Direction = Character.DIRECTION.Left;
    this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown, actionPosition, -1f);
    yield return (object) null;
    this.spring.PlaySpriteAnimation();
    this.animeManager.PlayLoop(CharaAnime.Sit, false);
    // Random sit time between minActionTime and maxActionTime, cut short on abort.
    this.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(this.routineParam.minActionTime, this.routineParam.maxActionTime));
    yield return (object) null;
    this.PlayAnimeAndMoveAsync(CharaAnime.Situp, middlePosition, -1f);
    yield return (object) null;
    this.spring.StopSpriteAnimation();
    if (this.decoparts.IsTurned())
      this.character.Direction = Character.DIRECTION.Back;
    else
      this.character.Direction = Character.DIRECTION.BackRight;
    this.PlayJumpMotionAsync(exitPosition, CharacterStateBase.DEFAULT_JUMP_SPEED, CharacterStateBase.DEFAULT_JUMP_HEIGHT, (Action) null);
    yield return (object) null;
    this.playing = false;
    yield return (object) null;
  }
}
