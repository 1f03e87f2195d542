/*
 * Runs the order-board event: up to six order slots, of which the first unlockLevel are open. Each
 * open slot asks for a drawn item and count, and pays coin, experience and event coin when it is
 * delivered. Setup finds the event's model and its saved state, and builds and draws a fresh board
 * when none is saved. Lot fills empty open slots through EventBoardOrderLottery, GivePresent pays
 * out one slot, and ExtendOrder opens one more slot. All board state lives in the save data
 * object, which GetSaveData hands out.
 */
using UnityEngine;
using System.Collections.Generic;

//伝票イベント専用の処理マネージャ
public class EventBoardOrder : MonoBehaviour
{
	private int m_maxOrderCount;
	private BoardOrderEventModel m_eventData;
	private BoardOrderEventSaveData m_saveData;
	private EventBoardOrderLottery m_lottery = new EventBoardOrderLottery();

	public BoardOrderEventModel GetEventData()
	{
		return m_eventData;
	}

	public List<BoardOrderEventSaveData.BoardInfo> GetOrderList()
	{
		return m_saveData.boardList;
	}

	public int GetUnlockLevel()
	{
		return m_saveData.unlockLevel;
	}

	public float GetRestTime()
	{
		return m_saveData.nextTime;
	}

	public List<BoardOrderEventSaveData.CompleteBonus> GetBonusItemList()
	{
		return m_saveData.bonusList;
	}

	public int GetBonusEventCoin()
	{
		return m_saveData.bonusEventCoin;
	}

	/// <summary>
	/// Returns false only when the event list is null or empty; an event type with no match still
	/// returns true.
	/// </summary>
	public bool Setup(int _eventType, List<BoardOrderEventSaveData> _saveData)
	{
		// Six is the slot count used for new save data and the cap for ExtendOrder.
		m_maxOrderCount = 6;
		
		List<BoardOrderEventModel> datas = EventController.sInstance.GetBoardOrderEvent();
		if(datas == null || datas.Count <= 0)
		{
			//もしないなら、処理中断
			return false;
		}
		
		//まず本物のデータを取得=そのイベントと入力されたイベントIDが一致するやつ
		foreach(var i in datas)
		{
			if(i.eventType == _eventType)
			{
				m_eventData = i;
				break;
			}
		}
		
		if(m_eventData != null)
		{
			m_lottery.Setup(m_eventData.item, m_eventData.bonus, PlayerController.GetLevel());

			// Save data already held is kept across repeated Setup calls. The passed list is
			// matched by eventID, not by event type.
			if(m_saveData == null)
			{
				if(_saveData != null && _saveData.Count > 0)
				{
					foreach(var i in _saveData)
					{
						if(i.eventID == m_eventData.eventID)
						{
							m_saveData = i;
							break;
						}
					}
				}
				if(m_saveData == null)
				{
					// No saved board exists for this event, so one is built with every slot empty,
					// then all open slots and the completion bonuses are drawn.
					m_saveData = new BoardOrderEventSaveData();
					InitSaveData(m_eventData.eventID, _eventType, m_maxOrderCount);
					//新規で地盤データが必要、んじゃ抽選
					Lot(true);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// With isNewOrder, every slot is cleared and redrawn, and new completion and event-coin
	/// bonuses are drawn. Without it, only open slots still at itemID -1 are filled. Items already
	/// on the board go in as a blacklist so they are not drawn again.
	/// </summary>
	public void Lot(bool isNewOrder)
	{
		if(isNewOrder == true)
		{
			for(int i = 0 ; i < m_saveData.boardList.Count; i++)
			{
				m_saveData.boardList[i].itemID = -1;
			}
		}
		
		List<int> targetNo = new List<int>();
		List<ItemList> blackList = new List<ItemList>();
		for(int i = 0; i < m_saveData.unlockLevel; i++)
		{
			// Guards against an unlockLevel larger than the slot count.
			if(i < m_saveData.boardList.Count)
			{
				//既に抽選されるた伝票は候補から弾く
				//伝票への割り当て結果を反映する
				if(m_saveData.boardList[i].itemID == -1)
				{
					targetNo.Add(i);
				}
				else
				{
					blackList.Add((ItemList)m_saveData.boardList[i].itemID);
				}
			}
		}
		
		//抽選クラスに抽選を依頼する
		List<EventBoardOrderLottery.Order> result = m_lottery.Lot(PlayerController.GetLevel(), targetNo.Count, blackList);
		// The lottery returns fewer orders than asked when it runs out of candidates; the loop
		// below then fills only as many slots as it got, leaving the rest at -1.
		if(result.Count != targetNo.Count)
		{
			Debug.LogError("Error!");
		}
		
		for(int i = 0 ; i < targetNo.Count && i < result.Count ; i++)
		{
			int no = targetNo[i];
			ItemList itemID = result[i].itemID;
			int count = result[i].count;
			
			ItemListParam.InnerClass param = GameController.GetItemParam(itemID);
			BoardOrderItemModel.Item itemOption = m_eventData.item.paramList[(int)itemID];
			
			// Each reward is scaled per unit, truncated, then multiplied by count. For example,
			// SellMoney 15 with coinRate 1.5 and count 3 gives (int)22.5 = 22, times 3 = 66.
			int coin = (int)(param.SellMoney * itemOption.coinRate) * count;
			int exp = (int)(param.ExperiencePoint * itemOption.expRate) * count;
			// Event coin passes through the event-wide coinToEventRate as well as the item's own
			// rate.
			int eventCoin = (int)(param.SellMoney * m_eventData.coinToEventRate * itemOption.evCoinRate) * count;
			
			//セーブデータを直接反映
			m_saveData.boardList[no].itemID = (int)itemID;
			m_saveData.boardList[no].itemCount = count;
			m_saveData.boardList[no].coin = coin;
			m_saveData.boardList[no].exp = exp;
			m_saveData.boardList[no].eventCoin = eventCoin;
			m_saveData.boardList[no].isComplete = false;
		}
		
		//新規抽選時には完了ボーナスの抽選もする
		if(isNewOrder)
		{
			UpdateCompleteBonus();
			UpdateEventCoinBonus();
		}
	}
	
	// 納品可能か確認し、足りないアイテム番号リストを戻り値として返す
	public List<int> CheckPresent(List<int> _noList)
	{
		List<int> shortList = null;
		foreach(var no in _noList)
		{
			BoardOrderEventSaveData.BoardInfo info = m_saveData.boardList[no];
			if(PlayerController.GetItemCount((ItemList)info.itemID) < info.itemCount)
			{
				if(shortList == null)
				{
					shortList = new List<int>();
				}
				shortList.Add(no);
			}
		}
		return shortList;
	}

	/// <summary>
	/// Pays the slot's exp and coin into both the real and the dummy counters. The delivered items
	/// are not taken from stock here, and the slot's eventCoin is not paid.
	/// </summary>
	public bool GivePresent(int no)
	{
		if(no >= m_saveData.boardList.Count)
		{
			//届かないので中断
			return false;
		}

		BoardOrderEventSaveData.BoardInfo info = m_saveData.boardList[no];
		if(PlayerController.GetItemCount((ItemList)info.itemID) < info.itemCount)
		{
			Debug.LogError("Shortage Item... " + ItemNameCache.ToStringCache((ItemList)info.itemID));
			return false;
		}
		//ここではサーバへの通知は行わない
		PlayerController.AddExperience(info.exp);
		PlayerController.AddDummyExperience(info.exp);
		PlayerController.AddMoney(info.coin, false, "GivePresent");
		PlayerController.AddDummyMoney(info.coin, true);

		//フラグたてて保存
		info.isComplete = true;
		return true;
	}

	/// <summary>
	/// Only open slots count; slots at or beyond unlockLevel are ignored.
	/// </summary>
	public bool IsOrderComplete()
	{
		for(int i = 0; i < m_saveData.unlockLevel; i++)
		{
			if(m_saveData.boardList[i].isComplete == false)
			{
				return false;
			}
		}
		return true;
	}

	public void SkipTime()
	{
	}
	
	public void ResetOrder()
	{	
	}
	
	/// <summary>
	/// Draws for the empty open slots, including the new one, then recomputes the event-coin bonus
	/// over the larger set. Once six slots are open, it does nothing.
	/// </summary>
	public void ExtendOrder()
	{
		if(m_saveData.unlockLevel < m_maxOrderCount)
		{
			m_saveData.unlockLevel++;
			Lot(false);
		
			UpdateEventCoinBonus();
		}
	}
	
	public BoardOrderEventSaveData GetSaveData()
	{
		return m_saveData;
	}

	public void RecvCompleteBonus()
	{
	}

	/// <summary>
	/// unlockLevel starts at 1 and gains one for each extendList entry whose count is 0. For
	/// example, counts {0, 0, 100} give 3.
	/// </summary>
	private void InitSaveData(int _eventID, int _eventType, int _maxCount)
	{
		//デフォのアンロック数は1、より大きい場合を各々で計算する。
		m_saveData.unlockLevel = 1;
		foreach(var i in m_eventData.extendList)
		{
			if(i.count == 0)
			{
				m_saveData.unlockLevel++;
			}
		}
		
		m_saveData.eventID = _eventID;
		m_saveData.nextTime = 0.0f;
		for(int i = 0; i < _maxCount; i++)
		{
			BoardOrderEventSaveData.BoardInfo info = new BoardOrderEventSaveData.BoardInfo();
			info.coin = 0;
			info.exp = 0;
			info.eventCoin = 0;
			info.isComplete = false;
			info.itemCount = 0;
			info.itemID = -1;
			m_saveData.boardList.Add(info);
		}
	}
	
	//追加データ
	private void UpdateCompleteBonus()
	{
		// LotBonus returns null when no bonus comes out. Results are appended to bonusList, which
		// is not cleared here.
		List<BoardOrderCompleteModel.ItemData> get = m_lottery.LotBonus();
		if(get != null)
		{
			foreach(var i in get)
			{
				BoardOrderEventSaveData.CompleteBonus item = new BoardOrderEventSaveData.CompleteBonus();
				item.itemID = i.itemID;
				item.itemCount = i.itemCount;
				m_saveData.bonusList.Add(item);
			}
		}
	}

	//イベントボーナスの追加数値をちょうだいする。
	private void UpdateEventCoinBonus()
	{
		// totalRate is indexed by the number of open slots minus one. Type 0 multiplies the summed
		// event coin of the open slots by the rate, so slots worth 40 and 60 at rate 0.5 give 50.
		// Any other type uses the rate itself as a flat amount. A rate of 0 or less leaves the
		// previous bonus unchanged.
		float param = m_eventData.bonus.evCoinRateList.totalRate[m_saveData.unlockLevel - 1];
		if(param > 0)
		{
			int value = 0;
			if(m_eventData.bonus.evCoinRateList.type == 0)
			{
				for(int i = 0; i < m_saveData.unlockLevel; i++)
				{
					value += m_saveData.boardList[i].eventCoin;
				}
				value = (int)(value * param);
			}
			else
			{
				value = (int)param;
			}
			
			m_saveData.bonusEventCoin = value;
		}
	}
}
