using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 棚を使い回す縦スクロール: shelves are children of m_scrollTrans, one every SHELF_HEIGHT downwards;
/// only the shelves around the visible top shelf (m_baseNo) exist, the rest wait in a pool.
/// </summary>
public abstract class ScrollControllerBase : MonoBehaviour
{
	protected const float SHELF_HEIGHT = 300f;

	[SerializeField]
	protected Transform m_scrollTrans;		// スクロールする親
	[SerializeField]
	protected GameObject m_shelfPrefab;		// 棚
	[SerializeField]
	protected int m_viewShelfCount = 4;		// 画面に入る棚の数

	protected int m_baseNo = 0;
	private Dictionary<int, GameObject> m_shelfs = new Dictionary<int, GameObject>();
	private List<GameObject> m_pool = new List<GameObject>();

	/// <summary>棚の番号 no を作るか</summary>
	protected abstract bool IsCreateShelf(int no);
	protected abstract void OnShelfDeactivate(GameObject obj);
	protected abstract void OnShelfCreated(GameObject obj, int no);

	public virtual void Initialize()
	{
		Reset();
		UpdatePosY(0f);
	}

	/// <summary>
	/// Puts every shelf back in the pool and the scroll at the top.
	/// </summary>
	public virtual void Reset()
	{
		foreach (GameObject obj in m_shelfs.Values)
		{
			OnShelfDeactivate(obj);
			obj.SetActive(false);
			m_pool.Add(obj);
		}
		m_shelfs.Clear();
		m_baseNo = 0;
		m_scrollTrans.localPosition = new Vector3(m_scrollTrans.localPosition.x, 0f, m_scrollTrans.localPosition.z);
	}

	/// <summary>
	/// Moves the scroll to y and keeps shelves m_baseNo - 1 to m_baseNo + m_viewShelfCount made, for
	/// example y = 650 gives m_baseNo 2 and shelves 1 to 6.
	/// </summary>
	public void UpdatePosY(float y)
	{
		m_scrollTrans.localPosition = new Vector3(m_scrollTrans.localPosition.x, y, m_scrollTrans.localPosition.z);
		m_baseNo = Mathf.FloorToInt(y / SHELF_HEIGHT);
		int first = m_baseNo - 1;
		int last = m_baseNo + m_viewShelfCount;

		List<int> removes = new List<int>();
		foreach (KeyValuePair<int, GameObject> pair in m_shelfs)
		{
			if (pair.Key < first || pair.Key > last || !IsCreateShelf(pair.Key))
			{
				removes.Add(pair.Key);
			}
		}
		foreach (int no in removes)
		{
			GameObject shelf = m_shelfs[no];
			m_shelfs.Remove(no);
			OnShelfDeactivate(shelf);
			shelf.SetActive(false);
			m_pool.Add(shelf);
		}

		for (int no = first; no <= last; no++)
		{
			if (m_shelfs.ContainsKey(no) || !IsCreateShelf(no))
			{
				continue;
			}
			GameObject shelf;
			if (m_pool.Count > 0)
			{
				shelf = m_pool[m_pool.Count - 1];
				m_pool.RemoveAt(m_pool.Count - 1);
			}
			else
			{
				shelf = Instantiate(m_shelfPrefab);
				shelf.transform.parent = m_scrollTrans;
				shelf.transform.localScale = Vector3.one;
				shelf.GetComponent<CommonShelf>().SetParent(gameObject);
			}
			shelf.SetActive(true);
			shelf.transform.localPosition = new Vector3(0f, -no * SHELF_HEIGHT, 0f);
			m_shelfs.Add(no, shelf);
			OnShelfCreated(shelf, no);
		}
	}

	/// <summary>
	/// 表示中の棚
	/// </summary>
	protected List<CommonShelf> GetShelfList()
	{
		List<CommonShelf> shelves = new List<CommonShelf>();
		foreach (GameObject shelf in m_shelfs.Values)
		{
			shelves.Add(shelf.GetComponent<CommonShelf>());
		}
		return shelves;
	}
}
