/*
 * Rebuilds the game map from saved grid data and runs timed reveal sequences for a new cruise ship
 * and event customers. MapSet walks every grid cell twice. The first walk rewrites tile types for
 * fixed first-map cells and for special objects. The second walk places objects: it keeps one of
 * each facility and one cat shop, creates most objects at once and queues decoparts. Tile items
 * are then queued in m_lateAction with their coords in m_lateCoords, and SetTempMapData reserves
 * their cells straight away. CreateItemObject parents each instance under a category container and
 * registers it through SetObjectManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GameController : MonoBehaviour
{
	/// <summary>
	/// Waits until CheckCruiseShipInJump turns false, then runs a seven-second reveal: 5 s of
	/// drumroll and effect on `shop`, then the ship is created and the effect moves to it for 2 s.
	/// After that it restores input, unlocks customers and clears m_ExtendCruiseShipFlag.
	/// </summary>
	private IEnumerator ExtendCruiseShipAnimation(Transform shop)
	{
		// Touch input stays off for the whole sequence; only the cleanup at the end turns it back
		// on.
		TouchController.m_TouchableFlag = false;
		// Polls once per frame, so the reveal never starts while a ship is mid-jump.
		while (CustomerManager.sInstance.CheckCruiseShipInJump())
		{
			yield return null;
		}
		CruiseShipManager.sInstance.SetWaveAct(false);
		TutorialController.sInstance.SetMoveCamera(shop.position + new Vector3(0f, 0f, 0f), 8f);
		UIController.sInstance.ShowClackerParticle(null);
		// Moves the transform 300 units along local -z for the reveal; the +300 after the second
		// wait moves it back.
		shop.localPosition += new Vector3(0f, 0f, -300f);
		GameObject effect = UnityEngine.Object.Instantiate<GameObject>(GameController.sInstance.m_OpenEffectsPrefab);
		// Parenting makes the effect follow the transform; it is destroyed explicitly during
		// cleanup.
		effect.transform.parent = shop;
		effect.transform.position = shop.position + new Vector3(0f, 0f, 0f);
		SoundManager.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
		yield return new WaitForSeconds(5f);
		CruiseShipManager.sInstance.CreateCruiseShip();
		CruiseShip cruiseShip = CruiseShipManager.sInstance.CurrentCruiseShip();
		if (cruiseShip != null)
		{
			// When a ship exists, `shop` is rebound to the ship, so the -300 here and the closing
			// +300 both apply to the ship's transform.
			shop = cruiseShip.transform;
			shop.localPosition += new Vector3(0f, 0f, -300f);
			effect.transform.parent = shop;
			effect.transform.position = shop.position + new Vector3(0f, 0f, 0f);
			UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, shop, new Vector3(0f, 0f, 5f), 1.5f);
		}
		// The cleanup order resets the purchase and touch flags, removes the effect, unlocks
		// customers and finally clears the running flag.
		yield return new WaitForSeconds(2f);
		shop.localPosition += new Vector3(0f, 0f, 300f);
		UIController.sInstance.HideClackerParticle();
		ShopDialog.m_BuyExtendShop = false;
		TouchController.m_TouchableFlag = true;
		UnityEngine.Object.Destroy(effect);
		CustomerManager.sInstance.SetLock(false);
		this.m_ExtendCruiseShipFlag = false;
		yield break;
	}

	/// <summary>
	/// True from the call to EventCustomerEffect until EventCustomerAnimation finishes, about 7 s
	/// later.
	/// </summary>
	public bool EventCustomerEffectFlag
	{
		get
		{
			return this.m_EventCustomerEffectFlag;
		}
	}

	public void EventCustomerEffect(Transform trans)
	{
		// The flag is set before the coroutine starts, so callers see it as true at once.
		this.m_EventCustomerEffectFlag = true;
		base.StartCoroutine(this.EventCustomerAnimation(trans));
	}

	/// <summary>
	/// Uses the same 5 s + 2 s timing as the cruise ship reveal, but touch input and customer
	/// locking are left alone.
	/// </summary>
	private IEnumerator EventCustomerAnimation(Transform customer)
	{
		TutorialController.sInstance.SetMoveCamera(customer.position, 8f);
		UIController.sInstance.ShowClackerParticle(null);
		customer.localPosition += new Vector3(0f, 0f, 0f);
		GameObject effect = UnityEngine.Object.Instantiate<GameObject>(GameController.sInstance.m_OpenEffectsPrefab);
		effect.transform.parent = customer;
		effect.transform.position = customer.position + new Vector3(0f, 0f, 4f);
		SoundManager.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
		yield return new WaitForSeconds(5f);
		// Unity's overloaded null check is also true for a destroyed Transform, so a customer
		// removed during the 5 s wait gets no star particle.
		if (customer != null)
		{
			UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, customer, new Vector3(0f, 0f, 5f), 1.5f);
		}
		yield return new WaitForSeconds(2f);
		UIController.sInstance.HideClackerParticle();
		ShopDialog.m_BuyExtendShop = false;
		// The effect is destroyed even when the customer is gone.
		UnityEngine.Object.Destroy(effect);
		if (customer != null)
		{
			customer.localPosition -= new Vector3(0f, 0f, 0f);
		}
		this.m_EventCustomerEffectFlag = false;
		yield break;
	}

	/// <summary>
	/// Sets the scale to zero when the effect starts, so it grows from nothing.
	/// </summary>
	private void ShopLevelEffectOnStart()
	{
		this.m_ShopLevelUpEffect.transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// Hides the effect and sets its scale back to zero, so the next run also starts from zero.
	/// </summary>
	private void ShopLevelEffectOnCompleate()
	{
		this.m_ShopLevelUpEffect.SetActive(false);
		this.m_ShopLevelUpEffect.transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// Picks the container for the animal kind and looks through its children for a
	/// DomesticAnimalManager that is not full. That animal becomes m_TargetAnimal, the camera pans
	/// to it, and AnimalPurchaseWait activates it.
	/// </summary>
	public void ActivateAnimal(ItemList itemList)
	{
		Transform animalBox = null;
		switch (itemList)
		{
		case ItemList.CHICKEN:
			animalBox = this.m_ChickenCoopBox.transform;
			break;
		case ItemList.BEE:
			animalBox = this.m_ApiaryBox.transform;
			break;
		case ItemList.COW:
			animalBox = this.m_CowPastureBox.transform;
			break;
		case ItemList.PIG:
			animalBox = this.m_PigPenBox.transform;
			break;
		}
		Debug.Log("animalBox:" + animalBox);
		// The outer loop never breaks. When several non-full animals match, the last one in child
		// order wins; for example, with non-full ids 0 and 2, the target ends up as id 2.
		foreach (object obj in animalBox)
		{
			Transform child = (Transform)obj;
			DomesticAnimalManager animalManager = child.GetComponent<DomesticAnimalManager>();
			if (animalManager != null)
			{
				// This only accepts animals whose m_DomesticAnimalProperId lies in
				// 0..childCount-1. Both breaks leave only this inner loop.
				for (int i = 0; i < animalBox.childCount; i++)
				{
					if (animalManager.m_DomesticAnimalProperId == i)
					{
						if (!animalManager.IsActiveAnimalFull())
						{
							this.m_TargetAnimal = animalManager.transform;
							Debug.Log("properId:" + i);
							break;
						}
						break;
					}
				}
			}
		}
		if (this.m_TargetAnimal != null)
		{
			// The target point is 3 units above the animal.
			this._SetCameraMove(this.m_TargetAnimal.transform.position + new Vector3(0f, 3f, 0f), 5f);
			base.StartCoroutine(this.AnimalPurchaseWait());
		}
	}

	/// <summary>
	/// Only x and y move: z is copied from the current camera position. AnimalPurchaseWait polls
	/// m_CameraMoveFlag until it turns false.
	/// </summary>
	private void _SetCameraMove(Vector3 to, float moveRate = 5f)
	{
		this.m_CameraMoveRate = moveRate;
		this.m_CameraMoveFlag = true;
		this.m_FromCameraPos = this.m_MainCamera.transform.position;
		this.m_ToCameraPos = new Vector3(to.x, to.y, this.m_FromCameraPos.z);
	}

	private IEnumerator AnimalPurchaseWait()
	{
		while (this.m_CameraMoveFlag)
		{
			yield return null;
		}
		// Runs after the pan finishes, so the animal is activated with the camera already on it.
		DomesticAnimalManager domesticAnimal = this.m_TargetAnimal.GetComponent<DomesticAnimalManager>();
		if (domesticAnimal != null)
		{
			domesticAnimal.ActivateAnimal();
			// After activation, a save is requested through AutoSave.SaveWhenNextFrame.
			AutoSave.SaveWhenNextFrame(true);
		}
		yield break;
	}

	private void CreateSceneObjects()
	{
	}

	/// <summary>
	/// Rebuilds the map in two passes. The first pass normalises tile types and places or queues
	/// objects. The second queues the tiles collected in `tileTypes`. Deferred work goes into
	/// m_lateAction, and its coords into m_lateCoords.
	/// </summary>
	public void MapSet()
	{
		// Holds the coord→tile id pairs for the second pass. A later write to the same coord
		// replaces an earlier one, so a tile item found on the object layer overrides the grid's
		// own tile type.
		Dictionary<Vector2Int, int> tileTypes = new Dictionary<Vector2Int, int>();
		// Object types, compared by absolute value, whose -1100 tile survives the reset below; any
		// other object sitting on a -1100 tile gets -1 back.
		List<int> tileKeepingObjectTypes = new List<int>();
		tileKeepingObjectTypes.Add(13);
		tileKeepingObjectTypes.Add(14);
		tileKeepingObjectTypes.Add(15);
		tileKeepingObjectTypes.Add(16);
		tileKeepingObjectTypes.Add(17);
		tileKeepingObjectTypes.Add(38);
		tileKeepingObjectTypes.Add(2419);
		tileKeepingObjectTypes.Add(40);
		tileKeepingObjectTypes.Add(41);
		tileKeepingObjectTypes.Add(42);
		tileKeepingObjectTypes.Add(2420);
		tileKeepingObjectTypes.Add(411);
		foreach (Vector2Int gridCoord in MapController.sInstance.GetAllGridCoords())
		{
			MapGridController mapGrid = MapController.sInstance.GetMapGrid(gridCoord);
			if (PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP)
			{
				// On the first map, cell (14,25) becomes -1100 when it is empty.
				if (gridCoord.x == 14 && gridCoord.y == 25 && mapGrid.m_TileType == -1)
				{
					mapGrid.m_TileType = -1100;
				}
				if (PlayerController.sInstance.GetMapType() == MAP_TYPE.FIRST_MAP)
				{
					if (MapController.I.GetFirstMapManager().GetBrokenStaircase().HasOpenedStaircase())
					{
						// These five cells form a cross centred on (14,34). When the staircase is
						// open, a -1100 there turns back to -1, so the cell is handled like any
						// other.
						if ((gridCoord.x == 14 && gridCoord.y == 33) || (gridCoord.x == 13 && gridCoord.y == 34) || (gridCoord.x == 15 && gridCoord.y == 34) || (gridCoord.x == 14 && gridCoord.y == 35) || (gridCoord.x == 14 && gridCoord.y == 34))
						{
							if (mapGrid.m_TileType == -1100)
							{
								mapGrid.m_TileType = -1;
							}
						}
					}
					else if ((gridCoord.x == 14 && gridCoord.y == 33) || (gridCoord.x == 13 && gridCoord.y == 34) || (gridCoord.x == 15 && gridCoord.y == 34) || (gridCoord.x == 14 && gridCoord.y == 35) || (gridCoord.x == 14 && gridCoord.y == 34))
					{
						// With the staircase closed, the empty cross cells become -1100. The
						// `continue` skips the rest of the loop, so these cells never enter
						// `tileTypes`.
						if (mapGrid.m_TileType == -1)
						{
							mapGrid.m_TileType = -1100;
						}
						continue;
					}
				}
			}
			// An empty tile under one of these special objects becomes -1100 and is left out of
			// `tileTypes`, so no tile is built beneath it.
			if (mapGrid.m_TileType == -1 && (mapGrid.m_ObjectType == -1000 || mapGrid.m_ObjectType == -1001 || mapGrid.m_ObjectType == -1002 || mapGrid.m_ObjectType == -1006 || mapGrid.m_ObjectType == -1003 || mapGrid.m_ObjectType == -1004 || mapGrid.m_ObjectType == -1005 || mapGrid.m_ObjectType == 411))
			{
				mapGrid.m_TileType = -1100;
			}
			else
			{
                // Negative values such as -1 are stored too; the second pass skips anything below
                // 0.
                tileTypes[mapGrid.m_Coord] = mapGrid.m_TileType;
			}
			// This runs after `tileTypes` is written, so it only changes the grid. For example,
			// object 411 on an empty tile becomes -1100 above and keeps it because 411 is listed,
			// while an unlisted object on a -1100 tile goes back to -1.
			if (!tileKeepingObjectTypes.Contains(Math.Abs(mapGrid.m_ObjectType)) && mapGrid.m_TileType == -1100 && mapGrid.m_ObjectType != -1000 && mapGrid.m_ObjectType != -1001 && mapGrid.m_ObjectType != -1002 && mapGrid.m_ObjectType != -1006 && mapGrid.m_ObjectType != -1003 && mapGrid.m_ObjectType != -1004 && mapGrid.m_ObjectType != -1005)
			{
				mapGrid.m_TileType = -1;
			}
			else if (PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP && gridCoord.x == 14 && gridCoord.y == 25 && gridCoord.x == 14 && gridCoord.y == 33 && gridCoord.x == 13 && gridCoord.y == 34 && gridCoord.x == 15 && gridCoord.y == 34 && gridCoord.x == 14 && gridCoord.y == 35 && gridCoord.x == 14 && gridCoord.y == 34)
			{
				mapGrid.m_TileType = -1;
			}
		}
		// Only the first instance of each facility id, in GetAllGrids order, is kept; duplicates
		// have their object type cleared to -1 and are not created.
		HashSet<ItemList> placedFacilities = new HashSet<ItemList>();
		int catShopCount = 0;
        foreach (MapGridController mapGridController in MapController.sInstance.GetAllGrids())
		{
			int objectType = mapGridController.m_ObjectType;
			// Negative object types and ids beyond m_ItemList.Param are skipped, so the Param
			// lookups below stay in range.
			if (0 <= objectType)
			{
				if (objectType < this.m_ItemList.Param.Length && objectType != -1002 && objectType != -1006)
				{
					if (FacilityUtil.IsFacilityItem((ItemList)objectType))
					{
						if (placedFacilities.Contains((ItemList)objectType))
						{
							mapGridController.m_ObjectType = -1;
							continue;
						}
						placedFacilities.Add((ItemList)objectType);
					}
					// This id is cleared from the grid and never instantiated.
					if (objectType == 2029)
					{
						mapGridController.m_ObjectType = -1;
					}
					else
					{
						// At most one second-island cat shop is kept; later ones are cleared like
						// duplicate facilities.
						if (ItemUtility.IsSecondIslandCatShop((ItemList)objectType))
						{
							if (catShopCount > 0)
							{
								mapGridController.m_ObjectType = -1;
								continue;
							}
							catShopCount++;
						}
						string itemName = this.m_ItemList.Param[objectType].ObjectName.ToString();
						// An item counts as a tile when its OptionIconType has the TILE flag set.
						bool isTile = (this.m_ItemList.Param[objectType].OptionIconType & ShopOptionIconType.TILE) != ShopOptionIconType.NONE;
						GameObject itemPrefab = this.GetItemPrefab(itemName);
						Vector2Int coord = mapGridController.m_Coord;
						// Tile-type items move from the object layer into `tileTypes`, so the
						// second pass builds them as tiles.
						if (isTile && itemPrefab != null)
						{
							mapGridController.m_ObjectType = -1;
							tileTypes[coord] = objectType;
						}
						if (!isTile && itemPrefab != null)
						{
							// Decoparts are created later through m_lateAction. `objectType`,
							// `itemPrefab` and `itemName` are declared inside the loop body, so
							// each delegate captures its own values. SetTempMapData reserves the
							// cells now without an ObjectManager.
							if (ItemUtility.IsDecopart((ItemList)objectType))
							{
								this.m_lateAction.Add(new GameController.LateAction
								{
									argv = coord,
									func = delegate(object o)
									{
										Vector2Int lateCoord = (Vector2Int)o;
										this.CreateItemObject(itemPrefab, objectType, lateCoord, itemName);
									}
								});
								this.SetTempMapData(objectType, coord, itemName, false);
								this.m_lateCoords.Add(coord);
							}
							else if (this.m_ItemList.Param[objectType].ShopType == ShopType.CDP_MAIN)
							{
								// A CDP main is created first and then checked for sub objects at
								// its coord. Without any, its cells are cleared to -1, its save
								// data is deleted and the object is destroyed; otherwise it is
								// listed in ObjectList.
								ObjectManager objectManager = this.CreateItemObject(itemPrefab, objectType, coord, itemName);
								var cdpSub = this.CDPBox.GetSubObjects(coord);
                                if (cdpSub == null)
								{
									MapController.sInstance.SetObjectType(objectManager.m_Coord, objectManager.EdgeLength(), -1, objectManager, string.Empty, ItemList.NONE, false);
									CDPBox.DeleteSaveData(coord);
									objectManager.Destroy();
								}
                                else {
                                    GameController.ObjectList.Add(objectManager);
                                }
							}
							else
							{
								// A null result is not added to ObjectList.
								ObjectManager objectManager = this.CreateItemObject(itemPrefab, objectType, coord, itemName);
								if (objectManager != null)
								{
									GameController.ObjectList.Add(objectManager);
								}
							}
						}
                    }
				}
			}
		}
        
        // Called only after every CDP main on the map has been created or discarded.
        CDPBox.OnLoadSaveDataFinish();
        // Enumerate through each KeyValuePair
        Dictionary<Vector2Int, int>.Enumerator enumerator = tileTypes.GetEnumerator();
		{
			// Queues every non-negative tile id that has a prefab and the TILE flag. `tileType` is
			// declared inside the loop, so each delegate keeps its own id, and the cells are
			// reserved at once as tiles.
			while (enumerator.MoveNext())
			{
				KeyValuePair<Vector2Int, int> keyValuePair = enumerator.Current;
				int tileType = keyValuePair.Value;
				if (0 <= tileType)
				{
					if (tileType < this.m_ItemList.Param.Length && tileType != -1002 && tileType != -1006)
					{
						string objName = this.m_ItemList.Param[tileType].ObjectName.ToString();
						GameObject tilePrefab = this.GetItemPrefab(objName);
						bool isTile = (this.m_ItemList.Param[tileType].OptionIconType & ShopOptionIconType.TILE) != ShopOptionIconType.NONE;
						Vector2Int tileCoord = keyValuePair.Key;
						if (isTile && tilePrefab != null)
						{
							this.m_lateAction.Add(new GameController.LateAction
							{
								argv = tileCoord,
								func = delegate(object o)
								{
									Vector2Int lateCoord = (Vector2Int)o;
									this.CreateTileObject(tilePrefab, tileType, lateCoord);
								}
							});
							this.SetTempMapData(tileType, tileCoord, objName, true);
							this.m_lateCoords.Add(tileCoord);
						}
					}
				}
			}
		}
		// On low-end devices one entry is added per 100 queued actions. For example, 250 actions
		// give i = 0, 100 and 200, which makes three entries, each with 10f.
		if (this.IsReleaseDevice())
		{
			for (int i = 0; i < this.m_lateAction.Count; i += 100)
			{
				this.m_releaseCntList.Add(i);
				this.m_releaseTimeList.Add(10f);
			}
		}
		// Runs after every object and tile cell has been reserved in MapController.
		MapController.sInstance.SetTransientPuttableCoords();
	}

	private bool IsReleaseDevice()
	{
		return Native.IsLowDevice();
	}

	/// <summary>
	/// Instantiates the prefab, strips "(Clone)" from its name and picks a parent by ItemList,
	/// component or ShopType. Four branches (flower book, accessory shop, mission board, facility
	/// enhancer) return early when their component exists. Otherwise the later independent checks
	/// can reparent the object again, and the last assignment wins. Returns the ObjectManager, or
	/// null if the prefab has none.
	/// </summary>
	private ObjectManager CreateItemObject(GameObject itemObj, int itemId, Vector2Int coord, string itemName)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(itemObj);
		gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
		ItemList itemList = this.m_ItemList.Param[itemId].ItemList;
		ShopType shopType = this.m_ItemList.Param[itemId].ShopType;
		if (itemList == ItemList.FIELD)
		{
			FieldManager fieldManager = gameObject.GetComponent<FieldManager>();
			if (fieldManager != null)
			{
				// The id is read before reparenting, so fields are numbered 0, 1, 2 in creation
				// order; with three fields already present, the new one gets id 3.
				fieldManager.m_FieldId = this.FieldBox.transform.childCount;
				fieldManager.transform.parent = this.FieldBox.transform;
			}
		}
		else if (itemList == ItemList.FLOWERBED)
		{
			FlowerBedManager flowerBedManager = gameObject.GetComponent<FlowerBedManager>();
			if (flowerBedManager != null)
			{
				flowerBedManager.m_FieldId = this.m_FlowerBedBox.transform.childCount;
				flowerBedManager.transform.parent = this.m_FlowerBedBox.transform;
			}
		}
		else if (itemList == ItemList.FLORISTFLOWERBOOK)
		{
			FlowerDictionary flowerDictionary = gameObject.GetComponent<FlowerDictionary>();
			if (flowerDictionary != null)
			{
				flowerDictionary.transform.parent = this.FlowerDictionaryBox.transform;
                this.SetObjectManager(gameObject, itemId, coord);
                return gameObject.GetComponent<ObjectManager>();
            }
		}
		else if (itemList == ItemList.CHICKENCOOP)
		{
			DomesticAnimalManager animalManager = gameObject.GetComponent<DomesticAnimalManager>();
			if (animalManager != null)
			{
				animalManager.transform.parent = this.m_ChickenCoopBox.transform;
			}
		}
		else if (itemList == ItemList.APIARY)
		{
			DomesticAnimalManager animalManager = gameObject.GetComponent<DomesticAnimalManager>();
			if (animalManager != null)
			{
				animalManager.transform.parent = this.m_ApiaryBox.transform;
			}
		}
		else if (itemList == ItemList.COWPASTURE)
		{
			DomesticAnimalManager animalManager = gameObject.GetComponent<DomesticAnimalManager>();
			if (animalManager != null)
			{
				animalManager.transform.parent = this.m_CowPastureBox.transform;
			}
		}
		else if (itemList == ItemList.PIGPEN)
		{
			DomesticAnimalManager animalManager = gameObject.GetComponent<DomesticAnimalManager>();
			if (animalManager != null)
			{
				animalManager.transform.parent = this.m_PigPenBox.transform;
			}
		}
		else if (ItemUtility.IsTreeItem(itemList))
		{
			TreeManager treeManager = gameObject.GetComponent<TreeManager>();
			if (treeManager != null)
			{
				treeManager.transform.parent = this.m_ValuableTreeBox.transform;
			}
		}
		else if (itemList == ItemList.ROCKSTAR)
		{
			gameObject.transform.parent = this.m_StarRockBox.transform;
			// The collider is on only when the cell is extended; the same rule holds for the rock,
			// tree and statue branches.
			gameObject.GetComponent<MeshCollider>().enabled = MapController.sInstance.GetMapGrid(coord).m_IsExtended;
		}
		else if (itemList == ItemList.GODDESSSTATUES || itemList == ItemList.FLOWERPINK)
		{
			gameObject.transform.parent = this.m_Game.transform;
			gameObject.GetComponent<MeshCollider>().enabled = MapController.sInstance.GetMapGrid(coord).m_IsExtended;
		}
		else if (itemList == ItemList.ROCK || itemList == ItemList.ROCKBIG5)
		{
			gameObject.transform.parent = this.m_RockBox.transform;
			gameObject.GetComponent<MeshCollider>().enabled = MapController.sInstance.GetMapGrid(coord).m_IsExtended;
			// The sprite is switched by extension only off the first map.
			if (PlayerController.I != null && PlayerController.I.GetMapType() != MAP_TYPE.FIRST_MAP)
			{
				gameObject.GetComponent<exSprite>().enabled = MapController.sInstance.GetMapGrid(coord).m_IsExtended;
			}
		}
		else if (itemList == ItemList.TREE1 || itemList == ItemList.TREE2 || itemList == ItemList.TREE3 || itemList == ItemList.TREEBIG5)
		{
			gameObject.transform.parent = this.m_TreeBox.transform;
			gameObject.GetComponent<MeshCollider>().enabled = MapController.sInstance.GetMapGrid(coord).m_IsExtended;
			if (PlayerController.I != null && PlayerController.I.GetMapType() != MAP_TYPE.FIRST_MAP)
			{
				exSprite[] componentsInChildren = gameObject.GetComponentsInChildren<exSprite>();
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					// Tree prefabs can carry several exSprites, and all of them follow the cell's
					// extension state.
					componentsInChildren[i].enabled = MapController.sInstance.GetMapGrid(coord).m_IsExtended;
				}
			}
		}
		else if (itemList == ItemList.SLOPE)
		{
			gameObject.transform.parent = this.m_Game.transform;
			gameObject.GetComponent<Slope>().enabled = MapController.sInstance.GetMapGrid(coord).m_IsExtended;
		}
		else if (itemList == ItemList.ACCESSORYSHOP)
		{
			AmuseBuildingManager amuseBuildingManager = gameObject.GetComponent<AmuseBuildingManager>();
			if (amuseBuildingManager != null)
			{
				amuseBuildingManager.transform.parent = this.AmuseBox.transform;
                this.SetObjectManager(gameObject, itemId, coord);
                return gameObject.GetComponent<ObjectManager>();
			}
        }
        else if (itemList == ItemList.MISSIONBOARD)
        {
            MissionBoard missionBoard = gameObject.GetComponent<MissionBoard>();
            if (missionBoard != null)
            {
                missionBoard.transform.parent = this.MissionBoardBox.transform;
                this.SetObjectManager(gameObject, itemId, coord);
                return gameObject.GetComponent<ObjectManager>();
            }
        }
		else if (itemList == ItemList.FACILITYENHANCER)
		{
			FacilityEnhancer facilityEnhancer = gameObject.GetComponent<FacilityEnhancer>();
			if (facilityEnhancer != null)
			{
				facilityEnhancer.transform.parent = this.FacilityEnhancerBox.transform;
                this.SetObjectManager(gameObject, itemId, coord);
                return gameObject.GetComponent<ObjectManager>();
			}
        }
		else if (gameObject.GetComponent<EventBreedManager>() != null)
		{
			gameObject.GetComponent<EventBreedManager>().transform.parent = this.EventBreedBox.transform;
		}
		else if (gameObject.GetComponent<UpgradeEventManager>() != null)
		{
			gameObject.GetComponent<UpgradeEventManager>().transform.parent = this.UpgradeEventBox.transform;
		}
		else if (shopType == ShopType.CDP_MAIN)
		{
			CustomDecoPartsObject cdpMain = gameObject.GetComponent<CustomDecoPartsObject>();
			if (cdpMain != null)
			{
				cdpMain.transform.parent = this.CDPBox.transform;
                // The position is set before GenerateCDPSub gets the sub objects stored at this
                // coord.
                cdpMain.SetPosition(coord);
                GenerateCDPSub(cdpMain, itemList, this.CDPBox.GetSubObjects(coord));
			}
		}
		else
		{
			gameObject.transform.parent = this.m_Game.transform;
		}
        // These checks are separate ifs, so a facility, event facility or facility deco can
        // override the parent chosen above.
        if (TouchController.IsFacility(itemName))
        {
            ProcessingFacilityManager processingFacility = gameObject.GetComponent<ProcessingFacilityManager>();
            if (processingFacility != null)
            {
                processingFacility.transform.parent = this.FacilityBox.transform;
            }
        }
        if (TouchController.IsEventFacility(itemName))
        {
            EventFacilityManager eventFacility = gameObject.GetComponent<EventFacilityManager>();
            if (eventFacility != null)
            {
                eventFacility.transform.parent = this.EventFacilityBox.transform;
            }
        }
        if (TouchController.IsFacilityDeco(itemName))
        {
            FacilityDecoMain decoMain = gameObject.GetComponent<FacilityDecoMain>();
            if (decoMain != null)
            {
                decoMain.transform.parent = this.FacilityDecoBox.transform;
            }
            FacilityDecoSub decoSub = gameObject.GetComponent<FacilityDecoSub>();
            if (decoSub != null)
            {
                decoSub.transform.parent = this.FacilityDecoBox.transform;
            }
        }
		if (TouchController.IsEasel(itemList))
		{
			gameObject.transform.parent = m_easelTrans;
		}
        if (ItemUtility.IsSecondIslandCatShop(itemList))
        {
            gameObject.transform.parent = m_CatShopBox.transform;
        }
		DecoPartConnect connectPart = gameObject.GetComponent<DecoPartConnect>();
		if (connectPart != null)
		{
			gameObject.transform.parent = this.m_ConnectDecoPart.transform;
			// Road objects go under m_UnderConnectDecoPart instead of m_ConnectDecoPart.
			if (MapController.sInstance.IsRoadObject((ItemList)itemId))
			{
				gameObject.transform.parent = this.m_UnderConnectDecoPart.transform;
			}
		}
        this.SetObjectManager(gameObject, itemId, coord);
        return gameObject.GetComponent<ObjectManager>();
	}

	/// <summary>
	/// Loads the item and sprite, sets m_OldCoord to Vector2Int.minValue and places the object. The
	/// turn lookup reads m_Coord only after SetOnMap, and the object is then added through
	/// AddFieldList.
	/// </summary>
	private void SetObjectManager(GameObject obj, int itemId, Vector2Int coord)
	{
		ObjectManager objManager = obj.GetComponent<ObjectManager>();
		if (objManager != null)
		{
			objManager.SetItemFromName();
			objManager.SpriteLoad(MapController.AREA.NONE, null);
			objManager.m_OldCoord = Vector2Int.minValue;
			objManager.SetOnMap(coord, itemId);
			if (PlayerController.GetTurnObjectMapId().Contains(objManager.m_Coord))
			{
				objManager.ObjectTurn();
			}
			this.AddFieldList(objManager);
		}
	}

	/// <summary>
	/// Setup runs only when the prefab has a DecoPartTile. Turned state comes from GetTurnTileCoord
	/// rather than the object turn list, and SetItemFromName is not called.
	/// </summary>
	private void CreateTileObject(GameObject itemPrefab, int itemId, Vector2Int coord)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(itemPrefab);
		DecoPartTile decoPartTile = gameObject.GetComponent<DecoPartTile>();
		if (decoPartTile != null)
		{
			gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
			gameObject.transform.parent = this.m_TileBox.transform;
			ObjectManager objManager = gameObject.GetComponent<ObjectManager>();
			if (objManager != null)
			{
				objManager.SpriteLoad(MapController.AREA.NONE, null);
				objManager.m_OldCoord = Vector2Int.minValue;
				objManager.SetOnMap(coord, itemId);
				if (PlayerController.GetTurnTileCoord().Contains(objManager.m_Coord))
				{
					objManager.ObjectTurn();
				}
				this.AddFieldList(objManager);
			}
		}
	}

	private void SetTempMapData(int objType, Vector2Int coord, string objName, bool isTile = false)
	{
		ItemList itemList = (ItemList)objType;
		// The footprint edge comes from the item's diamond side through EdgeLength; the cells are
		// claimed with a null ObjectManager.
		int edge = this.EdgeLength(GameController.GetDiamondSide(itemList));
		MapController.sInstance.SetObjectType(coord, edge, objType, null, objName, itemList, isTile);
	}

	/// <summary>
	/// Returns the smallest edge, at least 1, whose square is at least diamondSize; for example
	/// 1→1, 4→2 and 5→3.
	/// </summary>
	private int EdgeLength(int diamondSize)
	{
		int edge;
		for (edge = 1; edge * edge < diamondSize; edge++)
		{
		}
		return edge;
	}

	private void CreateFreeCat()
	{
		CatController.ReductionCharaId();
		// The free cat count is all cats minus GetNonWorker, computed after ReductionCharaId runs.
		int freeCatCount = PlayerController.GetAllCatCount() - CatController.sInstance.GetNonWorker();
		CatController.CreateFreeCats(freeCatCount);
	}

	private void CreateCustomer()
	{
		if (CustomerManager.sInstance == null)
		{
			return;
		}
		// Customer save data is loaded only on the second map.
		if (PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			CustomerManager.sInstance.SaveDataLoad();
		}
	}

	/// <summary>
	/// Places the starting objects for the current map type, then refreshes puttable coords,
	/// initialises shop levels and saves everything, in that order.
	/// </summary>
	public void FirstObjectSet()
	{
		if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			this.SetSecondMapObjects();
		}
		else
		{
			this.SetFirstMapObjects();
		}
		MapController.sInstance.SetTransientPuttableCoords();
		ShopLevelController.Initialize();
		SaveAll();
	}
}
