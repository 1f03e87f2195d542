/*
 * Runs one customer order slot on the second island, with the same held, handed and needed counts
 * as OrderUserItem. Hand-over goes through CustomerManager for the customer that the order dialog
 * currently reports. Held items move to the order one at a time or in a timed burst when the bag
 * collider arrives. Each accepted item spawns a flying animation and updates the counter,
 * background icons and sold-out board. BgItemHide can hide the background icons' renderers while
 * leaving their objects active.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 島2のお客の商品
/// </summary>
[AddComponentMenu("Scripts/Shop/OrderUserItemIsland2")]
public class OrderUserItemIsland2 : MonoBehaviour
{
  public ItemList m_Item = ItemList.NONE;

  private int m_OrderNum;                             //客通し

  private int m_ItemCount;                            //プレイヤーの手持ち商品
  private int m_SetItemCount;                         //客に渡した商品数
  private int m_ItemNeedCount;
  public TextMeshHelper m_Counter;
  public ShopOrderIsland2Dialog m_ShopOrderDialog;
  public exSprite m_ThisSprite;
  public GameObject[] m_BgItem;
  public GameObject m_SoldOut;
  public GameObject m_HintButton;
  public GameObject m_AddItemPrefab;
  public exSprite m_HatenaIconSprite;
  public exSprite m_HintIconSprite;
  public Transform m_BagCollider;
  public exAtlas m_UIAtlas;
  //オート機能中の追加ストップ用
  private bool m_SetAutoItemFlag;

  void OnTriggerEnter(Collider hitObj)
  {
    // The auto flag blocks a second burst and single taps until SetItemParam, ResetItemParam or
    // AddShortageItem clears it; the coroutine's end does not clear it.
    if ( hitObj.transform == m_BagCollider && !m_SetAutoItemFlag)
    {
      StartCoroutine(AddItemAuto(PlayerController.GetItemCount(m_Item)));
      m_SetAutoItemFlag = true;
    }
  }

  public void ButtonReleased( ButtonManager iButton )
  {
    switch (iButton.name)
    {
      case "HintButton":
      case "HatenaButton":
      {
        // Hint and question buttons do nothing while the dialog's clear delay flag is set.
        if (!m_ShopOrderDialog.m_ClearDelayFlag)
        {
          var excuteParam = new System.Collections.Generic.Dictionary<string, int>()
            {
              { "ItemId", (int)m_Item },
              { "NeedCount", m_ItemNeedCount },
              { "SeaKind", (int)FisheryController.sInstance.GetSeaKind(m_Item) },
              { "Sea", FisheryController.sInstance.IsSeaFish(m_Item) },
            };
          UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_ORDER_ITEM, excuteParam);
        }
        break;
      }
    }
  }

  public void SetVisiblity (bool flag)
  {
    // Visibility is handled through alpha alone: 0 makes the sprite transparent without disabling
    // it.
    m_ThisSprite.color = new Color(1.0f, 1.0f, 1.0f, (flag) ? 1.0f : 0.0f);
  }

  private void AddItem()
  {
    // Skips when the order is already full or the player holds none.
    if( m_SetItemCount < m_ItemNeedCount && m_ItemCount > 0 )
    {
      // Without a current customer from the dialog, nothing is handed over.
      var cat = ShopOrderIsland2Dialog.sInstance.GetOrderCat();
      if(cat != null)
      {
        // Counts change only if CustomerManager accepts the item for that customer's OrderId and
        // this slot's order number.
        if( CustomerManager.sInstance.AddItem(cat.OrderId, m_OrderNum, m_Item, 1))
        {
          var addAnim = OrderItemAddAnimation.Instantiate(m_AddItemPrefab.GetComponent<OrderItemAddAnimation>(), m_Item);
          addAnim.transform.parent = m_BagCollider;
          addAnim.transform.position = transform.parent.position;
          DecrementCount();
        }
      }
    }
  }

  /// <summary>
  /// 欠損分の商品を追加
  /// </summary>
  public void AddShortageItem()
  {
    // Tops up the player's stock by need minus handed, e.g. need 4 with 1 handed adds 3. The held
    // count then becomes stock minus handed, and the colour and auto flag are reset so the bag can
    // trigger again.
    PlayerController.AddItemCount(m_Item, m_ItemNeedCount - m_SetItemCount);
    m_ItemCount = PlayerController.GetItemCount(m_Item) - m_SetItemCount;
    SetBgItems();
    m_Counter.Color = Color.black;
    m_Counter.SetText(m_ItemCount.ToString());
    m_SetAutoItemFlag = false;
  }

  /// <summary>
  /// 商品追加
  /// </summary>
  public void AddItemSingle()
  {
    if (!m_SetAutoItemFlag)
    {
      AddItem();
    }
  }

  /// <summary>
  /// OrderUserItemからこのスクリプトに移動したのでコルーチンここに作成
  /// </summary>
  private IEnumerator AddItemAuto(int itemCount)
  {
    float randomWait = 0.1f;
    // Subtracts what was already handed from the stock passed in. Stock 6, handed 1 and need 4
    // give itemCount 5, and the loop runs for i = 1, 2 and 3, so three items go over with a random
    // 0.05 to 0.1 second wait after each. If itemCount reaches 0 or starts at 0 or below, the loop
    // breaks early.
    itemCount -= m_SetItemCount;
    for (int i = m_SetItemCount; i < m_ItemNeedCount; i++)
    {
      if( itemCount > 0 )
      {
        itemCount--;
        AddItem();
        randomWait = Random.Range(0.05f, 0.1f);
        yield return new WaitForSeconds(randomWait);
      }
      else
      {
        break; 
      }
    }
  }

  /// <summary>
  /// パラメータセット
  /// </summary>
  /// <param name="item">商品</param>
  /// <param name="needCount">注文数</param>
  /// <param name="orderNum"></param>
  public void SetItemParam( ItemList item, int needCount, int orderNum )
  {
    m_Item = item;
    m_OrderNum = orderNum;
    m_ItemNeedCount = needCount;
    m_ItemCount = PlayerController.GetItemCount( item );
    m_SetItemCount = 0;
    m_SetAutoItemFlag = false;
    SetBgItems();
    // The counter starts red when the player holds fewer than the order needs.
    m_Counter.Color = ( m_ItemNeedCount <= m_ItemCount ) ? Color.black : Color.red;
    m_Counter.SetText( m_ItemCount.ToString() );
  }
  
  /// <summary>
  /// 初期化
  /// </summary>
  public void ResetItemParam()
  {
    m_Item = ItemList.NONE;
    m_ItemCount = 0;
    m_SetItemCount = 0;
    m_SetAutoItemFlag = false;
    ResetPosition();
  }

  /// <summary>
  /// 座標&表示・非表示を初期位置に
  /// </summary>
  public void ResetPosition()
  {
    // The slot returns to a fixed local position with z at -2.
    transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
    SetVisiblity(false);
  }
  
  /// <summary>
  /// 手持ち数を減らし、渡した数を増やす
  /// </summary>
  public bool DecrementCount(int count = 1)
  {
    // When fewer than count are held, returns false and leaves every count as it was.
    if ( m_ItemCount < count)
      return false;
    
    m_ItemCount -= count;
    m_SetItemCount += count;
    SetBgItems();

    // Turns black only if items remain or the order is complete, and only if the counter is not
    // already red. A red counter stays red here; for example, need 2 with 1 held ends at held 0
    // and handed 1, which sets red.
    m_Counter.Color = 
        ( (m_ItemCount != 0 || m_SetItemCount == m_ItemNeedCount) && m_Counter.Color != Color.red )
            ? Color.black : Color.red;

    m_Counter.SetText(m_ItemCount.ToString());

    return true;
  }

  /// <summary>
  /// カウンター更新時に商品設定もする
  /// </summary>
  private void SetBgItems()
  {
    int count = 0;
    if (m_ItemCount > 0)
    {
      // Shows one icon per ten held, clamped from 1 to 5, so 5 held shows 1 and 45 shows 4. The
      // box collider is enabled only while items are held.
      count = m_ItemCount / 10;
      if (count <= 0) count = 1;
      else if (count >= 5) count = 5;
      GetComponent<BoxCollider>().enabled = true;
      m_SoldOut.SetActive(false);
      m_HintButton.SetActive(false);
    }
    else if (m_SetItemCount == m_ItemNeedCount)
    {
      // A completed order with nothing left hides both the sold-out board and the hint.
      GetComponent<BoxCollider>().enabled = false;
      m_SoldOut.SetActive(false);
      m_HintButton.SetActive(false);
    }
    else
    {
      // Plays the sold-out board animation and shows the hint. Fish with a known bait show that
      // bait's icon, and everything else shows the question icon.
      GetComponent<BoxCollider>().enabled = false;
      m_SoldOut.SetActive(true);
      m_HintButton.SetActive(true);
      m_SoldOut.GetComponent<Animation>().Play("Island2SoldoutBoardAnimation");

      if (GameController.sInstance.m_ItemList.Param[(int)m_Item].ShopType == ShopType.FISH)
      {
        ItemList bait = GetBait(m_Item);
        if (bait != ItemList.NONE)
        {
          m_HatenaIconSprite.gameObject.SetActive(false);
          m_HintIconSprite.gameObject.SetActive(true);
          m_HintIconSprite.scale = new Vector3(1.0f, 1.0f, 1.0f);
          m_HintIconSprite.GetComponent<ItemIconSprite>().SetSprite(bait);
        }
        else
        {
          m_HatenaIconSprite.gameObject.SetActive(true);
          m_HintIconSprite.gameObject.SetActive(false);
        }
      }
      else
      {
        m_HatenaIconSprite.gameObject.SetActive(true);
        m_HintIconSprite.gameObject.SetActive(false);
      }
    }

    // All icons take the item sprite, but only indices below count stay active.
    for (int i = 0; i < m_BgItem.Length; i++)
    {
      m_BgItem[i].GetComponent<ItemIconSprite>().SetSprite(m_Item);
      m_BgItem[i].gameObject.SetActive(i < count);
    }
  }
  
  /// <summary>
  /// 落下対象のObjが消えるのを防止する為に
  /// レンダラーを非表示にする
  /// バッグ商品が指定の数に達したら呼ぶ
  /// </summary>
  public void BgItemHide()
  {
    // Null entries are skipped, and only renderers are disabled, so the GameObjects stay active.
    for (int i = 0; i < m_BgItem.Length; i++)
    {
      if (m_BgItem[i] == null)
        continue;
      var render = m_BgItem[i].GetComponent<Renderer>();
      if(render != null)
        render.enabled = false;
    }
  }


  public static ItemList GetBait(ItemList targetFish)
  {
    FishListParam.InnerClass fishParam = FishingController.GetFishParam(targetFish);
    if (fishParam == null)
    {
      return ItemList.NONE;
    }
    if (fishParam.Bait.Length == 0)
    {
      return ItemList.NONE;
    }
    // The last bait in the fish's list is used; a missing fish parameter or empty list yields
    // NONE.
    return fishParam.Bait[fishParam.Bait.Length - 1];
  }
}
