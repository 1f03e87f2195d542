///------------------------------------------------------------------------------
/// FlowerBedManager <FlowerBedManager.cs>
///     花壇リソース
///------------------------------------------------------------------------------
using UnityEngine;
using System.Collections.Generic;
using DynamicAtlas;

/// <summary>
/// Each instance drives one bed. A planted seed is GROWING while Update advances its sprite stages
/// from wall-clock time. It becomes FINISH when it blooms, and a lottery may then swap the seed for
/// a flower while a lottery effect loops. Harvest returns the bed to NONE. All instances share
/// m_Item2growingFieldSet, keyed by the planted item, so other code can ask which beds are still
/// growing that item.
/// </summary>
public class FlowerBedManager : MonoBehaviour 
{
	//********************************
	// public
	//********************************
	public enum GrowState
	{
		NONE = -1,	// 畑は未使用.
		GROWING,	// 植物の育成中.
		FINISH,		// 育成が終わって収穫待ち.
	};

	//********************************
	// privates
	//********************************
	private const float DRAW_LOT_TIME = 1.0f;		//くじ演出間隔
	private const float ANIMATE_MOVE_LATE = 0.2f;	//くじ演出で揺れる確率
	/// <summary>
	/// This has the same value as ANIMATE_MOVE_LATE and is tested against the same random draw, so
	/// the sway and the star particles always fire together.
	/// </summary>
	private const float ANIMATE_PARTICLE_LATE = 0.2f;	//くじ演出でカッチン星降る確率
	
	public int m_FieldId;
	public GrowState m_GrowState;
	public ItemList m_GrowItem;
	/// <summary>
	/// Copied from the item table's WaitTime on planting or in Start; Growing compares it against
	/// GetDiffTime(m_PlantTime).
	/// </summary>
	public float m_GrowTime;
	/// <summary>
	/// Timestamp from GetNowTime. Start treats 0 as nothing planted. SkipTime moves this value into
	/// the past instead of touching the other timers.
	/// </summary>
	public long m_PlantTime;
	public float m_ElapsedTime;
	public long m_BloomTime;	//開花した時間.

	/// <summary>
	/// True only while Update should call Growing. It is set on planting or in Start and cleared by
	/// OnFinishedGrowth.
	/// </summary>
	private bool m_GrowFlag = false;
	private float m_DeltaTime;
	/// <summary>
	/// Number of stage thresholds passed. At 1 the leaves sprite shows. At 2 (GrowGrade.FLOWER)
	/// growth ends and the count is reset to 0.
	/// </summary>
	private int m_GrowCount = 0;

	[SerializeField] private exSprite m_Texture = null;
	[SerializeField] private GameObject m_Harvest = null;
	/// <summary>
	/// Sprite positions per stage: index 0 for the sprout, 1 for the leaves, 2 for the bloom, so at
	/// least three entries are read.
	/// </summary>
	[SerializeField] private Vector2[] m_TextureOffsets;
	[SerializeField] private ParticleEmitter m_NormalEmitter 	= null;
	[SerializeField] private ParticleEmitter m_HiNormalEmitter  = null;
	[SerializeField] private ParticleEmitter m_RareEmitter 	= null;
	[SerializeField] private UIFlowerEventAnimation m_UIFlowerEvent;

	
	private float m_DrawLotTime = 0.0f;				//くじ演出間隔
	private float m_ParticleEmitterTime = 0.0f;		//パーティクル更新間隔
	/// <summary>
	/// When not NONE, OnFinishedGrowth uses this flower instead of a lottery draw. Harvest clears
	/// it.
	/// </summary>
	public ItemList m_ReserveItem = ItemList.NONE;			// じょうろで予約する花
	/// <summary>
	/// Lucky experience is tried only for players at level 10 or above, on roughly one harvest in
	/// ten.
	/// </summary>
	private float m_LuckyExpRate = 0.1f;			// 経験値の超ラッキー確率

	//********************************
	// privates
	//********************************
	private static readonly string SEED_SPROUT_NAME = "florist_FLORISTSEED";
	private static readonly int GETTABLE_FLOWER_COUT = 1;
	private static readonly int INFLUENCE_MAX_100_NANO_TIME = 600000000;
	
	/** フラグ
	*/
	private bool m_FirstActiveFlag = false;
	private bool m_IsEmitterEnable = false;





	/** アイテム => 現在成長中の花畑とのマップ.
	*/
	private static Dictionary<ItemList, HashSet<FlowerBedManager>>
		m_Item2growingFieldSet = new Dictionary<ItemList, HashSet<FlowerBedManager>>();





	/// <summary>
	/// 最初に1度だけ実行
	/// </summary>
	private void Start()
	{
		//呼ばれたら終了
		if (m_FirstActiveFlag) return;

		//デフォルト設定で畑に種があったら自動で育てます。
		if (m_PlantTime != 0 && m_GrowItem != ItemList.NONE)
		{
			// Restores a bed whose saved data already holds a plant time and an item. It resumes
			// at stage count 0 with the sprout sprite, and later Growing calls catch up on the
			// elapsed time one stage per frame.
			ItemListParam itemParam = GameController.sInstance.m_ItemList;
			m_GrowTime = itemParam.Param[(int)m_GrowItem].WaitTime;
			m_GrowFlag = true;

			// 最初は芽.
			m_Texture.gameObject.SetActive(true);
			m_Texture.CancelLoad();
			SpriteUtility.SetSpriteFromName(
				m_Texture,
				SEED_SPROUT_NAME + "00",
				ItemMaterialType.Default);
			m_Texture.LoadDynamicSprite();
			m_Texture.transform.localPosition = new Vector3(
				m_TextureOffsets[0].x,
				m_TextureOffsets[0].y,
				m_Texture.transform.localPosition.z );

			m_GrowState = FlowerBedManager.GrowState.GROWING;
		}
	}





	/// <summary>
	/// アップデート
	/// </summary>
	private void Update()
	{
		// Growth runs before the off-screen check, so beds keep progressing while not visible.
		// Only the lottery effect and the sprite hand-off below are skipped off screen.
		if (m_GrowFlag)
		{
			Growing();
		}

		// くじ演出更新.
		if (m_IsEmitterEnable)
		{
			UpdateParticleEmitter();
		}

		//画面外なら終了..
		if (GameCamera.OutOfScreen(this.transform.position, 12f)) return;

		// 完成した花の場合、くじアニメーションを挿入.
		if (m_GrowState == FlowerBedManager.GrowState.FINISH)
		{
			DrawLotAnimations();
		}

		// OnFinishedGrowth hides the renderer while the bloom sprite loads. Once loading completes
		// and the bed is on screen, the blit is reported and the renderer shown again. This
		// repeats every visible frame after the load.
		if (null != m_Texture && m_Texture.IsLoadComplete()) {
			DynamicSpriteManager.NotifyBlitComplete(m_Texture);
			// デフォルトセットの設定を再生性させたので.
			// Finish　のタイミングで呼ばれた時に表示するよう
			// renderer の　enable　レンダリング無効化フラグを設定
			m_Texture.GetComponent<Renderer>().enabled = true;
		
		}
	}


	/// <summary>
	/// 収穫する
	/// </summary>
	public void HarvestFlower()
	{
		// Nothing below runs unless the bed is FINISH and AddItemCount returns true. If the item
		// cannot be added, the bed stays FINISH and can be harvested later.
		if ((m_GrowState == FlowerBedManager.GrowState.FINISH) &&
			(PlayerController.AddItemCount( m_GrowItem, GETTABLE_FLOWER_COUT )))
		{
			// NOTE: アイテム取得ミッション.
			MissionController.I.AddCount(MissionType.FLOWER, FlowerBedManager.GETTABLE_FLOWER_COUT, this.m_GrowItem);

			// 図鑑初見の場合、ダイアログを開く.
			if (FlowerBedController.I.IsFirstGet(m_GrowItem))
			{
				UIController.sInstance.OpenNewFlowerDialogRequest(m_GrowItem);
			}

			FlowerBedController.I.AddTotalCountDictionary(m_GrowItem, 1);
			// 成るたす実績チェック
			FlowerBedController.I.CheckAchievement(m_GrowItem);

			// カッチン＆図鑑演出.
			UIFlowerEventAnimation addItemFlower;
			// The event effect is built only while the flower point event is on. Its data is
			// re-initialised first when the stored key differs from the current event key.
			if( EventController.IsFlowerPointEventEnable())
			{
				//apikeyがsaveデータと異なる場合、イベントデータ更新
				if (FlowerPointEventController.I.IsNewEvent(EventController.FLOWER_POINT_EVENT.key))
				{
					FlowerPointEventController.I.Initialize(EventController.FLOWER_POINT_EVENT.key);
				}

				// GO複製.
				addItemFlower = (UIFlowerEventAnimation)UIFlowerEventAnimation.Instantiate(m_UIFlowerEvent);

				// 親子付け.
				addItemFlower.transform.parent = UIController.sInstance.m_EventCurrency.transform;

				// 初期位置から、移動＆イベントカレンシー枠へ
				Vector3 position =
					GameController.sInstance.m_MainCamera.WorldToScreenPoint(this.transform.position);

				// The bed's world position goes to screen space through the main camera and back
				// to world space through the UI camera, so the effect starts over the bed on the
				// UI layer. The local z is then forced to 1.
				addItemFlower.transform.position =
					UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(position.x, position.y, 0.0f));

				addItemFlower.transform.localPosition = new Vector3(
					addItemFlower.transform.localPosition.x,
					addItemFlower.transform.localPosition.y,
					1.0f);

				// コールバック設定.
				addItemFlower.RegisterCallback(
					this.m_GrowItem,
					(ItemList item) =>
					{
						// Points are added when the animation invokes this callback, not at
						// harvest time. Reaching an achievement then opens the dialog and enables
						// the event board.
						FlowerPointEventController.I.AddFlowerPoint(EventController.FLOWER_POINT_EVENT.key, item);
						if(FlowerPointEventController.I.IsReachToAchievement(item))
						{
							UIController.sInstance.OpenFlowerPointEventDialogRequest();
							EventObjectsController.I.EnableBoardAction();
							EventObjectsController.I.ShowBalloon();
						}
					});
			}

			ItemListParam itemParam = GameController.sInstance.m_ItemList;
			// The state is reset here, but m_GrowItem is kept until the end because the crop
			// sprites, the fountain and the experience lookup still read it.
			m_GrowState = FlowerBedManager.GrowState.NONE;

			// UnActive.
			m_Texture.transform.gameObject.SetActive(false);

			m_ElapsedTime = 0.0f;
			m_PlantTime = 0;
			m_GrowTime = 0.0f;
			m_ReserveItem = ItemList.NONE;

			// NOTE: 回収上に花を咲かせる.
			for (int i = 0; i < m_Harvest.transform.childCount; ++i)
			{
				// Children are looked up by the names Crop_0 up to Crop_(childCount-1); a missing
				// name is skipped.
				Transform child = m_Harvest.transform.FindChild("Crop_" + i);
				if (child != null)
				{
					child.GetComponent<FlowerAnimationManager>().SetUIFlower(m_GrowItem);
				}
			}

			// 経験値の超ラッキー判定.
			if( UnityEngine.Random.value < m_LuckyExpRate && PlayerController.GetLevel() >= 10)
			{
				GameObject fountain = m_Harvest.transform.FindChild("fountain").gameObject;
				if( fountain != null)
				{
					CropFountainManager fountainManager = fountain.GetComponent<CropFountainManager>();
					fountainManager.m_GrowItem = m_GrowItem;
					fountain.SetActive(true);
					// Lucky branch: five times the item's ExperiencePoint, for example 8 becomes
					// 40, granted instead of the normal experience star.
					PlayerController.AddExperience( itemParam.Param[(int)m_GrowItem].ExperiencePoint * 5);
				}
			}
			else
			{
				// NOTE: 成熟した作物のExp.
				GameController.CreateExpStar(m_Harvest, Random.insideUnitCircle * 0.2f, m_GrowItem, false);
				// Normal branch: a star near the harvest object and the item's plain
				// ExperiencePoint.
				PlayerController.AddExperience( itemParam.Param[(int)m_GrowItem].ExperiencePoint );
			}

			m_GrowItem = ItemList.NONE;

        	EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchHarvesting);
		}
	}




	/// <summary>
	/// 花壇の種植える
	/// </summary>
	public void PlantFlowerSeed( string seedName )
	{
		// Planting is ignored unless the bed is empty.
		if (m_GrowState == FlowerBedManager.GrowState.NONE)
		{
			ItemListParam itemParam = GameController.sInstance.m_ItemList;
			m_GrowState = FlowerBedManager.GrowState.GROWING;
			// Enum.Parse throws when seedName is not an ItemList name, and this happens before the
			// seed is taken from the inventory.
			m_GrowItem = (ItemList)System.Enum.Parse( typeof(ItemList), seedName);
			PlayerController.AddItemCount( m_GrowItem, -1 );
			UIController.SetFlowerBedItemCount(m_GrowItem);
			
			// 最初は芽.
			m_Texture.transform.gameObject.SetActive(true);
			m_Texture.CancelLoad();
			SpriteUtility.SetSpriteFromName(
				m_Texture,
				SEED_SPROUT_NAME + "00",
				ItemMaterialType.Default);
			m_Texture.LoadDynamicSprite();
			m_Texture.transform.localPosition = new Vector3(
				m_TextureOffsets[0].x,
				m_TextureOffsets[0].y,
				m_Texture.transform.localPosition.z );

			m_GrowTime = itemParam.Param[(int)m_GrowItem].WaitTime;
			m_GrowFlag = true;
			// Only the plant time is stored; Growing recomputes the elapsed time from it on every
			// frame.
			m_PlantTime = GameController.GetNowTime();
			m_BloomTime = 0L;	//開花時間クリア.
			// Registers the bed in the shared growing map under the seed item and notifies
			// CatController.
			this._OnSeed();
		}
	}




	/// <summary>
	/// 花壇の成長
	/// </summary>
	private void Growing()
	{
		m_DeltaTime = GameController.GetDiffTime(m_PlantTime);
		m_ElapsedTime = GameController.GetDiffTime(m_PlantTime);
		
		// A negative difference, for example after the clock moved back, restarts the plant time
		// at now.
		if (m_DeltaTime < 0)
		{
			m_PlantTime = GameController.GetNowTime();
		}
		
		// A stage is passed when elapsed time exceeds half the grow time times the next count.
		// With m_GrowTime 60, elapsed above 30 makes the count 1 and shows the leaves sprite.
		// Above 60 the count becomes 2 and the bed blooms. Only one stage is passed per call, so
		// after a long absence blooming takes two frames.
		if (m_DeltaTime > m_GrowTime / 2 * (m_GrowCount + 1))
		{
			m_GrowCount++;

			if( IsFlowering(m_GrowCount) )
			{
				// 開花した.
				OnFinishedGrowth();
			}
			else
			{
				m_Texture.CancelLoad();
				// Stage sprites use the sprout base name plus the count as two digits, for example
				// "01" for count 1.
				SpriteUtility.SetSpriteFromName(
					m_Texture,
					SEED_SPROUT_NAME + string.Format("{0:D2}", m_GrowCount),
					ItemMaterialType.Default);
				m_Texture.LoadDynamicSprite();
				m_Texture.transform.localPosition = new Vector3(
					m_TextureOffsets[m_GrowCount].x,
					m_TextureOffsets[m_GrowCount].y,
					m_Texture.transform.localPosition.z );
			}
		}
	}

	/** 成長完了
	*/
	private void OnFinishedGrowth()
	{
		m_GrowFlag = false;
		m_GrowState = GrowState.FINISH;
		m_DeltaTime = 0;
		m_GrowCount = 0;
		m_BloomTime = GameController.GetNowTime();
		// This must run while m_GrowItem is still the planted seed, because the growing map is
		// keyed by it. The lottery below may replace it.
		this._OnFinishedGrowth();

		// Only items in FlowerSeedList are replaced: by the reserved flower if one is set,
		// otherwise by LotFlower's draw.
		if (FlowerBedSettingsUtil.I.FlowerSeedList.Contains( m_GrowItem ))
		{
			if (m_ReserveItem == ItemList.NONE)
				m_GrowItem = FlowerBedSettingsUtil.I.LotFlower(m_GrowItem);
			else
				m_GrowItem = m_ReserveItem;
		}
		m_Texture.CancelLoad();
		SpriteUtility.SetItemSprite3(
			m_Texture,
			m_GrowItem,
			ItemMaterialType.Default);
		m_Texture.LoadDynamicSprite();
		// くじが回ってる間はレンダラー無効
		m_Texture.GetComponent<Renderer>().enabled = false;
		m_Texture.transform.localPosition = new Vector3(
			m_TextureOffsets[2].x,
			m_TextureOffsets[2].y,
			m_Texture.transform.localPosition.z );
	}

	/** 成長完了
	*/
	private void _OnFinishedGrowth()
	{
		// 畑一覧から除外.
		ItemList itemName = m_GrowItem;
		HashSet<FlowerBedManager> fieldSet;
		// An item that was never registered has no set, so there is nothing to remove. A set
		// emptied here stays in the dictionary.
		if (!m_Item2growingFieldSet.TryGetValue(itemName, out fieldSet))
		{
			return;
		}

		fieldSet.Remove(this);
	}

	/** 影響を及ぼしうる花の取得
	@returns 影響を及ぼす花. 無ければ ItemList.NONE
	*/
	private ItemList GetInfluenceSeed(ItemList seed)
	{
		foreach (Transform child in GameController.sInstance.m_FlowerBedBox.transform)
		{
			FlowerBedManager field = child.GetComponent<FlowerBedManager>();
			if (field == null) continue;

			if ((GrowState.FINISH == field.m_GrowState) &&
				((GameController.GetNowTime() - field.m_BloomTime) < INFLUENCE_MAX_100_NANO_TIME) &&
				FlowerBedSettingsUtil.I.FlowerList.Contains(field.m_GrowItem))
			{
				return field.m_GrowItem;
			}
		}

		return ItemList.NONE;
	}








	/// <summary>
	/// 時間短縮
	/// </summary>
	public void SkipTime()
	{
		// Only a bed still growing can be skipped.
		if (m_GrowFlag == false) return;

		ItemListParam itemParam = GameController.sInstance.m_ItemList;
		
		// Moves the plant time back by the full WaitTime, scaled by 10,000,000 into GetNowTime's
		// unit. The stage thresholds in Growing are then passed on the following frames.
		m_PlantTime = (GameController.GetNowTime() - ((long)itemParam.Param[(int)m_GrowItem].WaitTime * 10000000));
	}




	/// <summary>
	/// 全花壇の時間短縮をする
	/// </summary>
	public void SkipTimeAll()
	{
		foreach( Transform child in GameController.sInstance.m_FlowerBedBox.transform )
		{
			FlowerBedManager field = child.GetComponent<FlowerBedManager>();
			if (field != null)
			{	
				// Matches beds with the same m_GrowItem, this one included, so every growing bed
				// of that item is skipped.
				if (field.m_GrowItem.ToString() == this.m_GrowItem.ToString())
				{
					field.SkipTime();
				}
			}
		}
	}

	/// <summary>
	/// 行動ログ送信
	/// </summary>
	/// <param name='isSkipAll'>
	/// 全部スキップか否か
	/// </param>
	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
		// For skip-all, counts same-item beds with more than zero whole units left.
		// GetRemainingTime truncates, so a bed 0.6 short counts as 0 and is left out. A single
		// skip always logs 1.
		int skipCount = 0;
		if( isSkipAll )
		{
			foreach( Transform child in GameController.sInstance.m_FlowerBedBox.transform )
			{
				FlowerBedManager field = child.GetComponent<FlowerBedManager>();
				if (field != null)
				{	
					if (this.m_GrowItem.ToString() == field.m_GrowItem.ToString())
					{
						int remainTime = field.GetRemainingTime();
						if(remainTime > 0)
						{
							skipCount++;
						}
					}
				}
			}
		}
		else
		{
			skipCount = 1;
		}

		string sendItemId = this.m_GrowItem.ToString();
		string sendCostKind =  ItemList.FLOWERBED.ToString();
		
		WebRequest.sInstance.sendSkiptimeActionLog( UseRubyType.skiptime_flowers.ToString(), sendItemId, sendCostKind, skipCount, useRuby );
	}

	/// <summary>
	/// 残り時間を(秒数)で戻す
	/// </summary>
	/// <returns>秒数</returns>
	public int GetRemainingTime(){
		// Empty beds report 0. A FINISH bed keeps its last m_ElapsedTime, which is above
		// m_GrowTime, so the result is 0 or negative.
		if (m_GrowState == FlowerBedManager.GrowState.NONE)	return 0;
		return (int)(m_GrowTime - m_ElapsedTime);
	}






	/// <summary>
	/// 花壇のくじ演出
	/// </summary>
	private void DrawLotAnimations()
	{
		// Accumulates frame time only while the bed is on screen and FINISH. One random draw is
		// made each time DRAW_LOT_TIME is exceeded.
		m_DrawLotTime += Time.deltaTime;
		if (FlowerBedManager.DRAW_LOT_TIME < m_DrawLotTime)
		{
			m_DrawLotTime = 0.0f;
			
			// 花がゆれる..
			float rand = Random.value;
			if (rand < FlowerBedManager.ANIMATE_MOVE_LATE ) {
				transform.FindChild("Texture").GetComponent<Animation>().Play( "MoveCrops_0" );
			}
			
			// カッチン星.
			if (rand < FlowerBedManager.ANIMATE_PARTICLE_LATE ) {
				m_IsEmitterEnable = true;
				m_ParticleEmitterTime = 0.0f;
				// The emitter is chosen by the flower's rank; the summer and autumn variants share
				// the emitter of their base rank.
				switch( FlowerBedSettings.FLOWER_MATERIAL[ m_GrowItem ].Rank ) {
				case FlowerBedSettingsBase.RANK.NORMAL:
				case FlowerBedSettingsBase.RANK.NORMAL_SUMMER:
				case FlowerBedSettingsBase.RANK.NORMAL_AUTUMN:
					m_NormalEmitter.emit = true;
					break;
				case FlowerBedSettingsBase.RANK.HIGH_NORMAL:
				case FlowerBedSettingsBase.RANK.HIGH_NORMAL_SUMMER:
				case FlowerBedSettingsBase.RANK.HIGH_NORMAL_AUTUMN:
					m_HiNormalEmitter.emit = true;
					break;
				case FlowerBedSettingsBase.RANK.RARE:
				case FlowerBedSettingsBase.RANK.RARE_SUMMER:
				case FlowerBedSettingsBase.RANK.RARE_AUTUMN:
					m_RareEmitter.emit = true;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// パーティクル処理
	/// </summary>
	private void UpdateParticleEmitter()
	{
		// All three emitters share one timer: normal stops after 3, high-normal after 5, rare
		// after 10. Only then does Update stop calling this. A new draw resets the timer to 0.
		m_ParticleEmitterTime += Time.deltaTime;
		
		if( 3.0f <= m_ParticleEmitterTime ){
			m_NormalEmitter.emit = false;
		}
		if( 5.0f <= m_ParticleEmitterTime ){
			m_HiNormalEmitter.emit = false;
		}
		if( 10.0f <= m_ParticleEmitterTime ){
			m_RareEmitter.emit = false;
			m_IsEmitterEnable = false;
		}
	}


	
	/// <summary>
	/// 見えない花壇の, 収穫ハートをとめます.
	/// </summary>
	public void NotActiveHarvest()
	{
		// Deactivating the object also stops its Update, so growth and effects pause for this bed.
		this.transform.gameObject.SetActive(false);
	}




	/** 静的変数初期化.
	@note OnApplicationQuit が呼ばれないので、手動で再設定が必要.
	*/
	public static void ResetStaticValues()
	{
		m_Item2growingFieldSet.Clear();
	}
	/** 芽生え
	*/
	private void _OnSeed()
	{
		FlowerBedManager._OnSeed(this);
	}
	/** 花壇登録
	*/
	private static void _RegisterFieldManager(FlowerBedManager field)
	{
		ItemList itemName = field.m_GrowItem;
		HashSet<FlowerBedManager> fieldSet;
		// The set for an item is created on first registration.
		if (!m_Item2growingFieldSet.TryGetValue(itemName, out fieldSet))
		{
			fieldSet = new HashSet<FlowerBedManager>();
			m_Item2growingFieldSet.Add(itemName, fieldSet);
		}
		
		// The HashSet makes registering the same bed again a no-op.
		fieldSet.Add(field);
	}

	/** 芽生え
	*/
	private static void _OnSeed(FlowerBedManager field)
	{
		FlowerBedManager._RegisterFieldManager(field);
		CatController.FlowerBedGrow(field.transform.localPosition, field.m_GrowItem);
	}

	/// <summary>
	/// GrowStateがFINISHから始まってしまうバグがあったのでローディング時にリロードする
	/// </summary>
	public static void ReloadFieldList()
	{
		// Collects each seed once, so CatController.ResumeFlowerBedGrow runs one time per item
		// however many beds grow it.
		HashSet<ItemList> reloadedSeedList = new HashSet<ItemList>();

		foreach (Transform child in GameController.sInstance.m_FlowerBedBox.transform)
		{
			FlowerBedManager field = child.GetComponent<FlowerBedManager>();
			ItemListParam itemParam = GameController.sInstance.m_ItemList;
			
			// Skips beds whose item value is not a valid index into the item table, such as
			// negative values.
			if (!(0 <= (int)field.m_GrowItem && (int)field.m_GrowItem < itemParam.Param.Length))
				continue;
			
			// Registers only beds still short of their WaitTime, whatever their m_GrowState.
			if (GameController.GetDiffTime(field.m_PlantTime) < itemParam.Param[(int)field.m_GrowItem].WaitTime)
			{
				_RegisterFieldManager(field);
				reloadedSeedList.Add(field.m_GrowItem);
			}
		}
		// FOXのパラメータリセットはOnSeedかOnGatheringが来たタイミングの１回でいいのだ
		foreach (ItemList seed in reloadedSeedList)
		{
			CatController.ResumeFlowerBedGrow(seed);
		}
	}

	/// <summary>
	/// SeedStateがGROWING状態で存在する指定したitemNameの花壇リストを返す
	/// </summary>
	public static HashSet<FlowerBedManager> GetGrowingField(ItemList type)
	{
		HashSet<FlowerBedManager> list;
		if( !m_Item2growingFieldSet.TryGetValue(type, out list) ) {
			// Returns null when the item was never registered. A returned set can be empty after
			// every bed of that item has finished.
			return null;
		}

		return list;
	}

	private bool IsFlowering(int growCount)
	{
		// True on the second stage step, since FLOWER is 2.
		return growCount == (int)FlowerBedManager.GrowGrade.FLOWER;
	}

	/** 成長段階
	@notes 何回変化させるか.
	*/
	private enum GrowGrade
	{
		SPROUT = 0,	// 発芽
		LEAVES,		// 葉をつけた
		FLOWER,		// 開花
	};
}
