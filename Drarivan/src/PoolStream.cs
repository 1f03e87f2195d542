/*
 * Runs a stream pool decoration with one bridge entry and four pool entries, indexed in
 * ACTION_TYPE order. IsUsable reserves one bit of m_UsedMask per entry and draws a weighted random
 * POOL_TYPE (swim, float or ball) for the character. Characters in the pool line up in
 * m_PoolQueue: they enqueue, wait until IsPoolQueuePeek is true for them, then dequeue when
 * leaving. Splash particles are stopped in Awake and played on request. The queue is emptied each
 * frame while objManager reports the object as not fixed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PoolStream : DecopartsManager
{
	//ActionType列挙体
	public enum ACTION_TYPE
	{
		/// <summary>
		/// Entry index i maps to ACTION_TYPE i: 0 is the bridge, and 1 to 4 are the pool entries.
		/// </summary>
		BRIDGE1 = 0,
		POOL1,
		POOL2,
		POOL3,
		POOL4,
	}
	//PoolType列挙体
	public enum POOL_TYPE
	{
		SWIM = 0,
		FLOAT,
		BALL,
	}

	//パラメータ
	public class RoutineParam
	{
		/// <summary>
		/// actionType and index come from the entry index, usemask is that entry's bit for Finish,
		/// and poolType is drawn once per use.
		/// </summary>
		public	ACTION_TYPE actionType;
		public POOL_TYPE poolType;
		public int	index;
		public int usemask;
	};

	[SerializeField] ParticleSystem			m_MainSplash;
	[SerializeField] List<ParticleSystem>	m_Splashes;
	/// <summary>
	/// Bit i is set while entry i is reserved; cleared in Awake and bit by bit in Finish.
	/// </summary>
	int				m_UsedMask;


	//変数
	//出入り口
	[SerializeField] public List<Vector3>	m_EntryPointList = new List<Vector3>();
	/// <summary>
	/// These points are serialized local to this part; the properties below return them through
	/// TransformPoint or TransformPointList on every read.
	/// </summary>
	[SerializeField] public List<Vector3>	m_ExitPointList = new List<Vector3>();
	//橋
	[SerializeField] public List<Vector3>	m_BridgePointList = new List<Vector3>();
	//プール
	//プール入り口
	[SerializeField] public Vector3			m_PoolStartPoint = Vector3.zero;
	//プール待機位置
	[SerializeField] public List<Vector3>	m_PoolWaitPointList = new List<Vector3>();
	//プール脱け
	[SerializeField] public Vector3			m_PoolEndPoint = Vector3.zero;
	//首上げ
	public float							m_PoolWaveSwingInterval = 0.5f;
	public float							m_PoolWaveUpSwing = 0.5f;
	public float							m_PoolWaveDownSwing = -0.5f;
	//プール内
	[SerializeField] public List<Vector3>	m_PoolPointList = new List<Vector3>();
	//プカプカ時間
	public float				m_PoolFloatTotalTime = 10.0f;
	public float				m_PoolFloatSplashTimeFlont = 3.0f;
	public float				m_PoolFloatSplashTimeBack = 4.0f;
	//泳ぎ
	[SerializeField] public List<Vector3>	m_SwimFrontPointList = new List<Vector3>();
	[SerializeField] public List<Vector3>	m_SwimBackPointList = new List<Vector3>();
	//泳ぎ速度
	public float			m_SwimSpeed = 1.5f;
	//流し時間
	public float				m_SwimBackTotalTime = 10.0f;
	public float				m_SwimSplashTimeFlont = 3.0f;
	public float				m_SwimSplashTimeBack = 4.0f;
	//ボール
	[SerializeField] public List<Vector3>	m_BallPointList = new List<Vector3>();
	//総毬突き時間
	public float				m_BallTotalTime = 10.0f;
	public float				m_BallSplashTimeFlont = 3.0f;
	public float				m_BallSplashTimeBack = 4.0f;
	
	// 毬重さ
	[SerializeField] private float m_BallWeight = 1.0f;
	// ぷかぷか重さ
	[SerializeField] private float m_PoolFloatWeight = 1.0f;
	// 泳ぎ重さ
	[SerializeField] private float m_SwimWeight = 1.0f;

	// プール待ち行列
	private Queue<CharacterState_Decoparts_PoolStream> m_PoolQueue = new Queue<CharacterState_Decoparts_PoolStream>();

    // ================================================================================
	//入り口リスト
	public List<Vector3>	EntryPointList {get {return TransformPointList( m_EntryPointList ); }}
	//出口リスト
	public List<Vector3>	ExitPointList {get {return TransformPointList( m_ExitPointList ); }}
	//橋
	public List<Vector3> BridgePointList{get{ return TransformPointList( m_BridgePointList ); }}
	//プール入り口
	public Vector3			PoolStartPoint {get {return TransformPoint( m_PoolStartPoint ); }}
	//プール待機位置
	public List<Vector3> 	PoolWaitPointList {get {return TransformPointList( m_PoolWaitPointList ); }}
	//プール脱け
	public Vector3			PoolEndPoint {get {return TransformPoint( m_PoolEndPoint ); }}
	//プール内
	public List<Vector3>	PoolPointList {get {return TransformPointList( m_PoolPointList ); }}
	//泳ぎ
	public List<Vector3>	SwimFrontPointList {get {return TransformPointList( m_SwimFrontPointList ); }}
	public List<Vector3>	SwimBackPointList {get {return TransformPointList( m_SwimBackPointList ); }}
	//ボール
	public List<Vector3>	BallPointList {get {return TransformPointList( m_BallPointList ); }}

    // ================================================================================
    // public override

    //-------------------------------------------------
    // リビジョンした取得
    //-------------------------------------------------
    public override Vector3[] GetEntryPoints()
    {
        // RevisionTurn is applied to the list before it is converted to an array.
        return RevisionTurn( m_EntryPointList ).ToArray();
    }

    //-------------------------------------------------
    // 利用チェック
    //-------------------------------------------------
    public override bool IsBusy()
    {
        return m_UsedMask != 0;
    }

    //-------------------------------------------------
    // 利用チェック
    //-------------------------------------------------
    public override bool IsAllBusy()
    {
		// Five entries give flag (1 << 5) - 1 = 31, so all five bits must be set.
		int flag = (1 << m_EntryPointList.Count) - 1;
        return (m_UsedMask & flag) == flag;
    }

	//-------------------------------------------------
	// 入口が使われているかチェック
	//-------------------------------------------------
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Each entry is checked only against its own bit.
		return (m_UsedMask & ( 1 << entryPointIndex )) != 0;
	}

    //-------------------------------------------------
    // 動作アニメーションチェック
    //-------------------------------------------------
    public override bool IsPlayingAnimation()
    {
		return IsAllBusy();
    }

	//-------------------------------------------------
	// アニメーション呼び出し可能か
	//-------------------------------------------------
	public override bool IsAnimationEnable()
	{
		// Animations may start only while no entry is reserved at all.
		return !IsBusy();
	}

    // ================================================================================
    // unity override

    //-------------------------------------------------
    // Awake
    //-------------------------------------------------
    protected override void Awake()
    {
        base.Awake(); 

		// パーティクル初期化
		m_Splashes[ 0 ].Stop();
		// The splash particles begin stopped; PlaySplash and PlayMainSplash start them.
		m_Splashes[ 1 ].Stop();
		m_MainSplash.Stop();
		m_UsedMask = 0;
    }
	//-------------------------------------------------
	// プール終了
	//-------------------------------------------------
	public void Finish( int useMask )
	{
		// Clears only the given bits; other reservations stay in place.
		m_UsedMask &= ~useMask;
	}
	//-------------------------------------------------
	// プールに進入
	//-------------------------------------------------
	public void EnqueuePool( CharacterState_Decoparts_PoolStream chara )
	{
		// The queue keeps arrival order, and the head is the character allowed to go next.
		m_PoolQueue.Enqueue( chara );
	}
	//-------------------------------------------------
	// プール待ち行列先頭チェック
	//-------------------------------------------------
	public bool IsPoolQueuePeek( CharacterState_Decoparts_PoolStream chara )
	{
		// This is an identity check on the head. Queue.Peek throws InvalidOperationException on an
		// empty queue, so EnqueuePool must have been called first.
		if ( m_PoolQueue.Peek() == chara )
		{
			return true;
		}
		return false;
	}
	//-------------------------------------------------
	// プールを出る
	//-------------------------------------------------
	public void DequeuePool()
	{
		// Removes the head whatever the caller; it does not check that the caller is the head.
		m_PoolQueue.Dequeue();
	}

	//-------------------------------------------------
	// 飛沫し
	//-------------------------------------------------
	public void PlaySplash( int index )
	{
		// index selects a splash in m_Splashes.
		m_Splashes[ index ].Play();
	}

	//-------------------------------------------------
	// 滝の飛沫し
	//-------------------------------------------------
	public void PlayMainSplash()
	{
		m_MainSplash.Play();
	}
	//-------------------------------------------------
	// 更新
	//-------------------------------------------------
	new public void Update()
	{
		base.Update();

		// 確実に出現時のみ実行
		if( objManager != null && !objManager.IsFixed() )
		{
			// Drops every queued character while the object is not yet fixed.
			m_PoolQueue.Clear();
		}
	}

    // ================================================================================
    // DecopartsManager override

    //-------------------------------------------------
    // 利用できるかどうか
    //-------------------------------------------------
    protected override Param IsUsable( Character chara )
    {
		//全て使われている場合
        if( IsAllBusy() )
        {
            return null;
        }

        Vector3 relativePos = chara.transform.localPosition - transform.localPosition;

		//個数分
		for( int i = 0; i < Enum.GetNames(typeof(ACTION_TYPE)).Length; ++i )
		{
			//すでに使われている場合
			int flag = 1 << i;
			// The loop runs over the five ACTION_TYPE values and reads m_EntryPointList at the
			// same index. An entry whose bit is set is skipped.
			if( ( m_UsedMask & flag ) != 0 )
			{
				continue;
			}
			Vector3 point = RevisionTurn( m_EntryPointList[i] );
			// Entries farther than the squared limit from the character are skipped.
			if( ( point - relativePos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			
			//パラメータ設定
			var param		= new RoutineParam();
			param.actionType	= ( ACTION_TYPE )i;
			// A new pool type is drawn for each reservation, so each use may differ.
			param.poolType		= RandomPoolType();
			param.index		= i;
			param.usemask	= flag;

			// The entry is reserved before returning, so it is not handed out twice.
			m_UsedMask			|= param.usemask;

			//ステート変更要求
			return CreateParam( CharacterState.Decoparts_PoolStream, param );
		}
		// Null when no free entry is close enough.
		return null;
    }
	
	//-------------------------------------------------
	// ランダムにプールの種類を選択
	//-------------------------------------------------
	private POOL_TYPE RandomPoolType()
	{
		// The weight ranges stack in the order ball, float, swim. Example: with weights 1, 1, 1,
		// allweight is 3; Select 0.5 gives BALL, 1.5 gives FLOAT, and 2.5 gives SWIM. Anything at
		// or past the ball plus float weight is SWIM.
		float allweight = m_BallWeight + m_PoolFloatWeight + m_SwimWeight;
		float Select = UnityEngine.Random.Range( 0, allweight );

		if ( Select < m_BallWeight )
		{
			return POOL_TYPE.BALL;
		}

		if ( Select < ( m_BallWeight + m_PoolFloatWeight ) )
		{
			return POOL_TYPE.FLOAT;
		}
		
		return POOL_TYPE.SWIM;
	}
}
