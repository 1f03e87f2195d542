using UnityEngine;

/// <summary>
/// 小屋の家畜1匹. Hungry (NONE) it takes its food (CheckType), grows for GrowTime seconds from m_CareTime and then
/// leaves its product in the shed (FINISH) until the shed's product is collected.
/// </summary>
public class AnimalManager : MonoBehaviour
{
	public enum AnimalState { NONE, EATED, GROW, GROWING, FINISH }

	public enum AnimalType { CHICKEN, BEE, COW, PIG }

	public AnimalState m_State = AnimalState.NONE;
	public AnimalType m_AnimalType;
	public ItemListProperty m_GrowItem = ItemList.NONE;   // 生産物
	public ItemListProperty m_FoodItem = ItemList.NONE;   // えさ
	public int m_ProperId;
	public long m_CareTime;
	public float m_FixedTime;
	public Transform m_Parent;
	public GameObject m_PopUp;
	public ParticleEmitter m_Effect;

	/// <summary>
	/// 成長時間(秒): the wait time of the product.
	/// </summary>
	public float GrowTime
	{
		get { return (int)m_GrowItem < 0 ? 0f : GameController.sInstance.m_ItemList.Param[(int)m_GrowItem].WaitTime; }
	}

	private void Awake()
	{
		if (m_Parent == null && transform.parent != null) m_Parent = transform.parent.parent;
	}

	public void FirstStartSet()
	{
		m_State = AnimalState.NONE;
		m_CareTime = 0;
		m_FixedTime = 0f;
	}

	public void SetStart() { FirstStartSet(); }

	public void CreateEffect()
	{
		if (m_Effect != null) m_Effect.Emit();
	}

	/// <summary>
	/// Whether the item is this animal's food.
	/// </summary>
	public bool CheckAnimal(string item) { return m_FoodItem.ToString() == item; }

	/// <summary>
	/// えさやり: a hungry animal given its food eats one of it and starts growing.
	/// </summary>
	public bool CheckType(string type)
	{
		if (!CheckAnimal(type) || m_State != AnimalState.NONE) return false;
		PlayerController.AddItemCount(m_FoodItem, -1);
		UIController.SetAnimalItemCount(m_FoodItem);
		m_CareTime = GameController.GetNowTime();
		m_FixedTime = 0f;
		m_State = AnimalState.EATED;
		TutorialController.OnFeed(this);
		return true;
	}

	public int GetRemainingTime()
	{
		if (m_State == AnimalState.NONE || m_State == AnimalState.FINISH) return 0;
		return Mathf.Max(0, Mathf.CeilToInt(GrowTime - m_FixedTime));
	}

	/// <summary>
	/// Called every frame by the shed; isInside tells whether the shed is on screen.
	/// </summary>
	public void UpdateInternal(bool isInside)
	{
		if (m_State == AnimalState.NONE || m_State == AnimalState.FINISH) return;
		m_FixedTime = GameController.GetDiffTime(m_CareTime);
		float growTime = GrowTime;
		if (m_FixedTime >= growTime)
		{
			m_State = AnimalState.FINISH;
			DomesticAnimalManager domestic = m_Parent != null ? m_Parent.GetComponent<DomesticAnimalManager>() : null;
			if (domestic != null) domestic.SetCompletionItem();
			if (isInside) CreateEffect();
			TutorialController.OnGrowth(this);
		}
		else if (m_FixedTime >= growTime / 2f)
		{
			m_State = AnimalState.GROWING;
		}
		else if (m_FixedTime >= 1f)
		{
			m_State = AnimalState.GROW;
		}
	}

	public void SkipTime()
	{
		if (m_State == AnimalState.NONE || m_State == AnimalState.FINISH) return;
		m_CareTime = GameController.GetNowTime() - (long)(GrowTime * 10000000L);
	}

	/// <summary>
	/// Every growing animal of the sheds of the same kind.
	/// </summary>
	public void SkipTimeAll()
	{
		foreach (var animal in FindObjectsOfType<AnimalManager>())
		{
			if (animal.m_AnimalType == m_AnimalType) animal.SkipTime();
		}
	}

	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
		int count = 1;
		if (isSkipAll)
		{
			count = 0;
			foreach (var animal in FindObjectsOfType<AnimalManager>())
			{
				if (animal.m_AnimalType == m_AnimalType && 0 < animal.GetRemainingTime()) count++;
			}
		}
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_animal.ToString(), m_GrowItem.ToString(), m_Parent != null ? m_Parent.name : name, count, useRuby);
	}
}
