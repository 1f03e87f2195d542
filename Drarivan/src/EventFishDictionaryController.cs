using System.Collections.Generic;
using Drarivan;
using UnityEngine;

/// <summary>
/// イベント図鑑の記録を管理する。
/// 端末(PlayerPrefs "EventFD")に保存し、SendDataでゲームサーバへ送る。
/// イベント開催中でなければ記録しない。
/// </summary>
public class EventFishDictionaryController
{
	private const string SAVE_KEY = "EventFD";

	private static EventFishDictionaryController sInstance;

	private EventFishDictionaryModel m_Model;

	public static EventFishDictionaryController I
	{
		// Created on first access and reused afterwards, so every caller shares one cached model.
		get { return sInstance ?? (sInstance = new EventFishDictionaryController()); }
	}

	/// <summary>
	/// 開催中のイベントの記録。端末の記録が同じイベントのものならそれを、無ければサーバの記録を使う
	/// </summary>
	private EventFishDictionaryModel _GetModel()
	{
		if (!EventFishDictionarySettings.I.IsEventEnable())
		{
			return null;
		}
		string eventName = EventFishDictionarySettings.I.eventModel.EventName;
		// The cache is reused only while it belongs to the current event, and a new event name
		// forces a reload.
		if (m_Model != null && m_Model.EventName == eventName)
		{
			return m_Model;
		}
		// Cleared so that a model from a previous event is never returned when the local copy
		// doesn't match.
		m_Model = null;
		string saved = PlayerPrefs.GetString(SAVE_KEY);
		if (!string.IsNullOrEmpty(saved))
		{
			EventFishDictionaryModel local = JSONSerializer.TryDeserialize<EventFishDictionaryModel>(saved);
			// A copy saved during another event is ignored; for example, a saved "A" while "B"
			// runs falls through to the server model.
			if (local != null && local.EventName == eventName)
			{
				m_Model = local;
			}
		}
		if (m_Model == null)
		{
			m_Model = EventFishDictionarySettings.I.GetEventModelFromServer();
		}
		// Ensures record exists so that callers can index and enumerate it without null checks.
		if (m_Model.record == null)
		{
			m_Model.record = new Dictionary<string, FishingModel.FishRecord>();
		}
		return m_Model;
	}

	private void _Save()
	{
		PlayerPrefs.SetString(SAVE_KEY, JSONSerializer.Serialize(m_Model));
		PlayerPrefs.Save();
	}

	public string GetEventName()
	{
		EventFishDictionaryModel model = _GetModel();
		return (model != null) ? model.EventName : string.Empty;
	}

	public FishingModel.FishRecord GetFishRecord(ItemList fish)
	{
		EventFishDictionaryModel model = _GetModel();
		FishingModel.FishRecord record = null;
		if (model != null)
		{
			// Keys are the enum's name string, which SendData later resolves back to an item.
			model.record.TryGetValue(fish.ToString(), out record);
		}
		return record;
	}

	/// <summary>
	/// 記録を置き換える。isSendならすぐサーバへ送る
	/// </summary>
	public void SetFishRecord(FishingModel.FishRecord record, ItemList fish, bool isSend = false)
	{
		EventFishDictionaryModel model = _GetModel();
		if (model == null) return;
		model.record[fish.ToString()] = record;
		// The model is marked unsent and saved before any upload, so the change persists even if
		// the request fails.
		model.IsTransmitted = false;
		_Save();
		if (isSend)
		{
			SendData();
		}
	}

	/// <summary>
	/// 釣った魚を記録し実績を判定
	/// </summary>
	public void SetFishRecord(FishListParam.InnerClass info, float size, int missCount)
	{
		if (_GetModel() == null) return;
		// UpdateRecord merges the new catch into the fish's previous record, and the result is
		// stored without sending.
		SetFishRecord(FishingAchievement.UpdateRecord(GetFishRecord(info.Name), info, size, missCount, FishingController.sInstance.m_UsingRod), info.Name);
	}

	public void SetFisheryFishRecord(FishListParam.InnerClass info, float size)
	{
		if (_GetModel() == null) return;
		SetFishRecord(FishingAchievement.UpdateRecord(GetFishRecord(info.Name), info, size, -1, ItemList.NONE), info.Name);
	}

	/// <summary>
	/// 受け取っていない実績があるか
	/// </summary>
	public bool HasUnAcceptAchievement()
	{
		EventFishDictionaryModel model = _GetModel();
		if (model == null) return false;
		foreach (FishingModel.FishRecord r in model.record.Values)
		{
			// A state of 1 or 2 on any of the three achievements counts as unaccepted.
			if (r.achieve1_state == 1 || r.achieve1_state == 2 || r.achieve2_state == 1 || r.achieve2_state == 2 || r.achieve3_state == 1 || r.achieve3_state == 2)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 未送信の記録をサーバの形式にしてゲームサーバへ送る
	/// </summary>
	public void SendData()
	{
		EventFishDictionaryModel model = _GetModel();
		if (model == null || model.IsTransmitted) return;
		List<EventFishDictionaryFishModel> list = new List<EventFishDictionaryFishModel>();
		foreach (KeyValuePair<string, FishingModel.FishRecord> pair in model.record)
		{
			ItemListParam.InnerClass item;
			// Keys that match no item are skipped.
			if (!GameController.TryGetItemByName(pair.Key, out item)) continue;
			EventFishDictionaryFishModel fish = new EventFishDictionaryFishModel();
			fish.id = item.ObjectId;
			fish.c = pair.Value.count;
			fish.s = pair.Value.size;
			fish.a1s = pair.Value.achieve1_state;
			fish.a2s = pair.Value.achieve2_state;
			fish.a3s = pair.Value.achieve3_state;
			fish.n = pair.Value.isNew;
			list.Add(fish);
		}
		WebRequest.sInstance.setEventFishDictionaryData(model.EventName, JSONSerializer.Serialize(list), (result) => {
			// The flag is set only if the request succeeded and the model sent is still the cached
			// one.
			if (result.success && model == m_Model)
			{
				model.IsTransmitted = true;
				_Save();
			}
		}, null);
	}
}
