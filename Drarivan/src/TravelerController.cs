/*
 * Singleton for the traveler feature. It holds colour and treasure tables with unlock state merged
 * from prefs, the player's own traveler save data, bit flags for dictionary receipt and letter
 * reading, and the visiting characters spawned from server data. SetBasePoint must come before
 * LoadSaveData, which hands the save on to the base point, and SetParam stores the server model
 * and realigns the letter flags. Once the base point is repaired, UpdateBasePoint respawns
 * visitors, regrows trees and refreshes the dictionary and letter badges. Update destroys
 * characters queued by RequestRemove, sends at most one idle deferred visitor home per frame and
 * mirrors the repair timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class TravelerController : EL_Singleton<TravelerController>
{

	// publicの変数
	public class ColorData
	{
		public int				id;
		public Color			color;
		public bool				unlocked;

		public ColorData() {}

		public ColorData( int _id, Color _color, bool _unlocked )
		{
			id = _id;
			color = _color;
			unlocked = _unlocked;
		}
	}

	/// <summary>
	/// Capacity of the letter read flags; every freshly created letter flag set has this many bits.
	/// </summary>
	public	static readonly int							LETTER_MAX = 30;
	/// <summary>
	/// Spawn and return positions for visitors; GetBasePosition uses the first on the first map and
	/// the second on any other map.
	/// </summary>
	public	static readonly Vector3						FIRST_MAP_BASE_POS = new Vector3( -32.14f, 21.29f, 79.89f );
	public	static readonly Vector3						SECOND_MAP_BASE_POS = new Vector3( -64.47f, 3.20f, 79.89f );

	// [SerializeField]の変数
	[SerializeField]	TravelerTreasureParam				m_masterData;
	[SerializeField]	Object								m_careTreeParticle;
	[SerializeField]	Object								m_careTreeParticle_Turn;	// ターントラベラー

	// 非publicの変数
	private	TravelerModel								m_travelerParam;
	private	TravelerBasePoint							m_basePoint;
	/// <summary>
	/// Visiting characters currently spawned, which Regenerate matches to server visitors by id.
	/// </summary>
	private	List<Character>								m_travelerList = new List<Character>();
	/// <summary>
	/// Characters queued by RequestRemove, destroyed at the start of the next Update.
	/// </summary>
	private	List<Character>								m_leaveList = new List<Character>();
	/// <summary>
	/// Visitors that must leave while still working; Update sends them home once they are idle.
	/// </summary>
	private	List<Character>								m_lateRemoveList = new List<Character>();
	private	TravelerSaveData							m_data =
	new TravelerSaveData();
	private	readonly int 								INVALID_ID = -1;
	/// <summary>
	/// Letter read flags indexed by mail position, newest first; null until loaded or first set.
	/// </summary>
	private	Bits										m_letterReadData;
	/// <summary>
	/// Dictionary receipt flags indexed by position in the treasure list.
	/// </summary>
	private	Bits										m_dictionaryRecvData;
	private	bool										m_isCheckServer;

	/// <summary>
	/// Built-in palette in enum order; the last two entries start locked.
	/// </summary>
	private	TravelerController.ColorData[]				m_DefaultColor = new TravelerController.ColorData[]
	{
		new TravelerController.ColorData( (int)TravelerCharacterColorType.Yellow         , new Color( 1f , 0.99607843f , 0.6627451f , 1f ) , true ),
		new TravelerController.ColorData( (int)TravelerCharacterColorType.Blue           , new Color( 0.79607844f , 0.8745098f , 1f , 1f ) , true ),
		new TravelerController.ColorData( (int)TravelerCharacterColorType.White          , new Color( 0.85882354f , 0.83137256f , 0.7294118f , 1f ) , true ),
		new TravelerController.ColorData( (int)TravelerCharacterColorType.CocoBrown      , new Color( 0.81960785f , 0.5568628f , 0.41568628f , 1f ) , true ),
		new TravelerController.ColorData( (int)TravelerCharacterColorType.Pink           , new Color( 1f , 0.8784314f , 0.9529412f , 1f ) , true ),
		new TravelerController.ColorData( (int)TravelerCharacterColorType.GoldYellow     , new Color( 1f , 0.93333334f , 0.39215687f , 1f ) , true ),
		new TravelerController.ColorData( (int)TravelerCharacterColorType.NavyBlue       , new Color( 0.5529412f , 0.6784314f , 0.8784314f , 1f ) , true ),
		new TravelerController.ColorData( (int)TravelerCharacterColorType.Mint           , new Color( 0.7019608f , 1f , 0.8156863f , 1f ) , true ),
		new TravelerController.ColorData( (int)TravelerCharacterColorType.Red            , new Color( 1f , 0.6392157f , 0.6392157f , 1f ) , true ),
		new TravelerController.ColorData( (int)TravelerCharacterColorType.ShadowBlue     , new Color( 0.49803922f , 0.58431375f , 0.72156864f , 1f ) , true ),
		new TravelerController.ColorData( (int)TravelerCharacterColorType.AJani2017Blue  , new Color( 1f , 0.42745098f , 0.69411767f , 1f ) , false ),
		new TravelerController.ColorData( (int)TravelerCharacterColorType.AJani2017Green , new Color( 0.87058824f , 1f , 0.7019608f , 1f ) , false ),
	};

	private	TravelerController.ColorData[]				m_ServerColor = new TravelerController.ColorData[ 0 ];



	// publicの変数



	public	TravelerController.ColorData[]				DefaultColor
	{
		get { return m_DefaultColor; }
	}
	public	TravelerController.ColorData[]				ServerColor
	{
		get { return m_ServerColor; }
	}
	public	TravelerTreasureParam						masterData
	{
		get { return m_masterData; }
	}

	/// <summary>
	/// Returns a fresh copy of the defaults, with ids from the prefs CSV marked unlocked (with no CSV,
	/// or an empty one, the defaults). The ids are 1-based: "3,11" unlocks index 2 and index 10. An
	/// empty entry within it would make int.Parse throw, and an id of 0 or lower gives a negative index.
	/// </summary>
	public	TravelerController.ColorData[]				GetColorList
	{
		get
		{
			string color_csv = PrefsAccessor.GetTravelerColors();
			if ( string.IsNullOrEmpty( color_csv ) )
			{
				return m_DefaultColor;
			}

			TravelerController.ColorData[] res = new TravelerController.ColorData[ m_DefaultColor.Length ];
			for ( int i = 0 ; i < res.Length ; ++i )
			{
				res[ i ] = new TravelerController.ColorData();
				res[ i ].id = m_DefaultColor[ i ].id;
				res[ i ].color = m_DefaultColor[ i ].color;
				res[ i ].unlocked = m_DefaultColor[ i ].unlocked;
			}

			foreach ( string colorId_str in color_csv.Split(',') )
			{
				int colorID = int.Parse( colorId_str ) - 1;
				if ( colorID < m_DefaultColor.Length )
				{
					res[ colorID ].unlocked = true;
				}
			}

			return res;
		}
	}
	/// <summary>
	/// Applies the same merge as GetColorList to the treasure master data: ids in the collection
	/// prefs CSV are 1-based indices, and the matching copies are marked unlocked. The result is
	/// rebuilt on every access.
	/// </summary>
	private	TravelerTreasureParam.Param[]				TreasureParam
	{
		get
		{
			string treasure_csv = PrefsAccessor.GetTravelerCollection();
			if ( treasure_csv == null || string.IsNullOrEmpty( treasure_csv ) )
			{
				return m_masterData.Params;
			}

			TravelerTreasureParam.Param[] res = new TravelerTreasureParam.Param[ m_masterData.Params.Count() ];
			for (int i = 0; i < res.Length; ++i)
			{
				res[i] = new TravelerTreasureParam.Param();
				res[i].no = m_masterData.Params[i].no;
				res[i].id = m_masterData.Params[i].id;
				res[i].rare = m_masterData.Params[i].rare;
				res[i].textKey = m_masterData.Params[i].textKey;
				res[i].unlocked = m_masterData.Params[i].unlocked;
			}

			foreach (string treasureId_str in treasure_csv.Split(','))
			{
				int treasureID = int.Parse(treasureId_str) - 1;
				if (treasureID < m_masterData.Params.Count())
				{
					res[treasureID].unlocked = true;
				}
			}

			return res;
		}
	}

	public TravelerTreasureParam.Param GetTreasureParam( ItemList id )
	{
		// Returns null when no treasure has this item id.
		return TreasureParam.FirstOrDefault( c => c.id == id );
	}

	public TravelerTreasureParam.Param[] GetTreasureParams()
	{
		return TreasureParam;
	}

	public TravelerTreasureParam.Param[] GetEnableTreasureParams()
	{
		TravelerTreasureParam.Param[] res = TreasureParam;

		// Keeps only entries unlocked either in the master data or through the prefs CSV.
		return res.Where( c => c.unlocked == true ).ToArray();
	}

	public bool IsTreasureItem( ItemList id )
	{
		return TreasureParam.FirstOrDefault( c => c.id == id ) != null;
	}

	protected override void Initialize()
	{
	}

	/// <summary>
	/// Clears per-scene links and flags but keeps m_data; the flag sets stay null until
	/// LoadSaveData or the setters recreate them.
	/// </summary>
	public void ResetValues()
	{
		m_travelerParam = null;
		m_basePoint = null;
		m_travelerList.Clear();
		m_leaveList.Clear();
		m_lateRemoveList.Clear();

		m_letterReadData = null;
		m_dictionaryRecvData = null;
		m_isCheckServer = false;
	}

	public TravelerBasePoint GetBasePoint()
	{
		return m_basePoint;
	}

	public TravelerModel GetServerData()
	{
		return m_travelerParam;
	}

	public int GetAccessoryHeadID()
	{
		return m_data.chara.headID;
	}

	public int GetAccessoryBodyID()
	{
		return m_data.chara.bodyID;
	}

	public Color GetCharaColor()
	{
		return m_data.chara.color;
	}

	public void SetAccessoryHeadID( int id )
	{
		m_data.chara.headID = id;
	}

	public void SetAccessoryBodyID( int id )
	{
		m_data.chara.bodyID = id;
	}

	public void SetCharaColor( Color col )
	{
		m_data.chara.color = col;
	}

	public bool HasPresent()
	{
		return m_data.chara.hasPresent;
	}

	public void SetPresent( bool hasPresent )
	{
		m_data.chara.hasPresent = hasPresent;
	}

	public void SetLikeCount( int cnt )
	{
		m_data.chara.likeCount = cnt;
	}

	public int GetLikeCount()
	{
		return m_data.chara.likeCount;
	}

	public bool IsRepair()
	{
		return m_data.process.isRepair;
	}

	public void UnlockDictionary()
	{
		m_data.process.isUnlockDictionary = true;

		// Needs a base point; the flag is set on the save data before the base point is updated.
		m_basePoint.UnlockDictionary();
	}

	public void UnlockCharaColor( int id )
	{
		// Keeps the unlocked colour list free of duplicates.
		if ( !m_data.chara.unlockedColorID.Contains( id ) )
		{
			m_data.chara.unlockedColorID.Add( id );
		}
	}

	public GameObject CreateCareTreeParticle( bool _isTurn )
	{
		if( _isTurn )
		{
			return (GameObject)Instantiate( m_careTreeParticle_Turn );
		}
		else
		{
			return (GameObject)Instantiate( m_careTreeParticle );
		}
	}

	/// <summary>
	/// Both flag sets are turned into strings before the copy, so they must exist, as they do after
	/// LoadSaveData.
	/// </summary>
	public void UpdateMasterSaveData( ref TravelerSaveData _savedata )
	{
		m_data.dictionaryNewFlag = m_dictionaryRecvData.ToString();
		m_data.chara.letterReadFlag = m_letterReadData.ToString();

		_savedata.Copy( m_data );
	}

	public void LoadSaveData( TravelerSaveData _saveData )
	{
		// Copies the save first, then rebuilds both flag sets from their strings and passes the
		// save on to the base point, which must already be set.
		m_data.Copy( _saveData );

		m_dictionaryRecvData = new Bits( _saveData.dictionaryNewFlag );
		m_letterReadData = new Bits( _saveData.chara.letterReadFlag );

		m_basePoint.Initialize( _saveData );
	}

	public bool IsDictionaryReceived( ItemList _id )
	{
		int index = GetDictionaryIndex( _id );

		// Indices past the stored flags count as not received, because saved flags may be shorter
		// than the current treasure list.
		if ( index < 0 || index >= m_dictionaryRecvData.Length )
		{
			return false;
		}

		return m_dictionaryRecvData[ index ];
	}

	public void SetDictionaryReceived( ItemList _id )
	{
		int index = GetDictionaryIndex( _id );
		if ( index < 0 )
		{
			return;
		}

		// Grows the flags to the current treasure count and keeps the old bits. For example, 10
		// stored bits, 15 treasures and index 12 give a 15-bit set with bits 0–9 copied and bit 12
		// set.
		if ( index >= m_dictionaryRecvData.Length )
		{
			Bits newFlags = new Bits( TreasureParam.Length );
			for ( int i = 0; i < m_dictionaryRecvData.Length; ++i )
			{
				newFlags[ i ] = m_dictionaryRecvData[ i ];
			}

			m_dictionaryRecvData = newFlags;
		}

		m_dictionaryRecvData[ index ] = true;
	}

	private int GetDictionaryIndex( ItemList _id )
	{
		// Returns the position in treasure order, or -1 when the item is not a treasure.
		for ( int i = 0; i < TreasureParam.Length; ++i )
		{
			if ( TreasureParam[ i ].id == _id )
			{
				return i;
			}
		}

		return -1;
	}

	public void UpdateDictionary()
	{
		if ( m_basePoint == null || PlayerController.I.GetMapType() != MAP_TYPE.FIRST_MAP )
		{
			return;
		}

		for ( int i = 0; i < m_masterData.Params.Length; ++i )
		{
			// The master data and TreasureParam share the same order, so i is also the dictionary
			// index; any owned but unreceived treasure turns the badge on.
			if ( PlayerController.GetItemCount( m_masterData.Params[ i ].id ) > 0 && !m_dictionaryRecvData[ i ] )
			{
				m_basePoint.SetNewDictionaryItem( true );
				return;
			}
		}

		m_basePoint.SetNewDictionaryItem( false );
	}

	public bool IsReadMail( int idx )
	{
		// With no loaded flags, every letter reads as unread.
		if ( m_letterReadData == null )
		{
			return false;
		}

		return m_letterReadData[ idx ];
	}

	public void SetReadMail( int idx )
	{
		// Creates a LETTER_MAX-bit set when none exists yet.
		if ( m_letterReadData == null || m_letterReadData.Length <= 0 )
		{
			m_letterReadData = new Bits( LETTER_MAX );
		}

		m_letterReadData[ idx ] = true;
	}

	public void UpdateMailBox()
	{
		if ( m_basePoint == null || PlayerController.I.GetMapType() != MAP_TYPE.FIRST_MAP )
		{
			return;
		}

		if ( m_travelerParam == null )
		{
			return;
		}

		List<TravelerMailModel> mails = m_travelerParam.mailList;

		// TOPIDが変わっていたら, フラグのずらしを行う
		UpdateMailFlags( mails );


		// The badge turns on when any current mail has an unread flag at its position.
		for ( int i = 0; i < mails.Count; ++i )
		{
			if ( !m_letterReadData[ i ] )
			{
				m_basePoint.SetNewLetter( true );
				return;
			}
		}

		m_basePoint.SetNewLetter( false );
	}

	public void UpdateMailList( List<Drarivan.Models.UserTravelerMailModel> _mailList )
	{
		if ( m_travelerParam == null )
		{
			Debug.LogError( "Unknown Error." );
			return;
		}

		if ( m_travelerParam.mailList == null )
		{
			m_travelerParam.mailList = new List<TravelerMailModel>();
		}

		// The server list replaces the stored mails wholesale, and the badge is then recomputed.
		m_travelerParam.mailList.Clear();

		foreach ( Drarivan.Models.UserTravelerMailModel mail in _mailList )
		{
			TravelerMailModel m = new TravelerMailModel();
			m.id = mail.id;
			m.title = mail.title;
			m.body = mail.body;
			m.type = mail.type;
			m.isFavorite = mail.isFavorite;

			m_travelerParam.mailList.Add( m );
		}

		UpdateMailBox();
	}

	public void UpdateOtherTraveler( List<Drarivan.Models.UserTravelerCharacterModel> _list )
	{
		if ( m_travelerParam == null )
		{
			Debug.LogError( "Unknown Error." );
			return;
		}

		if ( m_travelerParam.comeList == null )
		{
			m_travelerParam.comeList = new List<TravelerCharaModel>();
		}

		// The visitor list is replaced wholesale; Regenerate then spawns new ids and sends away
		// those that are gone.
		m_travelerParam.comeList.Clear();

		foreach ( Drarivan.Models.UserTravelerCharacterModel chara in _list )
		{
			TravelerCharaModel t = new TravelerCharaModel();
			t.id = chara.id;
			t.islandID = chara.island.userId;
			t.islandName = chara.island.name;
			t.talkText = chara.comment;
			t.headID = ( int )chara.head;
			t.bodyID = ( int )chara.body;
			t.bodyColor = chara.bodyColor;
			t.leaveTime = chara.leaveTime;
			t.canLike = chara.canNice;

			m_travelerParam.comeList.Add( t );
		}

		Regenerate();
	}

	public List<int> GetUnlockedColor()
	{
		return m_data.chara.unlockedColorID;
	}
	/// <summary>
	/// Resets repairTime to 0; once isRepair is set, Update stops copying the timer from the base
	/// point.
	/// </summary>
	public void OnRepairComplete()
	{
		m_data.process.isRepair = true;
		m_data.process.repairTime = 0;
	}

	void Update()
	{
		// Handled first, so destroyed characters are also dropped from the spawned and deferred
		// lists before the deferred pass reads them.
		if ( m_leaveList.Count > 0 )
		{
			foreach ( var chara in m_leaveList )
			{
				Destroy( chara.gameObject );

				if ( m_travelerList.Contains( chara ) )
				{
					m_travelerList.Remove( chara );
				}
				if ( m_lateRemoveList.Contains( chara ) )
				{
					m_lateRemoveList.Remove( chara );
				}
			}

			m_leaveList.Clear();
		}

		// At most one deferred entry is removed per frame: either a destroyed one, or the first
		// one that has stopped working, which is given the return-home state.
		if ( m_lateRemoveList.Count > 0 )
		{
			int removeIndex = -1;
			for ( int i = 0; i < m_lateRemoveList.Count; ++i )
			{
				Character chara = m_lateRemoveList[ i ];
				if ( chara == null )
				{
					removeIndex = i;
					break;
				}

				if ( !chara.IsWorking() )
				{
					CharacterState_TravelerReturnIsland.Parameter state = new CharacterState_TravelerReturnIsland.Parameter();

					if ( PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP )
					{
						state.nearGrid = new Vector2Int( 0, 18 );
					}
					else
					{
						state.nearGrid = new Vector2Int( 0, 9 );
					}
					state.returnPos = GetBasePosition();
					// Each leaving character takes a fresh queue number from the base point.
					state.no = GetBasePoint().GetNewQueueNo();

					chara.ChangeState( CharacterState.TravelerReturnIsland, state );

					m_travelerList.Remove( chara );

					removeIndex = i;
					break;
				}
			}

			if ( removeIndex >= 0 )
			{
				m_lateRemoveList.RemoveAt( removeIndex );
			}
		}

		// Copies the base point's repair timer into the save data until the repair is done.
		if ( PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP && m_basePoint != null && !m_data.process.isRepair )
		{
			m_data.process.repairTime = m_basePoint.GetRepairTime();
		}
	}

	public void SetBasePoint( TravelerBasePoint _basePoint )
	{
		m_basePoint = _basePoint;
	}

	public void SetParam( TravelerModel _param )
	{
		m_travelerParam = _param;

		if ( m_travelerParam == null )
		{
			return;
		}

		UpdateMailFlags( _param.mailList );
	}

	/// <summary>
	/// Mail lists are newest first, and letterTopID holds the id that was first last time. If that
	/// id now sits at position 2, two mails have arrived: old flags 0, 1, … move to 2, 3, … and the
	/// new slots start unread. At position 0 the flags stay as they are. If the id is not found,
	/// all flags reset, and a report is sent only when fewer than LETTER_MAX mails came.
	/// </summary>
	private void UpdateMailFlags( List<TravelerMailModel> list )
	{
		if ( list.Count > 0 )
		{
			// 新しいTOPIDが中に含まれているかを調べる
			int topPosition = -1;
			for ( int i = 0; i < list.Count; ++i )
			{
				if ( list[ i ].id == m_data.chara.letterTopID )
				{
					topPosition = i;
					break;
				}
			}

			// シフトを行う
			// ずらされた分、最初から
			if ( topPosition > 0 )
			{
				// マスタからずらされてきたフラグを読みこんでから下駄をはかせる
				// 新規は第一要素に挿入される
				Bits newFlags = new Bits( LETTER_MAX );

				if ( m_letterReadData != null )
				{
					int oldIdx = 0;
					for ( int i = topPosition; i < list.Count; ++i )
					{
						newFlags[ i ] = m_letterReadData[ oldIdx ];
						++oldIdx;
					}
				}


				m_letterReadData = newFlags;
			}
			// 含まれていない場合問題なので、リセット
			else if ( topPosition == -1 && m_letterReadData != null )
			{
				m_letterReadData = new Bits( LETTER_MAX );

				if ( list.Count < LETTER_MAX )
				{
					string message = "TRAVELER:Previous Top Mail is not found - " + m_data.chara.letterTopID.ToString();
					WebRequest.sInstance.sendReport(message);
				}
			}

			// Records the current newest id for the next comparison.
			m_data.chara.letterTopID = list[ 0 ].id;

			// お気に入りを開いたことにする
			for ( int i = 0; i < list.Count; ++i )
			{
				// Favourite mails always count as read.
				if ( list[ i ].isFavorite )
				{
					m_letterReadData[ i ] = true;
				}
			}
		}
	}

	public void UpdateBasePoint( bool isSuccess )
	{
		if ( m_basePoint == null )
		{
			return;
		}

		// Nothing happens until the base point is repaired.
		if ( !m_data.process.isRepair )
		{
			return;
		}

		if ( isSuccess && m_travelerParam != null )
		{
			Regenerate();

			CareTreeByBackTraveler();

			if ( PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP )
			{
				UpdateDictionary();
				UpdateMailBox();
			}
		}
	}

	public void Depart( int time )
	{
		if ( m_basePoint == null )
		{
			return;
		}

		m_basePoint.DepartMyTraveler( time );
	}

	public void UpdateDepartureTime( long _startTime, int _needTime )
	{
		m_data.process.startTime = _startTime;
		m_data.process.needTime = _needTime;
	}

	/// <summary>
	/// Destruction happens in the next Update, not here.
	/// </summary>
	public void RequestRemove( Character _chara )
	{
		m_leaveList.Add( _chara );
	}

	/// <summary>
	/// Reconciles the spawned characters with comeList by id. Unmatched visitors are spawned, with
	/// spawnIndex counting only new spawns; spawned characters whose id is gone are deferred if
	/// working, otherwise sent home at once.
	/// </summary>
	void Regenerate()
	{
		List<Character> removeList = new List<Character>();
		List<int> newIdList = new List<int>();

		int spawnIndex = 0;
		foreach ( var visitor in m_travelerParam.comeList )
		{
			Character found = null;
			foreach ( var chara in m_travelerList )
			{
				// Characters without a parameter are logged and skipped.
				if ( chara.SubParam == null )
				{
					Debug.LogError( "Unknown Traveler." );
					continue;
				}

				TravelerCharaModel model = ( TravelerCharaModel )chara.SubParam.GetParam();

				if ( visitor.id == model.id )
				{
					newIdList.Add( visitor.id );
					found = chara;
					break;
				}
			}

			if ( found == null )
			{
				Character traveler = CatController.CreateTraveler( GetBasePosition(), visitor, false, spawnIndex );

				m_travelerList.Add( traveler );
				newIdList.Add( visitor.id );
				++spawnIndex;
			}
		}

		//退去
		foreach ( var chara in m_travelerList )
		{
			Character f = chara;
			TravelerCharaModel model = ( TravelerCharaModel )chara.SubParam.GetParam();

			foreach ( var newID in newIdList )
			{
				if ( model.id == newID )
				{
					f = null;
					break;
				}
			}

			if ( f != null )
			{
				// Working characters are not interrupted; Update sends them home once they are
				// idle.
				if ( f.IsWorking() )
				{
					m_lateRemoveList.Add( f );
				}
				else
				{
					removeList.Add( f );
				}
			}
		}

		// remove
		if ( removeList.Count > 0 )
		{
			foreach ( var chara in removeList )
			{
				CharacterState_TravelerReturnIsland.Parameter state = new CharacterState_TravelerReturnIsland.Parameter();

				if ( PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP )
				{
					state.nearGrid = new Vector2Int( 0, 18 );
				}
				else
				{
					state.nearGrid = new Vector2Int( 0, 9 );
				}
				state.returnPos = GetBasePosition();
				state.no = GetBasePoint().GetNewQueueNo();

				chara.ChangeState( CharacterState.TravelerReturnIsland, state );

				m_travelerList.Remove( chara );
			}
		}
	}

	private void CareTreeByBackTraveler()
	{
		// Collects the trees flagged for regrowth that are not yet registered.
		List<TreeManager> resiousList = new List<TreeManager>();
		foreach ( Transform t in GameController.sInstance.m_ValuableTreeBox.transform )
		{
			TreeManager tm = t.GetComponent<TreeManager>();
			if ( tm != null )
			{
				if ( tm.m_State == TreeManager.TreeState.SIGN_REGROW && !tm.IsRegistRegrow() )
				{
					resiousList.Add( tm );
				}
			}
		}

		if ( resiousList.Count <= 0 )
		{
			return;
		}

		// Each unit of leaveCount regrows one tree. For example, leaveCount 2 with 5 candidates
		// regrows the first 2 and leaves leaveCount at 0.
		for( int i = 0; m_travelerParam.leaveCount > 0 && i < resiousList.Count; ++i )
		{
			resiousList[ i ].SetRegrow();
			resiousList[ i ].UpdateRegrow();

			m_travelerParam.leaveCount--;
		}
	}

	private Vector3 GetBasePosition()
	{
		if ( PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP )
		{
			return FIRST_MAP_BASE_POS;
		}

		return SECOND_MAP_BASE_POS;
	}
}
