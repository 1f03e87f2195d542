/*
 * Refreshes the Ryugu fish reward's evolution level from the server and exposes its state level.
 * The event id is a literal 5, held with the item in static fields. A request is made only below
 * LEVEL2 and when the checkpoint check fails. The reply sets the level and stores the server's
 * point.
 */
using System;

public static class RyugufishEventUtil
{
  private static int m_EventType = 5;
  private static ItemList m_EventItem = ItemList.RYUGUFISHEVENTREWARD;

  public static void UpdateEvolvedState()
  {
    // Once LEVEL2 is stored, this returns at once on every later call.
    if (EvolutionItemController.GetItemLevel(RyugufishEventUtil.m_EventItem) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(RyugufishEventUtil.m_EventType);
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(RyugufishEventUtil.m_EventType, totalPoint))
      return;
    WebRequest.sInstance.DecoHasEvolved(RyugufishEventUtil.m_EventType, recvModel =>
    {
      EvolutionItemController.SetItemLevel(RyugufishEventUtil.m_EventItem, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      // The checkpoint is taken from the reply, not from the total read before the request.
      ScoreEventPrefsAccessor.SetUpdateCheckPoint(RyugufishEventUtil.m_EventType, recvModel.point);
    }, null);
  }

  /// <summary>
  /// GetStateLevel's int is cast to STATE, so 4 gives LEVEL4.
  /// </summary>
  public static RyugufishEventUtil.STATE GetRewardState()
  {
    return (RyugufishEventUtil.STATE) EventBreedManager.GetStateLevel(RyugufishEventUtil.m_EventItem, RyugufishEventUtil.m_EventType);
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
