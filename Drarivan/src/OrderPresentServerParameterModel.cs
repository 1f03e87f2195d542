using System;

/// <summary>
/// The order present event parameters of the boot's /parameter/get, kept until the game scene
/// applies them (SetOrderPresentParameters).
/// </summary>
[Serializable]
public class OrderPresentServerParameterModel
{
	private bool m_IsEnable;
	private ServerParameterModel m_Param;

	public bool IsEnable
	{
		get { return m_IsEnable; }
		set { m_IsEnable = value; }
	}

	public void SetServerOrderPresentParameters(ServerParameterModel param = null, bool boot = false)
	{
		m_Param = param;
		IsEnable = param != null;
	}

	/// <summary>
	/// Hands the kept parameters to the event timer and the present rates; nothing while disabled.
	/// </summary>
	public void SetOrderPresentParameters()
	{
		if (!IsEnable)
		{
			return;
		}
		EventController.ORDER_PRESENT_EVENT_REMAINING = m_Param.ORDER_PRESENT_EVENT_REMAINING;
		OrderPresentSettingsModel.SetServerParameters(m_Param);
	}
}
