/*
 * Seats are tracked elsewhere; this dialog searches for nearby users. On open it moves the cat
 * through MoveFriendIslandDialog, clears old rows, shows a searching status and starts a coroutine
 * that waits for LocationManager, and shows a failure key if the status is not COMPLETE. On
 * success it registers the position with createGeoHash and, only inside that callback, runs
 * searchGeoHash, whose userList becomes rows stacked m_RowHeight apart. Tapping a row sends
 * FriendFollow, and m_IsRequesting drops further taps until one of its three callbacks clears it.
 * Closing destroys the rows and puts the cat back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 近くで同じように鳴き声検索をしている人を探す。今いる場所をサーバーに登録して近くの人を一覧にし、
/// 選んだ人の島をフォローする。
/// </summary>
public class SearchMeowingDialog : DialogBase
{
	[SerializeField]
	private MeowingFriendList m_RowPrefab;
	[SerializeField]
	private Transform m_ListParent;
	[SerializeField]
	private float m_RowHeight = 80f;
	[SerializeField]
	private TextMeshHelper m_StatusText;

	private List<MeowingFriendList> m_Rows = new List<MeowingFriendList>();
	private bool m_IsRequesting;

	protected override void StartOpen()
	{
		// Undone by ResetCatPosition in FinishClose.
		MoveFriendIslandDialog.SetCatPosition(base.transform.position.z, -5f);
		ClearRows();
		m_StatusText.SetTextByKeyString("MEOWING_SEARCHING", false);
		StartCoroutine(Search());
	}

	private IEnumerator Search()
	{
		LocationManager location = Singleton<LocationManager>.I;
		yield return StartCoroutine(location.StartAcquiringLocation());
		if (location.CurrentStatus != LocationManager.STATUS.COMPLETE)
		{
			m_StatusText.SetTextByKeyString("MEOWING_LOCATION_FAILED", false);
			yield break;
		}
		double lat = location.Latitude;
		double lon = location.Longitude;
		string hash = location.GenerateLocationDataHash();
		// 自分を登録してから近くの人を探す
		WebRequest.sInstance.createGeoHash(lat, lon, hash, created =>
		{
			// Nested in the create callback, so the search starts only after this user's own
			// position has been registered.
			WebRequest.sInstance.searchGeoHash(lat, lon, hash, result => ShowList(result.userList));
		});
	}

	private void ShowList(List<FriendListInfoModel> users)
	{
		ClearRows();
		int myId = PlayerController.GetUserId();
		if (users != null)
		{
			foreach (FriendListInfoModel user in users)
			{
				// Skips null entries and the player's own id, so the player never appears in their
				// own list.
				if (user == null || user.friendDetail == null || user.friendDetail.userId == myId)
				{
					continue;
				}
				MeowingFriendList row = Object.Instantiate(m_RowPrefab);
				row.transform.parent = m_ListParent;
				// Offset comes from the rows already added, e.g. with the default 80 the third row
				// sits at y = -160.
				row.transform.localPosition = new Vector3(0f, -m_RowHeight * m_Rows.Count, 0f);
				row.transform.localScale = Vector3.one;
				row.gameObject.SetActive(true);
				row.SetParam(user);
				m_Rows.Add(row);
			}
		}
		// The not-found text also shows when users were returned but every one was filtered out.
		if (m_Rows.Count == 0)
		{
			m_StatusText.SetTextByKeyString("MEOWING_NOT_FOUND", false);
		}
		else
		{
			m_StatusText.SetText(string.Empty);
		}
	}

	private void ClearRows()
	{
		foreach (MeowingFriendList row in m_Rows)
		{
			Object.Destroy(row.gameObject);
		}
		m_Rows.Clear();
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		if (iButton.name == "CloseButton")
		{
			UIController.CloseDialog(base.name, null);
			return;
		}
		MeowingFriendList row = iButton.GetComponent<MeowingFriendList>();
		// Buttons without a MeowingFriendList are ignored, and taps made while a follow is pending
		// are dropped.
		if (row == null || m_IsRequesting)
		{
			return;
		}
		// 選んだ人をフォローしたら閉じて、島マップを並べ直す
		m_IsRequesting = true;
		WebRequest.sInstance.FriendFollow(row.FriendModel.friendDetail.userId, result =>
		{
			m_IsRequesting = false;
			UIController.CloseDialog(base.name, () =>
			{
				if (MoveFriendIslandDialog.sInstance != null && MoveFriendIslandDialog.sInstance.gameObject.activeSelf)
				{
					// Reopens the island dialog after this one has closed, but only if it is still
					// active.
					MoveFriendIslandDialog.sInstance.OpenDialog(UIController.sInstance, false);
				}
			});
		}, error => m_IsRequesting = false, () => m_IsRequesting = false);
	}

	protected override void Opened()
	{
		this.CheckTouch();
	}

	protected override void FinishClose()
	{
		ClearRows();
		MoveFriendIslandDialog.ResetCatPosition();
		base.gameObject.SetActive(false);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
