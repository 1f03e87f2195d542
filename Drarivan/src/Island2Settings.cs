/*
 * Static tuning values: a tram unlock level and five customer-count thresholds.
 */
using UnityEngine;

public static class Island2Settings
{
    public static int TRAM_UNLOCK_LEVEL = 100;
    public static int[] UNLOCK_CUSTOMER_COUNT = new int[] { 3, 5, 7, 9, 11 };
}
