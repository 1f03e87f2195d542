/*
 * Shows the mission board dialog, which lists the missions of one category (daily, event or
 * default) in tabs, plus a second scroller for archived missions fetched over the network. On open
 * it picks the first non-empty category, and RenewList builds or reuses one row object per
 * mission. It then auto-scrolls toward the first row whose progress meets its target. On close it
 * restores the main BGM, destroys the archived rows and clears NEW flags. m_ScrollObj switches
 * between m_scroller and m_completedScroller, and beforeScrollerPos is reset on each switch so the
 * background scrolling in CheckTouch does not jump.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionDialog : DialogBase
{
	[SerializeField]
	private DialogBackground m_Background; // サークルバックグラウンド

	[SerializeField]
	private GameObject m_ObjectPrefab;

	/// <summary>
	/// Scroller local position at the previous touch check; CheckTouch compares it with the current
	/// position to work out how far to move the background.
	/// </summary>
	private Vector3 beforeScrollerPos = Vector3.zero;

	[SerializeField]
	private Transform m_scroller;

	/// <summary>
	/// Vertical spacing between rows: row n sits at y = OBJECT_OFFSET_Y - DISTANCE_OBJECT * n, so
	/// the third row (n = 2) sits at 70 - 400 = -330.
	/// </summary>
	private readonly float DISTANCE_OBJECT = 200f;
	private readonly float OBJECT_OFFSET_Y = 70;

	[SerializeField]
	private GameObject m_normalTab;

	private List<MissionModel> m_MissionModels;
	/// <summary>
	/// Live rows for the current category, keyed by MissionModel.key, so RenewList can reposition
	/// and refresh existing rows instead of recreating them.
	/// </summary>
	private Dictionary<string, MissionObject> m_MissionObjects = new Dictionary<string, MissionObject>();

	[SerializeField]
	private Transform m_completedScroller;

	[SerializeField]
	private GameObject m_completedTab;

	private List<MissionModel> m_CompletedMissionModels;
	private Dictionary<int, MissionObject> m_CompletedMissionObjects = new Dictionary<int, MissionObject>();

	[SerializeField]
	private Transform titleTransform;

	[SerializeField]
	private exSprite titleIcon;

	[SerializeField]
	private TextMeshHelper titleText;

	[SerializeField]
	private TextMeshHelper titleCount;

	[SerializeField]
	private GameObject m_nextRoot;

	/// <summary>
	/// Selected tab; StartOpen replaces it with the first non-empty category unless the initialize
	/// flag is already set.
	/// </summary>
	private MissionModel.Category m_curCategory = MissionModel.Category.DAILY;

	[SerializeField]
	private GameObject[] m_tabList;

	[SerializeField]
	private exSprite[] m_dailySprites;

	[SerializeField]
	private exSprite[] m_eventSprites;

	[SerializeField]
	private exSprite[] m_normalSprites;

	[SerializeField]
	private Transform m_dailyTabRoot;

	[SerializeField]
	private Transform m_eventTabRoot;

	[SerializeField]
	private Transform m_normalTabRoot;

	[SerializeField]
	private GameObject m_dailyTabNewIcon;

	[SerializeField]
	private GameObject m_eventTabNewIcon;

	[SerializeField]
	private GameObject m_normalTabNewIcon;

	/// <summary>
	/// Transform of the first row whose displayed progress reaches its target; RenewList sets it
	/// and FinishOpen scrolls to it once and then clears it.
	/// </summary>
	private Transform m_CompletedMissionTransform;

	/// <summary>
	/// Once true, StartOpen skips automatic category selection; nothing in this class sets it back
	/// to false, so later opens keep the last category.
	/// </summary>
	private bool m_isInitialize;

	/// <summary>
	/// Only takes effect if called before StartOpen runs, because StartOpen reads the flag.
	/// </summary>
	public void SetCurrentCategory(MissionModel.Category category)
	{
		m_isInitialize = true;
		m_curCategory = category;
	}

	protected override void StartOpen()
	{
		// Priority is daily, then event, then default; if all three lists are null or empty,
		// m_curCategory keeps its current value.
		if (!m_isInitialize)
		{
			m_isInitialize = true;

			// 選択可能なリストから表示するリストをセットする
			List<MissionModel> dailyList = MissionController.I.GetMissionList(MissionModel.Category.DAILY);
			if (dailyList != null && dailyList.Count > 0)
			{
				m_curCategory = MissionModel.Category.DAILY;
			}
			else
			{
				List<MissionModel> eventList = MissionController.I.GetMissionList(MissionModel.Category.EVENT);
				if (eventList != null && eventList.Count > 0)
				{
					m_curCategory = MissionModel.Category.EVENT;
				}
				else
				{
					List<MissionModel> normalList = MissionController.I.GetMissionList(MissionModel.Category.DEFAULT);
					if (normalList != null && normalList.Count > 0)
					{
						m_curCategory = MissionModel.Category.DEFAULT;
					}
				}
			}
		}

		UpdateSelectTab();
		// m_normalTab is the button shown only while the archived list is up, so opening always
		// starts in the normal list view.
		m_normalTab.SetActive(false);
		m_completedTab.SetActive(true);
		RenewList(m_curCategory);
		MissionController.I.UpdateSaveData();
		for (int i = 0; i < m_tabList.Length; i++)
		{
			m_tabList[i].SetActive(true);
		}

		// The mission board BGM fades in only after the one-second fade-out finishes, with all
		// sound effects stopped in between.
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(
				1.0f,
				delegate
				{
					EL_Singleton<SoundManager>.GetInstance().StopAllSE();
					EL_Singleton<SoundManager>.GetInstance().FadeinBGM(
							1.0f,
							BGMClips.BGM_MissionBoard_DL
						);
				}
			);
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
		// Taken after opening finishes so the first CheckTouch measures movement from the settled
		// position.
		beforeScrollerPos = m_ScrollObj.transform.localPosition;

		// Paired with CameraFarOn in StartClose.
		GameController.CameraFarOff();

		if (m_CompletedMissionTransform != null)
		{
			// The callback clears the field, so the auto-scroll to the first reached row happens
			// only once per RenewList.
			StartAutoScroll(m_CompletedMissionTransform.position, 0f, delegate
							{
								m_CompletedMissionTransform = null;
							}
						);
		}
	}

	protected override void Opened()
	{
		CheckTouch();

		UpdateReverb();

		OverLimitCheck();
	}

	protected override void StartClose()
	{
		GameController.CameraFarOn();

		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(
				1.0f,
				delegate
				{
					EL_Singleton<SoundManager>.GetInstance().StopAllSE();
					EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1.0f, SoundManager.GetMainBGM(), null);
				}
			);
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		// Re-enables rows hidden by ShowCompletedList and restores the normal tab state so the
		// next open starts in the list view.
		foreach (KeyValuePair<string, MissionObject> pair in m_MissionObjects)
		{
			pair.Value.gameObject.SetActive(true);
		}

		m_normalTab.SetActive(false);
		m_completedTab.SetActive(true);
		foreach (KeyValuePair<string, MissionObject> pair in m_MissionObjects)
		{
			pair.Value.gameObject.SetActive(true);
		}

		// GetComponentsInChildren includes the scroller itself, so it is skipped and only the
		// archived rows under it are destroyed.
		Transform[] datas = m_completedScroller.GetComponentsInChildren<Transform>();
		foreach (Transform trans in datas)
		{
			if (m_completedScroller != trans)
			{
				Destroy(trans.gameObject);
			}
		}
		// Points scrolling back at the mission list in case the archived list was active when
		// closing.
		m_ScrollObj = m_scroller.gameObject;
		gameObject.SetActive(false);

		// NEWフラグを消す
		MissionController.I.RemoveNew();

		// ミッションボードのNEW表示を更新する
		MissionBoard.CheckAllBoard();
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	// 移動したオブジェクトの座標の取得
	protected override void CheckTouch()
	{
		base.CheckTouch();

		// The vertical difference is scaled by 2/3 so the background moves less vertically than
		// the list; a scroll that raises y by 30 gives an offset of (0, -20).
		Vector3 currentPos = m_ScrollObj.transform.localPosition;
		Vector2 moveVector = new Vector2(
				beforeScrollerPos.x - currentPos.x,
				(beforeScrollerPos.y - currentPos.y) * 2.0f / 3.0f
			);

		ScrollBackground(moveVector);

		// Stored for the next call so each call applies only the movement since the last one.
		beforeScrollerPos = m_ScrollObj.transform.localPosition;
	}

	/**
	 * スクロールのスピードを背景に反映させる
	 * @param moveValue 物体のスクロールした量
	 */
	private void ScrollBackground(Vector2 moveValue)
	{
		// Without a background the movement is simply dropped.
		if (m_Background != null)
		{
			moveValue = new Vector2(moveValue.x, moveValue.y);
			m_Background.AddTextureOffset(moveValue);
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			//　閉じるボタン
			case "CloseButton":
				// Closes by this dialog's GameObject name, without a close animation.
				UIController.CloseDialogNonAnimation(name, null);
				break;
			default:
				break;
		}
	}

	public void SetTitle()
	{
		int level = MissionController.I.GetLevel();
		// The medal sprite name comes from the level, so level 3 gives "mission_medal_03".
		SpriteUtility.SetSpriteFromName(titleIcon, "mission_medal_0" + level.ToString(), ItemMaterialType.Default);
		titleText.SetText(MissionController.I.GetTitle());
		long remainCount = MissionController.I.GetNextCount();
		titleCount.SetText(remainCount.ToString());

		// With nothing left to the next title, the next-count block is hidden and the title text
		// moves from y 14 down to y -5.
		if (remainCount <= 0)
		{
			m_nextRoot.SetActive(false);
			titleText.transform.localPosition = new Vector3(-139, -5, -1);
		}
		else
		{
			m_nextRoot.SetActive(true);
			titleText.transform.localPosition = new Vector3(-139, 14, -1);
		}
	}

	/// <summary>
	/// 現在選択中の種類のミッションリストを更新する
	/// </summary>
	public void UpdateCurrentMissionList()
	{
		RenewList(m_curCategory);
	}

	private void RenewList(MissionModel.Category type)
	{
		// Cleared first so that only the first reached row of this pass is chosen for auto-scroll.
		m_CompletedMissionTransform = null;
		MissionController.I.UpdateStaticMissionState();

		m_MissionModels = MissionController.I.GetMissionList(type);

		float yOffset = OBJECT_OFFSET_Y;
		float maxScrollValue = 0;

		// Scroll limit is one row distance with no missions, otherwise the last row's distance
		// minus the offset: 5 missions give 200 * 4 - 70 = 730, and 1 mission gives -70, which
		// Mathf.Max clamps to 0.
		if (m_MissionModels == null || m_MissionModels.Count == 0)
		{
			maxScrollValue = DISTANCE_OBJECT;
		}
		else
		{
			maxScrollValue = DISTANCE_OBJECT * (m_MissionModels.Count - 1) - yOffset;
		}

		SetLimit(Mathf.Max(maxScrollValue, 0));

		int count = 0;
		List<string> updateMissionObjects = new List<string>();

		if (m_MissionModels != null)
		{
			foreach (MissionModel model in m_MissionModels)
			{
				// 更新されたデータを保有してる場合
				if (m_MissionObjects.ContainsKey(model.key))
				{
					MissionObject mis = m_MissionObjects[model.key];
					mis.cTransform.localPosition = new Vector3(0, -1 * (DISTANCE_OBJECT * count) + yOffset, 0);
				}
				else
				{
					// New rows are parented to the mission list scroller with unit scale so their
					// localPosition is in list coordinates.
					GameObject item = Instantiate(m_ObjectPrefab);
					MissionObject mis = item.GetComponent<MissionObject>();
					mis.cTransform.parent = m_scroller;
					mis.cTransform.localPosition = new Vector3(0, -1 * (DISTANCE_OBJECT * count) + yOffset, 0);
					mis.cTransform.localScale = Vector3.one;
					m_MissionObjects.Add(model.key, mis);
				}

				// displayCount adds progress from other missions; only the first reached row in
				// list order is recorded.
				if (model.displayCount >= model.targetCount && m_CompletedMissionTransform == null)
				{
					m_CompletedMissionTransform = m_MissionObjects[model.key].cTransform;
				}

				// Runs for both reused and new rows so each row shows the refreshed model.
				m_MissionObjects[model.key].SetUI(this, model);
				updateMissionObjects.Add(model.key);

				count++;
			}
		}

		// 存在しないレコードを削除
		List<string> deleteRecords = new List<string>();
		// Rows whose mission did not appear in this pass, for example after switching tabs, are
		// collected first and removed afterwards, since the dictionary cannot be changed while it
		// is being enumerated.
		foreach (KeyValuePair<string, MissionObject> pair in m_MissionObjects)
		{
			if (!updateMissionObjects.Contains(pair.Value.mission.key))
			{
				deleteRecords.Add(pair.Key);
			}
		}
		updateMissionObjects = null;

		foreach (string key in deleteRecords)
		{
			Destroy(m_MissionObjects[key].gameObject);
			m_MissionObjects.Remove(key);
		}
		deleteRecords = null;

		// Tab badges and the title header are refreshed after every rebuild.
		SetTabNewIcon();
		SetTitle();
	}

	private void OnPressedTab(ButtonManager btn)
	{
		// If the archived list is showing, the normal list is restored before switching category.
		if (m_normalTab.activeSelf)
		{
			OnPressedShowList();
		}

		// ButtonNo 0, 1 and 2 map to daily, event and default; any other number leaves the
		// category unchanged but still refreshes the list.
		switch (btn.ButtonNo)
		{
			case 0:
				m_curCategory = MissionModel.Category.DAILY;
				break;
			case 1:
				m_curCategory = MissionModel.Category.EVENT;
				break;
			case 2:
				m_curCategory = MissionModel.Category.DEFAULT;
				break;
		}
		UpdateSelectTab();

		// Scroll returns to the top, and the reference position is reset too so the background
		// does not jump by the reset distance.
		m_ScrollObj.transform.localPosition = Vector3.zero;
		beforeScrollerPos = m_ScrollObj.transform.localPosition;
		UpdateCurrentMissionList();
	}

	/// <summary>
	/// 選択中のタブを更新する
	/// </summary>
	private void UpdateSelectTab()
	{
		for (int i = 0; i < m_dailySprites.Length; i++)
		{
			// Unselected tabs are tinted to 80% grey and the selected tab stays white.
			m_dailySprites[i].color = m_curCategory != MissionModel.Category.DAILY ? new Color(0.8f, 0.8f, 0.8f) : Color.white;
		}

		for (int i = 0; i < m_eventSprites.Length; i++)
		{
			m_eventSprites[i].color = m_curCategory != MissionModel.Category.EVENT ? new Color(0.8f, 0.8f, 0.8f) : Color.white;
		}

		for (int i = 0; i < m_normalSprites.Length; i++)
		{
			m_normalSprites[i].color = m_curCategory != MissionModel.Category.DEFAULT ? new Color(0.8f, 0.8f, 0.8f) : Color.white;
		}

		// The selected tab root is enlarged by 10% in x and y.
		m_dailyTabRoot.localScale = m_curCategory != MissionModel.Category.DAILY ? Vector3.one : new Vector3(1.1f, 1.1f, 1.0f);
		m_eventTabRoot.localScale = m_curCategory != MissionModel.Category.EVENT ? Vector3.one : new Vector3(1.1f, 1.1f, 1.0f);
		m_normalTabRoot.localScale = m_curCategory != MissionModel.Category.DEFAULT ? Vector3.one : new Vector3(1.1f, 1.1f, 1.0f);
	}

	private void SetTabNewIcon()
	{
		List<MissionModel> dailyList = MissionController.I.GetMissionList(MissionModel.Category.DAILY);
		List<MissionModel> eventList = MissionController.I.GetMissionList(MissionModel.Category.EVENT);
		List<MissionModel> normalList = MissionController.I.GetMissionList(MissionModel.Category.DEFAULT);

		// A tab shows its NEW badge when any mission is new or its own count, not displayCount,
		// reaches the target; a null list shows no badge.
		m_dailyTabNewIcon.SetActive(dailyList != null && dailyList.Exists(m => m.isNew || m.count >= m.targetCount));
		m_eventTabNewIcon.SetActive(eventList != null && eventList.Exists(m => m.isNew || m.count >= m.targetCount));
		m_normalTabNewIcon.SetActive(normalList != null && normalList.Exists(m => m.isNew || m.count >= m.targetCount));
	}

	private void OnReleasedShowCompleted()
	{
		// 達成済みのリストをセットする
		WebRequest.sInstance.ReqGetArchivedMissions(models =>
													{
														ShowCompletedList(models);
													},
													_error =>
													{
														UIController.OpenErrorDialogByNetwork(_error, null);
													}
												);
	}

	private void OnPressedShowList()
	{
		// 非表示にしていたものを表示する
		for (int i = 0; i < m_tabList.Length; i++)
		{
			m_tabList[i].SetActive(true);
		}

		foreach (KeyValuePair<string, MissionObject> pair in m_MissionObjects)
		{
			pair.Value.gameObject.SetActive(true);
		}

		// 通常タブ
		m_normalTab.SetActive(false);
		m_completedTab.SetActive(true);

		// 達成済みのリストを非表示にする
		foreach (KeyValuePair<string, MissionObject> pair in m_MissionObjects)
		{
			pair.Value.gameObject.SetActive(true);
		}
		Transform[] datas = m_completedScroller.GetComponentsInChildren<Transform>();
		foreach (Transform trans in datas)
		{
			// タイトル用のものは外す
			if (m_completedScroller != trans)
			{
				Destroy(trans.gameObject);
			}
		}
		// Scrolling returns to the mission list, and the reference position is updated before the
		// list is rebuilt.
		m_ScrollObj = m_scroller.gameObject;
		beforeScrollerPos = m_ScrollObj.transform.localPosition;

		UpdateCurrentMissionList();
	}

	public void ShowCompletedList(List<Drarivan.Models.MissionModel> models)
	{
		// A null result leaves the current view unchanged; an empty list still switches to the
		// archived view, with no rows.
		if (models == null)
			return;

		// 表示を消す
		for (int i = 0; i < m_tabList.Length; i++)
		{
			m_tabList[i].SetActive(false);
		}

		// 消去する
		m_normalTab.SetActive(true);
		m_completedTab.SetActive(false);
		foreach (KeyValuePair<string, MissionObject> pair in m_MissionObjects)
		{
			pair.Value.gameObject.SetActive(false);
		}

		// 表示を更新
		List<MissionModel> m_models = new List<MissionModel>();
		foreach (Drarivan.Models.MissionModel m in models)
		{
			m_models.Add(new MissionModel(m));
		}

		// The archived scroller is reset to the top and becomes the scroll target.
		m_completedScroller.transform.localPosition = Vector3.zero;
		m_ScrollObj = m_completedScroller.gameObject;
		beforeScrollerPos = m_ScrollObj.transform.localPosition;

		float maxScrollValue = 0;
		if (m_models == null || m_models.Count == 0)
		{
			maxScrollValue = DISTANCE_OBJECT;
		}
		else
		{
			// Unlike RenewList, no row offset is subtracted, so 5 archived missions give a limit
			// of 200 * 4 = 800.
			maxScrollValue = DISTANCE_OBJECT * (m_models.Count - 1);
		}

		SetLimit(Mathf.Max(maxScrollValue, 0));
		float yOffset = OBJECT_OFFSET_Y;
		int count = 0;
		if (m_models != null)
		{
			foreach (MissionModel models_ in m_models)
			{
				MissionObject mis;
				// Rows are created fresh on every call and kept in no dictionary; they are removed
				// by destroying the scroller's children when leaving this view or closing.
				GameObject item = Instantiate(m_ObjectPrefab);
				mis = item.GetComponent<MissionObject>();
				mis.cTransform.parent = m_completedScroller;
				mis.cTransform.localPosition = new Vector3(0, -1 * (DISTANCE_OBJECT * count) + yOffset, -1);
				mis.cTransform.localScale = Vector3.one;
				mis.SetUI(this, models_);
				mis.SetAchieved();

				count++;
			}
		}
	}

}
