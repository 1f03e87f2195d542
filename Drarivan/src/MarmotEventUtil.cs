/*
 * Keeps the marmot bench item's evolution level in step with the server and maps its state level
 * onto an enum. The item and event type are written out in each call rather than held in fields.
 * The call returns early at LEVEL2 or when the checkpoint matches. Otherwise the reply sets the
 * level and stores the server's point.
 */
using System;

public static class MarmotEventUtil
{
  public enum STATE
  {
    NONE,
    LEVEL1,
    LEVEL2,
    LEVEL3,
    LEVEL4,
    LEVEL5
  }

  public static void UpdateEvolvedState()
  {
    if (EvolutionItemController.GetItemLevel(ItemList.MARMOTEVENTBENCH) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint((int) EventBreedManager.EventType.MARMOT);
    // The same event id is used for the point total, the check, the request and the stored
    // checkpoint, so all four must match.
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame((int) EventBreedManager.EventType.MARMOT, totalPoint))
      return;
    WebRequest.sInstance.DecoHasEvolved((int) EventBreedManager.EventType.MARMOT, recvModel =>
    {
      // LEVEL1 is written back even when the server reports no evolution.
      EvolutionItemController.SetItemLevel(ItemList.MARMOTEVENTBENCH, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      ScoreEventPrefsAccessor.SetUpdateCheckPoint((int) EventBreedManager.EventType.MARMOT, recvModel.point);
    }, null);
  }

  /// <summary>
  /// The int from GetStateLevel is cast to STATE; 4 gives LEVEL4.
  /// </summary>
  public static MarmotEventUtil.STATE GetMarmotHouseState()
  {
    return (MarmotEventUtil.STATE) EventBreedManager.GetStateLevel(ItemList.MARMOTEVENTBENCH, EventBreedManager.EventType.MARMOT);
  }
}
