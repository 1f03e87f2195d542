/*
 * Runs a touch button. Touch callbacks go either to a registered delegate or, through SendMessage,
 * to a named method on a target object. StartAnimation sets a state that Update then advances once
 * per frame. Press and Release share m_Deltatime as the blend factor between the scale captured in
 * Start and a 90% scale, so a finished Press leaves it at 1 and Release walks it back to 0. Poping
 * uses the same factor to lift the local position and drop it back.
 */
using UnityEngine;

public class ButtonManager : MonoBehaviour 
{

	public enum BtnAnimationState{
		NONE = -1,
		PRESSED = 0,
		RELEASED = 1,
		POPING = 2,
	}
	
	public enum SoundType {
		NONE = -1,
		TAP,
		CLOSE,
		DECIDE
	}
	
	public GameObject CallBackClass;		//コールバック先
	public string MethodToInvoke;			//コールバック先の関数
	public string MethodToMoved;			//コールバック先の関数
	public string MethodToEnded;			//コールバック先の関数
	public int ButtonNo;					//ボタンナンバー
	public bool ButtonEnable = true;		//ボタンが有効であるか
	public bool FocusOutIsReleaseFlag = true;		//ボタン状態リセならいらない

	/// <summary>
	/// Multiplies Time.deltaTime in Press and Release. At 10 and 60 fps, each frame adds about
	/// 0.167, so a press finishes in about 6 frames.
	/// </summary>
	public float m_ButtonSpeed = 10f;
	
	private float m_Deltatime;
	
	public bool m_AnimateFlag;
	/// <summary>
	/// When true, Update skips every animation step but keeps m_AnimateFlag and the state as they
	/// are.
	/// </summary>
	public bool m_NonAnimFlag;
	public BtnAnimationState m_BtnAnimationState;
	
    [SerializeField] private CustomButtonAction m_customAction;
    public CustomButtonAction CustomAction { get { return m_customAction; } }
    
	private Vector3 m_DefaultScale;
	/// <summary>
	/// The local position from Start, which Poping uses as its base.
	/// </summary>
	private Vector3 m_DefaultOffset;
	private Vector3 m_TransformedScale;
	private Vector3 m_TransformedOffset;
	
	private OnButtonPressedDelegate MethodDelegate;
	private OnButtonTouchedDelegate OnTouchedDelegate;
	
	public SoundType m_SoundType;
	
	void Start()
	{
		m_DefaultScale = transform.localScale;
		m_DefaultOffset = transform.localPosition;
	}
	
    // 初期スケールの再定義。アニメーションした後など初期スケールが変わった場合などに使用する
    public void SetDefaultScale( Vector3 s ) {
        m_DefaultScale = s;
    }
	
	void Update()
	{	
		if(m_AnimateFlag && !m_NonAnimFlag){
			if(m_BtnAnimationState == BtnAnimationState.PRESSED)
				Press();
			else if(m_BtnAnimationState == BtnAnimationState.RELEASED){
				Release();
			}
			else if(m_BtnAnimationState == BtnAnimationState.POPING){
				Poping();
			}
		}
	}
	
	public void InvokeCallBack()
	{
		if(ButtonEnable == false)
			return;
		
		// The delegate runs only when no method name is set. Otherwise SendMessage runs with
		// DontRequireReceiver, so a target that lacks the method is ignored without an error.
		if (MethodDelegate != null && (MethodToInvoke == string.Empty || MethodToInvoke == null))
		{
			MethodDelegate(this);
			return;
		}
		
		if (CallBackClass != null && (MethodToInvoke != null && MethodToInvoke != string.Empty))
		{
			CallBackClass.SendMessage(MethodToInvoke, this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
    /// <summary>
    /// Starts negative so the first call can never match Time.frameCount.
    /// </summary>
    private int lastFrame = -124567;
    
	public void OnTouchBeganCallBack() 
	{
        // Began and end share lastFrame. Any second call to either one in the same frame returns
        // at once, so a began followed by an end in one frame drops the end.
        if ( lastFrame == Time.frameCount ) {
            // アイテムボックスタップで動作しない事がある不具合の対策．
            return;
        }
        lastFrame = Time.frameCount;

		if(ButtonEnable == false)
			return;
		
		// A set touch delegate takes priority and returns before SendMessage, so no sound plays on
		// this path.
		if (OnTouchedDelegate != null)
		{
			OnTouchedDelegate(this);
			return;
		}

		if(MethodToInvoke == string.Empty)
			return;
		
		if (CallBackClass != null)
		{
			CallBackClass.SendMessage(MethodToInvoke, this, SendMessageOptions.DontRequireReceiver);

			// A sound plays only when CallBackClass is set, right after the message is sent. The
			// default case plays the tap sound for values outside the listed ones.
			switch (m_SoundType) {
			case SoundType.NONE:
				break;
			case SoundType.TAP:
				SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
				break;
			case SoundType.CLOSE:
				SoundManager.GetInstance().Play(SoundManager.SE.CommonClose);
				break;
			case SoundType.DECIDE:
				SoundManager.GetInstance().Play(SoundManager.SE.CommonDecide);
				break;
			default:
				SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
				break;
			}
		}
	}

	public void OnTouchMoveCallBack()
	{
		if(ButtonEnable == false)
			return;
		
		// Moves use the same delegate as began and end. Move calls have no per-frame guard and
		// play no sound.
		if (OnTouchedDelegate != null)
		{
			OnTouchedDelegate(this);
			return;
		}
		
		if(MethodToMoved == string.Empty)
			return;
		
		if (CallBackClass != null)
		{
			CallBackClass.SendMessage(MethodToMoved, this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnTouchEndCallBack() 
	{
        if ( lastFrame == Time.frameCount ) {
            // アイテムボックスタップで動作しない事がある不具合の対策．
            return;
        }
        lastFrame = Time.frameCount;

        if (ButtonEnable == false)
			return;
		
		if (OnTouchedDelegate != null)
		{
			OnTouchedDelegate(this);
			return;
		}

		if(MethodToEnded == string.Empty)
			return;
		
		if (CallBackClass != null)
		{
			CallBackClass.SendMessage(MethodToEnded, this, SendMessageOptions.DontRequireReceiver);

			switch (m_SoundType) {
			case SoundType.NONE:
				break;
			case SoundType.TAP:
				SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
				break;
			case SoundType.CLOSE:
				SoundManager.GetInstance().Play(SoundManager.SE.CommonClose);
				break;
			case SoundType.DECIDE:
				SoundManager.GetInstance().Play(SoundManager.SE.CommonDecide);
				break;
			default:
				SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
				break;
			}
		}
	}
	
	public void StartAnimation(string type)
	{
		// Any type string sets the flag. An unknown string keeps the previous state, so Update
		// resumes whatever that state was.
		m_AnimateFlag = true;
		
		switch(type)
		{
		case "Press":
			// Only x and y shrink, and z is set to 1. For example, a default of (2,2,1) gives
			// (1.8,1.8,1).
			m_TransformedScale = new Vector3(m_DefaultScale.x*0.9f, m_DefaultScale.y*0.9f, 1f);
			m_BtnAnimationState = BtnAnimationState.PRESSED;
			break;
		case "Release":
			// Release uses the same target as Press so it can retrace the shrink from the current
			// m_Deltatime back to the default.
			m_TransformedScale = new Vector3(m_DefaultScale.x*0.9f, m_DefaultScale.y*0.9f, 1f);
			m_BtnAnimationState = BtnAnimationState.RELEASED;
			break;
		case "Poping":
			m_TransformedOffset = new Vector3(m_DefaultOffset.x, m_DefaultOffset.y + 4f, 0f);
			m_BtnAnimationState = BtnAnimationState.POPING;
			break;
		}
	}
	
	public void Press(){
		m_Deltatime += (Time.deltaTime * m_ButtonSpeed);
		transform.localScale = Vector3.Lerp(m_DefaultScale, m_TransformedScale, m_Deltatime);
		// Unlike Finish, this does not reset m_Deltatime, so it stays at 1 or more for Release to
		// count down from. Vector3.Lerp clamps the factor, so values above 1 hold the 90% scale.
		if(m_Deltatime >= 1f)
		{
			m_AnimateFlag = false;
			m_BtnAnimationState = BtnAnimationState.NONE;
		}
	}
	
	public void Release(){
		m_Deltatime -= (Time.deltaTime * m_ButtonSpeed);
		transform.localScale = Vector3.Lerp(m_DefaultScale, m_TransformedScale, m_Deltatime);
		if(m_Deltatime <= 0f){
			Finish();
		}
	}
	
	public void Poping() {
		m_Deltatime += 0.1f;
		// Each frame adds 0.1 whatever the frame time. The factor rises to 0.5 and then falls, so
		// 0.3 gives 0.3 and 0.8 gives 0.2. The peak lift is half of the 4-unit offset.
		transform.localPosition = Vector3.Lerp(m_DefaultOffset, m_TransformedOffset, m_Deltatime < 0.5f ? m_Deltatime : 0.5f - (m_Deltatime - 0.5f));
		if(m_Deltatime >= 1f) {
			Finish();
		}
	}
	
	public void Finish() {
		m_AnimateFlag = false;
		m_BtnAnimationState = BtnAnimationState.NONE;
		m_Deltatime = 0f;
	}
	
	public void SetEnableCollider() {
		// Expects a BoxCollider on this same object.
		BoxCollider BC = GetComponent<BoxCollider>() ;
		BC.enabled = true;
	}
	
	public void SetDisableCollider() {
		BoxCollider BC = GetComponent<BoxCollider>() ;
		BC.enabled = false;
	}
	
	//ゲームオブジェクトのパスを返す
	public string GetGameObjectPath(GameObject obj)
	{
		// The loop builds the path from the leaf upward. A child "B" under a root "A" gives
		// "/A/B".
		string path = "/" + obj.name;
		while (obj.transform.parent != null) 
		{
			obj = obj.transform.parent.gameObject;
			path = "/" + obj.name + path;
		}
		return path;
	}
}
