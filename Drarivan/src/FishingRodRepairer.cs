/*
 * Tracks at most one rod under repair, using completion timestamps kept as strings in
 * FishingController's rod list. An empty string means the rod is not being repaired. Update polls
 * once a second, and when the stored time has passed, the rod's durability and time scale are
 * restored and FishingController is notified.
 */
using UnityEngine;
using System.Linq;

public class FishingRodRepairer : MonoBehaviour 
{
	float	m_AccumulatedTime = 0.0f;
	float	CHECK_INTERVAL_TIME_SEC = 1.0f;
	
	ItemList m_RepairingRod = ItemList.NONE;
	
	void Update ()
	{
		// Time keeps accumulating while nothing is being repaired, so the first check after
		// StartRepair runs on the next frame.
		m_AccumulatedTime += Time.deltaTime;
		if (m_RepairingRod != ItemList.NONE &&	// 修理中の竿がある
			m_AccumulatedTime > CHECK_INTERVAL_TIME_SEC) // 一定間隔で修理可かチェック
		{
			m_AccumulatedTime = 0;
			CheckRepairingRod(m_RepairingRod);
		}
	}

	/// <summary>
	/// アプリ再起動時に修理中の竿を取得する
	/// </summary>
	public void ResumeRepair()
	{
		// 修理中の竿があれば取得
		foreach (var v in GetRodInfos())
		{
			// Keys are sorted, so the first rod in key order with a stored time becomes the
			// tracked one.
			if (v.Value.time != string.Empty)
			{
				m_RepairingRod = GameController.GetItemNameByName(v.Key);
				break;
			}
		}
	}

	/// <summary>
	/// 修理時間を変更中かどうか
	/// </summary>
	public bool IsTimeScaling()
	{
		if (m_RepairingRod != ItemList.NONE)
		{
			var repairingRod = GetRodInfo(m_RepairingRod);
			// Any scale other than 1 counts as a changed repair speed.
			return (repairingRod.timeScale != 1.0f);
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 修理時間係数を変更する
	/// </summary>
	public void UpdateRepairTime(float timeScale)
	{
		if (m_RepairingRod != ItemList.NONE)
		{
			var repairingRod = GetRodInfo(m_RepairingRod);
			var rodParam = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectName == m_RepairingRod);
			if (repairingRod != null)
			{
				repairingRod.timeScale = timeScale;

				// CheckRepairingRod treats a non-negative GetDiffTime as finished, so the negated
				// value is the time still remaining. The new finish time is now plus that
				// remainder times the scale: a remainder of 600 at scale 0.5 gives 300.
				long resetedTime = GameController.GetDiffTime(long.Parse(repairingRod.time)) * -1;
				repairingRod.time = GameController.GetAfterTime((long)(resetedTime * repairingRod.timeScale)).ToString();
			}
		}
	}

	/// <summary>
	/// 竿の修理開始
	/// </summary>
	public void StartRepair(ItemList rodItem)
	{
		var repairingRod = GetRodInfo(rodItem);
		var rodParam = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectName == rodItem);
		// 完了時刻記録
		repairingRod.time = GameController.GetAfterTime((long)(rodParam.WaitTime * repairingRod.timeScale)).ToString();
		m_RepairingRod = rodItem;
	}

	/// <summary>
	/// 竿の修理完了時刻を取得する
	/// </summary>
	public string GetRepairFinishTime(ItemList rodItem)
	{
		return GetRodInfo(rodItem).time;
	}

	/// <summary>
	/// 現在修理中か取得する
	/// </summary>
	public bool IsRepairering(ItemList rodItem)
	{
		var rodInfo = GetRodInfo(rodItem);
		return rodInfo.time != string.Empty;
	}
	
	/// <summary>
	/// 修理中の竿がいるかチェックする
	/// </summary>
	public bool IsExistRepairingRod()
	{
		return m_RepairingRod != ItemList.NONE;
	}
	
	/// <summary>
	/// 竿の耐久値を確認する
	/// </summary>
	public bool IsRodBroken(ItemList rodItem)
	{
		var rodInfo = GetRodInfo(rodItem);
		return (rodInfo.count <= 0);
	}

	/// <summary>
	/// 修理中の竿の名前を返す
	/// </summary>
	public ItemList GetRepairingRod()
	{
		return m_RepairingRod;
	}

	/// <summary>
	/// 指定した竿の修理完了
	/// </summary>
	public void FinishRepairRod(ItemList rodItem)
	{
		FishingRodParam.Param rodParam = FishingController.GetRodParam(rodItem);
		// Clears the timestamp, restores durability to MaxCount, resets the scale to 1 and stops
		// tracking the rod.
		GetRodInfo(rodItem).time = string.Empty;
		GetRodInfo(rodItem).count = rodParam.MaxCount;
		GetRodInfo(rodItem).timeScale = 1.0f;
		m_RepairingRod = ItemList.NONE;
	}
	
	/// <summary>
	/// 指定した竿の修理チェック
	/// </summary>
	private void CheckRepairingRod(ItemList rodItem)
	{
		var rodInfo = GetRodInfo(rodItem);

		// Reaching the stored time counts as finished: the rod is reset first, then the controller
		// is told.
		if (GameController.GetDiffTime(long.Parse(rodInfo.time)) >= 0)
		{
			FinishRepairRod(rodItem);
			// 修理完了通知
			FishingController.sInstance.OnFinishRepairingRod(rodItem);
		}
	}

	System.Collections.Generic.SortedDictionary<string, FishingModel.RodInfo> GetRodInfos()
	{
		return FishingController.sInstance.m_RodList;
	}

	/// <summary>
	/// Looks the rod up by its enum name and returns null when no entry exists.
	/// </summary>
	FishingModel.RodInfo GetRodInfo(ItemList rod)
	{
		var rodInfos = FishingController.sInstance.m_RodList;
		if (rodInfos.ContainsKey(rod.ToString()))
		{
			return rodInfos[rod.ToString()];
		}
		else
		{
			return null;
		}
	}
}
