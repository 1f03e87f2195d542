using System;
using UnityEngine;

/// <summary>
/// Level table, indexed by player level: the experience the level needs, the comment of its level-up dialog and up to
/// six items (with counts) that it unlocks or gives.
/// </summary>
public class LevelController : DataClassBase
{
	[Serializable]
	public class InnerClass
	{
		public int Experience;
		public string CommentType = string.Empty;
		public ItemList LevelUnLockItem_0 = ItemList.NONE;
		public int LevelUnLockItemCount_0;
		public ItemList LevelUnLockItem_1 = ItemList.NONE;
		public int LevelUnLockItemCount_1;
		public ItemList LevelUnLockItem_2 = ItemList.NONE;
		public int LevelUnLockItemCount_2;
		public ItemList LevelUnLockItem_3 = ItemList.NONE;
		public int LevelUnLockItemCount_3;
		public ItemList LevelUnLockItem_4 = ItemList.NONE;
		public int LevelUnLockItemCount_4;
		public ItemList LevelUnLockItem_5 = ItemList.NONE;
		public int LevelUnLockItemCount_5;
	}

	[SerializeField]
	private InnerClass[] m_Param = new InnerClass[0];

	public InnerClass[] Param
	{
		get
		{
			return m_Param;
		}
	}
}
