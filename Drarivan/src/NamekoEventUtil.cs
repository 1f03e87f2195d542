/*
 * Refreshes the Nameko event reward's evolution level from the server and reports its state level.
 * The static event id and item are shared by both methods. A request goes out only while the item
 * is below LEVEL2 and the checkpoint check fails. The reply writes LEVEL1 or LEVEL2 and records
 * the server's point as the new checkpoint.
 */
using System;

public static class NamekoEventUtil
{
  private static int m_EventType = (int) EventBreedManager.EventType.NAMEKO;
  private static ItemList m_EventItem = ItemList.NAMEKOEVENTREWARD;

  public static void UpdateEvolvedState()
  {
    // LEVEL2 ends all further checks for this item.
    if (EvolutionItemController.GetItemLevel(NamekoEventUtil.m_EventItem) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(NamekoEventUtil.m_EventType);
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(NamekoEventUtil.m_EventType, totalPoint))
      return;
    WebRequest.sInstance.DecoHasEvolved(NamekoEventUtil.m_EventType, recvModel =>
    {
      EvolutionItemController.SetItemLevel(NamekoEventUtil.m_EventItem, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      // The returned point, not the local total, becomes the stored checkpoint.
      ScoreEventPrefsAccessor.SetUpdateCheckPoint(NamekoEventUtil.m_EventType, recvModel.point);
    }, null);
  }

  /// <summary>
  /// GetStateLevel's int is cast to STATE, so 3 gives LEVEL3.
  /// </summary>
  public static NamekoEventUtil.STATE GetRewardState()
  {
    return (NamekoEventUtil.STATE) EventBreedManager.GetStateLevel(NamekoEventUtil.m_EventItem, NamekoEventUtil.m_EventType);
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
