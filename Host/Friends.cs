// The start, friends area: what the scenes and prefabs held for friend islands, invites, island decorations, travelers and missions.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Host
{
	static partial void RegisterFriends()
	{
		Dialog<NetworkErrorDialog>("DialogNetworkError", null, "OKButton");
		// The friend island map: an island box with one group of ten places, and the island icon it copies.
		Dialog<MoveFriendIslandDialog>("DialogMoveFriendIsland", d =>
		{
			var box = Add<IslandBox>("IslandBox", d.transform);
			var group = Add<IslandGroup>("IslandGroup", box.transform);
			group.positions = Enumerable.Range(0, 10).Select(i => new Vector2(i % 5 * 150f - 300f, i / 5 * 150f)).ToArray();
			Set(box, "islandScale", new[] { Vector3.one });
			Set(box, "islandIconPrefab", IslandIcon());
			Set(d, "m_IslandBox", Wire(box));
			// Its buttons stand below the row where the dialogs opened over it (parental gate, ways to add) have theirs.
			foreach (var button in d.GetComponentsInChildren<ButtonManager>(true)) button.transform.localPosition += new Vector3(0f, -150f, 0f);
		}, "CloseButton", "NextButton", "PrevButton", "AddFriendButton");
		// Adding a friend: by sound nearby or by a LINE invitation; the LINE dialog's share and copy (or its retry), the
		// matching menu a received invitation opens, the nearby search's list (a row pressed: its island followed).
		Dialog<ConnectMethodSelect>("DialogConnectMethodSelect", null, "VoiceButton", "LineButton", "CloseButton");
		Dialog<ConnectMethodMeowing>("DialogConnectMethodMeowing", null, "Button_Start", "CloseButton");
		Dialog<ConnectMethodLINE>("DialogConnectMethodLINE", d =>
		{
			d.LineObjects = d.transform.Find("LineObjects").gameObject;
			d.RetryObjects = d.transform.Find("RetryObjects").gameObject;
			d.m_LineButton = d.transform.Find("LineObjects/LINEButton").gameObject;
		}, "LineObjects/LINEButton", "LineObjects/CopyButton", "RetryObjects/RetryButton", "CloseButton");
		Dialog<LineMatchingMenuDialog>("DialogLineMatchingMenu", null, "OKButton", "LineButton", "CloseButton");
		Dialog<SearchMeowingDialog>("DialogSearchMeowing", d =>
		{
			var row = Button("MeowingFriendList", d.transform, Vector3.zero, d.gameObject).gameObject;
			row.SetActive(false);
			Set(d, "m_RowPrefab", Wire(row.AddComponent<MeowingFriendList>()));
		}, "CloseButton");
		// The screenshot share (the HUD's screenshot icon): the capture on a quad whose material shows it, in its frame; the
		// frame pressed gives way to the enlarged one (hidden until then), pressed back. Beside them the places the cat and the
		// UI keep on the screen, the tweet's button and the views of its results.
		Dialog<ScreenShotDialog>("DialogScreenShot", d =>
		{
			var enlarged = d.transform.Find("EnlargedFrame").gameObject;
			Set(d, "frame", d.transform.Find("Frame").gameObject);
			Set(d, "enlargedFrame", enlarged);
			enlarged.SetActive(false);
			var shot = Add<MeshRenderer>("ScreenShot", d.transform.Find("Frame"));
			shot.sharedMaterial = (Material)Activator.CreateInstance(typeof(Material), true);
			Set(d, "m_ScreenShot", shot);
			Set(d, "m_enlargedScreenShot", Add<MeshRenderer>("EnlargedScreenShot", enlarged.transform));
			Set(d, "m_catCtrl", Add<ScreenPlacement>("CatCtrl", d.transform));
			Set(d, "m_uiCtrl", Add<ScreenPlacement>("UICtrl", d.transform));
		}, "ButtonBack", "CloseButton", "ButtonTweet", "Frame", "EnlargedFrame");
		// The menu opens over the map: its buttons stand clear of the map's.
		Dialog<FriendIslandMenuDialog>("DialogFriendIslandMenu", d =>
		{
			Set(d, "m_FriendIslandIcon_Prefab", IslandIcon().GetComponent<FriendIslandIcon>());
			foreach (Transform button in d.transform) button.localPosition += new Vector3(0f, 600f, 0f);
		}, "VisitButton", "RemoveButton", "CloseButton");
		// Asked before a friend is removed (or unfollowed): its text, and the yes and back buttons with theirs.
		Dialog<YesBackDialog>("DialogYesBack", null, "ButtonOK", "ButtonByeBye");
		// The own island's menu, opened over the map: its buttons stand clear of the map's and of the dialogs it opens.
		Dialog<MyIslandMenuDialog>("DialogMyIslandMenu", d =>
		{
			foreach (Transform button in d.transform) button.localPosition += new Vector3(900f, 450f, 0f);
		}, "IslandDecoShop", "IslandName", "CloseButton");
		// The island decoration shop: six item buttons with their name, price and in-use parts, and its table.
		Dialog<IslandDecoShopDialog>("DialogIslandDecoShop", d =>
		{
			d.m_ButtonObjects = Enumerable.Range(0, 6).Select(i => d.transform.Find("Button" + i).gameObject).ToArray();
			foreach (var button in d.m_ButtonObjects)
			{
				foreach (var part in new[] { "Name", "MoneySpace/Price", "SoldOutSpace/SoldOut", "SoldOutSpace/Remain" }) Text(At(button.transform, part));
				At(button.transform, "MoneySpace").AddComponent<exSpriteBorder>();
				At(button.transform, "MoneySpace/CoinIcon");
				Set(At(button.transform, "Decoparts/Icon").AddComponent<exSprite>(), "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
			}
			d.m_PagePrevButton = d.transform.Find("PagePrev").gameObject;
			d.m_PageNextButton = d.transform.Find("PageNext").gameObject;
		}, "Button0", "Button1", "Button2", "Button3", "Button4", "Button5", "PagePrev", "PageNext", "CloseButton");
		EngineLoop.RegisterResource("IslandDecoShopList.param", () => Table<IslandDecoShopList>(Rows<IslandDecoShopList.InnerClass>("IslandDecoShopList")));
		// The preview opens over the shop: its buttons stand clear of the shop's.
		Dialog<PreviewIslandDeco>("DialogPreviewIslandDeco", d =>
		{
			foreach (Transform button in d.transform) button.localPosition += new Vector3(0f, 600f, 0f);
		}, "ButtonOK", "ButtonByeBye");
		// The mission board: its list of rows (each a mission's text and progress, and its complete button on the right) on a
		// scroller that lays them out 200 pixels apart, and its title (no background art).
		Dialog<MissionDialog>("DialogMissionBoard", d =>
		{
			Set(d, "m_ObjectPrefab", EngineLoop.BuildAsset(() =>
			{
				var row = Wire(new GameObject("MissionObject").AddComponent<MissionObject>());
				var complete = row.transform.Find("CompleteButton");
				complete.localPosition = new Vector3(200f, 0f, 0f);
				Button(complete.gameObject, row.gameObject, "OnPressedComplete").size = new Vector3(100f, 100f, 1f);
				return row.gameObject;
			}));
			d.m_ScrollObj = At(d.transform, "Scroller");
			Set(d, "m_scroller", d.m_ScrollObj.transform);
			foreach (var field in new[] { "m_dailySprites", "m_eventSprites", "m_normalSprites" })
				Set(d, field, Array.CreateInstance(typeof(MissionDialog).GetField(field, ALL).FieldType.GetElementType(), 0));
			// Its tabs along the top (buttons 0 daily, 1 event, 2 default), and at their right the completed list's button and
			// the button back to the lists, one shown at a time.
			var tabs = new[] { "m_dailyTabRoot", "m_eventTabRoot", "m_normalTabRoot" }.Select((tab, i) =>
			{
				var button = Button(tab.Substring(2), d.transform, new Vector3(i * 150f - 300f, 350f, 0f), d.gameObject, "OnPressedTab").GetComponent<ButtonManager>();
				button.ButtonNo = i;
				Set(d, tab, button.transform);
				return button.gameObject;
			}).ToArray();
			Set(d, "m_tabList", tabs);
			Set(d, "m_completedTab", Button("CompletedTab", d.transform, new Vector3(300f, 350f, 0f), d.gameObject, "OnReleasedShowCompleted").gameObject);
			Set(d, "m_normalTab", Button("NormalTab", d.transform, new Vector3(300f, 350f, 0f), d.gameObject, "OnPressedShowList").gameObject);
		}, "CloseButton");
		// A completed mission's notice, opened over the board (its button clear of the board's): its text, the accept and the
		// error parts, the present box where its reward icons stand, and the icon they copy.
		Dialog<MissionAcceptDialog>("DialogMissionAccept", d =>
		{
			Text(At(d.transform, "MessageText"));
			At(d.transform, "AchieveAccept/Presentbox");
			At(d.transform, "AchieveNetworkError");
			Set(d, "m_rewardItemPrefab", EngineLoop.BuildAsset(() =>
			{
				var icon = new GameObject("RewardItem").AddComponent<exSprite>();
				Set(icon, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
				return icon.gameObject;
			}));
			d.transform.Find("CloseButton").localPosition += new Vector3(0f, 600f, 0f);
		}, "CloseButton");
		// The mission level a completed mission reached, opened over the board (its button clear of the board's): its medal,
		// title and the crackers.
		Dialog<MissionLevelUpDialog>("DialogMissionLevelUp", d => d.transform.Find("CloseButton").localPosition += new Vector3(0f, 600f, 0f), "CloseButton");
		// The own traveler's dialog: its pages (menu, trip times, dressing), each page's numbered buttons pressed to the page.
		// The dressing menu's button 0 (to the accessories) is greyed while no accessory is held.
		Dialog<MyTravelerDialog>("DialogMyTraveler", d =>
		{
			foreach (var page in new[] { "m_menu", "m_setTime", "m_customMenu", "m_customAcc", "m_customCol" })
			{
				var part = (TravelerDialogBase)At(d.transform, page.Substring(2)).AddComponent(typeof(MyTravelerDialog).GetField(page, ALL).FieldType);
				Set(part, "m_parent", d);
				for (int i = 0; i < 3; i++) Button("Button" + i, part.transform, new Vector3(i * 150f - 150f, 0f, 0f), part.gameObject).GetComponent<ButtonManager>().ButtonNo = i;
				foreach (var button in part.GetComponentsInChildren<ButtonManager>()) button.MethodToEnded = "OnPressed";
				if (part is TravelerDialogCustomMenu) Set(part, "m_accessoryButton", part.transform.Find("Button0").gameObject.AddComponent<exSpriteBorder>().gameObject);
				Set(d, page, Wire(part, false));
			}
			// The accessory page's shelves: each held accessory on a cat in its shop pose (no collider of its own over its
			// button); the colour page's: each colour a swatch with its lock.
			DressList<TravelerAccController, TravelerAccessoryShelf, TravelerAccessory>(d.transform.Find("customAcc"), "m_accController", m =>
			{
				var cat = CharaPrefab();
				cat.GetComponent<Character>().SetStartState(CharacterState.UIShopStop);
				cat.GetComponent<BoxCollider>().enabled = false;
				cat.transform.SetParent(m.transform, false);
				Set(m, "m_chara", cat.GetComponent<Character>());
				Set(m, "m_accManager", cat.GetComponent<CharacterAccessoryManager>());
			});
			DressList<TravelerColorController, TravelerColorShelf, TravelerColorIcon>(d.transform.Find("customCol"), "m_colorController", m => Wire(m, false));
		}, "CloseButton");
		// A visiting traveler's dialog: its island's visit (button 0) and the nice icon (button 1).
		Dialog<OtherTravelerDialog>("DialogOtherTraveler", d =>
		{
			Button("VisitButton", d.transform, new Vector3(-100f, -100f, 0f), d.gameObject);
			var like = Button("LikeIcon", d.transform, new Vector3(100f, -100f, 0f), d.gameObject);
			like.GetComponent<ButtonManager>().ButtonNo = 1;
			Set(d, "m_likeIconCollider", like);
			var icon = like.gameObject.AddComponent<exSprite>();
			Set(icon, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
			Set(d, "m_likeIcon", icon);
		}, "CloseButton");
		// An item (not a treasure) a traveler brought or gave: its icon and text.
		Dialog<GetItemDialog>("DialogGetItem", d => Set(d, "m_item", ItemIcon("Item", d.transform)), "CloseButton");
		// A treasure brought home: its icon, name, text and three rarity stars.
		Dialog<GetTreasureDialog>("DialogGetTreasure", d =>
		{
			Set(d, "m_item", Wire(At(d.transform, "Item").AddComponent<ItemIconSprite>(), false));
			Set(d, "m_rareStar", Enumerable.Range(0, 3).Select(i => { var star = At(d.transform, "Star" + i).AddComponent<exSprite>(); Set(star, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>()); return star; }).ToArray());
		}, "CloseButton");
		// The traveler's mailbox: the list page (its rows on four shelves, 100 units apart) and the page of one mail, whose
		// button 0 goes back to the list and button 1 locks or unlocks the mail.
		Dialog<TravelerMailBoxDialog>("DialogTravelerMailBox", d =>
		{
			var menu = At(d.transform, "MailMenu").AddComponent<TravelerDialogMailMenu>();
			Set(menu, "m_parent", d);
			var mails = At(menu.transform, "MailController").AddComponent<TravelerMailController>();
			var shelves = Enumerable.Range(0, 4).Select(i => At(mails.transform, "Shelf" + i).AddComponent<TravelerMailShelf>()).ToList();
			foreach (var shelf in shelves) Set(shelf, "m_mailController", mails);
			Set(mails, "m_shelfList", shelves.Select(s => s.transform).ToList());
			Set(mails, "m_mailPrefab", EngineLoop.BuildAsset(() =>
			{
				var mail = new GameObject("TravelerMail").AddComponent<TravelerMail>();
				Button(mail.gameObject, mail.gameObject, "OnPressed");
				mail.GetComponent<BoxCollider>().size = new Vector3(300f, 80f, 1f);
				return Wire(mail).gameObject;
			}));
			Set(menu, "m_mailController", mails);
			// The hint's button (1) shows the hint, hidden until then; the hint's back button (2) hides it.
			Button("HintButton", menu.transform, new Vector3(400f, 300f, 0f), menu.gameObject, "OnPressed").GetComponent<ButtonManager>().ButtonNo = 1;
			var mailHint = At(menu.transform, "hintDialog");
			Button("BackButton", mailHint.transform, new Vector3(400f, -300f, -1f), menu.gameObject, "OnPressed").GetComponent<ButtonManager>().ButtonNo = 2;
			mailHint.SetActive(false);
			Set(menu, "m_hintDialog", mailHint);
			Set(d, "m_mailMenu", Wire(menu, false));
			var view = At(d.transform, "MailView").AddComponent<TravelerDialogMailView>();
			Set(view, "m_parent", d);
			for (int i = 0; i < 2; i++)
			{
				var button = Button(i == 0 ? "BackButton" : "LockButton", view.transform, new Vector3(i * 150f - 100f, -200f, 0f), view.gameObject).GetComponent<ButtonManager>();
				button.ButtonNo = i;
				button.MethodToEnded = "OnPressed";
			}
			Set(d, "m_mailView", Wire(view, false));
		}, "CloseButton");
		// The traveler dictionary: the treasures of the book as icons on its scroller's lines, the counts, the detail view
		// (an icon's treasure) and the rewards page (hidden).
		Dialog<TravelerDictionaryDialog>("DialogTravelerDictionary", d =>
		{
			d.m_ScrollObj = At(d.transform, "BgBase/Scroller");
			At(d.transform, "BgBase/Scroller/Lines/Line");
			Set(d, "m_iconPrefab", EngineLoop.BuildAsset(() =>
			{
				var icon = new GameObject("TravelerDictionaryIcon").AddComponent<TravelerDictionaryIcon>();
				Set(icon, "m_icon", Wire(At(icon.transform, "Icon").AddComponent<ItemIconSprite>(), false));
				// (its press taken over the whole drawn icon)
				Button(icon.gameObject, icon.gameObject, "ButtonReleased").size = new Vector3(100f, 100f, 1f);
				return Wire(icon).gameObject;
			}));
			// The detail view: the treasure's icon, its rarity stars (each a sprite of the stars' atlas), and in front of the
			// list the button that closes it.
			var detail = At(d.transform, "DetailView");
			Set(d, "m_detailView", detail.transform);
			var info = At(detail.transform, "Detail").AddComponent<TravelerDictionaryDetail>();
			Set(info, "m_icon", ItemIcon("Icon", info.transform));
			Set(info, "m_rareIconList", Enumerable.Range(0, 3).Select(i =>
			{
				var star = At(info.transform, "RareIcon" + i).AddComponent<exSprite>();
				Set(star, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
				star.atlas.elements.AddRange(Enumerable.Range(1, 3).Select(n => new exAtlas.Element { name = "rare_star_" + n, guid = "rare_star_" + n }));
				return star.gameObject;
			}).ToArray());
			Set(d, "m_detail", Wire(info, false));
			Button("DetailCloseButton", detail.transform, new Vector3(300f, -250f, -2f), d.gameObject, "OnPressedDetail");
			// The reward button (button 1) opens the hint: the total list's and the collect list's tabs (buttons 10 and 11, each
			// with its sign), its back button, and the two lists on their shelves.
			Button("RewardButton", d.transform, new Vector3(400f, 350f, 0f), d.gameObject).GetComponent<ButtonManager>().ButtonNo = 1;
			var hint = At(d.transform, "Hint").AddComponent<TravelerDialogDictionaryHint>();
			Set(hint, "m_parent", d);
			foreach (var tab in new[] { "Total", "Kind" })
			{
				var button = Button(tab + "Tab", hint.transform, new Vector3(tab == "Total" ? -300f : -150f, 300f, 0f), hint.gameObject, "OnPressed").GetComponent<ButtonManager>();
				button.ButtonNo = tab == "Total" ? 10 : 11;
				Set(hint, "m_" + tab.ToLower() + "Root", button.transform);
				Set(hint, "m_" + tab.ToLower() + "Sign", new[] { button.gameObject.AddComponent<exSprite>() });
			}
			Button("BackButton", hint.transform, new Vector3(300f, 300f, 0f), hint.gameObject, "OnPressed").GetComponent<ButtonManager>().ButtonNo = 2;
			Set(hint, "m_hintController", HintList<TravelerHintController, TravelerHintShelf, TravelerHintObj>(hint, "m_hintController"));
			Set(hint, "m_rewardKindController", HintList<TravelerRewardKindController, TravelerRewardKindShelf, TravelerRewardKindObj>(hint, "m_rewardController"));
			hint.gameObject.SetActive(false);
			Set(d, "m_hintDialog", Wire(hint, false));
		}, "CloseButton");
		Dialog<UpdateIslandNameDialog>("DialogIslandName", d => Set(d, "m_NameInput", Keys(d, "InputName")), "InputName", "OKButton", "CloseButton");
	}

	// A list of the dictionary's hint: its controller with two shelves (each finding the controller by its field) and the
	// row it copies onto them.
	static C HintList<C, S, R>(Component hint, string shelfField) where C : Component where S : Component where R : Component
	{
		var list = Add<C>(typeof(C).Name, hint.transform);
		Set(list, "m_shelfList", Shelves<S>(list, shelfField, 2));
		Set(list, "m_lineObj", EngineLoop.BuildAsset(() =>
		{
			var row = new GameObject(typeof(R).Name).AddComponent<R>();
			Set(row, "m_rewardIcon", ItemIcon("RewardIcon", row.transform));
			return Wire(row, false).gameObject;
		}));
		return list;
	}

	// A list's shelves under it, each finding the list by its field.
	static System.Collections.Generic.List<Transform> Shelves<S>(Component list, string shelfField, int count) where S : Component
	{
		return Enumerable.Range(0, count).Select(i => { var shelf = Add<S>("Shelf" + i, list.transform); Set(shelf, shelfField, list); return shelf.transform; }).ToList();
	}

	// A dressing page's list, above the page's buttons: its controller with three shelves (two in view, four mannequins
	// each) and the mannequin it copies onto them, pressed to its OnButtonReleased; build finishes the mannequin.
	static void DressList<C, S, M>(Transform page, string field, Action<M> build) where C : Component where S : Component where M : Component
	{
		var list = Add<C>(typeof(C).Name, page);
		list.transform.localPosition = new Vector3(-225f, 300f, 0f);
		Set(list, "m_shelfList", Shelves<S>(list, field, 3));
		Set(list, "m_mannequin", EngineLoop.BuildAsset(() =>
		{
			var mannequin = new GameObject(typeof(M).Name).AddComponent<M>();
			Button(mannequin.gameObject, mannequin.gameObject, "OnButtonReleased").size = new Vector3(140f, 180f, 1f);
			build(mannequin);
			return mannequin.gameObject;
		}));
		Set(page.GetComponent<TravelerDialogBase>(), field, list);
	}

	// An island on the map: pressed, it opens its menu.
	static GameObject IslandIcon()
	{
		return EngineLoop.BuildAsset(() =>
		{
			var icon = new GameObject("FriendIslandIcon", typeof(Animation)).AddComponent<FriendIslandIcon>();
			Button(Wire(icon).gameObject, icon.gameObject, "ButtonReleased");
			return icon.gameObject;
		});
	}

	static partial void BuildIslandFriends()
	{
		// The UIController just built: on a switch of islands the old scene's stays until the frame ends.
		var ui = Object.FindObjectsOfType<UIController>().First(u => u.m_LikeButton.GetComponent<ButtonManager>() == null);
		// The friend island's buttons: like, follow and home, with the marks their handlers switch.
		foreach (var part in new[] { "Like_After_Icon", "Like_Before_Icon" }) At(ui.m_LikeButton.transform, part);
		At(ui.m_LikeButton.transform, "Bg").AddComponent<Animation>().gameObject.AddComponent<exSpriteBorder>();
		foreach (var part in new[] { "Friend_After_Icon", "Friend_Before_Icon" }) At(ui.m_FavoriteButton.transform, part);
		Text(ui.m_LikeCount);
		Text(ui.m_FriendAddress);
		// On a friend's island the coin and ruby counters hide: each icon stands in its counter.
		ui.m_RubyIcon.transform.SetParent(At(ui.transform.root, "DefaultUI/Ruby").transform, false);
		ui.m_CoinIcon.transform.SetParent(At(ui.transform.root, "DefaultUI/Money").transform, false);
		// The level gauge turns into the friend island's name plate.
		ui.m_ExperienceGauge.AddComponent<MeshRenderer>();
		At(ui.m_ExperienceGauge.transform, "Experience");
		Text(At(ui.m_ExperienceGauge.transform, "FriendIslandBG/FriendName"));
		Button(ui.m_LikeButton, ui.gameObject, "PushLikeButton").transform.localPosition = new Vector3(500f, 300f, 0f);
		Button(ui.m_FavoriteButton, ui.gameObject, "PushFriendButton").transform.localPosition = new Vector3(500f, 150f, 0f);
		Button("HomeButton", ui.transform, new Vector3(500f, 0f, 0f), ui.gameObject, "ReturnHome");
		// The ship at its anchorage: tapped (its hull a collider the touch takes), it sails off on its voyage clip.
		foreach (var ship in Object.FindObjectsOfType<ShipController>().Where(s => s.GetComponent<VoyageClip>() == null))
		{
			(ship.GetComponent<Animation>() ?? ship.gameObject.AddComponent<Animation>()).clip = new AnimationClip { name = "ShipStartVoyage", length = 2f };
			ship.gameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 1f);
			ship.gameObject.tag = "GameObject";
			ship.gameObject.AddComponent<VoyageClip>();
		}
		// The fireworks the decoration shop sells, named as its table names them.
		var fireworks = Rows<IslandDecoShopList.InnerClass>("IslandDecoShopList").Select(r => EngineLoop.BuildAsset(() => new GameObject(r.DecoPrefabName).AddComponent<Fireworks>().gameObject)).ToArray();
		foreach (var island in Object.FindObjectsOfType<FriendIslandController>()) Set(island, "fireworksPrefab", fireworks);
		// The traveler base's ground, which a tap hits.
		foreach (var travelerBase in Object.FindObjectsOfType<TravelerBasePoint>().Where(b => b.GetComponent<Collider>() == null))
		{
			travelerBase.gameObject.AddComponent<BoxCollider>();
			travelerBase.gameObject.tag = "GameObject";
			// The own traveler's walk at home: five points in a row, each joined to the next.
			var path = Enumerable.Range(0, 5).Select(i => At(travelerBase.transform, "Path" + i).AddComponent<TransNode>()).ToList();
			for (int i = 0; i < 5; i++)
			{
				path[i].transform.localPosition = new Vector3(i - 2f, -1f, 0f);
				if (i > 0) { path[i].connectNodes.Add(path[i - 1]); path[i - 1].connectNodes.Add(path[i]); }
			}
			Set(travelerBase, "m_movePath", path);
			// The cannon that sends the traveler off, with its smoke.
			Set(travelerBase, "m_cannonParticles", new[] { At(travelerBase.transform, "CannonSmoke").AddComponent<ParticleSystem>() });
			// The mailbox beside the base: tapped, it opens the mail list.
			var mailBox = travelerBase.transform.Find("MailBox").gameObject;
			mailBox.transform.localPosition = new Vector3(1.5f, 0f, 0f);
			mailBox.AddComponent<BoxCollider>();
			mailBox.tag = "GameObject";
			var tap = mailBox.AddComponent<ButtonOnGame>();
			Set(tap, "callbackObject", travelerBase.gameObject);
			Set(tap, "method", "OnTappedMailBox");
			// The traveler dictionary on the base, hidden until unlocked: a tap on it opens the dictionary.
			var dictionary = travelerBase.transform.Find("dictionary");
			dictionary.name = "Dictionary";
			dictionary.localPosition = new Vector3(-1.5f, 1f, 0f);
			dictionary.gameObject.AddComponent<BoxCollider>();
			dictionary.gameObject.SetActive(false);
			// The repair's timer, which a tap during the repair shows on the grow meter.
			Set(travelerBase.gameObject.AddComponent<TravelerAreaTimer>(), "m_parent", travelerBase);
		}
		// The bubble a visiting traveler speaks in when tapped: the cat's bubble, with the anchor the traveler turns to.
		Set(Object.FindObjectOfType<CatController>(), "m_speechPrefab", EngineLoop.BuildAsset(() =>
		{
			var speech = Object.Instantiate(Resources.Load<GameObject>("SpeechCat"));
			At(speech.transform, "CatAnchor");
			return speech;
		}));
		// The treasures a traveler brings home.
		var treasures = ScriptableObject.CreateInstance<TravelerTreasureParam>();
		Set(treasures, "m_Params", Rows<TravelerTreasureParam.Param>("TravelerTreasure"));
		foreach (var travelers in Object.FindObjectsOfType<TravelerController>().Where(t => t.masterData.Params.Length == 0)) Set(travelers, "m_masterData", treasures);
		ui.m_SailorSpeechYesNo = EngineLoop.BuildAsset(() =>
		{
			var dialog = new GameObject("SailorSpeechYesNo", typeof(Animation)).AddComponent<SailorYesNoDialog>();
			Button("ButtonOK", dialog.transform, new Vector3(-100f, -300f, 0f), dialog.gameObject);
			Button("ButtonNG", dialog.transform, new Vector3(100f, -300f, 0f), dialog.gameObject);
			return Wire(dialog).gameObject;
		});
	}

	/// <summary>
	/// The device opens the game from a link (an invitation another player shared): its link handler keeps the link under
	/// the link's k parameter, and the game comes back to the front.
	/// </summary>
	public static void OpenLink(string url)
	{
		EngineLoop.Pause(true);
		PlayerPrefs.SetString(System.Text.RegularExpressions.Regex.Match(url, "[?&]k=([^&]*)").Groups[1].Value, url);
		PlayerPrefs.Save();
		EngineLoop.Pause(false);
	}

	/// <summary>
	/// What the ship's voyage clip did: half way (the ship at the relay point, out of sight) and at its end it called the
	/// ship's events.
	/// </summary>
	public class VoyageClip : MonoBehaviour
	{
		bool m_Playing, m_Relayed;

		void LateUpdate()
		{
			var voyage = GetComponent<Animation>()["ShipStartVoyage"];
			bool playing = voyage.enabled;
			if (playing && !m_Playing) m_Relayed = false;
			if (!m_Relayed && (playing ? voyage.normalizedTime >= 0.5f : m_Playing))
			{
				m_Relayed = true;
				SendMessage("OnReachRelayPointVoyage");
			}
			if (m_Playing && !playing) SendMessage("OnFinishStartVoyage");
			m_Playing = playing;
		}
	}

	// The mission board: the component the game finds on it when it is placed, and the farm area's blank touch texture
	// (touchable all over) that the touch code reads under a tap.
	static partial void BuildItemFriends(GameObject item, ItemListParam.InnerClass row)
	{
		if (row.ObjectName != ItemList.MISSIONBOARD) return;
		Wire(item.AddComponent<MissionBoard>(), false);
		item.GetComponent<exSprite>().atlas.touchTexture = s_TouchTexture;
	}
}
