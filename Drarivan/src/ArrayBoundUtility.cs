/*
 * Binary searches over ascending lists, returning insertion indices rather than match positions;
 * the overloads without a comparer use Comparer<T>.Default.
 */
using System.Collections.Generic;

public static class ArrayBoundUtility
{
	public delegate int CompareDelegate<Value>(Value a, Value b);
	public delegate Value GetterDelegate<Obj, Value>(Obj obj);

	public static int LowerBound<T>(this IList<T> array, T value, IComparer<T> compare)
	{
		int step, count = array.Count;
		int it;
		int first = 0;

		while(count > 0)
		{
			step = count >> 1;
			it = first + step;

			// Finds the first index whose element is not less than value, or Count if there is
			// none; for [1,3,3,5] and 3 the halving settles first at 1.
			if(compare.Compare(value, array[it]) <= 0)
			{
				count = step;
			}
			else
			{
				first = it + 1;
				count -= step + 1;
			}
		}
		return first;
	}

	public static int LowerBound<T>(this IList<T> array, T value)
	{
		return LowerBound(array, value, Comparer<T>.Default);
	}

	/// <summary>
	/// LowerBound on the keys that getter reads from the elements of a list ascending by that key,
	/// e.g. animation frames by their frame index.
	/// </summary>
	public static int LowerBound<Obj, Value>(this IList<Obj> array, Value value, GetterDelegate<Obj, Value> getter)
	{
		List<Value> keys = new List<Value>(array.Count);
		foreach (Obj obj in array)
		{
			keys.Add(getter(obj));
		}
		return LowerBound(keys, value);
	}

	public static int UpperBound<T>(this IList<T> array, T value, IComparer<T> compare = null)
	{
		if(compare == null) compare = Comparer<T>.Default;
		int step, count = array.Count;
		int it;
		int first = 0;
		while(count > 0)
		{
			step = count >> 1;
			it = first + step;

			// Strict less-than moves past equal elements, so for [1,3,3,5] and 3 this returns 3,
			// and an empty list gives 0.
			if(compare.Compare(value, array[it]) < 0)
			{
				count = step;
			}
			else
			{
				first = it + 1;
				count -= step + 1;
			}
		}
		return first;
	}
}
