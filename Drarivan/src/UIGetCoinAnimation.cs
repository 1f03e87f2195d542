/*
 * Flies a coin icon to a random point (x between -0.8 and 0, y -2), then shows the money gain and
 * destroys itself. CoinAnimation runs every Update with a 1.2 time factor, faster than the 0.8
 * used by the star flights. Past 1 it triggers the coin effects once, and past 2 it destroys the
 * object.
 */
using UnityEngine;

public class UIGetCoinAnimation : MonoBehaviour
{
	private float m_DeltaTime;

	private float m_AddTime = 0.001f;

	private float m_AddTimeLimit;

	private Vector3 m_UICoinFirstPos;

	private Vector3 m_UICoinGoalPos;

	private bool m_DisableFlag;

	private float m_RandomX;

	private float m_RandomSpeed;

	public int m_AddMoneyCount;

	private void Start()
	{
		m_UICoinFirstPos = base.transform.localPosition;
		m_RandomX = Random.Range(-0.8f, 0f);
		m_UICoinGoalPos = new Vector3(m_RandomX, -2f, 0f);
		m_RandomSpeed = Random.Range(0.01f, 0.03f);
		m_AddTimeLimit = 0.02f;
	}

	private void Update()
	{
		CoinAnimation();
	}

	public void CoinAnimation()
	{
		if (m_DeltaTime > 0.1f)
		{
			m_AddTime *= 1.3f;
		}
		if (m_AddTime > m_AddTimeLimit)
		{
			m_AddTime = m_AddTimeLimit;
		}
		// Once progress passes 0.1, m_AddTime grows by 1.3 per frame up to the 0.02 limit.
		m_DeltaTime += Time.deltaTime * 1.2f + m_AddTime;
		base.transform.localPosition = Vector3.Slerp(m_UICoinFirstPos, m_UICoinGoalPos, m_DeltaTime);
		if (m_DeltaTime > 1f && !m_DisableFlag)
		{
			m_DisableFlag = true;
			GetComponent<exSprite>().color = Color.clear;
			ItemListParam itemList = GameController.sInstance.m_ItemList;
			Transform coinIcon = UIController.sInstance.m_CoinIcon.transform;
			UIController.sInstance.m_CoinIcon.Play("CoinShake");
			// AddMoneyCounter is found as a sibling of the coin icon and activated before
			// StartShakeAnimation receives m_AddMoneyCount, which must be set before arrival.
			GameObject addMoneyCounter = coinIcon.parent.FindChild("AddMoneyCounter").gameObject;
			addMoneyCounter.SetActive(true);
			addMoneyCounter.GetComponent<ShakeFontAnimation>().StartShakeAnimation(m_AddMoneyCount);
		}
		else if (m_DeltaTime > 2f)
		{
			m_DeltaTime = 0f;
			DestroyThis();
		}
	}

	private void DestroyThis()
	{
		Object.Destroy(base.gameObject);
	}
}
