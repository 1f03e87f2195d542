/*
 * Builds the starting objects for two island layouts and handles the app's lifecycle. Each placed
 * object is cloned from a prefab, parented under a container, and registered through its
 * ObjectManager with SpriteLoad, then SetOnMap, then usually AddFieldList. The first layout uses
 * fixed coordinate lists; the second reads an obstacle for every grid cell from SecondIslandTable.
 * Pause, resume and quit save data, send a session-length log measured from m_ResumeTime, and
 * schedule or cancel local notifications, but only after SaveDataManager reports loading finished.
 * Two static helpers switch the main camera's far clip plane to hide or restore distant rendering.
 */
using Drarivan;
using Drarivan.Models.Apis;
using Drarivan.Networking;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GameController : MonoBehaviour
{
	/// <summary>
	/// Places the first layout. Each object is added only if its prefab is found, so a missing
	/// prefab silently leaves that kind of object off the map.
	/// </summary>
	private void SetFirstMapObjects()
	{
		// These two locals are shared by every branch below, and each branch assigns them before
		// use, so no value carries over from one branch to the next.
		Vector2Int coord = Vector2Int.zero;
		int itemId = 0;
		// The return values are thrown away. These calls run before GetItemPrefabList is read, and
		// the loop only acts on entries whose name matches one of these ten.
		GetItemPrefab("FIELD");
		GetItemPrefab("CHICKENCOOP");
		GetItemPrefab("ROCK");
		GetItemPrefab("TREE1");
		GetItemPrefab("TREE2");
		GetItemPrefab("TREE3");
		GetItemPrefab("GODDESSSTATUES");
		GetItemPrefab("FLOWERPINK");
		GetItemPrefab("SLOPE");
		GetItemPrefab("ROCKSTAR");
		List<KeyValuePair<string, GameObject>> itemPrefabList = GetItemPrefabList();
		foreach (KeyValuePair<string, GameObject> item in itemPrefabList)
		{
			GameObject prefab = item.Value;
			// The prefab is fetched again by its own name. The null check skips an entry that
			// lookup cannot resolve.
			prefab = GetItemPrefab(prefab.transform.name);
			if (!(prefab == null))
			{
				// The branches are separate ifs rather than else-ifs, but each compares against a
				// different exact name, so at most one runs per prefab.
				if (prefab.transform.name == "FIELD")
				{
					itemId = (int)ItemList.FIELD;
					// Four field tiles form a 2x2 block. For example, i = 2 gives coord (12, 3),
					// and the same i later becomes m_FieldId 2.
					for (int i = 0; i < 4; i++)
					{
						GameObject fieldObj = UnityEngine.Object.Instantiate(prefab);
						switch (i)
						{
						case 0:
							coord = new Vector2Int(12, 2);
							break;
						case 1:
							coord = new Vector2Int(13, 2);
							break;
						case 2:
							coord = new Vector2Int(12, 3);
							break;
						case 3:
							coord = new Vector2Int(13, 3);
							break;
						}
						fieldObj.transform.parent = FieldBox.transform;
						// Unity appends "(Clone)" to instantiated names. Stripping it keeps the
						// instance name equal to the prefab name.
						fieldObj.transform.name = fieldObj.transform.name.Replace("(Clone)", string.Empty);
						ObjectManager objManager = fieldObj.GetComponent<ObjectManager>();
						if (objManager != null)
						{
							// SpriteLoad comes before SetOnMap, which places the object at the
							// cell with its item id. Only then is it added to the field list.
							objManager.SpriteLoad(MapController.AREA.NONE, null);
							objManager.SetOnMap(coord, itemId);
							AddFieldList(objManager);
						}
						FieldManager fieldManager = fieldObj.GetComponent<FieldManager>();
						if (fieldManager != null)
						{
							// m_FieldId has to be set before StartSet runs, since StartSet is the
							// call that follows it on this component.
							fieldManager.m_FieldId = i;
							fieldManager.StartSet();
						}
					}
				}
				if (prefab.transform.name == "CHICKENCOOP")
				{
					itemId = (int)ItemList.CHICKENCOOP;
					coord = new Vector2Int(12, 8);
					GameObject coopObj = UnityEngine.Object.Instantiate(prefab);
					coopObj.transform.parent = m_ChickenCoopBox.transform;
					coopObj.transform.name = coopObj.transform.name.Replace("(Clone)", string.Empty);
					ObjectManager objManager = coopObj.GetComponent<ObjectManager>();
					if (objManager != null)
					{
						objManager.SpriteLoad(MapController.AREA.NONE, null);
						objManager.SetOnMap(coord, itemId);
						AddFieldList(objManager);
					}
					DomesticAnimalManager animalManager = coopObj.GetComponent<DomesticAnimalManager>();
					// The bool cast uses Unity's object truthiness, so a missing or destroyed
					// component counts as false.
					if ((bool)animalManager)
					{
						animalManager.FirstStartSet();
					}
				}
				if (prefab.transform.name == "ROCK")
				{
					itemId = (int)ItemList.ROCK;
					// A fixed table of rock cells. The last entry is the tutorial rock cell, which
					// Tutorial_Ax supplies.
					Vector2Int[] rockCoords = new Vector2Int[]
					{
						new Vector2Int(26, 0),
						new Vector2Int(28, 0),
						new Vector2Int(2, 2),
						new Vector2Int(4, 2),
						new Vector2Int(0, 3),
						new Vector2Int(3, 4),
						new Vector2Int(25, 4),
						new Vector2Int(6, 5),
						new Vector2Int(23, 5),
						new Vector2Int(27, 5),
						new Vector2Int(1, 6),
						new Vector2Int(2, 7),
						new Vector2Int(5, 7),
						new Vector2Int(7, 8),
						new Vector2Int(26, 8),
						new Vector2Int(28, 9),
						new Vector2Int(24, 11),
						new Vector2Int(0, 15),
						new Vector2Int(5, 15),
						new Vector2Int(24, 15),
						new Vector2Int(27, 15),
						new Vector2Int(3, 16),
						new Vector2Int(12, 16),
						new Vector2Int(18, 16),
						new Vector2Int(7, 17),
						new Vector2Int(25, 17),
						new Vector2Int(1, 18),
						new Vector2Int(10, 18),
						new Vector2Int(13, 18),
						new Vector2Int(19, 19),
						new Vector2Int(5, 20),
						new Vector2Int(17, 20),
						new Vector2Int(21, 20),
						new Vector2Int(8, 21),
						new Vector2Int(22, 21),
						new Vector2Int(25, 21),
						new Vector2Int(5, 22),
						new Vector2Int(18, 22),
						new Vector2Int(20, 23),
						new Vector2Int(26, 23),
						new Vector2Int(2, 24),
						new Vector2Int(10, 24),
						new Vector2Int(12, 24),
						new Vector2Int(16, 24),
						new Vector2Int(27, 24),
						new Vector2Int(6, 25),
						new Vector2Int(23, 25),
						new Vector2Int(0, 26),
						new Vector2Int(18, 26),
						new Vector2Int(7, 27),
						new Vector2Int(12, 27),
						new Vector2Int(28, 27),
						new Vector2Int(4, 28),
						new Vector2Int(9, 28),
						new Vector2Int(16, 28),
						new Vector2Int(22, 28),
						new Vector2Int(3, 32),
						new Vector2Int(9, 32),
						new Vector2Int(1, 33),
						new Vector2Int(4, 33),
						new Vector2Int(5, 34),
						new Vector2Int(8, 36),
						new Vector2Int(6, 37),
						new Vector2Int(1, 39),
						new Vector2Int(9, 39),
						new Vector2Int(6, 42),
						new Vector2Int(9, 43),
						new Vector2Int(3, 45),
						new Vector2Int(0, 46),
						new Vector2Int(4, 46),
						new Vector2Int(7, 46),
						new Vector2Int(1, 49),
						new Vector2Int(3, 50),
						new Vector2Int(6, 50),
						new Vector2Int(0, 51),
						new Vector2Int(4, 51),
						new Vector2Int(2, 52),
						new Vector2Int(9, 53),
						new Vector2Int(5, 54),
						new Vector2Int(1, 55),
						new Vector2Int(8, 55),
						new Vector2Int(19, 33),
						new Vector2Int(12, 34),
						new Vector2Int(14, 37),
						new Vector2Int(17, 39),
						new Vector2Int(20, 39),
						new Vector2Int(11, 40),
						new Vector2Int(11, 42),
						new Vector2Int(19, 43),
						new Vector2Int(12, 45),
						new Vector2Int(15, 46),
						new Vector2Int(19, 46),
						new Vector2Int(11, 48),
						new Vector2Int(18, 48),
						new Vector2Int(13, 50),
						new Vector2Int(15, 52),
						new Vector2Int(12, 54),
						new Vector2Int(17, 54),
						new Vector2Int(20, 32),
						new Vector2Int(26, 32),
						new Vector2Int(24, 33),
						new Vector2Int(28, 34),
						new Vector2Int(22, 36),
						new Vector2Int(25, 37),
						new Vector2Int(28, 37),
						new Vector2Int(24, 38),
						new Vector2Int(27, 40),
						new Vector2Int(21, 42),
						new Vector2Int(24, 43),
						new Vector2Int(28, 44),
						new Vector2Int(26, 45),
						new Vector2Int(22, 46),
						new Vector2Int(24, 47),
						new Vector2Int(28, 47),
						new Vector2Int(26, 49),
						new Vector2Int(22, 50),
						new Vector2Int(27, 50),
						new Vector2Int(24, 51),
						new Vector2Int(25, 52),
						new Vector2Int(28, 52),
						new Vector2Int(21, 54),
						new Vector2Int(24, 54),
						new Vector2Int(27, 55),
						Tutorial_Ax.RockCoord
					};
					// The tutorial rock's grid cell is flagged as extended before any rock is
					// placed, so the flag is already set when that rock's collider check and
					// SetOnMap run.
					MapController.sInstance.GetMapGrid(Tutorial_Ax.RockCoord).m_IsExtended = true;
					for (int j = 0; j < rockCoords.Length; j++)
					{
						GameObject rockObj = UnityEngine.Object.Instantiate(prefab);
						rockObj.transform.parent = m_RockBox.transform;
						rockObj.transform.name = rockObj.transform.name.Replace("(Clone)", string.Empty);
						// The collider is turned on only when the cell reads m_ObjectType -1 at
						// this moment. The check runs before this rock's own SetOnMap call.
						rockObj.GetComponent<MeshCollider>().enabled = (MapController.sInstance.GetMapGrid(rockCoords[j]).m_ObjectType == -1);
						ObjectManager objManager = rockObj.GetComponent<ObjectManager>();
						if (objManager != null)
						{
							objManager.SpriteLoad(MapController.AREA.NONE, null);
							objManager.SetOnMap(rockCoords[j], itemId);
							AddFieldList(objManager);
						}
					}
				}
				if (prefab.transform.name == "TREE1" || prefab.transform.name == "TREE2" || prefab.transform.name == "TREE3")
				{
					// The prefab name is parsed as an ItemList member. For example, "TREE2"
					// becomes ItemList.TREE2 and then its int value. Only the three tree names
					// reach this line.
					itemId = Convert.ToInt32(Enum.Parse(typeof(ItemList), prefab.transform.name));
					List<Vector2Int> treeCoords = new List<Vector2Int>();
					if (prefab.transform.name == "TREE1")
					{
						// The TREE1 set includes Tutorial_Ax.TreeCoord among the fixed cells.
						// TREE2 and TREE3 each use their own list.
						treeCoords.AddRange(new Vector2Int[]
						{
							new Vector2Int(2, 0),
							new Vector2Int(7, 1),
							new Vector2Int(1, 3),
							new Vector2Int(3, 7),
							new Vector2Int(28, 8),
							new Vector2Int(24, 10),
							new Vector2Int(7, 11),
							new Vector2Int(1, 15),
							new Vector2Int(6, 15),
							new Vector2Int(25, 15),
							new Vector2Int(8, 16),
							new Vector2Int(4, 17),
							new Vector2Int(28, 17),
							new Vector2Int(9, 18),
							new Vector2Int(5, 19),
							new Vector2Int(26, 19),
							new Vector2Int(18, 20),
							new Vector2Int(1, 23),
							new Vector2Int(23, 23),
							new Vector2Int(7, 25),
							new Vector2Int(26, 25),
							new Vector2Int(4, 26),
							new Vector2Int(8, 27),
							new Vector2Int(10, 28),
							new Vector2Int(25, 28),
							Tutorial_Ax.TreeCoord,
							new Vector2Int(24, 32),
							new Vector2Int(9, 33),
							new Vector2Int(21, 33),
							new Vector2Int(28, 33),
							new Vector2Int(18, 34),
							new Vector2Int(5, 35),
							new Vector2Int(24, 36),
							new Vector2Int(28, 36),
							new Vector2Int(25, 38),
							new Vector2Int(4, 40),
							new Vector2Int(6, 40),
							new Vector2Int(9, 46),
							new Vector2Int(11, 46),
							new Vector2Int(17, 46),
							new Vector2Int(26, 47),
							new Vector2Int(19, 48),
							new Vector2Int(22, 48),
							new Vector2Int(28, 50),
							new Vector2Int(21, 51),
							new Vector2Int(9, 52),
							new Vector2Int(12, 52),
							new Vector2Int(20, 53),
							new Vector2Int(14, 54),
							new Vector2Int(16, 54),
							new Vector2Int(0, 55),
							new Vector2Int(11, 55),
							new Vector2Int(21, 55),
							new Vector2Int(26, 55)
						});
					}
					else if (prefab.transform.name == "TREE2")
					{
						treeCoords.AddRange(new Vector2Int[]
						{
							new Vector2Int(5, 0),
							new Vector2Int(25, 2),
							new Vector2Int(25, 6),
							new Vector2Int(6, 8),
							new Vector2Int(0, 9),
							new Vector2Int(1, 11),
							new Vector2Int(22, 11),
							new Vector2Int(17, 15),
							new Vector2Int(28, 15),
							new Vector2Int(10, 16),
							new Vector2Int(12, 17),
							new Vector2Int(0, 18),
							new Vector2Int(21, 18),
							new Vector2Int(12, 19),
							new Vector2Int(13, 21),
							new Vector2Int(7, 23),
							new Vector2Int(27, 23),
							new Vector2Int(13, 24),
							new Vector2Int(17, 25),
							new Vector2Int(28, 25),
							new Vector2Int(19, 26),
							new Vector2Int(27, 27),
							new Vector2Int(19, 28),
							new Vector2Int(1, 32),
							new Vector2Int(12, 32),
							new Vector2Int(3, 33),
							new Vector2Int(5, 33),
							new Vector2Int(26, 33),
							new Vector2Int(7, 34),
							new Vector2Int(11, 35),
							new Vector2Int(0, 37),
							new Vector2Int(3, 38),
							new Vector2Int(16, 38),
							new Vector2Int(20, 38),
							new Vector2Int(22, 39),
							new Vector2Int(27, 39),
							new Vector2Int(19, 41),
							new Vector2Int(20, 43),
							new Vector2Int(28, 45),
							new Vector2Int(2, 46),
							new Vector2Int(5, 46),
							new Vector2Int(24, 46),
							new Vector2Int(14, 47),
							new Vector2Int(7, 50),
							new Vector2Int(24, 50),
							new Vector2Int(5, 51),
							new Vector2Int(18, 51),
							new Vector2Int(26, 51),
							new Vector2Int(27, 53),
							new Vector2Int(2, 55)
						});
					}
					else if (prefab.transform.name == "TREE3")
					{
						treeCoords.AddRange(new Vector2Int[]
						{
							new Vector2Int(27, 0),
							new Vector2Int(23, 1),
							new Vector2Int(28, 2),
							new Vector2Int(5, 3),
							new Vector2Int(0, 7),
							new Vector2Int(23, 8),
							new Vector2Int(3, 10),
							new Vector2Int(5, 11),
							new Vector2Int(27, 11),
							new Vector2Int(22, 15),
							new Vector2Int(19, 16),
							new Vector2Int(23, 17),
							new Vector2Int(2, 18),
							new Vector2Int(24, 19),
							new Vector2Int(19, 22),
							new Vector2Int(5, 23),
							new Vector2Int(10, 23),
							new Vector2Int(3, 24),
							new Vector2Int(0, 25),
							new Vector2Int(24, 25),
							new Vector2Int(2, 26),
							new Vector2Int(22, 26),
							new Vector2Int(3, 28),
							new Vector2Int(23, 28),
							new Vector2Int(22, 35),
							new Vector2Int(2, 36),
							new Vector2Int(14, 36),
							new Vector2Int(7, 37),
							new Vector2Int(9, 38),
							new Vector2Int(9, 40),
							new Vector2Int(1, 41),
							new Vector2Int(15, 41),
							new Vector2Int(24, 41),
							new Vector2Int(28, 41),
							new Vector2Int(12, 42),
							new Vector2Int(15, 44),
							new Vector2Int(0, 45),
							new Vector2Int(7, 45),
							new Vector2Int(22, 45),
							new Vector2Int(0, 49),
							new Vector2Int(3, 49),
							new Vector2Int(12, 49),
							new Vector2Int(9, 50),
							new Vector2Int(15, 50),
							new Vector2Int(1, 52),
							new Vector2Int(5, 53),
							new Vector2Int(24, 53),
							new Vector2Int(7, 55)
						});
					}
					// The same placement steps as for rocks: parent under the tree container,
					// enable the collider only on a cell reading -1, then load the sprite, place
					// and register.
					for (int k = 0; k < treeCoords.Count; k++)
					{
						GameObject treeObj = UnityEngine.Object.Instantiate(prefab);
						treeObj.transform.parent = m_TreeBox.transform;
						treeObj.transform.name = treeObj.transform.name.Replace("(Clone)", string.Empty);
						treeObj.GetComponent<MeshCollider>().enabled = (MapController.sInstance.GetMapGrid(treeCoords[k]).m_ObjectType == -1);
						ObjectManager objManager = treeObj.GetComponent<ObjectManager>();
						if (objManager != null)
						{
							objManager.SpriteLoad(MapController.AREA.NONE, null);
							objManager.SetOnMap(treeCoords[k], itemId);
							AddFieldList(objManager);
						}
					}
				}
				// The statue's RockStarGenerator and MeshCollider share one condition, the cell
				// reading -1 before placement. Unlike the other branches, ObjectManager is used
				// here without a null check.
				if (prefab.transform.name == "GODDESSSTATUES")
				{
					itemId = (int)ItemList.GODDESSSTATUES;
					coord = GODDESSSTATUES_MAP_COORD;
					GameObject statueObj = UnityEngine.Object.Instantiate(prefab);
					statueObj.transform.parent = m_Game.transform;
					statueObj.transform.name = statueObj.name.Replace("(Clone)", string.Empty);
					statueObj.GetComponent<RockStarGenerator>().enabled = (MapController.sInstance.GetMapGrid(coord).m_ObjectType == -1);
					statueObj.GetComponent<MeshCollider>().enabled = (MapController.sInstance.GetMapGrid(coord).m_ObjectType == -1);
					ObjectManager objManager = statueObj.GetComponent<ObjectManager>();
					objManager.SpriteLoad(MapController.AREA.NONE, null);
					objManager.SetOnMap(coord, itemId);
					// The statue is turned after SetOnMap has placed it. Only the statue does this
					// in the first layout.
					objManager.ObjectTurn();
					AddFieldList(objManager);
				}
				if (prefab.transform.name == "FLOWERPINK")
				{
					itemId = (int)ItemList.FLOWERPINK;
					// Four flowers in a diamond around cell (14, 34): one above, one below, one
					// left and one right.
					Vector2Int[] flowerCoords = new Vector2Int[4]
					{
						new Vector2Int(14, 33),
						new Vector2Int(13, 34),
						new Vector2Int(15, 34),
						new Vector2Int(14, 35)
					};
					for (int l = 0; l < flowerCoords.Length; l++)
					{
						GameObject flowerObj = UnityEngine.Object.Instantiate(prefab);
						flowerObj.transform.parent = m_Game.transform;
						flowerObj.transform.name = flowerObj.transform.name.Replace("(Clone)", string.Empty);
						flowerObj.GetComponent<MeshCollider>().enabled = (MapController.sInstance.GetMapGrid(flowerCoords[l]).m_ObjectType == -1);
						flowerObj.GetComponent<ObjectManager>().SpriteLoad(MapController.AREA.NONE, null);
						flowerObj.GetComponent<ObjectManager>().SetOnMap(flowerCoords[l], itemId);
						AddFieldList(flowerObj.GetComponent<ObjectManager>());
					}
				}
				// The slope only gets SetOnMap. It has no SpriteLoad, no AddFieldList, and its
				// Slope component is disabled.
				if (prefab.transform.name == "SLOPE")
				{
					itemId = (int)ItemList.SLOPE;
					coord = new Vector2Int(15, 30);
					GameObject slopeObj = UnityEngine.Object.Instantiate(prefab);
					slopeObj.transform.parent = m_Game.transform;
					slopeObj.transform.name = slopeObj.name.Replace("(Clone)", string.Empty);
					slopeObj.GetComponent<Slope>().enabled = false;
					slopeObj.GetComponent<ObjectManager>().SetOnMap(coord, itemId);
				}
				// Each star rock takes the current m_RockStarUniqueId, and the counter goes up
				// even when there is no RockManager. Ids keep rising across calls as long as the
				// field is not reset.
				if (prefab.transform.name == "ROCKSTAR")
				{
					itemId = (int)ItemList.ROCKSTAR;
					coord = new Vector2Int(14, 25);
					GameObject starRockObj = UnityEngine.Object.Instantiate(prefab);
					starRockObj.transform.parent = m_StarRockBox.transform;
					starRockObj.transform.name = starRockObj.transform.name.Replace("(Clone)", string.Empty);
					starRockObj.GetComponent<MeshCollider>().enabled = (MapController.sInstance.GetMapGrid(coord).m_ObjectType == -1);
					ObjectManager objManager = starRockObj.GetComponent<ObjectManager>();
					if (objManager != null)
					{
						objManager.SpriteLoad(MapController.AREA.NONE, null);
						objManager.SetOnMap(coord, itemId);
						AddFieldList(objManager);
					}
					RockManager rockManager = starRockObj.GetComponent<RockManager>();
					if (rockManager != null)
					{
						rockManager.m_RockStarId = m_RockStarUniqueId;
					}
					m_RockStarUniqueId++;
				}
			}
		}
	}

	/// <summary>
	/// Places the second layout. Two shops go in first, turned, through SetObject. Then every grid
	/// cell is read, and an obstacle object is created for any cell whose table entry is one of
	/// five handled kinds; every other entry is skipped.
	/// </summary>
	private void SetSecondMapObjects()
	{
		GetItemPrefab("CATSHOP2_RED");
		GetItemPrefab("ACCESSORYSHOP");
		SetObject(ItemList.CATSHOP2_RED, new Vector2Int(14, 13), m_CatShopBox.transform, true);
		SetObject(ItemList.ACCESSORYSHOP, new Vector2Int(17, 13), AmuseBox.transform, true);
		// Cells with y below 17 use the green asset folders and AREA1. For example, y = 16 is in
		// the first area, and y = 17 gets the orange folders and AREA2.
		foreach (Vector2Int allGridCoord in MapController.I.GetAllGridCoords())
		{
			bool isFirstArea = allGridCoord.y < 17;
			ItemList obstacle = SecondIslandTable.GetObstacle(allGridCoord);
			switch (obstacle)
			{
			case ItemList.TREE1:
			{
				GameObject treeObj = UnityEngine.Object.Instantiate(GetItemPrefab("TREE1"));
				treeObj.transform.parent = m_TreeBox.transform;
				treeObj.transform.name = treeObj.transform.name.Replace("(Clone)", string.Empty);
				treeObj.GetComponent<MeshCollider>().enabled = (MapController.sInstance.GetMapGrid(allGridCoord).m_ObjectType == -1);
				ObjectManager objManager = treeObj.GetComponent<ObjectManager>();
				if (objManager != null)
				{
					// The callback captures isFirstArea and objManager, which are declared inside
					// the loop body, so each callback sees its own cell's values whenever
					// SpriteLoad invokes it. Trees alone also set a grid type.
					objManager.SpriteLoad(MapController.AREA.NONE, delegate
					{
						MapController.CoordInfo gridType = (!isFirstArea) ? MapController.CoordInfo.AREA2 : MapController.CoordInfo.AREA1;
						objManager.SetGridType((int)gridType);
						objManager.SetFolder(isFirstArea ? "TREEGREEN/" : "TREEORANGE/");
					});
					objManager.SetOnMap(allGridCoord, (int)obstacle);
					AddFieldList(objManager);
				}
				break;
			}
			// Rocks follow the tree steps, but the callback only picks the green or orange rock
			// folder.
			case ItemList.ROCK:
			{
				GameObject rockObj = UnityEngine.Object.Instantiate(GetItemPrefab("ROCK"));
				rockObj.transform.parent = m_RockBox.transform;
				rockObj.transform.name = rockObj.transform.name.Replace("(Clone)", string.Empty);
				rockObj.GetComponent<MeshCollider>().enabled = (MapController.sInstance.GetMapGrid(allGridCoord).m_ObjectType == -1);
				ObjectManager objManager = rockObj.GetComponent<ObjectManager>();
				if (objManager != null)
				{
					objManager.SpriteLoad(MapController.AREA.NONE, delegate
					{
						objManager.SetFolder(isFirstArea ? "ROCKGREEN/" : "ROCKORANGE/");
					});
					objManager.SetOnMap(allGridCoord, (int)obstacle);
					AddFieldList(objManager);
				}
				break;
			}
			// Big trees follow the same steps, picking between the two TREEBIG folders by area.
			case ItemList.TREEBIG5:
			{
				GameObject bigTreeObj = UnityEngine.Object.Instantiate(GetItemPrefab("TREEBIG5"));
				bigTreeObj.transform.parent = m_TreeBox.transform;
				bigTreeObj.transform.name = bigTreeObj.transform.name.Replace("(Clone)", string.Empty);
				bigTreeObj.GetComponent<MeshCollider>().enabled = (MapController.sInstance.GetMapGrid(allGridCoord).m_ObjectType == -1);
				ObjectManager objManager = bigTreeObj.GetComponent<ObjectManager>();
				if (objManager != null)
				{
					objManager.SpriteLoad(MapController.AREA.NONE, delegate
					{
						objManager.SetFolder(isFirstArea ? "TREEBIG_GREEN/" : "TREEBIG_ORANGE/");
					});
					objManager.SetOnMap(allGridCoord, (int)obstacle);
					AddFieldList(objManager);
				}
				break;
			}
			// Big rocks follow the same steps, picking between the two ROCKBIG folders by area.
			case ItemList.ROCKBIG5:
			{
				GameObject bigRockObj = UnityEngine.Object.Instantiate(GetItemPrefab("ROCKBIG5"));
				bigRockObj.transform.parent = m_RockBox.transform;
				bigRockObj.transform.name = bigRockObj.transform.name.Replace("(Clone)", string.Empty);
				bigRockObj.GetComponent<MeshCollider>().enabled = (MapController.sInstance.GetMapGrid(allGridCoord).m_ObjectType == -1);
				ObjectManager objManager = bigRockObj.GetComponent<ObjectManager>();
				if (objManager != null)
				{
					objManager.SpriteLoad(MapController.AREA.NONE, delegate
					{
						objManager.SetFolder(isFirstArea ? "ROCKBIG_GREEN/" : "ROCKBIG_ORANGE/");
					});
					objManager.SetOnMap(allGridCoord, (int)obstacle);
					AddFieldList(objManager);
				}
				break;
			}
			// The dressmaker goes through SetObject unturned, under FacilityBox. SetObject does
			// not add it to the field list.
			case ItemList.DRESSMAKER:
				// Broken from its Awake; repaired once its area is cleared.
				SetObject(obstacle, allGridCoord, FacilityBox.transform);
				break;
			}
		}
	}

	/// <summary>
	/// Clones the prefab named by the item's cached string and strips "(Clone)". It parents the
	/// clone only when a parent is given, loads the sprite, places it at the cell, and turns it if
	/// asked. It never calls AddFieldList.
	/// </summary>
	private void SetObject(ItemList _itemID, Vector2Int _coord, Transform _parent, bool _isTurn = false)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(GetItemPrefab(ItemNameCache.ToStringCache(_itemID)));
		if (_parent != null)
		{
			gameObject.transform.parent = _parent;
		}
		gameObject.transform.name = gameObject.transform.name.Replace("(Clone)", string.Empty);
		ObjectManager objManager = gameObject.GetComponent<ObjectManager>();
		if (objManager != null)
		{
			objManager.SpriteLoad(MapController.AREA.NONE, null);
			objManager.SetOnMap(_coord, (int)_itemID);
			if (_isTurn)
			{
				objManager.ObjectTurn();
			}
		}
	}

	/// <summary>
	/// NativeOnDestroy saves and sends the session log before the native kill, since nothing can
	/// run after the process ends.
	/// </summary>
	public static void ApplicationTerminate()
	{
		sInstance.NativeOnDestroy();
		Native.ProcessKillCommit();
	}

	public static void AllLocalNotificationSend()
	{
		// These comparisons use Unity's equality, so a destroyed controller or notifier also
		// counts as null.
		if (sInstance != null && sInstance.m_LocalNotification != null)
		{
			sInstance.m_LocalNotification.AllLocalNotificationSend();
		}
	}

	/// <summary>
	/// If the app quits before SaveDataManager reports loading finished, nothing is saved or
	/// logged.
	/// </summary>
	private void OnApplicationQuit()
	{
		if (SaveDataManager.GetLoadFinishFlag())
		{
			NativeOnDestroy();
		}
	}

	/// <summary>
	/// Pause and resume are both ignored until loading finishes. Notifications are scheduled on
	/// pause and all of them are cancelled on resume, so pending notifications only cover time
	/// spent in the background.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (!SaveDataManager.GetLoadFinishFlag())
		{
			return;
		}
		if (pause)
		{
			if (!Property.release)
			{
				Debug.Log("UnityPause");
			}
			NativeOnPause();
			AllLocalNotificationSend();
		}
		else
		{
			if (!Property.release)
			{
				Debug.Log("UnityResume");
			}
			NativeOnResume();
			LocalNotificationPlugin.CancelAll();
		}
	}

	private void NativeOnStart()
	{
	}

	/// <summary>
	/// Runs the resume tasks. It sets m_ResumeTime, which NativeOnPause and NativeOnDestroy later
	/// read to measure session length.
	/// </summary>
	private void NativeOnResume()
	{
		CreateStarRock();
		OpenLogInBonus(true);
		// The present box check is skipped while a fishing point is active or its popup is shown.
		if (!FishingPoint.IsActive && !FishingController.sInstance.m_FishingPoint.IsFishingPopup)
		{
			CheckPresentBox();
		}
		SetServerStatus();
		SetMissionStatus();
		StartCoroutine(CheckLineMatching());
		m_ResumeTime = GetNowTime();
		// No login request is sent while FriendIslandController.In() is true.
		if (!FriendIslandController.In())
		{
			Login loginRequest = new Login();
			loginRequest.SetWaitSignal(false);
			loginRequest.RequestWithRetry(delegate(Error error, Drarivan.Models.Apis.Responses.Login login)
			{
				// On error, the traveler parameter is cleared and the hide-seek model gets null.
				// On success, the traveler is replaced only when traveNya is present; otherwise
				// the earlier value stays.
				if (error.hasError)
				{
					ServerParamManager.I.SetParamTraveler(null);
					ServerParamManager.I.SetupTraveler(false);
					EL_Singleton<HideSeekEventController>.GetInstance().UpdateModel(null);
				}
				else
				{
					if (login.user.traveNya != null)
					{
						ServerParamManager.I.SetParamTraveler(login.user.traveNya);
					}
					EL_Singleton<HideSeekEventController>.GetInstance().UpdateModel(login.user.hideSeeks);
				}
			}, 3, 0, 30);
		}
	}

	/// <summary>
	/// Clears m_CheckingRubyFlag, saves everything, writes a backup of all save data, notifies
	/// MissionController, then logs the time since the last resume, narrowed to int.
	/// </summary>
	private void NativeOnPause()
	{
		WebRequest.m_CheckingRubyFlag = false;
		SaveAll();
		SaveDataManager.Backup(SaveDataManager.GetAllSaveData(), null, true);
		MissionController.I.OnAppPause();
		long sessionTime = GetDiffTime(m_ResumeTime);
		WebRequest.sInstance.sendGoBackgroundActionLog((int)sessionTime);
	}

	/// <summary>
	/// The quit and terminate path: the same save and session log as pause, but with no backup and
	/// no mission pause step.
	/// </summary>
	private void NativeOnDestroy()
	{
		SaveAll();
		long sessionTime = GetDiffTime(m_ResumeTime);
		WebRequest.sInstance.sendGoBackgroundActionLog((int)sessionTime);
	}

	/// <summary>
	/// SavePrepare runs before SaveDataManager.Save. PlayerPrefs.Save then writes the changed Unity
	/// preferences to disk.
	/// </summary>
	public static void SaveAll()
	{
		SavePrepare();
		SaveDataManager.Save();
		PlayerPrefs.Save();
	}

	public static void CameraFarOff()
	{
		// Sets the far plane 0.01 beyond the near plane, leaving almost no depth range to draw.
		// For example, a near plane of 0.3 gives a far plane of 0.31.
		sInstance.m_MainCamera.farClipPlane = sInstance.m_MainCamera.nearClipPlane + 0.01f;
	}

	public static void CameraFarOn()
	{
		// Sets a fixed distance of 2000 rather than restoring whatever value was there before
		// CameraFarOff.
		sInstance.m_MainCamera.farClipPlane = 2000f;
	}
}
