/*
 * Runs the boot scene from title screen to gameplay. Awake hides the loading and dialog objects,
 * and Start launches two coroutines: LoadingStart, which waits for m_Title.m_StartGame; and
 * CollectRoutine, which unloads assets while the player waits. After the start press,
 * _WaitStartGame runs a forced-update check and then save-data maintenance. Next, the texture
 * lists, textures and island assets are fetched as needed and the game scene is loaded additively.
 * If loading fails, the start button is reset and the sequence repeats. Finally StartGame, held
 * back by the static startGameBlocked until the opening fall is far enough along, eases the game
 * and UI cameras into place and _Quit destroys the boot objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BootController : MonoBehaviour
{
	public const bool IS_ALL_DOWNLOAD_ENABLE = true;
	/// <summary>
	/// Progress-bar bands: fetching the texture lists ends at 0.05, downloading ends at 0.85, and
	/// loading the scene fills the rest up to 1.
	/// </summary>
	private const float END_GET_TEXTURE_LIST = 0.05f;
	private const float END_GET_TEXTURE_AND_STORE_CACHE = 0.85f;
	private const float END_LOAD_GAME_SCENE = 1f;
	private const float END_LOAD_FIRST_OBJECT_TEXTURE = 1f;
	public static BootController sInstance;
	public TextMeshHelper m_LoadingPercentText;
	public GameObject m_LoadingBg;
	public GameObject m_LoadingMeter;
	public GameObject m_LoadingString;
	public GameObject m_DownloadingString;
	public exSpriteBorder m_Meter;
	public Opening m_opening;
	private bool m_InLineMatching;
	public GameObject m_whiteBg;
	public exSprite titleBg;
	public Camera openingCamera;
	public GameObject Loading;
	public GameObject Opening;
	private Vector3 m_PrevInputPosition;
	public AgreementDialog m_AgreementDialog;
	public GameObject NetWorkIcon;
	public static bool m_IsFirstPlay;
	/// <summary>
	/// PlayerPrefs flags read as 0 until their stage has completed, so any stage whose key is still
	/// 0 runs again on the next load attempt.
	/// </summary>
	private readonly string IS_FIRST_LOADING = "GameIsFirstLoading_v524";
	private readonly string IS_FIRST_ACC_LOADING = "GameIsFirstAccessoryLoading_v524";
	private readonly string IS_FIRST_ISLAND2_LOADING = "GameIsFirstIsland2Loading_v524";
	private AsyncOperation m_LoadingAsyncOperation;
	[SerializeField]
	private Title m_Title;
	[SerializeField]
	private Camera titleCamera;
	[SerializeField]
	private float startMoveCameraPersent = 0.8f;
	[SerializeField]
	private float gameCameraMoveTime = 2f;
	[SerializeField]
	private Vector3 gameCameraMove = new Vector3(0f, 0f, 0f);
	[SerializeField]
	private float gameCameraSize = 15f;
	[SerializeField]
	private float startMoveCameraPersent2 = 0.6f;
	[SerializeField]
	private float gameCameraMoveTime2 = 2f;
	[SerializeField]
	private Vector3 gameCameraMove2 = new Vector3(0f, 25f, 0f);
	[SerializeField]
	private float gameCameraSize2 = 15f;
	[SerializeField]
	private float uiFadeinTime = 3f;
	[SerializeField]
	private float firstPlayTitleFadeoutTime = 2f;
	[SerializeField]
	private float secondPlayTitleFadeoutTime = 1f;
	[SerializeField]
	private bool syncSecondFadeout = true;
	[SerializeField]
	private iTween.EaseType cameraPositionEase = iTween.EaseType.linear;
	[SerializeField]
	private iTween.EaseType cameraSizeEase = iTween.EaseType.linear;
	private bool m_finishedMaintenance;
	private bool m_finishedCheckUpdate;
	/// <summary>
	/// Set true just before StartGame begins and cleared by LoadingStart once the fall progress
	/// passes the threshold; StartGame holds the camera at its starting pose until then.
	/// </summary>
	public static bool startGameBlocked = true;
	private float timeOut;
	private bool m_HasLoadGameSceneSucceed;
	[SerializeField]
	private Material[] useMaterials;
	/// <summary>
	/// False while the boot sequence is running (set in _Start) and true again once StartGame has
	/// finished.
	/// </summary>
	public static bool QuitBootScene = true;
	private void Awake()
	{
		BootController.sInstance = this;
		// Paired with TextureManager.Releases in _Quit, so these materials stay retained for the
		// whole life of the boot scene.
		TextureManager.Retains(this.useMaterials);
		this.Opening.SetActive(false);
		this.NetWorkIcon.SetActive(false);
		this.m_AgreementDialog.gameObject.SetActive(false);
		// Read once here; every first-play versus returning-player branch below relies on this
		// static value.
		BootController.m_IsFirstPlay = PrefsAccessor.GetFirstActive();
		this.m_LoadingMeter.SetActive(false);
		this.m_LoadingString.SetActive(false);
		this.m_DownloadingString.SetActive(false);
		this.m_Title.SetEnabledObject(false);
		this.m_whiteBg.SetActive(true);
	}
	private void Start()
	{
		// Runs in parallel with LoadingStart and periodically frees unused assets while the player
		// waits on the title screen.
		base.StartCoroutine(this.CollectRoutine());
		this._Start();
	}
	private void _Start()
	{
		// Returning players see the title at once, and the advanced-account check may open its
		// dialog on top of it.
		if (!BootController.m_IsFirstPlay)
		{
			this.m_Title.SetEnabledObject(true);
			this.m_whiteBg.SetActive(false);
			WebRequest.sInstance.CheckAdvancedAccount(delegate(RegisterModel result)
			{
				this.OpenAdvancedDialogEncourage(result);
			});
		}
		TutorialLine.StopTutorial = true;
		base.StartCoroutine(this.LoadingStart());
		BootController.QuitBootScene = false;
	}
	private IEnumerator CollectRoutine()
	{
		// Does nothing until the start press, then unloads unused assets about every two seconds
		// until the opening fall begins.
		while (!this.m_Title.m_StartGame)
		{
			yield return null;
		}
		while (!this.m_opening.IsFalling)
		{
			yield return Util.UnloadUnusedAssetsRoutine();
			yield return new WaitForSeconds(2f);
		}
		yield break;
	}
	private void _Maintenance()
	{
		// The flag is cleared before Execute, so _WaitStartGame polls until this run's callback
		// fires and not an earlier one.
		this.m_finishedMaintenance = false;
		SaveDataMaintenance.Execute(delegate
		{
			this.m_finishedMaintenance = true;
		});
	}
	private void _CheckForceUpdate()
	{
		this.m_finishedCheckUpdate = false;
		ApvController.Execute(delegate
		{
			this.m_finishedCheckUpdate = true;
		}, true);
	}
	private IEnumerator _WaitStartGame()
	{
		// With no title there is nothing to wait for, so the update check and maintenance are
		// skipped as well.
		if (this.m_Title == null)
		{
			yield break;
		}
		while (!this.m_Title.m_StartGame)
		{
			yield return null;
		}
		// The forced-update check must finish before maintenance runs; each stage is polled frame
		// by frame through its completion flag.
		this._CheckForceUpdate();
		while (!this.m_finishedCheckUpdate)
		{
			yield return null;
		}
		this._Maintenance();
		while (!this.m_finishedMaintenance)
		{
			yield return null;
		}
		yield return null;
		yield break;
	}
	private IEnumerator LoadingStart()
	{
		this.m_Title.CloseUI();
		TouchController.m_TouchableFlag = false;
		if (BootController.m_IsFirstPlay)
		{
			// When this returns true, the coroutine pauses for one frame before going on.
			if (Native.CheckReferrerSendToAppBrowser())
			{
				yield return null;
			}
			// A first play starts from empty save data, and this happens before the opening movie.
			SaveDataManager.DeleteSaveData();
			yield return base.StartCoroutine(Title.PlayOpeningMovie());
			this.m_whiteBg.SetActive(false);
			yield return null;
			this.m_Title.PlayBGM();
			if (!PrefsAccessor.GetUserCreateSccess())
			{
				this.m_AgreementDialog.gameObject.SetActive(true);
				this.m_AgreementDialog.OpenAnimation();
				// The agreement dialog stays open until the web request reports that the user has
				// been created; the close animation then finishes before the dialog is
				// deactivated.
				while (!WebRequest.sInstance.m_CreateFlag)
				{
					yield return null;
				}
				this.m_AgreementDialog.CloseAnimation();
				while (this.m_AgreementDialog.GetComponent<Animation>().IsPlaying("CloseDialog"))
				{
					yield return null;
				}
				this.m_AgreementDialog.gameObject.SetActive(false);
				yield return new WaitForSeconds(0.5f);
			}
			this.m_Title.SetEnabledObject(true);
			yield return new WaitForSeconds(1.5f);
			if (this.m_Title != null)
			{
				this.m_Title.OpenUI();
			}
			if (BootController.m_IsFirstPlay)
			{
				GameController.OpenLogInBonus(false);
				this.m_opening.SetupPictureStory();
				yield return base.StartCoroutine(this._WaitStartGame());
				this.Loading.SetActive(true);
				this.Opening.SetActive(true);
				Singleton<ResourceManager>.I.DownloadVersionDicStart();
				// Scene loading starts here but activation is held back. Unity then keeps isDone
				// false until _WaitLoadGameSceneForFirstPlay sets allowSceneActivation to true
				// after the picture story.
				if (this.m_LoadingAsyncOperation == null)
				{
					this.m_LoadingAsyncOperation = Application.LoadLevelAdditiveAsync("game_newIsland");
				}
				this.m_LoadingAsyncOperation.allowSceneActivation = false;
				this.m_Title.StopShootingStarEmit();
				this.m_LoadingMeter.SetActive(false);
				exSprite[] sprites = this.m_LoadingBg.GetComponentsInChildren<exSprite>();
				// Fades the title together with the loading background sprites before the picture
				// story plays.
				yield return base.StartCoroutine(this.m_Title.Fadeout(this.firstPlayTitleFadeoutTime, sprites));
				this.m_opening.PlayPictureStory();
				while (this.m_opening.IsPictureStoryPlaying)
				{
					yield return null;
				}
				this._InactiveDialog();
				yield return base.StartCoroutine(this._WaitLoadGameSceneForFirstPlay());
			}
			else
			{
				GameController.OpenLogInBonus(false);
				this.m_LoadingBg.SetActive(true);
				this.m_opening.SetupFall();
				yield return null;
				this.Loading.SetActive(true);
				this.Opening.SetActive(true);
				Singleton<ResourceManager>.I.DownloadVersionDicStart();
				this.m_Title.PlayBGM();
				this.m_Title.SetEnabledObject(true);
				yield return new WaitForSeconds(1f);
				if (this.m_Title != null)
				{
					this.m_Title.OpenUI();
				}
				yield return new WaitForSeconds(1f);
				this.m_LoadingMeter.SetActive(true);
				// While maintenance is active, the start button is reset and the player must press
				// start again, which reruns the update check and maintenance.
				do
				{
					if (SaveDataMaintenance.nowMaintenance)
					{
						this._ResetStartButton();
					}
					yield return base.StartCoroutine(this._WaitStartGame());
				}
				while (SaveDataMaintenance.nowMaintenance);
				this._InactiveDialog();
				if (PrefsAccessor.GetSavingSound() && EL_Singleton<SoundManager>.GetInstance() != null)
				{
					EL_Singleton<SoundManager>.GetInstance().ReqLoadSound(true);
				}
				// Retries until the load succeeds. On a failure the error dialog opens, the start
				// button resets, and the next press goes through the update check and maintenance
				// again before the next attempt.
				while (true)
				{
					yield return base.StartCoroutine(this._WaitLoadGameScene());
					if (this.m_HasLoadGameSceneSucceed)
					{
						break;
					}
					UIController.OpenDialog("DialogTextureDownloadError", null);
					this._ResetStartButton();
					yield return base.StartCoroutine(this._WaitStartGame());
				}
			}
		}
		else
		{
			GameController.OpenLogInBonus(false);
			this.m_LoadingBg.SetActive(true);
			this.m_opening.SetupFall();
			yield return null;
			this.Loading.SetActive(true);
			this.Opening.SetActive(true);
			Singleton<ResourceManager>.I.DownloadVersionDicStart();
			this.m_Title.PlayBGM();
			this.m_Title.SetEnabledObject(true);
			yield return new WaitForSeconds(1f);
			if (this.m_Title != null)
			{
				this.m_Title.OpenUI();
			}
			yield return new WaitForSeconds(1f);
			this.m_LoadingMeter.SetActive(true);
			do
			{
				if (SaveDataMaintenance.nowMaintenance)
				{
					this._ResetStartButton();
				}
				yield return base.StartCoroutine(this._WaitStartGame());
			}
			while (SaveDataMaintenance.nowMaintenance);
			this._InactiveDialog();
			while (true)
			{
				yield return base.StartCoroutine(this._WaitLoadGameScene());
				if (this.m_HasLoadGameSceneSucceed)
				{
					break;
				}
				UIController.OpenDialog("DialogTextureDownloadError", null);
				this._ResetStartButton();
				yield return base.StartCoroutine(this._WaitStartGame());
			}
		}
		// Holds StartGame's camera at its starting pose until the fall loop below releases it.
		BootController.startGameBlocked = true;
		// A line-matching start passes true so StartGame turns on the UI camera at once without
		// the elastic zoom.
		if (this.m_InLineMatching)
		{
			base.StartCoroutine(this.StartGame(BootController.m_IsFirstPlay ? this.gameCameraMoveTime : this.gameCameraMoveTime2, true));
		}
		else
		{
			base.StartCoroutine(this.StartGame(BootController.m_IsFirstPlay ? this.gameCameraMoveTime : this.gameCameraMoveTime2, false));
		}
		if (!BootController.m_IsFirstPlay)
		{
			IEnumerator routine = this.m_Title.Fadeout(this.secondPlayTitleFadeoutTime, this.m_LoadingBg.GetComponentsInChildren<exSprite>());
			if (this.syncSecondFadeout)
			{
				yield return base.StartCoroutine(routine);
			}
			else
			{
				base.StartCoroutine(routine);
			}
		}
		yield return Util.UnloadUnusedAssetsRoutine();
		this.m_opening.PlayFall(BootController.m_IsFirstPlay);
		while (this.m_opening.IsFalling)
		{
			float progress = this.m_opening.FallingProgress;
			// For example, a returning player has threshold 0.6, so the camera may move once
			// FallingProgress is above 0.6 even though the fall continues.
			if (progress > ((!BootController.m_IsFirstPlay) ? this.startMoveCameraPersent2 : this.startMoveCameraPersent))
			{
				BootController.startGameBlocked = false;
			}
			yield return null;
		}
		// Covers a fall that ends before its progress crosses the threshold, so StartGame is never
		// left waiting.
		BootController.startGameBlocked = false;
		yield break;
	}
	private void _ResetStartButton()
	{
		this.m_Title.RestoreStartButton();
		this.m_LoadingMeter.SetActive(false);
		this.m_LoadingString.SetActive(false);
		this.m_DownloadingString.SetActive(false);
		// Clearing m_StartGame makes the next _WaitStartGame wait for a fresh press of the start
		// button.
		this.m_Title.m_StartGame = false;
	}
	private void _UpdateLoadingParsent(float per)
	{
		// The meter is scaled along y by per, and the text shows the truncated percentage: 0.857
		// shows "85" and 0.99 shows "99".
		this.m_Meter.scale = new Vector2(1f, per);
		this.m_LoadingPercentText.SetText(((int)(per * 100f)).ToString());
	}
	public void HideLoading2()
	{
		this.m_LoadingMeter.SetActive(false);
		this.m_LoadingString.SetActive(false);
		this.m_DownloadingString.SetActive(false);
	}
	public void ProgressLoading2(float per)
	{
		this._UpdateLoadingParsent(per);
	}
	private IEnumerator _DownloadTextureData()
	{
		yield return null;
		yield break;
	}
	private IEnumerator _WaitLoadGameSceneForFirstPlay()
	{
		// With no pending async load this exits with m_HasLoadGameSceneSucceed still unchanged.
		if (this.m_LoadingAsyncOperation == null)
		{
			yield break;
		}
		this._UpdateLoadingParsent(END_GET_TEXTURE_AND_STORE_CACHE);
		this.m_LoadingAsyncOperation.allowSceneActivation = true;
		while (!this.m_LoadingAsyncOperation.isDone)
		{
			// Maps the scene's load progress onto the 0.85 to 1 band. For example, progress 0.5
			// gives Lerp(0.85, 1, 0.5) = 0.925, which displays as 92.
			this._UpdateLoadingParsent(Mathf.Lerp(END_GET_TEXTURE_AND_STORE_CACHE, END_LOAD_GAME_SCENE, this.m_LoadingAsyncOperation.progress));
			yield return null;
		}
		this._UpdateLoadingParsent(0.99f);
		// The meter stays at 99 until both server-parameter flags report loaded.
		while (!FunctionCheckState.m_HasServerParamLoaded)
		{
			yield return null;
		}
		while (!ServerParameterLoadState.m_HasServerParamLoaded)
		{
			yield return null;
		}
		UIController.sInstance.SetVisible(false);
		yield return null;
		this._UpdateLoadingParsent(1f);
		this.m_LoadingMeter.SetActive(false);
		this.m_LoadingString.SetActive(false);
		this.m_DownloadingString.SetActive(false);
		UIController.sInstance.SetVisible(true);
		this.m_HasLoadGameSceneSucceed = true;
		yield break;
	}
	private IEnumerator _WaitLoadGameScene()
	{
		// If any of the three first-load keys is still 0, the download list is cleared and this
		// attempt rebuilds it from the lists fetched below.
		bool firstFlag = false;
		if (PlayerPrefs.GetInt(this.IS_FIRST_LOADING) == 0 || PlayerPrefs.GetInt(this.IS_FIRST_ACC_LOADING) == 0 || PlayerPrefs.GetInt(this.IS_FIRST_ISLAND2_LOADING, 0) == 0)
		{
			firstFlag = true;
			Singleton<TextureDownloader>.I.ClearDownloadList();
		}
		if (PlayerPrefs.GetInt(this.IS_FIRST_LOADING) == 0)
		{
			bool isFinish = false;
			bool isSuccess = false;
			Singleton<TextureDownloader>.I.GetDownLoadTextureList(delegate
			{
				isFinish = true;
				isSuccess = true;
			}, delegate
			{
				isFinish = true;
				isSuccess = false;
			});
			while (!isFinish)
			{
				yield return null;
			}
			// On failure the coroutine ends without setting m_HasLoadGameSceneSucceed, so the
			// caller's retry loop shows the download error dialog.
			if (!isSuccess)
			{
				Debug.LogError("Failed method of GetDownLoadList.");
				yield break;
			}
		}
		if (PlayerPrefs.GetInt(this.IS_FIRST_ACC_LOADING) == 0)
		{
			bool isAccessoryFinish = false;
			bool isAccessorySuccess = false;
			Singleton<TextureDownloader>.I.GetDownLoadAccessoryList(delegate
			{
				isAccessoryFinish = true;
				isAccessorySuccess = true;
			}, delegate
			{
				isAccessoryFinish = true;
				isAccessorySuccess = false;
			});
			while (!isAccessoryFinish)
			{
				yield return null;
			}
			if (!isAccessorySuccess)
			{
				Debug.LogError("Failed method of GetDownLoadList.");
				yield break;
			}
		}
		if (PlayerPrefs.GetInt(this.IS_FIRST_ISLAND2_LOADING, 0) == 0)
		{
			// Tri-state result: 0 while pending, 1 on success, -1 on failure.
			int result = 0;
			Singleton<TextureDownloader>.I.GetIsland2DownloadList(delegate
			{
				result = 1;
			}, delegate
			{
				result = -1;
			});
			while (result == 0)
			{
				yield return null;
			}
			if (result == -1)
			{
				Debug.LogError("Failed method of GetIsland2DownloadList.");
				yield break;
			}
		}
		if (firstFlag)
		{
			this._UpdateLoadingParsent(END_GET_TEXTURE_LIST);
			Singleton<TextureDownloader>.I.PrePareDownload();
			this.m_LoadingMeter.SetActive(true);
			// The label shows "loading" when every texture is already local and "downloading"
			// otherwise.
			if (Singleton<TextureDownloader>.I.HasAllTextureDownloaded())
			{
				this.m_LoadingString.SetActive(true);
			}
			else
			{
				this.m_DownloadingString.SetActive(true);
			}
			base.StartCoroutine(Singleton<TextureDownloader>.I._StartDownload());
			// Both the downloader's IsDone and the StartDownloadFinish flag must be true before
			// continuing; the meter follows Progress() in the 0.05 to 0.85 band, so a progress of
			// 0.5 displays 45.
			while (!Singleton<TextureDownloader>.I.IsDone() || !TextureDownloader.StartDownloadFinish)
			{
				// An error stops the download and ends this attempt without marking success; the
				// first-load keys stay 0, so the next attempt fetches the lists again.
				if (Singleton<TextureDownloader>.I.HasErrorOccured())
				{
					base.StopCoroutine(Singleton<TextureDownloader>.I._StartDownload());
					yield break;
				}
				this._UpdateLoadingParsent(Mathf.Lerp(END_GET_TEXTURE_LIST, END_GET_TEXTURE_AND_STORE_CACHE, Singleton<TextureDownloader>.I.Progress()));
				yield return null;
			}
			// Only the texture and accessory keys are set here; the island2 key is set below.
			PlayerPrefs.SetInt(this.IS_FIRST_LOADING, 1);
			PlayerPrefs.SetInt(this.IS_FIRST_ACC_LOADING, 1);
		}
		bool isLoadSecond = false;
		bool isMustLoad = false;
		SaveDataModel_2.CommonSaveData cmmSaveData = null;
		// The island2 key is set only once the island data has loaded, so when that load fails
		// the next attempt repeats the forced island2 load.
		if (PlayerPrefs.GetInt(this.IS_FIRST_ISLAND2_LOADING, 0) == 0)
		{
			isLoadSecond = true;
			isMustLoad = true;
		}
		if (!isLoadSecond)
		{
			// If the save data cannot be deserialized, the application quits instead of continuing
			// the load.
			if (!SaveDataManager.TryDeserialize())
			{
				Application.Quit();
				yield break;
			}
			SaveDataManager.CheckAndRepairData();
			cmmSaveData = SaveDataManager.readCommonData();
			// Returning players whose save places them on the second map also need the island2
			// assets, but their failure is not fatal (see below).
			if (cmmSaveData != null && cmmSaveData.user.curMap == MAP_TYPE.SECOND_MAP)
			{
				isLoadSecond = true;
			}
		}
		if (isLoadSecond)
		{
			int loadState = 0;
			bool isLoadAssetStart = false;
			ChangeIsland_second islandDataCtrl = new ChangeIsland_second();
			// Asset bundles load only after the asset list succeeds. Progress is shown in the 0.85
			// to 0.99 band only after that point, and a failure at either step sets loadState to
			// -1.
			islandDataCtrl.LoadAssetList(false, delegate
			{
				isLoadAssetStart = true;
				islandDataCtrl.LoadAssetBundles(delegate
				{
					loadState = 1;
				}, delegate
				{
					loadState = -1;
				});
			}, delegate
			{
				loadState = -1;
			});
			while (loadState == 0)
			{
				if (isLoadAssetStart)
				{
					this._UpdateLoadingParsent(Mathf.Lerp(0.85f, 0.99f, islandDataCtrl.GetProgress()));
				}
				yield return null;
			}
			// A forced first island2 load that fails ends the attempt. Otherwise the save is
			// switched back to the first map and loading goes on.
			if (loadState == -1)
			{
				if (isMustLoad)
				{
					yield break;
				}
				cmmSaveData.user.curMap = MAP_TYPE.FIRST_MAP;
			}
			if (PlayerPrefs.GetInt(this.IS_FIRST_ISLAND2_LOADING, 0) == 0)
			{
				PlayerPrefs.SetInt(this.IS_FIRST_ISLAND2_LOADING, 1);
			}
		}
		yield return Util.UnloadUnusedAssetsRoutine();
		this._UpdateLoadingParsent(0.99f);
		// A synchronous additive load; the following yield lets it take effect before the
		// server-parameter flags are polled.
		Application.LoadLevelAdditive("game_newIsland");
		yield return null;
		while (!FunctionCheckState.m_HasServerParamLoaded)
		{
			yield return null;
		}
		while (!ServerParameterLoadState.m_HasServerParamLoaded)
		{
			yield return null;
		}
		UIController.sInstance.SetVisible(false);
		yield return null;
		this._UpdateLoadingParsent(1f);
		this.m_LoadingMeter.SetActive(false);
		this.m_LoadingString.SetActive(false);
		this.m_DownloadingString.SetActive(false);
		UIController.sInstance.SetVisible(true);
		this.m_HasLoadGameSceneSucceed = true;
		yield break;
	}
	private void _DestoryTitleObject()
	{
		if (this.m_Title != null)
		{
			UnityEngine.Object.Destroy(this.m_Title.gameObject);
		}
	}
	private IEnumerator StartGame(float time, bool immdiateUIEnable)
	{
		// Both cameras are looked up by name and assumed to exist in the loaded game scene.
		GameObject uiCamera = GameObject.Find("UICamera");
		GameObject gameCamera = GameObject.Find("GameCamera");
		if (!immdiateUIEnable)
		{
			uiCamera.SetActive(false);
		}
		if (this.titleCamera != null)
		{
			UnityEngine.Object.Destroy(this.titleCamera.gameObject);
		}
		Vector3 endPosition = gameCamera.transform.position;
		// Start values are the scene's final camera values plus the offsets. For example, a
		// returning player with end size 10 and gameCameraSize2 15 starts at size 25.
		Vector3 beginPosition = endPosition + ((!BootController.m_IsFirstPlay) ? this.gameCameraMove2 : this.gameCameraMove);
		float endCameraSize = gameCamera.GetComponent<Camera>().orthographicSize;
		float beginCameraSize = endCameraSize + ((!BootController.m_IsFirstPlay) ? this.gameCameraSize2 : this.gameCameraSize);
		Tween.EasingFunctionVector3 positionEaseFunction = Tween.GetEasingFunctionVector3(this.cameraPositionEase);
		Tween.EasingFunction sizeEaseFunction = Tween.GetEasingFunction(this.cameraSizeEase);
		// On the second map the position is fixed at the island2 default and only the size
		// animates, from the start size computed above down to 12.125.
		if (PlayerController.sInstance != null && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
		{
			Vector3 b;
			endPosition = (b = GameCamera.POSITION_DEFAULT_ISLAND2);
			beginPosition = b;
			endCameraSize = 12.125f;
		}
		gameCamera.transform.position = beginPosition;
		gameCamera.GetComponent<Camera>().orthographicSize = beginCameraSize;
		while (BootController.startGameBlocked)
		{
			yield return null;
		}
		float t = 0f;
		// The last frame's fraction can exceed 1, which is why the exact end values are set after
		// the loop; a time of 0 skips the loop entirely.
		while (t < time)
		{
			t += Time.deltaTime;
			float fraction = t / time;
			gameCamera.transform.position = positionEaseFunction(beginPosition, endPosition, fraction);
			gameCamera.GetComponent<Camera>().orthographicSize = sizeEaseFunction(beginCameraSize, endCameraSize, fraction);
			yield return null;
		}
		gameCamera.transform.position = endPosition;
		gameCamera.GetComponent<Camera>().orthographicSize = endCameraSize;
		if (UIPositionSetter.sInstance != null)
		{
			UIPositionSetter.sInstance.UpdatePosition();
		}
		uiCamera.SetActive(true);
		// The UI camera starts zoomed out at size 150 and springs back to its scene size with an
		// elastic ease over uiFadeinTime. Here the fraction is taken before t advances, so the
		// first frame uses 0.
		float uiCameraSizeBegin = 150f;
		float uiCameraSizeEnd = uiCamera.GetComponent<Camera>().orthographicSize;
		uiCamera.GetComponent<Camera>().orthographicSize = uiCameraSizeBegin;
		if (!immdiateUIEnable)
		{
			t = 0f;
			while (t < this.uiFadeinTime)
			{
				float fraction = Mathf.Clamp01(t / this.uiFadeinTime);
				t += Time.deltaTime;
				uiCamera.GetComponent<Camera>().orthographicSize = Tween.easeOutElastic(uiCameraSizeBegin, uiCameraSizeEnd, fraction);
				yield return null;
			}
		}
		uiCamera.GetComponent<Camera>().orthographicSize = uiCameraSizeEnd;
		TouchController.m_TouchableFlag = true;
		// Assigns the UI camera to the first exSpriteBorder under BgParent, inactive ones
		// included.
		GameObject.Find("BgParent").GetComponentsInChildren<exSpriteBorder>(true)[0].renderCamera = uiCamera.GetComponent<Camera>();
		this._DestoryTitleObject();
		BootController.QuitBootScene = true;
		// Destroying this object ends any coroutines it still has running.
		this._Quit();
		yield break;
	}
	private void _Quit()
	{
		UnityEngine.Object.Destroy(this.Loading);
		UnityEngine.Object.Destroy(this.Opening);
		UnityEngine.Object.Destroy(this.NetWorkIcon);
		UnityEngine.Object.Destroy(this.m_AgreementDialog.gameObject);
		TextureManager.Releases(this.useMaterials);
		UnityEngine.Object.Destroy(base.gameObject);
	}
	private void _InactiveDialog()
	{
		string[] dialogNames = new string[]
		{
			"DialogAgreement",
			"DialogChargeProtection",
			"DialogConfig",
			"DialogFriend",
			"DialogNetworkError",
			"DialogNetworkNoConnection",
			"DialogOk",
			"DialogSerialInput",
			"DialogWebView"
		};
		for (int i = 0; i < dialogNames.Length; i++)
		{
			string name = dialogNames[i];
			// GameObject.Find returns only active objects, so each dialog that is found is
			// deactivated; those not found are skipped. Afterwards DialogBase's static state is
			// reset.
			GameObject dialog = GameObject.Find(name);
			if (!(dialog == null) && dialog.activeSelf)
			{
				dialog.SetActive(false);
			}
		}
		DialogBase.ResetStaticValues();
	}
	public void CheckTouch()
	{
		TouchPhase phase = TouchPhase.Canceled;
		Vector3 position = Vector3.zero;
		// The ray is always cast from the mouse position, and a miss returns before the touch or
		// mouse phase is read.
		Ray ray = this.openingCamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit raycastHit;
		if (!Physics.Raycast(ray, out raycastHit))
		{
			return;
		}
		// Touch input takes priority. Without a touch, mouse buttons are turned into phases, and
		// m_PrevInputPosition, stored when the button goes down, tells Stationary apart from
		// Moved.
		if (0 < Input.touchCount)
		{
			phase = Input.GetTouch(0).phase;
			position = Input.GetTouch(0).position;
		}
		else if (Input.GetMouseButtonDown(0))
		{
			phase = TouchPhase.Began;
			this.m_PrevInputPosition = Input.mousePosition;
		}
		else if (this.m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0))
		{
			phase = TouchPhase.Stationary;
			position = Input.mousePosition;
		}
		else if (this.m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0))
		{
			phase = TouchPhase.Moved;
			position = Input.mousePosition;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			phase = TouchPhase.Ended;
		}
		// Only Began and Ended are dispatched by tag here; Moved and Stationary have no effect.
		if (phase == TouchPhase.Began)
		{
			ButtonManager hitButton = raycastHit.transform.GetComponent<ButtonManager>();
			if (0 < Input.touchCount)
			{
				this.m_PrevInputPosition = position;
			}
			string tag;
			if ((tag = raycastHit.transform.tag) != null)
			{
				switch (tag)
				{
				case "Button":
				case "ScrollerButton":
					if (hitButton != null)
					{
						this.ButtonCheck(hitButton, "Began", false);
					}
					break;
				case "NonAnimButton":
					if (hitButton != null)
					{
						this.ButtonCheck(hitButton, "Began", true);
					}
					break;
				case "TransparentButton":
					if (hitButton != null)
					{
						hitButton.OnTouchBeganCallBack();
					}
					break;
				case "UIObject":
					break;
				}
			}
		}
		else if (phase == TouchPhase.Ended)
		{
			ButtonManager hitButton = raycastHit.transform.GetComponent<ButtonManager>();
			string tag;
			if ((tag = raycastHit.transform.tag) != null)
			{
				switch (tag)
				{
				case "Button":
					if (hitButton != null)
					{
						this.ButtonCheck(hitButton, "Ended", false);
					}
					break;
				case "NonAnimButton":
					if (hitButton != null)
					{
						this.ButtonCheck(hitButton, "Ended", true);
					}
					break;
				case "ScrollerButton":
					// This call skips the null check, which ButtonCheck does itself.
					this.ButtonCheck(hitButton, "Ended", false);
					break;
				case "TransparentButton":
					if (hitButton != null)
					{
						hitButton.OnTouchEndCallBack();
					}
					break;
				}
			}
		}
	}
	public void ButtonCheck(ButtonManager button, string touchType, bool nonAnim = false)
	{
		if (button != null)
		{
			string a;
			// "Began" plays Press; "Moved" and "Ended" play Release. Each callback runs only if
			// its method is set, and any other touchType is ignored.
			if ((a = touchType) != null)
			{
				if (a == "Began")
				{
					if (button.MethodToInvoke != null)
					{
						button.OnTouchBeganCallBack();
					}
					if (!nonAnim)
					{
						button.StartAnimation("Press");
					}
					return;
				}
				if (a == "Moved")
				{
					if (button.MethodToMoved != null)
					{
						button.OnTouchMoveCallBack();
					}
					if (!nonAnim)
					{
						button.StartAnimation("Release");
					}
					return;
				}
				if (a == "Ended")
				{
					if (button.MethodToEnded != null)
					{
						button.OnTouchEndCallBack();
					}
					if (!nonAnim)
					{
						button.StartAnimation("Release");
					}
					return;
				}
			}
		}
	}
	public void OpenAdvancedDialogEncourage(RegisterModel result)
	{
		if (result.isRecommendedAdvancedUser)
		{
			// The encourage flag is set before the dialog opens.
			AdvancedDialog.m_EncourageFlag = true;
			UIController.OpenDialog("DialogAdvanced", null);
		}
	}
	public void GameStartLineMatching(string userId, FriendListDetailModel detail)
	{
		this.m_InLineMatching = true;
		// Acts as if start had been pressed, which releases _WaitStartGame and CollectRoutine.
		// m_InLineMatching makes StartGame enable the UI immediately.
		this.m_Title.m_StartGame = true;
		FriendIslandController.MoveIsland(userId, detail, false);
	}
}
