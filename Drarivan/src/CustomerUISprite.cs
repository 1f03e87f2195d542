/*
 * Dresses a customer cat for on-screen display from a single customer ID. The ID must be stored
 * through SetCustomerSprite before Unity calls Start. Start reads the ID once and runs three
 * passes in order. First, body colour parts are tinted from Customer.GetPartsColor. Next,
 * accessory sprites are picked from an atlas using the customer's setting from CustomerManager.
 * Last, the cat object is shown with an eye sprite chosen by that setting's Male flag. The
 * accessory and eye passes each fetch the same setting object from CustomerManager.sInstance.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// カスタマーの画面表示用Sprite
/// </summary>
public class CustomerUISprite : MonoBehaviour
{
    // ネコ
    [SerializeField] GameObject m_cat = null;
    // カスタマーの色を変えるSprite(体)
    [SerializeField] List<exSprite> m_bodySprite = null;
    // 身につけるアイテム(衣装・帽子など)
    [SerializeField] List<exSprite> m_accessorySprite = null;
    // アイテム用アトラス
    [SerializeField] exAtlas m_accessoryAtlas = null;
    // 目はネコに依存
    [SerializeField] exSprite m_eyeSprite = null;

    // カスタマーのID
    Customer.CUSTOMER_ID m_customerID;
    // Start()での処理を見送った
    bool m_isDelaySet = false;

    /// <summary>
    /// 外部用カスタマーID設定
    /// </summary>
    /// <param name="_customerID">入力したID</param>
    public void SetCustomerSprite( Customer.CUSTOMER_ID _customerID)
    {
        // IDを設定
        m_customerID = _customerID;
    }

    void Awake()
    {
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start()
    {
        // Runs once per component. A SetCustomerSprite call made after this point stores the ID
        // but does not redraw, since these three private setters are called only here.
        SetCustomerColor( m_customerID, m_bodySprite );
        SetAccessory( m_customerID, m_accessorySprite, m_accessoryAtlas );
        SetCatLooks( m_customerID, m_eyeSprite, m_cat );
    }

    
    void OnDestroy()
    {
    }

    /// <summary>
    /// カスタマーカラー設定
    /// </summary>
    /// <param name="_customerID">カスタマーのID</param>
    /// <param name="_spriteList">色変更用Spriteリスト</param>
    private void SetCustomerColor( Customer.CUSTOMER_ID _customerID, List<exSprite> _spriteList )
    {
        // C# makes the callee assign an out argument, so this starting white is never the colour
        // that gets applied.
        Color col = Color.white;

        foreach (var _sprite in _spriteList)
        {
            // Each sprite starts hidden. It is shown again only when its name matches one of the
            // seven names below and GetPartsColor returns true, so an unmatched name or a part
            // with no colour stays hidden.
            _sprite.gameObject.SetActive(false);
            // Matching is by exact, case-sensitive GameObject name, and each name maps to one
            // colour part; e.g. a sprite named "BUCHICHEEK" takes the CHEEKS_RIGHT colour.
            if (_sprite.name.Equals("Cat"))
            {
                if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.BASE, out col))
                {
                    _sprite.color = col;
                    _sprite.gameObject.SetActive(true);
                }
                // Once a name has matched, continue skips the remaining name checks, whether or
                // not a colour was found.
                continue;
            }
            if (_sprite.name.Equals("BODY"))
            {
                if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.BODY_2_BASE, out col))
                {
                    _sprite.color = col;
                    _sprite.gameObject.SetActive(true);
                }
                continue;
            }
            if (_sprite.name.Equals("BUCHICHEEK"))
            {
                if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.CHEEKS_RIGHT, out col))
                {
                    _sprite.color = col;
                    _sprite.gameObject.SetActive(true);
                }
                continue;
            }
            if (_sprite.name.Equals("BUCHILARGE"))
            {
                if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.SABI_LEFT, out col))
                {
                    _sprite.color = col;
                    _sprite.gameObject.SetActive(true);
                }
                continue;
            }
            if (_sprite.name.Equals("BUCHISMALL"))
            {
                if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.EAR_RIGHT, out col))
                {
                    _sprite.color = col;
                    _sprite.gameObject.SetActive(true);
                }
                continue;
            }
            if (_sprite.name.Equals("HACHI"))
            {
                if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.HACHI, out col))
                {
                    _sprite.color = col;
                    _sprite.gameObject.SetActive(true);
                }
                continue;
            }
            if (_sprite.name.Equals("TORA"))
            {
                if (Customer.GetPartsColor(_customerID, Customer.COLOR_PARTS.TORA_HEAD, out col))
                {
                    _sprite.color = col;
                    _sprite.gameObject.SetActive(true);
                }
                continue;
            }
        }
    }

    /// <summary>
    /// カスタマー顔部分表示
    /// </summary>
    /// <param name="_customerID">カスタマーのID</param>
    /// <param name="_spriteList">色変更用かつ処理用Sprite</param>
    private void SetAccessory( Customer.CUSTOMER_ID _customerID, List<exSprite> _spriteList, exAtlas _equipAtlas)
    {
        // With no setting, every accessory sprite keeps its current active state, because the hide
        // loop below has not run yet.
        CustomerCatSetting.InnerClass _catSetting = CustomerManager.sInstance.GetCustomerSetting( _customerID );
        if (_catSetting == null)
        {
            return;
        }

        // All accessory sprites are hidden first, so a slot whose texture name is empty stays
        // hidden after the loop.
        if (_spriteList != null)
        {
            foreach (var _sprite in _spriteList)
            {
                _sprite.gameObject.SetActive(false);
            }
        }

        // Slot i of ShopEquipTextureName drives both _spriteList[i] and
        // ShopEquipTexturePosition[i], so the three sequences must line up by index.
        for (int i = 0; i < _catSetting.ShopEquipTextureName.Length; ++i)
        {
            if (string.IsNullOrEmpty( _catSetting.ShopEquipTextureName[i] ) )
            {
                continue;
            }

            // A sprite without a Renderer is skipped and stays hidden.
            Renderer renderer = _spriteList[i].GetComponent<Renderer>();
            if (renderer == null)
            {
                continue;
            }

            // With no atlas, the sprite keeps whatever image it already has but is still moved and
            // shown. With an atlas, a name that is not found (index -1) keeps the slot hidden.
            if( _equipAtlas != null)
            {
                int _index = _equipAtlas.GetIndexByName(_catSetting.ShopEquipTextureName[i]);
                if (_index != -1)
                {
                    _spriteList[i].SetSprite(_equipAtlas, _index);
                }
                else
                {
                    _spriteList[i].gameObject.SetActive(false);
                    continue;
                }
            }
            // The position is local to the sprite's parent transform.
            _spriteList[i].transform.localPosition = _catSetting.ShopEquipTexturePosition[i];
            _spriteList[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// ネコ表示
    /// </summary>
    /// <param name="_customerID">カスタマーのID</param>
    /// <param name="_eye">目のSprite</param>
    /// <param name="cat">ネコのオブジェクト</param>
    private void SetCatLooks(Customer.CUSTOMER_ID _customerID, exSprite _eye, GameObject cat)
    {
        // The cat object is shown even when no setting is found; only the eye sprite depends on
        // the setting.
        cat.gameObject.SetActive(true);
        CustomerCatSetting.InnerClass _catSetting = CustomerManager.sInstance.GetCustomerSetting(_customerID);
        if (_catSetting != null)
        {
            int _index = -1;
            // Male picks the "order_catFaceNormal" frame, otherwise "order_catFaceNormalCatE";
            // both are looked up in the eye sprite's own atlas.
            if (_catSetting.Male)
            {
                _index = _eye.atlas.GetIndexByName( "order_catFaceNormal" );
            }
            else
            {
                _index = _eye.atlas.GetIndexByName( "order_catFaceNormalCatE" );
            }
            _eye.SetSprite( _eye.atlas, _index );
        }
    }
}
