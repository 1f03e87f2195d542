/*
 * Thin static wrapper over the Native notification calls. Register drops delays of 0 or less, and
 * CancelAll does nothing while the player is on a friend island.
 */
using UnityEngine;


//=========================================
//LocalNotification（ローカルプッシュ通知）
//=========================================

public class LocalNotificationPlugin {

    static readonly string JAVACLASS = "jp.brarovik.unity.LocalNotificationPlugin";

    // ローカル通知を設定します.
    public static void Register(int id, string title, string body, int afterSeconds) {
        // 通知時間が0秒以下の場合は無効
        if (afterSeconds <= 0 ) {
            // Lets callers pass a zero result unchecked.
            return;
        }

        Native.RegisterNotification(id, title, body, afterSeconds);
    }

    //登録されている通知を全て削除する
    public static void CancelAll() {
        //フレンドアイランドにいる時は
        //通知のキャンセルをしない。
        if (FriendIslandController.In()) {
            return;
        }

        Native.CancelAllNotification();
    }
}
