/*
 * Shows a scrollable grid of color swatches, four per shelf, reusing a fixed ring of shelf
 * transforms that wrap as the list scrolls. The dialog fills m_colorList through ResetColorList
 * and AddColorList, which also sets the scroll limit. UpdateScrollPos clamps the offset; SetShelf
 * then positions the shelves and refills them only when the first visible row changes. Swatch
 * icons come from a pool: Initialize pre-creates them, GetMannequin hands them out and
 * RemoveMannequin takes them back.
 */
using UnityEngine;
using System.Collections.Generic;

public class TravelerColorController : MonoBehaviour {
	[SerializeField] Object m_mannequin;
	[SerializeField] List<Transform> m_shelfList;

	TravelerDialogCustomCol m_parent;
	Transform m_cacheTrans;
	/// <summary>
	/// Scroll limit in pixels. It is set only once there are more than two rows; until then it
	/// stays 0, which pins the view at the top.
	/// </summary>
	float m_maxScrollY;

	readonly float SHELF_HEIGHT = 200.0f;
	readonly int ACCESSORY_WIDTH = 4;

	public class ManequinData {
		public bool isLocked;
		public Color color;
	}

	List<TravelerColorIcon> m_mannequinList = new List<TravelerColorIcon>();
	List<TravelerColorIcon> m_freeMannequinList = new List<TravelerColorIcon>();

	List<ManequinData> m_colorList = new List<ManequinData>();

	int m_prevBaseNo = -1;

	//---------------------------------------------------------------
	void Awake() {
		m_cacheTrans = transform;
	}

	public void Initialize(TravelerDialogCustomCol _parent) {
		m_parent = _parent;

		// The pool is filled only on the first call. For example, 3 shelves give 3 * 2 * 4 = 24
		// idle icons.
		if (m_mannequinList.Count <= 0) {
			// 生成
			for (int shelf = 0; shelf < (m_shelfList.Count) * 2; shelf++) {
				for (int i = 0; i < ACCESSORY_WIDTH; i++) {
					TravelerColorIcon man = CreateMannequin();
					m_freeMannequinList.Add(man);
				}
			}
		}
	}

	TravelerColorIcon CreateMannequin() {
		GameObject oje = (GameObject)GameObject.Instantiate(m_mannequin);
		oje.transform.parent = transform;
		TravelerColorIcon man = oje.GetComponent<TravelerColorIcon>();
		// Relies on m_parent, which Initialize stores before creating any icon.
		man.Initialize(m_parent);
		oje.SetActive(false);
		m_mannequinList.Add(man);

		return man;
	}

	public void ResetColorList() {
		m_colorList.Clear();
	}

	public void AddColorList(Color _color, bool _isLocked) {
		ManequinData man = new ManequinData();
		man.color = _color;
		man.isLocked = _isLocked;
		m_colorList.Add(man);

		// Rounds the row count up. For example, 9 colors give (9 + 3) / 4 = 3 rows, so the limit
		// becomes (3 - 2) * 200 = 400 and the last row can scroll into view.
		int numOfShelfEq = Mathf.Max(0, (m_colorList.Count + (ACCESSORY_WIDTH - 1)) / ACCESSORY_WIDTH);
		if (numOfShelfEq > 2) {
			m_maxScrollY = (numOfShelfEq - 2) * SHELF_HEIGHT;
		}
	}

	public float UpdateScrollPos(float y) {
		float yyy = y;
		if (y > m_maxScrollY) {
			yyy = m_maxScrollY;
		}

		// baseNo is the first visible row and the remainder is the pixel offset inside it. For
		// example, y = 450 gives row 2 with offset 50.
		int baseNo = Mathf.Max(0, (int)(yyy / SHELF_HEIGHT));
		SetShelf(baseNo, yyy % SHELF_HEIGHT);

		return yyy;
	}

	void SetShelf(int baseNo, float offset) {
		// 棚のローカル座標
		int shelfNo = baseNo % m_shelfList.Count;
		Transform shelfTr = m_shelfList[shelfNo];

		// 棚Pos設定(見えないところは表示しない)
		for (int i = 0; i < m_shelfList.Count; i++) {
			m_shelfList[(shelfNo + i) % m_shelfList.Count].localPosition = Vector3.down * ((i * SHELF_HEIGHT) - offset);
		}

		// 棚が切り替わったタイミングで内容を更新する
		if (baseNo != m_prevBaseNo) {
			// ベーススロット切り替えが行われた場合のみ、リストを組みなおす
			int start = baseNo * ACCESSORY_WIDTH;
			int count = 0;
			List<ManequinData> colors = m_colorList;
			// Fills one row per shelf starting at row baseNo, stopping at the end of the list or
			// when every shelf has a row.
			for (int k = start; (k < colors.Count) && (count < (ACCESSORY_WIDTH * m_shelfList.Count)); k += ACCESSORY_WIDTH) {
				List<ManequinData> mannequinList = new List<ManequinData>();
				for (int is_k = k; (is_k < colors.Count) && (is_k < (k + ACCESSORY_WIDTH)); ++is_k) {
					// Copies each entry, so shelves receive their own data objects.
					ManequinData mane = new ManequinData();
					mane.color = colors[is_k].color;
					mane.isLocked = colors[is_k].isLocked;
					mannequinList.Add(mane);
				}
				TravelerColorShelf shelf = shelfTr.GetComponent<TravelerColorShelf>();
				shelf.SetMannequin(mannequinList);

				count += ACCESSORY_WIDTH;
				shelfTr = m_shelfList[((shelfNo + (count / ACCESSORY_WIDTH)) % m_shelfList.Count)];
			}

			m_prevBaseNo = baseNo;
		}

		// 見えない棚は削除
		foreach (Transform shelf in m_shelfList) {
			Vector3 p = shelf.localPosition;
			// Shelves outside the local y range -376 to 172 are hidden.
			if ((p.y < -376.0f) || (shelf.localPosition.y > 172.0f)) {
				shelf.gameObject.SetActive(false);
			} else {
				shelf.gameObject.SetActive(true);
			}
		}
	}

	public TravelerColorIcon GetMannequin() {
		// Takes from the end of the free list, or creates a new icon when the pool is empty.
		if (m_freeMannequinList.Count <= 0) {
			return CreateMannequin();
		} else {
			int idx = m_freeMannequinList.Count - 1;
			TravelerColorIcon ret = m_freeMannequinList[idx];
			m_freeMannequinList.RemoveAt(idx);
			return ret;
		}
	}

	public void RemoveMannequin(TravelerColorIcon _mannequin) {
		// Resets the icon to white and reparents it to this object before parking it inactive in
		// the pool.
		_mannequin.SetColor(Color.white);
		m_freeMannequinList.Add(_mannequin);
		_mannequin.transform.parent = m_cacheTrans;
		_mannequin.gameObject.SetActive(false);
	}
}
