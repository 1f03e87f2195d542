/*
 * Takes a character through a ride decoration. It first asks the decoration for a slot with
 * Assign; if no slot is given, the character plays an angry or heartbroken reaction and quits. The
 * first rider to find the decoration not dancing jumps across the threshold points to the action
 * point and dances until abort or GetOff. It then jumps back along those points in reverse and on
 * to the nearest exit point. Every other rider walks on, follows the seat that the ride reports
 * each frame, then gets off or jumps down on abort. OnFinished releases the slot, leaves the ride,
 * clears its own dance claim, and restores scale and shadow.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_NyankoRide : CharacterState_DecopartsBase
{
  /// <summary>
  /// Slot returned by Assign; it stays null when no slot was given, and OnFinished then skips both
  /// Release and Leave.
  /// </summary>
  private NyankoRide.RoutineParam param;
  private NyankoRide NyankoRide;
  private Ride ride;

  /// <summary>
  /// True only for the character that claimed the decoration's shared Dancing flag, so OnFinished
  /// clears the flag only for its owner.
  /// </summary>
  public bool Dancing { get; private set; }
  /// <summary>
  /// Reset to false at the start, and set true once the dancer reaches the action point or a rider
  /// lands on its seat.
  /// </summary>
  public bool DoesGetOn { get; private set; }

  public CharacterState_Decoparts_NyankoRide(Character chara, CharacterAnimeManager anime, object param, bool resume
    ) : base(chara, anime, CharacterState.Decoparts_NyankoRide) {}

  public override void OnFinished()
  {
    base.OnFinished();
    playing = false;
    // _GetOn shrinks the character by charaScaleInride, so the scale is put back here whatever
    // point the routine stopped at.
    _ResetCharaSize();
    if(param != null) {
      if(NyankoRide != null) {
        NyankoRide.Release(param);
        if(Dancing) {
          NyankoRide.Dancing = false;
        }
      }
      if(ride != null) {
        ride.Leave(param);
      }
    }
    RestoreShadow();
  }

  void _ResetCharaSize()
  {
    character.transform.localScale = Vector3.one;
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    DoesGetOn = false;
    NyankoRide = (NyankoRide)decoparts;
    param = NyankoRide.Assign(this);
    if(param == null) {
      PlayAngryOrHeartBrokenAnimeAsync();
      // One frame lets the reaction start before the state is quit.
      yield return null;
      QuitCurrentState();
      yield break;
    }
    ride = param.ride;

    playing = true;
    // Only the first rider to find the ride not dancing becomes the dancer; the shared flag keeps
    // it to one dancer until OnFinished clears it.
    if(!NyankoRide.Dancing) {
      NyankoRide.Dancing = true;
      Dancing = true;
    }
    if(Dancing) {
      for(int i = 0; i < param.thresholdPoints.Length; ++i) {
        SetLookDirection(param.thresholdPoints[i]);
        PlayJumpMotionAsync(param.thresholdPoints[i], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
      }
      SetLookDirection(param.actionPoint);
      PlayJumpMotionAsync(param.actionPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
      yield return null;
      DoesGetOn = true;
      RunAsyncAndBlockedResume(_Dance());
      yield return null;

      // Copy into a new list so that Reverse leaves param.thresholdPoints untouched; points A,B,C
      // are walked back as C,B,A.
      System.Collections.Generic.List<Vector3> path
        = new System.Collections.Generic.List<Vector3>(param.thresholdPoints);
      path.Reverse();
      for(int i = 0; i < path.Count; ++i) {
        SetLookDirection(path[i]);
        PlayJumpMotionAsync(path[i], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
      }
      Vector3 exitPoint = _GetExitPoint();
      SetLookDirection(exitPoint);
      PlayJumpMotionAsync(exitPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
      yield return null;
    }
    else {
      RunAsyncAndBlockedResume(_GetOn());
      yield return null;
      RunAsyncAndBlockedResume(_Sit());
      yield return null;
      // On abort while seated, the slot is released and the scale reset before jumping from the
      // seat position down to the nearest exit point; both lookups are passed as methods rather
      // than as values.
      if(RequestingAbort()) {
        NyankoRide.Release(param);
        _ResetCharaSize();
        PlayJumpMotionToGroundAsync(
          _GetExitPoint,
          _GetPositionOnride,
          new Vector3(0,0.5f,0),
          DEFAULT_JUMP_SPEED,
          DEFAULT_JUMP_HEIGHT);
        yield return null;
      }
      else {
        RunAsyncAndBlockedResume(_GetOff());
        yield return null;
        NyankoRide.Release(param);
      }
    }
  }

  /// <summary>
  /// Set from outside by GetOff; the _Sit and _Dance loops test it at the start of each pass and
  /// stop.
  /// </summary>
  bool getoff = false;
  public void GetOff()
  {
    getoff = true;
  }

  IEnumerator _GetOn()
  {
    MovePathAsync(NyankoRide.GetGetOnPath(param), 0.7f);
    yield return null;
    ride.Enter(param);
    character.transform.localScale = Vector3.one * NyankoRide.charaScaleInride;
    Ride.CharaInfo info = ride.GetCharaInfo(param);
    SetLookDirection(info.position);
    Vector3 p = info.position;
    // Seat point pulled 0.2 toward the ride centre and raised 0.3. For example, a seat at (1,0,0)
    // with the centre at the origin gives (0.8,0.3,0).
    p = _RevisionTorideCenter(p) + new Vector3(0, 0.3f, 0);
    PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, 1.5f);
    yield return null;
    DoesGetOn = true;
  }

  /// <summary>
  /// Moves p 0.2 units along the direction to the ride centre; a point exactly at the centre has a
  /// zero direction and is returned unchanged.
  /// </summary>
  Vector3 _RevisionTorideCenter(Vector3 p)
  {
    Vector3 d = ride.GetrideCenter() - p;
    p += (d.normalized * 0.2f);
    return p;
  }

  IEnumerator _Tumble()
  {
    animeManager.Play(CharaAnime.Tumble1);
    WaitForSecond(UnityEngine.Random.Range(1.0f, 2.0f));
    yield return null;
    PlayAnimeAsync(CharaAnime.Tumble2, /*loop=*/false);
    yield return null;
  }

  IEnumerator _GetOff()
  {
    MovePath path = NyankoRide.GetGetOffPath(param);
    // A random 0–1 second pause, so that riders leaving together do not all jump at once.
    WaitForSecond(Random.Range(0.0f, 1.0f));
    yield return null;

    SetLookDirection(path.points[0].position);
    _ResetCharaSize();
    // The jump starts from the same centre-pulled, raised point that _GetOn landed on, now at
    // normal scale.
    Vector3 p = _RevisionTorideCenter(GetPosition()) + new Vector3(0, 0.3f, 0);
    SetPosition(p);
    PlayJumpMotionAsync(path.points[0].position, DEFAULT_JUMP_SPEED, 1.5f);
    yield return null;

    ride.Leave(param);
    // A ride spinning at 120 or more in either direction counts as fast.
    bool tumble = (Mathf.Abs(ride.velocity) >= 120.0f);
    // A fast ride gets two chances to tumble, Percent(70) and then Percent(20); a slow ride gets
    // only the Percent(20) check.
    if((tumble && Util.Percent(70)) || (Util.Percent(20))) {
      RunAsyncAndBlockedResume(_Tumble());
      yield return null;
    }

    if(!RequestingAbort()) {
      PlayAnimeAsync(CharaAnime.GladMute, /*times=*/UnityEngine.Random.Range(3, 5), /*loop=*/false);
      yield return null;
    }

    // On the fast-ride walk-off, each path point is approached in steps of at most one unit per
    // frame. From 3 units away, dx times 1/3 gives a one-unit step, and from 0.5 away the full dx
    // is taken. The walk stops within 0.01 of the point, and every step may trigger a tumble.
    if(tumble && !Util.Percent(10)) {
      foreach(MovePath.Point point in path.points) {
        Vector3 target = point.position;
        while(true) {
          Vector3 pos = GetPosition();
          Vector3 dx = target - pos;
          float n = dx.magnitude;
          if(n < 0.01f) break;
          GotoRunningLinerNoNormalize(pos + dx * Mathf.Min(1, 1.0f / n), false);
          yield return null;
          if(Util.Percent(30)) {
            RunAsyncAndBlockedResume(_Tumble());
            yield return null;
          }
        }
      }
    }
    else {
      MovePathAsync(path, 0.7f);
      yield return null;
    }
  }

  IEnumerator _Sit()
  {
    // Read once; a change to HandshakeEnable while seated is not seen.
    bool handshake = ride.HandshakeEnable;
    bool judgedChangeAnime = false;
    while(!RequestingAbort() && !getoff) {
      Ride.CharaInfo info = ride.GetCharaInfo(param);

      Vector3 p = info.position;
      CharaAnime anime = info.anime;
      CharaAnime a = animeManager.CurrentAnime;
      // While the seat pose is SitSide_WithoutTail and the decoration works, handShakePersent2 is
      // rolled once per such stretch. A success switches the pose to the shake-hand anime, which
      // then holds because it becomes the current anime. Leaving the pose clears
      // judgedChangeAnime, so the next stretch rolls again.
      if(handshake && anime == CharaAnime.SitSide_WithoutTail && decoparts.Working) {
        if(!judgedChangeAnime) {
          if(Random.Range(0, 100) < NyankoRide.handShakePersent2) {
            a = CharaAnime.SitSide_ShakeHandWithoutTail;
          }
          judgedChangeAnime = true;
        }
        if(a == CharaAnime.SitSide_ShakeHandWithoutTail) {
          anime = CharaAnime.SitSide_ShakeHandWithoutTail;
        }
      }
      else {
        judgedChangeAnime = false;
      }
      // Pose, position and facing are reapplied every frame so the character follows the moving
      // seat.
      PlayLoop(anime);
      SetPosition(p);
      character.SetLeftOrRight(info.turn);
      character.SetFrontOrBack(info.front);
      animeManager.UpdateImage();
      yield return null;
    }
  }

  IEnumerator _Dance()
  {
    // Always facing forward
    character.SetFront();

    while(!RequestingAbort() && !getoff) {
      // Random.value above 0.4 gives roughly a 60% chance per pass that the dancer spins twice.
      bool turn = (UnityEngine.Random.value > 0.4f);
      if (turn && Dancing && decoparts.Working) {
        for(int i = 0, turnCount = 2; i < turnCount; ++i) {
          PlayLoopOnlyOnce(CharaAnime.Turn);
          yield return null;
        }
      }
      PlayAnimeAsync(CharaAnime.GladMute2, /*times=*/2, /*loop=*/false);
      yield return null;

      for(int i = 0, singCount = 4; i < singCount; ++i) {
        PlayLoopOnlyOnce(CharaAnime.Sing);
        yield return null;
      }
      yield return null;
    }
  }

  Vector3 _GetExitPoint()
  {
    // Converts the character's position into decoration space, lets Util.GetNearPoint pick from
    // exitPoints, and converts the result back.
    return TransformPoint(Util.GetNearPoint(InverseTransformPoint(GetPosition()), NyankoRide.exitPoints));
  }

  Vector3 _GetPositionOnride()
  {
    return ride.GetCharaInfo(param).position;
  }
}
