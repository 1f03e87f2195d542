/*
 * Shows the detail page for one flower dictionary entry. Setup fills every widget from a Data
 * object, showing secret texts and a grey sprite while the flower's Count is 0, then starts
 * AfterOpenDialog. That coroutine waits until the dialog's own Animation stops and calls
 * AchieveRequest. AchieveRequest sends the achievement states to the server only when one of them
 * equals 1, and sets the stamp from the reply. FinishClose drops the data and hides the season
 * icons so the next Setup starts clean.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class FlowerDictionaryDetailDialog : DialogBase
{
    #region public_variable

    /// <summary>
    /// チャレンジ全達成時の色
    /// </summary>
    private readonly Color BG_COLOR_CLEAR = new Color(1f, 0.9140625f, 0.265625f);

    #endregion

    #region inspector

    /// <summary>
    /// 花番号
    /// </summary>
    [SerializeField]
    private TextMeshHelper m_NumberText;
    /// <summary>
    /// Season badges next to the number. Setup turns on at most one of them and FinishClose turns
    /// all four off, so a reused dialog never shows two.
    /// </summary>
    [SerializeField]
    private GameObject m_SpringNumberIcon;
    [SerializeField]
    private GameObject m_SummerNumberIcon;
    [SerializeField]
    private GameObject m_AutumnNumberIcon;
    [SerializeField]
    private GameObject m_WinterNumberIcon;

    /// <summary>
    /// 花Tips
    /// </summary>
    [SerializeField]
    private TextMeshHelper m_FlowerTipsText;

    /// <summary>
    /// 花名テキストの高さ
    /// </summary>
    private readonly float FLOWER_NAME_DEFAULT_HEIGHT = 3.0f;
    /// <summary>
    /// Local y of the name text: 18 when the furigana line is shown, otherwise the default 3.
    /// </summary>
    private readonly float FLOWER_NAME_SHOW_RUBY_HEIGHT = 18.0f;

    /// <summary>
    /// 種画像(ExSprite)
    /// </summary>
    [SerializeField]
    private exSprite m_SeedSprite;

    /// <summary>
    /// チャレンジ達成画像オブジェクトリスト(achieve_off, achieve_on)
    /// </summary>
    [SerializeField]
    private List<GameObject> m_AchieveObjectList;

    /// <summary>
    /// チャレンジ達成条件テキスト
    /// </summary>
    [SerializeField]
    private List<TextMeshHelper> m_ChallengeTextList;

    /// <summary>
    /// とれた回数テキスト
    /// </summary>
    [SerializeField]
    private TextMeshHelper m_FlowerCountText;

    /// <summary>
    /// チャレンジ達成スタンプリスト
    /// </summary>
    [SerializeField]
    private List<GameObject> m_ChallengeStampList;

    /// <summary>
    /// 花名テキスト
    /// </summary>
    [SerializeField]
    private TextMeshHelper m_FlowerNameText;

    /// <summary>
    /// 花名ふりがなテキスト
    /// </summary>
    [SerializeField]
    private TextMeshHelper m_FlowerNameRubyText;

    /// <summary>
    /// 花画像(ExSprite)
    /// </summary>
    [SerializeField]
    private exSprite m_FlowerSprite;

    /// <summary>
    /// ダイアログBG
    /// </summary>
    [SerializeField]
    private exSpriteBorder m_DialogBg;

    #endregion

    /// <summary>
    /// Entry currently shown. It is set by Setup and cleared by FinishClose, and Setup's helpers
    /// and AchieveRequest read it in between.
    /// </summary>
    private Data m_Data;

    /// <summary>
    /// Awake
    /// </summary>
    protected void Awake()
    {
    }

    /// <summary>
    /// Tapping a stamp plays a sound chosen by stamp and the TapStamp animation, which is not
    /// restarted while it is still playing.
    /// </summary>
    public void ButtonTap(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "AchieveStamp_1":
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishRating4, -1);
                if (!iButton.GetComponent<Animation>().isPlaying)
                {
                    iButton.GetComponent<Animation>().Play("TapStamp");
                }
                break;
            case "AchieveStamp_2":
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishRating1, -1);
                if (!iButton.GetComponent<Animation>().isPlaying)
                {
                    iButton.GetComponent<Animation>().Play("TapStamp");
                }
                break;
        }
    }

    // 離した.
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton" :
                // Closes this dialog, looked up by its GameObject name, without a closing
                // animation.
                UIController.CloseDialogNonAnimation(name);
                break;
        }
    }

    /// <summary>
    /// ダイアログ開始
    /// </summary>
    protected override void StartOpen()
    {
    }

    /// <summary>
    /// ダイアログオープン
    /// </summary>
    protected override void Open()
    {
    }

    /// <summary>
    /// ダイアログ終了
    /// </summary>
    protected override void FinishOpen()
    {
    }

    /// <summary>
    /// オープン完了
    /// </summary>
    protected override void Opened()
    {
        CheckTouch();
        UpdateReverb();
        OverLimitCheck();
    }

    /// <summary>
    /// ダイアログ終了開始
    /// </summary>
    protected override void StartClose()
    {
    }

    /// <summary>
    /// ダイアログクローズ
    /// </summary>
    protected override void Close()
    {
    }

    /// <summary>
    /// ダイアログ終了
    /// </summary>
    protected override void FinishClose()
    {
        m_Data = null;
        m_SpringNumberIcon.SetActive(false);
        m_SummerNumberIcon.SetActive(false);
        m_AutumnNumberIcon.SetActive(false);
        m_WinterNumberIcon.SetActive(false);
        // Deactivating the dialog object also stops any coroutine it is still running.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    /// <param name="data">データ</param>
    public void Setup(Data data)
    {
        m_Data = data;

        // 番号
        m_NumberText.SetText(string.Format("{0:D3}", m_Data.Number));
        // The number above is zero-padded to three digits, so 7 becomes 007. A season outside the
        // four cases leaves every badge hidden.
        switch (m_Data.Season)
        {
            case FlowerParam.Season.SPRING:
                m_SpringNumberIcon.SetActive(true);
                break;
            case FlowerParam.Season.SUMMER:
                m_SummerNumberIcon.SetActive(true);
                break;
            case FlowerParam.Season.AUTUMN:
                m_AutumnNumberIcon.SetActive(true);
                break;
            case FlowerParam.Season.WINTER:
                m_WinterNumberIcon.SetActive(true);
                break;
            default:
                break;
        }

        // 花図鑑説明文
        if (0 < m_Data.Count)
        {
            // Count above 0 means the flower has been caught at least once, so its tips are shown
            // under the key of the Item name plus _TIPS; otherwise a secret placeholder text is
            // used.
            m_FlowerTipsText.SetText(GameString.GetString(m_Data.Item.ToString() + "_TIPS"));
        }
        else
        {
            m_FlowerTipsText.SetText(GameString.GetString("SECRETTEXT2"));
        }
        
        
        // 種アイコン
        m_SeedSprite.CancelLoad();
        SpriteUtility.SetItemSprite3(m_SeedSprite, m_Data.Seed, ItemMaterialType.Default);
        m_SeedSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
        // Pedestal sprites depend only on AchieveStateList, so they are refreshed even for
        // uncaught flowers.
        RefleshAchieveIcon();

        // チャレンジ達成テキスト
        if (m_ChallengeTextList.Count <= m_Data.AchieveTypeList.Count && m_ChallengeTextList.Count <= m_Data.AchieveValueList.Count)
        {
            // Texts are filled only when both the type list and the value list are at least as
            // long as the text slots. With 2 slots and a single type entry, the else branch blanks
            // both slots instead of indexing past the list.
            for (int i = 0; i < m_ChallengeTextList.Count; i++)
            {
                SetChallengeText(m_ChallengeTextList[i], m_Data.AchieveTypeList[i], m_Data.AchieveValueList[i]);
            }
        }
        else
        {
            // 内容が未設定の状態の為空欄
            for (int i = 0; i < m_ChallengeTextList.Count; i++)
            {
                m_ChallengeTextList[i].SetText(string.Empty);
            }
        }

        // とれた回数テキスト
        m_FlowerCountText.SetText(m_Data.Count.ToString() + "かい");
        // SetStamp(0) keeps active only an object named AchieveStamp_0, so the stamps named _1 and
        // _2 are hidden until AfterOpenDialog or the server reply shows one.
        SetStamp(0);
        int clearedAchieveCount = 0;
        // Every state above 0 counts as cleared, including 1. With states [2, 1] the count is 2
        // and the background switches to BG_COLOR_CLEAR; any other count leaves it white.
        foreach (int state in m_Data.AchieveStateList)
        {
            if (0 < state)
            {
            	clearedAchieveCount++;      
            }
        }
        m_DialogBg.color = clearedAchieveCount == 2 ? BG_COLOR_CLEAR : Color.white;

        // 花の名前
        if (0 < m_Data.Count)
        {
            m_FlowerNameText.SetText(GameString.GetString(m_Data.Item.ToString()));

            // Furigana comes from the key of the Item name plus _f. A null or empty result keeps
            // the name at the default height and hides the ruby line; otherwise the name is raised
            // to make room and the reading is shown in parentheses.
            string ruby = GameString.GetString(m_Data.Item.ToString () + "_f");
            if ( string.IsNullOrEmpty( ruby ) )
            {
                Vector3 pos = m_FlowerNameText.transform.localPosition;
                pos = new Vector3(pos.x, FLOWER_NAME_DEFAULT_HEIGHT, pos.z);
                m_FlowerNameText.transform.localPosition = pos;
                
                m_FlowerNameRubyText.gameObject.SetActive(false);
            }
            else
            {
                Vector3 pos = m_FlowerNameText.transform.localPosition;
                pos = new Vector3(pos.x, FLOWER_NAME_SHOW_RUBY_HEIGHT, pos.z);
                m_FlowerNameText.transform.localPosition = pos;
                
                m_FlowerNameRubyText.SetText( "(" + ruby + ")" );
    			m_FlowerNameRubyText.gameObject.SetActive(true);
    		}
        }
        else
        {
            // Uncaught flowers show a placeholder name looked up by key, with no furigana, at the
            // default height.
            m_FlowerNameText.SetTextByKeyString("SECRETTEXT1");
            Vector3 pos = m_FlowerNameText.transform.localPosition;
            pos = new Vector3(pos.x, FLOWER_NAME_DEFAULT_HEIGHT, pos.z);
            m_FlowerNameText.transform.localPosition = pos;
            
            m_FlowerNameRubyText.gameObject.SetActive(false);
        }

        // 花アイコン
        m_FlowerSprite.CancelLoad();

        if (0 < m_Data.Count)
        {
            m_FlowerSprite.color = Color.white;
            SpriteUtility.SetItemSprite3(m_FlowerSprite, m_Data.Item, ItemMaterialType.Default);
        }
        else
        {
            // Uncaught flowers draw the flower sprite grey (0.34) with the SimpleColor material,
            // while caught ones use white and the default material.
            m_FlowerSprite.color = new Color(0.34f, 0.34f, 0.34f, 1.0f);
            SpriteUtility.SetItemSprite3(m_FlowerSprite, m_Data.Item, ItemMaterialType.SimpleColor);
        }
        
        m_FlowerSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);

        // Started last, after every widget is filled, because it reads m_Data.AchieveStateList and
        // drives the stamps.
        StartCoroutine(AfterOpenDialog());
    }

    /// <summary>
    /// 1項目分のチャレンジ名を設定する
    /// </summary>
    /// <param name="targetText">対象TextMesh</param>
    /// <param name="type">達成種別</param>
    /// <param name="value">達成条件</param>
    private void SetChallengeText(TextMeshHelper targetText, FlowerParam.FlowerAchivementType type, string value)
    {
        // Count is checked again so the challenges of uncaught flowers stay behind a placeholder
        // text. For COUNT the value string fills {0} of the localized format, and NONE or any
        // other type gives an empty line.
        if (0 < m_Data.Count)
        {
            string text;
            switch (type)
            {
                case FlowerParam.FlowerAchivementType.COUNT:
                    text = string.Format(GameString.GetString("FLOWER_ACHIEVE_COUNT"), value);
                    break;
                case FlowerParam.FlowerAchivementType.NONE:
                default:
                    text = string.Empty;
                    break;
            }
            targetText.SetText(text);
        }
        else
        {
            targetText.SetText(GameString.GetString("SECRETTEXT3"));
        }
    }

    private void SetAchieve(exSprite targetSprite, bool unlocked)
    {
    }

    /// <summary>
    /// チャレンジ達成画像のAtlasを更新する
    /// </summary>
    private void RefleshAchieveIcon()
    {
        // Each pedestal i follows AchieveStateList[i]. A 0, or no entry because the state list is
        // shorter, gives the achieve_off sprite with its Light child off; any other value gives
        // achieve_on with Light on. Each object needs an exSprite whose atlas holds both names,
        // and a child named Light.
        for (int i = 0; i < this.m_AchieveObjectList.Count; i++)
        {
            exSprite anchorSprite = this.m_AchieveObjectList[i].GetComponent<exSprite>();
            if (this.m_Data.AchieveStateList.Count > i)
            {
                if (this.m_Data.AchieveStateList[i] == 0)
                {
                    // 花図鑑賞 台座：OFF 光：なし
                    int achivementFlagOnSpriteIndex = anchorSprite.atlas.GetIndexByName("achieve_off");
                    anchorSprite.SetSprite(anchorSprite.atlas, achivementFlagOnSpriteIndex, false);
                    this.m_AchieveObjectList[i].transform.FindChild("Light").gameObject.SetActive(false);
                }
                else
                {
                    // 花図鑑賞 台座：ON 光：あり
                    int achivementFlagOffSpriteIndex = anchorSprite.atlas.GetIndexByName("achieve_on");
                    anchorSprite.SetSprite(anchorSprite.atlas, achivementFlagOffSpriteIndex, false);
                    this.m_AchieveObjectList[i].transform.FindChild("Light").gameObject.SetActive(true);
                }
            }
            else
            {
                // 花図鑑賞 台座：OFF 光：なし
                int achivementFlagOnSpriteIndex = anchorSprite.atlas.GetIndexByName("achieve_off");
                anchorSprite.SetSprite(anchorSprite.atlas, achivementFlagOnSpriteIndex, false);
                this.m_AchieveObjectList[i].transform.FindChild("Light").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// スタンプ演出
    /// </summary>
    public void SetStamp(int count, bool isAnimate = false)
    {
        // Every stamp is first reset to scale 1.5 and a -15 degree tilt, and only the one named
        // AchieveStamp_ plus count stays active.
        foreach (GameObject go in this.m_ChallengeStampList)
        {
            go.GetComponent<exSprite>().scale = new Vector2(1.5f, 1.5f);
            go.transform.localEulerAngles = new Vector3(0f, 0f, -15.0f);
            if (go.name == "AchieveStamp_" + count)
            {
            	go.SetActive( true );
            }
            else
            {
            	go.SetActive( false );
            }
        }
        
        if (isAnimate)
        {
            // The animated clip is picked by list position, not by name, so m_ChallengeStampList
            // must hold stamp 1 at index 0 and stamp 2 at index 1. Any other count is shown
            // without animation.
            if (count == 1)
            {
                m_ChallengeStampList[0].GetComponent<Animation>().Play("FlowerAchieveStamp");
            }
            else if (count == 2)
            {
                m_ChallengeStampList[1].GetComponent<Animation>().Play("FlowerAchieveStampSpecial");
            }
        }
    }

    private IEnumerator AfterOpenDialog()
    {
        // 達成済みチャレンジの数
        int clearedAchieveCount = 0;
        foreach (int state in m_Data.AchieveStateList)
        {
            if (0 < state)
            {
                clearedAchieveCount++;
            }
        }
        
        // アニメーション不要＝サーバーリクエスト不要
        if (!IsNeedRequest(m_Data.AchieveStateList))
        {
            // With no state equal to 1 nothing is sent, so the stamp is shown now, animated only
            // when both challenges are cleared; with states [2, 0], AchieveStamp_1 appears without
            // animation.
            SetStamp(clearedAchieveCount, clearedAchieveCount >= 2);
        }
        
        // Waits until the Animation on the dialog object stops, so any result dialog opens after
        // it. AchieveRequest itself does nothing when no state is 1.
        while (GetComponent<Animation>().isPlaying)
        {
            yield return null;
        }

        AchieveRequest();
        yield return null;
    }

    /// <summary>
    /// 達成状況をリクエスト
    /// </summary>
    private void AchieveRequest()
    {
        if (IsNeedRequest(m_Data.AchieveStateList))
        {
            ItemListParam.InnerClass itemInnerClass = GameController.GetItemParam(m_Data.Item);

            // The cleared count is taken before the request and captured by the callbacks, so the
            // stamp matches the states that were sent; [1, 0] gives AchieveStamp_1.
            int clearedAchieveCount = 0;
            foreach (int state in m_Data.AchieveStateList)
            {
                if (0 < state)
                {
                    clearedAchieveCount++;
                }
            }

            // Sends the item's ObjectId with the whole state list. On success, a positive
            // acceptCount opens the Accept dialog and animates the stamp only once that dialog
            // calls back; otherwise the Exist dialog opens and the stamp is set at once. The
            // failure callback shows NetworkError and sets the stamp without animation.
            WebRequest.sInstance.setFlowerAchievement(itemInnerClass.ObjectId, m_Data.AchieveStateList,
                result =>
                {
                    if (0 < result.acceptCount)
                    {
                        UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.Accept, () =>
                        {
                            SetStamp(clearedAchieveCount, true);
                        });
                    }
                    else
                    {
                        UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.Exist);
                        SetStamp(clearedAchieveCount);
                    }
                    
                    List<int> achieveList = new List<int> ();
					Debug.Log ("[FlowerDic]result achieve1:" + result.achieve1);
					Debug.Log ("[FlowerDic]result achieve2:" + result.achieve2);
                    // The server's achieve1 and achieve2 become a new two-entry state list, stored
                    // through FlowerBedController so the client keeps the same states.
                    achieveList.Add(result.achieve1);
                    achieveList.Add(result.achieve2);
                    
                    // クライアントでもステータスを更新しておく
                    FlowerBedController.I.SetAchievementState(m_Data.Item, achieveList);
                },
                () =>
                 {
                     UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.NetworkError);
                     SetStamp(clearedAchieveCount);
                 });
        }
    }

    /// <summary>
    /// リクエストの必要があるかどうかを返す
    /// Server：状態更新が必要かどうかを判断する為
    /// </summary>
    /// <returns>リクエストの必要があるかどうか</returns>
    private bool IsNeedRequest(List<int> stateList)
    {
        // A null list needs no request. Otherwise a request is needed as soon as one state equals
        // exactly 1, so [1, 2] returns true and [2, 2] or an empty list returns false.
        if (stateList == null)
        {
            return false;
        }

        foreach (int state in stateList)
        {
            if (state == 1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// お金要求ボタンの制御(returnはfalse)
    /// </summary>
    /// <returns>OKならtrue</returns>
    public override bool IsMoneyEnable()
    {
        // This dialog never enables the money request button.
        return false;
    }

    /// <summary>
    /// Holds one entry and is passed to Setup. The three achievement lists run in parallel: index i
    /// of the types, values and states describes challenge i. A state of 0 means not cleared and
    /// any state above 0 means cleared, with 1 also triggering a server request.
    /// </summary>
    public class Data
    {
        public int Number;
        public ItemList Item, Seed;
        public FlowerParam.Season Season;
        public int Count;
        public List<FlowerParam.FlowerAchivementType> AchieveTypeList;
        public List<string> AchieveValueList;
        public List<int> AchieveStateList;

        public Data(int number, ItemList item, ItemList seed, FlowerParam.Season season, int count,
            List<FlowerParam.FlowerAchivementType> achiveTypeList, List<string> achiveValueList,
            List<int> achiveStateList)
            : base()
        {
            Number = number;
            Item = item;
            Seed = seed;
            Season = season;
            Count = count;
            AchieveTypeList = achiveTypeList;
            AchieveValueList = achiveValueList;
            AchieveStateList = achiveStateList;
        }
    }

}
