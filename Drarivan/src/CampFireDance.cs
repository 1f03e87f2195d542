/*
 * Runs a campfire decoration where characters claim entry points by distance and then move along
 * dance paths in lockstep. IsUsable gives a character the first free entry point in range and sets
 * that point's bit in m_PlayingBit. Finish clears the bit again, and every busy query reads the
 * same mask. The nested CatSynchronizer is built on first use and runs one coroutine on the owning
 * component. Each frame it advances a shared clock, finds the current step and its progress ratio,
 * and sends an animation and a position to each registered callback. Route and position queries
 * add the object's local position to the synchronizer's offsets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CampFireDance : DecopartsManager
{
	/// <summary>
	/// エントリ座標郡
	/// </summary>
	[SerializeField] private Vector3[] m_EntryPoints;

	/// <summary>
	/// ビットフラグ
	/// </summary>
	private int m_PlayingBit;

	#region # CampFireDance

	/// <summary>
	/// Indexed by entry point. CatSynchronizer reads entry i's path and animations from element i,
	/// but step durations come only from element 0. Each element's arrays are therefore read at the
	/// step index that element 0's durations give.
	/// </summary>
	[SerializeField] private CatSyncParams[] m_DanceParams;

	/// <summary>
	/// Built by whichever synchronization method below is called first, then kept, so all
	/// characters share one clock and one callback table.
	/// </summary>
	private CatSynchronizer m_CatSynchronizer;

	#endregion

	//-----------------------------------------------ここからメソッド-------------------------------------------------

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	public override bool IsBusy()
	{
		// Busy as soon as any single entry point is claimed.
		return m_PlayingBit != 0;
	}

	public override bool IsAllBusy()
	{
		// One bit per entry point. With 3 entry points, (1 << 3) - 1 = 0b111, and all three bits
		// must be set.
		int allEntriesMask = (1 << m_EntryPoints.Length) - 1;
		return (m_PlayingBit & allEntriesMask) == allEntriesMask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((m_PlayingBit & (1 << entryPointIndex)) != 0);
	}
	
	public override bool IsPlayingAnimation()
	{
		// Counts as playing only when every entry point is taken, while IsAnimationEnable below
		// needs none to be taken.
		return IsAllBusy();
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();

		m_PlayingBit = 0;
		attractsWhenCall = Attracts.Higher;
	}

	public void Finish(int useMask)
	{
		// useMask is the single-bit mask handed out in RoutineParam.useMask. Clearing it frees
		// that entry point for IsUsable, and clearing a bit that is already clear has no effect.
		m_PlayingBit &= ~useMask;
	}

	#region # 同期処理

	/// <summary>
	/// 同期開始通知
	/// </summary>
	public void StartSynchronize()
	{
		if(m_CatSynchronizer == null)
		{
			// Each public synchronization method creates the synchronizer on demand, so any of
			// them can be the first call.
			m_CatSynchronizer = new CatSynchronizer(this, m_EntryPoints, m_DanceParams);
		}
		m_CatSynchronizer.StartSynchronize();
	}

	/// <summary>
	/// 同期終了通知
	/// </summary>
	public void StopSynchronize()
	{
		if(m_CatSynchronizer == null)
		{
			m_CatSynchronizer = new CatSynchronizer(this, m_EntryPoints, m_DanceParams);
		}
		m_CatSynchronizer.StopSynchronize();
	}

	/// <summary>
	/// 同期処理 登録
	/// </summary>
	/// <param name="characterIndex">登録するキャラクター</param>
	/// <param name="onUpdate">NiTransformAnimation更新時に呼び出す関数</param>
	public void RegistSynchronize(int characterIndex, CatSynchronizer.OnUpdate onUpdate)
	{
		if(m_CatSynchronizer == null)
		{
			m_CatSynchronizer = new CatSynchronizer(this, m_EntryPoints, m_DanceParams);
		}
		m_CatSynchronizer.RegistCallback(characterIndex, onUpdate);
	}

	/// <summary>
	/// 同期処理 登録解除
	/// </summary>
	/// <param name="characterIndex">登録解除するキャラクター</param>
	public void UnregistSynchronize(int characterIndex)
	{
		if(m_CatSynchronizer == null)
		{
			m_CatSynchronizer = new CatSynchronizer(this, m_EntryPoints, m_DanceParams);
		}
		m_CatSynchronizer.UnRegistCallback(characterIndex);
	}

	/// <summary>
	/// 同期処理 ルート
	/// </summary>
	/// <param name="characterIndex">対象のキャラクター</param>
	public Vector3[] GetRoute(int characterIndex)
	{
		if(m_CatSynchronizer == null)
		{
			m_CatSynchronizer = new CatSynchronizer(this, m_EntryPoints, m_DanceParams);
		}

		var route = new List<Vector3>();
		foreach (var p in m_CatSynchronizer.GetRoute(characterIndex))
		{
			// Synchronizer points are offsets from this object, so adding localPosition puts them
			// in the same space as character positions.
			route.Add(transform.localPosition + p);
		}
		return route.ToArray();
	}

	/// <summary>
	/// 同期処理 現在座標
	/// </summary>
	/// <param name="characterIndex">対象のキャラクター</param>
	public Vector3 GetPositionFromRatio(int characterIndex)
	{
		if(m_CatSynchronizer == null)
		{
			m_CatSynchronizer = new CatSynchronizer(this, m_EntryPoints, m_DanceParams);
		}
		return transform.localPosition + m_CatSynchronizer.GetPositionFromRatio(characterIndex);
	}
	
	#endregion

	//-----------------------------------------------ここからロジック-------------------------------------------------

	/// <summary>
		/// キャラが利用可能かどうか調べる
		/// </summary>
		/// <param name="chara">調べるキャラ</param>
		/// <returns>利用可能だった時、返す値</returns>
		protected override DecopartsManager.Param IsUsable(Character chara)
		{
			Vector3 charaPos    = chara.transform.localPosition;
			Vector3 localPos    = transform.localPosition;		// 自オブジェクトから見た位置に直す
			// Character position relative to this object, so it can be compared directly with the
			// entry offsets.
			Vector3 deleteLocal = charaPos - localPos;
	
			for (int i = 0; i < m_EntryPoints.Length; i++)
			{
				// Skipping claimed points means the loop grants the lowest-index free entry point
				// that is also in range.
				if (IsBusyByEntryPoint(i)) continue;
	
				Vector3 entryLocalPos      = RevisionTurn(m_EntryPoints[i]);
				Vector3 deleteLocalToEntry = entryLocalPos - deleteLocal;
				// Squared distance is compared with the squared limit, so no square root is
				// needed.
				float   sqrDistance        = deleteLocalToEntry.sqrMagnitude;
	
				// 距離チェック
				if (sqrDistance > ENTRY_DISTANCE_LIMIT_SQR) continue;
	
				var param = new RoutineParam();
				param.characterIndex    = i;
				param.entryPoint        = entryLocalPos;
				// The bit is set before the state starts, so a later IsUsable call skips this
				// point. The same mask goes back to Finish to release it.
				param.useMask = 1 << i;
				m_PlayingBit |= param.useMask;

				return CreateParam(CharacterState.Decoparts_CampFireDance, param);
			}

			return null;
		}

	/// <summary>
	/// Handed to the character's campfire dance state. characterIndex is the entry index, which
	/// also selects the dance path, and useMask is the value Finish expects.
	/// </summary>
	public class RoutineParam
	{
		public int    characterIndex;
		public Vector3 entryPoint;
		public int useMask;
	}


	#region # 同期処理

	/// <summary>
	/// CatSynchronizerのパラメータ
	/// </summary>
	[System.Serializable]
	public class CatSyncParams
	{
		/// <summary>
		/// NiTransformAnimationの経路
		/// </summary>
		public Vector3[] charaAnimeToPoints;
		/// <summary>
		/// NiTransformAnimationの動作スイッチ
		/// </summary>
		public CharaAnime[] charaAnimes;
		/// <summary>
		/// NiTransformAnimationの動作時間
		/// </summary>
		public float[] charaAnimeTimes;
	}

	/// <summary>
	/// キャラクターを経路に沿って移動させる処理を担うクラス
	/// </summary>
	public class CatSynchronizer
	{
		/// <summary>
		/// Shared clock. nowTime runs from 0 to endTime, the sum of element 0's step durations.
		/// actionIndex and ratio are the current step and its 0..1 progress; _Routine writes them
		/// and GetPositionFromRatio reads them.
		/// </summary>
		public float nowTime;
		public float endTime;
		public int actionIndex;
		public float ratio;
		/// <summary>
		/// Keeps StartSynchronize from restarting a run that is already going.
		/// </summary>
		public bool isTransacting;
		public DecopartsManager decopartsManager;
		public ObjectManager objectManager;

		public Vector3[] entryPoints;

		public CatSyncParams[] catSyncParams;

		/// <summary>
		/// Keyed by character index. Only the first callback registered for an index is kept, and
		/// later ones are ignored.
		/// </summary>
		public Dictionary<int, OnUpdate> callbacks;

		/// <summary>
		/// NiTransformAnimationの経路
		/// </summary>
		private Vector3 TOP		= new Vector3( 0.0f,  4.0f,  2.0f);
		/// <summary>
		/// Together with TOP, these are the four waypoints GetRoute chooses from.
		/// </summary>
		private Vector3 DOWN	= new Vector3( 0.0f,  0.0f, -2.0f);
		private Vector3 LEFT	= new Vector3(-4.0f,  2.0f,  0.0f);
		private Vector3 RIGHT	= new Vector3( 4.0f,  2.0f,  0.0f);

		public CatSynchronizer(DecopartsManager decopartsManager, Vector3[] entryPoints, CatSyncParams[] catSyncParams)
		{
			this.decopartsManager = decopartsManager;
			// The ObjectManager on the same GameObject supplies HasTurned, which decides the x
			// mirroring.
			this.objectManager = decopartsManager.gameObject.GetComponent<ObjectManager>();
			this.entryPoints = entryPoints;
			this.catSyncParams = catSyncParams;
			// Example: durations {1.0, 0.5, 2.0} give endTime 3.5. An empty catSyncParams throws
			// IndexOutOfRangeException here.
			foreach (var stepTime in catSyncParams[0].charaAnimeTimes)
			{
				var time = stepTime;
				endTime += time;
			}
			callbacks = new Dictionary<int, OnUpdate>();
		}

		public void StartSynchronize()
		{
			if (!isTransacting)
			{
				isTransacting = true;
				nowTime = 0.0f;
				actionIndex = 0;
				ratio = 0.0f;
				// StopAllCoroutines stops every coroutine on the owning component, not only this
				// one, before a fresh run starts at time 0.
				decopartsManager.StopAllCoroutines();
				decopartsManager.StartCoroutine(_Routine());
			}
		}

		public void StopSynchronize()
		{
			isTransacting = false;
			nowTime = 0.0f;
			actionIndex = 0;
			ratio = 0.0f;
			// Stopping the coroutine here skips its closing callbacks, so registered characters
			// get no isPlaying=false call on this path.
			decopartsManager.StopAllCoroutines();
		}

		public void RegistCallback(int characterIndex, OnUpdate callback)
		{
			if (!callbacks.ContainsKey(characterIndex))
			{
				callbacks.Add(characterIndex, callback);
			}
		}

		public void UnRegistCallback(int characterIndex)
		{
			if (callbacks.ContainsKey(characterIndex))
			{
				callbacks.Remove(characterIndex);
			}

			// 誰もいなくなったら同期処理をやめる
			if(callbacks.Count == 0)
			{
				// Runs whenever the table is empty afterwards, including when the index was never
				// registered.
				StopSynchronize();
			}
		}

		public Vector3[] GetRoute(int characterIndex)
		{
			// The entry offset is mirrored in x when turned, to match the mirrored current
			// position.
			var entryPoint = entryPoints[characterIndex];
			if (objectManager.HasTurned)
			{
				entryPoint = new Vector3(entryPoint.x * -1, entryPoint.y, entryPoint.z);
			}

			// Keeps whichever of the four waypoints is closest to the current dance position. Only
			// a strictly smaller distance replaces the candidate, so ties keep the earlier one.
			var nearestPoint = TOP;
			var nowPoint = GetPositionFromRatio(characterIndex);
			var distance = Vector3.Distance(nowPoint, TOP);
			if (distance > Vector3.Distance(nowPoint, DOWN))
			{
				nearestPoint = DOWN;
				distance = Vector3.Distance(nowPoint, DOWN);
			}
			
			if (distance > Vector3.Distance(nowPoint, LEFT))
			{
				nearestPoint = LEFT;
				distance = Vector3.Distance(nowPoint, LEFT);
			}
			
			if (distance > Vector3.Distance(nowPoint, RIGHT))
			{
				nearestPoint = RIGHT;
				distance = Vector3.Distance(nowPoint, RIGHT);
			}

		var route = new List<Vector3>();

		// Both points are reduced to XY and shifted down 2 in y, so the centre is y=2. TOP becomes
		// (0,2), DOWN (0,-2), LEFT (-4,0) and RIGHT (4,0), and the dot product then compares
		// directions from that centre.
		var v1      = (Vector2)entryPoint + new Vector2( 0.0f, -2.0f );
		var v2      = (Vector2)nearestPoint + new Vector2( 0.0f, -2.0f );
		// A dot of -1 means opposite directions, 0 means perpendicular, and 1 means the same
		// direction. Example: nearest TOP (0,2) with an entry straight below the centre gives -1.
		var dot     = Vector3.Dot( v1.normalized, v2.normalized );
		// 入口と最も近いので180度
		if ( dot == -1.0f ) 
		{
			// When the nearest waypoint lies opposite the entry, a side waypoint is used instead:
			// TOP→LEFT, DOWN→RIGHT, LEFT→DOWN, RIGHT→TOP.
			if ( nearestPoint == TOP ) 
			{
				route.Add( LEFT );
			}
			else if ( nearestPoint == DOWN ) 
			{
				route.Add( RIGHT );
			}
			else if ( nearestPoint == LEFT ) 
			{
				route.Add( DOWN );
			}
			else if ( nearestPoint == RIGHT ) 
			{
				route.Add( TOP );
			}
		}
		else if ( dot == 0 || dot == 1.0f ) 
		{
			// Perpendicular or same-direction cases use the nearest waypoint alone. A dot not
			// exactly -1, 0 or 1 adds nothing, and the array comes back empty.
			route.Add( nearestPoint );
		}

		return route.ToArray();
	}

	public Vector3 GetPositionFromRatio(int characterIndex)
	{
		var position = Vector3.zero;
		// On the last step there is no next point, so the position stays on the last point
		// whatever the ratio is.
		if (actionIndex == catSyncParams[characterIndex].charaAnimeToPoints.Length - 1)
		{
			position = Vector3.Lerp(catSyncParams[characterIndex].charaAnimeToPoints[actionIndex],
														catSyncParams[characterIndex].charaAnimeToPoints[actionIndex],
														ratio);
		}
		else
		{
			position = Vector3.Lerp(catSyncParams[characterIndex].charaAnimeToPoints[actionIndex],
														catSyncParams[characterIndex].charaAnimeToPoints[actionIndex + 1],
														ratio);
		}

		// Mirrored in x when turned, by the same rule as in GetRoute.
		if (objectManager.HasTurned)
		{
			position = new Vector3(position.x * -1, position.y, position.z);
		}

		return position;
	}

	IEnumerator _Routine()
	{
		// Each frame works out the step again from nowTime by accumulating durations until nowTime
		// falls inside one, rather than keeping a running index.
		while (nowTime < endTime)
		{
			var counter = 0.0f;
			actionIndex = 0;
			foreach (var stepTime in catSyncParams[0].charaAnimeTimes)
			{
				counter += stepTime;
				if (nowTime < counter)
				{
					// Example: durations {1.0, 2.0} and nowTime 1.5. The first counter, 1.0, is
					// not above 1.5, so actionIndex becomes 1. The second counter is 3.0, and
					// ratio = (1.5 - 1.0) / 2.0 = 0.25.
					ratio = (nowTime - (counter - stepTime)) / catSyncParams[0].charaAnimeTimes[actionIndex];
					break;
				}
				actionIndex++;
			}

			// Every registered character gets its own path's animation and position for the same
			// step and ratio, which keeps them in lockstep.
			foreach (var characterIndex in callbacks.Keys)
			{
				// NiTransformAnimation動作
				var anime = catSyncParams[characterIndex].charaAnimes[actionIndex];
				callbacks[characterIndex](true, anime, GetPositionFromRatio(characterIndex));
			}
			// Time advances after the callbacks, so the first frame reports time 0.
			nowTime += Time.deltaTime;
			yield return null;
		}
		// When the clock passes endTime, each callback is told to stop, and then the guard is
		// cleared so StartSynchronize can run again.
		foreach (var characterIndex in callbacks.Keys)
		{
			// NiTransformAnimation更新取りやめ
			callbacks[characterIndex](false, CharaAnime.None, Vector3.zero);
		}
		isTransacting = false;
		actionIndex = 0;
		ratio = 0.0f;

		yield return null;
	}
		/// <summary>
		/// When isPlaying is false the run has ended. position is an offset from the owning object,
		/// already mirrored when turned.
		/// </summary>
		public delegate void OnUpdate(bool isPlaying, CharaAnime anime, Vector3 position);
	}
		#endregion

}
