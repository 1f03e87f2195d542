/*
 * Runs one shop building through its life cycle: purchase, timed construction, a wrapped "present"
 * state, a tap-to-open ceremony, and then normal use. StartSet or SetBuilding starts construction.
 * Update then runs BuildingCountDown each frame until the item table's WaitTime has passed.
 * BuildingCompletion swaps in the present cover, and a later tap runs OpeningBuilding and the
 * OpenFacility coroutine, which shows the finished sprite. Beside this, the class keeps the
 * building's animations in step with its mirrored orientation, counts door open requests, and
 * toggles advert balloons for the accessory shop.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// shop関連のUIスクリプト 設備建物につけるスクリプト
/// </summary>
public class AmuseBuildingManager : MonoBehaviour
{
	/// <summary>
	/// Orders item ids by UnLockLevel and then by ObjectId, both read from the global item table;
	/// for example, levels 3 and 5 sort by level, while two level-3 items with ids 12 and 7 put id
	/// 7 first.
	/// </summary>
	private class ItemMenuComparer : Comparer<ItemList>
	{
		public override int Compare (ItemList x, ItemList y)
		{
			var p = GameController.sInstance.m_ItemList;
			if (p.Param[(int)x].UnLockLevel == p.Param[(int)y].UnLockLevel) {
				return p.Param[(int)x].ObjectId - p.Param[(int)y].ObjectId;
			} else {
				return p.Param[(int)x].UnLockLevel - p.Param[(int)y].UnLockLevel; 
			}
		}
	}
	
	/// <summary>
	/// Multiplier applied to the table's ExperiencePoint when a finished building is opened, so 5
	/// points in the table grant 50.
	/// </summary>
	private const int EXPERIENCE_INFLATE = 10;
	private const int EXP_STAR_COUNT = 9;
	[SerializeField]
	private exSprite m_ThisSprite;
	[SerializeField]
	public AMUSE_BUILDING_ID m_AmuseBuildingID;
	[SerializeField]
	public ItemList m_ItemListID;
	[SerializeField]
	private GameObject m_UIGetItem;
	
	[SerializeField]
	private exAtlas m_CompletionSpriteAtlas;
	[SerializeField]
	private string m_CompletionSpriteName;
	
	[SerializeField]
	private GameObject m_AdBalloonParent;
	[SerializeField]
	private List<AmuseAdBalloonManager> m_AdBalloons;
	/// <summary>
	/// True between the start of construction and BuildingCompletion; Update only runs the
	/// countdown while this is set.
	/// </summary>
	private bool m_IsBuilding = false;
	public bool IsBuilding {
		get { return m_IsBuilding; }
	}
	/// <summary>
	/// Set when construction finishes and cleared by the opening tap; while set, OnTap opens the
	/// building instead of the shop dialog.
	/// </summary>
	public bool m_HasBuildingCompletion = false;
	public bool HasBuildingCompletion {
		get { return m_HasBuildingCompletion; }
	}
	
	public float m_BuildingFixedTime;                 // 実時間
	public float m_BuildingDeltaTime;                 // 経過時間(デリタイム)
	public float m_BuildingTime;                      // 建物の建設時間
	/// <summary>
	/// Non-zero only while a build is in progress; StartSet treats a non-zero value as a purchased
	/// building to resume, and BuildingCompletion resets it to 0.
	/// </summary>
	public long m_BuildingStartTime;                  // 建物の建設開始時間
	public GameObject[] m_ExpStarList = new GameObject[EXP_STAR_COUNT];
	// 建設中のCover
	public GameObject m_BuildingCover;
	public BuildingCoverAnimationManager m_BuildingCoverAnimationManager;
	public GameObject m_BuildingPresentSprites;
	public GameObject m_BuildingSprites;
	// 建設中の建物画像
	public exSprite m_BuildingIcon;
	
	// アニメオブジェクトリスト
	public List<Animation> m_AnimationObjects = new List<Animation> ();

	/// <summary>
	/// Index-aligned snapshot of m_AnimationObjects local positions, taken by
	/// SetAnimationObjectsDefoultPosition.
	/// </summary>
	private Vector3[] m_AnimationObjectsDefoultPosition;
	
	public Transform m_EntryPoint;
	public Transform m_ThreshouldPoint;
	public Transform m_WorkPoint;
	
	// 移動スピードと開始座標
	float m_Speed = 4.0f;
	private Vector3 m_FromPosition;
	private Vector3 m_MoveNormalized;
	private float m_Remain;
	private bool m_FrontFlag;
	
	private ObjectManager m_ObjManager;
	float m_OnSecUpdateTimer;
	
	/// <summary>
	/// Sprite offset captured once, before the cover first moves it, and restored when the cover is
	/// hidden; m_PrevFlag records that the capture has happened.
	/// </summary>
	Vector2 m_PrevOffset = Vector2.zero;
	bool m_PrevFlag = false;

	/// <summary>
	/// Mirrors the local x of the given transform when this object is flipped by a negative x
	/// scale; for example, (2, 1, 0) becomes (-2, 1, 0). A null transform yields the origin.
	/// </summary>
	private Vector3 _TurnPosition (Transform trans)
	{
		if (trans == null) {
			return Vector3.zero;
		}
		var p = trans.localPosition;
		if (transform.localScale.x < 0) {
			p = Vector3.Scale (p, new Vector3 (-1f, 1f, 1f));
		}
		return p;
	}

	void Reset ()
	{
		m_ThisSprite = GetComponent<exSprite> ();
	}
	
	/// <summary>
	/// 他のクラスからStartを呼ばせるため
	/// </summary>
	public void StartSet ()
	{
		// The offset is captured only on the first call, so a later call made while the cover is
		// shown cannot overwrite the real offset with the cover's (0, 2).
		if (m_ThisSprite != null && !m_PrevFlag) {
			m_PrevOffset = m_ThisSprite.offset;
			m_PrevFlag = true;
		}
		// 購入済みの設備なら
		if (m_BuildingStartTime != 0 || m_HasBuildingCompletion) {
			// A purchased building is rebuilt in its under-construction look: the build time is
			// looked up by the first table entry whose ObjectName matches this GameObject's name.
			PurchaseSet ();
			// アイテム一覧を参照して建物が出来る時間を参照
			var lst = GameController.sInstance.m_ItemList;
			var itemlistid = ItemList.NONE;
			for (int i = 0; i < lst.Param.Length; i++)
				if (lst.Param [i].ObjectName.ToString () == this.name) {
					itemlistid = lst.Param [i].ObjectName;
					break;
				}
			m_BuildingTime = lst.Param [(int)itemlistid].WaitTime; //建物を作るのにかかる時間
			m_IsBuilding = true;
			// 建物が出来上がったら留守になるようにcoverを表示
			SetBuildingCover (true);
			// A finished but unopened building keeps its cover without resuming the construction
			// in CatController.
			if (!m_HasBuildingCompletion)
				CatController.ResumeBuild (gameObject);
		} else {
			// shop表示時にオブジェクトがActiveだったら以降の行は描画対象を非表示にしてComplete
			// 非表示の時は次の行になりCoverを付けて表示
			foreach (Transform i in transform) {
				i.gameObject.SetActive (true);
			}
			// A building that was never purchased loads its finished sprite with the renderer off;
			// Update turns the renderer on once loading ends and the ObjectManager reports ready.
			m_ThisSprite.CancelLoad ();
			m_ThisSprite.SetSprite (m_CompletionSpriteAtlas, m_CompletionSpriteName);
			m_ThisSprite.LoadDynamicSprite (DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
			m_ThisSprite.GetComponent<Renderer> ().enabled = false;
			SetBuildingCover (false);
		}
	}
	
	/// <summary>
	/// 各建物の表示画像などを指定
	/// </summary>
	private void Update ()
	{
		if (m_ThisSprite != null) {
			if (m_ChacheObj == null) { // 初回取得
				m_ChacheObj = GetComponent<ObjectManager> ();
			}
			if (m_ChacheObj != null) {
				var sprtRender = m_ThisSprite.GetComponent<Renderer> ();
				if (m_ThisSprite.IsLoadComplete ()) { // ロード
					// loadしたら
					if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete (m_ThisSprite)) {
						// Only the cover sprite gets a convex MeshCollider;
						// SetBuildingCover(false) makes it non-convex again.
						if (m_ThisSprite.GetNowTextureName () == "BuildingCoverCollider") {
							var col = m_ThisSprite.GetComponent<MeshCollider> ();
							if (col != null) {
								col.convex = true;
							}
						}
					}
					// 非表示かつ準備済みなら表示
					// 座標位置使用時になるべくhideしたくないからenabled使用
					if (sprtRender.enabled == false && m_ChacheObj.IsReady ()) {
						sprtRender.enabled = true;
					}
				}
			}
		}
		if (m_BuildingCover != null && m_BuildingIcon != null) {
			if (m_BuildingCover.activeInHierarchy && m_BuildingIcon.IsLoadComplete ()) {
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete (m_BuildingIcon);
				m_BuildingIcon.GetComponent<Renderer> ().enabled = true;
			}
		}
		// On a friend's island, construction time and balloon updates are frozen, but sprite
		// loading above still finishes.
		if (FriendIslandController.In ()) {
			return;
		}
		//建設中かどうか
		if (m_IsBuilding) {
			BuildingCountDown ();
		}
		m_OnSecUpdateTimer += Time.deltaTime;
		// Runs roughly once per second; the timer resets to 0, so any time beyond one second is
		// dropped.
		if (1f < m_OnSecUpdateTimer)
		{
			m_OnSecUpdateTimer = 0;
			UpdateAccessoryShopAdBalloon();
		}

	}
	
	public void UpdateAccessoryShopAdBalloon()
	{
		// Only the GameObject named after ACCESSORYSHOP shows balloons.
		if (name == ItemList.ACCESSORYSHOP.ToString())
		{
			bool showBalloons = false;
			if (m_IsBuilding || m_HasBuildingCompletion)
			{
				// 建築中は非表示
			}
			else
			{
				if (m_ObjManager == null)
				{
					m_ObjManager = GetComponent<ObjectManager>();
				}
				if ( m_ObjManager.IsFixed() )
				{
					// Balloons appear only when the placed shop is fixed and the stored accessory
					// version is below the release constant.
					showBalloons = PrefsAccessor.GetAccessoryVersion() < EventController.ACCESSORY_NEW_RELEASE_VERSION;
				}
			}
			foreach (var balloon in m_AdBalloons)
			{
				balloon.SetVisible(showBalloons);
			}
		}
	}

	//Tap時に呼ばれる関数
	public void OnTap (Vector3 touchPosition)
	{
		// The first tap after completion runs the opening ceremony; later taps fall through to the
		// accessory shop dialog.
		if (m_HasBuildingCompletion) {
			//建設完了後の処理
			OpeningBuilding ();
		} else {
			if (m_ObjManager == null) {
				m_ObjManager = GetComponent<ObjectManager> ();
			}
			
			if (name == ItemList.ACCESSORYSHOP.ToString ()) {
				AccessoryUtil.OpenAccessoryShopDialog (gameObject);
			}
		}
	}
	
	//TapするとUIが開く
	void SetAmuseDialog ()
	{
	}
	
	//建物建設開始時の処理
	public void SetBuilding ()
	{
		var lst = GameController.sInstance.m_ItemList;
		var itemlistid = ItemList.NONE;
		// Without a break, the last table entry whose name matches this object wins, unlike the
		// loop in StartSet.
		for (int i = 0; i < lst.Param.Length; i++)
			if (lst.Param [i].ObjectName.ToString () == this.name)
				itemlistid = lst.Param [i].ObjectName;

		m_BuildingStartTime = GameController.GetNowTime ();					//開始時間セット
		m_BuildingTime = lst.Param [(int)itemlistid].WaitTime;  //建物を作るのにかかる時間
		m_IsBuilding = true;
	}
	
	//建物建設時のカウントダウン
	private void BuildingCountDown ()
	{
		//建設中のカウントダウン
		m_BuildingDeltaTime = GameController.GetDiffTime (m_BuildingStartTime);
		// Both fields take the same elapsed time; GetBuildingRemainingTime reads the fixed copy.
		m_BuildingFixedTime = GameController.GetDiffTime (m_BuildingStartTime);
		// Moving the start time to now restarts the build, so the full m_BuildingTime must pass
		// again.
		if (m_BuildingDeltaTime < 0) {
			// 時刻を改ざんされていた場合の処置
			m_BuildingStartTime = GameController.GetNowTime ();
		}
		
		if (m_BuildingTime <= m_BuildingDeltaTime) {
			// 建設時間以下になったら建物を表示して建設終了
			BuildingCompletion ();
		}
	}
	
	public int GetBuildingRemainingTime ()
	{
		int ret = 0;
		if (m_IsBuilding) {
			// For example, a 300-second build with 120.5 seconds elapsed gives (int)179.5 = 179;
			// the result is 0 when not building.
			ret = (int)(m_BuildingTime - m_BuildingFixedTime);
		}
		return ret;
	}
	

	/// <summary>
	/// 時間をスキップする関数 
	/// </summary>
	public void SkipTime ()
	{
		if (m_IsBuilding) {
			// Moves the start time back by m_BuildingTime times 10000000 in GetNowTime units. The
			// next BuildingCountDown then measures GetDiffTime from this earlier start against
			// m_BuildingTime and completes the build once the two meet.
			m_BuildingStartTime = GameController.GetNowTime () - (long)m_BuildingTime * 10000000;
		}
	}
	
	/// <summary>
	/// スキップタイム時のログ処理
	/// </summary>
	public void SendSkipTimeActionLog (bool isSkipAll, string useRuby, UseRubyType useRubyType)
	{
		// Logs only while a build is running; isSkipAll is not used.
		if (m_IsBuilding) {
			WebRequest.sInstance.sendSkiptimeActionLog (useRubyType.ToString (), this.name, string.Empty, 1, useRuby);
		}
	}

	/// <summary>
	/// 建築完了処理
	/// </summary>
	private void BuildingCompletion ()
	{
		//カウントダウンリセット
		m_BuildingStartTime = 0;
		// Clearing these makes GetBuildingRemainingTime and the next StartSet treat the building
		// as not under construction.
		m_BuildingDeltaTime = 0.0f;
		m_BuildingFixedTime = 0.0f;
		
		//makeflag戻しておく
		m_IsBuilding = false;
		//建物が出来た状態
		m_HasBuildingCompletion = true;
		//建物が建った時の処理
		SetBuildingCover (true, true);
	}
	
	/// <summary>
	/// 建物タップした時の処理
	/// </summary>
	private void OpeningBuilding ()
	{
		var lst = GameController.sInstance.m_ItemList;
		// Enum.Parse throws if this GameObject's name is not an ItemList member.
		var itemlistid = (ItemList)Enum.Parse (typeof(ItemList), this.name);
		
		PlayerController.AddExperience (lst.Param [(int)itemlistid].ExperiencePoint * EXPERIENCE_INFLATE);

		// 建物表示フラグON
		m_HasBuildingCompletion = false;
		// The flag is cleared before the coroutine starts, so a further tap goes to the normal
		// OnTap branch rather than opening the building twice.
		StartCoroutine (OpenFacility ());
	}

	System.Collections.IEnumerator OpenFacility ()
	{
        TutorialController.OnStartEffect();
        // Touch stays disabled for the 5- and 2-second waits below, about 7 seconds in all, and is
        // restored at the end.
        TouchController.m_TouchableFlag = false;
        TutorialController.sInstance.SetMoveCamera(transform.position + new Vector3(0,3.5f,0), 8f);
        UIController.sInstance.ShowClackerParticle();

        // Pulls the building forward in z while the effect plays; the matching +300 below restores
        // it, so the two moves must stay paired.
        transform.localPosition += new Vector3(0, 0, -300f);

        
        // エフェクト
        GameObject effect = GameObject.Instantiate(GameController.sInstance.m_OpenEffectsPrefab);
        effect .transform.parent = transform ;
        effect.transform.position = transform.position + new Vector3(0f, 3f, 3f);

		SoundManager.SE seID = SoundManager.SE.DRUMROLL;
		SoundManager.GetInstance().Play(seID, -1);

        // The cover and drum roll stay up for 5 seconds before the finished building is revealed.
        yield return new WaitForSeconds(5);
        
        SetBuildingCover (false);
		
		// 完成品の読み込み
		m_ThisSprite.GetComponent<Renderer> ().enabled = false;
		m_ThisSprite.CancelLoad ();
		m_ThisSprite.SetSprite ( m_CompletionSpriteAtlas, m_CompletionSpriteAtlas.GetIndexByName (m_CompletionSpriteName));
		m_ThisSprite.LoadDynamicSprite (DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
        ChildObjectAllActive();

        transform.localPosition += new Vector3(0, 0, 300f);

		UIController.InstantiateParticle (UIController.sInstance.m_ColorfulStarParticle, transform, new Vector3 (0, 0, 5.0f));

		// Hides the effect's child named "Bg" so the revealed building shows through during the
		// last 2 seconds.
		foreach (Transform t in effect.transform)
			if (t.name == "Bg") {
				t.gameObject.SetActive (false);
				break;
			}

		yield return new WaitForSeconds (2);

        UIController.sInstance.HideClackerParticle();
        TouchController.m_TouchableFlag = true;
        UnityEngine.Object.Destroy(effect);
        TutorialController.OnStopEffect();
	}

	#region Animation Control

	string _GetAnimePostfix ()
	{
		// Turned buildings use clips whose names end in "___turn".
		return GetComponent<ObjectManager> ().HasTurned ? "_animation___turn" : "_animation";
	}

	/// <summary>
	/// Does nothing when the clip is missing. Otherwise it rewinds the clip to 0, or hands the
	/// restart to ReStartAnimation, and Sample applies the first pose in the same frame.
	/// </summary>
	void _PlayAndReset (Animation anime, string clipName)
	{
		var clip = anime.GetClip (clipName);
		if (clip == null) {
			return;
		}
		anime.clip = clip;
		var ras = anime.GetComponent<ReStartAnimation> ();
		if (ras == null) {
			anime [clipName].time = 0;
		} else {
			ras.PreStart (clipName);
		}
		anime.Play (clipName);
		anime.Sample ();
	}

	public void ObjectTurn ()
	{
		// 建物回転でアニメーションにも回転反映を考慮したかった
		string post = _GetAnimePostfix ();
		
		// Only animations already playing are restarted with the turned or unturned clip; while
		// building, this list is skipped.
		if (!IsBuilding) {
			foreach (var anim in m_AnimationObjects) {
				if (!anim.isPlaying) {
					continue;
				} else {
					_PlayAndReset (anim, anim.name + post);
				}
			}
		}
		var hasTurned = GetComponent<ObjectManager> ().HasTurned;
		var animationComponents = GetComponentsInChildren<Animation> (true);
		foreach (var anime in animationComponents) {
			var ac = anime.clip;
			if (ac == null) {
				continue;
			}
			// For example, a clip "door" becomes "door___turn" when turned, and "door___turn" goes
			// back to "door" otherwise.
			var name = hasTurned ? ac.name + "___turn" : ac.name.Replace ("___turn", string.Empty);
			
			// エフェクト表示されててアニメーション表示されてるものは動かさないようにへんこう
			if (anime.isPlaying) {
				_PlayAndReset (anime, name);
			} else {
				// Idle animations get the matching clip and pose without starting playback.
				ac = anime.GetClip (name);
				if (ac != null) {
					anime.clip = ac;
					anime.Sample ();
				}
			}
		}
	}
	
	public void SetAnimationObjectsDefoultPosition ()
	{
		// Rebuilt from scratch, so it must be called again if m_AnimationObjects changes size.
		m_AnimationObjectsDefoultPosition = new Vector3 [m_AnimationObjects.Count];
		for (int i = 0; i < m_AnimationObjects.Count; i++)
		{
			m_AnimationObjectsDefoultPosition[i] = m_AnimationObjects[i].transform.localPosition;
		}
	}
	
	/// <summary>
	/// 建物建設が完了した時に子オブジェクトをActiveにする
	/// </summary>
	private void ChildObjectAllActive ()
	{
		
		ObjectManager objManager = this.GetComponent<ObjectManager>();
		
		if (objManager != null)
		{
			for (int i = 0; i < objManager.m_ObjectAllSprite.Count; i++ ) {
				if (objManager.m_ObjectAllSprite[i] != null) {
					objManager.m_ObjectAllSprite[i].gameObject.SetActive(true);
				}
			}
		}
		
		foreach (var item in activateWhenOpen)
		{
			item.SetActive(true);
		}
		// The balloon parent is activated with its balloons hidden; the next once-per-second
		// UpdateAccessoryShopAdBalloon decides whether they show.
		m_AdBalloonParent.SetActive(true);
		foreach (var balloon in m_AdBalloons)
		{
			balloon.SetVisible(false);
		}
	}

	public void SetBuildingFlag (bool flag)
	{
		m_IsBuilding = flag;
	}

	/// <summary>
	/// 店舗で購入後に作成中のCoverを敷き、タッチ無効する
	/// </summary>
	public void PurchaseSet ()
	{
		SetBuildingCover (true);
		// アイテムにコライダがついていて、作業用cover以外はすべて非表示、プレゼント購入時もあるため
		foreach (Transform child in transform) {
			// Only these two named children stay active, so the item's own colliders and
			// decorations are hidden under the cover.
			if (child.name != "CompletionItems" && child.name != "BuildingCover") {
				child.gameObject.SetActive (false);
			}
		}
	}
	
	/// <summary>
	/// 走るアニメーション。
	/// </summary>
	private void LoopWalkAnimation ()
	{
	}
	
	/// <summary>
	/// 帰るアニメーション。
	/// </summary>
	private void LoopBackWalkAnimation ()
	{
	}

	float _GetXScale ()
	{
		var objMgr = GetComponent<ObjectManager> ();
		// Returns -1 for a turned building; it is used to mirror the sprite scale in
		// SetBuildingCover.
		return objMgr.HasTurned ? -1f : 1f;
	}
	
	/// <summary>
	/// 留守中の表示非表示用関数
	/// </summary>
	public void SetBuildingCover (bool visibility, bool isPresent = false)
	{
		if (m_BuildingCover != null) {
				m_BuildingCover.SetActive (visibility);
				m_BuildingIcon.gameObject.GetComponent<Renderer> ().enabled = visibility;
				// isPresent swaps the building sprites for the present sprites, as used by
				// BuildingCompletion.
				m_BuildingPresentSprites.SetActive (isPresent);
				m_BuildingSprites.SetActive (!isPresent);
		}
		
		float xscale = _GetXScale ();
		if (visibility) {
			if (m_ThisSprite != null && !m_PrevFlag) {
				m_PrevOffset = m_ThisSprite.offset;
				m_PrevFlag = true;
			}
			// The cover sprite is drawn at 3 times the finished sprite's scale (0.09 against
			// 0.03), shifted by offset (0, 2).
			m_ThisSprite.offset = new Vector2 (0, 2);
			m_ThisSprite.scale = new Vector2 (0.09f * xscale, 0.09f);
			
			m_ThisSprite.CancelLoad ();
			SpriteUtility.SetSpriteFromName (m_ThisSprite, "BuildingCoverCollider");
			m_ThisSprite.LoadDynamicSprite (DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
			// The renderer is turned off after each sprite swap; Update re-enables it when the new
			// sprite has finished loading.
			m_ThisSprite.GetComponent<Renderer> ().enabled = false;
		} else {
			if (m_PrevFlag) {
				m_ThisSprite.offset = m_PrevOffset;
			}
			m_ThisSprite.scale = new Vector2 (0.03f * xscale, 0.03f);
			
			m_ThisSprite.CancelLoad ();
			m_ThisSprite.SetSprite (m_CompletionSpriteAtlas, m_CompletionSpriteName);
			m_ThisSprite.LoadDynamicSprite (DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
			m_ThisSprite.GetComponent<Renderer> ().enabled = false;
			var col = m_ThisSprite.GetComponent<MeshCollider> ();
			if (col != null) {
				col.convex = false;
			}
		}
	}
	
	#endregion
	
	#region Obstacle opening processing
	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;
	
	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;
	
	/// <summary>
	/// Counts outstanding OpenDoor calls; the doors close only when every open has been matched by
	/// a close.
	/// </summary>
	private int m_OpenDoorRequestCount = 0;
	
	public void OpenDoor ()
	{
		m_CloseDoorObjects.ForEach (o => o.SetActive (false));
		m_OpenDoorObjects.ForEach (o => o.SetActive (true));
		++m_OpenDoorRequestCount;
	}
	
	public void CloseDoor ()
	{
		// Clamping keeps extra CloseDoor calls from going negative; for example, two opens and one
		// close leave the count at 1, so the doors stay open.
		m_OpenDoorRequestCount = Mathf.Clamp (m_OpenDoorRequestCount - 1, 0, Int32.MaxValue);
		
		if (m_OpenDoorRequestCount == 0) {
			m_CloseDoorObjects.ForEach (o => o.SetActive (true));
			m_OpenDoorObjects.ForEach (o => o.SetActive (false));
		}
	}
	
	/// <summary>
	/// Forces the closed look and forgets any pending open requests.
	/// </summary>
	public void ResetDoor ()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach (o => o.SetActive (true));
		m_OpenDoorObjects.ForEach (o => o.SetActive (false));
	}
	
	#endregion
	
	[SerializeField]
	private GameObject[] activateWhenOpen;
	/// <summary>
	/// Cached by Update on its first pass; it can refer to the same component as m_ObjManager.
	/// </summary>
	private ObjectManager m_ChacheObj;
}
