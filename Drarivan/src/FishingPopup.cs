/*
 * Shows a bait-choice popup placed over a world position. Open fills the buttons with unlocked
 * baits in SortId order, each with its icon and owned count. ButtonReleased sends presses back
 * through the caller's select and close callbacks, and the static IsOpening flag tells whether a
 * popup is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 釣り場で餌を選ぶ吹き出し
/// </summary>
public class FishingPopup : MonoBehaviour
{
	// 餌ボタン（子に"Item"(ItemIconSprite)と"Count"(TextMeshHelper)）
	[SerializeField] private ButtonManager[] m_Buttons = new ButtonManager[0];

	private Func<ItemList, bool>	m_OnSelect;
	private Action					m_OnClose;
	private List<ItemList>			m_Baits = new List<ItemList>();

	public static bool IsOpening { get; private set; }

	/// <summary>
	/// 解禁済みの餌を並べ、ワールド座標の位置に開く
	/// </summary>
	public void Open(Vector3 worldPosition, Func<ItemList, bool> onSelect, Action onClose, bool playAnimation)
	{
		m_OnSelect	= onSelect;
		m_OnClose	= onClose;

		// Maps the world point to the screen, then into the UI camera's world space, and keeps the
		// popup's own z.
		Vector3 screenPos = GameCamera.Get().WorldToScreenPoint(worldPosition);
		Vector3 uiPos = UICamera.Get().ScreenToWorldPoint(screenPos);
		transform.position = new Vector3(uiPos.x, uiPos.y, transform.position.z);

		m_Baits = FishingController.sInstance.fishBaitParam.Params
			.Where(p => FishingController.IsUnlockBait(p.ObjectName) && EL_Singleton<FunctionController>.GetInstance().IsFunctionUnlocked(GameController.GetItemParam(p.ObjectName).FunctionType))
			.OrderBy(p => p.SortId)
			.Select(p => p.ObjectName)
			.ToList();
		// Buttons beyond the bait count are hidden, and baits beyond the button count get no
		// button. Each used button calls ButtonReleased on this object by name, with its index as
		// ButtonNo into m_Baits.
		for (int i = 0; i < m_Buttons.Length; i++)
		{
			ButtonManager button = m_Buttons[i];
			bool isUse = i < m_Baits.Count;
			button.gameObject.SetActive(isUse);
			if (!isUse) continue;
			button.ButtonNo = i;
			button.CallBackClass = gameObject;
			button.MethodToInvoke = "ButtonReleased";
			button.transform.FindChild("Item").GetComponent<ItemIconSprite>().SetSprite(m_Baits[i]);
			button.transform.FindChild("Count").GetComponent<TextMeshHelper>().SetText(UIController.GetItemCountText(PlayerController.GetItemCount(m_Baits[i])));
		}

		gameObject.SetActive(true);
		IsOpening = true;
		Animation anim = GetComponent<Animation>();
		if (playAnimation && anim != null && anim["OpenPopUp"] != null)
		{
			// Starts at zero scale so the open animation can grow it. Without the animation the
			// popup appears at full size at once.
			transform.localScale = Vector3.zero;
			anim.Play("OpenPopUp");
		}
		else
		{
			transform.localScale = Vector3.one;
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);
		IsOpening = false;
	}

	/// <summary>
	/// 餌を選べたら閉じる。"CloseButton"か外側のタップでも閉じる
	/// </summary>
	public void ButtonReleased(ButtonManager iButton)
	{
		if (iButton.name == "CloseButton")
		{
			Close();
			if (m_OnClose != null)
			{
				m_OnClose();
			}
			return;
		}
		int index = iButton.ButtonNo;
		if (index < 0 || index >= m_Baits.Count) return;
		// Closes when there is no select callback or when the callback returns true. A false
		// result keeps the popup open for another pick.
		if (m_OnSelect == null || m_OnSelect(m_Baits[index]))
		{
			Close();
		}
	}
}
