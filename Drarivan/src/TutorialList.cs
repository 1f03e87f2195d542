/*
 * Serializable table of tutorial entries; each InnerClass row gives one tutorial's name, unlock
 * levels, start delay, shop flag and map type, read in order by TutorialLine.
 */
using UnityEngine;

public class TutorialList : DataClassBase
{
	public TutorialList()
	{
	}

	public TutorialList.InnerClass[] Param
	{
		get
		{
			return m_Param;
		}
	}

	[SerializeField]
	TutorialList.InnerClass[] m_Param;
	[System.Serializable]
	public class InnerClass
	{
		public InnerClass()
		{
		}
		public string Name;
		public int UnlockLevel;
		public int UnlockShopLevel;
		public float Delay;
		public int AkindoShopOpen;
		public int MapType;
	}

}
