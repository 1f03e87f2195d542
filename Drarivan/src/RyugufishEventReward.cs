/*
 * Controls a decoration that comes alive once the reward state from RyugufishEventUtil reaches
 * LEVEL5. Update compares the current state with the one seen last frame: on entering LEVEL5 it
 * starts the fish, bubbles and anemones, and on entering LEVEL4 it resets them. While in LEVEL5
 * and free, a character can claim the part through IsUsable, which sets m_IsUsing until Finish
 * clears it, and every busy query reports that flag. GetNextAction and GetActionParam supply
 * weighted random actions and copies of their settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RyugufishEventReward : DecopartsManager
{
	#region Serialize

	[SerializeField] public
	Vector3 m_EntryPoint;

	[SerializeField] public
	List<LargeFish> m_LargeFishList;

	[SerializeField] public
	List<GameObject> m_SmallFishList;

	[SerializeField] public
	List<exSpriteAnimation> m_AnemonList;

	[SerializeField] public
	List<ParticleSystem> m_BubbleList;

	[SerializeField]
	List<RoutineParam> m_ParamList;

	[SerializeField] public
	List<ActionParam> m_ActionParamList;

	#endregion

	#region Variable

	bool m_IsUsing = false;

	/// <summary>
	/// Holds the state seen in the previous Update, so the transition branches run once per change
	/// rather than every frame.
	/// </summary>
	RyugufishEventUtil.STATE	m_PrevState = RyugufishEventUtil.STATE.NONE;

	public enum ACTION_TYPE
	{
		NONE = -2,
		WAIT = -1,		// 待機
		SIT = 0,		// 座る
		SING,			// 待機歌唱
		DANCE,			// 待機ダンス
		MAX,
	}

	[Serializable]
	public class LargeFish
	{
		public Animation		animation;
		public exSpriteAnimation	spriteAnimation;
	}

	[Serializable]
	public class SmallFish
	{

	}

	[Serializable]
	public class RoutineParam
	{
		public int			actionPercent;
		public ACTION_TYPE	actionType;
	}

	[Serializable]
	public class ActionParam : ICloneable
	{
		public ACTION_TYPE		actionType;
		public List<Vector3>	actionPointList;
		public float			minActionTime;
		public float			maxActionTime;

		static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		public object Clone()
		{
			// MemberwiseClone would share the point list, so a new list is built; callers can then
			// edit points without touching the serialized settings.
			var obj = (ActionParam)this.MemberwiseClone();
			obj.actionPointList = new List<Vector3>();
			foreach (var pos in this.actionPointList)
			{
				obj.actionPointList.Add(PosClone(pos));
			}
			return obj;
		}
	}

	#endregion

	#region Property

	/// <summary>
	/// Read fresh on every access, so checks always follow the current event state.
	/// </summary>
	RyugufishEventUtil.STATE m_NowState { get { return RyugufishEventUtil.GetRewardState(); } }

	RyugufishEventUtil.STATE LEVEL4 { get { return RyugufishEventUtil.STATE.LEVEL4; } }
	RyugufishEventUtil.STATE LEVEL5 { get { return RyugufishEventUtil.STATE.LEVEL5; } }

	#endregion

	#region Public Method

	public override Vector3[] GetEntryPoints()
	{
		if (m_IsUsing == true)
		{
			return null;
		}

		if (m_NowState != LEVEL5)
		{
			return null;
		}

		// Null means no entry is offered, either because a character already uses the part or
		// because the state is not LEVEL5.
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public Vector3 GetEntryPoint()
	{
		return TransformPoint(m_EntryPoint);
	}

	public ObjectManager GetObjectManager()
	{
		return base.objManager;
	}

	public override bool IsBusy()
	{
		return m_IsUsing;
	}
	public override bool IsAllBusy()
	{
		return IsBusy();
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		m_IsUsing = false;
	}

	#endregion

	#region Unity Method

	protected override void Awake()
	{
		base.Awake();
		Initialize();
	}

	protected override void Update()
	{
		base.Update();

		//------------------------------
		// ResourceManagerをもって再セットアップされた場合は、すべて初期化して作り直す
		if (base.objManager != null)
		{
			// An object manager that is not fixed triggers reinitialization, which frees the part
			// and resets its objects.
			if (base.objManager.IsFixed() == false)
			{
				Initialize();
			}
		}

		//------------------------------
		// ロジック
		if ((m_PrevState != LEVEL5) &&
			(m_NowState == LEVEL5))
		{
			// The reset methods return at once while in LEVEL5, so this call leaves the objects as
			// they are before they are started.
			ObjectReset();
			SmallFishPlay();
			LargeFishPlay();
			BubblePlay();
			AnemonPlay();
		}
		if ((m_PrevState != LEVEL4) &&
			(m_NowState == LEVEL4))
		{
			ObjectReset();
		}
		m_PrevState = m_NowState;
	}

	protected override void OnChangePosition()
	{
		Initialize();
	}
	protected override void OnChangeTurn()
	{
		Initialize();
	}
	public override void OnObjectTurn()
	{
		// Replays the large fish so that their Animation clip picks up the turned or unturned
		// suffix.
		if (m_NowState == LEVEL5)
		{
			LargeFishPlay();
		}
	}

	void Initialize()
	{
		m_IsUsing = false;
		ObjectReset();
	}

	#endregion


	#region Create Param

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy() == true)
		{
			return null;
		}

		if (m_NowState != LEVEL5)
		{
			return null;
		}

		Vector3 distanceVector = (chara.transform.localPosition - transform.localPosition);

		// Compares the character's offset from this part with the turn-corrected entry point; a
		// character beyond the squared limit is refused.
		if ((RevisionTurn(m_EntryPoint) - distanceVector).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{//距離が開いていたら使用しない。
			return null;
		}

		// Marks the part busy before returning the param, so no second character is accepted until
		// Finish is called.
		m_IsUsing = true;

		DecopartsManager.Param param = new DecopartsManager.Param(
			this,
			this,
			CharacterState.EventBreedRyugufish_Free);
		return CreateParam(CharacterState.EventBreedRyugufish_Free, param);

	}

	public override bool IsAnimationEnable()
	{
		return (IsBusy() == false);
	}

	public void PlayTapAnimation()
	{
		//　空いている時のみ
		if ((m_IsUsing == false) && (m_NowState == LEVEL5))
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}
	}
	#endregion


	public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType)
	{
		if (m_CachedActionPer == null)
		{
			// Built once: each RoutineParam adds actionPercent consecutive keys mapped to its
			// action. For example, SIT 50, SING 30 and DANCE 20 give keys 0-49 SIT, 50-79 SING and
			// 80-99 DANCE.
			var totalIndex = 0;
			m_CachedActionPer = new Dictionary<int, int>();
			m_ParamList.ForEach(o =>
			{
				for (var idx = 0; idx < o.actionPercent; idx++)
				{
					m_CachedActionPer.Add(totalIndex, (int)o.actionType);
					totalIndex++;
				}
			});
		}

		int nowIndex = 0;

		do
		{
			// Random.Range with ints excludes the upper bound, so every key can be drawn; draws
			// repeat until the action differs from prevActionType.
			nowIndex = UnityEngine.Random.Range(0, m_CachedActionPer.Count);
		}
		while (m_CachedActionPer[nowIndex] == (int)prevActionType);

		return (ACTION_TYPE)m_CachedActionPer[nowIndex];
	}
	Dictionary<int, int> m_CachedActionPer = null;



	/// <summary>
	/// オブジェクトリセット
	/// </summary>
	public void ObjectReset()
	{
		SmallFishReset();
		LargeFishReset();
		BubbleReset();
		AnemonReset();
	}

	public ActionParam GetActionParam(ACTION_TYPE type)
	{
		// Indexed by the enum value, so the list entries must be ordered SIT, SING, DANCE to match
		// 0, 1, 2.
		return (ActionParam)m_ActionParamList[(int)type].Clone();
	}

	public void SmallFishReset()
	{
		if (m_NowState == LEVEL5)
		{
			return;
		}

		for (int i = 0; i < m_SmallFishList.Count; i++)
		{
			m_SmallFishList[i].SetActive(false);
		}
	}

	public void SmallFishPlay()
	{
		for (int i = 0; i < m_SmallFishList.Count; i++)
		{
			m_SmallFishList[i].SetActive(true);
		}
	}

	public void LargeFishReset()
	{
		if (m_NowState == LEVEL5)
		{
			return;
		}

		for (int i = 0; i < m_LargeFishList.Count; i++)
		{
			m_LargeFishList[i].animation.Stop();
			m_LargeFishList[i].spriteAnimation.Stop();
			m_LargeFishList[i].spriteAnimation.gameObject.SetActive(false);
		}
	}

	public void LargeFishPlay()
	{
		// The Animation clip name is the sprite object's name plus a suffix, with a turned variant
		// when the object manager reports it has turned; the sprite clip always uses _Main.
		var suffix_1 = (objManager.HasTurned == false) ? "_Main" : "_Main___turn";
		var suffix_2 = "_Main";

		for (int i = 0; i < m_LargeFishList.Count; i++)
		{
			m_LargeFishList[i].spriteAnimation.gameObject.SetActive(true);
			m_LargeFishList[i].spriteAnimation.Play(m_LargeFishList[i].spriteAnimation.gameObject.name + suffix_2);
			m_LargeFishList[i].animation.Play(m_LargeFishList[i].spriteAnimation.gameObject.name + suffix_1);
		}
	}

	public void AnemonReset()
	{
		if (m_NowState == LEVEL5)
		{
			return;
		}

		for (int i = 0; i < m_AnemonList.Count; i++)
		{
			m_AnemonList[i].Play(m_AnemonList[i].name + "_Reset");
		}
	}

	public void AnemonPlay()
	{
		for (int i = 0; i < m_AnemonList.Count; i++)
		{
			m_AnemonList[i].Play(m_AnemonList[i].name + "_Main");
		}
	}

	public void BubbleReset()
	{
		if (m_NowState == LEVEL5)
		{
			return;
		}

		for (int i = 0; i < m_BubbleList.Count; i++)
		{
			m_BubbleList[i].Stop();
		}
	}

	public void BubblePlay()
	{
		for (int i = 0; i < m_BubbleList.Count; i++)
		{
			m_BubbleList[i].Play();
		}
	}

}
