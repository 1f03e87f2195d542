/*
 * Holds one event's name, its fish records keyed by string, and a flag marking them as already
 * sent.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// イベント図鑑の記録（端末に保存し、サーバへ送る）
/// </summary>
[Serializable]
public class EventFishDictionaryModel
{
	// サーバへ送信済みか
	public bool IsTransmitted;
	public string EventName = string.Empty;
	public Dictionary<string, FishingModel.FishRecord> record = new Dictionary<string, FishingModel.FishRecord>();
}
