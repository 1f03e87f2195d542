/*
 * Runs one decoration facility that produces items over real time. It measures elapsed time from a
 * stored cooking start, turns each full production period into a queued completed item shown as a
 * pooled sprite, and moves the first queued item into the inventory on tap. The facility level is
 * re-read from GameController on demand and whenever the facility-deco count changes; it sets the
 * production time and stock limit, and which level sprites fade in. Update drives the level-up
 * state machine and particle lifetimes, starts the countdown once the ObjectManager reports the
 * object fixed, and advances it except on a friend island. ReqEffect queues the Effect coroutine,
 * which blocks touch until its camera, particle and dialog sequence ends.
 */
using Drarivan;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DynamicAtlas;

public class FacilityDecoMain : MonoBehaviour
{
	/// <summary>
	/// Template for completed-item slots: each slot clones prefab under box at positions[index], so
	/// positions needs an entry for every slot index that gets generated.
	/// </summary>
	[System.Serializable]
	public class CompleteItemSettings
	{
		public exSprite prefab;
		public Transform box;
		public List<Vector3> positions;
	}

	/// <summary>
	/// Lifetime record for a level-up emitter: startTime counts seconds while emitting, endTime
	/// counts seconds after emission stops; UpdateParticleEffect uses both to stop and then destroy
	/// it.
	/// </summary>
	public class ParticleEffect
	{
		public ParticleEmitter particle;
		public float startTime;
		public float endTime;
	}

	//	施設最大Frame数
	public const int MAX_FRAME_COUNT = 11;
	//	施設Lv最大数
	public const int MAX_LEVEL = 3;
	//	Lvパーツの表示演出時間
	public const float PARTS_EFFECT_TIME = 1f;

	#region differential member (between facilities)
	/// <summary>
	/// Key for every GameController lookup of this facility's parameters and current level.
	/// </summary>
	public ItemList FacilityDecoID = ItemList.NONE;
	public CompleteItemSettings CompleteItemSetting = new CompleteItemSettings();
	/// <summary>
	/// Applied to the exSprite scale after the transform's localScale is reset to one.
	/// </summary>
	public Vector2 CompleteItemScale = new Vector2(0.03f, 0.03f);

	//	制作アイテムリスト
	//	メニューに表示するリストはアイテムIDの昇順でソートして表示しています
	private List<ItemList> m_ItemMenuList = new List<ItemList>();
	/// <summary>
	/// Cloned once per granted unit in CreateGetItem; the clone must carry a UIGetItemAnimation
	/// component.
	/// </summary>
	public GameObject GetItemPrefab;
	//	経験値のエフェクト
	public GameObject[] ExpStarList;
	//	Lvごとの見た目
	public exSprite[] LevelObject;
	/// <summary>
	/// CreateEffectLevelObject(int) returns false without any effect when this is null.
	/// </summary>
	public GameObject SmokeParticle;
	public GameObject TraceParticlePrefab;
	/// <summary>
	/// Optional; when its clone has a ParticleEmitter, that emitter is tracked in m_EffectList and
	/// destroyed later.
	/// </summary>
	public GameObject VisibleParticlePrefab;
	#endregion


	//	完成アイテムリスト
	private List<int> m_WaitTimeList = new List<int>();		//	アイテムの残り時間
	/// <summary>
	/// Display pool that only grows; index i shows m_CompletionItemList[i], and surplus entries are
	/// kept but deactivated.
	/// </summary>
	private List<exSprite> m_CompletionItemSprites = new List<exSprite>();
	private exSprite[] m_CompletionItem = new exSprite[9];			//	完成アイテムのスプライト(横3縦3)

	/// <summary>
	/// Queue of finished items; OnTapCompletionItem always takes index 0.
	/// </summary>
	private List<FacilityCompItem> m_CompletionItemList = new List<FacilityCompItem>();
	/// <summary>
	/// True only when no completed item is waiting.
	/// </summary>
	public bool CanStorage { get { return !this.HasCompletedItem; } }
	public bool HasCompletedItem { get { return m_CompletionItemList.Count > 0; } }			//	完成していないが、すでに作成しているアイテムがあるか

	exSprite GenerateCompletionItem (int index)
	{
		exSprite _sprite = Object.Instantiate(this.CompleteItemSetting.prefab) as exSprite;
		Transform trans = _sprite.transform;
		trans.parent = this.CompleteItemSetting.box;
		trans.localPosition = this.CompleteItemSetting.positions[index];
		trans.localScale = Vector3.one;
		_sprite.scale = this.CompleteItemScale;
		return _sprite;
	}

	/// <summary>
	/// Counts queued items, unlike GetCompletionItemCount, which counts active sprite objects; the
	/// two agree only after SetCompletionItemIcon has run.
	/// </summary>
	public int GetCompleteItemCount {
		get {
			return m_CompletionItemList.Count;
		}
	}
	//	削除厳禁
	private ItemListParam.InnerClass[] m_ItemParam
	{
		get { return GameController.sInstance.m_ItemList.Param; }
	}

	/// <summary>
	/// Starts at -1 so the first Update re-reads level and wait time unless the box count happens
	/// to be -1.
	/// </summary>
	private int m_PrevFacilityDecoCount = -1;


	//	働くトコロ
	public enum STATE
	{
		WAIT,
		EFFECT,
		EFFECT_WAIT,

		NUM,
	}

	/// <summary>
	/// Moves WAIT -&gt; EFFECT (ReqEffect) -&gt; EFFECT_WAIT (UpdateEffect starts Effect) -&gt;
	/// WAIT (once m_EffectFinish is set).
	/// </summary>
	private STATE m_State = STATE.WAIT;

	#region differential member (between facilities)
	private ObjectManager m_ObjectManager;
	/// <summary>
	/// Guards the one forced UpdateLevelObject call made when the ObjectManager is ready;
	/// DisableFirstApply sets it early so that call never happens.
	/// </summary>
	private bool m_FirstApply = false;
	private FacilityDecoCsv.InnerClass m_FacilityDecoParam = null;
	/// <summary>
	/// Overwritten from GetFacilityDecoSubCount in Update, UpdateLevelObject(bool) and
	/// CreateEffectLevelObject(out, out).
	/// </summary>
	public int m_FacilityLevel = 0;

	//	経過時間（全ての大元）
	private long m_DeltaTime = 0L;			//	経過時間
	private long m_WaitTime = 0L;			//	待ち時間
	/// <summary>
	/// Stays false until StartSet finds a level parameter; Update keeps calling StartSet(false)
	/// once the object is fixed until then.
	/// </summary>
	private bool m_CountDownStartFlag;					//	施設の外でバトルの結果とかで施設のパラメータ変動が起こっても大丈夫なように……。
	private long m_CookingStartTime = 0L;	//	調理開始時間 1秒→10000000
	#endregion

	//	レベルアップの演出用
	private float[] m_LevelPartsTime = null;
	/// <summary>
	/// Emitters spawned by level-up effects, aged and removed by UpdateParticleEffect.
	/// </summary>
	private List<ParticleEffect> m_EffectList = new List<ParticleEffect>();
	private bool m_EffectFinish = false;


	#region unity functions
	/// <summary>
	/// Orders by UnLockLevel ascending, then ObjectId ascending; for unlock levels 2 and 5 it
	/// returns -3, so the level-2 item comes first.
	/// </summary>
	class ItemMenuComparer : Comparer<ItemList>
	{
		public override int Compare(ItemList x, ItemList y)
		{
			ItemListParam param = GameController.sInstance.m_ItemList;
			if (param.Param[(int)x].UnLockLevel == param.Param[(int)y].UnLockLevel)
			{
				return param.Param[(int)x].ObjectId - param.Param[(int)y].ObjectId;
			}
			return param.Param[(int)x].UnLockLevel - param.Param[(int)y].UnLockLevel;
		}
	}

	/// <summary>
	/// Registration here is undone in OnDestroy; every level sprite starts fully transparent so
	/// UpdateLevelObject can fade it in.
	/// </summary>
	private void Awake()
	{
		if (m_ObjectManager == null) m_ObjectManager = this.gameObject.GetComponent<ObjectManager>();
		GameController.sInstance.FacilityDecoBox.Register(m_ObjectManager);

		m_FacilityDecoParam = GameController.GetFacilityDecoParam( FacilityDecoID );

		//	施設の種類数に依存
		m_LevelPartsTime = new float[this.LevelObject.Length];
		for (int i = 0; i < this.LevelObject.Length; i++)
		{
			if (this.LevelObject[i] != null)
			{
				this.LevelObject[i].color = new Color(1,1,1,0);
			}
		}
	}

	private void OnDestroy()
	{
		GameController.sInstance.FacilityDecoBox.Unregister(m_ObjectManager);
	}

	/// <summary>
	/// アイテム生成の初回カウント開始　施設設置時に呼ばれる
	/// </summary>
	/// <param name="clear"></param>
	private void StartSet(bool clear)
	{
		//	残り時間
		if (m_CookingStartTime <= 0L || clear)
		{	//	調理時間が今日以前であれば今日に更新する
			// An existing start time is kept unless clear is set, so time already elapsed still
			// counts toward the first item.
			m_CookingStartTime = GameController.GetNowTime();
		}

		{
			if (m_FacilityDecoParam != null)
			{
				FacilityDecoCsv.LevelParam _param = m_FacilityDecoParam.GetLevelParam(m_FacilityLevel);
				if (_param != null)
				{
					// The countdown is enabled only when a level parameter exists; otherwise
					// Update retries StartSet every frame.
					m_WaitTime = _param.ProductionTime;
					m_CountDownStartFlag = true;
				}
			}
		}
	}

	private void Update()
	{
		this.UpdateEffect();

		this.UpdateParticleEffect();

		if (m_ObjectManager != null)
		{
			// Counting starts only once the placed object is fixed.
			if (!m_CountDownStartFlag && m_ObjectManager.IsFixed())
			{
				this.StartSet(false);
			}

			if( m_FirstApply == false && m_ObjectManager.IsReady() )
			{
				this.UpdateLevelObject( m_FacilityLevel, true );
				m_FirstApply = true;
			}
		}

		int _count = GameController.sInstance.FacilityDecoBox.GetItemCount();
		// Level and wait time are refreshed only when the facility-deco box count changes, not
		// every frame.
		if( m_PrevFacilityDecoCount != _count )
		{
			m_PrevFacilityDecoCount = _count;

			m_FacilityLevel = GameController.GetFacilityDecoSubCount( FacilityDecoID, true );
			FacilityDecoCsv.LevelParam _param = GameController.GetFacilityDecoLevelParam(FacilityDecoID, m_FacilityLevel);
			if (_param != null)
			{
				m_WaitTime = _param.ProductionTime;
			}
		}

		// Unforced call: parts above the level fade out over time, while parts at or below it keep
		// their current alpha until a forced call.
		this.UpdateLevelObject( m_FacilityLevel );

		//	フレンド島だと動かない
		if (!FriendIslandController.In() && m_CountDownStartFlag)
		{
			this.CountDownTime();
		}

		// Sprite renderer management is skipped while the point one unit above the facility is off
		// screen with a 7.5 margin.
		if (GameCamera.OutOfScreen((Vector2)this.transform.position + Vector2.up, 7.5f))
		{
			return;
		}
		foreach (var _sprite in this.m_CompletionItemSprites)
		{
			if (!_sprite.enabled || !_sprite.gameObject.activeInHierarchy)	continue;
			if (_sprite.IsLoadComplete())
			{
				// A loaded sprite is shown only after DynamicSpriteManager confirms its blit; an
				// unloaded one is kept hidden.
				if (_sprite.GetComponent<Renderer>().enabled == false && DynamicSpriteManager.NotifyBlitComplete(_sprite))
				{
					_sprite.GetComponent<Renderer>().enabled = true;
				}
			}
			else
			{
				_sprite.GetComponent<Renderer>().enabled = false;
			}
		}
	}
	#endregion

	/// <summary>
	/// 施設がタップされた時に呼ばれる
	/// </summary>
	/// <returns>施設ウィンドウを開けるならtrue,閉じるならfalse</returns>
	public bool OnTap()
	{
		// Counts active sprites: with none shown it returns false and collects nothing, otherwise
		// the first queued item is collected.
		if (this.GetCompletionItemCount() == 0)
		{
			return false;
		}

		this.OnTapCompletionItem();
		return true;
	}

	public void SetItemMenu()
	{
		// The menu holds at most the one product item, so the sort has no more than one entry to
		// order.
		m_ItemMenuList = new List<ItemList>();
		if ( m_FacilityDecoParam != null )
		{
			m_ItemMenuList.Add( m_FacilityDecoParam.ProductItem );
		}
		//	アイテムIDの昇順でソートする
		m_ItemMenuList.Sort(new ItemMenuComparer());
	}

	/// <summary>
	/// 完成時間が経過してれば完成済みリストに登録とか
	/// </summary>
	private void CountDownTime()
	{
		// While the stock is full the start time is moved to now every frame, so no production
		// time accumulates.
		if (this.IsStockMaxCount())
		{	//	完成する前に、最大数がMAXにされたので待機開始時間をリセットする
			StartSet(true);
			return;
		}
		m_DeltaTime = GameController.GetDiffTime(m_CookingStartTime);
		// A negative elapsed time (clock behind the start) resets the start; the negative value
		// then fails the completion test below when the wait time is positive.
		if (m_DeltaTime < 0)
		{
			m_CookingStartTime = GameController.GetNowTime();
		}
		if (m_DeltaTime >= m_WaitTime)
		{	//	フレーム待機終了
			//	1フレーム20～30秒とかに設定しても複数完成する可能性は有る
			long _surplus = m_DeltaTime / m_WaitTime;
			//	余りの数分作る
			if( m_FacilityDecoParam != null )
			{
				for( int i=0; i < _surplus; ++i )
				{
					this.SetCompletionItem( m_FacilityDecoParam.ProductItem , false );
				}
			}

			//	余りの時間だけ短縮
			long fixTime = m_DeltaTime % m_WaitTime;

			//	待機時間をリセット
			m_DeltaTime = 0;
			m_CountDownStartFlag = true;
			m_CookingStartTime = GameController.GetNowTime() - (fixTime * 1000 * 1000 * 10);	//	今の時間-短縮時間
			if (m_FacilityDecoParam != null)
			{	//	調理にかかる秒数を取得
				FacilityDecoCsv.LevelParam _param = m_FacilityDecoParam.GetLevelParam(m_FacilityLevel);
				if( _param != null )
				{
					m_WaitTime = _param.ProductionTime;
				}
			}
		}
	}

	/// <summary>
	/// 施設からアイテム生成
	/// </summary>
	/// <param name="item">アイテムの種類</param>
	/// <param name="force">生成制限を無効にするかどうか</param>
	public void SetCompletionItem(ItemList item, bool force)
	{	//	現在最大数を超えたら生成できない
		// MAX_FRAME_COUNT is a hard cap even with force; force only bypasses the per-level
		// StackCount cap below.
		if (MAX_FRAME_COUNT <= m_CompletionItemList.Count)
		{
			return;
		}

		//	施設Lvアップで生成できる上限数を超えたら生成しない
		if (m_FacilityDecoParam != null)
		{
			FacilityDecoCsv.LevelParam _param = m_FacilityDecoParam.GetLevelParam(m_FacilityLevel);
			if (_param != null)
			{
                if (_param.StackCount <= m_CompletionItemList.Count && !force)
				{
					return;
				}
			}
		}

		// Produced items are always queued as non-rare.
		m_CompletionItemList.Add(new FacilityCompItem(item,false));
		this.SetCompletionItemIcon();
	}

	/// <summary>
	/// Grows the sprite pool to the queue length, hides every pooled sprite, then reactivates and
	/// reloads one per queued item with its renderer off until Update sees the load finish.
	/// </summary>
	private void SetCompletionItemIcon()
	{
		if (m_CompletionItemSprites.Count < m_CompletionItemList.Count)
		{	//	completeSpriteが足りてないなら生成
			for (int _index = 0; _index < m_CompletionItemList.Count; _index++)
			{
				if (m_CompletionItemSprites.Count <= _index)
				{
					this.m_CompletionItemSprites.Add( this.GenerateCompletionItem(_index) );
				}
			}
		}
		//	完成スプライトを全て非表示
		for (int i = 0; i < m_CompletionItemSprites.Count; i++)
		{
			m_CompletionItemSprites[i].gameObject.SetActive(false);
		}

		//	完成アイテムの数の分表示して、スプライト情報を更新
		for (int i = 0; i < m_CompletionItemList.Count; i++)
		{
			//	表示用のスプライトをholdする
			m_CompletionItemSprites[i].gameObject.SetActive(true);
			m_CompletionItemSprites[i].CancelLoad();
			// Rare entries show the FACILITYENHANCERAREITEM icon instead of their own item.
			if ( m_CompletionItemList[i].isRareItem )
			{
				SpriteUtility.SetItemSprite3(
					m_CompletionItemSprites[i], ItemList.FACILITYENHANCERAREITEM, ItemMaterialType.Default);
			}
			else
			{
				SpriteUtility.SetItemSprite3(
					m_CompletionItemSprites[i], m_CompletionItemList[i].item, ItemMaterialType.Default);
			}
			m_CompletionItemSprites[i].LoadDynamicSprite(ResourceLoader.PRIORITY.HIGH);
			m_CompletionItemSprites[i].GetComponent<Renderer>().enabled = false;
		}

		//	完成アイテムが満杯になったら施設のウィンドウを閉じる
		if (this.GetCompletionItemCount() == m_CompletionItemSprites.Count)
		{
			UIController.CloseFacility();
		}
	}

	/// <summary>
	/// 完成済みアイテムをインベントリに入れる
	/// </summary>
	private void OnTapCompletionItem()
	{
		//	完成済みアイテムのIDを控えておく
		ItemList itemId = this.m_CompletionItemList[0].item;

		ItemListParam.InnerClass itemParam = GameController.sInstance.m_ItemList.Param[(int)this.m_CompletionItemList[0].item];
		// A FacilityItemCount of 0 or 1 grants 1; 3 grants 3.
		int getItemCount = (1 >= itemParam.FacilityItemCount) ? 1 : itemParam.FacilityItemCount;
		
		// The item leaves the queue only if the inventory accepts it; otherwise it stays for the
		// next tap.
		if (PlayerController.AddItemCount(m_CompletionItemList[0].item, getItemCount))
		{
			// CreateGetItem reads pooled sprite 0's position, which stays in the pool after the
			// queue entry is removed.
			StartCoroutine(this.CreateGetItem(itemId, getItemCount, 0));
			this.m_CompletionItemList.Remove(m_CompletionItemList[0]);
			this.SetCompletionItemIcon();

			this.LodBonusItem( itemId );

			//	経験値のエフェクト発生
			for (int i = 0; i < ExpStarList.Length; i++)
			{
				// Experience is granted only when an inactive star is found; if every star is
				// already active, this tap adds no experience.
				if (ExpStarList[i].activeSelf == false)
				{
					ExpStarList[i].SetActive(true);
					ExpStarList[i].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)itemParam.ObjectName;

					PlayerController.AddExperience( itemParam.ExperiencePoint );
					
					break;
				}
			}
		}
	}

	/// <summary>
	/// Lots a bonus drop for the item, retries with ItemList.NONE when that returns nothing, and
	/// expands each drop by its count, so a drop of A with count 2 becomes [A, A].
	/// </summary>
	private void LodBonusItem( ItemList _itemID )
	{
		// ボーナスの抽選も行う.
		if( EL_Singleton<BonusItemController>.I != null )
		{
			ItemList itemID = _itemID;
			var dropList = EL_Singleton<BonusItemController>.I.LotItems( BonusItemController.DropType.FACILITY_DECO, itemID, 1 );
			if( itemID != ItemList.NONE )
			{
				if( dropList == null || dropList.Count <= 0 )
				{
					dropList = EL_Singleton<BonusItemController>.I.LotItems( BonusItemController.DropType.FACILITY_DECO, ItemList.NONE, 1 );
				}
			}
			
			if( dropList != null && 0 < dropList.Count )
			{
				List<ItemList> boList = new List<ItemList>();
				foreach( var d in dropList )
				{
					for( int j = 0; j<d.count; ++j )
					{
						boList.Add( d.item );
					}
				}
				EL_Singleton<BonusItemController>.I.ShowDropItemNone( boList, this.transform.position );
			}
		}
	}

	/// <summary>
	/// Spawns one flying icon per unit, 0.1 s apart, converting sprite 0's world position through
	/// the main camera to screen and then through the UI camera, with local z forced to 1.
	/// </summary>
	private IEnumerator CreateGetItem(ItemList itemName, int count, float delay)
	{
		yield return new WaitForSeconds(delay);
		for (int i = 0; i < count; i++)
		{
			var item = Object.Instantiate(this.GetItemPrefab);

			item.transform.parent = UIController.sInstance.m_ShutterIcon;
			Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(this.m_CompletionItemSprites[0].transform.position);
			item.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
			item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, 1);

			item.GetComponent<UIGetItemAnimation>().SetItemSprite(itemName, UIGetItemAnimation.TARGET_TYPE.SHUTTER);
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// 完成済みアイテムの個数を求める
	/// </summary>
	/// <returns></returns>
	public int GetCompletionItemCount()
	{
		int count = 0;
		for (int i = 0; i < m_CompletionItemSprites.Count; i++)
		{
			if (this.m_CompletionItemSprites[i].gameObject.activeSelf)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// すべてのアイテムをスピードアップで作成した際の合計料金を求める
	/// </summary>
	/// <returns></returns>
	public int GetAllSkipRubyCount()
	{
		int paidRubyValue = 0;		//	合計料金

		// Cost of the current item from its remaining time, plus one full production period for
		// each of the other free slots; with StackCount 5 and 2 completed, makeCount is 2, so 3
		// items are priced; a negative makeCount adds nothing.
		int makeCount = GetStockableMaxCount() - GetCompleteItemCount - 1;
		{
            int wait = (int)(GetWaitTime() - GetDeltaTime());
            paidRubyValue += GameController.getShortageRubyCount(wait);
		}
		for (int i = 0; i < makeCount; i++)
		{
            paidRubyValue += GameController.getShortageRubyCount(GetProductTime());
		}
		return paidRubyValue;
	}

	/// <summary>
	/// すべてのアイテムを生成した場合の残り時間を求める
	/// </summary>
	/// <returns></returns>
	public int GetAllRemainingTime()
	{
		// Same slot arithmetic as GetAllSkipRubyCount, summing times instead of costs.
		int allWaitTime = (int)(GetWaitTime() - GetDeltaTime());

		int makeCount = GetStockableMaxCount() - GetCompleteItemCount - 1;

		for (int i = 0; i < makeCount; i++)
		{
			allWaitTime += this.GetProductTime();
		}
		return allWaitTime;
	}



	/// <summary>
	/// 待機時間を取得
	/// </summary>
	/// <param name="waitItem"></param>
	/// <returns></returns>
	private int GetWaitTime(FacilityWaitItem waitItem)
	{
		if (m_FacilityDecoParam != null)
		{
			// The argument is not read; the result is the current level's production time.
			return this.m_FacilityDecoParam.GetLevelParam(m_FacilityLevel).ProductionTime;
		}
		return 0;
	}

	public List<int> GetWaitTimeList()
	{
		return m_WaitTimeList;
	}

	/// <summary>
	/// 生成可能アイテムリストを取得
	/// </summary>
	/// <returns></returns>
	public List<ItemList> GetItemMenuList()
	{
		return m_ItemMenuList;
	}
	/// <summary>
	/// 経過時間を取得
	/// </summary>
	/// <returns></returns>
	public long GetDeltaTime()
	{
		return m_DeltaTime;
	}
	/// <summary>
	/// 待ち時間を取得
	/// </summary>
	/// <returns></returns>
	public long GetWaitTime()
	{
		return m_WaitTime;
	}
	/// <summary>
	/// 調理開始時間（低優先度タスク消化のため）
	/// </summary>
	/// <param name="val"></param>
	public void SetCookingStartTime(long val)
	{
		// CountDownTime measures elapsed time from this value on its next run.
		m_CookingStartTime = val;
	}

	/// <summary>
	/// 調理開始時間（切替対策）
	/// </summary>
	public long GetCookingStartTime()
	{
		return m_CookingStartTime;
	}


	#region レベルアップ関連
	//	完成品(z=-2.1) >> Lv3(z=-2) >> Lv2(z=-1.9) >> Lv1(z=-1.8) >> 完成品基礎(z=-1.7)
	//	レベルアップしたらエフェクトを出して施設Lvを更新

	/// <summary>
	/// 施設Lvを取得し直して見た目を更新する
	/// </summary>
	/// <param name="force">強制実行</param>
	public void UpdateLevelObject( bool force )
	{
		// Unlike the private overload, this re-reads the level and wait time first.
		m_FacilityLevel = GameController.GetFacilityDecoSubCount( FacilityDecoID, true );

		//	生産時間はLVによって変わる為取得し直し。
		FacilityDecoCsv.LevelParam _param = GameController.GetFacilityDecoLevelParam( FacilityDecoID, m_FacilityLevel );
		if (_param != null)
		{
			m_WaitTime = _param.ProductionTime;
		}

		UpdateLevelObject( m_FacilityLevel, force );
	}

	/// <summary>
	/// 施設Lvによって施設の状態を切り替える
	/// </summary>
	/// <param name="level">レベル</param>
	/// <param name="force"></param>
	private void UpdateLevelObject(int level, bool force = false)
	{
		if (LevelObject == null)
		{
			return;
		}
		for (int i = 0; i < LevelObject.Length; i++)
		{
			if (LevelObject[i] == null)
			{
				continue;
			}
			exSprite _sprite = LevelObject[i].GetComponent<exSprite>();
			if (_sprite != null)
			{	
				// A forced call sets parts 0..level to full alpha; parts above lose Time.deltaTime
				// per call, and a forced call zeroes them at once.
				if (i <= level)
				{
					if( force )
					{
						m_LevelPartsTime[i] = PARTS_EFFECT_TIME;
					}
				}
				else
				{
					m_LevelPartsTime[i] -= Time.deltaTime;
					if (m_LevelPartsTime[i] <= 0 || force)
					{
						// Clamped to 0 so the alpha never goes negative and a later force restores
						// it to exactly 1.
						m_LevelPartsTime[i] = 0;
					}
				}
				// PARTS_EFFECT_TIME is 1, so a stored time of 1 gives opaque white and 0 gives
				// transparent.
				LevelObject[i].color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, m_LevelPartsTime[i]);
			}
		}
	}
	#endregion

	#region パラメータ参照系

	/// <summary>
	/// １アイテム当たりの生成時間を文字列で取得
	/// </summary>
	/// <returns></returns>
	public string GetProductTimeString()
	{

		if( m_FacilityDecoParam == null )				return string.Empty;
		FacilityDecoCsv.LevelParam _param = m_FacilityDecoParam.GetLevelParam(m_FacilityLevel);
		if( _param == null )							return string.Empty;

		return _param.GetProductionTime();
	}

	/// <summary>
	/// 現在のLv値に対する生成時間を取得
	/// </summary>
	/// <returns></returns>
	public int GetProductTime()
	{
		if (m_FacilityDecoParam == null)				return 0;
		FacilityDecoCsv.LevelParam _param = m_FacilityDecoParam.GetLevelParam(m_FacilityLevel);
		if( _param == null )							return 0;
		return _param.ProductionTime;
	}

	/// <summary>
	/// 現在Lvで一度に生成できる最大数を取得
	/// </summary>
	/// <returns></returns>
	public int GetStockableMaxCount()
	{
		if (m_FacilityDecoParam == null)						return 0;
		FacilityDecoCsv.LevelParam _param = this.m_FacilityDecoParam.GetLevelParam(m_FacilityLevel);
		if( _param == null )									return 0;
		return _param.StackCount;
	}

	/// <summary>
	/// 生成可能なアイテム
	/// </summary>
	/// <returns></returns>
	public ItemList GetProductItem()
	{
		if (m_FacilityDecoParam == null)		return ItemList.NONE;
		return m_FacilityDecoParam.ProductItem;
	}

	public ItemList[] GetSubDeco()
	{
		if (m_FacilityDecoParam == null)		return null;
		return m_FacilityDecoParam.GetSubDeco();
	}

	#endregion


	public void SkipTimeAll()
	{
		if (m_FacilityDecoParam != null)
		{
			// Fills the remaining slots without resetting the cooking start; SetCompletionItem
			// still enforces both caps.
			var _makeItemCount = this.GetStockableMaxCount() - this.GetCompleteItemCount;
			for (int i = 0; i < _makeItemCount; i++)
			{
				this.SetCompletionItem(m_FacilityDecoParam.ProductItem, false);
			}
		}
	}

	/// <summary>
	/// スキップ
	/// </summary>
	public void SkipTime()
	{
		if ( m_FacilityDecoParam != null )
		{
			this.SetCompletionItem( m_FacilityDecoParam.ProductItem , false );
		}
	}

	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		int count = 1;
		ItemList item = ItemList.NONE;
		if (isSkipAll)
		{
			// Logged as the remaining free slots, the same count SkipTimeAll tries to add.
			count = (this.GetStockableMaxCount() - this.GetCompleteItemCount);
		}
		if (m_FacilityDecoParam != null)
		{
			item = m_FacilityDecoParam.ProductItem;
		}

		data.Add("itemType", item.ToString());
		data.Add("count", count.ToString());
		data.Add("useGold", useRuby);
		WebRequest.sInstance.sendActionLog("skipFacilityDecoItem", JSONSerializer.Serialize(data));
	}


	/// <summary>
	/// 生成可能数が満杯かどうかを取得
	/// </summary>
	/// <returns>満杯ならtrue</returns>
	public bool IsStockMaxCount()
	{
		// Full once completed items reach StackCount; with no parameters the limit is 0, so it
		// always reports full.
		return GetStockableMaxCount() <= GetCompleteItemCount;
	}



	#region LevelObject Effect
	/// <summary>
	/// レベルアップ発生(戻り値の残りは自分でお仕事)
	/// </summary>
	/// <param name="level">判定に使用するLevel</param>
	/// <returns>レベルが上昇したかどうか</returns>
	private bool CreateEffectLevelObject(int level)
	{
		// Handles only the first part at or below level whose fade time is still below 1: smoke
		// behind it, an optional front particle whose emitter is tracked, and true; otherwise it
		// returns false.
		bool ret = false;
		if (LevelObject == null || this.SmokeParticle == null)
		{
			return ret;
		}
		if (level < 0 || level >= LevelObject.Length)
		{
			return ret;
		}




		// レベルが上昇するなら更新
		for (int i = 0; i < LevelObject.Length; i++)
		{
			if (LevelObject[i] == null)
			{
				continue;
			}

			exSprite sprite = LevelObject[i].GetComponent<exSprite>();
			if (sprite != null)
			{
				if (i <= level)
				{
					if (m_LevelPartsTime[i] < PARTS_EFFECT_TIME)
					{
						ret = true;


						var smoke = Object.Instantiate(this.SmokeParticle);					//	エフェクト
						if (smoke != null)
						{
							smoke.transform.parent = LevelObject[i].transform;
							smoke.transform.localPosition = new Vector3(0, 0.75f, -0.9f);						//	本体背後
						}
						if (this.VisibleParticlePrefab != null)
						{
							smoke = Object.Instantiate(this.VisibleParticlePrefab);				//	エフェクト
							if (smoke != null)
							{
								smoke.transform.parent = LevelObject[i].transform;
								smoke.transform.localPosition = new Vector3(0, 0.75f, -1);						//	本体手前
								ParticleEmitter _em = smoke.GetComponent<ParticleEmitter>();					//	エミッターを持たせる
								if (_em != null)
								{
									ParticleEffect _effect = new ParticleEffect();
									_effect.particle = _em;
									m_EffectList.Add(_effect);
								}
							}
						}
						break;
					}
				}
			}
		}
		return ret;
	}


	/// <summary>
	/// レベルに応じた見た目のObjectやエフェクトを出現させる
	/// </summary>
	public void CreateEffectLevelObject()
	{
		int _temp, _temp2;
		this.CreateEffectLevelObject(out _temp, out _temp2);
	}
	public void CreateEffectLevelObject(out int prevLevel, out int nowLevel)
	{
		// Both outputs stay at the old level unless a part effect was spawned, in which case
		// prevLevel becomes the refreshed level minus 1.
		prevLevel = m_FacilityLevel;
		nowLevel = m_FacilityLevel;

		m_FacilityLevel = GameController.GetFacilityDecoSubCount( FacilityDecoID, true );
		FacilityDecoCsv.LevelParam _param = GameController.GetFacilityDecoLevelParam( FacilityDecoID, m_FacilityLevel );
		if( _param != null )
		{
			m_WaitTime = _param.ProductionTime;
		}
		if (CreateEffectLevelObject(m_FacilityLevel))
		{
			prevLevel = m_FacilityLevel - 1;
			nowLevel = m_FacilityLevel;
		}
	}


	/// <summary>
	/// 現在の施設がMAXレベルかどうかを取得
	/// </summary>
	/// <returns></returns>
	public bool CheckMaxLevel()
	{
		if (this.m_FacilityLevel >= MAX_LEVEL)
		{
			return true;
		}
		return false;
	}




	/// <summary>
	/// 次のレベルの見た目を取得
	/// </summary>
	/// <returns></returns>
	public Transform NextLevelObject()
	{
		// Returns the LevelObject entry at the current level index, or null above MAX_LEVEL or for
		// an empty slot.
		if (m_FacilityLevel > MAX_LEVEL)
		{
			return null;
		}
		if (LevelObject[m_FacilityLevel] == null)
		{
			return null;
		}
		Transform objTransform = LevelObject[m_FacilityLevel].transform;
		return objTransform;
	}
	#endregion

	/// <summary>
	/// 施設土地購入時に呼ばれる
	/// </summary>
	public void PurchaseSet()
	{
		this.DisableFirstApply();
	}

	/// <summary>
	/// 初期化を早回しにする
	/// </summary>
	public void DisableFirstApply()
	{
		m_FirstApply = true;
	}

	private void UpdateParticleEffect()
	{
		// Each emitter emits for 6 s, is stopped, and is destroyed 2 s later; i-- keeps the loop
		// on the entry that slid into the removed slot.
		for (int i = 0; i < this.m_EffectList.Count; i++)
		{
			if (this.m_EffectList[i].particle.emit)
			{
				this.m_EffectList[i].startTime += Time.deltaTime;
				if (this.m_EffectList[i].startTime >= 6.0f)
				{
					this.m_EffectList[i].particle.emit = false;
				}
			}
			else
			{
				this.m_EffectList[i].endTime += Time.deltaTime;
				if (this.m_EffectList[i].endTime >= 2.0f)
				{
					Object.Destroy(this.m_EffectList[i].particle.gameObject);
					this.m_EffectList.Remove(m_EffectList[i]);
					i--;
				}
			}
		}
	}

	#region 施設Lv上昇演出
	private void UpdateEffect()
	{
		switch (this.m_State)
		{
			case STATE.WAIT:
				break;
			case STATE.EFFECT:
				this.m_State = STATE.EFFECT_WAIT;
				StartCoroutine(this.Effect());
				break;

			case STATE.EFFECT_WAIT:
				if (this.m_EffectFinish)
				{
					this.m_State = STATE.WAIT;
					this.m_EffectFinish = false;
				}
				break;
		}
	}

	/// <summary>
	/// エフェクト開始要求
	/// </summary>
	/// <returns></returns>
	public bool ReqEffect()
	{
		// Returns false while a sequence is queued or running, so requests never stack.
		if (this.m_State != STATE.WAIT)
		{
			return false;
		}
		this.m_State = STATE.EFFECT;
		return true;
	}

	//	レベルの数分ループ
	IEnumerator Effect()
	{
		// Waits until touch is enabled, then disables it for the whole sequence; at level 0 the
		// effect ends at once without blocking touch.
		while( !TouchController.m_TouchableFlag )
		{
			yield return null;
		}

		var _level = GameController.GetFacilityDecoSubCount(this.FacilityDecoID, true);
		if( _level >= 1 )
		{
			TouchController.m_TouchableFlag = false;
			GameCamera.MoveAndSpeed( this.transform.position + Vector3.up * 5,
				-1, 8, null );
			yield return null;
		}
		else
		{
			// With level zero there is nothing to show. Touch stays enabled; the effect is done.
			this.m_EffectFinish = true;
			yield break;
		}

		while (GameCamera.IsMoved())
		{
			yield return null;
		}

		float timeMax = 0.5f;
		float time = 0;
		ParticleEmitter particle = null;

		GameObject traceObj = null;
		Vector3 basePos = Vector3.zero;
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;

		// The trace particle falls from 20 to 7 units above the facility over 0.5 s, with z one
		// less than the facility's.
		traceObj = Object.Instantiate(this.TraceParticlePrefab);
		if (traceObj != null)
		{
			particle = traceObj.GetComponent<ParticleEmitter>();
		}
		basePos = this.transform.position;
		basePos.z = basePos.z - 1;
		start = basePos + Vector3.up * 20;
		end = basePos + Vector3.up * 7.0f;
		particle.emit = true;
		particle.minSize = 8.75f;
		particle.maxSize = 10;
		particle.transform.position = start;
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Goddess10Tap, -1);
		while (true)
		{
			time += Time.deltaTime;
			// Clamping makes the final Lerp land exactly on end before the loop exits.
			if (time >= timeMax)
			{
				time = timeMax;
			}

			particle.transform.position = Vector3.Lerp(start, end, (time / timeMax));

			if (time >= timeMax)
			{
				break;
			}

			yield return null;
		}
		particle.emit = false;

		yield return new WaitForSeconds(1);
		if (particle != null)
		{
			Destroy(particle.gameObject);
			particle = null;
		}

		int prevLevel = 0;
		int nowLevel = 0;

		// Level 3 with parts 0 and 1 already opaque: i=1 finds none (prev=1), i=2 and i=3 spawn
		// effects (now=3); each forced update marks parts up to i opaque, so the next check skips
		// them.
		for (int i = 1; i <= _level; i++)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.StarDrop, -1);
			if (this.CreateEffectLevelObject(i))
			{
				nowLevel = i;
			}
			else
			{
				prevLevel = i;
			}
			yield return null;

			UpdateLevelObject(i, true);
			yield return null;
			yield return new WaitForSeconds(0.2f);
		}
		//	this.LevelObject 点滅終了待ち
		yield return new WaitForSeconds(1);

		bool finishFlag = false;

		// The dialog opens only if a newly shown part came after the last already-shown level, and
		// the coroutine waits for its callback.
		if (prevLevel < nowLevel)
		{
			UIController.OpenDialogFacilityDecoLevelUp(this.FacilityDecoID, prevLevel, nowLevel, () =>
			{
				finishFlag = true;
			});
			while (!finishFlag)
			{
				yield return null;
			}
		}

		TouchController.m_TouchableFlag = true;
		// UpdateEffect sees this flag on a later frame and returns the state to WAIT.
		this.m_EffectFinish = true;
		
	}


	#endregion
}
