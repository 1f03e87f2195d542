/*
 * Keeps the running state of a flower point event: the event key, how many flowers were added, the
 * summed points and a present count, all in one lazily created shared instance. IsNewEvent
 * compares an incoming key with the saved one. Initialize resets the counters for a new key and
 * turns on the event board and balloon. Each AddFlowerPoint call raises the count and adds the
 * flower's rank points. IsReachToAchievement must follow that add, because it subtracts the same
 * flower's points to recover the earlier total. SendFlowerEventData posts key, point and count and
 * opens the event news page.
 */
using UnityEngine;

public class FlowerPointEventController
{
	/// <summary>
	/// 花イベントのポイントイベント使用データ
	/// </summary>
	public FlowerPointEventSaveModel m_SaveData = new FlowerPointEventSaveModel();
	
#region Singleton
	/// <summary>
	/// Filled on first use by GetInstance; the private constructor keeps other code from making a
	/// second instance.
	/// </summary>
	private static FlowerPointEventController m_Instance = null;
	public static FlowerPointEventController I {
		get {
			return GetInstance();
		}
	}

	private static FlowerPointEventController GetInstance() {
		if (m_Instance == null) {
			m_Instance = new FlowerPointEventController();
		}
		return m_Instance;
	}
	private FlowerPointEventController() {}
#endregion

#region 		定数宣言
	/// <summary>
	/// Points per flower rank, chosen in ChangeToPoint; the summer ranks give 2, 5 and 10 against
	/// 1, 3 and 6 for the plain ranks.
	/// </summary>
	private const int NORMAL_POINT = 1;				// 普通花
	private const int HIGH_NORMAL_POINT = 3;			// 準希少花
	private const int RARE_POINT = 6;					// 希少花
	private const int NORMAL_SUMMER_POINT = 2;		// 夏普通花
	private const int HIGH_NORMAL_SUMMER_POINT = 5;	// 夏準希少花
	private const int RARE_SUMMER_POINT = 10;			// 夏希少花

#endregion
	
	/// <summary>
	/// 新しいイベントがはじまっているかどうか
	/// </summary>
	public bool IsNewEvent(string key)
	{
		// A null or empty key never counts as new, so a caller without a key cannot trigger a
		// reset.
		if (string.IsNullOrEmpty(key)) {
			return false;
		}
		// Any key that differs from the stored one counts as new, including the first key seen
		// while the stored key is still unset.
		return (m_SaveData.key != key);
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(string key)
	{
		// All four counters return to zero before the board and balloon are enabled, so the event
		// starts from an empty total.
		m_SaveData.key 			= key;
		m_SaveData.count 		= 0;
		m_SaveData.point 		= 0;
		m_SaveData.presentNum	= 0;
		EventObjectsController.I.EnableBoardAction();
		EventObjectsController.I.ShowBalloon();
	}
		
	/// <summary>
	/// 花を加える
	/// </summary>
	public void AddFlowerPoint(string key, ItemList flower)
	{
		// Without a key the flower is ignored, and neither count nor point changes.
		if (string.IsNullOrEmpty(key)) {
			return;
		}
		m_SaveData.count ++;
		// A flower outside the flower list, or one with an unhandled rank, adds 0 points but still
		// raises the count.
		m_SaveData.point += ChangeToPoint(flower);
	}
	
	/// <summary>
	/// 目標ポイントに到達した時だけ trueを返却
	/// </summary>
	public bool IsReachToAchievement(ItemList flower)
	{
		int currentPoint = m_SaveData.point;			// 現在のポイント
		// Rebuilds the total before the latest flower, so the result only holds when called right
		// after AddFlowerPoint with the same flower.
		int beforePoint = m_SaveData.point - ChangeToPoint(flower);	// 前のポイント
		int [] targets = EventController.FLOWER_POINT_EVENT.targets;
		// Returns true when the last add crossed at least one target. For targets {10, 30}, going
		// from 8 to 11 crosses 10, while going from 11 to 14 crosses none. Landing exactly on a
		// target also counts.
		for (int n=0; n<targets.Length; n++) {
			// 目標ポイントを超えたかどうか
			if (beforePoint < targets[n] && targets[n] <= currentPoint) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// フラワーポイント結果をサーバーに送信
	/// </summary>
	public void SendFlowerEventData()
	{
		// model refers to the same object as m_SaveData; it is not a snapshot.
		FlowerPointEventSaveModel model 			= m_SaveData;
		Debug.Log("@@@ Key : " + model.key + " Point : " + model.point + " Count : " + model.count);
		EventNewsDialog eventNewsDialog	= UIController.GetDialog<EventNewsDialog>("DialogEventNews");
		// On success the dialog is allowed to load its web page; on failure the request is only
		// logged.
		WebRequest.sInstance.setFlowerPointEventParameters(eventNewsDialog,
														model.key,
														model.point,
														model.count,
														(result) => {
															eventNewsDialog.EnableLoadWebPage();
															Debug.Log("Success Request");
														},
														() => {
															Debug.Log("Failed Request");
														});
		// The news page opens as soon as the request is started, without waiting for its result.
		UIController.sInstance.OpenEventNewsDialog(EventController.FLOWER_POINT_EVENT.url, false);
	}
	
	/// <summary>
	/// 花をポイントに変換する
	/// </summary>
	private int ChangeToPoint(ItemList flower)
	{
		// A flower missing from the flower list is worth 0 before its rank is looked up.
		if (FlowerBedSettingsUtil.I.FlowerList.Contains(flower)) {
			switch(FlowerBedSettings.FLOWER_MATERIAL[flower].Rank) {
			case FlowerBedSettingsBase.RANK.NORMAL:
				return NORMAL_POINT;
			case FlowerBedSettingsBase.RANK.HIGH_NORMAL:
				return HIGH_NORMAL_POINT;
			case FlowerBedSettingsBase.RANK.RARE:
				return RARE_POINT;
			case FlowerBedSettingsBase.RANK.NORMAL_SUMMER:
				return NORMAL_SUMMER_POINT;
			case FlowerBedSettingsBase.RANK.HIGH_NORMAL_SUMMER:
				return HIGH_NORMAL_SUMMER_POINT;
			case FlowerBedSettingsBase.RANK.RARE_SUMMER:
				return RARE_SUMMER_POINT;
			default:
				return 0;
			}
		}
		return 0;
	}
}
