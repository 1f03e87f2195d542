/*
 * Same four members as Language; MAX_NUM, valued 4, counts them.
 */
using UnityEngine;

public enum Locale { JA, EN, KR, CH, MAX_NUM }
