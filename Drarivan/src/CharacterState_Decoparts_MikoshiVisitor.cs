/*
 * Drives a spectator summoned by a Mikoshi. It runs to the spot at m_Offset, then straight to
 * m_ActionPoint, and claps or cheers with random animations and facings while the Mikoshi reports
 * Playing and no abort is requested. If the loop ran and no abort is pending, it cheers once more
 * and jumps to the exit point. Otherwise _Exit plays Angry and runs it out. Either way,
 * LastUseDecopartsTime is stamped and the state quits.
 */
using UnityEngine;
using System.Collections;


// Mikoshiワープ時の見物客
public class CharacterState_Decoparts_MikoshiVisitor : CharacterStateBase {
  private Mikoshi m_Decoparts = null;

  // コンストラクタ
  public CharacterState_Decoparts_MikoshiVisitor(
    Character chara,
    CharacterAnimeManager anime,
    object param,
    bool resume) :
    base(chara, anime,
         CharacterState.Decoparts_MikoshiVisitor, CharacterStateType.Play) {

    RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
  }

  private bool _IsContinued() {
    // The Mikoshi must exist and still be playing; failing any of the three checks ends the
    // clapping loop.
    return m_Decoparts != null && m_Decoparts.Playing && !RequestingAbort();
  }

  public override IEnumerator Routine(object param_, bool resumed) {
    var m_Param = (Mikoshi.VisitorParam)param_;

    m_Decoparts = m_Param.m_Instance;
    Vector3 basePosition = m_Decoparts.transform.localPosition;
    Vector3 entryPosition = basePosition + m_Param.m_Offset;
    Vector3 actionPosition = basePosition + m_Param.m_ActionPoint;
    Vector3 exitPosition = basePosition + m_Param.m_ExitPoint;

    GotoRunning(m_Decoparts.GetComponent<ObjectManager>(), m_Param.m_Offset, false);
    yield return null;

    // The spectator faces backward toward the side the action point lies on; the same comparison
    // later picks Right or Left so it turns back toward the entry side when leaving.
    character.Direction = (entryPosition.x > actionPosition.x
                           ? Character.DIRECTION.BackLeft
                           : Character.DIRECTION.BackRight);
    GotoRunningLiner(actionPosition);
    yield return null;

    if (m_Decoparts == null) {
      PlayAnimeAsync(CharaAnime.Angry, false);
      yield return null;

      QuitCurrentState();
      yield return null;
    }

    bool played = false;
    while (_IsContinued()) {
      int random = Random.Range(0, 100);
      played = true;

      // 40 percent of rounds play DrumNoTool facing front and then a random left or right; the
      // rest play Glad facing Back or Left at even odds.
      if (random < 40) {
        PlayAnimeAsync(CharaAnime.DrumNoTool, false);
        character.SetFront();

        // 手拍子
        if (Random.Range(0, 2) == 0) {
          character.SetLeft();
        }
        else {
          character.SetRight();
        }
      } else {
        PlayAnimeAsync(CharaAnime.Glad, false);

        // 手拍子
        if (Random.Range(0, 2) == 0) {
          character.Direction = Character.DIRECTION.Back;
        }
        else {
          character.Direction = Character.DIRECTION.Left;
        }
      }
      yield return null;
    }

    // アニメーション終了が抜けた理由
    bool abort = RequestingAbort() || ! played;
    if (m_Decoparts != null && ! abort) {
      PlayAnimeAsync(CharaAnime.GladMute, 2, false);
      yield return null;

      // 客は見物人方向に退席
      character.Direction =
        (entryPosition.x > actionPosition.x
         ? Character.DIRECTION.Right
         : Character.DIRECTION.Left);
      PlayJumpMotionAsync(
        exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
      yield return null;
    } else if (abort || m_Decoparts == null) {
      // The angry exit runs to the exit point, while the normal exit above jumps there.
      RunAsyncAndBlockedResume(
        _Exit(entryPosition, actionPosition, exitPosition));
    }
    character.LastUseDecopartsTime = GameController.GetNowTime();
    QuitCurrentState();
    yield return null;
  }

  private IEnumerator _Exit(Vector3 entryPosition,
                            Vector3 actionPosition,
                            Vector3 exitPosition) {
    PlayAnimeAsync(CharaAnime.Angry, false);
    yield return null;

    character.Direction =
      (entryPosition.x > actionPosition.x
       ? Character.DIRECTION.Right
       : Character.DIRECTION.Left);
    GotoRunningLiner(exitPosition);
    yield return null;
  }
};
