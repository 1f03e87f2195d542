/*
 * Builds the facility enhancement dialog: a scrollable stack of shelves holding up to four
 * facility cells each, where tapping a cell opens its detail dialog. On open, SortAndAddFacilities
 * fills m_LatestInfos with facilities that are running or owned, in shop-layout order. The
 * CreateDictionary coroutine then creates shelves, places cells and sets the scroll limit across
 * several frames. Shelves and cells are cached by row and facility key, so later openings
 * reposition existing objects. Opening and closing also cross-fade the background music, and
 * scroll movement shifts the shop background texture.
 */
using Drarivan.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacilityEnhanceDialog : DialogBase
{
	/// <summary>
	/// Shelf i is placed at x = posX and y = posYStart - posYWehgit * i, so posYWehgit is the
	/// spacing between rows.
	/// </summary>
	[Serializable]
	public class ShelfSettings
	{
		public float posX;

		public float posYStart;

		public float posYWehgit;
	}

	/// <summary>
	/// posXList gives the x of each slot on a shelf and is indexed 0 to 3, so it needs an entry for
	/// every slot a shelf uses.
	/// </summary>
	[Serializable]
	public class ObjectSettings
	{
		public List<float> posXList;

		public float posY;
	}

	[SerializeField]
	private GameObject m_GatenyanPrefab;

	private GameObject m_Gatenyan;

	[SerializeField]
	private GameObject m_ShelfPrefab;

	[SerializeField]
	private FacilityEnhanceDetailDialogObject m_ObjectPrefab;

	[SerializeField]
	private Transform m_ScrollerTrans;

	[SerializeField]
	private FacilityEnhanceDialog.ShelfSettings m_ShelfSetting;

	[SerializeField]
	private FacilityEnhanceDialog.ObjectSettings m_ObjectSetting;

	[SerializeField]
	private ShopBackground m_ShopBackground;

	[SerializeField]
	private float m_ScrollerOffset;

	/// <summary>
	/// Facilities to show, keyed by their numeric FACILITY_ID as text. CreateObjects lays out the
	/// cells in the order this dictionary enumerates.
	/// </summary>
	private Dictionary<string, FacilityCommonModel.FacilityEnhanceSaveDataModel> m_LatestInfos = new Dictionary<string, FacilityCommonModel.FacilityEnhanceSaveDataModel>();

	/// <summary>
	/// Cells kept across openings under the same keys, so each facility's cell is instantiated only
	/// once.
	/// </summary>
	private Dictionary<string, FacilityEnhanceDetailDialogObject> m_CachedObjects = new Dictionary<string, FacilityEnhanceDetailDialogObject>();

	/// <summary>
	/// Shelves by row index, kept across openings and only ever added to.
	/// </summary>
	private Dictionary<int, GameObject> m_CachedShelfs = new Dictionary<int, GameObject>();

	/// <summary>
	/// Scroller position at the previous CheckTouch, used to measure how far it moved since then.
	/// </summary>
	private Vector3 m_BeforeScrollerPos = Vector3.zero;

	private static int MAX_COUNT_IN_SHELF = 4;

	/// <summary>
	/// The fade callbacks and the button map are created lazily on first use and shared by every
	/// instance.
	/// </summary>
	private static Action s_OnOpenBGMFadedOut;
	private static Action s_OnCloseBGMFadedOut;
	private static Dictionary<string, int> s_ButtonNameMap;

	protected override void StartOpen()
	{
		// Cleared so that a facility which no longer qualifies drops out of the list; its cached
		// cell is kept.
		this.m_LatestInfos.Clear();
		this.SortAndAddFacilities();
		// Starts only after the list is built, because shelf and cell counts come from
		// m_LatestInfos.
		base.StartCoroutine(this.CreateDictionary());
		SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
		float duration = 1f;
		if (FacilityEnhanceDialog.s_OnOpenBGMFadedOut == null)
		{
			FacilityEnhanceDialog.s_OnOpenBGMFadedOut = new Action(() =>
			{
				EL_Singleton<SoundManager>.GetInstance().StopAllSE();
				EL_Singleton<SoundManager>.GetInstance().FadeinBGM(0.5f, BGMClips.BGM_FacilityEnhance_DL, null);
			});
		}
		// After a one-second fade-out, the callback stops sound effects and fades the dialog's
		// music in over half a second.
		instance.FadeoutBGM(duration, FacilityEnhanceDialog.s_OnOpenBGMFadedOut);
		// Created once and reused on later openings.
		if (this.m_Gatenyan == null)
		{
			this.m_Gatenyan = UnityEngine.Object.Instantiate(this.m_GatenyanPrefab);
			this.m_Gatenyan.transform.parent = base.transform;
			this.m_Gatenyan.transform.localPosition = new Vector3(0f, 0f, -51f);
			this.m_Gatenyan.transform.localScale = Vector3.one;
		}
	}

	private void SortAndAddFacilities()
	{
		// First pass: makes sure every FACILITY_ID except NONE, MAX, FISHBAITFACTORY and
		// SCOOPFACTORY has an enhance entry in the save data.
		Array values = Enum.GetValues(typeof(FACILITY_ID));
		foreach (FACILITY_ID fACILITY_ID in values)
		{
			switch (fACILITY_ID)
			{
			case FACILITY_ID.NONE:
				continue;
			case FACILITY_ID.MAX:
				continue;
			default:
				if (fACILITY_ID != FACILITY_ID.FISHBAITFACTORY && fACILITY_ID != FACILITY_ID.SCOOPFACTORY)
				{
					// Keys are the enum's integer value as text (a value of 5 gives "5"); later
					// code turns them back into ids with int.Parse.
					string key = ((int)fACILITY_ID).ToString();
					if (!SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance.ContainsKey(key))
					{
						SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance.Add(key, new FacilityCommonModel.FacilityEnhanceSaveDataModel());
					}
				}
				continue;
			}
		}
		// Second pass: facilities on the field that are open and not broken supply their live
		// enhance data, and the first instance found for an id wins.
		Dictionary<string, FacilityCommonModel.FacilityEnhanceSaveDataModel> enhanceById = new Dictionary<string, FacilityCommonModel.FacilityEnhanceSaveDataModel>();
		foreach (ProcessingFacilityManager facility in GameController.GetAllProcessingFacility())
		{
			if (!enhanceById.ContainsKey(facility.m_ProcessingFacilityId.ToString()) && facility.IsOpening && !facility.m_HadBroken)
			{
				enhanceById.Add(facility.m_ProcessingFacilityId.ToString(), facility.GetEnhanceSaveData());
			}
		}
		// Third pass: a saved entry not found on the field is included only if the player owns
		// that facility.
		foreach (KeyValuePair<string, FacilityCommonModel.FacilityEnhanceSaveDataModel> savedEnhance in SaveDataManager.GetSaveData().m_commonData.facilityCommonData.enhance)
		{
			string facilityKey = savedEnhance.Key;
			if (!enhanceById.ContainsKey(facilityKey))
			{
				ItemList item = FacilityUtil.FacilityId2ItemList((FACILITY_ID)int.Parse(savedEnhance.Key));
				bool owned = false;
				// Owned if it is held in the box. Otherwise the other island's facility records
				// are checked, depending on which map is active.
				if (0 < PlayerController.GetCountInBox(item))
				{
					owned = true;
				}
				else if (PlayerController.I.IsFirstMap() && SaveDataManager.GetSaveData().m_secondIslandData != null && SaveDataManager.GetSaveData().m_secondIslandData.facility != null)
				{
					// Each record is split on commas: field 0 must equal the key, field 1 must
					// parse to 0 and field 2 must parse to false. For example, "12,0,false" counts
					// as owning key "12". A record with fewer than three fields, or fields that
					// don't parse, throws.
					foreach (string entry in SaveDataManager.GetSaveData().m_secondIslandData.facility.time)
					{
						if (facilityKey == entry.Split(new char[]
						{
							','
						})[0] && int.Parse(entry.Split(new char[]
						{
							','
						})[1]) == 0 && !bool.Parse(entry.Split(new char[]
						{
							','
						})[2]))
						{
							owned = true;
							break;
						}
					}
				}
				else if (PlayerController.I.IsSecondMap() && SaveDataManager.GetSaveData().m_firstIslandData != null && SaveDataManager.GetSaveData().m_firstIslandData.facility != null)
				{
					foreach (string entry in SaveDataManager.GetSaveData().m_firstIslandData.facility.time)
					{
						if (facilityKey == entry.Split(new char[]
						{
							','
						})[0] && int.Parse(entry.Split(new char[]
						{
							','
						})[1]) == 0 && !bool.Parse(entry.Split(new char[]
						{
							','
						})[2]))
						{
							owned = true;
							break;
						}
					}
				}
				// Unowned facilities are left out of the dialog.
				if (!owned)
				{
					continue;
				}
				enhanceById.Add(savedEnhance.Key, savedEnhance.Value);
			}
		}
		// Fourth pass sets the display order: facilities appear in the sequence they occur as
		// BUILDING items in the main shop layout, skipping id 0 and any id already added.
		using (List<ShopLayoutModel>.Enumerator enumerator4 = ShopLayoutSettings.I.ShopLayoutData.ShopLayoutList.GetEnumerator())
		{
			while (enumerator4.MoveNext())
			{
				ShopLayoutModel layout = enumerator4.Current;
				using (List<StoreBuildingCategoryItemModel>.Enumerator enumerator5 = layout.items.GetEnumerator())
				{
					while (enumerator5.MoveNext())
					{
						StoreBuildingCategoryItemModel layoutItem = enumerator5.Current;
						if (layoutItem.param != null && layoutItem.param.ShopType == ShopType.BUILDING)
						{
							int facilityId = (int)FacilityUtil.ItemList2FacilityId(layoutItem.param.ObjectName);
							if (facilityId != 0 && enhanceById.ContainsKey(facilityId.ToString()) && !this.m_LatestInfos.ContainsKey(facilityId.ToString()))
							{
								this.m_LatestInfos.Add(facilityId.ToString(), enhanceById[facilityId.ToString()]);
							}
						}
					}
				}
			}
		}
		// The dress maker comes next, if it qualified and was not already placed by the main
		// layout.
		int dressMakerId = (int)FACILITY_ID.DRESSMAKER;
		if (enhanceById.ContainsKey(dressMakerId.ToString()) && !this.m_LatestInfos.ContainsKey(dressMakerId.ToString()))
		{
			this.m_LatestInfos.Add(dressMakerId.ToString(), enhanceById[dressMakerId.ToString()]);
		}
		// Facilities from the second layout follow, again without duplicates. A qualifying
		// facility found in neither layout, other than the dress maker, is not shown.
		using (List<ShopLayoutModel>.Enumerator enumerator7 = ShopLayoutSettings.I.ShopLayoutData.secondLayout.GetEnumerator())
		{
			while (enumerator7.MoveNext())
			{
				ShopLayoutModel layout = enumerator7.Current;
				using (List<StoreBuildingCategoryItemModel>.Enumerator enumerator8 = layout.items.GetEnumerator())
				{
					while (enumerator8.MoveNext())
					{
						StoreBuildingCategoryItemModel layoutItem = enumerator8.Current;
						if (layoutItem.param != null && layoutItem.param.ShopType == ShopType.BUILDING)
						{
							int facilityId = (int)FacilityUtil.ItemList2FacilityId(layoutItem.param.ObjectName);
							if (facilityId != 0 && enhanceById.ContainsKey(facilityId.ToString()) && !this.m_LatestInfos.ContainsKey(facilityId.ToString()))
							{
								this.m_LatestInfos.Add(facilityId.ToString(), enhanceById[facilityId.ToString()]);
							}
						}
					}
				}
			}
		}
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
		GameController.CameraFarOff();
		// Baseline for the first scroll delta measured in CheckTouch.
		this.m_BeforeScrollerPos = base.m_ScrollObj.transform.localPosition;
	}

	protected override void Opened()
	{
		this.CheckTouch();
		this.UpdateReverb();
		this.OverLimitCheck();
	}

	protected override void CheckTouch()
	{
		base.CheckTouch();
		// Movement since the last call, scaled by 2/3. For example, scrolling from y = 30 to y = 0
		// gives a delta of 20, which is then multiplied by m_ScrollerOffset before being applied
		// to the background.
		Vector2 scrollDelta = new Vector2(0f, (this.m_BeforeScrollerPos.y - base.m_ScrollObj.transform.localPosition.y) * 2f / 3f);
		this.m_BeforeScrollerPos = base.m_ScrollObj.transform.localPosition;
		if (scrollDelta.y != 0f)
		{
			this.m_ShopBackground.AddTextureOffset(scrollDelta * this.m_ScrollerOffset);
		}
	}

	protected override void StartClose()
	{
		// Undoes FinishOpen's camera change. The music fades out for one second, then the main
		// track fades back in over one second.
		GameController.CameraFarOn();
		SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
		float duration = 1f;
		if (FacilityEnhanceDialog.s_OnCloseBGMFadedOut == null)
		{
			FacilityEnhanceDialog.s_OnCloseBGMFadedOut = new Action(() =>
			{
				EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, SoundManager.GetMainBGM(), null);
			});
		}
		instance.FadeoutBGM(duration, FacilityEnhanceDialog.s_OnCloseBGMFadedOut);
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		if (name != null)
		{
			// "CloseButton" closes this dialog and "ItemIcon" opens the detail dialog for the cell
			// that owns the icon; any other name does nothing.
			if (FacilityEnhanceDialog.s_ButtonNameMap == null)
			{
				FacilityEnhanceDialog.s_ButtonNameMap = new Dictionary<string, int>(2)
				{
					{
						"CloseButton",
						0
					},
					{
						"ItemIcon",
						1
					}
				};
			}
			int buttonIndex;
			if (FacilityEnhanceDialog.s_ButtonNameMap.TryGetValue(name, out buttonIndex))
			{
				switch (buttonIndex)
				{
				case 0:
					UIController.CloseDialog(base.name, null);
					break;
				case 1:
				{
					// The icon's parent must carry the cell component; if it doesn't, nothing
					// opens. The detail dialog is given OnPowerUp as its callback.
					FacilityEnhanceDetailDialogObject detailObject = iButton.transform.parent.GetComponent<FacilityEnhanceDetailDialogObject>();
					if (detailObject != null)
					{
						FacilityEnhanceDataModel model = new FacilityEnhanceDataModel(detailObject.m_FacilityId);
						UIController.OpenFacilityEnhanceDetailDialog(model, new Action<FacilityEnhanceDataModel>(this.OnPowerUp));
					}
					break;
				}
				}
			}
		}
	}

	public void OnPowerUp(FacilityEnhanceDataModel obj)
	{
		// Closes this dialog first and starts the level-up effect from the close callback.
		UIController.CloseDialog(base.name, delegate
		{
			obj.StartEnhanceLevelUpEffect();
		});
	}

	private IEnumerator CreateDictionary()
	{
		this.CreateShelfs();
		// Each step is followed by a yield, so the work is spread over several frames.
		yield return null;
		this.CreateObjects();
		yield return null;
		yield return null;

		// Shelf count is count / 4 rounded up: 5 facilities give (5 - 1) / 4 + 1 = 2 shelves. An
		// empty list still gives 1, because -1 / 4 truncates to 0.
		int n = (this.m_LatestInfos.Count - 1) / FacilityEnhanceDialog.MAX_COUNT_IN_SHELF + 1;
		// Total shelf height minus the start offset, made positive. For example, spacing 200,
		// start 100 and 2 shelves give a limit of 300.
		float scrollLimit = this.m_ShelfSetting.posYWehgit * (float)n - this.m_ShelfSetting.posYStart;
		if (scrollLimit < 0f)
		{
			scrollLimit *= -1f;
		}
		this.SetLimit(scrollLimit);
		yield return null;
	}

	private void CreateShelfs()
	{
		// Same rounding-up count as CreateDictionary. Rows that already have a shelf are left as
		// they are, so only missing rows are instantiated.
		int shelfCount = (this.m_LatestInfos.Count - 1) / FacilityEnhanceDialog.MAX_COUNT_IN_SHELF + 1;
		for (int i = 0; i < shelfCount; i++)
		{
			if (!this.m_CachedShelfs.ContainsKey(i))
			{
				GameObject shelf = UnityEngine.Object.Instantiate(this.m_ShelfPrefab);
				shelf.transform.parent = this.m_ScrollerTrans;
				// For example, with posYStart 100 and spacing 200, row 2 sits at y = -300.
				shelf.transform.localPosition = new Vector3(this.m_ShelfSetting.posX, this.m_ShelfSetting.posYStart + this.m_ShelfSetting.posYWehgit * (float)i * -1f, -1f);
				shelf.transform.localScale = Vector3.one;
				shelf.SetActive(true);
				this.m_CachedShelfs.Add(i, shelf);
			}
		}
	}

	private void CreateObjects()
	{
		// cellIndex follows enumeration order; the fifth cell (index 4) goes to shelf 1, slot 0.
		int cellIndex = 0;
		foreach (KeyValuePair<string, FacilityCommonModel.FacilityEnhanceSaveDataModel> info in this.m_LatestInfos)
		{
			int facilityId = int.Parse(info.Key);
			ItemList itemList = FacilityUtil.FacilityId2ItemList((FACILITY_ID)facilityId);
			// A cached cell is reused. A new cell is named after its key, gets its icon once, and
			// reports button presses to this dialog.
			FacilityEnhanceDetailDialogObject facilityEnhanceDetailDialogObject = (!this.m_CachedObjects.ContainsKey(info.Key)) ? null : this.m_CachedObjects[info.Key];
			if (facilityEnhanceDetailDialogObject == null)
			{
				facilityEnhanceDetailDialogObject = (UnityEngine.Object.Instantiate<FacilityEnhanceDetailDialogObject>(this.m_ObjectPrefab));
				facilityEnhanceDetailDialogObject.name = info.Key;
				facilityEnhanceDetailDialogObject.transform.localScale = Vector3.one;
				facilityEnhanceDetailDialogObject.SetIcon(itemList);
				facilityEnhanceDetailDialogObject.m_UI.m_ButtonManager.CallBackClass = base.gameObject;
				this.m_CachedObjects.Add(info.Key, facilityEnhanceDetailDialogObject);
			}
			// Relies on CreateShelfs having made a shelf for every row this index can reach.
			facilityEnhanceDetailDialogObject.transform.parent = this.m_CachedShelfs[cellIndex / FacilityEnhanceDialog.MAX_COUNT_IN_SHELF].transform;
			facilityEnhanceDetailDialogObject.transform.localPosition = new Vector3(this.m_ObjectSetting.posXList[cellIndex % FacilityEnhanceDialog.MAX_COUNT_IN_SHELF], this.m_ObjectSetting.posY, -1f);
			facilityEnhanceDetailDialogObject.transform.localScale = Vector3.one;
			// The id, stars and shadow are refreshed on every opening so they show current
			// progress. SetFacilityID must come before the three calls after it.
			facilityEnhanceDetailDialogObject.SetFacilityID((FACILITY_ID)facilityId);
			facilityEnhanceDetailDialogObject.SetStarCase();
			facilityEnhanceDetailDialogObject.SetStar();
			facilityEnhanceDetailDialogObject.SetIconShadow();
			cellIndex++;
		}
	}
}
