/*
 * Runs a boat ride fed by the QueueSystem on the same object. AcceptableFromQueue admits one cat
 * at a time by clearing the acceptable flag. Assign then claims the lowest free route bit in
 * m_Used and a free boat in m_UsedBoats, and returns a cloned RoutineParam whose points
 * TransformPoint has converted. CanRide frees only the route and reopens the queue, while
 * ReleaseBoat frees both the route and the boat. The remaining public methods change the boats'
 * sprites, animations and water effects for the ride.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ウォーターコースター: 列(QueueSystem)から来た猫を小舟に乗せ、決まったルートを滑らせる
/// </summary>
public class WaterCoaster : DecopartsManager
{
	#region 変数
	/// <summary>小舟.</summary>
	[SerializeField] public GameObject[] boats;
	/// <summary>着水の水しぶき.</summary>
	[SerializeField] private ParticleEmitter m_Spray;
	[SerializeField] private float m_SprayTime = 1.0f;
	/// <summary>着水時のアニメーション.</summary>
	[SerializeField] private Animation m_SplashAnimation;
	/// <summary>小舟スプライト名の接頭辞 (名前 + "_" + spriteIndex).</summary>
	[SerializeField] private string m_BoatSpritePrefix = string.Empty;

	/// <summary>ルートごとの設定.</summary>
	[SerializeField] public RoutineParam[] paramList;

	private QueueSystem queue;
	/// <summary>
	/// Bit i set means paramList[i] is taken; IsPlayingAnimation reports whether any bit is set.
	/// </summary>
	private int m_Used;
	/// <summary>
	/// Set again by CanRide or ReleaseBoat, so only one admission from the queue is pending at a
	/// time.
	/// </summary>
	private bool acceptable = true;
	/// <summary>
	/// A boat stays listed after CanRide frees its route, until ReleaseBoat removes it.
	/// </summary>
	private Dictionary<GameObject, int> m_UsedBoats = new Dictionary<GameObject, int>();	// 小舟 → ルートのビット
	private float m_SprayTimer;
	private Vector3[] m_DefaultBoatPos;

	/// <summary>ルート.</summary>
	[System.Serializable]
	public class Route : System.ICloneable
	{
		public Vector3 position;
		public Vector3 sitOffset;
		public CharaAnime[] animes;
		/// <summary>小舟スプライトのインデックス.</summary>
		public int spriteIndex;
		public bool isFront;
		public bool isRight;
		/// <summary>小舟アニメーションの有無.</summary>
		public bool isAnimation;
		/// <summary>着水.</summary>
		public bool isSplash;
		public bool isEnd;
		public bool isRattle;
		public bool isCatVoice;
		public bool isStart;
		public float slideSpeed = 1.0f;
		public float charaRotate;
		public float boatRotate;

		/// <summary>
		/// This is a shallow copy, so the animes array is shared with the original.
		/// </summary>
		public object Clone() { return base.MemberwiseClone(); }
	}

	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		/// <summary>小舟に乗る位置.</summary>
		public Vector3 ridePoint;
		/// <summary>終わりの地点.</summary>
		public Vector3 exitPoint;
		/// <summary>滑走経路.</summary>
		public List<Route> slidingPoints;
		/// <summary>小舟.</summary>
		[System.NonSerialized] public GameObject boat;
		/// <summary>Assign で確保したビット. ReleaseBoat/CanRide に返す.</summary>
		public int useMask;

		public object Clone()
		{
			RoutineParam clone = (RoutineParam)this.MemberwiseClone();
			// ワールド座標への変換で paramList を書き換えないように複製する
			clone.slidingPoints = this.slidingPoints.Select(r => (Route)r.Clone()).ToList();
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
	};
	#endregion

	#region public メソッド
	public override Vector3[] GetEntryPoints()
	{
		return this.queue.GetEntryPoints();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return this.queue.IsBusyByEntryPoint(entryPointIndex);
	}

	public override bool UsedQueueSystem()
	{
		return true;
	}

	protected override Param IsUsable(Character chara)
	{
		return queue.IsUsable(chara);
	}

	/// <summary>列の先頭の猫を乗せられるか. true を返したら次の CanRide まで受け付けない.</summary>
	public override bool AcceptableFromQueue()
	{
		// Requires the same two conditions under which Assign returns a non-null param.
		var canRide = this.acceptable && this._FreeBoat() != null && this._FreeRoute() >= 0;
		if (canRide) this.acceptable = false;
		return canRide;
	}

	public override bool IsPlayingAnimation()
	{
		return this.m_Used != 0;
	}

	/// <summary>空いている小舟とルートを割り当てる. 無ければ null.</summary>
	public RoutineParam Assign(Character chara)
	{
		int i = this._FreeRoute();
		GameObject boat = this._FreeBoat();
		if (i < 0 || boat == null)
		{
			return null;
		}
		// Example: with m_Used = 0b011, _FreeRoute returns 2, so mask = 0b100 and m_Used becomes
		// 0b111.
		int mask = 1 << i;
		this.m_Used |= mask;
		this.m_UsedBoats[boat] = mask;

		var param = (RoutineParam)this.paramList[i].Clone();
		param.ridePoint = TransformPoint(param.ridePoint);
		param.exitPoint = TransformPoint(param.exitPoint);
		// Only positions are converted; sitOffset, rotations and speeds keep their authored
		// values.
		foreach (var route in param.slidingPoints)
		{
			route.position = TransformPoint(route.position);
		}
		param.boat = boat;
		param.useMask = mask;
		return param;
	}

	/// <summary>次の猫が乗れるようにする.</summary>
	public void CanRide(int useMask)
	{
		this.acceptable = true;
		// The boat stays in m_UsedBoats, so _FreeBoat will not offer it until ReleaseBoat.
		this.m_Used &= ~useMask;
	}

	/// <summary>小舟を解放.</summary>
	public void ReleaseBoat(RoutineParam param)
	{
		this.m_Used &= ~param.useMask;
		this.m_UsedBoats.Remove(param.boat);
		this.acceptable = true;
	}

	/// <summary>滑走中でない小舟を元の位置と向きに戻す.</summary>
	public void ResetBoat()
	{
		for (int i = 0; i < this.boats.Length; i++)
		{
			int mask;
			// A boat is skipped only while it is claimed and its route bit is still set. A boat
			// whose route CanRide has freed is moved back even though it is still claimed.
			if (this.m_UsedBoats.TryGetValue(this.boats[i], out mask) && (this.m_Used & mask) != 0) continue;
			this.boats[i].transform.localPosition = this.m_DefaultBoatPos[i];
			this.boats[i].transform.localRotation = Quaternion.identity;
		}
	}

	/// <summary>ルート地点に合わせて小舟の絵を切り替える.</summary>
	public void SetLogBoat(RoutineParam param, Route route)
	{
		// Example: on a turned coaster a right-facing point gives true ^ true = false, so the
		// sprite keeps a positive x scale.
		bool turn = IsTurned() ^ route.isRight;
		foreach (var sprite in param.boat.GetComponentsInChildren<exSprite>(true))
		{
			Vector2 scale = sprite.scale;
			scale.x = turn ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
			sprite.scale = scale;
			// Example: prefix A, a part named body and spriteIndex 2 give A body_2 joined as
			// "Abody_2".
			string spriteName = m_BoatSpritePrefix + sprite.name + "_" + route.spriteIndex;
			// アトラスに無い名前の部品は隠す
			if (sprite.atlas == null || sprite.atlas.GetIndexByName(spriteName) < 0)
			{
				sprite.GetComponent<Renderer>().enabled = false;
				continue;
			}
			sprite.GetComponent<Renderer>().enabled = true;
			// Any pending load of the old sprite is cancelled before the new name is set and a
			// low-priority dynamic load is queued.
			sprite.CancelLoad();
			SpriteUtility.SetSpriteFromName(sprite, spriteName, ItemMaterialType.Default);
			sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite);
		}
	}

	/// <summary>小舟のアニメーションを再生.</summary>
	public void PlayLogAnimations(GameObject boat)
	{
		foreach (var anim in boat.GetComponentsInChildren<exSpriteAnimation>(true))
		{
			anim.Play(anim.defaultAnimation.name);
		}
	}

	/// <summary>水しぶきを少しの間出す.</summary>
	public void PlaySpray()
	{
		if (this.m_Spray == null) return;
		this.m_Spray.emit = true;
		// Update counts this down and stops emission at zero; calling again mid-spray restarts the
		// full time.
		this.m_SprayTimer = this.m_SprayTime;
	}

	public void PlaySplashAnimation()
	{
		if (this.m_SplashAnimation != null)
		{
			this.m_SplashAnimation.Play();
		}
	}

	public void StopSplashAnimation()
	{
		if (this.m_SplashAnimation != null)
		{
			this.m_SplashAnimation.Stop();
		}
		this.m_SprayTimer = 0f;
		this._StopSpray();
	}
	#endregion

	#region private メソッド
	protected override void Awake()
	{
		base.Awake();
		this.queue = base.GetComponent<QueueSystem>();
		this.m_DefaultBoatPos = this.boats.Select(b => b.transform.localPosition).ToArray();
	}

	protected override void Update()
	{
		base.Update();
		if (this.m_SprayTimer > 0f)
		{
			this.m_SprayTimer -= Time.deltaTime;
			if (this.m_SprayTimer <= 0f) this._StopSpray();
		}
	}

	void _StopSpray()
	{
		if (this.m_Spray != null) this.m_Spray.emit = false;
	}

	GameObject _FreeBoat()
	{
		return this.boats.FirstOrDefault(b => !this.m_UsedBoats.ContainsKey(b));
	}

	int _FreeRoute()
	{
		for (int i = 0; i < this.paramList.Length; i++)
		{
			// The lowest free index wins, so routes fill from 0 upward; -1 means every route is
			// taken.
			if ((this.m_Used & (1 << i)) == 0) return i;
		}
		return -1;
	}
	#endregion
}
