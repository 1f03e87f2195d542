using System.Collections.Generic;

/// <summary>
/// 取得履歴
/// api名：eventFishDictionary
/// api概要：イベントの図鑑から取得履歴情報を取得します。
/// for 2nd Anniversary NPCShop
/// </summary>
[System.Serializable]
public class EventFishDictionaryServerModel : BaseModel<EventFishDictionaryServerModel>
{
	public string EventName = string.Empty;
    public List<EventFishDictionaryFishModel> record = new List<EventFishDictionaryFishModel>();
}
