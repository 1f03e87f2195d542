using UnityEngine;

/// <summary>
/// Phases run 0 to 7 in open-then-close order; NONE (0) is the default value.
/// </summary>
public enum PanelState
{
    NONE,           // 何もなし
    START_OPEN,     // 開始
    OPEN,           // 開く
    FINISH_OPEN,    // 終了
    OPENED,         // OPEN完了
    START_CLOSE,    // 開始
    CLOSE,          // 閉じる
    FINISH_CLOSE,   // 終了
}
