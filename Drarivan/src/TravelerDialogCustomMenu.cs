/*
 * Lets the player open the accessory or colour selection for the traveller, but enables the
 * accessory button only when the player holds an accessory. Initialize scans the accessory
 * manager's BodyUp and Head sale lists, parses each name into ItemList and checks the held count,
 * then tints the button and switches its collider to match. A button press runs the closing
 * animation and only then moves the parent dialog to SELECT_ACC or SELECT_COL and hides this menu.
 */
using System;
using UnityEngine;
using Drarivan.Models;

/// <summary>
/// トラベラー お出かけアクセサリーメニュー画面
/// </summary>
public class TravelerDialogCustomMenu : TravelerDialogBase
{
	#region SerializeField
	[SerializeField]
	private MyTravelerDialog m_parent;

	[SerializeField]
	private GameObject m_accessoryButton;

	/// <summary>
	/// Green used for the enabled accessory button; the disabled state uses Color.gray instead.
	/// </summary>
	private readonly Color DEFAULT_BUTTON_COLOR = new Color(86f / 255f, 233f / 255f, 0f / 255f);
	#endregion


	#region PublicMethods
	public override void Initialize()
	{
		if (HasAccessory())
		{
			m_accessoryButton.GetComponent<exSpriteBorder>().color = DEFAULT_BUTTON_COLOR;
			// The collider is toggled with the tint so a greyed-out button also stops taking
			// presses.
			m_accessoryButton.GetComponent<BoxCollider>().enabled = true;
		}
		else
		{
			m_accessoryButton.GetComponent<exSpriteBorder>().color = Color.gray;
			m_accessoryButton.GetComponent<BoxCollider>().enabled = false;
		}
	}
	#endregion

	#region PrivateMethods
	/// <summary>
	/// アクセサリーを持っているかチェック
	/// </summary>
	private bool HasAccessory()
	{

		// Returns on the first held accessory, checking BodyUp before Head; Enum.Parse throws if a
		// sale-list name is not an ItemList member.
		foreach (var item in AccessoryManager.GetInstance().m_SalesList.BodyUp)
		{
			ItemList eItem = (ItemList)Enum.Parse(typeof(ItemList), item);
			if(IsAccessory(eItem) 
			&& 0 < PlayerController.GetItemCount(eItem))
			{
				return true;
			}
		}

		foreach (var item in AccessoryManager.GetInstance().m_SalesList.Head)
		{
			ItemList eItem = (ItemList)Enum.Parse(typeof(ItemList), item);
			if (IsAccessory(eItem)
			&& 0 < PlayerController.GetItemCount(eItem))
			{
				return true;
			}
		}

		return false;
	}

	private bool IsAccessory(ItemList item)
	{
		// NONE is rejected before ItemUtility is asked, so a NONE entry never counts even if held.
		if (ItemList.NONE == item)
		{
			return false;
		}

		if (ItemUtility.IsAccessories(item))
		{
			return true;
		}

        return false;
	}
	#endregion


	#region ButtonMethods
	/// <summary>
	/// トラベラーのパーツを変えるボタンが押されたとき
	/// </summary>
	protected override void OnPressed(ButtonManager btn)
	{
		if (btn.ButtonNo == 0)
		{
			// The state change and deactivation run in the callback that CloseMenu invokes, so the
			// parent switches state only after the MENU_TIME closing step.
			StartCoroutine(CloseMenu(MENU_TIME, () => 
			{
				this.m_parent.ChangeState(MyTravelerDialog.State.SELECT_ACC);
				this.gameObject.SetActive(false);
			}));
		}
		else if (btn.ButtonNo == 1)
		{
			StartCoroutine(CloseMenu(MENU_TIME, () =>
			{
				this.m_parent.ChangeState(MyTravelerDialog.State.SELECT_COL);
				this.gameObject.SetActive(false);
			}));
		}
	}
	#endregion
}
