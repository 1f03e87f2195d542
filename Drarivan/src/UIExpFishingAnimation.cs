/*
 * Moves an experience star from its spawn point to a random spot (x between -0.8 and 0, y -2, z
 * -5), credits fishing experience on arrival and destroys itself. StarAnimation runs every Update.
 * Progress drives the Slerp; passing 1 triggers the award, sound and icon shake once, and passing
 * 2 destroys the object.
 */
using UnityEngine;

public class UIExpFishingAnimation : MonoBehaviour
{
	private float m_AddTime = 0.001f;

	private float m_DeltaTime;

	private float m_AddTimeLimit;

	private Vector3 m_UIStarFirstPos;

	private Vector3 m_UIStarGoalPos;

	private bool m_DisableFlag;

	private float m_RandomX;

	public int m_AddExpPoint;

	public ItemList m_AddExpItem;

	public bool m_OrderFlag;

	public int m_OrderId;

	private Fish m_targetFish;

	private int m_addExp;

	public string m_AddExpItemSpecial;

	public ParticleEmitter m_Spark1;

	private void Start()
	{
		m_UIStarFirstPos = base.transform.localPosition;
		m_RandomX = Random.Range(-0.8f, 0f);
		m_UIStarGoalPos = new Vector3(m_RandomX, -2f, -5f);
		m_AddTimeLimit = 0.02f;
	}

	private void Update()
	{
		StarAnimation();
	}

	public void StarAnimation()
	{
		if (m_DeltaTime > 0.1f)
		{
			m_AddTime *= 1.3f;
		}
		if (m_AddTime > m_AddTimeLimit)
		{
			m_AddTime = m_AddTimeLimit;
		}
		m_DeltaTime += Time.deltaTime * 0.8f + m_AddTime;
		base.transform.localPosition = Vector3.Slerp(m_UIStarFirstPos, m_UIStarGoalPos, m_DeltaTime);
		if (m_DeltaTime > 1f && !m_DisableFlag)
		{
			m_DisableFlag = true;
			GetComponent<exSprite>().color = Color.clear;
			// A fish set through SetFish takes precedence and awards its info's Exp. Otherwise the
			// amount from SetAddExp is used, which is 0 if it was never set.
			if (m_targetFish != null)
			{
				FishingController.sInstance.AddExpWithUpdateUI(m_targetFish.m_FishInfo.Exp);
			}
			else
			{
				FishingController.sInstance.AddExpWithUpdateUI(m_addExp);
			}
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ExperienceEnter, -1);
			// The fish icon is looked up by name path under the object called UI each time a star
			// lands.
			Transform fishIcon = GameObject.Find("UI").transform.FindChild("UIFishingFight/FishingExp/FishIcon");
			fishIcon.GetComponent<Animation>().Play("ExpStarShake");
		}
		else if (m_DeltaTime > 2f)
		{
			m_DeltaTime = 0f;
			DestroyThis();
		}
	}

	public void SetFish(Fish fish)
	{
		m_targetFish = fish;
	}

	public void SetAddExp(int exp)
	{
		m_addExp = exp;
	}

	private void DestroyThis()
	{
		Object.Destroy(base.gameObject);
	}
}
