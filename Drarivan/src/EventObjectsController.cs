/*
 * A lazily created single instance, reached through I, holding the event balloon and board-hand
 * flags in an EventObjectsSaveModel. EventBalloon and EventBoard read these flags every frame. The
 * board-action methods forward to GameController's event board when one exists.
 */
using UnityEngine;

public class EventObjectsController
{
  private static EventObjectsController m_Instance;
  /// <summary>
  /// Public, so other code can read or replace the model these flags are stored in.
  /// </summary>
  public EventObjectsSaveModel m_SaveData;

  private EventObjectsController()
  {
    this.m_SaveData = new EventObjectsSaveModel();
  }

  public static EventObjectsController I
  {
    get
    {
      return EventObjectsController.GetInstance();
    }
  }

  /// <summary>
  /// The instance is built on first access and reused after that; the constructor gives it a fresh
  /// save model.
  /// </summary>
  private static EventObjectsController GetInstance()
  {
    if (EventObjectsController.m_Instance == null)
      EventObjectsController.m_Instance = new EventObjectsController();
    return EventObjectsController.m_Instance;
  }

  public void EnableBoardAction()
  {
    // If there is no GameController or no event board, this does nothing, so callers need no
    // checks of their own.
    if (!(GameController.sInstance != null) || !(GameController.sInstance.m_EventBoard != null))
      return;
    GameController.sInstance.m_EventBoard.EnableAchieveAction();
  }

  public void DisableBoardAction()
  {
    if (!(GameController.sInstance != null) || !(GameController.sInstance.m_EventBoard != null))
      return;
    GameController.sInstance.m_EventBoard.DisableAchieveAction();
  }

  public void ShowBalloon()
  {
    // Only the flag changes here; the balloon appears on its next Update once the other conditions
    // also hold.
    this.m_SaveData.isBalloonEnable = true;
  }

  public bool IsBalloonEnable()
  {
    return this.m_SaveData.isBalloonEnable;
  }

  public void HideBalloon()
  {
    this.m_SaveData.isBalloonEnable = false;
  }

  public void DisableBoardHand()
  {
    this.m_SaveData.IsBoardHandEnable = false;
  }

  public bool IsBoardHandEnable()
  {
    return this.m_SaveData.IsBoardHandEnable;
  }
}
