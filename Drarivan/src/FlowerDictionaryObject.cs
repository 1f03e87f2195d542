/*
 * Draws one flower entry of the dictionary. It shows the item sprite, a zero-padded number, a
 * season icon, achievement lamps, a NEW mark and a gold background once every achievement is
 * cleared. SetPhoto stores a Data record and callback, then builds the view through SetUI.
 * ButtonReleased reuses the same Data to clear NEW and report the item.
 */
using UnityEngine;
using System.Collections.Generic;


public class FlowerDictionaryObject : MonoBehaviour 
{
	#region extended inspector field list

	[SerializeField] exSprite m_ImageSprite;
	[SerializeField] exSpriteBorder m_Background;
	
	[SerializeField] GameObject m_NewIcon;
	[SerializeField] TextMeshHelper m_NumberText;
	[SerializeField] GameObject m_SpringNumberIcon;
	[SerializeField] GameObject m_SummerNumberIcon;
	[SerializeField] GameObject m_AutumnNumberIcon;
	[SerializeField] GameObject m_WinterNumberIcon;
	/// <summary>
	/// There is one lamp per entry, matched by index to Data.achieveStateList. Each entry needs an
	/// exSprite and a child named "Light".
	/// </summary>
	[SerializeField] List<GameObject> m_AchieveObjectList = new List<GameObject>();
	
	// コンプ後の演出に使うもの		
	[SerializeField] GameObject m_MainLight;

	#endregion extended inspector field list

	#region public methods

	public void SetPhoto(Data data, System.Action<ItemList> callBack = null)
	{
		m_data = data;
		
		m_callBack = callBack;
		
		// 画像部分
		if (m_data.hasGet)
		{
			m_ImageSprite.color = Color.white;
			SpriteUtility.SetItemSprite(m_ImageSprite, m_data.item, ItemMaterialType.Default);
		}
		else
		{
			// Flowers not yet collected are drawn in a flat dark grey with the SimpleColor
			// material, so only their shape shows.
			m_ImageSprite.color = new Color(0.34f, 0.34f, 0.34f, 1f);
			SpriteUtility.SetItemSprite(m_ImageSprite, m_data.item, ItemMaterialType.SimpleColor);
		}
		m_ImageSprite.scale = new Vector2(1.1f, 1.1f);
		
		// UI部分
		SetUI();
		// D3 pads to three digits; for example number 7 becomes "007" and 42 becomes "042".
		m_NumberText.SetText(string.Format("{0:D3}", m_data.number));
		
		// 絵柄
		switch (m_data.season) 
		{
			// Only the matching season icon is switched on here; the others keep whatever state
			// they had.
			case FlowerParam.Season.SPRING: 
				m_SpringNumberIcon.SetActive(true);
				break;
			case FlowerParam.Season.SUMMER: 
				m_SummerNumberIcon.SetActive(true);
				break;
			case FlowerParam.Season.AUTUMN: 
				m_AutumnNumberIcon.SetActive(true);
				break;
			case FlowerParam.Season.WINTER: 
				m_WinterNumberIcon.SetActive(true);
				break;
		}
		gameObject.SetActive(true);
	}
	
	// 枠の設定もここ
	void SetUI()
	{
		// Lamps are refreshed before the background check, and both read the same
		// achieveStateList.
		RefleshAchieveIcon();
		
		// NEW振るのの設定
		m_NewIcon.SetActive(m_data.isNew);
		
		// When all achievements are cleared, the background turns gold and the extra light is
		// shown. Otherwise the background is white and the light is hidden.
		if (AllAchieveCleared())
		{
			m_Background.color = PHOTO_BG_COMPLEATE;
			m_MainLight.SetActive(true);
		}
		else
		{
			m_Background.color = PHOTO_BG_NORMAL;
			m_MainLight.SetActive(false);
		}
	}
	
	bool AllAchieveCleared()
	{
		// データが無かったらfalse
		if (m_data.achieveStateList == null || m_data.achieveStateList.Count == 0)
		{
			return false;
		}
		
		// 一つでも0があったらfalse
		foreach (var state in m_data.achieveStateList)
		{
			// Any nonzero value counts as achieved. For example {1, 0} gives false and {2, 1}
			// gives true.
			if (state == 0)
			{
				return false;
			}
		}
		return true;
	}
	
	void RefleshAchieveIcon()
	{
		for (int i = 0; i<m_AchieveObjectList.Count; i++) 
		{
			exSprite spriteRenderer = m_AchieveObjectList[i].GetComponent<exSprite>();
			// 配列長さに達成率データがあるなら
			if (m_data.achieveStateList.Count > i) 
			{
				if (m_data.achieveStateList[i] == 0) 
				{
					int index = spriteRenderer.atlas.GetIndexByName("achieve_off");
					spriteRenderer.SetSprite(spriteRenderer.atlas, index);
					m_AchieveObjectList[i].transform.Find("Light").gameObject.SetActive(false);
				}
				else
				{
					int index = spriteRenderer.atlas.GetIndexByName("achieve_on");
					spriteRenderer.SetSprite(spriteRenderer.atlas, index);
					m_AchieveObjectList[i].transform.Find("Light").gameObject.SetActive(true);
				}
			}
			else 
			{
				int index = spriteRenderer.atlas.GetIndexByName("achieve_off");
				spriteRenderer.SetSprite(spriteRenderer.atlas, index);
				m_AchieveObjectList[i].transform.Find("Light").gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// It reacts only to the button named "Photo". It clears NEW and redraws before calling the
	/// callback with the item.
	/// </summary>
	public void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.name)
		{
			case "Photo": 
				m_data.isNew = false;
				SetUI();
				if (m_callBack != null)
				{
					m_callBack(m_data.item);
				}
				break;
		}
	}

	#endregion public methods

	#region private fields

	// 管理データ
	Data m_data;

	// 呼ばれたときの挙動
	System.Action<ItemList> m_callBack;

	// 背景の色
	readonly Color PHOTO_BG_NORMAL		= Color.white;
	readonly Color PHOTO_BG_COMPLEATE	= new Color(1f, 0.9140625f, 0.265625f);

	#endregion private fields

	#region public classes

	/// <summary>
	/// A plain record filled by the caller. isNew is the only field this class changes afterwards.
	/// </summary>
	public class Data
	{
		public Data(bool _hasGet, int _number, ItemList _item, FlowerParam.Season _season, List<int> _achieveStateList, bool _isNew)
		{
			hasGet = _hasGet;
			number = _number;
			item = _item;
			season = _season;
			achieveStateList = _achieveStateList;
			isNew = _isNew;
		}

		public bool hasGet;
		public int number;
		public ItemList item;
		public FlowerParam.Season season;
		public List<int> achieveStateList;
		public bool isNew;
	}
	
	#endregion public classes
}
