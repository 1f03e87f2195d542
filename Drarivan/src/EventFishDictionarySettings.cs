/*
 * Keeps the event fish dictionary data received from the game server in memory, through a
 * singleton that is created lazily. SetServerEventModel stores any non-null model and, when the
 * event is running and the fish dictionary object exists, shows that object's event flag.
 * GetEventModelFromServer turns the stored compact per-fish entries into an
 * EventFishDictionaryModel whose records are keyed by fish object name.
 */
using System.Collections.Generic;

/// <summary>
/// ゲームサーバーから取得した図鑑の情報を保持するクラス。
/// 
/// ・メモリ上にだけ保持されます。
/// ・ゲームサーバーから図鑑の情報を取得に成功したら、
///   SetServerEventModelを呼びだしてください。
/// </summary>
public class EventFishDictionarySettings
{
    private static EventFishDictionarySettings sInstance;

    public EventFishDictionaryServerModel eventModel;

    public EventFishDictionarySettings()
    {
    }

    public static EventFishDictionarySettings I
    {
        // Created on first access and reused after that.
        get { return sInstance ?? (sInstance = new EventFishDictionarySettings()); }
    }

    /// <summary>
    /// ゲームサーバーから入手した図鑑情報を設定する
    /// </summary>
    /// <param name="model"></param>
    public void SetServerEventModel(EventFishDictionaryServerModel model)
    {
        // データが不正な場合はNullが来る。
        if (model != null)
        {
            // A null model leaves the earlier data in place; a valid model replaces it.
            eventModel = model;
            if (IsEventEnable() && FishDictionaryObject.sInstance != null)
                FishDictionaryObject.sInstance.SetEventFlagVisible(true);
        }
    }

    public EventFishDictionaryModel GetEventModelFromServer()
    {
        // Returns null until SetServerEventModel has stored a model.
        if (eventModel == null)
            return null;

        var model = new EventFishDictionaryModel();
        model.IsTransmitted = true;
        model.EventName = eventModel.EventName;
        if (eventModel.record != null && eventModel.record.Count > 0)
        {
            var record = new Dictionary<string, FishingModel.FishRecord>();
            foreach (var fish in eventModel.record)
            {
                // Each server id is resolved to its item's ObjectName, which becomes the key. Two
                // entries that resolve to the same name make Dictionary.Add throw.
                var name = GameController.GetItemParamByObjectId(fish.id).ObjectName.ToString();
                var r = new FishingModel.FishRecord();
                // Server fields map as follows: c is count, s is size, a1s to a3s are the
                // achievement states and n is the new flag.
                r.count = fish.c;
                r.size = fish.s;
                r.achieve1_state = fish.a1s;
                r.achieve2_state = fish.a2s;
                r.achieve3_state = fish.a3s;
                r.isNew = fish.n;
                record.Add(name, r);
            }
            model.record = record;
        }
        else
        {
            // A missing or empty server list still gives an empty dictionary, not null.
            model.record = new Dictionary<string, FishingModel.FishRecord>();
        }
        return model;
    }

    /// <summary>
    /// イベントが開催中かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsEventEnable()
    {
        // True only when a model is stored, its EventName is non-empty and the remaining event
        // time is above zero.
        if (eventModel != null && !string.IsNullOrEmpty(eventModel.EventName) && EventController.EVENT_FISH_DICTIONARY_REMAINING > 0f)
        {
            return true;
        }
        return false;
    }

}
