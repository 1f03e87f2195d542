/*
 * Confirmation dialog for extending a field at a given money and cat coin cost. Setup stores both
 * costs and a completion callback, then lays out a row for each positive cost. The consume button
 * checks both balances. On any shortage it opens a caution dialog and keeps this dialog open;
 * otherwise it reports true and closes. The close button reports false and closes.
 */
using UnityEngine;

public class ExtendField2Dialog : DialogBase
{
	#region members

	// Priceを表示するだけのダイアログ
	// 購入はしない
	[SerializeField] private TextMeshHelper m_PriceFont;
	[SerializeField] private TextMeshHelper m_catCoinText;
	[SerializeField] private TextMeshHelper m_TitleFont;
	[SerializeField] private TextMeshHelper m_DescriptionFont;
	[SerializeField] private TextMeshHelper m_OKButtonFont;
	[SerializeField] private TextMeshHelper m_NGButtonFont;
	[SerializeField] private exSprite	m_ItemIcon;
	[SerializeField] private Transform m_moneyRoot;
	[SerializeField] private Transform m_catCoinRoot;

	// 必要金額
	private int m_price;

	// 必要ねこコイン
	private int m_catCoin;

	/// <summary>
	/// Receives true when both balances cover the costs and false on close; may be null.
	/// </summary>
	private System.Action<bool> m_onComplete;

	#endregion members

	#region property



	public override bool IsBackgroundEnable()
	{
		return false;
	}

	public override bool IsShowBack()
	{
		return false;
	}

	public override bool IsTouchable()
	{
		return false;
	}
	#endregion property

	protected override void StartOpen()
	{

	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start() {
		// Placement is optional; when present it is bound to the UI camera and repositioned once
		// at start.
		ScreenPlacement placement = GetComponent<ScreenPlacement>();
		if (placement != null) {
			placement.m_Camera = UICamera.Get();
			placement.Reposition();
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		// 閉じるボタン
		switch(iButton.name)
		{
		case "CloseButton":
			if(m_onComplete != null)
			{
				m_onComplete(false);
			}
			UIController.CloseDialog(this.name);
		break;
		case "ConsumeButton":
			var noMoney = new System.Collections.Generic.Dictionary<string, int>();
			var type = CautionDialog.CautionType.NONE;
			// Each shortage is recorded as the missing amount, e.g. a price of 500 with 300 money
			// records LostMoney 200.
			if(PlayerController.GetMoney() < m_price)
			{
				noMoney.Add( "LostMoney", m_price - (int)PlayerController.GetMoney());
				type = CautionDialog.CautionType.SHORTAGE_MONEY;
			}
			if (PlayerController.GetCatCoin() < m_catCoin)
			{
				noMoney.Add("LostCatCoin", m_catCoin - PlayerController.GetCatCoin());
				// Both shortages together select the combined caution type.
				if (type == CautionDialog.CautionType.SHORTAGE_MONEY)
				{
					type = CautionDialog.CautionType.SHORTAGE_MONEY_CATCOIN;
				}
				else
				{
					type = CautionDialog.CautionType.SHORTAGE_CATCOIN;
				}
			}
			if (0 < noMoney.Count && type != CautionDialog.CautionType.NONE)
			{
				UIController.OpenCautionDialog(type, noMoney);
				// Returns without calling the callback, which leaves this dialog open behind the
				// caution.
				return;
			}
			if (m_onComplete != null)
			{
				m_onComplete(true);
			}
			UIController.CloseDialog(this.name);
			break;
		}
	}

	public void Setup(int price, int catCoin, System.Action<bool> _onComplete)
	{
		m_price = price;
		m_catCoin = catCoin;
		m_onComplete = _onComplete;

		// 説明文規定値
		m_DescriptionFont.SetTextByKeyString("EXTENDDESCRIPTION");
		// OKボタン規定値
		m_OKButtonFont.SetTextByKeyString("EXTEND_FIELD_OK");

		m_NGButtonFont.SetTextByKeyString("EXTEND_FIELD_NG");

		SpriteUtility.SetSpriteFromName(m_ItemIcon, "kanban", ItemMaterialType.Default);

		var startPos = new Vector3(-252f, -47f, -1f);
		float currentD = 0f;
		// Rows stack downward from y -47, 70 units apart, and a lone row drops 29 more. With both
		// costs, money sits at -47 and cat coin at -117; with one cost, its row sits at -76.
		if (0 < price)
		{
			if (0 >= catCoin)
			{
				currentD -= 29f;
			}
			string priceNum = Util.Number2StringComma(price);
			// Long formatted prices get a smaller font: 10,000,000 is 10 characters and uses 11,
			// while 1,000,000 uses 12.
			if (10 <= priceNum.Length)
			{
				m_PriceFont.GetComponent<TextMesh>().characterSize = 11;
			}
			else
			{
				m_PriceFont.GetComponent<TextMesh>().characterSize = 12;
			}
			m_moneyRoot.gameObject.SetActive(true);
			m_PriceFont.SetText(Util.Number2StringComma(price));
			m_moneyRoot.localPosition = startPos + Vector3.up * currentD;
			currentD -= 70;
		}

		if (0 < catCoin)
		{
			if (0 >= price)
			{
				currentD -= 29f;
			}
			m_catCoinRoot.gameObject.SetActive(true);
			m_catCoinText.SetText(Util.Number2StringComma(catCoin));
			m_catCoinRoot.localPosition = startPos + Vector3.up * currentD;
			currentD -= 70;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
