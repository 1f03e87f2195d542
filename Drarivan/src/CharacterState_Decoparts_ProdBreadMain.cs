/*
 * Runs a cat's ride on a bread balloon deco part, possibly with a partner cat waiting on the same
 * part. DecopartsRoutine refuses the ride if the balloon animation is already playing. Otherwise
 * it walks to the jump point, registers with Assign and waits in _Wait for a partner until a
 * timeout or abort. The cat then jumps aboard and the balloon animation starts. Each frame, the
 * cat's height and the part's sprite offset follow the balloon objects until the animation stops.
 * Release and Finish undo the registration from OnFinished or OnDecopartsMoving, and LidSetDefault
 * resets the part when the ride ends.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ProdBreadMain : CharacterState_DecopartsBase
{
  private ProdBreadMain bal;
  private ProdBreadMain.RoutineParam param;
  private Vector3 defaultPosition = Vector3.zero;

  public CharacterState_Decoparts_ProdBreadMain(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_ProdBreadMain)
  {
  }

  public override void OnFinished()
  {
    base.OnFinished();
    // bal and param are set only when DecopartsRoutine begins, so an earlier end skips Release and
    // Finish.
    if (!(this.bal != null) || this.param == null)
      return;
    this.bal.Release((CharacterState_Decoparts_ProdBreadMain) this, this.param);
    this.bal.Finish(this.param);
  }

  private CharacterState_Decoparts_ProdBreadMain _GetPartner()
  {
    return this.bal.GetPartner(this.param);
  }

  private IEnumerator _Wait()
  {
    CharacterState_Decoparts_ProdBreadMain decopartsProdBreadMain = this;
    decopartsProdBreadMain.animeManager.PlayLoop(CharaAnime.Wait, false);
    float actionTimer = 0.0f;
    float limit = decopartsProdBreadMain.bal.maxWaitTime;
    // The wait stops on a partner, on an abort or when maxWaitTime runs out. actionTimer starts at
    // 0, so the first action fires at once.
    while (decopartsProdBreadMain._GetPartner() == null && !decopartsProdBreadMain.RequestingAbort() && limit > 0.0)
    {
      float deltaTime = Time.deltaTime;
      actionTimer -= deltaTime;
      limit -= deltaTime;
      if (actionTimer < 0.0)
      {
        if (actionTimer < 0.0)
        {
          if (decopartsProdBreadMain.decoparts.GetGotoDecopartsChara() == 0)
            decopartsProdBreadMain.character.GotoFreeCatToDecoparts(decopartsProdBreadMain.objManager, false, new int?(1));
          else
            limit += actionTimer * 0.5f;
          Character.DIRECTION beforeDirection = decopartsProdBreadMain.character.Direction;
          decopartsProdBreadMain.character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
          decopartsProdBreadMain.character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
          actionTimer = decopartsProdBreadMain.bal.waitActionInterval;
          if (decopartsProdBreadMain.character.Direction != beforeDirection)
            decopartsProdBreadMain.animeManager.UpdateImage();
        }
      }
      yield return (object) null;
    }
    if (decopartsProdBreadMain._GetPartner() == null)
    {
      decopartsProdBreadMain.PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
      yield return (object) null;
    }
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    CharacterState_Decoparts_ProdBreadMain decopartsProdBreadMain = this;
    decopartsProdBreadMain.param = (ProdBreadMain.RoutineParam) param_;
    decopartsProdBreadMain.bal = (ProdBreadMain) decopartsProdBreadMain.decoparts;
    decopartsProdBreadMain.playing = true;
    decopartsProdBreadMain.defaultPosition = decopartsProdBreadMain.GetPosition();
    Animation balloonAnimation = decopartsProdBreadMain.param.balloonAnimation;
    Transform balloonObjects = decopartsProdBreadMain.param.balloonObjects;
    // While the balloon animation is already running, or on abort, this cat only shows Heartbroken
    // and walks back.
    if (!balloonAnimation.IsPlaying("BreadBalloonAnimation") && !decopartsProdBreadMain.RequestingAbort())
    {
      decopartsProdBreadMain.KeepGotoNoNormalize(decopartsProdBreadMain.param.jumpPoint);
      yield return (object) null;
      decopartsProdBreadMain.bal.Assign((CharacterState_Decoparts_ProdBreadMain) decopartsProdBreadMain, decopartsProdBreadMain.param);
      decopartsProdBreadMain.RunAsyncAndBlockedResume(decopartsProdBreadMain._Wait(), (TapReactionContext) null, (Action) null);
      yield return (object) null;
      // Only an abort stops the ride here. If _Wait timed out without a partner, the cat still
      // rides after its Heartbroken reaction.
      if (!decopartsProdBreadMain.RequestingAbort())
      {
        decopartsProdBreadMain.character.SetFront();
        decopartsProdBreadMain.SetLookDirection(decopartsProdBreadMain.decoparts.GetCenter());
        decopartsProdBreadMain.PlayJumpMotionAsync(decopartsProdBreadMain.param.ridePoint, CharacterStateBase.DEFAULT_JUMP_SPEED, CharacterStateBase.DEFAULT_JUMP_HEIGHT, (Action) null);
        yield return (object) null;
        // Snap to ridePoint after the jump, so the height clamp below starts from the exact seat.
        decopartsProdBreadMain.SetPosition(decopartsProdBreadMain.param.ridePoint);
        decopartsProdBreadMain.PlayLoop(CharaAnime.Wait);
        balloonAnimation.Play("BreadBalloonAnimation");
        Vector3 charadefaultPosition = decopartsProdBreadMain.GetPosition();
        float actionTimer = 0.0f;
        float gladTimer = 10f;
        // Range(0, 100) yields 0 to 99, and only 71 to 99 pass, so there is a 29% chance of one
        // GladMute after 10 seconds aboard.
        bool gladFlag = UnityEngine.Random.Range(0, 100) > 70;
        exSprite balSprite = decopartsProdBreadMain.bal.GetComponent<exSprite>();
        while (balloonAnimation.IsPlaying("BreadBalloonAnimation"))
        {
          // Height follows the balloon, clamped between the seat and 3 above the balloon. Seat y
          // 2, balloon y 5 and charaOffset -1 give clamp(4, 2, 8) = 4; x and z stay at the seat.
          Vector3 v = new Vector3(charadefaultPosition.x, Mathf.Clamp(balloonObjects.position.y + decopartsProdBreadMain.param.charaOffset, charadefaultPosition.y, balloonObjects.position.y + 3f), charadefaultPosition.z);
          if (balSprite != null)
            balSprite.offset = new Vector2(0.0f, balloonObjects.localPosition.y + 1f);
          decopartsProdBreadMain.SetPosition(v);
          float deltaTime = Time.deltaTime;
          actionTimer -= deltaTime;
          gladTimer -= deltaTime;
          if (actionTimer < 0.0)
          {
            Character.DIRECTION beforeDirection = decopartsProdBreadMain.character.Direction;
            decopartsProdBreadMain.character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
            decopartsProdBreadMain.character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
            // One second longer than the waiting interval, so direction changes come less often
            // while riding.
            actionTimer = decopartsProdBreadMain.bal.waitActionInterval + 1f;
            if (decopartsProdBreadMain.character.Direction != beforeDirection)
              decopartsProdBreadMain.animeManager.UpdateImage();
          }
          if (gladFlag && gladTimer < 0.0)
          {
            decopartsProdBreadMain.PlayAnimeAsync(CharaAnime.GladMute, 5, false);
            gladFlag = false;
            yield return (object) null;
            decopartsProdBreadMain.PlayLoop(CharaAnime.Wait);
          }
          yield return (object) null;
        }
        decopartsProdBreadMain.SetLookDirection(decopartsProdBreadMain.param.jumpPoint);
        decopartsProdBreadMain.character.SetBack();
        decopartsProdBreadMain.PlayJumpMotionAsync(decopartsProdBreadMain.param.jumpPoint, CharacterStateBase.DEFAULT_JUMP_SPEED, CharacterStateBase.DEFAULT_JUMP_HEIGHT, (Action) null);
        yield return (object) null;
      }
      // Both the ride path and the no-ride path clear playing and reset the lid before walking
      // back to the entry point.
      decopartsProdBreadMain.playing = false;
      if (decopartsProdBreadMain.bal != null)
        decopartsProdBreadMain.bal.LidSetDefault();
      decopartsProdBreadMain.GotoWalkLinerNoNormalize(decopartsProdBreadMain.param.entryPoint, (TapReactionContext) null, 1f);
      yield return (object) null;
    }
    else
    {
      decopartsProdBreadMain.playing = false;
      decopartsProdBreadMain.PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
      yield return (object) null;
      decopartsProdBreadMain.GotoWalkLinerNoNormalize(decopartsProdBreadMain.param.entryPoint, (TapReactionContext) null, 1f);
      yield return (object) null;
    }
  }

  protected override IEnumerator OnDecopartsMoving()
  {
    // Starts the base moving routine first, then releases the pairing, finishes the part and
    // resets the lid.
    this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), (TapReactionContext) null, (Action) null);
    this.playing = false;
    if (this.bal != null)
    {
      this.bal.Release((CharacterState_Decoparts_ProdBreadMain) this, this.param);
      this.bal.Finish(this.param);
      this.bal.LidSetDefault();
    }
    yield return (object) null;
  }
}
