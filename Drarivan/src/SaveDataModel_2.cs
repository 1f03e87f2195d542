/*
 * Groups the game's save data into three parts: one CommonSaveData plus a FirstIslandData and a
 * SecondIslandData. The two island types share IslandDataBase, so both islands carry the same base
 * sections, such as map, fields, animals, facilities, tutorial and nyanko. Each island then adds
 * its own extra sections. Every constructor shown creates each reference field it declares, so a
 * freshly made SaveDataModel_2 has no null sections. Only the int version and the bool
 * quitForceDisposition are left at their defaults.
 */
using Drarivan.Models;
using System.Collections.Generic;
using System;

[Serializable]
public class SaveDataModel_2
{
	/// <summary>
	/// Data not tied to either island, such as user, shop, presents, news, events, currencies,
	/// puzzle and money log.
	/// </summary>
	public class CommonSaveData
	{
		/// <summary>
		/// Not set by the constructor, so a new instance starts at 0.
		/// </summary>
		public int version;

		public UserModel user;

		public AkindoShopModel akindoshop;

		public PresentModel present;

		public NewsModel news;

		public FriendIslandModel friendIsland;

		public FishingModel fishing;

		public AchievementSaveData achievement;

		public GameServiceModel gameService;

		public EventObjectsSaveModel eventObjects;

		public FunctionNoteSaveModel functionNote;

		public SystemSaveModel systemData;

		public FlowerDictionaryModel flowerAchieve;

		public OrderCommonSaveModel orderCommonData;

		public FacilityCommonModel facilityCommonData;

		public EvolutionItemModel evolutionItem;

		public TravelerSaveData traveler;

		/// <summary>
		/// This flowerBed is separate from IslandDataBase.flowerBed, and each is given its own
		/// FlowerBedModel.
		/// </summary>
		public FlowerBedModel flowerBed;

		public EventFacilityCommonModel eventFacilityCommonData;

		public EventCurrencyModel eventCurrency;

		public NewEventCurrencyModel newEventCurrency;

		public FlowerPointEventSaveModel flowerPointEvent;

		public ExplorerPointEventSaveModel explorerPointEvent;

		public List<BoardOrderEventSaveData> boardEventList;

		public PuzzleDataModel puzzleData;

		public PutAwayModel putawayData;
		
		public MoneyLog useMoneyLog;

		/// <summary>
		/// Creates all 26 reference fields, including an empty boardEventList, so callers can use
		/// each section without a null check.
		/// </summary>
		public CommonSaveData()
		{
			user = new UserModel();
			akindoshop = new AkindoShopModel();
			present = new PresentModel();
			news = new NewsModel();
			friendIsland = new FriendIslandModel();
			fishing = new FishingModel();
			achievement = new AchievementSaveData();
			gameService = new GameServiceModel();
			eventObjects = new EventObjectsSaveModel();
			functionNote = new FunctionNoteSaveModel();
			systemData = new SystemSaveModel();
			flowerAchieve = new FlowerDictionaryModel();
			orderCommonData = new OrderCommonSaveModel();
			facilityCommonData = new FacilityCommonModel();
			evolutionItem = new EvolutionItemModel();
			traveler = new TravelerSaveData();
			flowerBed = new FlowerBedModel();
			eventFacilityCommonData = new EventFacilityCommonModel();
			eventCurrency = new EventCurrencyModel();
			newEventCurrency = new NewEventCurrencyModel();
			flowerPointEvent = new FlowerPointEventSaveModel();
			explorerPointEvent = new ExplorerPointEventSaveModel();
			boardEventList = new List<BoardOrderEventSaveData>();
			puzzleData = new PuzzleDataModel();
			putawayData = new PutAwayModel();
			useMoneyLog = new MoneyLog();
		}
	}

	/// <summary>
	/// Sections held once per island. Both island classes inherit these fields, and each island
	/// gets its own instances.
	/// </summary>
	public class IslandDataBase
	{
		/// <summary>
		/// Left at false by the constructor.
		/// </summary>
		public bool quitForceDisposition;

		public MapModel map;

		public MapObjectModel mapObject;

		public OrderShopModel ordershop;

		public FieldModel field;

		public AnimalModel animal;

		public AnimalShedModel animalShed;

		public EventBreedSaveDataModel eBreed;

		public UpgradeEventSaveDataModel upgradeE;

		public FlowerBedModel flowerBed;

		public NewFacilityModel facility;

		public FacilityDecoModel facilityDeco;

		public AmuseBuildingModel amuse;

		public TreeModel tree;

		public ObjectModel obj;

		public TutorialModel tutorial;

		public NyankoModel nyanko;

		public List<CDPModel> cdp;

		public EventFacilityProductModel eventFacility;

		/// <summary>
		/// Creates all 18 sections, and cdp starts as an empty list.
		/// </summary>
		public IslandDataBase()
		{
			map = new MapModel();
			mapObject = new MapObjectModel();
			ordershop = new OrderShopModel();
			field = new FieldModel();
			animal = new AnimalModel();
			animalShed = new AnimalShedModel();
			eBreed = new EventBreedSaveDataModel();
			upgradeE = new UpgradeEventSaveDataModel();
			flowerBed = new FlowerBedModel();
			facility = new NewFacilityModel();
			facilityDeco = new FacilityDecoModel();
			amuse = new AmuseBuildingModel();
			tree = new TreeModel();
			obj = new ObjectModel();
			tutorial = new TutorialModel();
			nyanko = new NyankoModel();
			cdp = new List<CDPModel>();
			eventFacility = new EventFacilityProductModel();
		}
	}

	/// <summary>
	/// The base constructor runs first, so a new instance holds every IslandDataBase section plus
	/// rockstar, explorer and fishery.
	/// </summary>
	public class FirstIslandData : IslandDataBase
	{
		public RockStarModel rockstar;

		public ExplorerModel explorer;

		public FisheryModel fishery;

		public FirstIslandData()
		{
			rockstar = new RockStarModel();
			explorer = new ExplorerModel();
			fishery = new FisheryModel();
		}
	}

	/// <summary>
	/// Adds facility-build, customer, cruise ship and cat shop sections on top of the inherited
	/// base sections.
	/// </summary>
	public class SecondIslandData : IslandDataBase
	{
		public FacilityBuildModel facilityBuild;

		public CustomerBookModel customerBook;

		public CustomerInfo customerInfo;

		public CruiseShipInfo cruiseShipInfo;

		public CatShopInfo catShopInfo;

		public SecondIslandData()
		{
			facilityBuild = new FacilityBuildModel();
			customerBook = new CustomerBookModel();
			customerInfo = new CustomerInfo();
			cruiseShipInfo = new CruiseShipInfo();
			catShopInfo = new CatShopInfo();
		}
	}

	/// <summary>
	/// Each of the three parts is created by its field initializer, so none starts null.
	/// </summary>
	public CommonSaveData m_commonData = new CommonSaveData();

	public FirstIslandData m_firstIslandData = new FirstIslandData();

	public SecondIslandData m_secondIslandData = new SecondIslandData();
}
