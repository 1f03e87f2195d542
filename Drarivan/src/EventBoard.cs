/*
 * Drives the event signboard. Each frame, Update shows or hides its parts from the event and
 * player conditions. EnableAchieveAction and DisableAchieveAction switch a particle and a looping
 * animation on and off. The particle state is kept in m_IsParticleEnable because EnabledAll
 * re-applies it every frame. Tapping moves the camera to the board and clears the board hand and
 * balloon flags in EventObjectsController. It then sends whichever flower or explorer event data
 * is active and opens the Xmas news dialog if that report is enabled.
 */
using UnityEngine;

public class EventBoard : MonoBehaviour
{
  private const string ANIMATION_NAME = "EventBoardLoop";
  [SerializeField]
  private GameObject m_EventBoardSprites;
  [SerializeField]
  private GameObject m_SignBoard;
  [SerializeField]
  private GameObject m_Images;
  [SerializeField]
  private GameObject m_Collider;
  [SerializeField]
  private GameObject m_Particle;
  [SerializeField]
  private GameObject m_Hand;
  private bool m_IsParticleEnable;
  private Vector3 m_DefaultPosition = Vector3.zero;
  private Vector3 m_DefaultScale = Vector3.one;

  private void Update()
  {
    // The same rule as the balloon, without the balloon flag: the level-10 check applies only to
    // the Xmas report.
    if (!FriendIslandController.In() && EventController.IS_EVENT_BOARD_ENABLE && (EventController.IsFlowerPointEventBoardEnable() || EventController.IsExplorerPointEventBoardEnable() || ItemGetCountEventUtil.IsXmas2015EventReportEnable() && 10 <= PlayerController.GetLevel()))
    {
      this.EnabledAll();
    }
    else
    {
      this.DisableAll();
    }
  }

  public void EnableAchieveAction()
  {
    // The flag, not only SetActive, keeps the particle on, since EnabledAll sets m_Particle from
    // this flag on every visible frame.
    this.m_IsParticleEnable = true;
    this.m_Particle.SetActive(true);
    this.GetComponent<Animation>().Play(ANIMATION_NAME);
  }

  public void TapAction()
  {
    GameCamera.Move((Vector2) this.transform.position, -1f, null);
    // DisableBoardHand writes the save model, so the hand stays off on later frames through
    // EnabledAll.
    EventObjectsController.I.DisableBoardHand();
    EventObjectsController.I.HideBalloon();
    this.DisableAchieveAction();
    if (EventController.IsFlowerPointEventBoardEnable())
      FlowerPointEventController.I.SendFlowerEventData();
    if (EventController.IsExplorerPointEventBoardEnable())
      ExplorerPointEventController.I.SendExplorerEventData();
    if (!ItemGetCountEventUtil.IsXmas2015EventReportEnable())
      return;
    UIController.sInstance.OpenEventNewsDialog("/eventnews/xmastreeevent2015", true);
  }

  public void DisableAchieveAction()
  {
    this.m_IsParticleEnable = false;
    this.m_Particle.SetActive(false);
    this.GetComponent<Animation>().Stop(ANIMATION_NAME);
    // After the loop stops, the sprites are put back at zero local position and unit scale, the
    // values held in m_DefaultPosition and m_DefaultScale.
    this.m_EventBoardSprites.transform.localPosition = this.m_DefaultPosition;
    this.m_EventBoardSprites.transform.localScale = this.m_DefaultScale;
  }

  private void EnabledAll()
  {
    this.m_SignBoard.SetActive(true);
    this.m_Images.SetActive(true);
    this.m_Collider.SetActive(true);
    this.m_Particle.SetActive(this.m_IsParticleEnable);
    // The hand's visibility is read from the save flag every frame rather than kept on this
    // component.
    this.m_Hand.SetActive(EventObjectsController.I.IsBoardHandEnable());
  }

  private void DisableAll()
  {
    this.m_SignBoard.SetActive(false);
    this.m_Images.SetActive(false);
    this.m_Collider.SetActive(false);
    this.m_Particle.SetActive(false);
    this.m_Hand.SetActive(false);
  }
}
