/*
 * Shows the items of an event breed model's grow table that the player has unlocked, in a popup
 * sized to the number of items. SetUp clears the old icons, picks a layout with GetParams and
 * builds one icon per item. Each icon starts hidden and loads asynchronously. FixedUpdate scales
 * and reveals an icon once its dynamic sprite load and atlas blit report done. m_ItemSprites is
 * shared by both paths and is reset on each SetUp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventBreedPopUp : MonoBehaviour
{
    /// <summary>
    /// One layout choice: maxNum is the largest item count it serves, scale sizes the background,
    /// and poses gives one local position per item.
    /// </summary>
    [Serializable]
    public class PopUpParams
    {
        public int maxNum;
        public Vector2 scale;
        public Vector2[] poses;
    }

    public GameObject m_ItemPrefab; //アイテムプレハブ
    public Transform m_ItemBox;     //アイテムを表示させる場所

    // 最大サイズ
    private static float ICON_MAX_SIZE = 100f;

    [SerializeField]
    private exSprite m_Background;
    [SerializeField]
    private PopUpParams[] m_Sizes;

    class UI
    {
        public Transform m_Dialog;
        public exSprite m_DialogSprite;
        public Transform m_Count;
        public TextMeshHelper m_CountText;
        public exSpriteBorder m_CountBorder;
    }

    private Dictionary<ItemList,UI> m_UI = new Dictionary<ItemList, UI>();
    private List<exSprite> m_ItemSprites = new List<exSprite>();
    
    private void FixedUpdate()
    {
        m_ItemSprites.ForEach(
          (s) =>
          {
            if (s.IsLoadComplete() && DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(s))
            {
              // Fits the sprite into a 100×100 box and keeps its aspect ratio. For example, a
              // 200×50 sprite gives min(0.5, 2) = 0.5, which makes it 100×25.
              float adjustRatio = Mathf.Min(ICON_MAX_SIZE / s.width, ICON_MAX_SIZE / s.height);
              s.scale = new Vector2(adjustRatio, adjustRatio);
              s.GetComponent<Renderer>().enabled = true;
            }
          }
        );
    }
    
    // スプライトをセットアップ
    public void SetUp(EventBreedModel model)
    {

        // 前回のアイテムを削除
        foreach(Transform child in m_ItemBox.transform)
        {
            // Destroy takes effect at the end of the frame, so the old children still exist while
            // the new ones are added.
            Destroy(child.gameObject);
        }
        m_ItemSprites.Clear();
        var dict = model.m_GrowTable;

        ItemListParam.InnerClass[] param = GameController.sInstance.m_ItemList.Param;
        int plvl = PlayerController.sInstance.m_Level;

        // Item enum values index the item parameter table directly. Only items whose unlock level
        // is at most the player's level are shown.
        var itemList = dict.Keys.Where(item => param[(int)item].UnLockLevel <= plvl).ToList();
        var popParam = GetParams(itemList.Count);
        m_Background.scale = popParam.scale;

        for (int i = 0; i < itemList.Count; ++i)
        {
            GenerateItem(itemList[i], popParam.poses[i]);
        }

      }

    // アイテムをセットアップ
    // ひとつずつ作る
    private void GenerateItem(ItemList item, Vector2 pos) {

        var itemObj = Instantiate(m_ItemPrefab);
        Transform tran = itemObj.transform;
        tran.name = item.ToString();
        tran.parent = m_ItemBox;
        tran.localPosition = new Vector3(pos.x, pos.y, -1f);
        tran.localScale = Vector3.one;


        var sprite = tran.GetComponent<exSprite>();
        m_ItemSprites.Add(sprite);
        // Automatic atlas loading is turned off and any pending load is cancelled, so the sprite
        // set next is the one that gets loaded, asynchronously and at low priority.
        sprite.dynamicAtlasAutoLoad = false;
        sprite.loadAsync = true;
        sprite.CancelLoad();
        SpriteUtility.SetItemSprite(sprite, item, ItemMaterialType.Default);
        
        sprite.LoadDynamicSprite (DynamicAtlas.ResourceLoader.PRIORITY.LOW);
        // The icon stays hidden until FixedUpdate sees its load finish.
        sprite.GetComponent<Renderer>().enabled = false;
        // 所持数を表示
        int itemCount = PlayerController.GetItemCount(item);
        var borderCtrl = tran.FindChild("Counter").GetComponent<exSpriteBorder>();
        borderCtrl.width = (itemCount <= 99) ? ((itemCount <= 999) ? 70 : 100) : 90;
        var textCtrl = tran.FindChild("Counter/Count").GetComponent<TextMeshHelper>();
        textCtrl.SetText(Util.FormatItemCount(itemCount));
    }

    private PopUpParams GetParams(int itemCount)
    {
        for (int i = 0; i < m_Sizes.Length; ++i)
        {
            // The first entry whose maxNum covers the count wins, so m_Sizes must be in rising
            // maxNum order. For example, with maxNums 3, 6 and 9, five items pick the second
            // entry. A count above every maxNum uses the last entry.
            if (itemCount <= m_Sizes[i].maxNum)
            {
                return m_Sizes[i];
            }
        }
        return m_Sizes[m_Sizes.Length - 1];
    }
}
