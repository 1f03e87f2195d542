using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The special present rates that orders use: during an order present event the server's rates
/// (OrderPresentSettingsModel), otherwise the game's table (GameController.m_SpecialPresentRateList).
/// The list is kept until ClearCache, which the game calls when the event ends.
/// </summary>
public class OrderPresentSettings
{
	private static OrderPresentSettings m_Instance = null;
	private OrderPresentSettings() {}

	public static OrderPresentSettings I {
		get {
			if (m_Instance == null) {
				m_Instance = new OrderPresentSettings();
			}
			return m_Instance;
		}
	}

	private List<SpecialPresentRateParam.InnerClass> m_Cache;

	public List<SpecialPresentRateParam.InnerClass> SPECIAL_PRESENT_RATE_PARAMS {
		get {
			if (m_Cache == null) {
				if (EventController.IsOrderPresentEvent()) {
					m_Cache = OrderPresentSettingsModel.ORDER_PRESENT_RATE_PARAMS;
				} else if (GameController.sInstance != null && GameController.sInstance.m_SpecialPresentRateList != null) {
					m_Cache = GameController.sInstance.m_SpecialPresentRateList.Param;
				} else {
					// No table yet: no presents, and nothing is kept so the table is read once it is there.
					return new List<SpecialPresentRateParam.InnerClass>();
				}
			}
			return m_Cache;
		}
	}

	public void ClearCache()
	{
		m_Cache = null;
	}
}
