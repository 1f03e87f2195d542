/*
 * Runs the title screen dialog. Awake registers the static instance and a tap helper, and Update
 * polls touches every frame. OpenUI plays the opening animations and enables button handling only
 * after the longest one ends. ButtonReleased ignores all input until then, and also while a game
 * start is in progress. Pressing Start plays the fall animations, fades the start button and
 * reports loading progress, then sets m_StartGame once the longest fall clip has had time to
 * finish. RestoreStartButton reverses this by putting the objects back and clearing both flags.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;

/// <summary>
/// Title
/// </summary>
public class Title : DialogBase
{
	/// <summary>
	/// Pairs an object with the clip it plays when the game starts; with hideDisplay set, the
	/// object is deactivated once its clip ends and reactivated on restore.
	/// </summary>
	[Serializable]
	public class FallObjectInfo
	{
		public GameObject		obj;
		public AnimationClip	clip;
		public bool				hideDisplay;
	};

	public static Title sInstance = null;
	public bool			m_StartGame		= false;		// ゲームを起動したかフラグ

	public GameObject	DebugVersion;
	public TextMesh		DebugVersionText;

	[SerializeField] exSprite			gameStartButtonSprite;
	[SerializeField] float				gameStartButtonFadeoutTime;
	[SerializeField] FallObjectInfo[]	fallObjectsWhenGameStart;
	[SerializeField] GameObject[]		startupObjects;
	/// <summary>
	/// _SetAlpha fills these two arrays on its first call and keeps them index-aligned; child
	/// sprites added later are not included.
	/// </summary>
	exSprite[]							exSpriteArray;
	float[]								firstAlpha;

	[SerializeField] Material[]			nyankoMaterials;

	[SerializeField] ParticleEmitter	emittor;
	[SerializeField] ShootingStarManager	shootingStart;

	[SerializeField] UnityEngine.Animation[]	openUIAnimations;
	[SerializeField] string						openUIAnime;
	bool				enableUI		= false;

	[SerializeField] Camera	nyankoTouchCamera;
	SimpleTapUtility tapUtility = null;
	
	protected override void Start()
	{
		// Retains runs before base.Start and Releases runs after base.OnDestroy, so the materials
		// stay held for the dialog's whole lifetime.
		TextureManager.Retains(nyankoMaterials);
		base.Start();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		TextureManager.Releases(nyankoMaterials);
	}

	/// <summary>
	/// Scales each child sprite's alpha against the alpha it had on the first call, not its current
	/// value: with a first alpha of 0.8, a = 0.5 gives 0.4. Entries destroyed since the cache was
	/// built are skipped.
	/// </summary>
	void _SetAlpha(float a)
	{
		if(exSpriteArray == null)
		{
			exSpriteArray = GetComponentsInChildren<exSprite>();
			firstAlpha = Array.ConvertAll(exSpriteArray, s => s.color.a);
		}

		for(var i = 0 ; i < exSpriteArray.Length; ++i)
		{
			if(exSpriteArray[i] == null)
				continue;

			var color = exSpriteArray[i].color;
			color.a = firstAlpha[i] * a;
			exSpriteArray[i].color = color;
		}
	}

	/// <summary>
	/// Stops particle and shooting star emission, taps every star, and then fades linearly over
	/// time seconds; if time is 0 or less, the loop is skipped and everything goes straight to
	/// zero.
	/// </summary>
	public IEnumerator Fadeout(float time, exSprite[] sprites)
	{
		if(emittor != null)
			emittor.emit = false;

		if(shootingStart != null)
		{
			shootingStart.emit = false;
			shootingStart.AllStarTap();
		}

		// Start colors are captured once, so each frame multiplies the original alpha instead of
		// compounding; at t = time/4, a = 0.75.
		var beginColor = sprites != null ? Array.ConvertAll(sprites, sprite => sprite.color) : null;

		var a = 1f;
		for(var t = 0f; t < time; t += Time.deltaTime)
		{
			a = Mathf.Clamp01(1f - t / time);
			if(sprites != null)
			{
				for(var n = 0; n < sprites.Length; ++n)
				{
					var sprite = sprites[n];
					var color = beginColor[n];
					color.a = color.a * a;
					sprite.color = color;
				}
			}

			_SetAlpha(a);

			yield return null;
		}

		// The final color is white with zero alpha, so the sprites' original RGB is not kept.
		if(sprites != null)
		{
			foreach (var sprite in sprites)
				sprite.color = new Color(1, 1, 1, 0);
		}

		_SetAlpha(0f);
	}

	public void StopShootingStarEmit()
	{
		shootingStart.emit = false;
	}

	// Disable Object
	public void SetEnabledObject(bool enable)
	{
		foreach(var obj in startupObjects)
		{
			if(obj == null)
				continue;
			obj.SetActive(enable);
		}
	}

	public void PlayBGM()
	{
		EL_Singleton<SoundManager>.GetInstance().FadeinBGM(0.0f, BGMClips.BGM_MainTitle, null);
	}

	/// <summary>
	/// The display duration uses the default clip's length divided by 0.8, so a 2 s clip counts as
	/// 2.5 s; the longest one across all animations is used.
	/// </summary>
	public void OpenUI()
	{
		float animeTime = 0.0f;
		foreach(var anime in openUIAnimations)
		{
			if (anime == null)
				continue;

			float animeSpeed = 0.8f;
			anime[anime.clip.name].speed = animeSpeed;	// 再生速度変更
			anime.Play(openUIAnime);

			animeTime = Mathf.Max(animeTime, anime.clip.length / animeSpeed);

			ButtonManager button = anime.GetComponent<ButtonManager>();
			if(button != null)
				button.SetDefaultScale(Vector3.one);
		}
		// Buttons stay inert until the slowest opening animation has finished.
		StartCoroutine(_EnableUI(animeTime));
	}

	IEnumerator _EnableUI(float time)
	{
		yield return new WaitForSeconds(time);
		enableUI = true;
	}

	/// <summary>
	/// Collapses each UI root to zero scale; it does not clear enableUI.
	/// </summary>
	public void CloseUI()
	{
		foreach(var anime in openUIAnimations)
		{
			if (anime == null)
				continue;

			anime.gameObject.transform.localScale = Vector3.zero;
		}
	}

	private void Awake()
	{
		// The most recently awoken Title replaces any earlier one here.
		sInstance = this;

		tapUtility = new SimpleTapUtility();
		// Taps are tested only against nyankoTouchCamera.
		tapUtility.AddCamera(nyankoTouchCamera);
	}

	private void Update()
	{
		CheckTouch();
		tapUtility.CheckTouch();
	}

	/// <summary>
	/// Plays every fall clip, fades the start button over gameStartButtonFadeoutTime, then waits
	/// out the rest of the longest clip. With a 3 s clip and a 1 s fade, it waits 2 s more. If the
	/// fade is longer than the clip, the wait is negative and ends on the next frame.
	/// </summary>
	IEnumerator _DisableTitleObjects()
	{
		float time = 0.0f;

		foreach(FallObjectInfo info in fallObjectsWhenGameStart)
		{
			time = Mathf.Max(info.clip.length, time);

			var anime = info.obj.GetComponent<UnityEngine.Animation>();
			anime.Play(info.clip.name);

			// Each hidden object is deactivated after its own clip length, independent of the
			// others.
			if(info.hideDisplay)
				StartCoroutine(_AnimationCallback(info, info.clip.length));
		}

		for (float t = 0.0f; t < gameStartButtonFadeoutTime; t += Time.deltaTime)
		{
			gameStartButtonSprite.color = new Color(1, 1, 1, 1f - Mathf.Clamp01(t / gameStartButtonFadeoutTime));
			yield return null;
		}
		gameStartButtonSprite.color = new Color(1, 1, 1, 0);

		BootController.sInstance.ProgressLoading2(0f);
		yield return null;

		yield return new WaitForSeconds(time - gameStartButtonFadeoutTime);

		m_StartGame = true;
	}

	IEnumerator _AnimationCallback(FallObjectInfo info, float dt)
	{
		yield return new WaitForSeconds(dt);
		info.obj.SetActive(false);
	}

	/// <summary>
	/// Stops the fall animations and puts each object back at a fixed local position chosen by its
	/// GameObject name, then reactivates the hidden ones. It restores the button's alpha, hides the
	/// loading display and clears m_StartGame one frame later.
	/// </summary>
	IEnumerator _EnableTitleObjects()
	{
		foreach(FallObjectInfo info in fallObjectsWhenGameStart)
		{
			info.obj.GetComponent<UnityEngine.Animation>().Stop();
			switch (info.obj.name) {
			case "Config":
				info.obj.transform.localPosition = new Vector3 (0, 0, 0);
				break;
			case "PlayMovie":
				info.obj.transform.localPosition = new Vector3 (0, 0, 0);
				break;
			case "neko1offset":
				info.obj.transform.localPosition = new Vector3 (-321.4194f, -106.0708f,0);
				break;
			case "neko2offset":
				info.obj.transform.localPosition = new Vector3 (318.2354f, -108.6318f,0);
				break;
			case "AdvancedText":
				info.obj.transform.localPosition = new Vector3 (0,2.399996f,-1f);
				break;

			default:
				info.obj.transform.localPosition = new Vector3 (0,0,0);
				break;
			}
			if(info.hideDisplay)
				info.obj.SetActive(true);
		}

		gameStartButtonSprite.color = new Color(1, 1, 1, 1);
		BootController.sInstance.HideLoading2();
		BootController.sInstance.ProgressLoading2(0f);
		yield return null;

		m_StartGame		= false;
	}
	/// <summary>
	/// Set by a Start press and cleared by RestoreStartButton; while it is true, every button is
	/// ignored.
	/// </summary>
	bool	m_PushedGameStart	= false;

	public override void	ButtonReleased(ButtonManager iButton)
	{
		if( m_PushedGameStart )	return;

		if(!enableUI)
			return;
		// Dispatches on the button's GameObject name; names not listed fall through and are
		// ignored.
		switch(iButton.name)
		{
		case "PlayMovie":
		{
			// The movie is streamed, so without a connection only a localized OK dialog is shown.
			if(Application.internetReachability == NetworkReachability.NotReachable)
			{
				UIController.OpenOkDialogStartCoroutine(
					string.Empty,
					GameString.GetString("PLAY_MOVIE_REQUIRED_NETWORK"),
					() => {},
					null, false, false);
			}
			else
			{
				StartCoroutine(PlayOpeningMovie());
			}
		}
			break;
			
		case "Start":
			OnStartButton();
			break;
			
		case "Config":
		{
			UIController.OpenDialog("DialogConfig");
		}
			break;
			
		case "Friend":
			UIController.OpenDialog("DialogCheckInviteMode");
			break;
		case "CacheClear":
			SaveDataManager.LoadFinishFlag = false;
			Application.LoadLevel("CacheClear");

			UIController.OpenYesNoDialog(null, "Cache Clear", ()=>{}, ()=>{});

			break;
		case "Saving":
			UIController.OpenDialog("DialogSaving");
			break;
		}
	}

	void OpenProtectDialog(DialogBase _dialog)
	{
		ChargeProtectionDialog dialog = UIController.GetDialog<ChargeProtectionDialog>("DialogChargeProtection");
		if (dialog != null && _dialog != null)
		{
			dialog.m_NextPanel = _dialog;
			UIController.OpenDialog("DialogChargeProtection");
		}
	}

	public static IEnumerator PlayOpeningMovie()
	{
		var url = Drarivan.SingletonBehaviour<Drarivan.Networking.Credentials>.Instance.scheme + "://"
			+ Drarivan.SingletonBehaviour<Drarivan.Networking.Credentials>.Instance.assetHost +
			"/assets/op.mp4";

		Handheld.PlayFullScreenMovie(
			url,
			Color.black,
			FullScreenMovieControlMode.Full,
			FullScreenMovieScalingMode.AspectFit
		);
		yield return new WaitForEndOfFrame();
	}

	public override bool	IsMoneyEnable()		{	return false;	}

	/// <summary>
	/// Marks atlases for compression, requests sound loading only if a SoundManager exists, logs
	/// the press, locks the buttons and starts the fall sequence.
	/// </summary>
	void OnStartButton()
	{
		// 画像ダウンロード終了
		DynamicAtlas.DynamicAtlasManager.IsCompressAtlas = true;
		if (EL_Singleton<SoundManager>.GetInstance() != null) {
			EL_Singleton<SoundManager>.GetInstance().ReqLoadSound(false);
		}
		WebRequest.sInstance.sendPushStartActionLog();

		m_PushedGameStart = true;
		StartCoroutine(_DisableTitleObjects());
	}

	void PushStartButton()
	{
		WebRequest.sInstance.sendPushStartActionLog();

		m_PushedGameStart = true;
		StartCoroutine(_DisableTitleObjects());
	}

	/// <summary>
	/// Unlocks the buttons and restores the title objects through _EnableTitleObjects.
	/// </summary>
	public void RestoreStartButton()
	{
		m_PushedGameStart = false;
		StartCoroutine(_EnableTitleObjects());
	}
}
