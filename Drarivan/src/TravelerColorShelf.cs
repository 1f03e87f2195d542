/*
 * Shows one row of swatches, drawing icons from the controller's pool only when the row needs more
 * than it already holds.
 */
using UnityEngine;
using System.Collections.Generic;

public class TravelerColorShelf : MonoBehaviour {
	[SerializeField] TravelerColorController m_colorController;

	List<TravelerColorIcon> m_mannequin = new List<TravelerColorIcon>();

	//---------------------------------------------------------------------
	public void SetMannequin(List<TravelerColorController.ManequinData> _list) {
		// Extra icons from earlier, longer lists are hidden but not returned to the pool.
		for (int i = 0; i < _list.Count; ++i) {
			TravelerColorIcon man = null;
			if (i >= m_mannequin.Count) {
				man = m_colorController.GetMannequin();
				man.transform.parent = transform;
				m_mannequin.Add(man);
			} else {
				man = m_mannequin[i];
			}

			// Icons sit 150 apart on x, so four span x = 0 to 450.
			man.transform.localPosition = new Vector3(i * 150.0f, 0.0f, -1.0f);
			man.gameObject.SetActive(true);
			man.SetColor(_list[i].color);
			man.SetLock(_list[i].isLocked);
		}
		for (int i = _list.Count; i < m_mannequin.Count; ++i) {
			m_mannequin[i].gameObject.SetActive(false);
		}
	}
}
