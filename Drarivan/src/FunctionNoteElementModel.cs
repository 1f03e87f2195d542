/*
 * Pairs a functionKey string with an isEnable flag.
 */
using System;

[Serializable]
public class FunctionNoteElementModel
{
	public string functionKey;

	public bool isEnable;

	public FunctionNoteElementModel()
	{
	}
}
