/*
 * Runs a scrolling accessory shop dialog where the player tries outfits from mannequins on a
 * preview cat before applying them to an in-game character. On open, StartOpen builds rows of
 * shelves for four sections in a fixed order, places a heading badge on each section's first row,
 * and sizes the scroll range. Per-row mannequins are created by coroutines that wait for async
 * asset loads and register each mannequin by accessory name. A tap on a mannequin arrives through
 * ButtonReleased by button name and updates the shared m_CachedWearingWear map of tried-on items.
 * After a short effect delay, the preview cat's gear and the buy/change button are updated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Abstract base for accessory dialogs. Subclasses supply ReloadAssortment and
/// LoadRegisteredWearAccessoryInfo, and may override the coordinate and recommend hooks, which here
/// only hide their badges.
/// </summary>
public abstract class AccessoryDialogBase : DialogBase
{
	/// <summary>
	/// Added to the mannequin's camera-relative y before it is compared with the visible band in
	/// the tutorial arrow methods.
	/// </summary>
	private const float TUTORIAL_ARROW_HEIGHT = 57.5f;

	// Mannequin系を生成するためのPrefabを纏めるクラス.
	[Serializable]
	public class Prefabs
	{
		public AccessoryMannequin		AccessoryMannequin;		//!< 装備選択時のマネキン情報に使用するクラス.
		public GameObject				CoordinateShelf;		//!< コーディネート表示用の棚のPrefab.
		public GameObject				RecommendShelf;			//!< オススメ装備表示用の棚のPrefab.
		public GameObject				HeadShelf;				//!< 頭装備表示用の棚のPrefab.
		public GameObject				FaceShelf;				//!< 顔装備表示用の棚のPrefab.
		public GameObject				BodyShelf;				//!< 体装備表示用の棚のPrefab.
	}

	// マネキン上に表示する見出しをまとめたクラス.
	[Serializable]
	public class Badges
	{
		public GameObject				Coordinate;				//!< コーディネートの見出し.
		public GameObject				Recommend;				//!< オススメの見出し.
		public GameObject				Head;					//!< 頭装備の見出し.
		public GameObject				Face;					//!< 顔装備の見出し.
		public GameObject				Body;					//!< 体装備の見出し.
	}

	// 交換前後で変化するものの情報をまとめたクラス.
	private class ChangeWearInfos
	{
		/// <summary>
		/// True when the tapped item was already in m_CachedWearingWear before this tap was
		/// processed.
		/// </summary>
		public bool						isSame;
		/// <summary>
		/// Cached items that share a part category with the tapped item, captured before the cache
		/// is changed, so they can be unset from the preview cat later.
		/// </summary>
		public List<WearAccessoryInfo>	sameWearInfos;
	}

	//! 各Prefabへの参照.
	[SerializeField]
	protected Prefabs					m_Prefabs;

	/// <summary>
	/// Parent for the smoke and star effect objects. Its children are destroyed on open and on
	/// close.
	/// </summary>
	[SerializeField]
	private Transform m_ParticleTarget;

	//! カイゼ用変数
	[SerializeField]
	private Vector3 m_SmokeParticleUIPos;

	[SerializeField]
	protected GameObject m_SmokeParticleUIPrefab;

	[SerializeField]
	private Vector3 m_ColorfulStarParticleUIPos;

	[SerializeField]
	protected GameObject m_ColorfulStarParticleUIPrefab;

	[SerializeField]
	protected Animation m_FittingRoomAnime;
	//! ここまで

	//! 高さ方向の見出したちへの参照
	[SerializeField]
	protected Badges					m_Badges;

	//! ゲームにいるネコを更新するためのキャラクターへの参照.
	[SerializeField]
	protected Character					m_UICharacter;

	//! ゲームにいるネコを更新するためのアクセサリーマネージャーへの参照.
	[SerializeField]
	protected CharacterAccessoryManager	m_UICharacterAccessory;

	//! どのボタンが押されているかを更新するためのスクリプトにつながるマネージャー.
	[SerializeField]
	protected UICharacterButtonReaction	m_UICharacterButtonReaction;

	//! ゲームにいるネコのアニメーションを更新するためのマネージャー.
	[SerializeField]
	protected CharacterAnimeManager		m_UICharacterAnime;

	//! ネコの名前を更新するための参照.
	[SerializeField]
	protected TextMeshHelper			m_CharacterName;

	[SerializeField]
	protected GameObject m_OKButton;
	[SerializeField]
	protected TextMeshHelper m_OKButtonText;

	//! 背景.
	[SerializeField]
	ShopBackground m_ShopBackground;

	//! 呼び出された直後まで装用していた装備たち.
	protected Dictionary<string, WearAccessoryInfo>	m_CachedWearingWear = new Dictionary<string, WearAccessoryInfo>();

	//! コーディネートマネキンの一覧.
	protected Dictionary<int, GameObject> m_CoordinateShelfs = new Dictionary<int, GameObject>();
	//! コーディネートマネキンの一覧.
	protected Dictionary<string, AccessoryMannequin> m_CoordinateMannequins = new Dictionary<string, AccessoryMannequin>();
	//! オススメマネキンの一覧.
	protected Dictionary<int, GameObject> m_RecommendShelfs = new Dictionary<int, GameObject>();
	//! オススメマネキンの一覧.
	protected Dictionary<string, AccessoryMannequin> m_RecommendMannequins = new Dictionary<string, AccessoryMannequin>();
	//! 頭装備マネキンの一覧.
	protected Dictionary<int, GameObject> m_HeadShelfs = new Dictionary<int, GameObject>();
	//! 頭装備マネキンの一覧.
	protected Dictionary<string, AccessoryMannequin> m_HeadMannequins = new Dictionary<string, AccessoryMannequin>();
	//! 体装備マネキンの一覧.
	protected Dictionary<int, GameObject> m_BodyShelfs = new Dictionary<int, GameObject>();
	//! 体装備マネキンの一覧.
	protected Dictionary<string, AccessoryMannequin> m_BodyMannequins = new Dictionary<string, AccessoryMannequin>();

	/// <summary>
	/// Set by SetCharacter. It must be assigned before the rename dialog or the
	/// SetAccessoryToGameCharacter overloads run.
	/// </summary>
	protected Character					m_GameCharacter;
	protected CharacterAccessoryManager	m_GameCharacterAccessory;
	/// <summary>
	/// While true, Opened skips UpdateReverb and OverLimitCheck, but touch handling and background
	/// scrolling still run.
	/// </summary>
	protected bool m_IsNyankoSpeeching = false;


	/// <summary>
	/// Column count per shelf row, used for the layout lookup in GetDisplayPosition and the ceiling
	/// division in CalculateLineCount.
	/// </summary>
	protected static readonly int MAX_NUMBER_OF_COLUMN = 4;							//!< マネキンが左右に4つ並ぶ
	/// <summary>
	/// x and z are fixed. y is multiplied by a shelf's row index counted across all sections above
	/// it. For example, head row 1 below 2 coordinate rows and 1 recommend row sits at y = -350 * 4
	/// = -1400.
	/// </summary>
	protected static readonly Vector3 SHELF_POSITION_COEFFICIENT = new Vector3(-100f, -350f, -1f);	//!< 見出し単位の高さの差
	/// <summary>
	/// Local position a section badge takes after it is parented to the first shelf of its section.
	/// </summary>
	protected static readonly Vector3 BADGE_POSITION_OFFSET = new Vector3(-430f, 185f, -0.1f);
	/// <summary>
	/// Row r holds the x positions for a row containing r + 1 mannequins, so the 1-item row is
	/// centred and the 4-item row is spread widest. Zero entries are slots that a row of that size
	/// does not use.
	/// </summary>
	protected static readonly Vector3[,] DISPLAY_POSITIONS = new Vector3[,]
	{
		{
			new Vector3(0f, 0f, -1f),
			Vector3.zero,
			Vector3.zero,
			Vector3.zero
		},
		{
			new Vector3(-120f, 0f, -1f),
			new Vector3(120f, 0f, -1f),
			Vector3.zero,
			Vector3.zero
		},
		{
			new Vector3(-230f, 0f, -1f),
			new Vector3(0f, 0f, -1f),
			new Vector3(230f, 0f, -1f),
			Vector3.zero
		},
		{
			new Vector3(-285f, 0f, -1f),
			new Vector3(-95f, 0f, -1f),
			new Vector3(95f, 0f, -1f),
			new Vector3(285f, 0f, -1f)
		}
	};
	/// <summary>
	/// Mannequin and button object names begin with one of these prefixes plus the accessory name.
	/// ButtonReleased routes taps by the prefix and strips it to get the lookup key.
	/// </summary>
	protected static readonly string HEAD_NAME_TOP = "HEADPART_";
	protected static readonly string FACE_NAME_TOP = "FACE_";
	protected static readonly string BODY_NAME_TOP = "BODYPART_";


	protected Action				EmptyCallback = () => {};

	/// <summary>
	/// Scroll object's y on the previous frame, used by Opened to turn scroll movement into
	/// background texture movement.
	/// </summary>
	private float m_PrevPositionY;

	public void PrintLogCached(){

	}


	// 変更した際にリロードが必要なら実装.
	protected abstract void		ReloadAssortment();

	//! 現在装備中のアクセサリーを取得して記録しておく.
	protected abstract void		LoadRegisteredWearAccessoryInfo();




	//? イベント系.
	//========================================.
	//! 画面呼び出しの直前に呼ばれます.
	protected override void StartOpen()
	{
		// Clears the tried-on cache before anything reads it.
		Initialize();
		// The assortment is rebuilt only when the helper reports that the JSON changed or that the
		// buyable list was updated. The flag is cleared afterwards so the next open skips the
		// reload unless something sets it again.
		if (AccessoryNetworkHelper.IsJsonSameAsBefore() == false || AccessoryNetworkHelper.m_HasUpdateBuyableAccessoryList == true) {
			ReloadAssortment();
		}
		AccessoryNetworkHelper.m_HasUpdateBuyableAccessoryList = false;
		LoadRegisteredWearAccessoryInfo();
		// The order matters: head shelf y positions use the coordinate and recommend row counts,
		// and body shelf positions also use the head count. Each badge step reads its section's
		// row 0, so it must follow the matching Generate step.
		GenerateCoordinateShelfs();
		RepositCoordinateBadge();
		GenerateRecommendShelfs();
		RepositRecommendBadge();
		GenerateHeadShelfs();
		RepositHeadBadge();
		GenerateBodyShelfs();
		RepositBodyBadge();
		m_UICharacter.Restart(false);
		m_UICharacter.SetLeft();
		m_UICharacterAccessory.UnSetAccessoryAll();
		// Computed only after all four sections exist, because the limit is derived from their
		// combined row count.
		SetLimit(CalculateScrollLimit());

		// チュートリアル掴み取りが終わっていないなら, キャラクターを生成.
		if (TutorialController.IsTutorialEnd("BuyAccessoryShop") == false && Tutorial_BuyAccessoryShop.m_IsAutoScrollRequest == true)
		{
			// Builds only the body row holding the tutorial target, so its mannequin can be
			// scrolled to.
			GenerateTutorialMannequin();
		}

		SoundManager sound = EL_Singleton<SoundManager>.GetInstance();
		// Stops all sound effects and starts the shop BGM once the current BGM has faded out over
		// 0.5 s.
		sound.FadeoutBGM(0.5f, () => {
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1, BGMClips.BGM_AccessoryShop_DL);
		});

		//! カイゼ用のパーティクル的なものをなくす.
		foreach(Transform t in m_ParticleTarget.transform) {
			Destroy(t.gameObject);
		}
	}

	//! 画面が開き終わった直後に呼ばれます.
	protected override void Open()
	{
	}

	//! 画面呼び出しが完全に終わったタイミングで呼ばれます.
	protected override void FinishOpen()
	{
	}

	//! 表示中に毎フレーム呼ばれ続けます.
	protected override void Opened()
	{
		// Called every frame while the dialog is shown.
		CheckTouch();

		if(m_IsNyankoSpeeching == false){
			UpdateReverb();
			OverLimitCheck();
		}

		//! 背景のUVスクロールをやる.
		float diff = m_ScrollObj.transform.localPosition.y - m_PrevPositionY;
		m_ShopBackground.AddTextureOffset(new Vector2(0f, diff) * - 0.0032f);
		m_PrevPositionY = m_ScrollObj.transform.localPosition.y;
	}

	/*! 画面を閉じる直前に呼び出させます.
	 * 
	 * また、呼ばれた時には引数で渡されていたボタンは画面には残っていません.
	 * 
	 */
	protected override void StartClose()
	{
		SoundManager sound = EL_Singleton<SoundManager>.GetInstance();
		// Returns to the main BGM after a 1 s fade-out. Effect objects are cleared just as in
		// StartOpen.
		sound.FadeoutBGM(1.0f, () => {
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1, SoundManager.GetMainBGM());
		});

		foreach(Transform t in m_ParticleTarget.transform) {
			Destroy(t.gameObject);
		}
	}

	//! 画面が閉じ終わったら呼ばれます.
	protected override void Close()
	{
	}

	//! 完全に閉じられたタイミングで呼ばれます.
	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
		// Resets the tap counter on the button reaction script so the next opening starts from
		// zero.
		m_UICharacterButtonReaction.m_PushCount = 0;
	}

	// ボタンが離されたタイミングで反応します.
	public override void ButtonReleased(ButtonManager iButton)
	{
		// Buttons are told apart only by GameObject name. Mannequin buttons get their names in the
		// mannequin-creating coroutines.
		if (iButton.name == "CloseButton")
		{
			m_CachedWearingWear.Clear();
			UIController.CloseDialog(base.name);	// ダイアログを閉じる.
		}
		else if (iButton.name.IndexOf(HEAD_NAME_TOP) == 0)
		{
			// A tap on a mannequin whose accessories have not finished loading plays the close
			// sound and is ignored. The stripped name is the dictionary key used by
			// CheckLoadComplete.
			if (CheckLoadComplete(iButton.name.Replace(HEAD_NAME_TOP, string.Empty)) == false)
			{
				if (EL_Singleton<SoundManager>.GetInstance() != null)
				{
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonClose);
				}

				return;
			}

			OnTapHeadPartMannequin(iButton.name.Replace(HEAD_NAME_TOP, string.Empty));
		}
		else if (iButton.name.IndexOf(FACE_NAME_TOP) == 0)
		{
			if (CheckLoadComplete(iButton.name.Replace(FACE_NAME_TOP, string.Empty)) == false)
			{
				if (EL_Singleton<SoundManager>.GetInstance() != null)
				{
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonClose);
				}

				return;
			}

			OnTapFacePartMannequin(iButton.name.Replace(FACE_NAME_TOP, string.Empty));
		}
		else if (iButton.name.IndexOf(BODY_NAME_TOP) == 0)
		{
			if (CheckLoadComplete(iButton.name.Replace(BODY_NAME_TOP, string.Empty)) == false)
			{
				if (EL_Singleton<SoundManager>.GetInstance() != null)
				{
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonClose);
				}

				return;
			}

			OnTapBodyPartMannequin(iButton.name.Replace(BODY_NAME_TOP, string.Empty));
		}
		else if(iButton.name == "UndressButton")
		{
			//!全てのアクセサリーを外す処理.
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
			// Clears the cache together with the preview cat so later GetSamePart calls do not
			// return removed items.
			m_CachedWearingWear.Clear();
			m_UICharacterAccessory.UnSetAccessoryAll();
		}
		else if (iButton.name == "CopyButton")
		{
			//! コピー画面を開ける処理.
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
			// The copy dialog takes over: the touch flag is raised and this dialog is hidden until
			// OnFinishCopy reverses both steps.
			UIController.sInstance.OpenDialogAccessoryCopy(this);
			TouchController.m_TouchableFlag = true;
			base.gameObject.SetActive(false);
		}
		else if (iButton.name == "ChangeNameButton")
		{
			//! ネコの名前を変更する画面.
			UIController.sInstance.OpenDialogUpdateNyankoName(m_GameCharacter, m_GameCharacterAccessory, (string name) => {
				// The callback writes the new name back into this dialog's label.
				m_CharacterName.text = name;
			});
		}
	}

	// 所持金を有効にするかどうか.
	public override bool IsMoneyEnable()
	{
		return true;
	}

	// 背景のカメラを有効するかどうか.
	public override bool IsBackgroundEnable()
	{
		return false;
	}

	public void SetCharacter(Character character)
	{
		m_GameCharacter = character;
		// The accessory manager is taken from the same object, so the character must carry a
		// CharacterAccessoryManager component.
		m_GameCharacterAccessory = character.GetComponent<CharacterAccessoryManager>();
	}

	public List<Accessory> GetAccessoriesList()
	{
		return m_UICharacterAccessory.GetAccessoryList();
	}

	/// <summary>
	/// Undoes the steps taken when the copy dialog was opened: closes the copy UI, clears the touch
	/// flag and shows this dialog again.
	/// </summary>
	public void OnFinishCopy()
	{
		UIController.sInstance.CloseAccessoryCopyUI();
		TouchController.m_TouchableFlag = false;
		base.gameObject.SetActive(true);
	}

	/// <summary>
	/// Returns the scroll limit from the total shelf row count, at 350 per row to match the shelf
	/// spacing. Zero or one row gives 50; five rows give (5 - 2) * 350 + 50 = 1100.
	/// </summary>
	protected float CalculateScrollLimit()
	{
		int totalCount = 0;
		totalCount += m_CoordinateShelfs.Count;
		totalCount += m_RecommendShelfs.Count;
		totalCount += m_HeadShelfs.Count;
		totalCount += m_BodyShelfs.Count;
		float limit = 0;
		if (totalCount == 0 || totalCount == 1)
		{
			limit = 50;
		}
		else
		{
			limit = (totalCount - 2) * 350 + 50;
		}

		return limit;
	}

	//! 必要なパラメータの初期化.
	protected void Initialize()
	{
		// Only the tried-on cache is reset here. Shelf and mannequin dictionaries persist across
		// openings.
		m_CachedWearingWear.Clear();
	}


	/*! コーディネートの棚の初期化.
	 * 
	 * コーディネートは利用可能なコーディネートから勝手に生成してくれます.
	 * なので、処理内で、AccessoryDialogManager.m_AvaliableCoordinates、
	 * AccessoryDialogManager.m_RecommendCoordinatesへの参照は必要ありません.
	 * 
	 */
	protected virtual void GenerateCoordinateShelfs()
	{
	}

	/*! コーディネートの見出しの再配置処理.
	 * 
	 * コーディネートは利用可能なコーディネートから勝手に生成してくれます.
	 * なので、処理内で、AccessoryDialogManager.m_AvaliableCoordinates、
	 * AccessoryDialogManager.m_RecommendCoordinatesへの参照は必要ありません.
	 * 
	 */
	protected virtual void RepositCoordinateBadge()
	{
		m_Badges.Coordinate.SetActive(false);
	}

	/*! コーディネートで定義されているネコを生成.
	 * 
	 * コーディネートは利用可能なコーディネートから勝手に生成してくれます.
	 * なので、処理内で、AccessoryDialogManager.m_AvaliableCoordinates、
	 * AccessoryDialogManager.m_RecommendCoordinatesへの参照は必要ありません.
	 * 
	 */
	protected virtual void GenerateCoordinateMannequin()
	{
	}

	/*! オススメ(コインガチャ)の棚を生成.
	 * 
	 * コーディネートは利用可能なコーディネートから勝手に生成してくれます.
	 * なので、処理内で、AccessoryDialogManager.m_AvaliableCoordinates、
	 * AccessoryDialogManager.m_RecommendCoordinatesへの参照は必要ありません.
	 * 
	 */
	protected virtual void GenerateRecommendShelfs()
	{
	}

	/*! オススメ(コインガチャ)の見出しの再配置処理.
	 * 
	 * コーディネートは利用可能なコーディネートから勝手に生成してくれます.
	 * なので、処理内で、AccessoryDialogManager.m_AvaliableCoordinates、
	 * AccessoryDialogManager.m_RecommendCoordinatesへの参照は必要ありません.
	 * 
	 */
	protected virtual void RepositRecommendBadge()
	{
		m_Badges.Recommend.SetActive(false);
	}

	/*! オススメ(コインガチャ)で定義されているネコを生成.
	 * 
	 * コーディネートは利用可能なコーディネートから勝手に生成してくれます.
	 * なので、処理内で、AccessoryDialogManager.m_AvaliableCoordinates、
	 * AccessoryDialogManager.m_RecommendCoordinatesへの参照は必要ありません.
	 * 
	 */
	protected virtual void GenerateRecommendMannequin()
	{
	}

	/*!	アクセサリの値段を設定.
	 * 
	 * 何も装着してない時と、装着している時にアクセサリの料金を変更します.
	 * 
	 *	@param name マネキンのキー名.
	 *	@param mannequin AccessoryMannequinクラス.
	 * 
	 */
	protected virtual void SetWearMannequinPrice(string name, AccessoryMannequin mannequin)
	{
		// Base behaviour hides the price. Subclasses can override this to show one.
		mannequin.ToHidePrice();
	}

	protected void GenerateHeadShelfs()
	{
		// Row indices refer to the filtered shelf list, not to the raw head space from the helper.
		List<AccessoryHeadShelfModel> enableShelfItems = GetEnableHeadShelfItems(AccessoryNetworkHelper.GetHeadSpace());
		// At least one shelf is created even when nothing is enabled, so RepositHeadBadge can
		// always read row 0.
		int enableCount = Mathf.Max(1, enableShelfItems.Count);
		for (int height = 0; height < enableCount; height++)
		{
			// Rows kept from an earlier opening are reused and are not moved, even if the section
			// counts above them have changed.
			if (m_HeadShelfs.ContainsKey(height))
			{
				continue;
			}

			GameObject shelfObj = Instantiate(m_Prefabs.HeadShelf);
			Transform shelfTrans = shelfObj.transform;
			// Parented under the scroll object so that the shelf scrolls with it.
			shelfTrans.parent = m_ScrollObj.transform;
			shelfTrans.localPosition = new Vector3(SHELF_POSITION_COEFFICIENT.x, SHELF_POSITION_COEFFICIENT.y * (height + m_CoordinateShelfs.Count + m_RecommendShelfs.Count), SHELF_POSITION_COEFFICIENT.z);
			shelfTrans.localScale = Vector3.one;

			m_HeadShelfs.Add(height, shelfObj);
		}
	}

	protected void RepositHeadBadge()
	{
		// Moves the head badge under the first head row, so it follows that shelf's position.
		Transform shelfTrans = m_Badges.Head.transform;
		shelfTrans.parent = m_HeadShelfs[0].transform;
		shelfTrans.localPosition = BADGE_POSITION_OFFSET;
		shelfTrans.localScale = Vector3.one;
	}

	/// <summary>
	/// Filters the head space again and starts one loading coroutine per item in the requested row.
	/// The item's index in the row becomes its layout slot. A height beyond the filtered row count
	/// only logs an error.
	/// </summary>
	protected void GenerateHeadMannequin(int height)
	{
		List<AccessoryHeadShelfModel> enableShelfItems = GetEnableHeadShelfItems(AccessoryNetworkHelper.GetHeadSpace());

		if (height < enableShelfItems.Count)
		{
			AccessoryHeadShelfModel enableShelf = enableShelfItems[height];
			for (int cnt = 0; cnt < enableShelf.items.Count; cnt++)
			{
				ItemList itemList = (ItemList) enableShelf.items[cnt];
				StartCoroutine(_GenerateHeadMannequinSingle(enableShelf, itemList, height, cnt));
			}
		}
		else
		{
			Debug.LogError("Invalid height.");
		}
	}


	/// <summary>
	/// Polls the async asset load each frame. If a mannequin with this accessory name already
	/// exists, only its price is refreshed and its accessory manager reset. Otherwise a new one is
	/// built, placed in slot weight of row height, and registered by name.
	/// </summary>
	private IEnumerator _GenerateHeadMannequinSingle(AccessoryHeadShelfModel enableShelf, ItemList itemList, int height, int weight)
	{
		ResourceRequest request = EL_Singleton<AccessoryManager>.GetInstance().GetWearAccessoryInfo(itemList);
		while (request.isDone == false)
		{
			yield return null;
		}

		WearAccessoryInfo accessoryInfo = request.asset as WearAccessoryInfo;

		if (m_HeadMannequins.ContainsKey(accessoryInfo.name))
		{
			AccessoryMannequin mannequin = m_HeadMannequins[accessoryInfo.name];
			SetWearMannequinPrice(accessoryInfo.name, mannequin);
			mannequin.NormalCharacterAccessoryManager.Reset();
		}
		else
		{
			AccessoryMannequin mannequin = Instantiate(m_Prefabs.AccessoryMannequin);
			Transform mannequinTrans = mannequin.transform;
			// The object and its button share the prefix plus accessory name, which is the name
			// ButtonReleased receives.
			mannequinTrans.name = HEAD_NAME_TOP + accessoryInfo.name;
			mannequinTrans.parent = m_HeadShelfs[height].transform;
			mannequinTrans.localScale = Vector3.one;
			mannequinTrans.localPosition = GetDisplayPosition(weight, enableShelf.items.Count);
			mannequin.NormalCharacterButton.gameObject.name = mannequinTrans.name;

			// アクセサリの装着情報をマネキンに反映.
			accessoryInfo.AccessoryList.ForEach((Accessory accessory) => {
				mannequin.NormalCharacterAccessoryManager.SetAccessory(accessory, false);
				mannequin.SyncAccessoryAnime();
			});

			//! 初期位置.
			mannequin.NormalCharacter.SetLeft();
			//! タップ時にコールバックが来るようにする.
			mannequin.NormalCharacterButton.CallBackClass = gameObject;
			//! この大きさを見て、ボタンが拡縮してくるのを考慮する.
			mannequin.NormalCharacterButton.SetDefaultScale(new Vector3(100.0f, 100.0f, 1.0f));

			mannequin.NormalCharacterAnimeManager.SyncAccessoryAnime();

			SetWearMannequinPrice(accessoryInfo.name, mannequin);			//! 値段を設定.
			SetWearMannequinSpecialPose(accessoryInfo, mannequin);			//! 服装に対応したポーズを設定.

			//! 生成したマネキンを記録.
			m_HeadMannequins.Add(accessoryInfo.name, mannequin);
			mannequin.NormalCharacterAccessoryManager.Reset();
		}

		yield return null;
	}

	/// <summary>
	/// Keeps an item when sales are enabled for it and either its shop type is buyable, or it is
	/// non-buyable and the player owns at least one. Items without parameters are dropped. Shelves
	/// left empty after filtering are removed, which shifts the indices of the shelves after them.
	/// </summary>
	private List<AccessoryHeadShelfModel> GetEnableHeadShelfItems(List<AccessoryHeadShelfModel> baseSpace)
	{
		List<AccessoryHeadShelfModel> enableShelf = new List<AccessoryHeadShelfModel>();
		foreach (AccessoryHeadShelfModel shelf in baseSpace)
		{
			AccessoryHeadShelfModel shelfModel = new AccessoryHeadShelfModel();
			shelfModel.items = new List<int>();

			foreach (int itemId in shelf.items)
			{
				ItemList itemList = (ItemList) itemId;
				if (EL_Singleton<AccessoryManager>.GetInstance().IsSalesEnable(itemList))
				{
					ItemListParam.InnerClass itemParam = GameController.GetItemParam(itemList);
					if (itemParam != null)
					{
						if (itemParam.ShopType == ShopType.ACCESSORIES_BUYABLE)
						{
							shelfModel.items.Add(itemId);
						}
						else if (itemParam.ShopType == ShopType.ACCESSORIES_NONBUYABLE)
						{
							if (0 < PlayerController.GetItemCount(itemList))
							{
								shelfModel.items.Add(itemId);
							}
						}
					}
				}
			}

			if (0 < shelfModel.items.Count)
			{
				enableShelf.Add(shelfModel);
			}
		}

		return enableShelf;
	}

	protected void GenerateBodyShelfs()
	{
		// Same layout as the head section, but rows are offset by the coordinate, recommend and
		// head row counts.
		List<AccessoryBodyShelfModel> enableShelfItems = GetEnableBodyShelfItems(AccessoryNetworkHelper.GetBodySpace());
		int enableCount = Mathf.Max(1, enableShelfItems.Count);
		for (int height = 0; height < enableCount; height++)
		{
			if (m_BodyShelfs.ContainsKey(height))
			{
				continue;
			}

			GameObject shelfObj = Instantiate(m_Prefabs.BodyShelf);
			Transform shelfTrans = shelfObj.transform;
			shelfTrans.parent = m_ScrollObj.transform;
			shelfTrans.localPosition = new Vector3(SHELF_POSITION_COEFFICIENT.x, SHELF_POSITION_COEFFICIENT.y * (height + m_CoordinateShelfs.Count + m_RecommendShelfs.Count + m_HeadShelfs.Count), SHELF_POSITION_COEFFICIENT.z);
			shelfTrans.localScale = Vector3.one;

			m_BodyShelfs.Add(height, shelfObj);
		}
	}

	protected void RepositBodyBadge()
	{
		// Body badge goes under body row 0, which always exists after GenerateBodyShelfs.
		Transform shelfTrans = m_Badges.Body.transform;
		shelfTrans.parent = m_BodyShelfs[0].transform;
		shelfTrans.localPosition = BADGE_POSITION_OFFSET;
		shelfTrans.localScale = Vector3.one;
	}

	protected void GenerateBodyMannequin(int height)
	{
		List<AccessoryBodyShelfModel> enableShelfItems = GetEnableBodyShelfItems(AccessoryNetworkHelper.GetBodySpace());

		if (height < enableShelfItems.Count)
		{
			AccessoryBodyShelfModel enableShelf = enableShelfItems[height];
			for (int cnt = 0; cnt < enableShelf.items.Count; cnt++)
			{
				ItemList itemList = (ItemList) enableShelf.items[cnt];
				StartCoroutine(_GenerateBodyMannequinSingle(enableShelf, itemList, height, cnt));
			}
		}
		else
		{
			Debug.LogError("Invalid height");
		}
	}

	protected void GenerateTutorialMannequin()
	{
		// Stays -1 unless the target item appears in a filtered body row. The first row that
		// contains it wins.
		int height = -1;
		List<AccessoryBodyShelfModel> enableShelfItems = GetEnableBodyShelfItems(AccessoryNetworkHelper.GetBodySpace());

		for (int cnt = 0; cnt < enableShelfItems.Count; ++cnt)
		{
			AccessoryBodyShelfModel enableShelf = enableShelfItems[cnt];
			for (int cnt2 = 0; cnt2 < enableShelf.items.Count; ++cnt2)
			{
				ItemList itemList = (ItemList) enableShelf.items[cnt2];
				if (itemList == Tutorial_BuyAccessoryShop.TARGET_ITEM)
				{
					height = cnt;
					break;
				}

			}
			if(height != -1)
				break;
		}

		if (height == -1)
			return;

		// Builds every mannequin in the found row, because each one's slot depends on the row's
		// item count. m_BodyShelfs already holds this row index because body shelves are generated
		// earlier in StartOpen.
		AccessoryBodyShelfModel enableShelfItem = enableShelfItems[height];
		for (int cnt3 = 0; cnt3 < enableShelfItem.items.Count; ++cnt3)
		{
			ItemList itemList = (ItemList) enableShelfItem.items[cnt3];
			StartCoroutine(_GenerateBodyMannequinSingle(enableShelfItem, itemList, height, cnt3));
		}

	}

	/// <summary>
	/// Same load-and-build flow as the head coroutine, using the body dictionary and prefix,
	/// followed by a tutorial auto-scroll step.
	/// </summary>
	private IEnumerator _GenerateBodyMannequinSingle(AccessoryBodyShelfModel enableShelf, ItemList itemList, int height, int weight)
	{
		ResourceRequest request = EL_Singleton<AccessoryManager>.GetInstance().GetWearAccessoryInfo(itemList);
		while (request.isDone == false)
		{
			yield return null;
		}

		WearAccessoryInfo accessoryInfo = request.asset as WearAccessoryInfo;

		if (m_BodyMannequins.ContainsKey(accessoryInfo.name))
		{
			AccessoryMannequin mannequin = m_BodyMannequins[accessoryInfo.name];
			SetWearMannequinPrice(accessoryInfo.name, mannequin);
			mannequin.NormalCharacterAccessoryManager.Reset();
		}
		else
		{
			AccessoryMannequin mannequin = Instantiate(m_Prefabs.AccessoryMannequin);
			Transform mannequinTrans = mannequin.transform;
			mannequinTrans.name = BODY_NAME_TOP + accessoryInfo.name;
			mannequinTrans.parent = m_BodyShelfs[height].transform;
			mannequinTrans.localScale = Vector3.one;
			mannequinTrans.localPosition = GetDisplayPosition(weight, enableShelf.items.Count);
			mannequin.NormalCharacterButton.gameObject.name = mannequinTrans.name;

			// アクセサリの装着情報をマネキンに反映.
			accessoryInfo.AccessoryList.ForEach((Accessory accessory) => {
				mannequin.NormalCharacterAccessoryManager.SetAccessory(accessory, false);
				mannequin.SyncAccessoryAnime();
			});

			//! 初期位置.
			mannequin.NormalCharacter.SetLeft();
			//! タップ時にコールバックが来るようにする.
			mannequin.NormalCharacterButton.CallBackClass = gameObject;
			//! この大きさを見て、ボタンが拡縮してくるのを考慮する.
			mannequin.NormalCharacterButton.SetDefaultScale(new Vector3(100.0f, 100.0f, 1.0f));

			mannequin.NormalCharacterAnimeManager.SyncAccessoryAnime();

			SetWearMannequinPrice(accessoryInfo.name, mannequin);			//! 値段を設定.
			SetWearMannequinSpecialPose(accessoryInfo, mannequin);			//! 服装に対応したポーズを設定.

			//! 生成したマネキンを記録.
			m_BodyMannequins.Add(accessoryInfo.name, mannequin);
			mannequin.NormalCharacterAccessoryManager.Reset();
		}
		// Waits one frame after creating the mannequin before the tutorial step.
		yield return null;

		// チュートリアル掴み取りが終わっていないなら, キャラクターを生成.
		if (itemList == Tutorial_BuyAccessoryShop.TARGET_ITEM &&TutorialController.IsTutorialEnd("BuyAccessoryShop") == false && Tutorial_BuyAccessoryShop.m_IsAutoScrollRequest == true)
		{
			// Auto-scroll starts only once the panel has reached the opened state.
			while (GetState() != PanelState.OPENED)
			{
				yield return null;
			}
			
			// The lookup uses the enum's string form, so the mannequin is found only when the
			// asset name equals that string.
			AccessoryMannequin targetItem = m_BodyMannequins[Tutorial_BuyAccessoryShop.TARGET_ITEM.ToString()];
			StartAutoScroll(targetItem.transform.position, 0f, () => {
			});
		}
	}

	/// <summary>
	/// Same filtering as for head shelves: sale enabled, and buyable or owned when non-buyable.
	/// Empty shelves are dropped.
	/// </summary>
	private List<AccessoryBodyShelfModel> GetEnableBodyShelfItems(List<AccessoryBodyShelfModel> baseSpace)
	{
		List<AccessoryBodyShelfModel> enableShelf = new List<AccessoryBodyShelfModel>();
		foreach (AccessoryBodyShelfModel shelf in baseSpace)
		{
			AccessoryBodyShelfModel shelfModel = new AccessoryBodyShelfModel();
			shelfModel.items = new List<int>();

			foreach (int itemId in shelf.items)
			{
				ItemList itemList = (ItemList) itemId;
				if (EL_Singleton<AccessoryManager>.GetInstance().IsSalesEnable(itemList))
				{
					ItemListParam.InnerClass itemParam = GameController.GetItemParam(itemList);
					if (itemParam != null)
					{
						if (itemParam.ShopType == ShopType.ACCESSORIES_BUYABLE)
						{
							shelfModel.items.Add(itemId);
						}
						else if (itemParam.ShopType == ShopType.ACCESSORIES_NONBUYABLE)
						{
							if (0 < PlayerController.GetItemCount(itemList))
							{
								shelfModel.items.Add(itemId);
							}
						}
					}
				}
			}

			if (0 < shelfModel.items.Count)
			{
				enableShelf.Add(shelfModel);
			}
		}

		return enableShelf;
	}

	protected void OnTapHeadPartMannequin(string wearName)
	{
		// Looks up the tapped name in the head table and does nothing if that lookup gives null.
		if (EL_Singleton<AccessoryManager>.GetInstance().Head[wearName] != null)
		{
			OnTapMannequin((WearAccessoryInfo) EL_Singleton<AccessoryManager>.GetInstance().Head[wearName].asset);
		}
	}

	protected void OnTapFacePartMannequin(string wearName)
	{
		// Face mannequins are looked up in the eye table first, then in the mouth table. A name in
		// neither table is ignored.
		if (EL_Singleton<AccessoryManager>.GetInstance().Eye[wearName] != null)
		{
			OnTapMannequin((WearAccessoryInfo) EL_Singleton<AccessoryManager>.GetInstance().Eye[wearName].asset);
		}
		else if (EL_Singleton<AccessoryManager>.GetInstance().Mouth[wearName] != null)
		{
			OnTapMannequin((WearAccessoryInfo) EL_Singleton<AccessoryManager>.GetInstance().Mouth[wearName].asset);
		}
	}

	protected void OnTapBodyPartMannequin(string wearName)
	{
		// Upper-body entries take precedence over lower-body entries for the same name.
		if (EL_Singleton<AccessoryManager>.GetInstance().BodyUp[wearName] != null)
		{
			OnTapMannequin((WearAccessoryInfo) EL_Singleton<AccessoryManager>.GetInstance().BodyUp[wearName].asset);
		}
		else if (EL_Singleton<AccessoryManager>.GetInstance().BodyDown[wearName] != null)
		{
			OnTapMannequin((WearAccessoryInfo) EL_Singleton<AccessoryManager>.GetInstance().BodyDown[wearName].asset);
		}
	}

	/// <summary>
	/// A single tap may remove an item that is already worn (toggle off).
	/// </summary>
	protected void OnTapMannequin(WearAccessoryInfo wearInfo)
	{
		List<WearAccessoryInfo> wearInfos = new List<WearAccessoryInfo>();
		wearInfos.Add(wearInfo);

		StartCoroutine(_OnTapMannequin(wearInfos, true));
	}

	/// <summary>
	/// The paired form never removes an item: re-applying an already worn item keeps it on.
	/// </summary>
	protected void OnTapMannequin(WearAccessoryInfo headInfo, WearAccessoryInfo bodyInfo)
	{
		List<WearAccessoryInfo> wearInfos = new List<WearAccessoryInfo>();
		wearInfos.Add(headInfo);
		wearInfos.Add(bodyInfo);

		StartCoroutine(_OnTapMannequin(wearInfos));
	}

	/// <summary>
	/// Phase one updates m_CachedWearingWear right away. Phase two plays the effects, waits 0.25 s,
	/// then changes the preview cat's gear to match. For example, with hat A worn, tapping hat B
	/// removes A and adds B to the cache, and after the delay A's gear is unset and B's is set.
	/// Tapping A again in single mode removes A only.
	/// </summary>
	private IEnumerator _OnTapMannequin(List<WearAccessoryInfo> wearInfos, bool isEnableSameUnset = false)
	{
		List<ChangeWearInfos> changeWearInfos = new List<ChangeWearInfos>();
		// 引数の種類分のループ.
		for (int cntType = 0; cntType < wearInfos.Count; cntType++)
		{
			// 交換情報を初期化.
			changeWearInfos.Add(new ChangeWearInfos());

			// 装着済みかどうか.
			changeWearInfos[cntType].isSame = (m_CachedWearingWear.ContainsKey(wearInfos[cntType].name)) ? true : false;
			// 置き換えられるものたち.
			changeWearInfos[cntType].sameWearInfos = GetSamePart(wearInfos[cntType]);

			// 装着済みだったらはずす.
			if (changeWearInfos[cntType].isSame == true && isEnableSameUnset == true)
			{
				m_CachedWearingWear.Remove(wearInfos[cntType].name);
			}
			else
			{
				// 変更する前の情報を消す.
				foreach (WearAccessoryInfo sameWearInfo in changeWearInfos[cntType].sameWearInfos)
				{
					m_CachedWearingWear.Remove(sameWearInfo.name);
				}

				// 新規装備情報をキャッシュしておく.
				m_CachedWearingWear.Add(wearInfos[cntType].name, wearInfos[cntType]);
			}
		}

		SmokeParticleUI();

		// Stops a running fitting room animation so it restarts from the beginning on rapid taps.
		if (m_FittingRoomAnime.IsPlaying("FittingRoom"))
		{
			m_FittingRoomAnime.Stop();
		}

		m_FittingRoomAnime.Play("FittingRoom");

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Screenshot);

		// The gear is swapped only after this delay, between the smoke effect and the star effect.
		yield return new WaitForSeconds(0.25f);
		
		PrintLogCached();
		
		ColorfulStarParticleUI();
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart);

		// 各種アクセサリを差し替え.
		for (int cntType = 0; cntType < wearInfos.Count; cntType++)
		{
			// Uses the decisions recorded in phase one. The cache is not checked again.
			if (changeWearInfos[cntType].isSame == true && isEnableSameUnset == true)
			{
				// ネコを更新.
				wearInfos[cntType].AccessoryList.ForEach((Accessory gear) => {
					m_UICharacterAccessory.UnsetAccessory(gear.name);
				});
			}
			else
			{
				// 変更する前のものを外す.
				foreach (WearAccessoryInfo w in changeWearInfos[cntType].sameWearInfos)
				{
					w.AccessoryList.ForEach((Accessory gear) => {
						m_UICharacterAccessory.UnsetAccessory(gear.name);
					});
				}

				// 新規装備情報を装着する.
				wearInfos[cntType].AccessoryList.ForEach((Accessory gear) => {
					m_UICharacterAccessory.SetAccessory(gear.name, false);
					// Asks the preview cat's accessory manager to load after each gear is set.
					m_UICharacterAccessory.ReqLoad();
				});
			}
		}

		// アニメーションをネコに反映.
		m_UICharacterAnime.SyncAccessoryAnime();

		// 未所持のもの一覧.
		List<WearAccessoryInfo> buyTargets = GetNotHavingWearAccessoryInfo(m_CachedWearingWear.Values.ToList<WearAccessoryInfo>());

		// ボタンを「購入する」か「変身する」にする.
		UpdateBuyButton(buyTargets);

		for (int i = 0; i < wearInfos.Count; ++i)
		{
			// Every tapped item is reported to the tutorial, whether it was put on or taken off.
			Tutorial_BuyAccessoryShop.OnTapAccessoryMannequin(wearInfos[i]);
		}

		yield return null;
	}

	protected void UpdateBuyButton(List<WearAccessoryInfo> buyTargets)
	{
		// The button reads as a change action when everything tried on is already owned, and as a
		// buy action otherwise.
		if (buyTargets.Count == 0)
		{
			m_OKButtonText.SetTextByKeyString("WEAR_UI_CHANGE");
		}
		else
		{
			m_OKButtonText.SetTextByKeyString("SHOP_BUY");
		}
	}

	/// <summary>
	/// Keeps the targets whose item count is above zero. GetNotHavingWearAccessoryInfo returns the
	/// targets whose count is exactly zero.
	/// </summary>
	protected List<WearAccessoryInfo> GetHavingWearAccessoryInfo(List<WearAccessoryInfo> targets)
	{
		List<WearAccessoryInfo> havingItems = new List<WearAccessoryInfo>();
		foreach (WearAccessoryInfo info in targets)
		{
			if (0 < PlayerController.GetItemCount(info.ToItemList()))
			{
				havingItems.Add(info);
			}
		}

		return havingItems;
	}

	protected List<WearAccessoryInfo> GetNotHavingWearAccessoryInfo(List<WearAccessoryInfo> targets)
	{
		List<WearAccessoryInfo> unHavingItems = new List<WearAccessoryInfo>();
		foreach (WearAccessoryInfo info in targets)
		{
			if (PlayerController.GetItemCount(info.ToItemList()) == 0)
			{
				unHavingItems.Add(info);
			}
		}

		return unHavingItems;
	}

	/// <summary>
	/// Returns the cached items that share any head, eye, mouth, upper-body or lower-body category
	/// with wearInfo. A cached item that matches several of the categories wearInfo covers is added
	/// once for each of them.
	/// </summary>
	protected List<WearAccessoryInfo> GetSamePart(WearAccessoryInfo wearInfo)
	{
		List<WearAccessoryInfo> wearIds = new List<WearAccessoryInfo>();

		if (AccessoryPartUtil.IsHeadContain(wearInfo.Part))
		{
			foreach (WearAccessoryInfo info in m_CachedWearingWear.Values)
			{
				if (AccessoryPartUtil.IsHeadContain(info.Part))
				{
					wearIds.Add(info);
				}
			}
		}

		if (AccessoryPartUtil.IsEyeContain(wearInfo.Part))
		{
			foreach (WearAccessoryInfo info in m_CachedWearingWear.Values)
			{
				if (AccessoryPartUtil.IsEyeContain(info.Part))
				{
					wearIds.Add(info);
				}
			}
		}

		if (AccessoryPartUtil.IsMouthContain(wearInfo.Part))
		{
			foreach (WearAccessoryInfo info in m_CachedWearingWear.Values)
			{
				if (AccessoryPartUtil.IsMouthContain(info.Part))
				{
					wearIds.Add(info);
				}
			}
		}

		if (AccessoryPartUtil.IsBodyUpContain(wearInfo.Part))
		{
			foreach (WearAccessoryInfo info in m_CachedWearingWear.Values)
			{
				if (AccessoryPartUtil.IsBodyUpContain(info.Part))
				{
					wearIds.Add(info);
				}
			}
		}

		if (AccessoryPartUtil.IsBodyDownContain(wearInfo.Part))
		{
			foreach (WearAccessoryInfo info in m_CachedWearingWear.Values)
			{
				if (AccessoryPartUtil.IsBodyDownContain(info.Part))
				{
					wearIds.Add(info);
				}
			}
		}

		return wearIds;
	}

	protected void SetAccessoryToGameCharacter(List<WearAccessoryInfo> accessories)
	{
		// Replaces the game character's whole outfit: all accessories are cleared, then each
		// info's list is set with the flag true.
		m_GameCharacterAccessory.UnSetAccessoryAll();

		foreach (WearAccessoryInfo accessoryInfo in accessories)
		{
			m_GameCharacterAccessory.SetAccessories(accessoryInfo.AccessoryList, true);
		}
	}

	protected void SetAccessoryFromGameCharacter()
	{
		// Mirrors the game character's current accessories onto the preview cat, then requests a
		// load.
		m_UICharacterAccessory.UnSetAccessoryAll();
		m_UICharacterAccessory.SetAccessories(m_GameCharacterAccessory.GetAccessoryList(), false);
		m_UICharacterAccessory.ReqLoad();
	}

	/// <summary>
	/// Adds gear by name without clearing existing accessories. A null info does nothing.
	/// </summary>
	protected void SetAccessoryToGameCharacter(WearAccessoryInfo list)
	{
		if (list == null)
		{
			return;
		}

		foreach (string info in AccessoryUtil.ToGearNames(list))
		{
			m_GameCharacterAccessory.SetAccessory(info, true);
		}
	}



	protected void SetWearMannequinSpecialPose(WearAccessoryInfo wearAccessoryInfo, AccessoryMannequin mannequin)
	{
		// A special pose is enabled only when the accessory defines a motion other than None. The
		// two-info overload enables it when either one does.
		if (wearAccessoryInfo.SpecialMotion == CharaAnime.None)
		{
			return;
		}

		mannequin.EnableSpecialPose();
	}

	protected void SetWearMannequinSpecialPose(WearAccessoryInfo headInfo, WearAccessoryInfo bodyInfo, AccessoryMannequin mannequin)
	{
		if (headInfo.SpecialMotion == CharaAnime.None && bodyInfo.SpecialMotion == CharaAnime.None)
		{
			return;
		}

		mannequin.EnableSpecialPose();
	}

	/// <summary>
	/// Chooses a slot from the layout for the row size. With maxCount 6 the remainder is 2: items 0
	/// to 3 use the 4-wide row, item 4 gets (-120, 0, -1) and item 5 gets (120, 0, -1). With
	/// nowCount in [0, maxCount), the second return is reached only when the remainder is non-zero.
	/// </summary>
	protected Vector3 GetDisplayPosition(int nowCount, int maxCount)
	{
		int shotItemCount = maxCount % MAX_NUMBER_OF_COLUMN;
		if (nowCount < maxCount - shotItemCount)
		{
			// 最下段でないなら.
			return DISPLAY_POSITIONS[MAX_NUMBER_OF_COLUMN - 1, nowCount % MAX_NUMBER_OF_COLUMN];
		}

		// 最下段だったら.
		return DISPLAY_POSITIONS[(maxCount % MAX_NUMBER_OF_COLUMN) - 1, nowCount % MAX_NUMBER_OF_COLUMN];
	}

	/// <summary>
	/// Ceiling division of the combined list size by the column count: 9 items gives 2 full lines
	/// plus 1 partial line, so 3. No items gives 0.
	/// </summary>
	protected int CalculateLineCount(params List<WearAccessoryInfo>[] items)
	{
		List<WearAccessoryInfo> totalList = new List<WearAccessoryInfo>();
		for (int cnt = 0; cnt < items.Length; cnt++)
		{
			totalList.AddRange(items[cnt]);
		}

		int line = totalList.Count / MAX_NUMBER_OF_COLUMN;
		if (totalList.Count % MAX_NUMBER_OF_COLUMN != 0)
		{
			line++;
		}

		return line;
	}

	/// <summary>
	/// Returns null until the target's body mannequin has been created. The arrow methods below use
	/// the result directly, so they must run only after that.
	/// </summary>
	public GameObject GetMannequinForTutorial(ItemList targetItem)
	{
		if(m_BodyMannequins.ContainsKey(targetItem.ToString())){
			return m_BodyMannequins[targetItem.ToString()].gameObject;
		}
		return null;
	}

	/// <summary>
	/// Clamps the arrow to a vertical band around the camera. With orthographicSize 640 the band
	/// runs from -740 to 420. A mannequin below the band pins the arrow at -740 + 150, and one
	/// above pins it at 420 + 160, each shifted into scroll-object space. Otherwise the arrow sits
	/// 225 above the mannequin, in scroll-object space.
	/// </summary>
	public Vector3 GetTutorialArrowOffset(ItemList _target)
	{
		Transform targetTransform = GetMannequinForTutorial(_target).transform;
		Camera _camera = UICamera.Get();
		float cameraSizeHeight = (_camera.orthographicSize - 220);
		float cameraSizeLow = (-100 - _camera.orthographicSize);
		Vector3 relativeMannequinPosition = targetTransform.position - _camera.transform.position;
		Vector3 transitionMannequinPosition = targetTransform.position - m_ScrollObj.transform.position;

		if (relativeMannequinPosition.y +TUTORIAL_ARROW_HEIGHT < cameraSizeLow ) {
			return new Vector3( transitionMannequinPosition.x, cameraSizeLow + 150 + (_camera.transform.position - m_ScrollObj.transform.position).y, -5);
		} else if (relativeMannequinPosition.y + TUTORIAL_ARROW_HEIGHT > cameraSizeHeight)
        {
            return new Vector3(transitionMannequinPosition.x, cameraSizeHeight + 160 + (_camera.transform.position - m_ScrollObj.transform.position).y, -5);
        }
		return transitionMannequinPosition + new Vector3(0, 225, -0.5f);
	}

	/// <summary>
	/// Uses the same thresholds as GetTutorialArrowOffset. Only the above-band case gives a 180°
	/// turn about z, so both methods must change together.
	/// </summary>
	public Quaternion GetTutorialArrowQuaternion(ItemList _target)
	{
		Transform targetTransform = GetMannequinForTutorial(_target).transform;
		Camera _camera = UICamera.Get();
		float cameraSizeHeight = (_camera.orthographicSize - 220);
		float cameraSizeLow = (-100 - _camera.orthographicSize);
		Vector3 relativeMannequinPosition = targetTransform.position - _camera.transform.position;

		if (relativeMannequinPosition.y + TUTORIAL_ARROW_HEIGHT < cameraSizeLow ) {
			return Quaternion.identity;
		} else if (relativeMannequinPosition.y + TUTORIAL_ARROW_HEIGHT > cameraSizeHeight) {
			return Quaternion.Euler(0, 0, 180);
		}
		return Quaternion.identity;
	}

	// カイゼでプレイヤーの体に表示するパーティクル.
	private void SmokeParticleUI()
	{
		// Each call adds a new instance under m_ParticleTarget. Instances stay until the clean-up
		// in StartOpen or StartClose.
		GameObject smokeObj = Instantiate(m_SmokeParticleUIPrefab);
		Transform smokeParticleTrans = smokeObj.transform;
		smokeParticleTrans.parent = m_ParticleTarget;
		smokeParticleTrans.localScale = Vector3.one;
		smokeParticleTrans.localPosition = m_SmokeParticleUIPos;
	}

	// カイゼでプレイヤーの体に表示するパーティクル.
	private void ColorfulStarParticleUI()
	{
		GameObject smokeObj = Instantiate(m_ColorfulStarParticleUIPrefab);
		Transform smokeParticleTrans = smokeObj.transform;
		smokeParticleTrans.parent = m_ParticleTarget;
		smokeParticleTrans.localScale = Vector3.one;
		smokeParticleTrans.localPosition = m_ColorfulStarParticleUIPos;
	}

	/// <summary>
	/// Searches the recommend, coordinate, head and body dictionaries in that order, and the first
	/// one holding the name decides the result. Returns true only when IsLoadComplete reports true
	/// with its out flag false. An empty name, an unknown name or a null accessory manager gives
	/// false.
	/// </summary>
	public bool CheckLoadComplete(string wearName)
	{
		bool isSaveAccessoryOnMemory = false;
		
		if (String.IsNullOrEmpty(wearName))
		{
			return false;
		}

		if (m_RecommendMannequins.ContainsKey(wearName))
		{
			if (m_RecommendMannequins[wearName].NormalCharacterAccessoryManager != null)
			{
				if ((m_RecommendMannequins[wearName].NormalCharacterAccessoryManager.IsLoadComplete(out isSaveAccessoryOnMemory) == true) && (isSaveAccessoryOnMemory != true))
				{
					return true;
				}
				return false;
			}
		}
		else if (m_CoordinateMannequins.ContainsKey(wearName))
		{
			if (m_CoordinateMannequins[wearName].NormalCharacterAccessoryManager != null)
			{
				if (m_CoordinateMannequins[wearName].NormalCharacterAccessoryManager.IsLoadComplete(out isSaveAccessoryOnMemory)  && (isSaveAccessoryOnMemory != true))
				{
					return true;
				}
				return false;
			}
		}
		else if (m_HeadMannequins.ContainsKey(wearName))
		{
			if (m_HeadMannequins[wearName].NormalCharacterAccessoryManager != null)
			{
				if (m_HeadMannequins[wearName].NormalCharacterAccessoryManager.IsLoadComplete(out isSaveAccessoryOnMemory) && (isSaveAccessoryOnMemory != true))
				{
					return true;
				}
				return false;
			}
		}
		else if (m_BodyMannequins.ContainsKey(wearName))
		{
			if (m_BodyMannequins[wearName].NormalCharacterAccessoryManager != null)
			{
				if (m_BodyMannequins[wearName].NormalCharacterAccessoryManager.IsLoadComplete(out isSaveAccessoryOnMemory) && (isSaveAccessoryOnMemory != true))
				{
					return true;
				}
				return false;
			}
		}

		return false;
	}

	public GameObject GetOKButton()
	{
		return m_OKButton;
	}
}
