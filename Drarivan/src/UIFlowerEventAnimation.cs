/*
 * Floats an icon 300 units up from its start while growing it toward m_GoalScale, and hides it
 * once progress passes 1. Past 2 it calls the registered callback with its item and destroys
 * itself. Each Update calls InAnimation to advance progress.
 */
using UnityEngine;

public class UIFlowerEventAnimation : MonoBehaviour
{
	[SerializeField]
	private ParticleEmitter m_Spark1;

	[SerializeField]
	private ParticleEmitter m_Spark2;

	private exSprite m_ThisSprite;

	private float m_DeltaTime;

	private float m_AddTime;

	private float m_AddTimeLimit;

	private Vector3 m_StartPos;

	private bool m_DisableFlag;

	private float m_RandomY;

	private Vector3 m_GoalPos;

	private Vector2 m_DefaultScale;

	[SerializeField]
	private Vector2 m_GoalScale = new Vector2(2f, 2f);

	private bool m_WaitAnimationFlag;

	private float m_AddTime_W;

	private ItemList m_Item;

	private System.Action<ItemList> m_OnFinish;

	/// <summary>
	/// Call this before progress reaches 2. Without it, the finish step only destroys the object.
	/// </summary>
	public void RegisterCallback(ItemList item, System.Action<ItemList> onFinish)
	{
		m_Item = item;
		m_OnFinish = onFinish;
	}

	private void Start()
	{
		m_ThisSprite = base.GetComponent<exSprite>();
		m_StartPos = base.transform.localPosition;
		m_RandomY = Random.Range(-0.1f, 0.1f);
		// The goal is fixed in Start from the starting local position, so moving the object later
		// does not shift it.
		m_GoalPos = new Vector3(m_StartPos.x, m_StartPos.y + 300f, m_StartPos.z);
		m_AddTime = 0.001f;
		m_AddTimeLimit = 0.02f;
		m_WaitAnimationFlag = true;
		m_AddTime_W = 0.05f;
	}

	private void Update()
	{
		InAnimation();
	}

	private void WaitAnimation()
	{
		m_DeltaTime += m_AddTime_W;
		base.transform.localPosition = Vector3.Slerp(m_StartPos, new Vector3(m_StartPos.x - 20f, m_StartPos.y - 5f, m_StartPos.z), m_DeltaTime);
		if (m_DeltaTime >= 1f)
		{
			m_DeltaTime = 0f;
			m_WaitAnimationFlag = false;
			m_StartPos = base.transform.localPosition;
		}
	}

	private void InAnimation()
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
		base.transform.localPosition = Vector3.Slerp(m_StartPos, m_GoalPos, m_DeltaTime);
		// m_DefaultScale is never assigned, so the scale grows from (0,0). Halfway, with the
		// default goal of (2,2), it is (1,1).
		m_ThisSprite.scale = Vector2.Lerp(m_DefaultScale, m_GoalScale, m_DeltaTime);
		if (m_DeltaTime > 1f && !m_DisableFlag)
		{
			m_DisableFlag = true;
			GetComponent<exSprite>().color = Color.clear;
		}
		else if (m_DeltaTime > 2f)
		{
			m_DeltaTime = 0f;
			// The callback runs before Destroy, while this object still exists.
			if (m_OnFinish != null)
			{
				m_OnFinish(m_Item);
			}
			Object.Destroy(base.gameObject);
		}
	}
}
