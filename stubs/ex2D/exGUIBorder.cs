// Stand-in for the ex2D plug-in's border definition asset.
using UnityEngine;

public class exGUIBorder : ScriptableObject
{
}
