/*
 * Refreshes the rain frog reward's evolution level from the server and exposes its state level.
 * The event id is a literal 13, shared with the item through static fields. The call returns early
 * at LEVEL2 or when the checkpoint matches. Otherwise the reply sets LEVEL1 or LEVEL2 and stores
 * the server's point.
 */
using System;

public static class Rain2FrogEventUtil
{
  private static int m_EventType = 13;
  private static ItemList m_EventItem = ItemList.RAIN2FROGEVENTREWARD;

  public static void UpdateEvolvedState()
  {
    if (EvolutionItemController.GetItemLevel(Rain2FrogEventUtil.m_EventItem) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(Rain2FrogEventUtil.m_EventType);
    // When this holds, the method returns without any server call.
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(Rain2FrogEventUtil.m_EventType, totalPoint))
      return;
    WebRequest.sInstance.DecoHasEvolved(Rain2FrogEventUtil.m_EventType, recvModel =>
    {
      EvolutionItemController.SetItemLevel(Rain2FrogEventUtil.m_EventItem, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      // The checkpoint becomes the server's point, which the next call's check is made against.
      ScoreEventPrefsAccessor.SetUpdateCheckPoint(Rain2FrogEventUtil.m_EventType, recvModel.point);
    }, null);
  }

  /// <summary>
  /// The int state level is cast to STATE, so 2 gives LEVEL2.
  /// </summary>
  public static Rain2FrogEventUtil.STATE GetRewardState()
  {
    return (Rain2FrogEventUtil.STATE) EventBreedManager.GetStateLevel(Rain2FrogEventUtil.m_EventItem, Rain2FrogEventUtil.m_EventType);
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
