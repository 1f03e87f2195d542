/*
 * Delegate type taking the Unity WWW object, for image failure callbacks.
 */
using UnityEngine;
public delegate void ImageFail(WWW www);
