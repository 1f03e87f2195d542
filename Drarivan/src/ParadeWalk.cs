/*
 * Runs a walking parade unit that mirrors its sprites and dust effects to the current facing and
 * switches its animations, sound and particles on and off with movement. Awake caches the sprites
 * under frontObj and backObj with their starting local positions, and the starting local
 * transforms of the four dust particle systems. UpdateSprite rebuilds every mirrored position and
 * rotation from those cached values, not from the current ones. UpdateBase is driven each frame by
 * the base class and toggles clips, dust, a sound timer and emitter bursts. ClearBase stops the
 * dust and empties the emitters.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// パレードウォーク
/// </summary>
public class ParadeWalk : ParadeCarBase
{
	public GameObject		frontObj;				// 前向きのヤツ
	public GameObject		backObj;

	/// <summary>
	/// Pairs a sprite with the local position it had in Awake, so UpdateSprite can mirror from the
	/// original position instead of an already flipped one.
	/// </summary>
	public class SpriteData
	{
		public exSprite		sprite;
		public Vector3		pos;
	}

	/// <summary>
	/// Filled by GetSprites in Awake and stays empty when frontObj or backObj is unassigned;
	/// UpdateSprite iterates these lists each time it runs.
	/// </summary>
	List<SpriteData>		m_frontSprites = new List<SpriteData>();
	List<SpriteData>		m_backSprites = new List<SpriteData>();

	public SoundManager.SE	seNo;
	/// <summary>
	/// Seconds left before the sound effect plays again; it is set to 0 while stopped, so the
	/// effect plays on the first moving frame.
	/// </summary>
	float					m_soundTimer;


	public exSpriteAnimation[]	spriteAnim;                                 // アニメするスプライト
	public Animation[]			objAnim;                                    // アニメするオブジェクト

	/// <summary>
	/// Starting local positions and Euler rotations of the dust systems, captured in Awake, so
	/// repeated direction changes in UpdateSprite never compound the offsets.
	/// </summary>
	private Vector3				m_EffectStartDustFrontPos1 = Vector3.zero;
	private Vector3				m_EffectStartDustFrontPos2 = Vector3.zero;
	private Vector3				m_EffectStartDustBackPos1 = Vector3.zero;
	private Vector3				m_EffectStartDustBackPos2 = Vector3.zero;
	private Vector3				m_EffectStartDustFrontRot1 = Vector3.zero;
	private Vector3				m_EffectStartDustFrontRot2 = Vector3.zero;
	private Vector3				m_EffectStartDustBackRot1 = Vector3.zero;
	private Vector3				m_EffectStartDustBackRot2 = Vector3.zero;
	public ParticleSystem		effectStartDustFront1;
	public ParticleSystem		effectStartDustFront2;
	public ParticleSystem		effectStartDustBack1;
	public ParticleSystem		effectStartDustBack2;

	public bool					updateCharaAnimeFlag = false;

	/// <summary>
	/// Emitters found under the child named "Particle"; stays null when that child does not exist,
	/// and every use checks for null.
	/// </summary>
	private ParticleEmitter[]	m_ParticleArray = null;
	/// <summary>
	/// Countdown in seconds to the next emitter burst in UpdateBase, reloaded to 2 after each
	/// burst.
	/// </summary>
	private float				m_ParticleTime  = 0;

	/// <summary>
	/// 唯一の親かクリアする
	/// </summary>
	public override void ClearBase()
	{
		base.ClearBase();

		// Clear=true wipes particles already in flight, not just new emission, so nothing is left
		// over after the reset.
		EffectStarDustFront( false, true );
		EffectStarDustBack( false, true );

		//凸エフェクトを止めて消す処理
		if( null != m_ParticleArray )
		{
			for( int i = 0; i < m_ParticleArray.Length; i++ )
			{
				m_ParticleArray[i].ClearParticles();
			}
		}

	}

	void Awake()
	{
		m_moveOffset = new Vector3( 0, 0, 0 );


		// GetSprites must fill the lists here before UpdateSprite runs, because UpdateSprite only
		// walks the lists.
		if( frontObj != null )
			GetSprites( frontObj.transform, ref m_frontSprites );

		if( backObj != null )
			GetSprites( backObj.transform, ref m_backSprites );


		if( effectStartDustFront1 != null )
		{
			m_EffectStartDustFrontRot1 = effectStartDustFront1.transform.localRotation.eulerAngles;
			m_EffectStartDustFrontPos1 = effectStartDustFront1.transform.localPosition;
		}

		if( effectStartDustFront2 != null )
		{
			m_EffectStartDustFrontRot2 = effectStartDustFront2.transform.localRotation.eulerAngles;
			m_EffectStartDustFrontPos2 = effectStartDustFront2.transform.localPosition;
		}

		if( effectStartDustBack1 != null )
		{
			m_EffectStartDustBackRot1 = effectStartDustBack1.transform.localRotation.eulerAngles;
			m_EffectStartDustBackPos1 = effectStartDustBack1.transform.localPosition;
		}

		if( effectStartDustBack2 != null )
		{
			m_EffectStartDustBackRot2 = effectStartDustBack2.transform.localRotation.eulerAngles;
			m_EffectStartDustBackPos2 = effectStartDustBack2.transform.localPosition;
		}
		
		//凸エフェクトを止めて消す処理

		Transform t = this.transform.FindChild( "Particle" );
		if( null != t )
		{
			m_ParticleArray = t.GetComponentsInChildren<ParticleEmitter>();
		}
		m_ParticleTime = 2.0f;
	}

	/// <summary>
	/// Recurses depth first through the root and all its descendants, active or not, adding each
	/// transform that carries an exSprite together with its current local position.
	/// </summary>
	private void GetSprites( Transform _root, ref List<SpriteData> _list )
	{
		var s = _root.GetComponent<exSprite>();
		if( s != null )
		{
			SpriteData d = new SpriteData();
			d.sprite = s;
			d.pos = s.transform.localPosition;
			_list.Add( d );
		}

		for( int i=0; i<_root.childCount; i++ )
		{
			var child = _root.GetChild(i);
			GetSprites( child, ref _list );
		}
	}

	/// <summary>
	/// Only touches a system whose emission state differs from act, so UpdateBase can call this
	/// every frame without restarting it; clear also removes live particles, and enabling calls
	/// Play.
	/// </summary>
	public void EffectStarDustFront( bool act, bool clear = true )
	{
		if( effectStartDustFront1 != null && ( effectStartDustFront1.enableEmission != act ) )
		{
			effectStartDustFront1.enableEmission = act;

			if( clear )
			{
				effectStartDustFront1.Clear();
			}

			if( act )
			{
				effectStartDustFront1.Play();
			}
		}
		
		if( effectStartDustFront2 != null && ( effectStartDustFront2.enableEmission != act ) )
		{
			effectStartDustFront2.enableEmission = act;

			if( clear )
			{
				effectStartDustFront2.Clear();
			}

			if( act )
			{
				effectStartDustFront2.Play();
			}
		}
	}

	public void EffectStarDustBack( bool act, bool clear = true )
	{
		if( effectStartDustBack1 != null && ( effectStartDustBack1.enableEmission != act ) )
		{
			effectStartDustBack1.enableEmission = act;

			if( clear )
			{
				effectStartDustBack1.Clear();
			}

			if( act )
			{
				effectStartDustBack1.Play();
			}
		}
		
		if( effectStartDustBack2 != null && ( effectStartDustBack2.enableEmission != act ) )
		{
			effectStartDustBack2.enableEmission = act;

			if( clear )
			{
				effectStartDustBack2.Clear();
			}

			if( act )
			{
				effectStartDustBack2.Play();
			}
		}
	}

	/// <summary>
	/// Returns early unless CheckRideChara passes; nothing further runs here when it does pass.
	/// </summary>
	public override void RootSearchAction()
	{
		// 二人以上乗っていない限り、移動しない
		if( !CheckRideChara() )
		{
			return;
		}
	}

	/// <summary>
	/// Picks the mirror sign and flip from the facing: Front gives x +1 and flip true, Back +1 and
	/// false, Right -1 and false, BackRight -1 and true; any other facing keeps +1 and false.
	/// </summary>
	public override void UpdateSprite()
	{
		// 向きに合わせて反転する
		bool flip = false;
		Vector3 scale = new Vector3( 1.0f, 1.0f, 1.0f );
		if( nowDirection == Character.DIRECTION.Front )
		{
			scale.x = Mathf.Abs( scale.x );
			flip = true;
		}
		if( nowDirection == Character.DIRECTION.Back )
		{
			scale.x = Mathf.Abs( scale.x );
			flip = false;
		}
		if( nowDirection == Character.DIRECTION.Right )
		{
			scale.x = -Mathf.Abs( scale.x );
			flip = false;
		}
		if( nowDirection == Character.DIRECTION.BackRight )
		{
			scale.x = -Mathf.Abs( scale.x );
			flip = true;
		}

		foreach( var d in m_frontSprites )
		{
			// Scale is rebuilt from absolute values times the sign, so repeated calls do not
			// invert it twice; for example Right turns a sprite scale of 2 into -2.
			d.sprite.scale = new Vector2( Mathf.Abs( d.sprite.scale.x ) * scale.x, Mathf.Abs( d.sprite.scale.y ) * scale.y );

			Vector3 p = d.pos;
			// Front sprites keep their cached x when flip is set and negate it otherwise; for
			// example a cached x of 0.5 facing Right becomes -0.5.
			d.sprite.transform.localPosition = new Vector3( p.x * ( flip ? 1.0f : -1.0f ), p.y, p.z );
		}
		foreach( var d in m_backSprites )
		{
			d.sprite.scale = new Vector2( Mathf.Abs( d.sprite.scale.x ) * scale.x, Mathf.Abs( d.sprite.scale.y ) * scale.y );

			Vector3 p = d.pos;
			// Back sprites use the opposite sign of the front ones for the same flip value.
			d.sprite.transform.localPosition = new Vector3( p.x * ( flip ? -1.0f : 1.0f ), p.y, p.z );
		}

		// Only the four handled facings change which body is shown; any other facing leaves
		// visibility as it was.
		if( nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight )
		{
			if( frontObj != null )
			{
				frontObj.SetActive(false);
			}
			
			if( backObj != null )
			{
				backObj.SetActive(true);
			}
		}
		else if( nowDirection == Character.DIRECTION.Front || nowDirection == Character.DIRECTION.Right )
		{
			if( frontObj != null )
			{
				frontObj.SetActive(true);
			}
			
			if( backObj != null )
			{
				backObj.SetActive(false);
			}
		}

		
		if( effectStartDustFront1 != null )
		{
			//エフェクトの設定をローカルなのに反映できないバグ
			Vector3 eu = m_EffectStartDustFrontRot1;
			// Rotation adds 90 degrees to the cached z when not flipped, and the position x takes
			// the sign of scale.x.
			effectStartDustFront1.transform.localRotation = Quaternion.Euler( eu.x, eu.y, eu.z + (flip ? 0 : 90.0f) );
			
			Vector3 ep = m_EffectStartDustFrontPos1;
			ep.x = scale.x * ep.x;
			effectStartDustFront1.transform.localPosition = ep;
		}
		
		if( effectStartDustFront2 != null )
		{
			//エフェクトの設定をローカルなのに反映できないバグ
			Vector3 eu = m_EffectStartDustFrontRot2;
			effectStartDustFront2.transform.localRotation = Quaternion.Euler( eu.x, eu.y, eu.z + (flip ? 0 : 90.0f) );
			
			Vector3 ep = m_EffectStartDustFrontPos2;
			ep.x = scale.x * ep.x;
			effectStartDustFront2.transform.localPosition = ep;
		}
		
		if( effectStartDustBack1 != null )
		{
			//エフェクトの設定をローカルなのに反映できないバグ
			Vector3 eu = m_EffectStartDustBackRot1;
			// The back systems use different flipped offsets: -180 degrees here and -50 for the
			// second one.
			effectStartDustBack1.transform.localRotation = Quaternion.Euler( eu.x, eu.y, eu.z + (flip ? -180.0f : 0.0f) );
			
			Vector3 ep = m_EffectStartDustBackPos1;
			ep.x = scale.x * ep.x;
			effectStartDustBack1.transform.localPosition = ep;
		}
		
		if( effectStartDustBack2 != null )
		{
			//エフェクトの設定をローカルなのに反映できないバグ
			Vector3 eu = m_EffectStartDustBackRot2;
			effectStartDustBack2.transform.localRotation = Quaternion.Euler( eu.x, eu.y, eu.z + (flip ? -50.0f : 0.0f) );
			
			Vector3 ep = m_EffectStartDustBackPos2;
			ep.x = scale.x * ep.x;
			effectStartDustBack2.transform.localPosition = ep;
		}
	}

	/// <summary>
	/// Both facing branches choose Walk; force gives Walk even while stopped, and otherwise Wait is
	/// chosen when not moving.
	/// </summary>
	public override void UpdateCharaAnime( bool force = false )
	{
		// 移動中に合わせてアニメを変更する
		if( IsMoving() || force )
		{
			if( nowDirection == Character.DIRECTION.Back || nowDirection == Character.DIRECTION.BackRight )
			{
				charaAnime = CharaAnime.Walk;
			}
			else
			{
				charaAnime = CharaAnime.Walk;
			}
		}
		else
		{
			charaAnime = CharaAnime.Wait;
		}
	}

	/// <summary>
	/// Plays clip number index on every spriteAnim entry unless it is already playing, so calling
	/// it each frame does not restart it; each entry needs at least index+1 animations.
	/// </summary>
	private void SpriteAnim( int index )
	{
		for( int i=0; i<spriteAnim.Length; i++ )
		{
			string n = spriteAnim[i].animations[index].name;
			if( !spriteAnim[i].IsPlaying( n ) )
			{
				spriteAnim[i].Play( n );
			}
		}
	}

	private void ObjAnim( bool play )
	{
		for( int i=0; i<objAnim.Length; i++ )
		{
			if( play )
			{
				objAnim[i].Play();
			}
			else
			{
				objAnim[i].Stop();
			}
		}
	}

	/// <summary>
	/// 基本うごき
	/// </summary>
	public override void UpdateBase()
	{
		// 移動中に処理いれる
		if( IsMoving() )
		{
			// Treated like the stopped case once moveTime reaches 1 and the state is
			// MOVE_COMPLETE, even though IsMoving is still true.
			if( moveTime >= 1.0f && IsState( STATE.MOVE_COMPLETE ) )
			{
				ObjAnim( false );
				SpriteAnim(1);
				// Clear=false lets particles already emitted fade out instead of vanishing.
				EffectStarDustFront( false, false );
				EffectStarDustBack( false, false );
			}
			else
			{
				ObjAnim( true );
				SpriteAnim(0);
				EffectStarDustFront( true, false );
				EffectStarDustBack( true, false );
			}

			// SEがあれば再生する
			m_soundTimer -= Time.deltaTime;
			if( m_soundTimer <= 0.0f )
			{
				if( seNo != SoundManager.SE.None )
				{
					EL_Singleton<SoundManager>.GetInstance().Play( seNo, -1 );
				}
				// The next sound follows after a random 5 to 10 seconds.
				m_soundTimer = Random.Range( 5.0f, 10.0f );
			}

			//スタートにしか入らない処理
			if( CheckCharacterList() )
			{
				//凸エフェクトを止めて再生する処理
				//ついでにLODも連動させる
				m_ParticleTime -=  Time.deltaTime;
				// While CheckCharacterList holds, each emitter is cleared and re-emits every 2
				// seconds; after stopping, the timer is 0, so the first burst comes on the first
				// moving frame.
				if( 0 >= m_ParticleTime )
				{
					m_ParticleTime = 2.0f;
					if( null != m_ParticleArray )
					{
						for( int i = 0; i < m_ParticleArray.Length; i++ )
						{
							m_ParticleArray[i].ClearParticles();
							m_ParticleArray[i].Emit();
						}
					}
				}
			}
		}
		else
		{
			SpriteAnim(1);
			EffectStarDustFront( false, false );
			EffectStarDustBack( false, false );
			
			// Resetting both timers makes the sound and the burst fire as soon as movement
			// resumes.
			m_soundTimer = 0;
			m_ParticleTime = 0;
		}
	}

	/// <summary>
	/// 移動終了時に必ず呼ばれます
	/// </summary>
	protected override void ExecMoveComplete()
	{
		// Wait is only forced when updateCharaAnimeFlag is set; otherwise the animation is left as
		// it is.
		if( updateCharaAnimeFlag )
		{
			charaAnime = CharaAnime.Wait;
		}
	}
}
