/*
 * Settings for the pear character event: fixed ids, visit timing constants, sound effect picks and
 * weighted lottery helpers. Its static properties return FunassyiParameterModel values while that
 * class's IsEnable is true, and FunassyiParameterBase fallbacks or 0 otherwise. Each Lot method
 * expands its selected table into an index-to-result cache on the first call, then draws a uniform
 * random index. The caches live in the shared instance until ClearCache, which
 * FunassyiParameterModel.SetServerFunassyiParameters calls. Visit waits shrink by one short step
 * per owned decoration part. The mole methods keep a drop count per date and time term in
 * PrefsAccessor.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Funassyi(ふなっしー)のメタ設定情報.
/// </summary>
public class FunassyiSettings {
	private const int EVENT_ID				= 1;
	private const string EVENT_NAME			= "Funassy";
	public const int MAX_VISITOR_COUNT		= 1;				// 最大数
	public const int ENABLE_LEVEL			= 27;				// レベル
	public const int MAX_SKIP_COUT			= 12;
	/// <summary>
	/// With no skips the bye-bye wait is 300 * 13 = 3900 seconds and the clear wait is 300 * 12 =
	/// 3600.
	/// </summary>
	public const int DEFAULT_REVISIT_TIME_BYEBYE = 300 * 13;	// 「300」は5分で、
	public const int DEFAULT_REVISIT_TIME_CLEAR  = 300 * 12;	// 「13」はゲーム側でのふなっしーの短縮系の最大値より+1
	public const int MIN_REVISIT_TIME_BYEBYE		= 300;		// 将来短縮系がかかった時に用意する短縮系の
	/// <summary>
	/// Lower bound in GetClearTime. With 12 skips the formula gives 3600 - 300 * 12 = 0, which this
	/// raises to 3 seconds.
	/// </summary>
	public const int MIN_REVISIT_TIME_CLEAR		= 3;		// 短縮系のタイマーの最小値
	public const int SHORT_TIME					= 300;		// 短縮時間   5分(300秒)


	public const float COIN_INCREASE_MAX_RATE		= 1.74f;
	public const float COIN_INCREASE_MIN_RATE		= 1.74f;


	// ひとつのメソッドでランダム当選に対応できるように、事前にデータを作成します
	private Dictionary<int, Pair<ItemList, int>>	m_CachePearTreeBearPearFunassyiLot;
	private Dictionary<int, Pair<ItemList, int>>	m_CacheFunassyiMoleDropPearFunassyiLot;
	private Dictionary<int, Pair<ItemList, int>> 	m_CacheFunassyiBigMoleDropPearFunassyiLot;
	private Dictionary<int, Pair<ItemList, int>>	m_CacheOrderPearFunassyiLot;

	/// <summary>
	/// Maps each minute of the day, 0 to 1439, to its term number as a string; built lazily by
	/// GetTerm.
	/// </summary>
	private Dictionary<int, string>		m_CacheTerm;										// 時刻
	
#region 			Singleton
	private static FunassyiSettings m_Instance = null;
	private FunassyiSettings() {}
	
	public static FunassyiSettings I {
		get {
			return GetInstance();
		}
	}

	private static FunassyiSettings GetInstance() {
		if (m_Instance == null) {
			m_Instance = new FunassyiSettings();
		}
		return m_Instance;
	}
#endregion
	
	/// <summary>
	/// イベント名称
	/// </summary>
	public string GetEventName() {
		return EVENT_NAME;
	}
	
	/// <summary>
	/// イベントを識別するためのID.
	/// </summary>
	public int GetEventID() {
		return EVENT_ID;
	}
	
	/// <summary>
	/// 花咲かピアフの木を10回クリックした時に鳴るSEを得る
	/// </summary>
	public SoundManager.SE GetSEOpenOrderDialog() {
		// Random.value falls in [0, 1]. Each quarter range picks one clip, and a value of exactly
		// 1 lands in the last branch.
		float value = Random.value;
		if (value < 0.25f) {
			return SoundManager.SE.Funassyi01;	// 「ピアフ星人Ａ出現」
		} else if (value < 0.50f) {
			return SoundManager.SE.Funassyi07;	// 「ピアフィ追加ＡＰｔ１出現」
		} else if (value < 0.75f) {
			return SoundManager.SE.Funassyi21;	// 「ほら見てごらんほら見てごらんほら見てごらんほら見てごらん…」
		} else {
			return SoundManager.SE.Funassyi23;	// 「ほら見てごらんほら見てごらんほら見てごらんほら見てごらん…」
		}
	}
	
	/// <summary>
	/// フナスイーDiaryでメッセージを聞く時のSE
	/// </summary>
	public SoundManager.SE GetSEClearOrder() {
		return SoundManager.SE.Funassyi16;		// 「ふーーーぅ」
	}
	
	/// <summary>
	/// フナスイーDiaryで帰る時のSE
	/// </summary>
	public SoundManager.SE GetSEByeByeOrder() {
		// Each of the two clips is picked about half the time.
		float value = Random.value;
		if (value < 0.5f) {
			return SoundManager.SE.Funassyi19;	// 「ふなっしーーー」
		} else {
			return SoundManager.SE.Funassyi26;	// 「いっちゃうよ♪」
		}
	}
	
	/// <summary>
	/// おえかけピアフ星人を5回タッチして次のメッセージまでの時間を短縮した際のSE
	/// </summary>
	public SoundManager.SE GetSESkipTime() {
		return SoundManager.SE.Funassyi18;		// どおおぉぉぉん
	}
	
	/// <summary>
	/// 花咲かピアフの木のダイアログでタッチした際のSE
	/// </summary>
	public SoundManager.SE GetTapSEInOrderDialog() {
		float value = Random.value;
		if (value < 0.5f) {
			return SoundManager.SE.Funassyi01;	// 「ふなっしーーー」
		} else {
			return SoundManager.SE.Funassyi09;	// 「はみでるピアフィ」
		}
	}
	
	/// <summary>
	/// おえかけピアフ星人にタッチした際のSE
	/// </summary>
	public SoundManager.SE GetTapSEOutOrderDialog() {
		return SoundManager.SE.Funassyi20;		// 「いただきまーす。なっしょなっしょなっしょ ♪」
	}

	/// <summary>
	/// おえかけピアフ星人をタッチした時に鳴るSE
	/// </summary>
	public SoundManager.SE GetSEJumping() {
		return SoundManager.SE.Funassyi02;		// 「ピアフピアフ」
	}

	/// <summary>
	/// おおきいもぐらからピアフ星人がでる時のSE
	/// </summary>
	public SoundManager.SE GetSEHeadBanging1() {
		return SoundManager.SE.Funassyi01;		// 「ふなっしーーー」
	}

	/// <summary>
	/// おおきいもぐらからピアフ星人がでる時のSE
	/// </summary>
	public SoundManager.SE GetSEHeadBanging2() {
		return SoundManager.SE.Funassyi03;		// 「ピアフィ大繁殖」
	}

	/// <summary>
	/// おえかけピアフ星人が帰る時間（バージョンによって異なるため汎化しました）
	/// </summary>
	public int GetByeByeTime() {
		// One SHORT_TIME step comes off per skip. With 3 owned parts the wait is 3900 - 900 =
		// 3000, and with 12 it is 3900 - 3600 = 300. The floor of 300 keeps at least one step.
		return Mathf.Max(DEFAULT_REVISIT_TIME_BYEBYE - SHORT_TIME * GetEnableSkipCount(), SHORT_TIME);
	}

	/// <summary>
	/// ピアフィが帰る時間（バージョンによって異なるため汎化しました）
	/// </summary>
	public int GetClearTime() {
		// Same reduction from 3600: 3 parts give 2700, and 12 parts give 0, which is raised to 3.
		return Mathf.Max(DEFAULT_REVISIT_TIME_CLEAR - SHORT_TIME * GetEnableSkipCount(), MIN_REVISIT_TIME_CLEAR);
	}

	/// <summary>
	/// There are 21 decoration parts, so the cap of 12 limits how far the waits can shrink.
	/// </summary>
	public int GetEnableSkipCount() {
		return Mathf.Min(MAX_SKIP_COUT, GetPearDecoCount());
	}

	private int GetPearDecoCount() {
		int count = 0;
		// A part counts once if it is held, stored in the box or placed on the map; owning several
		// copies does not add more.
		foreach (ItemList itemList in PearDecoparts) {
			if (0 < PlayerController.GetItemCount(itemList) ||
				0 < PlayerController.GetCountInBox(itemList) ||
				MapController.sInstance.IsSetUp(itemList)) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// 抽選用のキャッシュを破棄する
	/// </summary>
	public void ClearCache() {
		// Drops every cache, including the term table, so each is rebuilt from the current tables
		// and term length on its next use.
		m_CachePearTreeBearPearFunassyiLot = null;
		m_CacheFunassyiMoleDropPearFunassyiLot = null;
		m_CacheFunassyiBigMoleDropPearFunassyiLot = null;
		m_CacheOrderPearFunassyiLot = null;
		m_CacheTerm = null;
	}

#region 			メタデータ
	/// <summary>
	/// Held in a set, so each part is visited at most once by GetPearDecoCount.
	/// </summary>
	private static readonly HashSet<ItemList> PearDecoparts = new HashSet<ItemList> () {
		ItemList.FUNASSYIHOUSE,				// 梨の家（表札付き）
		ItemList.FUNASSYIDOME,				// 梨のドーム
		ItemList.FUNASSYISTAGE,				// 梨のお立ち台
		ItemList.FUNASSYIBALLOON,			// 梨バルーン
		ItemList.FUNASSYIARCH,				// 梨アーチ
		ItemList.FUNASSYIFOUNTAIN,			// 梨噴水
		ItemList.FUNASSYITABLE,				// 梨テーブル
		ItemList.FUNASSYICHAIR,				// 梨チェア
		ItemList.FUNASSYITRAMPOLINE,		// 梨トランポリン
		ItemList.FUNASSYITRAMPOLINE2,		// 梨トランポリン２
		ItemList.FUNASSYICUSHION,			// 梨クッション
		ItemList.FUNASSYIDOLL,				// 梨人形
		ItemList.FUNASSYIPEAR2,				// 梨の木ちびしんすけ
		ItemList.FUNASSYIPARTYTABLE,		// 梨長テーブル
		ItemList.FUNASSYICLUSH,				// 梨絨毯
		ItemList.FUNASSYICOOL,				// 梨クール
		ItemList.FUNASSYISTAND,				// 梨の台
		ItemList.FUNASSYIFACECUSHION,		// 梨クッションその２
		ItemList.FUNASSYISHEET,				// 梨シート
		ItemList.FUNASSYISWING,				// 梨ブランコ
		ItemList.FUNASSYIUMBRELLA,			// 梨パラソル
	};
#endregion

#region 			加工データ
	/// <summary>
	/// メインの梨の木からピアフ星人が落ちてくる確率
	/// </summary>
	public static float PEARTREE_BEAR_PEARFUNASSYI_RATE { 
		get {
			// The main tree and mole appearance rates fall to 0 while the flag is off instead of
			// reading the base values.
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.PEARTREE_BEAR_PEARFUNASSYI_RATE;
			} else {
				return 0f;
			}
		}
	}

	/// <summary>
	/// メインの梨の木から落ちてくるピアフ星人の割合
	/// </summary>
	public static List<DropPerItem> PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE;
			} else {
				return FunassyiParameterBase.PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE;
			}
		}
	}

	/// <summary>
	/// どうぶつふぇあーのもぐらからピアフ星人が出てくる確率
	/// </summary>
	public static float FUNASSYIMOLE_APPER_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIMOLE_APPER_RATE;
			} else {
				return 0f;
			}
		}
	}

	/// <summary>
	/// ピアフ星人がいるもぐらが出てくるまでの時間
	/// </summary>
	public static int FUNASSYIMOLE_TERM_OF_MIN {
		// The term length does not depend on the flag and always comes from the base values.
		get { return FunassyiParameterBase.FUNASSYIMOLE_TERM_OF_MIN; }
	}

	/// <summary>
	/// どうぶつふぇあーのもぐらがピアフ星人を落としてくる最大数
	/// </summary>
	public static int MAX_FUNASSYIMOLE_COUNT {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.MAX_FUNASSYIMOLE_COUNT;
			} else {
				return FunassyiParameterBase.MAX_FUNASSYIMOLE_COUNT;
			}
		}
	}

	/// <summary>
	/// １タームでもぐらがピアフ星人を落とす最大数
	/// </summary>
	public static int MAX_FUNASSYIMOLE_COUNT_IN_TERM {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.MAX_FUNASSYIMOLE_COUNT_IN_TERM;
			} else {
				return FunassyiParameterBase.MAX_FUNASSYIMOLE_COUNT_IN_TERM;
			}
		}
	}

	/// <summary>
	/// もぐらが再出現するまでの時間
	/// </summary>
	public static int FUNASSYIMOLE_REAPPER_TIME {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIMOLE_REAPPER_TIME;
			} else {
				return FunassyiParameterBase.FUNASSYIMOLE_REAPPER_TIME;
			}
		}
	}

	/// <summary>
	/// どうぶつふぇあーのもぐらがピアフ星人を落としてくる確率
	/// </summary>
	public static float FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE;
			} else {
				return FunassyiParameterBase.FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE;
			}
		}
	}

	/// <summary>
	/// どうぶつふぇあーのもぐらから落ちてくるピアフ星人の割合
	/// </summary>
	public static List<DropPerItem> FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
			} else {
				return FunassyiParameterBase.FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
			}
		}
	}

	/// <summary>
	/// おおきいもぐらからピアフ星人が出てくる確率
	/// </summary>
	public static float FUNASSYIBIGMOLE_APPER_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIBIGMOLE_APPER_RATE;
			} else {
				return FunassyiParameterBase.FUNASSYIBIGMOLE_APPER_RATE;
			}
		}
	}

	/// <summary>
	/// おおきいもぐらが出現した際、すごいピアフ星人がいる割合
	/// </summary>
	public static int FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO;
			} else {
				return FunassyiParameterBase.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO;
			}
		}
	}

	/// <summary>
	/// おおきいもぐらが落とすすごいピアフ星人の数
	/// </summary>
	public static int FUNASSYIBIGMOLE_MAX_COUNT {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIBIGMOLE_MAX_COUNT;
			} else {
				return FunassyiParameterBase.FUNASSYIBIGMOLE_MAX_COUNT;
			}
		}
	}

	/// <summary>
	/// おおきいもぐらから落ちてくるすごいピアフ星人の割合
	/// </summary>
	public static List<DropPerItem> FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
			} else {
				return FunassyiParameterBase.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
			}
		}
	}

	/// <summary>
	/// 客がピアフ星人を連れてくる確率
	/// </summary>
	public static float ORDER_PEARFUNASSYI_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.ORDER_PEARFUNASSYI_RATE;
			} else {
				return FunassyiParameterBase.ORDER_PEARFUNASSYI_RATE;
			}
		}
	}

	/// <summary>
	/// 客が持ってくるピアフ星人の割合
	/// </summary>
	public static List<DropPerItem> ORDER_PEARFUNASSYI_TYPE_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.ORDER_PEARFUNASSYI_TYPE_RATE;
			} else {
				return FunassyiParameterBase.ORDER_PEARFUNASSYI_TYPE_RATE;
			}
		}
	}
#endregion

#region 			共通メソッド
	/// <summary>
	/// 梨の木からピアフ星人が落ちてくる
	/// </summary>
	/// <returns>The pear tree bear funassyi.</returns>
	public Pair<ItemList, int> LotPearTreeBearPearFunassyi() {
		// 最初に呼ばれたときだけデータを作成
		if (m_CachePearTreeBearPearFunassyiLot == null) {
			// Each weight becomes that many consecutive keys. The base table totals 1000, so keys
			// 0 to 999 exist, and keys 0 to 640 map to the first entry. Random.Range with int
			// arguments excludes the maximum, so every key can be drawn. A table whose weights
			// total 0 leaves the cache empty; Range(0, 0) then returns 0 and the lookup throws.
			m_CachePearTreeBearPearFunassyiLot = new Dictionary<int, Pair<ItemList,int>> ();

			int i = 0;
			foreach (DropPerItem item in PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE) {
				for (int j = 0; j < item.Per; j++) {
					m_CachePearTreeBearPearFunassyiLot.Add(i, new Pair<ItemList, int>(item.Item, item.Qua));
					i++;
				}
			}
		}

		// 作成済みデータからランダム選出
		return m_CachePearTreeBearPearFunassyiLot[ Random.Range(0, m_CachePearTreeBearPearFunassyiLot.Count)] ;
	}

	/// <summary>
	/// どうぶつふえあーのもぐらからピアフ星人が落ちてくる
	/// </summary>
	/// <returns>The DropPearFunassyi mole funassyi.</returns>
	public Pair<ItemList, int> LotFunassyiMoleDropPearFunassyi() {
		// 最初に呼ばれたときだけデータを作成
		if (m_CacheFunassyiMoleDropPearFunassyiLot == null) {
			// The base mole table has one entry of weight 1, so the cache holds one key and every
			// draw returns the same pair.
			m_CacheFunassyiMoleDropPearFunassyiLot = new Dictionary<int, Pair<ItemList,int>> ();
			
			int i = 0;
			foreach (DropPerItem item in FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE) {
				for (int j = 0; j < item.Per; j++) {
					m_CacheFunassyiMoleDropPearFunassyiLot.Add(i, new Pair<ItemList, int>(item.Item, item.Qua));
					i++;
				}
			}
		}
		
		// 作成済みデータからランダム選出
		return m_CacheFunassyiMoleDropPearFunassyiLot[ Random.Range(0, m_CacheFunassyiMoleDropPearFunassyiLot.Count)] ;
	}

	/// <summary>
	/// おおきいもぐらからピアフ星人が落ちてくる
	/// </summary>
	/// <returns>The bigDropPearFunassyi mole funassyi.</returns>
	public Pair<ItemList, int> LotFunassyiBigMoleDropPearFunassyi() {
		// 最初に呼ばれたときだけデータを作成
		if (m_CacheFunassyiBigMoleDropPearFunassyiLot == null) {
			// Built the same way from the big mole table; with the one-entry base table, every
			// draw gives the same pair.
			m_CacheFunassyiBigMoleDropPearFunassyiLot = new Dictionary<int, Pair<ItemList,int>> ();
			
			int i = 0;
			foreach (DropPerItem item in FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE) {
				for (int j = 0; j < item.Per; j++) {
					m_CacheFunassyiBigMoleDropPearFunassyiLot.Add(i, new Pair<ItemList, int>(item.Item, item.Qua));
					i++;
				}
			}
		}
		
		// 作成済みデータからランダム選出
		return m_CacheFunassyiBigMoleDropPearFunassyiLot[ Random.Range(0, m_CacheFunassyiBigMoleDropPearFunassyiLot.Count)] ;
	}

	/// <summary>
	/// お客がピアフ星人を連れてくる
	/// </summary>
	/// <returns>The DropPearFunassyi mole funassyi.</returns>
	public Pair<ItemList, int> LotOrderPearFunassyi() {
		// 最初に呼ばれたときだけデータを作成
		if (m_CacheOrderPearFunassyiLot == null) {
			// The base order table totals 100 keys. Keys 40 to 59 map to the fifth entry, since
			// the four entries before it add up to 5 + 10 + 15 + 10 = 40.
			m_CacheOrderPearFunassyiLot = new Dictionary<int, Pair<ItemList,int>> ();
			
			int i = 0;
			foreach (DropPerItem item in ORDER_PEARFUNASSYI_TYPE_RATE) {
				for (int j = 0; j < item.Per; j++) {
					m_CacheOrderPearFunassyiLot.Add(i, new Pair<ItemList, int>(item.Item, item.Qua));
					i++;
				}
			}
		}
		
		// 作成済みデータからランダム選出
		return m_CacheOrderPearFunassyiLot[ Random.Range(0, m_CacheOrderPearFunassyiLot.Count)] ;
	}
#endregion
	
#region 			もぐら
	/// <summary>
	/// 現在時刻（H*60+m）が属するターム番号を取得
	/// </summary>
	private string GetTerm() {
		// Covers all 1440 minutes. With a 360-minute term, minutes 0 to 359 map to "0" and 1080 to
		// 1439 map to "3". The term length is read only while building, until ClearCache.
		if (m_CacheTerm == null) {
			m_CacheTerm = new Dictionary<int, string> ();
			
			for (int h=0; h<24; h++) {
				for (int m=0; m<60; m++) {
					int hm = h*60+m;
					m_CacheTerm.Add(hm, (hm / FunassyiSettings.FUNASSYIMOLE_TERM_OF_MIN).ToString());
				}
			}
		}
		// The 24-hour HH format keeps the key within 0 to 1439. For example, 13:05 gives 785,
		// which falls in term "2".
		return m_CacheTerm[int.Parse(System.DateTime.Now.ToString("HH")) * 60 + int.Parse(System.DateTime.Now.ToString("mm")) ];
	}

	/// <summary>
	/// 日付を yyyyMMdd で取得
	/// </summary>
	private string GetDate() {
		// Joined with the term string, this gives a key that changes every term and every day.
		return System.DateTime.Now.ToString("yyyyMMdd");
	}

	public int GetFunassyiMoleDayCount() {
		string term = GetDate() + GetTerm();
		// When the stored term differs, the count is reset to 0 before it is read, so a count
		// never carries over into a new term or day.
		if (term != PrefsAccessor.GetFunassyiMoleTerm()) {
			PrefsAccessor.SetFunassyiMoleTerm(GetDate(), GetTerm());
			PrefsAccessor.SetFunassyiMoleCount(0);
		}
		return PrefsAccessor.GetFunassyiMoleCount();
	}
	
	public void SetFunassyiMoleTermCount(int count) {
		string term = GetDate() + GetTerm();
		// The same term check as in GetFunassyiMoleDayCount runs first, so a stale term is
		// replaced before the new count is written.
		if (term != PrefsAccessor.GetFunassyiMoleTerm()) {
			PrefsAccessor.SetFunassyiMoleTerm(GetDate(), GetTerm());
			PrefsAccessor.SetFunassyiMoleCount(0);
		}
		PrefsAccessor.SetFunassyiMoleCount(count);
	}
#endregion
}
