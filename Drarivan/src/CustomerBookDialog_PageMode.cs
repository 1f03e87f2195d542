/*
 * Shows the customer book as pages of up to eight photo slots. StartOpen starts CreateDictionary,
 * which builds or reuses one CustomerBookDialogPhotoObject per showable book entry, counts entries
 * and friends, works out the last page index and shows page 0. The arrow buttons play close
 * animations on the current page, then open the neighbouring page after m_DelayTimeSec. _ShowPage
 * collapses every slot and then opens only the slots of that page, one per frame.
 * m_CachedPhotoIndexes holds the slot order and m_CachedPhotos maps ids to slots; both persist
 * between openings, so a slot is created only the first time its id appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// DialogBaseを継承するクラスは「Close()関数を外部から呼んではいけない」
/// </summary>
public class CustomerBookDialog_PageMode : DialogBase
{
	[System.Serializable]
	public class UI
	{
		public TextMeshHelper m_OpenedCount;

		public TextMeshHelper m_AllCount;

		public TextMeshHelper m_NowPageIndexLeft;

		public TextMeshHelper m_NowPageIndexRight;

		public GameObject m_RightArrow;

		public GameObject m_LeftArrow;
	}

	/// <summary>
	/// Local x of each slot position within a page, indexed by book order modulo MAX_COUNT_IN_PAGE;
	/// m_ColPosList supplies the matching y.
	/// </summary>
	[SerializeField]
	private float[] m_RowPosList = new float[8];

	[SerializeField]
	private float[] m_ColPosList = new float[8];

	[SerializeField]
	private CustomerBookDialogPhotoObject m_PhotoObjectPrefab;

	[SerializeField]
	private Transform m_ListParent;

	/// <summary>
	/// Wait before the next page opens after an arrow tap, which gives the close animations time to
	/// play.
	/// </summary>
	[SerializeField]
	private float m_DelayTimeSec;

	/// <summary>
	/// Keyed by the customer id cast to int.
	/// </summary>
	private Dictionary<int, CustomerBookDialogPhotoObject> m_CachedPhotos = new Dictionary<int, CustomerBookDialogPhotoObject>();

	/// <summary>
	/// Customer ids in creation order; page p covers entries 8p up to 8p+7 of this list.
	/// </summary>
	private List<Customer.CUSTOMER_ID> m_CachedPhotoIndexes = new List<Customer.CUSTOMER_ID>();

	[SerializeField]
	private UI m_UI;

	private int m_NowPageIndex;

	/// <summary>
	/// Zero-based index of the last page, not a page count.
	/// </summary>
	private int m_TotalPageIndex;

	private int m_AllCount;

	private int m_OpenedCount;

	/// <summary>
	/// Each dialog page shows two numbered book pages; for example, page index 1 shows the labels 3
	/// and 4.
	/// </summary>
	private static int PAGE_COUNT_IN_PAGE = 2;

	private static int PAGE_INFLATE_LEFT = 1;

	private static int PAGE_INFLATE_RIGHT = 2;

	private static int MAX_COUNT_IN_PAGE = 8;

	public override void ButtonReleased(ButtonManager iButton)
	{
		if (!(iButton.name != null))
		{
			return;
		}
		if (iButton.name == "Photo")
		{
			// The Photo button is a child of its slot, so the slot component is found on the
			// parent.
			CustomerBookDialogPhotoObject photo = iButton.transform.parent.GetComponent<CustomerBookDialogPhotoObject>();
			CustomerBookManager.sInstance.UpdateOpened(photo.GetCustomerId());
			UIController.OpenCustomerBookDetailDialog(photo.GetCustomerId(), photo);
			// The mark is refreshed after UpdateOpened so that it reflects the manager's current
			// HasEvent result.
			photo.SetNewMark(photo.GetCustomerId());
		}
		else if (iButton.name == "RightArrow")
		{
			// HidePage runs before ShowPage checks the range; at either end UpdateArrow keeps that
			// arrow hidden.
			HidePage(m_NowPageIndex);
			ShowPage(m_NowPageIndex + 1, m_DelayTimeSec);
		}
		else if (iButton.name == "LeftArrow")
		{
			HidePage(m_NowPageIndex);
			ShowPage(m_NowPageIndex - 1, m_DelayTimeSec);
		}
		else if (iButton.name == "CloseButton")
		{
			UIController.CloseDialogNonAnimation(base.name);
		}
	}

	public void BeforeAction()
	{
	}

	protected override void StartOpen()
	{
		StartCoroutine(CreateDictionary());
		// Swaps the BGM to the book theme over a one-second fade, stopping all sound effects in
		// between.
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1f, delegate
		{
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, BGMClips.BGM_CustomerDictionary_DL);
		});
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
		GameController.CameraFarOff();
	}

	protected override void Opened()
	{
		CheckTouch();
		UpdateReverb();
		OverLimitCheck();
	}

	protected override void StartClose()
	{
		// The current page is collapsed at once instead of animated, the camera setting is
		// restored, and the book object's pop state is checked again.
		HidePageNoAnimation(m_NowPageIndex);
		GameController.CameraFarOn();
		CustomerBookGameObject.sInstance.Check();
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1f, delegate
		{
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, SoundManager.GetMainBGM());
		});
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
	}

	private IEnumerator CreateDictionary()
	{
		int index = 0;
		m_AllCount = 0;
		m_OpenedCount = 0;
		foreach (CustomerCatBookSetting.InnerClass item in CustomerBookManager.sInstance.BookSettings.Param)
		{
			if (item.IsShowEnable)
			{
				CustomerBookDialogPhotoObject cachedPhoto = (!m_CachedPhotos.ContainsKey((int)item.CustomerId)) ? null : m_CachedPhotos[(int)item.CustomerId];
				if (cachedPhoto == null)
				{
					// A frame is yielded after each new instantiation, which spreads creation over
					// several frames.
					cachedPhoto = Object.Instantiate(m_PhotoObjectPrefab);
					cachedPhoto.name = item.CustomerId.ToString();
					cachedPhoto.transform.parent = m_ListParent;
					// Position comes from the running index among showable entries, so the ninth
					// entry (index 8) takes slot position 0 on page 1. Reused slots keep the
					// position they were given when they were created.
					cachedPhoto.transform.localPosition = new Vector3(m_RowPosList[index % MAX_COUNT_IN_PAGE], m_ColPosList[index % MAX_COUNT_IN_PAGE], -1f);
					// Starts collapsed; only OpenAnimation makes it visible.
					cachedPhoto.transform.localScale = Vector3.zero;
					m_CachedPhotos.Add((int)item.CustomerId, cachedPhoto);
					m_CachedPhotoIndexes.Add(item.CustomerId);
					yield return null;
				}
				cachedPhoto.SetCustomerId(item.CustomerId);
				cachedPhoto.SetButtonCallback(base.gameObject);
				cachedPhoto.SetCustomerName(item.CustomerId);
				cachedPhoto.SetCustomerSprite(item.CustomerId);
				cachedPhoto.SetCustomerPhotoInner(item.CustomerId);
				cachedPhoto.SetCustomerComment(item.CustomerId);
				cachedPhoto.gameObject.SetActive(true);
				cachedPhoto.SetNewMark(item.CustomerId);
				m_AllCount++;
				m_OpenedCount = ((!CustomerBookManager.sInstance.IsFriend(item.CustomerId)) ? m_OpenedCount : (m_OpenedCount + 1));
				index++;
			}
		}
		// For example, 17 entries gives 17/8 = 2, the remainder 1 raises it to 3 pages, and
		// subtracting one gives last index 2. 16 entries gives 1. 0 entries gives -1, so
		// ShowPage(0) does nothing.
		m_TotalPageIndex = m_AllCount / MAX_COUNT_IN_PAGE;
		if (0 < m_AllCount % MAX_COUNT_IN_PAGE)
		{
			m_TotalPageIndex++;
		}
		m_TotalPageIndex--;
		m_UI.m_AllCount.SetText(m_AllCount.ToString());
		m_UI.m_OpenedCount.SetText(m_OpenedCount.ToString());
		ShowPage(0, 0f);
		yield return null;
	}

	private void ShowPage(int pageIndex, float delayTimeSec)
	{
		// Out-of-range pages are ignored. The index, labels and arrows change right away, before
		// the delayed animation starts.
		if (pageIndex >= 0 && m_TotalPageIndex >= pageIndex)
		{
			m_NowPageIndex = pageIndex;
			StartCoroutine(_ShowPage(pageIndex, delayTimeSec));
			m_UI.m_NowPageIndexLeft.SetText((m_NowPageIndex * PAGE_COUNT_IN_PAGE + PAGE_INFLATE_LEFT).ToString());
			m_UI.m_NowPageIndexRight.SetText((m_NowPageIndex * PAGE_COUNT_IN_PAGE + PAGE_INFLATE_RIGHT).ToString());
			UpdateArrow();
		}
	}

	private IEnumerator _ShowPage(int pageIndex, float delayTimeSec)
	{
		if (delayTimeSec != 0f)
		{
			yield return new WaitForSeconds(delayTimeSec);
		}
		// Does nothing if another page was requested during the delay, so only the latest request
		// opens.
		if (m_NowPageIndex == pageIndex)
		{
			// Collapses every slot first, so slots left over from any page disappear.
			for (int index = 0; index < m_AllCount; index++)
			{
				m_CachedPhotos[(int)m_CachedPhotoIndexes[index]].StopAnimation();
			}
			int minIndex = MAX_COUNT_IN_PAGE * pageIndex;
			// With 17 entries, the last page (2) spans indexes 16 to 17 exclusive; every earlier
			// page, and a full last page, spans eight.
			int maxIndex = (pageIndex == m_TotalPageIndex && 0 < m_AllCount % MAX_COUNT_IN_PAGE) ? (minIndex + m_AllCount % MAX_COUNT_IN_PAGE) : (minIndex + MAX_COUNT_IN_PAGE);
			for (int i = minIndex; i < maxIndex; i++)
			{
				m_CachedPhotos[(int)m_CachedPhotoIndexes[i]].OpenAnimation();
				// Opens one slot per frame, which staggers the page's appearance.
				yield return null;
			}
			yield return null;
		}
	}

	private void HidePageNoAnimation(int pageIndex)
	{
		int minIndex = MAX_COUNT_IN_PAGE * pageIndex;
		// Uses the same page range as _ShowPage.
		int maxIndex = (pageIndex == m_TotalPageIndex && 0 < m_AllCount % MAX_COUNT_IN_PAGE) ? (minIndex + m_AllCount % MAX_COUNT_IN_PAGE) : (minIndex + MAX_COUNT_IN_PAGE);
		for (int i = minIndex; i < maxIndex; i++)
		{
			CustomerBookDialogPhotoObject customerBookDialogPhotoObject = m_CachedPhotos[(int)m_CachedPhotoIndexes[i]];
			customerBookDialogPhotoObject.transform.localScale = Vector3.zero;
		}
	}

	private void HidePage(int pageIndex)
	{
		StartCoroutine(_HidePage(pageIndex));
	}

	private IEnumerator _HidePage(int pageIndex)
	{
		int minIndex = MAX_COUNT_IN_PAGE * pageIndex;
		int maxIndex = (pageIndex == m_TotalPageIndex && 0 < m_AllCount % MAX_COUNT_IN_PAGE) ? (minIndex + m_AllCount % MAX_COUNT_IN_PAGE) : (minIndex + MAX_COUNT_IN_PAGE);
		for (int i = minIndex; i < maxIndex; i++)
		{
			// All close animations start in the same frame.
			m_CachedPhotos[(int)m_CachedPhotoIndexes[i]].CloseAnimation();
		}
		yield return null;
	}

	/// <summary>
	/// With a single page the first branch wins and the right arrow stays hidden.
	/// </summary>
	private void UpdateArrow()
	{
		if (m_NowPageIndex == 0)
		{
			m_UI.m_LeftArrow.SetActive(false);
			m_UI.m_RightArrow.SetActive(m_TotalPageIndex > 0);
		}
		else if (m_NowPageIndex == m_TotalPageIndex)
		{
			m_UI.m_LeftArrow.SetActive(true);
			m_UI.m_RightArrow.SetActive(false);
		}
		else
		{
			m_UI.m_LeftArrow.SetActive(true);
			m_UI.m_RightArrow.SetActive(true);
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
