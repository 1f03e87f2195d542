/*
 * ExtendParameter rows describe each land area that can be bought on a map: id, coin and cat-coin
 * cost, bush prefab index, grid position, the point the worker cats walk to, and build time in
 * seconds. ExtendAreaManager, a singleton, uses Load to pick the row array for the map and spawns
 * a bush object for each unfinished area. It keeps these bushes in m_objList keyed by id, and a
 * null entry marks a finished area. Paying through the area's dialog starts its timer and sends
 * worker cats; when the bush reports completion, the map grid grows, startTime becomes -100 and
 * the object leaves the update loop on the next frame. startTime -1 means not started, -100 means
 * finished, and any other value is the time the work began.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class ExtendParameter
{
	public int       id;          // ID
	public int       coin;        // 必要コイン数
	public int       catCoin;        // 必要キャットコイン数
	public int       bushType;    // 表示するブッシュの種類
	public Vector2Int pos;         // 表示場所
	public Vector2Int extendRoute; // 大地を広げる猫の目的地
	public bool      canExtendArea; // 拡張領域かどうか
	public long      extendTimeSec; // 拡張完了にかかる時間(秒)
	
	public ExtendParameter(int _id, int _coin,int _catCoin, Vector2Int _pos, long _extendTime, int _bushType, Vector2Int _route, bool _canExtendArea)
	{
		id			   = _id;
		coin		   = _coin;
		catCoin        = _catCoin;
		pos			   = _pos;
		extendRoute    = _route;
		bushType       = _bushType;
		canExtendArea  = _canExtendArea;
		extendTimeSec  = _extendTime;
	}
}

public class ExtendAreaManager : EL_Singleton<ExtendAreaManager>
{
	public class AreaData
	{
		/// <summary>
		/// -1 means not started, -100 means finished, and any other value is a start time that
		/// IsExtended passes to GameController.GetDiffTime.
		/// </summary>
		public long startTime = -1;
	}

	//========== メンバ変数 ==========//
	[SerializeField]
	private UnityEngine.Object m_extendCatPrefab;
	[SerializeField]
	private UnityEngine.Object m_particlePrefab;	// 開拓エフェクト用プレハブ
	[SerializeField]
	private List<UnityEngine.Object> m_bushPrefabList;

	/// <summary>
	/// Load stores the map type minus 1, so map type 1 selects array 0, which is the only array in
	/// the table.
	/// </summary>
	private int m_mapIndex;
	// 開拓状況格納用
	private Dictionary<int, AreaData> m_areaData;

	// 各MAPのブッシュ情報
    private readonly List<ExtendParameter[]> m_bushTable = new List<ExtendParameter[]>(){
        new ExtendParameter[]{
			      // 花畑 
            new ExtendParameter(0, 5000000,0, new Vector2Int(29, 17), 86400*1L, 0, new Vector2Int(29, 18), true) //1

            // 雪原
            , new ExtendParameter(1, 2000000,0, new Vector2Int(21, 17), 86400*1L, 1, new Vector2Int(29, 18), true) //1デイリー2 -> 200万円
            , new ExtendParameter(2, 2000000,0, new Vector2Int(14, 17), 86400*1L, 2, new Vector2Int(29, 18), true) //1デイリー1
            
            // 湿地 
            , new ExtendParameter(3, 5000000,0, new Vector2Int(7, 17), 86400*1L, 3, new Vector2Int(29, 18), true) //1デイリー3
            , new ExtendParameter(4, 7500000,0, new Vector2Int(29, 20), 86400*2L, 4, new Vector2Int(29, 21), true) //2

            // 森
            , new ExtendParameter(5, 5000000,0, new Vector2Int(22, 20), 86400*2L, 5, new Vector2Int(29, 21), true) //2
            , new ExtendParameter(6, 5000000,0, new Vector2Int(16, 20), 86400*2L, 6, new Vector2Int(29, 21), true) //2
            , new ExtendParameter(7, 5000000,0, new Vector2Int(9, 20), 86400*2L, 7, new Vector2Int(29, 21), true)//2
            , new ExtendParameter(8, 7500000,0, new Vector2Int(4, 20), 86400*2L, 8, new Vector2Int(29, 21), true)//3
            
            // 砂漠
            
            , new ExtendParameter(9, 5000000,0, new Vector2Int(29, 23), 230400L, 9, new Vector2Int(29, 24), true) //3
            , new ExtendParameter(10,7500000,0, new Vector2Int(26, 23), 230400L,10, new Vector2Int(29, 24), true)//3
            
            , new ExtendParameter(11,7500000,0, new Vector2Int(19, 23), 230400L,11, new Vector2Int(29, 24), true)//3
            , new ExtendParameter(12,7500000,0, new Vector2Int(13, 23), 230400L,12, new Vector2Int(29, 24), true)//3
            
            , new ExtendParameter(13,20000000,0, new Vector2Int(9, 23), 86400*3L ,13, new Vector2Int(29, 24), true)//3

            , new ExtendParameter(14,10000000,0, new Vector2Int(4, 23), 230400L ,14, new Vector2Int(29, 24), true)//3
            
            // 山

            , new ExtendParameter(15,20000000,0, new Vector2Int(29, 27), 86400*3L,15, new Vector2Int(29, 28), true)//3

            , new ExtendParameter(16,10000000,0, new Vector2Int(24, 27), 86400*4L ,16, new Vector2Int(29, 28), true)//4

            , new ExtendParameter(17,10000000,0, new Vector2Int(19, 27), 86400*3L,17, new Vector2Int(29, 28), true)//3

            , new ExtendParameter(18,10000000,0, new Vector2Int(14, 27), 86400*3L,18, new Vector2Int(29, 28), true)//3
            
            , new ExtendParameter(19,10000000,0, new Vector2Int(9, 27), 86400*3L,19, new Vector2Int(29, 28), true)//3
            
            , new ExtendParameter(20,20000000,0, new Vector2Int(4, 27), 86400*3L,20, new Vector2Int(29, 28), true)//3
            
                                                    
        }        
    };

	/// <summary>
	/// Indexed by m_mapIndex in the same way as m_bushTable, with one entry each.
	/// </summary>
	private readonly Vector3[] m_extendCatStartPos= new Vector3[]
	{
		  new Vector3(37.89f,-35.4f,-35.4f)
	};

	private readonly Vector2Int[] m_extendCatMovePath = new Vector2Int[]
	{
		  new Vector2Int(29, 17) //花畑開放後
	};


	private Dictionary<int, ExtendAreaObject> m_objList = new Dictionary<int, ExtendAreaObject>();
	private List<int> m_removeList = new List<int>();	// 閉じる演出が終わったものからリストから外す
	
	//開拓エフェクト用プレハブを返す
	public UnityEngine.Object GetParticlePrefab() {
		return m_particlePrefab;
	}
	#region EL_Singleton
	protected override void Initialize() {
	}
	#endregion
	//----------------
	void Update ()
	{
		// 拡張演出が終わったもの（アクティブにしたくないもの）を消す
		if (m_removeList.Count > 0) {
			foreach (int _id in m_removeList) {
				// Changing a value while m_objList is being enumerated would break that
				// enumeration, so ids queued by OnExtendComplete are nulled here, before the
				// update loop starts. The id itself stays in the dictionary.
				m_objList[_id] = null;
			}
			m_removeList.Clear();
		}

		// アップデートを呼び出す
		foreach (var pair in m_objList)
		{
			if (pair.Value!=null) {
				pair.Value.OnUpdate();
			}
		}
	}

	/// <summary>
	/// 拡張エリアオブジェクトの拡張開始時間を取得する
	/// </summary>
	public Dictionary<int, long> GetExtendStartTimes() {
		// Ids still queued for removal are left out for this frame. Live bushes report their own
		// start time, and null entries report -100, so every returned value follows the
		// AreaData.startTime convention.
		Dictionary<int, long> ret = new Dictionary<int, long>();
		foreach (var pair in m_objList)
		{
			//消えるオブジェクトはスキップする
			bool isOutList_removeList = false;
			foreach (int id in m_removeList) {
				if(id == pair.Key) {
					isOutList_removeList = true;
					break;
				}
			}
			if(isOutList_removeList) {
				continue;
			}
			if(pair.Value != null) {
				ret.Add(pair.Key, pair.Value.GetExtendStartTime());
			}else {
				ret.Add(pair.Key, -100); //拡張完了している場合
			}
		}
		return ret;
	}
	/// <summary>
	/// 拡張エリアオブジェクトのIDリストを取得する
	/// </summary>
	/// <returns>拡張エリアオブジェクトのIDリスト</returns>
	public List<int> GetExtendAreaIDs() {
		List<int> ids = new List<int>();
		// Ids come from the table rather than m_objList, so areas whose prefab was skipped are
		// included too.
		foreach (var table in m_bushTable[m_mapIndex]) {
			ids.Add(table.id);
		}
		return ids;
	}

	/// <summary>
	/// ロード処理
	/// </summary>
	/// <param name="mapType">Map type.</param>
	/// <param name="_areaList">Area list.</param>
	public void Load(int mapType, Dictionary<int, AreaData> _areaList) {
		// CreateBush guards an out-of-range index, but GetExtendAreaIDs and GetParameter index the
		// table directly.
		m_mapIndex = mapType -1 ;
		m_areaData = _areaList;
		//必要なブッシュを生成する
		CreateBush();
		
		//拡張可能状態の更新にて、その時の動きを調整
		UpdateCanExtend();
	}

	void CreateBush() {
		if(m_mapIndex >= m_bushTable.Count) {
			return;
		}

		foreach (var table in m_bushTable[m_mapIndex]) 
		{
			//既に拡張終了の領域なら表示しない
			if(IsExtended(table.id) && m_areaData[table.id].startTime == -100) {
				m_objList.Add(table.id, null);
				continue;
			}
			if (table.bushType < m_bushPrefabList.Count) {
				GameObject bush = GameObject.Instantiate(m_bushPrefabList[table.bushType]) as GameObject;
				ExtendAreaObject areaObj = bush.GetComponent<ExtendAreaObject>();
				bush.transform.parent = this.transform;
				Vector3 pos = MapController.I.GetPositionByCoord(table.pos);	//根本座標を算出
				// z is offset by the root's y plus 0.05, so bushes placed higher on the map get a
				// larger z.
				bush.transform.localPosition = pos + Vector3.forward * (pos.y + 0.05f); 
				areaObj.Initialize(table.id, table.pos, m_areaData[table.id].startTime, table.extendTimeSec, table.canExtendArea);
				areaObj.RegisterOnExtend(OnExtendComplete);
				m_objList.Add(table.id, areaObj);
				//拡張中の場合は、それに応じた演出を出す
				if(m_areaData[table.id].startTime!=-1 && m_areaData[table.id].startTime != -100) {
					//拡張猫の帰宅時の演出を起動
					StartCoroutine(RequestExtendCat(table.id, true));
				}
			}
		}


	}

	/// <summary>
	/// この領域が開拓されているかどうか
	/// </summary>
	/// <returns><c>true</c> if is extended the specified _id; otherwise, <c>false</c>.</returns>
	/// <param name="_id">Identifier.</param>
	public bool IsExtended(int _id) {
		if( !m_areaData.ContainsKey(_id)) {
			return false;
		}else {
			if( (m_areaData[_id] as AreaData).startTime == -100) {
				//拡張完了
				return true;
			}else if( (m_areaData[_id] as AreaData).startTime == -1) {
				//拡張されていない
				return false;
			}else {
				ExtendParameter param = GetParameter(_id);
				if(param == null) {
					return false;
				}else {
					// The difference is compared strictly: with extendTimeSec 86400, a difference
					// of exactly 86400 still counts as unfinished. Ids missing from the current
					// table return false.
					long diff =
						GameController.GetDiffTime( (m_areaData[_id]as AreaData).startTime);
					return diff > param.extendTimeSec;
				}
			}
		}
		
	}

	/// <summary>
	/// 開拓エリアの内、開拓完了したマスの数
	/// </summary>
	/// <returns>The count.</returns>
	public int ExtendedCount() {
		// Counts over the current map's table ids, so ids without area data count as not extended.
		int count = 0;

		var ids = GetExtendAreaIDs();
		foreach (var id in ids) {
			if(IsExtended(id)) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// 拡張可能か判定したものを反映させる
	/// </summary>
	public void UpdateCanExtend() {
		foreach(var pair in m_objList) {
			if(pair.Value != null) {
				pair.Value.UpdateCanExtend();
			}
		}
	}

	public long GetRestTime(int _id) {
		// Unknown ids and finished areas both log an error and return 0.
		if(!m_objList.ContainsKey(_id) || m_objList[_id] == null) {
			Debug.LogError("Extend Area is not Found... : " + _id);
			return 0;
		}
		return m_objList[_id].GetExtendRestTime();
	}

	public ExtendAreaObject GetBushObj (int _id) {
		
		if(!m_objList.ContainsKey(_id) || m_objList[_id] == null) {
			Debug.LogError("Extend Area is not Found... : " + _id);
			return null;
		}
		return m_objList[_id];
	}
	/// <summary>
	/// この領域を開拓するためのダイアログを開く
	/// </summary>
	/// <param name="_id">Identifier.</param>
	public void OpenExtendDialog(int _id) {
        // Finished or unknown areas are ignored without a message.
        if (!m_objList.ContainsKey(_id) || m_objList[_id] == null) 
        {
            return;
        }

        // 指定のパラメーターを取得
        ExtendParameter param = GetParameter(_id);
        if (param == null) 
        {
            return;
        }

        // 指定IDのExtendAreaオブジェクトを取得
		ExtendAreaObject obj = m_objList[_id];

        // ダイアログ表示
        obj.OnTapped();

        // チュートリアル用に呼ぶ
        Tutorial_Island2Start5.OnTapExtendArea(_id);

        // コイン払って拡張できますか？ダイアログを表示。Yesを選んだら拡張を開始
		UIController.OpenExtendFieldDialog2(param.coin, param.catCoin, (bool isPurchase) =>
        {
            if (isPurchase)
            {
                // Each currency is charged only when its cost is positive, and both the real
                // balance and the displayed balance are reduced. Only after that does the bush
                // timer start.
                if (param.coin > 0)
                {
                    PlayerController.AddMoney(-param.coin, false, "ExtendArea");
                    PlayerController.AddDummyMoney(-param.coin, true);
                    WebRequest.sInstance.sendUseMoneyActionLog(param.coin, "ExtendField2_" + _id);
                    Native.TrackPageView("/USECOIN/ExtendField2");
                }
				
				if (param.catCoin>0)
				{
					PlayerController.SubCatCoin(param.catCoin, "ExtendField2_" + _id);
                    PlayerController.AddDisplayCatCoin(-param.catCoin, true);
				}
                obj.OnExtendStart();
                // isResume is false here, so the cats leave one second apart.
                StartCoroutine(RequestExtendCat(_id));
            }
            else
            {
                //「いいえ」を選んだときの処理
                obj.OnTapCanceled();
            }
        });
    }

	void OnExtendComplete(int _id) {
		// 拡張処理が終わったので、このオブジェクトを消去依頼
		Vector2Int Pos = m_objList[_id].GetGridPos();
		Vector2Int Size = m_objList[_id].GetGridSize();
		// The stored x minus width-1 gives the first column. A bush at x 29 that is 5 wide extends
		// columns 25 through 29.
		Pos.x -= (Size.x-1);
		MapController.I.ExtendMap(Pos, Size);
		// 残りのブッシュが拡張可能かどうかのフラグをチェック
		foreach (var pair in m_objList) {
			if(pair.Value!=null) {
				// The remaining bushes recheck whether they can be extended after the map grows.
				pair.Value.UpdateCanExtend();
			}
		}
		(m_areaData[_id] as AreaData).startTime = -100;
		// startTime is set to -100 at once, so IsExtended becomes true immediately and the cats'
		// end checks pass. The object itself is nulled on the next Update.
		m_removeList.Add(_id);

        // チュートリアル用に呼ぶ
        Tutorial_Island2Start5.OnTapExtendArea(_id);

		MissionController.I.UpdateStaticMissionState();
	}


	//拡張猫を管理
	IEnumerator RequestExtendCat(int _targetId, bool isResume = false) {
		int catCount = 4;
		if(!m_objList.ContainsKey(_targetId)) {
			Debug.LogError("Extend Area is not Found.. " +_targetId);
			yield break;
		}

		ExtendParameter areaParam = GetParameter(_targetId);
		if( areaParam == null) {
			Debug.LogError("Extend Area is null ? " + _targetId);
			yield break;
		}
		Vector2Int Size= m_objList[_targetId].GetGridSize();
		catCount = (Size.x + 1) / 2;//Vector2Int(5,5) -> 3, Vector2Int(6,6) -> 3 , Vector2Int(7,7) -> 4

		Vector2Int baseGrid = areaParam.pos;
		// The base point moves left by width minus 2 and down by half the height, both clamped to
		// 0..29. For pos (29,17) and size 5x5 this gives (26,19).
		baseGrid.x = Math.Max(0,Math.Min(baseGrid.x - (m_objList[_targetId].GetGridSize().x-2), 29));
		baseGrid.y = Math.Max(0,Math.Min(baseGrid.y + m_objList[_targetId].GetGridSize().y / 2, 29));

		for (int i = 0; i < catCount; i++) 
		{
			if(!isResume) { 
				// Only a fresh start staggers the cats by one second; on resume they all appear in
				// the same frame.
				yield return new WaitForSeconds(1); //時差出勤の演出を出す
			}
			
			CharacterState_ExtendCat2.ab param = new CharacterState_ExtendCat2.ab();
			// Every cat gets this check, which turns true once the area is extended, whether the
			// timer ran out or OnExtendComplete marked it.
			param.isEnd = () => {
				return IsExtended(_targetId);
			};
			//猫を出発させる土地拡張後の開始ポジション
			param.runPosList = new List<Vector3>{new Vector3(11.3f,-32.38f,-32.38f)
			                                     ,new Vector3(14.12f, -22.66f, -22.66f)
			                                     };
			param.extendCharacterId = i;
                    
			// Each cat walks to the map's post-extension entry point, then to the area's
			// extendRoute, then to its own base cell.
			param.walkPointList = new List<Vector2Int>{m_extendCatMovePath[m_mapIndex] //拡張後の初期ポジション
					, areaParam.extendRoute
																		, baseGrid
		                                             };

			// Each following cat's target is two columns to the right. From 26 the three cats of a
			// 5-wide area get 26, 28 and 29, because 30 is clamped.
			baseGrid.x = Math.Max(0,Math.Min(baseGrid.x+2, 29));


			GameObject cat = GameObject.Instantiate(m_extendCatPrefab) as GameObject;
			Character  chara = cat.GetComponent<Character>();

			if (chara!=null) {
				chara.transform.parent = GameController.sInstance.m_Game.transform;
				chara.RandomMoveSpped = false;
				chara.transform.localPosition = m_extendCatStartPos[m_mapIndex];
				chara.charaColor = ExtendFieldManager.GatenyanColor;
				if(!isResume) {
					// New cats start the ExtendCat2 state, while resumed cats continue it through
					// Resume.
					chara.SetStartState(CharacterState.ExtendCat2, param);
				}else {
					chara.Resume(CharacterState.ExtendCat2, param);
				}
			}
		}
	}

	private ExtendParameter GetParameter(int _id) {
		// Linear search in the current map's array. Unknown ids give null, which callers treat as
		// nothing to do.
		foreach (var bushParam in m_bushTable[m_mapIndex])
		{
			if(bushParam.id == _id) {
				return bushParam;
			}
		}
		return null;
	}

    public static List<ExtendParameter[]> GetBushTable()
    {
        // Returns the manager's own list rather than a copy, so callers share the same
        // ExtendParameter objects.
        return EL_Singleton<ExtendAreaManager>.GetInstance().m_bushTable;
    }
}
