/*
 * Shows a customer speech bubble. SetParam loads the text and resets the bubble, and Update waits
 * out the delay. After that, Update reveals the bubble and feeds touches to ButtonManager
 * callbacks, while OnEscape either finishes the text or closes everything. While alive it disables
 * the game's touch input and retains the atlas materials; EndSpeech undoes both and destroys the
 * object.
 */
using UnityEngine;

public class ShopCustomerSpeechManager : MonoBehaviour
{
	public TextMeshHelper	m_SpeechTextMesh;
	public GameObject 		m_SpeechBg;
	public GameObject 		m_NextButton;

	private Camera			m_UICamera = null;
	private Vector3			m_PrevInputPosition;
	private string			m_SpeechText;
	private float			m_Timer;
	private bool			m_DelayFlag = false;
	private float			m_DelayTime;
	private bool			m_TextAnimationFlag;

	public Material			m_ShopOrderAtlasMat	= null;
	[SerializeField] private Material			m_ShopCustomerPartsAtlasMat	= null;

	public static void ResetStaticValues() {
	}

	/// <summary>
	/// ボタンが離されたら呼ばれる
	/// </summary>
	/// <param name="iButton">押されたボタン</param>
	public void ButtonReleased( ButtonManager iButton )
	{
		// Only the button named ColliderBox reacts, and it behaves like pressing Escape.
		switch( iButton.name )
		{
		case "ColliderBox":
			OnEscape();
			break;
		default:
			break;
		}
	}

	public void SetSpeechText(string speech){
		m_SpeechText = speech;
	}

	// Use this for initialization
	void Start () {

		// The parts atlas is optional; EndSpeech releases exactly the set retained here, so both
		// branches must stay in step.
		if( m_ShopCustomerPartsAtlasMat == null ) {
			TextureManager.Retains( m_ShopOrderAtlasMat );
		}
		else {
			TextureManager.Retains( m_ShopOrderAtlasMat , m_ShopCustomerPartsAtlasMat );
		}

		TouchController.m_TouchableFlag			= false;

		GameController.m_Quit = false;
	}

	// Update is called once per frame
	void Update ()
	{
		// Two phases: until the delay passes the bubble stays hidden, and afterwards input is
		// handled. With a delay of 0.5 and 0.2-second frames, the timer reaches 0.6 on the third
		// frame, and since 0.6 > 0.5 the bubble appears then.
		if( !m_DelayFlag ) {
			m_Timer += Time.deltaTime;
			if(m_Timer > m_DelayTime){
				m_SpeechBg.SetActive(true);
				m_SpeechTextMesh.SetText(m_SpeechText);
				m_SpeechTextMesh.m_SpeechFlag = true;
				m_DelayFlag = true;
			}
		}else{
			// The next button appears once the text mesh reports it has finished, and then stays
			// on.
			if(TextMeshHelper.m_IsFinished && !m_NextButton.activeSelf){
				m_NextButton.SetActive(true);
			}
			CheckTouch();
		}
		// Escape is checked in both phases, not only after the bubble is shown.
		if(Input.GetKeyDown(KeyCode.Escape)){
			OnEscape();
		}
	}

	public void SetParam(string TextId, Camera UICamera, float delay = 0.0f){
		m_SpeechText = GameString.GetString(TextId);
		// On a missing string the method returns before the camera, delay and bubble state are
		// set.
		if(m_SpeechText == null){
			Debug.LogError("!!!!!! Speech text wasn't found. " + TextId);
			return;
		}
		int carriageCount = CountChar(m_SpeechText, "\n");

		Vector3 loc = m_SpeechTextMesh.transform.localPosition;
		// The text is raised 30 units per newline above a base of 20; for example, two newlines
		// give y = 80.
		m_SpeechTextMesh.transform.localPosition = new Vector3(loc.x, 20.0f + 30.0f * carriageCount, loc.z);

		m_UICamera = UICamera;
		m_DelayTime = delay;
		m_SpeechBg.SetActive(false);
		m_NextButton.SetActive(false);
	}

	/// <summary>
	/// 吹き出し内の文字列から改行の数を数える
	/// </summary>
	/// <returns>改行文字の数</returns>
	/// <param name="s">検索対象の文字列</param>
	/// <param name="target">カウント対象の文字列</param>
	private int CountChar(string s, string target) {
		// Removing every occurrence and comparing lengths gives the count for a one-character
		// target: "a\nb\n" has length 4 and the stripped "ab" has length 2, so the result is 2.
		return s.Length - s.Replace(target, string.Empty).Length;
	}

	/// <summary>
	/// 吹き出しの表示を止める、シーンを前のものに戻す
	/// </summary>
	private void EndSpeech(){
		// Touch input is re-enabled only if no dialog panel is in front.
		if(DialogManager.I.ForefrontPanel == null) {
			TouchController.m_TouchableFlag = true;
		}
		if( m_ShopCustomerPartsAtlasMat == null ) {
			TextureManager.Releases( m_ShopOrderAtlasMat );
		}
		else {
			TextureManager.Releases( m_ShopOrderAtlasMat , m_ShopCustomerPartsAtlasMat );
		}

		GameController.m_Quit					= true;

		GameObject.Destroy(gameObject);
	}

	/// <summary>
	/// シーンをクリックされたときの動き、UI上をレイキャスト、3Dオブジェクトの上をクリックされたときの当たり判定
	/// </summary>
	public void CheckTouch()
	{
		Ray ray = m_UICamera.ScreenPointToRay( Input.mousePosition );		
		RaycastHit hit;
		// Nothing happens unless the UI camera's ray at the mouse position hits a collider;
		// m_UICamera must already have been set by SetParam.
		if ( Physics.Raycast( ray , out hit ) ) {
			TouchPhase phase = TouchPhase.Canceled;
			Vector3 touchPosition = Vector3.zero;

			// A real touch takes precedence over the mouse; without one, mouse phases are emulated
			// from the button state.
			if( 0 < Input.touchCount ) {
				Touch touch = Input.GetTouch(0);
				phase = touch.phase;
				touchPosition = Input.GetTouch(0).position;
			}else if( Input.GetMouseButtonDown(0) ){
				phase = TouchPhase.Began;
				m_PrevInputPosition = Input.mousePosition;
			}else if( m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0) ){
				phase = TouchPhase.Stationary;
				touchPosition = Input.mousePosition;
			}else if( m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0) ){
				phase = TouchPhase.Moved;
				touchPosition = Input.mousePosition;
			}else if( Input.GetMouseButtonUp(0) ){
				phase = TouchPhase.Ended;
			}
			
			// Stationary, and Canceled (no input at all), produce no callback.
			switch ( phase ) {
			case TouchPhase.Began:
				ButtonCheck( hit , "Began" );
				break;
			case TouchPhase.Stationary:
				break;
			case TouchPhase.Moved:
				ButtonCheck( hit , "Moved" );
				break;
			case TouchPhase.Ended:
				ButtonCheck( hit , "Ended" );
				break;
			}
		}
	}

	/// <summary>
	/// タッチ（クリック）されたときの挙動
	/// </summary>
	/// <param name="hitObj">タッチされたobject</param>
	/// <param name="touchType">タッチ（クリック）のタイプ</param>
	public void ButtonCheck( RaycastHit hitObj , string touchType )
	{
		ButtonManager button = hitObj.transform.GetComponent<ButtonManager>();
		if ( button != null ) {
			switch( touchType )
			{
			case "Began":
				// Each callback runs only when its matching delegate is set on the button.
				if( button.MethodToInvoke != null ) {
					button.OnTouchBeganCallBack();
				}
				break;
			case "Moved":
				if( button.MethodToMoved != null ) {
					button.OnTouchMoveCallBack();
				}
				break;
			case "Ended":
				if( button.MethodToEnded != null ) {
					button.OnTouchEndCallBack();
				}
				break;
			}
		}
	}

	private void OnEscape(){
		// While the text is still running, the first Escape or ColliderBox release calls
		// SpeechFinish, and a later one ends the speech.
		if(TextMeshHelper.m_IsFinished){
			EndSpeech();
		}else{
			m_SpeechTextMesh.SpeechFinish();
		}
	}
}
