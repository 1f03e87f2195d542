/*
 * A scrollable list of shelves, four icons each, holding the easels the player has in the box or
 * has placed on the field, with a check mark on the selected one. Initialize builds the easel
 * master list once, filters it to owned easels, sets the scroll limit and loads the selection from
 * save before calling the base. Shelves receive m_onTapped when they are created, so SetTapAction
 * should run first. OnClose writes a changed selection back to the save, inventory and scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EaselView : ScrollControllerBase {

	[SerializeField]
	private PuzzleDictionaryDialog m_parent;

	//スクロールの上下限
	private float m_topLimit = 0;
	private float m_bottomLimit = 0;
	private readonly int ICON_COUNT = 4; //アイコンをいくつ表示するか

	//棚ごとのデータ
	private List<ItemList> m_iconList = new List<ItemList>();
	/// <summary>
	/// アイコンがタップされたときに呼ぶコールバック
	/// </summary>
	private Action<CommonIcon> m_onTapped;

	/// <summary>
	/// 選択されている額縁
	/// </summary>
	private ItemList m_selectedEaselID = ItemList.NONE;

	//額縁のマスター
	private List<ItemList> m_easelMasterList;
    
	public ItemList GetSelectedEaselID()
	{
	    return m_selectedEaselID;
	}

	public void OnClose()
	{
	    // デフォルトは空の額縁
		ItemList saveEaselID = ItemList.NONE;

		// セーブされている額縁取得
		SaveDataModel_2 saveData = SaveDataManager.GetSaveData();
		// Only a selection that differs from the saved one changes anything; otherwise nothing is
		// saved or swapped.
		if (saveData.m_commonData.puzzleData != null)
		{
			saveEaselID = (ItemList)saveData.m_commonData.puzzleData.selectedEasel;
		}

		// 額縁が変更されていない
		if (saveEaselID == m_selectedEaselID)
		{
			return;
		}

		// セーブ情報に額縁変更を記録
		SaveDataManager.UpdateEaselID(m_selectedEaselID);

		// 現状の額縁削除
		Transform easelTrans = GameController.sInstance.EaselTrans;
		// Only the first non-null child is replaced, because of the break; with no children, only
		// the save record changes.
		for (int i = 0; i < easelTrans.childCount; ++i)
		{
			Transform trans = easelTrans.GetChild(i);
			if (trans != null)
			{
				// The previously placed easel goes back into the box unless it was NONE, and the
				// newly chosen one is taken out.
				if (saveEaselID != ItemList.NONE)
				{
					PlayerController.AddBoxItemList(saveEaselID, 1);
				}
				PlayerController.RemoveBoxItemList(m_selectedEaselID);
				

				// The scene object is swapped in place, and the dialog is given the new object so
				// it stops using the old one.
				GameObject easel = GameController.sInstance.SwapObject(m_selectedEaselID, trans);
				m_parent.ChangeEaselObject(easel);
				break;
			}
		}
		SaveDataManager.Save();

	    return;
	}

	public void SetTapAction(Action<CommonIcon> _onTapped)
	{
		// Selection and check marks are updated before the caller's callback runs, so
		// GetSelectedEaselID already returns the tapped item inside it.
		m_onTapped = (icon) =>
		{
			// 選択したアイコンが違うのであれば表示を更新する
		    if (m_selectedEaselID != icon.ItemID)
			{
				m_selectedEaselID = icon.ItemID;
				SetCheckIcons(icon.ItemID);
			}

			if (_onTapped != null)
			    _onTapped(icon);
		};
	}

	public override void Initialize()
	{
	    if (m_easelMasterList == null)
		{
			m_easelMasterList = new List<ItemList>();
			// Every ItemList value is scanned, and only items whose parameters mark them as the
			// EASEL shop type are kept.
			foreach (var item in Enum.GetValues(typeof(ItemList)))
			{
				ItemListParam.InnerClass itemParam = GameController.GetItemParam((ItemList)item);
				if (itemParam == null || itemParam.ShopType != ShopType.EASEL)	continue;

				m_easelMasterList.Add((ItemList)item);
			}
	    }

		m_iconList.Clear();

		foreach (var item in m_easelMasterList)
		{
			// An easel counts as owned when at least one is in the box or placed on the field.
			if (PlayerController.GetCountInBox(item) <= 0 && GameController.GetFieldEaselCount(item) <= 0)
			{
				continue;
			}
			m_iconList.Add(item);
		}

		// With 9 icons, (9-1)/4-1 = 1, so the limit is one SHELF_HEIGHT. With 4 icons or none, Max
		// clamps -1 to 0 and no scrolling is allowed.
		m_bottomLimit = Mathf.Max(0, (m_iconList.Count - 1) / ICON_COUNT - 1) * SHELF_HEIGHT;

		// 現在選択されている額縁をロードする
		SaveDataModel_2 saveData = SaveDataManager.GetSaveData();
		if (saveData.m_commonData.puzzleData != null)
		{
			 m_selectedEaselID = (ItemList)saveData.m_commonData.puzzleData.selectedEasel;
		}

		// 額縁を持っていなかった場合はデフォルトの額縁で初期化する
		if (m_selectedEaselID == ItemList.NONE)
		{
		    m_selectedEaselID = ItemList.EASEL_WOOD;
		}

		base.Initialize();
	}
    
	private void SetCheckIcons(ItemList item)
	{
		// 配置されているアイテムを確認する
		List<CommonShelf> shelfList = GetShelfList();
		foreach (var shelf in shelfList)
		{
			foreach (var icon in shelf.GetIconList())
			{
				icon.GetComponent<EaselIcon>().SetCheck(icon.ItemID == item);
			}

		}
	}
	public override void Reset()
	{
		base.Reset();
	}

	public void AddPosY(float y)
	{
		y = m_scrollTrans.localPosition.y + y;
		y = Mathf.Max(Mathf.Min(y, m_bottomLimit), m_topLimit);
		UpdatePosY(y);
	}
    #region タグのスクローラブラシ表示用
    
    protected override bool IsCreateShelf(int no)
    {
        //指定したNoの棚が作成するべきかを渡す
        if (no == m_baseNo - 1)
        {   //指定したNoの１つ前の棚は作成しない
            return false;
        }
        // With 9 icons, 8/4+1 = 3 shelves. With none, -1/4 truncates to 0, so one empty shelf is
        // still allowed.
        int createShelfMax = Mathf.Max(0, (m_iconList.Count - 1) / 4) + 1;
        if (no >= createShelfMax || no < 0)
        {   //棚の配置可能範囲を超えているのであれば処理を抜ける
            return false;
        }
        return true;
    }

    protected override void OnShelfDeactivate(GameObject obj)
    {
        CommonShelf shelf = obj.GetComponent<CommonShelf>();
        shelf.Reset();
    }


    protected override void OnShelfCreated(GameObject obj, int no)
    {
        List<CommonShelf.ItemData> list = new List<CommonShelf.ItemData>();
        for (int i = 0; i < ICON_COUNT; ++i)
        {
            // On shelf 2 this yields indices 8 to 11, and the loop stops at the first index past
            // the end of the list.
            int dataNo = no * ICON_COUNT + i;
            if (m_iconList.Count <= dataNo)
                break;
            
            // アイコンのデータ作成
            CommonShelf.ItemData itemData = new CommonShelf.ItemData();
            itemData.itemIcon = m_iconList[dataNo];
            itemData.iconScale = new Vector2(100.0f, 100.0f);
            list.Add(itemData);
        }

        // ポジション調整
        obj.transform.localPosition = new Vector3( 0.0f, obj.transform.localPosition.y, obj.transform.localPosition.z );

        // 棚の作成
        CommonShelf shelf = obj.GetComponent<CommonShelf>();
        shelf.Initialize(no, list, CommonShelf.Layout.LEFT, m_onTapped);
    }

	void OnPressed(ButtonManager btn)
	{
		
	}
	#endregion
}
