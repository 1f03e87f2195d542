/*
 * Shows a signboard for one score event, taken from the linked EventBreedManager's m_EventType.
 * Each frame it reads the event's report flag and boost flag. A boosted board gets the boost
 * colour and particle; otherwise it gets the normal colour. Tapping moves the camera, plays the
 * reset animation and opens a news dialog when a URL is stored for the event.
 */
using UnityEngine;

public class EventBreedBoard : MonoBehaviour
{
  private const string ANIMATION_NAME_PLAY = "EventBoardLoopPlay";
  private const string ANIMATION_NAME_RESET = "EventBoardLoopReset";
  [SerializeField]
  private EventBreedManager m_EventBreedManager;
  [SerializeField]
  private exSprite m_SignBoard;
  [SerializeField]
  private exSprite m_SignBoardShadow;
  [SerializeField]
  private GameObject m_Collider;
  [SerializeField]
  private GameObject m_BoostParticle;
  [SerializeField]
  private Color32 m_NormalBoardColor;
  [SerializeField]
  private Color32 m_BoostBoardColor;

  private void Update()
  {
    // The board is hidden on a friend island or when the report is off. If SCORE_EVENT_INFO_LIST
    // is null or has no entry for this event, the board still shows, unboosted.
    if (FriendIslandController.In() || !ScoreEventUtil.IsScoreEventReportEnable((int) this.m_EventBreedManager.m_EventType))
      this.DisableAll();
    else if (EventController.SCORE_EVENT_INFO_LIST != null && EventController.SCORE_EVENT_INFO_LIST.ContainsKey((int) this.m_EventBreedManager.m_EventType))
      this.EnabledAll(EventController.SCORE_EVENT_INFO_LIST[(int) this.m_EventBreedManager.m_EventType].isBoostEnable);
    else
      this.EnabledAll(false);
  }

  public void EnableAchieveAction()
  {
    this.GetComponent<Animation>().Play(ANIMATION_NAME_PLAY);
  }

  public void TapAction()
  {
    GameCamera.Move((Vector2) this.transform.position, -1f, null);
    this.DisableAchieveAction();
    string url = ScoreEventPrefsAccessor.GetURL((int) this.m_EventBreedManager.m_EventType);
    // A null URL ends the tap with no dialog; the camera move and animation reset have already
    // happened.
    if (url == null)
      return;
    UIController.sInstance.OpenEventNewsDialog(url, true);
  }

  public void DisableAchieveAction()
  {
    this.GetComponent<Animation>().Stop(ANIMATION_NAME_PLAY);
    // Stopping the play clip and then playing the reset clip returns the board from its loop to
    // its rest pose.
    this.GetComponent<Animation>().Play(ANIMATION_NAME_RESET);
  }

  private void EnabledAll(bool isBoostEnable)
  {
    this.m_SignBoard.gameObject.SetActive(true);
    // The shadow is optional; both EnabledAll and DisableAll null-check it, while the other
    // references are used directly.
    if (this.m_SignBoardShadow != null)
      this.m_SignBoardShadow.gameObject.SetActive(true);
    // Colour and particle are set together, so a boosted board always shows the particle and an
    // unboosted one never does.
    if (isBoostEnable)
    {
      this.m_SignBoard.color = (Color) this.m_BoostBoardColor;
      this.m_BoostParticle.SetActive(true);
    }
    else
    {
      this.m_SignBoard.color = (Color) this.m_NormalBoardColor;
      this.m_BoostParticle.SetActive(false);
    }
    this.m_Collider.SetActive(true);
  }

  private void DisableAll()
  {
    this.m_SignBoard.gameObject.SetActive(false);
    this.m_Collider.SetActive(false);
    this.m_BoostParticle.SetActive(false);
    if (!(this.m_SignBoardShadow != null))
      return;
    this.m_SignBoardShadow.gameObject.SetActive(false);
  }
}
