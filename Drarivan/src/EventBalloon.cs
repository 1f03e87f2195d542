/*
 * Shows or hides an event balloon every frame and handles taps on it. Update checks the event and
 * player conditions plus the balloon flag held by EventObjectsController, then turns three child
 * objects on or off together. A tap clears that flag, so the balloon stays hidden from the next
 * frame on. When shown, the balloon is moved to a position chosen by shop level.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventBalloon : MonoBehaviour
{
  [SerializeField]
  private Transform m_ShopLevelOffset;
  [SerializeField]
  private GameObject m_Balloon;
  [SerializeField]
  private GameObject m_Images;
  [SerializeField]
  private GameObject m_Collider;
  [SerializeField]
  private List<Vector3> m_ShopLevelOffsets;
  private Vector3 defaultPosition = Vector3.zero;
  private Vector3 defaultScale = Vector3.one;

  private void Update()
  {
    // && binds tighter than ||, so the level-10 requirement pairs only with the Xmas report. With
    // flower and explorer boards off, the Xmas report on and the player at level 9, the balloon is
    // hidden. At level 10 it is shown, provided IsBalloonEnable is true.
    if (!FriendIslandController.In() && EventController.IS_EVENT_BALLOON_ENABLE && ((EventController.IsFlowerPointEventBoardEnable() || (EventController.IsExplorerPointEventBoardEnable() || ItemGetCountEventUtil.IsXmas2015EventReportEnable() && 10 <= PlayerController.GetLevel())) && EventObjectsController.I.IsBalloonEnable()))
    {
      this.EnabledAll();
    }
    else
    {
      this.DisableAll();
    }
  }

  public void TapAction()
  {
    // Clearing the save flag first means the next Update hides the balloon. The flower and
    // explorer sends both run if both boards are enabled. The news dialog depends only on the Xmas
    // report and does not recheck player level.
    EventObjectsController.I.HideBalloon();
    EventObjectsController.I.DisableBoardAction();
    if (EventController.IsFlowerPointEventBoardEnable())
      FlowerPointEventController.I.SendFlowerEventData();
    if (EventController.IsExplorerPointEventBoardEnable())
      ExplorerPointEventController.I.SendExplorerEventData();
    if (!ItemGetCountEventUtil.IsXmas2015EventReportEnable())
      return;
    UIController.sInstance.OpenEventNewsDialog("/eventnews/xmastreeevent2015", true);
  }

  private void EnabledAll()
  {
    this.m_Balloon.SetActive(true);
    this.m_Images.SetActive(true);
    this.m_Collider.SetActive(true);
    // A shop level of -1 leaves the offset where it is. Any other level indexes
    // m_ShopLevelOffsets, so level 2 uses the third entry, and the list needs an entry for every
    // level that can be returned.
    if (ShopLevelController.GetShopLevel() == -1)
      return;
    this.m_ShopLevelOffset.localPosition = this.m_ShopLevelOffsets[ShopLevelController.GetShopLevel()];
  }

  private void DisableAll()
  {
    this.m_Balloon.SetActive(false);
    this.m_Images.SetActive(false);
    this.m_Collider.SetActive(false);
  }
}
