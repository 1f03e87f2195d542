/*
 * Shows the reward summary built by PresentBoxDialog.SetPresentData as localized item names with
 * counts, one per line and at most five. Long lines get a smaller font, and the heading depends on
 * whether the five-line limit was reached. Closing passes CheckPresentBox to CloseDialog, and
 * FinishClose saves the game before deactivating.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class PresentGetDialog : DialogBase
{
	[SerializeField]
	private TextMeshHelper m_ItemText;
	[SerializeField]
	private TextMeshHelper m_GetText;

	public void SetItemText(List<PresentBoxDialog.AcceptedItem> itemInfoList)
	{
		StringBuilder builder = new StringBuilder();
		var maxCharCount = 0;
		var isManyType = false;
		var typeCount= 0;
		foreach(var item in itemInfoList)
		{
			var itemText =GetItemCountText(GameString.GetString(ItemNameCache.ToStringCache(item.item)), item.count);

			builder.Append(itemText).Append("\n");
			maxCharCount = Mathf.Max(maxCharCount, itemText.Length);
			typeCount ++;

			// Stops at the fifth line, so later items are never listed, and exactly five items
			// also count as many.
			if(typeCount >= 5){
				isManyType = true;
				break;
			}
		}

		m_ItemText.SetText(builder.ToString());

		// Any line of 17 or more characters switches the whole text to size 9.
		if(maxCharCount >= 9+8){
		   m_ItemText.m_TextMesh.characterSize = 9;
		}else{
			m_ItemText.m_TextMesh.characterSize = 11;
		}

		if(isManyType){
			m_GetText.SetTextByKeyString("PRESENT_GET_MANY");
		}else{
			m_GetText.SetTextByKeyString("PRESENT_GET_LITTLE");
		}
	}

	string GetItemCountText(string itemText, int count)
	{
		// A count of 1 shows the bare name; any other count appends " xN", e.g. "Name x3".
		if(count == 1){
			return itemText;
		}
		
		return new StringBuilder().Append(itemText).Append(" x").Append(count).ToString();
	}
	
	public override void ButtonReleased( ButtonManager iButton )
	{
		switch(iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(base.name, GameController.sInstance.CheckPresentBox);
				break;
		}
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
		GameController.SaveAll();
		this.gameObject.SetActive(false);
	}

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
