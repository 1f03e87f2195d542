/*
 * Refreshes the giraffe event reward's evolution level from the server and reports its state
 * level. The event id and item are held in static fields that every call shares.
 * UpdateEvolvedState returns early if the item is already LEVEL2 or if the checkpoint matches the
 * current total. Otherwise it requests the evolved flag and stores the level and the server's
 * point.
 */
using System;

public static class GiraffeEventUtil
{
  private static int m_EventType = (int) EventBreedManager.EventType.GIRAFFE;
  private static ItemList m_EventItem = ItemList.GIRAFFEEVENTREWARD;

  public static void UpdateEvolvedState()
  {
    // Nothing in this class lowers the level, so once LEVEL2 is set, later calls never send
    // another request.
    if (EvolutionItemController.GetItemLevel(GiraffeEventUtil.m_EventItem) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(GiraffeEventUtil.m_EventType);
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(GiraffeEventUtil.m_EventType, totalPoint))
      return;
    WebRequest.sInstance.DecoHasEvolved(GiraffeEventUtil.m_EventType, recvModel =>
    {
      EvolutionItemController.SetItemLevel(GiraffeEventUtil.m_EventItem, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      // The checkpoint is set to the point the server returned, not to the local total read above.
      ScoreEventPrefsAccessor.SetUpdateCheckPoint(GiraffeEventUtil.m_EventType, recvModel.point);
    }, null);
  }

  /// <summary>
  /// The level number is cast to STATE, so 0 maps to NONE and 5 to LEVEL5.
  /// </summary>
  public static GiraffeEventUtil.STATE GetRewardState()
  {
    return (GiraffeEventUtil.STATE) EventBreedManager.GetStateLevel(GiraffeEventUtil.m_EventItem, GiraffeEventUtil.m_EventType);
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
