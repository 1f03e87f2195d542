using UnityEngine;

public class EaselIcon : CommonIcon
{

	//チェックボックス
	[SerializeField]
	private GameObject m_checkIcon = null;

	//ヘルプ文
	[SerializeField]
	private TextMeshHelper m_helpText = null;

	override protected void OnInitialized()
	{
		EaselView view = m_parent.Parent.GetComponent<EaselView>();
		if(view != null)
		{
			SetCheck(ItemID == view.GetSelectedEaselID());
			
			ItemListParam.InnerClass param = GameController.GetItemParam(ItemID);
			if (param != null && param.CopyRightType != CopyRightType.NONE && param.m_GameStringCopyRight.Length > 0)
			{
				SetHelpTextGameString(param.m_GameStringCopyRight);
			}
		}
	}

	public void SetCheck(bool isCheck)
	{
		m_checkIcon.SetActive(isCheck);
	}

	//ゲーム文言で設定
	public void SetHelpTextGameString(string identifier)
	{
		// Icons without a help text object skip the text and do not fail.
		if (m_helpText == null)
		{
			return;
		}
		m_helpText.SetText(GameString.GetString(identifier, false, true));
	}
}
