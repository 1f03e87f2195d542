/*
 * Runs a big-bucket pool decoration with three target slots and four audience slots. IsUsable
 * reserves one bit of m_UseMask per entry index, and that index doubles as the Type value.
 * Audience entries are offered only after all three target entries are reserved. Target characters
 * register themselves so others can poll their TargetState. The animation methods drive the shared
 * bucket, pulley, water and particle effects, and act only when called with index 0. Finish
 * releases a reservation, and while the object is not fixed, Update keeps resetting the
 * animations.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PoolBigBucket : DecopartsManager
{
	//パラメーター
	[Serializable] public class TargetParams
	{
		/// <summary>
		/// Timings in seconds; _PlayPoolSound reads fallSoundTime and aquaParticleTime.
		/// </summary>
		public float  fallingTime;
		public float  fallSoundTime;
		public float  aquaParticleTime;
	}

	//パラメーター
	public class AudienceParams
	{
		//ここに観客パラメータ
	}

	[Serializable] public class Animes
	{
		public List<exSpriteAnimation> pulleyList;		// 滑車アニメ
		public exSpriteAnimation bucket;				// 大きなバケツが落ちてくるアニメ
		public exSpriteAnimation inWater;				// 大きなバケツの水アニメ
		public exSpriteAnimation inWater2;				// 大きなバケツの裏側の水アニメ
		public exSpriteAnimation fallWater;				// 大きなバケツより水が落下
		public exSpriteAnimation faucetWater;			// 蛇口から水が落下
	}

	//パラメーター構造体
	public class RoutineParam
	{
		/// <summary>
		/// index and actionType both come from the entry index, and useMask is that entry's single
		/// bit, which is passed back to Finish.
		/// </summary>
		public int index;
		public int useMask;
		public Type actionType;
	};

	// 入口の種類
	public enum Type
	{
		/// <summary>
		/// Values are entry indices: 0 to 2 are target entries and 3 to 6 are audience entries,
		/// because IsUsable casts the entry index straight to Type. The order of m_EntryPointList
		/// has to follow this.
		/// </summary>
		TARGET1 = 0,
		TARGET2 = 1,
		TARGET3 = 2,
		AUDIENCE1 = 3,
		AUDIENCE2 = 4,
		AUDIENCE3 = 5,
		AUDIENCE4 = 6,
	}

	// ターゲット最大数
	public static int MAX_TARGET_COUNT = 3;

	//パラメータ
	[SerializeField] public TargetParams m_TargetParams;
	[SerializeField] public AudienceParams m_AudienceParams;
    [SerializeField] private Animes m_Animes;

	//接続されているもの類
	public List<ParticleSystem> m_AquaParticleList;

	/// <summary>
	/// One bit per entry index, set while that entry is reserved; cleared in Awake and by Finish.
	/// </summary>
	private int m_UseMask;

	/// <summary>
	/// These points are serialized local to this part; the matching properties below pass them
	/// through TransformPointList on every read.
	/// </summary>
	[SerializeField] public List<Vector3> m_EntryPointList = new List<Vector3>();
	[SerializeField] public List<Vector3> m_WaitOtherPointList = new List<Vector3>();
	[SerializeField] public List<Vector3> m_ExitPointList = new List<Vector3>();
	[SerializeField] public List<Vector3> m_InPointList = new List<Vector3>();
	[SerializeField] public List<Vector3> m_WaitFallPointList = new List<Vector3>();
	[SerializeField] public List<Vector3> m_OutPointList = new List<Vector3>();
	[SerializeField] public List<Vector3> m_AudiencePointList = new List<Vector3>();

	// 相手キャラリスト
	public List<CharacterState_Decoparts_PoolBigBucket> m_TargetCharacters = new List<CharacterState_Decoparts_PoolBigBucket>();

	// 入口リスト
	public List<Vector3> EntryPointList { get{ return TransformPointList( m_EntryPointList ); } }
	// 相手待機リスト
	public List<Vector3> WaitOtherPointList { get{ return TransformPointList( m_WaitOtherPointList ); } }
	// 退出リスト
	public List<Vector3> ExitPointList { get{ return TransformPointList( m_ExitPointList ); } }
	// 入水リスト
	public List<Vector3> InPointList { get{ return TransformPointList( m_InPointList ); } }
	// 落下待機リスト
	public List<Vector3> WaitFallPointList { get{ return TransformPointList( m_WaitFallPointList ); } }
	// 出水リスト
	public List<Vector3> OutPointList { get{ return TransformPointList( m_OutPointList ); } }
	// 観客リスト
	public List<Vector3> AudiencePointList { get{ return TransformPointList( m_AudiencePointList ); } }


	//-------------------------------------------------
	// リビジョンした取得
	//-------------------------------------------------
	public override Vector3[] GetEntryPoints()
	{
		// The entry points pass through RevisionTurn and are returned as an array.
		return RevisionTurn( m_EntryPointList.ToArray() );
	}

	//-------------------------------------------------
	// 利用チェック
	//-------------------------------------------------
	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	//-------------------------------------------------
	// 利用チェック
	//-------------------------------------------------
	public override bool IsAllBusy()
	{
		// With seven entries, flag = (1 << 7) - 1 = 127, so all seven bits must be set.
		int flag = (1 << m_EntryPointList.Count) - 1;
		return (m_UseMask & flag) == flag;
	}

	//-------------------------------------------------
	// 入口が使われているかチェック
	//-------------------------------------------------
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// A target entry is busy only when its own bit is set.
		if( entryPointIndex == (int)Type.TARGET1 || 
			entryPointIndex == (int)Type.TARGET2 || 
			entryPointIndex == (int)Type.TARGET3 )
		{
			return (m_UseMask & ( 1 << entryPointIndex )) != 0;
		}
		// An audience entry counts as busy while any target slot is still free, and also when its
		// own bit is set. Example: with bits 0 and 1 set and entry 4 free, IsTargetAllBusy is
		// false, so entry 4 reports busy.
		return !IsTargetAllBusy() || ( (m_UseMask & ( 1 << entryPointIndex )) != 0 );
	}

	//-------------------------------------------------
	// ターゲット達が全て使われているかチェック
	//-------------------------------------------------
	public bool IsTargetAllBusy()
	{
		// True only when bits 0, 1 and 2 are all set; audience bits are ignored.
		if( (m_UseMask & ( 1 << (int)Type.TARGET1 )) != 0 && 
			(m_UseMask & ( 1 << (int)Type.TARGET2 )) != 0 && 
			(m_UseMask & ( 1 << (int)Type.TARGET3 )) != 0 )
		{
			return true;
		}

		return false;
	}

	//-------------------------------------------------
	// 動作アニメーションチェック
	//-------------------------------------------------
	public override bool IsPlayingAnimation()
	{
		// The part counts as animating only when every entry, targets and audience alike, is
		// reserved.
		return IsAllBusy();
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
			// Runs every frame while objManager reports the object as not fixed, which holds the
			// bucket animations at their reset frames.
			AllResetAnimation( 0 );
		}
	}

	//-------------------------------------------------
	// 利用できるかどうか
	//-------------------------------------------------
	protected override Param IsUsable( Character chara )
	{
		// Quick exit when every entry bit is already set.
		if( IsAllBusy() )
		{
			return null;
		}

		Vector3 relativePos = chara.transform.localPosition - transform.localPosition;

		// 入口リスト
		for( int i = 0; i < m_EntryPointList.Count; i++ )
		{
			// This goes through IsBusyByEntryPoint, so audience entries are skipped until all
			// three targets are reserved.
			if( IsBusyByEntryPoint( i ) )
			{
				continue;
			}

			Vector3 point = RevisionTurn( m_EntryPointList[i] );
			if ((point - relativePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.index			= i;
			param.actionType	= (Type)i;
			param.useMask		= 1 << i;
			// The bit is set before CreateParam, so a later call cannot hand out the same entry.
			m_UseMask			|= param.useMask;

			return CreateParam( CharacterState.Decoparts_PoolBigBucket, param );
		}

		// Null when no free entry lies within ENTRY_DISTANCE_LIMIT_SQR of the character.
		return null;
	}


	//-------------------------------------------------
	// 相手を登録
	//-------------------------------------------------
	public void RegisterTarget( CharacterState_Decoparts_PoolBigBucket chara )
	{
		// Duplicates are ignored, so each character appears at most once in the list.
		if( !m_TargetCharacters.Contains( chara ) )
		{
			m_TargetCharacters.Add( chara );
		}
	}
	//-------------------------------------------------
	// 相手登録解除
	//-------------------------------------------------
	public void UnregisterTarget( CharacterState_Decoparts_PoolBigBucket chara )
	{
		if( m_TargetCharacters.Contains( chara ) )
		{
			m_TargetCharacters.Remove( chara );
		}
	}
	//-------------------------------------------------
	// 相手が登録されているかどうか
	//-------------------------------------------------
	public bool IsTargetExist()
	{
		return 0 < m_TargetCharacters.Count;
	}
	//-------------------------------------------------
	// 相手がいずれかの状態になってるかどうか
	//-------------------------------------------------
	public bool IsAnyTargetStateOver( CharacterState_Decoparts_PoolBigBucket.TargetState state )
	{
		// Compares enum integer values. Returns true as soon as one registered target has reached
		// state or a later value, and false for an empty list.
		for( int i = 0; i < m_TargetCharacters.Count; i++ )
		{
			if( (int)state <= (int)m_TargetCharacters[i].m_TargetState )
			{
				return true;
			}
		}

		return false;
	}
	//-------------------------------------------------
	// 相手が揃っていずれかの状態になってるかどうか
	//-------------------------------------------------
	public bool IsAllTargetStateOver( CharacterState_Decoparts_PoolBigBucket.TargetState state )
	{
		// True when no registered target is below state, which includes the empty list.
		for( int i = 0; i < m_TargetCharacters.Count; i++ )
		{
			if( m_TargetCharacters[i].m_TargetState < state )
			{
				return false;
			}
		}
		return true;
	}

	//-------------------------------------------------
	// ターゲット人数を返す
	//-------------------------------------------------
	public int GetTargetCount()
	{
		return m_TargetCharacters.Count;
	}

	//-------------------------------------------------
	// 相手状態を返す
	//-------------------------------------------------
	public CharacterState_Decoparts_PoolBigBucket.TargetState GetTargetState( int index )
	{
		// Reads the target at index; throws when index is out of range.
		return m_TargetCharacters[index].m_TargetState;
	}

	//-------------------------------------------------
	// 相手リストを返す
	//-------------------------------------------------
	public List<CharacterState_Decoparts_PoolBigBucket> GetTargetCharacters()
	{
		// Returns the live list itself, so changes made through it change the registration.
		return m_TargetCharacters;
	}

	//-------------------------------------------------
	// 終了させるためのメソッド
	//-------------------------------------------------
	public void Finish( int useMask )
	{
        // Clears only the given bits; other reservations stay in place.
        m_UseMask &= ~useMask;
	}

	//-------------------------------------------------
	// 初期化
	//-------------------------------------------------
	protected override void	Awake()
	{	
		base.Awake();

		// The water particles start out stopped, and only _PlayPoolSound starts them.
		foreach( var aqua in m_AquaParticleList )
		{
			aqua.Stop();
		}
		m_UseMask = 0;
	}

	//-------------------------------------------------
	// 滑車アニメスタート
	//-------------------------------------------------
	public void StartPulley()
    {
		for( int i = 0; i < m_Animes.pulleyList.Count; ++i ){
			// Plays each pulley's default animation by name.
			m_Animes.pulleyList[i].Play( m_Animes.pulleyList[i].defaultAnimation.name );
		}
    }

	//-------------------------------------------------
	// 滑車アニメストップ
	//-------------------------------------------------
	public void StopPulley()
    {
		for( int i = 0; i < m_Animes.pulleyList.Count; ++i ){
			m_Animes.pulleyList[i].Stop();
		}
    }

	//-------------------------------------------------
	// 大きなバケツの水を落とすアニメ
	//-------------------------------------------------
	public void FallWaterAnimation(int index)
    {
		// Only index 0 drives the shared bucket; other values do nothing. This starts the bucket,
		// inner water and falling water animations, then the pulleys, then the timed sound and
		// particles.
		if( index == 0 )
		{
			m_Animes.inWater.Play( "POOLBIGBUCKET_BucketInWater_Start" );
			m_Animes.inWater2.Play( "POOLBIGBUCKET_BucketInWater2_Start" );
			m_Animes.fallWater.Play( "POOLBIGBUCKET_BucketFallWater_Start" );
			m_Animes.bucket.Play( "POOLBIGBUCKET_BucketMain_Start" );

			StartPulley();

			StartCoroutine( _PlayPoolSound() );
		}
    }

	/// <summary>
	/// Two waits are counted with Time.deltaTime. The sound plays after fallSoundTime, and the
	/// particles play after a further aquaParticleTime. Example: values 1.0 and 0.5 give the sound
	/// at about 1.0 s and the particles at about 1.5 s after FallWaterAnimation.
	/// </summary>
	private IEnumerator _PlayPoolSound()
	{
		{
			float nowTime = 0;
			float maxTime = m_TargetParams.fallSoundTime;
			while( nowTime < maxTime )
			{
				nowTime = nowTime + Time.deltaTime;
				yield return null;
			}
		}
		
		// 落下音再生
		EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.pool, -1 );

		{
			float nowTime = 0;
			float maxTime = m_TargetParams.aquaParticleTime;
			while( nowTime < maxTime )
			{
				nowTime = nowTime + Time.deltaTime;
				yield return null;
			}
		}
		
		// Starts every aqua particle system that Awake stopped.
		for (int i = 0; i < m_AquaParticleList.Count; i++) {
			m_AquaParticleList[i].Play();
		}
	}

	//-------------------------------------------------
	// 大きなバケツの水を落とすアニメ逆再生
	//-------------------------------------------------
	public void ReverseAnimation(int index)
    {
		// Only index 0 acts. The bucket and inner water play in reverse, while the back-side water
		// and falling water snap to their reset frames.
		if( index == 0 )
		{
			m_Animes.bucket.Play( "POOLBIGBUCKET_BucketMain_Reverse" );
			m_Animes.inWater.Play( "POOLBIGBUCKET_BucketInWater_Reverse" );
			// このアニメを逆再生したら滑車アニメを停止しなければならない
			m_Animes.inWater2.Play( "POOLBIGBUCKET_BucketInWater2_Reset" );
			m_Animes.fallWater.Play( "POOLBIGBUCKET_BucketFallWater_Reset" );
		}
    }

	//-------------------------------------------------
	// 大きなバケツの給水アニメ
	//-------------------------------------------------
	public void ReplenishAnimation(int index)
    {
		if( index == 0 )
		{
			// The pulleys are stopped before the faucet and refill animations begin.
			StopPulley();
			m_Animes.faucetWater.Play( "POOLBIGBUCKET_BucketFaucetWater_Start" );
			m_Animes.inWater.Play( "POOLBIGBUCKET_BucketInWater_Replenish" );
		}
    }

	//-------------------------------------------------
	// コマ送りリセット
	//-------------------------------------------------
	public void AllResetAnimation(int index)
    {
		// Only index 0 acts. It stops the pulleys and puts every bucket animation on its reset
		// frame; Update calls this with 0 while the object is not fixed.
		if( index == 0 )
		{
			StopPulley();
			m_Animes.bucket.Play( "POOLBIGBUCKET_BucketMain_Reset" );
			m_Animes.faucetWater.Play( "POOLBIGBUCKET_BucketFaucetWater_Reset" );
			m_Animes.inWater.Play( "POOLBIGBUCKET_BucketInWater_Reset" );
			m_Animes.inWater2.Play( "POOLBIGBUCKET_BucketInWater2_Reset" );
			m_Animes.fallWater.Play( "POOLBIGBUCKET_BucketFallWater_Reset" );
		}
    }

	//-------------------------------------------------
	// 蛇口水をオン
	//-------------------------------------------------
	public void OnFallWater()
	{
		// Only toggles the faucet object's active state; the animation state is left as it is.
		m_Animes.faucetWater.gameObject.SetActive( true );
	}
	//-------------------------------------------------
	// 蛇口水をオフ
	//-------------------------------------------------
	public void OffFallWater()
	{
		m_Animes.faucetWater.gameObject.SetActive( false );
	}
}
