/*
 * Client-side mission record that the mission dialogs display and key by category and id, built
 * either empty or from the server's Drarivan.Models.MissionModel. Enum fields are parsed from the
 * names of the server values, falling back to NONE when a name does not match.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class MissionModel : BaseModel<MissionModel>
{
	public int mid;				/*!< ID */
	public string iconName;		/*!< アイコン名 */
	public MissionType missionType;	/*!< ミッションタイプ */
	public string description;	/*!< 説明 */
	public long count;				/*!< 現在の達成数 */
	public long othersTotalCount;	/*!< 他のミッションでの達成数 */
	public List<int> targetList;	/*!< ターゲットリスト */
	public long targetCount;		/*!< 達成に必要な数 */
	public int minLv = 1;			/*!< 最低レベル */
	public int maxLv = 999;			/*!< 最高レベル */
	public float remaining;			/*!< 残り時間 */
	public float displayRemaining;	/*!< 表示用残り時間 */
	public bool isNew;				/*!< 新規ミッションか */
	public List<RewardModel> rewards;
	public int point;
	public bool updated;			/*!< 表示アップデート管理 */
	public Category category;		/*!< 区分 */
	public bool force;				/*!< 強制受け取りフラグ */
	public bool isSocial;			/*!< ソーシャル連携ミッションフラグ */
	public bool isEnd;				/*!< 終了済みフラグ */

	public MissionModel()
	{
	}

	/// <summary>
	/// rewards stays null when the server model has no rewards.
	/// </summary>
	public MissionModel(Drarivan.Models.MissionModel model)
	{
		this.mid = model.id;
		this.description = model.description;
		this.count = model.progressCount;
		this.othersTotalCount = model.othersCount;
		this.targetCount = model.completeCount;
		// Assigns the server model's list reference rather than a copy.
		this.targetList = model.conditionItemIds;
		if (model.rewards != null && model.rewards.Count > 0)
		{
			this.rewards = new List<RewardModel>();
			foreach (Drarivan.Models.MissionRewardModel reward in model.rewards)
			{
				this.rewards.Add(new RewardModel(reward));
			}
		}
		this.iconName = model.iconName;
		this.point = model.point;
		this.remaining = model.remainingTime;
		this.displayRemaining = model.remainingDisplayTime;
		this.isSocial = model.isSocial;
		// -1 never counts as ended, while any other value at or below 0 does: -1 gives false, 0
		// gives true and 30 gives false.
		this.isEnd = model.remainingTime != -1 && model.remainingTime <= 0 ? true : false;

		try
		{
			// Parsed by name, so the server and local enums must share member names; an unmatched
			// name throws and becomes NONE.
			MissionType missionType = (MissionType)System.Enum.Parse(typeof(MissionType), model.missionType.ToString());
			this.missionType = missionType;
		}
		catch (System.Exception)
		{
			this.missionType = MissionType.NONE;
		}

		try
		{
			Category cat = (Category)System.Enum.Parse(typeof(Category), model.displayCategory.ToString());
			this.category = cat;
		}
		catch (System.Exception)
		{
			this.category = Category.NONE;
		}

		this.updated = false;
		this.force = model.force;
	}

	public class RewardModel
	{
		public int id = -1;
		public int c;									// 個数
		public RewardModel()
		{
		}

		public RewardModel(Drarivan.Models.MissionRewardModel reward)
		{
			this.id = reward.itemId;
			this.c = reward.itemCount;
		}
	}

	/// <summary>
	/// Values are DEFAULT 0, EVENT 1, DAILY 2 and NONE 3.
	/// </summary>
	public enum Category
	{
		DEFAULT = 0,
		EVENT,
		DAILY,
		NONE,
	}

	// ミッション進捗
	public long displayCount
	{
		get
		{
			// Progress that the dialog shows and compares with targetCount: count 3 plus
			// othersTotalCount 2 gives 5.
			return this.count + this.othersTotalCount;
		}
	}

	public bool isDaily
	{
		get
		{
			return this.category == Category.DAILY;
		}
	}
	public bool isEvent
	{
		get
		{
			return this.category == Category.EVENT;
		}
	}

	/// <summary>
	/// Combines the enum name and id, as in "DAILY_12", so the same id in two categories yields two
	/// distinct keys.
	/// </summary>
	public string key { get { return this.category + "_" + this.mid; } }
}
