/*
 * A yes/no confirmation dialog. Callers set it up with Initialize, SetMessage and SetAction. No
 * and Close simply close the dialog. Yes runs the yes action and, when not blocking, also closes
 * it. FinishClose turns every close not caused by a non-blocking Yes into a call of the no action.
 */
using UnityEngine;

/// <summary>
/// DialogBaseを継承するクラスは「Close()関数を外部から呼んではいけない」
/// </summary>
public class DialogConfirm : DialogBase
{
	/// <summary>
	/// The ButtonManager lookups are cached lazily on the first button release.
	/// </summary>
	private ButtonManager m_YesButtonManagerCache;

	private ButtonManager m_NoButtonManagerCache;

	private ButtonManager m_CloseButtonManagerCache;

	private MeshRenderer m_YesButtonRendererCache;

	private MeshRenderer m_NoButtonRendererCache;

	public TextMeshHelper m_Text;

	[SerializeField]
	private GameObject m_YesButton;

	[SerializeField]
	private GameObject m_NoButton;

	[SerializeField]
	private GameObject m_CloseButton;

	[SerializeField]
	private TextMeshHelper m_YesButtonText;

	[SerializeField]
	private TextMeshHelper m_NoButtonText;

	private System.Action m_YesAction;

	private System.Action m_NoAction;

	private bool m_Blocking;

	/// <summary>
	/// Set by a non-blocking Yes and read by FinishClose to skip the no action.
	/// </summary>
	private bool m_YesSelected;

	/// <summary>
	/// ダイアログ開き時に必要なもの
	/// </summary>
	/// <param name="enableCloseButton"></param>
	/// <param name="enableYesButton"></param>
	/// <param name="enableNoButton"></param>
	public void Initialize(bool enableCloseButton, bool enableYesButton, bool enableNoButton)
	{
		// The close button is only toggled when its state actually differs.
		if (m_CloseButton.activeSelf != enableCloseButton)
		{
			m_CloseButton.SetActive(enableCloseButton);
		}
		// Returns early when both buttons already have the requested visibility, so the layout is
		// only recomputed on a change.
		if (m_YesButton.activeSelf == enableYesButton && m_NoButton.activeSelf == enableNoButton)
		{
			return;
		}
		if (enableYesButton && enableNoButton)
		{
			if (m_YesButtonRendererCache == null)
			{
				m_YesButtonRendererCache = m_YesButton.GetComponent<MeshRenderer>();
			}
			if (m_NoButtonRendererCache == null)
			{
				m_NoButtonRendererCache = m_NoButton.GetComponent<MeshRenderer>();
			}
			// No goes to x = -(its renderer's bounds width + 180) and Yes to +(its width + 180);
			// for example, 200-wide renderers give -380 and 380. Both buttons end up with Yes's
			// original y and z.
			int gap = 180;
			m_NoButton.SetlocalPosition(new Vector3(0f - m_NoButtonRendererCache.bounds.size.x - (float)gap, m_YesButton.GetlocalPosition().y, m_YesButton.GetlocalPosition().z));
			m_YesButton.SetlocalPosition(new Vector3(m_YesButtonRendererCache.bounds.size.x + (float)gap, m_NoButton.GetlocalPosition().y, m_NoButton.GetlocalPosition().z));
		}
		else
		{
			// With zero or one button, both buttons are centred at x 0.
			m_YesButton.SetlocalPosition(new Vector3(0f, m_YesButton.GetlocalPosition().y, m_YesButton.GetlocalPosition().z));
			m_NoButton.SetlocalPosition(new Vector3(0f, m_NoButton.GetlocalPosition().y, m_NoButton.GetlocalPosition().z));
		}
		m_YesButton.SetActive(enableYesButton);
		m_NoButton.SetActive(enableNoButton);
	}

	/// <summary>
	/// はいボタンの表示制御
	/// </summary>
	/// <param name="isActive"></param>
	public void SetActiveYesButton(bool isActive)
	{
		m_YesButton.SetActive(isActive);
	}

	/// <summary>
	/// いいえボタンの表示制御
	/// </summary>
	/// <param name="isActive"></param>
	public void SetActiveNosButton(bool isActive)
	{
		m_NoButton.SetActive(isActive);
	}

	private void SetYesButtonText(string text)
	{
		m_YesButtonText.text = text;
	}

	private void SetNoButtonText(string text)
	{
		m_NoButtonText.text = text;
	}

	/// <summary>
	/// メッセージ設定
	/// </summary>
	/// <param name="message"></param>
	public void SetMessage(string message)
	{
		m_Text.text = message;
	}

	/// <summary>
	/// ボタンタップ時に実行するメソッド設定
	/// </summary>
	/// <param name="yesAct"></param>
	/// <param name="noAct"></param>
	/// <param name="blocking">呼ばれた際に外部でCloseするか</param>
	public void SetAction(System.Action yesAct, System.Action noAct, bool blocking = false)
	{
		m_YesAction = yesAct;
		m_NoAction = noAct;
		m_Blocking = blocking;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		if (m_YesButtonManagerCache == null)
		{
			m_YesButtonManagerCache = m_YesButton.GetComponent<ButtonManager>();
		}
		if (m_NoButtonManagerCache == null)
		{
			m_NoButtonManagerCache = m_NoButton.GetComponent<ButtonManager>();
		}
		if (m_CloseButtonManagerCache == null)
		{
			m_CloseButtonManagerCache = m_CloseButton.GetComponent<ButtonManager>();
		}
		// Buttons are matched by name. No and Close close the dialog without setting
		// m_YesSelected, so FinishClose then runs the no action.
		if (iButton.name == m_NoButtonManagerCache.name || iButton.name == m_CloseButtonManagerCache.name)
		{
			UIController.CloseDialog(base.name);
		}
		else if (iButton.name == m_YesButtonManagerCache.name)
		{
			if (m_Blocking)
			{
				// Blocking mode leaves m_YesSelected false, so if the caller closes the dialog
				// later, the no action still runs.
				if (m_YesAction != null)
				{
					m_YesAction();
				}
			}
			else
			{
				// In non-blocking mode yes runs the yes action and closes the dialog.
				m_YesSelected = true;
				if (m_YesAction != null)
				{
					m_YesAction();
				}
				UIController.CloseDialog(base.name);
			}
		}
	}

	protected override void Start()
	{
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void StartClose()
	{
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void Close()
	{
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	protected override void StartOpen()
	{
	}

	/// <summary>
	/// Runs on every close; the no action runs unless yes closed the dialog.
	/// </summary>
	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
		// The flag is read and cleared before the action runs, so an action that reopens the
		// dialog starts with a cleared flag.
		bool yesSelected = m_YesSelected;
		m_YesSelected = false;
		if (!yesSelected && m_NoAction != null)
		{
			m_NoAction();
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
