/*
 * Adds one badge to a shelf. The badge is instantiated on the first SetBadge call and reused on
 * later calls. Reset hides it rather than destroying it.
 */
using UnityEngine;

public class CommonBadgeShelf : CommonShelf
{
	[SerializeField]
	private GameObject m_badgePrefab;

	private CommonBadge m_badge;

	[SerializeField]
	private Vector3 m_badgePosition = new Vector3(-477f, 140f, -5f);

	[SerializeField]
	private Vector3 m_badgeRotation = new Vector3(0f, 0f, 0f);

	public void SetBadge(CommonBadge.InitData _badgeData)
	{
		if (m_badge == null)
		{
			GameObject badgeObject = Object.Instantiate(m_badgePrefab);
			m_badge = badgeObject.GetComponent<CommonBadge>();
			// The badge is parented under the shelf's cached transform and placed at the
			// serialized local position and rotation, at unit scale.
			badgeObject.transform.parent = base.CacheTrans;
			badgeObject.transform.localPosition = m_badgePosition;
			badgeObject.transform.localScale = Vector3.one;
			badgeObject.transform.localRotation = Quaternion.Euler(m_badgeRotation);
		}
		m_badge.gameObject.SetActive(true);
		m_badge.Initialize(_badgeData);
	}

	public override void Reset()
	{
		base.Reset();
		if (m_badge != null)
		{
			m_badge.gameObject.SetActive(false);
		}
	}
}
