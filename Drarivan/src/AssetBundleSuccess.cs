/*
 * Declares a callback that takes a Unity AssetBundle and returns nothing.
 */
using UnityEngine;

public delegate void AssetBundleSuccess( AssetBundle assetBundle );
