/*
 * Serializable server reply whose success flag marks a response.
 */
using System;

[Serializable]
public class EventFishDictionaryRecvModel : BaseModel<EventFishDictionaryRecvModel>
{
    /// <summary>
    /// ゲームサーバーから応答されたらtrueが返る。
    /// </summary>
    public bool success;
}
