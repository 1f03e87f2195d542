/*
 * Runs one farm plot through empty, growing and ready states: SetGrowTarget plants a crop, and
 * each Update measures the time since the stored plant time against the crop's WaitTime. Growth
 * advances three sprite stages and then lets OnTap harvest. Fields register with GameController's
 * FieldBox for their lifetime. A static map from crop kind to growing fields is filled on seeding
 * and by ReloadFieldList and trimmed when growth finishes, and it feeds CatController's care
 * logic. The skip methods move the plant time back so the next Update completes growth.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class FieldManager : MonoBehaviour
{
	/// <summary>
	/// NONE is an empty plot, GROWING is waiting on the timer, and FINISH is ready to harvest.
	/// </summary>
	public enum FieldState
	{
		NONE = -1,
		GROWING,
		FINISH
	}

	public FieldState m_State;
	public exSprite m_Texture;

  [SerializeField]
	private GameObject m_Harvest;

  [SerializeField]
	private CropFountainManager m_CropFountain;

	/// <summary>
	/// Read through m_ObjectMnager, which fetches it on first use.
	/// </summary>
	private ObjectManager ___ObjectManager;
	public int m_FieldId;
	private int m_GrowSpriteIndex;
	public float m_GrowTime;
	public bool m_GrowFlag;
	public float m_DeltaTime;
	public float m_FixedTime;
	/// <summary>
	/// Growth stages already passed this planting, from 0 to 3; reaching 3 finishes the crop.
	/// </summary>
	private int m_GrowCount;
	private float m_CheckAnimationTime;
	private float m_StarAnimationTime;
	public ItemList m_GrowItem;
	public ParticleEmitter m_StarEmitter;
	/// <summary>
	/// Set by StartSet so that Start does not overwrite the pre-grown state.
	/// </summary>
	private bool m_FirstActiveFlag;
	private bool m_EmittionFlag;
	public long m_PlantTime;
  [SerializeField]
  private UICropAnimation m_UICropPrefab;

	/// <summary>
	/// Harvest gives a 10% chance of the lucky path. Each one-second animation check gives a 20%
	/// chance of a star burst.
	/// </summary>
	private float m_LuckyExpRate = 0.1f;
	private float m_ParticleRate = 0.2f;

  public ObjectManager m_ObjectMnager
	{
		get
		{
			if (___ObjectManager == null)
			{
				___ObjectManager = transform.GetComponent<ObjectManager>();
			}
			return ___ObjectManager;
		}
	}

	void Awake()
	{
		GameController.sInstance.FieldBox.Register(this);
	}

	void Start()
	{
		if (m_FirstActiveFlag)
		{
			return;
		}

		// 永続化されていた状態から、状態を復元する
		if (m_PlantTime != 0 && m_GrowItem != ItemList.NONE)
		{
			var itemListParam = GameController.sInstance.m_ItemList;
			// Restoring sets the sprite index to 0 and lets Growth catch up. Each frame advances
			// at most one stage, so a crop fully grown while away finishes after three frames.
			m_GrowTime = itemListParam.Param[(int)m_GrowItem].WaitTime;
			m_GrowFlag = true;
			m_GrowSpriteIndex = 0;
			SetSprite(m_GrowItem);
			m_State = FieldState.GROWING;
		}
	}

	void Update()
	{
		if (m_GrowFlag == true)
		{
			Growth();
		}
		else if (m_State == FieldState.FINISH)
		{
			Animate();
		}

		if (m_EmittionFlag == true)
		{
			EmitterTimer();
		}

		// Sprite completion is only processed while the plot is within 12 units of the screen.
		if (GameCamera.OutOfScreen(transform.position, 12f))
		{
			return;
		}

		if (m_Texture.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Texture);
      // The texture stays hidden on an empty plot.
      m_Texture.gameObject.SetActive(m_State != FieldState.NONE);
    }
	}

	void OnDestroy()
	{
		GameController.sInstance.FieldBox.Unregister(this);
	}

	public void OnTap()
	{
		if (m_State != FieldState.FINISH)
		{
			return;
		}

		var addItemCount = 2;
		// Harvest yields two items and only proceeds if AddItemCount returns true. On failure the
		// plot keeps its crop, but the tutorial hook and tap sound still run.
		if (PlayerController.AddItemCount(m_GrowItem, addItemCount))
		{
			// Copied because m_GrowItem is cleared before BonusDrop needs it.
			var item = m_GrowItem;
			MissionController.I.AddCount(MissionType.HARVEST, addItemCount, m_GrowItem);
			var itemListParam = GameController.sInstance.m_ItemList;
			m_State = FieldState.NONE;
			m_Texture.transform.gameObject.SetActive(false);
			m_FixedTime = 0;
			m_PlantTime = 0;
			m_GrowSpriteIndex++;

			for (int i = 0; i < addItemCount; i++)
			{
				GenerateUICrop(m_GrowItem);
			}

			// The lucky path needs player level 10 or higher. It shows the crop fountain and gives
			// five times the crop's experience, so 4 points become 20.
			if(UnityEngine.Random.value < m_LuckyExpRate && PlayerController.GetLevel() >= 10)
			{
				m_CropFountain.m_GrowItem = m_GrowItem;
				m_CropFountain.gameObject.SetActive(true);
				PlayerController.AddExperience(itemListParam.Param[(int)m_GrowItem].ExperiencePoint * 5);
			}
			else
			{
				GameController.CreateExpStar(m_Harvest, UnityEngine.Random.insideUnitCircle * 0.2f, m_GrowItem, false);
				PlayerController.AddExperience(itemListParam.Param[(int)m_GrowItem].ExperiencePoint);
			}

			m_GrowItem = ItemList.NONE;
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchHarvesting, -1);

			// ドロップ
			BonusDrop(item);
		}

		TutorialController.OnHarvest(this);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchTap, -1);
	}

	/// <summary>
	/// ドロップ判定
	/// </summary>
	/// <param name="growItem">畑から収穫作物のアイテム</param>
	private void BonusDrop(ItemList growItem)
	{
		if( EL_Singleton<BonusItemController>.I != null )
		{
			List<BonusItemController.ResultData> resultList = EL_Singleton<BonusItemController>.I.LotItems( BonusItemController.DropType.FIELD, growItem, 1 );

			// 該当するアイテムがなかった場合はフルランダムで再抽選
			if (resultList == null || resultList.Count <= 0)
			{
				if (growItem != ItemList.NONE)
				{
					resultList = EL_Singleton<BonusItemController>.I.LotItems(BonusItemController.DropType.FIELD, ItemList.NONE, 1);
				}
			}

			if( resultList != null && 0 < resultList.Count )
			{
				// Eq 展開
				List<ItemList> eqList = new List<ItemList>();
				// Each result is expanded into one entry per count; {item, count 3} adds three
				// entries.
				foreach( BonusItemController.ResultData data in resultList )
				{
					for( int i = 0; i < data.count; ++i )
					{
						eqList.Add( data.item );
					}
				}

				EL_Singleton<BonusItemController>.I.ShowDropItem( eqList, base.transform.position );
			}
		}
	}


	public void SetGrowTarget(string name)
	{
		// Only an empty plot accepts seed.
		if(m_State != FieldState.NONE)
		{
			return;
		}

		var itemListParam = GameController.sInstance.m_ItemList;
		m_State = FieldState.GROWING;
		m_GrowItem = GameController.GetItemNameByName(name);
		// Planting consumes one unit of the seed item.
		PlayerController.AddItemCount(m_GrowItem, -1);
		UIController.SetHarvestItemCount(m_GrowItem);
		m_GrowSpriteIndex = 0;
		SetSprite(m_GrowItem);
		m_GrowTime = itemListParam.Param[(int)m_GrowItem].WaitTime; // 仕様
		m_GrowFlag = true;
		m_PlantTime = GameController.GetNowTime();
		this._OnSeed();
		TutorialController.OnSeed(this, m_GrowItem);
	}

	/// <summary>
	/// 成長時間計測
	/// </summary>
	private void Growth()
	{
		m_DeltaTime = GameController.GetDiffTime(m_PlantTime);
		m_FixedTime = GameController.GetDiffTime(m_PlantTime);
		// A negative elapsed time (the clock is behind the plant time) resets the plant time to
		// now.
		if (m_DeltaTime < 0)
		{
			m_PlantTime = GameController.GetNowTime();
		}
		// Stages fall at thirds of WaitTime. With 90 seconds, stages advance after more than 30,
		// 60 and 90 seconds, and the third stage sets FINISH and removes the field from the
		// growing map.
		if (m_DeltaTime > (m_GrowTime / 3) * (m_GrowCount + 1))
		{
			m_GrowSpriteIndex++;
			SetSprite(m_GrowItem);
			m_GrowCount++;
			if (m_GrowCount == 3)
			{
				m_GrowFlag = false;
				m_State = FieldState.FINISH;
				m_DeltaTime = 0;
				m_GrowCount = 0;
				_OnFinishedGrowth();
			}
		}
	}

	public void SkipTime()
	{
		if (m_GrowFlag == false)
		{
			return;
		}
		var itemListParam = GameController.sInstance.m_ItemList;
		// WaitTime is scaled by 10,000,000, the number of .NET ticks in a second, and subtracted
		// from now, so the next Growth call sees the full time elapsed.
		m_PlantTime = GameController.GetNowTime() - (long)itemListParam.Param[(int)m_GrowItem].WaitTime * 10000000L;
	}

	public void SkipTimeAll()
	{
		foreach (var farm in GameController.sInstance.FieldBox)
		{
			// Crops are compared by their cached name strings; every matching field, this one
			// included, is skipped, and fields that are not growing return early in SkipTime.
			if (ItemNameCache.ToStringCache(farm.m_GrowItem) == ItemNameCache.ToStringCache(this.m_GrowItem))
			{
				farm.SkipTime();
			}
		}

	}

  /// <summary>
  /// アクションログ送信
  /// </summary>
  /// <param name="isSkipAll">一括か単一か</param>
  /// <param name="useRuby">使用したルビー</param>
  public void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
  {
    int itemNum = 0;
    if (isSkipAll)
    {
      foreach (var farm in GameController.sInstance.FieldBox)
      {
        // For a bulk skip, the logged count is the number of fields with the same crop and
        // positive remaining time.
        if (ItemNameCache.ToStringCache(this.m_GrowItem) == ItemNameCache.ToStringCache(farm.m_GrowItem) && 0 < farm.GetRemainingTime())
        {
          itemNum++;
        }
      }
    }
    else
    {
      itemNum = 1;
    }

    WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_crops.ToString(), ItemNameCache.ToStringCache(this.m_GrowItem), ItemNameCache.ToStringCache(ItemList.FIELD), itemNum, useRuby);
  }

	/// <summary>
	///  畑の残り時間を返す
	/// </summary>
	/// <returns>残り時間（秒）</returns>
	public int GetRemainingTime()
	{
		if (m_State != FieldState.NONE)
		{
			// The result is truncated toward zero: GrowTime 90 and FixedTime 30.4 give 59. Once
			// finished, it can be zero or negative, because m_FixedTime keeps its last measured
			// value.
			int diffTime = (int)(m_GrowTime - m_FixedTime);
			return diffTime;
		}
		return 0;
	}

	void Animate()
	{
		m_CheckAnimationTime += Time.deltaTime;
		// Runs once per second. One random draw drives both effects, so at the 0.2 rate a draw
		// below 0.2 triggers the crop animation and the star burst together.
		if (m_CheckAnimationTime > 1)
		{
			m_CheckAnimationTime = 0;
			if (GameCamera.OutOfScreen(transform.position, 10f))
			{
				return;
			}

			float r = UnityEngine.Random.value;
			if (r < 0.2f)
			{
				transform.FindChild("Texture").GetComponent<Animation>().Play("MoveCrops_0");
			}
			if (r < m_ParticleRate)
			{
				m_EmittionFlag = true;
				m_StarEmitter.emit = true;
				m_StarEmitter.gameObject.SetActive(true);
			}
		}
	}

	void EmitterTimer()
	{
		m_StarAnimationTime += Time.deltaTime;
		// Emission stops after 3 seconds, and the emitter object is deactivated and the timer
		// reset after 5 seconds.
		if(m_StarAnimationTime >= 3 && m_StarEmitter.emit == true)
		{
			m_StarEmitter.emit = false;
		}
		else if(m_StarAnimationTime >= 5)
		{
			m_EmittionFlag = false;
			m_StarAnimationTime = 0;
			m_StarEmitter.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Puts the plot directly into a harvestable wheat state at the final sprite stage, planted
	/// 600,000,000 ticks (60 seconds) ago.
	/// </summary>
	public void StartSet()
	{
		m_State = FieldState.FINISH;
		m_GrowItem = ItemList.WHEAT;
		m_PlantTime = GameController.GetNowTime() - 600000000;
		m_GrowSpriteIndex = 3;
		SetSprite(m_GrowItem);
		m_FirstActiveFlag = true;
	}

	private void SetSprite(ItemList item)
	{
    // Builds names such as "farm_WHEAT02" for WHEAT at stage 2, zero-padding the index to two
    // digits.
    string filename = new System.Text.StringBuilder().Append("farm_").Append(item.ToString()).Append(string.Format("{0:D2}", m_GrowSpriteIndex)).ToString();
    m_Texture.CancelLoad();
		SpriteUtility.SetSpriteFromName(m_Texture, filename, ItemMaterialType.Default);
    m_Texture.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
	}

  public static void ResetStaticValues()
  {
    item2growingFieldSet.Clear();
  }

	/// <summary>
	/// Crop kind mapped to the fields currently growing it; it is static, so ResetStaticValues
	/// clears it.
	/// </summary>
	private static Dictionary<ItemList, HashSet<FieldManager>> item2growingFieldSet = new Dictionary<ItemList, HashSet<FieldManager>>();

  private void _OnSeed()
  {
    _OnSeed(this);
  }

	private static void _RegisterFieldManager(FieldManager field)
  {
    ItemList itemKind = field.m_GrowItem;
    HashSet<FieldManager> hashSet;
    if (! item2growingFieldSet.TryGetValue(itemKind, out hashSet))
    {
      hashSet = new HashSet<FieldManager>();
      item2growingFieldSet.Add(itemKind, hashSet);
    }
    hashSet.Add(field);
  }

	private static void _OnSeed(FieldManager field)
	{
    _RegisterFieldManager(field);
    CatController.Farm(field.transform.localPosition, field.m_GrowItem);
  }

	public static void ReloadFieldList()
	{
    var itemKinds = new HashSet<ItemList>();

		foreach (var field in GameController.sInstance.FieldBox)
		{
			var itemListParam = GameController.sInstance.m_ItemList;
      int itemKind = (int) field.m_GrowItem;
      // Skips NONE (-1) and any value outside the item table.
      if (itemKind < 0 || itemListParam.Param.Length <= itemKind)
      {
        continue; // 何も生えていない
      }

			// Only fields still short of WaitTime are registered, and CatController resumes care
			// once per crop kind.
			if (GameController.GetDiffTime(field.m_PlantTime) < itemListParam.Param[itemKind].WaitTime)
			{
        _RegisterFieldManager(field);
        itemKinds.Add(field.m_GrowItem);
			}
		}
    foreach (var itemKind in itemKinds)
    {
      CatController.ResumeFarmCare(itemKind);
    }
	}

	private void _OnFinishedGrowth()
  {
    ItemList itemKind = m_GrowItem;
    HashSet<FieldManager> hashSet;
    if (! item2growingFieldSet.TryGetValue(itemKind, out hashSet))
    {
      // Sets are kept even when they become empty, so GetGrowingField can return an empty set.
      return;
    }
    hashSet.Remove(this);
  }

/// <summary>
/// 指定したアイテムを育てている畑を返す
/// </summary>
  public static HashSet<FieldManager> GetGrowingField(ItemList type)
  {
    HashSet<FieldManager> hashSet;
    if (! item2growingFieldSet.TryGetValue(type, out hashSet))
    {
      // Returns null for a crop that has never been registered.
      return null;
    }
    return hashSet;
  }

  /// <summary>
  /// 作物が収穫された時の UI 演出を出す
  /// </summary>
  private void GenerateUICrop(ItemList item)
  {
    var go = Instantiate(m_UICropPrefab);
    go.transform.parent = UIController.sInstance.m_ShutterIcon;

    // Maps the plot's world position to the screen through the main camera, then back into UI
    // space through the UI camera, and forces the local z to 1.
    var screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(this.transform.position);
    go.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
    go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 1);

    // 作物の種類を設定する
    go.GetComponent<UICropAnimation>().SetCropItemSprite(item, Vector2.zero, true);
  }
}
