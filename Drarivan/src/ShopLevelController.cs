/*
 * Keeps the shop's open flag and level in a scene singleton assigned in Awake. Every static method
 * reads sInstance, so none can run before Awake. A closed shop reports level -1.
 */
using UnityEngine;

public class ShopLevelController : MonoBehaviour {

    static private ShopLevelController sInstance;

    private int m_MaxShopLevel;
    private bool m_IsOpened;

	void Awake () {
        sInstance = this;
	}

    /// 現在のレベルの取得
   static public int GetShopLevel()
    {
        if (!sInstance.m_IsOpened)
        {
            return -1;
        }

        return sInstance.m_MaxShopLevel;
    }

   static public bool IsOpened()
   {
       return sInstance.m_IsOpened;
   }

    ///initialize
    static public void Initialize(int maxLevel, bool opened)
    {
        // The steps depend on their order. For example, with maxLevel -1, opened false, a stored
        // level of -1 and player level 3 or more, the shop opens and its level becomes 0.
        sInstance.m_IsOpened = opened;

        // 最大レベルが-1だと初期状態とみなして、更新しない
        if (maxLevel != -1)
        {
            sInstance.m_MaxShopLevel = maxLevel;
        }

        // 開放されていない場合3レベル以上なら開放する
        if (!sInstance.m_IsOpened && 3 <= PlayerController.GetLevel())
        {
            sInstance.m_IsOpened = true;
        }

        // 開放されている場合レベルが-1だと強制的に0にする
        if (sInstance.m_IsOpened && sInstance.m_MaxShopLevel == -1)
        {
            // レベル開放直後は-1なので0にする
            sInstance.m_MaxShopLevel = 0;
        }
    }
    static public void Initialize()
    {
        // Resets the shop to level 0 and closed, unless a player level of 3 or more opens it.
        Initialize(0, false);

        if (PlayerController.sInstance.IsFirstMap())
        {
            OrderShopPositionManager.sInstance.SetUpShop();
        }

    }

    /// ショップの開放
    static public void Open()
    {
        sInstance.m_IsOpened = true;
    }

    /// ショップのレベル上昇
    static public void AddShopLevel()
    {
        sInstance.m_MaxShopLevel += 1;

        TutorialController.OnLevelUp();

        // If the shop is still closed, GetShopLevel passes -1 here.
        AchievementController.sInstance.Overwrite("EXTEND_SHOP_HOUSE", GetShopLevel());
    }
	
}
