/*
 * Shows one tutorial speech bubble. A caller supplies the text through SetParam, and once the
 * given delay has passed, Update shows the background and hands the text to TextMeshHelper. When
 * that helper reports it has finished, the next button appears. Start retains the atlas materials
 * and blocks field touches; EndSpeech releases the same materials, restores touch when no dialog
 * is in front and calls the callback with this GameObject. The ColliderBox button or Escape first
 * completes the text, and a second press ends the speech; the static m_SpeechingFlag is true
 * between Start and EndSpeech.
 */
using UnityEngine;

public class SpeechManager : MonoBehaviour
{
    public TextMeshHelper m_SpeechTextMesh;
    public GameObject m_SpeechBg;
    public GameObject m_NextButton;

    /// <summary>
    /// Shared by every instance and read as a static. It is set in Start, cleared in EndSpeech, and
    /// cleared again by ResetStaticValues.
    /// </summary>
    public static bool m_SpeechingFlag = false;

    private Camera m_UICamera;

    /// <summary>
    /// Stored only on the frame the mouse button goes down. A held button then counts as Stationary
    /// while the pointer stays there and as Moved once it differs, until the next press.
    /// </summary>
    private Vector3 m_PrevInputPosition;

    private TutorialController.SpeechCallBack m_Callback;
    private string m_SpeechText;

    private float m_Timer;
    /// <summary>
    /// False while the delay timer is still running. It turns true when the text is shown, after
    /// which Update switches to finish and touch checks, and it is not cleared again in this class.
    /// </summary>
    private bool m_DelayFlag = false;
    private float m_DelayTime;

    private bool m_TextAnimationFlag = false;

    public Material m_ShopOrderAtlasMat;
    [SerializeField] private Material m_ShopCustomerPartsAtlasMat;
    [SerializeField] private Material m_ShopCustomerEquipItemAtlasMat;
    [SerializeField] private Material[] m_CatMats;

    /// <summary>
    /// Invoked at the end of Start, so SetLoadCompleteAction has to be called before the
    /// component's first frame for the action to run.
    /// </summary>
    private System.Action m_onLoadComplete;

    public void SetLoadCompleteAction(System.Action _act)
    {
        m_onLoadComplete = _act;
    }

    public static void ResetStaticValues()
    {
        m_SpeechingFlag = false;
    }

    public void SetSpeechText(string speech)
    {
        m_SpeechText = speech;
    }

    public void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "ColliderBox":
                OnEscape();
                break;
            default:
                break;
        }
    }

    void Start()
    {
        // The retain calls here must mirror the release calls in EndSpeech, including the
        // two-material form when the parts atlas is set, or the retain counts will drift.
        if (m_ShopCustomerPartsAtlasMat == null)
        {
            TextureManager.Retains(m_ShopOrderAtlasMat);
        }
        else
        {
            TextureManager.Retains(m_ShopOrderAtlasMat, m_ShopCustomerPartsAtlasMat);
        }
        if (m_ShopCustomerEquipItemAtlasMat != null)
        {
            TextureManager.Retains(m_ShopCustomerEquipItemAtlasMat);
        }

        // Field touches stay blocked and the quit flag stays false for the whole speech; EndSpeech
        // restores both.
        TouchController.m_TouchableFlag = false;
        m_SpeechingFlag = true;
        GameController.m_Quit = false;

        if (m_onLoadComplete != null)
        {
            m_onLoadComplete();
        }
    }

    void Update()
    {
        // While the delay is pending, frame time accumulates. Because the comparison is strict, a
        // delay of 0 shows the text on the first frame with a positive deltaTime.
        if (!m_DelayFlag)
        {
            m_Timer += Time.deltaTime;
            if (m_Timer > m_DelayTime)
            {
                m_SpeechBg.SetActive(true);
                m_SpeechTextMesh.SetText(m_SpeechText);

                m_SpeechTextMesh.m_SpeechFlag = true;

                m_DelayFlag = true;
            }
        }
        else
        {
            // TextMeshHelper.m_IsFinished is static, so the next button appears whenever any text
            // mesh reports that it has finished.
            if (TextMeshHelper.m_IsFinished)
            {
                if (!m_NextButton.activeSelf)
                {
                    m_NextButton.SetActive(true);
                }
            }

            // Touches are processed only after the text has been shown, so taps during the delay
            // do nothing.
            CheckTouch();
        }
        
        // Escape is checked in both phases, so during the delay it already reaches OnEscape.
        if (Input.GetKeyDown( KeyCode.Escape ) )
        {
            OnEscape();
        }
    }
    
    public void SetParam(TutorialController.SpeechCallBack callback, string TextId, Camera UICamera, float delay = 0, string key0 = "", string key1 = "", string key2 = "")
    {
        string text = string.Empty;

        // Each key is itself looked up through GameString before formatting. With no key the
        // template is used as is; with key0, key1 and key2 it fills {0}, {1} and {2}; with key0
        // and key1 only it fills {0} and {1}.
        if (string.IsNullOrEmpty(key0))
        {
            text = GameString.GetString(TextId);
        }
        else if ( !string.IsNullOrEmpty(key1) && !string.IsNullOrEmpty(key2) )
        {
            text = string.Format(GameString.GetString(TextId), GameString.GetString(key0), GameString.GetString(key1), GameString.GetString(key2));
        }
        else if(!string.IsNullOrEmpty(key1))
        {
            text = string.Format(GameString.GetString(TextId), GameString.GetString(key0), GameString.GetString(key1));
        }

        SetParam(text, callback, UICamera, delay);
    }

    public void SetParam(string _text, TutorialController.SpeechCallBack callback, Camera UICamera, float delay = 0)
    {
        m_Callback = callback;
        m_SpeechText = _text;

        // A null text logs and returns after the callback has already been stored. The layout,
        // camera, delay and button states are then left as they were.
        if (m_SpeechText == null)
        {
            Debug.LogError("Text is Empty!");
            return;
        }

        Vector3 textPos = m_SpeechTextMesh.transform.localPosition;

        // The y position is 20 plus 30 per newline for 0 to 4 newlines. For example, "A\nB\nC" has
        // 2 newlines, giving y = 80. With five or more newlines the current y is kept, and x and z
        // are never changed.
        switch (CountChar(m_SpeechText, "\n"))
        {
            case 0:
                textPos = new Vector3(textPos.x, 20, textPos.z);
                break;
            case 1:
                textPos = new Vector3(textPos.x, 50, textPos.z);
                break;
            case 2:
                textPos = new Vector3(textPos.x, 80, textPos.z);
                break;
            case 3:
                textPos = new Vector3(textPos.x, 110, textPos.z);
                break;
            case 4:
                textPos = new Vector3(textPos.x, 140, textPos.z);
                break;
        }

        m_SpeechTextMesh.transform.localPosition = textPos;
        m_UICamera = UICamera;
        m_DelayTime = delay;
        // Both the background and the next button are hidden until Update reveals the text and
        // TextMeshHelper finishes.
        m_SpeechBg.SetActive(false);
        m_NextButton.SetActive(false);
    }

    private int CountChar(string s, string target)
    {
        // Removing every occurrence shortens the string by the count times the target length,
        // which equals the count for the one-character "\n". For example, "ab\ncd\n" has length 6
        // and 4 after removal, giving 2.
        return s.Length - (s.Replace(target, string.Empty)).Length;
    }

    private void EndSpeech()
    {
        // If a dialog panel is in front, touch stays disabled so input remains blocked for that
        // panel.
        if (Singleton<DialogManager>.I.ForefrontPanel == null)
        {
            TouchController.m_TouchableFlag = true;
        }
        if (m_ShopCustomerPartsAtlasMat == null)
        {
            TextureManager.Releases(m_ShopOrderAtlasMat);
        }
        else
        {
            TextureManager.Releases(m_ShopOrderAtlasMat, m_ShopCustomerPartsAtlasMat);
        }
        if (m_ShopCustomerEquipItemAtlasMat != null)
        {
            TextureManager.Releases(m_ShopCustomerEquipItemAtlasMat);
        }
        // The callback runs before m_SpeechingFlag is cleared, so code in it still sees the speech
        // as active.
        if (m_Callback != null)
        {
            m_Callback(gameObject);
        }
        m_SpeechingFlag = false;
        GameController.m_Quit = true;
    }

    public void CheckTouch()
    {
        // Without a camera, which only SetParam provides, no touch handling happens.
        if (m_UICamera == null) return;


        Ray ray = m_UICamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // The touch phase is evaluated only when the ray hits a collider. A release over empty
        // space therefore never produces an Ended callback.
        if (Physics.Raycast(ray, out hit))
        {
            TouchPhase _action = TouchPhase.Canceled;
            Vector3 touchPos = Vector3.zero;

            // The first touch takes priority over the mouse, and its phase is used directly.
            if (Input.touchCount > 0)
            {
                var touch = Input.GetTouch(0);
                _action = touch.phase;
                touchPos = Input.GetTouch(0).position;
            }
            else if (Input.GetMouseButtonDown(0))
            {
                _action = TouchPhase.Began;
                m_PrevInputPosition = Input.mousePosition;
            }
            else if (m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0))
            {
                _action = TouchPhase.Stationary;
                touchPos = Input.mousePosition;
            }
            else if (m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0))
            {
                _action = TouchPhase.Moved;
                touchPos = Input.mousePosition;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                _action = TouchPhase.Ended;
            }
            // Stationary and the default Canceled value invoke nothing.
            switch (_action)
            {
                case TouchPhase.Began:
                    ButtonCheck(hit, "Began");
                    break;
                case TouchPhase.Stationary:
                    break;
                case TouchPhase.Moved:
                    ButtonCheck(hit, "Moved");
                    break;
                case TouchPhase.Ended:
                    ButtonCheck(hit, "Ended");
                    break;
                default:
                    break;
            }
        }
    }

    public void ButtonCheck(RaycastHit hitObj, string touchType)
    {
        // Only a hit object that carries a ButtonManager reacts. Each phase calls its callback
        // only when the matching delegate field is set; Began checks MethodToInvoke.
        ButtonManager _button = hitObj.transform.GetComponent<ButtonManager>();
        if (_button != null)
        {
            switch (touchType)
            {
                case "Began":
                    if (_button.MethodToInvoke != null)
                    {
                        _button.OnTouchBeganCallBack();
                    }
                    break;
                case "Moved":
                    if (_button.MethodToMoved != null)
                    {
                        _button.OnTouchMoveCallBack();
                    }
                    break;
                case "Ended":
                    if (_button.MethodToEnded != null)
                    {
                        _button.OnTouchEndCallBack();
                    }
                    break;
                default:
                    break;
            }
        }
    }

    private void OnEscape()
    {
        // This gives two steps: the first call completes the text animation at once, and the next
        // call ends the speech.
        if (!TextMeshHelper.m_IsFinished)
        {
            m_SpeechTextMesh.SpeechFinish();
        }
        else
        {
            EndSpeech();
        }
    }

    /// <summary>
    /// m_CatMats is not covered by Start or EndSpeech, so callers must pair TextureRetains with
    /// TextureReleases themselves.
    /// </summary>
    public void TextureRetains()
    {
        if (m_CatMats != null)
        {
            TextureManager.Retains(m_CatMats);
        }
    }

    public void TextureReleases()
    {
        if (m_CatMats != null)
        {
            TextureManager.Releases(m_CatMats);
        }
    }
}
