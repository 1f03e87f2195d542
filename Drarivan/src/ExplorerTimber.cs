/*
 * Holds a set of sprites that show an item's single icon, and plays a short delayed animation
 * before destroying itself. SetItem looks up the item's object id and assigns the matching sprite
 * name to every sprite. StartToShutterAnimation waits 0.6 seconds, hands the seed item to the
 * animation manager aimed at the shutter icon, then destroys the game object one frame later.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ExplorerTimber : MonoBehaviour
{
    public static ExplorerTimber sInstance;

    public FlowerSeedAnimationManager m_AnimeManager;

    [SerializeField]
    private List<exSprite> m_Sprites;

    private bool isTouched;

    private ItemList m_Item = ItemList.NONE;
    private int m_Count;

     /**
      * @brief 初期化処理
      */
    void Awake ()
    {
        sInstance = this;
    }

    public void SetItem(ItemList item, int count)
    {
        m_Item = item;
        m_Count = count;

        foreach (exSprite sprite in m_Sprites)
        {
            int flowerId = GameController.GetItemParam(item).ObjectId;
            // The id is zero-padded to four digits, so id 25 gives Item0025_single and
            // item0025_single as the names passed.
            string flowerName = string.Format("{0:D4}", flowerId);
            string[] patterns = new string[] { "Item" + flowerName, "item" + flowerName };
            foreach (string pattern in patterns)
            {
                SpriteUtility.SetSpriteFromName(sprite, pattern + "_single");
            }
        }
    }

    /**
     * @brief 開くアニメーション
     */
    public void StartToShutterAnimation(Pair<ItemList, int> seed)
    {
        this.StartCoroutine(this._DelaySetUICrops(seed, () =>
        {
            Destroy(this.gameObject);
        }));
    }

    /**
     * @brief 開くアニメーション
     */
    private IEnumerator _DelaySetUICrops(Pair<ItemList, int> seed, System.Action onFinish)
    {
        yield return new WaitForSeconds(0.6f);

        m_AnimeManager.SetUICrops(seed.Key, UIController.sInstance.m_ShutterIcon, Vector2.zero);

        yield return null;
        onFinish();
    }
}
