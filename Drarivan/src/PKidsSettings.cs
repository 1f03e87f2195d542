/*
 * Holds settings for the PKIDS event behind a single instance created on first access through I,
 * and draws coin-order rewards from a weighted table. The rate and reward-list properties read
 * PKidsParameterModel when its IsEnable is set, and otherwise fall back to 1 or
 * PKidsParameterBase. LotOrderPKidsCoin builds its table from the reward list on first use and
 * keeps it until ClearCache is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PKidsSettings
{
	private static PKidsSettings m_Instance = null;

	public static string EVENT_NAME ="PKIDS";
	public static int ENABLE_LEVEL = 10;

	/// <summary>装飾KEYリスト</summary>
	private static readonly HashSet<ItemList> PKidsDecoparts = new HashSet<ItemList>(){
		ItemList.PKIDSSTAGE,
		ItemList.PKIDSSWING,
		ItemList.PKIDSFOUNTAIN,
		ItemList.PKIDSMUKKUCAR
	};

	private PKidsSettings()
	{
	}

	public static PKidsSettings I
	{
		get
		{
			return GetInstance();
		}
	}

	private static PKidsSettings GetInstance()
	{
		if (m_Instance == null)
		{
			m_Instance = new PKidsSettings();
		}
		return m_Instance;
	}

	/// <summary>
	/// Key-to-reward table for the weighted draw; null means not yet built.
	/// </summary>
	private Dictionary<int,Pair<ItemList,int>> m_CacheOrderPKidsCoinLot = null;
	
	#region GAME SETTINGS

	/// <summary>指定されたアイテムがPKIDS装飾品であるか</summary>
	public bool IsPKidsDecoparts(ItemList item)
	{
		// True only for the four ItemList values in PKidsDecoparts.
		foreach(var i in PKidsDecoparts)
		{
			if(i == item)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>イベントにレート補正が入るか</summary>
	public static float ORDER_PKIDSCOIN_RATE
	{
		get
		{
			if(PKidsParameterModel.IsEnable)
			{
				return PKidsParameterModel.ORDER_PKIDSCOIN_RATE;
			}
			else
			{
				return 1f;
			}
		}
	}
	/// <summary>メダル提出で与えられるアイテムのリスト</summary>
	public static List<DropPerItem> ORDER_PKIDSCOIN_TYPE_RATE
	{
		get
		{
			if(PKidsParameterModel.IsEnable)
			{
				return PKidsParameterModel.ORDER_PKIDSCOIN_TYPE_RATE;
			}
			else
			{
				return PKidsParameterBase.ORDER_PKIDSCOIN_TYPE_RATE;
			}
		}
	}

	#endregion
	#region LOT

	/// <summary>メダル提出のくじを引く</summary>
	public Pair<ItemList,int> LotOrderPKidsCoin()
	{
		// Built once; reward-list changes apply only after ClearCache. If the list yields no keys,
		// Range(0, 0) returns 0 and the lookup throws KeyNotFoundException.
		if(m_CacheOrderPKidsCoinLot == null)
		{	//イベント開始直後にしキャッシュを作る
			m_CacheOrderPKidsCoinLot = new Dictionary<int, Pair<ItemList, int>>();
			int cnt = 0;
			// Each entry adds Per consecutive keys holding its item and quantity, so Per 3 and Per
			// 1 give keys 0–2 and 3, drawn 75% and 25%; Per of 0 or less adds nothing.
			foreach ( var i in ORDER_PKIDSCOIN_TYPE_RATE )
			{
				for(int j=0;j<i.Per;j++)
				{
					m_CacheOrderPKidsCoinLot.Add( cnt, new Pair<ItemList, int>( i.Item, i.Qua ) );
					cnt++;
				}
			}
		}
		
		//引く
		return m_CacheOrderPKidsCoinLot[UnityEngine.Random.Range(0,m_CacheOrderPKidsCoinLot.Count)];
	}

	public void ClearCache()
	{
		m_CacheOrderPKidsCoinLot = null;
	}

	#endregion
}
