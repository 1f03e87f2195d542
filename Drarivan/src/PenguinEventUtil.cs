/*
 * Refreshes the penguin event reward's evolution level from the server and exposes its state
 * level. The event id and item are held in static fields. UpdateEvolvedState skips the request
 * when the item is already LEVEL2 or when IsUpdateCheckPointSame holds for the current total.
 * Otherwise the reply sets the level and stores the server's point.
 */
using System;

public static class PenguinEventUtil
{
  private static int m_EventType = (int) EventBreedManager.EventType.PENGUIN;
  private static ItemList m_EventItem = ItemList.PENGUINEVENTREWARD;

  public static void UpdateEvolvedState()
  {
    if (EvolutionItemController.GetItemLevel(PenguinEventUtil.m_EventItem) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(PenguinEventUtil.m_EventType);
    // A request is sent only when this check fails for the current total.
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(PenguinEventUtil.m_EventType, totalPoint))
      return;
    WebRequest.sInstance.DecoHasEvolved(PenguinEventUtil.m_EventType, recvModel =>
    {
      // The reply's flag chooses between only two values, LEVEL1 and LEVEL2.
      EvolutionItemController.SetItemLevel(PenguinEventUtil.m_EventItem, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      ScoreEventPrefsAccessor.SetUpdateCheckPoint(PenguinEventUtil.m_EventType, recvModel.point);
    }, null);
  }

  /// <summary>
  /// The level number is cast to STATE, so 5 gives LEVEL5.
  /// </summary>
  public static PenguinEventUtil.STATE GetRewardState()
  {
    return (PenguinEventUtil.STATE) EventBreedManager.GetStateLevel(PenguinEventUtil.m_EventItem, PenguinEventUtil.m_EventType);
  }

  public enum STATE
  {
    NONE,
    LEVEL1,
    LEVEL2,
    LEVEL3,
    LEVEL4,
    LEVEL5,
  }
}
