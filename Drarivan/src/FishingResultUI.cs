/*
 * Shows the catch-result dialog for a landed fish. It is built lazily from a prefab as one shared
 * instance. SetUp fills in the fish sprite, name, tips text, caught length, rarity stars and
 * achievement icons, and saves the updated catch records. It then starts coroutines that shake the
 * dialog, fly fish icons toward the experience gauge and signboard, and play a sound once the
 * opening animation ends. CloseUI hides the dialog, releases the materials retained in SetUp,
 * spawns a get-item icon and runs the callback handed to SetUp.
 */
using UnityEngine;
using System.Collections;

public class FishingResultUI : MonoBehaviour 
{
    /// <summary>
    /// Backing field for sInstance; it stays null until a prefab load succeeds.
    /// </summary>
    public static FishingResultUI _sInstance;

    public exAtlas m_FishAtlas;
	public Material[] m_usedMaterial;//使うマテリアルをセット
    public TextMeshHelper m_AccountText;

    //UIに映るお魚情報
    private Fish m_targetFish;

	//physi用の魚のプレハブ
    [SerializeField]
	public GameObject m_UIFishPrefab;

	//physiオブジェのプレハブ
	[SerializeField]
	public GameObject m_GameFishPrefab;

	//イベントポイントのphysiオブジェプレハブ
	[SerializeField]
	public GameObject m_GameEventFishPrefab;
	
	/// <summary>
	/// Builds the dialog on first access. Returns null if the "UI" root, the prefab or the
	/// instantiated GameObject is missing; nothing is cached then, so the next access tries again.
	/// </summary>
	public static FishingResultUI sInstance
	{
		get{
			if(_sInstance == null)
			{
				//UI取得
				GameObject ui = GameObject.Find("UI");
				if(ui == null)
					return null;

				//Prefab
				Object prefab = ResUtils.LoadResource("Dialog/UIFishingResult");
				if(prefab == null)
					return null;

				GameObject gm = Object.Instantiate(prefab) as GameObject;
				if(gm == null)
					return null;

				//親から
				Vector3 originalLocalPosition = gm.transform.localPosition;
				gm.transform.parent = ui.transform;
				gm.transform.localPosition = originalLocalPosition;
				gm.name = "UIFishingResult";

				//コンポーネント取得
				_sInstance = gm.GetComponent<FishingResultUI>();
			}

			return _sInstance;
		}
	}
	
	exSprite m_AchieveIcon_1;
	exSprite m_AchieveIcon_2;
	exSprite m_AchieveIcon_3;
	
	Transform m_AchieveDetail_1;
	Transform m_AchieveDetail_2;
	Transform m_AchieveDetail_3;
    [SerializeField]
	GameObject m_AcheivementDialog;
	//エフェクト格納用
	[SerializeField]
	GameObject m_EventParticle;

	private System.Action onFinishClose;

	/// <summary>
	/// Caches the three achievement icons and detail panels by child name; a missing child makes
	/// GetComponent throw here.
	/// </summary>
	void Awake()
	{
		
		m_AchieveIcon_1 = transform.FindChild("Achieve_1").GetComponent<exSprite>();
		m_AchieveIcon_2 = transform.FindChild("Achieve_2").GetComponent<exSprite>();
		m_AchieveIcon_3 = transform.FindChild("Achieve_3").GetComponent<exSprite>();
		
		m_AchieveDetail_1 = transform.FindChild("AchieveDetail_1");
		m_AchieveDetail_2 = transform.FindChild("AchieveDetail_2");
		m_AchieveDetail_3 = transform.FindChild("AchieveDetail_3");
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// 解放時に押されたボタン
	public void ButtonReleased( ButtonManager iButton )
	{
		switch( iButton.name )
		{
		 // 閉じる
			case "CloseButton":
				CloseUI();
				break;
		}
	}
	
	/// <summary>
	/// The size argument is not read; the displayed length comes from m_targetFish.m_Size.
	/// </summary>
	public void SetUp(Fish targetFish, float size, System.Action onFinishClose)
	{
		m_targetFish = targetFish;

		FishListParam.InnerClass param = m_targetFish.m_FishInfo;

		// A callback still pending from an earlier showing that was never closed is run before
		// being replaced, so it is not lost.
		if(this.onFinishClose != null)
		{
			this.onFinishClose();
		}
		this.onFinishClose = onFinishClose;	
		
		// texture 取得
		_LoadTexture();
		
		//魚名のスプライト変更
		Transform Photo = transform.Find("PhotoContents/Photo/Fish");
		Transform Name = transform.Find("DetailContents/FishName");

		exSprite fishSprite = Photo.GetComponent<exSprite>();
        //精度向上のための特別処理
        if (targetFish.GetItemList() == ItemList.FISHFISHCLAM)
        {
            fishSprite.scale = new Vector2(0.8f, 0.8f);
        }
        else
        {
            fishSprite.scale = new Vector2(1.8f, 1.8f);
        }
        // Cancels any load still pending from an earlier fish before the sprite is swapped and
        // reloaded at high priority.
        fishSprite.CancelLoad();
		SpriteUtility.SetItemSprite3(fishSprite, m_targetFish.m_FishInfo.Name, ItemMaterialType.Default);
		fishSprite.LoadDynamicSprite (DynamicAtlas.ResourceLoader.PRIORITY.HIGH);

        //魚名
		string displayFishName = GameString.GetString(param.Name.ToString());
		// Names of up to 8 characters use size 10; a 9-character name drops to 8 so it fits.
		Name.GetComponent<TextMesh>().characterSize = ((displayFishName).Length <= 8) ? 10 : 8;
        Name.GetComponent<TextMeshHelper>().SetText(displayFishName);
		
		//レア星スプライト変更
		SetRareStarStyle(targetFish);
		
		//詳細
		string displayFishDetail = GameString.GetString(param.Name.ToString() + "_TIPS");
        m_AccountText.SetText(displayFishDetail);
        // The tips text stays hidden until ShakeDialog shows it one second later.
        m_AccountText.gameObject.SetActive(false);
		
		//記録の長さ
        Transform displayFishSizeText = transform.FindChild("RecordSizeBaseText/RecordSizeText");
        displayFishSizeText.GetComponent<TextMeshHelper>().SetText(string.Format(GameString.GetString("Centimeter"), m_targetFish.m_Size));

		//エフェクトオフ
		m_EventParticle.SetActive(false);
		//イベント中限定太文字
		if(EventController.IS_FISHING_CAMPAIGN)
        {
			displayFishSizeText.GetComponent<TextMeshHelper>().SetColor(new Color(1.0f, 0.3f, 0.3f, 1));
			displayFishSizeText.GetComponent<Animation>().Play("FishingEventUIAnimation");

			//エフェクトオン
			m_EventParticle.SetActive(true);
        }
		else
        {
			displayFishSizeText.GetComponent<TextMeshHelper>().SetColor(new Color(0.56f, 0.25f, 0.0f, 1));
        }

		//達成内容
		FishingModel.FishRecord Record = FishingController.GetFishRecord(param.Name);

		//デフォルト設定
		m_AchieveDetail_1.localEulerAngles = new Vector3(0,90,0);
		m_AchieveDetail_1.FindChild("Light").gameObject.SetActive(false);
		m_AchieveDetail_2.localEulerAngles = new Vector3(0,90,0);
		m_AchieveDetail_2.FindChild("Light").gameObject.SetActive(false);
		m_AchieveDetail_3.localEulerAngles = new Vector3(0,90,0);
		m_AchieveDetail_3.FindChild("Light").gameObject.SetActive(false);

		//「クリア」のロック
		m_AchieveDetail_1.FindChild("ClearText_us").gameObject.SetActive(false);
		m_AchieveDetail_2.FindChild("ClearText_us").gameObject.SetActive(false);
		m_AchieveDetail_3.FindChild("ClearText_us").gameObject.SetActive(false);
		
		m_AchieveIcon_1.transform.FindChild("AnimIcon").gameObject.SetActive(false);
		m_AchieveIcon_2.transform.FindChild("AnimIcon").gameObject.SetActive(false);
		m_AchieveIcon_3.transform.FindChild("AnimIcon").gameObject.SetActive(false);
		
		//残ったエフェクトは削除しておく
		DestroyCloneParticle(m_AchieveIcon_1.transform);
		DestroyCloneParticle(m_AchieveIcon_2.transform);
		DestroyCloneParticle(m_AchieveIcon_3.transform);
		
		//アチーブできている場合は、新規にドットつける
		if(Record != null)
		{
			// Detail panels are filled in order of newly reached achievements, not by achievement
			// number. If 2 and 3 are new and 1 was already shown, achievement 2 uses
			// AchieveDetail_1 and achievement 3 uses AchieveDetail_2.
			int achieveNum = 1;

			//Achieve別
			if(Record.achieve1_state > 0)
			{
				//始めてならアニメーション
				if(Record.achieve1_state == 1)
				{
					//今の達成先
					Transform achieveTr = transform.FindChild("AchieveDetail_" + achieveNum.ToString());
					TextMeshHelper achieveTMHelperText = achieveTr.FindChild("AchieveText").GetComponent<TextMeshHelper>();
					achieveTMHelperText.SetText(FishingAchievement.GetAchievementText(param.Name, 1));
					
					//アニメーション開始
					achieveTr.GetComponent<Animation>().Play(achieveTr.name);
					
					//アイコン
					SetAchieveView(m_AchieveIcon_1, false);
					// The icon stays in its off sprite until the detail animation ends;
					// SetAchieveIcon then plays the get animation.
					StartCoroutine(SetAchieveIcon(achieveTr.GetComponent<Animation>(), m_AchieveIcon_1.transform));
					
					++achieveNum;

					//穴埋め
					Record.achieve1_state = 2;
				}
				//2回目以降はそのままアイコン変更
				else
				{
					SetAchieveView(m_AchieveIcon_1, true);
				}
			}
			//未達成
			else
			{
				SetAchieveView(m_AchieveIcon_1, false);
			}
			
			//Achieve別
			if(Record.achieve2_state > 0)
			{
				//始めてならアニメーション
				if(Record.achieve2_state == 1)
				{
					//今の達成先
					Transform achieveTr = transform.FindChild("AchieveDetail_" + achieveNum.ToString());
					TextMeshHelper achieveTMHelperText = achieveTr.FindChild("AchieveText").GetComponent<TextMeshHelper>();
					achieveTMHelperText.SetText(FishingAchievement.GetAchievementText(param.Name, 2));
					
					//アニメーション開始
					achieveTr.GetComponent<Animation>().Play(achieveTr.name);
					
					//アイコン
					SetAchieveView(m_AchieveIcon_2, false);
					StartCoroutine(SetAchieveIcon(achieveTr.GetComponent<Animation>(), m_AchieveIcon_2.transform));
					
					++achieveNum;

					//穴埋め
					Record.achieve2_state = 2;
				}
				//2回目以降はそのままアイコン変更
				else
				{
					SetAchieveView(m_AchieveIcon_2, true);
				}
			}
			//未達成
			else
			{
				SetAchieveView(m_AchieveIcon_2, false);
			}
			
			//Achieve別
			if(Record.achieve3_state > 0)
			{
				//始めてならアニメーション
				if(Record.achieve3_state == 1)
				{
					//今の達成先
					Transform achieveTr = transform.FindChild("AchieveDetail_" + achieveNum.ToString());
					TextMeshHelper achieveTMHelperText = achieveTr.FindChild("AchieveText").GetComponent<TextMeshHelper>();
					achieveTMHelperText.SetText(FishingAchievement.GetAchievementText(param.Name, 3));
					
					//アニメーション開始
					achieveTr.GetComponent<Animation>().Play(achieveTr.name);
					
					//アイコン
					SetAchieveView(m_AchieveIcon_3, false);
					// No increment follows, because no later achievement needs a panel.
					StartCoroutine(SetAchieveIcon(achieveTr.GetComponent<Animation>(), m_AchieveIcon_3.transform));

					//穴埋め
					Record.achieve3_state = 2;
				}
				//2回目以降はそのままアイコン変更
				else
				{
					SetAchieveView(m_AchieveIcon_3, true);
				}
			}
			//未達成
			else
			{
				SetAchieveView(m_AchieveIcon_3, false);
			}
			
			//記録変更
			FishDictionaryObject.Check();
			FishingController.SetFishRecord(Record, param.Name);

			//Newマークか、捕獲を表示
			transform.FindChild("PhotoContents/New").gameObject.SetActive(Record.count == 1 ? true : false);
			transform.FindChild("PhotoContents/Get").gameObject.SetActive(Record.count == 1 ? false : true);
		}
		
		// イベントポイントの行動
		FishingModel.FishRecord EventRecord = EventFishDictionaryController.I.GetFishRecord(param.Name);
		if(EventRecord != null)
		{			
			if(EventRecord.achieve1_state > 0)
			{
				if(EventRecord.achieve1_state == 1)
				{
					EventRecord.achieve1_state = 2;
				}
			}
			if(EventRecord.achieve2_state > 0)
			{
				if(EventRecord.achieve2_state == 1)
				{
					EventRecord.achieve2_state = 2;
				}
			}
			if(EventRecord.achieve3_state > 0)
			{
				if(EventRecord.achieve3_state == 1)
				{
					EventRecord.achieve3_state = 2;
				}
			}
			
			EventFishDictionaryController.I.SetFishRecord(EventRecord, param.Name, true);
		}
		
		StartCoroutine(ShakeDialog());
		StartCoroutine(PlaySound(GetComponent<Animation>()));
	}

    /// <summary>
    /// レア度ごとのスタイル
    /// </summary>
    private void SetRareStarStyle(Fish targetFish)
    {
        Transform rareStarRoot = transform.Find("DetailContents/Stars"); 
		Transform detailContents = transform.Find("DetailContents");
		Transform bgOfPopup = transform.Find("Bg");
		
		Transform rareLight = transform.Find("RareLight");
		
		//レア度
		int rareNum = rareStarRoot.childCount - (int)(targetFish.m_FishInfo.Rare);
		string sRareSpriteName = "rare_star_1";
		float minEmission = 0;
		float maxEmission = 0;
		
		if(rareNum < 3)
		{			
			bgOfPopup.GetComponent<exSpriteBorder>().color = Color.white;
			
			//アニメを変える
			detailContents.GetComponent<Animation>().Play("ResultDetailContents_low");
		}
		else if(rareNum < 5)
		{							
			sRareSpriteName = "rare_star_2";
			bgOfPopup.GetComponent<exSpriteBorder>().color = Color.white;
			minEmission = 20.0f;
			maxEmission = 50.0f;
			
			//アニメを変える
			detailContents.GetComponent<Animation>().Play("ResultDetailContents_mid");
		}
		else
		{									
			sRareSpriteName = "rare_star_3";					
			minEmission = 100.0f;
			maxEmission = 200.0f;
			bgOfPopup.GetComponent<exSpriteBorder>().color = Color.yellow;
			
			//アニメを変える
			detailContents.GetComponent<Animation>().Play("ResultDetailContents_high");
		}
		
		// Star children must be named "star_" plus an integer, or int.Parse throws. Stars numbered
		// below rareNum stay white; the rest are tinted dark brown.
		foreach (Transform child in rareStarRoot)
		{
			int starNo = int.Parse(child.name.Replace("star_", string.Empty));
			exSprite currentSprite = child.GetComponent<exSprite>();
			currentSprite.SetSprite(currentSprite.atlas, currentSprite.atlas.GetIndexByName(sRareSpriteName));
			currentSprite.color = (starNo >= rareNum) ? new Color(0.35f, 0.22f, 0.05f, 1.0f) : Color.white;
		}
		
		//3以上ならエフェクト
		if(rareNum > 2)
		{
			rareLight.GetComponent<ParticleEmitter>().minEmission = minEmission;
			rareLight.GetComponent<ParticleEmitter>().maxEmission = maxEmission;								
			rareLight.gameObject.SetActive(true);
		}
		else
		{
			rareLight.gameObject.SetActive(false);

		}
    }

    /// <summary>
    /// Waits one second, then shows the tips text and spawns a fish icon bound for the experience
    /// gauge. During the fishing campaign it also updates the signboard totals and spawns an event
    /// fish bound for the signboard. It ends by shaking the dialog.
    /// </summary>
    System.Collections.IEnumerator ShakeDialog()
    {
		//1秒待って
		yield return new WaitForSeconds(1.0f);
		m_AccountText.gameObject.SetActive(true);

        //Instantiate
		GameObject UIFish = GameObject.Instantiate(m_UIFishPrefab);
		
		// The caught fish's world position is projected through the main camera to screen space,
		// then back into the UI camera's world, so the icon starts where the fish appears on
		// screen.
		Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(m_targetFish.transform.position);
		UIFish.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0.0f)); ;
		
		//手前に表示させる
		UIFish.transform.localPosition = new Vector3(UIFish.transform.localPosition.x, UIFish.transform.localPosition.y, -6.0f);
		
		//ゲージへの移動用
		Transform parent = GameObject.Find("UI").transform.FindChild("UIFishingFight/FishingExp/FishIcon");
		
		//親にセット
		UIFish.SetParent(parent);
		
		//釣れた魚をセット
		UIFish.GetComponent<UIExpFishingAnimation>().SetFish(m_targetFish);
		
	    //看板にイベントポイント追加
		if(EventController.IS_FISHING_CAMPAIGN)
		{
			//始めての看板釣りだったら
			if(TutorialController.IsTutorialEnd("LetsFishing") 
				&& FishingController.GetFishingEventModel().length == 0f)
			{
				//影の木箱を有効にする
				Transform tra = FishingController.GetSignBoard();
				if(tra != null)
				{
					SignboardController sign = tra.GetComponent<SignboardController>();
					if(sign != null)
					{
						sign.SetEnabledAllChildren(true);
						sign.SetEnabledParticle(false);
					}
					else
					{
						Debug.Log("sign is Null");
					}
				}
				else
				{
					Debug.Log("FishingController.GetSignBoard is Null");
				}
			}
			
			//1. モデルを変更するオブジェクトにお魚の判定(ランダムの先)
			FishingController.AddEventLength(m_targetFish.m_Size);
			
			//2. モデルの更新(看板の)
			FishingController.AddEventCount();

            //実績
            FishingModel.Event eventModel = FishingController.GetFishingEventModel();
            // The catch is passed as the old and new totals, truncated to int. A total of 120.5
            // after a 30 fish gives 90 and 120.
            if (FishingController.isReachToAchievement((int)(eventModel.length - m_targetFish.m_Size), (int)eventModel.length))
            {
                Debug.Log("Open");
                m_AcheivementDialog.SetActive(true);
                SignboardController.sInstance.SetEnableAchievementObject(true);
            }

            //ゲージ側へ移動するphysiオブジェを作る
            GameObject GameEventFish = GameObject.Instantiate(m_GameEventFishPrefab);
			
			//親にセット
			Transform posTransform = transform.FindChild("RecordSizeBaseText/RecordSizeText");
			GameEventFish.SetParent(posTransform);
			GameEventFish.transform.localPosition = new Vector3(0, 0, -1);

			//看板への移動先を設定
			Transform target = GameObject.Find("Game").transform.FindChild("FishingPointLocater/FishingPoint/Signboard");							
			// The signboard's viewport position is mapped from the main camera into the UI
			// camera's world to give the flight target.
			Vector3 tvpos = GameController.sInstance.m_MainCamera.WorldToViewportPoint(target.position);
			Vector3 uiwpos = UIController.sInstance.m_UICamera.ViewportToWorldPoint(tvpos);
			
			GameEventFish.GetComponent<EventExpFishingAnimation>().SetGoalPosition(uiwpos, target);
		}
		
		// 影の木箱を表示させない
		else
		{
			SignboardController.sInstance.SetEnabledAllChildren(false);
		}

		// Shakes the dialog by up to 50 units in x and y for 0.3 seconds.
		iTween.ShakePosition(gameObject, iTween.Hash("amount", new Vector3(50,50,0),"time", 0.3f)); 
    }

    /// <summary>
    /// サウンドを鳴らす
    /// </summary>
    System.Collections.IEnumerator PlaySound(Animation anim)
    {
		// The first check runs as soon as StartCoroutine is called, so the sound plays at once if
		// the animation is not playing.
		while(anim.isPlaying)
		{
			yield return null;			
		}

		//釣果獲得
		SoundManager.GetInstance().Play(SoundManager.SE.FishJan);	
    }

	//破片スプライトセット
	void SetAchieveView(exSprite targetSprite, bool view)
	{
		// Only the on and off sprites exist; view picks one from the icon's own atlas.
		int spriteIndex = targetSprite.atlas.GetIndexByName(view ? "achieve_on" : "achieve_off");
		targetSprite.SetSprite(targetSprite.atlas, spriteIndex);
	}
	
	/// <summary>
	/// Polls each frame until the detail panel's animation stops, then plays the icon's get
	/// animation.
	/// </summary>
	System.Collections.IEnumerator SetAchieveIcon(Animation anim, Transform achieveIcon)
	{
		while(anim.isPlaying)
		{
			yield return null;			
		}
		
		//変化
		achieveIcon.GetComponent<Animation>().Play("AchieveIconGetAnim");
	}

    /// <summary>
    /// UIをとじる
    /// </summary>
    public void CloseUI()
    {
		// Presses during the opening animation, or on an inactive dialog, are ignored.
		// Deactivating the object stops any of this component's coroutines that are still running.
		if(! GetComponent<Animation>().isPlaying && gameObject.activeSelf)
		{
               // ここで閉じる
				m_AcheivementDialog.SetActive(false);
				gameObject.SetActive(false);
				
                //テクスチャ解放
                _UnloadTexture();
                
                //使用されたときにUIの掲示板にタッチできないから、アイコンをここで出現させる
                CreateUIFish();
			
			//プレゼントなどの確認を行う
			if(onFinishClose != null)
			{
				// The field is cleared before the call, so a callback that opens the dialog again
				// through SetUp neither runs itself twice nor loses the new callback it registers.
				System.Action temp = onFinishClose;
				onFinishClose = null;
				temp();
			}
		}
    }
    
    /// <summary>
    /// UIの掲示板にタッチできないから、アイコンをここで出現させる
    /// </summary>
    void CreateUIFish()
    {
        // Clones the fish's "UIGetItem" child into the shutter entry point on the UI layer, places
        // it over the fish's screen position, and animates it toward the shutter.
        if (m_targetFish != null)
        {
			GameObject uiGetItem = m_targetFish.transform.Find("UIGetItem").gameObject;
			GameObject UIFish = GameObject.Instantiate(uiGetItem);
			UIFish.SetActive(true);
			
			UIFish.transform.parent = GameObject.Find("UI").transform.Find("ShutterEntryPoint");
			UIFish.layer = LayerMask.NameToLayer("Nyanko UI");
			
			Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(m_targetFish.transform.position);
			UIFish.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0.0f));
			// Moves the icon one unit back from the UI camera plane along local z.
			UIFish.transform.localPosition += new Vector3(0, 0, 1);
			UIFish.AddComponent(typeof(UIGetItemAnimation));
			UIFish.GetComponent<UIGetItemAnimation>().SetItemSprite(m_targetFish.GetItemList(), UIGetItemAnimation.TARGET_TYPE.SHUTTER);
		}
	}

	void DestroyCloneParticle(Transform target)
	{
		foreach(Transform child in target) 
		{
			ParticleEmitter isParticle = child.GetComponent<ParticleEmitter>();
			// Only children named "CloneParticle" that carry a ParticleEmitter are removed.
			if(isParticle != null && child.name == "CloneParticle")
			{
				Destroy(child.gameObject);
			}
		}
	}
	

	/// <summary>
	/// Retains each listed material with TextureManager; _UnloadTexture releases the same list on
	/// close.
	/// </summary>
	protected void _LoadTexture()
	{
		//後で使うマテリアルはセットしておく
		foreach (Material t in m_usedMaterial)
		{
			TextureManager.Retain(t);
		}
	}

	protected void _UnloadTexture()
	{
		foreach (Material t in m_usedMaterial)
		{
			TextureManager.Release(t);
		}
	}
}
