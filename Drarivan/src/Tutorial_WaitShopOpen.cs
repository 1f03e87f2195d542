/*
 * Holds a single empty WAIT state, and reports abort as soon as IsShopOpend returns true.
 */
using UnityEngine;

public class Tutorial_WaitShopOpen : TutorialBase2<Tutorial_WaitShopOpen>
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
        return IsShopOpend();
    }
}
