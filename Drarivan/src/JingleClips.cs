/*
 * Six clips follow ERROR (-1), so MAX_NUM equals 6, their count.
 */
using UnityEngine;

public enum JingleClips { ERROR = -1, JIN000, JIN001, JIN002,
    JIN000_DL, JIN001_DL, JIN002_DL, MAX_NUM }
