/*
 * Refreshes the hot spring monkey reward's evolution level from the server and exposes its state
 * level. It follows the same early-return and request steps as the other event utilities. It also
 * reports a tracking page view when the server's point differs from the total read before the
 * request.
 */
using UnityEngine;
using System;

public static class HotSpring16MonkeyEventUtil
{
  private static int m_EventType = (int) EventBreedManager.EventType.HOTSPRING16MONKEY;
  private static ItemList m_EventItem = ItemList.HOTSPRING16MONKEYEVENT;

  public static void UpdateEvolvedState()
  {
    if (EvolutionItemController.GetItemLevel(HotSpring16MonkeyEventUtil.m_EventItem) == EvolutionItemController.Level.LEVEL2)
      return;
    int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(HotSpring16MonkeyEventUtil.m_EventType);
    // The total read here is captured by the callback below and compared with the server's reply.
    if (ScoreEventPrefsAccessor.IsUpdateCheckPointSame(HotSpring16MonkeyEventUtil.m_EventType, totalPoint))
      return;
    WebRequest.sInstance.DecoHasEvolved(HotSpring16MonkeyEventUtil.m_EventType, recvModel =>
    {
      EvolutionItemController.SetItemLevel(HotSpring16MonkeyEventUtil.m_EventItem, !recvModel.hasEvolved ? EvolutionItemController.Level.LEVEL1 : EvolutionItemController.Level.LEVEL2);
      ScoreEventPrefsAccessor.SetUpdateCheckPoint(HotSpring16MonkeyEventUtil.m_EventType, recvModel.point);
      // For a local total of 120 and a returned point of 118, the checkpoint is stored as 118 and
      // the mismatch page view is sent. Both the level and the checkpoint are still updated first.
      if (recvModel.point != totalPoint)
        Native.TrackPageView("/Error/EvolvedMismatch");
    }, null);
  }

  /// <summary>
  /// The int state level is cast to STATE, so 1 gives LEVEL1.
  /// </summary>
  public static HotSpring16MonkeyEventUtil.STATE GetRewardState()
  {
    return (HotSpring16MonkeyEventUtil.STATE) EventBreedManager.GetStateLevel(HotSpring16MonkeyEventUtil.m_EventItem, HotSpring16MonkeyEventUtil.m_EventType);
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
