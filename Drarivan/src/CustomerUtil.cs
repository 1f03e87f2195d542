/*
 * Picks customer speech lines and works out coin and experience rewards for second-island orders.
 * A line is chosen in two steps. First a genre is drawn from the customer's weighted percentage
 * table; if that gives NONE, the genre of the order's first item is used. Then a random line is
 * taken from that genre. Each genre's line list is loaded once and cached. The reward helpers add
 * level and event bonuses and round each bonus up.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CustomerUtil {

  /// <summary>
  /// Line lists from GameString, keyed by genre, filled on first use and kept for the rest of the
  /// run; an empty list is cached too.
  /// </summary>
  private static Dictionary<Customer.SERIF_GENRE, List<string>> m_CachedSerifs = new Dictionary<Customer.SERIF_GENRE, List<string>>();

  public static string GetRandomSerif(Customer.CUSTOMER_ID customerId, int orderId) {
    Customer.SERIF_GENRE genre = GetRandomSerifGenre(customerId);
    string serif = GetRandomSerif(genre, orderId);
    Debug.Log("@@@ GetRandomSerif : " + serif);
    return serif;
  }

  private static Customer.SERIF_GENRE GetRandomSerifGenre(Customer.CUSTOMER_ID customerId) {
    CustomerCatSetting.InnerClass customerCatSetting = GameController.sInstance.CustomerCatSetting.GetParam(customerId);

    // The weights need not sum to 100: with weights 30 and 50, pivot comes from 0 to 79, so 0–29
    // picks the first genre and 30–79 the second.
    int maxpercent = 0;
    foreach (int percent in customerCatSetting.SerifGenrePercent) {
      maxpercent += percent;
    }

    int pivot = UnityEngine.Random.Range(0, maxpercent);
    int percentSum = 0;

    int i = 0;
    foreach (int percent in customerCatSetting.SerifGenrePercent) {
      // An entry with weight zero has an empty range and is never chosen.
      if (percentSum <= pivot && pivot < percentSum + percent) {
        return customerCatSetting.SerifGenre[i];
      }

      percentSum += percent;
      i++;
    }


    return Customer.SERIF_GENRE.NONE;
  }

  private static string GetRandomSerif(Customer.SERIF_GENRE genre, int orderId) {
    Customer.SERIF_GENRE targetGenre = Customer.SERIF_GENRE.NONE;

    if (genre == Customer.SERIF_GENRE.NONE) {
      OrderListIsland2.InnerClass customerCatSetting = GameController.sInstance.OrderListIsland2.GetParam(orderId);
      ItemList itemList = customerCatSetting.OrderItem0;
      targetGenre = GameController.sInstance.m_ItemList.Param[(int)(itemList)].ItemSerifGenre;

      // An item with no genre logs an error, and the method then returns an empty line.
      if (targetGenre == Customer.SERIF_GENRE.NONE) {
        Debug.LogError("Item " + itemList.ToString() + " is not specified serif genre.");
      }
    } else {
      targetGenre = genre;
    }

    if (targetGenre == Customer.SERIF_GENRE.NONE) {
      return string.Empty;
    }

    if (!m_CachedSerifs.ContainsKey(targetGenre)) {
      m_CachedSerifs.Add(targetGenre, GameString.GetSerifs(targetGenre));
    }

    List<string> serifs = m_CachedSerifs[targetGenre];
    // A genre with no lines gives an empty string instead of calling Random.Range on an empty
    // range.
    if (serifs.Count == 0) {
      return string.Empty;
    }

    return serifs[UnityEngine.Random.Range(0, serifs.Count)];
  }

  public static int LotNyanCoinCount(Customer.CUSTOMER_ID customerId, int orderId) {
    CustomerCatSetting.InnerClass customerCatSetting = GameController.sInstance.CustomerCatSetting.GetParam(customerId);
    OrderListIsland2.InnerClass order = GameController.sInstance.OrderListIsland2.GetParam(orderId);
    // Order money times the customer's rate, rounded down: 130 money at a rate of 0.05 gives
    // floor(6.5) = 6.
    return Mathf.FloorToInt(order.Money * customerCatSetting.NyanCoinRate.Lot);
  }

  //ニャンコイン数 + (ニャンコイン数 × レベル補正値)×端数切り上げ
  public static int GetNyanCoinCount(int orderId, OrderShopModel.CustomerData data) {
    // Example: 10 coins with a magnification of 0.15 give 10 + ceil(1.5) = 12.
    return data.NyanCoinCount + Mathf.CeilToInt(FacilityEnhanceUtil.GetIsland2OrderMagnification(orderId) * data.NyanCoinCount);
  }

  public static int GetNyanCoinCountEvent(int orderId, OrderShopModel.CustomerData data) {
    int nyanCoinCount = GetNyanCoinCount(orderId, data);
    // The event bonus is added on top of the level-adjusted count: 12 at a rate of 0.5 gives 12 +
    // 6 = 18.
    return nyanCoinCount + Mathf.CeilToInt(nyanCoinCount * OrderCoinExpController.I.GetCoinUpRate(2));
  }
  
  //第二の島では補正値なし
  public static int GetOrderExp(OrderListIsland2.InnerClass order) {
    return order.ExperiencePoint;
  }

  public static int GetOrderExpEvent(OrderListIsland2.InnerClass order) {
    int orderExp = GetOrderExp(order);
    // The event rate is added to the order's base exp with rounding up: 25 at 0.1 gives 25 +
    // ceil(2.5) = 28.
    return orderExp + Mathf.CeilToInt(orderExp * OrderCoinExpController.I.GetExpUpRate(2));
  }
}
