/*
 * Runs one ordered line of tutorials from a TutorialList. TutorialStart resumes at the saved entry
 * or at a name passed in. _NextTutorial advances the index, saves progress and creates the
 * TutorialBase for that entry. _StartTutorialInternal then waits for boot, news, delay and dialogs
 * before BaseSetup runs it. A finished tutorial calls CompleteTutorial to move on, a locked one
 * sits in WAITING_LVUP until OnLevelUp, and the line owns lazily made UI and game arrows and a
 * highlight box, which TutorialArrow and TutorialUIBox re-parent onto targets and back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialLine : MonoBehaviour
{
	[SerializeField]
	public TutorialList tutorialList;
	[SerializeField]
	public bool IsEnableInFriendIsland = false;
	
	public string GetLineName()
	{
		return tutorialList.name;
	}

	public bool hasTutorial(string tutorialName)
	{
		// Returns true also once the whole line has ended, not only when the name is still to
		// come.
		if (IsEnded())
		{
			return true;
		}

		TutorialList.InnerClass[] tutorials = this.tutorialList.Param;
		// Only the current entry and the ones after it count; a name earlier in the list gives
		// false.
		if(tutorials[m_CurrentTutorialIndex].Name == tutorialName)
		{
			return true;
		}

		for (int i= m_CurrentTutorialIndex + 1; i < tutorials.Length; ++i)
		{
			TutorialList.InnerClass t = tutorials[i];
			if (t.Name == tutorialName)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when the name is not at or after the current index, so a name already passed and a name
	/// absent from the list both count as ended.
	/// </summary>
	public bool IsTutorialEnd(string tutorialName)
	{
		if (IsEnded())
		{
            return true;
		}

		TutorialList.InnerClass[] tutorials = this.tutorialList.Param;

		if(tutorials[m_CurrentTutorialIndex].Name == tutorialName)
		{
			return false;
		}

		for (int i= m_CurrentTutorialIndex + 1; i < tutorials.Length; ++i)
		{
			TutorialList.InnerClass t = tutorials[i];

			if (t.Name == tutorialName)
			{
				return false;
			}
		}
		return true;
	}
	public bool IsEnded()
	{
		// Ended once the index is on the last entry or past it and no tutorial is running, e.g.
		// with 5 entries, index 4 and currentTutorial null.
		return m_CurrentTutorialIndex+1 >= tutorialList.Param.Length && currentTutorial == null;
	}

	[SerializeField]
	private GameObject uiArrowPrefab;
	[SerializeField]
	private GameObject gameArrowPrefab;
	
	private TutorialArrow uiArrow = null;
	private TutorialArrow gameArrow = null;
	/// <summary>
	/// Created on first use and cached; OnDestroy destroys the cached instance's object.
	/// </summary>
	public TutorialArrow GetUIArrow()
	{
		if (uiArrow == null)
		{
			uiArrow = TutorialArrow.Create(transform, uiArrowPrefab);
		}
		return uiArrow;
	}

	public TutorialArrow GetGameArrow()
	{
		if (gameArrow == null)
		{
			gameArrow = TutorialArrow.Create(transform, gameArrowPrefab);
		}
		return gameArrow;
	}
	[SerializeField]
	public TutorialUIBoxObject m_UIBoxPrefab;
	private TutorialUIBox m_UIBox = null;
	/// <summary>
	/// Lazily created and cached the same way as the arrows.
	/// </summary>
	public TutorialUIBox GetUIBox()
	{
		if (m_UIBox == null)
		{
			m_UIBox = TutorialUIBox.Create(transform, m_UIBoxPrefab);
		}
		return m_UIBox;
	}

	// 上を向いた矢印でターゲットを指し示す
	public GameObject ActiveUIArrow(Vector3 pos, Quaternion rotate, Transform parent = null)
	{
		return GetUIArrow().Active(pos, rotate, parent);
	}
	public GameObject ActiveUIArrow(Vector3 pos, Transform parent = null)
	{
		return GetUIArrow().Active(pos, Quaternion.identity, parent);
	}
	public TutorialUIBoxObject ActiveUIBox(Vector3 pos, Quaternion rotate, Vector2 scale, Color color, Transform parent)
	{
		return GetUIBox().Active(pos, rotate, scale, color, parent);
	}
	public void DeactiveUIArrow()
	{
		GetUIArrow().Deactive();
	}

	//ゲームビュー下を指してカメラを向かせる
	public void ActiveGameArrow(Vector3 pos, Quaternion rotate, Transform parent = null)
	{
		GetGameArrow().Active(pos, rotate, parent);
	}
	public void ActiveGameArrow(Vector3 pos, Transform parent = null)
	{
		GetGameArrow().Active(pos, Quaternion.identity, parent);
	}
	public void DeactiveGameArrow()
	{
		GetGameArrow().Deactive();
	}

	public void DeactiveUIBox()
	{
		GetUIBox().Deactive();
	}

	public Transform ActiveArrowOnShopButton()
	{
		GameObject button = UIController.sInstance.m_ShopBadges[0].badge.gameObject;
		// The arrow is parented to the badge's parent at local offset (-120, 120, -2), and that
		// parent is returned so the caller can follow the target.
		GameObject arrow = ActiveUIArrow(new Vector3(-120, 120, -2), button.transform.parent);
		TutorialArrowObject arrowObj = arrow.GetComponentInChildren<TutorialArrowObject>();
		if(arrowObj != null)
		{
			arrowObj.OnShopButton = true;
		}
		return button.transform.parent;
	}

	public void ActiveArrowOnField(Vector3 position)
	{
		// No parent is passed, so the offset (0, 3, -5) is added to a world position and the arrow
		// sits under this line's transform.
		ActiveGameArrow(position + new Vector3(0, 3f, -5f));
	}
	
	public void ActiveArrowOnField(Transform parent, Vector3 offset)
	{
		// Here the same offset plus the caller's offset is a local position under parent.
		ActiveGameArrow(new Vector3(0, 3f, -5f) + offset, parent);
	}

	/// <summary>
	/// FACILITY and EVENT_FACILITY are handled in ActiveArrowOnPopupItem before this is reached;
	/// any unlisted type returns null.
	/// </summary>
	public GameObject _GetPopup(Tutorial.PopupType type)
	{
		switch (type)
		{
		case Tutorial.PopupType.HARVEST:
			return UIController.sInstance.m_HarvestPopUp;
		case Tutorial.PopupType.ANIMAL:
			return UIController.sInstance.m_AnimalPopUp;
		case Tutorial.PopupType.TREE:
			return UIController.sInstance.m_TreePopUp;
		case Tutorial.PopupType.AX:
			return UIController.sInstance.m_AXPopUp.gameObject;
		case Tutorial.PopupType.PICKAXE:
			return UIController.sInstance.m_PickaxPopUp.gameObject;
		case Tutorial.PopupType.FLOWERBED:
			return UIController.sInstance.m_FlowerBedPopUp;
		case Tutorial.PopupType.EXPLORER:
			return UIController.sInstance.m_ExplorerPopUp;
		}
		return null;
	}

	public Transform ActiveArrowOnPopupItem(Tutorial.PopupType type, string itemName)
	{
		if(type == Tutorial.PopupType.FACILITY)
		{
			Transform facilityItem = TutorialUtility.GetFacilityItem(itemName);
			ActiveUIArrow(Vector3.up * 110, facilityItem);
			return facilityItem;
		}
		else if(type == Tutorial.PopupType.EVENT_FACILITY)
		{
			Transform eventFacilityItem = TutorialUtility.GetEventFacilityItem(itemName);
			ActiveUIArrow(Vector3.up * 110, eventFacilityItem);
			return eventFacilityItem;
		}
		
		// A null result means the popup or its named child was not found, and no arrow was shown.
		return _ActiveArrowOnPopupItem(_GetPopup(type), itemName);
	}
	
	
	public void ActiveArrowOnFacilityPopupCookButton()
	{
		var facilityUI = ProcessingFacilityUI.sInstance;
		Transform button = facilityUI.m_Info.m_GoodsInfromation.transform.FindChild("CookButton");
		ActiveUIArrow(Vector3.up * 110, button);
	}

	private Transform _ActiveArrowOnPopupItem(GameObject popup, string itemName)
	{
		if (popup == null)
		{
			return null;
		}
	
		// Transform.Find matches a direct child name or a slash-separated path below the popup.
		Transform item = popup.transform.Find(itemName);
		if (item == null)
		{
			return null;
		}
		//UI用の矢印を出す
		ActiveUIArrow(new Vector3(0, 100, -5f), item);
		return item;
	}
	
	public void ActiveArrowOnAssistButtonDecide()
	{
		Transform button = ObjectMoveAssistButtons.sInstance.GetDecideTransform();
		// Flipped 180 degrees about Z and placed 100 units below the decide button.
		ActiveUIArrow(new Vector3(0f, -100f, -0.5f), Quaternion.Euler(0f, 0f, 180f), button);
	}
	
	
	/// <summary>
	/// Returns a fresh arrow that is not cached, so OnDestroy does not clean it up; the caller owns
	/// it.
	/// </summary>
	public TutorialArrow InstantiateUIArrow(Transform defaultParent)
	{
		return TutorialArrow.Create(defaultParent, uiArrowPrefab);
	}

	private static System.Type _GetTutorialType(string name)
	{
		//チュートリアルの親フォルダの名前は「Tutorial_」になっているはず
		return Util.GetType("Tutorial_" + name);
	}
	public const string QUIT_TUTORIAL = "[Quit]";

	/// <summary>
	/// Returns true when the line is already quit, or when any entry up to the resumed one has
	/// AkindoShopOpen of 0 or more; starting from the first entry returns false.
	/// </summary>
	public bool TutorialStart(TutorialController controller, string _sub = "")
	{
		this.controller = controller;
		TutorialList.InnerClass[] tutorials = this.tutorialList.Param;

		//指定されたタイトルのチュートリアルを読む


		string tutorialName = string.Empty;
		
		//引数から遊ぶチュートリアルを決める
		if(string.IsNullOrEmpty(_sub))
		{
			//呼び出されたところから来なかったとき
			//セーブデータからチュートリアル名を受け取る
			tutorialName = TutorialSaveManager.GetCurrentTutorialName(GetLineName());
		}
		else
		{
			//チュートリアル終了時に、次のチュートリアルを遊びたい時
			//終了時に渡して来た次のチュートリアル名を使う
			tutorialName = _sub;
		}
		
		if(tutorialName == QUIT_TUTORIAL)
		{
			// Puts the index past the last entry so IsEnded holds before the component is
			// destroyed.
			m_CurrentTutorialIndex = tutorials.Length;
			_Quit();
			return true;
		}
		
		if(string.IsNullOrEmpty(tutorialName))
		{
			//セーブデータが帰ってこんかったらはじめのチュートリアルから

			//初めのチュートリアル
			//0からはじめる
			_StartFirstTutorial();
			return false;
		}

		bool ResultKingdomFlag = false;
		int saveProgress = 0;
		//戻ってきた名前から始める
		m_CurrentTutorialIndex = -1;
		// The flag is ORed before the name test, so it covers entries up to and including the
		// match; if nothing matches it covers every entry, the index stays -1 and the line starts
		// at entry 0 with progress 0.
		for (int i = 0; i < tutorials.Length; ++i)
		{
			TutorialList.InnerClass t = tutorials[i];
			ResultKingdomFlag |= (t.AkindoShopOpen >= 0);
			if(t.Name != tutorialName)
			{
				continue;
			}

			//指定したチュートリアルを含んでいる可能性のある作成済みのチュートリアルファイルも含めた全体から、指定したチュートリアルのインデックス番号を見つける
			m_CurrentTutorialIndex = i - 1;
			// Can be -1 when no sub state was saved; the value is passed unchanged to BaseSetup.
			saveProgress = TutorialSaveManager.GetCurrentTutorialSubState(GetLineName());

			break;
		}

		//以降、中断位置から遊ぶ
		_NextTutorial(saveProgress);

		return ResultKingdomFlag;
	}

	private IEnumerator DebugStartTutorial(TutorialBase tutorial)
	{
		currentTutorial = tutorial;
		currentTutorial.Initialize(this);
		yield return new WaitForSeconds(1.0f);
		currentTutorial.BaseSetup(0);
	}

	private void _StartFirstTutorial()
	{
		m_CurrentTutorialIndex = -1;
		_NextTutorial(0);
        
	}

	/// <summary>
	/// The argument is not used; whichever tutorial is current is cleared and the next entry starts
	/// with progress 0.
	/// </summary>
	public void CompleteTutorial(TutorialBase tutorial)
	{
		currentTutorial = null;
		_NextTutorial(0);
	}
	
	private void _Quit()
	{
		// Destroys only this component, after 0.2 s, which then triggers OnDestroy.
		Destroy(this, 0.2f);
	}
	
	private void OnDestroy()
	{
		//自分が処理したチュートリアル
		TutorialController.QuitTutorialLine(this);
		
		if (uiArrow != null)
		{
			// The arrows may be parented under UI targets elsewhere, so their objects are
			// destroyed explicitly rather than left to this object's hierarchy.
			Destroy(uiArrow.arrow);
		}
		if (gameArrow != null)
		{
			Destroy(gameArrow.arrow);
		}
		if (m_UIBox != null && m_UIBox.m_Box != null)
		{
			Destroy(m_UIBox.m_Box.gameObject);
		}
	}
	
	private void _NextTutorial(int progress)
	{
		TutorialList.InnerClass[] tutorials = this.tutorialList.Param;
		//遊び切った？
		if (m_CurrentTutorialIndex+1 >= tutorials.Length)
		{
			//次がないよ
			TutorialSaveManager.SetCurrentTutorialName(GetLineName(), TutorialLine.QUIT_TUTORIAL);
			// Saving QUIT_TUTORIAL first makes a later TutorialStart go straight to _Quit.
			_Quit();
			return;
		}
		
		//次のチュートリアル確認
		m_CurrentTutorialIndex++;

		//次のチュートリアルがに行くよ
		TutorialList.InnerClass nextTutorial = tutorials[m_CurrentTutorialIndex];

		//求められたチュートリアルの状態が、訪問している島と違うホームか友達の島ならば、中断する
		if(nextTutorial.MapType != ((int)PlayerController.sInstance.GetMapType()))
		{
			// On a map type mismatch the index stays advanced, nothing is saved and no tutorial is
			// created, so currentTutorial keeps its previous value.
			Debug.LogWarning("@@@@ " + nextTutorial.Name);
			return;
		}

		//セーブデータ設定
		TutorialSaveManager.SetCurrentTutorialSubState(GetLineName(), 0);
		TutorialSaveManager.SetCurrentTutorialName(GetLineName(), nextTutorial.Name);
		
		//現在のテュートリアルのステートを初期化する
		currentTutorial = TutorialBase.CreateFromParam(nextTutorial);
		currentTutorial.transform.parent = this.transform;
		currentTutorial.Initialize(this);
		
		//条件を満たしていればチュートリアルの始める準備を開始開始
		if (_Unlocked())
		{
			//チュートリアル開始時にリソース消費
			TutorialController.sInstance.UpdateResource(nextTutorial.Name);
			
			//チュートリアルを始める
			_StartTutorial(progress);
		}
		else
		{
			//条件未達成だから、WAITING_LVUPステートにする
			currentTutorial.CurrentState = TutorialBase.State.WAITING_LVUP;
		}
	}
	
	/// <summary>
	/// Equal levels count as unlocked; currentTutorial must already be set, as _NextTutorial
	/// ensures.
	/// </summary>
	private bool _Unlocked()
	{
		//解放Lv.に達するまでは終了
		return currentTutorial.UnlockLevel <= PlayerController.GetDummyLevel();
	}

	private void _StartTutorial(int progress)
	{
		StartCoroutine(_StartTutorialInternal(progress));
	}
	
	public static void ResetStaticValues()
	{
		// Restores the defaults below; StopTutorialByNews starts true, so tutorials wait until
		// other code clears it.
		StopTutorial = false;
		StopTutorialByNews = true;
	}

	public static bool StopTutorial = false;
	public static bool StopTutorialByNews = true;
	private IEnumerator _StartTutorialInternal(int progress)
	{
		// Skipped entirely while in a friend's island.
		while (StopTutorialByNews && !FriendIslandController.In())
		{
			// チュートリアルによるニュースストップ情報更新が安定するまで次へ進まない
			yield return null;
		}

		float abortCount = 0f;

		// Holds while StopTutorial is set or the boot scene has not quit; abortCount grows only
		// after boot, so a StopTutorial left set blocks for about 5 s past boot before it is
		// cleared.
		while (StopTutorial || !BootController.QuitBootScene)
		{
			if (BootController.QuitBootScene)
			{
				abortCount += Time.deltaTime;
			}
			
			if (abortCount > 5.0f)
			{
				StopTutorial = false;
			}
			yield return null;
		}

		//開始までに待ち時間がある場合待つ
		if (currentTutorial.Delay > 0)
		{
			yield return new WaitForSeconds(currentTutorial.Delay);
		}
		
		if (currentTutorial.Name == "VisitFriendIsland" || currentTutorial.Name == "SuggestDecoration")
		{
			// ダイアログが終わるのを待たない
			// 待つと遷移後の状態を基準に判定してしまうため
		}
		else
		{
			// No dialog may show for 0.3 s in a row; any frame with a dialog resets the count,
			// e.g. a dialog closing at 2 s delays the start to about 2.3 s.
			float unvisible = 0f;
			float limit = 0.3f;
			
			while (unvisible < limit)
			{
				if (Singleton<DialogManager>.I.IsShowingDialog()) {
					unvisible = 0f;
				}
				else
				{
					unvisible += Time.deltaTime;
				}
				// WaitForSeconds(0) resumes on a later frame, so the loop advances once per frame.
				yield return new WaitForSeconds(0);
			}
		}

		//ダイヤログなどのイベントが発生していなければチュートリアルステートにする
		currentTutorial.BaseSetup(progress);
	}

	public void OnLevelUp()
	{
		if (currentTutorial == null)
		{
			return;
		}
		
		//待ってないならほかのチュートリアル
		if (currentTutorial.CurrentState != TutorialBase.State.WAITING_LVUP
		    || !_Unlocked())
		{
			return;
		}
		
		// A start after a level up always uses progress 0, not the saved sub state.
		currentTutorial.CurrentState = TutorialBase.State.INITIALIZED;
		Debug.Log("Error currentTutorial.Name " + currentTutorial.Name);
		_StartTutorial(0);
	}
	
	public TutorialBase CurrentTutorial { get { return currentTutorial; }}
	public TutorialController Controller { get { return controller; }}

	/// <summary>
	/// Read from entry 0 of the list only.
	/// </summary>
	public MAP_TYPE mapType {get{return (MAP_TYPE)tutorialList.Param[0].MapType;}}//チュートリアルの種類

	TutorialBase currentTutorial;
	/// <summary>
	/// Index into tutorialList.Param of the entry in play; TutorialStart sets it one before the
	/// target so _NextTutorial steps onto it.
	/// </summary>
	int m_CurrentTutorialIndex = 0 ;
	TutorialController controller;
}

/// <summary>
/// Keeps one arrow instance and its prefab, so Active can rebuild the arrow if its object was
/// destroyed along with a former parent.
/// </summary>
public class TutorialArrow
{
	public static TutorialArrow Create(Transform defaultParent, GameObject prefab)
	{
		TutorialArrow arrow = new TutorialArrow();
		arrow.defaultParent = defaultParent;
		arrow.arrow = UnityEngine.Object.Instantiate(prefab);
		arrow.arrowObject = arrow.arrow.GetComponentInChildren<TutorialArrowObject>();
		arrow.m_prefab = prefab;
		return arrow;
	}

	public GameObject Active(Vector3 pos, Quaternion rotate, Transform parent = null)
	{
		// Unity's overloaded null check is true for a destroyed object, so an arrow destroyed with
		// a target it was parented to is instantiated again here.
		if (arrow == null && m_prefab != null)
		{
			arrow = UnityEngine.Object.Instantiate(m_prefab);
			arrowObject = arrow.GetComponentInChildren<TutorialArrowObject>();
		}
		// Called after any re-creation, so it acts on the live arrow.
		arrowObject.Reset();
		// With a parent, pos is local to it; without one, pos is a world position and the arrow
		// goes back under defaultParent.
		if (parent != null)
		{
			arrow.transform.parent = parent;
			arrow.transform.localPosition = pos;
		}
		else
		{
			//矢印の親を既定の親に設定
			arrow.transform.parent = defaultParent;
			arrow.transform.position = pos;
		}

		// Scale is reset to one and rotation set locally, so both are relative to the new parent.
		arrow.transform.localScale = Vector3.one;
		arrow.transform.localRotation = rotate;
		arrow.SetActive(true);
		return arrow;
	}
	public void Deactive()
	{
		if(arrow != null)
		{
			//矢印の親をデフォルトの親に戻す
			arrow.transform.parent = defaultParent;
			// Moving it out first keeps the hidden arrow from being destroyed along with the
			// target's hierarchy.
			arrow.SetActive(false);
		}
	}

	public Transform defaultParent;
	public GameObject arrow;
	public TutorialArrowObject arrowObject;
	private GameObject m_prefab = null;
}

/// <summary>
/// Same pattern as TutorialArrow for the highlight box, with the border color and size applied on
/// each Active call.
/// </summary>
public class TutorialUIBox
{
	public Transform m_DefaultParent;
	public TutorialUIBoxObject m_Box = null;
	private TutorialUIBoxObject m_Prefab = null;

	public static TutorialUIBox Create(Transform defaultParent, TutorialUIBoxObject prefab)
	{
		TutorialUIBox box = new TutorialUIBox();
		box.m_DefaultParent = defaultParent;
		box.m_Box = UnityEngine.Object.Instantiate(prefab);
		box.m_Prefab = prefab;
		return box;
	}
		
	public TutorialUIBoxObject Active(Vector3 pos, Quaternion rotate, Vector2 scale, Color color, Transform parent)
	{
		m_Box.Reset();
		
		if (m_Box == null && m_Prefab != null)
		{
			m_Box = UnityEngine.Object.Instantiate(m_Prefab);
		}
		if (parent != null)
		{
			m_Box.transform.parent = parent;
			m_Box.transform.localPosition = pos;
		}
		else
		{
			m_Box.transform.parent = m_DefaultParent;
			m_Box.transform.position = pos;
		}

		m_Box.transform.localScale = Vector3.one;
		m_Box.transform.localRotation = rotate;
		// The scale argument sets the border's width and height, not the transform scale.
		m_Box.SetBorderColor(color);
		m_Box.SetBorderScale(scale);
		m_Box.gameObject.SetActive(true);
		return m_Box;
	}
	public void Deactive()
	{
		m_Box.transform.parent = m_DefaultParent;
		m_Box.gameObject.SetActive(false);
	}
}
