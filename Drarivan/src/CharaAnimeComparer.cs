/*
 * Compares CharaAnime values by plain equality and hashes each one by its underlying integer
 * value.
 */
using System.Collections.Generic;

internal class CharaAnimeComparer : IEqualityComparer<CharaAnime>
{
	public static CharaAnimeComparer Default = new CharaAnimeComparer();

	public bool Equals(CharaAnime x, CharaAnime y)
	{
		return x == y;
	}

	public int GetHashCode(CharaAnime x)
	{
		return (int)x;
	}
}
