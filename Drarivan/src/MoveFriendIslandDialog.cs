/*
 * Lays the player's and friends' islands out on pages of fixed slots, keeping each island in the
 * slot it had before. Opening uses a friend list kept from the boot scene, or fetches one.
 * Recommended islands are then fetched only while none are cached, and Layout places everything
 * before ShowPage draws one page. Slot assignments, the page count and each page's arrangement
 * type live in the static s_Favorite, which SaveFavorite and LoadFavorite copy to and from save
 * data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 友達の島マップ。自分と友達の島を、前に置いた場所を覚えたままページに並べ、空いた枠におすすめの島を置く。
/// 置き場所(お気に入り)はセーブデータの FriendIslandModel に入る。
/// </summary>
public class MoveFriendIslandDialog : DialogBase
{
	public static MoveFriendIslandDialog sInstance;

	[SerializeField]
	private IslandBox m_IslandBox;
	[SerializeField]
	private int m_IslandsPerPage = 10;		// 1ページの島の数(IslandGroup の位置の数)
	[SerializeField]
	private int m_GroupTypeCount = 1;		// 島の並び方の種類(IslandGroup の数)
	[SerializeField]
	private int m_MaxPages = 10;
	[SerializeField]
	private int m_RecommendCount = 5;
	[SerializeField]
	private Transform m_Cat;				// 船乗りネコ
	[SerializeField]
	private TextMeshHelper m_PageText;
	[SerializeField]
	private GameObject m_LimitCaution;		// 島がもう置けない

	/// <summary>
	/// Keyed by user id as text. It is static, so placements outlive the dialog until LoadFavorite
	/// replaces them.
	/// </summary>
	private static FriendIslandModel s_Favorite = new FriendIslandModel();
	private static FriendListModel s_BootFriendList;
	/// <summary>
	/// Null means not fetched yet, cleared, or failed: SetFriends fetches again, and Layout places
	/// no recommendations.
	/// </summary>
	private static List<FriendListInfoModel> s_RecommendIslands;
	/// <summary>
	/// The cat's z from before the first SetCatPosition call; null while the cat is at that z.
	/// </summary>
	private static float? s_CatZ;

	private FriendListInfoModel m_MyIsland;
	private List<FriendListInfoModel> m_Friends = new List<FriendListInfoModel>();
	/// <summary>
	/// Each page holds m_IslandsPerPage slots, and a null entry is a free slot.
	/// </summary>
	private List<FriendListInfoModel[]> m_Pages = new List<FriendListInfoModel[]>();
	private int m_Page;
	private bool m_ShowLimitCaution;

	protected override void Awake()
	{
		base.Awake();
		sInstance = this;
	}

	//======================================================
	// 開く
	//======================================================

	public void OpenDialog(UIController ui, bool showLimitCaution)
	{
		m_ShowLimitCaution = showLimitCaution;
		gameObject.SetActive(true);
		m_LimitCaution.SetActive(false);
		m_IslandBox.ClearIslands();

		// ブートシーンで受け取った一覧があればそれを使う
		if (s_BootFriendList != null)
		{
			FriendListModel list = s_BootFriendList;
			// Cleared at once, so the boot list is used for a single open and later opens fetch a
			// fresh list.
			s_BootFriendList = null;
			SetFriends(list.friends, list.myIsland);
			return;
		}
		WebRequest.sInstance.GetFriendFollowList(result => SetFriends(result.friends, result.myIsland),
			() => UIController.CloseDialog(name, null),
			ShopLevelController.GetShopLevel(), ExtendFieldManager.m_ExtendedFieldIds.Count);
	}

	private void SetFriends(List<FriendListInfoModel> friends, FriendListInfoModel myIsland)
	{
		m_MyIsland = myIsland;
		// A copy, so RemoveFriend's RemoveAll edits only this dialog's list and never the
		// caller's.
		m_Friends = friends != null ? new List<FriendListInfoModel>(friends) : new List<FriendListInfoModel>();
		if (s_RecommendIslands != null)
		{
			Layout();
			return;
		}
		WebRequest.sInstance.GetRecommendUserList(m_RecommendCount, result =>
		{
			s_RecommendIslands = result.randomUsers ?? new List<FriendListInfoModel>();
			Layout();
		}, () =>
		{
			// A failed fetch still lays out the friends, only without recommendations, and the
			// next open tries again.
			s_RecommendIslands = null;
			Layout();
		});
	}

	/// <summary>
	/// 覚えている枠に島を戻し、新しい島は空いた枠へ、空きが無ければページを足して置く
	/// </summary>
	private void Layout()
	{
		// Islands without friendDetail are dropped here, because every later step keys on
		// friendDetail.userId.
		List<FriendListInfoModel> islands = new List<FriendListInfoModel>();
		if (m_MyIsland != null && m_MyIsland.friendDetail != null)
		{
			islands.Add(m_MyIsland);
		}
		foreach (FriendListInfoModel f in m_Friends)
		{
			if (f != null && f.friendDetail != null)
			{
				islands.Add(f);
			}
		}

		// いなくなった友達の枠は空ける
		HashSet<string> ids = new HashSet<string>();
		foreach (FriendListInfoModel info in islands)
		{
			ids.Add(info.friendDetail.userId.ToString());
		}
		// Walks a copy of the keys, since removing from a Dictionary while enumerating its own
		// Keys throws.
		foreach (string key in new List<string>(s_Favorite.islandInfoTable.Keys))
		{
			if (!ids.Contains(key))
			{
				s_Favorite.islandInfoTable.Remove(key);
			}
		}

		m_Pages.Clear();
		// Restoring the remembered page count keeps slots saved on later pages valid. At least one
		// page exists, so ShowPage always has a page to draw.
		AddPages(Mathf.Max(1, s_Favorite.maxPages));
		List<FriendListInfoModel> newIslands = new List<FriendListInfoModel>();
		foreach (FriendListInfoModel info in islands)
		{
			FriendIslandModel.IslandInfo slot;
			// A remembered slot is reused only if it still fits the pages and is empty. For
			// example, a saved index 12 with 10 islands per page, or a second island saved to an
			// already taken slot, moves that island to newIslands.
			if (s_Favorite.islandInfoTable.TryGetValue(info.friendDetail.userId.ToString(), out slot)
				&& slot.page < m_Pages.Count && slot.index < m_IslandsPerPage && m_Pages[slot.page][slot.index] == null)
			{
				m_Pages[slot.page][slot.index] = info;
			}
			else
			{
				newIslands.Add(info);
			}
		}
		bool full = false;
		foreach (FriendListInfoModel info in newIslands)
		{
			// Friends may add pages up to m_MaxPages. Once all are full, the island is left off
			// and full raises the caution.
			FriendIslandModel.IslandInfo slot = FindFreeSlot(true);
			if (slot == null)
			{
				full = true;
				continue;
			}
			m_Pages[slot.page][slot.index] = info;
			s_Favorite.islandInfoTable[info.friendDetail.userId.ToString()] = slot;
		}
		// おすすめの島は覚えずに空いた枠へ
		if (s_RecommendIslands != null)
		{
			foreach (FriendListInfoModel info in s_RecommendIslands)
			{
				if (info == null || info.friendDetail == null || ids.Contains(info.friendDetail.userId.ToString()))
				{
					continue;
				}
				// Recommendations never add pages and are not written to the table, so they only
				// fill gaps and may land elsewhere next time.
				FriendIslandModel.IslandInfo slot = FindFreeSlot(false);
				if (slot == null)
				{
					break;
				}
				m_Pages[slot.page][slot.index] = info;
			}
		}
		m_LimitCaution.SetActive(m_ShowLimitCaution && full);
		// Keeps the page last viewed when it still exists. For example, page index 3 with only 2
		// pages shows index 1.
		ShowPage(Mathf.Clamp(m_Page, 0, m_Pages.Count - 1));
	}

	private void AddPages(int count)
	{
		// Pages are only ever added here, never removed.
		while (m_Pages.Count < count)
		{
			m_Pages.Add(new FriendListInfoModel[m_IslandsPerPage]);
		}
		// 新しいページの並び方はランダムに決めて覚える
		List<FriendIslandModel.IslandBoxInfo> boxes = new List<FriendIslandModel.IslandBoxInfo>(s_Favorite.islandBoxList);
		while (boxes.Count < m_Pages.Count)
		{
			FriendIslandModel.IslandBoxInfo box = new FriendIslandModel.IslandBoxInfo();
			box.type = Random.Range(0, m_GroupTypeCount);
			boxes.Add(box);
		}
		s_Favorite.islandBoxList = boxes.ToArray();
		s_Favorite.maxPages = m_Pages.Count;
	}

	/// <summary>
	/// 前のページから順に、空いている枠をひとつランダムに選ぶ。addPage なら全部埋まっているときにページを足す。
	/// </summary>
	private FriendIslandModel.IslandInfo FindFreeSlot(bool addPage)
	{
		// Pages are tried in order, and the first page with any free slot wins. For example, with
		// page 0 full and page 1 free at indexes 2 and 5, the result is page 1 with index 2 or 5
		// at random.
		for (int page = 0; page < m_MaxPages; page++)
		{
			if (page >= m_Pages.Count)
			{
				if (!addPage)
				{
					return null;
				}
				// Adds exactly one page, because earlier pages were already checked and found
				// full.
				AddPages(page + 1);
			}
			List<int> free = new List<int>();
			for (int i = 0; i < m_IslandsPerPage; i++)
			{
				if (m_Pages[page][i] == null)
				{
					free.Add(i);
				}
			}
			if (free.Count > 0)
			{
				FriendIslandModel.IslandInfo slot = new FriendIslandModel.IslandInfo();
				slot.page = page;
				slot.index = free[Random.Range(0, free.Count)];
				return slot;
			}
		}
		return null;
	}

	private void ShowPage(int page)
	{
		m_Page = page;
		FriendListInfoModel[] islands = m_Pages[page];
		int myIndex = -1;
		for (int i = 0; i < islands.Length; i++)
		{
			// Compared by reference. myIndex stays -1 when the player's island is on another page.
			if (islands[i] != null && islands[i] == m_MyIsland)
			{
				myIndex = i;
			}
		}
		m_IslandBox.ClearIslands();
		// islandBoxList has at least m_Pages.Count entries because AddPages pads it.
		m_IslandBox.PositionIndex = s_Favorite.islandBoxList[page].type;
		m_IslandBox.SetIslands(islands, myIndex);
		m_PageText.SetText((page + 1) + "/" + m_Pages.Count);
	}

	//======================================================
	// ボタン
	//======================================================

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(name, null);
				break;
			case "NextButton":
				if (m_Pages.Count > 0)
				{
					// Wraps around: with 3 pages, Next from index 2 goes to 0, and Prev from 0
					// computes (0 + 3 - 1) % 3 = 2.
					ShowPage((m_Page + 1) % m_Pages.Count);
				}
				break;
			case "PrevButton":
				if (m_Pages.Count > 0)
				{
					ShowPage((m_Page + m_Pages.Count - 1) % m_Pages.Count);
				}
				break;
			case "AddFriendButton":
				// The gate opens the ways to add a friend once it has closed (its next panel).
				UIController.GetDialog<ParentalGateDialog>("DialogParentalGate").m_NextPanel = UIController.GetDialog<DialogBase>("DialogConnectMethodSelect");
				UIController.OpenParentalGateDialogStartCoroutine(null);
				break;
		}
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void FinishClose()
	{
		m_IslandBox.ClearIslands();
		gameObject.SetActive(false);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	//======================================================
	// static
	//======================================================

	/// <summary>
	/// 友達を外したら枠を空けて並べ直す
	/// </summary>
	public static void RemoveFriend(int userId)
	{
		// The remembered slot is dropped even when no dialog instance exists, so a later Layout
		// places nothing there for this user.
		s_Favorite.islandInfoTable.Remove(userId.ToString());
		if (sInstance != null)
		{
			sInstance.m_Friends.RemoveAll(f => f != null && f.friendDetail != null && f.friendDetail.userId == userId);
			sInstance.Layout();
		}
	}

	/// <summary>
	/// 上に開いたダイアログ(z)の手前にネコを出す
	/// </summary>
	public static void SetCatPosition(float z, float offset)
	{
		if (sInstance == null || sInstance.m_Cat == null)
		{
			return;
		}
		Vector3 pos = sInstance.m_Cat.position;
		// Only the first call records z, so repeated calls for stacked dialogs still restore the
		// original depth.
		if (s_CatZ == null)
		{
			s_CatZ = pos.z;
		}
		sInstance.m_Cat.position = new Vector3(pos.x, pos.y, z + offset);
	}

	public static void ResetCatPosition()
	{
		if (sInstance == null || sInstance.m_Cat == null || s_CatZ == null)
		{
			return;
		}
		Vector3 pos = sInstance.m_Cat.position;
		sInstance.m_Cat.position = new Vector3(pos.x, pos.y, s_CatZ.Value);
		// Cleared so the next SetCatPosition records the depth again.
		s_CatZ = null;
	}

	public static void SaveFavorite(FriendIslandModel data)
	{
		data.maxPages = s_Favorite.maxPages;
		// New dictionary and array, so later changes to s_Favorite's containers leave the saved
		// ones alone; the IslandInfo objects inside are shared.
		data.islandInfoTable = new Dictionary<string, FriendIslandModel.IslandInfo>(s_Favorite.islandInfoTable);
		data.islandBoxList = (FriendIslandModel.IslandBoxInfo[])s_Favorite.islandBoxList.Clone();
	}

	public static void LoadFavorite(FriendIslandModel data)
	{
		// Starts from a new model even when data is null, so any earlier placements are dropped.
		s_Favorite = new FriendIslandModel();
		if (data == null)
		{
			return;
		}
		s_Favorite.maxPages = data.maxPages;
		if (data.islandInfoTable != null)
		{
			s_Favorite.islandInfoTable = new Dictionary<string, FriendIslandModel.IslandInfo>(data.islandInfoTable);
		}
		if (data.islandBoxList != null)
		{
			s_Favorite.islandBoxList = (FriendIslandModel.IslandBoxInfo[])data.islandBoxList.Clone();
		}
	}

	/// <summary>
	/// ブートシーンで受け取った一覧を、次に開くときまで持っておく
	/// </summary>
	public static void SetFriendListInBootScene(FriendListModel friendList)
	{
		s_BootFriendList = friendList;
	}

	/// <summary>
	/// 次に開くときにおすすめの島を取り直す
	/// </summary>
	public static void ClearRecommendIsland()
	{
		s_RecommendIslands = null;
	}

	public static FriendIslandIcon GetMyIsland()
	{
		if (sInstance == null)
		{
			return null;
		}
		return sInstance.m_IslandBox.GetMyIsland();
	}
}
