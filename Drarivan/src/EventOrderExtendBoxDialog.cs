/*
 * Reuses the reset dialog's OK/close result and callback, and adds a comma-formatted display of
 * the needed count.
 */
using UnityEngine;

/// <summary>
/// 伝票枠の拡張の確認。拡張に要る数を見せ、閉じ終わったら OK で閉じたかどうかを返す。
/// </summary>
public class EventOrderExtendBoxDialog : EventOrderResetOrderDialog
{
    [SerializeField]
    private TextMeshHelper m_needText;

    public void Setup(int _need, System.Action<bool> _onComplete)
    {
        Setup(_onComplete);
        m_needText.SetText(Util.Number2StringComma(_need));
    }
}
