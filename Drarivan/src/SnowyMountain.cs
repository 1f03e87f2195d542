/*
 * Runs a snowy-hill decoration where characters queue for sleds. QueueSystem, a component on the
 * same object, supplies entry points, busy checks and usability, while Assign hands out route
 * slots. Each slot is one bit in m_Used and pairs a world-space copy of a paramList entry with a
 * sled that has a free seat. Finish or CanRide clears the bit and reopens acceptance, and the tap
 * particles stop once no slot is in use. The acceptable flag lets AcceptableFromQueue succeed
 * once, until one of those calls or Acceptable sets it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SnowyMountain : DecopartsManager
{
	#region 変数
	[SerializeField] private Vector3[] m_SnowEmitPoints;
	[SerializeField] private GameObject m_SnowParticle;
	[SerializeField] private ParticleEmitter[] tapParticleLists;

	[SerializeField] public GameObject[] SnowSledParents;
	[SerializeField] public GameObject splashParent;

	private QueueSystem queue;
	/// <summary>
	/// Bitmask of route slots in use. Bit i matches entry i of the reordered list built in Assign.
	/// </summary>
	private int m_Used;
	private SnowSled[] sleds;

	private Vector3 defaultSnowSledPos;

	/// <summary>デコパーツ保存配列.</summary>
	[SerializeField] public RoutineParam[] paramList;

	/// <summary>編集画面有効化フラグ.</summary>
	[SerializeField] public bool _DisableEdit = false;

	/// <summary>編集画面有効化フラグ(そり).</summary>
	[SerializeField] public bool _EditSledPath = false;

	/// <summary>編集画面有効化フラグ(転がる).</summary>
	[SerializeField] public bool _DisableTumblePath = true;

	/// <summary>表示スプライトのデフォルト(平常時進行方向左).</summary>
	[SerializeField] public int defaultSpriteNum = 0;

	/// <summary>ルート.</summary>
	[System.Serializable]
	public class Route : System.ICloneable
	{
		// ワールド座標

		/// <summary>向かう.</summary>
		public Vector3 position;
		/// <summary>座る位置.</summary>
		public Vector3 sitOffset;
		/// <summary>雪煙の位置.</summary>
		public Vector3 emitOffset;

		/// <summary>キャラのアニメーション.</summary>
		public CharaAnime[] animes;

		/// <summary>ねこスプライトのインデックス.</summary>
		public int spriteIndex;

		public bool isFront;

		/// <summary>左右方向.</summary>
		public bool isRight;

		/// <summary>地面に対しての左右方向.</summary>
		public bool isTurn;

		/// <summary>バー演出の有無.</summary>
		public bool isAnimation;

		public int barSpriteIndex;

		/// <summary>ねこのしゃべっているかどうか.</summary>
		public bool isCatVoice;

		/// <summary>そりの雪エミッターの有無</summary>
		public bool isSpray;

		/// <summary>スライド終了地点.</summary>
		public bool isEnd;

		/// <summary>揺れの有無.</summary>
		public bool isRattle;

		/// <summary>スタートの判定.</summary>
		public bool isStart;

		/// <summary>そりが見えるかどうか.</summary>
		public bool disableSled;

		/// <summary>スライド速度.</summary>
		public float slideSpeed;

		/// <summary>ねこの回転方向.</summary>
		public float charaRotate;

		/// <summary>そりの回転.</summary>
		public float boatRotate;

		/// <summary>
		/// Every field except the animes array is a value type, so the copy shares only that array
		/// with the source.
		/// </summary>
		public object Clone() { return base.MemberwiseClone(); }
	}

	/// <summary>デコパーツデータの配置に使用する型.</summary>
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		/// <summary>スタートの地点.</summary>
		public Vector3 entryPoint;

		/// <summary>そりを降ろす位置.</summary>
		public List< Vector3 > ridePoints;	//複数決め打ちにしておく

		/// <summary>滑りはじめる位置.</summary>
		public Vector3 startPoint;

		/// <summary>終わりの地点.</summary>
		public Vector3 exitPoint;

		/// <summary>スライド経路.</summary>
		public List< Route > slidingPoints;

		/// <summary>ころころ経路.</summary>
		public List< Route > tumblePoints;

		/// <summary>そりの移動経路.</summary>
		public List< Route > sledPoints;

		/// <summary>そり.</summary>
		public SnowSled sled;

		/// <summary>ころころする確率.</summary>
		public float tumbleRate = 0.3f;
		
		/// <summary>
		/// The single bit of m_Used this copy holds, which is the value Finish or CanRide clears.
		/// </summary>
		public int useMask;

		// ここまで変数

		static Route[] RoutesClone( Route[] routes )
		{
			var res = new Route[ routes.Length ];
			for( int i = 0; i < res.Length; i++ ) res[ i ] = (Route)routes[ i ].Clone();
			return res;
		}
		static Vector3 PosClone( Vector3 pos ) { return new Vector3( pos.x, pos.y, pos.z ); }
		public object Clone()
		{
			// The member copy shares sled and every list with the source, so each list is rebuilt
			// below. The three route lists also get new Route objects, and a null list throws.
			RoutineParam clone = (RoutineParam)this.MemberwiseClone();

			clone.entryPoint		= PosClone( this.entryPoint );
			clone.ridePoints		= new List< Vector3 >( this.ridePoints );
			clone.startPoint		= PosClone( this.startPoint );
			clone.exitPoint			= PosClone( this.exitPoint );
			clone.slidingPoints		= new List< Route >( RoutesClone( this.slidingPoints.ToArray() ) );
			clone.tumblePoints		= new List< Route >( RoutesClone( this.tumblePoints.ToArray() ) );
			clone.sledPoints		= new List< Route >( RoutesClone( this.sledPoints.ToArray() ) );

			return clone;
		}
	}

	/// <summary>状態.</summary>
	public enum MoveState
	{
		GO_RIDING_POINT,
		RIDING,
		FINISH,
		ABORT,

		TUMBLE,
	};
	#endregion

	#region public メソッド
	/// <summary>デコパーツ使用可能位置.</summary>
	public override Vector3[] GetEntryPoints()
	{
		return this.queue.GetEntryPoints();
	}

	/// <summary>使用可能かどうか(シーズン用).</summary>
	public override bool IsBusy()
	{
		return false;
	}

	/// <summary>使用可能かどうか(実際の判定).</summary>
	public override bool IsAllBusy()
	{
		return false;
	}

	/// <summary>タップアクション.</summary>
	public override void TapAction()
	{
		// 基底
		base.TapAction();

		// ちりちりのやつ
		this._TapParticle();
	}

	/// <summary>ちりちり.</summary>
	void _TapParticle()
	{
		if( this.tapParticleLists != null && this.tapParticleLists.Length > 0 )
		{
			// Only one emitter is chosen per tap, and an emitter that is already emitting is left
			// alone.
			int randomNum = Random.Range( 0, this.tapParticleLists.Length );
			ParticleEmitter particle = this.tapParticleLists[ randomNum ];

			if( particle.emit == false )
			{
				particle.emit = true;

				// The int overload of Random.Range excludes its maximum, so the burst lasts 1, 2
				// or 3 seconds.
				StartCoroutine( ParticleWait( particle, Random.Range(1, 4) ) ) ;
			}
		}
	}

	/// <summary>指定した時間だけ待つ処理.</summary>
	IEnumerator ParticleWait(ParticleEmitter particle, float time)
	{
		yield return new WaitForSeconds(time);
		particle.emit = false;
	}

	void EmitParticle()
	{
		// tapParticleLists must be assigned when this runs, since this loop has no null check.
		for( int i = 0; i < this.tapParticleLists.Length; i++ )
		{
			this.tapParticleLists[ i ].emit = true;
		}
	}
	
	void StopParticle()
	{
		for( int i = 0; i < this.tapParticleLists.Length; i++ )
		{
			this.tapParticleLists[ i ].emit = false;
		}
	}

	/// <summary>指定したエントリーポイントを使用しているかどうか.</summary>
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return this.queue.IsBusyByEntryPoint(entryPointIndex);
	}

	/// <summary>キューシステムを使用しているかどうか.</summary>
	public override bool UsedQueueSystem()
	{
		return true;
	}

	/// <summary>使用可能かどうか(ゲーム中出の実際の判定).</summary>
	/// <param name="chara">ねこ.</param>
	protected override Param IsUsable( Character chara )
	{
		return queue.IsUsable( chara );
	}

	/// <summary>場に置いた瞬間にのる事が可能かどうか.</summary>
	/// <returns>置く瞬間にのる事が可能かどうか.</returns>
	public override bool AcceptableFromQueue()
	{
		// For example, with every sled taken, _Full is true and the call returns false without
		// changing acceptable.
		var accepted = this.acceptable && !this._Full() && this._FreeSled();

		// A successful check is used up, so the next call returns false until Finish, CanRide or
		// Acceptable sets the flag again.
		if( accepted ) this.acceptable = false;

		return accepted;
	}

	/// <summary>デコパーツ使用中かどうか（状態遷移時の内部判定用）.</summary>
	/// <returns>使用中の時OK.</returns>
	public override bool IsPlayingAnimation()
	{
		return this._Full();
	}

	/// <summary>終了処理.</summary>
	public void Finish(int useMask)
	{
		this.acceptable = true;
		// Clears only the bits in useMask. For example, m_Used 0b110 with mask 0b010 leaves 0b100,
		// so the particles keep running.
		this.m_Used &= ~useMask;
		
		if(this.m_Used == 0)
		{
			StopParticle();
		}
	}

	#region アニメーション用

	/// <summary>座標・ルートを設定.</summary>
	public void SetSnowSled(RoutineParam param, Route route )
	{
		param.sled.UpdateTransform( route );
	}

	/// <summary>そりのアニメーションを再生.</summary>
	public void PlayLogAnimations(SnowSled boat )
	{
		boat.PlaySledAnimations();
	}

	/// <summary>そりを元に戻す.</summary>
	public void ResetSled( RoutineParam param )
	{
		// Moves the sled to the local position of the first sled parent as recorded in Awake,
		// whichever sled this is.
		param.sled.transform.localPosition = defaultSnowSledPos;
	}

	/// <summary>雪を落とすエミッターを部屋に配置.</summary>
	public void EmitSnowParticle( Vector3 pos )
	{
		if( this.m_SnowParticle == null ) return;
		var snow = Instantiate( this.m_SnowParticle );
		snow.transform.parent = this.transform;
		snow.transform.localPosition = RevisionTurn( pos );
	}

	/// <summary>そり登場演出.</summary>
	public void PlayAppearAnimation(RoutineParam param )
	{
		if( param == null ) return;

		param.sled.PlayAppearAnimation();
	}

	/// <summary>使用可能に戻す.</summary>
	public void Acceptable()
	{
		// Reopens acceptance only while at least one sled still has a free seat.
		if( !this._Full() )
		{
			this.acceptable = true;
		}
	}

	/// <summary>置く前に乗る事が可能かどうか.</summary>
	public void CanRide(int useMask)
	{
		this.acceptable = true;
		this.m_Used &= ~useMask;
		
		if(this.m_Used == 0)
		{
			StopParticle();
		}
	}

	/// <summary>そりを後片付け.</summary>
	public void ResetSledParams(RoutineParam param )
	{
		param.sled.ResetSledParams();
	}

	/// <summary>そりを解放.</summary>
	public void ReleaseSled(RoutineParam param )
	{
		param.sled.Release();
	}
	#endregion

	#endregion

	#region private メソッド

	private bool acceptable = true;

	/// <summary>そりが一杯かどうか.</summary>
	bool _Full()
	{
		// If no sleds were found, All returns true, so the hill counts as full.
		return this.sleds.All( tmp => tmp.Full );
	}

	/// <summary>乗れるそりがあるかどうか.</summary>
	bool _FreeSled()
	{
		var res = this.sleds.Where( tmp => !tmp.Full ).ToArray();

		return res.Length != 0;
	}

	/// <summary>初期化.</summary>
	protected override void Awake()
	{
		base.Awake();

		this.acceptable = true;

		this.queue = base.GetComponent<QueueSystem>();
		// Without includeInactive, only sleds on active objects are collected, and only once,
		// here.
		this.sleds = this.GetComponentsInChildren<SnowSled>();

		this.defaultSnowSledPos = this.SnowSledParents[ 0 ].transform.localPosition;
	}

	/// <summary>そりありますか.</summary>
	public RoutineParam Assign( Character chara )
	{
		{
			var list = new List<RoutineParam>();
			// The reordering maps slot bits to entries: bit 0 uses paramList[1], bit 1 uses
			// paramList[2] and bit 2 uses paramList[0]. paramList therefore needs at least three
			// entries.
			list.Add( this.paramList[ 1 ] );
			list.Add( this.paramList[ 2 ] );
			list.Add( this.paramList[ 0 ] );

			// The loop bound is paramList.Length, but list holds three entries, so only three
			// slots map to routes. Example: with m_Used 0b001, slot 0 is skipped and slot 1 takes
			// mask 0b010 and a copy of paramList[2].
			for( int i = 0; i < this.paramList.Length; i++ )
			{
				int mask = 1 << i;

				if ( ( mask & this.m_Used ) != 0)
				{
					continue;
				}
				var free = this.sleds.Where(tmp => !tmp.Full).ToArray();
				// A slot whose bit is taken, or a moment with no free seat, moves on to the next
				// slot. With no free sled at all, every slot is skipped and null is returned.
				if (free.Length == 0) continue;
				this.m_Used |= mask;
				
				// とぶよ
				this.EmitParticle();
				
				var param = (RoutineParam)list[ i ].Clone();
				var sled = ArrayUtility_.RandomElement( free );
				// Assign takes the seat and writes the sled onto the stored list entry, not onto
				// the copy. param.sled is set explicitly after the conversions.
				sled.Assign( list[ i ] );
				
				param.entryPoint	= TransformPoint( param.entryPoint );
				param.exitPoint	= TransformPoint( param.exitPoint );
				param.startPoint	= TransformPoint( param.startPoint );
				
				_NormalizePositions( param.ridePoints );
				// ToArray copies the list's references, and Route is a class, so converting
				// through the array updates the Route objects in the copy's lists.
				_NormalizeRoutes( param.slidingPoints.ToArray() );
				_NormalizeRoutes( param.tumblePoints.ToArray() );
				_NormalizeRoutes( param.sledPoints.ToArray() );
				param.sled = sled;
				param.useMask = mask;
				
				return param;
			}
		}
		return null;
	}

	/// <summary>座標をワールド座標ベースに変更.</summary>
	void _NormalizeRoutes( Route[] routes )
	{
		for( int i = 0; i < routes.Length; i++ )
		{
			routes[ i ].position = TransformPoint( routes[ i ].position );
		}
	}

	/// <summary>座標をワールド座標ベースに変更.</summary>
	void _NormalizePositions( Vector3 pos )
	{
		pos = TransformPoint( pos );
	}

	/// <summary>座標をワールド座標ベースに変更.</summary>
	void _NormalizePositions( List< Vector3 > poses )
	{
		// Each point is written back by index because Vector3 is a struct and the list indexer
		// returns a copy.
		for( int i = 0; i < poses.Count; i++ ) poses[ i ] = TransformPoint( poses[ i ] );
	}
	#endregion
}
