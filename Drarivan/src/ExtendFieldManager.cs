using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 島1の拡張看板 (and the broken bridge, staircase and sandy beach). Signboard n opens the fields n*5 .. n*5+4 one after
/// another; each is paid with coins, takes its time and then joins m_ExtendedFieldIds, the list the save data keeps.
/// </summary>
public class ExtendFieldManager : MonoBehaviour
{
	/// <summary>
	/// 拡張済みのフィールドID.
	/// </summary>
	public static List<int> m_ExtendedFieldIds = new List<int>();

	/// <summary>
	/// Where the extending cats come from and go back to.
	/// </summary>
	public static Vector3 m_ExtendCharaCreatePoint = new Vector3(-30f, -20f, -20f);

	/// <summary>
	/// 拡張作業をするゲートにゃんこの色.
	/// </summary>
	public static Color GatenyanColor = new Color(1f, 0.85f, 0.4f, 1f);

	public int m_SignboardId;
	[NonSerialized] public bool m_IsExtending;

	[SerializeField] private bool m_IsBridge;
	[SerializeField] private bool m_IsStaircase;
	[SerializeField] private bool m_IsSandyBeach;
	[SerializeField] private int[] m_Price = { 1000, 3000, 6000, 10000, 15000 };
	[SerializeField] private int[] m_UnlockLevel = { 3, 6, 9, 12, 15 };
	[SerializeField] private int[] m_ExtendTimeSec = { 60, 600, 1800, 3600, 7200 };
	[SerializeField] private Vector2Int[] m_FieldPos = new Vector2Int[0];
	[SerializeField] private Vector2Int[] m_FieldSize = new Vector2Int[0];

	private long m_ExtendStartTime;
	private int m_ExtendingId = -1;

	public static bool IsExtendNum(int fieldId) { return m_ExtendedFieldIds != null && m_ExtendedFieldIds.Contains(fieldId); }

	public bool HasExtended(int fieldId) { return IsExtendNum(fieldId); }

	public bool IsBridge() { return m_IsBridge; }
	public bool IsStaircase() { return m_IsStaircase; }
	public bool IsSandyBeach() { return m_IsSandyBeach; }

	public bool HasOpenedBridge() { return HasOpened(MapController.sInstance != null && MapController.sInstance.GetFirstMapManager() != null ? MapController.sInstance.GetFirstMapManager().GetBrokenBridge() : null); }
	public bool HasOpenedStaircase() { return HasOpened(MapController.sInstance != null && MapController.sInstance.GetFirstMapManager() != null ? MapController.sInstance.GetFirstMapManager().GetBrokenStaircase() : null); }
	public bool HasOpenedBeach() { return HasOpened(MapController.sInstance != null && MapController.sInstance.GetFirstMapManager() != null ? MapController.sInstance.GetFirstMapManager().GetBrokenSandyBeach() : null); }

	private static bool HasOpened(ExtendFieldManager part) { return part != null && part.GetNextExtendId() < 0; }

	/// <summary>
	/// The bridge, staircase and beach hold one field each; a signboard holds five.
	/// </summary>
	private int FieldCount { get { return (m_IsBridge || m_IsStaircase || m_IsSandyBeach) ? 1 : 5; } }

	/// <summary>
	/// The next field of this signboard still to open, -1 once all are open.
	/// </summary>
	public int GetNextExtendId()
	{
		for (int i = 0; i < FieldCount; i++)
		{
			int id = m_SignboardId * 5 + i;
			if (!IsExtendNum(id)) return id;
		}
		return -1;
	}

	private int Step { get { int id = m_IsExtending ? m_ExtendingId : GetNextExtendId(); return id < 0 ? FieldCount - 1 : id - m_SignboardId * 5; } }

	private static int At(int[] table, int step) { return table.Length == 0 ? 0 : table[Mathf.Clamp(step, 0, table.Length - 1)]; }

	public int GetPrice() { return At(m_Price, Step); }
	public int GetUnlockLevel() { return At(m_UnlockLevel, Step); }
	public int GetExtendTime() { return At(m_ExtendTimeSec, Step); }
	public long GetExtendStartTime() { return m_IsExtending ? m_ExtendStartTime : 0; }

	/// <summary>
	/// 残り秒数.
	/// </summary>
	public long GetDiffTime()
	{
		if (!m_IsExtending) return 0;
		long elapsed = (GameController.GetNowTime() - m_ExtendStartTime) / TimeSpan.TicksPerSecond;
		return Math.Max(0, GetExtendTime() - elapsed);
	}

	public int GetExtendLimit() { return (int)GetDiffTime(); }

	/// <summary>
	/// タップ: asks whether to pay for the next field.
	/// </summary>
	public void SetExtendParam()
	{
		if (GetNextExtendId() < 0) return;
		UIController.OpenExtendFieldDialog(this);
	}

	/// <summary>
	/// Pays and starts the next field.
	/// </summary>
	public void RequestStartExtend()
	{
		int id = GetNextExtendId();
		if (id < 0 || m_IsExtending) return;
		PlayerController.AddMoney(-GetPrice(), false, "ExtendField");
		StartExtend(id, GameController.GetNowTime());
	}

	/// <summary>
	/// Continues an extension saved at startTime (ticks); 0 means none.
	/// </summary>
	public void RequestResumeExtend(long startTime)
	{
		int id = GetNextExtendId();
		if (startTime <= 0 || id < 0) return;
		StartExtend(id, startTime);
	}

	private void StartExtend(int id, long startTime)
	{
		m_ExtendingId = id;
		m_ExtendStartTime = startTime;
		m_IsExtending = true;
	}

	public void SkipTime()
	{
		if (m_IsExtending) m_ExtendStartTime = GameController.GetNowTime() - GetExtendTime() * TimeSpan.TicksPerSecond;
		UpdateExtend();
	}

	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
		// With isSkipAll every signboard whose field still has time left is skipped together.
		int skipCount = 0;
		if (isSkipAll)
		{
			foreach (ExtendFieldManager field in FindObjectsOfType<ExtendFieldManager>())
			{
				if (field.GetDiffTime() > 0) skipCount++;
			}
		}
		else
		{
			skipCount = 1;
		}
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_extendfield.ToString(), "FIELD" + m_ExtendingId, gameObject.name, skipCount, useRuby);
	}

	private void Update() { UpdateExtend(); }

	private void UpdateExtend()
	{
		if (!m_IsExtending || GetDiffTime() > 0) return;
		int id = m_ExtendingId;
		m_IsExtending = false;
		m_ExtendStartTime = 0;
		m_ExtendingId = -1;
		if (!m_ExtendedFieldIds.Contains(id)) m_ExtendedFieldIds.Add(id);
		int step = id - m_SignboardId * 5;
		if (MapController.sInstance != null && step >= 0 && step < m_FieldPos.Length && step < m_FieldSize.Length)
		{
			MapController.sInstance.ExtendMap(m_FieldPos[step], m_FieldSize[step]);
		}
		if (GetNextExtendId() < 0) gameObject.SetActive(false);
	}
}
