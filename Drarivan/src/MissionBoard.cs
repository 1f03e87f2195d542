/*
 * Keeps a mission board display in step with mission state. Check plays the pop animation and
 * particles when a mission is cleared; otherwise it resets the animated object, and it shows the
 * new-mission markers. ChangeBadge loads the badge for the current level with its renderer hidden,
 * and Update reveals the badge once loading and blitting finish. CheckAllBoard refreshes every
 * board that GameController lists.
 */
using UnityEngine;
using DynamicAtlas;

public class MissionBoard : MonoBehaviour 
{
	[SerializeField]
	private ParticleEmitter m_Particle;
	
	[SerializeField]
	private exSprite m_BadgeIcon;

	[SerializeField]
	private GameObject m_Flag;
	
	[SerializeField]
	private GameObject m_emo;

	[SerializeField]
	private Animation m_MissionAnimation;

	[SerializeField]
	private GameObject m_AnimationObject;

	private Vector3 m_DefaultPosition;

	void Update ()
	{
		// The board deactivates itself while in a friend's island.
		if(FriendIslandController.In()) this.gameObject.SetActive(false);
		if(m_BadgeIcon != null && m_BadgeIcon.IsLoadComplete()
		&& DynamicSpriteManager.NotifyBlitComplete(m_BadgeIcon)) {
			m_BadgeIcon.GetComponent<Renderer>().enabled = true;
		}
	}

	void Awake ()
	{
		// Captured in Awake, before Start runs Check, so the reset path always returns to the rest
		// pose.
		m_DefaultPosition = m_AnimationObject.transform.localPosition;
	}

	void Start()
	{
		Check();
		ChangeBadge();
	}

	static public void CheckAllBoard()
	{
		foreach(Transform t in GameController.GetMissionBoardTransforms())
		{
			MissionBoard m = t.gameObject.GetComponent<MissionBoard>();
			if(m != null)
			{
				m.Check();
				m.ChangeBadge();
			}
		}
	}

	public void Check()
	{
		if( MissionController.I.HasCleard() )
		{
			m_MissionAnimation.Play("MissionPop");
			m_Particle.emit = true;
		}
		else
		{
			m_MissionAnimation.Stop();
			m_AnimationObject.transform.localPosition = m_DefaultPosition;
			m_AnimationObject.transform.eulerAngles = Vector3.zero;
			m_Particle.emit = false;
		}
		
		m_Flag.SetActive(MissionController.I.HasNew());
		m_emo.SetActive(MissionController.I.HasNew());
	}

	public void ChangeBadge()
	{
		int level = MissionController.I.GetLevel();
		
		m_BadgeIcon.color = Color.white;
		m_BadgeIcon.CancelLoad();

		SpriteUtility.SetSpriteFromName(
			m_BadgeIcon,
			"3341_missionboard_sign_"+level.ToString(),
			ItemMaterialType.Default
		);

		m_BadgeIcon.LoadDynamicSprite();
		// The badge stays hidden until Update sees that both the load and the blit are complete.
		m_BadgeIcon.GetComponent<Renderer>().enabled = false;
	}
}
