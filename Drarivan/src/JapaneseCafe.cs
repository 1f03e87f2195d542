/*
 * Runs a seating decoration where characters sit at paired entry and sit points and may eat from a
 * food object. Seat occupancy lives in the bitmask sits, with bit i standing for seat i. IsUsable
 * claims the first free seat that is close enough, sets its bit and returns a RoutineParam whose
 * positions pass through RevisionTurn. The character's routine later releases the seat through
 * Finish with the same mask. The food methods switch which children of a FoodObject are visible to
 * show eating stages, and reset every food object's position.
 */
using UnityEngine;

public class JapaneseCafe : DecopartsManager
{
	private const int DEFAULT_OBJECT_INDEX = 0;

	//shadowはオブジェクトの"Shadow"
	private const int SHADOW_OBJECT_INDEX = 4;
	//片方のキャラのアニメーションからもうひとつのキャラのアニメーションの遅れ
	private const float m_animTimeLag = 0.4f;
	/// <summary>
	/// entryPoints and sitPoints are read at the same index i, and IsUsable reads sitPoints[i] for
	/// every entry point, so sitPoints must be at least as long as entryPoints.
	/// </summary>
	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private Vector3[] sitPoints;
	/// <summary>
	/// Bitmask of claimed seats; for example, seats 0 and 2 in use gives 0b101 = 5.
	/// </summary>
	private int sits;

	//食べ物を置く場所(キャラの座標から見たオブジェクトの座標)
	[SerializeField]
	private Vector3 foodPosition;

	//食べ物を食べるためにしゃがむまでのキャラの行動位置(マップの最初ある、オブジェクトから見たキャラの位置)
	[SerializeField]
	private Vector3 actionPoint;

	[SerializeField]
	private FoodObject[] m_FoodObjects;

	private Transform m_trans;

	[SerializeField]
	private int m_EatModePercent = 50;		// 何％の確率で食事モードを行うか(残りの確率で遊びにいく)


	[SerializeField]
	private float sitTime = 0.8f;

	[SerializeField]
	private float sitStartTimiing = 0.7f; //何秒でしゃがむまで行くか

	//どれだけ使用するか(最小秒)
	[SerializeField]
	private float minSittingTime = 10f;
	//どれだけ使用するか(最大秒)
	[SerializeField]
	private float maxSittingTime = 20f;

	#region public
	//食べ物を置く場所(オブジェクトの座標)
	public Vector3 FoodPosition
	{
		get
		{
			return foodPosition;
		}
	}
	public float AnimTimeLag
	{
		get
		{
			return m_animTimeLag;
		}
	}
	//食べ物を取得
	public FoodObject[] FoodObjects
	{
		get
		{
			return m_FoodObjects;
		}
	}

	public Transform CacheTrans
	{
		get
		{
			if (m_trans == null)
			{
				m_trans = this.transform;
			}
			return m_trans;
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	public override bool IsBusy()
	{
		return (sits != 0);
	}
	public override bool IsAllBusy()
	{
		// With 3 sit points, mask = (1 << 3) - 1 = 7, so this is true only when bits 0, 1 and 2
		// are all set.
		int mask = (1 << sitPoints.Length) - 1;

		return (sits & mask) == mask;
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((sits & (1 << entryPointIndex)) != 0);
	}
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	#endregion

	#region mono
	protected override void Awake()
	{
		base.Awake();
		sits = 0;

		// SE 先行読み
		this.SoundDelayLoad(SoundManager.SE.CHIME);
	}

	public void Finish(int useMask)
	{
		// Clears only the bits in useMask, so seats claimed by other characters stay busy.
		sits &= ~useMask;
	}
	#endregion

	#region private

	protected override Param IsUsable(Character chara)
	{
		// Offset of the character from this object, in the same local frame as the turned entry
		// points it is compared against.
		Vector3 position = chara.transform.localPosition - this.transform.localPosition;

		for (int i = 0; i < entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			// already used -> false
			int mask = 1 << i;
			if ((sits & mask) != 0)
			{
				continue;
			}

			// distance
			if ((entryPoint - position).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.sitStartTiming = sitStartTimiing;
			param.sitTime = sitTime;
			param.sitPoint = RevisionTurn(sitPoints[i]);
			param.useMask = mask;
			param.minSittingTime = minSittingTime;
			param.maxSittingTime = maxSittingTime;
			param.index = i;
			// A uniform float from 0 to 100 above 50, so about half the visits choose eating.
			param.isEatMode = Random.Range(0f, 100f) > 50;
			param.foodPosition = RevisionTurn(foodPosition);
			param.actionPoint = RevisionTurn(actionPoint);

			// The seat is claimed before the routine starts, so another character checking
			// afterwards skips it.
			sits |= param.useMask;
			return CreateParam(CharacterState.Decoparts_JapaneseCafe, param);
		}

		// Reached when every seat is claimed or too far from the character.
		return null;
	}


	#endregion


	#region FoodObject
	[System.Serializable]
	public class FoodObject
	{
		[SerializeField]
		private Vector3 point;

		[SerializeField]
		private GameObject m_Object;

		[SerializeField]
		private Animation m_anime;

		private string m_ObjectName;
		private Transform m_CacheTrans;

		public Vector3 Point
		{
			get
			{
				return point;
			}
		}
		public GameObject Object
		{
			get
			{
				return m_Object;
			}
		}
		public string ObjectName
		{
			get
			{
				if (string.IsNullOrEmpty(m_ObjectName))
				{
					// Cached once because the name prefixes every clip played through Play.
					m_ObjectName = m_Object.name;
				}

				return m_ObjectName;
			}
		}
		public Transform CacheTrans
		{
			get
			{
				if (m_CacheTrans == null)
				{
					m_CacheTrans = this.Object.transform;
				}

				return m_CacheTrans;
			}
		}

		//アニメーションの再生
		public bool Play(string animation)
		{
			// The clip name is the object's name followed by the given suffix, such as "Middle".
			return this._Play(ObjectName + animation);
		}
		//アニメーションの再生処理
		private bool _Play(string animation)
		{
			return m_anime.Play(animation);
		}
		//アニメーションをとめる
		private void _Stop()
		{
			m_anime.Stop();
		}
		public void Stop()
		{
			this._Stop();
		}
	}
	#endregion

	#region public function

	//キャラの位置を多くしてる場所から見たオブジェクトの位置として渡す
	public class RoutineParam
	{
		public int useMask;
		public int index;
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public float sitTime;
		public float sitStartTiming;
		public bool isEatMode;
		public float minSittingTime;
		public float maxSittingTime;
		public Vector3 foodPosition;
		public Vector3 actionPoint;
	}

	//アイテムを取得
	public FoodObject GetFoodObject(int index)
	{
		// An index past the end falls back to the first food object; a negative index is not
		// caught here and will throw.
		if (index < m_FoodObjects.Length)
		{
			return m_FoodObjects[index];
		}
		else
		{
			return m_FoodObjects[DEFAULT_OBJECT_INDEX];
		}
	}

	//指定した子のオブジェを非表示にする
	public void HideFood(int index)
	{
		FoodObject Fobj = m_FoodObjects[index];
		// Only children 0 and SHADOW_OBJECT_INDEX stay visible, which returns the food to its
		// initial look.
		for (int i = 0; i < Fobj.CacheTrans.childCount; ++i)
		{
			if (i == DEFAULT_OBJECT_INDEX || i == SHADOW_OBJECT_INDEX) // 初期オブジェ
			{
				Fobj.CacheTrans.GetChild(i).gameObject.SetActive(true);
			}
			else
			{
				Fobj.CacheTrans.GetChild(i).gameObject.SetActive(false);
			}
		}

		Fobj.Stop();
		// Resets the position of every food object, not only the one at index.
		SetIceDefaultPosition();
	}

	//オブジェごと消える前のアニメーション再生
	public void PlayFoodAnime(int index, int startIndex, CharaAnime anime)
	{
		FoodObject Fobj = m_FoodObjects[index];
		// Leaves only child startIndex visible before the "Middle" clip starts.
		MeltingIceAnimation(index, startIndex);

		Fobj.Play(
			(!IsTurned()) ? "Middle" : "Middle___turn"
			);
	}

	//消えるアニメーション
	public void EatEnd(int index)
	{
		FoodObject Fobj = m_FoodObjects[index];
		Fobj.Stop();
		SetIceDefaultPosition();

		// Leaves only child 3 visible; the shadow child is switched back on just after.
		MeltingIceAnimation(index, 3);

		//影の表示
		m_FoodObjects[index].CacheTrans.GetChild(SHADOW_OBJECT_INDEX).gameObject.SetActive(true);
	}

	public void VanishFoodAll(int index)
	{
		FoodObject Fobj = m_FoodObjects[index];
		Fobj.Stop();
		SetIceDefaultPosition();

		// Leaves only child 0 visible, then restores the shadow below.
		MeltingIceAnimation(index, 0);

		//影の表示
		m_FoodObjects[index].CacheTrans.GetChild(SHADOW_OBJECT_INDEX).gameObject.SetActive(true);
	}

	//開始Indexによって溶けるアニメを変える
	public void MeltingIceAnimation(int index, int startIndex)
	{
		FoodObject Fobj = m_FoodObjects[index];
		m_FoodObjects[index].Object.SetActive(true);

		// Exactly one child stays active when startIndex is in range; an out-of-range startIndex
		// hides all of them.
		for (int i = 0; i < Fobj.CacheTrans.childCount; ++i)
		{
			GameObject childObj = Fobj.CacheTrans.GetChild(i).gameObject;
			if (i == startIndex)
			{
				childObj.SetActive(true);
			}
			else
			{
				childObj.SetActive(false);
			}
		}
	}

	public void SetIceDefaultPosition()
	{
		foreach (FoodObject item in m_FoodObjects)
		{
			// Point goes through RevisionTurn, so the reset position follows the decoration's
			// turned state.
			item.CacheTrans.localPosition = RevisionTurn(item.Point);
		}
	}
	#endregion
}
