/*
 * Draws board orders and completion bonuses for the order-board event. Setup stores the item and
 * bonus tables and builds the candidate list for a player level. Lot rebuilds that list only when
 * the level changes, then draws distinct items without replacement, each with a random count.
 * LotBonus first rolls whether any bonus appears, then makes two weighted picks: a group, then a
 * bonus inside that group.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventBoardOrderLottery
{
	public class Order
	{
			public ItemList	itemID;
			public int		count;
	}

	private BoardOrderItemModel		m_itemParams;
	private BoardOrderCompleteModel	m_bonusParams;
	private int		m_lotLevel;
	/// <summary>
	/// Items whose unlock level and table maxLevel bracket m_lotLevel, cached for that level.
	/// </summary>
	private List<ItemList>	m_lotList = new List<ItemList>();

	public void Setup(BoardOrderItemModel _item, BoardOrderCompleteModel _bonus, int _level)
	{
		m_itemParams = _item;
		m_bonusParams = _bonus;
		UpdateLotItems(_level);
	}

	public List<Order> Lot(int _level, int _num, List<ItemList> _blackList)
	{
		List<Order> result = new List<Order>();
		UpdateLotItems(_level);
		
		// Works on a copy so the cached list keeps every candidate; removing each pick stops an
		// item from appearing twice in one draw.
		List<ItemList> tmpLotList = new List<ItemList>(m_lotList);
		if(_blackList != null)
		{
			//除外リストから外してやる
			foreach(var item in _blackList)
			{
				tmpLotList.Remove(item);
			}
		}
		
		for(int i = 0; i < _num && tmpLotList.Count > 0; i++)
		{
			int lotNo = Random.Range(0, tmpLotList.Count);
			Order order = new Order();
			
			order.itemID = tmpLotList[lotNo];
			// Unity's integer Random.Range excludes its upper bound, hence maxCount + 1, so that
			// maxCount itself can be drawn.
			order.count	 = Random.Range(m_itemParams.paramList[(int)order.itemID].minCount, m_itemParams.paramList[(int)order.itemID].maxCount + 1);
			
			result.Add(order);
			
			//消す
			tmpLotList.RemoveAt(lotNo);
		}
		
		return result;
	}

	public List<BoardOrderCompleteModel.ItemData> LotBonus()
	{
		//とりあえずまずはアイテムがでるかどうかの抽選
		int result = Random.Range(1, 101);
		
		//<=なので、抽選数１０、設定１の場合１の時アイテムが出る系
		//０の場合はこのブロックは通過しない
		if(result <= m_bonusParams.itemRate)
		{
			//重み抽選
			int selectedGroupNo = -1;
			int totalLotWeight = 0;
			//全てのグループから選択
			foreach(var i in m_bonusParams.groupList)
			{
				totalLotWeight += i.Value.weight;
			}
			
			if(totalLotWeight > 0)
			{
				// Weighted pick: draw 1..total, then subtract each weight in order until the draw
				// reaches zero or below. With weights 3 and 7 and a draw of 5: 5-3=2, then 2-7=-5,
				// so the second group is chosen.
				int remainingWeight = Random.Range(1, totalLotWeight + 1);
				foreach(var i in m_bonusParams.groupList)
				{
					remainingWeight -= i.Value.weight;
					if(remainingWeight <= 0)
					{
						//取得
						selectedGroupNo = i.Key;
						break;
					}
				}
			}
			
			if(selectedGroupNo >= 0)
			{
				//決定したグループから選択
				BoardOrderCompleteModel.GroupData group = m_bonusParams.groupList[selectedGroupNo];
				
				int totalBonusWeight = 0;
				foreach(var i in group.bonusList)
				{
					totalBonusWeight += i.weight;
				}
				
				if(totalBonusWeight > 0)
				{
					int remainingWeight = Random.Range(1, totalBonusWeight + 1);
					foreach(var i in group.bonusList)
					{
						remainingWeight -= i.weight;
						if(remainingWeight <= 0)
						{
							//取得してやる
							return i.itemList;
						}
					}
				}
			}
		}
		return null;
	}

	private void UpdateLotItems(int _level)
	{
		// Skips the rebuild when the level matches the cached one.
		if(m_lotLevel == _level)
		{
			return;
		}
		
		m_lotLevel = _level;
		m_lotList.Clear();
		foreach(var i in	m_itemParams.paramList)
		{
			ItemListParam.InnerClass param = GameController.GetItemParam((ItemList)i.Key);
			if(m_lotLevel >= param.UnLockLevel && m_lotLevel <= i.Value.maxLevel)
			{
				m_lotList.Add((ItemList)i.Key);
			}
		}
	}
}
