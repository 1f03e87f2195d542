/*
 * Runs one cat through a two-party prize-exchange game at a deco part, pairing a customer with a
 * partner registered on the same part. DecopartsRoutine registers this state with Assign and walks
 * to the action point. It then waits in _Wait until GetPartner returns the other state, a timer
 * runs out or an abort is requested. Once a partner is found, _MainRoutine plays one of two sides:
 * the customer draws the result, and the other side cheers until the customer sets quit. The two
 * instances read each other's quit, win and abort fields, and Release and Finish undo the pairing
 * at the end.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_PrizeExchangePlace : CharacterState_DecopartsBase
{
  private PrizeExchangePlace m_Decoparts;
  private PrizeExchangePlace.RoutineParam m_Params;
  /// <summary>
  /// Set by _MainRoutine when an abort arrives mid-game; the partner reads it to pick an angry or
  /// heartbroken ending.
  /// </summary>
  private bool abort;
  /// <summary>
  /// Set by the customer after the lottery has played; the other side's loop in _MainRoutine stops
  /// when it sees it.
  /// </summary>
  private bool quit;
  /// <summary>
  /// Result of the customer's draw; a win on either side makes both end happy.
  /// </summary>
  private bool win;

  public CharacterState_Decoparts_PrizeExchangePlace(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_PrizeExchangePlace)
  {
  }

  public override void OnFinished()
  {
    base.OnFinished();
    // Both fields are filled only when DecopartsRoutine starts, so nothing is released if the
    // state ends earlier.
    if (!(this.m_Decoparts != null) || this.m_Params == null)
      return;
    this.m_Decoparts.ResetBallParam();
    this.m_Decoparts.Release((CharacterState_Decoparts_PrizeExchangePlace) this, this.m_Params);
    this.m_Decoparts.Finish(this.m_Params);
  }

  private CharacterState_Decoparts_PrizeExchangePlace _GetPartner()
  {
    return this.m_Decoparts.GetPartner(this.m_Params);
  }

  private IEnumerator _Wait()
  {
    CharacterState_Decoparts_PrizeExchangePlace decopartsPrizeExchangePlace = this;
    decopartsPrizeExchangePlace.animeManager.PlayLoop(CharaAnime.Wait, false);
    float actionTimer = 0.0f;
    float limit = decopartsPrizeExchangePlace.m_Decoparts.maxWaitTime;
    // actionTimer starts at 0, so the first frame already drops it below zero and triggers an
    // action at once.
    while (decopartsPrizeExchangePlace._GetPartner() == null && !decopartsPrizeExchangePlace.RequestingAbort() && limit > 0.0)
    {
      float deltaTime = Time.deltaTime;
      actionTimer -= deltaTime;
      limit -= deltaTime;
      if (actionTimer < 0.0)
      {
        // When no other cat is heading to this part, invite one free cat. Otherwise the remaining
        // wait shrinks by half the overshoot: actionTimer -0.02 takes a further 0.01 off limit.
        if (decopartsPrizeExchangePlace.decoparts.GetGotoDecopartsChara() == 0)
          decopartsPrizeExchangePlace.character.GotoFreeCatToDecoparts(decopartsPrizeExchangePlace.objManager, false, new int?(1));
        else
          limit += actionTimer * 0.5f;
        Character.DIRECTION beforeDirection = decopartsPrizeExchangePlace.character.Direction;
        decopartsPrizeExchangePlace.character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
        decopartsPrizeExchangePlace.character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
        actionTimer = decopartsPrizeExchangePlace.m_Decoparts.waitActionInterval;
        if (decopartsPrizeExchangePlace.character.Direction != beforeDirection)
          decopartsPrizeExchangePlace.animeManager.UpdateImage();
      }
      yield return (object) null;
    }
    // The loop may also end by timeout or abort, so the partner is checked again before showing
    // disappointment.
    if (decopartsPrizeExchangePlace._GetPartner() == null)
    {
      decopartsPrizeExchangePlace.PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
      yield return (object) null;
    }
  }

  /// <summary>
  /// Pulls the character in front of the part. With part z 10 and EdgeLength 2 the limit is 8, so z
  /// 8.5 becomes 7.9, while z 8 or less stays as it is.
  /// </summary>
  private void _RevisionZ()
  {
    Vector3 position = this.GetPosition();
    float frontLimitZ = this.decoparts.transform.localPosition.z - this.objManager.EdgeLength();
    if (position.z <= frontLimitZ)
      return;
    position.z = frontLimitZ - 0.1f;
    this.SetPosition(position);
  }

  protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
  {
    CharacterState_Decoparts_PrizeExchangePlace decopartsPrizeExchangePlace = this;
    decopartsPrizeExchangePlace.m_Params = (PrizeExchangePlace.RoutineParam) _param;
    decopartsPrizeExchangePlace.m_Decoparts = (PrizeExchangePlace) decopartsPrizeExchangePlace.decoparts;
    decopartsPrizeExchangePlace.playing = true;
    decopartsPrizeExchangePlace.m_Decoparts.Assign(decopartsPrizeExchangePlace, decopartsPrizeExchangePlace.m_Params);
    decopartsPrizeExchangePlace.SetLookDirection(decopartsPrizeExchangePlace.m_Decoparts.GetCenter());
    decopartsPrizeExchangePlace.KeepGotoNoNormalize(decopartsPrizeExchangePlace.m_Params.middlePoint);
    yield return (object) null;
    decopartsPrizeExchangePlace.KeepGotoNoNormalize(decopartsPrizeExchangePlace.m_Params.actionPoint);
    yield return (object) null;
    decopartsPrizeExchangePlace.RunAsyncAndBlockedResume(decopartsPrizeExchangePlace._Wait(), (TapReactionContext) null, (Action) null);
    yield return (object) null;
    if (!decopartsPrizeExchangePlace.RequestingAbort() && decopartsPrizeExchangePlace._GetPartner() != null)
    {
      decopartsPrizeExchangePlace.RunAsyncAndBlockedResume(decopartsPrizeExchangePlace._MainRoutine(decopartsPrizeExchangePlace.m_Params.type), (TapReactionContext) null, (Action) null);
      yield return (object) null;
    }
    // Release runs on every path, whether or not a game took place; OnFinished repeats it for
    // states that end early.
    decopartsPrizeExchangePlace.m_Decoparts.Release((CharacterState_Decoparts_PrizeExchangePlace) decopartsPrizeExchangePlace, decopartsPrizeExchangePlace.m_Params);
    decopartsPrizeExchangePlace.playing = false;
    decopartsPrizeExchangePlace.KeepGotoNoNormalize(decopartsPrizeExchangePlace.m_Params.middlePoint);
    yield return (object) null;
    decopartsPrizeExchangePlace.GotoRunningOrWalkNoNormalizeIfAbort(decopartsPrizeExchangePlace.m_Params.entryPoint);
    yield return (object) null;
  }

  private IEnumerator _MainRoutine(PrizeExchangePlace.ActionType type)
  {
    CharacterState_Decoparts_PrizeExchangePlace partner = (CharacterState_Decoparts_PrizeExchangePlace) null;
    if (type == PrizeExchangePlace.ActionType.Customer)
    {
      partner = this._GetPartner();
      this.animeManager.PlayLoop(CharaAnime.Wait, false);
      this.WaitForSecondWithRequestingAbort(2f);
      yield return (object) null;
      // win is set only when Random.value exceeds winningRate, so a winningRate of 0.7 gives a win
      // about 30% of the time.
      if (UnityEngine.Random.value > this.m_Decoparts.winningRate)
        this.win = true;
      else
        this.win = false;
      this.m_Decoparts.SetBallColor(this.win);
      this.SetLookDirection(this.m_Decoparts.GetCenter());
      this.m_Decoparts.PlayLotteryAnimation();
      this.m_Decoparts.PlayBallAnimation();
      this.PlayAnimeAsync(CharaAnime.Lottery, false);
      yield return (object) null;
      if (this.RequestingAbort())
        this.abort = true;
      // Set even after an abort, so the waiting partner leaves its loop.
      this.quit = true;
    }
    else
    {
      float actionTimer = 0.0f;
      // Faces Left when the entry point lies to the right of the action point, and Right
      // otherwise.
      this.character.Direction = this.m_Params.entryPoint.x > this.m_Params.actionPoint.x ? Character.DIRECTION.Left : Character.DIRECTION.Right;
      partner = this._GetPartner();
      while (partner != null && !partner.quit)
      {
        if (this.RequestingAbort())
        {
          this.abort = true;
          break;
        }
        float deltaTime = Time.deltaTime;
        actionTimer -= deltaTime;
        if (actionTimer < 0.0)
        {
          this.animeManager.Play(CharaAnime.GladMute2, 3, (Action) null, false);
          yield return (object) null;
          actionTimer = this.m_Decoparts.waitActionInterval;
        }
        yield return (object) null;
        partner = this._GetPartner();
      }
    }
    // An abort on either side, or a vanished partner, gives the angry or heartbroken reaction.
    // Otherwise a win by either party gives GladMute, and a loss ends with the customer's angry or
    // heartbroken reaction or the other side's Heartbroken.
    if (this.RequestingAbort() || partner == null || partner.abort)
    {
      this.PlayAngryOrHeartBrokenAnimeAsync();
      yield return (object) null;
    }
    else if (this.win || partner.win)
    {
      this.PlayAnimeAsync(CharaAnime.GladMute, 3, false);
      yield return (object) null;
    }
    else
    {
      if (type == PrizeExchangePlace.ActionType.Customer)
        this.PlayAngryOrHeartBrokenAnimeAsync();
      else
        this.PlayAnimeAsync(CharaAnime.Heartbroken, 5, false);
      yield return (object) null;
    }
  }
}
