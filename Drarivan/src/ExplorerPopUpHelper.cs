/*
 * Lays out the explorer tool pop-up. GetEnableCount decides how many tool icons to show, and SetUI
 * uses that count to pick one of three background scales and icon position tables. All icons are
 * hidden first, so only the first count icons appear. During the explorer tutorial the count can
 * be forced to 1, and SetUI advances the tutorial step.
 */
using System.Collections.Generic;
using UnityEngine;
public class ExplorerPopUpHelper : MonoBehaviour
{
	public exSprite[]	m_Icons;
	public exSprite	m_Bg;

	/// <summary>
	/// Background scales for the small, medium and large layouts, indexed 0 to 2.
	/// </summary>
	private Vector2[]	m_BgScaleList		= new Vector2[]
	{
		new Vector2(1f, 1f),
		new Vector2(1.5f, 1.5f),
		new Vector2(2f, 2f)
	};
	private Vector3[]	m_IconPositionList1		= new Vector3[]
	{
		new Vector3(-100f, 200f, -1f),
		new Vector3(-225f, 100f, -1f)
	};
	private Vector3[]	m_IconPositionList2		= new Vector3[]
	{
		new Vector3(-100f, 275f, -1f),
		new Vector3(-230f, 200f, -1f),
		new Vector3(-330f, 90f, -1f),
		new Vector3(-240f, 330f, -1f),
		new Vector3(-360f, 215f, -1f)
	};
	private Vector3[]	m_IconPositionList3		= new Vector3[]
	{
		new Vector3(-75f, 360f, -1f),
		new Vector3(-180f, 315f, -1f),
		new Vector3(-280f, 240f, -1f),
		new Vector3(-390f, 170f, -1f),
		new Vector3(-460f, 85f, -1f),
		new Vector3(-120f, 465f, -1f),
		new Vector3(-245f, 405f, -1f),
		new Vector3(-345f, 345f, -1f),
		new Vector3(-445f, 270f, -1f),
		new Vector3(-545f, 185f, -1f),
		new Vector3(-215f, 510f, -1f)
	};

	public void SetUI()
	{
		int count	= GetEnableCount();

		for(int i=0; i<m_Icons.Length; i++)
		{
			m_Icons[i].gameObject.SetActive(false);
		}
		m_Bg.gameObject.SetActive(true);

		// Layout by count: above 5 uses the 11-position table and scale 2, 3 to 5 uses the
		// 5-position table and scale 1.5, and up to 2 uses the 2-position table and scale 1. For
		// example, 4 icons take the middle layout.
		if(m_IconPositionList2.Length < count)
		{
			m_Bg.scale	= m_BgScaleList[2];
			for(int i=0; i<count; i++)
			{
				m_Icons[i].gameObject.SetActive(true);
				m_Icons[i].transform.localScale	= new Vector3(1f, 1f, 1f);
				m_Icons[i].scale				= new Vector2(1f, 1f);
				m_Icons[i].transform.localPosition	= m_IconPositionList3[i];
			}
		}
		else if(m_IconPositionList1.Length < count)
		{
			m_Bg.scale	= m_BgScaleList[1];
			for(int i=0; i<count; i++)
			{
				m_Icons[i].gameObject.SetActive(true);
				m_Icons[i].transform.localScale	= new Vector3(1f, 1f, 1f);
				m_Icons[i].transform.localPosition	= m_IconPositionList2[i];
			}
		}
		else
		{
			m_Bg.scale	= m_BgScaleList[0];
			for(int i=0; i<count; i++)
			{
				m_Icons[i].gameObject.SetActive(true);
				m_Icons[i].transform.localScale	= new Vector3(1f, 1f, 1f);
				m_Icons[i].transform.localPosition	= m_IconPositionList1[i];
			}
		}

		if(!TutorialController.IsTutorialEnd("LetsExplorer")){
			Tutorial_LetsExplorer.OnTapExplorerCave();
		}
	}

	public int GetEnableCount()
	{
		// While the tutorial runs, and exploring has not finished and no tool exists, only one
		// icon is shown.
		if(!TutorialController.IsTutorialEnd("LetsExplorer")
		   && !Tutorial_LetsExplorer.IsFinishExploring()
		   && !Tutorial_LetsExplorer.IsExistExplorerTool()){
			return 1;
		}

		ItemListParam items	= GameController.sInstance.m_ItemList;
		List<int> itemls	= new List<int>();
		int count	= 0;

		for(int i=0; i<items.Param.Length; i++)
		{
			// Collects the unlock levels of explorer tool items whose function is unlocked; the
			// loop below counts those at or below the player's level.
			if(items.Param[i].ShopType == ShopType.EXPLORERTOOL
				&& FunctionController.I.IsFunctionUnlocked(items.Param[i].FunctionType))
			{
				itemls.Add(items.Param[i].UnLockLevel);
			}
		}
		for(int i=0; i<itemls.Count; i++)
		{
			if(itemls[i] <= PlayerController.GetLevel())
			{
				count++;
			}
		}
		return count;
	}
}
