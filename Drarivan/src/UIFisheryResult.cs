/*
 * Runs the catch result dialog. SetUp fills in the caught fish's picture, name, rarity stars, size
 * and tip, then works through its three achievements: those in state 1 are shown as new, moved to
 * state 2 and saved through FishingController, while the event record gets the same state change
 * silently. Awake must cache the achievement children before SetUp runs. Coroutines finish the
 * presentation: a shake that reveals the tip after one second, a sound once the dialog animation
 * ends, and icon animations after each new achievement's panel animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DynamicAtlas;

public class UIFisheryResult : MonoBehaviour
{
	public static UIFisheryResult _sInstance;
	/// <summary>
	/// Found once by the hierarchy path UI/UIFisheryResult and cached; the lookup is not
	/// null-checked, so it throws if the UI object or its child is missing.
	/// </summary>
	public static UIFisheryResult sInstance
	{
		get
		{
			if(_sInstance==null) {
				_sInstance = GameObject.Find("UI").transform.Find("UIFisheryResult").GetComponent<UIFisheryResult>();
			}
			return _sInstance;
		}
	}

	public exAtlas 			m_FishAtlas;

	private ItemList		m_targetFish;

	public Material[] m_usedMaterial;
	
	private exSprite			m_AchieveIcon_1;
	private exSprite			m_AchieveIcon_2;
	private exSprite			m_AchieveIcon_3;
	private Transform			m_AchieveDetail_1;
	private Transform			m_AchieveDetail_2;
	private Transform			m_AchieveDetail_3;

	public TextMeshHelper	m_AccountText;
	
	public exSpriteBorder	m_BgSprite;
	public exSpriteBorder	m_InnerSprite;
	
	private System.Action	onFinishClose;

	/// <summary>
	/// Caches the three achievement icons and detail panels that SetUp resets and fills on every
	/// call.
	/// </summary>
	void Awake ()
	{
		// アチーブメント
		m_AchieveIcon_1			= this.transform.FindChild("Achieve_1").GetComponent<exSprite>();
		m_AchieveIcon_2			= this.transform.FindChild("Achieve_2").GetComponent<exSprite>();
		m_AchieveIcon_3			= this.transform.FindChild("Achieve_3").GetComponent<exSprite>();
		m_AchieveDetail_1		= this.transform.FindChild("AchieveDetail_1");
		m_AchieveDetail_2		= this.transform.FindChild("AchieveDetail_2");
		m_AchieveDetail_3		= this.transform.FindChild("AchieveDetail_3");
	}

	void Start()
	{
	}
	
	public void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.name)
		{
		case "CloseButton":
			CloseUI();
			break;
		}
	}
	
	/// <summary>
	/// Can be called repeatedly on the same dialog; each call resets the sprites, panels and
	/// particles left by the previous fish.
	/// </summary>
	public void SetUp(ItemList targetFish, float size)
	{
		m_targetFish = targetFish;
		FishListParam.InnerClass fishParam = FishingController.GetFishParam(targetFish);
		
		// 図鑑の写真
		Transform imagery = this.transform.Find("PhotoContents/Photo/Fish");
		exSprite fishSprite = imagery.GetComponent<exSprite>();
		
		Transform name = this.transform.Find("DetailContents/FishName");

		// Any pending dynamic load is cancelled before the new sprite is set, and a mesh is
		// created if missing before the high-priority load starts.
		fishSprite.CancelLoad();
		SpriteUtility.SetItemSprite3(fishSprite, targetFish, ItemMaterialType.Default);
		if(fishSprite.meshFilter.mesh == null){
			fishSprite.meshFilter.mesh = new Mesh();
		}
		fishSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);

		fishSprite.GetComponent<Renderer>().enabled = true;
		fishSprite.scale = FishDictionaryDialog.GetFishSize(targetFish);

		string fishName = GameString.GetString(fishParam.Name.ToString());
		// Names of up to 8 characters use character size 10 and longer ones use 8, so a
		// 9-character name drops to 8.
		name.GetComponent<TextMesh>().characterSize = (fishName.Length <= 8) ? 10 : 8;
		name.GetComponent<TextMeshHelper>().SetText(fishName);
		SetRareStarStyle(fishParam.Rare);

		string tip = GameString.GetString(fishParam.Name.ToString() + "_TIPS");
		m_AccountText.SetText(tip);
		// The tip stays hidden until ShakeDialog shows it one second later.
		m_AccountText.gameObject.SetActive(false);
		
		// 大きさ
		Transform recordSizeText = this.transform.FindChild("RecordSizeBaseText/RecordSizeText");
		recordSizeText.GetComponent<TextMeshHelper>().SetText(string.Format(GameString.GetString("Centimeter"),size));
		recordSizeText.GetComponent<TextMeshHelper>().SetColor(new Color(0.56f,0.25f,0f));

		// アチーブメント達成しているかだけ確認しておく
		FishingModel.FishRecord fishRecord = FishingController.GetFishRecord(fishParam.Name);
		// Each detail panel is turned to 90° around Y with its Light and ClearText_us children
		// hidden. The icons' AnimIcon and CloneParticle leftovers are cleared as well, so nothing
		// from a previous catch stays visible.
		m_AchieveDetail_1.localEulerAngles = new Vector3(0,90,0);
		m_AchieveDetail_1.FindChild("Light").gameObject.SetActive(false);
		m_AchieveDetail_2.localEulerAngles = new Vector3(0,90,0);
		m_AchieveDetail_2.FindChild("Light").gameObject.SetActive(false);
		m_AchieveDetail_3.localEulerAngles = new Vector3(0,90,0);
		m_AchieveDetail_3.FindChild("Light").gameObject.SetActive(false);
		m_AchieveDetail_1.FindChild("ClearText_us").gameObject.SetActive(false);
		m_AchieveDetail_2.FindChild("ClearText_us").gameObject.SetActive(false);
		m_AchieveDetail_3.FindChild("ClearText_us").gameObject.SetActive(false);
		
		m_AchieveIcon_1.transform.FindChild("AnimIcon").gameObject.SetActive(false);
		m_AchieveIcon_2.transform.FindChild("AnimIcon").gameObject.SetActive(false);
		m_AchieveIcon_3.transform.FindChild("AnimIcon").gameObject.SetActive(false);
		DestroyCloneParticle(m_AchieveIcon_1.transform);
		DestroyCloneParticle(m_AchieveIcon_2.transform);
		DestroyCloneParticle(m_AchieveIcon_3.transform);
		
		// State 0 shows the off icon and state 2 the on icon. State 1 means newly achieved: its
		// text goes into the next free detail panel, that panel's animation plays, and the state
		// becomes 2. Panels are filled in order, so if only achievements 2 and 3 are new they use
		// AchieveDetail_1 and AchieveDetail_2.
		if(fishRecord != null){
			// アチーブメントの確認
			int achieveDetailId = 1;
			
			if(fishRecord.achieve1_state > 0)
			{
				if(fishRecord.achieve1_state == 1)
				{
					Transform achieveDetail = this.transform.FindChild("AchieveDetail_"+achieveDetailId);
					TextMeshHelper achieve1_text = achieveDetail.FindChild("AchieveText").GetComponent<TextMeshHelper>();
					achieve1_text.SetText(FishingAchievement.GetAchievementText(fishParam.Name,1));
					
					achieveDetail.GetComponent<Animation>().Play(achieveDetail.name);
					// The icon stays off until SetAchieveIcon sees the panel animation finish and
					// plays AchieveIconGetAnim.
					SetAchieveView(m_AchieveIcon_1,false);
					
					StartCoroutine(SetAchieveIcon(achieveDetail.GetComponent<Animation>(),m_AchieveIcon_1.transform));

					achieveDetailId++;
					fishRecord.achieve1_state = 2;
				}
				else
				{
					SetAchieveView(m_AchieveIcon_1,true);
				}
			}
			else
			{
				SetAchieveView(m_AchieveIcon_1,false);
			}
			
			if(fishRecord.achieve2_state > 0)
			{
				if(fishRecord.achieve2_state == 1)
				{
					Transform achieveDetail = this.transform.FindChild("AchieveDetail_"+achieveDetailId);
					TextMeshHelper achieve2_text = achieveDetail.FindChild("AchieveText").GetComponent<TextMeshHelper>();
					achieve2_text.SetText(FishingAchievement.GetAchievementText(fishParam.Name,2));
					
					achieveDetail.GetComponent<Animation>().Play(achieveDetail.name);
					SetAchieveView(m_AchieveIcon_2,false);
					
					StartCoroutine(SetAchieveIcon(achieveDetail.GetComponent<Animation>(),m_AchieveIcon_2.transform));
					
					achieveDetailId++;
					fishRecord.achieve2_state = 2;
				}
				else
				{
					SetAchieveView(m_AchieveIcon_2,true);
				}
			}
			else
			{
				SetAchieveView(m_AchieveIcon_2,false);
			}
			
			if(fishRecord.achieve3_state > 0)
			{
				if(fishRecord.achieve3_state == 1)
				{
					Transform achieveDetail = this.transform.FindChild("AchieveDetail_"+achieveDetailId);
					TextMeshHelper achieve3_text = achieveDetail.FindChild("AchieveText").GetComponent<TextMeshHelper>();
					achieve3_text.SetText(FishingAchievement.GetAchievementText(fishParam.Name,3));
					
					achieveDetail.GetComponent<Animation>().Play(achieveDetail.name);
					SetAchieveView(m_AchieveIcon_3,false);

					StartCoroutine(SetAchieveIcon(achieveDetail.GetComponent<Animation>(),m_AchieveIcon_3.transform));

					fishRecord.achieve3_state = 2;
				}
				else
				{
					SetAchieveView(m_AchieveIcon_3,true);
				}
			}
			else
			{
				SetAchieveView(m_AchieveIcon_3,false);
			}
			
			FishDictionaryObject.Check();
			// The advanced states are saved here, so a later SetUp for the same fish shows them as
			// on, not new.
			FishingController.SetFishRecord(fishRecord, fishParam.Name);
			
			// 新規フラグ
			this.transform.FindChild("PhotoContents/New").gameObject.SetActive(fishRecord.count == 1);
			// Together with the New line above, a record count of exactly 1 shows New and any
			// other count shows Get.
			this.transform.FindChild("PhotoContents/Get").gameObject.SetActive(fishRecord.count != 1);
		}

		// ↑の処理のイベント版
		FishingModel.FishRecord fishEventRecord = EventFishDictionaryController.I.GetFishRecord(fishParam.Name);
		// For event records, states of 1 only move to 2, with no panels or icons shown, and the
		// record is saved with the flag false.
		if (fishEventRecord != null)
		{
			if (fishEventRecord.achieve1_state > 0 && fishEventRecord.achieve1_state == 1)
			{
				  fishEventRecord.achieve1_state = 2;
			}
			if (fishEventRecord.achieve2_state > 0 && fishEventRecord.achieve2_state == 1)
			{
      			fishEventRecord.achieve2_state = 2;
			}
			if (fishEventRecord.achieve3_state > 0 && fishEventRecord.achieve3_state == 1)
			{
	     		fishEventRecord.achieve3_state = 2;
			}
			EventFishDictionaryController.I.SetFishRecord(fishEventRecord, fishParam.Name, false);
		}
		
		// Both coroutines start together; PlaySound polls the dialog's own Animation each frame
		// and plays FishJan once it stops.
		StartCoroutine(ShakeDialog());
		StartCoroutine(PlaySound(this.GetComponent<Animation>()));
	}
	
	/// <summary>
	/// Maps rarity to a tier through starNum, which is the number of star children minus the rarity
	/// value. Below 3 is low; 3 to 4 is mid with emission 20 to 50; 5 or more is high, with a
	/// yellow background and emission 100 to 200. For example, 5 star children and a rarity value
	/// of 2 give starNum 3, the mid tier.
	/// </summary>
	private void SetRareStarStyle(FishRare rarerity)
	{
		Transform stars = this.transform.Find("DetailContents/Stars");
		Transform base_contents = this.transform.Find("DetailContents");
		Transform bg = this.transform.Find("Bg");
		Transform particle = this.transform.Find("RareLight");
		int starNum = stars.childCount - (int)rarerity;
		string starSpriteName = "rare_star_1";
		float emission_min = 0f, emission_max = 0f;
		
		if (starNum < 3)
		{
			bg.GetComponent<exSpriteBorder>().color = Color.white;
			base_contents.GetComponent<Animation>().Play("ResultDetailContents_low");
		}
		else if (starNum < 5)
		{
			starSpriteName = "rare_star_2";
			emission_min = 20;
			emission_max = 50;
			bg.GetComponent<exSpriteBorder>().color = Color.white;
			base_contents.GetComponent<Animation>().Play("ResultDetailContents_mid");
		}
		else
		{
			starSpriteName = "rare_star_3";
			emission_min = 100;
			emission_max = 200;
			bg.GetComponent<exSpriteBorder>().color = Color.yellow;
			base_contents.GetComponent<Animation>().Play("ResultDetailContents_high");
		}
		
		foreach(Transform star in stars)
		{
			// Each star child must be named star_ followed by an integer, or int.Parse throws.
			// Stars numbered at or above starNum are tinted dark, so with starNum 3 any star_3 or
			// higher is dimmed.
			int starIndex = int.Parse(star.name.Replace("star_", string.Empty));
			exSprite starSprite = star.GetComponent<exSprite>();
			starSprite.SetSprite(starSprite.atlas, starSprite.atlas.GetIndexByName(starSpriteName));
			starSprite.color = (starIndex >= starNum) ? new Color(0.35f,0.22f,0.05f) : Color.white;			
		}
		
		// The particle effect runs only in the mid and high tiers, the same ones that set a
		// non-zero emission.
		if (starNum > 2)
		{
			particle.GetComponent<ParticleEmitter>().minEmission = emission_min;
			particle.GetComponent<ParticleEmitter>().maxEmission = emission_max;
			particle.gameObject.SetActive(true);
		}
		else
		{
			particle.gameObject.SetActive(false);
		}
	}

	private IEnumerator ShakeDialog()
	{
		yield return new WaitForSeconds(1f);
		m_AccountText.gameObject.SetActive(true);
		iTween.ShakePosition(this.gameObject,iTween.Hash("amount",new Vector3(50,50,0),"time",0.3f));
	}
	
	private IEnumerator PlaySound(Animation anim)
	{
		while(anim.isPlaying) {
			yield return null;
		}
		SoundManager.GetInstance().Play(SoundManager.SE.FishJan);
	}
	
	private void SetAchieveView(exSprite targetSprite,bool view)
	{
		int iconIndex = targetSprite.atlas.GetIndexByName(!view ? "achieve_off" : "achieve_on");
		targetSprite.SetSprite(targetSprite.atlas, iconIndex);
	}
	
	private IEnumerator SetAchieveIcon(Animation anim,Transform achieveIcon)
	{
		while(anim.isPlaying) {
			yield return null;
		}
		achieveIcon.GetComponent<Animation>().Play("AchieveIconGetAnim");
	}
	
	/// <summary>
	/// Does nothing while the dialog animation is playing or the dialog is already hidden.
	/// </summary>
	public void CloseUI()
	{
		if(!this.GetComponent<Animation>().isPlaying && this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(false);
			
			// 閉じた後のコールバック
			if(onFinishClose != null)
			{
				// The callback is cleared before it is invoked, so it runs at most once and a
				// callback assigned from inside it is not wiped.
				System.Action tmpAction = this.onFinishClose;
				this.onFinishClose = null;
				tmpAction();
			}
			
		}
	}

	/// <summary>
	/// Removes only children that are both named CloneParticle and carry a ParticleEmitter. Unity's
	/// Destroy takes effect at the end of the frame, so iterating the children here is not
	/// disturbed.
	/// </summary>
	private void DestroyCloneParticle(Transform target)
	{
		foreach(Transform child in target)
		{
			ParticleEmitter child_Particle = child.GetComponent<ParticleEmitter>();
			if(child_Particle != null && child.name == "CloneParticle")
			{
				Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Retains every material in m_usedMaterial with TextureManager; _UnloadTexture releases the
	/// same array.
	/// </summary>
	protected void _LoadTexture()
	{
		foreach(Material material in m_usedMaterial) {
			TextureManager.Retain(material);
		}
	}

	protected void _UnloadTexture()
	{
		foreach(Material material in m_usedMaterial) {
			TextureManager.Release(material);
		}
	}
}
