/*
 * Tracks one area's extension timer and reports when it ends. Initialize stores the id, grid cell,
 * saved start time, duration and whether the area may extend at all, and UpdateCanExtend asks
 * MapController whether any edge-neighbouring cell is valid. After OnExtendStart or a saved start
 * time sets m_StartTime, OnUpdate polls the elapsed time, calls every registered handler with the
 * id, spawns the manager's particle and destroys the object. The GrowMeterObjBase overrides give
 * the meter the same remaining and total times.
 */
using UnityEngine;
using System;

/// <summary>
/// 島2の拡張エリアのブッシュ。コインを払うと開拓が始まり、時間が来ると土地を広げて消える。
/// 開拓開始時間は -1 が未開始、それ以外が開始時刻(Ticks)。
/// </summary>
public class ExtendAreaObject : GrowMeterObjBase
{
	public enum Type
	{
		Disable,	// 隣が開拓されていないので広げられない
		Enable,		// 広げられる
		Extending,	// 開拓中
	}

	[SerializeField] private Vector2Int m_GridSize = new Vector2Int(5, 3);	// 広がる大きさ(マス)

	private int m_ID;
	private Vector2Int m_GridPos;
	private long m_StartTime = -1;
	private long m_ExtendTimeSec;
	private bool m_CanExtendArea;
	/// <summary>
	/// m_CanExtendArea is the fixed permission from Initialize, and m_CanExtend is the neighbour
	/// test that UpdateCanExtend recomputes and CanExtend reads.
	/// </summary>
	private bool m_CanExtend;
	private Action<int> m_OnExtend;

	public void Initialize(int id, Vector2Int pos, long startTime, long extendTimeSec, bool canExtendArea)
	{
		m_ID = id;
		m_GridPos = pos;
		m_StartTime = startTime;
		m_ExtendTimeSec = extendTimeSec;
		m_CanExtendArea = canExtendArea;
	}

	public void RegisterOnExtend(Action<int> onExtend)
	{
		// Handlers add up with +=, so registering the same one twice makes it run twice when the
		// area finishes.
		m_OnExtend += onExtend;
	}

	public int GetID() { return m_ID; }
	public Vector2Int GetGridPos() { return m_GridPos; }
	public Vector2Int GetGridSize() { return m_GridSize; }
	public long GetExtendStartTime() { return m_StartTime; }
	public bool IsExtending() { return m_StartTime >= 0; }

	public long GetExtendRestTime()
	{
		if (!IsExtending())
		{
			return m_ExtendTimeSec;
		}
		// The result is the duration minus the elapsed time, floored at 0, so 600 s with 650
		// elapsed gives 0, not -50.
		return Math.Max(0, m_ExtendTimeSec - GameController.GetDiffTime(m_StartTime));
	}

	public Type CanExtend()
	{
		// Extending wins over the neighbour test, so an area that is already extending never
		// reports Disable.
		if (IsExtending())
		{
			return Type.Extending;
		}
		return m_CanExtend ? Type.Enable : Type.Disable;
	}

	/// <summary>
	/// 開拓できるのは、表の上で拡張領域であり、まわりのマスが一つでも開いている時
	/// </summary>
	public void UpdateCanExtend()
	{
		// This is reset first so that either early return leaves the area Disable.
		m_CanExtend = false;
		if (!m_CanExtendArea || MapController.I == null)
		{
			return;
		}
		// The area spans x from pos.x - (width - 1) to pos.x and y from pos.y to pos.y + height - 1.
		int minX = m_GridPos.x - (m_GridSize.x - 1), maxX = m_GridPos.x;
		int minY = m_GridPos.y, maxY = m_GridPos.y + m_GridSize.y - 1;
		for (int x = minX - 1; x <= maxX + 1 && !m_CanExtend; x++)
		{
			for (int y = minY - 1; y <= maxY + 1; y++)
			{
				bool inside = minX <= x && x <= maxX && minY <= y && y <= maxY;
				// Diagonal ring cells are skipped so only edge neighbours count. With the 5x3
				// default at (10,0), x runs 6..10 and y 0..2, so (5,0) is tested while (5,-1) is
				// skipped.
				bool corner = (x < minX || x > maxX) && (y < minY || y > maxY);
				if (!inside && !corner && MapController.I.IsValidGrid(new Vector2Int(x, y)))
				{
					m_CanExtend = true;
					break;
				}
			}
		}
	}

	public void OnTapped()
	{
		Animation anim = GetComponent<Animation>();
		if (anim != null && anim.GetClip("DecopartsTap") != null)
		{
			anim.Play("DecopartsTap");
		}
	}

	public void OnTapCanceled()
	{
		Animation anim = GetComponent<Animation>();
		if (anim != null)
		{
			// Stop halts every clip on this Animation, not only the tap clip.
			anim.Stop();
		}
	}

	public void OnExtendStart()
	{
		m_StartTime = GameController.GetNowTime();
	}

	/// <summary>
	/// ルビーで時間を飛ばす。次の更新で開拓が終わる
	/// </summary>
	public void SkipTime()
	{
		if (IsExtending())
		{
			// The start moves back by the duration plus one second in ticks, so the elapsed time
			// exceeds the duration and OnUpdate's strict test passes. For 600 s the start becomes
			// now minus 601 s.
			m_StartTime = GameController.GetNowTime() - (m_ExtendTimeSec + 1) * TimeSpan.TicksPerSecond;
		}
	}

	public void SendSkipActionLog(bool isSkipAll, string useRuby)
	{
		// With isSkipAll every area whose extension still has time left is skipped together.
		int skipCount = 0;
		if (isSkipAll)
		{
			foreach (ExtendAreaObject area in FindObjectsOfType<ExtendAreaObject>())
			{
				if (area.IsExtending() && area.GetExtendRestTime() > 0) skipCount++;
			}
		}
		else
		{
			skipCount = 1;
		}
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_extendfield.ToString(), "ExtendField2_" + m_ID, gameObject.name, skipCount, useRuby);
	}

	/// <summary>
	/// ExtendAreaManager から毎フレーム呼ばれる。時間が来たら開拓完了を知らせ、演出を出して消える
	/// </summary>
	public void OnUpdate()
	{
		// The area finishes only when the elapsed time is strictly above the duration and not on a
		// friend's island, so an exact match waits one more poll.
		if (!IsExtending() || FriendIslandController.In() || GameController.GetDiffTime(m_StartTime) <= m_ExtendTimeSec)
		{
			return;
		}
		// It is cleared before the handlers run, so they already see the area as idle.
		m_StartTime = -1;
		if (m_OnExtend != null)
		{
			m_OnExtend(m_ID);
		}
		UnityEngine.Object prefab = EL_Singleton<ExtendAreaManager>.GetInstance().GetParticlePrefab();
		if (prefab != null)
		{
			GameObject particle = (GameObject)Instantiate(prefab);
			// The particle goes under this object's parent, so it outlives the Destroy below.
			particle.transform.parent = transform.parent;
			particle.transform.localPosition = transform.localPosition;
		}
		Destroy(gameObject);
	}

	public override bool IsFinished() { return IsExtending() && GetExtendRestTime() <= 0; }
	public override long GetRestTime() { return GetExtendRestTime(); }
	public override long GetGrowTime() { return m_ExtendTimeSec; }
}
