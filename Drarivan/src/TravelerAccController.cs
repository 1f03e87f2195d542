/*
 * Displays accessories on a looping set of shelves filled from a pool of mannequins. Initialize
 * creates the pool. ResetAccessoryList is followed by one AddAccessoryList per traveler and an
 * optional SortAccessory. UpdateScrollPos clamps the scroll and lays out the shelves, and each
 * shelf takes mannequins through GetMannequin; RemoveMannequin returns them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//* TravelerAccController
public class TravelerAccController : MonoBehaviour {
	// 棚の幅
	private readonly float SHELF_HEIGHT = 200f;
	// 棚に乗せるアクセサリの数
	private readonly int ACCESSORY_WIDTH = 4;

	[SerializeField]
	private UnityEngine.Object		m_mannequin;
	[SerializeField]
	private List<Transform>			m_shelfList;

	/// <summary>
	/// m_mannequinList holds every mannequin created, idle or in use, so OnUpdateSprite reaches all
	/// of them; m_freeMannequinList holds only the idle ones.
	/// </summary>
	private List<TravelerAccessory>	m_mannequinList			= new List<TravelerAccessory>();
	private List<TravelerAccessory>	m_freeMannequinList		= new List<TravelerAccessory>();

	private TravelerDialogCustomAcc	m_parent;
	private Transform				m_cacheTrans;

	// アクセ陳列棚
	private List<List<ItemList>>	m_accessoryList			= new List<List<ItemList>>();
	/// <summary>
	/// m_totalAccList is the flat concatenation used for display; m_accessoryList keeps the
	/// per-traveler groups, and IsHead reads the first group.
	/// </summary>
	private List<ItemList>			m_totalAccList			= new List<ItemList>();
	/// <summary>
	/// A value of -1 forces the next SetShelf to refill the shelf contents.
	/// </summary>
	private int						m_prevBaseNo			= -1;
	private float					m_maxScrollY;

	// Use this for initialization
	void Awake() {
		m_cacheTrans = this.transform;
	}

	// 初期化
	public void Initialize(TravelerDialogCustomAcc _parent) {
		// The pool is built only on the first call: shelves × 2 × ACCESSORY_WIDTH mannequins, so 3
		// shelves give 24.
		m_prevBaseNo	= -1;
		m_parent		= _parent;

		// マネキンの初期生成
		if(m_mannequinList.Count <= 0) {
			for(int i = 0; i < m_shelfList.Count * 2; ++i) {
				// 陳列棚の階数分アクセ設置
				for(int j = 0; j < ACCESSORY_WIDTH; ++j) {
					TravelerAccessory mannequin	= CreateMannequin();
					m_freeMannequinList.Add(mannequin);
				}
			}
		}
	}

	private TravelerAccessory CreateMannequin() {
		// New mannequins start inactive and are registered in m_mannequinList; they receive
		// m_parent, so creating them before Initialize passes a null parent.
		GameObject obj					= (GameObject)Instantiate(m_mannequin);
		obj.transform.parent			= this.transform;
		TravelerAccessory mannequin		= obj.GetComponent<TravelerAccessory>();
		mannequin.Initialize(m_parent);
		obj.SetActive(false);
		m_mannequinList.Add(mannequin);
		return mannequin;
	}

	// アクセサリ設定
	public void ResetAccessoryList() {
		m_totalAccList.Clear();
		m_accessoryList.Clear();
		m_prevBaseNo		= -1;
		m_maxScrollY		= 0f;
	}

	// アクセサリ装備しているトラベラーの情報
	public void AddAccessoryList(List<ItemList> _list) {
		m_totalAccList.AddRange(_list);
		m_accessoryList.Add(_list);

		// Rounds up to whole shelves; 9 accessories make (9+3)/4 = 3 shelves. Scrolling is needed
		// only beyond two shelves; otherwise m_maxScrollY keeps the 0 set by ResetAccessoryList.
		int shelfCount = Math.Max(0, (m_totalAccList.Count + (ACCESSORY_WIDTH - 1)) / ACCESSORY_WIDTH);
		if(shelfCount > 2) {
			// 表示可能な棚を超えたらスクロール箇所設定
			m_maxScrollY = (shelfCount - 2) * SHELF_HEIGHT;
		}
	}

	public void	SortAccessory() {
		// Orders the flat list largest first; the comparer never returns 0, and the per-traveler
		// groups are left unchanged.
		m_totalAccList.Sort((a, b) => { return (a <= b) ? 1 : -1; });
	}

	/// <summary>
	/// Only the upper bound is clamped. With y = 450 and a maximum of 400, the offset is 400,
	/// baseNo is 2 and the in-shelf offset is 0. A negative y gives baseNo 0 and a negative offset.
	/// </summary>
	public float UpdateScrollPos(float y) {
		// Y軸 スクロール範囲チェック
		float offsetY	= y;
		if(y > m_maxScrollY)
			offsetY		= m_maxScrollY;
		int baseNo		= Math.Max(0, (int)(offsetY / SHELF_HEIGHT));
		SetShelf(baseNo, offsetY % SHELF_HEIGHT);
		return offsetY;
	}

	// アクセサリ陳列棚の設定
	private void SetShelf(int baseNo, float offset) {
		// ループ処理になる陳列棚の描画を実現する
		int shelfNo					= baseNo % m_shelfList.Count;
		// Places shelf baseNo % count at the top, shifted by the offset, and the others in
		// 200-unit steps below. For example, with 3 shelves, baseNo 4 and offset 50, shelf 1 sits
		// at y 50, shelf 2 at -150 and shelf 0 at -350.
		Transform shelf				= m_shelfList[shelfNo];
		for(int i = 0; i < m_shelfList.Count; ++i)
			m_shelfList[(shelfNo + i) % m_shelfList.Count].localPosition
				= Vector3.down * (i * SHELF_HEIGHT - offset);

		// Contents are refilled only when the top row changes; scrolling within a row just moves
		// the transforms.
		if(baseNo != m_prevBaseNo) {
			int offsetNo	= baseNo * ACCESSORY_WIDTH;	// リスト中央ページからのオフセット位置
			int accCnt		= 0;						// アクセ番号

			List<ItemList> total = m_totalAccList;
			// Each shelf gets the next ACCESSORY_WIDTH items starting at baseNo × ACCESSORY_WIDTH;
			// shelves past the end get shorter or empty lists, which hide their mannequins.
			for(int loopNo = offsetNo;
					accCnt < ACCESSORY_WIDTH * m_shelfList.Count;
					loopNo += ACCESSORY_WIDTH) {
				// トラベラー分けされているアクセリストを一塊にする
				List<ItemList> list	= new List<ItemList>();
				for(int subNo = loopNo; subNo < total.Count && subNo < loopNo + ACCESSORY_WIDTH; ++subNo) {
					list.Add(total[subNo]);
				}

				// アクセサリ設定
				TravelerAccessoryShelf accShelf		=
						shelf.GetComponent<TravelerAccessoryShelf>();
				accShelf.SetMannequin(list);

				// accCntを何段目かの判定に使うから棚選択より先に実行する
				accCnt		+= ACCESSORY_WIDTH;

				// 次の陳列棚を選択
				shelf		= m_shelfList[(shelfNo + accCnt / ACCESSORY_WIDTH) % m_shelfList.Count];
			}

			m_prevBaseNo	= baseNo;
		}

		// 陳列棚の表示スイッチ
		foreach(Transform frame in m_shelfList) {
			// 棚の画面上での位置によって表示非表示切る
			Vector3 pos		= frame.localPosition;
			// Only shelves whose y lies within -376 to 172 stay active.
			if(pos.y < -376f || frame.localPosition.y > 172f)
				frame.gameObject.SetActive(false);
			else
				frame.gameObject.SetActive(true);
		}
	}

	public bool IsHead(ItemList _item) {
		// Requires at least one AddAccessoryList call since the last reset.
		return m_accessoryList[0].Contains(_item);
	}

	// マネキン操作 ----->

	public TravelerAccessory GetMannequin() {
		// A LIFO pool that grows on demand when empty.
		if(m_freeMannequinList.Count <= 0)  return CreateMannequin();
		int lastNo					= m_freeMannequinList.Count - 1;
		TravelerAccessory mannequin	= m_freeMannequinList[lastNo];
		m_freeMannequinList.RemoveAt(lastNo);
		return mannequin;
	}

	/// <summary>
	/// Clears the accessories, moves the mannequin back under the controller, hides it and returns
	/// it to the free list.
	/// </summary>
	public void RemoveMannequin(TravelerAccessory _mannequin) {
		_mannequin.ResetAccessory();
		m_freeMannequinList.Add(_mannequin);
		_mannequin.transform.parent	= m_cacheTrans;
		_mannequin.gameObject.SetActive(false);
	}

	// <----- マネキン操作

	public void OnUpdateSprite() {
		// マネキン 読込確認
		for(int i = 0; i < m_mannequinList.Count; ++i) {
			// Polls all mannequins, including idle ones.
			m_mannequinList[i].CheckLoadComplete();
		}
	}
}
