/*
 * Reads text from the on-screen touch keyboard, cleans it and shows it on a child TextMesh. Open
 * stores a completion callback and starts a coroutine that opens the keyboard prefilled with
 * InputText and polls until it is done. Close then trims the text, strips surrogate pairs, caps
 * the length, updates the display and fires the callback once. The validation helpers read the
 * displayed TextMesh text, not InputText.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;


public class Keyboard : MonoBehaviour
{
	[Serializable]
	public class OpenInfo
	{
		public TouchScreenKeyboardType type;
		public bool secure;
		/// <summary>
		/// Maximum number of kept characters; with the default 1, only the first character survives
		/// Close.
		/// </summary>
		public int text_length_max = 1;
		/// <summary>
		/// Display limit; zero or less shows the full text.
		/// </summary>
		public int text_trimming_size;
	}
	
	public enum RESULT
	{
		SUCCESS			= 1,
		ERROR_SPACE_ONLY = -1,
	}
	
	
	public OpenInfo		info;
	public string		InputText;
	
	private	Action<RESULT, string> m_OnCompleteHandle;
	private TextMesh m_cachedTextMesh;
	
	public void Start()
	{
		this.m_cachedTextMesh = GetComponentInChildren<TextMesh>();
	}
	
	public void Open(Action<RESULT, string> onCompleteHandle)
	{
		this.m_OnCompleteHandle = onCompleteHandle;
		StartCoroutine( this.InputInviteCode() );
	}
	
	private IEnumerator InputInviteCode()
	{
		var key = TouchScreenKeyboard.Open( this.InputText, this.info.type, false, false, this.info.secure );
		while (!key.done) {
			yield return new WaitForEndOfFrame();
		}
		this.Close( key.text );
	}

	/**
	 *	サロゲートペアエリアの文字列を置換する
	 *	
	 *	@param source 検索を行う文字列
	 *	@param newValue 置換後文字列
	 *
	 *	@returns 置換後の文字列
	 */
	private string ReplaceSurrogateChar( string source, string newValue ){
		// At the first surrogate, the two-char pair is replaced and the search restarts from the
		// start of the new string. For example, "a", a surrogate pair, then "b", with an empty
		// replacement, becomes "ab".
		for( int i = 0; i < source.Length; ++i )
		{
			if( char.IsSurrogate( source, i ) ){
				source = source.Remove( i, 2 );
				source = source.Insert( i, newValue );
				// 置換を行ったらインデックスのズレを直すため再帰する
				return ReplaceSurrogateChar( source, newValue );
			}else{
				continue;
			}
		}
		return source;
	}
	
	public void Close( string text )
	{
		//前後の空白を取る
		text = text.Trim();
		// サロゲートペア文字の処理
		text = ReplaceSurrogateChar( text, string.Empty ); // 空文字分だけ指定文字削除
		//上限文字に切る文字数よりも入力された文字数が上回っていた場合は切る
		//足りなかったらそのままにして、とりあえずNULL参照になる事だけ防いでおく
		text = text.Substring( 0, Mathf.Min( text.Length, this.info.text_length_max ) );

		RESULT result = RESULT.SUCCESS;
		
		this.InputText = text;

		if( this.m_cachedTextMesh != null ){
			// Secure input is masked with one asterisk per kept character.
			this.m_cachedTextMesh.text = this.info.secure? new String( '*', text.Length ):InputText;
		}

		// Trims only the display, to text_trimming_size characters including the ellipsis: a size
		// of 5 with 8 characters shows 4 characters plus the ellipsis.
		if( this.info.text_trimming_size > 0 && this.info.text_trimming_size < text.Length ) {
			this.m_cachedTextMesh.text = this.m_cachedTextMesh.text.Substring( 0, this.info.text_trimming_size-1 );
			this.m_cachedTextMesh.text += "…"; 
		}

		if( this.m_OnCompleteHandle != null ){
			this.m_OnCompleteHandle( result, text );
			// Cleared so that the callback fires once per Open.
			this.m_OnCompleteHandle = null;
		}
	}
	
	public bool IsEmpty()
	{
		//文字数を０と比較
		return this.m_cachedTextMesh.text.Length == 0;
	}

	public bool IsCheckLength()
	{
		//文字数を０と比較
		return this.m_cachedTextMesh.text.Length == 0;
	}

	/// <summary>
	/// Returns true when the displayed length is outside [min, max]. With max omitted, the length
	/// must equal min exactly, so CheckLength(4) is true for 3 or 5 characters.
	/// </summary>
	public bool CheckLength( int min, int max = -1 )
	{
		//文字数が最小未満か、最大を超えているか判断
		if( max == -1 ) {
			max = min;
		}
		return !( min <= this.m_cachedTextMesh.text.Length && this.m_cachedTextMesh.text.Length <= max );
	}

	public bool CheckAlpabet()
	{
		// The * quantifier lets an empty text match, while asterisk masking makes non-empty secure
		// text fail.
		Regex regex = new Regex( "^[a-zA-Z0-9_]*$" );
		return regex.IsMatch( this.m_cachedTextMesh.text );
	}
	
	public string GetText()
	{
		return this.InputText;
	}
	
	public void SetText( string text )
	{
		this.m_cachedTextMesh.text = text;
	}
	
	public void Clear()
	{
		// Looks the TextMesh up again rather than using the cached one, so it also works before
		// Start has run.
		TextMesh textMesh = GetComponentInChildren<TextMesh>();
		if( textMesh != null ) {
			textMesh.text = string.Empty;
		}
		this.InputText = string.Empty;
	}
}
