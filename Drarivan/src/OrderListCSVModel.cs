/*
 * Holds the ORDER_LISTPARTS list, which starts empty and can be replaced from a
 * ServerParameterModel.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class OrderListCSVModel
{
	public List<OrderListPartsModel> ORDER_LISTPARTS = new List<OrderListPartsModel>();

	public OrderListCSVModel()
	{
	}

	/// <summary>
	/// A null param returns early and keeps the current list. Otherwise the list is replaced by the
	/// param's list, and DumpOrderListParts runs only when that list is non-null.
	/// </summary>
	public void SetServerParameters(ServerParameterModel param = null, bool boot = false)
	{
		if (param == null)
		{
			return;
		}
		ORDER_LISTPARTS = param.ORDER_LISTPARTS;
		if (ORDER_LISTPARTS != null)
		{
			DumpOrderListParts();
		}
	}

	private void DumpOrderListParts()
	{
	}
}
