/*
 * Runs a decoration house that characters enter and leave, and drives its door, light, smoke,
 * window, food and special-action animations. Each taken entry slot is one bit in m_UseMask:
 * IsUsable picks a random routine, claims its bit, converts a copy of its points with
 * TransformPoint and hands it out through CreateParam, and Finish later clears the bit using the
 * mask stored in that copy. m_EnteringCount rises with each claim and falls in Finish, and lights
 * and smoke only switch off once it is back at zero. Door state and animation locking are counters
 * too, so open/close and lock/unlock calls must come in pairs. Awake adds each house to a static
 * list that GetRandomDecoHouse draws from, and OnDestroy removes it.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class Xmas2015DollHouse : DecopartsManager
{
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		static UnityEngine.Vector3 PosClone(UnityEngine.Vector3 pos)
		{
			return new UnityEngine.Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// MemberwiseClone copies the fields, and the routes get new lists, so writing converted
		/// points into the clone's routes leaves the template lists as they were. Each route list
		/// must be non-null, because the List copy constructor throws on null.
		/// </summary>
		public object Clone()
		{
			var itr = (RoutineParam)MemberwiseClone();
			itr.entryPoint = PosClone(entryPoint);
			itr.thresholdPoint = PosClone(thresholdPoint);
			itr.actionRoute1 = new List<UnityEngine.Vector3>(actionRoute1);
			itr.actionRoute2 = new List<UnityEngine.Vector3>(actionRoute2);
			itr.actionRoute3 = new List<UnityEngine.Vector3>(actionRoute3);
			itr.exitPoint = PosClone(exitPoint);
			return itr;
		}

		public ActionType actionType;
		public UnityEngine.Vector3 entryPoint;
		public UnityEngine.Vector3 thresholdPoint;

		public List<UnityEngine.Vector3> actionRoute1;
		public List<UnityEngine.Vector3> actionRoute2;
		public List<UnityEngine.Vector3> actionRoute3;

		public float minActionTime;
		public float maxActionTime;

		public UnityEngine.Vector3 exitPoint;

		public int index;        // 入室位置インデックス
		public int useMask;      // 入室位置使用フラグ
	}

	public enum ActionType
	{
		TREE=0,
		CALENDAR,
		EAT,
		SLEEP,
		FUN
	}

	/// <summary>
	/// The default length is MAX_ACTION_COUNT. Static fields are set before any instance field, so
	/// that length is 9 here unless serialized data replaces the array.
	/// </summary>
	[UnityEngine.SerializeField] private float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];  // キャラがぶつからないようにオフセット

	[UnityEngine.SerializeField] private List<UnityEngine.Vector3> m_EntryPoints;           // 入室ポジション
	[UnityEngine.SerializeField] private List<RoutineParam> paramList;

	[UnityEngine.SerializeField] private List<UnityEngine.GameObject> m_CloseDoorObjects; // 玄関（閉）の表示オブジェクト
	[UnityEngine.SerializeField] private List<UnityEngine.GameObject> m_OpenDoorObjects;  // 玄関（開）の表示オブジェクト
	[UnityEngine.SerializeField] private List<UnityEngine.GameObject> m_LightOnObjects;   // 照明（オン）の表示オブジェクト
	[UnityEngine.SerializeField] private List<UnityEngine.GameObject> m_LightOffObjects;   // 照明（オフ）の表示オブジェクト
	[UnityEngine.SerializeField] private List<UnityEngine.ParticleEmitter> m_SmokeParticles;    // けむり（表示オブジェクト
	[UnityEngine.SerializeField] private List<UnityEngine.GameObject> m_CloseWindowObjects; // 窓（閉）の表示オブジェクト
	[UnityEngine.SerializeField] private List<UnityEngine.GameObject> m_OpenWindowObjects;  // 窓（開）の表示オブジェクト

	[UnityEngine.SerializeField] private List<string> m_PhenomAnimationNames;               // 特異行動アニメーション名
	[UnityEngine.SerializeField] private List<string> m_FeverAnimationNames;                // 信者大量発生時の特異行動アニメーション名
	[UnityEngine.SerializeField] private List<UnityEngine.Animation> tapAnimations;         // タップアニメーション(マネージャ のグローバルアニメーション以外を再生 for  PRODUCTION-6367)
	[UnityEngine.SerializeField] private List<UnityEngine.GameObject> m_PhenomObjects;      // 特異行動用のオブジェクト（セミ、カバー、サンタ）

	[UnityEngine.SerializeField] private List<UnityEngine.Animation> m_FoodAnimations;     // 食事用アニメーション
	[UnityEngine.SerializeField] private List<UnityEngine.GameObject> m_FoodObject;        // 出たり消えたり

	[UnityEngine.SerializeField] private float m_ExitRoomInterval = 1f;         // ブロック強制退出間隔

	private int m_OpenDoorRequestCount;     // ドア操作のリクエスト数
	private int m_EnteringCount;            // 入室中の数
	private int m_LockRequestCount;         // アニメーションロック数
	private float m_LastExitTime;           // ブロック強制退出した時間

	[UnityEngine.SerializeField]
	private static int MAX_TREE_COUNT = 2;
	[UnityEngine.SerializeField]
	private static int MAX_CALENDAR_COUNT = 2;
	[UnityEngine.SerializeField]
	private static int MAX_EAT_COUNT = 2;
	[UnityEngine.SerializeField]
	private static int MAX_SLEEP_COUNT = 1;
	[UnityEngine.SerializeField]
	private static int MAX_FUN_COUNT = 2;
	/// <summary>
	/// Static initializers run in textual order and the five limits come first, so this is
	/// 2+2+2+1+2 = 9.
	/// </summary>
	private static int MAX_ACTION_COUNT = MAX_TREE_COUNT + MAX_CALENDAR_COUNT + MAX_EAT_COUNT + MAX_SLEEP_COUNT + MAX_FUN_COUNT;    // マネージャ全体で稼働するキャラクタ数

	/// <summary>
	/// Bit i set means entry slot i is taken.
	/// </summary>
	private int m_UseMask = 0;  // 1bit = 入室位置

	private UnityEngine.Animation decoAnimation;

	/// <summary>
	/// Shared by every house; Awake adds to it and OnDestroy removes from it.
	/// </summary>
	static System.Collections.Generic.List<Xmas2015DollHouse> decoHouses = new System.Collections.Generic.List<Xmas2015DollHouse>();

	/* ギミック */
	public override UnityEngine.Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy()
	{
		return !(m_UseMask == 0);
	}

	// 全出口埋まってるかどうか
	public override bool IsAllBusy()
	{
		// With 3 entry points max_mask is 0b111, so the house is all busy only when bits 0, 1 and
		// 2 are all set; higher bits are ignored.
		int max_mask = (1 << (m_EntryPoints.Count)) - 1;	// 最大bit
		return (m_UseMask & max_mask) == max_mask;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// 指定された位置が埋まってるかどうか
		return (m_UseMask & (1 << (entryPointIndex))) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy() == true;
	}

	// ギミック終了
	public void Finish(int useMask)
	{
		// Clears exactly the bits this routine claimed. Lights and smoke then go off only if this
		// was the last entering character, because SetLight and SetSmog check m_EnteringCount.
		m_UseMask &= (~useMask); // 1bit = (入室位置
		--m_EnteringCount;
		SetLight(false);
		SetSmog(false);
	}

	protected override void Awake()
	{
		base.Awake();

		// 各種初期化
		m_UseMask = 0;
		m_EnteringCount = 0;

		decoHouses.Add(this);
		decoAnimation = gameObject.GetComponent<UnityEngine.Animation>();
	}

	void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	/// <summary>
	/// Returns null when no house is registered or none qualifies; otherwise picks uniformly among
	/// houses whose objManager is fixed and which still have a free slot.
	/// </summary>
	public static Xmas2015DollHouse GetRandomDecoHouse()
	{
		if (decoHouses.Count <= 0)
		{
			return null;
		}

		Xmas2015DollHouse[] candidates = decoHouses.Where(house =>
			{
				// Unity overloads == so a destroyed house also compares equal to null and is
				// skipped.
				if (house == null)
				{
					return false;
				}
				if (house.objManager == null)
				{
					return false;
				}
				if (!house.objManager.IsFixed())
				{
					return false;
				}
				return (!house.IsAllBusy());
		}).ToArray();

		// The int overload of Random.Range excludes its upper bound, so every index is valid.
		return (candidates.Length <= 0)
			? null
			: candidates[UnityEngine.Random.Range(0, candidates.Length)];
	}

	/// <summary>
	/// Draws one routine at random and returns null if its slot is taken, without trying another. A
	/// call can therefore fail while other slots are free: with slot 1 taken, drawing a routine
	/// whose index is 1 gives null.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy() == true)
		{
			 return null;
		}

		// 空きランダム行動を取得 
		RoutineParam randomParam = paramList.RandomElement();
		int index = randomParam.index;
		int thisUseMask = 1 << index;
		if ((thisUseMask & m_UseMask) != 0 )
		{
			return null;
		}

		// The clone comes from the routine just drawn. Cloning stops TransformPoint from
		// rewriting the serialized template.
		RoutineParam param = (RoutineParam)randomParam.Clone();

		// The slot is claimed here; only Finish with the returned useMask releases it.
		m_UseMask |= thisUseMask;
		++m_EnteringCount;

		// Conversion happens on the clone, so each call starts again from the template's local
		// points.
		param.entryPoint = TransformPoint(param.entryPoint);
		param.thresholdPoint = TransformPoint(param.thresholdPoint);
		param.exitPoint = TransformPoint(param.exitPoint);

		_NormalizePositions(param.actionRoute1);
		_NormalizePositions(param.actionRoute2);
		_NormalizePositions(param.actionRoute3);

		// Finish needs this value back to release the slot.
		param.useMask = thisUseMask;

		return CreateParam(CharacterState.Decoparts_Xmas2015DollHouse, param);
	}

	private void _NormalizePositions(UnityEngine.Vector3 pos)
	{
		pos = TransformPoint(pos);
	}

	/// <summary>
	/// Replaces elements in place; it is only called on the clone's lists.
	/// </summary>
	private void _NormalizePositions(List<UnityEngine.Vector3> poses)
	{
		var length = poses.Count;
		for (int ii = 0; ii < length; ++ii)
		{
			poses[ii] = TransformPoint(poses[ii]);
		}
	}

	// 食事用アニメーション
	public void PlayFoodAnimation(bool appear,int animNum)
	{
		if (appear == true)
		{
			if (m_FoodObject[animNum].activeSelf == false
			    && m_FoodObject[1 - animNum].activeSelf == false)
			{
				// 料理が出現
				m_FoodAnimations[animNum].Play("Xmas2015DollHouse_FoodAppear");
			}
		}
		else if (m_FoodObject[animNum].activeSelf == true)
		{
			// 料理が消失
			m_FoodAnimations[animNum].Play("Xmas2015DollHouse_FoodDisappear");
		}
	}

	// 特異行動用アニメーション
	public void PlayPhenomAnimation()
	{
		if (decoAnimation != null && m_PhenomAnimationNames.Count > 0)
		{
			// Stopping first means the chosen clip starts fresh even if another was playing.
			if (decoAnimation.isPlaying) { decoAnimation.Stop(); }

			// ランダムで再生
			if (UnityEngine.Random.value > 0.5f)
			{
				if (IsTurned())
				{
					decoAnimation.Play(m_PhenomAnimationNames[0] + "___turn"); // 0
				}
				else
				{
					decoAnimation.Play(m_PhenomAnimationNames[0]); // 0
				}
			}
			else
			{
				if (IsTurned())
				{
					decoAnimation.Play(m_PhenomAnimationNames[1] + "___turn"); // 1
				}
				else
				{
					decoAnimation.Play(m_PhenomAnimationNames[1]); // 1
				}
			}
		}
	}

	// 信者出現時の特異行動用アニメーション
	public void PlayFeverAnimation()
	{
		// Only the first fever name is ever played, with the same "___turn" variant for a turned
		// house.
		if (decoAnimation != null && m_FeverAnimationNames.Count > 0)
		{
			if (decoAnimation.isPlaying) { decoAnimation.Stop(); }
			if (IsTurned())
			{
				decoAnimation.Play(m_FeverAnimationNames[0] + "___turn");
			}
			else
			{
				decoAnimation.Play(m_FeverAnimationNames[0]);
			}
		}
	}

	// アニメーションを再生してよいか
	public override bool IsAnimationEnable()
	{
		// Animations are allowed only while no entry slot is taken.
		return !IsBusy();
	}

	// アニメーションロック要求　trueで増やし　falseで減らしてください
	public void RequestLockAnimation( bool isLock )
	{
		// Each true must be matched by a false. While the count is above zero, PlayTapAnimation
		// and PlayAnimation do nothing.
		if( isLock ){ ++m_LockRequestCount; } else { --m_LockRequestCount; }
	}

	// キャラクタがぶつからないようにオフセット
	private UnityEngine.Vector3 AdjustPos(UnityEngine.Vector3 pos, int index)
	{
		float offset = 0;
		if( index < offsetOfEachChara.Length ){ offset = offsetOfEachChara.ElementAtOrDefault( index ); }
		pos.z += offset;
		return pos;
	}

	// リストのベクトルをオフセットする
	private List<UnityEngine.Vector3> AdjustPosList(List<UnityEngine.Vector3> posList, int index)
	{
		List<UnityEngine.Vector3> retList = new List<UnityEngine.Vector3>();

		foreach( UnityEngine.Vector3 pos in posList )
		{
			retList.Add(AdjustPos( pos, index ));
		}
		return retList;
	}

	// 配列のベクトルをオフセットする
	private UnityEngine.Vector3[] AdjustPosArray(UnityEngine.Vector3[] array, int index)
	{
		UnityEngine.Vector3[] retList = new UnityEngine.Vector3[array.Length];

		for (int i = 0; i < array.Length; ++i)
		{
			retList[i] = AdjustPos(array[i],index);
		}
		return retList;
	}

	// ドアを開ける
	public void OpenDoor()
	{
		m_CloseDoorObjects.ForEach(o => o.SetActive(false));
		m_OpenDoorObjects.ForEach(o => o.SetActive(true));
		++m_OpenDoorRequestCount;
	}

	// ドアを閉める
	public void CloseDoor()
	{
		// The closed look returns only when the count reaches exactly zero.
		--m_OpenDoorRequestCount;
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObjects.ForEach(o => o.SetActive(true));
			m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		}
	}

	/// <summary>
	/// Overrides the counter and the m_EnteringCount checks, forcing the door closed and the light
	/// and smoke off. m_UseMask and m_EnteringCount keep their values.
	/// </summary>
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		SetLightForce(false);
		SetSmogForce(false);
	}

	public void ResetPhenomObject()
	{
		// 特異行動で使用するオブジェクトの初期化
		if (m_PhenomObjects.Count > 0)
		{
			// 特異行動用のオブジェクトを非表示
			m_PhenomObjects.ForEach(o => o.SetActive(false));
		}
		if (decoAnimation.isPlaying) { decoAnimation.Stop(); } // 再生中ならば止める
	}

	// 窓を開ける
	public void OpenWindow()
	{
		m_CloseWindowObjects.ForEach(o => o.SetActive(false));
		m_OpenWindowObjects.ForEach(o => o.SetActive(true));
	}

	// 窓を閉める
	public void CloseWindow()
	{
		m_CloseWindowObjects.ForEach(o => o.SetActive(true));
		m_OpenWindowObjects.ForEach(o => o.SetActive(false));
	}

	// 照明のオンオフ
	public void SetLight(bool isEnable)
	{
		// Turning on always works; turning off is ignored while any character is still counted as
		// entering.
		if (isEnable)
		{
			m_LightOnObjects.ForEach(o => o.SetActive(true));
			m_LightOffObjects.ForEach(o => o.SetActive(false));
		}
		else if (!isEnable && m_EnteringCount == 0)
		{
			m_LightOnObjects.ForEach(o => o.SetActive(false));
			m_LightOffObjects.ForEach(o => o.SetActive(true));
		}
	}

	// 照明のオンオフ（強制的に変更させる用）
	void SetLightForce(bool isEnable)
	{
		m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
		m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
	}

	// けむりのオンオフ
	public void SetSmog( bool isEnable )
	{
		// Same rule as SetLight: each emitter starts at once but stops only when m_EnteringCount
		// is zero.
		m_SmokeParticles.ForEach( smoke =>
		{
			if( isEnable )
			{
				smoke.emit = true;
			}
			else if( !isEnable && m_EnteringCount == 0 )
			{
				smoke.emit = false;
			}
		} );
	}
	void SetSmogForce( bool isEnable )
	{
		m_SmokeParticles.ForEach( smoke => smoke.emit = isEnable );
	}

	// ブロック強制退出、プレイヤーの起点位置にキャラがこない場合の対応の為に
	// ブロック強制退出の連続実行を防ぐ
	public bool CanExitRoom()
	{
		// A true result also stamps the time, so the call itself uses up the slot. With an
		// interval of 1 and the last exit at 10.0, a call at 10.6 gives false and one at 11.2
		// gives true and stores 11.2.
		if( UnityEngine.Time.time - m_LastExitTime > m_ExitRoomInterval )
		{
			m_LastExitTime = UnityEngine.Time.time;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each tap animation that is playing is stopped first, so Play restarts it from the beginning.
	/// </summary>
	public override void TapAction()
	{
		base.TapAction();
		if (tapAnimations != null && tapAnimations.Count > 0)
		{
			for (int i = 0; i < tapAnimations.Count; ++i)
			{
				if (tapAnimations[i].isPlaying == true)
				{
					tapAnimations[i].Stop();
				}
				tapAnimations[i].Play();
			}
		}
	}                                                                                                                           

	public void PlayTapAnimation()
	{
		// Skipped while the house animation plays or any lock request is outstanding.
		if (!IsAnimating() && !IsLockingAnimation())
		{
			if (GetComponent<UnityEngine.Animation>().GetClip("DecopartsTap") != null) GetComponent<UnityEngine.Animation>().Play("DecopartsTap");
			if (GetComponent<UnityEngine.Animation>().GetClip("DecopartsTap2") != null) GetComponent<UnityEngine.Animation>().Play("DecopartsTap2");
		}
	}

	public void PlayAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation())
		{
			// The int Random.Range excludes its upper bound, so with 4 clips i is 0, 1 or 2 and
			// the clip played is "DecoHouse0" to "DecoHouse2".
			int i = UnityEngine.Random.Range(0, GetComponent<UnityEngine.Animation>().GetClipCount() - 1);
			GetComponent<UnityEngine.Animation>().Play("DecoHouse" + i);
		}
	}
    
    public bool IsAnimating()
    {
        // A destroyed component compares equal to null in Unity, so it reports as animating and
        // the callers above skip playback.
        if (this == null)        { return true; }
       
        return decoAnimation.isPlaying;
    }

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
