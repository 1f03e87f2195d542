/*
 * Keeps static state for visiting other players' islands and returning home. MoveIsland records
 * the target and sets moveIsland. On the next frame the instance's Update saves the player's own
 * island into mySaveData and requests the friend's data. It then loads the "SwitchFriendIsland"
 * scene, or on failure goes back home through the same scene load. While away, the my-island
 * getters and SaveMyIsland work on mySaveData rather than live game state.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendIslandController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Static calls that need it, such as BackToHome, do nothing while it is null,
	/// and GetFireworkPrefabs returns an empty array.
	/// </summary>
	private static FriendIslandController sInstance;

	private static bool inFriendIsland;

	// 攻略情報.
	public static bool		IsCatFood;
	public static bool		IsButterfly;
	public static bool		IsFunassyi;
	public static FriendIslandSubData	s_subData;

	/// <summary>
	/// Set by MoveIsland and consumed in Update, so the transition runs one frame later on the
	/// instance.
	/// </summary>
	private static bool moveIsland;
	/// <summary>
	/// The intended destination. It is copied into inFriendIsland only when a scene load starts, in
	/// OnStartLoadIsland.
	/// </summary>
	private static bool moveFriendIsland;

	//オフィシャルアイランドかどうか
	public static bool	isOfficialIsland;
	//見に行こうとしているユーザーのIDを格納(WebAPI通信で使用)
	public static string	MoveIslandUserId;
	//友達島への通信に失敗した場合トリガー
	public static bool		FaildLoad;
	//友達登録が済んでいるかどうか
	public static bool		HasRegisterFinished;

	[SerializeField] GameObject[] fireworksPrefab;

	public static FriendListDetailModel	FriendIslandDetail { get; private set; }

	private float	countTime;

	void Awake()
	{
		sInstance = this;
	}

	/// <summary>
	/// 友達島にゲスト訪問中かどうか
	/// </summary>
	public static bool In()
	{
		return inFriendIsland;
	}

	void Update()
	{
		if (moveIsland)
		{
			// Cleared before the transition starts, so one MoveIsland call triggers exactly one
			// request.
			moveIsland = false;
			_StartGotoFriendIsland();
		}

		_CountdownFireworks();
	}

	public static void OnStartLoadIsland()
	{
		inFriendIsland = moveFriendIsland;
	}

	void _StartGotoFriendIsland()
	{
		// The own-island snapshot is taken only when leaving home. Hopping from one friend island
		// to another keeps the first snapshot.
		if (!inFriendIsland)
		{
			MapController.I.UpdateLeaveTime();
			GameController.SaveAll();

			mySaveData = SaveDataManager.GetSaveData();
		}

		moveFriendIsland = true;

		// 友達の島データを受け取ってから島を切り替える. 取れなければマイ島へ戻る.
		WebRequest.sInstance.LoadFriendIslandDataPartial(MoveIslandUserId, result =>
		{
			int version;
			// The error code is checked first, so the save data is parsed only for a successful
			// response. Any failure, including the request's failure callback, returns home with
			// FaildLoad set.
			if (result.GetErrorCode() != ErrorCode.NON_ERROR || !SetFriendIslandSaveData(result.common, new List<string> { result.island_1, result.island_2 }, out version))
			{
				BackToHome(true);
				return;
			}
			IsCatFood = result.isCatfood;
			IsButterfly = result.isButterfly;
			IsFunassyi = result.isFunassyi;
			s_subData = result.subData;
			UIController.sInstance.SetAlreadyLike(result.alreadyLike);
			UIController.sInstance.SetAlreadyFriend(result.alreadyFriend);
			_LoadIsland();
		}, () => BackToHome(true));
	}

	/// <summary>
	/// 戻る、マイルームを開いた時の処理
	/// </summary>
	public static void CancelMoveIsland()
	{
		// Unlike _BackToHome, this clears inFriendIsland at once and does not load a scene itself.
		mySaveData = null;
		FriendIslandDetail = null;
		MoveIslandUserId = null;
		inFriendIsland = false;
		moveFriendIsland = false;
		isOfficialIsland = false;
		GameController.BackToHome = true;
	}

	void _BackToHome()
	{
		try
		{
			// The map to reload comes from the snapshot. A missing piece or any exception falls
			// back to map 0.
			if (mySaveData != null
			 && mySaveData.m_commonData != null
			 && mySaveData.m_commonData.user != null )
			{
				GameController.LoadMapNo = (int)mySaveData.m_commonData.user.curMap;
			}
			else
			{
				GameController.LoadMapNo = 0;
			}
		}
		catch (System.Exception)
		{
			GameController.LoadMapNo = 0;
		}

		mySaveData = null;
		FriendIslandDetail = null;
		MoveIslandUserId = null;
		// With moveFriendIsland false, the OnStartLoadIsland call inside _LoadIsland sets
		// inFriendIsland to false.
		moveFriendIsland = false;
		isOfficialIsland = false;
		GameController.BackToHome = true;

		// 元のワールドに戻す.
		_LoadIsland();
	}

	public static void BackToHome(bool faildLoad = false)
	{
		if (sInstance != null)
		{
			FaildLoad = faildLoad;
			sInstance._BackToHome();
		}	
	}

	void _LoadIsland()
	{
		// Old friend data and the load-finished flag are reset before the scene switch, so the
		// next scene waits for fresh data.
		friendIslandSaveData = null;
		SaveDataManager.LoadFinishFlag = false;

		// タッチキャンセル.
		GameController.TouchCruiseShip = false;
		
		// inFriendIsland is updated before the scene load, so In() already reports the destination
		// while the new scene starts.
		OnStartLoadIsland();
		Application.LoadLevel("SwitchFriendIsland");
	}

	public static void MoveIsland( string userId, FriendListDetailModel detail, bool isOfficial = false )
	{
		//オートタイマーをローカル通知バッファに積んでから、島移動フラグをオンにする。
		if (!In()) {
			// Local notifications are queued only when leaving the player's own island.
			GameController.AllLocalNotificationSend();
		}

		//移動しようとしている島のデータをセット
		FriendIslandDetail = detail;
		//移動しようとしているユーザーIDをセット
		MoveIslandUserId = userId;

		//オフィシャルアイランドフラグ
		isOfficialIsland = isOfficial;
		//通信失敗トリガーの初期化
		FaildLoad = false;

		if (detail != null)
		{
			// A null detail keeps the previous name and address.
			SetFriendIslandName(detail.name);
			SetFriendIslandAddress(detail.address);
		}

		moveIsland = true;
	}

	//見に行こうとしている島のデータを格納（WebAPI通信から取得したデータをセットしている）
	public static void SetFriendIslandDetail(FriendListDetailModel detail)
	{
		FriendIslandDetail = detail;
	}

	/// <summary>
	/// 遊びに来ているプレイヤーのユーザーIDを取得
	/// </summary>
	public static int GetFriendUserId()
	{
		int userId;
		if (int.TryParse(MoveIslandUserId, out userId))
		{
			return userId;
		}
		// It returns -1 for a null or non-numeric id.
		return -1;
	}

	/// <summary>
	/// シーズン花火のプレハブ配列をもらう。
	/// </summary>
	public static GameObject[] GetFireworkPrefabs()
	{
		if( sInstance == null )
		{
			return new GameObject[0];
		}

		return sInstance.fireworksPrefab;
	}

	/// <summary>
	/// シーズン花火設定
	/// </summary>
	public static FireworksInfoModel GetMyIslandFireworks()
	{
		var controller = PlayerController.sInstance;
		if (controller == null)
		{
			return null;
		}

		var myIsland = controller.m_MyIslandInfo;
		if (myIsland == null)
		{
			return null;
		}

		var fireworks = myIsland.fireworks;
		if (fireworks == null)
		{
			return null;
		}

		return fireworks;
	}

	void _CountdownFireworks()
	{
		var fireworks = GetMyIslandFireworks();
		// Only runs while the player's own fireworks are on.
		if (fireworks == null || fireworks.on == false)
		{
			return;
		}

		countTime += Time.deltaTime;

		// The limit drops by one for each second of accumulated time, at most once per frame. For
		// example, 0.98 + 0.05 = 1.03 becomes 0.03 and limit 1 becomes 0, which turns fireworks
		// off.
		if (1f < countTime)
		{
			countTime -= 1f;
			fireworks.limit -= 1;

			if (fireworks.limit <= 0)
			{
				fireworks.on = false;
			}

		}

	}

	private static SaveDataModel	friendIslandSaveData;
	private static SaveDataModel_2	m_friednIslandSaveData2;
	/// <summary>
	/// Parses the single-document save format into friendIslandSaveData and clears the split
	/// format. On a null result or an exception it returns false with version -1.
	/// </summary>
	public static bool SetFriendIslandSaveData(string json, out int version) {
		friendIslandSaveData = null;
		m_friednIslandSaveData2 = null;
		version = -1;
		try
		{
			friendIslandSaveData = Drarivan.JSONSerializer.Deserialize<SaveDataModel> (json);
			//デコードに失敗した時点でいつくか
			if (friendIslandSaveData == null) {
				return false;
			}
		}
		catch (System.Exception)
		{
			return false;
		}

		version = friendIslandSaveData.version;
		return true;
	}
	/// <summary>
	/// Parses the split format: shared data plus one string per island. Each list position is
	/// matched against MAP_TYPE values, and empty strings leave that island null.
	/// </summary>
	public static bool SetFriendIslandSaveData(string common, List<string> json, out int version) {
		friendIslandSaveData = null;
		m_friednIslandSaveData2 = new SaveDataModel_2 ();
		version = -1;
		m_friednIslandSaveData2.m_firstIslandData = null;
		m_friednIslandSaveData2.m_secondIslandData= null;
		if (string.IsNullOrEmpty (common) == false) {
			m_friednIslandSaveData2.m_commonData = Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.CommonSaveData>(common);
		}
		for( int i = 0; i < json.Count; i++ ) {
			if( string.IsNullOrEmpty( json[i] ) ) {
				continue;
			}

			switch( i ) {
			case (int)MAP_TYPE.FIRST_MAP:
				m_friednIslandSaveData2.m_firstIslandData = Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.FirstIslandData>(json[i]);
				break;
			case (int)MAP_TYPE.SECOND_MAP:
				m_friednIslandSaveData2.m_secondIslandData= Drarivan.JSONSerializer.Deserialize<SaveDataModel_2.SecondIslandData>(json[i]);
				break;
			}
		}
		version = m_friednIslandSaveData2.m_commonData.version;
		return true;
	}

	public static SaveDataModel GetOldFriendIslandData()
	{
		return friendIslandSaveData;
	}
	public static SaveDataModel_2 GetFriendIslandData()
	{
		return m_friednIslandSaveData2;
	}

	private static string friendIslandName = string.Empty;

	public static string GetFriendIslandName()
	{
		return friendIslandName;
	}

	public static void SetFriendIslandName( string name )
	{
		friendIslandName = name;
	}


	private static string friendIslandAddress = string.Empty;
	public static string GetFriendIslandAddress()
	{
		return sInstance.FormatAddress( friendIslandAddress );
	}
	
	public static void SetFriendIslandAddress( string address )
	{
		friendIslandAddress = address;
	}

	private string FormatAddress( string address )
	{
		string formatAddress = string.Empty;
		// Only a 13-character address is formatted, as 4-3-3-3 groups. For example "1234567890123"
		// gives the ADDRESS label, ":", then "1234-567-890-123". Any other length gives an empty
		// string.
		if( address != null && address.Length == 13 )
		{
			// フォーマットなわけだ。郵便番号。.
			formatAddress =
				GameString.GetString( "ADDRESS" ) + ":" +
					address.Substring(  0,  4 ) + "-" +
					address.Substring(  4,  3 ) + "-" +
					address.Substring(  7,  3 ) + "-" +
					address.Substring( 10,  3 );
		}
		return formatAddress;
	}

	/**
	 * マイ島をセーブ.
	 */
	public static SaveDataModel_2 SaveMyIsland()
	{
		// The save is refused, logged and tracked only when both IDs are positive and differ. If
		// either ID is 0 or less, it saves.
		if (mySaveData.m_commonData.user.id != PlayerController.GetUserId ()
			&& (mySaveData.m_commonData.user.id > 0 && PlayerController.GetUserId () > 0)) 
		{
			Debug.LogError ("Other User ID !!! : " + mySaveData.m_commonData.user.id + " != " + PlayerController.GetUserId ());
			Native.TrackPageView ("OTHER_ID/SaveFriend");
			return null;
		}
		
		SaveDataManager.SaveDirect (mySaveData);

		return mySaveData;
	}

	/*
	 * フレンド島でお金が増えた時に呼ぶ。.
	 */
	public static bool AddMoneyToMyIsland( long addMoney )
	{
		// The snapshot's money fields are passed by ref, so earnings on a friend island go into
		// mySaveData, which SaveMyIsland later writes.
		return PlayerController.AddMoneyInternal( addMoney, ref mySaveData.m_commonData.user.money, ref mySaveData.m_commonData.user.all_use_money, "MyIsland" );
	}

	/**
	 * マイ島からお金情報を取得.
	 */
	public static long GetMoneyFromMyIsland()
	{
		return mySaveData.m_commonData.user.money;
	}

	/*
	 * レベル取得.
	 */
	public static int GetLevelFromMyIsland()
	{
		return mySaveData.m_commonData.user.lv;
	}

	/*
	 * キャットコイン.
	 */
	public static int GetCatCoinFromMyIsland()
	{
		return mySaveData.m_commonData.user.catCoin;
	}

	// セーブしたデータを取得.
	private static SaveDataModel_2 mySaveData;
	public static SaveDataModel_2 GetMyIslandData() {
		return mySaveData;
	}

	/**
	 * アイテム取得.
	 */
	public static int GetMyIslandItemCount(ItemList item)
	{
		// データ読み込みに失敗してるなら0.
		if (mySaveData == null || mySaveData.m_commonData == null || mySaveData.m_commonData.user == null) 
		{
			return 0;
		}
		// 持ち物通常アイテム
		int[] items = mySaveData.m_commonData.user.itemcount;
		
		int itemId = (int)item;
		// 正常であれば返す.
		if (itemId < 0 || items.Length <= itemId) 
		{
			return 0;
		} 
		else 
		{
			return items[itemId];
		}
	}

	/// <summary>
	/// 自分の島の種別を取得する.
	/// </summary>
	public static MAP_TYPE GetMyIslandType() {
		return mySaveData.m_commonData.user.curMap;
	}

	// チュートリアルデータを持って来る
	public static TutorialModel GetTutorialData(MAP_TYPE _type) {
		// Second-map tutorials return null when that island has no data. Every other type reads
		// the first island.
		if ( _type == MAP_TYPE.SECOND_MAP ) {
			if ( mySaveData.m_secondIslandData != null ) {
				return mySaveData.m_secondIslandData.tutorial;
			}
			return null;
		} else {
			return mySaveData.m_firstIslandData.tutorial;
		}
	}

	// セーブ用のふれんど島データ.
	public static FriendIslandModel GetFriendIslandSaveData()
	{
		FriendIslandModel data = new FriendIslandModel();
		data.hasRegisterFinished = HasRegisterFinished;

		// Each call builds a new model, and MoveFriendIslandDialog fills in the favorites.
		MoveFriendIslandDialog.SaveFavorite(data);
		
		return data;
	}

	public static void SetFriendIslandSaveData( FriendIslandModel data )
	{
		HasRegisterFinished = data.hasRegisterFinished;
		MoveFriendIslandDialog.LoadFavorite( data );
	}

	//共通ダイアログを開いたタイミングでFriendListを移動
	//お気に入りでのIsUpdate判定を行わない
	public static void OpenMoveFriendDialogInBootScene(FriendListModel friendList)
	{
		//BootSceneへ帰る前にリストをキープ
		MoveFriendIslandDialog.SetFriendListInBootScene (friendList);

		//島に戻ろうとする処理はBootSceneでやらないため強制的に値をセットし、無理やり
		//島に戻ろうとしている状況を作る。島に戻ろうとすれば自動的にBootSceneへ戻る。
		GameController.BackToHome = true;
	}
}
