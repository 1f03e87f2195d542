using UnityEngine;

/// <summary>
/// その他のログインボーナスページ送りダイアログ
/// </summary>
public class AddLoginBonusDialog : DialogBase
{
	/// <summary>アイテムアイコン</summary>
	public exSprite m_ItemIcon;

	/// <summary>アイテム名</summary>
	public TextMesh m_ItemName;

	/// <summary> ログインボーナス情報 </summary>
	public LoginBonusModel m_LoginBonusModel;

	/// <summary> アイコンのインデックス </summary>
	public int m_IconSpriteIndex;

	/// <summary>アイテムアイコン</summary>
	public exAtlas m_MainAtlas;

	/// <summary>
	/// Start処理最初(生成時)
	/// </summary>
	protected override void StartOpen() {
		Debug.Log("STARTOPENADDLOGINBONUS");
		// m_IconSpriteIndex doubles as the item type and the atlas sprite index, so both must
		// agree for the icon shown.
		SetIconSprite((LoginBonusDialog.ItemType) m_IconSpriteIndex);
	}

	/// <summary>
	/// ダイアログをオープンする
	/// </summary>
	protected override void Open()
	{
	}

	/// <summary>
	/// Dialogのオープン処理が終わった
	/// </summary>
	protected override void FinishOpen()
	{
	}

	/// <summary>
	/// Dialogのオープンアニメーションが終わってから判定
	/// </summary>
	protected override void Opened()
	{
		CheckTouch();
	}

	/// <summary>
	/// ダイアログを閉じるとき
	/// </summary>
	protected override void StartClose()
	{
	}

	/// <summary>
	/// Dialogが閉じる瞬間
	/// </summary>
	protected override void Close()
	{
	}

	/// <summary>
	/// Dialogがとじたとき
	/// </summary>
	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}

	public void ButtonPressed(ButtonManager iButton)
	{
    }

	/**
	 * \brief ボタンが離されたときの処理
	 * \param iButton 離されたボタン
	 */
	public  void ButtonReleased(ButtonManager iButton)
	{
		Debug.Log("RELEASED BUTTON : " + iButton.name);

		switch(iButton.name)
		{
			// Tapping the collider box anywhere closes the dialog; there is no other button
			// handling.
			case "ColliderBox":
			{
				UIController.CloseDialog(name);
			}
			break;
		}
	}

	/// <summary>
	/// ダイアログ上のSpriteの処理
	/// </summary>
	/// <param name="itemType">アイテムの種類</param>
	private void SetIconSprite(LoginBonusDialog.ItemType itemType)
	{
        // CATID items keep whatever sprite the icon already has.
        if (itemType == LoginBonusDialog.ItemType.CATID)
        {
            return;
        }

		Debug.Log("INDEX : " + m_IconSpriteIndex);
		// The icon's own atlas is used, not m_MainAtlas.
		m_ItemIcon.SetSprite(m_ItemIcon.atlas, m_IconSpriteIndex);
	}

	private void BackButtonLogic()
	{
	}

	/// <summary>
	/// インベントリにいても表示するかどうか
	/// </summary>
	/// <returns>表示するかどうか</returns>
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
