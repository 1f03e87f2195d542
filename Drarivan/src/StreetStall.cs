/*
 * Runs a two-slot street stall. A character that comes within reach of a free entry point claims
 * it through IsUsable, which sets a bit in used and returns a RoutineParam for the
 * Decoparts_StreetStall state. A claimed character registers itself with Assign, finds whoever
 * holds the other slot with GetPartner, and gives its slot back with Finish or Release.
 * SummonVisitor sets Playing and sends nearby free cats into the visitor state with start, action
 * and exit points. Finish clears Playing again through LeaveVisitor. Food objects are shown,
 * hidden and put back to their default pose by index.
 */
using UnityEngine;

public class StreetStall : DecopartsManager
{
	public class RoutineParam
	{
		/// <summary>
		/// Slot index into entryPoints, and also the bit of used that this character holds;
		/// GetPartner reads slot 1 - characterIndex.
		/// </summary>
		public int characterIndex;
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public ActionType type;
		/// <summary>
		/// Set only for Customer slots, from m_Foods at the same index; otherwise it stays null.
		/// </summary>
		public Food food;
		public ObjectManager objManager;

		public float minEatInterval;
		public float maxEatInterval;
	}

	public class VisitorParam
	{
		public StreetStall m_Instance;
		public Vector3 m_Offset;
		public Vector3 m_ActionPoint;
		public Vector3 m_ExitPoint;
	}

	public enum ActionType
	{
		Clerk,
		Customer,
	}

	//出店(クレープ屋)で再生されるクレープinfo
	[System.Serializable]
	public class Food
	{
		public Animation animation;
		public string AppearAnimName;
		public string VanishAnimName;
		public string[] EatAnimNames;
	}
	
	//----------StreetStallInfo----------
	[UnityEngine.SerializeField]
	public Vector3[] entryPoints;
	[UnityEngine.SerializeField]
	public Vector3[] middlePoints;
	[UnityEngine.SerializeField]
	public Vector3[] actionPoints;
	[UnityEngine.SerializeField]
	private ActionType[] types;

	[UnityEngine.SerializeField]
	public Food[] m_Foods;
	[UnityEngine.SerializeField]
	public GameObject[] m_FoodObjects;

	[UnityEngine.SerializeField]
	private float m_MinEatInterval;
	[UnityEngine.SerializeField]
	private float m_MaxEatInterval;

	[UnityEngine.SerializeField]
	private Vector3[] m_DefaultPosition;
	[UnityEngine.SerializeField]
	private Vector3[] m_DefaultRotation;

	[UnityEngine.SerializeField]
	private Vector3[] m_VisitorPoints;
	[UnityEngine.SerializeField]
	private Vector3[] m_VisitorStartPoints;
	[UnityEngine.SerializeField]
	private Vector3[] m_VisitorExitPoints;

	//Streetstall同時起動可能フラグ
	[UnityEngine.SerializeField]
	private bool simultaneousUse = true;
	//ミニゲームルーレットの待機時間
	[UnityEngine.SerializeField]
	public float waitActionInterval = 0.5f;
	//ミニゲームルーレットのEnemy待機時間
	[UnityEngine.SerializeField]
	public float maxWaitTime = 10f;
	//ミニゲームの勝率
	[UnityEngine.SerializeField]
	public float winningRate = 0.5f;
	//ミニゲームの時間
	[UnityEngine.SerializeField]
	public int minActionCount = 20;
	[UnityEngine.SerializeField]
	public int maxActionCount = 30;

	//絶対変えてはいけない数値
	private CharacterState_Decoparts_StreetStall[] charas;
	/// <summary>
	/// Bit mask of claimed entry points, with bit i standing for entryPoints[i]; 0b01, for example,
	/// means slot 0 is taken and slot 1 is free.
	/// </summary>
	private int used;

	private Animation foodAnimation;
	private Vector3 foodDefaultPos;

	public bool Playing
	{
		get;
		private set;
	}

	public void ResetFoodParam()
	{
		for (int i = 0; i < m_FoodObjects.Length; ++i)
		{
			// m_DefaultPosition and m_DefaultRotation are read with the food object's index, so
			// both need at least as many entries as m_FoodObjects.
			m_FoodObjects[i].transform.localPosition = RevisionTurn(m_DefaultPosition[i]);
			m_FoodObjects[i].transform.localRotation = Quaternion.Euler(m_DefaultRotation[i]);
		}
	}

	public void SetActiveFood(bool active)
	{
		for (int i = 0; i < m_FoodObjects.Length; ++i)
		{
			m_FoodObjects[i].SetActive(active);
		}
	}

	//アイテムの出入口
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	//アイテム使用可能かチェック(１つでも使用していればRETURNする)
	public override bool IsBusy()
	{
		return used != 0;
	}

	//アイテム使用可能かチェック(全て使用中のみRETURNする)
	public override bool IsAllBusy()
	{
		// Every slot counts as claimed only when every low bit is set: with two entry points the
		// mask must equal (1 << 2) - 1 = 3.
		return used == (1 << entryPoints.Length) - 1;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	//アイテム使用可能かチェック(inIndex座席目のみチェックする)
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((1 << entryPointIndex) & used) != 0;
	}

	//アイテム終了
	public void Finish(RoutineParam param)
	{
		int index = param.characterIndex;
		// Clears only this slot's bit, so the other slot stays claimed, yet LeaveVisitor sets
		// Playing to false even while a partner remains.
		used &= ~(1 << index);
		charas[index] = null;
		LeaveVisitor();
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// One slot per entry point, indexed by RoutineParam.characterIndex; each starts null until
		// Assign fills it.
		charas = new CharacterState_Decoparts_StreetStall[entryPoints.Length];
		used = 0;
		Playing = false;
	}
	
	public void Assign(CharacterState_Decoparts_StreetStall chara, RoutineParam param)
	{
		charas[param.characterIndex] = chara;
	}

	public void Release(CharacterState_Decoparts_StreetStall chara, RoutineParam param)
	{
		int index = param.characterIndex;
		// Clears the slot only if it still holds this character, so a late release cannot remove a
		// character that has since taken the slot.
		if( charas[index] == chara )
		{
			charas[index] = null;
		}
	}

	public CharacterState_Decoparts_StreetStall GetPartner(RoutineParam param)
	{
		int index = param.characterIndex;
		// Pairs slot 0 with slot 1 and back; the result is null while the other slot has no
		// assigned character.
		return charas[1 - index];
	}
	
	public void SummonVisitor(Character player)
	{
		Playing = true;

		//自分に属しているネコは除き、残りのネコから近い順にnum匹を返す
		Character[] chara = CatController.GetNearFreeCat(transform.localPosition, m_VisitorStartPoints.Length, new Character[] {player}, false);

		//毎回違う席に	張り込みに行く
		ArrayUtility_.Shuffle (m_VisitorStartPoints);

		// GetNearFreeCat is asked for as many cats as there are start points; i indexes all three
		// visitor point arrays, which need matching lengths.
		for (int i = 0; i < chara.Length; ++i)
		{
			VisitorParam param = new VisitorParam ();

			// アクション開始座標
			param.m_Instance = this;
			param.m_Offset = RevisionTurn(m_VisitorStartPoints[i]);
			param.m_ActionPoint = RevisionTurn(m_VisitorPoints[i]);
			param.m_ExitPoint = RevisionTurn(m_VisitorExitPoints[i]);

			//訪問者モードでないとき
			if (chara[i].State != CharacterState.Decoparts_StreetStall)
				chara[i].ChangeState(CharacterState.Decoparts_StreetStallVisitor, param, false);
		}
	}

	public void LeaveVisitor()
	{
		Playing = false;
	}
	
	// アイテム使用可能かチェックして、可能なら使用者としてCharacterを返す
	protected override Param IsUsable(Character chara)
	{
		//アイテム位置と、キャラ位置のベクトル
		//relativePos = (AtariA - B) * 回転値セット => 回転値セットは左右決定値
		Vector3 relativePos = RevisionTurn(chara.transform.localPosition - transform.localPosition);

		for( int i = 0 ; i < entryPoints.Length ; ++i )
		{
			int bit = 1 << i;

			//既に使われています
			if ((bit & this.used) != 0)
				continue;
			
			//isometric_2Dでは4-0で、距離は約3.3
			//通常2Dでは3.75-0.83で、距離は約3.3
			if ((entryPoints [i] - relativePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			// The slot is claimed before the param is built, so the next character checked skips
			// it; slots are tried from index 0 and the first free one in reach wins.
			used |= bit;
			
			//アイテムの情報
			RoutineParam param = new RoutineParam();
			// Entry, middle and action points are converted with TransformPoint, while the reach
			// test above compares against entryPoints as stored.
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.middlePoint = TransformPoint(middlePoints [i]);
			param.actionPoint = TransformPoint (actionPoints [i]);
			param.characterIndex = i;
			param.type = types[i];
			param.objManager = objManager;
			param.minEatInterval = m_MinEatInterval;
			param.maxEatInterval = m_MaxEatInterval;
			if (types[i] == ActionType.Customer)
				param.food = m_Foods[i];
			
			return CreateParam(CharacterState.Decoparts_StreetStall, param);
		}
		
		// Null when every slot is taken or when none is within ENTRY_DISTANCE_LIMIT_SQR of the
		// character.
		return null;
	}
}
