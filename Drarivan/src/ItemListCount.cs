/*
 * Declares a single member, N, fixed at the value 3900.
 */
using UnityEngine;

public enum ItemListCount {
	N = 3900,
}
