/*
 * Shows a paged popup of the bought fishing rods. Selecting a rod opens an info panel whose layout
 * depends on whether the rod is usable, broken or under repair, and the panel offers equip, repair
 * and ruby time-skip actions. The popup is instantiated lazily from a resource under the "UI"
 * object and cached in _sInstance. SetDialog fills one page from the sorted rod list, swaps icons
 * and queues loading sprites in m_SpriteList. Each frame, Update reveals finished sprites. While a
 * rod is selected, Update either advances the repair countdown or re-picks the normal or broken
 * layout. SetTimer must run before UpdateRepairTime, because it sets the finish time and full
 * duration that the countdown reads.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using DynamicAtlas;
using UnityEngine;

public class FishingRodDialog : MonoBehaviour
{
	/// <summary> 釣竿情報ダイアログの詳細情報の状態
	/// </summary>
	private enum DetailInfoMode
	{
		NORMAL,
		BROKEN,
		REPAIRING
	};
	//! タイマーの更新間隔
	private static readonly float UPDATE_TIME_INTERVAL = 1.0f;

	/// <summary>
	/// Backing field for sInstance. It stays null until the getter manages to build the popup.
	/// </summary>
	public static FishingRodDialog _sInstance;
	public static FishingRodDialog sInstance
	{
		get
		{
			if(_sInstance == null)
			{
				GameObject uI = GameObject.Find("UI");
				// Each failure returns null without caching, so the next access tries again.
				if(uI == null)
				{
					return null;
				}

				Object original = ResUtils.LoadResource("Dialog/FishingRodPopUp");
				if(original == null)
				{
					return null;
				}
				GameObject popUp = Instantiate(original) as GameObject;
				if(popUp == null)
				{
					return null;
				}

				// Assigning transform.parent keeps the world position, so the prefab's local
				// position is saved and restored to keep its offset relative to the UI root.
				Vector3 localPosition = popUp.transform.localPosition;
				popUp.transform.parent = uI.transform;
				popUp.transform.localPosition = localPosition;
				popUp.name = "FishingRodPopUp";
				_sInstance = popUp.GetComponent<FishingRodDialog>();
			}
			return _sInstance;
		}
	}

	FacilityButton m_SelectingButton;
	FishingModel.RodInfo m_SelectingRod;

	exSpriteBorder m_TimerMeter;
	TextMeshHelper m_TimeCounter;

	long m_FinishTime;
	long m_RodRepairFullTime;

	int m_ShortageRubyCount;
	TextMeshHelper m_ShortageRubyCountText;

	/// <summary> 現在表示している釣竿のページ
	/// </summary>
	private int m_Page;
	/// <summary> 釣竿ボタン総数
	/// </summary>
	private int m_AllButtonCount;
	/// <summary> ボタンに適用しているスプライトのリスト
	/// </summary>
	private List<exSprite> m_SpriteList = new List<exSprite>();

	/// <summary> タイマー更新間隔を計測するタイマー
	/// </summary>
	private float m_IntervalCounter;

	private void Awake()
	{
		this.m_TimerMeter = base.transform.FindChild("Info/TimeMeter/MeterBtm/MeterMid").GetComponent<exSpriteBorder>();
		this.m_TimeCounter = base.transform.FindChild("Info/TimeMeter/MeterBtm/Count").GetComponent<TextMeshHelper>();
		this.m_ShortageRubyCountText = base.transform.FindChild("Info/TimeMeter/ShortTimeBtn/RubyBase/Number").GetComponent<TextMeshHelper>();
		// The number of children under FrontPage sets how many rods fit on one page. SetDialog
		// expects those children to be named Button_0 up to Button_(count-1).
		this.m_AllButtonCount = base.transform.FindChild("Menu/FrontPage").childCount;
	}

	private void Update()
	{
		for (int i = 0; i < m_SpriteList.Count; i++)
		{
			// A sprite's renderer stays hidden until its dynamic load completes, and then it is
			// shown and dropped from the list.
			exSprite sprite = m_SpriteList[i];
			if(sprite.IsLoadComplete())
			{
				DynamicSpriteManager.NotifyBlitComplete(sprite);
				sprite.GetComponent<Renderer>().enabled = true;
				m_SpriteList.Remove(sprite);
				// Removing an entry shifts the next one into slot i, so the index steps back to
				// avoid skipping it.
				i--;
			}
			else
			{
				sprite.GetComponent<Renderer>().enabled = false;
			}
		}

		if (m_SelectingButton != null)
		{
			// 現在修理中の釣竿を選択しているか
			if(FishingController.IsRodRepairing(m_SelectingButton.GetItem().ToString()))
			{
				UpdateRepairTime();
			}
			else
			{
				// A selected rod that is not under repair gets its layout rebuilt every frame from
				// its count. SetDialog(false) then redraws the page without clearing the selection
				// or collapsing the panel.
				ItemList rod = GetSelectedRod();
				if(FishingController.GetRodCount(rod.ToString()) > 0)
				{
					this.SetUpDetailInfo(DetailInfoMode.NORMAL);
				}
				else
				{
					this.SetUpDetailInfo(DetailInfoMode.BROKEN);
				}
				this.SetDialog(false);
			}
		}
		else
		{
			SetDialog(false);
		}
	}

	//! ボタンが押されたときに呼ばれるコールバック関数
	public void ButtonPressed(ButtonManager iButton)
	{
		// 釣竿ボタンだったら
		FacilityButton button = iButton.GetComponent<FacilityButton>();
		if(button != null)
		{
			this._TapRodButton(button);
		}
	}

	//! ボタンが離されたときに呼ばれるコールバック関数
	public void ButtonReleased(ButtonManager iButton)
	{
		// Matches on the pressed button's GameObject name. An unlisted name does nothing.
		switch(iButton.name)
		{
			// 「閉じる」ボタン
			case "CloseButton":
				this.CloseUI();
				break;

			// 「装備」ボタン
			case "EquipButton":
				Tutorial_FishingEquipRod.OnTapEquipRod();
				this._TapEquipButton();
				// Equipping closes the popup half a second later. If no cat is summoned at the
				// fishing point, the bait popup opens at once.
				StartCoroutine(this.WaitCloseUI());

				if(!FishingController.sInstance.m_FishingPoint.HasCatSummoned())
				{
					FishingController.sInstance.m_FishingPoint.OpenBaitPopUp();
				}
				break;

			// 「修理」ボタン
			case "RepairButton":
				Tutorial_FishingRepairRod.OnTapRepairButton();
				Tutorial_FishingBuyRod.OnNeedAnotherRod();
				this._TapRepairButton();
				break;

			case "ShortTimeBtn":
				// Uses the ruby cost last worked out by SetTimer or UpdateRepairTime.
				UIController.OpenUseRubyDialog(this.m_ShortageRubyCount, this.gameObject, CautionDetailType.SKIPTIME, 0, 1);
				break;
			
			// 次のページ（右矢印）へ移動
			case "AddPage":
				this.AddPage();
				break;
			
			// 前のページ（左矢印）へ移動
			case "DegPage":
				this.DegPage();
				break;
		}
	}

	private IEnumerator WaitCloseUI()
	{
		yield return new WaitForSeconds(0.5f);
		CloseUI();
		yield break;
	}

	/// <summary> この画面を閉じる
	/// </summary>
	public void CloseUI()
	{
		// Activateされていなかったならここから返りだす
		if(!this.gameObject.activeSelf)
		{
			return;
		}

		// Every FrontPage child must carry a FacilityButton, because each one has its style reset
		// here.
		foreach(Transform tr in sInstance.transform.FindChild("Menu/FrontPage"))
		{
			tr.GetComponent<FacilityButton>().ResetButtonStyle();
		}
		// 存在するボタンのサイズを初期状態に戻す
		this.gameObject.SetActive(false);
		if (!FishingPoint.IsActive) {
			UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.DEFAULT);
		}
	}

	/// <summary> １ページ分のみ進む処理
	/// </summary>
	private void AddPage()
	{
		// Moves forward, or wraps to the first page once the rods cannot fill past this page. With
		// 6 buttons and 10 rods: page 0 checks 10 < 6 (false) and moves to page 1; page 1 checks
		// 10 < 12 (true) and wraps to page 0.
		if (FishingController.sInstance.m_RodList.Count < m_AllButtonCount * (this.m_Page + 1))
		{
			m_Page = 0;
		}
		else
		{
			m_Page++;
		}

		this.SetDialog(true);
	}

	/// <summary> １ページ分のみ戻る処理
	/// </summary>
	private void DegPage()
	{
		// At page 0 this does not go negative; it jumps to the page computed from the rod count
		// and page size.
		if ((m_Page - 1) < 0)
		{
			m_Page = FishingController.sInstance.m_RodList.Count % m_AllButtonCount - 1;
		}
		else
		{
			m_Page--;
		}

		this.SetDialog(true);
	}

	/// <summary> ダイアログのレイアウトの初期化に必要な処理
	/// </summary>
	public void SetDialog(bool resetUIStyle = true)
	{
		this.gameObject.SetActive(true);

		Transform info = sInstance.transform.FindChild("Info");
		// A full reset collapses the info panel to zero scale and drops the selection. A redraw
		// without reset keeps both.
		if (resetUIStyle) {
			info.localScale = new Vector3(0f, 0f, 1f);
			this.m_SelectingButton = null;
			this.m_SelectingRod = null;
		}

		Transform responsiveDialog = sInstance.transform.FindChild("Menu");

		//! 前のページ（左矢印）の表示判定
		responsiveDialog.FindChild("DegPage").gameObject.SetActive(m_Page > 0);
		//! 次のページ（右矢印）の表示判定
		responsiveDialog.FindChild("AddPage").gameObject.SetActive(false);

		int buttonCount = 0;
		// pageIndex counts down the bought rods that belong to earlier pages. With 6 buttons on
		// page 1, the first 6 bought rods are skipped. Rods not bought never use up a slot.
		int pageIndex = m_Page * m_AllButtonCount;
		foreach(KeyValuePair<string, FishingModel.RodInfo> item in FishingController.sInstance.m_RodListIndexSorted)
		{
			if(item.Value.isBuy)
			{
				// 次のページの確認
				if(pageIndex > 0) {
					pageIndex--;
				}
				else
				{
					// ページの最大表示数を超えたかどうか
					if(buttonCount >= m_AllButtonCount)
					{
						// ページ送り（右矢印）ボタンを表示
						responsiveDialog.FindChild("AddPage").gameObject.SetActive(true);
						break;
					}

					// アイテムのenum値の取得
					ItemList rod = GameController.GetItemNameByName(item.Key);

					// ボタンを取得
					Transform button = responsiveDialog.FindChild("FrontPage/Button_" + buttonCount);

					// 装備・修理マークのアクティブ判定
					button.FindChild("Check").gameObject.SetActive(rod == FishingController.sInstance.m_UsingRod);

					// 故障しているかどうかの判定
					bool isBroken = item.Value.count <= 0;
					// 釣竿ボタンのデフォルトの色
					Color defaultColor = button.GetComponent<FacilityButton>().DefaultColor;
					button.FindChild("Batsu").gameObject.SetActive(isBroken);
					button.FindChild("Bg").GetComponent<exSpriteBorder>().color = !isBroken ? defaultColor : Color.gray;

					// 釣竿リストと装備された釣竿が空ではないか判定を合わせて行うと
					// 下では必ず釣竿リストの先頭のアイテムにボタンの状態が変わる
					if (FishingController.sInstance.m_UsingRod == ItemList.NONE && FishingController.sInstance.m_RodList.Count != 0) {
						// 装備されていなくて、釣竿を一つでも持っていたら、リストの先頭のやつを装備する
						FishingController.EquipRod(GameController.GetItemNameByName(FishingController.sInstance.m_RodList.First().Key));
					}

					// 新規マークとアイコンの色設定
					// 選択した、もしくは装備した状態になっていたら新規マークは非表示
					// アイコンの色は故障しているかどうかで設定
					if (item.Value.hasTapped) {
						button.FindChild("New").gameObject.SetActive(false);
						FishingController.sInstance.m_RodList[FishingController.sInstance.m_UsingRod.ToString()].hasTapped = true;
					}
					else if (rod == FishingController.sInstance.m_UsingRod) {
						button.FindChild("New").gameObject.SetActive(false);
						FishingController.sInstance.m_RodList[FishingController.sInstance.m_UsingRod.ToString()].hasTapped = true;
					}
					else {
						button.FindChild("New").gameObject.SetActive(true);
					}
					ItemIconSprite itemSprite = button.FindChild("Item").GetComponent<ItemIconSprite>();
					exSprite sprite = itemSprite.GetComponent<exSprite>();
					FishingRodParam.Param param = FishingController.GetRodParam(rod);
					var rodItemParam = GameController.GetItemParam(rod);

					// 故障しているかどうか
					if(isBroken)
					{
						// 釣竿ボタンアイコンの色の設定
						itemSprite.SetColor(new Color32(255, 255, 255, 155));
						itemSprite.SetupSprite();
						if(sprite != null)
						{
							// The sprite is taken off the pending list so Update will not hide its
							// renderer after the broken image is set.
							if(m_SpriteList.Contains(sprite))
							{
								m_SpriteList.Remove(sprite);
							}

							// 釣竿ボタンアイコンから「故障した」画像へ置き換え
							SpriteUtility.SetSpriteFromName(sprite, param.BreakImageKey, ItemMaterialType.Default);
							sprite.GetComponent<Renderer>().enabled = true;
						}
					}
					else
					{
						// 故障マークを解除
						itemSprite.SetColor(new Color32(255, 255, 255, 255));
						itemSprite.SetupSprite();
						// The item icon reloads only when the sprite's texture does not already
						// match the rod. For example, ObjectId 37 gives "Item0037".
						if(sprite != null && !sprite.textureName.Equals("Item" + string.Format("{0:D4}", rodItemParam.ObjectId)))
						{
							sprite.CancelLoad();
							SpriteUtility.SetItemSprite3(sprite, rod, ItemMaterialType.Default);
							sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
							// The icon stays hidden until Update sees the immediate-priority load
							// finish.
							sprite.GetComponent<Renderer>().enabled = false;
							if (!m_SpriteList.Contains(sprite))
							{
								m_SpriteList.Add(sprite);
							}
						}
					}

					// 初回限定挙動確認用
					if (resetUIStyle)
						button.GetComponent<FacilityButton>().SetItem(rod);

					buttonCount++;
				}
			}

			// This check is inside the loop over rod entries, so the shutter window type is set
			// only when the list has at least one entry and FishingPoint is inactive.
			if (!FishingPoint.IsActive) {
				UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.FISHING_SHUTTER);
			}
		}

		if (resetUIStyle) {
			// Layout is applied only on a full reset. Each button is placed by how many buttons
			// are filled, and buttons past that count are hidden.
			for(int i = 0; i < m_AllButtonCount; i++)
			{
				Transform tr = responsiveDialog.FindChild("FrontPage/Button_" + i);
				if(tr != null)
				{
					tr.GetComponent<FacilityButton>().SetDefaultPos(buttonCount, i);
					SetButtonOptionPosition(tr, buttonCount);
					tr.gameObject.SetActive(i < buttonCount);
				}
			}
		}
		// The open animation restarts from time zero whenever the dialog root is not at unit
		// scale.
		if (resetUIStyle && this.transform.localScale != new Vector3(1f, 1f, 1f)) {
			this.transform.FindChild("Menu").GetComponent<Animation>()["OpenPopUp"].time = 0;
			this.transform.FindChild("Menu").GetComponent<Animation>().Play("OpenPopUp");
		}
	}

	private void SetButtonOptionPosition(Transform button, int count)
	{
		// Badge offsets fall into three bands by button count: below 2, 2 to 3, and 4 or more. For
		// example, a count of 3 puts New and Check at (50,-60,-2) and Batsu at (-50,80,-2).
		button.FindChild("New").localPosition   = (count >= 2) ? ((count >= 4) ? new Vector3 ( 30f, -40f, -2f) : new Vector3 ( 50f, -60f, -2f)) : new Vector3 ( 60f, -70f, -2f);
		button.FindChild("Check").localPosition = (count >= 2) ? ((count >= 4) ? new Vector3 ( 30f, -40f, -2f) : new Vector3 ( 50f, -60f, -2f)) : new Vector3 ( 60f, -70f, -2f);
		button.FindChild("Batsu").localPosition = (count >= 2) ? ((count >= 4) ? new Vector3 (-40f,  60f, -2f) : new Vector3 (-50f,  80f, -2f)) : new Vector3 (-60f,  90f, -2f);
	}

	//! 釣竿ボタンが押されたときの処理.
	private void _TapRodButton(FacilityButton button)
	{
		Tutorial_FishingEquipRod.OnTapRod();
		Tutorial_FishingRepairRod.OnTapRod(button.GetItem());
		FishingController.sInstance.m_RodList[button.GetItem().ToString()].hasTapped = true;
		button.transform.FindChild("New").gameObject.SetActive(false);

		// Tapping with nothing selected selects the rod. Tapping the selected rod again deselects
		// it. Tapping another rod moves the selection there. SetInfoDialog then opens or closes
		// the panel to match.
		if(m_SelectingButton == null)
		{
			button.ButtonSelect();
			m_SelectingButton = button;
			m_SelectingRod = FishingController.sInstance.m_RodList[button.GetItem().ToString()];
		}
		else if(m_SelectingButton == button)
		{
			button.ButtonUnSelect();
			m_SelectingButton = null;
			m_SelectingRod = null;
		}
		else
		{
			button.ButtonSelect();
			m_SelectingButton.ButtonUnSelect();
			m_SelectingButton = button;
			m_SelectingRod = FishingController.sInstance.m_RodList[button.GetItem().ToString()];
		}

		this.SetInfoDialog();
	}

	/// <summary> 「装備」ボタンを押した際の処理
	/// </summary>
	private void _TapEquipButton()
	{
		ItemList rod = GetSelectedRod();
		// Needs a selected button, because GetSelectedRod reads m_SelectingButton. Check marks are
		// cleared on every button before only the selected one shows its mark with a pop
		// animation.
		if(rod != ItemList.NONE)
		{
			FishingController.EquipRod(rod);

			foreach(Transform tr in sInstance.transform.FindChild("Menu/FrontPage"))
			{
				tr.FindChild("Check").gameObject.SetActive(false);
			}
			m_SelectingButton.transform.FindChild("Check").gameObject.SetActive(true);
			m_SelectingButton.transform.FindChild("Check").GetComponent<Animation>().Play("OpenPopUp");
		}
	}

	/// <summary> 「修理」ボタンを押した際の処理
	/// </summary>
	private void _TapRepairButton()
	{
		ItemList nowSelected = GetSelectedRod ();
		// Only one repair may run at a time. If another is running, a caution dialog names both
		// rods. If not, the repair starts only when a cat could be summoned.
		if (FishingController.IsRepairingRodExist ()) {
			UIController.OpenCautionDialogOfExistRepair(nowSelected, FishingController.GetRepairingRod());
		}
		else {
			if (FishingRodBox.SummonCat()) {
				FishingController.StartRepairRod (nowSelected);
				this.SetInfoDialog ();
			}
		}
	}

	private void SetInfoDialog()
	{
		Transform info = sInstance.transform.FindChild("Info");
		// The panel counts as closed when its scale is within 0.1 of (0,0,1), the collapsed scale
		// SetDialog applies.
		var closeAnimationFinished = (Vector3.Distance(info.localScale, new Vector3(0.0f, 0.0f, 1f)) < 0.1f);

		if(m_SelectingButton != null)
		{
			string selectingRodName = GetSelectedRod().ToString();
			bool isBroken = FishingController.IsRodBroken(selectingRodName);
			bool isRepairing = FishingController.IsRodRepairing(selectingRodName);
			TextMeshHelper name = info.FindChild("Name").GetComponent<TextMeshHelper>();
			name.SetTextByKeyString(m_SelectingButton.GetItem().ToString());

			// 故障してない && 修理してない 時
			if(!isBroken && !isRepairing)
			{
				this.SetUpDetailInfo(DetailInfoMode.NORMAL);
			}
			// 故障している && 修理していない 時
			else if(isBroken && !isRepairing)
			{
				this.SetUpDetailInfo(DetailInfoMode.BROKEN);
			}
			// 故障している && 修理してる 時
			else if(isBroken)
			{
				if(isRepairing)
				{
					this.SetUpDetailInfo(DetailInfoMode.REPAIRING);
				}
			}

			// The open or close animation starts only from the opposite state and only when it is
			// not already playing, so repeated taps do not restart it.
			if(closeAnimationFinished && !info.GetComponent<Animation>().IsPlaying("OpenDialog"))
			{
				info.GetComponent<Animation>().Play("OpenDialog");
			}
		}
		else
		{
			if(!closeAnimationFinished && !info.GetComponent<Animation>().IsPlaying("CloseDialog"))
			{
				info.GetComponent<Animation>().Play("CloseDialog");
			}
		}
	}

	/// <summary> 釣竿の詳細情報のステータスの状態を切り替える
	/// </summary>
	private void SetUpDetailInfo(DetailInfoMode mode)
	{
		Transform equipButton = sInstance.transform.FindChild("Info/EquipButton");
		Transform repairButton = sInstance.transform.FindChild("Info/RepairButton");
		Transform status = sInstance.transform.FindChild("Info/Status");
		Transform brokenText = sInstance.transform.FindChild("Info/BrokenText");
		Transform timeMeter = sInstance.transform.FindChild("Info/TimeMeter");
		Transform count = sInstance.transform.FindChild("Info/Count");
		Transform repairTime = sInstance.transform.FindChild("Info/RepairTime");

		// Each mode toggles the same seven children under Info. Only NORMAL shows the equip button
		// and stats, only BROKEN shows the repair button, and only REPAIRING shows the time meter.
		switch(mode)
		{
			// ノーマル状態
			case DetailInfoMode.NORMAL:
				equipButton.gameObject.SetActive(true);
				repairButton.gameObject.SetActive(false);
				status.gameObject.SetActive(true);
				brokenText.gameObject.SetActive(false);
				timeMeter.gameObject.SetActive(false);
				count.gameObject.SetActive(true);
				repairTime.gameObject.SetActive(false);

				RodStatus rodStatus = status.gameObject.GetComponent<RodStatus>();
				rodStatus.Init(FishingController.GetRodParam(GetSelectedRod()));
				SetRodCountFont(GetSelectedRod().ToString());
				break;

			// 故障している状態
			case DetailInfoMode.BROKEN:
				equipButton.gameObject.SetActive(false);
				repairButton.gameObject.SetActive(true);
				status.gameObject.SetActive(false);
				brokenText.gameObject.SetActive(true);
				timeMeter.gameObject.SetActive(false);
				count.gameObject.SetActive(false);
				repairTime.gameObject.SetActive(true);

				SetRepairTimeFont(GetSelectedRod());
				break;

			// 修理中の状態
			case DetailInfoMode.REPAIRING:
				equipButton.gameObject.SetActive(false);
				repairButton.gameObject.SetActive(false);
				status.gameObject.SetActive(false);
				brokenText.gameObject.SetActive(false);
				timeMeter.gameObject.SetActive(true);
				count.gameObject.SetActive(false);
				repairTime.gameObject.SetActive(true);

				SetRepairTimeFont(GetSelectedRod());
				// Sets the finish time and full duration that Update's countdown relies on.
				SetTimer(GetSelectedRod().ToString());
				break;
		}
	}

	/// <summary> ダイアログの釣竿の所持数を設定
	/// </summary>
	/// <param name="selectingRod">選択した釣竿のオブジェクト名</param>
	private void SetRodCountFont(string selectingRod)
	{
		// 釣竿の所持数
		var counter = base.transform.FindChild("Info/Count/CounterFont").GetComponent<TextMeshHelper>();
		var countText = FishingController.GetRodCount(selectingRod).ToString();

		var wordFormat = GameString.GetString("FISHINGROD_DIALOG_COUNTER");
		// The localized format string gets the count wrapped in a red rich-text tag. For example,
		// 3 becomes <color='#ff0000'>3</color> in place of its placeholder.
		var restCountWord = string.Format(wordFormat, "<color='#ff0000'>" + countText + "</color>");
		counter.SetText(restCountWord);
	}

	/// <summary> ダイアログの釣竿の修理に必要な時間を設定
	/// </summary>
	/// <param name="rodItem">釣竿のアイテム</param>
	private void SetRepairTimeFont(ItemList rodItem)
	{
		var counter = base.transform.FindChild("Info/RepairTime/CounterFont").GetComponent<TextMeshHelper>();
		var rodInfo = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectName == rodItem);
		// The rod's base WaitTime, truncated to an int, is shown as its full repair time.
		string repairTime = UIUtility.ConvertTime((int)rodInfo.WaitTime, true);
		counter.SetText(repairTime);
	}

	private void SetTimer(string rodName)
	{
		FishingModel.RodInfo rodInfo = FishingController.sInstance.m_RodList[rodName];
		// The rod's stored time string is parsed as a number and used as the repair finish time.
		m_FinishTime = long.Parse(rodInfo.time);
		var rodInfoFromParam = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectName == GameController.GetItemNameByName(rodName));
		// The full duration is the base WaitTime scaled by the rod's timeScale and truncated. For
		// example, 600 × 0.5 gives 300.
		m_RodRepairFullTime = (long)(rodInfoFromParam.WaitTime * rodInfo.timeScale);
		m_ShortageRubyCount = GameController.getShortageRubyCount(GameController.GetDiffTime(m_FinishTime));
		m_ShortageRubyCountText.SetText(m_ShortageRubyCount.ToString());
	}

	public void SetRepairTimer()
	{
		SetTimer(GetSelectedRod().ToString());
	}

	private void UpdateRepairTime()
	{
		// The negated difference from the finish time is treated as the time left.
		long diffTime = -GameController.GetDiffTime(m_FinishTime);
		m_TimeCounter.SetText(UIUtility.ConvertTime((int)diffTime, false));
		// The meter fills as time passes. With 75 left of 300, its width scale is 1 − 75/300 =
		// 0.75.
		m_TimerMeter.scale = new Vector2(1.0f - ((float)diffTime / (float)m_RodRepairFullTime), 1.0f);
		m_ShortageRubyCount = GameController.getShortageRubyCount(diffTime);
		m_ShortageRubyCountText.SetText(m_ShortageRubyCount.ToString());
	}

	public long GetDiffTime()
	{
		// Gives other callers the same negated difference that UpdateRepairTime displays.
		return -GameController.GetDiffTime(m_FinishTime);
	}

	public long GetRepairFullTime()
	{
		return m_RodRepairFullTime;
	}

	public void SkipTime(ItemList rod)
	{
		FishingController.SkipRepairTime(rod);
	}

	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby, ItemList rod)
	{
		// The log always reports one rod, using the rod's enum name as the production id.
		int newFishingRodNum = 1;
		var productionId = rod.ToString();
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_fishingrod.ToString(), productionId, string.Empty, newFishingRodNum, useRuby);
	}

	public ItemList GetSelectedRod()
	{
		// Requires a selected button. Callers reach it only after a rod has been chosen.
		return m_SelectingButton.GetItem();
	}
}
