/*
 * Runs the event fish dictionary dialog: it reacts to its buttons and fills in the DialogBase open
 * and close hooks. On open it starts the CreateDictionary coroutine, switches the camera far
 * setting off and crossfades to the dictionary BGM. On close it turns the camera far setting back
 * on, calls FishDictionaryObject.Check and crossfades back to the game BGM. The normal-dictionary
 * button closes the dialog with OpenNormalDictionary as the close callback and also sets a flag
 * that FinishClose reads after hiding the dialog. A photo button opens that fish's detail dialog
 * and clears its new mark, both in the stored record and on the button.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class EventFishDictionaryDialog : DialogBase
{
    /// <summary>
    /// NONE is pinned to -1, so the other states count up from 0 in declaration order: NORMAL_VIEW
    /// is 0, DICTIONARY_VIEW is 1 and BAITSHOP_VIEW is 2.
    /// </summary>
    public enum DialogState
    {
        NONE = -1,
        NORMAL_VIEW,
        DICTIONARY_VIEW,
        BAITSHOP_VIEW,
    }

    //募集している魚たちを写したフォトのベースプレハブ
    public GameObject m_PhotoObject = null;

    //図鑑ボタン押下時に、専用の図鑑を開くフラグ
    private bool m_IsOpenNormalDictionaryAfterClose = false;

    //生成済みの図鑑フォトリスト。
    private List<GameObject> m_ChachedPhotoList = new List<GameObject>();

    /// <summary>
    /// Photo background tints: plain white by default, and a separate fixed RGB tint for completed
    /// entries.
    /// </summary>
    private Color PHOTO_BG_NORMAL = Color.white;
    private Color PHOTO_BG_COMPLEATE = new Color(1f, 0.9140625f, 0.265625f);

    /// <summary>
    /// Branches on the released button's GameObject name; any name without a case does nothing.
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            //フォトボタン
            case "Photo":
                ItemListParam.InnerClass fishParam;
                // The photo button's parent object carries the fish item's name, so that name is
                // the lookup key; if no item matches, the detail dialog is not opened and the
                // badge is left as is.
                if (GameController.TryGetItemByName(iButton.transform.parent.name, out fishParam))
                {
                    // ダイアログ表示
                    UIController.OpenDialogFishDictionaryDetail(fishParam.ObjectName, true);

                    // 追加
                    var record = EventFishDictionaryController.I.GetFishRecord(fishParam.ObjectName);
                    // Only an existing record is changed: isNew is cleared and the record is
                    // written back under the same object name. The New badge on the button is
                    // hidden whether or not a record exists.
                    if (record != null)
                    {
                        record.isNew = false;
                        EventFishDictionaryController.I.SetFishRecord(record, fishParam.ObjectName, false);
                    }
                    // New の表記
                    iButton.transform.FindChild("New").gameObject.SetActive(false);
                }
                break;

            //閉じるボタン
            case "CloseButton":
                // Clears the flag so that FinishClose opens nothing after this plain close.
                UIController.CloseDialogNonAnimation(name, null);
                m_IsOpenNormalDictionaryAfterClose = false;
                break;

            //通常図鑑ボタン
            case "NormalButton":
                // Passes OpenNormalDictionary as the close callback and also sets the flag that
                // FinishClose checks.
                UIController.CloseDialogNonAnimation(name, OpenNormalDictionary);
                m_IsOpenNormalDictionaryAfterClose = true;
                break;

            //ニュースイベントボタン
            case "EventPageButton":
                UIController.sInstance.OpenEventNewsDialog("/eventnews/showeventfishdictionary", true);
                break;
        }
    }

    public void BeforeAction()
    {
    }

    protected override void StartOpen()
    {
        // Runs as a coroutine, so building the photos can span several frames while the dialog
        // opens.
        StartCoroutine(CreateDictionary());

        // Fades the current BGM out over 1 second; only in the completion callback are all SEs
        // stopped and the dictionary track faded in over 1 second. StartClose does the same, back
        // to the game track.
        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1f, () =>
        {
            EL_Singleton<SoundManager>.GetInstance().StopAllSE();
            EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, BGMClips.BGM_FishDictionary_DL, null);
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
        GameController.CameraFarOn();

        FishDictionaryObject.Check();

        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1f, () =>
        {
            EL_Singleton<SoundManager>.GetInstance().StopAllSE();
            EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, BGMClips.BGM_Game_DL, null);
        });
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
    {
        // Deactivates this dialog first; the normal dictionary is then opened only if NormalButton
        // set the flag.
        gameObject.SetActive(false);
        // 通常図鑑を開く
        if (m_IsOpenNormalDictionaryAfterClose == true)
        {
            OpenNormalDictionary();
        }

    }

    /// <summary>
    /// 通常図鑑を開く
    /// </summary>
    public void OpenNormalDictionary()
    {
        UIController.OpenDialog("DialogFishDictionary", null);
    }

    //サイズごとに倍率を変えて比較しやすくする。
    public static Vector2 GetFishSize(ItemList fish)
    {
        // Listed small fish return 1.2, listed large fish return 1 (unscaled), and every fish in
        // neither list falls through to 1.5. For example, FISHFISHMADAI returns (1, 1) and
        // FISHFISHMAAJI returns (1.2, 1.2).
        switch (fish)
        {
            //小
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
            //大
            case ItemList.FISHFISHISEEBI:
            case ItemList.FISHFISHMADAKO:
            case ItemList.FISHFISHMADAI:
            case ItemList.FISHFISHROBSTER:
            case ItemList.FISHFISHYOSHIKIRIZAME:
            case ItemList.FISHFISHKIHADAMAGURO:
            case ItemList.FISHFISHMANBO:
            case ItemList.FISHFISHISHIDAI:
            case ItemList.FISHFISHCLAM:
                return Vector2.one;
        }

        return new Vector2(1.5f, 1.5f);
    }

    void SetAchieveView(Transform target, bool view)
    {
        // Looks up achieve_on or achieve_off by name in the sprite's current atlas and swaps to
        // it; the Light child is shown only when view is true.
        var sprite = target.GetComponent<exSprite>();
        int spriteIdx = sprite.atlas.GetIndexByName(view ? "achieve_on" : "achieve_off");
        sprite.SetSprite(sprite.atlas, spriteIdx, false);
        target.FindChild("Light").gameObject.SetActive(view);
    }

    /// <summary>
    /// 図鑑に新規匹数が記録されているか判定
    /// </summary>
    bool IsNew(FishingModel.FishRecord record)
    {
        // A missing record counts as not new.
        if (record == null)
        {
            return false;
        }

        // New when any of the three achievement states is 1 or 2, or isNew is set. For example,
        // achieve2_state 2 with the other states 0 and isNew false gives true; states of 0 or 3
        // with isNew false give false.
        return
            record.achieve1_state == 1
        ||  record.achieve1_state == 2
        ||  record.achieve2_state == 1
        ||  record.achieve2_state == 2
        ||  record.achieve3_state == 1
        ||  record.achieve3_state == 2
        ||  record.isNew;
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
