/*
 * Runs one of two routines on an OkinawaHouse, chosen by actionType. For SIT, the character goes
 * to the entry and middle points, slides into the seat over actionTime, waits a random time,
 * slides back over actionStartTiming and jumps to the entry. For IN_HOUSE, it walks to the door,
 * opens it, steps onto the first floor point and closes it. It then roams floor points for
 * minPlayTime before _ActionOutHouse walks it back out through the door. OnFinished restores the
 * shadow, calls Finish with useFlag and resets the door.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_OkinawaHouse : CharacterState_DecopartsBase
{
  OkinawaHouse m_Decoparts;
  OkinawaHouse.RoutineParam m_Param;
  List<Vector3> m_FloorList;
  /// <summary>
  /// Index of the current floor target in m_FloorList, advanced in a cycle by _NextIndex.
  /// </summary>
  int startIndex;

  public CharacterState_Decoparts_OkinawaHouse(Character chara, CharacterAnimeManager anime, object param, bool resume
    ) : base(chara, anime, CharacterState.Decoparts_OkinawaHouse) {}

  public override void OnFinished()
  {
    RestoreShadow();
    base.OnFinished();
    if(m_Decoparts != null && m_Param != null) {
      m_Decoparts.Finish(m_Param.useFlag);
    }
    if(m_Decoparts != null) {
      m_Decoparts.ResetDoor();
    }
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    m_Param = (OkinawaHouse.RoutineParam)param_;
    m_Decoparts = decoparts.GetComponent<OkinawaHouse>();
    Vector3 fromPosition = m_Param.entryPoint;
    Vector3 toPosition = m_Param.actionPoint;
    Vector3 middlePosition = m_Param.middlePoint;

    if(m_Param.actionType == OkinawaHouse.ActionType.IN_HOUSE) {
      // Floor points are fetched only for IN_HOUSE, and only that branch indexes m_FloorList.
      m_FloorList = m_Decoparts.GetFloorPosition();
    }
    KeepGotoNoNormalize(fromPosition);
    yield return null;
    if(m_Param.actionType == OkinawaHouse.ActionType.SIT) {
      playing = true;

      KeepGotoNoNormalize(middlePosition);
      yield return null;

      // Right if the seat lies to the right of the entry, and Front if the entry's y is below the
      // seat's y plus 0.3. An entry at (0,0) with the seat at (1,-0.2) gives Right and Front,
      // since 0 < 0.1.
      Character.DIRECTION sitDirection =
        ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left)
        | ((fromPosition.y < toPosition.y + 0.3f) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
      character.Direction = sitDirection;
      animeManager.Play(CharaAnime.Sitdown2);
      var t = 0.0f;
      var time = m_Param.actionTime;
      // t/time can pass 1 on the last frame; Vector3.Lerp clamps it, and the SetPosition that
      // follows snaps to the seat even when actionTime is not positive.
      while(t < time) {
        t += Time.deltaTime;
        SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
        yield return null;
      }
      animeManager.PlayLoop(CharaAnime.Sit2);
      SetPosition(toPosition);
      // The random wait can be cut short by an abort request.
      WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minActionTime, m_Param.maxActionTime));
      yield return null;

      SetLookDirection(fromPosition);
      animeManager.Play(CharaAnime.Situp2);
      t = 0.0f;
      time = m_Param.actionStartTiming;
      while(t < time) {
        t += Time.deltaTime;
        SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
        yield return null;
      }
      playing = false;

      SetLookDirection(fromPosition);
      PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
      yield return null;
    }
    else if(m_Param.actionType == OkinawaHouse.ActionType.IN_HOUSE) {
      playing = true;
      startIndex = 0;

      KeepGotoNoNormalize(middlePosition);
      yield return null;

      animeManager.PlayLoop(CharaAnime.Wait);
      yield return new WaitForSeconds(0.5f);

      
      SetLookDirection(toPosition);
      KeepGotoNoNormalize(toPosition);
      yield return null;

      animeManager.PlayLoop(CharaAnime.Wait);
      yield return new WaitForSeconds(1.0f);

      RunAsyncAndBlockedResume(m_Decoparts.OpenDoor());
      yield return null;

      animeManager.PlayLoop(CharaAnime.Wait);
      yield return new WaitForSeconds(1.0f);
      KeepGotoNoNormalize(m_FloorList[startIndex]);
      yield return null;
      RunAsyncAndBlockedResume(m_Decoparts.CloseDoor());
      yield return null;

      float t_nowTime = 0.0f;

      float time = m_Param.minPlayTime;
      // Each pass adds one frame's deltaTime and starts a walk to the next floor point.
      while( time > t_nowTime ) {
        t_nowTime += Time.deltaTime;
        RunAsyncAndBlockedResume(_ActionInHouse(fromPosition, toPosition));
        yield return null;
      }

      // The param itself is switched to OUT_HOUSE before the exit walk.
      m_Param.actionType = OkinawaHouse.ActionType.OUT_HOUSE;
      RunAsyncAndBlockedResume(_ActionOutHouse(fromPosition,toPosition,middlePosition));
      yield return null;
    }
  }

  protected IEnumerator _ActionInHouse(Vector3 fromPosition, Vector3 toPosition)
  {
    GotoWalkLinerNoNormalize(m_FloorList[_NextIndex()]);
    yield return null;
  }

  protected IEnumerator _ActionOutHouse(Vector3 fromPosition, Vector3 toPosition, Vector3 middlePosition)
  {
    GotoWalkLinerNoNormalize(m_FloorList[0]);
    yield return null;

    SetLookDirection(toPosition);

    animeManager.PlayLoop(CharaAnime.Wait);
    yield return new WaitForSeconds(1.0f);
    RunAsyncAndBlockedResume(m_Decoparts.OpenDoor());
    yield return null;

    animeManager.PlayLoop(CharaAnime.Wait);
    yield return new WaitForSeconds(1.0f);

    Vector3 endPos = toPosition;
    // The exit step is offset in z by -0.005 (1.0*0.5/100) when objManager.HasTurned is false, and
    // by +0.003 (0.6*0.5/100) when it is true.
    if(objManager.HasTurned == false)
    {
        endPos.z -= 1.0f * 0.5f / 100.0f;
        SetLookDirection(endPos);
        GotoWalkLinerNoNormalize(endPos);
    }
    else
    {
        endPos.z += 0.6f * 0.5f / 100.0f;
        SetLookDirection(endPos);
        GotoWalkLinerNoNormalize(endPos);
    }
    
    yield return null;
    RunAsyncAndBlockedResume(m_Decoparts.CloseDoor());
    yield return null;

    animeManager.PlayLoop(CharaAnime.Wait);
    yield return new WaitForSeconds(1.0f);
    SetLookDirection(middlePosition);
    GotoWalkLinerNoNormalize(middlePosition);
    yield return null;

    SetLookDirection(fromPosition);
    PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
    yield return null;

    playing = false;
  }

  /// <summary>
  /// Cycles through the floor points; with three points it goes 1, 2, 0, 1, and the first call
  /// after startIndex 0 returns 1.
  /// </summary>
  int _NextIndex()
  {
    if(startIndex == m_FloorList.Count - 1) {
      startIndex = 0;
    } else {
      startIndex++;
    }
    return startIndex;
  }
}
