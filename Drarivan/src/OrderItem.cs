/*
 * ITEMID takes the value 0 and ITEMNUM the value 1.
 */
using UnityEngine;

public enum OrderItem {ITEMID, ITEMNUM}
