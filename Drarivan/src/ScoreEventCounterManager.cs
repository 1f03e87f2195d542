/*
 * Shows the player's point total and the icon for the currently reportable score event, and hides
 * the whole group in three cases: on a friend's island, below level 10, or when no event is
 * reportable. The display is rechecked at Start and about once per second in Update. Any check
 * that gets past the island and level tests refreshes m_EventIndex, and every prefs lookup here
 * reads that index. Other code calls SetCount through sInstance, either to jump straight to the
 * stored total or to count up to it over about one second in Animate. An icon load is started in
 * UpdateDisplayState and finished in Update once the sprite reports its load complete.
 */
using UnityEngine;

/// <summary>
/// ランキングの観戦ボタンに付ける所持スコア数等情報管理クラス
/// </summary>
public class ScoreEventCounterManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it points at whichever instance woke last.
    /// </summary>
    public static ScoreEventCounterManager sInstance;
    [SerializeField] private GameObject m_Objects;           // ゲームボタンのオブジェクト
    [SerializeField] private Transform m_CountTransform;     // 所持ポイント数テキストの位置
    [SerializeField] private TextMeshHelper m_CountFont;     // 所持ポイント数テキストのフォント(アニメ時の数値制御用)
    [SerializeField] private TextMesh m_CountMesh;           // 所持ポイント数テキストのフォント
    [SerializeField] private exSprite m_IconSprite;          // スコアイベントアイコンスプライト

    /// <summary>
    /// While animating, the shown count runs from m_LastCount toward m_TargetCount as
    /// m_AnimateTimer climbs from 0 past one second. m_UpdateOnSecTimer separately paces the
    /// periodic display check.
    /// </summary>
    private bool m_IsAnimating = false;
    private int m_LastCount = 0;
    private int m_TargetCount = 0;
    private float m_AnimateTimer = 0;
    private float m_UpdateOnSecTimer = 0;
    
    // イベントインデックスの更新用
    private int m_EventIndex = -1;

    // ---------------------------------------------------------------

    public bool IsDisplayEnable()
    {
        // 所持スコア等表示条件が満たされているかチェック
        // 全ての連絡船でNG（イベント中でも見れない）
        if (FriendIslandController.In())
        {
            return false;
        }

        // プレイヤーレベルがあるしきい値を超えていない場合
        if (PlayerController.sInstance.m_Level < 10)
        {
            return false;
        }

        // 現在スコアイベントが開催されていない場合
        m_EventIndex = ScoreEventUtil.GetScoreEventReportableId();
        // GetScoreEventReportableId returns -1 when no event is reportable. The index is kept
        // because Update, UpdateDisplayState and SetCount read it afterward. It is only refreshed
        // when the two earlier checks pass.
        if (m_EventIndex == -1)
        {
            return false;
        }

        // 条件が全て満たされた
        return true;
    }

    // ---------------------------------------------------------------

    /// <summary>
    /// ゲーム開始時に１度だけ呼ばれる
    /// </summary>
    private void Awake()
    {
        sInstance = this;
    }

    // ---------------------------------------------------------------

    /// <summary>
    /// ゲーム開始時に１度だけ呼ばれる
    /// </summary>
    private void Start()
    {
        // Sets visibility, count and icon at once instead of waiting for the first timed check in
        // Update.
        UpdateDisplayState();
    }

    // ---------------------------------------------------------------

    /// <summary>
    /// 毎フレーム呼ばれる
    /// </summary>
    private void Update()
    {
        // Runs only between SetCount(true) and the end of the one-second count-up.
        if (m_IsAnimating) Animate();

        // 毎フレーム見ていると読み込み中かどうか判定できないので、1秒ごとに見る
        m_UpdateOnSecTimer += Time.deltaTime;
        if (m_UpdateOnSecTimer > 1f)
        {
            // Resetting to 0 rather than subtracting one second drops the overshoot, so checks are
            // always more than a second apart.
            m_UpdateOnSecTimer = 0;
            UpdateDisplayState();
        }

        // アイコン画像の表示状態を更新
        if (m_IconSprite.IsLoadComplete() && IsDisplayEnable())
        {
            // Restores the icon's real size from the event's stored width and height strings.
            // UpdateDisplayState shrinks it to zero while a new texture loads.
            m_IconSprite.scale = new Vector2( float.Parse(ScoreEventPrefsAccessor.GetIconImageWidth(m_EventIndex)),
                                              float.Parse(ScoreEventPrefsAccessor.GetIconImageHeight(m_EventIndex)));

            // すでに一度表示されてしまっている場合
            if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_IconSprite))
            {
                // The renderer is turned back on only once the dynamic atlas confirms the blit, so
                // the icon is not drawn before its texture is in place.
                m_IconSprite.GetComponent<Renderer>().enabled = true;
            }
        }

        // 読み込み完了していない場合は非表示
        else if (!m_IconSprite.IsLoadComplete())
        {
            // When the sprite is loaded but the display is disabled, the renderer is left as it
            // is; UpdateDisplayState hides the whole group instead.
            m_IconSprite.GetComponent<Renderer>().enabled = false;
        }
    }

    // ---------------------------------------------------------------

    /// <summary>
    /// 所持スコア等再描画
    /// </summary>
    private void UpdateDisplayState()
    {
        if (IsDisplayEnable())
        {
            // 各オブジェクトを表示
            m_Objects.SetActive(true);

            // 所持ポイント数の表示を更新
            m_LastCount = ScoreEventPrefsAccessor.GetTotalPoint(m_EventIndex);
            // Shows the stored total without animation, and this periodic refresh also overwrites
            // m_LastCount.
            SetCountText(m_LastCount);

            // アイコン画像名が合致しない場合は更新
            if (m_IconSprite.textureName != ScoreEventPrefsAccessor.GetIconImageName(m_EventIndex))
            {
                // The texture name differs from the event's icon name. Any pending load is
                // cancelled before the sprite is pointed at the new name and reloaded at immediate
                // priority.
                m_IconSprite.CancelLoad();
                SpriteUtility.SetSpriteFromName(m_IconSprite,
                                                ScoreEventPrefsAccessor.GetIconImageName(m_EventIndex), 
                                                ItemMaterialType.Default);
                m_IconSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);

                // 一時的にスプライトのサイズを最小にしておく
                m_IconSprite.scale = Vector2.zero;
                // Kept at zero scale and hidden until Update sees the load complete and restores
                // size and visibility.
                m_IconSprite.GetComponent<Renderer>().enabled = false;
            }
        }
        else
        {
            // 各オブジェクトを非表示
            m_Objects.SetActive(false);
        }
    }

    // ---------------------------------------------------------------

    /// <summary>
    /// アニメーション
    /// </summary>
    private void Animate()
    {
        m_AnimateTimer += Time.deltaTime;
        // Linear count-up: with m_LastCount 1000, m_TargetCount 2000 and a timer of 0.25, the
        // formatted 1250 is shown. Only the text changes here; size and position follow
        // SetCountText at the end.
        m_CountFont.SetText(Util.Number2StringComma(m_LastCount + (int)((m_TargetCount - m_LastCount) * m_AnimateTimer)));

        // Past one second, the exact target is shown through SetCountText and becomes the starting
        // value for the next animation.
        if (1.0f < m_AnimateTimer)
        {
            SetCountText(m_TargetCount);
            m_LastCount = m_TargetCount;
            m_AnimateTimer = 0;
            m_IsAnimating = false;
        }
    }

    // ---------------------------------------------------------------

    /// <summary>
    /// スコアを設定 -> スコアの文字列を更新
    /// </summary>
    /// <param name="isAnimate"></param>
    public void SetCount(bool isAnimate)
    {
        // An animation starts from the current m_LastCount and from m_AnimateTimer, which is 0
        // after a finished run.
        m_IsAnimating = isAnimate;

        // アニメーション開始
        if (m_IsAnimating)
        {
            m_TargetCount = ScoreEventPrefsAccessor.GetTotalPoint(m_EventIndex);
        }

        // 最終値を直接セットして終了
        else
        {
            m_LastCount = ScoreEventPrefsAccessor.GetTotalPoint(m_EventIndex);
            SetCountText(m_LastCount);
        }
    }

    // ---------------------------------------------------------------

    /// <summary>
    /// スコアの文字列を更新
    /// </summary>
    /// <param name="_money"></param>
    private void SetCountText(int _money)
    {
        // The text size and vertical offset are chosen by the length of this formatted string.
        string moneyString = Util.Number2StringComma(_money);

        // 9桁には直径30.5mmの円、7, 8桁には直径33mmの円、それ以下は35mmまで使用可
        if (moneyString.Length > 9)
        {
            // Lengths over 9 get size 6.5 at y -10, length 9 gets 7 at y -11, lengths 7 and 8 get
            // 8 at y -13, and shorter strings get 10 at y -15. Only y changes; x and z keep their
            // current values.
            m_CountMesh.characterSize = 6.5f;
            m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -10f, m_CountTransform.localPosition.z);
        }
        else if (moneyString.Length > 8)
        {
            m_CountMesh.characterSize = 7f;
            m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -11f, m_CountTransform.localPosition.z);
        }
        else if (moneyString.Length > 6)
        {
            m_CountMesh.characterSize = 8f;
            m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -13f, m_CountTransform.localPosition.z);
        }
        else
        {
            m_CountMesh.characterSize = 10f;
            m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -15f, m_CountTransform.localPosition.z);
        }

        // m_CountMesh is only resized here; the text itself goes through m_CountFont.
        m_CountFont.SetText(moneyString);
    }
}
