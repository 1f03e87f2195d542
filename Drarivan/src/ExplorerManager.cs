/*
 * Runs one timed mining expedition. StartExploring spends a scoop tool, records the start time and
 * sends a cat out. Update then calls Exploring every frame until the time since the start passes
 * the tool's duration. FinishExploring fills m_DeliverableItems and moves the state to FINISH. A
 * tap in FINISH runs GetDeliverables, which grants the items, opens the result dialog and, through
 * SetDeverables, returns the state to NONE once the list is empty. m_ExplorerState, m_ExplorerFlag
 * and m_StartExplorerTime together carry the session.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExplorerManager : MonoBehaviour
{
	private const string WORKING_HELMET_NAME = "HEADEXPLORERHELMETDUMMY";

	public ExplorerState m_ExplorerState = ExplorerState.NONE;
	public List<ItemList> m_DeliverableItems;
	public exSprite[] m_Deliverables;
	/// <summary>
	/// Duration looked up for m_ExplorerItem; Exploring finishes only once the measured difference
	/// is strictly greater than it.
	/// </summary>
	public float m_ExplorerTime;
	/// <summary>
	/// Taken from GameController.GetNowTime. A nonzero value together with a set tool lets Start
	/// resume the session, and FinishExploring resets it to 0.
	/// </summary>
	public long m_StartExplorerTime;
	public float m_ElapsedTime;
	public long m_FinishExplorerTime;
	public Vector2Int m_EntryCoord = new Vector2Int(12, 28);
	public GameObject m_GetItem;
	public GameObject m_SandbagParent;
	[HideInInspector]
	public Character m_Cat;
	private CharacterState_Explorer m_ExplorerCat;
	/// <summary>
	/// True while the timer runs; Update calls Exploring only while it is set, and SkipTime and
	/// SendSkipTimeActionLog return early without it.
	/// </summary>
	private bool m_ExplorerFlag;
	public bool IsWorkingCat {
		get;
		set;
	}
	private bool m_IsWorkingCat;
	/// <summary>
	/// Set by FinishExploring and cleared at the start of GetDeliverables, so a second tap cannot
	/// run the grant twice.
	/// </summary>
	private bool m_GetItemEnable;
	private float m_DeltaTime;
	public ItemList m_ExplorerItem = ItemList.NONE;
	private bool m_IsWearHead;
	[SerializeField]
	public TruckParam m_TruckParam;

	[System.Serializable]
	public class TruckParam
	{
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 ridePoint;
		public Vector3 middlePoint;
		public Vector3 throwPoint;
		public Vector3 offset;
	}

	public enum ExplorerState
	{
		NONE = -1,
		EXPLORING,
		FINISH,
	}

	void Start()
	{
		IsWorkingCat = false;

		// Resumes a kept session with the duration recomputed from the tool; m_Cat stays null
		// here, so Exploring skips its accessory step.
		if(m_StartExplorerTime != 0 && m_ExplorerItem != ItemList.NONE)
		{
			m_ExplorerTime = ExplorerParameterSettingsUtil.I.SetExploringTime(m_ExplorerItem);

			m_ExplorerFlag = true;
			m_ExplorerState = ExplorerState.EXPLORING;
		}
	}
	
	void Update()
	{
		if(m_ExplorerFlag)
		{
			Exploring();
		}

		// While in FINISH, the finish animation is started and the sandbag shown on every frame,
		// until SetDeverables resets the state to NONE.
		if(m_ExplorerState == ExplorerState.FINISH)
		{
			PlaySandbagAnimation(false);
		}
	}

	public int GetSideDiamond()
	{
		return GameController.GetDiamondSide(ItemList.EXPLORERCAVE);
	}

	public void OnTap()
	{
		if(m_ExplorerState == ExplorerState.FINISH && Singleton<DialogManager>.I.ForefrontPanel == null && m_GetItemEnable)
		{
			StartCoroutine(GetDeliverables());
		}
	}

	public bool IsGetItemEnable()
	{
		return m_GetItemEnable;
	}

	public void StartExploring(string toolName)
	{
		// Ignored unless idle, so a call during EXPLORING or FINISH neither spends a tool nor
		// restarts the timer.
		if(m_ExplorerState == ExplorerState.NONE)
		{
			m_ExplorerState = ExplorerState.EXPLORING;
			// Enum.Parse throws on a name that is not an ItemList member, before any tool is
			// spent.
			m_ExplorerItem = (ItemList)System.Enum.Parse(typeof(ItemList), toolName);

			PlayerController.AddItemCount(m_ExplorerItem, -1);
			UIController.SetExplorerToolItemCount(m_ExplorerItem);
			m_ExplorerTime = ExplorerParameterSettingsUtil.I.SetExploringTime(m_ExplorerItem);

			m_ExplorerFlag = true;

			m_StartExplorerTime = GameController.GetNowTime();
			m_FinishExplorerTime = 0;
			
			m_Cat = CatController.Explorer(this);

			IsWorkingCat = true;
			m_IsWearHead = false;

			if (!TutorialController.IsTutorialEnd("LetsExplorer"))
			{
				Tutorial_LetsExplorer.OnTapUseScoop();
			}

			if (!m_IsWearHead)
			{
				List<WearAccessoryInfo> accessories = m_Cat.m_AccessoryManager.GetWearAccessoryInfos();
				foreach (WearAccessoryInfo a in accessories)
				{
					if (AccessoryPartUtil.IsHeadContain(a.Part))
					{
						m_IsWearHead = true;
						break;
					}
				}
			}

			// A temporary helmet is worn only when no worn accessory occupies a head part; ReqLoad
			// loads that part, and Exploring makes it visible once loading completes.
			if (!m_IsWearHead)
			{
				// つけてる帽子が0なら安全第一を仮で付ける
				m_Cat.m_AccessoryManager.SetWearAccessory("CLHEADEXPLORERHELMETDUMMY");
				m_IsWearHead = true;

				if (m_Cat != null && m_Cat.m_AccessoryManager != null)
				{
					m_Cat.m_AccessoryManager.ReqLoad(AccessoryPart.HEAD);
				}
			}
		}
	}

	public void FinishExploring()
	{
		m_ExplorerFlag = false;
		m_ExplorerState = ExplorerState.FINISH;
		m_GetItemEnable = true;

		m_DeltaTime = 0;
		m_StartExplorerTime = 0;
		m_FinishExplorerTime = GameController.GetNowTime();

		// The rewards are already in the list at this point, so SetDeverables keeps the FINISH
		// state and shows the sandbag.
		SetDeverables();

		if (m_Cat != null && m_Cat.m_AccessoryManager.IsWearing(WORKING_HELMET_NAME))
		{
			m_Cat.m_AccessoryManager.UnsetAccessory(WORKING_HELMET_NAME);
		}

		m_Cat = null;
		m_IsWearHead = false;

		if(!TutorialController.IsTutorialEnd("LetsExplorer"))
		{
			Tutorial_LetsExplorer.OnFinishExploring();
		}
	}

	public void Exploring()
	{
		if(!m_ExplorerFlag)
		{
			m_ExplorerFlag = true;
		}

		// Accessories are shown only after the requested load reports complete; the error flag is
		// not consulted.
		if (m_Cat != null && m_Cat.m_AccessoryManager != null)
		{
			bool isError = false;
			if (m_Cat.m_AccessoryManager.IsLoadComplete(out isError))
			{
				m_Cat.m_AccessoryManager.ReqVisible();
			}
		}

		m_DeltaTime = GameController.GetDiffTime(m_StartExplorerTime);
		m_ElapsedTime = GameController.GetDiffTime(m_StartExplorerTime);

		// A negative difference resets the start to now, so the countdown restarts from zero.
		if(m_DeltaTime < 0f)
		{
			m_StartExplorerTime = GameController.GetNowTime();
		}

		if(m_DeltaTime > m_ExplorerTime)
		{
			// During the LetsExplorer tutorial the reward is a fixed four silver and two gold
			// instead of a random draw.
			if(TutorialController.IsTutorialEnd("LetsExplorer") == false && Tutorial_LetsExplorer.IsFinishExploring() == false)
			{
				m_DeliverableItems.Add(ItemList.EXPLORERSILVER);
				m_DeliverableItems.Add(ItemList.EXPLORERSILVER);
				m_DeliverableItems.Add(ItemList.EXPLORERSILVER);
				m_DeliverableItems.Add(ItemList.EXPLORERSILVER);

				m_DeliverableItems.Add(ItemList.EXPLORERGOLD);
				m_DeliverableItems.Add(ItemList.EXPLORERGOLD);
			}
			else
			{
				// Integer Random.Range excludes the upper bound, hence the +1. With the base
				// tables min equals max, so the basic scoop gives Range(6, 7), which is exactly 6
				// draws.
				int getCount = Random.Range(ExplorerParameterSettingsUtil.I.SetExploringMinDeliverablesAtOneTime(m_ExplorerItem), ExplorerParameterSettingsUtil.I.SetExploringMaxDeliverablesAtOneTime(m_ExplorerItem) + 1);

				for(int i = 0; i < getCount; i++)
				{
					m_DeliverableItems.Add(ExplorerParameterSettingsUtil.I.LotMineral(m_ExplorerItem));
				}
			}

			FinishExploring();
		}
	}

	public IEnumerator GetDeliverables()
	{
		// Cleared before anything else so OnTap cannot start this coroutine again while it runs.
		m_GetItemEnable = false;

		// 拾ったアイテムをプレイヤーに付与
		Dictionary<ItemList, int> getItems = new Dictionary<ItemList, int>();
		foreach(ItemList getItem in m_DeliverableItems)
		{
			ItemListParam.InnerClass itemParam = GameController.sInstance.m_ItemList.Param[(int)getItem];
			// A FacilityItemCount of 0 or 1 grants one unit; a larger value, such as 3, grants
			// that many per entry.
			int itemCount = (itemParam.FacilityItemCount <= 1) ? 1 : itemParam.FacilityItemCount;

			// Decoration and seasonal shop types go to the box list; all other types go to the
			// plain item counts.
			switch (itemParam.ShopType)
			{
				case ShopType.DECORATION:
				case ShopType.SEASON:
				case ShopType.NONSEASON:
					PlayerController.AddBoxItemList(getItem, itemCount);
					break;
				default:
					PlayerController.AddItemCount(getItem, itemCount);
					break;
			}

			if(getItems.ContainsKey(getItem))
			{
				getItems[getItem] += itemCount;
			}
			else
			{
				getItems.Add(getItem, itemCount);
			}
		}

		MissionController.I.AddCount(MissionType.CAVE, 1);

		yield return null;

		if(TutorialController.IsTutorialEnd("LetsExplorer") == true)
		{
			ExplorerController.sInstance.sendExploringRubyRequest();
		}

		yield return null;

		StartCoroutine(UIController.OpenExplorerItemDialog(this));

		// The ruby request and the wait for its completion happen only after the tutorial, so
		// during the tutorial the list is cleared without waiting.
		if(TutorialController.IsTutorialEnd("LetsExplorer") == true)
		{
			while(!ExplorerController.GetRequestFinished())
			{
				yield return null;
			}
		}

		m_DeliverableItems.Clear();

		m_SandbagParent.SetActive(false);

		yield return null;

		// With the list now empty, this resets the state and the tool to NONE and hides the
		// sandbag, ready for the next StartExploring.
		SetDeverables();
	}

	/// <summary>
	/// Hides every deliverable sprite and shows the sandbag only while rewards remain to collect.
	/// </summary>
	public void SetDeverables()
	{
		for(int i = 0; i < m_Deliverables.Length; i++)
		{
			m_Deliverables[i].gameObject.SetActive(false);
		}

		m_SandbagParent.SetActive(true);

		if(GetDeverabelsCount() == 0)
		{
			m_ExplorerState = ExplorerState.NONE;
			m_ExplorerItem = ItemList.NONE;

			m_SandbagParent.SetActive(false);
		}
	}

	public void PlaySandbagAnimation(bool working)
	{
		m_SandbagParent.SetActive(true);

		if(working)
		{
			// Clip names are the sandbag object's own name plus a suffix, so its Animation
			// component must hold clips named that way.
			m_SandbagParent.GetComponent<Animation>().Play(m_SandbagParent.name + "_Working");
		}
		else
		{
			m_SandbagParent.GetComponent<Animation>().Play(m_SandbagParent.name + "_Finish");
		}
	}

	/// <summary>
	/// Spawns count pickup icons under the shutter icon, one every 0.5 seconds. Each is placed at
	/// the first deliverable sprite's screen position, mapped from the main camera into the UI
	/// camera, so m_Deliverables must not be empty.
	/// </summary>
	private IEnumerator CreateGetItem(ItemList itemName, int count)
	{
		for(int i = 0; i < count; i++)
		{
			GameObject item = Instantiate(m_GetItem);

			item.transform.parent = UIController.sInstance.m_ShutterIcon;

			Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(m_Deliverables[0].transform.position);
			item.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
			item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, 1);

			UIGetItemAnimation getItemAnimationComponent = item.GetComponent<UIGetItemAnimation>();
			getItemAnimationComponent.SetItemSprite(itemName, UIGetItemAnimation.TARGET_TYPE.SHUTTER);

			yield return new WaitForSeconds(0.5f);
		}
	}

	public int GetDeverabelsCount()
	{
		return m_DeliverableItems.Count;
	}

	public void SkipTime()
	{
		if (!m_ExplorerFlag)
		{
			return;
		}

		// Back-dates the start by m_ExplorerTime, truncated to a whole number and multiplied by
		// 10,000,000, so the next Exploring call measures from this earlier start.
		m_StartExplorerTime = GameController.GetNowTime() - ((long)m_ExplorerTime * 10000000);
	}

	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby, UseRubyType useRubyType)
	{
		if (!m_ExplorerFlag)
		{
			return;
		}

		SendLog(m_ExplorerItem, useRuby, 1, useRubyType);
	}

	private void SendLog(ItemList itemList, string useRuby, int count, UseRubyType useRubyType)
	{
		UseRubyType sendRubyType = useRubyType;
		var itemName = string.Empty;
		var itemPosName = string.Empty;

		// With a tool set, the log names the tool and uses the parent object's name as the
		// position; otherwise it sends this object's name with an empty position.
		if (itemList != ItemList.NONE)
		{
			itemName = itemList.ToString();
			itemPosName = transform.parent.name.ToString();
		}
		else
		{
			itemName = name;
		}

		WebRequest.sInstance.sendSkiptimeActionLog(sendRubyType.ToString(), itemName, itemPosName, count, useRuby);
	}
}
