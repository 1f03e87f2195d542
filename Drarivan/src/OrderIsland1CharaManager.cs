/*
 * Holds the per-visitor state that a cat manager works on: its character, looks, rolled presents,
 * seed and order id, plus static lot settings shared by every cat. The subclass fills these fields
 * when it sets up a cat and reads them back when saving.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrderIsland1CharaManager : MonoBehaviour
{
	public SoundManager.SE m_VoidId;

	public CatLooks m_CatLooks;

	public OrderIsland1Character m_Character;

	/// <summary>
	/// Static, so the value is shared by every cat.
	/// </summary>
	public static bool m_CertainlyGetSpecialItem;

	public List<OrderShopModel.SpecialPresent> m_SpecialItemList = new List<OrderShopModel.SpecialPresent>();

	public int m_RndSeed;

	/// <summary>
	/// -1 means no order has been assigned yet.
	/// </summary>
	public int m_OrderId = -1;

	public static List<ServerParameterModel.LotItem> LotItemList;

	public Transform GetCharaTrans()
	{
		if (m_Character == null)
		{
			return null;
		}
		return m_Character.transform;
	}

	public static void SetCertainlyGetSpecialItem()
	{
		m_CertainlyGetSpecialItem = true;
	}

	/// <summary>
	/// Shuffles the list in place by swapping each slot, from the end backward, with a random slot
	/// at or before it, and returns the same list. A list of 0 or 1 items is left unchanged.
	/// </summary>
	private List<SpecialPresentRateParam.InnerClass> ListShuffle(List<SpecialPresentRateParam.InnerClass> presentList)
	{
		System.Random random = new System.Random();
		int remaining = presentList.Count;
		while (remaining > 1)
		{
			remaining--;
			int index = random.Next(remaining + 1);
			SpecialPresentRateParam.InnerClass value = presentList[index];
			presentList[index] = presentList[remaining];
			presentList[remaining] = value;
		}
		return presentList;
	}
}
