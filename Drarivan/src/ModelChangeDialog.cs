/*
 * Dialog for signing in to an advanced account by mail and password, or for composing a recovery
 * mail built from a mail address and a secret-question answer. Three panels (m_First, m_Mail,
 * m_Forget) are switched by the *UISet methods; every opening starts on the mail panel.
 * ButtonReleased routes by button name: it opens keyboards for input, toggles the question
 * pulldown, validates the login or builds the mail. After successful authentication,
 * SuccessdAction closes the dialog and sets persistent and runtime flags.
 */
using UnityEngine;



#region InputDialog
public class ModelChangeDialog : DialogBase {
	public GameObject m_First;
	public GameObject m_Mail;
	public GameObject m_Forget;

	/// <summary>
	/// Set before a keyboard opens and cleared in its callback.
	/// </summary>
	private Keyboard m_CurrentKeyboard;
		
	//メール
	public Keyboard m_MailInputButton;
	public Keyboard m_PassWordInputButton;
	public TextMeshHelper m_MailButtonText;
	public TextMeshHelper m_PassWordText1;
	public TextMeshHelper m_PassWordText2;
	public TextMeshHelper m_PassWordText3;

	//Forget
	public Keyboard m_ForgetMailInputButton; 
	public Keyboard m_ForgetQuestionAnswerInputButton;
	public TextMeshHelper m_QuestionText; 
	/// <summary>
	/// 0–3 for Question1–Question4; ForgetUISet sets -1 for "none chosen", which SendMail rejects.
	/// </summary>
	private int m_QuestionsNum;
	/// <summary>
	/// PulldownOn uses index 0 as the button height with the list open; PulldownOff uses index 1.
	/// </summary>
	private float[] m_BorderVal = new float[]{250,35}; //画像のBorder
	public GameObject m_Questions;
	public exSpriteBorder m_QuestionButton;

	/// <summary>
	/// Every opening shows the mail panel with cleared inputs.
	/// </summary>
	protected override void StartOpen()
	{
		TextSet ();
		MailUISet();
	}
	
	protected override void Open()
	{
	}
	
	protected override void FinishOpen()
	{
	}
	
	protected override void Opened()
	{
		CheckTouch();
	}
	
	protected override void StartClose()
	{
	}
	
	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}

	public override void ButtonReleased( ButtonManager iButton )
	{
		switch (iButton.name) {
		case "CloseButton":	
			UIController.CloseDialog (name, null);
			break;
		case "MailButton":
			MailUISet();
			break;
		case "MailInputButton":
			// The callback only clears the reference; LoginCheck and SendMail read the entered
			// text later through GetText.
			m_CurrentKeyboard = m_MailInputButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(
				(result, text) =>
			{
				if ( result == Keyboard.RESULT.SUCCESS ){}
				m_CurrentKeyboard = null;
			} );
			break;
		case "PassWordInputButton":
			m_CurrentKeyboard = m_PassWordInputButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(
				(result, text) =>
			{
				if ( result == Keyboard.RESULT.SUCCESS ){}
				m_CurrentKeyboard = null;
			} );
			break;
		case "LoginButton":
			LoginCheck();
			break;
		case "InquiryButton":
			ForgetUISet();
			break;
		case "MailForgetInputButton":
			m_CurrentKeyboard = m_ForgetMailInputButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(
				(result, text) =>
				{
					if ( result == Keyboard.RESULT.SUCCESS ){}
					m_CurrentKeyboard = null;
				} );
			break;
		case "QuestionForgetButton":
			PulldownOn();
			break;
		case"Question1":
			m_QuestionsNum = 0;
			m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q1");
			PulldownOff();
			break;
		case"Question2":
			m_QuestionsNum = 1;
			m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q2");
			PulldownOff();
			break;
		case"Question3":
			m_QuestionsNum = 2;
			m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q3");
			PulldownOff();
			break;
		case"Question4":
			m_QuestionsNum = 3;
			m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q4");
			PulldownOff();
			break;
		case "QuestionAnswerForgetInputButton":
			m_CurrentKeyboard = m_ForgetQuestionAnswerInputButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(
				(result, text) =>
				{
					if ( result == Keyboard.RESULT.SUCCESS ){}
					m_CurrentKeyboard = null;
				} );
			break;
		case "SendMailButton":
			SendMail ();
			break;
		}
	}
	/// <summary>
	/// Each *UISet call shows one panel and hides the other two.
	/// </summary>
	public void FirstUISet()
	{
		m_First.SetActive(true);
		m_Mail.SetActive (false);
		m_Forget.SetActive (false);
	}
	public void MailUISet()
	{
		m_First.SetActive(false);
		m_Mail.SetActive (true);
		m_Forget.SetActive (false);
		m_MailInputButton.Clear();
		m_PassWordInputButton.Clear();
	}
	public void ForgetUISet()
	{
		m_First.SetActive(false);
		m_Mail.SetActive (false);
		m_Forget.SetActive (true);
		// Reset so that a question chosen on an earlier visit cannot be sent.
		m_QuestionsNum = -1;
		m_QuestionText.SetText("");
		m_ForgetMailInputButton.Clear ();
		m_ForgetQuestionAnswerInputButton.Clear ();
	}
	public void TextSet()
	{
		m_MailButtonText.SetTextByKeyString ("ADVANCED_LOGIN_QUIZ_TITLE");
		m_PassWordText1.SetTextByKeyString ("ADVANCED_LOGIN_PASSWORD_FORGET_01");
		m_PassWordText2.SetTextByKeyString ("ADVANCED_LOGIN_PASSWORD_FORGET_02");
		m_PassWordText3.SetTextByKeyString ("ADVANCED_LOGIN_PASSWORD_FORGET_03");
	}
	public void LoginCheck()
	{
		string id = m_MailInputButton.GetText();
		string password = m_PassWordInputButton.GetText();
		if(string.IsNullOrEmpty(id)){
			StartCoroutine( UIController.OpenOkDialog( "" , GameString.GetString("ADVANCED_ERROR_MAIL") , null , null , false , false) );
		}else if(!GameController.isAtMarkCheck(id)){
			StartCoroutine( UIController.OpenOkDialog( "" , GameString.GetString("ADVANCED_ERROR_MAIL") , null , null , false , false) );
		}else if(string.IsNullOrEmpty(password)){
			StartCoroutine( UIController.OpenOkDialog( "" , GameString.GetString("ADVANCED_ERROR_PASSWORD_0001") , null , null , false , false) );
		}else if(password.Length < 6){
			StartCoroutine( UIController.OpenOkDialog( "" , GameString.GetString("ADVANCED_ERROR_PASSWORD") , null , null , false , false) );
		}else{
			GameController.AuthAdvancedAccount (id, password, () =>{ SuccessdAction();}, ()=>{ UIController.OpenNetworkErrorDialog(null, null); });
		}
	}
	public void SuccessdAction()
	{
		// Closes first, then stores the advanced flag and sets the first-play and create flags.
		UIController.CloseDialog (name, null);
		PrefsAccessor.SetAdvanced (true);
		BootController.m_IsFirstPlay = false;
		WebRequest.sInstance.m_CreateFlag = true;
	}
	public void FaildAction()
	{
		Debug.Log ("Faild");
	}
	public void PulldownOn()
	{
		Debug.Log ("pulldown");
		m_Questions.SetActive (true);
		m_QuestionText.SetTextByKeyString ("ADVANCED_SECRET_TITLE_2");
		// Uses the UI camera in the game scene and the object named TitleCamera elsewhere, so the
		// bordered button renders with whichever camera the scene has.
		Camera renderCamera = null;
		if (GameController.IsInGameScene ()) {
			renderCamera = UIController.sInstance.m_UICamera;
		} else {
			renderCamera = GameObject.Find ("TitleCamera").GetComponent<Camera> ();
		}
		m_QuestionButton.renderCamera = renderCamera;
		m_QuestionButton.height = m_BorderVal [0];
	}
	public void PulldownOff()
	{
		m_Questions.SetActive (false);
		m_QuestionButton.height = m_BorderVal [1];
	}

	//メール送信に対する分岐
	public void SendMail()
	{
		// Same first-failure order as LoginCheck, but every failure shows one shared message; the
		// question index is compared in its string form, so "-1" means none chosen.
		string email = m_ForgetMailInputButton.GetText ();
		string secretQuestionType = m_QuestionsNum.ToString();
		string secretQuestionAnswer = m_ForgetQuestionAnswerInputButton.GetText ();

		if (string.IsNullOrEmpty (email)) {
			StartCoroutine( UIController.OpenOkDialog( "" , GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_ERROR") , null , null , false , false) );
			return;
		}else if(!GameController.isAtMarkCheck(email)){
			StartCoroutine( UIController.OpenOkDialog( "" , GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_ERROR") , null , null , false , false) );
			return;
		}else if(secretQuestionType == "-1"){
			StartCoroutine( UIController.OpenOkDialog( "" , GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_ERROR") , null , null , false , false) );
			return;
		}else if(string.IsNullOrEmpty(secretQuestionAnswer)){
			StartCoroutine( UIController.OpenOkDialog( "" , GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_ERROR") , null , null , false , false) );
			return;
		}

		Debug.Log ("email:"+ email);
		Debug.Log ("secretQuestionType:"+secretQuestionType);

		// The body key is a format string: {0} gets the mail address and {1} the answer; the
		// question index is only logged, not put in the body.
		string sendString = GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_BODY");
		sendString = string.Format (sendString, email, secretQuestionAnswer);
		
		// Subject, composed body and recipient address are all passed to Native.OpenMail; the
		// subject and address come from the string table.
		Native.OpenMail (GameString.GetString("MAIL_ADVANCED_SUBJECT"), sendString, GameString.GetString("MAIL_ADDRESS"));
	}
	
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
#endregion InputDialog
