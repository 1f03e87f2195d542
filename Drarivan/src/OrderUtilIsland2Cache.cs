/*
 * Stores order candidates in two layers for OrderUtilIsland2.GetOrderId. One layer is a
 * facility-filtered list tagged with the player level and built facility count it was computed
 * for; the other is a per-customer dictionary of lists narrowed from it. Both layers count as
 * valid only while the level and count passed in match the stored ones, and replacing the facility
 * list drops every customer entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrderUtilIsland2Cache
{

    List<OrderListIsland2.InnerClass> m_FacilityCachedOrder; // 施設のみでキャッシュした値.
    Dictionary<Customer.CUSTOMER_ID, List<OrderListIsland2.InnerClass>> m_CustomerCachedOrder; // お客さんでチェックしたもののキャッシュ.

    /// <summary>
    /// Starts at -1, so the facility check fails until the first UpdateFacilityCachedOrder unless a
    /// caller passes -1.
    /// </summary>
    public int m_CachedPlayerLv = -1; // キャッシュしたPlayerのレベル.
    public int m_CachedBuildedFacilityCount = -1; // キャッシュしたときの施設の数.

    /// <summary>
	/// キャッシュしてある施設のレベル、作成数と
	/// 現在のものが同じかどうか.
	/// </summary>
	/// <param name="playerLv"></param>
	/// <param name="buildedfacilityCount"></param>
	/// <returns></returns>
    public bool IsFacilityCacheEnable(int playerLv, int buildedfacilityCount)
    {

        return m_CachedPlayerLv == playerLv && m_CachedBuildedFacilityCount == buildedfacilityCount;
    }

    /// <summary>
    /// 施設のキャッシュの値を返す.
    /// </summary>
    /// <returns></returns>
    public List<OrderListIsland2.InnerClass> GetFacilityCachedOrder()
    {
        // Returns the stored list itself, which is null before the first update; callers share
        // that object.
        return m_FacilityCachedOrder;
    }
    /// <summary>
    /// 施設のキャッシュを新しくする.
    /// </summary>
    /// <param name="playerLv"></param>
    /// <param name="buildedFacilityCount"></param>
    /// <param name="newOrder"></param>
    public void UpdateFacilityCachedOrder(int playerLv, int buildedFacilityCount, List<OrderListIsland2.InnerClass> newOrder)
    {

        m_CachedPlayerLv = playerLv;
        m_CachedBuildedFacilityCount = buildedFacilityCount;
        m_FacilityCachedOrder = newOrder;

        // 施設のキャッシュを更新したときにはお客のキャッシュをクリアする.
        m_CustomerCachedOrder = null;

    }


    public bool IsCustomerCacheEnable(Customer.CUSTOMER_ID customerId, int playerLv, int buildedFacilityCount)
    {
        return IsFacilityCacheEnable(playerLv, buildedFacilityCount) && m_CustomerCachedOrder != null && m_CustomerCachedOrder.ContainsKey(customerId);
    }

    public List<OrderListIsland2.InnerClass> GetCustomerCachedOrder(Customer.CUSTOMER_ID customerId)
    {
        // Throws KeyNotFoundException when the customer has no entry, so check
        // IsCustomerCacheEnable first.
        return m_CustomerCachedOrder[customerId];
    }


    public void UpdateCustomerCachedOrder(Customer.CUSTOMER_ID customerId, List<OrderListIsland2.InnerClass> newOrder)
    {
        if (m_CustomerCachedOrder == null)
        {
            m_CustomerCachedOrder = new Dictionary<Customer.CUSTOMER_ID, List<OrderListIsland2.InnerClass>>();
        }
        // Dictionary.Add throws on a customer already present; GetOrderId adds only after
        // IsCustomerCacheEnable returned false.
        m_CustomerCachedOrder.Add(customerId, newOrder);
    }
}
