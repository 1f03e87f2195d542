/*
 * Drives one parade car on a grid map. The car either wanders randomly, plans a path back to the
 * parade entrance, or follows a leading car's recorded positions. Each Update runs the step for
 * the current STATE: it lerps between oldPos and targetPos, or fades the car out and back in.
 * positionStack records every cell the car has left, newest first, so trailing cars can replay it
 * with a delay. Init must run before Clear, because Clear reads the ParadeBase that Init fetches
 * from parentDeco. The path-search containers are static and shared by every car.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParadeCarBase : MonoBehaviour {
	public enum STATE : int
	{
		READY,				// 待機
		WAIT,				// 待ち
		ROOT_SEARCH_MOVE,	// ルート探索移動
		TRACE_MOVE,			// 追跡移動
		MOVE_COMPLETE,		// 移動完了
		HIDE,				// 非表示
		HIDE_FINISH,		// 非表示終了
		VISIBLE,			// 発生
		VISIBLE_FINISH,		// 発生終了
		NUM,
	};

	/// <summary>
	/// Length in seconds of both the fade-out (HIDE) and the fade-in (VISIBLE); ExecHide and
	/// ExecVisible divide by it to get fade progress.
	/// </summary>
	public const  float			hideTime 						= 1.0f;

	/// <summary>
	/// Car footprint in cells. It is passed to every map query, sets how many entrance cells are
	/// visited first, and scales follower spacing in GetGotoPosition and CheckWait.
	/// </summary>
	protected int				gridSize						= 1;
	/// <summary>
	/// Seconds one grid step takes; ExecRootSearchMove and ExecTraceMove reach targetPos when
	/// moveTime equals it.
	/// </summary>
	protected float				animeMax						= 1.0f;
	protected Vector3			startPos						= Vector3.zero;
	protected Vector3			targetPos						= Vector3.zero;
	protected Vector3			oldPos							= Vector3.zero;
	protected Vector2Int		targetGrid						= Vector2Int.zero;
	protected Vector2Int		oldGrid							= Vector2Int.zero;
	/// <summary>
	/// Index of the last direction picked by the random walk; -1 after Clear or ClearDir.
	/// </summary>
	protected int				dirIndex						= -1;
	protected float				animeSpeed						= 1.0f;

	/// <summary>
	/// Cells this car has left, newest at index 0, capped at 100 entries in ReqRootSearch; trailing
	/// cars read it through ReqTraceMove.
	/// </summary>
	protected List<PositionData> positionStack					= new List<PositionData>();

	protected CharaAnime		charaAnime						= CharaAnime.Wait;

	/// <summary>
	/// Seats keyed by user index; Clear empties each seat's chara but keeps the entries.
	/// </summary>
	protected Dictionary<int, RideCharacter> rideCharaList		= new Dictionary<int, RideCharacter>();

	public DecopartsManager		parentDeco						= null;
	protected ParadeBase		parade							= null;
	
	public bool					ignoreInitDepth					= false;

	/// <summary>
	/// Rider offsets whose z values UpdateDirection rewrites on every direction change while
	/// m_isNyankoZ is set; all three arrays must then be non-null.
	/// </summary>
	public Vector3[]			nyankoPos						= null;
	public Vector3[]			nyankoPosFront					= null;
	public Vector3[]			nyankoPosBack					= null;
	public float				nyankoZ							= 0.0f;
	public bool					nyankoForceDir					= false;

	public class PositionData
	{
		public Vector2Int 	grid;
		public Vector3		pos;

		public static PositionData Create(Vector2Int grid, Vector3 pos)
		{
			PositionData data = new PositionData();
			data.grid = grid;
			data.pos = pos;
			return data;
		}
	};

	public class RideCharacter
	{
		public Character chara;
		public ParadeCarBase car;
		public int useIndex;
		public int rideIndex;

		public static RideCharacter Create(Character chara, ParadeCarBase car, int useIndex, int rideIndex)
		{
			RideCharacter data = new RideCharacter();
			data.chara = chara;
			data.car = car;
			data.useIndex = useIndex;
			data.rideIndex = rideIndex;
			return data;
		}

		public Vector3 GetNyankoPos()
		{
			if (car == null)
				return Vector3.zero;

			// Back and BackRight facings use the back seat table, Left and Right use the front
			// one; rideIndex must be inside the chosen array.
			if (car.IsVTurn())
				return car.nyankoPosBack[rideIndex];
			else
				return car.nyankoPosFront[rideIndex];
		}
	};

	protected STATE				state							= STATE.READY;
	protected float				moveTime						= 0.0f;
	protected float				waitTime						= 0.0f;
	protected bool				comeBackFlag					= false;
	protected int				carNumber						= 0;
	protected int				delayCount						= 0;
	protected bool				depthFlag						= false;
	protected float				depthVal						= 0.0f;
	[SerializeField]
	private bool				m_isNyankoZ						= true;

	protected Character.DIRECTION defDirection					= Character.DIRECTION.Left;
	protected Character.DIRECTION nowDirection					= Character.DIRECTION.Left;

	[SerializeField]
	private CharaAnime			m_defaultAnime					= CharaAnime.Wait;

	protected Vector3			m_moveOffset					= Vector3.zero;
	protected Vector3			m_paradeOffset					= Vector3.zero;

	/// <summary>
	/// The path-search open list is keyed by estimated total cost, and nodes with the same key are
	/// chained through NODE.next; it and visitedList are static, so every car shares them and they
	/// are emptied at the end of each CalculatePath.
	/// </summary>
	private static SortedDictionary <int, CharacterStateBase.NODE> nodes = new SortedDictionary <int, CharacterStateBase.NODE>();
	private static Dictionary<Vector2Int, CharacterStateBase.VISITED> visitedList = new Dictionary <Vector2Int, CharacterStateBase.VISITED>();
	private static ObjectCacheManager <CharacterStateBase.NODE> nodePool = new ObjectCacheManager <CharacterStateBase.NODE> ();
	private static ObjectCacheManager <CharacterStateBase.VISITED> visitedPool = new ObjectCacheManager<CharacterStateBase.VISITED> ();

	private List<CharacterStateBase.PATH> paths = new List<CharacterStateBase.PATH>();
	private int pathIndex;

	/// <summary>
	/// Drops all pooled and queued search objects shared by every car.
	/// </summary>
	public static void ClearParams()
	{
		nodePool.Clear ();
		visitedPool.Clear ();
		nodes.Clear ();
		visitedList.Clear ();
	}

	public void Init(int number, Character.DIRECTION dir, Vector3 pos, bool colorFlag)
	{
		charaAnime = m_defaultAnime;

		// The parade is looked up only once; later Init calls keep the first ParadeBase found.
		if (parentDeco != null && parade == null)
		{
			parade = parentDeco.GetComponent <ParadeBase>();
		}

		startPos = pos;
		transform.localPosition = startPos;

		carNumber = number;
		defDirection = dir;

		// Spreads cars in depth by number, for example car 0 gets -0.1, car 1 gets 0 and car 2
		// gets 0.1.
		depthVal = -0.1f * (2 - (carNumber + 1));

		Clear();

		if (!ignoreInitDepth)
		{
			Vector3 pos2 = startPos;
			pos2.z = depthVal;
			transform.localPosition = pos2;
		}
		else
		{
			// With ignoreInitDepth the spread uses the real car count instead, for example car 0
			// of 4 cars gets -0.3, and z is left as given in pos.
			depthVal = -0.1f * (parade.paradeCars.Length - (carNumber + 1));
			transform.localPosition = startPos;
		}

		if (colorFlag)
		{
			ClearSpriteColor ();
		}
	}

	/// <summary>
	/// Resets the car to READY at startPos with its move, wait and delay counters zeroed; ExecHide
	/// also calls this at the end of a fade.
	/// </summary>
	public void Clear()
	{
		state = STATE.READY;

		oldPos = Vector3.zero;
		oldGrid = parade.GetBasePos();
		targetPos = Vector3.zero;
		targetGrid = parade.GetBasePos();
		moveTime = 0.0f;
		waitTime = 0.0f;
		dirIndex = -1;
		comeBackFlag = false;
		animeSpeed = 1.0f;
		delayCount = 0;
		depthFlag = false;
		nowDirection = defDirection;
		charaAnime = m_defaultAnime;

		transform.localPosition = startPos;

		UpdateNormalize ();

		positionStack.Clear();

		// Only the characters are dropped, so SetCharacterList can seat them again under the same
		// keys.
		foreach (var item in rideCharaList)
		{
			item.Value.chara = null;
		}

		bool isReverse = parade.IsEntranceReverse ();
		bool isTurned = parade.IsTurned ();
		// Reverse entrance flips the turned flag: an offset of (1,0) makes the car face Right and
		// (0,-1) makes it face Left in UpdateDirection.
		bool turned = isReverse ? !isTurned : isTurned;
		if (turned)
		{
			UpdateDirection(Vector2Int.zero, new Vector2Int(1, 0));
		}
		else
		{
			UpdateDirection(Vector2Int.zero, new Vector2Int(0, -1));
		}
		
		ClearBase ();
	}

	public void SetGridSize(int size)
	{
		gridSize = size;
	}

	public void SetAnimeTime(float time)
	{
		animeMax = time;
	}

	public RideCharacter CheckRideChara(int userIndex)
	{
		// Returns the seat for userIndex, or null when the key is absent or the list is empty.
		for (int j = 0;j < rideCharaList.Count;j++)
		{
			if (rideCharaList.ContainsKey (userIndex))
			{
				return rideCharaList [userIndex];
			}
		}
		return null;
	}

	public bool CheckRideChara()
	{
		foreach (var item in rideCharaList)
		{
			if (item.Value.chara != null)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsState(ParadeCarBase.STATE sta)
	{
		if (state == sta)
			return true;

		return false;
	}

	void Update()
	{
		// READY, WAIT, HIDE_FINISH and VISIBLE_FINISH have no per-frame step here, so the car
		// stays where it is until a Req call changes state.
		switch (state)
		{
			case STATE.ROOT_SEARCH_MOVE:
			{
				ExecRootSearchMove ();
				break;
			}
			case STATE.TRACE_MOVE:
			{
				ExecTraceMove ();
				break;
			}
			case STATE.HIDE:
			{
				ExecHide ();
				break;
			}
			case STATE.VISIBLE:
			{
				ExecVisible ();
				break;
			}
			case STATE.MOVE_COMPLETE:
			{
				ExecMoveComplete ();
				break;
			}
		}

		UpdateBase ();
	}

	public bool IsHTurn()
	{
		// Horizontal flip: Back or Left is flipped only with a reversed entrance, and Right or
		// BackRight is flipped only without one.
		if (nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.Left)
		{
			if (parade.IsEntranceReverse ())
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			if (parade.IsEntranceReverse ())
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}

	public bool IsVTurn()
	{
		// Only Left and Right count as non-vertical; every other facing returns true.
		if (nowDirection == Character.DIRECTION.Left || nowDirection == Character.DIRECTION.Right)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	public List<PositionData> GetPositionStack()
	{
		return positionStack;
	}

	public Character.DIRECTION GetNowDirection()
	{
		return nowDirection;
	}

	/// <summary>
	/// Map-space position of the car: the parent decoration's offset is added and the parade offset
	/// removed, so GetNearCoord can map it to a cell.
	/// </summary>
	Vector3 GetPosition()
	{
		if (parentDeco != null)
		{
			return parentDeco.transform.localPosition + transform.localPosition - m_paradeOffset;
		}

		return transform.localPosition - m_paradeOffset;
	}

	public bool IsMoving()
	{
		// WAIT and MOVE_COMPLETE count as moving, so the car keeps its dynamic map footprint
		// between steps.
		if (state == STATE.ROOT_SEARCH_MOVE || state == STATE.TRACE_MOVE || state == STATE.WAIT || state == STATE.MOVE_COMPLETE)
			return true;

		return false;
	}

	public void UpdateDynamicHit(bool clear = false)
	{
		if (!IsMoving ())
		{
			return;
		}

		// The old cell is removed before the target cell is marked, so the car does not stay
		// registered on both.
		if (clear)
		{
			MapController.sInstance.RemoveDynamicDecoMap (oldGrid.x, oldGrid.y, gridSize, gameObject);
		}

		MapController.sInstance.SetDynamicDeco (targetGrid.x, targetGrid.y, gridSize, gameObject, true, false);
	}

	/// <summary>
	/// Maps a grid step to a facing. For example (1,0) gives Right, (-1,0) gives Back, (-1,1) gives
	/// BackRight, (1,1) gives Left, (0,-1) gives Left, and a zero offset keeps the default Left.
	/// </summary>
	public void UpdateDirection(Vector2Int old, Vector2Int now, bool forceDir = false)
	{
		Character.DIRECTION dir = Character.DIRECTION.Left;

		Vector2Int areaOffset = now - old;

		bool isChange = false;

		if (areaOffset.x < 0)
			dir = Character.DIRECTION.Back;
		else if (areaOffset.x > 0)
			dir = Character.DIRECTION.Right;

		if (areaOffset.y > 0)
		{
			if (areaOffset.x <= 0)
				dir = Character.DIRECTION.BackRight;
			else
				dir = Character.DIRECTION.Left;
		}
		else if (areaOffset.y < 0)
		{
			if (areaOffset.x <= 0)
				dir = Character.DIRECTION.Left;
			else
				dir = Character.DIRECTION.Right;
		}

		if (m_isNyankoZ)
		{
			// Back-facing cars give rider i the z value nyankoZ - 0.01*(i+1). With 3 riders that
			// is -0.01, -0.02 and -0.03 below nyankoZ.
			if (dir == Character.DIRECTION.Back || dir == Character.DIRECTION.BackRight)
			{
				for (int n = nyankoPos.Length - 1; n >= 0; n--)
				{
					nyankoPos[n].z = nyankoZ - 0.01f * (n + 1);
				}

				for (int n = nyankoPosFront.Length - 1; n >= 0; n--)
				{
					nyankoPosFront[n].z = nyankoZ - 0.01f * (n + 1);
				}

				for (int n = nyankoPosBack.Length - 1; n >= 0; n--)
				{
					nyankoPosBack[n].z = nyankoZ - 0.01f * (n + 1);
				}
			}
			// Side-facing cars reverse that order with nyankoZ - 0.01*(len-i+1). With 3 riders
			// that is -0.04, -0.03 and -0.02.
			if (dir == Character.DIRECTION.Left || dir == Character.DIRECTION.Right)
			{
				for (int i = 0; i < nyankoPos.Length; i++)
				{
					nyankoPos[i].z = nyankoZ - 0.01f * (nyankoPos.Length - i + 1);
				}

				for (int i = 0; i < nyankoPosFront.Length; i++)
				{
					nyankoPosFront[i].z = nyankoZ - 0.01f * (nyankoPosFront.Length - i + 1);
				}

				for (int i = 0; i < nyankoPosBack.Length; i++)
				{
					nyankoPosBack[i].z = nyankoZ - 0.01f * (nyankoPosBack.Length - i + 1);
				}
			}
		}

		if (nowDirection != dir)
		{
			isChange = true;
			nowDirection = dir;
		}

		// The sprite and animation hooks run on every call; OnDirectionChanged runs only when the
		// facing actually changed.
		UpdateSprite();

		UpdateCharaAnime(forceDir);

		if (isChange)
		{
			OnDirectionChanged();
		}
	}

	/// <summary>
	/// True when the car can move from the parade base to the entrance cell numbered length, given
	/// the parade's ignore list.
	/// </summary>
	private bool CheckEntrance(int length)
	{
		if (parade == null)
			return false;

		Vector2Int entrance = parade.GetEntrancePos(length);
		if (!MapController.sInstance.IsDecoMovable (gameObject, parade.GetBasePos(), entrance, gridSize, parade.GetIgnoreList()))
		{
			return false;
		}

		return true;
	}

	public void ClearDir()
	{
		dirIndex = -1;
	}

	public bool ReqHide(bool force = false)
	{
		// The force argument is not read; any state is switched to HIDE and the fade restarts from
		// zero.
		moveTime = 0.0f;

		state = STATE.HIDE;

		return true;
	}

	public bool ReqRootSearch()
	{
		// Fixed offset added to every target position computed from a map coordinate.
		Vector3 offset = new Vector3(0.0f, -0.7f, 0.0f);
		if (state != STATE.READY && state != STATE.WAIT && state != STATE.MOVE_COMPLETE)
		{
			return false;
		}

		// Entrance phase: until gridSize cells are stacked, the car steps out through entrance
		// cells 1..gridSize in order. For example, with gridSize 2, stack counts 0 and 1 take it
		// to entrances 1 and 2.
		if (positionStack.Count <= gridSize - 1)
		{
			if (!CheckEntrance (positionStack.Count + 1))
			{
				return false;
			}

			Vector2Int current;
			if (positionStack.Count <= 0)
			{
				current = parade.GetBasePos ();
			} else
			{
				current = MapController.sInstance.GetNearCoord (GetPosition ());
			}

			moveTime = 0.0f;
			oldPos = transform.localPosition - m_moveOffset;
			oldGrid = current;
			targetGrid = parade.GetEntrancePos(positionStack.Count + 1);
			targetPos = MapController.sInstance.GetPositionByCoord (targetGrid) - parentDeco.transform.localPosition + offset;

			state = STATE.ROOT_SEARCH_MOVE;
			
			positionStack.Insert (0, PositionData.Create (oldGrid, oldPos));

			RootSearchAction ();

			UpdateDepth ();
			UpdateDirection (oldGrid, targetGrid);

			return true;
		}

		// Free phase: the car wanders randomly. When comeBackFlag is set, it asks CalculatePath
		// for the first step toward entrance 1 instead, and it stops once it stands on that
		// entrance.
		Vector2Int cur = MapController.sInstance.GetNearCoord (GetPosition ());
		// The chosen direction is kept in a local and only stored in dirIndex once the move really
		// starts.
		int dirIdx = dirIndex;

		Vector2Int next;
		Vector2Int target = parade.GetEntrancePos (1);
		if (!comeBackFlag)
		{
			next = _GetRandomAdjustGrid (cur, ref dirIdx);
		}
		else
		{
			if (cur == target)
			{
				return false;
			}
			next = CalculatePath (targetGrid, target);
		}

		// A blocked or invalid next cell sets a half-second wait. That wait counts down only on
		// later calls that find a valid cell.
		if (next == Vector2Int.minValue)
		{
			waitTime = 0.5f;

			return false;
		}

		if (!MapController.sInstance.IsValidGrid (next))
		{
			waitTime = 0.5f;

			return false;
		}

		waitTime -= Time.deltaTime;

		if (waitTime > 0.0f)
		{
			return false;
		}

		dirIndex = dirIdx;
		waitTime = 0.0f;

		moveTime = 0.0f;
		oldPos = transform.localPosition - m_moveOffset;
		oldGrid = cur;
		// oldPos has m_moveOffset removed because UpdateNormalize adds it back after each lerp.
		targetPos = MapController.sInstance.GetPositionByCoord (next) - parentDeco.transform.localPosition + offset;

		state = STATE.ROOT_SEARCH_MOVE;
		targetGrid = next;

		RootSearchAction ();

		UpdateDepth ();
		UpdateDynamicHit (true);
		UpdateDirection (oldGrid, targetGrid);

		// The cell just left is pushed at the front so followers can read it by delay index.
		positionStack.Insert (0, PositionData.Create (oldGrid, oldPos));

		// Keeps only the newest 100 cells; a follower whose delay exceeds this gets null from
		// GetGotoPosition.
		if (positionStack.Count > 100)
		{
			positionStack.RemoveRange(100, positionStack.Count - 100);
		}

		return true;
	}

	/// <summary>
	/// Depth normalization is turned off while the cell being left is on the parade's ignore list.
	/// </summary>
	private void UpdateDepth()
	{
		var ignoreList = parade.GetIgnoreList();

		depthFlag = true;
		for (int i = 0; i < ignoreList.Count; i++)
		{
			if (ignoreList [i] == oldGrid)
			{
				depthFlag = false;
			}
		}
	}

	/// <summary>
	/// Moves a trailing car to the entry delayCount - 1 of a leader's stack, and fails when that
	/// entry is missing, the car is busy, or the cell is not movable.
	/// </summary>
	public bool ReqTraceMove(List<PositionData> stack)
	{
		PositionData getData = GetGotoPosition(stack, delayCount);
		if (getData == null)
		{
			return false;
		}

		if (state != STATE.READY && state != STATE.WAIT && state != STATE.MOVE_COMPLETE)
		{
			return false;
		}

		if (!MapController.sInstance.IsDecoMovable (gameObject, getData.grid, getData.grid, gridSize, parade.GetIgnoreList()))
		{
			return false;
		}

		moveTime = 0.0f;
		oldPos = transform.localPosition - m_moveOffset;
		// A trace move starts from the previous target cell rather than the cell nearest the
		// current position.
		oldGrid = targetGrid;
		targetPos = getData.pos;
		targetGrid = getData.grid;
		RootSearchAction ();

		UpdateDepth ();
		UpdateDynamicHit (true);

		// From READY with nyankoForceDir, the facing comes from the position delta with x negated.
		// For example, a target to the right and higher gives offset (-1,1), which is BackRight.
		if (nyankoForceDir && state == STATE.READY)
		{
			Vector2Int forceOffset = Vector2Int.zero;
			if (targetPos.x > oldPos.x)
			{
				forceOffset.x = -1;
			}
			else if (targetPos.x < oldPos.x)
			{
				forceOffset.x = 1;
			}

			if (targetPos.y > oldPos.y)
			{
				forceOffset.y = 1;
			}
			else if (targetPos.y < oldPos.y)
			{
				forceOffset.y = -1;
			}
			UpdateDirection (Vector2Int.zero, forceOffset, nyankoForceDir);
		}
		else
		{
			UpdateDirection (oldGrid, targetGrid);
		}

		state = STATE.TRACE_MOVE;

		return true;
	}

	PositionData GetGotoPosition(List<PositionData> stack, int delay)
	{
		if (stack == null)
			return null;
		
		// delay is 1-based. For example, delay 3 reads stack[2]. Car 1 with gridSize 2 gets null
		// until delay reaches 2.
		int idx = delay - 1;

		if (stack.Count <= idx || idx < 0
			|| (delay < carNumber * gridSize))
		{
			return null;
		}

		return stack [idx];
	}

	/// <summary>
	/// With depthFlag, the parade normalizes the position. Cars of size 2 or more facing Back or
	/// BackRight take their z from a point shifted 2 cells sideways and 1 up. Without depthFlag, z
	/// is pinned to depthVal.
	/// </summary>
	void UpdateNormalize()
	{
		if (depthFlag)
		{
			Vector3 offset = Vector3.zero;
			if (gridSize >= 2)
			{
				if (nowDirection == Character.DIRECTION.Back)
				{
					offset.x = -2.0f;
					offset.y = 1.0f;
				}

				if (nowDirection == Character.DIRECTION.BackRight)
				{
					offset.x = 2.0f;
					offset.y = 1.0f;
				}
			}

			Vector3 offset2 = parade.NormalizePositionOnMap(transform.localPosition + offset) + m_moveOffset;
			Vector3 noroffset2 = parade.NormalizePositionOnMap(transform.localPosition) + m_moveOffset;
			noroffset2.z = offset2.z;
			transform.localPosition = noroffset2;
		}
		else
		{
			Vector3 offset2 = transform.localPosition + m_moveOffset;
			offset2.z = depthVal;
			transform.localPosition = offset2;
		}
	}

	private void ExecRootSearchMove()
	{
		moveTime += Time.deltaTime;

		// moveTime is clamped so the lerp ends exactly on targetPos before MOVE_COMPLETE is set.
		if (moveTime >= animeMax)
		{
			moveTime = animeMax;
		}

		transform.localPosition = Vector3.Lerp (oldPos, targetPos, moveTime / animeMax);

		UpdateNormalize ();

		if (moveTime >= animeMax)
		{
			state = STATE.MOVE_COMPLETE;
		}
	}

	private void ExecTraceMove()
	{
		moveTime += Time.deltaTime;

		if (moveTime >= animeMax)
		{
			moveTime = animeMax;
		}

		transform.localPosition = Vector3.Lerp (oldPos, targetPos, moveTime / animeMax);

		UpdateNormalize ();

		if (moveTime >= animeMax)
		{
			state = STATE.MOVE_COMPLETE;
		}
	}

	private void ExecHide()
	{
		Color col = Color.white;
		col.a = 0.0f;

		moveTime += Time.deltaTime;

		if (moveTime >= hideTime)
		{
			moveTime = hideTime;
		}

		// Passes fade progress from 0 to 1 to the sprite hook, together with a transparent white.
		SetSpriteColor (col, moveTime / hideTime);

		if (moveTime >= hideTime)
		{
			// Clear sets READY, so VISIBLE must be assigned after it or the fade-in would never
			// run.
			Clear ();
			moveTime = 0.0f;
			state = STATE.VISIBLE;
		}
	}

	private void ExecVisible()
	{
		Color col = Color.white;
		col.a = 0.0f;

		moveTime += Time.deltaTime;

		if (moveTime >= hideTime)
		{
			moveTime = hideTime;
		}

		// Progress runs from 1 back to 0, the reverse of ExecHide. VISIBLE_FINISH has no Update
		// step, so the car rests there.
		SetSpriteColor (col, 1.0f - moveTime / hideTime);

		if (moveTime >= hideTime)
		{
			moveTime = 0.0f;
			state = STATE.VISIBLE_FINISH;
		}
	}

	protected virtual void ExecMoveComplete()
	{
	}

	public CharaAnime GetCharaAnime ()
	{
		return charaAnime;
	}

	public void SetRideCharaList(Character chara, int userIndex, int rideIndex)
	{
		// Dictionary.Add throws if userIndex is already seated.
		rideCharaList.Add(userIndex, RideCharacter.Create(chara, this, rideIndex, rideIndex));
	}

	public void SetCharacterList(Character chara, int userIndex)
	{
		if (!rideCharaList.ContainsKey(userIndex))
			return;

		rideCharaList [userIndex].chara = chara;
	}

	public bool CheckCharacterList()
	{
		foreach (var item in rideCharaList)
		{
			if (item.Value.chara != null)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Best-first grid search from current to target that returns the first cell of the cheapest
	/// path found, or Vector2Int.minValue if no path exists. Ties in cost go to the route with
	/// fewer turns.
	/// </summary>
	private Vector2Int CalculatePath (Vector2Int current, Vector2Int target)
	{
		Vector2Int[] offsets = CharacterStateBase.DirectionGridOffset4;

		// The start cell's prevPos is ignorePos; path rebuilding stops at current before reaching
		// it. Add requires the shared dictionaries to be empty, which the cleanup at the end of
		// each call ensures.
		visitedList.Add(current, _AcquireVisited(0, CharacterStateBase.ignorePos, 0, false, false));
		nodes.Add(0 , _AcquireNode(current, 0, 0, -1));

		PathClear();

		bool isGoal = false;

		while (!isGoal && nodes.Count > 0)
		{
			var node = CharacterStateBase.Dequeue<int, CharacterStateBase.NODE>(nodes).Value;

			// 次が無くなるまでキューの内容を処理
			do
			{
				var pos = node.pos;

				// ゴール
				if (pos == target)
				{
					_ReleaseNode(node);
					// Follows prevPos links back from target, so paths is filled in reverse and is
					// flipped before returning.
					while (pos != current)
					{
						var visited = visitedList[pos];
						PathAdd(new CharacterStateBase.PATH (pos,  visited.jump, visited.slope));
						pos = visited.prevPos;
					}
					isGoal = true;
					break;
				}

				// 上下左右を調べる
				for (var direction = 0; direction <= offsets.Length; ++direction)
				{
					Vector2Int next = new Vector2Int();
					var checkSlope = (direction == offsets.Length);

					if (!checkSlope)
					{
						next = pos + offsets[direction];
					}
					else
					{
						continue;
					}

					if (!MapController.sInstance.IsDecoMovable (gameObject, pos, next, gridSize, null))
					{
						continue;
					}
					
					int cost;
					int corner;

					if (direction != offsets.Length)
					{
						cost = node.cost + CharacterStateBase.MoveCostTable[direction];
						// Each change of direction from the parent node adds a corner.
						corner = node.corner + ((node.fromDirection == direction) ? 0 : 1);
					}
					else
					{
						cost = node.cost;
						corner = node.corner + 1;
					}
					
					CharacterStateBase.VISITED visited;

					if (visitedList.TryGetValue(next, out visited))
					{
						// A neighbour already reached more cheaply, or at equal cost with fewer
						// corners, is not expanded again.
						if (visited.cost < cost || (visited.cost == cost && visited.corner < corner))
						{
							continue;
						}

						visited.cost = cost;										// コストの更新
						visited.corner = corner;
						visited.prevPos = pos;
						visited.jump = false;
						visited.slope = checkSlope;
					}
					else
					{
						visited = _AcquireVisited(cost, pos, corner, false, checkSlope);
						visitedList.Add(next, visited);
					}

					var child = _AcquireNode(next, cost, corner, direction);
					// Queue key is cost so far plus the heuristic from next to target; nodes with
					// an equal key are linked behind the node already stored.
					int h = cost + CharacterStateBase.CalculateHCost(next, target);
					
					CharacterStateBase.NODE sameCostNode;
					if (nodes.TryGetValue(h, out sameCostNode))
					{
						child.next = sameCostNode.next;
						sameCostNode.next = child;
					}
					else
					{
						nodes.Add(h, child);
					}
				}

				// 現在のノードを開放
				var removal = node;
				node = node.next;
				_ReleaseNode(removal);
			}
			while (node != null);
		}

		// ノードを解放
		foreach (var n in nodes.Values)
		{
			for (var node = n; node != null;)
			{
				var next = node.next;
				_ReleaseNode(node);
				node = next;
			}
		}

		// visitedを解放
		foreach (var visited in visitedList.Values)
		{
			_ReleaseVisited(visited);
		}

		nodes.Clear();				// ノードキューをクリア
		visitedList.Clear();		// visitedをクリア

		if (PathEmpty()) return Vector2Int.minValue;

		paths.Reverse();

		return paths [0].coord;
	}

	/*
	 * 次にいけるグリッドを法則性無しに決める
	 */
	private Vector2Int _GetRandomAdjustGrid(Vector2Int currentCoord, ref int beforeDirectionIndex)
	{
		Vector2Int[] directionGridOffset = CharacterStateBase.DirectionGridOffset4;

		int[] selectableDirections = new int[directionGridOffset.Length];
		int selectableCount = 0;

		bool[] slopeCheck = new bool [directionGridOffset.Length];

		// 選択できる方向をピックアップ
		for (var direction = 0; direction < directionGridOffset.Length; ++direction)
		{
			if (beforeDirectionIndex == CharacterStateBase.OppsiteDirectionIndex[direction])
			{
				continue;
			}

			Vector2Int next = currentCoord + directionGridOffset[direction];

			if (!MapController.sInstance.IsDecoMovable (gameObject, currentCoord, next, gridSize, null))
			{
				continue;
			}

			slopeCheck [selectableCount] = false;
			selectableDirections[selectableCount] = direction;
			++selectableCount;
		}

		if (selectableCount == 0)
		{
			return Vector2Int.minValue;
		}

		int selectIndex = UnityEngine.Random.Range(0, selectableCount);
		beforeDirectionIndex = selectableDirections[selectIndex];

		return currentCoord + directionGridOffset[beforeDirectionIndex];
	}

	public bool CheckWait()
	{
		// A car waits until its delay reaches (carNumber+1)*gridSize. For example, car 1 with
		// gridSize 2 waits for 4.
		if (delayCount >= (carNumber + 1) * gridSize)
			return true;

		return false;
	}

	public void AddDelayCount()
	{
		delayCount += 1;
	}

	public void DecDelayCount()
	{
		delayCount -= 1;
	}

	public int GetCarNumber()
	{
		return carNumber;
	}

	/// <summary>
	/// Pooled nodes are fully reset here, including next, so reused chains never keep old links.
	/// </summary>
	private static CharacterStateBase.NODE _AcquireNode(Vector2Int pos, int cost, int corner, int fromDirection)
	{
		var node = nodePool.Acquire();

		node.pos = pos;
		node.cost = cost;
		node.corner = corner;
		node.fromDirection = fromDirection;
		node.next = null;

		return node;
	}

	private static void _ReleaseNode(CharacterStateBase.NODE node)
	{
		nodePool.Release(node);
	}

	private static CharacterStateBase.VISITED _AcquireVisited(int cost, Vector2Int prevPos, int corner, bool jump, bool slope)
	{
		var visited = visitedPool.Acquire();
		visited.cost = cost;
		visited.prevPos = prevPos;
		visited.corner = corner;
		visited.jump = jump;
		visited.slope = slope;

		return visited;
	}

	private static void _ReleaseVisited(CharacterStateBase.VISITED visited)
	{
		visitedPool.Release(visited);
	}

	private bool PathEmpty()
	{
		// pathIndex is a read cursor; the list counts as empty once the cursor reaches its end.
		return paths.Count <= pathIndex;
	}

	private void PathClear()
	{
		paths.Clear();
		pathIndex = 0;
	}

	private CharacterStateBase.PATH PathPeek()
	{
		return paths[pathIndex];
	}

	private void PathAdd(CharacterStateBase.PATH path)
	{
		paths.Add(path);
	}

	private CharacterStateBase.PATH PathPop()
	{
		return paths[pathIndex++];
	}

	/// <summary>
	/// Hooks below are empty here; subclasses supply sprite, animation and per-frame behaviour.
	/// </summary>
	public virtual void ClearBase()
	{
	}

	public virtual void RootSearchAction()
	{
	}

	public virtual void ClearSpriteColor()
	{
	}

	public virtual void SetSpriteColor(Color col, float per)
	{
	}

	public virtual void UpdateSprite()
	{
	}

	public virtual void UpdateCharaAnime(bool force = false)
	{
	}

	public virtual void UpdateBase()
	{
	}

	public virtual void OnMoveStart()
	{
	}

	protected virtual void OnDirectionChanged()
	{
	}
}
