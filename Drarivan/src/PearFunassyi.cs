/*
 * Shows a held item on a chest sprite and, when asked, pops a UI icon out of it and removes
 * itself. SetItem picks sprites by the item's object id. StartToShutterAnimation waits 0.6 seconds
 * and spawns the UI icon under the event currency panel at the matching screen spot. It registers
 * a callback that refreshes the event currency text, then destroys this GameObject one frame
 * later.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// 胸のフナっしー
/// ・持っているフナっし―をSetItem()で設定する
/// ・SetItem()後 StartToShutterAnimation()を呼び出すとポップアップする。
/// </summary>
[AddComponentMenu("Scripts/Shop/PearFunassyi")]
[RequireComponent(typeof(UIFlowerEventAnimation))]
public class PearFunassyi : MonoBehaviour
{
  public static PearFunassyi sInstance;

  [SerializeField]
  private UIFlowerEventAnimation m_UIPearFunassyi;

  [SerializeField]
  private List<exSprite> m_Sprites;
  private bool isTouched = false;
  private int m_Count;
  private ItemList m_Item = ItemList.NONE;

  private void Awake()
  {
    // The most recently awakened instance is the one reachable through sInstance.
    sInstance = this;
  }

  /// <summary>
  /// スプライトの設定
  /// </summary>
  /// <param name="item"></param>
  public void SetItem(ItemList item, int count)
  {
    m_Item = item;
    m_Count = count;
    foreach (var sprite in m_Sprites)
    {
      var itemId = GameController.GetItemParam( item ).ObjectId;
      // Zero-pads the object id to four digits, so 12 becomes "0012" and the sprite name reads
      // "Item0012_single".
      var idString= string.Format("{0:D4}", itemId);

      // 大きい文字と小さい文字の両方に対応
      string[] itemNames = {"Item"+idString, "item" + idString };
      
      // Both spellings are passed in turn to SetSpriteFromName, with the lowercase one last.
      foreach(var itemName in itemNames)
      {
        SpriteUtility.SetSpriteFromName(sprite, itemName + "_single");
      }
    }
  }

  /// <summary>
  /// シャッター演出
  /// </summary>
  public void StartToShutterAnimation(Pair<ItemList, int> pear)
  {
    StartCoroutine(_DelaySetUICrops(pear, () => 
    {
      // 持ち去り
      Destroy(gameObject);
    }));
  }

  private IEnumerator _DelaySetUICrops(Pair<ItemList, int> pear, System.Action onFinish)
  {
    yield return new WaitForSeconds(0.6f);
    var uiIcon = Instantiate(m_UIPearFunassyi);
    uiIcon.transform.parent = UIController.sInstance.m_EventCurrency.transform;
    // Converts this object's world position to screen space with the main camera, then into
    // UI-camera world space, so the icon appears over this object; local z is then fixed at 1.
    var screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
    uiIcon.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
    uiIcon.transform.localPosition = new Vector3(uiIcon.transform.localPosition.x,
                                                 uiIcon.transform.localPosition.y,
                                                 1.0f);
    uiIcon.RegisterCallback(pear.Key, item =>
        {
          EventCurrencyCounterManager.sInstance.SetEventCurrencyText( PlayerController.GetItemCount( ItemList.PEARFUNASSYI ).ToString() );
        }
   );
    
    // Waits one frame after setting up the icon before onFinish destroys this object.
    yield return null;

    onFinish();
  }
}
