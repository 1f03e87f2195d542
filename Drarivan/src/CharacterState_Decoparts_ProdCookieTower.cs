/*
 * Runs a cat's visit to a cookie tower deco part, with the behaviour chosen by the slot index in
 * the routine parameters. The cat runs to movePoint. Index 0 or 1 then sits and swings its legs on
 * a ledge in ActionSit, while any larger index cheers and runs the subPoint path a few times in
 * ActionRunninng. Afterwards the cat walks to a point with the entry point's x and y but
 * movePoint's z. OnFinished and OnDecopartsMoving both call Finish with the same index.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ProdCookieTower : CharacterState_DecopartsBase
{
  private ProdCookieTower m_deco;
  private ProdCookieTower.RoutineParam m_param;
  private Vector3 defaultPosition = Vector3.zero;

  public CharacterState_Decoparts_ProdCookieTower(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_ProdCookieTower)
  {
  }

  protected override IEnumerator OnDecopartsMoving()
  {
    this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), (TapReactionContext) null, (Action) null);
    this.playing = false;
    if (this.m_deco != null)
      this.m_deco.Finish(this.m_param.index);
    yield return (object) null;
  }

  public override void OnFinished()
  {
    base.OnFinished();
    if (!(this.m_deco != null))
      return;
    this.m_deco.Finish(this.m_param.index);
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    this.m_param = (ProdCookieTower.RoutineParam) param_;
    this.m_deco = this.decoparts.GetComponent<ProdCookieTower>();
    // Computed before moving, so the exit point keeps the depth of movePoint.
    Vector3 end_pos = new Vector3(this.m_param.entryPoint.x, this.m_param.entryPoint.y, this.m_param.movePoint.z);
    this.GotoRunningLinerNoNormalize(this.m_param.movePoint, false, 1f, false);
    yield return (object) null;
    // Slots 0 and 1 are sitting places; every other index takes the running action.
    if (this.m_param.index <= 1)
      this.RunAsyncAndBlockedResume(this.ActionSit(), (TapReactionContext) null, (Action) null);
    else
      this.RunAsyncAndBlockedResume(this.ActionRunninng(), (TapReactionContext) null, (Action) null);
    yield return (object) null;
    this.GotoWalkLinerNoNormalize(end_pos, (TapReactionContext) null, 1f);
    yield return (object) null;
  }

  private IEnumerator ActionSit()
  {
    CharacterState_Decoparts_ProdCookieTower decopartsProdCookieTower = this;
    // Slots 0 and 1 get mirrored facings, and IsTurned swaps each pair, so the pose follows the
    // part's orientation.
    if (decopartsProdCookieTower.m_deco.IsTurned())
      decopartsProdCookieTower.character.Direction = decopartsProdCookieTower.m_param.index != 0 ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
    else
      decopartsProdCookieTower.character.Direction = decopartsProdCookieTower.m_param.index != 0 ? Character.DIRECTION.Back : Character.DIRECTION.BackRight;
    decopartsProdCookieTower.PlayJumpMotionAsync(decopartsProdCookieTower.m_param.subPoint[0], CharacterStateBase.DEFAULT_JUMP_SPEED, CharacterStateBase.DEFAULT_JUMP_HEIGHT, (Action) null);
    yield return (object) null;
    if (decopartsProdCookieTower.m_deco.IsTurned())
      decopartsProdCookieTower.character.Direction = decopartsProdCookieTower.m_param.index != 0 ? Character.DIRECTION.Left : Character.DIRECTION.Right;
    else
      decopartsProdCookieTower.character.Direction = decopartsProdCookieTower.m_param.index != 0 ? Character.DIRECTION.Right : Character.DIRECTION.Left;
    // Sitdown lowers the cat by 0.33, it is raised back for the leg swing and lowered again before
    // Situp, and Situp lifts it. From y 1.0 the path is 0.67, 1.0, 0.67, 1.0, ending where it sat
    // down.
    Vector3 sitOffset = new Vector3(0.0f, 0.33f, 0.0f);
    decopartsProdCookieTower.PlayAnimeAndMoveAsync(CharaAnime.Sitdown, decopartsProdCookieTower.GetPosition() - sitOffset, -1f);
    yield return (object) null;
    if (decopartsProdCookieTower.m_deco.IsTurned())
      decopartsProdCookieTower.character.Direction = decopartsProdCookieTower.m_param.index != 0 ? Character.DIRECTION.Right : Character.DIRECTION.Left;
    else
      decopartsProdCookieTower.character.Direction = decopartsProdCookieTower.m_param.index != 0 ? Character.DIRECTION.Left : Character.DIRECTION.Right;
    decopartsProdCookieTower.SetPosition(decopartsProdCookieTower.GetPosition() + sitOffset);
    decopartsProdCookieTower.PlayLoop(CharaAnime.LegSwing);
    yield return (object) null;
    // Sits for a random 10 to 25 seconds, unless an abort request ends the wait sooner.
    decopartsProdCookieTower.WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(10f, 25f));
    yield return (object) null;
    decopartsProdCookieTower.SetPosition(decopartsProdCookieTower.GetPosition() - sitOffset);
    if (decopartsProdCookieTower.m_deco.IsTurned())
      decopartsProdCookieTower.character.Direction = decopartsProdCookieTower.m_param.index != 0 ? Character.DIRECTION.Left : Character.DIRECTION.Right;
    else
      decopartsProdCookieTower.character.Direction = decopartsProdCookieTower.m_param.index != 0 ? Character.DIRECTION.Right : Character.DIRECTION.Left;
    decopartsProdCookieTower.PlayAnimeAndMoveAsync(CharaAnime.Situp, decopartsProdCookieTower.GetPosition() + sitOffset, -1f);
    yield return (object) null;
    decopartsProdCookieTower.PlayJumpMotionAsync(decopartsProdCookieTower.m_param.movePoint, CharacterStateBase.DEFAULT_JUMP_SPEED, CharacterStateBase.DEFAULT_JUMP_HEIGHT, (Action) null);
    yield return (object) null;
  }

  private IEnumerator ActionRunninng()
  {
    CharacterState_Decoparts_ProdCookieTower decopartsProdCookieTower = this;
    if (decopartsProdCookieTower.m_deco.IsTurned())
      decopartsProdCookieTower.character.Direction = decopartsProdCookieTower.m_param.index != 2 ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
    else
      decopartsProdCookieTower.character.Direction = decopartsProdCookieTower.m_param.index != 2 ? Character.DIRECTION.Back : Character.DIRECTION.BackRight;
    decopartsProdCookieTower.PlayAnimeAsync(CharaAnime.GladMute2, 3, false);
    yield return (object) null;
    // Integer Random.Range excludes the upper bound, so the path is run 3, 4 or 5 times.
    int cnt = UnityEngine.Random.Range(3, 6);
    for (int i = 0; i < cnt; ++i)
    {
      // The whole subPoint array is passed here as a path, whereas ActionSit uses only its first
      // point.
      decopartsProdCookieTower.GotoRunningLinerNoNormalize(decopartsProdCookieTower.m_param.subPoint, true, 1f, false);
      yield return (object) null;
    }
  }
}
