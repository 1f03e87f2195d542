/*
 * Keeps one reward item's evolution level in step with the server and maps its state level onto a
 * six-value enum. UpdateEvolvedState returns early if the item is already LEVEL2 or if the point
 * checkpoint matches. Otherwise it asks the server and stores both the level and the returned
 * point.
 */
using System;

public static class BirdAreaEventUtil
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
    if (EvolutionItemController.GetItemLevel(ItemList.BIRDAREAEVENTREWARD) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(3);
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(3, totalPoint))
      return;
    WebRequest.sInstance.DecoHasEvolved(3, recvModel =>
    {
      // The server reply decides between LEVEL1 and LEVEL2. Storing recvModel.point as the
      // checkpoint means the next IsUpdateCheckPointSame check uses the server's figure.
      EvolutionItemController.SetItemLevel(ItemList.BIRDAREAEVENTREWARD, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      ScoreEventPrefsAccessor.SetUpdateCheckPoint(3, recvModel.point);
    }, null);
  }

  /// <summary>
  /// The int from GetStateLevel is cast straight to STATE, so 0 gives NONE and 3 gives LEVEL3.
  /// </summary>
  public static BirdAreaEventUtil.STATE GetBirdAreaRewardState()
  {
    return (BirdAreaEventUtil.STATE) EventBreedManager.GetStateLevel(ItemList.BIRDAREAEVENTREWARD, EventBreedManager.EventType.BIRDAREA);
  }
}
