/*
 * Stores the string form of each CharaAnime value in a static dictionary that uses
 * CharaAnimeComparer.Default, so ToString runs once for each distinct value and later calls return
 * the stored string.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// パフォーマンス向上が目的
/// 同じ CharaAnim に対して毎回プロパティ .Name で値を取り出さずに、
/// あとはキャッシュ機構を使う
/// </summary>
internal static class AnimeNameCache
{
    static Dictionary<CharaAnime, string> m_cache = new Dictionary<CharaAnime, string>(CharaAnimeComparer.Default);

    public static string ToStringCache(this CharaAnime _anim)
    {
        string animName;
        if (m_cache.TryGetValue(_anim, out animName))
        {
            return animName;
        }
        animName = _anim.ToString();
        m_cache.Add(_anim, animName);
        return animName;
    }
}
