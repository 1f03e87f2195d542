using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マップのマス目管理. Cell (x, y) lies at (-60 + 2x + 2y, y - x) on the island, the layout GridBox draws.
/// Each cell's MapGridController holds the object type (item id, or a MAP_ID) and the tile type on it.
/// </summary>
public class MapController : MonoBehaviour
{
	public static MapController sInstance;
	public static MapController I { get { return sInstance; } }

	public enum AREA { NONE = -1, AREA1, AREA2 }

	public enum CoordInfo { AREA1, AREA2 }

	public enum MAP_DIRECTION { UP, RIGHT, DOWN, LEFT }

	/// <summary>
	/// マップ範囲. The max column and row are exclusive.
	/// </summary>
	public class MapRect
	{
		public int minColumn, maxColumn, minRow, maxRow;
		public MapRect(int maxColumn, int maxRow, int minColumn, int minRow)
		{
			this.maxColumn = maxColumn; this.maxRow = maxRow; this.minColumn = minColumn; this.minRow = minRow;
		}
	}

	/// <summary>
	/// The four neighbours of a cell, in MAP_DIRECTION order.
	/// </summary>
	public static readonly Vector2Int[] gridAdjustOffset = { new Vector2Int(0, 1), new Vector2Int(1, 0), new Vector2Int(0, -1), new Vector2Int(-1, 0) };

	private const float START_POS_X = -60f;
	private const int ID_NONE = int.MinValue;

	[SerializeField] private FirstMapManager m_FirstMapManager;
	[SerializeField] private BushManager m_BushManager;
	public TramController m_tramObject;

	private MAP_TYPE m_MapType = MAP_TYPE.FIRST_MAP;
	private MapRect m_Rect = new MapRect(30, 57, 0, -4);
	private Dictionary<Vector2Int, MapGridController> m_Grids = new Dictionary<Vector2Int, MapGridController>();
	private Dictionary<Vector2Int, ObjectManager> m_Objects = new Dictionary<Vector2Int, ObjectManager>();
	private Dictionary<Vector2Int, MonoBehaviour> m_TransientObjects = new Dictionary<Vector2Int, MonoBehaviour>();
	private List<Vector2Int> m_TransientPuttableCoords = new List<Vector2Int>();
	private Dictionary<Vector2Int, GameObject> m_DynamicDeco = new Dictionary<Vector2Int, GameObject>();
	private long m_LeaveTime;
	private MapObjectModel m_MapObject = new MapObjectModel { tram = new MapObjectModel.TramModel() };

	private void Awake()
	{
		sInstance = this;
		if (m_Grids.Count == 0)
		{
			Initialize(m_MapType);
		}
	}

	/// <summary>
	/// マップ初期化: every cell of the rect, empty.
	/// </summary>
	public void Initialize(MAP_TYPE mapType)
	{
		m_MapType = mapType;
		// Island 2 is the 31 x 31 square of SecondIslandTable.
		m_Rect = mapType == MAP_TYPE.SECOND_MAP ? new MapRect(31, 31, 0, 0) : new MapRect(30, 57, 0, -4);
		m_Grids.Clear();
		m_Objects.Clear();
		m_TransientObjects.Clear();
		m_DynamicDeco.Clear();
		for (int y = m_Rect.minRow; y < m_Rect.maxRow; y++)
		{
			for (int x = m_Rect.minColumn; x < m_Rect.maxColumn; x++)
			{
				var coord = new Vector2Int(x, y);
				var grid = new MapGridController();
				grid.m_Coord = coord;
				grid.m_ObjectType = MAP_ID.NONE;
				grid.m_TileType = MAP_ID.NONE_TILE;
				// (the cell's point lies flat: the touch code measures a finger's nearest cell in x and y)
				grid.m_CharaWalkPoint = GetPositionByCoord(x, y) + new Vector3(0f, 0f, -0.01f);
				grid.m_MapPoint = new Vector3(grid.m_CharaWalkPoint.x, grid.m_CharaWalkPoint.y, 0f);
				m_Grids.Add(coord, grid);
			}
		}
	}

	/// <summary>
	/// 初期マップ: the island ground is empty, the walls and paths of MapDefaultTypes are keep-out.
	/// </summary>
	public void SetUpDefaultMap()
	{
		foreach (var grid in m_Grids.Values)
		{
			grid.m_ObjectType = MAP_ID.NONE;
			grid.m_ObjectId = ID_NONE;
			grid.m_TileType = MAP_ID.NONE_TILE;
		}
		if (m_MapType == MAP_TYPE.FIRST_MAP)
		{
			foreach (var ground in new[] { MapDefaultTypes.m_FirstGround, MapDefaultTypes.m_SecondGround, MapDefaultTypes.m_ThirdGround })
			{
				foreach (var pair in ground)
				{
					var grid = GetMapGrid(pair.Key);
					if (grid != null) grid.m_ObjectType = pair.Value;
				}
			}
		}
	}

	/// <summary>
	/// Grid data of an old save version is re-read from defaults where the version is older than the current (1).
	/// </summary>
	public void VersionUp(int firstGridVersion, int secondGridVersion)
	{
		int version = m_MapType == MAP_TYPE.FIRST_MAP ? firstGridVersion : secondGridVersion;
		if (version >= 0 && version < 1 && m_MapType == MAP_TYPE.FIRST_MAP)
		{
			foreach (var pair in MapDefaultTypes.m_FirstGround)
			{
				var grid = GetMapGrid(pair.Key);
				if (grid != null && grid.m_ObjectType == MAP_ID.NONE) grid.m_ObjectType = pair.Value;
			}
		}
	}

	public MapRect GetCurMapSize() { return m_Rect; }

	public FirstMapManager GetFirstMapManager()
	{
		if (m_FirstMapManager == null && m_MapType == MAP_TYPE.FIRST_MAP) m_FirstMapManager = FindObjectOfType<FirstMapManager>();
		return m_MapType == MAP_TYPE.FIRST_MAP ? m_FirstMapManager : null;
	}

	public BushManager GetBushManager()
	{
		if (m_BushManager == null) m_BushManager = FindObjectOfType<BushManager>();
		return m_BushManager;
	}

	public TramController GetTramObject()
	{
		if (m_tramObject == null) m_tramObject = FindObjectOfType<TramController>();
		return m_tramObject;
	}

	#region 座標変換
	public Vector3 GetPositionByCoord(Vector2Int coord) { return GetPositionByCoord(coord.x, coord.y); }

	public Vector3 GetPositionByCoord(int x, int y)
	{
		float py = y - x;
		return new Vector3(START_POS_X + 2f * (x + y), py, py);
	}

	public Vector3 GetCharaWalkPositionByCoord(Vector2Int coord) { return GetCharaWalkPositionByCoord(coord.x, coord.y); }

	public Vector3 GetCharaWalkPositionByCoord(int x, int y)
	{
		var grid = GetMapGrid(new Vector2Int(x, y));
		return grid != null ? grid.m_CharaWalkPoint : GetPositionByCoord(x, y) + new Vector3(0f, 0f, -0.01f);
	}

	/// <summary>
	/// The cell under a position; rx and ry shift where a cell's rounding starts (0.5 rounds to the nearest).
	/// </summary>
	public Vector2Int GetNearCoord(Vector3 pos, float rx = 0.5f, float ry = 0.5f)
	{
		float sum = (pos.x - START_POS_X) / 2f;
		float fx = (sum - pos.y) / 2f;
		float fy = (sum + pos.y) / 2f;
		return new Vector2Int(Mathf.FloorToInt(fx + rx), Mathf.FloorToInt(fy + ry));
	}

	public Vector2Int Position2NearCoord(Vector3 pos) { return GetNearCoord(pos); }

	public Vector2Int ClampCoord(Vector2Int coord)
	{
		return new Vector2Int(Mathf.Clamp(coord.x, m_Rect.minColumn, m_Rect.maxColumn - 1), Mathf.Clamp(coord.y, m_Rect.minRow, m_Rect.maxRow - 1));
	}

	/// <summary>
	/// The distinct cells reached from pos by each offset; a repeat or a cell off the map gives null.
	/// </summary>
	public IEnumerable<Vector2Int?> GetUniqueCoord(Vector3 pos, IEnumerable<Vector3> offsets)
	{
		var seen = new HashSet<Vector2Int>();
		foreach (var offset in offsets)
		{
			var c = Position2NearCoord(pos + offset);
			if (!Inside(c) || !seen.Add(c)) { yield return null; continue; }
			yield return c;
		}
	}

	/// <summary>
	/// The cells a position touches: the nearest cells on each side of it (at a cell corner all four, the cells
	/// Position2NearCoord(pos) + CharacterStateBase.adjustGrids). outside is set when one is off the map.
	/// </summary>
	public void GetAdjustCoord(Vector3 pos, List<Vector2Int> coords, out bool outside)
	{
		coords.Clear();
		outside = false;
		float sum = (pos.x - START_POS_X) / 2f;
		float fx = (sum - pos.y) / 2f, fy = (sum + pos.y) / 2f;
		int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy), x1 = Mathf.CeilToInt(fx), y1 = Mathf.CeilToInt(fy);
		foreach (var c in new[] { new Vector2Int(x1, y1), new Vector2Int(x1, y0), new Vector2Int(x0, y0), new Vector2Int(x0, y1) })
		{
			if (coords.Contains(c)) continue;
			if (!Inside(c)) { outside = true; continue; }
			coords.Add(c);
		}
	}
	#endregion

	#region マス目
	public bool Inside(Vector2Int coord) { return m_Grids.ContainsKey(coord); }

	public bool Inside(Vector2 coord) { return Inside(new Vector2Int(Mathf.RoundToInt(coord.x), Mathf.RoundToInt(coord.y))); }

	public bool IsValidGrid(Vector2Int coord)
	{
		var grid = GetMapGrid(coord);
		return grid != null && grid.m_ObjectType != MAP_ID.NOT_GRID && grid.m_IsExtended;
	}

	public MapGridController GetMapGrid(Vector2Int coord)
	{
		MapGridController grid;
		return m_Grids.TryGetValue(coord, out grid) ? grid : null;
	}

	public MapGridController GetGrid(Vector2Int coord) { return GetMapGrid(coord); }

	public MapGridController GetGrid(Vector3 pos) { return GetMapGrid(Position2NearCoord(pos)); }

	public IEnumerable<MapGridController> GetAllGrids() { return m_Grids.Values; }

	/// <summary>
	/// Every coordinate, row by row, the order the save data lists them in.
	/// </summary>
	public IEnumerable<Vector2Int> GetAllGridCoords()
	{
		for (int y = m_Rect.minRow; y < m_Rect.maxRow; y++)
			for (int x = m_Rect.minColumn; x < m_Rect.maxColumn; x++)
				yield return new Vector2Int(x, y);
	}

	public void SetMapGrid(Vector2Int coord, MapGridController data)
	{
		var grid = GetMapGrid(coord);
		if (grid == null || data == null) return;
		grid.m_ObjectType = data.m_ObjectType;
		grid.m_ObjectId = data.m_ObjectId;
		grid.m_TileType = data.m_TileType;
		grid.m_IsExtended = data.m_IsExtended;
	}

	/// <summary>
	/// Sets the edge x edge square from coord (its lowest corner) to the object type, or the tile type for a tile;
	/// -1 frees it. The object is remembered at each cell. Its other cells hold the type negated: the save leaves them out,
	/// so that a load makes the object once, at its corner.
	/// </summary>
	public void SetObjectType(Vector2Int coord, int edge, int objectType, ObjectManager obj, string objName = "", ItemList item = ItemList.NONE, bool isTile = false)
	{
		if (obj != null) isTile |= obj.GetComponent<DecoPartTile>() != null;
		for (int dx = 0; dx < Mathf.Max(1, edge); dx++)
		{
			for (int dy = 0; dy < Mathf.Max(1, edge); dy++)
			{
				var c = new Vector2Int(coord.x + dx, coord.y + dy);
				var grid = GetMapGrid(c);
				if (grid == null) continue;
				if (isTile)
				{
					grid.m_TileType = objectType;
				}
				else
				{
					grid.m_ObjectType = c == coord || objectType < 0 ? objectType : -objectType;
					grid.m_ObjectId = objectType == MAP_ID.NONE ? ID_NONE : coord.x + coord.y * m_Rect.maxColumn;
					if (objectType == MAP_ID.NONE || obj == null) m_Objects.Remove(c);
					else m_Objects[c] = obj;
				}
			}
		}
	}

	public ObjectManager GetObject(Vector2Int coord)
	{
		ObjectManager obj;
		return m_Objects.TryGetValue(coord, out obj) ? obj : null;
	}

	/// <summary>
	/// Whether the square can take obj: every cell on the map, not locked, and free or held by obj itself.
	/// </summary>
	public bool IsSpaced(Vector2Int coord, int edge, ObjectManager obj)
	{
		bool isTile = obj != null && obj.GetComponent<DecoPartTile>() != null;
		for (int dx = 0; dx < Mathf.Max(1, edge); dx++)
		{
			for (int dy = 0; dy < Mathf.Max(1, edge); dy++)
			{
				var c = new Vector2Int(coord.x + dx, coord.y + dy);
				var grid = GetMapGrid(c);
				if (grid == null || !grid.m_IsExtended || MAP_ID.IsKeepOut(grid.m_ObjectType)) return false;
				if (m_TransientObjects.ContainsKey(c)) return false;
				if (isTile)
				{
					if (grid.m_TileType != MAP_ID.NONE_TILE && GetObject(c) != obj) return false;
				}
				else if (grid.m_ObjectType != MAP_ID.NONE && GetObject(c) != obj)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Whether an item of the list stands on the map.
	/// </summary>
	public bool IsSetUp(ItemList item)
	{
		foreach (var grid in m_Grids.Values)
		{
			if (grid.m_ObjectType == (int)item || grid.m_TileType == (int)item) return true;
		}
		return false;
	}

	public bool IsSetUp(int item) { return IsSetUp((ItemList)item); }

	public bool IsSameObjectTypeUnder(Vector2Int coord, int objectType)
	{
		// The cell below on screen.
		return IsSameType(coord + new Vector2Int(1, -1), objectType);
	}

	/// <summary>
	/// The neighbours holding the same object type, as DIRECTION bits (+x is right-down on screen, +y right-up).
	/// </summary>
	public DIRECTION GetSameCoordForDecoparts(Vector2Int coord, int objectType)
	{
		DIRECTION result = DIRECTION.NONE;
		if (IsSameType(coord + new Vector2Int(-1, 0), objectType)) result |= DIRECTION.LEFT_UP;
		if (IsSameType(coord + new Vector2Int(0, -1), objectType)) result |= DIRECTION.LEFT_DOWN;
		if (IsSameType(coord + new Vector2Int(0, 1), objectType)) result |= DIRECTION.RIGHT_UP;
		if (IsSameType(coord + new Vector2Int(1, 0), objectType)) result |= DIRECTION.RIGHT_DOWN;
		return result;
	}

	private bool IsSameType(Vector2Int coord, int objectType)
	{
		var grid = GetMapGrid(coord);
		return grid != null && grid.m_ObjectType == objectType;
	}
	#endregion

	#region 通行判定
	/// <summary>
	/// 道として歩ける配置物 (roads and tiles are walked over).
	/// </summary>
	public bool IsRoadObject(ItemList item)
	{
		var param = GameController.GetItemParam(item);
		return param != null && GameController.GetDiamondSide(item) <= 1 && param.ShopType == ShopType.DECORATION && !param.FenceFlag && !param.FenceHighFlag
			&& GameController.sInstance.m_ItemList.Param[(int)item].ObjectName.ToString().Contains("ROAD");
	}

	public bool IsRoadObject(int item) { return item >= 0 && IsRoadObject((ItemList)item); }

	public bool IsHighFenceObject(MapGridController grid)
	{
		if (grid == null || grid.m_ObjectType < 0) return false;
		var param = GameController.GetItemParam((ItemList)grid.m_ObjectType);
		return param != null && param.FenceHighFlag;
	}

	private bool IsFence(MapGridController grid)
	{
		if (grid == null || grid.m_ObjectType < 0) return false;
		var param = GameController.GetItemParam((ItemList)grid.m_ObjectType);
		return param != null && (param.FenceFlag || param.FenceHighFlag);
	}

	/// <summary>
	/// 通れるマスか: on the map, open, and empty or a road.
	/// </summary>
	public bool IsThroughObject(MapGridController grid)
	{
		if (grid == null || !grid.m_IsExtended) return false;
		if (grid.m_ObjectType == MAP_ID.NONE || grid.m_ObjectType == MAP_ID.CATWALK || grid.m_ObjectType == MAP_ID.BRIDGE) return true;
		return IsRoadObject(grid.m_ObjectType);
	}

	public bool IsThroughObject(MapGridController gridA, MapGridController gridB)
	{
		bool fence, flooring;
		return IsThroughObject(gridA, gridB, out fence, out flooring) && !fence;
	}

	/// <summary>
	/// A diagonal step between two cells: passable while one of them is; fence is set when a fence stands in one,
	/// flooring when both carry a tile.
	/// </summary>
	public bool IsThroughObject(MapGridController gridA, MapGridController gridB, out bool fence, out bool flooring)
	{
		fence = IsFence(gridA) || IsFence(gridB);
		flooring = gridA != null && gridB != null && gridA.m_TileType != MAP_ID.NONE_TILE && gridB.m_TileType != MAP_ID.NONE_TILE;
		return IsThroughObject(gridA) || IsThroughObject(gridB);
	}

	/// <summary>
	/// Whether a character can step between two neighbouring cells. jump is set to cross a low fence,
	/// flooring when both cells carry a tile.
	/// </summary>
	public bool IsMovable(Vector2Int from, Vector2Int to, out bool jump, out bool flooring)
	{
		jump = false;
		var fromGrid = GetMapGrid(from);
		var toGrid = GetMapGrid(to);
		flooring = fromGrid != null && toGrid != null && fromGrid.m_TileType != MAP_ID.NONE_TILE && toGrid.m_TileType != MAP_ID.NONE_TILE;
		if (toGrid == null || !toGrid.m_IsExtended) return false;
		if (IsThroughObject(toGrid)) return true;
		if (IsFence(toGrid) && !IsHighFenceObject(toGrid))
		{
			var param = GameController.GetItemParam((ItemList)toGrid.m_ObjectType);
			jump = param != null && !param.FenceNotJumpFlag;
			return jump;
		}
		return false;
	}

	/// <summary>
	/// Whether a moving decoration of size x size cells can go from one cell to another: the target square must be
	/// passable or in the ignore list, and not held by another moving decoration.
	/// </summary>
	public bool IsDecoMovable(GameObject deco, Vector2Int from, Vector2Int to, int size, List<Vector2Int> ignore)
	{
		for (int dx = 0; dx < Mathf.Max(1, size); dx++)
		{
			for (int dy = 0; dy < Mathf.Max(1, size); dy++)
			{
				var c = new Vector2Int(to.x + dx, to.y + dy);
				if (ignore != null && ignore.Contains(c)) continue;
				var grid = GetMapGrid(c);
				if (grid == null || !IsThroughObject(grid)) return false;
				GameObject other;
				if (m_DynamicDeco.TryGetValue(c, out other) && other != null && other != deco) return false;
			}
		}
		return true;
	}

	public void SetDynamicDeco(int x, int y, int size, GameObject deco, bool set, bool force)
	{
		for (int dx = 0; dx < Mathf.Max(1, size); dx++)
		{
			for (int dy = 0; dy < Mathf.Max(1, size); dy++)
			{
				var c = new Vector2Int(x + dx, y + dy);
				GameObject other;
				if (!force && m_DynamicDeco.TryGetValue(c, out other) && other != null && other != deco) continue;
				if (set) m_DynamicDeco[c] = deco;
				else m_DynamicDeco.Remove(c);
			}
		}
	}

	public void RemoveDynamicDecoMap(int x, int y, int size, GameObject deco)
	{
		for (int dx = 0; dx < Mathf.Max(1, size); dx++)
		{
			for (int dy = 0; dy < Mathf.Max(1, size); dy++)
			{
				var c = new Vector2Int(x + dx, y + dy);
				GameObject other;
				if (m_DynamicDeco.TryGetValue(c, out other) && other == deco) m_DynamicDeco.Remove(c);
			}
		}
	}

	/// <summary>
	/// Characters in these states stand on the map and count for dynamic hits (walking, idling and working on it).
	/// </summary>
	public static bool IsDynamicHitState(CharacterState state)
	{
		return state != CharacterState.None && state != CharacterState.Hide;
	}

	/// <summary>
	/// Whether a cat stands on the cell now.
	/// </summary>
	public bool CheckDynamicNyanko(int x, int y)
	{
		var coord = new Vector2Int(x, y);
		foreach (var chara in FindObjectsOfType<Character>())
		{
			if (chara.gameObject.activeInHierarchy && chara.GetByCoord() == coord) return true;
		}
		return false;
	}
	#endregion

	#region 連続配置
	/// <summary>
	/// The cell after last, going on in the direction from prev to last; Vector2Int.minValue when it is not free.
	/// </summary>
	public Vector2Int GetSuccessionNextCoord(bool isTile, Vector2Int prev, Vector2Int last)
	{
		var next = last + (last - prev);
		return IsFreeFor(isTile, next) ? next : Vector2Int.minValue;
	}

	public Dictionary<MAP_DIRECTION, Vector2Int> GetNeighborEmptyCoord(bool isTile, Vector2Int coord)
	{
		var result = new Dictionary<MAP_DIRECTION, Vector2Int>();
		for (int i = 0; i < gridAdjustOffset.Length; i++)
		{
			var c = coord + gridAdjustOffset[i];
			if (IsFreeFor(isTile, c)) result.Add((MAP_DIRECTION)i, c);
		}
		return result;
	}

	private bool IsFreeFor(bool isTile, Vector2Int c)
	{
		var grid = GetMapGrid(c);
		if (grid == null || !grid.m_IsExtended || MAP_ID.IsKeepOut(grid.m_ObjectType)) return false;
		return isTile ? grid.m_TileType == MAP_ID.NONE_TILE : grid.m_ObjectType == MAP_ID.NONE;
	}
	#endregion

	#region 一時配置物 (moles, rock stars, hide-and-seek boxes)
	public void RegisterTransientCoords(Vector2Int coord, MonoBehaviour obj)
	{
		m_TransientObjects[coord] = obj;
		m_TransientPuttableCoords.Remove(coord);
	}

	public void UnregisterTransientCoords(Vector2Int coord)
	{
		m_TransientObjects.Remove(coord);
	}

	public void RemoveTransientObject(Vector2Int coord)
	{
		MonoBehaviour obj;
		if (m_TransientObjects.TryGetValue(coord, out obj))
		{
			m_TransientObjects.Remove(coord);
			if (obj != null) Destroy(obj.gameObject);
		}
	}

	/// <summary>
	/// Collects the free, open cells whose four neighbours are free too, where a transient object may appear.
	/// </summary>
	public void SetTransientPuttableCoords()
	{
		m_TransientPuttableCoords.Clear();
		foreach (var pair in m_Grids)
		{
			if (!IsFreeFor(false, pair.Key) || m_TransientObjects.ContainsKey(pair.Key)) continue;
			bool ok = true;
			foreach (var offset in gridAdjustOffset)
			{
				var g = GetMapGrid(pair.Key + offset);
				if (g == null || !g.m_IsExtended) { ok = false; break; }
			}
			if (ok) m_TransientPuttableCoords.Add(pair.Key);
		}
	}

	/// <summary>
	/// The puttable cells; exceptCharacter leaves out those a cat stands on.
	/// </summary>
	public List<Vector2Int> GetTransientPuttableCoords(bool exceptCharacter)
	{
		var coords = new List<Vector2Int>();
		foreach (var c in m_TransientPuttableCoords)
		{
			if (m_TransientObjects.ContainsKey(c) || !IsFreeFor(false, c)) continue;
			if (exceptCharacter && CheckDynamicNyanko(c.x, c.y)) continue;
			coords.Add(c);
		}
		return coords;
	}
	#endregion

	#region 拡張
	/// <summary>
	/// Opens the rect of a finished extension.
	/// </summary>
	public void ExtendMap(Vector2Int pos, Vector2Int size)
	{
		for (int x = pos.x; x < pos.x + size.x; x++)
			for (int y = pos.y; y < pos.y + size.y; y++)
			{
				var grid = GetMapGrid(new Vector2Int(x, y));
				if (grid != null) grid.m_IsExtended = true;
			}
	}

	/// <summary>
	/// Whether extension area id (the signboard ids of ExtendFieldManager) is open.
	/// </summary>
	public bool HasExtendedArea(int id)
	{
		if (ExtendFieldManager.m_ExtendedFieldIds != null && ExtendFieldManager.m_ExtendedFieldIds.Contains(id)) return true;
		var ext = ExtendAreaManager.GetInstance();
		return ext != null && ext.GetExtendStartTimes().ContainsKey(id);
	}

	public void SetExtendView()
	{
		var bush = GetBushManager();
		if (bush == null || bush.GetSignBoards() == null) return;
		foreach (var signBoard in bush.GetSignBoards())
		{
			if (signBoard != null) signBoard.gameObject.SetActive(signBoard.GetNextExtendId() >= 0);
		}
	}

	/// <summary>
	/// The cliff top (third ground) needs its part when the staircase has been repaired.
	/// </summary>
	public bool IsNecessaryExtension()
	{
		var first = GetFirstMapManager();
		return first != null && first.GetBrokenStaircase() != null && first.GetBrokenStaircase().GetNextExtendId() < 0;
	}

	public bool IsNecessaryExtensionSeaside()
	{
		var first = GetFirstMapManager();
		return first != null && first.GetBrokenSandyBeach() != null && first.GetBrokenSandyBeach().GetNextExtendId() < 0;
	}

	/// <summary>
	/// The cells of the third ground are cleared of keep-out and opened.
	/// </summary>
	public void InitCliffTop()
	{
		foreach (var pair in MapDefaultTypes.m_ThirdGround)
		{
			var grid = GetMapGrid(pair.Key);
			if (grid != null && grid.m_ObjectType == MAP_ID.UNDEVELOPED) grid.m_ObjectType = MAP_ID.NONE;
		}
	}

	public void PlantCliffTop()
	{
		foreach (var grid in m_Grids.Values)
		{
			if (grid.m_Coord.y >= 30 && grid.m_ObjectType == MAP_ID.UNDEVELOPED) grid.m_ObjectType = MAP_ID.NONE;
		}
	}

	public void SetGoddessStatues()
	{
		var grid = GetMapGrid(GameController.GODDESSSTATUES_MAP_COORD);
		if (grid != null && grid.m_ObjectType == MAP_ID.NONE) grid.m_ObjectType = MAP_ID.NOT_GRID;
	}

	public void SetSlope()
	{
		foreach (var pair in MapDefaultTypes.m_SecondGround)
		{
			var grid = GetMapGrid(pair.Key);
			if (grid != null) grid.m_ObjectType = MAP_ID.BRIDGE;
		}
	}

	/// <summary>
	/// The cells of the third ground that are no ground (411) become NOT_GRID.
	/// </summary>
	public void SetNotGrid()
	{
		foreach (var pair in MapDefaultTypes.m_ThirdGround)
		{
			var grid = GetMapGrid(pair.Key);
			if (grid != null && pair.Value == 411) grid.m_ObjectType = MAP_ID.NOT_GRID;
		}
	}

	public void SetGridForSeaside()
	{
		foreach (var grid in m_Grids.Values)
		{
			if (grid.m_Coord.y < 0 && grid.m_ObjectType == MAP_ID.UNDEVELOPED) grid.m_ObjectType = MAP_ID.NONE;
		}
	}
	#endregion

	#region 島の時間, マップオブジェクト
	public long GetLeaveTime() { return m_LeaveTime; }
	public void SetLeaveTime(long leaveTime) { m_LeaveTime = leaveTime; }
	public void UpdateLeaveTime() { m_LeaveTime = DateTime.Now.Ticks; }

	/// <summary>
	/// The island's objects to save: the tram's repair state from its builder.
	/// </summary>
	public MapObjectModel GetMapObjectData()
	{
		var tram = GetTramObject();
		if (tram != null && tram.GetSaveData() != null) m_MapObject.tram = tram.GetSaveData();
		return m_MapObject;
	}

	public void LoadMapObjectData(MapObjectModel model)
	{
		m_MapObject = model;
		var tram = GetTramObject();
		if (tram != null) tram.Load(m_MapObject.tram);
		if (m_MapObject.tram == null) m_MapObject.tram = new MapObjectModel.TramModel();
	}

	/// <summary>
	/// Called once the unlocked functions have loaded. It does nothing: no object on the map waits for them (the tram
	/// stays shown: a tap on it below its level gives the level caution, above it the repair).
	/// </summary>
	public void OnFunctionLoaded()
	{
	}

	/// <summary>
	/// The cruise ship level of island 2 plus offset; NONE without island-2 data.
	/// </summary>
	public static CruiseShipInfo.KIND GetCruiseShipLevel(int offset)
	{
		var saveData = SaveDataManager.GetSaveData();
		if (saveData == null || saveData.m_secondIslandData == null || saveData.m_secondIslandData.cruiseShipInfo == null)
		{
			return CruiseShipInfo.KIND.NONE;
		}
		int level = (int)saveData.m_secondIslandData.cruiseShipInfo.cruiseShipLevel + offset;
		return (CruiseShipInfo.KIND)Mathf.Min(level, (int)CruiseShipInfo.KIND.NUM - 1);
	}
	#endregion
}
