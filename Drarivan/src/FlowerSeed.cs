///------------------------------------------------------------------------------
/// FlowerSeed <FlowerSeed.cs>
///------------------------------------------------------------------------------
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlowerSeed : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened seed object replaces any earlier one.
    /// </summary>
    public static FlowerSeed sInstance;

    public FlowerSeedAnimationManager m_AnimeManager;

    [SerializeField]
    private List<exSprite> m_Sprites;


    private bool isTouched;
    private int m_Count;
    private ItemList m_Item = ItemList.NONE;


    void Awake()
    {
        sInstance = this;
    }

    public void SetItem(ItemList item,int count)
    {
        m_Item = item;
        m_Count = count;
        foreach (exSprite sprite in m_Sprites)
        {
            // ObjectId is zero-padded to four digits, for example 7 becomes 0007. Each sprite is
            // given both the "Item" and "item" names with the "_single" suffix, in that order.
            int objectId = GameController.GetItemParam(item).ObjectId;
            string id = string.Format("{0:D4}", objectId); //idを4桁に0うめ
            string[] materialCode = new string[2] { "Item" + id, "item" + id };
            foreach (var spriteName in materialCode)
            {
                SpriteUtility.SetSpriteFromName(sprite, spriteName + "_single", ItemMaterialType.Default);
            }
        }
    }

    public void StartToShutterAnimation(Pair<ItemList, int> seed)
    {
        StartCoroutine(_DelaySetUICrops(seed, () =>
        {
            Object.Destroy(this.gameObject);
        }));
    }

    private IEnumerator _DelaySetUICrops(Pair<ItemList, int> seed, System.Action onFinish)
    {
        yield return new WaitForSeconds(0.6f);
        // Adds m_Count from SetItem, not seed.Value. After 0.6 seconds the crop icon animation
        // starts, and one frame later onFinish destroys this object.
        PlayerController.AddItemCount(seed.Key, m_Count);
        m_AnimeManager.SetUICrops(seed.Key, UIController.sInstance.m_ShutterIcon, Vector2.zero);
        yield return null;
        onFinish();
    }

}
