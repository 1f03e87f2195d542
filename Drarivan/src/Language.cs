/*
 * Four languages numbered 0 to 3; MAX_NUM, valued 4, counts them.
 */
using UnityEngine;

public enum Language { JA, EN, KR, CH, MAX_NUM }
