/*
 * Runs the customer cats of the second island. GenerateCustomer fills an order record through
 * SetUpCustomerData, stores it in the static m_CustomerData and queues it in m_CreateGameList.
 * Update then turns queued records into Customer objects through CreateGame, at most one per
 * second. OneSecTimerAction keeps m_CustomerWaitTimeList sized to the free order slots and calls
 * GenerateCustomer once a time has passed; ByeBye removes a finished or cancelled order and adds a
 * new wait time. AddItem counts delivered items and, on completion, consumes them, grants rewards
 * and calls ByeBye. Awake sets the static sInstance, which the static helpers depend on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomerManager : MonoBehaviour
{
	/// <summary>
	/// Customer settings keyed by the int value of CustomerId, filled in Awake; Dictionary.Add
	/// throws if customerSettingData.Param repeats an id.
	/// </summary>
	private Dictionary<int, CustomerCatSetting.InnerClass> m_CustomerDictionary = new Dictionary<int, CustomerCatSetting.InnerClass>();

	/// <summary>
	/// Customer components spawned by CreateGame; only Release removes entries, and GetCustomerID
	/// searches it linearly.
	/// </summary>
	private List<Customer> m_CustomerList = new List<Customer>();

	public CustomerCatSetting customerSettingData;

	public GameObject characterPrefab;

	/// <summary>
	/// Filled by _HideResume: keyed by the param object, or by the customer itself in the
	/// AccessoryShop state.
	/// </summary>
	private Dictionary<object, Customer> m_WorkingCharaList = new Dictionary<object, Customer>();

	public static CustomerManager sInstance = null;

	/// <summary>
	/// Order records of the visiting customers; static, so it is shared through the class rather
	/// than held per instance.
	/// </summary>
	public static List<OrderShopModel.CustomerData> m_CustomerData = new List<OrderShopModel.CustomerData>();

	public static bool EnabledSE = true;

	/// <summary>
	/// Adds Time.deltaTime each frame and drives OneSecTimerAction.
	/// </summary>
	private float m_OnSecTimer;

	/// <summary>
	/// Customers whose first welcome order is pending; Update hands them to WelComeManager on the
	/// second map, and GetWelcomeList saves them.
	/// </summary>
	private List<Customer.CUSTOMER_ID> m_FirstCustomerList = new List<Customer.CUSTOMER_ID>();

	/// <summary>
	/// Reference count for loadCustomerPartsTexture and releaseCustomerPartsTexture; textures are
	/// assigned only on the 0 to 1 step.
	/// </summary>
	private int m_RefCustomerPartsTex;

	/// <summary>
	/// Times from GameController.GetAfterTime at which a new visitor may be generated, roughly one
	/// per free order slot.
	/// </summary>
	public List<long> m_CustomerWaitTimeList = new List<long>();

	/// <summary>
	/// FIFO of order records waiting to be spawned on the map by Update.
	/// </summary>
	private List<OrderShopModel.CustomerData> m_CreateGameList = new List<OrderShopModel.CustomerData>();

	/// <summary>
	/// Countdown between queue spawns; reset to 1 second after each spawn.
	/// </summary>
	private float m_WaitTime;

	/// <summary>
	/// Set through SetLock; while true, Update spawns nothing from the queue.
	/// </summary>
	private bool m_Lock;

	/// <summary>
	/// Customers between BeginWork and EndWork; UIController.SetCatCount is refreshed on each
	/// change.
	/// </summary>
	private static List<Customer> m_workingList = new List<Customer>();

	/// <summary>
	/// Items delivered so far for each row of the open order; AddItem indexes it by orderNum, so it
	/// allows four rows.
	/// </summary>
	private int[] m_SetItemCount = new int[4];

	[SerializeField]
	private GameObject m_UIExpPrefab;

	public bool m_IsCruiseShipUnlocked;

	public bool m_IsSecondOrderLineUnlocked;

	public Material CustomerParts1Mat;

	public Material CustomerParts2Mat;

	public Material CustomerParts3Mat;

	public Material CustomerParts4Mat;

	public GameObject CenterParkEntrancePosition;

	public GameObject CenterParkExitPosition;

	public GameObject PortEntrancePosition;

	public GameObject PortExitPosition;

	[SerializeField]
	private Transform m_WorkingBox;

	[SerializeField]
	private Transform m_FreeBox;

	[SerializeField]
	private Transform m_WaitBox;

	[SerializeField]
	private Transform m_EventBox;

	public CustomerLotController LotContoller
	{
		get
		{
			return m_lotController;
		}
	}

	/// <summary>
	/// True when the serialized flag is set or the opening tutorial reports the ship unlocked; the
	/// setter writes only the flag.
	/// </summary>
	public bool IsCruiseShipUnlocked
	{
		get
		{
			if (m_IsCruiseShipUnlocked)
			{
				return true;
			}
			if (Tutorial_Island2_Opening1.sInstance != null && Tutorial_Island2_Opening1.sInstance.IsCruiseShipUnlocked())
			{
				return true;
			}
			return false;
		}
		set
		{
			m_IsCruiseShipUnlocked = value;
		}
	}

	[SerializeField]
	private CustomerLotController m_lotController;

	/// <summary>
	/// Both static wrappers do nothing while no instance has run Awake.
	/// </summary>
	public static void LoadCustomerPartsTexture()
	{
		if (sInstance != null)
		{
			sInstance.loadCustomerPartsTexture();
		}
	}

	public static void ReleaseCustomerPartsTexture()
	{
		if (sInstance != null)
		{
			sInstance.releaseCustomerPartsTexture();
		}
	}

	/// <summary>
	/// Passes true, so a param already registered is skipped instead of added again.
	/// </summary>
	public static void HideResume(CharacterState state, Customer chara, object param)
	{
		sInstance._HideResume(state, chara, param, true);
	}

	private Customer _HideResume(CharacterState state, Customer chara, object param, bool isEnableSameParamWork)
	{
		_HideResume(chara, state, param, isEnableSameParamWork);
		return chara;
	}

	/// <summary>
	/// Registers the customer in m_WorkingCharaList. AccessoryShop uses the customer as its own
	/// key, any other state uses param. Dictionary.Add throws on an existing key, and the early
	/// return only guards against that when isEnableSameParamWork is true.
	/// </summary>
	public void _HideResume(Customer chara, CharacterState state, object param, bool isEnableSameParamWork)
	{
		if (isEnableSameParamWork && m_WorkingCharaList.ContainsKey(param))
		{
			return;
		}
		bool isAccessoryShop = false;
		if (state == CharacterState.AccessoryShop)
		{
			isAccessoryShop = true;
		}
		if (isAccessoryShop)
		{
			m_WorkingCharaList.Add(chara, chara);
		}
		else
		{
			m_WorkingCharaList.Add(param, chara);
		}
	}

	private Customer _Resume(CharacterState state, object param, bool checkAlreadyWorking = false)
	{
		Vector3 zero = Vector3.zero;
		if (param is GameObject)
		{
			zero = ((GameObject)param).transform.position;
		}
		return null;
	}

	/// <summary>
	/// Looks up UNLOCK_CUSTOMER_COUNT by cruise ship level. Missing save data gives 0, and then
	/// OneSecTimerAction never finds a free slot.
	/// </summary>
	public static int GetCustomerMaxCount()
	{
		if (SaveDataManager.GetSaveData().m_secondIslandData == null || SaveDataManager.GetSaveData().m_secondIslandData.cruiseShipInfo == null)
		{
			Debug.LogError("Invalid savedata.");
			return 0;
		}
		return Island2Settings.UNLOCK_CUSTOMER_COUNT[(int)SaveDataManager.GetSaveData().m_secondIslandData.cruiseShipInfo.cruiseShipLevel];
	}

	private void Awake()
	{
		// The static helpers and the other managers reach this object through sInstance.
		sInstance = this;
		foreach (CustomerCatSetting.InnerClass item in customerSettingData.Param)
		{
			m_CustomerDictionary.Add((int)item.CustomerId, item);
		}
	}

	public List<Customer> GetCustomer()
	{
		return m_CustomerList;
	}

	/// <summary>
	/// Also returns true for null data, so Update treats a missing record like a duplicate and
	/// leaves it at the queue head.
	/// </summary>
	private bool CheckSameCustomer(OrderShopModel.CustomerData data)
	{
		if (data == null)
		{
			return true;
		}
		for (int i = 0; i < m_CustomerList.Count; i++)
		{
			if (m_CustomerList[i].CustomerId == data.CustomerId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only runs once the second island save data exists. Queue spawning and welcome registration
	/// happen only on the second map, while inactive characters and the one-second timer run on any
	/// map.
	/// </summary>
	private void Update()
	{
		if (SaveDataManager.GetSaveData().m_secondIslandData == null)
		{
			return;
		}
		if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			if (Singleton<WelComeManager>.I.IsReady() && !m_Lock && m_CreateGameList.Count > 0)
			{
				m_WaitTime -= Time.deltaTime;
				if (m_WaitTime <= 0f)
				{
					m_WaitTime = 0f;
				}
				// The head is not spawned while a customer with the same id is still on the map,
				// so the whole queue waits behind it until that customer is released.
				if (!CheckSameCustomer(m_CreateGameList[0]) && m_WaitTime <= 0f)
				{
					CreateGame(m_CreateGameList[0].CustomerId, Customer.INITAILIZE_TYPE.GAME_SHIP, m_CreateGameList[0].OrderId);
					m_CreateGameList.RemoveAt(0);
					m_WaitTime = 1f;
				}
			}
			if (m_FirstCustomerList.Count > 0)
			{
				foreach (Customer.CUSTOMER_ID firstCustomer in m_FirstCustomerList)
				{
					Singleton<WelComeManager>.I.RegistFirstCustomer(firstCustomer);
				}
				m_FirstCustomerList.Clear();
			}
		}
		Character.UpdateInactiveChara();
		m_OnSecTimer += Time.deltaTime;
		// Strict comparison, and the reset to 0 drops any excess, so the action fires slightly
		// less often than once per second.
		if (1f < m_OnSecTimer)
		{
			m_OnSecTimer = 0f;
			OneSecTimerAction();
		}
	}

	/// <summary>
	/// Plays the running loop only while CharacterAnimeManager.PlayRunningSE was set since the last
	/// call. The flag is cleared here, so the loop stops on the first call where nobody set it
	/// again.
	/// </summary>
	private void _PlayRunningSE()
	{
		if (CharacterAnimeManager.PlayRunningSE && CharacterAnimeManager.IsEnabledPlaySE())
		{
			SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
			if (!instance.IsPlayingSE(SoundManager.SE.Running) && EnabledSE)
			{
				instance.PlayLoop(SoundManager.SE.Running);
			}
			CharacterAnimeManager.PlayRunningSE = false;
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.Running);
		}
	}

	public static List<Customer> GetCustomerList()
	{
		return sInstance.GetCustomer();
	}

	/// <summary>
	/// Only GAME_CENTERPARK and GAME_SHIP customers move under m_WorkingBox. A customer in the
	/// Purchase state is not counted as working, and a second BeginWork only logs a warning.
	/// </summary>
	public static void BeginWork(Customer chara, CharacterState state, object param, bool resumed)
	{
		if (chara.InitializeType == Customer.INITAILIZE_TYPE.GAME_CENTERPARK || chara.InitializeType == Customer.INITAILIZE_TYPE.GAME_SHIP)
		{
			chara.transform.parent = sInstance.m_WorkingBox.transform;
		}
		if (chara.State != CharacterState.Purchase)
		{
			if (!m_workingList.Contains(chara))
			{
				m_workingList.Add(chara);
			}
			else
			{
				Debug.LogWarning("Nyanko OverWork... [" + chara.m_NId + " - " + chara.m_NName + "]");
			}
		}
		UIController.SetCatCount();
	}

	/// <summary>
	/// The mirror of BeginWork: game customers move back under m_FreeBox. Removal is tried for
	/// listed customers and for Purchase ones, and a Purchase customer that was never listed is
	/// simply not found.
	/// </summary>
	public static void EndWork(Customer chara, CharacterState state)
	{
		if (chara.InitializeType == Customer.INITAILIZE_TYPE.GAME_CENTERPARK || chara.InitializeType == Customer.INITAILIZE_TYPE.GAME_SHIP)
		{
			chara.transform.parent = sInstance.m_FreeBox.transform;
		}
		if (m_workingList.Contains(chara) || chara.State == CharacterState.Purchase)
		{
			m_workingList.Remove(chara);
		}
		else
		{
			Debug.LogError("Lazy Nyanko... [" + chara.m_NId + " - " + chara.m_NName + "]");
		}
		UIController.SetCatCount();
	}

	/// <summary>
	/// Spawns the customer and places it in a diagonal row around the port exit point. max/2 is
	/// integer division, so for max 3: number 0 gets x+0.8, y-0.4, z-1; number 1 sits on the
	/// centre; number 2 gets x-0.8, y+0.4, z+1. A max of 0 is treated as 1, so a single customer
	/// sits on the centre.
	/// </summary>
	public Customer CreateNewCustomer(Customer.CUSTOMER_ID customerId, int orderId, int number, int max)
	{
		if (max == 0)
		{
			max = 1;
		}
		Customer customer = CreateGame(customerId, Customer.INITAILIZE_TYPE.EVENT_NEWCUSTOMER, orderId);
		if (customer != null)
		{
			Vector3 portOutGo = CruiseShipManager.sInstance.GetPortOutGo();
			portOutGo.z = CruiseShipManager.PORT_OUT;
			portOutGo.x += (float)(max / 2) * 0.8f;
			portOutGo.y -= (float)(max / 2) * 0.4f;
			portOutGo.z -= (float)(max / 2) * 1f;
			portOutGo.x -= (float)number * 0.8f;
			portOutGo.y += (float)number * 0.4f;
			portOutGo.z += (float)number * 1f;
			customer.NewCustomerPos = portOutGo;
		}
		return customer;
	}

	/// <summary>
	/// Every failure logs and destroys the new instance, so a null result never leaves an object in
	/// the scene. A successful customer starts hidden and is added to m_CustomerList.
	/// </summary>
	public Customer CreateGame(Customer.CUSTOMER_ID customerId, Customer.INITAILIZE_TYPE initializeType, int orderId)
	{
		if (characterPrefab == null)
		{
			Debug.LogError("CreateGame Error");
			return null;
		}
		GameObject customerObject = Object.Instantiate(characterPrefab);
		if (customerObject == null)
		{
			Debug.LogError("CreateGame Error");
			return null;
		}
		customerObject.transform.name = customerId.ToString();
		Customer customer = customerObject.GetComponent<Customer>();
		if (customer == null)
		{
			Debug.LogError("CreateGame Error");
			Object.Destroy(customerObject);
			return null;
		}
		CustomerCatSetting.InnerClass customerSetting = GetCustomerSetting(customerId);
		if (customerSetting == null)
		{
			Debug.LogError("CreateGame Error " + customerId);
			Object.Destroy(customerObject);
			return null;
		}
		customer.transform.parent = m_WaitBox;
		if (!customer.Setup(customerSetting, initializeType, orderId))
		{
			Debug.LogError("CreateGame Error");
			Object.Destroy(customerObject);
			return null;
		}
		customer.CurrentVisible(false, false);
		m_CustomerList.Add(customer);
		return customer;
	}

	private bool IsSameCustomer(Customer.CUSTOMER_ID customerId)
	{
		foreach (Customer customer in m_CustomerList)
		{
			if (customer.CustomerId == customerId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// First spawned customer with the id, or null when it has none on the map.
	/// </summary>
	public Customer GetCustomerID(Customer.CUSTOMER_ID customerId)
	{
		foreach (Customer customer in m_CustomerList)
		{
			if (customer.CustomerId == customerId)
			{
				return customer;
			}
		}
		return null;
	}

	/// <summary>
	/// Appends the saved welcome ids without clearing m_FirstCustomerList first.
	/// </summary>
	public void Load(CustomerInfo info, List<int> welcomeList)
	{
		m_lotController.Load(info);
		foreach (int welcome in welcomeList)
		{
			m_FirstCustomerList.Add((Customer.CUSTOMER_ID)welcome);
		}
	}

	public CustomerInfo GetSaveData()
	{
		return m_lotController.GetSaveData();
	}

	/// <summary>
	/// Own pending ids come first. WelComeManager ids are added only when not already present, but
	/// repeats inside m_FirstCustomerList are kept.
	/// </summary>
	public List<int> GetWelcomeList()
	{
		List<int> welcomeList = new List<int>();
		foreach (Customer.CUSTOMER_ID firstCustomer in m_FirstCustomerList)
		{
			welcomeList.Add((int)firstCustomer);
		}
		if (Singleton<WelComeManager>.I != null)
		{
			foreach (Customer.CUSTOMER_ID customer in Singleton<WelComeManager>.I.GetCustomerList())
			{
				if (!welcomeList.Contains((int)customer))
				{
					welcomeList.Add((int)customer);
				}
			}
		}
		return welcomeList;
	}

	public bool HasNewCustomer()
	{
		if (m_FirstCustomerList.Count > 0 || (Singleton<WelComeManager>.I != null && Singleton<WelComeManager>.I.GetCustomerList().Count > 0))
		{
			return true;
		}
		return false;
	}

	public bool IsCustomerWaitingWelcome(Customer.CUSTOMER_ID customerId)
	{
		return m_FirstCustomerList.Contains(customerId);
	}

	/// <summary>
	/// Respawns a center park customer for each saved order, skipping customers still waiting for
	/// their welcome and ids with no settings entry.
	/// </summary>
	public void SaveDataLoad()
	{
		if (m_CustomerData == null)
		{
			return;
		}
		List<int> welcomeList = GetWelcomeList();
		foreach (OrderShopModel.CustomerData customerDatum in m_CustomerData)
		{
			if (welcomeList.Contains((int)customerDatum.CustomerId))
			{
				continue;
			}
			CustomerCatSetting.InnerClass value = null;
			if (m_CustomerDictionary.TryGetValue((int)customerDatum.CustomerId, out value))
			{
				CreateGame(customerDatum.CustomerId, Customer.INITAILIZE_TYPE.GAME_CENTERPARK, customerDatum.OrderId);
			}
		}
	}

	public CustomerCatSetting.InnerClass GetCustomerSetting(Customer.CUSTOMER_ID customerId)
	{
		CustomerCatSetting.InnerClass value = null;
		if (!m_CustomerDictionary.TryGetValue((int)customerId, out value))
		{
			return null;
		}
		return value;
	}

	/// <summary>
	/// Generates a visitor for each wait time whose GetDiffTime is positive. With flag true it
	/// stops after the first match. A successful GenerateCustomer also rewrites
	/// m_CustomerWaitTimeList inside SetUpCustomerData.
	/// </summary>
	public void ForceUpdateVisitor(bool flag = true)
	{
		for (int i = 0; i < m_CustomerWaitTimeList.Count; i++)
		{
			if (GameController.GetDiffTime(m_CustomerWaitTimeList[i]) > 0)
			{
				GenerateCustomer();
				if (flag)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// free = max - orders. Equal to the list size: try to generate. Larger: append
	/// GetAfterTime(3*i) for each missing index, for example with 1 time and 3 free slots it
	/// appends GetAfterTime(3) and GetAfterTime(6). Smaller: trim from the end.
	/// </summary>
	private void OneSecTimerAction()
	{
		if (m_IsSecondOrderLineUnlocked)
		{
			if (m_CustomerData.Count < GetCustomerMaxCount())
			{
				int freeSlots = GetCustomerMaxCount() - m_CustomerData.Count;
				if (freeSlots == m_CustomerWaitTimeList.Count)
				{
					ForceUpdateVisitor();
					return;
				}
				if (freeSlots > m_CustomerWaitTimeList.Count)
				{
					for (int i = m_CustomerWaitTimeList.Count; i < freeSlots; i++)
					{
						m_CustomerWaitTimeList.Add(GameController.GetAfterTime(3 * i));
					}
					return;
				}
				// There are more pending times than free slots, so the latest ones are dropped
				// from the end. removedCount limits how many passes this loop can make.
				int removedCount = 0;
				while (freeSlots < m_CustomerWaitTimeList.Count)
				{
					m_CustomerWaitTimeList.RemoveAt(m_CustomerWaitTimeList.Count - 1);
					removedCount++;
					if (removedCount > m_CustomerData.Count)
					{
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds the record whatever SetUpCustomerData returns, and neither queues a spawn nor counts a
	/// welcome order; TutorialGenerateCustomer spawns it. serifKey is used only when orderId is not
	/// -1.
	/// </summary>
	public OrderShopModel.CustomerData TutorialGenerateOrder(int orderId = -1, Customer.CUSTOMER_ID customerId = Customer.CUSTOMER_ID.NONE, int nyanCoinCount = -1, List<OrderShopModel.SpecialPresent> specialPresents = null, bool isOnline = false, string serifKey = "")
	{
		OrderShopModel.CustomerData customerData = new OrderShopModel.CustomerData();
		SetUpCustomerData(customerData, default(Vector3?), orderId, customerId, nyanCoinCount, specialPresents, isOnline, serifKey);
		m_CustomerData.Add(customerData);
		return customerData;
	}

	public Customer TutorialGenerateCustomer(OrderShopModel.CustomerData data)
	{
		return CreateGame(data.CustomerId, Customer.INITAILIZE_TYPE.GAME_SHIP, data.OrderId);
	}

	/// <summary>
	/// Returns false only when the lottery finds no customer. A first welcome order for any
	/// customer but PATTERN006 goes to m_FirstCustomerList and is not queued. Every other order is
	/// queued for spawning, and only on the second map.
	/// </summary>
	public bool GenerateCustomer(int orderId = -1, Customer.CUSTOMER_ID customerId = Customer.CUSTOMER_ID.NONE, int nyanCoinCount = -1, List<OrderShopModel.SpecialPresent> specialPresents = null, bool isOnline = false)
	{
		OrderShopModel.CustomerData customerData = new OrderShopModel.CustomerData();
		if (!SetUpCustomerData(customerData, default(Vector3?), orderId, customerId, nyanCoinCount, specialPresents, isOnline))
		{
			return false;
		}
		m_CustomerData.Add(customerData);
		int welcomeOrderCount = CustomerBookManager.sInstance.AddWelcomeOrderCount(customerData.CustomerId);
		if (welcomeOrderCount == 1 && customerData.CustomerId != Customer.CUSTOMER_ID.PATTERN006)
		{
			m_FirstCustomerList.Add(customerData.CustomerId);
		}
		if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			if (welcomeOrderCount != 1)
			{
				m_CreateGameList.Add(customerData);
			}
			else if (customerData.CustomerId == Customer.CUSTOMER_ID.PATTERN006)
			{
				m_CreateGameList.Add(customerData);
			}
		}
		UIController.UpdateOrderLineList();
		return true;
	}

	public bool HasVisited(Customer.CUSTOMER_ID customerId)
	{
		// Checks current order records only, not spawned objects or history.
		return 0 < m_CustomerData.Select((OrderShopModel.CustomerData c) => c.CustomerId).Where((Customer.CUSTOMER_ID c) => c == customerId).Count();
	}

	/// <summary>
	/// Forces CELEB001 while the Island2Start5 tutorial is unfinished, CELEB001 is unlocked, it has
	/// no recorded orders and it is not visiting now.
	/// </summary>
	private bool IsSummonTutorialEnable()
	{
		if (!TutorialController.IsTutorialEnd("Island2Start5") && m_lotController.IsUnlocked(Customer.CUSTOMER_ID.CELEB001) && m_lotController.GetOrderCount(Customer.CUSTOMER_ID.CELEB001) == 0 && !HasVisited(Customer.CUSTOMER_ID.CELEB001))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// With orderId -1 the customer is CELEB001 for the tutorial, the given id, or a lottery draw
	/// that excludes visiting ids, and the order id comes from OrderUtilIsland2. Otherwise the
	/// given ids are stored directly. Presents, coins and online flag are lotted or taken from the
	/// caller in both branches, but the line text is random only in the first.
	/// </summary>
	private bool SetUpCustomerData(OrderShopModel.CustomerData manager, Vector3? startPos, int orderId = -1, Customer.CUSTOMER_ID customerId = Customer.CUSTOMER_ID.NONE, int nyanCoinCount = -1, List<OrderShopModel.SpecialPresent> specialPresents = null, bool isOnline = false, string serifKey = "")
	{
		if (orderId == -1)
		{
			if (IsSummonTutorialEnable())
			{
				manager.CustomerId = Customer.CUSTOMER_ID.CELEB001;
			}
			else
			{
				if (customerId == Customer.CUSTOMER_ID.NONE)
				{
					customerId = m_lotController.LotteryNewCustomer(m_CustomerData.Select((OrderShopModel.CustomerData c) => c.CustomerId).ToList());
					if (customerId == Customer.CUSTOMER_ID.NONE)
					{
						return false;
					}
					manager.CustomerId = customerId;
				}
				else
				{
					manager.CustomerId = customerId;
				}
			}
			manager.OrderId = OrderUtilIsland2.sInstance.GetOrderId(manager.CustomerId);
			if (specialPresents == null)
			{
				manager.SpecialItems = LotSpecialItem(manager);
			}
			else
			{
				manager.SpecialItems = specialPresents;
			}
			if (nyanCoinCount == -1)
			{
				manager.NyanCoinCount = CustomerUtil.LotNyanCoinCount(manager.CustomerId, manager.OrderId);
			}
			else
			{
				manager.NyanCoinCount = nyanCoinCount;
			}
			manager.IsOnline = isOnline;
			manager.SerifKey = CustomerUtil.GetRandomSerif(manager.CustomerId, manager.OrderId);
		}
		else
		{
			manager.OrderId = orderId;
			manager.CustomerId = customerId;
			if (specialPresents == null)
			{
				manager.SpecialItems = LotSpecialItem(manager);
			}
			else
			{
				manager.SpecialItems = specialPresents;
			}
			if (nyanCoinCount == -1)
			{
				manager.NyanCoinCount = CustomerUtil.LotNyanCoinCount(manager.CustomerId, manager.OrderId);
			}
			else
			{
				manager.NyanCoinCount = nyanCoinCount;
			}
			manager.IsOnline = isOnline;
			manager.SerifKey = serifKey;
		}
		if (0 < m_CustomerWaitTimeList.Count)
		{
			// Drops the earliest wait time. Min is taken over the old list, because the field is
			// reassigned only after ToList, so ties go together: [5, 9, 5] becomes [9].
			m_CustomerWaitTimeList = m_CustomerWaitTimeList.Where((long c) => c != m_CustomerWaitTimeList.Min()).ToList();
		}
		return true;
	}

	/// <summary>
	/// Clears the present list first, because LotSpecialItem appends to data.SpecialItems.
	/// </summary>
	public List<OrderShopModel.SpecialPresent> Debug_LotSpecialItem(OrderShopModel.CustomerData data)
	{
		data.SpecialItems.Clear();
		return LotSpecialItem(data);
	}

	/// <summary>
	/// The helpers fill data.SpecialItems in place in this order, and that same list is returned.
	/// </summary>
	private List<OrderShopModel.SpecialPresent> LotSpecialItem(OrderShopModel.CustomerData data)
	{
		OrderUtilIsland2.sInstance.SetSpecialPresentItem(data);
		OrderUtilCommon.LotFlowerSeed(data.SpecialItems);
		OrderUtilCommon.LotScoop(data.SpecialItems);
		OrderUtilCommon.Finalize(data.SpecialItems);
		return data.SpecialItems;
	}

	/// <summary>
	/// Success exits the wait-line state explicitly before switching to OrderSuccess; failure calls
	/// OrderCancel. The Customer object stays on the map. With a slot free afterwards, the next
	/// wait time is GetAfterTime(3) after success or GetAfterTime(300) after a cancel.
	/// </summary>
	public void ByeBye(OrderShopModel.CustomerData manager, bool isSuccess = true)
	{
		Customer customerID = GetCustomerID(manager.CustomerId);
		if (customerID != null)
		{
			if (isSuccess)
			{
				customerID.OrderSuccessFlag = true;
				if (customerID.State == CharacterState.Customer_WaitLine && customerID.CurrentState != null)
				{
					customerID.CurrentState.Exit();
				}
				customerID.ChangeState(CharacterState.Customer_OrderSuccess);
			}
			else
			{
				customerID.OrderCancel();
			}
		}
		m_CustomerData.Remove(manager);
		int count = m_CustomerData.Count;
		if (count < GetCustomerMaxCount())
		{
			if (isSuccess)
			{
				m_CustomerWaitTimeList.Add(GameController.GetAfterTime(3L));
			}
			else
			{
				m_CustomerWaitTimeList.Add(GameController.GetAfterTime(300L));
			}
		}
	}

	/// <summary>
	/// Each ByeBye removes index 0, so the loop ends. All orders count as cancelled and get the
	/// long wait time.
	/// </summary>
	public void ByeByeAllCat()
	{
		while (0 < m_CustomerData.Count)
		{
			ByeBye(m_CustomerData[0], false);
		}
	}

	public List<int> GetVisitingOrderIdList()
	{
		return m_CustomerData.Select((OrderShopModel.CustomerData cat) => cat.OrderId).ToList();
	}

	private List<Customer.CUSTOMER_ID> GetVisitingCustomerIdList()
	{
		return m_CustomerData.Select((OrderShopModel.CustomerData cat) => cat.CustomerId).ToList();
	}

	public OrderShopModel.CustomerData GetCustomerData(Customer.CUSTOMER_ID customerId)
	{
		foreach (OrderShopModel.CustomerData customerDatum in m_CustomerData)
		{
			if (customerDatum.CustomerId == customerId)
			{
				return customerDatum;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the record whose spawned customer has the lowest non-negative Island2StackInfoIndex.
	/// Records with no spawned customer or a negative index are ignored, and null means none
	/// qualified.
	/// </summary>
	public OrderShopModel.CustomerData CurrentCustomerData()
	{
		int lowestIndex = -1;
		OrderShopModel.CustomerData result = null;
		if (m_CustomerData == null)
		{
			return null;
		}
		if (m_CustomerData.Count <= 0)
		{
			return null;
		}
		foreach (OrderShopModel.CustomerData customerDatum in m_CustomerData)
		{
			Customer customerID = GetCustomerID(customerDatum.CustomerId);
			if (customerID == null)
			{
				continue;
			}
			if (customerID.Island2StackInfoIndex >= 0 && (customerID.Island2StackInfoIndex < lowestIndex || lowestIndex == -1))
			{
				lowestIndex = customerID.Island2StackInfoIndex;
				if (lowestIndex != -1)
				{
					result = customerDatum;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns false for customers not made by this manager. Otherwise it unlists the customer,
	/// calls its own Release, and destroys its GameObject.
	/// </summary>
	public bool Release(Customer customer)
	{
		bool isListed = false;
		if (m_CustomerList.Contains(customer))
		{
			isListed = true;
		}
		if (!isListed)
		{
			return false;
		}
		if (m_CustomerList.Contains(customer))
		{
			m_CustomerList.Remove(customer);
		}
		customer.Release();
		Object.Destroy(customer.gameObject);
		return true;
	}

	/// <summary>
	/// Complete when every row's required count is at most the delivered count.
	/// </summary>
	private bool IsCompleate(OrderListIsland2.InnerClass selectOrder)
	{
		for (int i = 0; i < selectOrder.GetItemCount(); i++)
		{
			if (selectOrder.GetOrderItemCount(i) > m_SetItemCount[i])
			{
				return false;
			}
		}
		return true;
	}

	public void ResetItemCount()
	{
		for (int i = 0; i < m_SetItemCount.Length; i++)
		{
			m_SetItemCount[i] = 0;
		}
	}

	/// <summary>
	/// Returns 4 when no present is granted and 8 otherwise; AddItem uses it as the clear animation
	/// duration. Entries that are null or have ItemId -1 are skipped.
	/// </summary>
	private float AddPresent(OrderShopModel.CustomerData cat)
	{
		int presentIndex = 0;
		float orderCleanWaitTime = 4f;
		List<Pair<ItemList, int>> grantedItems = new List<Pair<ItemList, int>>();
		foreach (OrderShopModel.SpecialPresent specialItem in cat.SpecialItems)
		{
			if (specialItem == null || specialItem.ItemId == -1)
			{
				continue;
			}
			ItemList objectName = GameController.sInstance.m_ItemList.Param[specialItem.ItemId].ObjectName;
			ItemList item = objectName;
			ItemListParam.InnerClass itemParam = GameController.GetItemParam(objectName);
			if (itemParam != null && itemParam.ShopType == ShopType.PUZZLE_PIECE)
			{
				PuzzleParam puzzleParam = GameController.sInstance.GetPuzzleParam();
				foreach (PuzzleParam.Param param in puzzleParam.Params)
				{
					// Only the displayed item becomes the exchange piece once the player holds
					// divCnt of the piece; the piece itself is still what ItemUtility.AddItem
					// grants.
					if (param.pieceID == objectName && PlayerController.GetItemCount(objectName) >= param.divCnt)
					{
						item = ItemList.PUZZLE_EXCHANGE_PIECE;
						break;
					}
				}
			}
			int itemCount = specialItem.ItemCount;
			GameObject specialItemObject = (GameObject)Object.Instantiate(Resources.Load("UISpecialItem"));
			specialItemObject.transform.parent = UIController.sInstance.GetShopOrderIsland2Dialog().transform;
			specialItemObject.transform.localPosition = Vector3.zero;
			specialItemObject.GetComponent<UISpecialItemManager>().SetItem(item, itemCount, presentIndex);
			UIController.sInstance.GetShopOrderIsland2Dialog().m_SpecialItems.Add(specialItemObject);
			ItemUtility.AddItem(objectName, itemCount);
			grantedItems.Add(new Pair<ItemList, int>(objectName, itemCount));
			orderCleanWaitTime = 8f;
			presentIndex++;
		}
		if (0 < grantedItems.Count)
		{
			WebRequest.sInstance.sendGetItemByOrderActionLog(grantedItems);
		}
		return orderCleanWaitTime;
	}

	/// <summary>
	/// Returns false when the row is already full. count is added without clamping, so a count
	/// above 1 can push the row past its requirement. The reward steps run only when this delivery
	/// completes the order.
	/// </summary>
	public bool AddItem(int orderId, int orderNum, ItemList item, int count = 1)
	{
		OrderShopModel.CustomerData orderCat = ShopOrderIsland2Dialog.sInstance.GetOrderCat();
		OrderListIsland2.InnerClass innerClass = GameController.sInstance.OrderListIsland2.Param[orderId];
		if (innerClass.GetOrderItemCount(orderNum) <= m_SetItemCount[orderNum])
		{
			return false;
		}
		m_SetItemCount[orderNum] += count;
		UIController.sInstance.GetShopOrderIsland2Dialog().AddItemCount(orderNum, m_SetItemCount[orderNum]);
		if (IsCompleate(innerClass))
		{
			int row = 0;
			int rowCount;
			for (rowCount = innerClass.GetItemCount(); row < rowCount; row++)
			{
				ItemList orderItem = innerClass.GetOrderItem(row);
				if (orderItem != ItemList.NONE)
				{
					int orderItemCount = innerClass.GetOrderItemCount(row);
					// Removes the required items from the inventory and reports them to the order
					// event and mission counters.
					PlayerController.AddItemCount(orderItem, -orderItemCount);
					OrderCountEventController.I.AddOrderItemCount(orderItem, orderItemCount);
					MissionController.I.AddCount(MissionType.ORDERITEM, orderItemCount, orderItem);
				}
			}
			// Reset before presents and ByeBye so the next order starts from zero.
			ResetItemCount();
			float duration = AddPresent(orderCat);
			UIController.sInstance.GetShopOrderIsland2Dialog().SetClearAnimation(duration, orderId);
			AchievementController.sInstance.CountUp("TOTAL_CLEAR_ORDER");
			MissionController.I.AddCount(MissionType.ORDER, 1);
			int exp = (!OrderCoinExpController.I.IsExpEventEnable(orderId, 2)) ? CustomerUtil.GetOrderExp(innerClass) : CustomerUtil.GetOrderExpEvent(innerClass);
			PlayerController.AddExperience(exp);
			// Off the second map, experience is also added as dummy experience and the display
			// refreshed.
			if (!PlayerController.sInstance.IsSecondMap())
			{
				PlayerController.AddDummyExperience(exp);
				UIController.UpdateDisplayExp();
			}
			int nyanCoinCount = (!OrderCoinExpController.I.IsCoinEventEnable(orderId, 2)) ? CustomerUtil.GetNyanCoinCount(orderId, orderCat) : CustomerUtil.GetNyanCoinCountEvent(orderId, orderCat);
			string keyname = ((!PlayerController.sInstance.IsFirstMap()) ? "order22" : "order12");
			PlayerController.AddCatCoin(nyanCoinCount, keyname);
			CustomerBookManager.sInstance.AddClearOrderCount(orderCat.CustomerId);
			// Closes the order as a success, which frees a slot with the short wait time.
			ByeBye(orderCat);
			if (Tutorial_Island2_Opening6.sInstance != null)
			{
				List<ItemList> orderItems = new List<ItemList>();
				int tutorialRow = 0;
				for (int tutorialRowCount = innerClass.GetItemCount(); tutorialRow < tutorialRowCount; tutorialRow++)
				{
					orderItems.Add(innerClass.GetOrderItem(tutorialRow));
				}
				Tutorial_Island2_Opening6.sInstance.OnCompleteOrder(orderItems);
			}
			Dictionary<ItemList, int> itemCounts = new Dictionary<ItemList, int>();
			int lotRow = 0;
			int lotRowCount;
			for (lotRowCount = innerClass.GetItemCount(); lotRow < lotRowCount; lotRow++)
			{
				itemCounts.Add(innerClass.GetOrderItem(lotRow), innerClass.GetOrderItemCount(lotRow));
			}
			// The lot controller records the completed order's items for this customer.
			m_lotController.AddOrder(orderCat.CustomerId, itemCounts);
		}
		return true;
	}

	/// <summary>
	/// Records 20 orders of 1 WHEAT for MONO001 in the lot controller.
	/// </summary>
	public void TutorialUnlockCeleb001()
	{
		for (int i = 0; i < 20; i++)
		{
			Dictionary<ItemList, int> itemCounts = new Dictionary<ItemList, int>();
			itemCounts.Add(ItemList.WHEAT, 1);
			m_lotController.AddOrder(Customer.CUSTOMER_ID.MONO001, itemCounts);
		}
	}

	/// <summary>
	/// Only the first reference loads and assigns the atlas textures; later calls only increase the
	/// count.
	/// </summary>
	public void loadCustomerPartsTexture()
	{
		if (m_RefCustomerPartsTex > 0)
		{
			m_RefCustomerPartsTex++;
			return;
		}
		if (CustomerParts1Mat != null)
		{
			CustomerParts1Mat.mainTexture = Resources.Load("CustomerPartsAtlas___1pack") as Texture;
		}
		if (CustomerParts2Mat != null)
		{
			CustomerParts2Mat.mainTexture = Resources.Load("CustomerPartsAtlas___1pack") as Texture;
		}
		if (CustomerParts3Mat != null)
		{
			CustomerParts3Mat.mainTexture = Resources.Load("CustomerPartsAtlas3") as Texture;
		}
		if (CustomerParts4Mat != null)
		{
			CustomerParts4Mat.mainTexture = Resources.Load("CustomerPartsAtlas4") as Texture;
		}
		m_RefCustomerPartsTex++;
	}

	/// <summary>
	/// Unloads only when the count reaches 0, or at once with force, which also resets the count.
	/// Materials without a texture are skipped, and unused assets are unloaded at the end.
	/// </summary>
	public void releaseCustomerPartsTexture(bool force = false)
	{
		m_RefCustomerPartsTex--;
		if (m_RefCustomerPartsTex <= 0 || force)
		{
			m_RefCustomerPartsTex = 0;
			if (CustomerParts1Mat != null && CustomerParts1Mat.mainTexture != null)
			{
				Resources.UnloadAsset(CustomerParts1Mat.mainTexture);
				CustomerParts1Mat.mainTexture = null;
			}
			if (CustomerParts2Mat != null && CustomerParts2Mat.mainTexture != null)
			{
				Resources.UnloadAsset(CustomerParts2Mat.mainTexture);
				CustomerParts2Mat.mainTexture = null;
			}
			if (CustomerParts3Mat != null && CustomerParts3Mat.mainTexture != null)
			{
				Resources.UnloadAsset(CustomerParts3Mat.mainTexture);
				CustomerParts3Mat.mainTexture = null;
			}
			if (CustomerParts4Mat != null && CustomerParts4Mat.mainTexture != null)
			{
				Resources.UnloadAsset(CustomerParts4Mat.mainTexture);
				CustomerParts4Mat.mainTexture = null;
			}
			Resources.UnloadUnusedAssets();
		}
	}

	public void SetLock(bool flag)
	{
		m_Lock = flag;
	}

	/// <summary>
	/// The four position getters return localPosition, or Vector3.zero when no marker object is
	/// set.
	/// </summary>
	public Vector3 GetCenterParkEntrancePosition()
	{
		if (CenterParkEntrancePosition == null)
		{
			return Vector3.zero;
		}
		return CenterParkEntrancePosition.transform.localPosition;
	}

	public Vector3 GetCenterParkExitPosition()
	{
		if (CenterParkExitPosition == null)
		{
			return Vector3.zero;
		}
		return CenterParkExitPosition.transform.localPosition;
	}

	public Vector3 GetPortEntrancePosition()
	{
		if (PortEntrancePosition == null)
		{
			return Vector3.zero;
		}
		return PortEntrancePosition.transform.localPosition;
	}

	public Vector3 GetPortExitPosition()
	{
		if (PortExitPosition == null)
		{
			return Vector3.zero;
		}
		return PortExitPosition.transform.localPosition;
	}

	/// <summary>
	/// Only on the second map: computes the open order's experience the same way AddItem does and
	/// spawns the star effect at the ordering customer.
	/// </summary>
	public void ClearOrderFieldAction()
	{
		if (PlayerController.sInstance.IsSecondMap())
		{
			OrderShopModel.CustomerData orderCat = ShopOrderIsland2Dialog.sInstance.GetOrderCat();
			OrderListIsland2.InnerClass innerClass = GameController.sInstance.OrderListIsland2.Param[orderCat.OrderId];
			int orderId = orderCat.OrderId;
			int exp = ((!OrderCoinExpController.I.IsExpEventEnable(orderId, 2)) ? CustomerUtil.GetOrderExp(innerClass) : CustomerUtil.GetOrderExpEvent(innerClass));
			Customer customerID = GetCustomerID(orderCat.CustomerId);
			CreateExpEffect(orderId, exp, customerID.transform.position);
		}
	}

	/// <summary>
	/// Projects the world position to screen space with the main camera, then into the UI camera's
	/// world at depth 0. Local z is then forced to -6 under the experience gauge.
	/// </summary>
	private void CreateExpEffect(int orderId, int exp, Vector3 position)
	{
		GameObject expEffect = Object.Instantiate(m_UIExpPrefab);
		expEffect.transform.parent = UIController.sInstance.m_ExperienceGauge.transform;
		Vector3 screenPosition = GameController.sInstance.m_MainCamera.WorldToScreenPoint(position);
		expEffect.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
		expEffect.transform.localPosition = new Vector3(expEffect.transform.localPosition.x, expEffect.transform.localPosition.y, -6f);
		expEffect.GetComponent<UIExpStarAnimation>().m_AddExpPoint = exp;
		expEffect.GetComponent<UIExpStarAnimation>().m_OrderFlag = true;
		expEffect.GetComponent<UIExpStarAnimation>().m_OrderId = orderId;
	}

	public bool CheckCruiseShipInJump()
	{
		for (int i = 0; i < m_CustomerList.Count; i++)
		{
			if (m_CustomerList[i].State == CharacterState.Customer_CruiseShipInJump)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Numbers customers in the CruiseShipIn state 0, 1, 2 in list order and switches each one to
	/// the waiting state.
	/// </summary>
	public void ApplyCruiseShipInWait()
	{
		int waitIndex = 0;
		for (int i = 0; i < m_CustomerList.Count; i++)
		{
			if (m_CustomerList[i].State == CharacterState.Customer_CruiseShipIn)
			{
				m_CustomerList[i].CruiseShipWaitIndex = waitIndex;
				m_CustomerList[i].ChangeState(CharacterState.Customer_CruiseShipInWait);
				waitIndex++;
			}
		}
	}
}
