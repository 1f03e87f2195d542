// The start, farm and cat parts: what the island scene and the farm prefabs held (fields, sheds, trees, flower beds, facilities, their pop-ups and dialogs), built in code.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Host
{
	static partial void RegisterFarm()
	{
		// The panel a facility's tap opens, the cover of a facility being built.
		EngineLoop.RegisterResource("Dialog/FacilityPopUpEnhance", () => EngineLoop.BuildAsset(FacilityPanel));
		EngineLoop.RegisterResource("BuildingCover", () => EngineLoop.BuildAsset(() =>
		{
			var cover = new GameObject("BuildingCover").AddComponent<BuildingCoverAnimationManager>();
			foreach (var path in new[] { "isBuilding", "isPresent" }) At(cover.transform, path);
			Set(At(cover.transform, "CoverLeft/Panel/BuildingIcon").AddComponent<exSprite>(), "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
			return cover.gameObject;
		}));
		// The opened can of cat food: the can's look, the item it held and its count.
		Dialog<NekocanItemDialog>("DialogNekocan", d =>
		{
			Set(d, "m_ItemIcon", ItemIcon("ItemIcon", d.transform));
		}, "CloseButton");
		// The customer book: a photo a customer (its button opens the detail) in rows of five, the counts; the detail's parts, a
		// rank each.
		Dialog<CustomerBookDialog>("DialogCustomerBook", d =>
		{
			Set(d, "m_ScrollerTrans", At(d.transform, "Scroller").transform);
			Set(d, "m_RowPosList", new[] { -400f, -200f, 0f, 200f, 400f });
			Set(d, "m_ColWeight", -250f);
			Set(d, "m_UI", GroupParts(new CustomerBookDialog.UI(), d.transform));
			Set(d, "m_PhotoObjectPrefab", EngineLoop.BuildAsset(() =>
			{
				var photo = new GameObject("Photo", typeof(Animation)).AddComponent<CustomerBookDialogPhotoObject>();
				photo.m_UI.m_Animation = photo.GetComponent<Animation>();
				photo.m_UI.m_ButtonManager = Button("Photo", photo.transform, Vector3.zero, null).GetComponent<ButtonManager>();
				GroupParts(photo.m_UI, photo.transform).m_NewMarkParticle.AddComponent<EllipsoidParticleEmitter>();
				return photo.gameObject;
			}).GetComponent<CustomerBookDialogPhotoObject>());
		}, "CloseButton");
		Dialog<CustomerBookDetailDialog>("DialogCustomerBookDetail", d =>
		{
			// The rank tabs, a rank reached (Free1..4) or not yet (Close1..4) at the rank's place: each a button that shows its comment.
			Func<string, System.Collections.Generic.List<GameObject>> tabs = tab => Enumerable.Range(1, CustomerCatBookSetting.TITLE_COUNT)
				.Select(i => Button(tab + i, d.transform, new Vector3(i * 150f - 375f, 200f, 0f), d.gameObject).gameObject).ToList();
			d.m_UI.m_CommentFreeList = tabs("Free");
			d.m_UI.m_CommentCloseList = tabs("Close");
			GroupParts(d.m_UI, d.transform);
			GroupParts(d.m_FriendlyBoarder, d.transform);
			Set(d, "m_ParticleTargets", new System.Collections.Generic.List<Transform> { At(d.transform, "ParticleTarget").transform });
			Set(d, "m_SmokeAndColorfulStarParticlePrefab", EngineLoop.BuildAsset(() => new GameObject("SmokeAndColorfulStar")));
		}, "CloseButton");
		// The flower dictionary: a photo a flower of the table (its button opens the detail), the scroller's lines, the counts;
		// the detail: its two challenges (pedestal and light, text, stamp); the achievement's answer.
		Dialog<FlowerDictionaryDialog>("DialogFlowerDictionary", d =>
		{
			Set(d, "m_FlowerParams", GameController.sInstance.m_FlowerParam);
			d.m_ScrollObj = At(d.transform, "BgBase/Scroller");
			At(d.transform, "BgBase/Scroller/Lines/Line");
			foreach (var count in new[] { "AllCount/Flower/CountText", "AllCount/Achieve/CountText" }) Text(At(d.transform, count));
			d.m_PhotoObject = EngineLoop.BuildAsset(() =>
			{
				var photo = new GameObject("Photo").AddComponent<FlowerDictionaryObject>();
				Button("Photo", photo.transform, Vector3.zero, photo.gameObject);
				Set(photo, "m_AchieveObjectList", Achievements(photo.transform));
				return Wire(photo, false).gameObject;
			});
		}, "CloseButton");
		Dialog<FlowerDictionaryDetailDialog>("DialogFlowerDictionaryDetail", d =>
		{
			Set(d, "m_AchieveObjectList", Achievements(d.transform));
			Set(d, "m_ChallengeTextList", Enumerable.Range(1, 2).Select(i => Text(At(d.transform, "Challenge_" + i))).ToList());
			Set(d, "m_ChallengeStampList", Enumerable.Range(1, 2).Select(i => Add<exSprite>("AchieveStamp_" + i, d.transform).gameObject.AddComponent<Animation>().gameObject).ToList());
		}, "CloseButton");
		// A flower kind's first bloom: its icon and name.
		Dialog<NewFlowerDialog>("DialogNewFlower", d => Set(d, "m_FlowerIcon", ItemIcon("FlowerIcon", d.transform)), "CloseButton");
		// What each flower is (Data/flowermaterials*.tsv): its variety, the seed it blooms from, its rank.
		foreach (var row in DataRows("flowermaterials"))
			FlowerBedSettingsBase.FLOWER_MATERIAL[(ItemList)Enum.Parse(typeof(ItemList), row["Name"])] = new FlowerBedSettingsBase.FlowerMaterial((FlowerBedSettingsBase.VARIETY)Enum.Parse(typeof(FlowerBedSettingsBase.VARIETY), row["Variety"]),
				(ItemList)Enum.Parse(typeof(ItemList), row["Seed"]), (FlowerBedSettingsBase.RANK)Enum.Parse(typeof(FlowerBedSettingsBase.RANK), row["Rank"]));
		Dialog<FishingAchieveAcceptDialog>("DialogFishingAchieveAccept", d =>
		{
			Text(At(d.transform, "MessageText"));
			foreach (var part in new[] { "AchieveAccept", "AchieveExist", "AchieveNetworkError" }) At(d.transform, part);
		}, "CloseButton");
		// Enhancing a facility: the tables of what each ability gives by level and of each facility's abilities and costs
		// (Data/enhanceabilities*.tsv, Data/enhancefacilities*.tsv); the detail dialog the panel's enhance button opens: a
		// button an ability (its border is the button), the chosen ability's page with its OK and NG buttons, the blueprints.
		EngineLoop.RegisterResource("Parameter/FacilityEnhanceAbilitySetting.param", () => Table<FacilityEnhanceAbilitySetting>(Rows<FacilityEnhanceAbilitySetting.InnerClass>("enhanceabilities")));
		EngineLoop.RegisterResource("Parameter/FacilityEnhanceFacilitySetting.param", () => Table<FacilityEnhanceFacilitySetting>(Rows<FacilityEnhanceFacilitySetting.InnerClass>("enhancefacilities")));
		var abilities = new[] { "COINUP", "NYANCOINUP", "SHORTENTIME", "DROPRAREITEM" };
		Dialog<FacilityEnhanceDetailDialog>("DialogFacilityEnhanceDetail", d =>
		{
			Set(d, "m_GatenyanPrefab", EngineLoop.BuildAsset(() => new GameObject("Gatenyan")));
			var select = d.m_SelectContentsUI = new FacilityEnhanceDetailDialog.SelectContentsUI { m_Base = At(d.transform, "SelectContents") };
			GroupParts(select, select.m_Base.transform);
			foreach (var ability in abilities)
			{
				var button = select.m_Base.transform.Find(ability).gameObject;
				var objects = GroupParts(new FacilityEnhanceDetailDialog.SelectContentsUI.ButtonObjects { m_Base = button, m_Border = button.AddComponent<exSpriteBorder>() }, button.transform);
				typeof(FacilityEnhanceDetailDialog.SelectContentsUI).GetField("m_" + new[] { "Coin", "NyanCoin", "ShortenTime", "DropRareItem" }[Array.IndexOf(abilities, ability)] + "Button").SetValue(select, objects);
			}
			var power = d.m_PowerUpContentsUI = new FacilityEnhanceDetailDialog.PowerUpContentsUI { m_Base = At(d.transform, "PowerUpContents") };
			GroupParts(power, power.m_Base.transform);
			foreach (var sub in new[] { "Coin", "NyanCoin", "ShortenTime", "DropRareItem" })
				typeof(FacilityEnhanceDetailDialog.PowerUpContentsUI).GetField("m_" + sub).SetValue(power, new FacilityEnhanceDetailDialog.PowerUpContentsUI.AbilitySubContents { m_Base = At(power.m_Base.transform, sub) });
			d.m_BlueprintUI = GroupParts(new FacilityEnhanceDetailDialog.BlueprintCountUI(), At(d.transform, "Blueprint").transform);
		}, new[] { "CloseButton", "Hint", "PowerUpContents/PowerUpOKButton", "PowerUpContents/PowerUpNGButton" }.Concat(abilities.Select(a => "SelectContents/" + a)).ToArray());
		// The hint the detail's Hint button opens: its close button only.
		Dialog<FacilityEnhanceHintDialog>("DialogFacilityEnhanceHint", null, "CloseButton");
		// The enhancer's list: a shelf each four facilities, a cell each facility (its icon is the button to its detail, its stars).
		Dialog<FacilityEnhanceDialog>("DialogFacilityEnhance", d =>
		{
			Set(d, "m_GatenyanPrefab", EngineLoop.BuildAsset(() => new GameObject("Gatenyan")));
			Set(d, "m_ShelfPrefab", EngineLoop.BuildAsset(() => new GameObject("Shelf")));
			Set(d, "m_ObjectPrefab", EngineLoop.BuildAsset(() =>
			{
				var cell = new GameObject("Facility").AddComponent<FacilityEnhanceDetailDialogObject>();
				cell.m_UI.m_ItemIconSprite = Add<exSprite>("Icon", cell.transform);
				cell.m_UI.m_ItemIconShadowSprite = Add<exSprite>("IconShadow", cell.transform);
				foreach (var sprite in new[] { cell.m_UI.m_ItemIconSprite, cell.m_UI.m_ItemIconShadowSprite }) sprite.gameObject.AddComponent<MeshRenderer>();
				cell.m_UI.m_StarLock = Enumerable.Range(0, 4).Select(i => Add<exSprite>("StarLock" + i, cell.transform)).ToList();
				cell.m_UI.m_StarUnlock = Enumerable.Range(0, 4).Select(i => Add<exSprite>("StarUnlock" + i, cell.transform)).ToList();
				cell.m_UI.m_ButtonManager = Button("ItemIcon", cell.transform, Vector3.zero, null).GetComponent<ButtonManager>();
				return cell;
			}));
			d.m_ScrollObj = At(d.transform, "Scroller");
			Set(d, "m_ScrollerTrans", d.m_ScrollObj.transform);
			Set(d, "m_ShelfSetting", new FacilityEnhanceDialog.ShelfSettings { posX = 0f, posYStart = 100f, posYWehgit = 200f });
			Set(d, "m_ObjectSetting", new FacilityEnhanceDialog.ObjectSettings { posXList = new System.Collections.Generic.List<float> { -300f, -100f, 100f, 300f }, posY = 0f });
			Set(d, "m_ShopBackground", Add<ShopBackground>("Background", d.transform));
		}, "CloseButton");
		// The repair of a broken facility: its icon (drawn once loaded), its price, the repair button.
		Dialog<RepairFacilityDialog>("DialogRepairFacility", d => Set(d, "m_ItemIcon", Add<MeshRenderer>("ItemIcon", d.transform).gameObject.AddComponent<exSprite>()), "CloseButton", "ConsumeButton");
	}

	// A flower's two achievements: a pedestal each (achieve_off / achieve_on) with its light.
	static System.Collections.Generic.List<GameObject> Achievements(Transform under)
	{
		return Enumerable.Range(1, 2).Select(i =>
		{
			var pedestal = Add<exSprite>("Achieve_" + i, under);
			Set(pedestal, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
			At(pedestal.transform, "Light");
			return pedestal.gameObject;
		}).ToList();
	}

	// The facility panel: the menu (a button an item), the enhance button with its stars, the enhance mark of each frame.
	static GameObject FacilityPanel()
	{
		return FacilityPanel<ProcessingFacilityUI, ProcessingFacilityUI.Informations>("FacilityPopUp", (ui, i) => MenuButton<FacilityButton>("Menu" + i, At(ui.transform, "Menu").transform, new Vector3(i * 100f - 350f, 150f, -1f), ui.gameObject, null).gameObject,
			new[] { "CloseButton", "CookButton", "AddPage", "DegPage", "ReturnButton", "AddSpace", "ShortTimeBtn", "Menu/EnhanceButton" }, new Vector3(-350f, -250f, -1f), 100f, ProcessingFacilityManager.MAX_FRAME_COUNT, ui =>
		{
			ui.gameObject.AddComponent<Animation>();
			ui.m_ReserveEnhanceFrameList = ui.m_ReserveFrameList.Select(f => Add<exSpriteBorder>("EnhanceFrame", f.transform)).ToArray();
			var enhance = FieldValue<ProcessingFacilityUI.EnhanceUI>(ui, "m_EnhanceUI");
			enhance.m_BaseButton = ui.transform.Find("Menu/EnhanceButton").gameObject;
			foreach (var stars in new[] { "StarsLock", "StarsUnlock" })
				for (int i = 0; i < 5; i++) Add<exSprite>("Star" + i, At(enhance.m_BaseButton.transform, "EnhanceLevel/" + stars).transform);
			ui.m_ReserveAnimation = At(ui.transform, "Reserve").AddComponent<FacilityReserveAnimation>();
		});
	}

	// A facility's panel, the farm's (ProcessingFacilityUI) and the event's (EventFacilityUI): the menu (menu builds button i),
	// the buttons along its foot (the first at first, step apart), the chosen item's materials and its cook button, the waiting
	// row of frames (each item in work, its meter and timer); kind adds what the kind has of its own.
	static GameObject FacilityPanel<T, TInfo>(string name, Func<T, int, GameObject> menu, string[] buttons, Vector3 first, float step, int frames, Action<T> kind) where T : Component where TInfo : new()
	{
		var ui = new GameObject(name).AddComponent<T>();
		Set(ui, "m_MenuItemButton", Enumerable.Range(0, 8).Select(i => menu(ui, i)).ToArray());
		for (int i = 0; i < buttons.Length; i++)
		{
			int slash = buttons[i].LastIndexOf('/');
			Button(buttons[i].Substring(slash + 1), slash < 0 ? ui.transform : At(ui.transform, buttons[i].Substring(0, slash)).transform, first + new Vector3(i * step, 0f, 0f), ui.gameObject);
		}
		var cook = Wire(ui.transform.Find("CookButton").gameObject.AddComponent<CookButtonAnimationManager>(), false);
		foreach (var page in new[] { "AddPage", "DegPage" }) Set(ui, "m_" + page + "Button", ui.transform.Find(page).gameObject);
		var space = ui.transform.Find("AddSpace").gameObject;
		Set(ui, "m_ReserveAddSpace", space);
		Set(ui, "m_ReserveShortTimeBtn", ui.transform.Find("ShortTimeBtn").gameObject);
		Set(ui, "m_ReserveAddSpaceRubyFont", Text(At(At(space.transform, "Ruby").AddComponent<exSpriteBorder>().transform, "Count")));
		Set(ui, "m_ReserveGrowMeter", At(At(ui.transform, "GrowMeter").transform, "Meter").AddComponent<exSpriteBorder>());
		var frameList = Enumerable.Range(0, frames).Select(i => Add<exSpriteBorder>("Frame" + i, At(ui.transform, "Reserve").transform)).ToArray();
		Set(ui, "m_ReserveFrameList", frameList);
		Set(ui, "m_ReserveItemList", frameList.Select(f => { var item = Add<exSprite>("Item", f.transform); item.gameObject.AddComponent<Animation>(); item.gameObject.AddComponent<MeshRenderer>(); return item; }).ToArray());
		var info = new TInfo();
		var goods = Add<Animation>("GoodsInformation", ui.transform).gameObject;
		Set(info, "m_GoodsInfromation", goods);
		Set(info, "m_Material", Enumerable.Range(0, 4).Select(i =>
		{
			var icon = ItemIcon("Material" + i, goods.transform);
			Text(At(icon.transform, "Number"));
			return icon;
		}).ToArray());
		Set(info, "m_ColorPalettes", new FlowerColorPalette[0]);
		Set(info, "m_CookButtonText", Text(At(cook.transform, "Text")));
		var cookSprite = cook.GetComponent<exSprite>() ?? cook.gameObject.AddComponent<exSprite>();
		Set(cookSprite, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
		Set(info, "m_CookButtonSprite", cookSprite);
		Set(ui, "m_Info", GroupParts(info, goods.transform));
		Set(ui, "m_UsedMaterials", new Material[0]);
		Set(ui, "m_EnhanceParticle", EngineLoop.BuildAsset(() => new GameObject("StarParticle", typeof(EllipsoidParticleEmitter), typeof(OneShot))).GetComponent<OneShot>());
		kind(ui);
		Wire(ui, false);
		ui.gameObject.SetActive(false);
		return ui.gameObject;
	}

	// A facility panel's menu button: pressed, it sends ButtonPressed to the panel (released, method); its frame, colour, item
	// icon, count and level keys; TButton shows the item.
	static BoxCollider MenuButton<TButton>(string name, Transform parent, Vector3 position, GameObject ui, string method) where TButton : Component
	{
		var button = Button(name, parent, position, ui, method);
		button.GetComponent<ButtonManager>().MethodToInvoke = "ButtonPressed";
		button.gameObject.AddComponent<exSpriteBorder>();
		button.gameObject.AddComponent<Animation>();
		Add<exSpriteBorder>("Bg", button.transform);
		ItemIcon("Item", button.transform);
		Text(At(button.transform, "ItemCount"));
		foreach (var level in new[] { "Key/Star/Level", "Key/Fish/Level" }) Text(At(button.transform, level));
		button.gameObject.AddComponent<TButton>();
		return button;
	}

	// The parts a dialog's serializable group of fields names: each empty one gets a child named after it (a list one a rank).
	static T GroupParts<T>(T group, Transform under)
	{
		foreach (var f in typeof(T).GetFields(ALL))
		{
			if (f.GetValue(group) != null) continue;
			Type ft = f.FieldType;
			string name = f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name;
			object v = null;
			if (ft == typeof(System.Collections.Generic.List<GameObject>)) v = Enumerable.Range(0, CustomerCatBookSetting.TITLE_COUNT).Select(i => At(under, name + i)).ToList();
			else if (ft == typeof(GameObject)) v = At(under, name);
			else if (ft == typeof(TextMeshHelper)) v = Text(At(under, name));
			else if (ft == typeof(Transform)) v = At(under, name).transform;
			else if (typeof(Component).IsAssignableFrom(ft)) v = At(under, name).AddComponent(ft);
			else if (typeof(ScriptableObject).IsAssignableFrom(ft)) v = ScriptableObject.CreateInstance(ft);
			if (v is exSprite) Set(v, "m_Atlas", ScriptableObject.CreateInstance<exAtlas>());
			if (v != null) f.SetValue(group, v);
		}
		return group;
	}

	static partial void BuildIslandFarm()
	{
		var gc = Object.FindObjectOfType<GameController>();
		var ui = Object.FindObjectOfType<UIController>();
		// The experience star a harvest drops (see ExpStar): its clips ExpStar_0..3 and the UI star it sends to the meter.
		gc.m_ExpStar = EngineLoop.BuildAsset(() => ExpStar("ExpStar"));
		// What a planted seed shows over its field; the experience gauge's star that shakes when a star reaches it.
		Object.FindObjectOfType<TouchController>().m_UseItemSprite = EngineLoop.BuildAsset(() => new GameObject("UseItem", typeof(MeshRenderer), typeof(exSprite), typeof(UseItemAnimation))).GetComponent<UseItemAnimation>();
		if (ui.m_ExperienceGauge.transform.Find("Experience") == null) Add<Animation>("Experience", ui.m_ExperienceGauge.transform);
		// The cats: a tap finds them by their collider and the "Chara" tag.
		foreach (var prefab in new[] { Object.FindObjectOfType<CatController>().characterPrefab, Object.FindObjectOfType<CustomerManager>().characterPrefab })
		{
			if (prefab.GetComponent<Collider>() == null) prefab.AddComponent<BoxCollider>();
			prefab.tag = "Chara";
			// The dust a working cat stamps up (CharacterAnimeManager takes its copies from the prefab's child).
			if (prefab.transform.Find("jidanda") == null) At(prefab.transform, "jidanda").AddComponent<ParticleEmitter>().gameObject.SetActive(false);
			// The hammer a building cat swings (its copies too), with its clip.
			if (prefab.transform.Find("hamme") == null)
			{
				var hammer = Add<exSprite>("hamme", prefab.transform);
				var atlas = ScriptableObject.CreateInstance<exAtlas>();
				atlas.elements.Add(new exAtlas.Element { name = "hamme" });
				hammer.SetSprite(atlas, 0);
				var clip = ScriptableObject.CreateInstance<exSpriteAnimClip>();
				clip.name = "hamme";
				clip.frameInfos.Add(new exSpriteAnimClip.FrameInfo { atlas = atlas, index = 0, length = 1f / 3f });
				hammer.gameObject.AddComponent<exSpriteAnimation>().animations.Add(clip);
				hammer.gameObject.SetActive(false);
			}
		}
		// The can of cat food a friend's island shows: tapped on its collider, it asks the server what it holds.
		gc.m_CatFood = EngineLoop.BuildAsset(() =>
		{
			var can = new GameObject("CatFood", typeof(exSprite), typeof(BoxCollider));
			can.tag = "GameObject";
			can.AddComponent<ObjectManager>().m_Item = ItemList.NONE;
			return Wire(can.AddComponent<CatFood>()).gameObject;
		});
		// The critters: moles on open ground, crabs on the beach, butterflies over the flower beds; a tap on their collider
		// ("FieldAnimal") sends them off with a seed that flies to the shutter.
		var critters = Object.FindObjectOfType<AnimalController>();
		critters.m_FlowerBedBox = gc.m_FlowerBedBox.transform;
		var seed = EngineLoop.BuildAsset(() =>
		{
			var flowerSeed = new GameObject("FlowerSeed", typeof(exSprite)).AddComponent<FlowerSeed>();
			Set(flowerSeed, "m_Sprites", new System.Collections.Generic.List<exSprite> { flowerSeed.GetComponent<exSprite>() });
			flowerSeed.m_AnimeManager = flowerSeed.gameObject.AddComponent<FlowerSeedAnimationManager>();
			flowerSeed.m_AnimeManager.m_UICropObj = UICrop();
			flowerSeed.m_AnimeManager.m_FlowerSeed = flowerSeed;
			return flowerSeed.gameObject;
		}).GetComponent<FlowerSeed>();
		foreach (var big in new[] { false, true })
		{
			critters.GetType().GetField(big ? "m_BigMole" : "m_Mole").SetValue(critters, Critter<MoleAnimationManager>(big ? "BigMole" : "Mole", big, mole =>
			{
				mole.m_IsBigAnimal = big;
				mole.m_MoleSprite = Add<exSprite>("Mole", mole.transform);
				mole.m_MoleSprite.gameObject.AddComponent<exSpriteAnimation>();
				mole.m_Particle = big ? Add<EllipsoidParticleEmitter>("Particle", mole.transform) : null;
				mole.m_FlowerSeedPrefab = seed;
			}));
			critters.GetType().GetField(big ? "m_BigCrab" : "m_Crab").SetValue(critters, Critter<CrabAnimationManager>(big ? "BigCrab" : "Crab", big, crab =>
			{
				crab.m_IsBigAnimal = big;
				crab.m_CrabSprite = Add<exSprite>("Crab", crab.transform);
				crab.m_CrabShadow = Add<exSprite>("Shadow", crab.transform);
				crab.m_FlowerSeedPrefab = seed;
			}));
		}
		critters.m_Butterfly = Critter<ButterflyAnimationManager>("Butterfly", false, butterfly =>
		{
			butterfly.m_Sprite = butterfly.gameObject.AddComponent<exSprite>();
			butterfly.m_FlowerSeedPrefab = seed;
		});
		// The opening show's effect: its background, hidden when an enhancement's show ends.
		At(gc.m_OpenEffectsPrefab.transform, "Bg");
		// The flowers the dictionary lists (Data/flowers*.tsv): number, season, the two achievements.
		gc.m_FlowerParam = ScriptableObject.CreateInstance<FlowerParam>();
		gc.m_FlowerParam.Params = Rows<FlowerParam.Param>("flowers");
		typeof(FlowerParam).GetMethod("OnEnable", ALL).Invoke(gc.m_FlowerParam, null);
		// The customers the book lists (Data/customerbook*.tsv) and the book that pops when one has news; on island 2 the book
		// stands in the game (as its tutorial finds it) on open ground beside the order shop, and its tap opens the book.
		var book = Object.FindObjectOfType<CustomerBookManager>();
		Set(book, "m_BookSettings", Table<CustomerCatBookSetting>(Rows<CustomerCatBookSetting.InnerClass>("customerbook")));
		Wire(book.gameObject.AddComponent<Animation>().gameObject.AddComponent<CustomerBookGameObject>());
		if (GameController.LoadMapNo == (int)MAP_TYPE.SECOND_MAP)
		{
			book.name = "CustomerBook(Clone)";
			book.transform.SetParent(gc.m_Game.transform, false);
			book.transform.position = new Vector3(-10f, 1f, -9f);
			GameTap(null, book.transform, Vector3.zero, book.gameObject, "TapBook");
		}
		// The harvest pop-up: one seed a crop (the FUNCTION rows), dragged onto an empty field, with its count.
		var harvest = ui.m_HarvestPopUp;
		harvest.AddComponent<Animation>();
		var helper = harvest.AddComponent<HarvestPopUpHelper>();
		helper.m_Bg = Add<exSprite>("Bg", harvest.transform);
		Set(helper, "m_iconList", gc.m_ItemList.Param.Where(r => r.ShopType == ShopType.FUNCTION).Select(r => new HarvestPopUpHelper.IconInfo { m_itemID = r.ObjectName, m_icon = PopUpItem(harvest.transform, r.ObjectName.ToString()) }).ToList());
		harvest.SetActive(false);
		// The flower bed pop-up: one seed a FLOWERSEED row, dragged onto an empty bed; the button to the flower dictionary (shown
		// from three seeds once the dictionary stands), which moves the camera to it.
		var flowers = ui.m_FlowerBedPopUp;
		flowers.AddComponent<Animation>();
		var seeds = flowers.AddComponent<FlowerBedPopUpHelper>();
		seeds.m_Bg = Add<exSprite>("Bg", flowers.transform);
		seeds.m_Icons = gc.m_ItemList.Param.Where(r => r.ShopType == ShopType.FLOWERSEED).Select(r => PopUpItem(flowers.transform, r.ObjectName.ToString())).ToArray();
		Set(seeds, "m_DictionaryButton", Button("DictionaryButton", flowers.transform, Vector3.zero, flowers).gameObject);
		Wire(seeds, false);
		flowers.SetActive(false);
		// The storage shutter a facility sorts: its shelf (three boxes, an item's icon and count each) that the shutter copies
		// a row, and the frames round the materials the chosen good needs. The boxes stand side by side a row's height (145)
		// apart, each a collider of that size tagged "ShutterItem": held, it pops the item's information (its icon, count, name).
		var shutter = ui.m_ShutterParent.GetComponent<ShutterParentManager>();
		shutter.m_ItemInformation.gameObject.AddComponent<Animation>();
		Set(shutter.m_ItemInformation, "m_itemIcon", ItemIcon("ItemIcon", shutter.m_ItemInformation.transform));
		var normal = shutter.GetComponentInChildren<ShutterNormalManager>(true);
		var shelf = normal.m_ShutterTanaBg.gameObject.AddComponent<ShutterShelf>();
		Set(shelf, "m_Items", Enumerable.Range(0, 3).Select(i =>
		{
			var box = At(shelf.transform, "Box" + i);
			box.transform.localPosition = new Vector3(i * 145f, 0f, 0f);
			box.AddComponent<BoxCollider>().size = new Vector3(145f, 145f, 1f);
			box.tag = "ShutterItem";
			return new ShutterShelf.Item { box = box, icon = ItemIcon("Icon", box.transform), counter = Text(At(box.transform, "Count")) };
		}).ToArray());
		normal.m_ShutterTanaBg.gameObject.SetActive(false);
		Set(shutter, "m_SortFrameObjects", Enumerable.Range(0, 4).Select(i => At(shutter.transform, "SortFrame" + i)).ToArray());
		// The tree pop-up a tap on a young or bare fruit tree opens: its watering can, dragged onto the tree.
		if (ui.m_TreePopUp.GetComponent<Animation>() == null) ui.m_TreePopUp.AddComponent<Animation>();
		if (ui.m_TreePopUp.transform.Find("WateringCan") == null) PopUpItem(ui.m_TreePopUp.transform, "WateringCan");
		ui.m_TreePopUp.SetActive(false);
		// The animal pop-up: the shed's food ("Dialog", its sprite names the item) dragged onto a hungry animal, with its count.
		var animals = ui.m_AnimalPopUp;
		animals.AddComponent<Animation>();
		animals.AddComponent<AnimalPopUp>();
		PopUpItem(animals.transform, "Dialog");
		animals.SetActive(false);
	}

	// A critter: its collider tagged "FieldAnimal", the big ones' tap counter (a text with its clip), its parts set by build.
	static T Critter<T>(string name, bool big, Action<T> build) where T : MonoBehaviour
	{
		return EngineLoop.BuildAsset(() =>
		{
			var critter = new GameObject(name, typeof(BoxCollider)).AddComponent<T>();
			critter.tag = "FieldAnimal";
			var counter = big ? Text(At(critter.transform, "Counter")) : null;
			if (counter != null) counter.gameObject.AddComponent<Animation>();
			var field = typeof(T).GetField("m_Counter");
			if (field != null) field.SetValue(critter, counter);
			build(critter);
			return critter.gameObject;
		}).GetComponent<T>();
	}

	// The crop icon that flies from a harvest to the shutter.
	static GameObject s_UICrop;
	static GameObject UICrop()
	{
		return s_UICrop ?? (s_UICrop = EngineLoop.BuildAsset(() => Wire(new GameObject("UICrop", typeof(exSprite)).AddComponent<UICropAnimation>()).gameObject));
	}

	// An experience star: its clips ExpStar_0..3, each ending in its fade (StartAlphaAnimation), after which it sends the UI
	// star (a prefab) to the meter.
	static GameObject s_UIExpStar;
	static GameObject ExpStar(string name)
	{
		var star = new GameObject(name, typeof(Animation), typeof(exSprite), typeof(EX2D_AlphaAnimation)).AddComponent<ExperienceStar>();
		star.m_UIStarObj = s_UIExpStar ?? (s_UIExpStar = EngineLoop.BuildAsset(() => new GameObject("UIExpStar", typeof(Animation), typeof(exSprite), typeof(UIExpStarAnimation))));
		ClipsEnd(star.gameObject, "StartAlphaAnimation", Enumerable.Range(0, 4).Select(i => "ExpStar_" + i).ToArray());
		return star.gameObject;
	}

	// The three experience stars of a building that shows one as it gives a product, each playing its first clip as it shows.
	static GameObject[] ExpStars(Transform parent)
	{
		return Enumerable.Range(0, 3).Select(i => { var go = ExpStar("ExpStar" + i); go.GetComponent<ClipEnd>().m_OnEnable = true; go.transform.SetParent(parent, false); go.SetActive(false); return go; }).ToArray();
	}

	// Clips of the object (a few frames long) that send the method at their end, as OnClipEnd's one clip does.
	static void ClipsEnd(GameObject go, string method, params string[] clips)
	{
		foreach (var clip in clips)
		{
			(go.GetComponent<Animation>() ?? go.AddComponent<Animation>()).AddClip(new AnimationClip { name = clip, length = 0.1f }, clip);
			var end = go.AddComponent<ClipEnd>();
			end.m_Clip = clip;
			end.m_Event = method;
		}
	}

	// A pop-up's item the player drags: its sprite and collider ("UIObject"), its animation, its counter.
	static exSprite PopUpItem(Transform popUp, string name)
	{
		var icon = Add<exSprite>(name, popUp);
		icon.gameObject.AddComponent<BoxCollider>();
		icon.gameObject.AddComponent<Animation>();
		icon.tag = "UIObject";
		Text(At(At(icon.transform, "Counter").AddComponent<exSpriteBorder>().transform, "Count"));
		return icon;
	}

	// The sheds by DomesticAnimalManager.AnimalType, each kind's animal, its food (as the animal pop-up gives it) and its product.
	static readonly ItemList[] SHEDS = { ItemList.CHICKENCOOP, ItemList.APIARY, ItemList.COWPASTURE, ItemList.PIGPEN };
	static readonly ItemList[] ANIMALS = { ItemList.CHICKEN, ItemList.BEE, ItemList.COW, ItemList.PIG };
	static readonly ItemList[] FOODS = { ItemList.WHEAT, ItemList.ASTRAGALUS, ItemList.CORN, ItemList.CARROT };
	static readonly ItemList[] PRODUCTS = { ItemList.EGG, ItemList.HONEY, ItemList.MILK, ItemList.PORK };

	// A shed: as many animals as its kind holds (hidden until bought; a new shed shows the first three), each tapped and fed
	// on its own collider; the products it stacks, the stars they give, the icon that flies to the shutter, the cows' spots.
	static void Shed(GameObject item, DomesticAnimalManager.AnimalType type)
	{
		int kind = (int)type;
		var shed = item.GetComponent<DomesticAnimalManager>();
		shed.m_AnimalType = type;
		shed.m_GrowItem = PRODUCTS[kind];
		for (int i = 0; i < shed.m_AnimalMax[kind]; i++)
		{
			var animal = Add<AnimalManager>(ANIMALS[kind].ToString(), shed.m_AnimalsObject.transform);
			animal.gameObject.AddComponent<BoxCollider>();
			animal.tag = "GameObject";
			animal.transform.localPosition = new Vector3(i % 3 - 1f, i / 3 + 1f, -0.1f);
			animal.m_AnimalType = (AnimalManager.AnimalType)kind;
			animal.m_GrowItem = PRODUCTS[kind];
			animal.m_FoodItem = FOODS[kind];
			animal.m_ProperId = i;
			animal.m_Parent = item.transform;
			Wire(animal, false).m_PopUp.SetActive(false);
			animal.gameObject.SetActive(false);
		}
		shed.m_CompletionItem = Enumerable.Range(0, shed.m_AnimalMax[kind]).Select(i => { var go = Add<exSprite>("CompletionItem" + i, item.transform).gameObject; go.SetActive(false); return go; }).ToArray();
		shed.m_ExpStarList = ExpStars(item.transform);
		shed.m_GetItem = GetItemIcon();
		Set(shed, "points", new[] { new Vector2(-1f, 1f), new Vector2(1f, 1f), new Vector2(0f, 2f), new Vector2(-1f, 2f), new Vector2(1f, 2f), new Vector2(0f, 3f) });
	}

	// A fruit tree: the fruit its name gives (APPLETREE: APPLE); three fruits over its crown, hung when it is ripe, each cut by a
	// tap on the tree: its collider, the icon that flies to the shutter, its experience star.
	static void FruitTree(GameObject item, TreeManager tree, ItemList fruitItem)
	{
		tree.m_GrowItem = fruitItem;
		for (int i = 0; i < 3; i++)
		{
			var fruit = Add<FruitManager>("Fruit" + i, item.transform);
			fruit.transform.localPosition = new Vector3(i - 1f, 3f, -0.1f);
			fruit.m_GrowItem = fruitItem;
			fruit.m_GetItem = GetItemIcon();
			fruit.gameObject.AddComponent<BoxCollider>();
			ExpStar("ExpStar_0").transform.SetParent(fruit.transform, false);
			tree.m_Fruits.Add(fruit.gameObject.AddComponent<exSprite>());
			fruit.gameObject.SetActive(false);
		}
	}

	// The icon that flies to the shutter, with the parts it finds by name.
	static GameObject s_GetItem;
	static GameObject GetItemIcon()
	{
		return s_GetItem ?? (s_GetItem = EngineLoop.BuildAsset(() =>
		{
			var icon = new GameObject("GetItem", typeof(exSprite));
			foreach (var part in new[] { "UIGetItemOption", "BackLight" }) Add<exSprite>(part, icon.transform);
			At(icon.transform, "Particle");
			var sprite = icon.AddComponent<ItemIconSprite>();
			sprite.sprite = icon.GetComponent<exSprite>();
			sprite.option = icon.transform.Find("UIGetItemOption").GetComponent<exSprite>();
			Wire(sprite, false);
			icon.AddComponent<UIGetItemAnimation>();
			return icon;
		}));
	}

	// A facility: its id, its sprite, the row of finished goods it shows (tapped to collect), the icon that flies to the shutter;
	// the lists of parts it shows or hides start empty.
	static void Facility(GameObject item, ProcessingFacilityManager facility)
	{
		var name = (ItemList)Enum.Parse(typeof(ItemList), item.name);
		facility.m_ProcessingFacilityId = (int)FacilityUtil.ItemList2FacilityId(name);
		// (after its building cover the collider takes the sprite's quad: the blank sprite the size of its diamond)
		facility.m_ThisSprite = item.GetComponent<exSprite>();
		facility.m_GetItem = GetItemIcon();
		facility.m_CompleteItemSettings.prefab = EngineLoop.BuildAsset(() => new GameObject("CompletionItem", typeof(exSprite))).GetComponent<exSprite>();
		facility.m_CompleteItemSettings.box = At(item.transform, "CompletionItems").transform;
		facility.m_CompleteItemSettings.positions = Enumerable.Range(0, ProcessingFacilityManager.MAX_FRAME_COUNT).Select(i => new Vector3(i * 0.5f, 0f, -0.1f)).ToList();
		// A facility the enhance table lists shows its enhancements: a mark a level, the trophy when all are taken.
		if (FacilityEnhanceUtil.GetFacilitySettings().ContainsKey(name))
		{
			var marks = At(item.transform, "Enhance");
			facility.m_EnhanceDecoration = new ProcessingFacilityManager.EnhanceDecoration { spriteBase = marks, lv = Enumerable.Range(0, 4).Select(i => Add<exSprite>("Lv" + i, marks.transform)).ToList(), trophy = Add<exSprite>("Trophy", marks.transform) };
		}
		foreach (var f in typeof(ProcessingFacilityManager).GetFields(ALL))
			if (f.GetValue(facility) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType))
				f.SetValue(facility, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
	}

	// The touch code reads the sprite's touch texture under the tap: blank art, touchable all over its rect.
	static Texture2D s_TouchTexture;

	static partial void BuildItemFarm(GameObject item, ItemListParam.InnerClass row)
	{
		if (s_TouchTexture == null)
		{
			s_TouchTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			Set(s_TouchTexture, "m_Pixels", new[] { Color.white });
		}
		if (item.GetComponent<FieldManager>() != null || item.GetComponent<DomesticAnimalManager>() != null || item.GetComponent<TreeManager>() != null
			|| item.GetComponent<FlowerBedManager>() != null || item.GetComponent<ProcessingFacilityManager>() != null || row.ObjectName == ItemList.FLORISTFLOWERBOOK || row.ObjectName == ItemList.FACILITYENHANCER)
			item.GetComponent<exSprite>().atlas.touchTexture = s_TouchTexture;
		var processing = item.GetComponent<ProcessingFacilityManager>();
		if (processing != null) Facility(item, processing);
		var tree = item.GetComponent<TreeManager>();
		string fruit = row.ObjectName.ToString().Replace("TREE", "");
		if (tree != null && Enum.IsDefined(typeof(ItemList), fruit)) FruitTree(item, tree, (ItemList)Enum.Parse(typeof(ItemList), fruit));
		switch (row.ObjectName)
		{
		case ItemList.FIELD:
			// The fountain (its particles pulled down as it falls) and stars of a lucky harvest, the crop icon that flies to the shutter.
			var fountain = Wire(Add<CropFountainManager>("CropFountain", item.transform));
			fountain.gameObject.AddComponent<ParticleAnimator>();
			fountain.gameObject.SetActive(false);
			var field = item.GetComponent<FieldManager>();
			Set(field, "m_CropFountain", fountain);
			Set(field, "m_UICropPrefab", UICrop().GetComponent<UICropAnimation>());
			field.m_StarEmitter.gameObject.SetActive(false);
			break;
		case ItemList.FLORISTFLOWERBOOK:
			// The book (it pops with its particles while a flower is new); a tap opens the dictionary.
			var book = item.AddComponent<FlowerDictionary>();
			Set(book, "m_Particle", Add<EllipsoidParticleEmitter>("Particle", item.transform));
			Set(book, "m_FlowerDictionary", Add<Animation>("FlowerDictionary", item.transform).gameObject);
			break;
		case ItemList.FACILITYENHANCER:
			// The enhancer: a tap opens its list of the facilities to enhance.
			item.AddComponent<FacilityEnhancer>().m_ObjectManager = item.GetComponent<ObjectManager>();
			break;
		case ItemList.CHICKENCOOP:
		case ItemList.APIARY:
		case ItemList.COWPASTURE:
		case ItemList.PIGPEN:
			Shed(item, (DomesticAnimalManager.AnimalType)Array.IndexOf(SHEDS, row.ObjectName));
			break;
		case ItemList.FLOWERBED:
			// The sprout's offsets by stage; under the harvest point the lucky fountain and the flowers that fly to the shutter.
			var bed = item.GetComponent<FlowerBedManager>();
			Set(bed, "m_TextureOffsets", new Vector2[3]);
			var harvest = (GameObject)typeof(FlowerBedManager).GetField("m_Harvest", ALL).GetValue(bed);
			var bedFountain = Wire(Add<CropFountainManager>("fountain", harvest.transform)).gameObject;
			bedFountain.AddComponent<ParticleAnimator>();
			bedFountain.SetActive(false);
			for (int i = 0; i < 2; i++) Add<FlowerAnimationManager>("Crop_" + i, harvest.transform).m_UICropObj = UICrop();
			// The flower that flies to the HUD's event currency while the flower point event runs.
			Set(bed, "m_UIFlowerEvent", EngineLoop.BuildAsset(() => Wire(new GameObject("UIFlowerEvent", typeof(exSprite)).AddComponent<UIFlowerEventAnimation>()).gameObject).GetComponent<UIFlowerEventAnimation>());
			break;
		}
	}
}
