/*
 * Keeps the local evolution level of the event reward item in step with the server, and reports
 * the event's reward state. UpdateEvolvedState asks the server only when the item is not at LEVEL2
 * and the event's total points differ from the last stored checkpoint. The reply sets the level
 * and stores the server's point as the new checkpoint.
 */
using System;
using UnityEngine;
using Drarivan;

public static class Alpaca17EventUtil
{
	public enum STATE
	{
		NONE = 0,
		LEVEL1 = 1,
		LEVEL2 = 2,
		LEVEL3 = 3,
		LEVEL4 = 4,
		LEVEL5 = 5,
	}
	static private int m_EventType = 12;
	static private ItemList m_EventItem = ItemList.ALPACA17EVENTREWARD;

    // recv from Server
	static private Action<DecoHasEvolvedRecvModel> m_CbGetState = null;
	static public void UpdateEvolvedState()
	{
		if(EvolutionItemController.GetItemLevel(m_EventItem) == EvolutionItemController.Level.LEVEL2) {
			return;
		}

		int nowScore = ScoreEventPrefsAccessor.GetTotalPoint(m_EventType);
		if(ScoreEventPrefsAccessor.IsUpdateCheckPointSame(m_EventType, nowScore)) {
			return;
		}

		if(m_CbGetState == null) {
			// The callback is built once and reused by every later request.
			m_CbGetState = (DecoHasEvolvedRecvModel _recv) => {
				EvolutionItemController.SetItemLevel(m_EventItem, _recv.hasEvolved ? EvolutionItemController.Level.LEVEL2 : EvolutionItemController.Level.LEVEL1);
				ScoreEventPrefsAccessor.SetUpdateCheckPoint(m_EventType, _recv.point);
			};
		}
		WebRequest.sInstance.DecoHasEvolved(m_EventType, m_CbGetState);
	}

	public static STATE GetRewardState()
	{
		return (STATE)EventBreedManager.GetStateLevel(m_EventItem, m_EventType);
	}
}
