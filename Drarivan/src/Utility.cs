/*
 * Debug-only checks that throw when a condition is false, active only where UNITY_EDITOR is
 * defined and Property.release is unset.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.Diagnostics;

public static class Utility {
	/// <summary>
	/// Without that symbol, call sites and their argument expressions are dropped entirely.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public static void AssertArgument(bool e)
	{
		if(Property.release)
			return;
		
		if(e == false){
			throw new ArgumentException();
		}
	}
	
	[Conditional("UNITY_EDITOR")]
	public static void Assert(bool e)
	{
		if(Property.release)
			return;
		
		if(e == false){
			throw new System.Exception();
		}
	}

	[Conditional("UNITY_EDITOR")]
	public static void Assert(bool e, string msg)
	{
		if(Property.release)
			return;
		
		if(e == false){
			throw new System.Exception(msg);
		}
	}
}
