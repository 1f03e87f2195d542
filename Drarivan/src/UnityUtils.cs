using System;
using System.Collections;
using UnityEngine;

public static class UnityUtils
{
	/// <summary>
	/// The component of the transform, or with includeChildren the first found in it or its children.
	/// </summary>
	public static T GetComponent<T>(Transform transform, bool includeChildren) where T : Component
	{
		T component = transform.GetComponent<T>();
		if (component == null && includeChildren)
		{
			component = transform.GetComponentInChildren<T>(true);
		}
		return component;
	}

	/// <summary>
	/// Runs the action on the behaviour's coroutine after the given seconds.
	/// </summary>
	public static Coroutine InvokeAfterSeconds(MonoBehaviour behaviour, float seconds, Action action)
	{
		return behaviour.StartCoroutine(InvokeAfterSecondsRoutine(seconds, action));
	}

	private static IEnumerator InvokeAfterSecondsRoutine(float seconds, Action action)
	{
		if (seconds > 0f)
		{
			yield return new WaitForSeconds(seconds);
		}
		action();
	}
}
