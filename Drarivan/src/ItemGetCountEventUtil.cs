/// <summary>
/// Counts items collected during item-get-count events and reports the totals to the server.
/// AddItemGetCount looks up the item's ObjectId in EventController.ITEM_GET_COUNT_EVENT_LIST. When
/// that event is time-enabled, it adds the count to a JSON note kept through PrefsAccessor, one
/// entry per event id. SendItemGetCountDate posts entries with positive counts; on success it
/// zeroes acknowledged entries, drops entries whose event left the master list, and adds back
/// counts collected while the request was out. The enable and report checks scan that same master
/// list by event id.
/// </summary>
public static class ItemGetCountEventUtil
{
	/// <summary>
	/// Default numbering gives NONE 0, HALLOWEEN_2015 1 and XMAS_2015 2, the same literals the
	/// checks below compare with master.eventId.
	/// </summary>
	public enum EVENT_ID
	{
		NONE,
		HALLOWEEN_2015,
		XMAS_2015
	}
	/// <summary>
	/// True only when some master entry has eventId 1 and remaining above 0; false when the
	/// instance or list is null or nothing matches.
	/// </summary>
	public static bool IsHalloween2015EventEnable()
	{
		if (EventController.sInstance != null && EventController.ITEM_GET_COUNT_EVENT_LIST != null)
		{
			System.Collections.Generic.Dictionary<int, ItemGetCountEventMasterServerModel>.ValueCollection.Enumerator enumerator = EventController.ITEM_GET_COUNT_EVENT_LIST.Values.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ItemGetCountEventMasterServerModel master = enumerator.Current;
					if (master.eventId == 1)
					{
						// The comparison is strict, so an entry with remaining exactly 0 counts as
						// disabled.
						if (0f < master.remaining)
						{
							return true;
						}
					}
				}
			}
			finally
			{
				((System.IDisposable)enumerator).Dispose();
			}
		}
		return false;
	}
	/// <summary>
	/// Ignores remaining: true whenever any eventId 1 entry exists, so this stays true after
	/// IsHalloween2015EventEnable turns false.
	/// </summary>
	public static bool IsHalloween2015EventReportEnable()
	{
		if (EventController.sInstance != null && EventController.ITEM_GET_COUNT_EVENT_LIST != null)
		{
			System.Collections.Generic.Dictionary<int, ItemGetCountEventMasterServerModel>.ValueCollection.Enumerator enumerator = EventController.ITEM_GET_COUNT_EVENT_LIST.Values.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ItemGetCountEventMasterServerModel master = enumerator.Current;
					if (master.eventId == 1)
					{
						return true;
					}
				}
			}
			finally
			{
				((System.IDisposable)enumerator).Dispose();
			}
		}
		return false;
	}
	public static bool IsHalloween2015Item(ItemList item)
	{
		return item == ItemList.HALLOWEENCANDY;
	}
	public static bool IsHalloween2015Item(int itemId)
	{
		return itemId == 1917;
	}
	/// <summary>
	/// Same check as IsHalloween2015EventEnable, for eventId 2 with remaining above 0.
	/// </summary>
	public static bool IsXmas2015EventEnable()
	{
		if (EventController.sInstance != null && EventController.ITEM_GET_COUNT_EVENT_LIST != null)
		{
			System.Collections.Generic.Dictionary<int, ItemGetCountEventMasterServerModel>.ValueCollection.Enumerator enumerator = EventController.ITEM_GET_COUNT_EVENT_LIST.Values.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ItemGetCountEventMasterServerModel master = enumerator.Current;
					if (master.eventId == 2)
					{
						if (0f < master.remaining)
						{
							return true;
						}
					}
				}
			}
			finally
			{
				((System.IDisposable)enumerator).Dispose();
			}
		}
		return false;
	}
	/// <summary>
	/// True whenever an eventId 2 entry exists, whatever its remaining value.
	/// </summary>
	public static bool IsXmas2015EventReportEnable()
	{
		if (EventController.sInstance != null && EventController.ITEM_GET_COUNT_EVENT_LIST != null)
		{
			System.Collections.Generic.Dictionary<int, ItemGetCountEventMasterServerModel>.ValueCollection.Enumerator enumerator = EventController.ITEM_GET_COUNT_EVENT_LIST.Values.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ItemGetCountEventMasterServerModel master = enumerator.Current;
					if (master.eventId == 2)
					{
						return true;
					}
				}
			}
			finally
			{
				((System.IDisposable)enumerator).Dispose();
			}
		}
		return false;
	}
	public static bool IsXmas2015Item(ItemList item)
	{
		return item == ItemList.XMAS2015CPTICKET;
	}
	public static bool IsXmas2015Item(int itemId)
	{
		return itemId == 2228;
	}
	/// <summary>
	/// Silently ignores ItemList.NONE, counts of zero or less, and a missing or empty event list.
	/// </summary>
	public static void AddItemGetCount(ItemList item, int count)
	{
		if (item == ItemList.NONE || count <= 0)
		{
			return;
		}
		if (EventController.sInstance == null || EventController.ITEM_GET_COUNT_EVENT_LIST == null || EventController.ITEM_GET_COUNT_EVENT_LIST.Count == 0)
		{
			return;
		}
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(item);
		UnityEngine.Debug.Log("@@@ AddItemGetCount [" + itemParam.ObjectId + "] Count[" + count + "]");
		// The master dictionary is keyed by item ObjectId, not by event id, so an item with no key
		// adds nothing.
		if (EventController.ITEM_GET_COUNT_EVENT_LIST.ContainsKey(itemParam.ObjectId))
		{
			ItemGetCountEventMasterServerModel itemGetCountEventMasterServerModel = EventController.ITEM_GET_COUNT_EVENT_LIST[itemParam.ObjectId];
			// A null targetItems or a failed IsTimeEnable drops the count; nothing is queued for
			// later.
			if (itemGetCountEventMasterServerModel.targetItems != null && itemGetCountEventMasterServerModel.IsTimeEnable())
			{
				ItemGetCountEventUtil.AddEventCount(itemGetCountEventMasterServerModel.eventId, count);
			}
		}
	}
	/// <summary>
	/// Deserializes the note, or starts empty, adds count to the first entry with a matching eid or
	/// appends one, and writes the whole note back. E.g. note {eid 1, c 4}: AddEventCount(1, 3)
	/// stores c 7, AddEventCount(2, 3) appends {eid 2, c 3}.
	/// </summary>
	private static void AddEventCount(int eventId, int count)
	{
		bool isNewEntry = true;
		ItemGetCountEventSaveModel itemGetCountEventSaveModel = new ItemGetCountEventSaveModel();
		string itemGetCountEventNote = PrefsAccessor.GetItemGetCountEventNote();
		if (!string.IsNullOrEmpty(itemGetCountEventNote))
		{
			itemGetCountEventSaveModel = Drarivan.JSONSerializer.Deserialize<ItemGetCountEventSaveModel>(itemGetCountEventNote);
			using (System.Collections.Generic.List<ItemGetCountEventSaveModel.ItemGetCountEventSave>.Enumerator enumerator = itemGetCountEventSaveModel.ItemGetCountEventList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ItemGetCountEventSaveModel.ItemGetCountEventSave saved = enumerator.Current;
					// Only the first entry with this eid is updated; any later duplicate keeps its
					// old count.
					if (saved.eid == eventId)
					{
						saved.c += count;
						isNewEntry = false;
						break;
					}
				}
			}
		}
		if (isNewEntry)
		{
			ItemGetCountEventSaveModel.ItemGetCountEventSave item = new ItemGetCountEventSaveModel.ItemGetCountEventSave
			{
				eid = eventId,
				c = count
			};
			itemGetCountEventSaveModel.ItemGetCountEventList.Add(item);
		}
		PrefsAccessor.SetItemGetCountEventNote(Drarivan.JSONSerializer.Serialize<ItemGetCountEventSaveModel>(itemGetCountEventSaveModel));
	}
	/// <summary>
	/// Builds a new model holding only entries whose c is above 0; a missing or empty note gives an
	/// empty list.
	/// </summary>
	private static ItemGetCountEventSaveModel GetSendCountData()
	{
		string itemGetCountEventNote = PrefsAccessor.GetItemGetCountEventNote();
		if (string.IsNullOrEmpty(itemGetCountEventNote))
		{
			return new ItemGetCountEventSaveModel();
		}
		ItemGetCountEventSaveModel itemGetCountEventSaveModel = new ItemGetCountEventSaveModel();
		ItemGetCountEventSaveModel itemGetCountEventSaveModel2 = new ItemGetCountEventSaveModel();
		itemGetCountEventSaveModel2 = Drarivan.JSONSerializer.Deserialize<ItemGetCountEventSaveModel>(itemGetCountEventNote);
		using (System.Collections.Generic.List<ItemGetCountEventSaveModel.ItemGetCountEventSave>.Enumerator enumerator = itemGetCountEventSaveModel2.ItemGetCountEventList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ItemGetCountEventSaveModel.ItemGetCountEventSave saved = enumerator.Current;
				// Entries zeroed by ResetCount stay in the note but are filtered out here, so they
				// are not posted again.
				if (0 < saved.c)
				{
					itemGetCountEventSaveModel.ItemGetCountEventList.Add(saved);
				}
			}
		}
		return itemGetCountEventSaveModel;
	}
	/// <summary>
	/// Posts only when at least one positive count exists; the success callback keeps sendCountData
	/// as the record of what was sent. Failure only logs and leaves the note unchanged, so the same
	/// counts go out next call.
	/// </summary>
	public static void SendItemGetCountDate()
	{
		ItemGetCountEventSaveModel sendCountData = ItemGetCountEventUtil.GetSendCountData();
		if (sendCountData.ItemGetCountEventList != null && 0 < sendCountData.ItemGetCountEventList.Count)
		{
			WebRequest.sInstance.SetItemGetCountEventParameters(Drarivan.JSONSerializer.Serialize<ItemGetCountEventSaveModel>(sendCountData), delegate(ItemGetCountEventRecvModel result)
			{
				UnityEngine.Debug.Log("Success request of GetCountEventModel");
				using (System.Collections.Generic.List<ItemGetCountEventRecvModel.RecvDetailModel>.Enumerator enumerator = result.recevedList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ItemGetCountEventRecvModel.RecvDetailModel received = enumerator.Current;
						UnityEngine.Debug.Log(string.Concat(new object[]
						{
							"@@@ RecvDetailModel ",
							received.eventId,
							" PresentCount:",
							received.newPresentCount,
							" IsAchieved: ",
							received.hasAchieved
						}));
					}
				}
				// Counts are cleared only after a successful response; items collected while
				// the request is in flight are added back after the reset.
				ItemGetCountEventSaveModel storedCountData = ItemGetCountEventUtil.GetSendCountData();
				ItemGetCountEventUtil.ResetCount(result);
				ItemGetCountEventUtil.AddUnsentCount(storedCountData, sendCountData, result);
			}, delegate
			{
				UnityEngine.Debug.Log("Failed request of GetCountEventModel");
			});
		}
	}
	/// <summary>
	/// For each stored entry the server acknowledged, adds back stored minus sent; other entries
	/// are skipped since ResetCount left them. E.g. sent c 5, stored c 7: ResetCount sets 0, then
	/// AddEventCount(eid, 2) leaves c 2. An eid absent from sent counts as 0 sent.
	/// </summary>
	private static void AddUnsentCount(ItemGetCountEventSaveModel stored, ItemGetCountEventSaveModel sent, ItemGetCountEventRecvModel serverResult)
	{
		if (serverResult == null || serverResult.recevedList == null)
		{
			return;
		}
		foreach (ItemGetCountEventSaveModel.ItemGetCountEventSave now in stored.ItemGetCountEventList)
		{
			int eventId = now.eid;
			// eventId arrives as a string and is parsed with int.Parse, which throws on a
			// non-numeric value.
			if (!serverResult.recevedList.Exists((ItemGetCountEventRecvModel.RecvDetailModel r) => int.Parse(r.eventId) == eventId))
			{
				continue;
			}
			int sentCount = 0;
			foreach (ItemGetCountEventSaveModel.ItemGetCountEventSave s in sent.ItemGetCountEventList)
			{
				if (s.eid == eventId)
				{
					sentCount = s.c;
					break;
				}
			}
			if (sentCount < now.c)
			{
				ItemGetCountEventUtil.AddEventCount(eventId, now.c - sentCount);
			}
		}
	}
	/// <summary>
	/// Zeroes the first local entry matching each acknowledged eventId, filters with
	/// CheckEventModelData and saves. Returns without writing if the result, its list or the note
	/// is null or empty. Zeroed entries stay while their event remains in the master list.
	/// </summary>
	private static void ResetCount(ItemGetCountEventRecvModel serverResult)
	{
		string itemGetCountEventNote = PrefsAccessor.GetItemGetCountEventNote();
		if (serverResult == null || serverResult.recevedList == null || serverResult.recevedList.Count == 0 || string.IsNullOrEmpty(itemGetCountEventNote))
		{
			return;
		}
		ItemGetCountEventSaveModel localResult = Drarivan.JSONSerializer.Deserialize<ItemGetCountEventSaveModel>(itemGetCountEventNote);
		using (System.Collections.Generic.List<ItemGetCountEventRecvModel.RecvDetailModel>.Enumerator enumerator = serverResult.recevedList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ItemGetCountEventRecvModel.RecvDetailModel received = enumerator.Current;
				using (System.Collections.Generic.List<ItemGetCountEventSaveModel.ItemGetCountEventSave>.Enumerator enumerator2 = localResult.ItemGetCountEventList.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						ItemGetCountEventSaveModel.ItemGetCountEventSave saved = enumerator2.Current;
						if (saved.eid == int.Parse(received.eventId))
						{
							saved.c = 0;
							break;
						}
					}
				}
			}
		}
		ItemGetCountEventSaveModel itemGetCountEventSaveModel = ItemGetCountEventUtil.CheckEventModelData(localResult);
		PrefsAccessor.SetItemGetCountEventNote(Drarivan.JSONSerializer.Serialize<ItemGetCountEventSaveModel>(itemGetCountEventSaveModel));
	}
	/// <summary>
	/// Keeps entries whose eid equals some master eventId, in order; a null or empty master list
	/// returns the input unfiltered. E.g. entries {1, c 0} and {3, c 4} with only event 1 in the
	/// master list leave just {1, c 0}.
	/// </summary>
	private static ItemGetCountEventSaveModel CheckEventModelData(ItemGetCountEventSaveModel localResult)
	{
		if (localResult.ItemGetCountEventList == null || EventController.ITEM_GET_COUNT_EVENT_LIST == null || EventController.ITEM_GET_COUNT_EVENT_LIST.Count == 0)
		{
			return localResult;
		}
		ItemGetCountEventSaveModel itemGetCountEventSaveModel = new ItemGetCountEventSaveModel();
		using (System.Collections.Generic.List<ItemGetCountEventSaveModel.ItemGetCountEventSave>.Enumerator enumerator = localResult.ItemGetCountEventList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ItemGetCountEventSaveModel.ItemGetCountEventSave saved = enumerator.Current;
				using (System.Collections.Generic.Dictionary<int, ItemGetCountEventMasterServerModel>.ValueCollection.Enumerator enumerator2 = EventController.ITEM_GET_COUNT_EVENT_LIST.Values.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						ItemGetCountEventMasterServerModel master = enumerator2.Current;
						if (saved.eid == master.eventId)
						{
							itemGetCountEventSaveModel.ItemGetCountEventList.Add(saved);
							break;
						}
					}
				}
			}
		}
		return itemGetCountEventSaveModel;
	}
}
