// The start, events and tutorials: what the island scene held for the event buildings, the point and collection events and the tutorials.
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Host
{
	// The speech bubbles of the tutorials' speakers (TutorialController.GetSpeech*).
	static readonly string[] s_Speeches = { "SpeechCat", "SpeechNoBgCat", "SpeechAkindoCat", "SpeechVisitorCat" };

	static partial void RegisterEvents()
	{
		Dialog<ExchangeDialog>("DialogExchange", BuildExchange, "CloseButton");
		Dialog<PuzzleDictionaryDialog>("DialogPuzzleDictionary", BuildPuzzleDictionary, "CloseButton", "ExchangeButton", "EaselButton", "HintButton");
		// ---- the event facility's panel and its ticket dialogs (using a ticket held, buying one for ruby).
		EngineLoop.RegisterResource("Dialog/EventFacilityPopUp", () => EngineLoop.BuildAsset(EventFacilityPanel));
		Dialog<UseEventFacilityTicketDialog>("DialogUseEventFacilityTicket", null, "ButtonOK", "CloseButton");
		Dialog<BuyEventFacilityTicketDialog>("DialogBuyEventFacilityTicket", null, "ButtonOK", "CloseButton");
		// ---- a point event's news (its page loads once the server has the event's points) and the explorer and flower
		// events' notice of a target reached (one notice class, closed by its button).
		Dialog<EventNewsDialog>("DialogEventNews", d => d.m_WebViewViewportLandscape = new MarginSet(), "CloseButton");
		Dialog<ExplorerPointEventDialog>("DialogExplorerPointEvent", null, "CloseButton");
		Dialog<ExplorerPointEventDialog>("DialogFlowerPointEvent", null, "CloseButton");
		// A bubble: its text, its background, its next mark and the box the player presses to go on.
		foreach (var name in s_Speeches)
			EngineLoop.RegisterResource(name, () => EngineLoop.BuildAsset(() =>
			{
				var speech = new GameObject(name).AddComponent<SpeechManager>();
				// The text wakes with its background, when the bubble shows it: its letters then run one by one.
				speech.m_SpeechBg = At(speech.transform, "SpeechBg");
				speech.m_SpeechTextMesh = Text(At(speech.m_SpeechBg.transform, "SpeechText"));
				Button("ColliderBox", speech.transform, Vector3.zero, speech.gameObject);
				return Wire(speech).gameObject;
			}));
		// ---- the hide-and-seek objects the server's events name: the character the player taps (its sprite and shadow,
		// the particles it comes and goes with) and the reward it sends flying to the shutter.
		foreach (var name in Server.events["hideSeeks"].Cast<LitJson.JsonData>().SelectMany(e => e["objects"].Cast<LitJson.JsonData>()).Select(o => (string)o["name"]))
			EngineLoop.RegisterResource(name, () => EngineLoop.BuildAsset(() =>
			{
				var go = new GameObject(name, typeof(BoxCollider)) { tag = "FieldAnimal" };
				var sprite = At(go.transform, "Sprite");
				foreach (var t in new[] { typeof(Animation), typeof(exSpriteAnimation), typeof(exSprite), typeof(MeshRenderer) }) sprite.AddComponent(t);
				At(go.transform, "Shadow").AddComponent<MeshRenderer>();
				var seek = go.AddComponent<HideSeekEventObjectManager>();
				var moves = new[] { new HideSeekEventObjectManager.SpriteAnimationNames.Percent { percent = 1f, animation = "Move" } }.ToList();
				Set(seek, "m_SpriteAnimationNames", new HideSeekEventObjectManager.SpriteAnimationNames { arrives = moves, waits = moves, taps = moves, leaves = moves });
				var reward = Add<GetItemAnimation>("GetItemAnimation", go.transform);
				reward.gameObject.SetActive(false);
				Set(reward, "m_Sprites", new System.Collections.Generic.List<exSprite>());
				var fly = reward.m_AnimeManager = reward.gameObject.AddComponent<GetItemAnimationManager>();
				Set(fly, "m_Animation", reward.gameObject.AddComponent<Animation>());
				Set(fly, "m_UICropObj", EngineLoop.BuildAsset(() => Wire(new GameObject("UICrop", typeof(exSprite), typeof(MeshRenderer)).AddComponent<UICropAnimation>()).gameObject));
				Set(seek, "m_GetItemAnimationPrefab", reward);
				// Its coming and going effects: one short burst each.
				foreach (var effect in new[] { "m_ArriveParticlePrefab", "m_LeaveParticlePrefab" })
				{
					var particle = Add<ParticleSystem>(effect.Substring(2), go.transform);
					particle.loop = false;
					particle.duration = 0.5f;
					Set(seek, effect, particle);
				}
				return Wire(seek).gameObject;
			}));
	}

	// ---- the exchange: the dialog's shelves (each icon with its price; the badge of a group's first shelf), the trade's
	// detail view (its trade and back buttons) and the money the trades are paid in.
	static void BuildExchange(ExchangeDialog d)
	{
		var scroll = Add<ExchangeScroll>("Scroll", d.transform);
		Set(scroll, "m_scrollTrans", At(scroll.transform, "Shelves").transform);
		Set(scroll, "m_borderList", new exGUIBorder[0]);
		Set(scroll, "m_shelfPrefab", EngineLoop.BuildAsset(() =>
		{
			var shelf = Shelf<CommonBadgeShelf, CommonIcon>(icon => Set(Wire(icon.gameObject.AddComponent<CommonPrice>()), "m_priceItemIcon", ItemIcon("PriceItem", icon.transform)));
			Set(shelf, "m_badgePrefab", EngineLoop.BuildAsset(() => Wire(new GameObject("Badge").AddComponent<CommonBadge>()).gameObject));
			return shelf.gameObject;
		}));
		Set(d, "m_scroll", scroll);
		// The detail stands in front of the shelves and the money's icon, over a dark backdrop shown with it, screen-wide,
		// that takes the presses meant for them.
		var shade = At(d.transform, "blackBG");
		shade.transform.localPosition = new Vector3(0f, 0f, -2f);
		shade.AddComponent<BoxCollider>().size = new Vector3(1775f, 1000f, 1f);
		shade.SetActive(false);
		Set(d, "m_blackBG", shade);
		var view = Add<ExchangeView>("Detail", d.transform);
		view.transform.localPosition = new Vector3(0f, 0f, -3f);
		for (int i = 0; i < 2; i++)
		{
			var button = Button(i == 1 ? "ExchangeButton" : "BackButton", view.transform, new Vector3(i * 200f - 100f, -200f, 0f), view.gameObject).GetComponent<ButtonManager>();
			button.MethodToEnded = "OnPressed";
			button.ButtonNo = i;
		}
		Set(view, "m_srcSprite", ItemIcon("Source", view.transform));
		Set(view, "m_dstSprite", ItemIcon("Destination", view.transform));
		Set(view, "m_currencyIcon", ItemIcon("Currency", view.transform));
		var mannequin = Add<ExchangeMannequin>("Mannequin", view.transform);
		var cat = CharaPrefab();
		cat.GetComponent<Character>().SetStartState(CharacterState.UIShopStop);
		cat.transform.SetParent(mannequin.transform, false);
		Set(mannequin, "m_NormalCharacter", cat.GetComponent<Character>());
		Set(mannequin, "m_NormalCharacterAccessoryManager", cat.GetComponent<CharacterAccessoryManager>());
		Set(mannequin, "m_NormalCharacterAnimeManager", cat.GetComponent<CharacterAnimeManager>());
		Set(view, "m_dstMannequin", Wire(mannequin, false));
		Set(d, "m_detail", Wire(view));
		Set(d, "m_detailView", view.transform);
		// (the money's icon stands at the top, its button jumps to the shop to get more: 255)
		var money = ItemIcon("Money", d.transform);
		money.transform.localPosition = new Vector3(400f, 300f, -1f);
		Set(d, "m_moneyIcon", money);
		var shop = Button("ShopButton", money.transform, Vector3.zero, d.gameObject);
		shop.size = new Vector3(64f, 64f, 1f);
		shop.GetComponent<ButtonManager>().ButtonNo = 255;
		var background = Add<ShopBackground>("ShopBackground", d.transform);
		var quad = background.gameObject.AddComponent<MeshRenderer>();
		quad.sharedMaterial = (Material)System.Activator.CreateInstance(typeof(Material), true);
		Set(background, "m_BackgroundRenderer", quad);
		Set(d, "m_bg", background);
	}

	// ---- the puzzle dictionary: its puzzles' icons (each with the pieces held of its puzzle, pressed for its detail), the
	// puzzle's detail view (its picture, the pieces still missing, the counts, its buttons), the easel view, the hint window and
	// the background.
	static void BuildPuzzleDictionary(PuzzleDictionaryDialog d)
	{
		Set(d, "m_manager", Add<PuzzleManager>("PuzzleManager", d.transform));
		Set(d, "m_iconPrefab", EngineLoop.BuildAsset(() =>
		{
			var icon = new GameObject("Icon").AddComponent<PuzzleDictionaryIcon>();
			Set(icon, "m_icon", ItemIcon("Thumbnail", icon.transform));
			Set(icon, "m_pieceIcon", ItemIcon("Piece", icon.transform));
			Set(icon, "m_eventParticle", EngineLoop.BuildAsset(() => new GameObject("EventParticle", typeof(ParticleSystem))));
			// (a tap anywhere on the icon opens its puzzle's detail)
			Button("Button", icon.transform, Vector3.zero, icon.gameObject).size = new Vector3(340f, 280f, 1f);
			return Wire(icon, false).gameObject;
		}));
		// The detail stands in front of the list, over a shade shown with it that takes the presses meant for the list.
		var shade = At(d.transform, "DetailBG");
		shade.transform.localPosition = new Vector3(0f, 0f, -5f);
		shade.AddComponent<BoxCollider>().size = new Vector3(2000f, 1500f, 1f);
		Set(d, "m_detailBG", shade);
		var view = At(d.transform, "DetailView").transform;
		view.localPosition = new Vector3(0f, 0f, -10f);
		var detail = Add<PuzzleDictionaryDetail>("Detail", view);
		// The detail's buttons (OnPressed by their number): the photo's collider zooms the finished picture in and out (1);
		// while the picture is unfinished, the bonus pieces buy one piece or all the missing ones (10, 11), each button with
		// its price and the bonus piece's icon; once finished, it is hung on the easel (21).
		System.Func<string, GameObject, int, Vector3, BoxCollider> press = (name, parent, no, at) =>
		{
			var collider = Button(name, parent.transform, at, detail.gameObject, "OnPressed");
			collider.GetComponent<ButtonManager>().ButtonNo = no;
			return collider;
		};
		var photo = At(detail.transform, "PhotoRoot");
		Set(detail, "m_photoRoot", photo.transform);
		Set(detail, "m_icon", ItemIcon("Picture", photo.transform));
		var zoom = press("PhotoCollider", photo, 1, Vector3.zero);
		zoom.size = new Vector3(564f, 318f, 1f);
		Set(detail, "m_photoCollider", zoom);
		var incomplete = At(detail.transform, "IncompleteUI");
		Set(detail, "m_incompleteUI", incomplete);
		var useOne = press("UseBonusPieceButton", incomplete, 10, new Vector3(-150f, -300f, -1f)).transform;
		var useAll = press("UseBonusPieceAllButton", incomplete, 11, new Vector3(150f, -300f, -1f)).transform;
		Set(detail, "m_useBonusPieceText", Text(At(useOne, "Count")));
		Set(detail, "m_useBonusPieceAllText", Text(At(useAll, "Count")));
		Set(detail, "m_useBonusPieceIcons", new[] { ItemIcon("BonusPiece", useOne), ItemIcon("BonusPiece", useAll) });
		var complete = At(detail.transform, "CompleteUI");
		Set(detail, "m_completeUI", complete);
		press("SetPictureButton", complete, 21, new Vector3(0f, -300f, -1f));
		// (the finished picture's comment and the unfinished one's hint, each in the frame shown with it)
		var comment = At(detail.transform, "completeComment");
		Set(detail, "m_completeComment", comment);
		Set(detail, "m_commentText", Text(At(comment.transform, "commentText")));
		var hintText = At(detail.transform, "incompleteComment");
		Set(detail, "m_incompleteComment", hintText);
		Set(detail, "m_helpGetText", Text(At(hintText.transform, "helpGetText")));
		// (the mark that pops in once the picture is finished, with its animation)
		Set(detail, "m_completeIcon", Add<Animation>("CompleteIcon", detail.transform).gameObject);
		Set(detail, "m_pieceIconSprite", ItemIcon("Piece", detail.transform));
		Set(detail, "m_bonusPieceIcon", ItemIcon("BonusPiece", detail.transform));
		Set(detail, "m_piecePrefab", EngineLoop.BuildAsset(() =>
		{
			var piece = Add<exSprite>("Piece");
			Set(piece, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
			return piece.gameObject;
		}));
		foreach (var particle in new[] { "m_particlePrefab", "m_unlockParticlePrefab" })
			Set(detail, particle, EngineLoop.BuildAsset(() => new GameObject(particle.Substring(2))));
		Button("CloseButton", detail.transform, new Vector3(300f, 300f, -1f), detail.gameObject).GetComponent<ButtonManager>().MethodToEnded = "OnPressed";
		Set(d, "m_detail", Wire(detail, false));
		Set(d, "m_detailView", view);
		var easel = Add<EaselView>("EaselView", d.transform);
		// (in front of the dictionary: its shelves of the frames held, each frame's icon with its check mark and help text; its
		// select button, a close (ButtonNo 0) that applies the frame picked; the drag area behind the shelves)
		easel.transform.localPosition = new Vector3(0f, 0f, -10f);
		Set(easel, "m_parent", d);
		Set(easel, "m_scrollTrans", At(easel.transform, "Shelves").transform);
		Set(easel, "m_shelfPrefab", EngineLoop.BuildAsset(() => Shelf<CommonShelf, EaselIcon>(icon => Wire(icon, false)).gameObject));
		Button("SelectButton", easel.transform, new Vector3(300f, -300f, -2f), d.gameObject);
		var drag = Add<BoxCollider>("SubScrollCollision", easel.transform);
		drag.center = new Vector3(0f, 50f, 1f);
		drag.size = new Vector3(1000f, 600f, 1f);
		Set(d, "m_subScrollCollision", drag.transform);
		Set(d, "m_easelDialog", Wire(easel, false));
		// The hint window, saved closed; and the exchange, easel and hint buttons' numbers (they stand first, as registered).
		var hint = At(d.transform, "HintDialog");
		hint.SetActive(false);
		Set(d, "m_hintDialog", hint);
		for (int i = 1; i < 4; i++) d.transform.GetChild(i).GetComponent<ButtonManager>().ButtonNo = i;
		Set(d, "m_getCountIcon", ItemIcon("BonusPiece", d.transform));
		var background = Add<ShopBackground>("ShopBackground", d.transform);
		var quad = background.gameObject.AddComponent<MeshRenderer>();
		quad.sharedMaterial = (Material)System.Activator.CreateInstance(typeof(Material), true);
		Set(background, "m_BackgroundRenderer", quad);
		Set(d, "m_bg", background);
	}

	// A shelf of a scroll (the exchange's, the easel's): the root of its icons, its sprite and its icon, unlocked (its item and
	// the button pressing OnPressed) or locked (its item and level), which build finishes.
	static TShelf Shelf<TShelf, TIcon>(System.Action<TIcon> build) where TShelf : CommonShelf where TIcon : CommonIcon
	{
		var shelf = new GameObject("Shelf").AddComponent<TShelf>();
		Set(shelf, "m_iconRoot", At(shelf.transform, "Icons").transform);
		Set(shelf, "m_shelfSprite", Add<exSpriteBorder>("ShelfSprite", shelf.transform));
		Set(shelf, "m_iconPrefab", EngineLoop.BuildAsset(() =>
		{
			var icon = new GameObject("Icon").AddComponent<TIcon>();
			var unlocked = At(icon.transform, "Unlocked");
			var button = Button("Button", unlocked.transform, Vector3.zero, icon.gameObject);
			button.GetComponent<ButtonManager>().MethodToEnded = "OnPressed";
			Set(icon, "m_UnlockedParam", new CommonIcon.UnlockedParam { parent = unlocked, itemIcon = ItemIcon("Item", unlocked.transform), collider = button });
			var locked = At(icon.transform, "Locked");
			Set(icon, "m_LockedParam", new CommonIcon.LockedParam { parent = locked, itemIcon = ItemIcon("Item", locked.transform), level = Text(At(locked.transform, "Level")) });
			build(icon);
			return icon.gameObject;
		}));
		return shelf;
	}

	// ---- the event facility's panel: the menu (a button an item, with its points), the
	// ticket button, the fever mark of each frame, the chosen item's cook button.
	static GameObject EventFacilityPanel()
	{
		return FacilityPanel<EventFacilityUI, EventFacilityUI.Informations>("EventFacilityPopUp", (ui, i) =>
		{
			var menu = At(At(ui.transform, "Menu").transform, "Button_" + i);
			MenuButton<EventFacilityButton>("Button_" + i, menu.transform, Vector3.zero, ui.gameObject, "ButtonReleased").size = new Vector3(100f, 100f, 1f);
			Text(At(At(menu.transform, "Point").AddComponent<exSpriteBorder>().transform, "Count"));
			return menu;
		}, new[] { "CloseButton", "CookButton", "AddPage", "DegPage", "ReturnButton", "AddSpace", "ShortTimeBtn", "Ticket" }, new Vector3(-400f, -300f, -1f), 100f, EventFacilityManager.MAX_FRAME_COUNT + 1, ui =>
		{
			ui.m_CookButton = ui.transform.Find("CookButton").gameObject;
			foreach (var frame in ui.m_ReserveFrameList) At(frame.transform, "Fever").SetActive(false);
			ui.m_ReserveEffect = EngineLoop.BuildAsset(() => new GameObject("ReserveEffect"));
			ui.m_ReserveAnimation = At(ui.transform, "Reserve").AddComponent<EventFacilityReserveAnimation>();
		});
	}

	// An event facility (the item named as its EVENT_FACILITY_ID): the event's ticket and point items, the finished items it
	// shows (up to six, over its front), the point icon that flies from them, its experience star; the shop a cat works in.
	static void BuildEventFacility(GameObject item, EventFacilityManager facility, ItemListParam.InnerClass row)
	{
		facility.eventFacilityId = (EVENT_FACILITY_ID)System.Enum.Parse(typeof(EVENT_FACILITY_ID), row.ObjectName.ToString());
		facility.ticketItem = ItemList.WELSATEC_TICKET;
		facility.pointItem = ItemList.WELSATEC_POINT;
		facility.expStarParent = At(item.transform, "ExpStar");
		facility.getItem = EngineLoop.BuildAsset(() =>
		{
			// (the point item's icon: its own sprite and option, as the flight shrinks and spins them)
			var icon = ItemIcon("GetItem", null);
			var drop = icon.gameObject.AddComponent<UIGetDropItemAnimation>();
			drop.thisSprite = icon.sprite;
			drop.itemOption = icon.option;
			return Wire(drop, false).gameObject;
		});
		facility.completeItemSettings = new EventFacilityManager.CompleteItemSettings
		{
			prefab = EngineLoop.BuildAsset(() => { var done = Add<exSprite>("CompletionItem"); done.gameObject.AddComponent<MeshRenderer>(); Set(done, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>()); return done; }),
			box = At(item.transform, "CompletionItems").transform,
			positions = Enumerable.Range(0, 6).Select(i => new Vector3(i * 0.5f - 1.25f, 1f, -0.1f)).ToList(),
		};
		var shop = item.AddComponent<WelsatecShop>();
		shop.entryPoints = new[] { new Vector3(0f, -0.5f, 0f) };
		// The way in: the door, inside, then the ring of places in the shop (from the third point on); one place to stand at.
		shop.routeParam = new[] { new WelsatecShop.RouteParam { type = WelsatecShop.ActionType.SHOP_IN, path = new[] { new Vector3(0f, -0.5f, 0f), new Vector3(0f, 0.5f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0.5f, 1f, 0f) } } };
		shop.shopActionParam = new[] { new WelsatecShop.ShopActionParam { type = WelsatecShop.ShopActionType.BOOK, path = new Vector3(0.5f, 1f, 0f), index = 3 } };
		shop.particles = new ParticleEmitter[0];
		Wire(shop, false);
	}

	static partial void BuildIslandEvents()
	{
		BuildTutorials();
		// ---- the puzzles the dictionary knows (Data/puzzles*.tsv: PuzzleParam rows).
		var puzzles = ScriptableObject.CreateInstance<PuzzleParam>();
		puzzles.Params = Rows<PuzzleParam.Param>("puzzles").ToList();
		Set(Object.FindObjectOfType<GameController>(), "m_puzzleMasterData", puzzles);
		// ---- the event breed pop-up: its feed icons (each with its count) laid out in its box; the score counter the
		// reward flies to.
		var uic = Object.FindObjectOfType<UIController>();
		var breedPopUp = uic.m_EventBreedPopUp;
		breedPopUp.gameObject.AddComponent<Animation>();
		breedPopUp.m_ItemBox = At(breedPopUp.transform, "ItemBox").transform;
		breedPopUp.m_ItemPrefab = EngineLoop.BuildAsset(() =>
		{
			var icon = new GameObject("Item", typeof(BoxCollider), typeof(exSprite), typeof(MeshRenderer), typeof(Animation)) { tag = "UIObject" };
			Text(At(At(icon.transform, "Counter").AddComponent<exSpriteBorder>().transform, "Count"));
			return icon;
		});
		Set(breedPopUp, "m_Sizes", new[] { new EventBreedPopUp.PopUpParams { maxNum = 4, scale = Vector2.one, poses = Enumerable.Range(0, 4).Select(i => new Vector2(i * 150f - 200f, 0f)).ToArray() } });
		Wire(At(uic.transform.parent, "DefaultUI/ScoreEventCounter").AddComponent<ScoreEventCounterManager>());
		// ---- the event facility's point counter on the HUD (the SPECIALPOINT button): its total and the icon the points
		// of a collected item fly to (Objects/UITarget/IconParent/Icon).
		var counter = At(uic.transform.parent, "DefaultUI/EventFacilityPoint").AddComponent<EventFacilityPointCounterManager>();
		var objects = At(counter.transform, "Objects");
		var pointIcon = Add<exSprite>("Icon", At(objects.transform, "UITarget/IconParent").transform);
		pointIcon.gameObject.AddComponent<MeshRenderer>();
		Set(pointIcon, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
		var pointCount = Text(At(objects.transform, "Count"));
		Set(counter, "m_Objects", objects);
		Set(counter, "m_UITarget", objects.transform.Find("UITarget"));
		Set(counter, "m_IconSprite", pointIcon);
		Set(counter, "m_CountTransform", pointCount.transform);
		Set(counter, "m_CountFont", pointCount);
		Set(counter, "m_CountMesh", pointCount.GetComponent<TextMesh>());
		// ---- the upgrade event's pop-up: a button a step (its frame, colour, item, lock and clear marks; the current
		// step's press starts it), laid out in its box; the cost icon of the current step.
		var upgrade = uic.m_UpgradeEventPopUpHelper;
		upgrade.m_ItemPrefab = EngineLoop.BuildAsset(() =>
		{
			var step = Button("Step", null, Vector3.zero, upgrade.gameObject);
			step.size = new Vector3(100f, 100f, 1f);
			step.enabled = false;
			step.GetComponent<ButtonManager>().MethodToEnded = "OnStart";
			Add<exSpriteBorder>("Bg", step.transform);
			Add<exSprite>("Item", step.transform).gameObject.AddComponent<MeshRenderer>();
			foreach (var mark in new[] { "lock", "clear" }) At(step.transform, mark);
			foreach (var t in new[] { typeof(exSpriteBorder), typeof(Animation), typeof(FacilityButton) }) step.gameObject.AddComponent(t);
			return step.gameObject;
		});
		upgrade.useItemSprite.gameObject.AddComponent<MeshRenderer>();
		// ---- the point events' board on the island (shown while the server's board and a point event are on): its tap
		// sends the event's points and opens its news.
		var board = Add<EventBoard>("EventBoard", GameObject.Find("Game").transform);
		board.transform.localPosition = new Vector3(8f, -1f, -20f);
		board.gameObject.AddComponent<Animation>();
		Set(board, "m_Collider", GameTap("Collider", board.transform, Vector3.zero, board.gameObject, "TapAction"));
		Object.FindObjectOfType<GameController>().m_EventBoard = Wire(board);
		// ---- the HUD's exchange button (the server's "ui" list names its exchange).
		var exchange = Button("UIExchange", At(uic.transform.parent, "DefaultUI").transform, new Vector3(-400f, 200f, 0f), null);
		exchange.GetComponent<ButtonManager>().MethodToEnded = "OnTap";
		exchange.GetComponent<ButtonManager>().CallBackClass = exchange.gameObject;
		var exchangeButton = exchange.gameObject.AddComponent<ExchangeButtonManager>();
		Set(exchangeButton, "m_ButtonSprite", Add<exSprite>("Bg", exchange.transform));
		var exchangeIcon = Add<exSprite>("Icon", exchange.transform);
		Set(exchangeButton, "m_IconSprite", exchangeIcon);
		Set(exchangeButton, "m_IconSpriteRenderer", exchangeIcon.gameObject.AddComponent<MeshRenderer>());
		Set(exchangeButton, "m_BoxCollider", exchange);
		// ---- the HUD's order line button shows its sprite (the order present event's while it runs).
		var orderLine = uic.m_OrderLineButton.GetComponent<exSprite>();
		Set(orderLine, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
		orderLine.atlas.elements.AddRange(new[] { "order_btnBaseGreen", "order_btnBaseGold", "order_btnBasePink" }.Select(n => new exAtlas.Element { name = n, guid = n }));
		Set(uic, "m_OrderLineButtonSprite", orderLine);
		// ---- the events' drops (bonus drops, the puzzle's pieces): each drop's icon, given after its short wait, flies
		// from where it dropped to the shutter.
		var drops = Add<BonusItemController>("BonusItemController");
		Set(drops, "m_dropItemPrefab", EngineLoop.BuildAsset(() =>
		{
			var drop = new GameObject("DropItem").AddComponent<DropItem>();
			drop.m_animeManager = drop.gameObject.AddComponent<FlowerSeedAnimationManager>();
			drop.m_animeManager.m_UICropObj = UICrop();
			Set(drop, "m_itemSprite", new System.Collections.Generic.List<ItemIconSprite> { Add<exSprite>("Item", drop.transform).gameObject.AddComponent<ItemIconSprite>() });
			return drop.gameObject;
		}).GetComponent<DropItem>());
	}

	static partial void BuildItemEvents(GameObject item, ItemListParam.InnerClass row)
	{
		var breed = item.GetComponent<EventBreedManager>();
		var facility = item.GetComponent<EventFacilityManager>();
		if (row.ShopType == ShopType.EASEL) BuildEasel(item);
		if (facility != null) BuildEventFacility(item, facility, row);
		if (breed == null && facility == null && item.GetComponent<UpgradeEventManager>() == null && row.ShopType != ShopType.EASEL) return;
		// Its taps land on a box over its diamond (a blank sprite has no touch texture for a mesh collider), kept when placed.
		Object.DestroyImmediate(item.GetComponent<MeshCollider>());
		var box = item.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, row.DiamondSide, 0f);
		box.size = new Vector3(4f * row.DiamondSide, 2f * row.DiamondSide, 0.1f);
		item.GetComponent<ObjectManager>().m_freezeChangeCollider = true;
		if (breed == null) return;
		// The event the building breeds for, named at the start of the item's name; the grown item it shows, its experience
		// star and the reward icon that flies to the score counter.
		breed.m_EventType = (EventBreedManager.EventType)System.Enum.Parse(typeof(EventBreedManager.EventType), System.Enum.GetNames(typeof(EventBreedManager.EventType)).First(n => row.ObjectName.ToString().StartsWith(n)));
		// Nothing grows in it yet (the field a save reads).
		breed.m_GrowItem = ItemList.NONE;
		breed.m_CompletionItem = new System.Collections.Generic.List<exSprite> { At(item.transform, "CompletionItem").AddComponent<exSprite>() };
		breed.m_CompletionItem[0].gameObject.AddComponent<MeshRenderer>();
		breed.m_CompletionItem[0].transform.localPosition = new Vector3(0f, 1f, -0.1f);
		var star = At(item.transform, "ExpStar");
		Wire(star.AddComponent<ExperienceStar>(), false);
		star.SetActive(false);
		breed.m_ExpStarList = new System.Collections.Generic.List<GameObject> { star };
		Set(breed, "m_UIGetItemPrefab", EngineLoop.BuildAsset(() =>
		{
			var icon = new GameObject("UIGetItem", typeof(exSprite), typeof(MeshRenderer), typeof(ItemIconSprite));
			foreach (var part in new[] { "UIGetItemOption", "BackLight" }) Add<exSprite>(part, icon.transform);
			At(icon.transform, "Particle");
			return Wire(icon.AddComponent<UIGetItemAnimation>()).gameObject;
		}));
		// The rascal's house: where the rascal and the visiting cat walk, wait and play (the states of its cat read it).
		if (breed.m_EventType == EventBreedManager.EventType.RASCAL) Wire(item.AddComponent<RascalEventHouse>());
	}

	// ---- an easel: its book (the tap on it opens the puzzle dictionary) and the picture the player chose to show; no
	// seat for the cats.
	static void BuildEasel(GameObject item)
	{
		var book = Add<BoxCollider>("Book", item.transform);
		book.gameObject.tag = "GameObject";
		book.transform.localPosition = new Vector3(0f, 1.5f, -0.5f);
		var controller = book.gameObject.AddComponent<EaselController>();
		Set(controller, "m_picture", ItemIcon("Picture", item.transform));
		var easel = item.AddComponent<Easel>();
		Set(controller, "m_parent", easel);
		Set(easel, "m_easelController", controller);
		Set(easel, "m_entryPoints", new Vector3[0]);
		Set(easel, "m_movePoints", new Vector3[0]);
	}

	// ---- tutorials: the lines on the TutorialController object, each with its steps in play order (Data/tutorials*.tsv,
	// column Line names the line), the arrows and the box they point with, the panel, its black background and close button.
	static void BuildTutorials()
	{
		var tc = Object.FindObjectOfType<TutorialController>();
		var uic = Object.FindObjectOfType<UIController>();
		tc.m_UICamera = Object.FindObjectOfType<UICamera>().GetComponent<Camera>();
		tc.m_ShopButton = uic.m_ShopButton.gameObject;
		tc.m_OrderLineButton = uic.m_OrderLineButton;
		tc.m_TutoGhostHand.gameObject.AddComponent<Animation>();
		var paper = tc.m_BgPaper.transform;
		tc.m_TutoDialogTitle = Text(At(paper, "TitleBg"));
		tc.m_TutoDialogComment = Text(At(paper, "CommentText"));
		var black = Wire(Add<TutorialBlackBackGround>("BgBlack", tc.transform));
		// (its sprite's own name: "BackGround" is the island's background, which GameObject.Find must reach)
		black.m_BackGround.name = "BgBlackSprite";
		black.gameObject.SetActive(false);
		tc.m_BgBlack = black;
		var close = Button("CloseButton", paper, new Vector3(0f, -300f, 0f), tc.gameObject);
		close.gameObject.AddComponent<Animation>();
		tc.m_CloseButton = close.gameObject.AddComponent<exSprite>();
		close.gameObject.SetActive(false);
		var uiArrow = EngineLoop.BuildAsset(() => new GameObject("UIArrow", typeof(MeshRenderer), typeof(TutorialArrowObject)));
		var gameArrow = EngineLoop.BuildAsset(() => new GameObject("GameArrow", typeof(MeshRenderer), typeof(TutorialArrowObject)));
		var box = EngineLoop.BuildAsset(() => Wire(new GameObject("UIBox", typeof(MeshRenderer)).AddComponent<TutorialUIBoxObject>()).gameObject);
		foreach (var line in DataRows("tutorials").GroupBy(r => r["Line"]))
		{
			var tutorialLine = tc.gameObject.AddComponent<TutorialLine>();
			tutorialLine.tutorialList = Table<TutorialList>(line.Select(r => Fill(new TutorialList.InnerClass(), r.Where(c => c.Key != "Line" && c.Key != "Panel").ToDictionary(c => c.Key, c => c.Value))).ToArray());
			tutorialLine.tutorialList.name = line.Key + ".param";
			Set(tutorialLine, "uiArrowPrefab", uiArrow);
			Set(tutorialLine, "gameArrowPrefab", gameArrow);
			tutorialLine.m_UIBoxPrefab = box.GetComponent<TutorialUIBoxObject>();
			// The pictures the steps' panels show (column Panel).
			foreach (var row in line.Where(r => r.ContainsKey("Panel") && r["Panel"].Length > 0))
				At(paper, row["Panel"]);
		}
	}
}
