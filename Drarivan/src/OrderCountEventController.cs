using UnityEngine;

/// <summary>
/// オーダー獲得フェス: counts the delivered order items of the running order-count events until they are sent to the
/// server. The counts are kept in PlayerPrefs so that none are lost between sends.
/// </summary>
public class OrderCountEventController
{
	private const string ORDER_COUNT_EVENT_NOTE = "OrderCountEventNote";

	private static OrderCountEventController m_Instance;
	public static OrderCountEventController I { get { return m_Instance ?? (m_Instance = new OrderCountEventController()); } }

	private OrderCountEventModel Load()
	{
		string json = PlayerPrefs.GetString(ORDER_COUNT_EVENT_NOTE, string.Empty);
		var model = string.IsNullOrEmpty(json) ? null : Drarivan.JSONSerializer.Deserialize<OrderCountEventModel>(json);
		return model ?? new OrderCountEventModel();
	}

	private void Save(OrderCountEventModel model)
	{
		PlayerPrefs.SetString(ORDER_COUNT_EVENT_NOTE, Drarivan.JSONSerializer.Serialize<OrderCountEventModel>(model));
	}

	/// <summary>
	/// Adds the count to every running event whose order item list holds the item.
	/// </summary>
	public void AddOrderItemCount(ItemList item, int count)
	{
		if (item == ItemList.NONE || count <= 0 || EventController.ORDER_COUNT_EVENT_LIST == null) return;
		var model = Load();
		bool changed = false;
		foreach (var ev in EventController.ORDER_COUNT_EVENT_LIST)
		{
			if (ev == null || ev.remaining <= 0f || ev.orderItemIdList == null || !ev.orderItemIdList.Contains((int)item)) continue;
			var save = model.OrderCountEventList.Find(x => x.eid == ev.id);
			if (save == null)
			{
				save = new OrderCountEventModel.OrderCountEventSave { eid = ev.id };
				model.OrderCountEventList.Add(save);
			}
			save.c += count;
			changed = true;
		}
		if (changed) Save(model);
	}

	/// <summary>
	/// The counts still to send.
	/// </summary>
	public OrderCountEventModel getSendCountData()
	{
		var model = Load();
		model.OrderCountEventList.RemoveAll(x => x.c <= 0);
		return model;
	}

	/// <summary>
	/// The server has counted the sent entries: their sent counts are taken off,
	/// so the counts added while the request was pending are sent next time.
	/// </summary>
	public void ResetCount(OrderCountEventRecvModel result, OrderCountEventModel sent)
	{
		var model = Load();
		bool all = result == null || result.countedEventList == null || result.countedEventList.Count == 0;
		foreach (var save in model.OrderCountEventList)
		{
			if (!all && !result.countedEventList.Exists(r => r.eid == save.eid.ToString())) continue;
			var s = sent.OrderCountEventList.Find(x => x.eid == save.eid);
			if (s != null) save.c -= s.c;
		}
		model.OrderCountEventList.RemoveAll(x => x.c <= 0);
		Save(model);
	}
}
