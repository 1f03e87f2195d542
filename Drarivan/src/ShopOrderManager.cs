/*
 * Runs the shop's order button and the animated shop-opening sequence. ButtonReleased looks up the
 * pressed button's name in a small table. Only the "CATHOUSE" button acts: it opens an order
 * dialog for the first visiting cat if that cat is waiting at the shop, and otherwise shows a
 * caution above the button. OpenShop records the save and tutorial state, then starts a coroutine
 * that locks touch input, plays the effects, waits 5 s, sets up the shop, and waits 2 s before
 * unlocking touch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopOrderManager : MonoBehaviour {
    public static ShopOrderManager sInstance;

    void Awake() {
        sInstance = this;
    }

    /// <summary>
    /// Maps button names to switch cases; a null name or any name not in the table gives -1, which
    /// matches no case, so the press is ignored.
    /// </summary>
    static Dictionary<string, int> gpd = new Dictionary<string, int>(1) { { "CATHOUSE", 0 } };
    public void ButtonReleased(ButtonManager iButton) {
        List<OrderIsland1CatManager> visitCats = ShopLineManager.sInstance.m_VisitCats;
        var debug_id = iButton.name;
        int id;
        switch (debug_id != null && gpd.TryGetValue(debug_id, out id) ? id : -1) {
        case 0:
            // The count test comes first so that an empty visit list never reads visitCats[0].
            if (0 < visitCats.Count && visitCats[0].m_Character.m_CharaState == OrderIsland1Character.State.WAITSHOP) {
                UIController.OpenShopOrderDialog(visitCats[0]);
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
            } else {
                TouchController.sInstance.CreateFieldCaution(iButton.transform, GameString.GetString("CAUTION4"), Color.black, 
                    -1, iButton.transform.position + new Vector3(0, 6, 0));

            }
            break;
        }
    }

    public void OpenShop() {
        TutorialSaveManager.SetShopOpenData();
        ShopLevelController.Open();
        TutorialController.OnPreOpenPlayerShop();
        
        StartCoroutine(_OpenShop());
    }

    private IEnumerator _OpenShop() {
        // Touch stays disabled for the whole sequence of about 7 s and is turned back on at the
        // end, after the shop is set up.
        TouchController.m_TouchableFlag = false;

        TutorialController.sInstance.SetMoveCamera(transform.position + new Vector3(0.0f, 3.5f, 0.0f), 8.0f);

        UIController.sInstance.ShowClackerParticle();

        // スロットの下にシャッターを動かす
        transform.localPosition += new Vector3(0,0,-300);

        // The effect is parented to this object so it moves with it, and it is destroyed when the
        // sequence finishes.
        GameObject effect = Instantiate(GameController.sInstance.m_OpenEffectsPrefab);
        effect.transform.parent = transform;
        effect.transform.position = transform.position + new Vector3(0,3,3);

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLL);
        // 暗転→店舗の猫表示
        OrderShopPositionManager.sInstance.GladShopCat();
        // The 5 s wait covers the drumroll and the shop-cat display before SetUpShop builds the
        // opened shop.
        yield return new WaitForSeconds(5.0f);

        OrderShopPositionManager.sInstance.SetUpShop();

        TutorialController.OnOpenPlayerShop();

        // スロットを表示に戻す
        transform.localPosition += new Vector3(0,0,300);

        // ゴージャスエフェクト
        UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, transform, new Vector3(0.0f, 0.0f, 5.0f), 1.5f);

        yield return new WaitForSeconds(2.0f);

        UIController.sInstance.HideClackerParticle();

        // Clears the extend-shop purchase flag only when the whole opening sequence has run.
        ShopDialog.m_BuyExtendShop = false;
        TouchController.m_TouchableFlag = true;

        Destroy(effect);
    }
}
