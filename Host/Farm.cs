// The start, farm and cat parts: what the island scene and the farm prefabs held (fields, sheds, trees, flower beds, facilities, their pop-ups and dialogs), built in code.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Host
{
	static partial void RegisterFarm()
	{
	}

	static partial void BuildIslandFarm()
	{
		var gc = Object.FindObjectOfType<GameController>();
		var ui = Object.FindObjectOfType<UIController>();
		// The experience star a harvest drops: its clips ExpStar_0..3 and the UI star it sends to the meter.
		gc.m_ExpStar = EngineLoop.BuildAsset(() =>
		{
			var star = new GameObject("ExpStar", typeof(Animation), typeof(exSprite)).AddComponent<ExperienceStar>();
			star.m_UIStarObj = new GameObject("UIExpStar", typeof(Animation), typeof(exSprite), typeof(UIExpStarAnimation));
			star.m_UIStarObj.transform.SetParent(star.transform, false);
			return star.gameObject;
		});
		// What a planted seed shows over its field; the experience gauge's star that shakes when a star reaches it.
		Object.FindObjectOfType<TouchController>().m_UseItemSprite = EngineLoop.BuildAsset(() => new GameObject("UseItem", typeof(MeshRenderer), typeof(exSprite), typeof(UseItemAnimation))).GetComponent<UseItemAnimation>();
		if (ui.m_ExperienceGauge.transform.Find("Experience") == null) Add<Animation>("Experience", ui.m_ExperienceGauge.transform);
		// The cats: a tap finds them by their collider and the "Chara" tag.
		foreach (var prefab in new[] { Object.FindObjectOfType<CatController>().characterPrefab, Object.FindObjectOfType<CustomerManager>().characterPrefab })
		{
			if (prefab.GetComponent<Collider>() == null) prefab.AddComponent<BoxCollider>();
			prefab.tag = "Chara";
		}
		// The harvest pop-up: one seed a crop (the FUNCTION rows), dragged onto an empty field, with its count.
		var harvest = ui.m_HarvestPopUp;
		harvest.AddComponent<Animation>();
		var helper = harvest.AddComponent<HarvestPopUpHelper>();
		helper.m_Bg = Add<exSprite>("Bg", harvest.transform);
		Set(helper, "m_iconList", gc.m_ItemList.Param.Where(r => r.ShopType == ShopType.FUNCTION).Select(r => new HarvestPopUpHelper.IconInfo { m_itemID = r.ObjectName, m_icon = PopUpItem(harvest.transform, r.ObjectName.ToString()) }).ToList());
		harvest.SetActive(false);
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

	// The touch code reads the sprite's touch texture under the tap: blank art, touchable all over its rect.
	static Texture2D s_TouchTexture;

	static partial void BuildItemFarm(GameObject item, ItemListParam.InnerClass row)
	{
		if (s_TouchTexture == null)
		{
			s_TouchTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			Set(s_TouchTexture, "m_Pixels", new[] { Color.white });
		}
		switch (row.ObjectName)
		{
		case ItemList.FIELD:
			item.GetComponent<exSprite>().atlas.touchTexture = s_TouchTexture;
			// The fountain and stars of a lucky harvest, the crop icon that flies to the shutter.
			var fountain = Wire(Add<CropFountainManager>("CropFountain", item.transform));
			fountain.gameObject.SetActive(false);
			var field = item.GetComponent<FieldManager>();
			Set(field, "m_CropFountain", fountain);
			Set(field, "m_UICropPrefab", EngineLoop.BuildAsset(() => Wire(new GameObject("UICrop", typeof(exSprite)).AddComponent<UICropAnimation>()).gameObject).GetComponent<UICropAnimation>());
			field.m_StarEmitter.gameObject.SetActive(false);
			break;
		}
	}
}
