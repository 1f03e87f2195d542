/*
 * Manages one farm building's group of animals. It finds the AnimalManager children under
 * m_AnimalsObject, drives their per-frame update with an on-screen flag, and answers queries about
 * how many are active and what state they are in. Finished animals raise a completion-item
 * counter. Collecting an item grants the grow item plus lottery bonuses, plays icon animations,
 * awards experience through a free star slot and returns one FINISH animal to NONE. A
 * once-per-second check toggles a bonus-event marker, and for cows a shared occupancy table keeps
 * two animals from targeting the same walk point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using P = PlayerController;

public class DomesticAnimalManager : MonoBehaviour
{
	public enum AnimalType
	{
		CHICKEN = 0,
		BEE,
		COW,
		PIG,
	}

	public AnimalType m_AnimalType;
	public int m_DomesticAnimalId;
	public int m_DomesticAnimalProperId;
	public GameObject m_DomesticAnimal;
	public GameObject m_AnimalsObject;
	public GameObject m_GetItem;
	public int m_CurrentActiveAnimal;
	/// <summary>
	/// Number of uncollected completion items. SetCompletionItem raises it, OnGetCompletionItem
	/// lowers it, and it sets how many icons are shown.
	/// </summary>
	private int m_CompletionItemCount;
	[EnumProperty("ItemList")]
	public ItemListProperty m_GrowItem;
	public GameObject[] m_CompletionItem;
	public GameObject[] m_ExpStarList;
	private AnimalManager[] m_Animals;
	/// <summary>
	/// Offset from the local position to the ObjectManager center, fixed in Awake. It is added to
	/// the world position each frame so the on-screen test uses the building's center.
	/// </summary>
	private Vector2 m_CenterOffset;
	private float m_OneSecTimer;
	[SerializeField] private GameObject m_BonusDropItemEvent;

	private ItemList ___Itemlist = ItemList.NONE;
	private ItemList m_Itemlist
	{
		get
		{
			// NONE also marks a value that has not been looked up yet, so a name that resolves to
			// NONE is looked up again on every access.
			if (___Itemlist == ItemList.NONE)
			{
				___Itemlist = GameController.GetItemNameByName(name);
			}
			return ___Itemlist;
		}
	}

	/// <summary>
	/// 動物マネージャのAwake
	/// </summary>
	public void Awake()
	{
		// The occupancy table must match points one to one, since GetMovePoint indexes both with
		// the same number.
		alreadyPoint = new bool[points.Length];

		// Passing true also collects children that are currently inactive, so animals activated
		// later are already in the array that Update walks.
		m_Animals = m_AnimalsObject.GetComponentsInChildren<AnimalManager>(true);

		m_CenterOffset = (Vector2)(GetComponent<ObjectManager>().GetCenter() - transform.localPosition);
	}

	public bool HasCompletionItem { get { return m_CompletionItemCount > 0; } }

	/// <summary>
	/// 動物マネージャのUpdate.
	/// カメラ外なら一部のエフェクトをスキップ
	/// </summary>
	public void Update()
	{
		// 9.0f is the margin passed to the off-screen test; each animal receives the result so it
		// can skip effects while outside.
		bool isInside = !GameCamera.OutOfScreen((Vector2)transform.position + m_CenterOffset, 9.0f);
		
		foreach (AnimalManager animal in m_Animals)
		{
			if (animal.gameObject.activeInHierarchy)
			{
				animal.UpdateInternal(isInside);
			}
		}

		// 1 sec timer
		m_OneSecTimer += Time.deltaTime;
		// The timer is set back to zero rather than reduced by one, so each check runs just after
		// a second has passed and any excess is dropped. Every other frame returns here.
		if (m_OneSecTimer > 1f)
		{
			m_OneSecTimer = 0f;
		}
		else
		{
			return;
		}

		// The marker follows whether the animal drop-event effect is enabled for this building's
		// item. That check runs only outside the friend island, at a high enough level and with a
		// bonus controller present; otherwise the marker is hidden.
		if (FriendIslandController.In() || PlayerController.GetLevel() < BonusDropItemEventSettings.MIN_LEVEL
			|| BonusItemController.I == null)
		{
			if (m_BonusDropItemEvent != null) m_BonusDropItemEvent.SetActive(false);
			return;
		}

		if (m_BonusDropItemEvent != null) m_BonusDropItemEvent.SetActive(BonusItemController.I.IsEventEffectEnable(BonusItemController.DropType.ANIMAL, BonusItemController.UserType.BONUS_DROP_EVENT, m_Itemlist));
	}

	/// <summary>
	/// Capacity per AnimalType, indexed by its integer value: chicken 5, bee 6, cow 5, pig 5.
	/// </summary>
	public int[] m_AnimalMax = { 5, 6, 5, 5 };

	/// <summary>
	/// 牧場の状態変化.
	/// 動物がごはん落としている時 babyがdespawnの時は 発生できない
	/// </summary>
	public bool CheckAnimalState()
	{
		// True as soon as one active child is in NONE; false if none is.
		foreach (Transform animal in m_AnimalsObject.transform)
		{
			AnimalManager AnimalChild = animal.GetComponent<AnimalManager>();
			if (AnimalChild != null)
			{
				if (AnimalChild.gameObject.activeSelf && AnimalChild.m_State == AnimalManager.AnimalState.NONE)
				{
					return true;
				} 
			}
		}

		return false;
	}

	/// <summary>
	/// すべての配置動物がおやつモードか
	/// </summary>
	/// <returns>The animal all start mode.</returns>
	public bool ActiveAnimalAllGrowing()
	{
		int CntAnimalActive = 0;
		int CntAnimalEnd = 0;
		foreach(Transform animal in m_AnimalsObject.transform)
		{
			AnimalManager AnimalChild = animal.GetComponent<AnimalManager>();
			
			if(AnimalChild != null && AnimalChild.gameObject.activeSelf)
			{
				CntAnimalActive++;
			}
			
			if(AnimalChild != null && AnimalChild.gameObject.activeSelf && AnimalChild.m_State != AnimalManager.AnimalState.NONE)
			{
				CntAnimalEnd++;
			}
		}
		
		// When no child is active both counts are zero, so this returns true.
		if (CntAnimalActive == CntAnimalEnd)
			return true;
		
		return false;
	}

	/// <summary>
	/// 稼働中動物の数
	/// </summary>
	public int GetActiveAnimalCount()
	{
		int CntAnimalActive = 0;
		foreach (Transform animal in m_AnimalsObject.transform)
		{
			if (animal.gameObject.activeSelf)
				CntAnimalActive++;
		}
		return CntAnimalActive;
	}


	public bool IsActiveAnimalFull()
	{
		// Counts every active child under m_AnimalsObject, with or without an AnimalManager, and
		// needs an exact match. For a bee building, five active children gives false and six gives
		// true.
		return m_AnimalMax[(int)m_AnimalType] == GetActiveAnimalCount();
	}

	/// <summary>
	/// 非アクティブな動物の数
	/// </summary>
	public int CheckCurrentNonActiveAnimal()
	{
		int CntAnimalNonActive = 0;
		foreach (Transform animal in m_AnimalsObject.transform)
		{
			if (!animal.gameObject.activeSelf)
				CntAnimalNonActive++;
		}
		return CntAnimalNonActive;
	}

	/// <summary>
	/// 動物のアクティベート
	/// </summary>
	public void ActivateAnimal()
	{
		// Only the first inactive child in hierarchy order is switched on per call; the break
		// stops after it.
		foreach (Transform animal in m_AnimalsObject.transform)
		{
			if (!animal.gameObject.activeSelf)
			{
				animal.gameObject.SetActive(true);
				
				AnimalManager AnimalChild = animal.GetComponent<AnimalManager>();
				if (AnimalChild != null)
				{
					AnimalChild.SetStart();
					
					// 酪農家が入ってたら
					AnimalChild.CreateEffect();
				}
				break;
			}
		}
	}

	/// <summary>
	/// アクティブ中＋成長中の動物がいないか
	/// </summary>
	public bool AllAnimalStateChack()
	{
		int CntAnimalActive = 0;
		foreach(Transform animal in m_AnimalsObject.transform)
		{
			if(animal.gameObject.activeSelf)
			{
				AnimalManager AnimalChild = animal.GetComponent<AnimalManager>();
				if (AnimalChild != null)
				{
					if(AnimalChild.m_State == AnimalManager.AnimalState.NONE)
					{
						CntAnimalActive ++;
					}
				}
			}
		}
		// True when no active animal is in NONE, including when no animal is active at all.
		if (CntAnimalActive == 0)
			return true;
		return false;
	}

	/// <summary>
	/// 成長アイテムの配置
	/// </summary>
	public void SetCompletionItem()
	{
		m_CompletionItemCount++;
		SetCompletionItemIcon();
	}

	/// <summary>
	/// 成長アイテムのUI表示
	/// </summary>
	public void SetCompletionItemIcon()
	{
		for (int i = 0; i < m_CompletionItem.Length; i++)
			m_CompletionItem[i].SetActive(false);

		// Hides every icon, then shows the first m_CompletionItemCount of them, so the count
		// indexes straight into the array.
		for (int i = 0; i < m_CompletionItemCount; i++)
			m_CompletionItem[i].gameObject.SetActive(true);
	}

	/// <summary>
	/// 成長アイテムのゲット
	/// </summary>
	public void OnGetCompletionItem()
	{
		if ((ItemList)m_GrowItem == ItemList.NONE)
		{
			Debug.LogError("Growing item is invalid. " + m_GrowItem);
			return;
		}

		var target = new List<KeyValuePair<ItemList, int>>();
		target.Add(new KeyValuePair<ItemList, int>((ItemList)m_GrowItem, 1));

		// ボーナスイベント
		var bonus_target = new List<ItemList>();
		if (BonusItemController.I != null)
		{
			// Lottery entries split two ways. Bonus-drop-event entries join target, which adds
			// them to the inventory, counts them for missions and animates them, but only at or
			// above the minimum level. Any other entry is expanded into one list element per unit
			// (count 3 gives three elements) and handed to ShowDropItemNone.
			var lot_result = BonusItemController.I.LotItems(BonusItemController.DropType.ANIMAL, m_Itemlist, -1);
			if (lot_result != null)
			{
				for (var i = 0; i < lot_result.Count; i++)
				{
					if (lot_result[i].userType == BonusItemController.UserType.BONUS_DROP_EVENT)
					{
						if (BonusDropItemEventSettings.MIN_LEVEL <= PlayerController.GetLevel())
							target.Add(new KeyValuePair<ItemList, int>(lot_result[i].item, lot_result[i].count));
						continue;
					}

					for (var j = 0; j < lot_result[i].count; j++) bonus_target.Add(lot_result[i].item);
				}
			}

		}

		for (int i = 0; i < target.Count; i++)
		{
			var elem = target[i];
			PlayerController.AddItemCount(elem.Key, target[i].Value);

			// Each entry in target counts once toward the animal mission with its own quantity,
			// keyed by this GameObject's name.
			MissionController.I.AddCount(MissionType.ANIMAL, target[i].Value, gameObject.name);
		}

		// アイテムのポップを行う
		StartCoroutine(_GenerateUIGetItemAnimation(target));


		if (bonus_target.Count > 0)
		{
			BonusItemController.I.ShowDropItemNone(bonus_target, transform.position);
		}

		m_CompletionItemCount--;
		SetCompletionItemIcon();

		int exp = GameController.sInstance.m_ItemList.Param[(int)(ItemList)m_GrowItem].ExperiencePoint; 	// 成長アイテムの経験値
		// Experience is granted only when an inactive star exists; with every star already shown,
		// no experience is added.
		for (int i = 0; i < m_ExpStarList.Length; i++)
		{
			if (!m_ExpStarList[i].activeSelf)	// ポイントの表示
			{
				m_ExpStarList[i].SetActive(true);
				m_ExpStarList[i].GetComponent<ExperienceStar>().m_GrowItem = m_GrowItem;
				PlayerController.AddExperience(exp);
				break;
			}
		}

		// Only the first FINISH animal in hierarchy order is reset, matching the single item
		// collected, and its care time restarts at zero.
		foreach (Transform animal in m_AnimalsObject.transform)
		{
			AnimalManager AnimalChild = animal.GetComponent<AnimalManager>();
			if (AnimalChild != null)
			{
				if (AnimalChild.m_State == AnimalManager.AnimalState.FINISH)
				{
					AnimalChild.m_State = AnimalManager.AnimalState.NONE;
					AnimalChild.m_CareTime = 0;
					break;
				}
			}
		}

		TutorialController.OnCompletionItem((ItemList)m_GrowItem);
	}

	private IEnumerator _GenerateUIGetItemAnimation(List<KeyValuePair<ItemList, int>> target)
	{
		// スクリーン上の牧場の位置をスクリーン位置に
		for (var targetIndex = 0; targetIndex < target.Count; targetIndex++)
		{
			var growItem = target[targetIndex].Key;
			var itemCount = target[targetIndex].Value;

			// One icon is spawned per unit, 0.3 seconds apart, at the first completion icon's
			// position. The main camera projects that position to screen space, the UI camera maps
			// it back, and local z is then fixed at 1.0.
			for (var i = 0; i < itemCount; i++)
			{
				GameObject item = Instantiate(m_GetItem);
				item.transform.parent = UIController.sInstance.m_ShutterIcon;
				Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(m_CompletionItem[0].transform.position);
				item.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0.0f));
				item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, 1.0f);
				item.GetComponent<UIGetItemAnimation>().SetItemSprite(growItem, UIGetItemAnimation.TARGET_TYPE.SHUTTER);

				yield return new WaitForSeconds(0.3f);
			}
		}
	}

	/// <summary>
	/// 成長アイテムの数
	/// </summary>
	public int GetCompletionItemCount()
	{
		// Counts shown icons rather than reading m_CompletionItemCount, so it reflects what
		// SetCompletionItemIcon last displayed.
		int ActiveCount = 0;
		for (int i = 0; i < m_CompletionItem.Length; i++)
		{
			if (m_CompletionItem[i].gameObject.activeSelf)
				ActiveCount++;
		}

		return ActiveCount;
	}

	/// <summary>
	/// 成長終了までの時間
	/// </summary>
	public int GetRemainingTime()
	{
		int m_Time = 0;

		// There is no early exit, so the result is the time from the last active animal in
		// hierarchy order, or 0 if none is active.
		foreach (Transform animal in m_AnimalsObject.transform)
		{
			AnimalManager AnimalChild = animal.GetComponent<AnimalManager>();
			if (AnimalChild != null)
			{
				if (AnimalChild.gameObject.activeSelf)
				{
					m_Time = AnimalChild.GetRemainingTime();
				}
			}
		}

		return m_Time;
	}

	/// <summary>
	/// おやつエフェクトの表示中？
	/// </summary>
	public void PopUpOpen()
	{
		foreach (Transform animal in m_AnimalsObject.transform)
		{
			AnimalManager AnimalChild = animal.GetComponent<AnimalManager>();
			if (AnimalChild != null)
			{
				// Inactive children are not skipped here. A close timer starts for each NONE
				// animal whose popup was hidden, so two such animals start two timers, and each
				// timer hides every popup after five seconds.
				if (AnimalChild.m_State == AnimalManager.AnimalState.NONE)
				{
					if (!AnimalChild.m_PopUp.activeSelf)
					{
						StartCoroutine(PopUpClose());
					}
					AnimalChild.m_PopUp.SetActive(true);
				}
			}
		}
	}

	public IEnumerator PopUpClose()
	{
		yield return new WaitForSeconds(5.0f);

		foreach (Transform child in m_AnimalsObject.transform)
		{
			AnimalManager animalChild = child.GetComponent<AnimalManager>();
			if (animalChild != null)
				animalChild.m_PopUp.SetActive(false);
		}
	}

	/// <summary>
	/// 配置時の設定
	/// </summary>
	public void FirstStartSet()
	{
		foreach (Transform animal in m_AnimalsObject.transform)
		{
			AnimalManager AnimalChild = animal.GetComponent<AnimalManager>();
			if (AnimalChild != null)
			{
				// 初めの一つ以外は0で
				if (AnimalChild.m_ProperId == 0) // 鳥とハチが2コ以上置かれたら時に-1になる
				{
					AnimalChild.gameObject.SetActive(true);
					AnimalChild.FirstStartSet();
				}
				else if (AnimalChild.m_ProperId == 1 || AnimalChild.m_ProperId == 2)
				{
					AnimalChild.gameObject.SetActive(true);
				}
			}
		}
	}

	//------------------------------------------
	// 牛専用
	//------------------------------------------
	[SerializeField] private Vector2[] points;
	private bool[] alreadyPoint;

	// 移動ポイントのランダム化
	public KeyValuePair<Vector3, int> GetMovePoint(int cur)
	{
		// Draws until an unmarked index turns up. The caller's current index stays marked during
		// the draw, so it is never handed back. Example: with four points, index 1 held as cur and
		// 3 held by another cow, only 0 or 2 can come back; if 2, slot 1 is freed and slot 2 is
		// marked.
		int rnd;
		do
		{
			rnd = Random.Range(0, points.Length);
		} while (alreadyPoint[rnd]);
		// A negative cur means the caller holds no point yet.
		if (0 <= cur) alreadyPoint[cur] = false;
		alreadyPoint[rnd] = true;
		return new KeyValuePair<Vector3, int>(points[rnd], rnd);
	}

	// 歩行不可能ポイント ここは固定
	public void ResetMovePoint(int i)
	{
		// Frees slot i without picking a new point.
		alreadyPoint[i] = false;
	}
}
