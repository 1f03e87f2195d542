/*
 * Keeps lists of candidate bonus drops for each drop type, rolls them into drop results, and plays
 * drop animations for item lists. Callers add entries with Regist or RegistOrUpdateData and keep
 * the returned id so Unregist can remove them later, or clear a whole user type with UnregistAll.
 * LotItems keeps entries that match the sub type and the player's unlock level, then rolls a 0–100
 * value against each entry's probability. ShowDropItem and ShowDropItemNone start a coroutine that
 * creates one drop object per item, spacing them out over time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BonusItemController : EL_Singleton< BonusItemController >
{
	public enum DropType
	{
		FIELD,				// 畑を耕した時点.
		FACILITY,			// 施設からドロップする時点.
		MOLE_CRAB,			// モグラ叩きの楽しみ方をしたとき.
		FISHING,			// 釣りをしたとき.
		FACILITY_DECO,		// 空の施設を作ったとき.
		ANIMAL,				// アニマルを飼ったとき.
		ROCK_STAR,			// ロックスターを飼ったとき.
	}

	public enum UserType
	{
		DEFAULT_TYPE,
		PUZZLE_EVENT,		// パズルイベント.
		BONUS_DROP_EVENT	// 配置した時に、通常のドロップ品以外でドロップ.
	}

	/// <summary>
	/// One candidate drop; m_prob is a percentage checked against a 0–100 roll, and entries with
	/// m_IsSilent set are skipped by IsEventEffectEnable.
	/// </summary>
	public class RegistData
	{
		public int				m_id;
		public ItemList			m_item;
		public float			m_prob;
		public int				m_count;
		public UserType			m_userType;
		public ItemList			m_subType;			// tree, juvenile等
		public bool				m_IsSilent;			// 控えめなものか、
	}

	public class ResultData
	{
		public ItemList	item;
		public int		count;
		public UserType	userType;

		public ResultData()
		{
		}
		
		public ResultData( ItemList _item, int _count, UserType _userType )
		{
			item		= _item;
			count		= _count;
			userType	= _userType;
		}

	}

	// Encapsulation[Inspector上で設定が入る部分].
	[SerializeField]	private		DropItem		m_dropItemPrefab;				// ドロップのプレファブ.

	// Encapsulation[変数部].
	private int		m_idCount;
	
	/// <summary>
	/// Keyed by the DropType cast to int; lists keep insertion order, so when LotItems has a cap,
	/// earlier entries fill it first.
	/// </summary>
	private	Dictionary< int, List< RegistData > > m_registData = new Dictionary<int, List<RegistData>>();

	// Operation[関数部].
	/*!
	 * @breif	初期化イベント.
	 */

	protected override void Initialize()
	{
	}




	/// <summary>
	/// Duplicates are matched on item, count, user type and sub type only, so a repeat call that
	/// differs only in probability or silence returns -1 and keeps the stored values. Ids come from
	/// one counter shared by all drop types.
	/// </summary>
	public int Regist( DropType _type, ItemList _itemID, int _cnt, float _prob, UserType _userType, ItemList _sub, bool _isSilent )
	{
		if ( !m_registData.ContainsKey( (int)_type ) )
		{
			m_registData.Add( (int)_type, new List<RegistData>() );
		}
		List<RegistData> set = m_registData[ (int)_type ];

		// 重複分は登録しない.
		foreach ( RegistData data in set )
		{
			if ( data.m_item == _itemID && data.m_count == _cnt && data.m_userType == _userType && data.m_subType == _sub)
			{
				return -1;
			}
		}
		
		RegistData reg = new RegistData();
		// Pre-increment makes the first id 1, so the -1 duplicate result never matches a real id.
		reg.m_id		= ++m_idCount;
		reg.m_item		= _itemID;
		reg.m_prob		= _prob;
		reg.m_count		= _cnt;
		reg.m_userType	= _userType;
		reg.m_subType	= _sub;
		reg.m_IsSilent	= _isSilent;

		m_registData[ (int)_type ].Add( reg );
		
		return reg.m_id;
	}

	/// <summary>
	/// Uses the same match key as Regist; on a match only m_prob is changed and the existing id is
	/// returned, while m_IsSilent keeps its old value.
	/// </summary>
	public int RegistOrUpdateData( DropType _type, ItemList _id, int _cnt, float _prob, UserType _userType = UserType.DEFAULT_TYPE, ItemList _sub = ItemList.NONE, bool _isSilent = true )
	{
		if ( m_registData.ContainsKey( (int)_type ) )
		{
			List<RegistData> dataList = m_registData[ (int)_type ];
			for ( int i = 0; i < dataList.Count; i++ )
			{
				if ( dataList[i].m_item == _id && dataList[i].m_count == _cnt && dataList[i].m_userType == _userType && dataList[i].m_subType == _sub )
				{
					dataList[i].m_prob = _prob;
					return dataList[i].m_id;
				}
			}
		}

		return Regist( _type, _id, _cnt, _prob, _userType, _sub, _isSilent );
	}

	
	/// <summary>
	/// Removes at most one entry; an id stored under another drop type is not found here, so
	/// nothing happens.
	/// </summary>
	public void Unregist( DropType _type, int _id )
	{
		if ( !m_registData.ContainsKey( (int)_type ) )
		{
			return;
		}
		List<RegistData> set = m_registData[ (int)_type ];
		
		for ( int i = 0; i < set.Count; i++ )
		{
			if ( set[i].m_id == _id )
			{
				set.RemoveAt( i );
				return;
			}
		}
	}
	
	/// <summary>
	/// With the default argument only DEFAULT_TYPE entries are removed, and event entries stay.
	/// </summary>
	public void UnregistAll( DropType _type, UserType _userType = UserType.DEFAULT_TYPE )
	{
		if ( !m_registData.ContainsKey( (int)_type ) )
		{
			return;
		}
		List<RegistData> set = m_registData[ (int)_type ];
		
		// Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
		for ( int i = set.Count - 1; i >= 0; i-- )
		{
			if ( set[ i ].m_userType == _userType )
			{
				set.RemoveAt( i );
			}
		}
	}

	/// <summary>
	/// True as soon as one non-silent entry with this user type and sub type is found.
	/// </summary>
	public bool IsEventEffectEnable( DropType _type, UserType _userType, ItemList _sub )
	{
		if ( m_registData.ContainsKey( (int)_type ) )
		{
			foreach ( RegistData data in m_registData[ (int)_type ] )
			{
				if( data.m_userType == _userType && data.m_subType == _sub && !data.m_IsSilent )
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null when the type has never been registered, but an empty list when entries exist
	/// and none pass; count -1 means no cap beyond the list size.
	/// </summary>
	public List<ResultData> LotItems( DropType _type, ItemList _sub = ItemList.NONE, int count = -1 )
	{
		if ( !m_registData.ContainsKey( (int)_type ) )
		{
			return null;
		}

		List<ResultData> result	= new List<ResultData>();
		if ( count == -1 )
		{
			count	= m_registData[ (int)_type ].Count;
		}
		foreach ( RegistData data in m_registData[ (int)_type ] )
		{
			// The cap limits successful drops, not entries examined: with count 1 and three
			// entries at 100%, only the first eligible one is returned.
			if ( result.Count >= count )
			{
				break;
			}

			if ( data.m_subType != _sub )
			{
				continue;
			}

			ItemListParam.InnerClass item = GameController.GetItemParam( data.m_item ); 
			if ( item == null || item.UnLockLevel > PlayerController.GetLevel() )
			{
				continue;
			}

			// Both float bounds are inclusive; m_prob 30 passes when dice ≤ 30, roughly a 30%
			// chance, and 100 always passes.
			float dice = UnityEngine.Random.Range( 0.0f, 100.0f );
			if ( dice <= data.m_prob )
			{
				result.Add( new ResultData( data.m_item, data.m_count, data.m_userType ) );
			}
		}

		return result;
	}


	public void ShowDropItemNone( List<ItemList> _items, Vector3 pos )
	{
		StartCoroutine( _DropItemAnimation( _items, pos, null) );
	}
	
	public void ShowDropItem( List<ItemList> _items, Vector3 pos )
	{
		// Only the first item selects the target transform, so the list must hold at least one
		// item.
		if ( _items[ 0 ] == ItemList.UPGRADE_CONSTELLATIONDOME_ITEM )
		{
			StartCoroutine( _DropItemAnimation( _items, pos, UpgradeEventUIManager.sInstance.UITarget.transform ) );
		}
		else
		{
			StartCoroutine( _DropItemAnimation( _items, pos, UIController.sInstance.m_ShutterIcon ) );
		}
	}

	private IEnumerator _DropItemAnimation( List<ItemList> items, Vector3 pos, Transform toParent )
	{
		int	sameFrameCount	= 0;
		// Under 10 items, each spawn is followed by a 0.2 s wait, so 5 items take 1 s. From 10
		// items on, two items spawn per wait of 0.2/count s, so 20 items give ten waits of 0.01 s,
		// 0.1 s in total.
		int	sameFrameCountMax	= items.Count >= 10 ? 2 : 1;
		for ( int i = 0; i < items.Count; i++ )
		{
			GenerateDropItemAnimation( items[ i ], pos, toParent );

			sameFrameCount++;
			if ( sameFrameCountMax <= sameFrameCount )
			{
				sameFrameCount	= 0;
				if ( items.Count < 10 )
				{
					yield return new WaitForSeconds( 0.2f );
				}
				else
				{
					yield return new WaitForSeconds( 0.2f / items.Count );
				}
			}
		}
	}

	private void GenerateDropItemAnimation( ItemList item, Vector3 pos, Transform toParent )
	{
		DropItem drop	= Instantiate( m_dropItemPrefab );
		// Parent is set before position, so the world position given is kept.
		drop.transform.parent		= GameController.sInstance.m_FlowerSeedBox.transform;
		drop.transform.position		= pos;
		drop.transform.localScale	= Vector3.one;
		drop.gameObject.SetActive( true );
		
		ItemListParam.InnerClass data	= GameController.GetItemParam( item );

		// パズルのピースを分割数以上持っていた場合は、集め終わっているとみなし.
		// 交換ピースを出す.
		if ( data != null && data.ShopType == ShopType.PUZZLE_PIECE )
		{
			// Swaps in the exchange piece when the player already holds at least divCnt of this
			// piece; a matching entry with too few pieces lets the loop continue.
			PuzzleParam	param	= GameController.sInstance.GetPuzzleParam();

			foreach ( PuzzleParam.Param eachParam in param.Params )
			{
				if ( eachParam.pieceID == item )
				{
					// 分割数以上持っていた場合.
					int	useCnt	= eachParam.divCnt;
					if ( PlayerController.GetItemCount( item ) >= useCnt )
					{
						item	= ItemList.PUZZLE_EXCHANGE_PIECE;
						break;
					}
				}
			}
		}

		// Every drop object shows a single unit, using the item after any puzzle substitution.
		drop.SetItem( item, 1 );
		drop.StartAnimation( item, 1, item, toParent );
	}
}
