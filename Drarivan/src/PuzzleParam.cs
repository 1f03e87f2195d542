using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// パズルのマスターデータ: one row per puzzle, its piece item, how many pieces complete it (divCnt),
/// its pictures and text tags.
/// </summary>
public class PuzzleParam : DataClassBase
{
	[Serializable]
	public class Param
	{
		public int id;
		public ItemList pieceID = ItemList.NONE;
		public int divCnt;
		public ItemList pictID = ItemList.NONE;
		public ItemList thumbnailID = ItemList.NONE;
		public string titleTag;
		public string commentTag;
		public string hintTag;
	}

	public List<Param> Params = new List<Param>();
}
