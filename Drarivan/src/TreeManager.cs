/*
 * Every live tree registers in a static list, so ReloadTreeList can set each tree's state after
 * loading and tell the cats which fruit kinds are still growing. Watering stamps a plant time, and
 * each frame UpdateGrowth turns the elapsed time into m_FixedTime. The tree moves from Step2 to
 * Step3 at half the item's WaitTime and to FINISH at the full WaitTime, when it fills
 * m_RemainingFruits and shows its fruit. After a cut, CheckFruit reads which fruit objects are
 * still active. Once none is, the harvest count rises and the tree waits or dies. The skip methods
 * move the plant time back so that the next update finishes growing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 果樹. Watered (SetGrowStart) it grows through Step2 and Step3 to FINISH, when its fruits hang; once they are all cut it
/// waits for water again. After MAX_HARVEST harvests it dies; a signboard (SetSign) lets a traveler make it grow again.
/// </summary>
public class TreeManager : MonoBehaviour
{
	public enum TreeState { NONE, Step2, Step3, FINISH, WAIT, DIE, ASPHYXIA, SIGN_REGROW }

	/// <summary>
	/// CheckFruit sets DIE on the harvest that brings the count to 5. ReloadTreeList sets DIE for
	/// any count of 5 or more unless a sign is up.
	/// </summary>
	private const int MAX_HARVEST = 5;

	private static List<TreeManager> s_Trees = new List<TreeManager>();

	public TreeState m_State = TreeState.NONE;
	public ItemListProperty m_GrowItem = ItemList.NONE;
	public List<exSprite> m_Fruits = new List<exSprite>();
	/// <summary>
	/// Each slot is 1 while that fruit hangs and 0 once it is cut. At FINISH, slots past
	/// m_Fruits.Count stay 0, and fruits past the 8 slots are never shown.
	/// </summary>
	public int[] m_RemainingFruits = new int[8];
	public int m_HarvestCount;
	public long m_PlantTime;
	public float m_FixedTime;
	public int m_EventFruitCount;
	public bool m_isSign;
	public bool m_isRegrow;
	public ObjectManager m_ThisObjectManager;

	public bool LockedPopUp { get; set; }

	private void Awake()
	{
		if (m_ThisObjectManager == null) m_ThisObjectManager = GetComponent<ObjectManager>();
		// The Contains check keeps a tree from being listed twice.
		if (!s_Trees.Contains(this)) s_Trees.Add(this);
	}

	private void OnDestroy() { s_Trees.Remove(this); }

	/// <summary>
	/// Brings the state and the hanging fruits of every tree in line with the loaded data.
	/// </summary>
	public static void ReloadTreeList()
	{
		// Destroyed trees compare equal to null in Unity, so they are dropped before the loop
		// touches their fields.
		s_Trees.RemoveAll(t => t == null);
		foreach (var tree in s_Trees)
		{
			// A sign takes priority over death. A planted tree still at NONE resumes at Step2, and
			// the UpdateGrowth call below moves it on from the real elapsed time: with WaitTime 60
			// and 40 elapsed it becomes Step3.
			if (tree.m_isSign) tree.m_State = TreeState.SIGN_REGROW;
			else if (tree.m_HarvestCount >= MAX_HARVEST) tree.m_State = TreeState.DIE;
			else if (tree.m_PlantTime > 0 && tree.m_State == TreeState.NONE) tree.m_State = TreeState.Step2;
			tree.UpdateGrowth();
			tree.ShowFruits();
		}
		// One cat goes back to watering each kind of fruit still growing.
		var kinds = new HashSet<ItemList>();
		// HashSet.Add returns false for a kind already seen, so two growing trees of the same
		// fruit resume only one cat.
		foreach (var tree in s_Trees)
			if ((tree.m_State == TreeState.Step2 || tree.m_State == TreeState.Step3) && kinds.Add(tree.m_GrowItem)) CatController.ResumeTreeGrow(tree.m_GrowItem);
	}

	public float GetGrowTime()
	{
		// A negative item value gives a grow time of 0, so a growing tree with such an item
		// finishes on its next update.
		if ((int)m_GrowItem < 0) return 0f;
		return GameController.sInstance.m_ItemList.Param[(int)m_GrowItem].WaitTime;
	}

	public int GetRemainingTime()
	{
		if (m_State != TreeState.Step2 && m_State != TreeState.Step3) return 0;
		// For example, with WaitTime 60 and m_FixedTime 12.3, this returns ceil(47.7) = 48. Any
		// state other than growing returns 0.
		return Mathf.Max(0, Mathf.CeilToInt(GetGrowTime() - m_FixedTime));
	}

	/// <summary>
	/// 水やり.
	/// </summary>
	public void SetGrowStart()
	{
		m_PlantTime = GameController.GetNowTime();
		m_FixedTime = 0f;
		m_State = TreeState.Step2;
		TutorialController.OnTreeGrowStart(this);
		CatController.TreeGrow(transform.localPosition, m_GrowItem);
	}

	public void SetWait()
	{
		m_State = TreeState.WAIT;
		ShowFruits();
	}

	private void Update() { UpdateGrowth(); }

	private void UpdateGrowth()
	{
		if (m_State != TreeState.Step2 && m_State != TreeState.Step3) return;
		// The time difference is divided by 10,000,000 to match the unit of WaitTime. For example,
		// a difference of 300,000,000 gives 30, which is Step3 for a WaitTime of 60.
		m_FixedTime = (GameController.GetNowTime() - m_PlantTime) / 10000000f;
		float growTime = GetGrowTime();
		if (m_FixedTime >= growTime)
		{
			m_State = TreeState.FINISH;
			// For example, 3 fruit sprites give the slots 1,1,1,0,0,0,0,0.
			for (int i = 0; i < m_RemainingFruits.Length; i++) m_RemainingFruits[i] = i < m_Fruits.Count ? 1 : 0;
			ShowFruits();
			TutorialController.OnGrowth(this);
		}
		else if (m_FixedTime >= growTime / 2f)
		{
			m_State = TreeState.Step3;
		}
	}

	private void ShowFruits()
	{
		for (int i = 0; i < m_Fruits.Count; i++)
		{
			if (m_Fruits[i] == null) continue;
			bool hanging = m_State == TreeState.FINISH && i < m_RemainingFruits.Length && m_RemainingFruits[i] > 0;
			m_Fruits[i].gameObject.SetActive(hanging);
			var collider = m_Fruits[i].GetComponent<BoxCollider>();
			if (collider != null) collider.enabled = hanging;
		}
	}

	/// <summary>
	/// After a fruit is cut: records which still hang, and once none does the harvest ends.
	/// </summary>
	public void CheckFruit()
	{
		bool any = false;
		for (int i = 0; i < m_Fruits.Count && i < m_RemainingFruits.Length; i++)
		{
			// This reads activeSelf, so the cut fruit must already be deactivated when this runs,
			// or it still counts as hanging.
			m_RemainingFruits[i] = m_Fruits[i] != null && m_Fruits[i].gameObject.activeSelf ? 1 : 0;
			any |= m_RemainingFruits[i] > 0;
		}
		if (any) return;
		m_HarvestCount++;
		m_State = m_HarvestCount >= MAX_HARVEST ? TreeState.DIE : TreeState.WAIT;
	}

	public void SkipTime()
	{
		if (m_State != TreeState.Step2 && m_State != TreeState.Step3) return;
		// The plant time is moved back by exactly the grow time, so the next UpdateGrowth sees
		// m_FixedTime >= growTime and sets FINISH. The state is left alone here.
		m_PlantTime = GameController.GetNowTime() - (long)(GetGrowTime() * 10000000L);
	}

	public void SkipTimeAll()
	{
		foreach (Transform t in GameController.sInstance.m_ValuableTreeBox.transform)
		{
			var tree = t.GetComponent<TreeManager>();
			// The two fruit kinds are matched by their names as text. This tree is included when
			// it sits under m_ValuableTreeBox.
			if (tree != null && tree.m_GrowItem.ToString() == m_GrowItem.ToString()) tree.SkipTime();
		}
	}

	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
		int count = 1;
		if (isSkipAll)
		{
			count = 0;
			foreach (Transform t in GameController.sInstance.m_ValuableTreeBox.transform)
			{
				var tree = t.GetComponent<TreeManager>();
				// Only trees of the same fruit that still show remaining time are counted.
				if (tree != null && tree.m_GrowItem.ToString() == m_GrowItem.ToString() && 0 < tree.GetRemainingTime()) count++;
			}
		}
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_fruit.ToString(), m_GrowItem.ToString(), gameObject.name, count, useRuby);
	}

	#region 再生
	public void SetSign()
	{
		m_isSign = true;
		m_State = TreeState.SIGN_REGROW;
	}

	public void DestroyRegrowSign()
	{
		m_isSign = false;
		m_isRegrow = false;
		// The tree goes back to DIE only while the sign state is still on.
		if (m_State == TreeState.SIGN_REGROW) m_State = TreeState.DIE;
	}

	public void RegistRegrow() { m_isRegrow = true; }

	public bool IsRegistRegrow() { return m_isRegrow; }

	/// <summary>
	/// A traveler brings the tree back: its harvests start again.
	/// </summary>
	public void SetRegrow()
	{
		m_HarvestCount = 0;
		m_isSign = false;
		m_isRegrow = false;
		m_State = TreeState.WAIT;
	}

	public void UpdateRegrow()
	{
		if (m_isSign) m_State = TreeState.SIGN_REGROW;
		ShowFruits();
	}
	#endregion
}
