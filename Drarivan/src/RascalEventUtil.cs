/*
 * Keeps the rascal house item's evolution level in step with the server and maps its state level
 * onto an enum. Unlike the other event utilities, it calls RascalHasEvolved, which takes no event
 * id. It also stores the locally read total as the checkpoint instead of a point sent back by the
 * server.
 */
using System;

public static class RascalEventUtil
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
    if (EvolutionItemController.GetItemLevel(ItemList.RASCALEVENTHOUSE) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(1);
    // Event id 1 is used for both the total and the checkpoint check.
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(1, totalPoint))
      return;
    WebRequest.sInstance.RascalHasEvolved(recvModel =>
    {
      EvolutionItemController.SetItemLevel(ItemList.RASCALEVENTHOUSE, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      // The captured totalPoint is stored, so the checkpoint matches the total read at request
      // time even if points change before the reply.
      ScoreEventPrefsAccessor.SetUpdateCheckPoint(1, totalPoint);
    }, null);
  }

  /// <summary>
  /// The int level is cast to STATE, so 1 gives LEVEL1.
  /// </summary>
  public static RascalEventUtil.STATE GetRascalHouseState()
  {
    return (RascalEventUtil.STATE) EventBreedManager.GetStateLevel(ItemList.RASCALEVENTHOUSE, EventBreedManager.EventType.RASCAL);
  }
}
