/*
 * Shows one fish's dictionary page. Setup fills in the number, name, tips, best size, catch count,
 * bait icons, rarity stars, fish image and three achievement badges. It reads them from the fish
 * parameters and from either the normal or the event catch record, and puts secret texts in place
 * of the details when no record exists. Awake must run before Setup because it caches every child
 * reference Setup uses. Setup ends by starting AfterOpenDialog, which waits for the dialog's own
 * animation and then, for records with an achievement in state 1 or 2, reports them to the server
 * and shows the stamp once a reply or an error arrives. Bubble clones are made when the dialog
 * opens and destroyed when it closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DynamicAtlas;

public class FishDictionaryDetailDialog : DialogBase {

    public enum DialogState {
        NONE = -1,
        NORMAL_VIEW = 0,
        DICTIONARY_VIEW,
        BAITSHOP_VIEW
    }

	private TextMeshHelper m_NumberText;
	private TextMeshHelper m_NameText;
    private TextMeshHelper m_TipsText;
	private TextMeshHelper m_RecordSizeText;
	private TextMeshHelper m_RecordCountText;
	private TextMeshHelper m_Achieve1Text;
	private TextMeshHelper m_Achieve2Text;
	private TextMeshHelper m_Achieve3Text;
	private exSprite m_Achieve1Sprite;
	private exSprite m_Achieve2Sprite;
	private exSprite m_Achieve3Sprite;
    
	private GameObject m_AchieveStamp1;
	private GameObject m_AchieveStamp2;
	private GameObject m_AchieveStamp3;

	private Transform m_Stars;
	private exSpriteBorder m_DialogBg;
	private Transform m_FishObject;
	private Transform m_LureText;
	private Transform m_LureBox;
	private exSprite m_FishShadowSprite;
	private Transform m_BubbleParent;

	/// <summary>
	/// Chooses between the event record store and server call and the normal ones; set by Setup and
	/// reset to false in FinishClose.
	/// </summary>
	private bool m_isEvent;

	/// <summary>
	/// Background tint used when all three achievements are met; the background is white otherwise.
	/// </summary>
	private Color BG_COLOR_CLEAR = new Color(1f, 0.9140625f, 0.265625f);

	/// <summary>
	/// Lure slots keyed by child name. SortedList enumerates by key, so bait i fills the i-th slot
	/// in name order, not hierarchy order. Two children with the same name make Add throw in Awake.
	/// </summary>
	SortedList<string, exSprite> m_LureList = new SortedList<string, exSprite>();

	/// <summary>
	/// Lure caption positions indexed by the visible lure count minus one; a count beyond the
	/// array's length hides both the caption and the lure box.
	/// </summary>
	[SerializeField] Vector3[] m_LureTextPos;

	/// <summary>
	/// Same Lures transform as m_LureBox, fetched lazily in SetLureView.
	/// </summary>
	Transform m_LuresObject;

	protected void Awake() {
		base.Awake();
		// Every path looked up here must exist: a missing child comes back null and the chained
		// GetComponent or gameObject access throws.
		m_FishObject = transform.FindChild("PhotoBg/FishSprite");
		m_FishShadowSprite = transform.FindChild("PhotoBg/FishShadow").GetComponent<exSprite>();
		m_NumberText = transform.FindChild("NumberText").GetComponent<TextMeshHelper>();
		m_NameText = transform.FindChild("PhotoBg/NameBg/NameText").GetComponent<TextMeshHelper>();
		m_TipsText = transform.FindChild("DetailBg/TipsText").GetComponent<TextMeshHelper>();
		m_RecordSizeText = transform.FindChild("RecordBg/RecordSizeTitleText/RecordSizeText").GetComponent<TextMeshHelper>();
		m_RecordCountText = transform.FindChild("RecordBg/RecordCountTitleText/RecordCountText").GetComponent<TextMeshHelper>();
		m_Achieve1Text = transform.FindChild("AchieveBg/Achieve_1/AchieveText").GetComponent<TextMeshHelper>();
		m_Achieve2Text = transform.FindChild("AchieveBg/Achieve_2/AchieveText").GetComponent<TextMeshHelper>();
		m_Achieve3Text = transform.FindChild("AchieveBg/Achieve_3/AchieveText").GetComponent<TextMeshHelper>();
		m_Achieve1Sprite = transform.FindChild("AchieveBg/Achieve_1").GetComponent<exSprite>();
		m_Achieve2Sprite = transform.FindChild("AchieveBg/Achieve_2").GetComponent<exSprite>();
		m_Achieve3Sprite = transform.FindChild("AchieveBg/Achieve_3").GetComponent<exSprite>();
		m_LureBox = transform.FindChild("DetailBg/Lures");
		m_AchieveStamp1 = transform.FindChild("AchieveBg/AchieveStamp_1").gameObject;
		m_AchieveStamp2 = transform.FindChild("AchieveBg/AchieveStamp_2").gameObject;
		m_AchieveStamp3 = transform.FindChild("AchieveBg/AchieveStamp_3").gameObject;
        // The _us stamp variants are hidden here and never touched again; only the three stamps
        // cached above are toggled later.
        transform.FindChild("AchieveBg/AchieveStamp_1_us").gameObject.SetActive(false);
        transform.FindChild("AchieveBg/AchieveStamp_2_us").gameObject.SetActive(false);
        transform.FindChild("AchieveBg/AchieveStamp_3_us").gameObject.SetActive(false);

		m_LureText = transform.FindChild("DetailBg/LureText");
		m_Stars = transform.FindChild("PhotoBg/Stars");
		m_DialogBg = GetComponent<exSpriteBorder>();
		// Lure children are collected once, so slots added under Lures after Awake are never
		// filled.
		foreach (Transform child in transform.FindChild("DetailBg/Lures")) {
			m_LureList.Add(child.name, child.GetComponent<exSprite>());
		}
		// The title labels don't depend on the fish, so they are set once here rather than in
		// Setup.
		transform.FindChild("RecordBg/RecordSizeTitleText").GetComponent<TextMeshHelper>().SetTextByKeyString(
			"BEST_RECORD"
			, true
			);
		transform.FindChild("RecordBg/RecordCountTitleText").GetComponent<TextMeshHelper>().SetTextByKeyString(
			"FISHING_COUNT"
			, true
			);
		m_BubbleParent = transform.FindChild("PhotoBg/Bubbles");
	}

	/// <summary>
	/// Stamps react to a tap with a sound and the TapStamp animation, and the third stamp uses a
	/// different sound. The isPlaying check keeps repeated taps from restarting an animation
	/// midway. A tap on the fish sprite does nothing.
	/// </summary>
	public void ButtonTap(ButtonManager iButton) {
		switch (iButton.name) {
		case "FishSprite":
			break;
		case "AchieveStamp_1":
		case "AchieveStamp_2":
			// SE
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishRating4);
			if (!iButton.GetComponent<Animation>().isPlaying) {
				iButton.GetComponent<Animation>().Play("TapStamp");
			}
			break;
		case "AchieveStamp_3":
			// SE
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishRating1);
			if (!iButton.GetComponent<Animation>().isPlaying) {
				iButton.GetComponent<Animation>().Play("TapStamp");
			}
			break;
		}
	}

	public override void ButtonReleased(ButtonManager iButton) {
		switch (iButton.name) {
		case "CloseButton":
			UIController.CloseDialogNonAnimation(name);
			break;
		}
	}

	protected override void StartOpen() {
	}

	protected override void Open() {
	}

	/// <summary>
	/// Clones each bubble template child into the same parent and activates the clone. The children
	/// are copied into a list first because adding clones while enumerating m_BubbleParent would
	/// change the collection being walked.
	/// </summary>
	protected override void FinishOpen() {
		// Bubbles start
		var children = new List<GameObject>();
		foreach (Transform child in m_BubbleParent) children.Add(child.gameObject);
		foreach (var bubble in children)
		{
			GameObject copyobj = GameObject.Instantiate(bubble);
			copyobj.SetParent(m_BubbleParent);
			copyobj.SetlocalPosition(bubble.transform.localPosition);
			copyobj.SetlocalOneScale();
			copyobj.SetActive(true);
		}
	}

	protected override void Opened() {
		CheckTouch();
		UpdateReverb();
        OverLimitCheck();
	}

	protected override void StartClose() {
	}

	protected override void Close() {
	}

	/// <summary>
	/// Only active children are destroyed, so the inactive bubble templates survive for the next
	/// opening while the clones made in FinishOpen are removed. Resetting m_isEvent makes a later
	/// Setup without the flag read normal records.
	/// </summary>
	protected override void FinishClose() {
		foreach (Transform child in m_BubbleParent) {
			if (child.gameObject.activeSelf) Destroy(child.gameObject);
		}
		m_isEvent = false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A null record means the fish has not been caught. In that case the name, tips and
	/// achievement texts use secret texts, the size shows ---, the count shows 0, and the shadow
	/// appears instead of the fish.
	/// </summary>
	public void Setup(ItemList fish, bool isEvent = false) {
		m_isEvent = isEvent;

		FishListParam.InnerClass fishData = FishingController.GetFishParam(fish);
		FishingModel.FishRecord fishRecord = (!m_isEvent) ? FishingController.GetFishRecord(fish) : EventFishDictionaryController.I.GetFishRecord(fish);

		// D3 pads the id to three digits: id 7 shows as 007.
		m_NumberText.SetText(
			"" + GameString.GetString("FISHNUMBER", false, true) + " " + string.Format("{0:D3}", fishData.Id)
			);

		var nameText = GameString.GetString(
			(fishRecord == null) ? "SECRETTEXT1" : fishData.Name.ToString()
			, false, true);
		// Names of up to 10 characters use character size 10 and longer ones use 8, so a
		// 12-character name gets 8.
		m_NameText.GetComponent<TextMesh>().characterSize = (nameText.Length <= 10) ? 10 : 8;
		m_NameText.SetText(nameText);
		SetStarView(fishData);
		m_TipsText.SetText(GameString.GetString(
			(fishRecord == null) ? "SECRETTEXT2" : fishData.Name.ToString() + "_TIPS"
			, false, true));

		m_RecordSizeText.SetText((fishRecord == null) ? "---" :
			string.Format(
				GameString.GetString("Centimeter"),
				"<color='#ed7d2a'>" + fishRecord.size.ToString() + "</color>"
			)
		);
		m_RecordCountText.SetText(
			string.Format(
				GameString.GetString("FISHCOUNT"),
				"<color='#ed7d2a'>" + (fishRecord == null ? "0" : fishRecord.count.ToString()) + "</color>"
			)
		);

		SetLureView(fishData);

		var itemData = GameController.GetItemParam(fish);
		// Scales the sprite so its longer side maps to 200 units: width 400 and height 250 give
		// 200 / 400 = 0.5. A zero size is treated as 1 to avoid dividing by zero. The per-fish
		// DictionarySizeRate is then applied on the transform on top of that.
		if (itemData != null) {
			m_FishObject.GetComponent<exSprite>().CancelLoad();
			SpriteUtility.SetItemSprite3(m_FishObject.GetComponent<exSprite>(),
				fish,
				ItemMaterialType.Default
			);
			m_FishObject.GetComponent<exSprite>().LoadDynamicSprite();
			float imageSizeValue = 0f;
			float scaleValue = 0f;
			if ((m_FishObject.GetComponent<exSprite>().width   - m_FishObject.GetComponent<exSprite>().height) < 0) {
				imageSizeValue = m_FishObject.GetComponent<exSprite>().height;
			} else {
				imageSizeValue = m_FishObject.GetComponent<exSprite>().width;
			}
			if (imageSizeValue == 0) imageSizeValue = 1;
			scaleValue = 200 / imageSizeValue;
			m_FishObject.GetComponent<exSprite>().scale = new Vector2(scaleValue, scaleValue);
			m_FishObject.localPosition = new Vector3(0, -m_FishObject.GetComponent<exSprite>().height / 4.5f, -10f);
			m_FishObject.localScale = Vector3.one * fishData.DictionarySizeRate;

			// The shadow is the same item drawn with the SimpleColor material and a fixed dark
			// tint. Exactly one of fish and shadow is active, depending on whether a record
			// exists.
			m_FishShadowSprite.CancelLoad();
			SpriteUtility.SetItemSprite3(m_FishShadowSprite,
				fish,
				ItemMaterialType.SimpleColor
			);
			m_FishShadowSprite.LoadDynamicSprite();
			m_FishShadowSprite.color = new Color(0.24f, 0.24f, 0.24f);
			m_FishShadowSprite.transform.localScale = Vector3.one * fishData.DictionarySizeRate;
			m_FishObject.gameObject.SetActive(fishRecord != null);
			m_FishShadowSprite.gameObject.SetActive(fishRecord == null);

			// Removes any iTween left over from a previous Setup, so the bob that AfterOpenDialog
			// starts does not stack with an old one.
			var fishMove = m_FishObject.GetComponent<iTween>();
			if (fishMove != null) {
				GameObject.Destroy(fishMove);
			}
		}
		m_Achieve1Text.SetText((fishRecord == null) ? GameString.GetString("SECRETTEXT3") : FishingAchievement.GetAchievementText(fish, 1));
		m_Achieve2Text.SetText((fishRecord == null) ? GameString.GetString("SECRETTEXT3") : FishingAchievement.GetAchievementText(fish, 2));
		m_Achieve3Text.SetText((fishRecord == null) ? GameString.GetString("SECRETTEXT3") : FishingAchievement.GetAchievementText(fish, 3));

		// Counts achievements whose state is above zero; when all three are met, the background
		// switches to BG_COLOR_CLEAR.
		int stampCount = 0;
		if (fishRecord != null) {
			if (fishRecord.achieve1_state > 0) {
				SetAchieve(m_Achieve1Sprite, true);
				stampCount++;
			}
			else {
				SetAchieve(m_Achieve1Sprite, false);
			}

			if (fishRecord.achieve2_state > 0) {
				SetAchieve(m_Achieve2Sprite, true);
				stampCount++;
			}
			else {
				SetAchieve(m_Achieve2Sprite, false);
			}

			if (fishRecord.achieve3_state > 0) {
				SetAchieve(m_Achieve3Sprite, true);
				stampCount++;
			}
			else {
				SetAchieve(m_Achieve3Sprite, false);
			}
		}
		else {
			SetAchieve(m_Achieve1Sprite, false);
			SetAchieve(m_Achieve2Sprite, false);
			SetAchieve(m_Achieve3Sprite, false);
		}
		// All stamps start hidden; AfterOpenDialog or the server reply shows the right one later.
		SetStamp(0);
		m_DialogBg.color = (stampCount == 3) ? BG_COLOR_CLEAR : Color.white;

		StartCoroutine(AfterOpenDialog(
			fishData.Name,
			fishRecord,
			stampCount
		));
	}

	/// <summary>
	/// Picks achieve_on or achieve_off from the sprite's own atlas and shows the Light child only
	/// when unlocked.
	/// </summary>
	void SetAchieve(exSprite targetSprite, bool unlocked) {
		var imageIndex = targetSprite.atlas.GetIndexByName((unlocked == false) ? "achieve_off" : "achieve_on");
		targetSprite.SetSprite(targetSprite.atlas, imageIndex);
		targetSprite.transform.FindChild("Light").gameObject.SetActive(unlocked);
	}

	/// <summary>
	/// Resets every stamp to scale 1.5 and zero rotation, undoing whatever a previous stamp
	/// animation left, then activates only the stamp that matches count; 0 or any value above 3
	/// hides all of them. With isAnimate, stamps 1 and 2 play FishAchieveStamp and stamp 3 plays
	/// FishAchieveStampSpecial.
	/// </summary>
	void SetStamp(int count, bool isAnimate = false) {
		m_AchieveStamp1.GetComponent<exSprite>().scale = new Vector2(1.5f, 1.5f);
		m_AchieveStamp1.transform.localEulerAngles = Vector3.zero;
		m_AchieveStamp1.SetActive(count == 1);
		m_AchieveStamp2.GetComponent<exSprite>().scale = new Vector2(1.5f, 1.5f);
		m_AchieveStamp2.transform.localEulerAngles = Vector3.zero;
		m_AchieveStamp2.SetActive(count == 2);
		m_AchieveStamp3.GetComponent<exSprite>().scale = new Vector2(1.5f, 1.5f);
		m_AchieveStamp3.transform.localEulerAngles = Vector3.zero;
		m_AchieveStamp3.SetActive(count == 3);
		if (isAnimate) {
			if (count == 1) {
				m_AchieveStamp1.GetComponent<Animation>().Play("FishAchieveStamp");
			}
			else if (count == 2) {
				m_AchieveStamp2.GetComponent<Animation>().Play("FishAchieveStamp");
			}
			else if (count == 3) {
				m_AchieveStamp3.GetComponent<Animation>().Play("FishAchieveStampSpecial");
			}
		}
	}

	/// <summary>
	/// The star count is the number of star children minus Rare: 7 children with Rare 3 give 4,
	/// which picks rare_star_2. A count below 3 picks rare_star_1 and 5 or more picks rare_star_3.
	/// Each child must be named star_ followed by an integer, or int.Parse throws. Stars whose
	/// number is at least the count are dimmed, so with a count of 4, star_4 and above are grey.
	/// </summary>
	private void SetStarView(FishListParam.InnerClass fishInfo) {

		int starCount  = m_Stars.childCount - (int)fishInfo.Rare;
		string starSprite = "rare_star_1";
		if(starCount < 3){
			starSprite = "rare_star_1";
		} else if(starCount < 5){
			starSprite = "rare_star_2";
		} else {
			starSprite = "rare_star_3";
		}
		foreach (Transform star in m_Stars) {
			int cnt = int.Parse( star.name.Replace("star_", string.Empty) );
			exSprite s = star.GetComponent<exSprite>();
			s.SetSprite(
				s.atlas,
				s.atlas.GetIndexByName(starSprite)
			);
			s.color = (cnt >= starCount) ? new Color(0.26f, 0.26f, 0.26f, 1) : Color.white;
		}
	}

	/// <summary>
	/// i walks the fish's Bait array in step with the lure slots, and j counts the slots actually
	/// filled. Entries equal to ItemList.NONE and slots past the array's end are hidden. For
	/// example, two baits place the caption at m_LureTextPos[1], and no bait hides both the box and
	/// the caption. More than 3 visible lures shrink the lure row to 0.7.
	/// </summary>
	private void SetLureView(FishListParam.InnerClass fishInfo) {

		int i = 0, j = 0;
		foreach (var lure in m_LureList) {
			if (i < fishInfo.Bait.Length && fishInfo.Bait[i] != ItemList.NONE) {
				lure.Value.CancelLoad();
				SpriteUtility.SetItemSprite3(lure.Value,
					GameController.GetItemNameByName(fishInfo.Bait[i].ToString()),
					ItemMaterialType.Default
				);
				lure.Value.LoadDynamicSprite();
				lure.Value.gameObject.SetActive(true);
				j++;
			}
			else {
				lure.Value.gameObject.SetActive(false);
			}
			i++;
		}
		if (j > 0 && m_LureTextPos.Length > j - 1) {
			m_LureText.localPosition = m_LureTextPos[j - 1];
			m_LureBox.gameObject.SetActive(true);
			m_LureText.gameObject.SetActive(true);
		}
		else {
			m_LureBox.gameObject.SetActive(false);
			m_LureText.gameObject.SetActive(false);
		}

		if (m_LuresObject == null) m_LuresObject = transform.FindChild("DetailBg/Lures");
		if (j > 3) m_LuresObject.localScale = new Vector3(0.7f, 0.7f, 1f);
		else m_LuresObject.localScale = new Vector3(1f, 1f, 1f);

	}

	/// <summary>
	/// Records with no achievement in state 1 or 2 get their stamp right away, animated only when
	/// all three are met. The loop then waits until this object's Animation stops before the server
	/// request. The fish bob, 15 units over 3 seconds ping-ponging, starts only for caught fish.
	/// </summary>
	private IEnumerator AfterOpenDialog(ItemList fish, FishingModel.FishRecord record, int stampCount) {
		// State
		if (!IsNew(record)) {
			SetStamp(stampCount, stampCount >= 3);
		}
		while (GetComponent<Animation>().isPlaying) {
			yield return null;
		}

		AchieveRequest(fish, record, stampCount);

		if (record != null) {
			iTween.MoveBy(m_FishObject.gameObject, iTween.Hash("y", 15f
															   , "time", 3f
															   , "easetype", "easeInOutQuad"
															   , "looptype", "pingpong"
															   )
			);
		}
	}

	/// <summary>
	/// Runs only for records with an achievement in state 1 or 2, so record is non-null inside. If
	/// the server accepts more than zero, the accept dialog opens and the stamp animates once that
	/// dialog calls back. Otherwise the Exist dialog opens and the stamp appears without animation.
	/// The record then takes the server's achievement states and is saved to the store that matches
	/// m_isEvent. On a network error, an error dialog opens and the locally counted stamp is shown.
	/// </summary>
	private void AchieveRequest(ItemList fish, FishingModel.FishRecord record, int stampCount) {
		if (IsNew(record)) {
			ItemListParam.InnerClass itemData = GameController.GetItemParam(fish);
			if (!m_isEvent) {
				WebRequest.sInstance.setFishingAchievement(itemData.ObjectId, record, (result) => {
					if (result.acceptCount > 0) {
						UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.Accept, () => {
							SetStamp(stampCount, true);
						});
					}
					else {
						UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.Exist);
						SetStamp(stampCount);
					}
					record.achieve1_state = result.achieve1;
					record.achieve2_state = result.achieve2;
					record.achieve3_state = result.achieve3;
					FishingController.SetFishRecord(record, fish);
				}, () => {
					UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.NetworkError);
					SetStamp(stampCount, false);
				});
			}
			else {
				WebRequest.sInstance.setEventFishingAchievement(EventFishDictionaryController.I.GetEventName(), itemData.ObjectId, record, (result) => {
					if (result.acceptCount > 0) {
						UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.Accept, () => {
							SetStamp(stampCount, true);
						});
					}
					else {
						UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.Exist);
						SetStamp(stampCount);
					}
					// The event branch also clears isNew before saving the record.
					record.isNew = false;
					record.achieve1_state = result.achieve1;
					record.achieve2_state = result.achieve2;
					record.achieve3_state = result.achieve3;
					EventFishDictionaryController.I.SetFishRecord(record, fish);
				}, () => {
					UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.NetworkError);
					SetStamp(stampCount, false);
				});
			}
		}
	}

	/// <summary>
	/// True when any achievement is in state 1 or 2; a null record counts as not new. Unlike the
	/// list dialog's check, it ignores isNew.
	/// </summary>
	private bool IsNew(FishingModel.FishRecord record) {
		if (record == null) return false;
		return record.achieve1_state == 1 || record.achieve1_state == 2 || record.achieve2_state == 1 || record.achieve2_state == 2 || record.achieve3_state == 1 || record.achieve3_state == 2;
    }
	
    public override bool IsMoneyEnable() {
        return false;
    }

}
