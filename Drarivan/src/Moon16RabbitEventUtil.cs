/*
 * Refreshes the moon rabbit reward's evolution level from the server and exposes its state level
 * as an enum. Its event id and item are static fields shared by both methods. UpdateEvolvedState
 * returns early once the item is LEVEL2 or when the checkpoint matches. Otherwise it requests the
 * evolved flag and stores the resulting level and the server's point.
 */
using System;

public static class Moon16RabbitEventUtil
{
  private static int m_EventType = (int) EventBreedManager.EventType.MOON16RABBIT;
  private static ItemList m_EventItem = ItemList.MOON16RABBITEVENT;

  public static void UpdateEvolvedState()
  {
    if (EvolutionItemController.GetItemLevel(Moon16RabbitEventUtil.m_EventItem) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(Moon16RabbitEventUtil.m_EventType);
    // The current total feeds only this check; the value stored afterwards is the server's point.
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(Moon16RabbitEventUtil.m_EventType, totalPoint))
      return;
    WebRequest.sInstance.DecoHasEvolved(Moon16RabbitEventUtil.m_EventType, recvModel =>
    {
      // The level is set from the reply alone: true gives LEVEL2 and false gives LEVEL1.
      EvolutionItemController.SetItemLevel(Moon16RabbitEventUtil.m_EventItem, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      ScoreEventPrefsAccessor.SetUpdateCheckPoint(Moon16RabbitEventUtil.m_EventType, recvModel.point);
    }, null);
  }

  /// <summary>
  /// The int level is cast to STATE, so 0 means NONE.
  /// </summary>
  public static Moon16RabbitEventUtil.STATE GetRewardState()
  {
    return (Moon16RabbitEventUtil.STATE) EventBreedManager.GetStateLevel(Moon16RabbitEventUtil.m_EventItem, Moon16RabbitEventUtil.m_EventType);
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
