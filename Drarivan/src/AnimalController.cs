/*
 * Spawns moles, crabs, butterflies and the event mole variant on the island map, and caps how many
 * of each may exist at once. Update runs only above level 4 and outside a friend's island. Once
 * per accumulated second it rolls spawn attempts, and it slowly raises per-species pool allowances
 * from elapsed play time. Each Appear method compares its container's child count against that
 * allowance, places a new instance on a free map coordinate or near a flower bed, and parents it
 * to the container. Decrement methods lower an allowance again.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class AnimalController : MonoBehaviour {

	/// <summary>
	/// Set in Awake; the last AnimalController to wake is the one other code reaches.
	/// </summary>
	public static AnimalController sInstance;
	
	public MoleAnimationManager m_Mole;
	public MoleAnimationManager m_BigMole;
	public CrabAnimationManager m_Crab;
	public CrabAnimationManager m_BigCrab;
	public ButterflyAnimationManager m_Butterfly;
	public FunassyiMoleAnimationManager m_FunassyiMole;
	public FunassyiMoleAnimationManager m_BigFunassyiMole;

	public Transform m_BeachBg;
	public Transform m_GrassSeaBg;
	public Transform m_FlowerBedBox;

	public float m_ButterFlyLastSpawnTime = 0.0f;
	public float m_FunassyiMoleLastSpawnTime = 0.0f;
	
	private float m_DeltaTime = 0;
	private float m_MoleSpawnTime = 60f;
	private float m_CrabSpawnTime = 180f;
	/// <summary>
	/// Pool counts are the current allowance of live instances. Add counts record how many spawn
	/// intervals have already been credited.
	/// </summary>
	private int m_MolePoolCount = 0;
	private int m_CrabPoolCount = 0;
	private int m_FunassyiMolePoolCount = 0;
	private int m_MoleAddCount = 0;
	private int m_CrabAddCount = 0;
	private int m_FunassyiMoleAddCount = 0;
	private int m_PoolLimit = 5;
	
	/// <summary>
	/// 10% chance. Update also uses it to gate ordinary mole attempts, not only big ones.
	/// </summary>
	private float m_BigMoleRate = 10 / 100f;
	private float m_BigCrabRate = 10 / 100f;
	
	public Transform m_MoleBox;
	public Transform m_CrabBox;
	public Transform m_ButterflyBox;
	public Transform m_FunassyiMoleBox;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		sInstance = this;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		if (4 < PlayerController.GetLevel() &&
		    false == FriendIslandController.In())
		{
			// Accumulates frame time so spawn rolls happen about once per second, whatever the
			// frame rate.
			m_DeltaTime += Time.deltaTime;
			
			if (1f < m_DeltaTime)
			{
				// Moles, crabs and the event mole only try to appear on the first map; butterflies
				// appear on any map.
				bool first = PlayerController.I.IsFirstMap();
				
				if (UnityEngine.Random.value < m_BigMoleRate) {
					if (first == true) {
						AppearMole ();
					}
				}
				
				if (UnityEngine.Random.value < m_BigCrabRate) {
					if (first == true) {
						AppearCrab ();
					}
				}

				if (IsApperButterflyEnable() == true) {
					AppearButterfly();
				}

				if(IsApperFunassyiMoleEnable() == true){
					if (first == true) {
						AppearFunassyiMole();
					}
				}
				
				// Reset to zero instead of subtracting 1, so any time beyond one second is
				// dropped.
				m_DeltaTime = 0;
			}

			// spawnＴｉｍeのインターバルを開けます.
			if ((int)(Time.time / m_MoleSpawnTime) > m_MoleAddCount)
			{
				++m_MoleAddCount;
				
				if (m_PoolLimit > m_MolePoolCount)
					++m_MolePoolCount;
			}
			
			if ((int)(Time.time / m_CrabSpawnTime) > m_CrabAddCount)
			{
				++m_CrabAddCount;
				
				if (m_PoolLimit > m_CrabPoolCount)
					++m_CrabPoolCount;
			}
			
			// The event mole's interval and cap come from FunassyiSettings rather than this
			// class's fields.
			if ((int)(Time.time / FunassyiSettings.FUNASSYIMOLE_REAPPER_TIME) > m_FunassyiMoleAddCount)
			{
				++m_FunassyiMoleAddCount;
				
				if (FunassyiSettings.MAX_FUNASSYIMOLE_COUNT > m_FunassyiMolePoolCount)
					++m_FunassyiMolePoolCount;
			}
		}
	}

	/// <summary>
	/// Appears the mole.
	/// </summary>
	public void AppearMole()
	{
		// Live moles are counted as children of m_MoleBox, so the box must hold only spawned
		// moles.
		int childCount = m_MoleBox.childCount;

		// 現在なっている数 
		if (childCount >= m_MolePoolCount)
			return;
		
		// If no transient coordinate is free, the attempt is skipped.
		List<Vector2Int> freeSpace = MapController.sInstance.GetTransientPuttableCoords(true);

		if (freeSpace.Count < 1)
			return;
		
		// モグラ追加.
		bool bBigMole =
			UnityEngine.Random.value < m_BigMoleRate &&
				PlayerController.GetLevel() >= 10 &&
					m_MoleBox.FindChild("BigMole(Clone)") == null;
		
		MoleAnimationManager mole =
			Instantiate(bBigMole == false ? m_Mole : m_BigMole);
		
		mole.transform.parent = m_MoleBox;
		
		Vector2Int coord = freeSpace[UnityEngine.Random.Range(0, freeSpace.Count)];
		// Registers the coordinate with the map, so later free-space queries leave it out.
		MapController.sInstance.RegisterTransientCoords(coord, mole);

		Vector3 pos = MapController.sInstance.GetPositionByCoord(coord);
		// Lowers the sprite (big ones further) and adds the tile's y to z so that tiles higher on
		// screen sit further back. Example: pos (2, 1, 0) becomes (2, 0.7, 1.1) for a normal mole.
		mole.transform.localPosition = pos + new Vector3(0, bBigMole == false ? -0.3f : -0.8f, pos.y + 0.1f);
		mole.m_Coord = coord;
	}

	/// <summary>
	/// Checks run in order, and the first failing one returns false: event active, under the
	/// concurrent cap, reappear time elapsed since m_FunassyiMoleLastSpawnTime, under the per-term
	/// count, then a random roll.
	/// </summary>
	private bool IsApperFunassyiMoleEnable()
	{
		// イベントが終了しているなら、出現しない.
		if(EventController.IsFunassyiPearEventEnable() == false){
			return false;
		}

		// 巡回中の個数(現在プール済+出現済)
		if( FunassyiSettings.MAX_FUNASSYIMOLE_COUNT <= m_FunassyiMoleBox.childCount){
			return false;
		}
		
		// プールが空いた瞬間にすぐ出現しないとか、出現場所の都合で出現しないとか.
		if(Time.time - m_FunassyiMoleLastSpawnTime < FunassyiSettings.FUNASSYIMOLE_REAPPER_TIME){
			return false;
		}

		// 既定回数以上現れている.
		if(FunassyiSettings.MAX_FUNASSYIMOLE_COUNT_IN_TERM <= FunassyiSettings.I.GetFunassyiMoleDayCount()){
			return false;
		}

		// 確率で出現するか算出
		if (UnityEngine.Random.value < FunassyiSettings.FUNASSYIMOLE_APPER_RATE) {
				return true;
		}
		return false;
	}


	/// <summary>
	/// Appears the funassyimole.
	/// </summary>
	public void AppearFunassyiMole()
	{
		// Same flow as AppearMole, except the big-variant roll happens before the free-space
		// check.
		int childCount = m_FunassyiMoleBox.childCount;
		
		// 現在なっている数 
		if (childCount >= m_FunassyiMolePoolCount)
			return;

		bool bBigFuanssyiMole =
			UnityEngine.Random.value < FunassyiSettings.FUNASSYIBIGMOLE_APPER_RATE &&
				PlayerController.GetLevel() >= 10 &&
					m_FunassyiMoleBox.FindChild("BigFunassyiMole(Clone)") == null;
		
		List<Vector2Int> freeSpace = MapController.sInstance.GetTransientPuttableCoords(true);
		if (freeSpace.Count > 0)
		{
			FunassyiMoleAnimationManager mole =
				Instantiate(bBigFuanssyiMole == false ? m_FunassyiMole : m_BigFunassyiMole);

			mole.transform.parent = m_FunassyiMoleBox;

			Vector2Int coord = freeSpace[UnityEngine.Random.Range(0, freeSpace.Count)];
			MapController.sInstance.RegisterTransientCoords(coord, mole);

			Vector3 pos = MapController.sInstance.GetPositionByCoord(coord);
			mole.transform.localPosition = pos + new Vector3(0, bBigFuanssyiMole == false ? -0.3f : -0.8f, pos.y + 0.1f);
			mole.m_Coord = coord;
		}
	}

	/// <summary>
	/// Call From FunassyiMoleAnimationManager.
	/// </summary>
	public void DecrementFunassyiMoleCount()
	{
		// Lowers the allowance instead of freeing a slot. Update raises it again only at the next
		// interval boundary.
		--m_FunassyiMolePoolCount;
	}

	/// <summary>
	/// Same ordered gate as the event mole, but a player at or below the seed threshold always
	/// passes, skipping the random roll.
	/// </summary>
	private bool IsApperButterflyEnable(){
		//チュートリアル中だったら蝶々が出ない.
		if(false == TutorialController.IsTutorialEnd("SearchSeed")){
			return false;
		}

		// 巡回中の個数(現在プール済+出現済)
		if( FlowerBedSettings.MAX_BUTTERFLY_COUNT <= m_ButterflyBox.childCount){
			return false;
		}
		
		// プールが空いた瞬間にすぐ出現しないとか、出現場所の都合で出現しないとか.
		if(Time.time - m_ButterFlyLastSpawnTime < FlowerBedSettings.BUTTERFLY_REAPPER_TIME){
			return false;
		}
		
		// 既定回数以上現れている.
		if(FlowerBedSettings.MAX_BUTTERFLY_COUNT_IN_TERM <= FlowerBedSettingsUtil.I.GetButterflyDayCount()){
			return false;
		}
		
		// 既定回数未満但し、シードが足りない.
		if(PlayerController.GetSeedCount() <= FlowerBedSettings.BUTTERFLY_APPER_SEED_COUNT){
			return true;
		}
		
		// 確率で出現するか算出
		if (UnityEngine.Random.value < FlowerBedSettings.BUTTERFLY_APPER_RATE) {
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// 蝶々出現
	/// </summary>
	void AppearButterfly(){
				
		// 花壇の一覧を作る.
		List<ObjectManager> fbm = new List<ObjectManager>();
		
		// Each flower bed is a child of m_FlowerBedBox. A butterfly can appear only if at least
		// one exists.
		foreach (Transform t in m_FlowerBedBox.transform) {
			fbm.Add(t.GetComponent<ObjectManager>());
		}
		
		//置けるところが無い
		if (fbm.Count == 0) {
			return;
		}
		
		// 蝶々を追加.
		ButterflyAnimationManager mole =
			Instantiate(m_Butterfly);
		
		mole.transform.parent = m_ButterflyBox;
		
		ObjectManager om = fbm[UnityEngine.Random.Range(0, fbm.Count)];
		// Placed in world space 2.5 units above a randomly chosen flower bed.
		mole.transform.position = om.transform.position + Vector3.up * 2.5f;

	}

	/// <summary>
	/// 友達の島での蝶々出現
	/// </summary>
	public ButterflyAnimationManager AppearButterflyInFriendIsland(){

		// 花壇の一覧を作る.
		List<ObjectManager> fbm = new List<ObjectManager>();
		
		foreach (Transform t in m_FlowerBedBox.transform) {
			fbm.Add(t.GetComponent<ObjectManager>());
		}
		
		//置けるところが無い
		if (fbm.Count == 0) {
			return null;
		}
		
		// 蝶々を追加.
		ButterflyAnimationManager butterfly =
			Instantiate(m_Butterfly);
		
		butterfly.transform.parent = m_ButterflyBox;
		
		ObjectManager om = fbm[UnityEngine.Random.Range(0, fbm.Count)];
		butterfly.transform.position = om.transform.position + Vector3.up * 2.5f;

		// 範囲外からは来ないようにスタンドアローン.
		butterfly.SetMinMoveCount (int.MaxValue);
		return butterfly;
	}

	/// <summary>
	/// チュートリアル用のちょうちょ出現
	/// </summary>
	public ButterflyAnimationManager AppearButterflyForTutorial(FlowerBedManager flowerbed){

		// Skips the flower-bed search and the spawn gates. The caller chooses the bed directly.
		ObjectManager fbom = flowerbed.GetComponent<ObjectManager> ();
		ButterflyAnimationManager butterfly = Instantiate (m_Butterfly);
		butterfly.transform.parent = m_ButterflyBox;
		butterfly.transform.position = fbom.transform.position + Vector3.up * 2.5f;

		// 範囲外からは来ないようにスタンドアローン.
		butterfly.SetMinMoveCount (int.MaxValue);

		return butterfly;
	}

	/// <summary>
	/// DecrementMoleCount this instance.
	/// Called in toggle MoleAnimationManager.
	/// </summary>
	public void DecrementMoleCount()
	{
		// Same allowance rule as the event mole: a despawned mole's slot returns only at the next
		// 60 s interval.
		--m_MolePoolCount;
	}
	
	/// <summary>
	/// Appears the crab.
	/// </summary>
	public void AppearCrab()
	{
		int childCount = m_CrabBox.childCount;

		// 現在なっている数 
		if (childCount >= m_CrabPoolCount)
			return;
		
		bool bBigCrab =
			UnityEngine.Random.value < m_BigCrabRate &&
				PlayerController.GetLevel() >= 10 &&
					m_CrabBox.FindChild("BigCrab(Clone)") == null;
		
		CrabAnimationManager crab =
			Instantiate(bBigCrab == false ? m_Crab : m_BigCrab);
		
		crab.transform.parent = m_CrabBox;
		
		Vector3 pos;
		
		// Picks a random point along the map's bottom row, between three columns in from each
		// side. It then offsets left, down and toward the camera (big crabs a further 0.5 left),
		// so the crab starts off the playfield.
		var mapsize = MapController.sInstance.GetCurMapSize();
		var leftTilePos = MapController.sInstance.GetPositionByCoord(new Vector2Int(mapsize.minColumn + 3, mapsize.minRow));
		var rightTilePos = MapController.sInstance.GetPositionByCoord(new Vector2Int(mapsize.maxColumn - 3, mapsize.minRow));
		var splashPos = Vector3.Lerp(leftTilePos, rightTilePos, UnityEngine.Random.value);
		pos = splashPos + new Vector3(bBigCrab == false ? -6f : -6.5f, -3, -3);
		
		crab.transform.localPosition = pos;
	}

	/// <summary>
	/// DecrementCrabCount this instance.
	/// Called in toggle CrabAnimationManager.
	/// </summary>
	public void DecrementCrabCount()
	{
		--m_CrabPoolCount;
	}

}
