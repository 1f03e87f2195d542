/*
 * Joins path segments with exactly one slash between each adjacent pair.
 */
using System;
using System.Linq;

public static class AssetPathUtils
{
	public static string CombinePaths(params string[] paths)
	{
		// パスを結合する関数
		Func<string, string, string> dys =
			(a, b) => a.TrimEnd('/') + "/" + b.TrimStart('/');

		return paths.Aggregate(dys);
	}
}
