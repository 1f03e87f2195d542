/*
 * Tracks which entry points of the skating rink are taken using one bit per entry in m_Used.
 * IsUsable gives a character the first free entry close enough to it, sets that entry's bit and
 * passes a RoutineParam with the turned entry and exit points to CreateParam. Finish clears the
 * bit again, and the busy queries read the same mask. The route, threshold and speed fields are
 * inspector data stored on the rink.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Xmas2015SkatingRink : DecopartsManager
{
	/// <summary>
	/// Holds nine point lists, named after the nine ActionType values.
	/// </summary>
	[System.Serializable]
	public class ThreashouldPoint
	{
		public List<UnityEngine.Vector3> m_Skate1 = null;
		public List<UnityEngine.Vector3> m_Skate2 = null;
		public List<UnityEngine.Vector3> m_Center1 = null;
		public List<UnityEngine.Vector3> m_Center2 = null;
		public List<UnityEngine.Vector3> m_Center3 = null;
		public List<UnityEngine.Vector3> m_Audience1 = null;
		public List<UnityEngine.Vector3> m_Audience2 = null;
		public List<UnityEngine.Vector3> m_Audience3 = null;
		public List<UnityEngine.Vector3> m_Audience4 = null;
	}

	[System.Serializable]
	public class SkateSpeedParam
	{
		public float minSpeed = 0.1f;
		public float initSpeed = 0.5f;
		public float speedWeight = 0.03f;
	}

	[System.Serializable]
	public class SkateRoute : System.ICloneable
	{
		/// <summary>
		/// Vector3 is a struct, so MemberwiseClone copies p by value and the clone can be edited
		/// without changing the original route.
		/// </summary>
		public System.Object Clone()
		{
			return MemberwiseClone();
		}

		public UnityEngine.Vector3 p;
	}

	/// <summary>
	/// useFlag is always 1 &lt;&lt; index, and it is the value to pass back to Finish.
	/// </summary>
	public class RoutineParam
	{
		public int index;
		public int useFlag;
		public ActionType actionType;
		public UnityEngine.Vector3 entryPoint;
		public UnityEngine.Vector3 exitPoint;
	}

	/// <summary>
	/// Each value equals an entry index, because IsUsable casts the loop index straight to this
	/// type.
	/// </summary>
	public enum ActionType
	{
		SKATE1 = 0,
		SKATE2 = 1,
		CENTER1 = 2,
		CENTER2 = 3,
		CENTER3 = 4,
		AUDIENCE1 = 5,
		AUDIENCE2 = 6,
		AUDIENCE3 = 7,
		AUDIENCE4 = 8

	}

	// デバッグ用のフラグ(自由に追加削除してください)
	[SerializeField] public bool m_DebugShowSkate1;
	[SerializeField] public bool m_DebugShowSkate2;
	[SerializeField] public bool m_DebugShowCenter1;
	[SerializeField] public bool m_DebugShowCenter2;
	[SerializeField] public bool m_DebugShowCenter3;
	[SerializeField] public bool m_DebugShowAudience1;
	[SerializeField] public bool m_DebugShowAudience2;
	[SerializeField] public bool m_DebugShowAudience3;
	[SerializeField] public bool m_DebugShowAudience4;

	// 以降はインスペクタから取得するデータです
	// インスペクターから取得するのでprivateにすると怒られます・・・
	[SerializeField] public List<UnityEngine.Vector3> m_EntryPoint;
	[SerializeField] public ThreashouldPoint m_ThreashouldStart;
	[SerializeField] public ThreashouldPoint m_ThreashouldEnd;
	[SerializeField] public List<UnityEngine.Vector3> m_ExitPoint;

	[SerializeField] public List<SkateRoute> m_Skate1Routes;
	[SerializeField] public List<SkateRoute> m_Skate1RoutesFinale;
	[SerializeField] public SkateSpeedParam m_Skate1Param;

	[SerializeField] public List<SkateRoute> m_Skate2Routes;
	[SerializeField] public List<SkateRoute> m_Skate2RoutesFinale;
	[SerializeField] public SkateSpeedParam m_Skate2Param;

	// 観客の注視点
	[SerializeField] public UnityEngine.Vector3 m_AudienceLookPoint;

	/// ギミックをしようしているか
	private int m_Used;

	public override UnityEngine.Vector3[] GetEntryPoints()
	{
		// ToArray builds a new array on every call, and IsUsable calls this once for each entry it
		// checks.
		return RevisionTurn(m_EntryPoint).ToArray();
	}

	public override bool IsBusy()
	{
		return m_Used != 0;
	}

	public override bool IsAllBusy()
	{
		// Requires an exact match on all entry bits, e.g. 9 entry points need m_Used == 511.
		return m_Used == ((1 << m_EntryPoint.Count) - 1);
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// For example, entry 2 tests bit 4.
		return ((1 << entryPointIndex) & m_Used) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	// ギミック終了
	public void Finish(int useFlag)
	{
		// Clears only the given bits. For example, useFlag 4 frees entry 2 and leaves every other
		// entry held.
		m_Used &= (~useFlag);
	}

	protected override void Awake()
	{
		// m_Used starts at zero, so every entry is free after Awake.
		base.Awake();

		// 各種初期化
		m_Used = 0;
	}

	public bool IsAnimating()
	{
		// Unity's null check catches a destroyed rink.
		if (this == null) { return true; }
		UnityEngine.Animation animationInstance = GetComponent<UnityEngine.Animation>();
		// A missing Animation component counts as animating.
		if (animationInstance == null) { return true; }
		return animationInstance.isPlaying;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if( IsAllBusy() )
		{
			 return null;
		}

		// 空きを探す
		UnityEngine.Vector3 vec = chara.transform.localPosition - this.transform.localPosition;
		// The first free entry within ENTRY_DISTANCE_LIMIT_SQR wins. Returns null when every free
		// entry is too far.
		for (int i = 0; i < m_EntryPoint.Count; ++i)
		{
			int useFlag = 1 << i;
			if ((useFlag & m_Used) != 0)
			{
				continue;
			}

			UnityEngine.Vector3 entryPoint = GetEntryPoints()[i];
			// The limit is already squared, so comparing sqrMagnitude against it needs no square
			// root.
			if ((entryPoint - vec).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// The bit stays held until Finish is called with useFlag.
			m_Used |= useFlag;

			var itr = new RoutineParam();

			itr.index = i;
			itr.useFlag = useFlag;
			// The action type is the entry index, so m_EntryPoint must follow ActionType order and
			// m_ExitPoint needs an entry for each index.
			itr.actionType = (ActionType)i;
			itr.entryPoint = entryPoint;
			// The exit point goes through RevisionTurn just as the entry points do, so both use
			// the same orientation.
			itr.exitPoint = RevisionTurn(m_ExitPoint[i]);
			return CreateParam(CharacterState.Decoparts_Xmas2015SkatingRink, itr);
		}
		return null;
	}
}
