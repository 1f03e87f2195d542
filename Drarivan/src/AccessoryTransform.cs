/*
 * Holds FrameInfo entries keyed by the atlas, sprite name and facing of the character frame they
 * apply to. OnEnable sorts the list with the strict comparer and fills two dictionaries from
 * string keys to list positions: one ignores facing and one includes it. TryGetFrameInfo and
 * TryGetFrameInfoStrict build the same kind of key from a FrameKey and return the matching entry,
 * falling back to the first entry when the key is unknown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 耳・尻尾などを制御するためのScriptableObject
/// 耳尻尾を左右、表情を左右用意した場合、左右合計4体分必要となる。
/// 流石に冗長なので正面だけ耳の位置を変えるフレームを用意するといった
/// 対応が必要となった用。
/// </summary>
public class AccessoryTransform : ScriptableObject
{
	// フレームの情報.
	//--本体取得に使うキー情報--
	public class FrameKey {
		/// <summary>
		/// atlas may be null, in which case only spriteName, plus turn for strict lookups, forms
		/// the key.
		/// </summary>
		public exAtlas	atlas;
		public string	spriteName;

		// その時点のターンの状態.デフォルトは右
		public bool		turn;
	}

	//--実行時に設定される値--
	public class FrameValue {
		// ロードされたスプライトが対象とするのか,このフレームなのか
		// nullなら無視する.オーバーライドできるように．
		public int?		zValueIndex;
		public int?		spriteIndex;

		// オフセット
		public Vector3	offset = Vector3.zero;

		// 回転量
		public float	rotate;

		// スケール
		public Vector3	scale = Vector3.one;

		// せん断
		public Vector2? shear;
	}

	// フレーム情報極力容量は小さめで
	[System.Serializable]
	public class FrameInfo
	{
		///--本体取得に使うキー情報--
		public exAtlas	targetAtlas;
		public string	targetSpriteName;

		public bool		targetTurned;		// 左右反転しているか

		//-----------------

		// ロードされたスプライトが対象とするのか,このフレームなのか
		// nullなら無視する.オーバーライドできるように．
		public int		zValueIndex;
		public int		spriteIndex;

		// オフセット
		public Vector3	offset;

		// 回転量
		public float	rotate;

		// スケール
		public Vector3	scale;

		// せん断
		public Vector2 	shear = Vector2.zero;
	}

	// シリアライズする場合に定番になりそうなので，Extentionで実装しても良いかも
	private class FrameInfoStrictComparer : IComparer<FrameInfo>
	{
		public static FrameInfoStrictComparer instance = new FrameInfoStrictComparer();

		/// <summary>
		/// Atlas names decide only when both atlases are set and differ. Otherwise the ordinal
		/// sprite name decides, then targetTurned with true first, so of two entries for the same
		/// sprite the turned one sorts first.
		/// </summary>
		public int Compare(FrameInfo a, FrameInfo b)
		{
			var comparer = StringComparer.Ordinal;
			// アトラスがそもそも指定されている場合は
			if ((a.targetAtlas != null) && (b.targetAtlas != null) && (a.targetAtlas != b.targetAtlas))
			{
				return comparer.Compare(a.targetAtlas.name, b.targetAtlas.name);
			}
			// まずアトラス名.次にスプライト名.最後にターンを報告してこの順でソートできるようにする
			int j = comparer.Compare(a.targetSpriteName, b.targetSpriteName);
			if (j != 0) {
				return j;
			}
			// 高速化のためにRとLを逆にしている
			return b.targetTurned.CompareTo(a.targetTurned);
		}
	}

	// targetTurnedを比較しないパターン
	// この場合、アトラス名かスプライト名で比較することになる
	private class FrameInfoComparer : IComparer<FrameInfo>
	{
		public static FrameInfoComparer instance = new FrameInfoComparer();

		/// <summary>
		/// Same ordering without the final facing tie-break, so turned and unturned entries for one
		/// sprite compare equal.
		/// </summary>
		public int Compare(FrameInfo a, FrameInfo b)
		{
			var comparer = StringComparer.Ordinal;
			// アトラスがそもそも指定されている場合は
			if ((a.targetAtlas != null) && (b.targetAtlas != null) && (a.targetAtlas != b.targetAtlas))
			{
				return comparer.Compare(a.targetAtlas.name, b.targetAtlas.name);
			}
			return comparer.Compare(a.targetSpriteName, b.targetSpriteName);
		}
	}

	// フレーム情報のリスト
	public List<FrameInfo> frameInfoArray;


	// フレームを取得から検索して取得できればキャッシュする
	Dictionary<string, int>	frameInfoDic1 = new Dictionary<string, int>();
	Dictionary<string, int>	frameInfoDic2 = new Dictionary<string, int>();
	/// <summary>
	/// Re-sorts in place but does not rebuild the lookup dictionaries.
	/// </summary>
	public void FrameInfoSort(bool flag = false)
	{
		// Indexと名前を一致させるための処理
		frameInfoArray.Sort( FrameInfoStrictComparer.instance );
	}

	/// <summary>
	/// Dictionary values are positions in the sorted list, so sorting must come first. For
	/// duplicate keys the first sorted entry wins, which in the facing-blind table is the turned
	/// entry when both facings exist.
	/// </summary>
	void OnEnable()
	{
		// Indexと名前を一致させるための処理
		frameInfoArray.Sort( FrameInfoStrictComparer.instance );

		// シリアライズ後に設定すれば良い
		int i = 0;
		foreach( FrameInfo info in frameInfoArray )
		{
			if( info == null ) { continue; }

			// キーを作成
			string key;
			if( info.targetAtlas != null )
			{
				// AtlasとSprite名をKeyとした登録と、Spriteの登録
				key = info.targetAtlas.name + info.targetSpriteName;
				if( !frameInfoDic1.ContainsKey(key) )
				{
					frameInfoDic1.Add( key, i );
				}
				// Facing is appended as bool text: atlas A, sprite ear, not turned gives
				// AearFalse.
				key = info.targetAtlas.name + info.targetSpriteName + info.targetTurned;
				if( !frameInfoDic2.ContainsKey(key) )
				{
					frameInfoDic2.Add( key, i );
				}
			}
			else
			{
				// Sprite名だけのimpl
				if( !frameInfoDic1.ContainsKey(info.targetSpriteName) )
				{
					frameInfoDic1.Add( info.targetSpriteName, i );
				}
				key = info.targetSpriteName + info.targetTurned;
				if( !frameInfoDic2.ContainsKey(key) )
				{
					frameInfoDic2.Add( key, i );
				}
			}

			i++;
		}
	}

	/// <summary>
	/// 指定したフレームを取得
	/// </summary>
	private int _GetIndex(FrameKey key)
	{
		// An unknown key returns 0, so callers get the first sorted entry rather than null.
		int index = 0;

		// キーを作成
		if( key.atlas != null )
		{
			if( ! frameInfoDic1.TryGetValue( key.atlas.name + key.spriteName, out index ) )
			{
				return 0;	// デフォルト目を貼っておく
			}
		}
		else
		{
			if( ! frameInfoDic1.TryGetValue( key.spriteName, out index ) )
			{
				return 0;	// デフォルト目を貼っておく
			}
		}
		return index;
	}
	/// <summary>
	/// Same as _GetIndex but includes the facing, matching the frameInfoDic2 keys built in
	/// OnEnable.
	/// </summary>
	private int _GetStrictIndex(FrameKey key)
	{
		int index = 0;

		// キーを作成
		if( key.atlas != null )
		{
			if( ! frameInfoDic2.TryGetValue( key.atlas.name + key.spriteName + key.turn, out index ) )
			{
				return 0;	// デフォルト目を貼っておく
			}
		}
		else
		{
			if( ! frameInfoDic2.TryGetValue( key.spriteName + key.turn, out index ) )
			{
				return 0;	// デフォルト目を貼っておく
			}
		}
		return index;
	}

	/// <summary>
	/// null only when the list is missing or empty; otherwise returns the entry at the resolved
	/// index, which is 0 for unknown keys.
	/// </summary>
	public FrameInfo TryGetFrameInfo( FrameKey key )
	{
		int index = _GetIndex( key );
		if( index >= 0 )
		{
			if( frameInfoArray == null || frameInfoArray.Count <= 0)
			{
				return null;
			}
			return frameInfoArray[index];
		}

		return null;
	}
	public FrameInfo TryGetFrameInfoStrict( FrameKey key )
	{
		// タイプ正確対応.通常は非対応
		int index = _GetStrictIndex( key );
		if( index >= 0 )
		{
			if( frameInfoArray == null || frameInfoArray.Count <= 0)
			{
				return null;
			}
			return frameInfoArray[index];
		}

		return null;
	}
}
