/*
 * Shows the catch from a fishing trip as a paged grid of result panels, then plays their reveal
 * and grants experience. SetDialog fills the panels for the current page from the manager's
 * deliverable items. It records per-slot flags (rare, new, achievement, rarity) and lays the
 * panels out by how many are shown. The DisplayItems coroutine then reads those flags by slot
 * index to animate each panel in turn. Achievement records promoted while showing are kept until
 * CloseUI hands them to the record controllers, and experience from the shown catch is granted
 * once per opening, either at the end of the reveal or by the close button.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
///	釣り完了でダイアログの表示
/// </summary>
public class FisheryResultDialog : MonoBehaviour {
	/// <summary>
	/// Found lazily under the UI object with Transform.Find, which also finds inactive children, so
	/// the lookup works while the dialog is hidden; the result is cached in _sInstance.
	/// </summary>
	public static FisheryResultDialog sInstance
	{
		get
		{
			if(_sInstance == null)
			{
				_sInstance = GameObject.Find("UI").transform.Find("FisheryResultDialog").GetComponent<FisheryResultDialog>();
			}
			
			return _sInstance;
		}
	}
	private static FisheryResultDialog _sInstance;
	
	/// <summary>
	/// Rarities listed here get the rare colours and back light; GetRareColor, GetRareBgColor and
	/// SetDialog test this list before m_BgSuperRareList, so a rarity in both lists is treated as
	/// rare.
	/// </summary>
	[SerializeField]
	private List<FishRare> m_BgRareList;
	[SerializeField]
	private List<FishRare> m_BgSuperRareList;
	[SerializeField]
	private Color32 m_BgColor = new Color(255,255,255,255);
	[SerializeField]
	private Color32 m_InnerColor = new Color(255,255,255,255);
	[SerializeField]
	private Color32 m_RareBgColor = new Color(255,255,255,255);
	[SerializeField]
	private Color32 m_RareInnerColor = new Color(255,255,255,255);
	[SerializeField]
	private Color32 m_SuperRareBgColor = new Color(255,255,255,255);
	[SerializeField]
	private Color32 m_SuperRareInnerColor = new Color(255,255,255,255);
	/// <summary>
	/// Banner shown at the end of the reveal for a normal catch; richGetIcon replaces it when the
	/// manager's rich level is above zero.
	/// </summary>
	[SerializeField]
	private GameObject getIcon;
	[SerializeField]
	private GameObject richGetIcon;
	[SerializeField]
	private GameObject m_RareLight;
	/// <summary>
	/// Passed to the manager with the experience grant, in both the animated and the non-animated
	/// path.
	/// </summary>
	[SerializeField]
	private GameObject m_UIExpFishPrefab;
	/// <summary>
	/// Materials retained by _LoadTexture and released by _UnloadTexture, once each per opening of
	/// the dialog.
	/// </summary>
	public Material[] m_usedMaterial;
	/// <summary>
	/// Zero-based page index; the page starts at item m_Page * m_AllSpriteCount of the deliverable
	/// list.
	/// </summary>
	private int m_Page;
	/// <summary>
	/// Number of result panels per page, taken from the children of Menu/FrontPage.
	/// </summary>
	private int m_AllSpriteCount;
	/// <summary>
	/// Set when the animated experience grant starts, so the close button knows not to grant the
	/// same experience again.
	/// </summary>
	private bool m_HasExpAnimationStarted;
	/// <summary>
	/// Maps a panel name such as Result_0 to the int value of the item shown there, so
	/// ButtonPressed can find the item behind a pressed panel.
	/// </summary>
	Dictionary<string, int> m_ItemButtonList = new Dictionary<string, int>();
	
	/// <summary>
	/// Panel positions for a page showing six items; the array used is chosen by the shown count,
	/// and each array holds exactly that many positions.
	/// </summary>
	Vector3[] buttonPosition_6 = { new Vector3(-240f,100f,0f),new Vector3(0f,100f,0f),new Vector3(240f,100f,0f),
		                         new Vector3(-240f,-150f,0f),new Vector3(0f,-150f,0f),new Vector3(240f,-150f,0f)};
	Vector3[] buttonPosition_5 = { new Vector3(-240f,100f,0f),new Vector3(0f,100f,0f),new Vector3(240f,100f,0f),
		                           new Vector3(-120f,-150f,0f),new Vector3(120f,-150f,0f)};
	Vector3[] buttonPosition_4 = { new Vector3(-120f,100f,0f),new Vector3(120f,100f,0f),
		                           new Vector3(-120f,-150f,0f),new Vector3(120f,-150f,0f)};
	Vector3[] buttonPosition_3 = { new Vector3(-240f,0f,0f),new Vector3(0f,0f,0f),new Vector3(240f,0f,0f)};
	Vector3[] buttonPosition_2 = { new Vector3(-150f,0f,0f),new Vector3(150f,0f,0f)};
	Vector3[] buttonPosition_1 = { new Vector3(0f,0f,0f)};
	
	/// <summary>
	/// Scale for pages with one or two items, so a small catch shows larger panels; buttonSize_6 is
	/// used for three to six.
	/// </summary>
	Vector3 buttonSize_2 = new Vector3(1.3f,1.3f,1.3f);
	Vector3 buttonSize_6 = new Vector3(1f,1f,1f);

	/// <summary>
	/// Sum of the counts of the items shown on the current page, reset with the other per-page
	/// state.
	/// </summary>
	int m_GetCount = 0;
	Dictionary<ItemList,int> m_GetFishList = new Dictionary<ItemList,int>();
	/// <summary>
	/// These per-slot maps are keyed by the panel index on the current page, which is also the
	/// order DisplayItems reveals panels in.
	/// </summary>
	Dictionary<int,bool> m_IsRareFish = new Dictionary<int,bool>();
	Dictionary<int,FishRare> m_RarerityFish = new Dictionary<int,FishRare>();
	Dictionary<int,bool> m_IsNewFish = new Dictionary<int,bool>();
	Dictionary<int,bool> m_IsAchieve= new Dictionary<int,bool>();
	/// <summary>
	/// Copies of fish records whose achievements were promoted from 1 to 2 while showing, kept by
	/// item until CloseUI passes them on.
	/// </summary>
	Dictionary<ItemList,FishingModel.FishRecord> m_FishAchieveList = new Dictionary<ItemList, FishingModel.FishRecord>();
	Dictionary<ItemList,FishingModel.FishRecord> m_EventFishAchieveList = new Dictionary<ItemList, FishingModel.FishRecord>();
	/// <summary>
	/// Items whose experience was already added during this opening, so turning back to a page does
	/// not add it again; cleared only when the dialog opens from hidden.
	/// </summary>
	HashSet<ItemList> m_ExpGrantedItems = new HashSet<ItemList>();
	
	
	//-------------------------------------------------------方法-------------------------------------------------------------
	//Awake
	private void Awake()
	{
		// Read once; this child count is the page size for paging, filling and the reveal.
		m_AllSpriteCount = transform.FindChild("Menu/FrontPage").childCount;
	}
	
	//背景の色を返す
	public Color GetRareColor(FishRare rare)
	{
		// Inner colour for a rarity: rare list first, then super rare, otherwise the plain inner
		// colour.
		if(m_BgRareList != null && m_BgRareList.Contains(rare))
		{
			return m_RareInnerColor;
		}
		
		if(m_BgSuperRareList != null && m_BgSuperRareList.Contains(rare))
		{
			return m_SuperRareInnerColor;
		}
		
		return m_InnerColor;
	}
	
	/// <summary>
	/// Same lookup order as GetRareColor, but returning the outer background colour.
	/// </summary>
	public Color GetRareBgColor(FishRare rare)
	{
		if(m_BgRareList != null && m_BgRareList.Contains(rare))
		{
			return m_RareBgColor;
		}
		
		if(m_BgSuperRareList != null && m_BgSuperRareList.Contains(rare))
		{
			return m_SuperRareBgColor;
		}
		
		return m_BgColor;
	}
	
	
	/// <summary>
	/// Handles the dialog's buttons by GameObject name; any other name is ignored.
	/// </summary>
	public void ButtonReleased(ButtonManager iButton)
	{
		
		switch(iButton.name)
		{
		case "CloseButton":
			// Grants the catch experience without animation only if the reveal never reached its
			// animated grant, as when closing mid-reveal; with m_GetCount 7 and a rate of 0.5 that
			// is floor(3.5) = 3.
			if ( m_HasExpAnimationStarted == false )
			{
				FisheryManager.sInstance.StartAddExpNonAnimation( (int)Mathf.Floor( m_GetCount * FisherySettings.FISHERY_EXP_RATE ), m_UIExpFishPrefab );
			}
			// CloseUI runs before the deliverables are cleared: it hands over achievement records
			// and hides the dialog, then the manager moves to END and rebuilds its deliverable
			// list from an empty one.
			CloseUI();
			
			FisheryManager.sInstance.SetState(FisheryManager.FisheryState.END);
			
			FisheryManager.sInstance.m_DeliverableItems.Clear();
			FisheryManager.sInstance.SetDeliverables();
			
			UIController.sInstance.HideFisheryClackerParticle();
			
			return;
		case "AddPage":
			AddPage();
			return;
		case "DegPage":
			DegPage();
			return;
		}
	}
	
	/// <summary>
	/// Opens the detail view for the item behind a pressed result panel, only when the manager
	/// still holds deliverable data for it and the fish has master parameters.
	/// </summary>
	public void ButtonPressed(ButtonManager iButton)
	{	
		if(m_ItemButtonList.ContainsKey(iButton.name))
		{
			ItemList item = (ItemList)m_ItemButtonList[iButton.name];
			
			if(FisheryManager.sInstance.m_DeliverableData.ContainsKey(item) && FishingController.GetFishParam(item) != null)
			{
				UIFisheryResult.sInstance.gameObject.SetActive(true);
				UIFisheryResult.sInstance.SetUp(item,FisheryManager.sInstance.m_DeliverableData[item]);
			}
		}
	}
	
	//表示を消してリストもリセットする
	public void CloseUI()
	{
		
		// Textures were retained when the dialog became active, so they are released only if it
		// still is; this keeps Retain and Release paired.
		if( gameObject.activeSelf )
		{
			_UnloadTexture();
		}
		
		
		//達成証情報を管理サーバ送信用リストへ移動
		foreach(KeyValuePair<ItemList,FishingModel.FishRecord> data in m_FishAchieveList)
		{
			// Achievement records collected while showing are handed over even if the dialog is
			// already hidden, and the list is then emptied so a second CloseUI does not pass them
			// again.
			FishingController.SetFishRecord(data.Value,data.Key);
		}
		m_FishAchieveList.Clear();
		foreach(KeyValuePair<ItemList,FishingModel.FishRecord> data in m_EventFishAchieveList)
		{
			EventFishDictionaryController.I.SetFishRecord(data.Value,data.Key, false);
		}
		// Event records are set without sending each one, then sent together in one SendData call;
		// this call happens even when there were no event records.
		EventFishDictionaryController.I.SendData();
		m_EventFishAchieveList.Clear();
		
		
		
		// The rest undoes what SetDialog did to the camera, window type and panel map, so it is
		// skipped when the dialog is not shown.
		if(gameObject.activeSelf == false)
			return;
		
		GameCamera.StopTracking();
		
		UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.DEFAULT);
		
		m_ItemButtonList.Clear();
		
		gameObject.SetActive(false);
		
		// Lets the fishing tutorial continue after the result is closed, while that tutorial is
		// not finished.
		if(TutorialController.IsTutorialEnd("LetsFishery") == false)
		{
			Tutorial_LetsFishery.OnCloseResult();
		}
	}
	
	
	//ページを次ページへ
	private void AddPage()
	{
		// Wraps to the first page once the current page is the last that holds delivered items.
		if(FisheryManager.sInstance.m_DeliverableItems.Count <= m_AllSpriteCount * (m_Page + 1))
		{
			// With 6 panels per page and 8 items, page 0 moves to page 1 because 8 > 6; on page 1,
			// 8 <= 12 so it wraps to 0. With 6 or fewer items it stays on page 0.
			m_Page = 0;
		}
		else
		{
			m_Page ++;
		}
		
		SetDialog();
	}
	
	//ページを前のページへ
	private void DegPage()
	{
		// Going back from the first page jumps to the last page that holds delivered items.
		if(m_Page - 1 < 0)
		{
			// Last page index by integer division: 8 items with 6 per page gives (8 - 1) / 6 = 1,
			// and 6 items gives 0. With no items, -1 / 6 truncates toward zero to 0.
			m_Page = (FisheryManager.sInstance.m_DeliverableItems.Count - 1) / m_AllSpriteCount;
		}
		else
		{
			m_Page --;
		}
		
		SetDialog();
	}
	
	
	//--------------------------最終調整用----結果表示をスプライトで調整-------------------------------------------
	/// <summary>
	/// 釣果表示
	/// </summary>
	public void SetDialog(bool resetUIStyle = true )
	{
		// AddPage and DegPage also call this with the default resetUIStyle, so each page turn
		// refills the panels, clears the per-slot state and restarts the reveal. The camera
		// follows the bollard and the window switches to the fishing layout on every call.
		GameCamera.StartTrackingWithDetail( FisheryController.sInstance.m_Bollard.transform, new Vector2(3f, 8f), 5f, 10f );
		UIWindowInGameSceneSwitcher.I.SetWindowType(WindowType.FISHING);
		
		// wasActive tells a fresh opening from a page turn: only a fresh opening clears the
		// experience record, retains textures and lets the animated experience grant run again.
		bool wasActive = gameObject.activeSelf;
		if(!wasActive)
			m_ExpGrantedItems.Clear();
		gameObject.SetActive(true);
		
		if(!wasActive)
			_LoadTexture();
		
		Transform menu = sInstance.transform.FindChild("Menu");
		
		int count = 0;
		// Number of deliverable items to skip before this page's first one; the loop counts it
		// down.
		int ShowPage = m_Page * m_AllSpriteCount;
		
		// The per-slot maps below are filled with Add, which needs the slot key to be absent; this
		// clear is what makes the refill valid.
		if( resetUIStyle == true )
		{
			m_ItemButtonList.Clear();
			m_GetFishList.Clear();
			m_IsRareFish.Clear();
			m_RarerityFish.Clear();
			m_IsNewFish.Clear();
			m_IsAchieve.Clear();
			m_GetCount = 0;
		}
		
		// The action log is sent with the full deliverable list on each call, page turns included.
		WebRequest.sInstance.sendFisheryActionLog(FishingController.GetLevel(), FisheryController.sInstance.m_UsingBoat, FisheryController.sInstance.m_UsingRoute, FisheryManager.sInstance.m_DeliverableItems);
		
		foreach(KeyValuePair<ItemList,int> item in FisheryManager.sInstance.m_DeliverableItems)
		{
			//表示ページに対応しているアイテムを表示
			if(ShowPage <= 0)
			{
				// count is the slot index on this page, so the item goes into panel Result_<count>
				// and every per-slot flag uses the same index.
				Transform icon = menu.FindChild("FrontPage/Result_" + count.ToString());
				FishListParam.InnerClass fishMasterData = FishingController.GetFishParam(item.Key);
				
				//表示パネル
				ItemIconSprite iconSprite = icon.FindChild("Inner/Item").GetComponent<ItemIconSprite>();
				iconSprite.SetSprite(item.Key);
				// The item sprite is shown at full colour under a grey mask drawn from the same
				// item; _ShowFish later fades the mask out to reveal it.
				iconSprite.SetColor(new Color32(255,255,255,255));
			  	ItemIconSprite iconSpriteMask = icon.FindChild("Inner/Mask").GetComponent<ItemIconSprite>();
			  	iconSpriteMask.SetSpriteSimpleColor(item.Key);
			  	iconSpriteMask.SetColor(new Color(0.33f,0.33f,0.33f,1));
				
				//表示テキスト
				TextMeshHelper iconName = icon.FindChild("Name").GetComponent<TextMeshHelper>();
				iconName.SetTextByKeyString(item.Key.ToString());
				
				TextMeshHelper iconCount = icon.FindChild("Count").GetComponent<TextMeshHelper>();
				iconCount.SetText(item.Value.ToString());
				
				GameObject newIcon = icon.FindChild("New").gameObject;
				newIcon.SetActive(false);
					
				// An item counts as new when its fish record shows exactly one catch or it has no
				// record yet; items without master data are never new.
				m_IsNewFish[count] = false;
				if(fishMasterData != null)
				{
					FishingModel.FishRecord fishRecordData = new FishingModel.FishRecord ();
					if(FishingController.sInstance.m_FishRecordList.TryGetValue(item.Key.ToString(),out fishRecordData))
					{
						if(fishRecordData.count == 1)
						{
							m_IsNewFish[count] = true;
						}
					}
					else
					{
						m_IsNewFish[count] = true;
					}
				}


				//レア判定実装
				if(fishMasterData != null && m_BgRareList != null && m_BgRareList.Contains(fishMasterData.Rare))
				{
					// Rare slot: back light shown, the spark light hidden, rare colours applied;
					// the super rare branch below differs in showing both lights and using the
					// super rare colours.
					icon.FindChild("BackLight").gameObject.SetActive(true);
					icon.FindChild("RareLight").gameObject.SetActive(false);
					
					//背景色
					exSpriteBorder iconBg = icon.GetComponent<exSpriteBorder>();
					iconBg.color = m_RareBgColor;
					
					//引く色
					exSpriteBorder iconInner = icon.transform.FindChild("Inner").GetComponent<exSpriteBorder>();
					iconInner.color = m_RareInnerColor;
					
					//レア判定代入フラグ
					m_IsRareFish.Add(count,true);
				}
				else if(fishMasterData != null && m_BgSuperRareList != null && m_BgSuperRareList.Contains(fishMasterData.Rare))
				{
					//背後演出
					icon.FindChild("BackLight").gameObject.SetActive(true);
					icon.FindChild("RareLight").gameObject.SetActive(true);
					
					//背景色
					exSpriteBorder iconBg = icon.GetComponent<exSpriteBorder>();
					iconBg.color = m_SuperRareBgColor;
					
					//引く色
					exSpriteBorder iconInner = icon.transform.FindChild("Inner").GetComponent<exSpriteBorder>();
					iconInner.color = m_SuperRareInnerColor;
					
					//レア判定代入フラグ
					m_IsRareFish.Add(count,true);
				}
				else
				{
					icon.FindChild("BackLight").gameObject.SetActive(false);
					icon.FindChild("RareLight").gameObject.SetActive(false);
					
					//背景色
					exSpriteBorder iconBg = icon.GetComponent<exSpriteBorder>();
					iconBg.color = m_BgColor;
					
					//引く色
					exSpriteBorder iconInner = icon.transform.FindChild("Inner").GetComponent<exSpriteBorder>();
					iconInner.color = m_InnerColor;
					
					//非レア判定代入フラグ
					m_IsRareFish.Add(count,false);
				}
				//レア度保存
				m_RarerityFish.Add(count,fishMasterData != null ? fishMasterData.Rare : default(FishRare));
				
				
				// This sound is started inside the item loop, so it plays once for each item on
				// the page; rich catches use the rich sound and turn on the page-wide rare light.
				if( FisheryManager.sInstance.m_richLevel > 0 )
				{
					//レアアイテムの背景
					if(m_RareLight != null)
						m_RareLight.SetActive(true);
					
					SoundManager.SE seClip = SoundManager.SE.BoatResultRich;
					EL_Singleton<SoundManager>.GetInstance().Play( seClip, -1 );
				}
				else
				{
					//レアアイテムの背景
					if(m_RareLight != null)
						m_RareLight.SetActive(false);
					
					SoundManager.SE seClip = SoundManager.SE.BoatResult;
					EL_Singleton<SoundManager>.GetInstance().Play( seClip, -1 );
				}
				
				
				//Achieveがなければアイコンを消す
				FishingModel.FishRecord FRecord = FishingController.GetFishRecord(item.Key);
				//釣果の達成証表示
				exSprite achievePanel = icon.FindChild("Achieve").GetComponent<exSprite>();
				// The achievement icon starts hidden; the slot is flagged only when its fish
				// record has an achievement in state 1.
				achievePanel.gameObject.SetActive(false);
				m_IsAchieve.Add(count,false);
				if(FRecord != null)
				{
					// Works on a copy so the stored record stays unchanged until CloseUI; states
					// equal to 1 become 2 and others keep their value, so states 1, 0, 2 end as 2,
					// 0, 2.
					FishingModel.FishRecord NewFRecord = FRecord.Copy();
					if( (NewFRecord.achieve1_state == 1) || 
				  	    (NewFRecord.achieve2_state == 1) || 
				 		(NewFRecord.achieve3_state == 1)
					  )
					{
						m_IsAchieve[count] = true;
						NewFRecord.achieve1_state = NewFRecord.achieve1_state == 1 ? 2 : NewFRecord.achieve1_state;
						NewFRecord.achieve2_state = NewFRecord.achieve2_state == 1 ? 2 : NewFRecord.achieve2_state;
						NewFRecord.achieve3_state = NewFRecord.achieve3_state == 1 ? 2 : NewFRecord.achieve3_state;
						// Stored by item, so showing the same page again replaces the earlier copy.
						m_FishAchieveList[item.Key] = NewFRecord;
						
					}
				}
				
				// Event records get the same 1-to-2 promotion but do not set the achievement icon
				// flag.
				FishingModel.FishRecord EFRecord = EventFishDictionaryController.I.GetFishRecord(item.Key);
				if(EFRecord != null)
				{
					FishingModel.FishRecord NewEFRecord = EFRecord.Copy();
					if( (NewEFRecord.achieve1_state == 1) || 
				  	    (NewEFRecord.achieve2_state == 1) || 
				 		(NewEFRecord.achieve3_state == 1)
					  )
					{
						NewEFRecord.achieve1_state = NewEFRecord.achieve1_state == 1 ? 2 : NewEFRecord.achieve1_state;
						NewEFRecord.achieve2_state = NewEFRecord.achieve2_state == 1 ? 2 : NewEFRecord.achieve2_state;
						NewEFRecord.achieve3_state = NewEFRecord.achieve3_state == 1 ? 2 : NewEFRecord.achieve3_state;
						m_EventFishAchieveList[item.Key] = NewEFRecord;
					}
				}
				
				
				//ゲットした数を増やす
				m_GetCount += item.Value;
				
				//もらうアイテムのリストにボタン名を追加
				if(fishMasterData != null && m_ExpGrantedItems.Add(item.Key))
				{
					// HashSet.Add returns false for an item already granted in this opening, so
					// each item's Exp times its count is added once; Exp 10 with count 3 adds 30
					// the first time the page is shown and nothing on later visits.
					FishingController.sInstance.AddExp(fishMasterData.Exp * item.Value);
				}
					
				// Panel names repeat on every page, so this map only holds the current page and is
				// cleared whenever resetUIStyle is true.
				m_ItemButtonList.Add(icon.name,(int)item.Key);
				
				count ++;
			}
			else
			{
				// Items before this page only reduce the skip count; with 6 per page and m_Page 1,
				// the first six items land here.
				ShowPage--;
			}
		}
		
		if( resetUIStyle == true )
		{
			//--- 表示アイテム配置 ---
			for(int i=0;i<m_AllSpriteCount;i++)
			{
				//表示オブジェクト取得
				Transform icon = menu.FindChild("FrontPage/Result_" + i.ToString());
				
				if(icon != null)
				{
					//ボタンの位置を変更
					Vector3 iPos = Vector3.zero;
					// Positions come from the array for the shown count, indexed by slot: with 5
					// items, slot 3 goes to (-120, -150). Unused slots, or any count above six,
					// keep position zero.
					if(i < count)
					{
						switch(count)
						{
						case 6:iPos = buttonPosition_6[i];break;
						case 5:iPos = buttonPosition_5[i];break;
						case 4:iPos = buttonPosition_4[i];break;
						case 3:iPos = buttonPosition_3[i];break;
						case 2:iPos = buttonPosition_2[i];break;
						case 1:iPos = buttonPosition_1[i];break;
						}
					}
					//ボタンのサイズを変更
					Vector3 iSize = Vector3.zero;
					if(i < count)
					{
						switch(count)
						{
						case 3:case 4:case 5:case 6:iSize = buttonSize_6;break;
						case 1:case 2:iSize = buttonSize_2;break;
						}
					}
					// Unused slots get zero scale as well as zero position, so they stay invisible
					// even if enabled.
					icon.localPosition = iPos;
					icon.localScale = iSize;
					
					// Every panel is hidden here; DisplayItems enables the used ones one by one.
					icon.gameObject.SetActive(false);
				}
			}
			
			
			getIcon.SetActive(false);
			richGetIcon.SetActive(false);

			// Only a fresh opening allows the animated experience grant again; page turns keep the
			// flag so the experience is not granted twice.
			if(!wasActive)
				m_HasExpAnimationStarted = false;
		
			//釣果表示を指定の数演出表示
			StartCoroutine(DisplayItems(count));
		}
	}
	
	
	/// <summary>
	/// Reveals the first counter panels in two passes after a short wait: the first pass shows each
	/// panel with its pop animation, the second adds rarity spark, stars, mask fade, count, and new
	/// and achievement icons, reading the flags by the slot index SetDialog used.
	/// </summary>
	private IEnumerator DisplayItems(int counter)
	{
		Transform menu = sInstance.transform.FindChild("Menu");
		yield return new WaitForSeconds(0.3f);
		
		//表示されるアイテムをリスト化
		List<Transform> results = new List<Transform>();
		for(int i=0;i<m_AllSpriteCount;i++)
		{
			Transform result = menu.FindChild("FrontPage/Result_" + i.ToString());
			
			if(result != null)
			{
				// Only slots below counter are revealed, kept in slot order; every slot is hidden
				// and one frame passes per slot.
				if(i < counter)
				{
					results.Add(result);
				}
				
				//表示を消し、リストを見て演出する
				result.gameObject.SetActive(false);
				
				yield return null;
			}
		}
		
		string animName = "FisheryResultPanel";
		// One or two panels use the larger animation, matching their larger scale.
		switch(results.Count)
		{
		case 3: case 4: case 5: case 6: 
			break; 
		case 1: case 2: 
			animName = "FisheryResultPanel_big"; 
			break;
		}
		
		//----------------各アイテムゲット演出----------------------
		
		//アイテムのアニメーション
		foreach(Transform result in results)
		{
			// Each panel is moved to z -2 while it animates and returned to -1 afterwards, so the
			// animating panel sits at a different depth from the rest.
			result.localPosition = new Vector3(result.localPosition.x,result.localPosition.y,-2);
			//表示
			result.gameObject.SetActive(true);
			
			SoundManager.SE seClip = SoundManager.SE.BoatResultFish;
			EL_Singleton<SoundManager>.GetInstance().Play( seClip, -1 );
			
			//とれたぜ！演出
			result.GetComponent<Animation>().Play(animName);
			GameObject Item = result.transform.FindChild("Inner/Item").gameObject;
			GameObject Stars = result.transform.Find("Stars").gameObject;
			GameObject Name = result.transform.FindChild("Name").gameObject;
			GameObject Count = result.transform.FindChild("Count").gameObject;
			GameObject newIcon = result.FindChild("New").gameObject;
			
			//現段階では非表示
			Stars.transform.localScale = Vector3.zero;
			Name.transform.localScale = Vector3.zero;
			Count.transform.localScale = Vector3.zero;
			
			// Stars, name and count were set to zero scale just above; the second pass restores
			// the stars through SetRareStarStyle and plays the count animation.
			yield return new WaitForSeconds(0.2f);
			
			result.localPosition = new Vector3(result.localPosition.x,result.localPosition.y,-1);
		}
		
		yield return new WaitForSeconds(0.2f);
		
		for(int i=0;i<results.Count;i++)
		{
			results[i].localPosition = new Vector3(results[i].localPosition.x,results[i].localPosition.y,-2);
			//要素取得
			GameObject Item = results[i].transform.FindChild("Inner/Item").gameObject;
			
			GameObject Mask = results[i].transform.FindChild("Inner/Mask").gameObject;
			
			GameObject Stars = results[i].transform.Find("Stars").gameObject;
			GameObject Name = results[i].transform.FindChild("Name").gameObject;
			GameObject Count = results[i].transform.FindChild("Count").gameObject;
			GameObject newIcon = results[i].FindChild("New").gameObject;
			
			GameObject AchieveIcon = results[i].FindChild("Achieve").gameObject;

			animName = "FisheryRarePop";
			switch(results.Count)
			{
			case 3: case 4: case 5: case 6: 
				break; 
			case 1: case 2: 
				animName = "FisheryRarePop_big"; 
				break;
			}
			
			// m_IsRareFish is true for both rare and super rare slots, so both play the spark.
			if(m_IsRareFish[i])
			{
				//レアアイテムのスパーク
				results[i].GetComponent<Animation>().Play(animName);
			}
			
			yield return new WaitForSeconds(0.1f);
			
			// Slots without master data hold default(FishRare) for the stars. _ShowFish below runs
			// as its own coroutine, so the loop goes on while the mask fades.
			SetRareStarStyle(Stars.transform, m_RarerityFish[i]);
			//アイテム表示
			StartCoroutine(_ShowFish(Mask.GetComponent<exSprite>()));
			//個数
			Count.GetComponent<Animation>().Play();
			
			yield return new WaitForSeconds(0.05f);
			
			//新着アイコン演出
			if(m_IsNewFish[i])
			{
				newIcon.SetActive(true);
			}
			
			//達成証アイコン演出
			if(m_IsAchieve[i])
			{
				AchieveIcon.gameObject.SetActive(true);
				AchieveIcon.GetComponent<Animation>().Play("AchieveIconGetAnim");
				yield return new WaitForSeconds(0.1f);
			}
			
			if( m_IsRareFish[i] == true )
			{
				yield return new WaitForSeconds(0.3f);
			}
			else
			{
				yield return new WaitForSeconds(0.3f);
			}
			
			results[i].localPosition = new Vector3(results[i].localPosition.x,results[i].localPosition.y,-1);
		}
		
		// The closing banner depends on the manager's rich level; a rich catch also shows the
		// clacker particles, which the close button hides.
		if( FisheryManager.sInstance.m_richLevel <= 0 )
		{
			getIcon.SetActive(true);
			yield return new WaitForSeconds(0.2f);
		}
		else
		{
			richGetIcon.SetActive(true);
			UIController.sInstance.ShowFisheryClackerParticle();
			yield return new WaitForSeconds(0.35f);
		
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.FishAchievementSuccess, -1 );
		}

		yield return null;

		// The flag is set before the animated grant, so the close button skips its non-animated
		// grant and the experience is given once.
		if(m_HasExpAnimationStarted == false)
		{
			m_HasExpAnimationStarted = true;
			FisheryManager.sInstance.StartAddExpAnimation( (int)Mathf.Floor( m_GetCount * FisherySettings.FISHERY_EXP_RATE ), m_UIExpFishPrefab );
		}
	}
	
	
	
	
	
	/// <summary>
	/// Tints stars by rarity: defaultColorIndex is star count minus rarity value, and stars
	/// numbered at or above it take the dark tint. With 5 stars and rarity 3 the index is 2, so
	/// star_2 and up are dark, lower numbers white, and the sprite becomes rare_star_1 because 2
	/// &lt; 3.
	/// </summary>
	private void SetRareStarStyle(Transform stars,FishRare rarerity)
	{
		int defaultColorIndex = stars.childCount - (int)rarerity;
		string spriteName = "rare_star_1";
		foreach(Transform star in stars)
		{
			// Star children must be named star_<number>; int.Parse throws on any other name.
			int starNo = int.Parse(star.name.Replace("star_",string.Empty));
			
			exSprite image = star.GetComponent<exSprite>();
			image.SetSprite(image.atlas,image.atlas.GetIndexByName(spriteName),false);
			image.color = starNo >= defaultColorIndex ? new Color(0.35f,0.22f,0.05f,1f) : Color.white;
		}
		
		//レア度にあわせて色を変える
		if(defaultColorIndex < 3)
		{
			spriteName = "rare_star_1";
		}
		else if(defaultColorIndex < 5)
		{
			spriteName = "rare_star_2";
		}
		else
		{
			spriteName = "rare_star_3";
		}
		
		// The first loop set rare_star_1 on every star; after the group regains full scale and its
		// animation starts, this loop reapplies the same tint with the sprite chosen by the index.
		stars.localScale = Vector3.one;
		stars.GetComponent<Animation>().Play();
		foreach(Transform star in stars)
		{
			int starNo = int.Parse(star.name.Replace("star_",string.Empty));
			
			exSprite image = star.GetComponent<exSprite>();
			image.SetSprite(image.atlas,image.atlas.GetIndexByName(spriteName),false);
			image.color = starNo >= defaultColorIndex ? new Color(0.35f,0.22f,0.05f,1f) : Color.white;
		}
	}
	
	//tweener代わり
	private IEnumerator _ShowFish(exSprite sprite)
	{
		// Fades the mask from the grey SetDialog gave it toward transparent white over 0.3 seconds
		// of frame time, uncovering the item sprite beneath.
		float timeCount = 0;
		float time = 0.3f;
		while(timeCount <= time)
		{
			sprite.color = Color.Lerp(new Color(0.33f, 0.33f, 0.33f, 1f), 
			                          new Color(1,1,1,0), 
			                          timeCount / time);
			
			timeCount += Time.deltaTime;
			
			yield return null;
		}
	}
	
	/// <summary>
	/// SetDialog calls this only when the dialog goes from hidden to shown.
	/// </summary>
	protected void _LoadTexture()
    {
        foreach (Material mat in m_usedMaterial)
        {
            TextureManager.Retain(mat);
        }
    }
    /// <summary>
    /// CloseUI calls this only while the dialog is active, matching the one retain.
    /// </summary>
    protected void _UnloadTexture()
    {
        foreach (Material mat in m_usedMaterial)
        {
            TextureManager.Release(mat);
        }
    }

}
