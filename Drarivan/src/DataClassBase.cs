/*
 * ScriptableObject base that gives each derived data asset a serialized DATA_VERSION integer.
 */
using UnityEngine;

public class DataClassBase : ScriptableObject {
	
	public int DATA_VERSION;
}
