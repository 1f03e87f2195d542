/*
 * Creates and places purchased or restored items on the island, and runs the staged animations
 * that follow some shop purchases. Prefabs are loaded once into a name-keyed cache, then
 * instantiated and parented under a container picked by item kind, shop type or attached
 * components. SetUpObjectManager then fixes each object's grid coordinate and position, and the
 * object is usually handed to TouchController.ItemDisposition. Objects with a custom base (CDP)
 * get a main object and then base and sub-part children, and regenerating them refunds the old
 * parts and charges the new ones. The animation coroutines turn off
 * TouchController.m_TouchableFlag while they run and turn it back on at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class GameController : MonoBehaviour
{
	/// <summary>
	/// Coroutine: after a one-second wait it checks once per frame while
	/// LINEMatching.CheckLineMatchingToken() returns true. It requests the player's island only
	/// when no dialog panel is in front and, if a BootController exists, its opening is finished.
	/// isGetMyIslandAccess lets only one GetMyIsland request start from this loop.
	/// </summary>
	public IEnumerator CheckLineMatching()
	{
		yield return new WaitForSeconds(1.0f);
		while (LINEMatching.CheckLineMatchingToken() != false)
		{
			if (BootController.sInstance != null)
			{
				if (BootController.sInstance.m_opening == null && Singleton<DialogManager>.I.ForefrontPanel == null)
				{
					if (isGetMyIslandAccess == false)
					{
						// The flag is set before the request is sent, so the next frame's check
						// does not start a second request while the first is pending.
						isGetMyIslandAccess = true;
						WebRequest.sInstance.GetMyIsland(delegate(FriendMyIslandModel result) {
							GetMyIslandSuccess();
							return;
						}, delegate {
							GetMyIslandfailed();
							return;
						}, true);
					}
				}
			}
			else if (Singleton<DialogManager>.I.ForefrontPanel == null && isGetMyIslandAccess == false)
			{
				isGetMyIslandAccess = true;
				WebRequest.sInstance.GetMyIsland(delegate(FriendMyIslandModel result) {
					GetMyIslandSuccess();
					return;
				}, delegate {
					GetMyIslandfailed();
					return;
				}, true);
			}
			// Yields a frame so the token and dialog conditions are checked again on the next
			// frame.
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Looks in the cache first and falls back to Resources.Load by name. Only non-null results are
	/// cached, so a missing prefab returns null and is looked up again on every call.
	/// </summary>
	public UnityEngine.GameObject GetItemPrefab(string prefabName)
	{
		if (m_ItemPrefabs.ContainsKey(prefabName))
		{
			return m_ItemPrefabs[prefabName];
		}
		UnityEngine.GameObject prefab = UnityEngine.Resources.Load(prefabName) as UnityEngine.GameObject;
		if (prefab != null)
		{
			m_ItemPrefabs.Add(prefabName, prefab);
		}
		return prefab;
	}

	/// <summary>
	/// Copies the cached pairs into a new list, so callers can change the list without touching
	/// m_ItemPrefabs.
	/// </summary>
	public List<KeyValuePair<string, UnityEngine.GameObject>> GetItemPrefabList()
	{
		List<KeyValuePair<string, UnityEngine.GameObject>> entries = new List<KeyValuePair<string, UnityEngine.GameObject>>();
		using (Dictionary<string, UnityEngine.GameObject>.Enumerator enumerator = m_ItemPrefabs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<string, UnityEngine.GameObject> current = enumerator.Current;
				entries.Add(current);
			}
		}
		return entries;
	}

	/// <summary>
	/// Vector2Int.minValue is the "no preset coordinate" value, which makes SetUpObjectManager pick
	/// the grid point nearest the camera.
	/// </summary>
	public ObjectManager ItemPurchase(ItemList item, bool isRubyPrice = false)
	{
		return ItemPurchase(item, isRubyPrice, false, Vector2Int.minValue);
	}

	public ObjectManager ItemPurchase(ItemList item, bool isRubyPrice, bool hasTurned, Vector2Int initCoord)
	{
		LoadPresetPrefabs();
		ObjectManager result = null;
		// While ForceDispositionManager.IsEnded is false, one FIELD purchase creates four fields.
		// m_FieldSoundCount runs 0 to 3 during the loop, and only the last field's ObjectManager
		// is returned.
		if (item == ItemList.FIELD && ForceDispositionManager.IsEnded == false)
		{
			m_FieldSoundCount = 0;
			while (m_FieldSoundCount < 4)
			{
				result = ItemPurchaseDetail(item, isRubyPrice, hasTurned, initCoord);
				m_FieldSoundCount++;
			}
		}
		else
		{
			result = ItemPurchaseDetail(item, isRubyPrice, hasTurned, initCoord);
		}
		return result;
	}

	/// <summary>
	/// Loads the farm and tree prefabs into the cache ahead of use; names already cached are only
	/// looked up.
	/// </summary>
	private void LoadPresetPrefabs()
	{
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.FIELD));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.FLOWERBED));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.CHICKENCOOP));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.APIARY));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.COWPASTURE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.PIGPEN));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.BANANATREE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.APPLETREE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.CACAOTREE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.COCONUTTREE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.ALMONDTREE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.FIELD));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.PEARTREE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.ALMONDTREE));
		GetItemPrefab(ItemNameCache.ToStringCache(ItemList.COFFEETREE));
	}

	/// <summary>
	/// Returns null without instantiating when no prefab exists. The branches are tested in order
	/// and the first match decides the parent: explicit items, then trees, then components, then
	/// shop type. An item matching two branches therefore goes under the earlier branch's
	/// container.
	/// </summary>
	private ObjectManager ItemPurchaseDetail(ItemList item, bool isRubyPrice, bool hasTurned, Vector2Int initCoord)
	{
		UnityEngine.GameObject itemPrefab = GetItemPrefab(ItemNameCache.ToStringCache(item));
		if (itemPrefab == null)
		{
			return null;
		}
		// Param is indexed by the enum's integer value, so row order in m_ItemList must follow
		// ItemList order.
		ShopType shopType = m_ItemList.Param[(int)item].ShopType;
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(itemPrefab);
		// Instantiate appends "(Clone)" to the name; stripping it makes the instance name equal
		// the prefab name.
		gameObject.transform.name = gameObject.transform.name.Replace("(Clone)", string.Empty);
		DecoPartConnect component = gameObject.GetComponent<DecoPartConnect>();
		DecoPartTile component2 = gameObject.GetComponent<DecoPartTile>();
		EventBreedManager component3 = gameObject.GetComponent<EventBreedManager>();
		UpgradeEventManager component4 = gameObject.GetComponent<UpgradeEventManager>();
		if (item == ItemList.FIELD)
		{
			FieldManager component5 = gameObject.GetComponent<FieldManager>();
			if (component5 != null)
			{
				component5.m_State = FieldManager.FieldState.NONE;
				// The id is read before the new field is parented, so it equals the field's index
				// in FieldBox. With 2 existing children, the four forced fields get ids 2, 3, 4
				// and 5.
				component5.m_FieldId = FieldBox.transform.childCount;
				component5.m_GrowItem = ItemList.NONE;
			}
			gameObject.transform.parent = FieldBox.transform;
		}
		else if (item == ItemList.FLOWERBED)
		{
			FlowerBedManager component6 = gameObject.GetComponent<FlowerBedManager>();
			if (component6 != null)
			{
				component6.m_GrowState = FlowerBedManager.GrowState.NONE;
				// Same rule as fields: the child count before parenting becomes this flower bed's
				// id.
				component6.m_FieldId = m_FlowerBedBox.transform.childCount;
				component6.m_GrowItem = ItemList.NONE;
			}
			gameObject.transform.parent = m_FlowerBedBox.transform;
		}
		else if (item == ItemList.FLORISTFLOWERBOOK)
		{
			// The object is parented only when the component exists; otherwise it stays at the
			// scene root.
			FlowerDictionary component7 = gameObject.GetComponent<FlowerDictionary>();
			if (component7 != null)
			{
				component7.transform.parent = FlowerDictionaryBox.transform;
			}
		}
		else if (item == ItemList.CHICKENCOOP)
		{
			DomesticAnimalManager component8 = gameObject.GetComponent<DomesticAnimalManager>();
			if (component8 != null)
			{
				// Each animal box numbers its own children, so a coop and a pen can both hold id
				// 0.
				component8.m_DomesticAnimalProperId = m_ChickenCoopBox.transform.childCount;
				component8.transform.parent = m_ChickenCoopBox.transform;
			}
		}
		else if (item == ItemList.APIARY)
		{
			DomesticAnimalManager component9 = gameObject.GetComponent<DomesticAnimalManager>();
			if (component9 != null)
			{
				component9.m_DomesticAnimalProperId = m_ApiaryBox.transform.childCount;
				component9.transform.parent = m_ApiaryBox.transform;
			}
		}
		else if (item == ItemList.COWPASTURE)
		{
			DomesticAnimalManager component10 = gameObject.GetComponent<DomesticAnimalManager>();
			if (component10 != null)
			{
				component10.m_DomesticAnimalProperId = m_CowPastureBox.transform.childCount;
				component10.transform.parent = m_CowPastureBox.transform;
			}
		}
		else if (item == ItemList.PIGPEN)
		{
			DomesticAnimalManager component11 = gameObject.GetComponent<DomesticAnimalManager>();
			if (component11 != null)
			{
				component11.m_DomesticAnimalProperId = m_PigPenBox.transform.childCount;
				component11.transform.parent = m_PigPenBox.transform;
			}
		}
		else if (ItemUtility.IsTreeItem(item))
		{
			gameObject.transform.parent = m_ValuableTreeBox.transform;
		}
		else if (component3 != null)
		{
			gameObject.transform.parent = EventBreedBox.transform;
		}
		else if (component4 != null)
		{
			gameObject.transform.parent = UpgradeEventBox.transform;
		}
		else if (component != null)
		{
			// A connecting deco part starts under m_ConnectDecoPart. A road object moves to the
			// under-connect parent instead, and a part that also tiles moves to m_TileBox.
			gameObject.transform.parent = m_ConnectDecoPart.transform;
			if (MapController.sInstance.IsRoadObject(item))
			{
				gameObject.transform.parent = m_UnderConnectDecoPart.transform;
			}
			else if (component2 != null)
			{
				gameObject.transform.parent = m_TileBox.transform;
			}
		}
		else if (component2 != null)
		{
			gameObject.transform.parent = m_TileBox.transform;
		}
		else if (ItemUtility.IsSecondIslandCatShop(item))
		{
			gameObject.transform.parent = m_CatShopBox.transform;
		}
		else if (shopType == ShopType.PRODUCT_MAIN)
		{
			FacilityDecoMain component12 = gameObject.GetComponent<FacilityDecoMain>();
			if (component12 != null)
			{
				// PurchaseSet runs only on this purchase path; ItemReposit uses StartSet or
				// DisableFirstApply instead.
				component12.PurchaseSet();
				component12.transform.parent = FacilityDecoBox.transform;
			}
		}
		else if (shopType == ShopType.PRODUCT_SUB)
		{
			FacilityDecoSub component13 = gameObject.GetComponent<FacilityDecoSub>();
			if (component13 != null)
			{
				component13.transform.parent = FacilityDecoBox.transform;
			}
		}
		else if (shopType == ShopType.EASEL)
		{
			gameObject.transform.parent = m_easelTrans;
		}
		else if (shopType == ShopType.BUILDING)
		{
			// Building types are checked in this order: processing facility, amusement, flower
			// dictionary, mission board, enhancer. A building with none of these components keeps
			// no parent.
			ProcessingFacilityManager component14 = gameObject.GetComponent<ProcessingFacilityManager>();
			AmuseBuildingManager component15 = gameObject.GetComponent<AmuseBuildingManager>();
			FlowerDictionary component16 = gameObject.GetComponent<FlowerDictionary>();
			MissionBoard component17 = gameObject.GetComponent<MissionBoard>();
			FacilityEnhancer component18 = gameObject.GetComponent<FacilityEnhancer>();
			if (component14 != null)
			{
				component14.PurchaseSet();
				component14.transform.parent = FacilityBox.transform;
			}
			else if (component15 != null)
			{
				if (component15 != null)
				{
					component15.PurchaseSet();
					component15.transform.parent = AmuseBox.transform;
				}
			}
			else if (component16 != null)
			{
				component16.transform.parent = FlowerDictionaryBox.transform;
			}
			else if (component17 != null)
			{
				component17.transform.parent = MissionBoardBox.transform;
			}
			else if (component18 != null)
			{
				component18.transform.parent = FacilityEnhancerBox.transform;
			}
		}
		else if (shopType == ShopType.EVENT_FACILITY)
		{
			EventFacilityManager component19 = gameObject.GetComponent<EventFacilityManager>();
			if (component19 != null)
			{
				component19.PurchaseSet();
				component19.transform.parent = EventFacilityBox.transform;
			}
		}
		else
		{
			// Items that match no category go directly under m_Game.
			gameObject.transform.parent = m_Game.transform;
		}
		// Prefabs without an ObjectManager skip coordinate setup but are still handed to
		// ItemDisposition; the method then returns null.
		ObjectManager component20 = gameObject.GetComponent<ObjectManager>();
		if (component20 != null)
		{
			SetUpObjectManager(component20, item, initCoord, hasTurned);
		}
		// true marks the object as a purchase and passes the ruby-price flag. The reposit path
		// passes false for both.
		TouchController.sInstance.ItemDisposition(gameObject, true, isRubyPrice);
		return component20;
	}

	/// <summary>
	/// Restores an item at the camera-nearest point and hands it to ItemDisposition.
	/// </summary>
	public ObjectManager ItemReposit(ItemList item)
	{
		return ItemReposit(item, false, Vector2Int.minValue, true);
	}

	/// <summary>
	/// The object first goes under m_Game and then moves to the first matching category parent. The
	/// deco-part check that follows runs independently and can override that choice. For example,
	/// an UPGRADEEVENT item that has DecoPartConnect ends under m_ConnectDecoPart.
	/// </summary>
	public ObjectManager ItemReposit(ItemList item, bool hasTurned, Vector2Int initCoord, bool touch)
	{
		UnityEngine.GameObject itemPrefab = GetItemPrefab(ItemNameCache.ToStringCache(item));
		if (itemPrefab == null)
		{
			UnityEngine.Debug.LogWarning("Invalid item name specified. " + ItemNameCache.ToStringCache(item));
			return null;
		}
		UnityEngine.GameObject itemObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(itemPrefab);
		itemObject.transform.name = itemObject.transform.name.Replace("(Clone)", string.Empty);
		itemObject.transform.parent = m_Game.transform;
		ShopType shopType = m_ItemList.Param[(int)item].ShopType;
		// Unlike the purchase path, facility kinds here are recognised by TouchController's name
		// checks rather than by their components.
		if (item == ItemList.FIELD)
		{
			itemObject.transform.parent = FieldBox.transform;
		}
		else if (item == ItemList.FLOWERBED)
		{
			itemObject.transform.parent = m_FlowerBedBox.transform;
		}
		else if (item == ItemList.FLORISTFLOWERBOOK)
		{
			itemObject.transform.parent = m_FlowerDictionaryBox.transform;
		}
		else if (item == ItemList.FACILITYENHANCER)
		{
			itemObject.transform.parent = m_FacilityEnhancerBox.transform;
		}
		else if (TouchController.IsFacility(ItemNameCache.ToStringCache(item)))
		{
			itemObject.transform.parent = FacilityBox.transform;
		}
		else if (TouchController.IsFacilityDeco(ItemNameCache.ToStringCache(item)))
		{
			itemObject.transform.parent = FacilityDecoBox.transform;
		}
		else if (TouchController.IsEventFacility(ItemNameCache.ToStringCache(item)))
		{
			itemObject.transform.parent = EventFacilityBox.transform;
		}
		else if (TouchController.IsEasel(item))
		{
			itemObject.transform.parent = m_easelTrans;
			// Records which easel item is now in use.
			SaveDataManager.UpdateEaselID(item);
		}
		else if (ItemUtility.IsSecondIslandCatShop(item))
		{
			itemObject.transform.parent = m_CatShopBox.transform;
		}
		else if (shopType == ShopType.EVENTBREED)
		{
			itemObject.transform.parent = EventBreedBox.transform;
		}
		else if (shopType == ShopType.UPGRADEEVENT)
		{
			itemObject.transform.parent = UpgradeEventBox.transform;
		}
		// decoPartTile is assigned where each branch checks it, so a connecting part that also
		// tiles goes to m_TileBox unless it is a road object.
		DecoPartConnect decoPartConnect = null;
		DecoPartTile decoPartTile = null;
		if ((decoPartConnect = itemObject.GetComponent<DecoPartConnect>()) != null)
		{
			itemObject.transform.parent = m_ConnectDecoPart.transform;
			if (MapController.sInstance.IsRoadObject(item))
			{
				itemObject.transform.parent = m_UnderConnectDecoPart.transform;
			}
			else if ((decoPartTile = itemObject.GetComponent<DecoPartTile>()) != null)
			{
				itemObject.transform.parent = m_TileBox.transform;
			}
		}
		else if ((decoPartTile = itemObject.GetComponent<DecoPartTile>()) != null)
		{
			itemObject.transform.parent = m_TileBox.transform;
		}
		ProcessingFacilityManager processingFacilityManager = null;
		if (TouchController.IsFacility(ItemNameCache.ToStringCache(item)) && (processingFacilityManager = itemObject.GetComponent<ProcessingFacilityManager>()) != null)
		{
			// A restored facility starts unbroken and is initialised with StartSet rather than
			// PurchaseSet.
			processingFacilityManager.m_HadBroken = false;
			processingFacilityManager.StartSet();
		}
		EventFacilityManager eventFacilityManager = null;
		if (TouchController.IsEventFacility(ItemNameCache.ToStringCache(item)) && (eventFacilityManager = itemObject.GetComponent<EventFacilityManager>()) != null)
		{
			eventFacilityManager.StartSet();
		}
		FacilityDecoMain facilityDecoMain = null;
		if (shopType == ShopType.PRODUCT_MAIN && (facilityDecoMain = itemObject.GetComponent<FacilityDecoMain>()) != null)
		{
			// Restored main facility decorations skip their first-apply step.
			facilityDecoMain.DisableFirstApply();
		}
		ObjectManager objectManager = itemObject.GetComponent<ObjectManager>();
		if (objectManager != null)
		{
			// Sets the buy-select flag before setup, as GenerateCDP does.
			objectManager.SetBuySelectFlag();
			SetUpObjectManager(objectManager, item, initCoord, hasTurned);
		}
		// With touch false, the object stays at its coordinate and is not passed to
		// ItemDisposition.
		if (touch)
		{
			TouchController.sInstance.ItemDisposition(itemObject, false, false);
		}
		return objectManager;
	}

	/// <summary>
	/// The coordinate is initCoord unless it equals the minValue value; in that case it is the grid
	/// point nearest the main camera. The turn is applied before AddFieldList registers the object.
	/// Position uses the map point: x = point.x, y = point.y − 1, z = point.y − 10, so point (4,
	/// 20) gives (4, 19, 10).
	/// </summary>
	private void SetUpObjectManager(ObjectManager objManager, ItemList item, Vector2Int initCoord, bool hasTurned)
	{
		Vector2Int coord = Vector2Int.minValue;
		if (initCoord != Vector2Int.minValue)
		{
			coord = initCoord;
		}
		else
		{
			m_TouchController.CheckNearPoint(m_MainCamera.transform.position, out coord);
		}
		objManager.SpriteLoad(MapController.AREA.NONE, null);
		objManager.m_Coord = coord;
		objManager.m_Item = item;
		objManager.m_ObjectType = (int)item;
		objManager.m_OldCoord = Vector2Int.minValue;
		if (hasTurned)
		{
			objManager.ObjectTurn();
		}
		AddFieldList(objManager);
		objManager.transform.localPosition = new Vector3(MapController.sInstance.GetMapGrid(objManager.m_Coord).m_MapPoint.x, MapController.sInstance.GetMapGrid(objManager.m_Coord).m_MapPoint.y - 1f, MapController.sInstance.GetMapGrid(objManager.m_Coord).m_MapPoint.y - 10f);
	}

	/// <summary>
	/// Always places at the camera-nearest coordinate. Returns null if the main prefab or its
	/// ObjectManager is missing. If notEnough is empty the object goes to ItemDisposition as
	/// (false, false); otherwise it goes as (true, true), the same flags as a ruby-price purchase.
	/// </summary>
	public ObjectManager GenerateCDP(ItemList item, List<ItemList> subObjects, List<ItemList> notEnough, bool hasTurned)
	{
		Vector2Int vector = Vector2Int.minValue;
		m_TouchController.CheckNearPoint(m_MainCamera.transform.position, out vector);
		UnityEngine.GameObject gameObject = GenerateCDPMain(item, subObjects);
		if (gameObject == null)
		{
			return null;
		}
		ObjectManager component = gameObject.GetComponent<ObjectManager>();
		if (component == null)
		{
			return null;
		}
		component.SetBuySelectFlag();
		SetUpObjectManager(component, item, vector, hasTurned);
		if (notEnough.Count == 0)
		{
			TouchController.sInstance.ItemDisposition(gameObject, false, false);
		}
		else
		{
			TouchController.sInstance.ItemDisposition(gameObject, true, true);
		}
		return component;
	}

	/// <summary>
	/// Puts the main object under CDPBox and builds its base and sub-parts before telling
	/// CDPDecopartsManager the sub-objects are ready.
	/// </summary>
	private UnityEngine.GameObject GenerateCDPMain(ItemList item, List<ItemList> subObjects)
	{
		UnityEngine.GameObject itemPrefab = GetItemPrefab(ItemNameCache.ToStringCache(item));
		if (itemPrefab == null)
		{
			return null;
		}
		UnityEngine.GameObject cdpObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(itemPrefab);
		cdpObject.transform.name = cdpObject.transform.name.Replace("(Clone)", string.Empty);
		cdpObject.transform.parent = CDPBox.transform;
		CustomDecoPartsObject cdp = cdpObject.GetComponent<CustomDecoPartsObject>();
		GenerateCDPSub(cdp, item, subObjects);
		cdpObject.GetComponent<CDPDecopartsManager>().OnReadySubObjects();
		return cdpObject;
	}

	/// <summary>
	/// A null list skips the base as well as the parts. The base prefab name is the item name plus
	/// "_BASE". The base and each part become children of cdp at local zero, with their
	/// descendants' mesh renderers disabled. Each part is registered under its list index.
	/// </summary>
	private void GenerateCDPSub(CustomDecoPartsObject cdp, ItemList item, List<ItemList> subObjects)
	{
		if (subObjects == null)
		{
			return;
		}
		UnityEngine.GameObject itemPrefab = GetItemPrefab(ItemNameCache.ToStringCache(item) + "_BASE");
		if (!itemPrefab)
		{
			Debug.LogError("Invalid Custom Base Prefab.");
			return;
		}
		UnityEngine.GameObject baseObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(itemPrefab);
		// Only descendants are affected; a renderer on the root of the new instance stays enabled.
		DisableMeshRendererCDP(baseObject.transform);
		baseObject.transform.name = baseObject.transform.name.Replace("(Clone)", string.Empty);
		baseObject.transform.parent = cdp.transform;
		baseObject.transform.localPosition = UnityEngine.Vector3.zero;
		for (int i = 0; i < subObjects.Count; i++)
		{
			UnityEngine.GameObject subPartPrefab = GetItemPrefab(ItemNameCache.ToStringCache(subObjects[i]));
			// A missing part prefab logs and returns. Parts already created stay attached, and the
			// ready notification below is skipped.
			if (!subPartPrefab)
			{
				Debug.LogError("Invalid Custom Prefab.");
				return;
			}
			UnityEngine.GameObject subPartObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(subPartPrefab);
			DisableMeshRendererCDP(subPartObject.transform);
			subPartObject.transform.name = subPartObject.transform.name.Replace("(Clone)", string.Empty);
			subPartObject.transform.parent = cdp.transform;
			subPartObject.transform.localPosition = UnityEngine.Vector3.zero;
			cdp.AddSubObjects(i, new KeyValuePair<ItemList, UnityEngine.GameObject>(subObjects[i], subPartObject));
		}
		CDPDecopartsManager cdpManager = cdp.GetComponent<CDPDecopartsManager>();
		if (cdpManager != null)
		{
			cdpManager.OnReadySubObjects();
		}
	}

	/// <summary>
	/// Walks depth-first through every descendant of t and disables each MeshRenderer it finds.
	/// </summary>
	private void DisableMeshRendererCDP(UnityEngine.Transform t)
	{
		foreach (UnityEngine.Transform child in t)
		{
			UnityEngine.MeshRenderer meshRenderer = child.GetComponent<UnityEngine.MeshRenderer>();
			if (meshRenderer != null)
			{
				meshRenderer.enabled = false;
			}
			DisableMeshRendererCDP(child);
		}
	}

	/// <summary>
	/// Refunds one of each old sub-item, clears cdp's list, destroys the current children and
	/// builds the new parts. It then deducts one of each new sub-item, so an unchanged layout
	/// leaves item counts as they were.
	/// </summary>
	public void RegenerateCDPSub(CustomDecoPartsObject cdp, ItemList item, List<ItemList> subObjects, bool hasTurned)
	{
		List<ItemList> oldSubItems = cdp.GetSubObjectsItem();
		for (int i = 0; i < oldSubItems.Count; i++)
		{
			PlayerController.AddItemCount(oldSubItems[i], 1);
		}
		cdp.RemoveAllSubObjects();
		UnityEngine.GameObject cdpObject = cdp.gameObject;
		// Destroy takes effect at the end of the frame, so childCount and GetChild(j) stay stable
		// while this loop runs.
		for (int j = 0; j < cdpObject.transform.childCount; j++)
		{
			UnityEngine.Transform child = cdpObject.transform.GetChild(j);
			UnityEngine.Object.Destroy(child.gameObject);
		}
		GenerateCDPSub(cdp, item, subObjects);
		List<ItemList> newSubItems = cdp.GetSubObjectsItem();
		for (int k = 0; k < newSubItems.Count; k++)
		{
			PlayerController.AddItemCount(newSubItems[k], -1);
		}
		ObjectManager objectManager = cdp.GetComponent<ObjectManager>();
		if (objectManager != null)
		{
			objectManager.UpdateSpriteInfos();
			// The new children are built unturned, so a turned object turns them to match its own
			// orientation.
			if (objectManager.HasTurned)
			{
				objectManager.TurnChilds();
			}
		}
	}

	private void DestoryCDPSub(CustomDecoPartsObject cdp)
	{
	}

	/// <summary>
	/// Rebuilds at a given coordinate without setting the buy-select flag or calling
	/// ItemDisposition. A minValue coord still falls back to the camera point.
	/// </summary>
	public ObjectManager RepositCDPDirectPos(ItemList item, List<ItemList> subObjects, Vector2Int coord, bool hasTurned)
	{
		UnityEngine.GameObject cdpObject = GenerateCDPMain(item, subObjects);
		if (cdpObject == null)
		{
			return null;
		}
		ObjectManager objectManager = cdpObject.GetComponent<ObjectManager>();
		if (objectManager == null)
		{
			return null;
		}
		SetUpObjectManager(objectManager, item, coord, hasTurned);
		return objectManager;
	}

	/// <summary>
	/// Matches cached prefabs by their object name against item.ToString(), not by cache key, so
	/// only prefabs already loaded are found. With no match, FirstOrDefault yields an empty pair
	/// whose Value is null, and nothing is created.
	/// </summary>
	public void AccessoryReposit(ItemList item, System.Nullable<Vector3> setPos = null)
	{
		string itemName = item.ToString();
		UnityEngine.GameObject accessoryPrefab = (from c in m_ItemPrefabs
		where c.Value.name == itemName
		select c).FirstOrDefault<KeyValuePair<string, UnityEngine.GameObject>>().Value;
		if (accessoryPrefab != null)
		{
			UnityEngine.GameObject accessoryObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(accessoryPrefab);
			accessoryObject.transform.name = accessoryObject.transform.name.Replace("(Clone)", string.Empty);
			Vector2Int cameraCoord = Vector2Int.minValue;
			Vector3 cameraPoint = m_TouchController.CheckNearPoint(m_MainCamera.transform.position, out cameraCoord);
			accessoryObject.transform.parent = m_Game.transform;
			Vector2Int placeCoord;
			// Without setPos, the target is the camera's nearest point shifted to y − 1 and z = y
			// − 5; CheckNearPoint then snaps either target.
			Vector3 placePosition = m_TouchController.CheckNearPoint(setPos ?? new Vector3(cameraPoint.x, cameraPoint.y - 1f, cameraPoint.y - 5f), out placeCoord);
			accessoryObject.transform.localPosition = placePosition;
			ObjectManager objectManager = accessoryObject.GetComponent<ObjectManager>();
			// Sets the item fields directly and skips SpriteLoad, turning and AddFieldList, unlike
			// SetUpObjectManager.
			if (objectManager != null)
			{
				objectManager.m_Coord = cameraCoord;
				objectManager.m_Item = item;
				objectManager.m_ObjectType = (int)item;
				objectManager.m_OldCoord = Vector2Int.minValue;
			}
		}
	}

	/// <summary>
	/// Counts cats not currently moving against the worker limit. For example, 7 cats with 2 moving
	/// gives 5, and 5 &lt; 6 returns true.
	/// </summary>
	public bool CheckPurchaseNyanko()
	{
		int num = PlayerController.GetAllCatCount() - CatController.sInstance.GetMovingCatCount();
		return num < PlayerController.sInstance.GetMaxWorker() && true;
	}

	/// <summary>
	/// Spawns a balloon cat under m_Game and starts its animation at a fixed coordinate that
	/// depends on the map type.
	/// </summary>
	public void NyankoPurchase()
	{
		UnityEngine.GameObject balloonCat = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(m_BalloonCat);
		balloonCat.transform.parent = m_Game.transform;
		CatBalloonAnimationManager balloonAnimation = balloonCat.GetComponent<CatBalloonAnimationManager>();
		if (balloonAnimation != null)
		{
			if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
			{
				balloonAnimation.Initialize(new Vector2Int(12, 12));
			}
			else
			{
				balloonAnimation.Initialize(new Vector2Int(13, 5));
			}
		}
	}

	/// <summary>
	/// Acts only on the first map, and only when the object at path "Game/CATHOUSE" exists.
	/// </summary>
	public void ShopExtendPurchase()
	{
		if (PlayerController.sInstance.GetMapType() == MAP_TYPE.FIRST_MAP)
		{
			UnityEngine.GameObject catHouse = UnityEngine.GameObject.Find("Game/CATHOUSE");
			if (catHouse != null)
			{
				StartCoroutine(ExtendShopAnimation(catHouse.transform));
			}
		}
	}

	public void Island2CatShopColorChangePurchase(ItemList item)
	{
		if (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			ObjectManager catShop = null;
			// Uses the first non-null cat shop transform that carries an ObjectManager.
			foreach (UnityEngine.Transform t in GetCatShopTransforms())
			{
				if (t == null)
				{
					continue;
				}
				catShop = t.GetComponent<ObjectManager>();
				if (catShop != null)
				{
					break;
				}
			}
			if (catShop != null)
			{
				// The replacement is prepared now, and SwapCatShop applies it later inside the
				// coroutine.
				ObjectManager deco = ReadySwapCatShop(item);
				StartCoroutine(Island2CatShopColorChangeAnimation(catShop.transform.localPosition, item, deco));
			}
		}
	}

	public void CruiseShipExtendPurchase()
	{
		if (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP && CruiseShipManager.sInstance.CurrentCruiseShip() != null)
		{
			UnityEngine.GameObject cruiseShip = CruiseShipManager.sInstance.CurrentCruiseShip().gameObject;
			if (cruiseShip != null)
			{
				// The flag is set and customers are locked before the animation starts.
				m_ExtendCruiseShipFlag = true;
				CustomerManager.sInstance.ApplyCruiseShipInWait();
				CustomerManager.sInstance.SetLock(true);
				StartCoroutine(ExtendCruiseShipAnimation(cruiseShip.transform));
			}
		}
	}

	/// <summary>
	/// Touch stays disabled for the full 7 seconds of waits. The shop is pushed 300 back in z
	/// during the drumroll and moved forward by the same 300 after SetUpShop, so its net position
	/// is unchanged. The effect is destroyed and the extend-shop flag cleared at the end.
	/// </summary>
	private IEnumerator ExtendShopAnimation(UnityEngine.Transform shop)
	{
		TouchController.m_TouchableFlag = false;
		TutorialController.sInstance.SetMoveCamera(shop.position + new Vector3(0f, 6f, 0f), 8f);
		UIController.sInstance.ShowClackerParticle(null);
		shop.localPosition += new Vector3(0f, 0f, -300f);
		UnityEngine.GameObject effect = UnityEngine.Object.Instantiate(sInstance.m_OpenEffectsPrefab);
		effect.transform.parent = shop;
		effect.transform.position = shop.position + new Vector3(0f, 3f, 3f);
		SoundManager.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
		yield return new WaitForSeconds(5.0f);
		OrderShopPositionManager.sInstance.SetUpShop();
		shop.localPosition += new Vector3(0f, 0f, 300f);
		UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, shop, new UnityEngine.Vector3(0f, 0f, 5f), 1.5f);
		yield return new WaitForSeconds(2.0f);
		UIController.sInstance.HideClackerParticle();
		ShopDialog.m_BuyExtendShop = false;
		TouchController.m_TouchableFlag = true;
		UnityEngine.Object.Destroy(effect);
		yield break;
	}

	/// <summary>
	/// The shop position is passed by value, so later moves of the shop do not affect the camera or
	/// smoke targets. The steps are: camera move, 1.5 s wait, smoke, 0.5 s wait, swap, then 2 s
	/// wait before touch returns, about 4 s in total.
	/// </summary>
	private IEnumerator Island2CatShopColorChangeAnimation(UnityEngine.Vector3 shop, ItemList item, ObjectManager deco)
	{
		TouchController.m_TouchableFlag = false;
		TutorialController.sInstance.SetMoveCamera(shop + new Vector3(0f, 6f, 0f), 8f);
		yield return new WaitForSeconds(1.5f);
		if (SmokeParticlePrefab != null)
		{
			UnityEngine.GameObject smoke = UnityEngine.Object.Instantiate(SmokeParticlePrefab);
			if (smoke != null)
			{
				smoke.transform.position = shop + new Vector3(0f, 6f, 0f);
			}
		}
		yield return new WaitForSeconds(0.5f);
		SwapCatShop(item, deco);
		yield return new WaitForSeconds(2.0f);
		ShopDialog.m_BuyExtendShop = false;
		TouchController.m_TouchableFlag = true;
		yield break;
	}

	/// <summary>
	/// Read-only view of the flag set by CruiseShipExtendPurchase.
	/// </summary>
	public bool ExtendCruiseShipFlag
	{
		get
		{
			return m_ExtendCruiseShipFlag;
		}
	}
}
