/*
 * Holds a single empty WAIT state, and reports abort once line.Controller says the shop button is
 * active.
 */
using UnityEngine;

public class Tutorial_WaitAkindoShopOpen : TutorialBase2<Tutorial_WaitAkindoShopOpen>
{
    /// <summary>
    /// ステート管理のenum
    /// チュートリアルの番号＋以下の名前のコールバックをチュートリアル内に定義すればOK
    /// </summary>
    private enum StateList
    {
        WAIT = 0,
    }

    public void WAIT()
    {
    }

    public override bool IsAbort()
    {
        return line.Controller.IsActivedShopButton();
    }
}
