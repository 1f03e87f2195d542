/*
 * Two callbacks of identical signature, each given the ButtonManager that raised it.
 */
using UnityEngine;

public delegate void OnButtonPressedDelegate(ButtonManager btn);

public delegate void OnButtonTouchedDelegate(ButtonManager btn);
