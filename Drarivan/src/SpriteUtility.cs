/*
 * Resolves item ids and sprite names to an atlas and frame index, then applies them to exSprite
 * components, including sprites whose atlas loads textures at runtime. A lookup tries the sprite's
 * own atlas first, then each atlas in the game controller's item atlas list, and caches successful
 * results per name and per item in two dictionaries. Dynamic-atlas item sprites are hidden and
 * added to a shared set. A single coroutine, started on first need, polls that set each frame and
 * re-enables each renderer once its load and blit finish. The RendererEnabledIfLoadCompleted
 * helpers let callers poll their own sprite lists the same way.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Sprite utility.
/// </summary>
public static class SpriteUtility
{
	/// <summary>
	/// Pairs the atlas that holds a sprite with the sprite's index inside it, as returned by
	/// GetIndexByName.
	/// </summary>
	public class SpriteInfo
	{
		public exAtlas atlas;
		public int index;

		public SpriteInfo()
		{
		}
		
		public SpriteInfo(exAtlas _atlas, int _index)
		{
			atlas = _atlas;
			index = _index;
		}
	}

	/// <summary>
	/// Both caches store only successful lookups, so a missing name or item is searched again on
	/// every call, and nothing in this class ever clears them.
	/// </summary>
	private static Dictionary<ItemList, SpriteInfo> m_CacheSpriteInfoItem = new Dictionary<ItemList, SpriteInfo>();
	private static Dictionary<string, SpriteInfo> m_CacheSpriteInfoName = new Dictionary<string, SpriteInfo>();

	public static SpriteInfo GetSpriteInfo(exSprite sprite, string name)
	{
		// アイテム用の cache を引っかけてはいけない
		SpriteInfo ret = null;
		if (!m_CacheSpriteInfoName.TryGetValue(name, out ret))
		{
			ret = _GetSpriteInfoAllAtlas(sprite, name);
			if (ret != null)
			{
				m_CacheSpriteInfoName.Add(name, ret);
			}
		}
		return ret;
	}

	public static SpriteInfo GetSpriteInfo(exSprite sprite, ItemList item)
	{
		SpriteInfo ret = null;
		if (!m_CacheSpriteInfoItem.TryGetValue(item, out ret))
		{
			int objId = GameController.GetItemParam(item).ObjectId;
			// Example: ObjectId 12 gives "Item0012" first and then "item0012"; D4 pads to four
			// digits, while longer ids keep all their digits.
			string[] names = {"Item" + string.Format("{0:D4}", objId),
				"item" + string.Format("{0:D4}", objId)};
			for (int i = 0; i < names.Length; ++i)
			{
				// Stops once the capitalized name has resolved, so the lowercase form is tried
				// only when the first one fails.
				if (ret != null) { break; }
				ret = _GetSpriteInfoAllAtlas(sprite, names[i]);
				if (ret != null)
				{
					m_CacheSpriteInfoItem.Add(item, ret);
				}
			}
		}
		return ret;
	}

	private static SpriteInfo _GetSpriteInfoAllAtlas(exSprite sprite, string name)
	{
		// The sprite's current atlas is tried first; with a null sprite, only the shared item
		// atlases are searched.
		if (sprite != null)
		{
			var ret = _GetSpriteInfoAtlas(sprite.atlas, name);
			if (ret != null) { return ret; }
		}

		for (int i = 0; i < GameController.sInstance.itemAtlasList.Count(); ++i)
		{
			if (GameController.sInstance.itemAtlasList[i] == null) { continue; }
			var ret = _GetSpriteInfoAtlas(GameController.sInstance.itemAtlasList[i], name);
			if (ret != null) { return ret; }
		}
		return null;
	}

	private static SpriteInfo _GetSpriteInfoAtlas(exAtlas atlas, string name)
	{
		if (atlas == null) { return null; }
		int index = atlas.GetIndexByName(name);
		// GetIndexByName returns -1 for an unknown name, and that becomes null here.
		if (index == -1) { return null; }
		return new SpriteInfo(atlas, index);
	}

	/// <summary>
	/// スプライト名からアイテム取得
	/// </summary>
	/// <returns>The item from sprite name.</returns>
	/// <param name="name">Name.</param>
	public static ItemList GetItemFromSpriteName(string name)
	{
		if (string.IsNullOrEmpty (name))
		{
			return ItemList.NONE;
		}

		// Takes everything after the first "Item", so "Item0012" and "ShopItem0012" both parse to
		// 12; a lowercase "item" prefix gives NONE, and a non-numeric tail makes int.Parse throw.
		int num_idx = name.IndexOf("Item");
		if (num_idx == -1) { return ItemList.NONE; }
		int objId = int.Parse (name.Substring (num_idx + 4));
		return GameController.GetItemParamByObjectId (objId).ObjectName;
	}

    /// <summary>
    /// スプライト名を指定してスプライト取得
    /// </summary>
    /// <param name="sprite">Sprite.</param>
    /// <param name="name">Name.</param>
	public static void SetSpriteFromName(this exSprite sprite, string name, ItemMaterialType materialType = ItemMaterialType.Default)
	{
		SpriteInfo info = GetSpriteInfo(sprite, name);
		if (info != null)
		{
			var meshRenderer = sprite.GetComponent<MeshRenderer>();
			if (meshRenderer != null)
			{
				Material mat = null;
				// Only SimpleColor picks a special material, found by the atlas name plus
				// "_SimpleColor"; any other type, or a missing material, falls back to the atlas's
				// own material.
				switch (materialType)
				{
					case ItemMaterialType.SimpleColor:
					mat = GameController.sInstance.itemSimpleColorMaterialList.FirstOrDefault(c => c.name == info.atlas.name + "_SimpleColor");
					break;
				}
				meshRenderer.material = (mat != null) ? mat : info.atlas.material;
			}

			// The frame is looked up again by GUID from the name instead of reusing the cached
			// index.
			sprite.SetSprite(info.atlas, info.atlas.GetGUIDByName(name));
		}
		else
		{
			// 見つからない=DynamicAtlasの恐れ
			SetSpriteFromName2(sprite, name);
		}
	}

	/// <summary>
	/// DynamicAtlas内のスプライトを表示
	/// </summary>
	/// <param name="sprite"></param>
	/// <param name="name"></param>
	public static void SetSpriteFromName2(exSprite sprite, string name)
	{
		// Works only on a sprite already bound to a dynamic atlas, and searches that atlas alone
		// rather than the shared list.
		if (sprite == null || sprite.atlas == null || sprite.atlas.dynamic == false)
		{
			return;
		}

		sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(name));
		// The mesh is rebuilt only once the texture has been blitted into the dynamic atlas.
		if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite, sprite.textureName) == true)
		{
			sprite.UpdateDynamicAtlasMesh();
		}
	}
	/// <summary>
	/// スプライト名を指定してスプライト取得
	/// Atlas直指定版
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	/// <param name="name">Name.</param>
	public static void SetSpriteFromName3(exSprite sprite, string name, ItemMaterialType materialType = ItemMaterialType.Default)
	{
		// Binds straight from the sprite's own atlas, with no cache, no fallback atlas and no
		// material change.
		sprite.SetSprite(sprite.atlas, sprite.atlas.GetGUIDByName(name));
	}

	public static void SetItemSprite2(exSprite sprite, ItemList item, ItemMaterialType materialType = ItemMaterialType.Default)
	{
		if (item == ItemList.NONE) { return; }
		
		int objId = GameController.GetItemParam(item).ObjectId;
		string objIdStr = string.Format("{0:D4}", objId);
		// Searches only the sprite's current atlas, capitalized name first; if neither name
		// exists, the sprite is left unchanged.
		int index = sprite.atlas.GetIndexByName("Item" + objIdStr);
		if (index != -1)
		{
			sprite.SetSprite(sprite.atlas, index);
		}
		else
		{
			index = sprite.atlas.GetIndexByName("item" + objIdStr);
			if (index != -1)
			{
				sprite.SetSprite(sprite.atlas, index);
			}
		}
		
	}

	public static void SetItemSprite3(exSprite sprite, ItemList item, ItemMaterialType materialType = ItemMaterialType.Default)
	{
		SpriteInfo info = GetSpriteInfo(sprite, item);
		if (info != null)
		{
			sprite.SetSprite(info.atlas, info.index);
			var meshRenderer = sprite.GetComponent<MeshRenderer>();
			if (meshRenderer != null)
			{
				Material mat = null;
				switch (materialType)
				{
					case ItemMaterialType.SimpleColor:
					mat = GameController.sInstance.itemSimpleColorMaterialList.FirstOrDefault(c => c.name == info.atlas.name + "_SimpleColor");
					break;
				}
				meshRenderer.material = (mat != null) ? mat : info.atlas.material;
			}
		}
	}

	/// <summary>
	/// アイテムのスプライト取得
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	/// <param name="item">Item.</param>
	public static void SetItemSprite(exSprite sprite, ItemList item, ItemMaterialType materialType = ItemMaterialType.Default)
	{
		if (item == ItemList.NONE) { return; }

		SpriteInfo info = GetSpriteInfo(sprite, item);
		if (info != null)
		{
			sprite.CancelLoad();
			sprite.SetSprite(info.atlas, info.index);

			var meshRenderer = sprite.GetComponent<MeshRenderer>();
			// Dynamic atlases keep their own material; SimpleColor is applied only to static ones.
			if (meshRenderer != null && materialType == ItemMaterialType.SimpleColor && !info.atlas.dynamic)
			{
				var material = GameController.sInstance.itemSimpleColorMaterialList.FirstOrDefault(c => c.name == info.atlas.name + "_SimpleColor");
				if (material != null)
				{
					meshRenderer.material = material;
				}
			}
				
			// dynamicならロードする
			if (info.atlas.dynamic)
			{
				// One polling coroutine serves every sprite; it runs on the game controller and is
				// started only on the first dynamic request.
				if (m_Routine == null)
				{
					m_Routine = GameController.sInstance.StartCoroutine(_Routine());
				}

				if (!m_RoutineSprite.Contains(sprite))
				{
					m_RoutineSprite.Add(sprite);
					// The renderer stays hidden from the first request until _Routine sees the
					// blit complete.
					sprite.GetComponent<MeshRenderer>().enabled = false;
				}
				// Asked for on every call, a sprite already tracked too: CancelLoad above dropped
				// its earlier load.
				sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
			}
		}
	}

	/// <summary>
	/// Each frame, it enables the renderers of tracked sprites whose load and blit are done and
	/// moves those sprites to the dust set; unfinished ones stay hidden and are checked again on
	/// the next frame.
	/// </summary>
	private static IEnumerator _Routine()
	{
		while (true)
		{
			foreach (var sprite in m_RoutineSprite)
			{
				if (sprite == null || sprite.gameObject == null)
				{
					continue;
				}

				if (sprite.IsLoadComplete())
				{
					if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite))
					{
						sprite.GetComponent<MeshRenderer>().enabled = true;
						m_RoutineSpriteDust.Add(sprite);
					}
					else
					{
						sprite.GetComponent<MeshRenderer>().enabled = false;
					}
				}
				else
				{
					sprite.GetComponent<MeshRenderer>().enabled = false;
				}
			}

			// Removal waits for this second pass because a HashSet cannot be changed while it is
			// being enumerated.
			foreach (var sprite in m_RoutineSpriteDust)
			{
				m_RoutineSprite.Remove(sprite);
			}

			m_RoutineSpriteDust.Clear();
			yield return null;
		}
	}

	/// <summary>
	/// Holds the tracked sprites awaiting load, the sprites finished this frame, and the handle
	/// that marks the coroutine as started.
	/// </summary>
	static private HashSet<exSprite> m_RoutineSprite = new HashSet<exSprite>();
	static private HashSet<exSprite> m_RoutineSpriteDust = new HashSet<exSprite>();
	static private Coroutine m_Routine = null;

	/// <summary>
	/// アイテムのダイナミックスプライト取得
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	/// <param name="item">Item.</param>
	/// <param name="priority">Priority.</param>
	public static void SetItemDynamicSprite(exSprite sprite, ItemList item, DynamicAtlas.ResourceLoader.PRIORITY priority = DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE)
	{
		// Delegates to SetItemSprite with the default material type.
		SetItemSprite(sprite, item);
	}

	public static void RendererEnabledIfLoadCompleted(IList<exSprite> sprites)
	{
		// After a removal the index steps back, so the element that shifted into that slot is not
		// skipped; finished sprites leave the list, so calling this every frame drains it.
		for (int i = 0; i < sprites.Count; ++i)
		{
			var sprite = sprites[i];
			if (RendererEnabledIfLoadCompleted(sprite))
			{
				sprites.RemoveAt(i);
				--i;
			}
		}
	}

	public static bool RendererEnabledIfLoadCompleted(exSprite sprite)
	{
		GameObject gameObj = sprite.gameObject;
		if (sprite.IsLoadComplete())
		{
			// A dynamic sprite also needs its blit into the atlas finished and its mesh rebuilt,
			// while a static one is shown as soon as loading completes.
			if (sprite.IsDynamic == true)
			{
				if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite))
				{
					sprite.UpdateDynamicAtlasMesh();
					sprite.gameObject.SetActive(true);
					sprite.GetComponent<Renderer>().enabled = true;
					return true;
				}
				else
				{
					sprite.GetComponent<Renderer>().enabled = false;
				}
			}
			else
			{
				sprite.gameObject.SetActive(true);
				sprite.GetComponent<Renderer>().enabled = true;
				return true;
			}
		}
		else
		{
			sprite.GetComponent<Renderer>().enabled = false;
		}

		return false;
	}
	
	/// <summary>
	/// Works like RendererEnabledIfLoadCompleted, except that a static sprite still loading is
	/// shown and removed at once; only dynamic sprites wait.
	/// </summary>
	public static void RendererEnabledIfLoadCompleted2(IList<exSprite> sprites)
	{
		for (int i = 0; i < sprites.Count; ++i)
		{
			var sprite = sprites[i];
			if (RendererEnabledIfLoadCompleted2(sprite))
			{
				sprites.RemoveAt(i);
				--i;
			}
		}
	}

	public static bool RendererEnabledIfLoadCompleted2(exSprite sprite)
	{
		GameObject gameObj = sprite.gameObject;
		if (sprite.IsLoadComplete())
		{
			if (sprite.IsDynamic == true)
			{
				if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite))
				{
					sprite.UpdateDynamicAtlasMesh();
					sprite.gameObject.SetActive(true);
					sprite.GetComponent<Renderer>().enabled = true;
					return true;
				}
				else
				{
					sprite.GetComponent<Renderer>().enabled = false;
				}
			}
			else
			{
				sprite.gameObject.SetActive(true);
				sprite.GetComponent<Renderer>().enabled = true;
				return true;
			}
		}
		else
		{
			if (sprite.IsDynamic)
			{
				sprite.GetComponent<Renderer>().enabled = false;
			}
			else
			{
				sprite.gameObject.SetActive(true);
				sprite.GetComponent<Renderer>().enabled = true;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Enables the renderer only when both load and blit are done; otherwise the renderer is left
	/// as it is and no mesh is rebuilt.
	/// </summary>
	public static void CommitDynamicSprite(exSprite sprite)
	{
		if (sprite == null)
		{
			return;
		}
		if (sprite.IsLoadComplete())
		{
			if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite))
			{
				sprite.GetComponent<Renderer>().enabled = true;
			}
		}
	}
}
