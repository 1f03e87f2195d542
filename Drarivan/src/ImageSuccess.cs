/*
 * Delegate type receiving a Texture2D; image_path defaults to null when omitted.
 */
using UnityEngine;
public delegate void ImageSuccess(Texture2D texture, string image_path = null);
