/*
 * Holds the item-get-count event list taken from server parameters.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ItemGetCountEventMasterServerTempModel
{
	public List<ItemGetCountEventMasterServerModel> EVENT_LISTPARTS = new List<ItemGetCountEventMasterServerModel>();

	public void SetServerParameters(ServerParameterModel param = null, bool boot = false)
	{
		// Callers must pass a non-null param; the list reference is taken as-is and may be null.
		EVENT_LISTPARTS = param.ITEM_GET_COUNT_EVENT_LIST;
		if (EVENT_LISTPARTS != null)
		{
			DumpOrderListParts();
		}
	}

	private void DumpOrderListParts()
	{
	}
}
