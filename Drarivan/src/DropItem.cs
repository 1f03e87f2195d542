/*
 * Shows a dropped item's icon in the world. Once StartAnimation is called, it waits 0.6 seconds,
 * credits the item to the player and hands a UI animation to the flower-seed animation manager. It
 * then destroys its own GameObject one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DropItem : MonoBehaviour
{
	public FlowerSeedAnimationManager m_animeManager;

	private ItemList m_itemID = ItemList.NONE;
	[SerializeField] private List<ItemIconSprite> m_itemSprite;
	private bool isTouched;
	private int m_count;

	// 他材料に引っ張られての大きさ
	private Dictionary<int, List<float>> m_AbsoluteIconSize = new Dictionary<int, List<float>>()
	{
		{ 3807, new List<float>() { 0.013f, 0.7f } },
	};

	public void SetItem(ItemList item, int count)
	{
		m_itemID = item;
		m_count = count;

		var iconScale = Vector2.zero;

		var param = new List<float>();
		// For listed item ids, element 0 sets the world icon scale here and element 1 sets the UI
		// animation scale in _DelaySetUICrops. Unlisted items keep their default scale, because a
		// zero vector is skipped.
		if (m_AbsoluteIconSize.TryGetValue((int)item, out param))
		{
			iconScale = new Vector2(param[0], param[0]);
		}

		foreach (var itemSprite in m_itemSprite)
		{
			itemSprite.SetSprite(item);
			if (iconScale != Vector2.zero)
			{
				itemSprite.SetAbsoluteScale(iconScale);
			}
		}
	}

	public void StartAnimation(ItemList item, int count, ItemList showItem, Transform toParent)
	{
		StartCoroutine(_DelaySetUICrops(item, count, showItem, toParent, () => { Destroy(gameObject); }));
	}

	private IEnumerator _DelaySetUICrops(ItemList item, int cnt, ItemList showItem, Transform toParent, System.Action onFinish)
	{
		yield return new WaitForSeconds(0.6f);
		var shopType = GameController.GetItemParam(item).ShopType;
		
		// 獲得したアイテムを追加する
		if (!ItemUtility.IsDecopart(item))
		{
			PlayerController.AddItemCount(item, cnt);
		}

		// イベント アイテム特殊데이터
		if (ItemUtility.IsDecopart(item) || shopType == ShopType.EVENTBREED || shopType == ShopType.UPGRADEEVENT || shopType == ShopType.BUILDING)
		{
			PlayerController.AddBoxItemList(item, cnt);
		}

		var iconScale = Vector2.zero;

		var param = new List<float>();
		if (m_AbsoluteIconSize.TryGetValue((int)item, out param))
		{
			iconScale = new Vector2(param[1], param[1]);
		}

		// A showItem of NONE falls back to the granted item for display.
		m_animeManager.SetUICrops(showItem == ItemList.NONE ? item : showItem, toParent, iconScale);
		yield return null;

		// データ取得＋UI表示が終わったらアイテム消す
		if (onFinish != null)
		{
			onFinish();
		}
	}
}
