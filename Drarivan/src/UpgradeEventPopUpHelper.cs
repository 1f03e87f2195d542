/*
 * Fills the upgrade-event popup with one button per event target and shows the details of the
 * current target. SetUp must run first: it stores the manager, clears old buttons and builds a
 * button for each target whose nextId is a defined ItemList value. Each button is marked cleared,
 * locked or current, and the current target is kept for OnStart. OnStart checks items and a free
 * cat before sending the upgrade request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UpgradeEventPopUpHelper : MonoBehaviour
{
	public GameObject m_ItemPrefab;
	public Transform m_ItemBox;
	public GameObject itemInformation;
	protected UpgradeEventManager m_manager;
	private List<UpgradeEventTargetData> viewList;

	public TextMeshHelper itemDescription;
	public TextMeshHelper timeText;
	public TextMeshHelper buttonText;
	public exSprite useItemSprite;
	public TextMeshHelper useItemCountText;
	public GameObject infoRoot;
	public GameObject itemRoot;
	private UpgradeEventTargetData m_showedInformationData;
	private static readonly Color GRAY_COLOR = new Color(0.5f, 0.5f, 0.5f);

	public void SetUp(UpgradeEventManager manager)
	{
		m_manager = manager;
		buttonText.SetText(manager.data.buttonName);
		foreach(Transform item in m_ItemBox.transform)
		{
			Destroy(item.gameObject);
		}
		int index = 0;
		viewList = m_manager.model.eventData.targets;
		foreach (var target in viewList){
			if (Enum.IsDefined(typeof(ItemList), target.nextId))
			{
				// index counts only the buttons actually built, while SetDefaultPos below receives
				// the full target count.
				GenerateItem(target, index ++);
			}
		}
	}

	private void GenerateItem(UpgradeEventTargetData target, int posIndex)
	{
		var item = Instantiate<GameObject>(m_ItemPrefab);
		GameObjectExtension.SetParent(item, m_ItemBox);
		item.name = posIndex.ToString();
		item.SetActive(true);

		var child = item.transform.FindChild("Bg");

		child.GetComponent<exSpriteBorder>().color = new Color(
			target.color[0] / 255f, target.color[1] / 255f, target.color[2] / 255f);


		var followingTarget = m_manager.model.eventData.GetFollowingTarget(m_manager.decoId);
		// A target that is no longer among those following the current deco counts as cleared; a
		// target that is neither cleared nor the current deco's target is locked.
		var isCleared = !followingTarget.Any(x=>x == target);
		var isLocked = target.targetId != m_manager.decoId && !isCleared;

		SetButtonStatus(item, isLocked, isCleared);

		var sprite = item.transform.FindChild("Item").GetComponent<exSprite>();
		sprite.CancelLoad();
		sprite.GetComponent<Renderer>().enabled = false;
		// The renderer was just disabled; this coroutine polls every frame and turns it back on
		// once the load finishes.
		UIController.sInstance.StartCoroutine(WaitLoadSprite(sprite));
		SpriteUtility.SetItemSprite3(sprite, (ItemList)target.nextId);
		sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);

		FacilityButton facilityButton = item.GetComponent<FacilityButton>();
		facilityButton.SetDefaultPos(viewList.Count, posIndex);
		sprite.scale = target.assetScale;
		if (!isLocked && !isCleared)
		{
			m_showedInformationData = target;

			SetItemInformation(target);

			// Only the current target is enlarged 1.5 times, shifted 30 units toward negative z,
			// tilted 15 degrees and given an enabled collider.
			item.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			item.transform.localPosition += Vector3.back * 30;
			item.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 15));
			item.GetComponent<Collider>().enabled = true;
		}
	}

	public void SetButtonStatus(GameObject button, bool locked, bool cleared)
	{
		var lockObject = button.transform.FindChild("lock");
		var clearObject = button.transform.FindChild("clear");
		lockObject.gameObject.SetActive(locked);
		clearObject.gameObject.SetActive(cleared);
		if (locked)
		{
			var frame = button.transform.FindChild("Bg").GetComponent<exSpriteBorder>();
			var sprite = button.transform.FindChild("Item").GetComponent<exSprite>();
			var baseColor = button.GetComponent<exSpriteBorder>();
			// Multiplying by (0.5, 0.5, 0.5, 1) halves RGB and keeps alpha, so white becomes mid
			// gray; each further call on the same button darkens it again.
			baseColor.color *= GRAY_COLOR;
			frame.color *= GRAY_COLOR;
			sprite.color *= GRAY_COLOR;
		}
	}

	public IEnumerator WaitLoadSprite(exSprite sprite)
	{
		while(!SpriteUtility.RendererEnabledIfLoadCompleted(sprite))
		{
			yield return 0;
		}
		sprite.GetComponent<Renderer>().enabled = true;
	}

	private void OnStart(object value)
	{
		// The popup closes whether or not the checks below pass.
		CloseUI(null);
		if(IsUsingItem(m_showedInformationData))
		{
			WebRequest.sInstance.startUpgradeBuilding(
			m_manager.data.GetTarget(m_manager.decoId),
			new APISuccess<UpgradeEventUpgradeResModel>(
			result =>
			{
				// An error code or a request failure opens the network error dialog; only success
				// starts the upgrade, timed from GameController.GetNowTime read as a DateTime
				// binary value.
				if(result.GetErrorCode() != ErrorCode.NON_ERROR)
				{
					UIController.OpenNetworkErrorDialog();
					return;
				}
				m_manager.StartUpgrade(DateTime.FromBinary(GameController.GetNowTime()));
			}),
			() =>
			{
				UIController.OpenNetworkErrorDialog();
			});
		}
	}

	private void SetItemInformation(UpgradeEventTargetData target)
	{
		string cropName = ItemNameCache.ToStringCache((ItemList)target.nextId);
		ItemList itemId = (ItemList)target.items[0].itemId;

		string name = GameString.GetString(cropName + "_r", true, true);
		if(string.IsNullOrEmpty(name))
		{
			name = GameString.GetString(cropName, false, true);
		}
		else
		{
			// For a "_r" name such as "Rose(Red)", a line break goes before the first bracket,
			// giving "Rose\n(Red)"; when "_r" yields nothing, the plain name is used unchanged.
			var index = name.IndexOf("(");
			if(index >= 0)
			{
				name = name.Insert(index, "\n") + string.Empty;
			}
		}

		timeText.SetText(UIUtility.ConvertTime(target.time, true));
		itemDescription.SetText(name);
		useItemSprite.CancelLoad();
		SpriteUtility.SetItemSprite3(useItemSprite, itemId);
		useItemCountText.SetText(Util.Number2StringComma(target.items[0].itemCount));
		useItemSprite.LoadDynamicSprite();
		useItemSprite.GetComponent<Renderer>().enabled = false;
	}

	private void Update()
	{
		if(useItemSprite != null && useItemSprite.IsLoadComplete())
		{
			// The renderer is enabled only after the load completes and NotifyBlitComplete also
			// returns true.
			if(DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(useItemSprite))
			{
				useItemSprite.GetComponent<Renderer>().enabled = true;
			}
		}
	}

	public void CloseUI(object value)
	{
		UIController.UpgradeEventPopUpClose();
	}

	private bool IsUsingItem(UpgradeEventTargetData selectData)
	{
		foreach(var reqItem in selectData.items)
		{
			var itemID = (ItemList)reqItem.itemId;
			// The first shortage opens a dialog and stops the check. Crop items get the crop
			// dialog; other items get the generic one, whose ShortageCountItem_0 is the required
			// count, not the missing amount.
			if(PlayerController.GetItemCount(itemID) < reqItem.itemCount)
			{
				if(GameController.sInstance.m_ItemList.Param[(int)itemID].ShopType == ShopType.CROP)
				{
					UIController.OpenCautionDialogOfEmptyCrops(itemID);
				}
				else
				{
					Dictionary<string, int> param = new Dictionary<string, int>()
					{
							{ "Item_0", (int)itemID },
							{ "ShortageCountItem_0", reqItem.itemCount }
					};
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_EVENT_BREED, param);
				}
				return false;
			}
		}

		// Even with every item held, at least one free cat is required.
		if(PlayerController.GetFreeCatCount() < 1)
		{
			UIController.OpenCatEmptyDialog();
			return false;
		}

		return true;
	}
}
