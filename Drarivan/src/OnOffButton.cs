using UnityEngine;

/// <summary>
/// Object on off button.
/// </summary>
public class OnOffButton : MonoBehaviour {
    /// <summary>
    /// The se.
    /// </summary>
    public const string SEICON = "set_switchIcon_1";
    /// <summary>
    /// The bgm.
    /// </summary>
    public const string BGMICON = "set_switchIcon_2";
    /// <summary>
    /// The push.
    /// </summary>
    public const string PUSHICON = "set_switchIcon_3";
    /// <summary>
    /// The button.
    /// </summary>
    public exSprite m_Button;
    /// <summary>
    /// The icon.
    /// </summary>
    public exSprite m_Icon;
    /// <summary>
    /// The off group.
    /// </summary>
    public GameObject m_OffGroup;
    /// <summary>
    /// The on group.
    /// </summary>
    public GameObject m_OnGroup;
    /// <summary>
    /// The on position.
    /// </summary>
    public Vector3 m_OnPosition;
    /// <summary>
    /// The off position.
    /// </summary>
    public Vector3 m_OffPosition;
    /// <summary>
    /// The is on.
    /// </summary>
    public bool m_IsOn;
    /// <summary>
    /// The type of the button.
    /// </summary>
    public ButtonType m_ButtonType;

    /// <summary>
    /// The SNS icon.
    /// </summary>
    readonly string SNS_ICON = "set_switchIcon_camera";

    /// <summary>
    /// The saving sound.
    /// </summary>
    readonly string SAVING_SOUND = "set_switchIcon_2";

    /// <summary>
    /// The saving deco.
    /// </summary>
    readonly string SAVING_DECO = "set_decoration";

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // The icon comes from the button type set in the inspector when the object starts.
        this.SetButtonType(this.m_ButtonType);
    }

    /// <summary>
    /// Sets the type of the button.
    /// </summary>
    /// <param name="type">Type.</param>
    public void SetButtonType(ButtonType type)
    {
        int iconIndex = 0;

        // STOPPER, SECURITY and NONE reach the default case and return, so their icon is never
        // changed here.
        switch (type)
        {
            case ButtonType.SE:
                iconIndex = this.m_Icon.atlas.GetIndexByName(SEICON);
                break;
            case ButtonType.BGM:
                iconIndex = this.m_Icon.atlas.GetIndexByName(BGMICON);
                break;
            case ButtonType.PUSH:
                iconIndex = this.m_Icon.atlas.GetIndexByName(PUSHICON);
                break;
            case ButtonType.SNS:
                iconIndex = this.m_Icon.atlas.GetIndexByName(this.SNS_ICON);
                break;
            // SAVING_SOUND uses the same sprite name as BGMICON, so both buttons show the same
            // icon.
            case ButtonType.SAVING_SOUND:
                iconIndex = this.m_Icon.atlas.GetIndexByName(this.SAVING_SOUND);
                break;
            case ButtonType.SAVING_DECO:
                iconIndex = this.m_Icon.atlas.GetIndexByName(this.SAVING_DECO);
                break;
            default:
                return;
        }
        if (type != ButtonType.NONE || type != ButtonType.SECURITY || type != ButtonType.STOPPER)
        {
            this.m_Icon.SetSprite(this.m_Icon.atlas, iconIndex, false);
            this.m_Icon.Commit();
        }
    }

    /// <summary>
    /// On this instance.
    /// </summary>
    public void On()
    {
        // The knob position and the active group are set together, and m_IsOn follows them so that
        // toggle reads the state shown on screen.
        this.m_Button.gameObject.transform.localPosition = this.m_OnPosition;
        this.m_OnGroup.SetActive(true);
        this.m_OffGroup.SetActive(false);
        this.m_IsOn = true;
    }

    /// <summary>
    /// Off this instance.
    /// </summary>
    public void Off()
    {
        this.m_Button.gameObject.transform.localPosition = this.m_OffPosition;
        this.m_OffGroup.SetActive(true);
        this.m_OnGroup.SetActive(false);
        this.m_IsOn = false;
    }

    /// <summary>
    /// Toggle this instance.
    /// </summary>
    public void toggle()
    {
        if (this.m_IsOn)
        {
            this.Off();
        }
        else if (!this.m_IsOn)
        {
            this.On();
        }

    }

    /// <summary>
    /// btn type
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// SE
        /// </summary>
        SE, // SE

        /// <summary>
        /// BGM
        /// </summary>
        BGM, // BGM

        /// <summary>
        /// PUSH
        /// </summary>
        PUSH, // PUSH

        /// <summary>
        /// Stopper
        /// </summary>
        STOPPER, // STOPPER

        /// <summary>
        /// Security
        /// </summary>
        SECURITY,

        /// <summary>
        /// SNS
        /// </summary>
        SNS,

        /// <summary>
        /// Saving button
        /// </summary>
        SAVING_SOUND,

        /// <summary>
        /// Saving deco
        /// </summary>
        SAVING_DECO,

        /// <summary>
        /// NONE
        /// </summary>
        NONE // NONE
    }
}
