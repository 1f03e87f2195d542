/*
 * Runs one shop order slot: it tracks how many of an item the player still holds, how many have
 * gone into the order and how many the order needs, and keeps the counter text, its colour, the
 * sold-out board and the background icons in step. Items go over one at a time through
 * AddItemSingle, or in a timed burst when the bag collider enters this trigger. Both paths use
 * AddItem, which asks ShopLineManager to accept the item before DecrementCount moves one unit from
 * held to handed. SetItemParam loads an order and resets the counts, and ResetItemParam clears the
 * slot and hides it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Shop/OrderUserItem")]
public class OrderUserItem : MonoBehaviour
{
  public ItemList m_Item = ItemList.NONE;
  /// <summary>
  /// Order index passed to ShopLineManager.AddItem to choose which order receives the item.
  /// </summary>
  private int m_OrderNum;
  /// <summary>
  /// Items the player still holds and has not handed over; this is the number shown on the counter.
  /// </summary>
  private int m_ItemCount;
  /// <summary>
  /// Items already handed to this order.
  /// </summary>
  private int m_SetItemCount;
  private int m_ItemNeedCount;
  public TextMeshHelper m_Counter;
  public ShopOrderDialog m_ShopOrderDialog;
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
    // Starts the automatic hand-over once. The flag stays set after the coroutine ends and is
    // cleared only by SetItemParam, ResetItemParam or AddShortageItem, so AddItemSingle does
    // nothing until one of those runs.
    if( hitObj.transform == m_BagCollider && !m_SetAutoItemFlag )
    {
      StartCoroutine(AddItemAuto(PlayerController.GetItemCount(m_Item)));
      m_SetAutoItemFlag = true;
    }
  }

  public void ButtonReleased( ButtonManager iButton )
  {
    switch( iButton.name )
    {
      case "HintButton":
      case "HatenaButton":
      {
        // No caution dialog opens while the order dialog's clear delay flag is set.
        if( !m_ShopOrderDialog.m_ClearDelayFlag )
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

  public void SetVisiblity(bool flag)
  {
    // Only alpha changes, so when flag is false the sprite stays in place but is fully
    // transparent.
    m_ThisSprite.color = new Color(1.0f, 1.0f, 1.0f, (flag)?1.0f:0.0f);
  }

  private void AddItem()
  {
    // Does nothing once the order is full or nothing is held.
    if( m_SetItemCount < m_ItemNeedCount && m_ItemCount > 0 )
    {

      // The counts change only if ShopLineManager accepts the item. The flying-item animation is
      // parented to the bag collider and starts at this slot's parent position.
      if (ShopLineManager.sInstance.AddItem(m_OrderNum, m_Item, 1)) {
        var addAnim = OrderItemAddAnimation.Instantiate(
            m_AddItemPrefab.GetComponent<OrderItemAddAnimation>(),
            m_Item);
        addAnim.transform.parent = m_BagCollider;
        addAnim.transform.position = transform.parent.position;
        DecrementCount();
      }
    }
  }

  public void AddShortageItem()
  {
    // Adds exactly the missing amount to the player's stock: with need 5 and 2 handed, it adds 3.
    // The held count is then recomputed as stock minus what was already handed, and the black
    // colour and cleared flag let the bag trigger start a new run.
    PlayerController.AddItemCount( m_Item, m_ItemNeedCount - m_SetItemCount );
    m_ItemCount = PlayerController.GetItemCount( m_Item ) - m_SetItemCount;
    SetBgItems();
    m_Counter.Color = Color.black;
    m_Counter.SetText( m_ItemCount.ToString() );
    m_SetAutoItemFlag = false;
  }

  public void AddItemSingle()
  {
    if( !m_SetAutoItemFlag )
    {
      AddItem();
    }
  }
  
  private IEnumerator AddItemAuto(int itemCount)
  {
    float randomWait = 0.1f;
    // Turns stock into the count still available. With stock 7, 2 handed and need 5, itemCount is
    // 5 and the loop runs for i = 2, 3 and 4, sending three items with a random 0.05 to 0.1 second
    // pause after each. With stock 3 instead, itemCount is 1, so one item goes over and the loop
    // breaks.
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
  
  public void SetItemParam( ItemList item, int needCount, int orderNum )
  {
    m_Item = item;
    m_OrderNum = orderNum;
    m_ItemNeedCount = needCount;
    m_ItemCount = PlayerController.GetItemCount( item );
    m_SetItemCount = 0;
    m_SetAutoItemFlag = false;
    SetBgItems();
    // Red warns that the player holds fewer than the order needs.
    m_Counter.Color = (m_ItemNeedCount <= m_ItemCount) ? Color.black : Color.red;
    m_Counter.SetText( m_ItemCount.ToString() );
  }

  public void ResetItemParam()
  {
    m_Item = ItemList.NONE;
    m_ItemCount = 0;
    m_SetItemCount = 0;
    m_SetAutoItemFlag = false;
    ResetPosition();
  }

  public void ResetPosition()
  {
    transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
    SetVisiblity(false);
  }

  /// <summary>問題出ないか一応色のチェックで赤色を入れている。今のところ問題なさそう</summary>
  public bool DecrementCount(int count = 1)
  {
    // Refuses without touching any state when fewer than count are held.
    if (m_ItemCount < count)
      return false;

    m_ItemCount -= count;
    m_SetItemCount += count;
    SetBgItems();

    // Black needs both of these: items are still held or the order is complete, and the counter is
    // not already red. Once red, it stays red until SetItemParam or AddShortageItem sets the
    // colour. For example, with need 3 and 2 held, after two calls held is 0 and handed is 2, so
    // the counter turns red.
    m_Counter.Color = 
        ((m_ItemCount != 0 || m_SetItemCount == m_ItemNeedCount) && m_Counter.Color != Color.red)
            ? Color.black : Color.red;

    m_Counter.SetText(m_ItemCount.ToString());
    return true;
  }

  private void SetBgItems()
  {
    int count = 0;
    if( m_ItemCount > 0 )
    {
      // One background icon per ten held, clamped to 1 to 5: 3 held shows 1, 27 shows 2 and 60
      // shows 5. The collider is enabled only in this branch, while items are held.
      count = m_ItemCount / 10;
      if( count <= 0 )count = 1;
      else if( count >= 5 ) count = 5;
      GetComponent<BoxCollider>().enabled = true;
      m_SoldOut.SetActive(false);
      m_HintButton.SetActive( false );
    }
    else if( m_SetItemCount == m_ItemNeedCount )
    {
      // The order is complete with nothing left, so neither the sold-out board nor the hint shows.
      GetComponent<BoxCollider>().enabled = false;
      m_SoldOut.SetActive(false);
      m_HintButton.SetActive( false );
    }
    else
    {
      // The order is short and nothing is held. For fish items the hint shows the bait icon when a
      // bait exists, and any other case shows the question icon.
      GetComponent<BoxCollider>().enabled = false;
      m_SoldOut.SetActive(true);
      m_HintButton.SetActive( true );
      m_SoldOut.GetComponent<Animation>().Play("SoldoutBoardAnimation");

      if( GameController.sInstance.m_ItemList.Param[(int)m_Item].ShopType == ShopType.FISH )
      {
        ItemList bait = GetBait( m_Item );
        if( bait != ItemList.NONE )
        {
          m_HatenaIconSprite.gameObject.SetActive( false );
          m_HintIconSprite.gameObject.SetActive( true );
          m_HintIconSprite.scale = new Vector3( 1.0f, 1.0f, 1.0f );
          m_HintIconSprite.GetComponent<ItemIconSprite>().SetSprite( bait );
        }
        else
        {
          m_HatenaIconSprite.gameObject.SetActive( true );
          m_HintIconSprite.gameObject.SetActive( false );
        }
      }
      else
      {
        m_HatenaIconSprite.gameObject.SetActive( true );
        m_HintIconSprite.gameObject.SetActive( false );
      }
    }
  
    // Every background icon gets the item sprite, but only the first count stay active, so all are
    // hidden when count is 0.
    for( int i=0; i<m_BgItem.Length; i++ )
    {
      m_BgItem[i].GetComponent<ItemIconSprite>().SetSprite( m_Item );
      m_BgItem[i].gameObject.SetActive( i<count );
    }
  }

  public static ItemList GetBait( ItemList targetFish )
  {
    FishListParam.InnerClass fishParam = FishingController.GetFishParam( targetFish );
    if( fishParam == null )
    {
      return ItemList.NONE;
    }
    if( fishParam.Bait.Length == 0 )
    {
      return ItemList.NONE;
    }
    // Returns the last entry of the fish's bait list, or NONE when the fish has no parameters or
    // an empty bait list.
    return fishParam.Bait[fishParam.Bait.Length-1];
  }
}
