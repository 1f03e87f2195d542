/*
 * Applies difficulty changes from a list of updates to the game's order list, using each orderId
 * as an index into model.Param, but only while a ShopOrderManager instance exists. The order cache
 * is reset once, and only if at least one difficulty actually changed.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ユーティリティクラス.
/// </summary>
public static class OrderListUtil
{
    /// <summary>
    /// 注文リストの更新.
    /// </summary>
    /// <param name="updateInfos">更新情報.</param>
    public static void UpdateOrderList(List<OrderListPartsModel> updateInfos)
    {
        var isDirty = false;

        if (ShopOrderManager.sInstance != null)
        {
            var model = GameController.sInstance.m_OrderList;

            foreach (var updateInfo in updateInfos)
            {
                // Updates whose orderId is at or beyond the list's count are skipped.
                if (updateInfo.orderId < model.Param.Count())
                {
                    var order = model.Param[updateInfo.orderId];

                    if (order.Difficulty != updateInfo.difficulty)
                    {
                        order.Difficulty = updateInfo.difficulty;
                        isDirty = true;
                    }
                }
            }

            if (isDirty)
            {
                OrderUtilIsland1.sInstance.ResetOrderCache();
            }
        }
    }
}
