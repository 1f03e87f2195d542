/*
 * Refreshes the sea otter reward's evolution level from the server and exposes its state level.
 * The event id is a literal 14, held with the item in static fields. UpdateEvolvedState returns
 * early at LEVEL2 or when the checkpoint matches. Otherwise the reply sets LEVEL1 or LEVEL2 and
 * records the server's point.
 */
using System;

public static class SeaOtterEventUtil
{
  private static int m_EventType = 14;
  private static ItemList m_EventItem = ItemList.SEAOTTEREVENTREWARD;

  public static void UpdateEvolvedState()
  {
    if (EvolutionItemController.GetItemLevel(SeaOtterEventUtil.m_EventItem) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(SeaOtterEventUtil.m_EventType);
    // The current total serves only for this check before any request.
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(SeaOtterEventUtil.m_EventType, totalPoint))
      return;
    WebRequest.sInstance.DecoHasEvolved(SeaOtterEventUtil.m_EventType, recvModel =>
    {
      EvolutionItemController.SetItemLevel(SeaOtterEventUtil.m_EventItem, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      // The server's point is stored as the new checkpoint.
      ScoreEventPrefsAccessor.SetUpdateCheckPoint(SeaOtterEventUtil.m_EventType, recvModel.point);
    }, null);
  }

  /// <summary>
  /// The int level is cast to STATE, so 0 gives NONE.
  /// </summary>
  public static SeaOtterEventUtil.STATE GetRewardState()
  {
    return (SeaOtterEventUtil.STATE) EventBreedManager.GetStateLevel(SeaOtterEventUtil.m_EventItem, SeaOtterEventUtil.m_EventType);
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
