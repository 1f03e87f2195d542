/*
 * Drives a sprite character placed on the cabinet or background, choosing its clip and facing
 * every frame in Update. While ObjectManager.IsFixed() is true it follows m_AnimeType: walking
 * types move it along a leg built by WalkParams through UpdateWalk, and other types replay clips
 * from that type's candidate, optionally flipping the sprite at random. Otherwise it ignores
 * m_AnimeType and loops either the MOVING clips at a fixed spot during a breeding event or the
 * NONEWORKING clips. Clip names come from the inspector list, looked up through the lazily built
 * TargetAnime dictionary. SetWalkParams must come before SetAnimeType, or no leg is built for
 * walking.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 筐体／背景側に配置されているキャラクタの設定用。
/// </summary>
public class CollaborationCharacter : MonoBehaviour
{
	#region enum AnimeType
	/// <summary>
	/// アニメの種類
	/// </summary>
	[System.Serializable]
	public enum AnimeType
	{
		/// <summary>
		/// Shown whenever the object is not fixed and no breeding event runs; IsNoneWorking tests
		/// for it.
		/// </summary>
		NONEWORKING,
		MOVING,
		WAIT,
		SIT,
		DANCE,
		HOUSE,
		WALK_RANDOM,
		WALK_DEFAULT,
	}
	#endregion

	[System.Serializable]
	public class AnimeTypeCandidate
	{
		/// <summary>
		/// アニメタイプ名
		/// </summary>
		public AnimeType type;

		/// <summary>
		/// Clip names passed to exSpriteAnimation.Play. PlayFrontAnimation uses index 0 and
		/// PlayBackAnimation index 1, while random mode may pick any index.
		/// </summary>
		public List<string> animes;

		/// <summary>
		/// 左右のランダム反転が有効かどうか。
		/// </summary>
		public bool isRandomDirectionEnable;

		/// <summary>
		/// 候補からランダムにアニメを選んで再生するかどうか。
		/// </summary>
		public bool isRandomAnimation					= true;
	}

	#region ランダム設定のメンバ変数
	/// <summary>
	/// Seconds between chances of a random flip. With a 0.016 s frame, the 63rd frame (1.008 s) is
	/// the first one past the strict comparison.
	/// </summary>
	static float RANDOM_DIRECTION_INTERVAL = 1.0f;
	float m_RandomDirectionNow						= 0.0f;
	#endregion

	/// <summary>
	/// アニメのタイプ
	/// </summary>
	public AnimeType m_AnimeType					= AnimeType.WAIT;

	[SerializeField] private exSprite m_Sprite;
	[SerializeField] private exSpriteAnimation m_SpriteAnimation;
	/// <summary>
	/// Local position held during a breeding event; x is negated when DecopartsManager reports
	/// turned.
	/// </summary>
	[SerializeField] private Vector3 m_MovingPosition;
	[SerializeField] private ObjectManager m_ObjectManager;
	[SerializeField] private DecopartsManager m_DecopartsManager;
	[SerializeField] private EventBreedManager m_EventBreed;
	/// <summary>
	/// Acts as seconds per unit of distance: maxTime is this times the distance, so a larger value
	/// walks slower.
	/// </summary>
	[SerializeField] private float m_WalkSpeed;
	[SerializeField] private List<AnimeTypeCandidate> m_AnimeTypeCandidate;
	private Transform m_Transform;
	bool m_IsRandomDirectionEnable					= false;
	Dictionary<AnimeType, AnimeTypeCandidate> m_TargetAnime;
	/// <summary>
	/// Null until SetWalkParams, and cleared again by the non-random branches of Update, after
	/// which SetAnimeType builds no new leg.
	/// </summary>
	WalkSettings m_WalkPoints						= null;
	WalkParams m_WalkParams							= null;
	/// <summary>
	/// Called on arrival in UpdateWalk, and once when a non-random MOVING or NONEWORKING clip is
	/// started.
	/// </summary>
	System.Action m_OnWalkComplete					= null;

	System.Action m_WalkEnd							= null;

	/// <summary> 正面／アニメの向き情報。 </summary>
	Character.DIRECTION m_Direction					= Character.DIRECTION.Left;

	/// <summary>
	/// アニメタイプごとの候補情報。
	/// </summary>
	Dictionary<AnimeType, AnimeTypeCandidate> TargetAnime
	{
		get
		{
			// Built once from the inspector list; later list edits are not seen. A duplicate type
			// makes Dictionary.Add throw, and a type with no entry throws KeyNotFoundException on
			// lookup.
			if( m_TargetAnime == null )
			{
				m_TargetAnime							= new Dictionary<AnimeType, AnimeTypeCandidate>();
				foreach( AnimeTypeCandidate candidate in  m_AnimeTypeCandidate )
				{
					m_TargetAnime.Add(candidate.type, candidate);
				}
			}
			return m_TargetAnime;
		}
	}

	/// <summary>
	/// 現在非稼働かどうかを判定する。
	/// trueならば非稼動。
	/// </summary>
	/// <returns></returns>
	public bool IsNoneWorking()
	{
		return ( m_AnimeType == AnimeType.NONEWORKING );
	}

	/// <summary> ノードの向きを通常状態に変更する。 </summary>
	public void SetDefaultDirection()
	{
		// Taking the absolute x makes the result independent of any earlier flip: x of -2 becomes
		// 2, then -2 again only if decoparts are turned.
		Vector2 notMirrorScale						= m_Sprite.scale;
		notMirrorScale								= new Vector2( System.Math.Abs(notMirrorScale.x), m_Sprite.scale.y );

		m_Sprite.scale								= m_DecopartsManager.IsTurned() ? new Vector2(notMirrorScale.x * -1, notMirrorScale.y) : notMirrorScale;

		// Records left in m_Direction whatever sign the scale ended up with.
		SetLeft();
	}
	/// <summary> ノードの向きを反転状態に変更する。 </summary>
	public void SetTurnedDirection()
	{
		Vector2 notMirrorScale						= m_Sprite.scale;
		notMirrorScale								= new Vector2( System.Math.Abs(notMirrorScale.x), m_Sprite.scale.y );

		m_Sprite.scale								= m_DecopartsManager.IsTurned() ? notMirrorScale : new Vector2(notMirrorScale.x * -1, notMirrorScale.y);
		
		SetRight();
	}

	/// <summary>
	/// アニメの種類を指定する。
	/// </summary>
	/// <param name="animeType">アニメの種類。移動先が設定されていれば移動情報も作り直す。</param>
	public void SetAnimeType(AnimeType animeType)
	{
		m_AnimeType									= animeType;
		// Without walk points the previous m_WalkParams, possibly null, stays in place.
		if( m_WalkPoints == null )
		{
			return;
		}
		// Every type other than WALK_DEFAULT, even a non-walking one, gets a leg to a random
		// candidate point, which needs a non-empty walkPoints list.
		if( m_AnimeType == AnimeType.WALK_DEFAULT )
		{
			m_WalkParams							= new WalkParams(this, true);
		}
		else
		{
			m_WalkParams							= new WalkParams(this, false);
		}
	}
	/// <summary>
	/// Spriteアニメを停止する。
	/// </summary>
	public void StopAnimation()
	{
		// Update usually starts another clip on the next frame, since its branches replay whenever
		// IsPlaying is false.
		m_SpriteAnimation.Stop();
	}

	/// <summary>
	/// 目的地に到着した際に呼ばれるコールバックを指定する。
	/// </summary>
	/// <param name="onWalkComplete">Delegate.</param>
	public void SetWalkCallback(System.Action onWalkComplete)
	{
		m_OnWalkComplete							= onWalkComplete;
	}

	/// <summary>
	/// 移動先の既定位置と候補位置を指定する。
	/// </summary>
	/// <param name="defaultPoint">既定の移動先。</param>
	/// <param name="walkPoints">ランダム移動先の候補。</param>
	public void SetWalkParams(Vector3 defaultPoint, List<Vector3> walkPoints)
	{
		if( m_WalkPoints == null )
		{
			m_WalkPoints							= new WalkSettings();
		}
		m_WalkPoints.defaultPoint					= defaultPoint;
		// The list is kept by reference, so later changes by the caller affect future random legs.
		m_WalkPoints.walkPoints						= walkPoints;
	}

	void Awake()
	{
		m_Transform									= this.transform;
	}

	void Update()
	{
		// The fixed branch honours m_AnimeType; the other branch picks MOVING or NONEWORKING from
		// the breeding state alone.
		if ( m_ObjectManager.IsFixed() ) 			/// チュートリアル、演出など
		{
			if( TargetAnime[m_AnimeType].isRandomDirectionEnable )
			{
				m_RandomDirectionNow				+= Time.deltaTime;

				if(RANDOM_DIRECTION_INTERVAL < m_RandomDirectionNow)
				{
					m_RandomDirectionNow			= 0.0f;
					// Random.Range with int bounds excludes the maximum, so this is a 50% chance;
					// the flip is relative to the current sign and m_Direction is not updated.
					m_Sprite.scale					= ( Random.Range(0,2) == 1 ) ? new Vector2(m_Sprite.scale.x * -1, m_Sprite.scale.y) : m_Sprite.scale;
				}
			}
			if( m_AnimeType == AnimeType.WALK_RANDOM || m_AnimeType == AnimeType.WALK_DEFAULT )
			{
				UpdateWalk();
			}
			else
			{
				if(m_SpriteAnimation.IsPlaying() == false)  /// アニメ再生中じゃなかったら
				{
					if( TargetAnime[m_AnimeType].isRandomAnimation )
					{
						m_SpriteAnimation.Play(TargetAnime[m_AnimeType].animes[ Random.Range(0, TargetAnime[m_AnimeType].animes.Count) ]);
					}
					else if(IsFront())
					{
						PlayFrontAnimation(m_AnimeType);
					}
					else
					{
						PlayBackAnimation(m_AnimeType);
					}
				}
			}
		}
		else
		{
			if( 
			       m_EventBreed.IsBreedable()  /// 共同飼育出来る
			    && m_EventBreed.IsBreeding() ) /// 飼育イベント
			{
				// Reapplied every frame, so the character stays pinned during the event.
				m_Transform.localPosition			= (m_DecopartsManager.IsTurned()) ? new Vector3(m_MovingPosition.x * -1, m_MovingPosition.y, m_MovingPosition.z) : m_MovingPosition;

				if(m_SpriteAnimation.IsPlaying() == false)
				{
					SetDefaultDirection();

					if( TargetAnime[AnimeType.MOVING].isRandomAnimation )
					{
						m_SpriteAnimation.Play(TargetAnime[AnimeType.MOVING].animes[ Random.Range(0, TargetAnime[AnimeType.MOVING].animes.Count) ]);
					}
					else
					{
						// Non-random mode plays clip 0 and drops walk points; the callback and
						// reset then repeat each time the clip ends.
						if( m_OnWalkComplete != null )
						{
							m_OnWalkComplete.Invoke();
						}
						m_WalkPoints				= null;
						m_AnimeType					= AnimeType.MOVING;
						PlayFrontAnimation(AnimeType.MOVING);
					}
				}
			}
			else /// 飼育中ではない
			{
				if(m_SpriteAnimation.IsPlaying() == false)
				{
					SetDefaultDirection();

					if( TargetAnime[AnimeType.NONEWORKING].isRandomAnimation )
					{
						m_SpriteAnimation.Play(TargetAnime[AnimeType.NONEWORKING].animes[ Random.Range(0, TargetAnime[AnimeType.NONEWORKING].animes.Count) ]);
					}
					else
					{
						if( m_OnWalkComplete != null )
						{
							m_OnWalkComplete.Invoke();
						}
						m_WalkPoints				= null;
						m_AnimeType					= AnimeType.NONEWORKING;
						PlayFrontAnimation(AnimeType.NONEWORKING);
					}
				}
			}
		}
	}

	/// <summary>
	/// 移動アニメを更新する。
	/// </summary>
	void UpdateWalk()
	{
		/// 移動開始時の初回アニメ再生。
		if( m_WalkParams == null )
		{
			// Reached when a walking type is set without a prior SetWalkParams.
			Debug.LogWarning("Invalid state.");
			return;
		}

		if(m_SpriteAnimation.IsPlaying() == false)
		{
			// Screen-down or level moves use the front clip, upward moves the back clip; decided
			// from the leg's endpoints, not per frame.
			if(m_WalkParams.next.y <= m_WalkParams.prev.y)
			{
				PlayFrontAnimation(m_AnimeType);
			}
			else
			{
				PlayBackAnimation(m_AnimeType);
			}

			// Rightward or vertical legs give a negative x scale; unlike SetDefaultDirection,
			// decoparts turning is not considered.
			if(m_WalkParams.prev.x <= m_WalkParams.next.x)
			{
				m_Sprite.scale						= new Vector3(Mathf.Abs(m_Sprite.scale.x) * -1, m_Sprite.scale.y);
				SetRight();
			}
			else
			{
				m_Sprite.scale						= new Vector3(Mathf.Abs(m_Sprite.scale.x) * 1, m_Sprite.scale.y);
				SetLeft();
			}
		}

		/// 移動計算。
		if( m_WalkParams.next == this.transform.localPosition )
		{
			/// 移動終了。
			if( m_OnWalkComplete != null )
			{
				m_OnWalkComplete.Invoke();
			}
		}
		else
		{
			m_WalkParams.nowTime					+= Time.deltaTime;

			// Example: prev (0,0,0), next (4,0,0), maxTime 2; after 1 s t is 0.5, giving (2,0,0).
			// A maxTime of 0 yields an infinite t, clamped to arrival.
			this.transform.localPosition			= Vector3.Lerp(m_WalkParams.prev, m_WalkParams.next, m_WalkParams.nowTime / m_WalkParams.maxTime);
		}
	}

	/// <summary>
	/// 正面アニメの再生。
	/// </summary>
	/// <param name="type">再生するアニメの種類。最初の要素を再生する。</param>
	void PlayFrontAnimation(AnimeType type)
	{
		// TargetAnime is never null here, and a missing type throws first, so only a null or empty
		// list reaches this warning.
		if( TargetAnime == null
		 || TargetAnime[type].animes == null
		 || TargetAnime[type].animes.Count < 1)
		{
			Debug.LogWarning("Invalid param.");
			return;
		}

		m_SpriteAnimation.Play( TargetAnime[type].animes[0] );
		SetFront();
	}
	/// <summary>
	/// 背面アニメの再生。
	/// </summary>
	/// <param name="type">再生するアニメの種類。2番目の要素を再生する。</param>
	void PlayBackAnimation(AnimeType type)
	{
		// Needs at least two clips, as the back clip is index 1.
		if( TargetAnime == null
		 || TargetAnime[type].animes == null
		 || TargetAnime[type].animes.Count < 2)
		{
			Debug.LogWarning("Invalid param.");
			return;
		}
		
		m_SpriteAnimation.Play( TargetAnime[type].animes[1] );
		SetBack();
	}

	/// <summary>
	/// Horizontal facing is read only from the Right bit and depth only from the Back bit; each
	/// setter clears its bit before OR-ing the new value.
	/// </summary>
	void SetRight()							{ m_Direction	&= ~Character.DIRECTION.Right;		 m_Direction |= Character.DIRECTION.Right; }
	void SetLeft()							{ m_Direction	&= ~Character.DIRECTION.Right;		 m_Direction |= Character.DIRECTION.Left; }
	public void SetFront()					{ m_Direction	&= ~Character.DIRECTION.Back;		 m_Direction |= Character.DIRECTION.Left; }
	void SetBack()							{ m_Direction	&= ~Character.DIRECTION.Back;		 m_Direction |= Character.DIRECTION.Back; }
	bool IsFront()							{ return (m_Direction & Character.DIRECTION.Back) == 0; }
	bool IsBack()							{ return (m_Direction & Character.DIRECTION.Back) == Character.DIRECTION.Back; }
	bool IsLeft()							{ return (m_Direction & Character.DIRECTION.Right) == 0; }
	bool IsRight()							{ return (m_Direction & Character.DIRECTION.Right) == Character.DIRECTION.Right; }

	class WalkSettings
	{
		public Vector3 defaultPoint;
		public List<Vector3> walkPoints;
	}
	/// <summary>
	/// One leg of a walk, fixed when SetAnimeType builds it.
	/// </summary>
	class WalkParams
	{
		public Vector3 prev, next;
		public float nowTime, maxTime;

		public WalkParams(CollaborationCharacter param, bool isToDefault)
		{
			nowTime									= 0.0f;
			// The leg starts from wherever the character stands at construction time.
			prev									= param.transform.localPosition;
			if( isToDefault )
			{
				Vector3	point						= param.m_WalkPoints.defaultPoint;
				// Mirroring here follows ObjectManager.HasTurned, by negating x of the chosen
				// point.
				if( param.m_ObjectManager.HasTurned )
				{
					next							= new Vector3(point.x * -1, point.y, point.z);
				}
				else
				{
					next							= new Vector3(point.x, point.y, point.z);
				}
			}
			else
			{
				Vector3	point						= param.m_WalkPoints.walkPoints[ Random.Range(0, param.m_WalkPoints.walkPoints.Count) ];
				/// 反転が設定されていたら逆向きで。
				if( param.m_ObjectManager.HasTurned )
				{
					next							= new Vector3(point.x * -1, point.y, point.z);
				}
				else
				{
					next							= new Vector3(point.x, point.y, point.z);
				}
			}
			// Example: m_WalkSpeed 0.5 and distance 4 give a 2-second leg.
			maxTime									= param.m_WalkSpeed * Vector3.Distance(prev, next);
		}
	}
}
