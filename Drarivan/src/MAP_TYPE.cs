/*
 * Two maps numbered 0 and 1; MAX, valued 2, counts them.
 */
using UnityEngine;

public enum MAP_TYPE {FIRST_MAP, SECOND_MAP, MAX}
