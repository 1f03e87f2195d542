/*
 * Tracks item pickups for score events with ids 0 to 19 through ScoreEventPrefsAccessor and
 * reports them to the server. AddItemGetCount adds each pickup to a per-event pending count and to
 * a local point total. SendItemGetCountDate sends the pending counts for each event, subtracts
 * what the server confirms and adopts the server's total. ClearData wipes the stored values for
 * all ids, and ScoreEventSendServerModel is the payload serialized on each send.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ScoreEventUtil
{
	/// <summary>
	/// Number of event ids scanned, 0 through 19.
	/// </summary>
	private static int LOOP_COUNT = 20;

	/// <summary>スコアイベント中であれば継続度の高い涎増加</summary>
	private static int EVENT_BOOST_MAGNIFICATION = 2;

	/// <summary>スコアイベントが有効か</summary>
	public static bool IsScoreEventEnable(int scoreEventId)
	{
		// Enabled and with nonzero remaining play time.
		if(ScoreEventPrefsAccessor.IsIdEnable(scoreEventId)
			&& ScoreEventPrefsAccessor.GetPlayableRemaining(scoreEventId) != 0f)
		{
			return true;
		}

		return false;
	}

	/// <summary>ミッション報告・デモ報告可能なスコアイベントが存在するか(EVENT_PERIOD中は常にtrue)</summary>
	public static bool IsScoreEventReportEnable(int scoreEventId)
	{
		// Uses the event's remaining time instead of the playable time checked by
		// IsScoreEventEnable.
		if(ScoreEventPrefsAccessor.IsIdEnable(scoreEventId)
			&& ScoreEventPrefsAccessor.GetEventRemaining(scoreEventId) != 0f)
		{
			return true;
		}

		return false;
	}

	/// <summary>ミッション報告・デモ報告可能なスコアイベントを取得(EVENT_PERIOD中は常にtrue)</summary>
	public static int GetScoreEventReportableId()
	{
		// Returns the lowest reportable id, or -1 when none of the twenty is.
		for(int i = 0; i < LOOP_COUNT; i++)
		{
			if(IsScoreEventReportEnable(i))
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>指定されたアイテムがスコアイベント対象であるか</summary>
	public static bool IsScoreEventItem(int scoreEventId, ItemList item)
	{
		// An item is a target when its configured point value is nonzero.
		return ScoreEventPrefsAccessor.IsIdEnable(scoreEventId)
			&& ScoreEventPrefsAccessor.GetPoint(scoreEventId, (int)item) != 0;
	}

	/// <summary> スコアイベント有効であれば指定idの特定アイテムのポイント数を取得する。さもなくば0を返す。 </summary>
	public static int GetScoreEventPoint(int scoreEventId, ItemList item)
	{
		if(ScoreEventPrefsAccessor.IsIdEnable(scoreEventId))
		{
			return ScoreEventPrefsAccessor.GetPoint(scoreEventId, (int)item);
		}
		return 0;
	}

	/// <summary> スコアイベント有効であれば指定idの対象アイテムのリストを取得する。さもなくば空のリストを返す。 </summary>
	public static List<int> GetTargetItemList(int scoreEventId)
	{
		if(ScoreEventPrefsAccessor.IsIdEnable(scoreEventId))
		{
			return ScoreEventPrefsAccessor.GetTargetItemList(scoreEventId);
		}
		return new List<int>();
	}

	/// <summary>アイテム取得時に呼ばれる。</summary>
	public static void AddItemGetCount(ItemList item, int count)
	{
		// One pickup can feed several events when more than one is reportable and values the item.
		for(int i = 0; i < LOOP_COUNT; i++)
		{
			if(!IsScoreEventReportEnable(i))
			{
				continue;
			}

			if(!IsScoreEventItem(i, item))
			{
				continue;
			}

			//アイテムの取得数量から、イベント用の獲得アイテム量に変換
			ScoreEventPrefsAccessor.AddItemCount(i, (int)item, count);

			//端末内のイベントポイント更新
			int addPoint = GetScoreEventPoint(i, item) * count;
			// An item worth 5 points picked up 3 times adds 15 to the stored total and 15 to the
			// mission count.
			int totalPoint = ScoreEventPrefsAccessor.GetTotalPoint(i);
			ScoreEventPrefsAccessor.SetTotalPoint(i, totalPoint + addPoint);

			// ランキング用ミッション達成
			MissionController.I.AddCount( MissionType.BREEDEVENT_POINT, addPoint , item);
		}
	}

	/// <summary>スコアイベント獲得アイテム数の送信(引数を設定して同期・同時送信、設定クリアする方法も可能)</summary>
	public static void SendItemGetCountDate(bool isSynchronize = false, System.Action<bool> onSuccess = null)
	{
		// One request per reportable event; onSuccess runs once per reply, so it may run several
		// times or not at all.
		for(int i = 0; i < LOOP_COUNT; i++)
		{
			if(!IsScoreEventReportEnable(i))
			{
				continue;
			}

			var model = GenerateScoreEventSendServerModel(i);

			if(model.datas == null) { continue; }
			
			// Empty payloads are skipped unless isSynchronize is set, which sends them anyway so
			// the reply refreshes the local total.
			if(0 >= model.datas.Count && !isSynchronize) { continue; }

			string jsonStr = Drarivan.JSONSerializer.Serialize<ScoreEventSendServerModel>(model);
			WebRequest.sInstance.ScoreEventSendPoint(i, jsonStr, (result) => 
			{
				// Only the sent counts are taken off, for the item ids the server confirms, so
				// unconfirmed counts and those gained while the request was pending are sent later.
				if(result.itemIdList == null)
				{
					// nullで帰ってくるケースもあるので、その場合は空のリストを入れておく
					result.itemIdList = new List<int>();
				}
				foreach(var itemId in result.itemIdList)
				{
					var sent = model.datas.Find(d => d.itemId == itemId);
					// If 4 of item 7 were sent and 2 more were picked up before the reply, 6 - 4 =
					// 2 stay pending; a confirmed id absent from the payload subtracts 0.
					ScoreEventPrefsAccessor.AddItemCount(int.Parse(result.scoreEventId), itemId, sent != null ? -sent.count : 0);
				}

				//イベントポイント返信が送信時と違ったら同期
				if(ScoreEventPrefsAccessor.GetTotalPoint(int.Parse(result.scoreEventId)) != result.totalPoint)
				{
					// The server's total overwrites the local sum.
					ScoreEventPrefsAccessor.SetTotalPoint(int.Parse(result.scoreEventId), result.totalPoint);
				}
				
				EventBreedUtil.UpdateEvolvedState();

				if(onSuccess != null)
				{
					onSuccess(result.hasNewAchieve);
				}
				
			} , () => 
	       	{
				// Failure subtracts nothing, so the counts stay pending for the next send.
				Debug.LogError("ScoreEventSendPoint Error");
			});
		}
	}

	/// <summary>スコアイベント送信データを作る</summary>
	private static ScoreEventSendServerModel GenerateScoreEventSendServerModel(int scoreEventId)
	{
		var result = new ScoreEventSendServerModel();
		result.datas = new List<ScoreEventSendServerModel.ScoreEventSendServer>();

		foreach(var targetItem in GetTargetItemList(scoreEventId))
		{
			int itemCount = ScoreEventPrefsAccessor.GetItemCount(scoreEventId, targetItem);
			// Zero counts are left out, so the payload lists only items with pending counts.
			if(itemCount == 0) { continue; }
			
			result.datas.Add(new ScoreEventSendServerModel.ScoreEventSendServer(targetItem, itemCount));
		}
		
		return result;
	}
	
	/// <summary>スコアイベント用ローカルデータの削除</summary>
	private static void ClearScoreEvent(int scoreEventId)
	{
		// Per-item data goes before the target list itself, because the list is what names the
		// items to remove.
		foreach(var itemId in GetTargetItemList(scoreEventId))
		{
			ScoreEventPrefsAccessor.RemoveItemCount(scoreEventId, itemId);
			ScoreEventPrefsAccessor.RemovePoint(scoreEventId, itemId);
		}
		
		ScoreEventPrefsAccessor.RemoveTargetItemList(scoreEventId);
	}
	
	/// <summary>スコアイベント用データの全削除</summary>
	public static void ClearData()
	{
		// Clears every stored key for all twenty ids, enabled or not.
		for(int i = 0; i < LOOP_COUNT; i++)
		{
			ClearScoreEvent(i);
			ScoreEventPrefsAccessor.RemoveTotalPoint(i);
			ScoreEventPrefsAccessor.RemoveUpdateCheckPoint(i);
			ScoreEventPrefsAccessor.RemoveIdEnable(i);
			ScoreEventPrefsAccessor.RemoveEventRemaining(i);
			ScoreEventPrefsAccessor.RemovePlayableRemaining(i);
			ScoreEventPrefsAccessor.RemoveIconImageName(i);
			ScoreEventPrefsAccessor.RemoveIconImageHeight(i);
			ScoreEventPrefsAccessor.RemoveIconImageWidth(i);
			ScoreEventPrefsAccessor.RemoveURL(i);
		}
	}
}

/// <summary>スコアイベント報告用データのモデル</summary>
[System.Serializable]
public class ScoreEventSendServerModel
{
	public List<ScoreEventSendServer> datas = new List<ScoreEventSendServer>();

	[System.Serializable]
	public class ScoreEventSendServer
	{
		/// <summary>アイテムID</summary>
		public int itemId;
		/// <summary>アイテムの量</summary>
		public int count;

		public ScoreEventSendServer(int _itemId, int _count)
		{
			itemId = _itemId;
			count = _count;
		}

		/// <summary>
		/// Parameterless constructor for serializers that create an instance before filling its
		/// fields.
		/// </summary>
		public ScoreEventSendServer(){}
	}
}
