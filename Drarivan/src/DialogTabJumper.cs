/*
 * A tab button that scrolls a target dialog to a given transform and is dimmed until the player
 * reaches an unlock level. Update checks the player level every frame but restyles the sprites,
 * text and collider only when that level changes. Pressing the button asks the dialog to
 * auto-scroll.
 */
using UnityEngine;

public class DialogTabJumper : MonoBehaviour
{
    [UnityEngine.SerializeField] DialogBase m_TargetDialog;
    [UnityEngine.SerializeField] Transform m_TargetTransform;
    [UnityEngine.SerializeField] float m_Offset;
    [UnityEngine.SerializeField] int m_UnlockLevel;
    [UnityEngine.SerializeField] exSprite[] m_Sprites;
    [UnityEngine.SerializeField] float m_DisableAlpha = 125f;
    [UnityEngine.SerializeField] float m_EnableAlpha = 255f;
    [UnityEngine.SerializeField] TextMeshHelper m_Text;
    [UnityEngine.SerializeField] BoxCollider m_Collider;

    /// <summary>
    /// Level the current look was applied for. It starts at 0, so the first Update that reads a
    /// nonzero level applies the look.
    /// </summary>
    int m_CachedCurrentLevel;

    //===========================================================
    // <summary>フレーム毎の処理</summary>
    //===========================================================
    void Update ()
    {
        // レベル変更したら
        if (m_CachedCurrentLevel != PlayerController.GetLevel())
        {
            // 今のレベルを保持
            m_CachedCurrentLevel = PlayerController.GetLevel();
            // このボタンのスプライトの表示が押せるか見動きが取れない状態かを見る
            foreach (var sprite in m_Sprites)
            {
                var before = sprite.color;
                // The alpha fields use a 0–255 scale and are divided by 255 for Color. With the
                // defaults, a locked button gets 125/255 ≈ 0.49 alpha and an unlocked one gets 1.
                sprite.color = IsEnableButton() ? new Color(before.r, before.g, before.b, m_EnableAlpha / 255f) : new Color(before.r, before.g, before.b, m_DisableAlpha / 255f);
            }
            // テキストの場合
            {
                var before = m_Text.Color;
                m_Text.SetColor(IsEnableButton() ? new Color(before.r, before.g, before.b, 255f) : new Color(before.r, before.g, before.b, m_DisableAlpha / 255f));
                // 当たり判定を無くす
                m_Collider.enabled = IsEnableButton();
            }
        }
    }
    //===========================================================
    /// <summary>
    /// ボタンが押されたら
    /// </summary>
    //===========================================================
    void ButtonReleased()
    {
        RequestAutoScroll();
    }
    //===========================================================
    // <summary>自動スクロールの要請</summary>
    //===========================================================
    public void RequestAutoScroll()
    {
        // The scroll target is read from the transform's position when the button is pressed, so
        // if that object moves, the next press scrolls to its new place. The completion callback
        // does nothing.
        m_TargetDialog.StartAutoScroll(m_TargetTransform.position, m_Offset, () =>
        {
            ;
        });
    }
    //===========================================================
    // <summary>ボタンが押せる状態か</summary>
    //===========================================================
    private bool IsEnableButton()
    {
        // The button is enabled when the player level is at least m_UnlockLevel. For example, an
        // unlock level of 5 enables it from level 5 upward.
        return (m_UnlockLevel <= PlayerController.GetLevel());
    }
}
