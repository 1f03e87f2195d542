/*
 * Refreshes the Valentine event reward's evolution level from the server and exposes its state
 * level. The event id is a literal 11, held with the item in static fields. The method returns
 * early if the item is already LEVEL2 or if the checkpoint matches the current total. Otherwise it
 * requests the evolved flag and stores the level and the server's point.
 */
using System;

public static class Valentine17EventUtil
{
  private static int m_EventType = 11;
  private static ItemList m_EventItem = ItemList.VALENTINE17EVENTREWARD;

  public static void UpdateEvolvedState()
  {
    if (EvolutionItemController.GetItemLevel(Valentine17EventUtil.m_EventItem) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(Valentine17EventUtil.m_EventType);
    // No request is sent while this check holds.
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(Valentine17EventUtil.m_EventType, totalPoint))
      return;
    WebRequest.sInstance.DecoHasEvolved(Valentine17EventUtil.m_EventType, recvModel =>
    {
      // true gives LEVEL2 and false gives LEVEL1; no other level is written.
      EvolutionItemController.SetItemLevel(Valentine17EventUtil.m_EventItem, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      ScoreEventPrefsAccessor.SetUpdateCheckPoint(Valentine17EventUtil.m_EventType, recvModel.point);
    }, null);
  }

  /// <summary>
  /// The int from GetStateLevel is cast to STATE, so 3 gives LEVEL3.
  /// </summary>
  public static Valentine17EventUtil.STATE GetRewardState()
  {
    return (Valentine17EventUtil.STATE) EventBreedManager.GetStateLevel(Valentine17EventUtil.m_EventItem, Valentine17EventUtil.m_EventType);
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
