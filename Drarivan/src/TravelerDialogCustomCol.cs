/*
 * Color page of the traveler dialog. It collects the colors flagged unlocked, marks each one
 * locked if its id is missing from the controller's unlocked-id list, and feeds them to the color
 * controller. A tapped swatch is previewed through SetColor, and pressing any button saves the
 * color and returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class TravelerDialogCustomCol : TravelerDialogBase {
	[SerializeField] MyTravelerDialog m_parent;
	[SerializeField] TravelerColorController m_colorController;

	float m_scrollPosY = 0.0f;
	Color m_tempColor;

	List<TravelerController.ColorData> m_colorList = new List<TravelerController.ColorData>();

	//---------------------------------------------------------------------
	public override void Initialize() {
		m_tempColor = m_parent.GetColor();

		m_colorController.Initialize(this);

		UpdateEnableColors();

		// ロックを含めて取得
		List<int> unlock = EL_Singleton<TravelerController>.GetInstance().GetUnlockedColor();

		m_colorController.ResetColorList();
		for (int i = 0; i < m_colorList.Count; i++) {
			TravelerController.ColorData color = m_colorList[i];
			// m_colorList holds only entries flagged unlocked, so the lock shown here comes from
			// the separate id list.
			m_colorController.AddColorList(color.color, !unlock.Contains(color.id));
		}

		m_colorController.UpdateScrollPos(m_scrollPosY);
	}

	protected override void OnPressed(ButtonManager btn) {
		// 保存して戻る
		m_parent.SaveColor(m_tempColor);
		m_parent.BackPage(btn);
	}

	public override void AddScroll(Vector3 v) {
		// Eight colors fill the two visible rows of four, so scrolling is off up to eight.
		if (m_colorList.Count <= 8) {
			return;
		}

		if ((m_scrollPosY + v.y) < 0.0f) {
			m_scrollPosY = 0.0f;
		} else {
			m_scrollPosY += v.y;
		}

		m_scrollPosY = m_colorController.UpdateScrollPos(m_scrollPosY);
	}

	public void SetColor(Color _color) {
		m_tempColor = _color;
		m_parent.SetColor(m_tempColor);
	}

	void UpdateEnableColors() {
		m_colorList.Clear();
		foreach (TravelerController.ColorData it in EL_Singleton<TravelerController>.GetInstance().GetColorList) {
			if (it.unlocked) {
				m_colorList.Add(it);
			}
		}
	}
}
