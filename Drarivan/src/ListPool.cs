/*
 * Per-type static pool of reusable lists: Get pops and clears a list or allocates a new one, and
 * Release clears a list and pushes it back.
 */
using System.Collections;
using System.Collections.Generic;

public class ListPool<T>
{
	private static Stack<List<T>> s_Pool = new Stack<List<T>>();
	
	public static List<T> Get()
	{
		Stack<List<T>> pool = ListPool<T>.s_Pool;
		if (pool.Count > 0)
		{
			List<T> result = pool.Pop();
			result.Clear();
			return result;
		}
		return new List<T>();
	}
	public static void Release(List<T> list)
	{
		list.Clear();
		ListPool<T>.s_Pool.Push(list);
	}
}
