/*
 * Runs a sled-slide decoration that up to maxUseCount characters can use at the same time.
 * IsUsable gives each character a deep copy of the serialized route set, with every point
 * converted to world space, and counts that character in. Finish counts it out. TrySetSemaphore
 * guards one shared flag: callers take it with true and give it back with false, and the release
 * takes effect two seconds later.
 */
using System;

using UnityEngine;
using System.Collections;

/// <summary>デコパーツのそりすべり.</summary>
public class SnowSlide2 : DecopartsManager
{
	/// <summary>デコパーツの配置に使用する型.</summary>
	[Serializable]
	public class Route : ICloneable
	{
		public Vector3 p;

		/// <summary>ねこの向き [ true : 左 / false : 右 ].</summary>
		public bool front;

		// 移動方法
		public MoveType moveType;

		/// <summary>スライドの時の滑り速度.</summary>
		public float slideSpeed;

		// ゴール地点
		public bool end;

		// 逆走地点
		public bool reversePoint;

		// 逆走イベントの判定
		public bool reverseSuccess;

		// 左右の入力
		public bool reverseLR;

		/// <summary>ねこの回転方向 [ 0 : 右向き / 180 : 左向き ].</summary>
		public float charaRotate;

		// 走る速さ
		public float runningSpeed = 1.0f;
		/// <summary>
		/// Every field is a value type, so this shallow member copy is already a full copy.
		/// </summary>
		public object Clone() { return base.MemberwiseClone(); }
	}

	/// <summary>ルーチンパラメーターを表すクラス.</summary>
	[Serializable]
	public class RoutineParam : ICloneable
	{
		/// <summary>表示経路.</summary>
		public Route[] routes;

		/// <summary>スライド経路.</summary>
		public Route[] slide;

		/// <summary>ジャンプパス１.</summary>
		public Route[] jumpPath1;

		/// <summary>ジャンプパス２.</summary>
		public Route[] jumpPath2;

		/// <summary>逆走経路.</summary>
		public Route[] reverse;

		/// <summary>逆走後向かうやつ.</summary>
		public Route[] reverse2;

		public int index;
		static Route[] RoutesClone( Route[] routes )
		{
			var res = new Route[ routes.Length ];
			for( int i = 0; i < res.Length; i++ ) res[ i ] = (Route)routes[ i ].Clone();
			return res;
		}
		/// <summary>
		/// The route arrays are copied element by element so IsUsable can rewrite positions without
		/// changing the serialized param. Each array must be non-null or RoutesClone throws.
		/// </summary>
		public object Clone()
		{
			var clone = (RoutineParam)this.MemberwiseClone();
			
			clone.routes		= RoutesClone( this.routes );
			clone.slide			= RoutesClone( this.slide );
			clone.jumpPath1		= RoutesClone( this.jumpPath1 );
			clone.jumpPath2		= RoutesClone( this.jumpPath2 );
			clone.reverse		= RoutesClone( this.reverse );
			clone.reverse2		= RoutesClone( this.reverse2 );

			return clone;
		}
	}

	/// <summary>移動経路の移動手段.</summary>
	public enum MoveType
	{
		Running = 0,	// 走る.
		Walk	,		// 歩く.
		Jump	,		// ジャンプ.
		Slide	,		// スライド.
		Tumble			// 転ぶ.
	};

	/// <summary>使用中の数.</summary>
	private bool busy;
	/// <summary>
	/// Counts the characters holding the part. It rises in IsUsable and falls in Finish.
	/// </summary>
	private int useCount;

	/// <summary>スタートの地点.</summary>
	public Vector3 entryPoint;

	/// <summary>ジャンプ速度.</summary>
	public float jumpSpeed = 7.2f;

	/// <summary>スライド速度.</summary>
	public float slideSpeed = 4.2f;

	/// <summary>終了判定距離.</summary>
	public float endParsent = 30.0f;

	/// <summary>あの地点にこの時間内に通ると、反転イベント発生.</summary>
	public float waitTimeOnTop = 0.5f;
	public Vector3 sitdownOffset;
	public float sitdownTime;
	public Vector3 tumbleOffset;
	public float tumbleTime;

	/// <summary>反転イベントの発生率.</summary>
	public float reverseParsent = 100.0f;

	/// <summary>スライドの発生率.</summary>
	public float slideParsent = 85.0f;

	/// <summary>ジャンプパスの発生率.</summary>
	public float jumpPath1Parsent = 2.5f;
	public float jumpPath2Parsent = 2.5f;

	/// <summary>あたり判定のオフセット.</summary>
	public Vector3 baseOffset = new Vector3( 0f, 0f, 0.012f );

	/// <summary>最大使用数.</summary>
	public int maxUseCount;

	/// <summary>ルーチンパラメーター.</summary>
	[SerializeField] public RoutineParam param;

	private bool semaphore;

	/// <summary>地面のスプライトをスタートの地点に置いてください.</summary>
	public override Vector3[] GetEntryPoints()
	{
		return new[] { RevisionTurn( entryPoint ) };
	}
	
	/// <summary>使用中かどうか.</summary>
	public override bool IsBusy()
	{
		// With maxUseCount at 0, the part always reports busy.
		return useCount >= maxUseCount;
	}
	
	public override bool IsAllBusy()
	{
		return IsBusy();
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}
	
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return IsBusy();
	}

	/// <summary>初期化.</summary>
	protected override void Awake()
	{
		base.Awake();
		semaphore = false;
	}

	/// <summary>終了.</summary>
	/// <remarks>beginやendを使い終わったときのみ終了処理をしてください.</remarks>
	public void Finish()
	{
		// Must be called once for each successful IsUsable, or useCount stays high and the part
		// stays busy.
		useCount--;
		busy = false;
	}

	/// <summary>ローカル座標をワールド座標に変換する.</summary>
	private void _NormalizeRoutes( Route[] routes )
	{
		for( int i = 0; i < routes.Length; i++ ) routes[ i ].p = TransformPoint( routes[ i ].p );
	}

	/// <summary>ねこが置く前チェック.</summary>
	/// <returns>可能かどうか.</returns>
	/// <param name="chara">ねこ.</param>
	protected override Param IsUsable(Character chara)
	{
		if( IsBusy() ) return null;
		// The character offset is left unturned here, while the entry point is turn-corrected
		// before the comparison.
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		var entry = RevisionTurn( entryPoint );
		
		// 距離だけ
		if ( (entry - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) return null;
		
		var route = (RoutineParam)this.param.Clone();
		_NormalizeRoutes( route.routes );
		_NormalizeRoutes( route.slide );
		_NormalizeRoutes( route.jumpPath1 );
		_NormalizeRoutes( route.jumpPath2 );
		_NormalizeRoutes( route.reverse );
		_NormalizeRoutes( route.reverse2 );
		
		this.useCount++;
		// index is the use count right after this claim, for example 2 when a second rider joins.
		// Finish lowers the count, so a later rider can get the same number as one that is still
		// active.
		route.index = this.useCount;
		
		return CreateParam( CharacterState.Decoparts_SnowSlide2, route );
	}
	
	public bool TrySetSemaphore( bool flag = true )
	{
		// Releasing always returns true and starts DelayReset, so the flag stays set for two more
		// seconds. Each release starts its own coroutine.
		if( !flag )
		{
			// This form of StartCoroutine looks up the method by name, so renaming DelayReset
			// means changing this string too.
			StartCoroutine( "DelayReset" );
			return true;
		}
		else if( !this.semaphore )
		{
			this.semaphore = true;
			return true;
		}
		else
		{
			return false;
		}
	}
	
	IEnumerator DelayReset()
	{
		yield return new WaitForSeconds( 2.0f );
		
		this.semaphore = false;
	}
}
