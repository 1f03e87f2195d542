using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// ========================================================================================
/// <summary>
/// Text mesh helper.
/// </summary>
public class TextMeshHelper : MonoBehaviour
{
	/// <summary>
	/// 枠線の数.
	/// </summary>
	private const  int   OUTLINE_COUNT  = 9;
	private const  int   OUTLINE_CENTER = 4;
	
	// --------------------------------------------------------
	// variable

	private TextMesh   ___TextMesh;
	        public TextMesh m_TextMesh {
		get {
			if ( ___TextMesh == null ) {
				___TextMesh = GetComponent<TextMesh>();
			}
			return	___TextMesh;
		}
	}

	/// <summary>
	/// Initialize, the color of the text.(Default White)
	/// </summary>
	public Color Color        = Color.white;
	
	/// <summary>Whether this shadow is.(Default false)</summary>
	public bool  IsShadow     = false;
	/// <summary>Initialize, the color of the shadow.(Default Black)</summary>
	public Color ShadowColor  = Color.black;
	/// <summary>Initialize, the position of the shadow.</summary>
	public Vector2 ShadowOffset = new Vector2(1.0f, -1.0f);
	/// <summary>Component of Text Mesh of shadow.</summary>
	private TextMesh    m_ShadowTextMesh;
	
	/// <summary>Whether this Outline is.(Default false)</summary>
	public bool         IsOutline = false;
	/// <summary>Initialize, the color of the Outline.(Default Black)</summary>
	public Color        OutlineColor = Color.black;
	/// <summary>Initialize, around the position of the outline from the body.</summary>
	public float        OutlineOffset = 1.0f;
	/// <summary>Component of Text Mesh of Outline.</summary>
	private TextMesh[]  m_OutlineTextMesh = new TextMesh[OUTLINE_COUNT];
	/// <summary>Component of GameObject of Outline.</summary>
	private GameObject  m_OutlineList;

	/// <summary>Speech character time.</summary>
	public float    m_CharacterTimeSpan = 0.03f;

	/// <summary>Key name of StringTable.Displays text as is if empty.</summary>
	public string   KeyString           = string.Empty;
	/// <summary>Whether to automatically adjust the size of the text with the Localization.(Default false)</summary>
	public bool     AdjustLocalizeSize  = false;
	/// <summary>Whether you use the line breaks automatically.(Default true)</summary>
	public bool     isAutoLineFeed      = true;
	
	/// <summary>Key name of GameString.</summary>
	public string   m_GameString        = string.Empty;
	
	/// <summary>Strike through.</summary>
	[SerializeField] private bool   m_IsStrikeThrough = false;
	/// <summary>Whether this animation is.(Default false)</summary>
	public bool	useAnimation	= false;
	/// <summary>Prefab of strike through.</summary>
	private exSprite	m_StrikeThrough = null;

	private float       m_baseCharacterSize;
	
	/// <summary>
	/// がけスピーチ用フラグ
	/// </summary>
	public bool         m_SpeechFlag    = false;
	/// <summary>
	/// Speechingフラグ
	/// </summary>
	private bool        m_SpeechingFlag = false;
	/// <summary>
	/// 経過時間
	/// </summary>
	private float       m_TimeSpan;
	/// <summary>
	/// 表示テキスト保存用
	/// </summary>
	private string      m_Text;
	/// <summary>
	/// 表示文字位置
	/// </summary>
	private int         m_TextIndex;
	/// <summary>
	/// 表示終了確認用フラグ
	/// </summary>
	public  static bool m_IsFinished = false;

	/// <summary>Blink texts.</summary>
	private IEnumerator m_BlinkTexts;
	private static float BLINK_TIME      = 0.5f;
	private static float BLINK_WAIT_TIME = 1.0f;
	public  class BlinkParam
	{
		public string text;
		public Color color;
		public float size;
		
		public BlinkParam( string text, Color color, float size )
		{
			this.text = text;
			this.color = color;
			this.size = size;
		}
	}


	public string   text {
		get {
			return	m_TextMesh.text;
		}
		set {
			SetText( value );
		}
	}


	/// <summary>
	/// Reset static member.
	/// </summary>
	public static void ResetStaticValues()
	{
		m_IsFinished = false;
	}

	/// <summary>
	/// called First frame.
	/// </summary>
	private void Start()
	{
		m_baseCharacterSize = m_TextMesh.characterSize;
		// テキスト設定
		if( m_TextMesh != null ){
			m_TextMesh.color = Color;
			m_TextMesh.tabSize = -10.0f;
			UpdateText();
		}

		if (m_GameString.Length > 0)
		{
			SetText(GameString.GetString(m_GameString, true, true));
		}

		// 一文字ずつ表示する機能が使われているかどうか
		if (m_SpeechFlag) {
			SpeechStart();
		}

		if( GetComponent<Animation>() == null )
		{
			useAnimation = false;
		}
	}

	/// <summary>
	/// called every frame.
	/// </summary>
	private void Update()
	{
		if( useAnimation )
		{
			Animation animation = GetComponent<Animation>();
			if( animation != null && animation.isPlaying )
			{
				bool lineFeed = isAutoLineFeed;
				isAutoLineFeed = false;
				_SetText( m_TextMesh.text );
				isAutoLineFeed = lineFeed;
			}
		}
		
		// スピーチ歌
		if (m_SpeechingFlag)
		{
			Speech();
		}
	}

	/// <summary>
	/// reset text.
	/// </summary>
	public void UpdateText()
	{
		if( String.IsNullOrEmpty( KeyString ) == false ){
			SetTextByKeyString( KeyString );
		}else{
			_SetText( m_TextMesh.text );
		}
	}
	
	/// <summary>
	/// Sets the text by key string.
	/// </summary>
	/// <param name="keyString">key of StringTable.</param>
	/// <param name="isAutoLineFeed">Is auto line feed.</param>
	/// <param name="extraText">extra option text.</param>
	public void SetTextByKeyString( string keyString, bool isAutoLineFeed = true, string extraText = "")
	{
		string oText = GameString.GetString( keyString + "_r", false, true );

		// '_r'付きのが存在しているならそれを使う
		if( oText != null ){
			int index;

			// '('が存在している場合、その直前に追加テキストを挿入
			index = oText.IndexOf("(");
			if( 0 <= index ) {
				oText = oText.Insert(index, isAutoLineFeed ? extraText + "\n" : extraText + "");
			}
		}
		// それ以外は通常のキーで取得
		else {
			oText = GameString.GetString(keyString, false, true);

			if( oText == null ){
				oText = keyString;
			}
			oText += extraText;
		}
		
		string text = oText;
		_SetText( text );

		if (AdjustLocalizeSize) {
			int stringLen = GameString.GetStringLength(keyString);
			if (stringLen*2 < text.Length) {
				m_TextMesh.characterSize = m_baseCharacterSize * ((float)(stringLen * 2) / (float)(text.Length));
			}
		}
	}

	/// <summary>
	/// Sets the alpha.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	public void SetAlpha(float alpha)
	{
		if ( alpha < 0 ) {
			alpha = 0;
		}
		
		// 色情報書き換え
		m_TextMesh.color = new Color( m_TextMesh.color.r, m_TextMesh.color.g, m_TextMesh.color.b, alpha );
		
		// タグ中のカラー情報書き換え
		SetTagAlpha( m_TextMesh, alpha );
		
		// 影
		if (IsShadow && m_ShadowTextMesh != null) {
			m_ShadowTextMesh.color = new Color( m_ShadowTextMesh.color.r, m_ShadowTextMesh.color.g, m_ShadowTextMesh.color.b, alpha );
		}
		
		// 縁
		if (IsOutline && m_OutlineList != null) {
			for( int i = 0; i < OUTLINE_COUNT; ++i ){
				if( i != OUTLINE_CENTER ){
					m_OutlineTextMesh[i].color = new Color( m_OutlineTextMesh[i].color.r, m_OutlineTextMesh[i].color.g, m_OutlineTextMesh[i].color.b, alpha );
				}
			}
		}
	}

	/// <summary>
	/// Sets the color.
	/// </summary>
	/// <param name="color">Color.</param>
	public void SetColor( Color color)
	{
		m_TextMesh.color = color;
		Color = color;
	}

	/// <summary>
	/// Sets the size of the character.
	/// </summary>
	/// <param name="characterSize">CharacterSize.</param>
	public void SetCharacterSize( float characterSize )
	{
		m_TextMesh.characterSize = characterSize;
	}

	/// <summary>
	/// 文字の行間を設定
	/// </summary>
	/// <param name="lineSpacing">Line spacing</param>
	public void SetLineSpacing( float lineSpacing )
	{
		m_TextMesh.lineSpacing = lineSpacing;
	}

	/// <summary>
	/// タグの中のカラーコードを変化させる
	/// </summary>
	/// <param name="textMesh">Text mesh.</param>
	/// <param name="alpha">Alpha.</param>
	public void SetTagAlpha(TextMesh textMesh, float alpha)
	{
		string startTag  = "<color";
		string separator = ">";
		string endTag    = "</color>";
		string alphaParam = ((int)(255.0f * alpha)).ToString("x");
		alphaParam = (alphaParam.Length == 1)? "0" + alphaParam: alphaParam;

		int tagIndex = textMesh.text.IndexOf( startTag );
		while( 0 <= tagIndex )
		{
			int separatorIndex = textMesh.text.IndexOf(separator,tagIndex) - tagIndex;
			if( separatorIndex == 16 )
			{
				textMesh.text = textMesh.text.Insert( textMesh.text.IndexOf( startTag, tagIndex ) + 15, alphaParam );
			}
			else if( separatorIndex == 18 )
			{
				textMesh.text = textMesh.text.Remove( textMesh.text.IndexOf( startTag, tagIndex ) + 15, 2 );
				textMesh.text = textMesh.text.Insert( textMesh.text.IndexOf( startTag, tagIndex ) + 15, alphaParam );
			}
			int endIndex = textMesh.text.IndexOf( endTag, tagIndex ) + endTag.Length;
			if (endIndex < textMesh.text.Length) tagIndex = textMesh.text.IndexOf( startTag, endIndex );
			else break;
		}
	}

	/// <summary>
	/// Adjusts the size of the width text.
	/// </summary>
	/// <param name="width">Width.</param>
	/// <param name="maxCharacterSize">Max character size.</param>
	public void AdjustWidthTextSize( float width, float maxCharacterSize )
	{
		m_TextMesh.characterSize = Mathf.Min(width / m_TextMesh.text.Length * 0.27f, maxCharacterSize);
		// 影縁の文字サイズを変更する
		_SetShadow();
		_SetOutline();
	}
	
	/// <summary>
	/// Sets the text.
	/// </summary>
	/// <param name="text">Text.</param>
	public void SetText( string text )
	{
		_StopBlink();
		_SetText( text );
	}

	private void _SetText( string text )
	{
		if (isAutoLineFeed) {
			text = AutoLineFeed(text);
		}

		// 文章を表示する
		m_TextMesh.color = Color;
		m_TextMesh.text = text;
		
		// 影をつける( まえもって SetFontType でフォントを指定しておかないとフォントが違って表示される )
		_SetShadow();
		
		// 縁をつける
		_SetOutline();
		
		// 取り消し線
		_SetStrikeThrough();
	}

	/// <summary>
	/// Sets the shadow.
	/// </summary>
	private void _SetShadow()
	{
		if (IsShadow == true) {
			if ( m_ShadowTextMesh == null
				|| m_ShadowTextMesh is TextMesh == false ) {
				if (transform.FindChild("Shadow")==null) {
					// Initialize.
					m_ShadowTextMesh = new GameObject("Shadow").AddComponent<TextMesh> ();
					m_ShadowTextMesh.transform.parent = this.transform;
					m_ShadowTextMesh.transform.localPosition = new Vector3(ShadowOffset.x, ShadowOffset.y, 0.1f);
					m_ShadowTextMesh.transform.localScale = new Vector3(1,1,1);
				}else{
					m_ShadowTextMesh = (transform.FindChild("Shadow").GetComponent<TextMesh>()); 
				}
			}
			
			// Copy initial data from Shadow.
			SetShadowText(text);
		}
	}

	/// <summary>
	/// Sets the outline.
	/// </summary>
	private void _SetOutline()
	{
		if (IsOutline == true) {
			if (m_OutlineList == null) {
				// Initialize.
				if (transform.FindChild("OutlineList") == null) {
					
					m_OutlineList = new GameObject("OutlineList");
					
					m_OutlineList.transform.parent = this.transform;
					m_OutlineList.transform.localPosition = Vector3.zero;
					m_OutlineList.transform.localScale = Vector3.one;
					m_OutlineList.transform.localEulerAngles = Vector3.zero;
					
					m_OutlineList.layer = m_TextMesh.gameObject.layer;
					
					float textMeshX = -OutlineOffset;
					float textMeshY = -OutlineOffset;
					
					for (int i = 0; i < OUTLINE_COUNT; ++i) {
						if ( i != OUTLINE_CENTER) {
							m_OutlineTextMesh[i] = new GameObject("Outline_"+i).AddComponent<TextMesh>();
							m_OutlineTextMesh[i].transform.parent = m_OutlineList.transform;
							m_OutlineTextMesh[i].transform.localPosition = new Vector3( textMeshX, textMeshY, 0.1f );
							m_OutlineTextMesh[i].transform.localScale = Vector3.one;
							m_OutlineTextMesh[i].transform.localEulerAngles = Vector3.zero;
						}
						
						textMeshX += OutlineOffset;
						
						if ((i % 3) == 2) {
							textMeshX = -OutlineOffset;
							textMeshY += OutlineOffset;
						}
					}
				} else {
					// 再設定
					m_OutlineList = transform.FindChild("OutlineList").gameObject;
					for (int i = 0; i < OUTLINE_COUNT; ++i ){
						if( i != OUTLINE_CENTER) {
							m_OutlineTextMesh[i] = (m_OutlineList.transform.FindChild("Outline_"+i).GetComponent<TextMesh>()); 
						}
					}
				}
			}
			SetOutlineText(text);
		}
	}

	/// <summary>
	/// 取り消し線を設定
	/// </summary>
	private void _SetStrikeThrough(){
		// イメージ
		if( !m_IsStrikeThrough ){
			return;
		}
		
		if( m_StrikeThrough == null ){
			m_StrikeThrough = GameObject.Instantiate( TextMeshStaticResource.GetInstance().StrikeThroughPrefab );
			m_StrikeThrough.transform.parent          = this.transform;
			m_StrikeThrough.transform.localPosition   = new Vector3( 0, 0, -0.1f );
			m_StrikeThrough.transform.localScale      = Vector3.one;
			m_StrikeThrough.transform.localEulerAngles= Vector3.zero;
			m_StrikeThrough.gameObject.layer          = m_TextMesh.gameObject.layer;
		}
		
		StrikeUtil.Set( m_StrikeThrough, this.m_TextMesh.text.Length, this.m_TextMesh.characterSize );
	}


	/// <summary>
	/// Sets the shadow text.
	/// </summary>
	/// <param name="text">Text.</param>
	private void SetShadowText( string text ) {
		m_ShadowTextMesh.text		     = RemoveColorTagText(text);
		m_ShadowTextMesh.font			 = m_TextMesh.font;
		m_ShadowTextMesh.fontSize		 = m_TextMesh.fontSize;
		m_ShadowTextMesh.characterSize	 = m_TextMesh.characterSize;
		m_ShadowTextMesh.GetComponent<Renderer>().material = m_TextMesh.font.material;
		m_ShadowTextMesh.anchor			 = m_TextMesh.anchor;
		m_ShadowTextMesh.alignment		 = m_TextMesh.alignment;
		m_ShadowTextMesh.color			 = ShadowColor;
		m_ShadowTextMesh.lineSpacing	 = m_TextMesh.lineSpacing;
		m_ShadowTextMesh.gameObject.layer= m_TextMesh.gameObject.layer;
	}

	/// <summary>
	/// Sets the outline text.
	/// </summary>
	/// <param name="text">Text.</param>
	private void SetOutlineText( string text )
	{
		for (int i = 0; i < OUTLINE_COUNT; ++i) {
			if ( i != OUTLINE_CENTER ) {
				m_OutlineTextMesh[i].text		         = RemoveColorTagText( text );
				m_OutlineTextMesh[i].font			     = m_TextMesh.font;
				m_OutlineTextMesh[i].fontSize		     = m_TextMesh.fontSize;
				m_OutlineTextMesh[i].characterSize	     = m_TextMesh.characterSize;
				m_OutlineTextMesh[i].GetComponent<Renderer>().material  = m_TextMesh.font.material;
				m_OutlineTextMesh[i].anchor			     = m_TextMesh.anchor;
				m_OutlineTextMesh[i].alignment		     = m_TextMesh.alignment;
				m_OutlineTextMesh[i].color			     = OutlineColor;
				m_OutlineTextMesh[i].lineSpacing	     = m_TextMesh.lineSpacing;
				m_OutlineTextMesh[i].gameObject.layer	 = m_TextMesh.gameObject.layer;
			}
		}
	}
	
	/// <summary>
	/// Destroies a shadow and an outline.
	/// </summary>
	/// <param name="text">Text.</param>
	public void DestroyOption( string text ) {
		if (transform.FindChild("Shadow") != null) {
			m_ShadowTextMesh = null;
			Destroy(transform.FindChild("Shadow").gameObject);
		}
		
		if (transform.FindChild("OutlineList")!=null) {
			m_OutlineList = null;
			Destroy(transform.FindChild("OutlineList").gameObject);
		}
		_SetText( text );
	}


#region "speech"

	/// <summary>
	/// 一文字ずつ表示する処理を開始する
	/// </summary>
	public void SpeechStart()
	{
		m_TimeSpan		= Time.time;
		m_TextIndex  	= 0;
		m_Text			= m_TextMesh.text;
		m_TextMesh.text = string.Empty;
		m_IsFinished    = false;
		m_SpeechingFlag = true;
	}

	/// <summary>
	/// 一文字ずつ表示する処理
	/// </summary>
	public void Speech()
	{
		if (m_TextMesh == null || m_Text == null || m_Text.Length <= 0) {
			return;
		}

		if (Time.time - m_TimeSpan <= m_CharacterTimeSpan) {
			return;
		}

		if (m_TextIndex <= m_Text.Length) {
			// 経過時間リフレッシュ
			m_TimeSpan = Time.time;

			// カラー手動付け対応
			string startTag  = "<color";
			string endTag    = "</color>";
			int tagIndex     = 0;
			int tagStartFlag = 0;
			int tagEndFlag   = 0;

			while( (tagIndex = m_Text.IndexOf(startTag, tagStartFlag)) != -1 && tagIndex <= m_TextIndex ) {
				tagStartFlag = tagIndex + startTag.Length + 1;
				tagEndFlag ++;
			}

			tagStartFlag = 0;
			while( tagStartFlag < m_Text.Length
				&& (tagIndex = m_Text.IndexOf(endTag, tagStartFlag)) != -1 && tagIndex <= m_TextIndex ) {
				tagStartFlag = tagIndex + endTag.Length + 1;
				tagEndFlag --;
			}

			// カラー情報の間に来た時の処理
			// カラータグの開始直後の場合はタグの終わり位置へ移動
			if (m_Text.IndexOf(startTag, m_TextIndex) == m_TextIndex) {
				while (m_TextIndex < m_Text.Length && m_Text[m_TextIndex] != '>') {
					m_TextIndex ++;
				}
			}
			// カラータグの終了直後だったら終わり直後へ移動
			else if (m_Text.IndexOf(endTag, m_TextIndex) == m_TextIndex) {
				m_TextIndex += endTag.Length;
			}

			if (m_TextIndex < m_Text.Length) {
				m_TextIndex ++;
			}

			// テキストを表示
			string displayText = m_Text.Substring(0, m_TextIndex);
			if (tagEndFlag != 0) {
				displayText += endTag;
			}
			m_TextMesh.text = displayText;

			// 表示し終わったら
			if (m_TextIndex == m_Text.Length) {
				// 終了フラグON
				m_IsFinished = true;
				m_SpeechingFlag = false;
			}
		} else {
			// 終了フラグON
			m_IsFinished = true;
		}
	}

	/// <summary>
	/// 一文字ずつ表示する処理を停止させ指定した文章にする
	/// </summary>
	public void SpeechFinish()
	{
		m_TextIndex  = m_Text.Length;
		m_TimeSpan   = 0.0f;
		Speech();
		m_SpeechingFlag = false;
		m_IsFinished    = true;
	}
#endregion

	/// <summary>
	/// カラーコードを排除したテキストを返す（影/縁に使用する想定）
	/// </summary>
	/// <returns>The colored text.</returns>
	/// <param name="text">Text.</param>
	public string RemoveColorTagText( string text )
	{
		string startTag  = "<color";
		string separator = ">";
		string endTag    = "</color>";

		// <color=#FFFF00FF> などを排除
		text = text.Replace(endTag,		string.Empty);
		while( text.IndexOf(startTag) != -1) {
			text = text.Remove( text.IndexOf(startTag), text.IndexOf(separator) - text.IndexOf(startTag) + 1 );
		}

		return	text;
	}
	
	/// <summary>
	/// 行数を返す
	/// </summary>
	/// <returns>The text line count.</returns>
	public int GetTextLineCount()
	{
		return	m_TextMesh.text.Length - m_TextMesh.text.Replace("\n", string.Empty).Length;
	}

	/// <summary>
	/// Sets the enable.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void SetEnable(bool enable)
	{
		// TextMesh
		GetComponent<MeshRenderer>().enabled = enable;
		
		// Children
		_SetEnable( this.transform, enable );
	}

	/// <summary>
	/// Sets the enable reflects children.
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	private void _SetEnable( Transform parent, bool enable )
	{
		foreach( Transform child in parent ){
			MeshRenderer renderer = child.GetComponent<MeshRenderer>();
			if( renderer != null ){
				renderer.enabled = enable;
			}
			_SetEnable( child, enable );
		}
	}

	/// <summary>
	/// Autos the line feed.
	/// </summary>
	/// <returns>The line feed.</returns>
	/// <param name="text">Text.</param>
	private string AutoLineFeed( string text ){
		int AUTO_LINEFEED_NUM = 12;
		int CURRENT_LINEFEED = 1;	// 現在の改行回数
		string LINEFEED = "\n";	// 改行文字
		
		// 言語インデックスが0の場合は改行しない
		if(Property.LanguageIndex == 0){
			return text;
		}
		
		// テキストの長さが設定を超えている間改行を挿入
		while(true){
			int stringNum = AUTO_LINEFEED_NUM * CURRENT_LINEFEED + (CURRENT_LINEFEED - 1) * LINEFEED.Length;
			if(text.Length > stringNum){
				text = text.Insert(stringNum, LINEFEED);
			}else{
				break;
			}
			
			CURRENT_LINEFEED++;
		}

		return text;
	}

	/// <summary>
	/// 文字列をループして表示
	/// </summary>
	/// <param name="stringList">表示する文字と色の配列</param>
	public void StartBlink( List<BlinkParam> stringList )
	{
		_StopBlink();
		_SetText( stringList[0].text );
		SetColor( stringList[0].color );
		SetCharacterSize( stringList[0].size );
		m_BlinkTexts = _BlinkTexts( stringList );
		// ゲームオブジェクトがアクティブならcoroutine開始
		if( gameObject.activeInHierarchy == true ){
			StartCoroutine( m_BlinkTexts );
		}
	}

	/// <summary>
	/// ループを停止
	/// </summary>
	private void _StopBlink()
	{
		if( m_BlinkTexts != null )
		{
			StopCoroutine( m_BlinkTexts );
			m_BlinkTexts = null;
		}
	}
	
	private IEnumerator _BlinkTexts( List<BlinkParam> stringList ){
		float nowTime = 0.0f;
		float maxTime = 0.0f;
		int nowIndex = 0;
		int maxIndex = stringList.Count;
		while( true ){
			// 待機中
			nowTime = 0.0f;
			maxTime = BLINK_WAIT_TIME;
			while( nowTime < maxTime ){
				nowTime += Time.deltaTime;
				yield return null;
			}
			// 文字を消す
			nowTime = 0.0f;
			maxTime = BLINK_TIME;
			while( nowTime < maxTime ){
				nowTime += Time.deltaTime;
				SetColor( new Color( stringList[nowIndex].color.r, stringList[nowIndex].color.g, stringList[nowIndex].color.b, Mathf.Lerp( 1.0f, 0.0f, nowTime / maxTime ) ) );
				yield return null;
			}
			SetColor( new Color( stringList[nowIndex].color.r, stringList[nowIndex].color.g, stringList[nowIndex].color.b, 0 ) );
			// 文字を次の物にする
			nowIndex = (nowIndex + 1 != maxIndex)? nowIndex + 1: 0;
			SetColor( new Color( stringList[nowIndex].color.r, stringList[nowIndex].color.g, stringList[nowIndex].color.b, 0 ) );
			_SetText( stringList[nowIndex].text );
			SetCharacterSize( stringList[nowIndex].size );
			// 文字を表示
			nowTime = 0.0f;
			maxTime = BLINK_TIME;
			while( nowTime < maxTime ){
				nowTime += Time.deltaTime;
				SetColor( new Color( stringList[nowIndex].color.r, stringList[nowIndex].color.g, stringList[nowIndex].color.b, Mathf.Lerp( 0.0f, 1.0f, nowTime / maxTime ) ) );
				yield return null;
			}
		}
	}
}
