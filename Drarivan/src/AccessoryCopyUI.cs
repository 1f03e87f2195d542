/*
 * While open, each mouse-button release casts a ray from the main camera. A hit normal cat loses
 * all its accessories and gets the dialog's owned list, then a tap sound plays and a save is
 * queued for the next frame. OpenUI must come first, since Update does nothing while m_Dialog is
 * null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 着せ替えのコピー画面。ショップで組んだコーディネートのうち持っているものを、マップでタップしたネコに着せる。
/// 終了ボタンでショップへ戻る。
/// </summary>
public class AccessoryCopyUI : MonoBehaviour
{
	public static AccessoryCopyUI sInstance;

	private AccessoryDialogBase m_Dialog;
	private List<Accessory> m_Accessories = new List<Accessory>();

	void Awake()
	{
		sInstance = this;
		// Hiding itself here makes the screen start closed; OpenUI shows it again.
		gameObject.SetActive(false);
	}

	public void OpenUI(AccessoryDialogBase dialog)
	{
		m_Dialog = dialog;
		// 持っていない（試着しただけの）アクセサリは着せない
		m_Accessories = dialog.GetAccessoriesList().FindAll(a => 0 < PlayerController.GetItemCount(a.wearAccessoryInfo.ToItemList()));
		gameObject.SetActive(true);
	}

	public void CloseUI()
	{
		m_Dialog = null;
		m_Accessories.Clear();
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (m_Dialog == null || !Input.GetMouseButtonUp(0))
		{
			return;
		}
		Ray ray = GameController.sInstance.m_MainCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (!Physics.Raycast(ray, out hit))
		{
			return;
		}
		Character chara = hit.transform.GetComponent<Character>();
		// 島のふつうのネコだけに着せる
		if (chara == null || !chara.IsNormal())
		{
			return;
		}
		CharacterAccessoryManager accessory = chara.GetComponent<CharacterAccessoryManager>();
		if (accessory == null)
		{
			return;
		}
		// Clearing first makes the cat wear exactly the filtered list instead of mixing it with
		// what it already had.
		accessory.UnSetAccessoryAll();
		accessory.SetAccessories(m_Accessories, true);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
		AutoSave.SaveWhenNextFrame();
	}

	public void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
			case "FinishButton":
				if (m_Dialog != null)
				{
					// ショップ側が CloseAccessoryCopyUI を呼んでこちらを閉じる
					m_Dialog.OnFinishCopy();
				}
				break;
		}
	}
}
