/*
 * Refreshes the Halloween table reward's evolution level from the server and exposes its state
 * level as an enum. The event id and item live in shared static fields. A request is sent only
 * when the item is below LEVEL2 and IsUpdateCheckPointSame fails for the current total. The reply
 * sets LEVEL1 or LEVEL2 and records the server's point.
 */
using System;

public static class Halloween16TableEventUtil
{
  private static int m_EventType = (int) EventBreedManager.EventType.HALLOWEEN16TABLE;
  private static ItemList m_EventItem = ItemList.HALLOWEEN16TABLE;

  public static void UpdateEvolvedState()
  {
    if (EvolutionItemController.GetItemLevel(Halloween16TableEventUtil.m_EventItem) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(Halloween16TableEventUtil.m_EventType);
    // If this check holds, no request is made and the stored level stays as it is.
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(Halloween16TableEventUtil.m_EventType, totalPoint))
      return;
    WebRequest.sInstance.DecoHasEvolved(Halloween16TableEventUtil.m_EventType, recvModel =>
    {
      // hasEvolved false gives LEVEL1 and true gives LEVEL2; no other level is set here.
      EvolutionItemController.SetItemLevel(Halloween16TableEventUtil.m_EventItem, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      ScoreEventPrefsAccessor.SetUpdateCheckPoint(Halloween16TableEventUtil.m_EventType, recvModel.point);
    }, null);
  }

  /// <summary>
  /// GetStateLevel's int is cast to STATE, so 2 becomes LEVEL2.
  /// </summary>
  public static Halloween16TableEventUtil.STATE GetRewardState()
  {
    return (Halloween16TableEventUtil.STATE) EventBreedManager.GetStateLevel(Halloween16TableEventUtil.m_EventItem, Halloween16TableEventUtil.m_EventType);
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
