/*
 * Shows a button for an exchange described by an ExchangeUIButtonModel, which must be supplied
 * through SetUIButtonModel. Once a second, Update calls UpdateDisplayState, which shows or hides
 * the button, icon and collider and starts an icon reload when the model's file name changes. Each
 * frame, Update reveals the icon only after its dynamic texture has finished loading and blitting.
 * A tap sends a ShowExchange request and opens either the exchange screen or a network error
 * dialog.
 */
using DynamicAtlas;
using UnityEngine;
using Drarivan.Models;
using Drarivan.Models.Apis;

public class ExchangeButtonManager : MonoBehaviour
{
    public static ExchangeButtonManager sInstance;

    [SerializeField]
    private exSprite m_ButtonSprite;
    
    [SerializeField]
    private exSprite m_IconSprite;
    
    [SerializeField]
    private Renderer m_IconSpriteRenderer;
    
    [SerializeField]
    private BoxCollider m_BoxCollider;

    private ExchangeUIButtonModel m_Model;

    private float m_UpdateOnSecTimer;

    /// <summary>
    /// Does nothing until a model is set; otherwise it requests the exchange by the model's id and
    /// opens the screen that matches the response.
    /// </summary>
    public void OnTap(ButtonManager button)
    {
        if (m_Model == null)
        {
            return;
        }

        var request = new ShowExchange(m_Model.exchangeId);
        request.SetWaitSignal(false);

        request.Request((error, _data) =>
        {
            if (error.hasError)
            {
                UIController.OpenNetworkErrorDialog(null, null);
            }
            else
            {
                UIController.OpenExchange(_data, (_state) => {}, true, 0);
            }
        });
     
    }

    /**
     * @brief 初期化時処理
     */
    void Awake()
    {
        sInstance = this;
    }

    // Use this for initialization
    void Start()
    {
        this.UpdateDisplayState();
    }
	
    // Update is called once per frame
    void Update()
    {
        // Adds up frame time and refreshes the display state once the total passes one second,
        // then restarts from zero; at 60 frames per second that is roughly every 60th frame.
        m_UpdateOnSecTimer = m_UpdateOnSecTimer + Time.deltaTime;
        if (m_UpdateOnSecTimer > 1.0f)
        {
            m_UpdateOnSecTimer = 0.0f;
            this.UpdateDisplayState();
        }       

        // While the icon is loaded, its scale is re-applied from the model every frame, and the
        // renderer stays off until the blit is reported complete.
        if (m_IconSprite.IsLoadComplete() && m_Model != null)
        {
            m_IconSprite.scale = new Vector2(m_Model.scale.x, m_Model.scale.y);
            if (DynamicSpriteManager.NotifyBlitComplete(m_IconSprite))
            {
                //テクスチャが書き込み完了した場合
                m_IconSpriteRenderer.enabled = true;
            }
        }
        else if (!m_IconSprite.IsLoadComplete())
        {
            m_IconSpriteRenderer.enabled = false;
        }
    }

    private void UpdateDisplayState()
    {
        if (this.IsDisplayEnable() && m_Model != null)
        {
            m_ButtonSprite.enabled = true;
            m_IconSprite.enabled = true;
            m_BoxCollider.enabled = true;
            m_ButtonSprite.color = m_Model.bgColor;
            //ファイル名に差異があった場合差し替え
            if (m_IconSprite.textureName != m_Model.fileName)
            {
                m_IconSprite.CancelLoad();

                SpriteUtility.SetSpriteFromName(m_IconSprite, m_Model.fileName);
                m_IconSprite.LoadDynamicSprite();
                m_IconSprite.scale = m_Model.scale;
                m_IconSpriteRenderer.enabled = false;
            }
        }
        else
        {
            m_ButtonSprite.enabled = false;
            m_IconSprite.enabled = false;
            m_BoxCollider.enabled = false;
        }
    }

    public void SetUIButtonModel(UIButtonModel model)
    {
        // The cast throws for a model of any other type; null passes through, and the button is
        // then hidden at the next refresh.
        m_Model = (ExchangeUIButtonModel)model;
    }

    public ExchangeUIButtonModel GetExchangeUIButtonModel()
    {
        return m_Model;
    }

    private bool IsDisplayEnable()
    {
        // Hidden while FriendIslandController.In() is true or the player level is below 10; level
        // 10 itself shows the button.
        if (FriendIslandController.In())
        {
            return false;
        }

        if (PlayerController.sInstance.m_Level < 10)
        {
            return false;
        }

        return true;
    }
}
