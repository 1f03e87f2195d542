/*
 * Places a name plate over a character and shows up to two icon buttons picked by bit flags.
 * SetUpUI lays out the icons for the given flags and only then stores the character, so LateUpdate
 * and ButtonPressed stay idle until it has been called with at least one flag. Each frame,
 * LateUpdate maps the character's world position to the UI camera so the plate follows it.
 * ButtonPressed acts on the pressed button's object name: the closet button opens the accessory
 * shop, and the move button sends the cat by tram to the other island unless that island is full.
 * The plate destroys itself after any move attempt.
 */
using UnityEngine;

public class UINamePlate : MonoBehaviour
{
    /// <summary>
    /// UIフラグ
    /// </summary>
    public enum Button
    {
        /// <summary>
        /// Bit flags; SetUpUI takes any OR of these.
        /// </summary>
        ACC_SHOP = 1 << 0,  // 着替えボタン
        /// <summary>
        /// Each value must stay a distinct single bit, because SetUpUI tests them by mask and
        /// spaces the icons by the number of set flags.
        /// </summary>
        MOVING_SECOND = 1 << 1,  // 第二の島に行くボタン

    }

    /// <summary>
    /// SetUpUI turns these icons on or off and positions them, so the prefab's own layout for them
    /// is overwritten.
    /// </summary>
    [SerializeField] private GameObject m_accShopIcon;
    [SerializeField] private GameObject m_movingIcon;
    
    public TextMeshHelper m_NName;              //テキスト

    private Character m_Character;              //キャラクター
    /// <summary>
    /// Set in Awake; until then LateUpdate leaves the plate where it is.
    /// </summary>
    private Transform m_cacheTrans;             //トランスフォームのキャッシュ
    /// <summary>
    /// Vertical lift in UI units at a camera orthographic size of 8; LateUpdate scales it for other
    /// zoom levels.
    /// </summary>
    public float POS_OFFSET = 170;              //キャラクターの座標

    void Awake()
    {
        m_cacheTrans = transform;
    }

    /// <summary>
    /// Finds the name text by its child path, so the prefab must have NamePlate/Name with a
    /// TextMeshHelper on it.
    /// </summary>
    void Reset()
    {
        m_NName = transform.Find("NamePlate/Name").GetComponent<TextMeshHelper>();
        m_Character = null;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so code after Close in ButtonPressed still
    /// runs.
    /// </summary>
    void Close()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// ネームプレートの押せるボタンの調整
    /// </summary>
    /// <param name="flags"></param>
    public void SetUpUI(Character character,int flags)
    {
        // Icons are 90 units apart and centred on 0. With both flags set, buttonCnt is 2 and the
        // first slot is -45, so the shop icon sits at -45 and the moving icon at 45. With one
        // flag, that icon sits at 0.
        var buttonCnt = Util.GetBitCount(flags);

        // ボタンがない場合はリターン
        if (0 == buttonCnt)
        {
            // With no buttons, the character is not stored, so the plate neither follows it nor
            // responds.
            return;
        }

        // ボタン一つあたりの座標
        float itemPos = -45f * (buttonCnt - 1);

        // アイコンを位置に合わせて動かす
        if(((int)Button.ACC_SHOP & flags) != 0)
        {
            m_accShopIcon.SetActive(true);
            m_accShopIcon.transform.localPosition = new Vector3(itemPos, 0, 0);

            // The position advances only for a shown icon, so the next visible icon takes the next
            // slot with no gap.
            itemPos += 90f;
        }
        else
        {
            m_accShopIcon.SetActive(false);
        }

        if (((int)Button.MOVING_SECOND & flags) != 0)
        {
            m_movingIcon.SetActive(true);
            m_movingIcon.transform.localPosition = new Vector3(itemPos, 0, 0);
            itemPos += 90f;

        }
        else
        {
            m_movingIcon.SetActive(false);
        }

        // Stored after the layout, and before SetNameText, which reads it.
        m_Character = character;
        SetNameText();
    }

    /// <summary>
    /// ボタンをタップされた時の動作
    /// </summary>
    public void ButtonPressed(ButtonManager iButton)
    {
        // Null until SetUpUI has been given at least one flag.
        if(m_Character == null)
        {
            return;
        }

        // CharacterStateがNormal以外の場合はスルー
        if (!m_Character.IsNormal())
        {
            return;
        }

        // Matching uses the button GameObject's name, so renaming a button in the prefab silently
        // disables it.
        switch (iButton.name)
        {
            case "ClosetButton":
                {
                    // 着せ替えダイアログを開く
                    Transform t = GameController.GetAmuseTransform(ItemList.ACCESSORYSHOP.ToString());
                    // If no accessory shop transform is found, nothing happens and the plate stays
                    // open.
                    if (t != null)
                    {
                        UIController.OpenDialogAccessoryShop(m_Character);
                        CatController.Amuse(t.gameObject, m_Character);
                        UIController.AllPopUpClose();
                        // 着替え屋さんにジャンプ
                        GameCamera.MoveHighSpeed(t.transform.position + Vector3.up * 3.8f);
                    }

                }
                break;

            case "MoveButton":
                {

                    // 移動先の島の頭数
                    var saveModel = SaveDataManager.GetSaveData();
                    // The limit is checked against the destination island's cat count and worker
                    // maximum.
                    var catCount = (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP) ? saveModel.m_firstIslandData.nyanko.total : saveModel.m_secondIslandData.nyanko.total;
                    // type is the destination map: the first map when leaving the second, and the
                    // second otherwise.
                    var type = (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP) ? MAP_TYPE.FIRST_MAP : MAP_TYPE.SECOND_MAP;

                    // 上限に達している場合
                    if (catCount >= PlayerController.I.GetMaxWorker(type))
                    {
                        CautionDialog.CautionType caution = CautionDialog.CautionType.CAT_MOVING_LIMIT;
                        UIController.OpenCautionDialog(caution);
                        // Close destroys the plate, and it is called again below; Destroy on an
                        // already-marked object is harmless.
                        Close();
                    }
                    else if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
                    {
                        // 第二の島から第一の島に移動
                        var state = new CharacterState_MoveTram.Parameter();
                        // A ポイント以内に居なかったら、A ポイントまで移動した上で作業を再開する(隣のポイント)
                        state.nearPoint = new Vector2Int(0, 16); // [ グリッド ]
                                                                 // もし作業中の猫が6匹ならば、どこからワープするか
                        state.outPosList.Add(new Vector3(-30.11f, 18.96f, 30f));
                        state.outPosList.Add(new Vector3(2.18f, 35.38f, 30f));
                        state.outPosList.Add(new Vector3(24.71f, 46.75f, 30f));
                        state.outPosList.Add(new Vector3(40f, 55.3f, 30f));
                        state.outPosList.Add(new Vector3(51.2f, 69.6f, 30f));
                        m_Character.ChangeState(CharacterState.MoveTram, state, false);
                        CatController.MovingCat(m_Character,MAP_TYPE.FIRST_MAP);

                    }
                    else
                    {
                        // 第一の島から第二の島に移動
                        // 移動開始、移動中から始まる
                        var state = new CharacterState_MoveTram.Parameter();
                        // A ポイント以内に居なかったら、A ポイントまで移動した上で作業を再開する(隣のポイント)
                        state.nearPoint = new Vector2Int(29, 6); // [ グリッド ]
                                                                 // もし作業中の猫が6匹ならば、どこからワープするか
                        state.outPosList.Add(new Vector3(11.28f, -23.64f, -41.01f));
                        state.outPosList.Add(new Vector3(19.88f, -28.19f, -41.01f));
                        state.outPosList.Add(new Vector3(36f, -36f, -55.01f));
                        m_Character.ChangeState(CharacterState.MoveTram, state, false);
                        CatController.MovingCat(m_Character, MAP_TYPE.SECOND_MAP);
                    }

                    Close();
                }
                break;
            default:
                break;


        }
    }

    void LateUpdate()
    {
        // The plate is only moved when a character is set and both cameras exist; otherwise it
        // keeps its last position.
        if (m_Character != null && m_cacheTrans != null && UICamera.Get() != null && GameCamera.Get() != null)
        {
            // The path goes world to screen through the game camera, then screen to world through
            // the UI camera, keeping the plate's own z.
            var screenPos = GameCamera.Get().WorldToScreenPoint(m_Character.transform.position);
            var uiPos = UICamera.Get().ScreenToWorldPoint(screenPos);

            // The offset grows as the camera zooms in: at orthographicSize 8 the full POS_OFFSET
            // is used, and at 16 half of it.
            m_cacheTrans.position = new Vector3(uiPos.x, uiPos.y, m_cacheTrans.position.z) + Vector3.up * (POS_OFFSET * (8f / GameCamera.Get().orthographicSize));
        }
    }

    //名前をセットする
    void SetNameText()
    {
        // Relies on m_Character being non-null, which SetUpUI ensures by assigning it first.
        m_NName.SetText(m_Character.m_NName);
        //文字の数が6を超えていたら、文字のサイズをちょっと小さくする
        m_NName.GetComponent<TextMesh>().characterSize = (m_Character.m_NName.Length <= 6) ? 10 : 6.5f;
    }
}
