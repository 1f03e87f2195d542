using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A command list for CharaScript, kept as an asset on the decoration part. Each command has its type and its
/// int and float arguments.
/// </summary>
public class CharaScriptData : ScriptableObject
{
	[Serializable]
	public class Data
	{
		public CharaScript.Type actionType;
		public int[] iParam = new int[0];
		public float[] fParam = new float[0];
	}

	public List<Data> data = new List<Data>();
}
