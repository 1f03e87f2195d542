/*
 * Holds an enumerable set of registered items. Registering an item twice keeps a single copy, and
 * unregistering an absent item changes nothing. GetItemCount reports how many distinct items are
 * registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FieldItemBox<T> : MonoBehaviour, IEnumerable, IEnumerable<T>
{
	private HashSet<T> m_Items = new HashSet<T>();

	IEnumerator<T> IEnumerable<T>.GetEnumerator()
	{
		return this.m_Items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.m_Items.GetEnumerator();
	}

	public void Register(T t)
	{
		this.m_Items.Add(t);
	}

	public void Unregister(T t)
	{
		this.m_Items.Remove(t);
	}

	public int GetItemCount()
	{
		return this.m_Items.Count;
	}

	public bool IsRegistered(T t)
	{
		return this.m_Items.Contains(t);
	}
}
