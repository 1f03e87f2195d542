/*
 * Serializable pair of public integer fields, a type and a num.
 */
using System;

[Serializable]
public class AcceptItemNumModel
{
	public int type;

	public int num;

	public AcceptItemNumModel()
	{
	}
}
