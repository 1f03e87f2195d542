/*
 * Lists the fish dictionary and handles its buttons. Tapping a photo opens the detail dialog for
 * the fish named by the photo's parent and clears that fish's NEW flag, both in the saved record
 * and on the badge. StartOpen shows the event button according to EventFishDictionarySettings,
 * starts the CreateDictionary coroutine and crossfades to the dictionary music. FinishOpen and
 * StartClose turn the far camera off and back on, and StartClose crossfades back to the game
 * music. GetFishSize is a static per-fish scale lookup.
 */
using System.Collections.Generic;
using DynamicAtlas;
using UnityEngine;

public partial class FishDictionaryDialog : DialogBase {
	public GameObject m_PhotoObject;
	[SerializeField] private GameObject m_EventButton;
	
    public enum DialogState {
        NONE = -1,
        NORMAL_VIEW = 0,
        DICTIONARY_VIEW,
        BAITSHOP_VIEW
    }

	private List<GameObject> m_ChachedPhotoList = new List<GameObject>();

	private Color PHOTO_BG_NORMAL = Color.white;
	private Color PHOTO_BG_COMPLEATE = new Color(1f, 0.9140625f, 0.265625f);
	
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
			// The photo's parent object name is the item name; if no item matches it, the tap does
			// nothing.
			case "Photo" :
				ItemListParam.InnerClass data;
				if(GameController.TryGetItemByName(iButton.transform.parent.name, out data)) {
					UIController.OpenDialogFishDictionaryDetail(data.ObjectName, false);
					// リストにNEWを表示しない
					var record = FishingController.GetFishRecord(data.ObjectName);
					// Only an existing record is updated, but the New badge is hidden whether or
					// not a record exists.
					if (record != null) {
						record.isNew = false;
						FishingController.SetFishRecord(record, data.ObjectName);
					}
					iButton.transform.FindChild("New").gameObject.SetActive(false);
				}
				break;
            case "CloseButton":
                UIController.CloseDialogNonAnimation(name);
                break;
			case "EventButton":
				// Hands OpenEventDictionary to the close call instead of opening the event dialog
				// directly.
				UIController.CloseDialogNonAnimation(name, OpenEventDictionary);
                break;
        }
    }

	public void BeforeAction() {
	}

	protected override void StartOpen() {
		if (m_EventButton != null) {
			m_EventButton.SetActive(EventFishDictionarySettings.I.IsEventEnable());
		}
		StartCoroutine(CreateDictionary());

		// BGM
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1.0f, ()=>{
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1.0f, BGMClips.BGM_FishDictionary_DL);
		});
	}

	protected override void Open() {
	}

	protected override void FinishOpen() {
		GameController.CameraFarOff();
	}

	protected override void Opened() {
		CheckTouch();
		UpdateReverb();
        OverLimitCheck();
	}

	protected override void StartClose() {
		GameController.CameraFarOn();

		FishDictionaryObject.Check();
		// BGM
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1.0f, ()=>{
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1.0f, BGMClips.BGM_Game_DL);
		});
	}

	protected override void Close() {
	}

	protected override void FinishClose() {
		gameObject.SetActive(false);
	}

	public void OpenEventDictionary() {
		UIController.OpenDialog("DialogEventFishDictionary");
	}

	#region Static

	/// <summary>
	/// Fish not listed get 1.5; the listed groups get 1.2, 1 and 0.6.
	/// </summary>
	public static Vector2 GetFishSize(ItemList fish) {
		switch (fish) {
			case ItemList.FISHFISHKINMEDAI:
			case ItemList.FISHFISHKIBINAGO:
			case ItemList.FISHFISHTOBIUO:
			case ItemList.FISHFISHMAAJI:
			case ItemList.FISHFISHISAKI:
			case ItemList.FISHFISHTACHIUO:
			case ItemList.FISHFISHSHIROGISU:
			case ItemList.FISHFISHHOUBOU:
			case ItemList.FISHFISHMAHAZE:
			case ItemList.FISHFISHKURUMAEBI:
			case ItemList.FISHFISHKAWAHAGI:
			case ItemList.FISHFISHONIOKOZE:
			case ItemList.FISHFISHRYUGUNOTSUKAI:
			case ItemList.FISHFISHCHOZAME:
			case ItemList.FISHFISHPIRARUCU:
				return new Vector2(1.2f, 1.2f);
			case ItemList.FISHFISHISEEBI:
			case ItemList.FISHFISHMADAKO:
			case ItemList.FISHFISHMADAI:
			case ItemList.FISHFISHROBSTER:
			case ItemList.FISHFISHYOSHIKIRIZAME:
			case ItemList.FISHFISHKIHADAMAGURO:
			case ItemList.FISHFISHMANBO:
			case ItemList.FISHFISHISHIDAI:
				return Vector2.one;
			case ItemList.FISHFISHCLAM:
				return new Vector2(0.6f, 0.6f);
			default:
				return new Vector2(1.5f, 1.5f);
		}
	}
	#endregion

	private void SetAchieveView(Transform target, bool view) {
		var achieveSprite = target.GetComponent<exSprite>();
		var imageIndex = achieveSprite.atlas.GetIndexByName((view == false) ? "achieve_off" : "achieve_on");
		achieveSprite.SetSprite(achieveSprite.atlas, imageIndex);
		target.transform.FindChild("Light").gameObject.SetActive(view);
	}

	/// <summary>
	/// Besides achievements in state 1 or 2, the isNew flag also counts, and a photo tap clears
	/// that flag; a null record is not new.
	/// </summary>
	private bool IsNew(FishingModel.FishRecord record) {
		if (record == null) return false;
		return record.achieve1_state == 1 || record.achieve1_state == 2 || record.achieve2_state == 1 || record.achieve2_state == 2 || record.achieve3_state == 1 || record.achieve3_state == 2 || record.isNew;
	}

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
