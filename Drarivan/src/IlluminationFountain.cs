/*
 * Runs a decoration that characters claim one entry point at a time and that then plays one
 * randomly chosen light-and-water show. Claims are bits in m_UsedMask: IsUsable sets a bit and
 * Finish clears it. Characters that add themselves with RegisterCat drive a per-frame state
 * machine in Update: wait for cats, an opening delay, one show coroutine, then wait until every
 * cat has unregistered. Each show drives sprite fades, sprite animations, star particles and BGM,
 * and ends by calling a callback that moves the state to ENDING. Whenever objManager is not fixed,
 * ResetState stops all coroutines and clears every part, each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IlluminationFountain : DecopartsManager
{
	[System.Serializable]
	public class Parts
	{
		public List<SpriteColorFadeChanger> waterSurface;
		/// <summary>
		/// fountainColores and fountainAnimes are paired by index; loops run over
		/// fountainColores.Count and index fountainAnimes with it, so fountainAnimes needs at least
		/// as many entries.
		/// </summary>
		public List<SpriteColorFadeChanger> fountainColores;
		public List<exSpriteAnimation> fountainAnimes;

		public List<exSprite> curtainSubSprites;
		public List<exSprite> curtainMainSprites;
		public List<SpriteColorFadeChanger> curtainMainColores;

		public exSpriteAnimation bigFountainCurtainAnime;
		public exSpriteAnimation nyanko;

		public List<ParticleSystem> stars;
	}
	[SerializeField]public Parts m_Parts;

	[System.Serializable]
	public class FountainAllParam
	{
		/// <summary>
		/// The four weight fields are relative chances compared with each other in
		/// RandomActionParam; minAction and maxAction go to integer Random.Range, so maxAction is
		/// exclusive.
		/// </summary>
		public int weight = 0;
		public int minAction = 0;
		public int maxAction = 0;
	}
	[System.Serializable]
	public class FountainOrderParam
	{
		public int weight = 0;
		public int minAction = 0;
		public int maxAction = 0;

		/// <summary>
		/// Seconds waited after starting each fountain in the ordered show, including the last one.
		/// </summary>
		public float delay = 0f;
	}
	[System.Serializable]
	public class CurtainNyankoParam
	{
		public int weight = 0;
		public int minAction = 0;
		public int maxAction = 0;

		/// <summary>
		/// Alpha-zero copy of this colour is the fade start, so curtain fades change only opacity.
		/// </summary>
		public Color baseColor = Color.clear;
	}
	[System.Serializable]
	public class CurtainStarParam
	{
		public int weight = 0;
		public int minAction = 0;
		public int maxAction = 0;

		public Color baseColor = Color.clear;
		/// <summary>
		/// In the star show the main curtain sprites fade to nightColor while the sub sprites fade
		/// to baseColor.
		/// </summary>
		public Color nightColor = Color.clear;
	}
	[SerializeField]public FountainAllParam		m_FountainAllParam;
	[SerializeField]public FountainOrderParam	m_FountainOrderParam;
	[SerializeField]public CurtainNyankoParam	m_CurtainNyankoParam;
	[SerializeField]public CurtainStarParam		m_CurtainStarParam;

	[SerializeField] public List<Vector3> m_EntryPointList;
	/// <summary>
	/// The serialized list holds raw points; the property passes them through TransformPointList on
	/// every access.
	/// </summary>
	public List<Vector3> EntryPointList {get{ return TransformPointList( m_EntryPointList ); }}

	[SerializeField]public List<Vector3> m_ActionPointList;
	public List<Vector3> ActionPointList {get{ return TransformPointList( m_ActionPointList ); }}

	// 使用中配置場所のフラグおよびデータ //
	private int m_UsedMask;
	/// <summary>
	/// Carries the chosen entry index and its single bit, the same form of mask that Finish clears.
	/// </summary>
	public class RoutineParam
	{
		public int index;
		public int usemask;
	}
	private float CURTAIN_FADE_TIME = 0.5f;
	private float m_WaitCatTimeNow;
	/// <summary>
	/// Seconds WAIT_CAT waits before opening even when not every entry point has a cat.
	/// </summary>
	private float m_WaitCatTimeMax = 10f;

	private float m_OpeningTimeNow;
	/// <summary>
	/// OPENING lasts until more than this many seconds have passed.
	/// </summary>
	private float m_OpeningTimeMax = 2f;

	public enum DecoState
	{
		NONE = 0, WAIT_CAT, OPENING, ACTION, ENDING, EXIT,
	};
	private DecoState m_State = DecoState.NONE;
	/// <summary>
	/// OPENING sets this to null, and ACTION starts a show only while it is null; it is not cleared
	/// when the show completes, so each ACTION pass starts exactly one show.
	/// </summary>
	private Coroutine m_ActionCoroutine = null; //使うのは一つのみ

	public enum ActionEnum
	{
		FOUNTAIN_ALL = 0,
		FOUNTAIN_ORDER,
		CURTAIN_NYANKO,
		CURTAIN_STAR,
	};

	/// <summary>
	/// Leaving NONE needs at least one entry; ENDING returns to NONE only when the list is empty.
	/// </summary>
	private List<CharacterState_Decoparts_IlluminationFountain>	m_RegistedCats	= new List<CharacterState_Decoparts_IlluminationFountain>();
	/// <summary>
	/// Per-fountain coroutines from the ordered show, kept so ResetState can stop them; entries are
	/// cleared only there.
	/// </summary>
	private List<Coroutine> m_FountainOrderCoroutine	= new List<Coroutine>();

	// 地点エントリポイントの取得 //エントリポイント情報だけ取るときはこちら

	public override Vector3[] GetEntryPoints()
	{
		// Uses the serialized points directly rather than EntryPointList, passing the array
		// through RevisionTurn.
		return RevisionTurn( m_EntryPointList.ToArray() );
	}

	// フラグ //
	public override bool IsBusy() { return( m_UsedMask != 0 ); }
	public override bool IsAllBusy()
	{
		// Mask of the lowest Count bits, e.g. 3 entry points give (1<<3)-1 = 7 (0b111), and all
		// are busy only when all three bits are set.
		int mask = ( 1 << m_EntryPointList.Count ) - 1;
		return( ( m_UsedMask & mask ) == mask );
	}
	public override bool IsBusyByEntryPoint( int entryPointIndex ) { return( ( m_UsedMask & ( 1 << entryPointIndex ) ) != 0 ); }

	/// <summary>
	/// Reports that every entry point is claimed, not whether a show coroutine is running.
	/// </summary>
	public override bool IsPlayingAnimation() { return( IsAllBusy() ); }

	// 使用できる地点 //
	public override bool IsAnimationEnable() { return( !IsBusy() ); }

	// 初期化 //
	protected override void Awake() {
		base.Awake();

		m_UsedMask = 0;
		InitState();
	}

	// 終了 //
	public void Finish( int useMask ) { m_UsedMask &= ~useMask; }

	// 利用できるか
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if(IsAllBusy()) return null;

		// Character offset from the fountain in local space, compared with each entry point by
		// squared distance so no square root is needed.
		Vector3	calv = chara.transform.localPosition - transform.localPosition;
		// The lowest-index free entry point in range wins, and its bit is set before returning so
		// no second character can claim it.
		for( int i = 0; i < m_EntryPointList.Count; i ++ ) {
			int	mask = 1 << i;
			if( ( mask & m_UsedMask ) != 0 ) continue;
			Vector3	v = RevisionTurn( m_EntryPointList[i] );
			if( ( v - calv ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;

			// 使用 //
			RoutineParam	prm = new RoutineParam();
			prm.index = i;
			prm.usemask = mask;
			m_UsedMask |= prm.usemask;
			return( CreateParam( CharacterState.Decoparts_IlluminationFountain, prm ) );
		}

		return null;
	}

	protected override void Update()
	{
		base.Update();

		// While the object is not fixed, everything is reset every frame, and the machine restarts
		// from NONE afterwards.
		if( !objManager.IsFixed() ) {
			ResetState();
			return;
		}

		switch(m_State)
		{
			case DecoState.NONE:
				if(0 < m_RegistedCats.Count)
				{
					m_State = DecoState.WAIT_CAT;
					m_WaitCatTimeNow = 0f;
				}
				break;

			case DecoState.WAIT_CAT:
				m_WaitCatTimeNow += Time.deltaTime;

				// The count check works because RegisterCat never adds a character twice.
				// Otherwise, while GetGotoDecopartsChara returns 0,
				// CatController.GotoFreeCatToDecoparts is called each frame.
				if(m_RegistedCats.Count == m_EntryPointList.Count || m_WaitCatTimeMax < m_WaitCatTimeNow)
				{
					m_State = DecoState.OPENING;
					m_OpeningTimeNow = 0f;
				}
				else if(GetGotoDecopartsChara() == 0)
				{
					CatController.GotoFreeCatToDecoparts( objManager, false );
				}
				break;

			case DecoState.OPENING:
				m_OpeningTimeNow += Time.deltaTime;

				if(m_OpeningTimeMax < m_OpeningTimeNow)
				{
					m_State = DecoState.ACTION;
					m_ActionCoroutine = null;
				}
				break;

			case DecoState.ACTION:
				if(m_ActionCoroutine == null)
				{
					// This callback is the only way out of ACTION.
					System.Action onComplete = () => {m_State = DecoState.ENDING;};

					switch(RandomActionParam())
					{
						case ActionEnum.FOUNTAIN_ALL:
							m_ActionCoroutine = StartCoroutine( _FountainAllAction( onComplete ) );
							break;

						case ActionEnum.FOUNTAIN_ORDER:
							m_ActionCoroutine = StartCoroutine( _FountainOrderAction( onComplete ) );
							break;

						case ActionEnum.CURTAIN_NYANKO:
							m_ActionCoroutine = StartCoroutine( _CurtainNyankoAction( onComplete ) );
							break;

						case ActionEnum.CURTAIN_STAR:
							m_ActionCoroutine = StartCoroutine( _CurtainStarAction( onComplete ) );
							break;
					}
				}
				break;

			case DecoState.ENDING:
				if( m_RegistedCats.Count == 0)
				{
					m_State = DecoState.NONE;
				}
				break;
		}
	}

	private ActionEnum RandomActionParam()
	{
		// Weighted pick, e.g. weights 1,2,3,4 give a total of 10: 0 picks ALL, 1–2 ORDER, 3–5
		// NYANKO, 6–9 STAR. With all weights 0, Random.Range(0,0) returns 0, every test fails and
		// CURTAIN_STAR is chosen.
		int randomNum = Random.Range(0, m_FountainAllParam.weight + m_FountainOrderParam.weight + m_CurtainNyankoParam.weight + m_CurtainStarParam.weight);
		if(randomNum < m_FountainAllParam.weight)
		{
			return ActionEnum.FOUNTAIN_ALL;
		}
		else if(randomNum < m_FountainAllParam.weight + m_FountainOrderParam.weight)
		{
			return ActionEnum.FOUNTAIN_ORDER;
		}
		else if(randomNum < m_FountainAllParam.weight + m_FountainOrderParam.weight + m_CurtainNyankoParam.weight)
		{
			return ActionEnum.CURTAIN_NYANKO;
		}
		else
		{
			return ActionEnum.CURTAIN_STAR;
		}
	}
	/************************************************************/
	//状態
	private void InitState()
	{
		// Resets only the water surfaces and the stars; Awake calls it after clearing the mask.
		foreach(var i in m_Parts.waterSurface)
		{
			i.Reset();
		}
		foreach(var i in m_Parts.stars)
		{
			i.enableEmission = false;
			i.Clear();
		}
	}

	private void ResetState()
	{
		// Coroutines are stopped so that a show cannot keep driving the parts after they are reset
		// below.
		StopBGM();
		m_State = DecoState.NONE;

		m_RegistedCats.Clear();

		//コルーチン止める
		if(m_ActionCoroutine != null)
		{
			StopCoroutine(m_ActionCoroutine);
			m_ActionCoroutine = null;
		}
		foreach(var i in m_FountainOrderCoroutine)
		{
			StopCoroutine(i);
		}
		m_FountainOrderCoroutine.Clear();

		//リセットさせる
		foreach(var i in m_Parts.waterSurface)
		{
			i.Reset();
		}
		for(int i = 0; i < m_Parts.fountainColores.Count; i++)
		{
			m_Parts.fountainAnimes[i].Stop();
			m_Parts.fountainColores[i].Reset();
			m_Parts.fountainColores[i].gameObject.SetActive(false);
		}

		foreach(var i in m_Parts.curtainMainColores)
		{
			i.Reset();
			i.gameObject.SetActive(false);
		}
		foreach(var i in m_Parts.curtainSubSprites)
		{
			i.color = Color.clear;
		}
		foreach(var i in m_Parts.curtainMainSprites)
		{
			i.color = Color.clear;
		}
		m_Parts.bigFountainCurtainAnime.Stop();

		m_Parts.nyanko.Stop();
		m_Parts.nyanko.gameObject.SetActive(false);

		foreach(var i in m_Parts.stars)
		{
			i.enableEmission = false;
			i.Clear();
		}
	}

	public void RegisterCat(CharacterState_Decoparts_IlluminationFountain chara)
	{
		// The Contains check keeps each character once, so the count equals the number of distinct
		// cats.
		if(!m_RegistedCats.Contains(chara))
		{
			m_RegistedCats.Add(chara);
		}
	}

	public void UnregisterCat(CharacterState_Decoparts_IlluminationFountain chara)
	{
		if(m_RegistedCats.Contains(chara))
		{
			m_RegistedCats.Remove(chara);
		}
	}

	public DecoState GetState()
	{
		return m_State;
	}

	/************************************************************/
	// アクション1
	// 全滝 
	private IEnumerator _FountainAllAction(System.Action onComplete)
	{
		foreach(var s in m_Parts.fountainColores)
		{
			s.gameObject.SetActive(true);
		}

		int count = 0;
		// Random.Range is drawn again on every check, e.g. min 2 and max 5: after two bursts count
		// is 2, and another runs only if the new draw is 3 or 4.
		while(count < Random.Range(m_FountainAllParam.minAction, m_FountainAllParam.maxAction))
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Departure1, -1);
			foreach(var anim in m_Parts.fountainAnimes)
			{
				anim.Play(anim.defaultAnimation.name);
			}
			
			foreach(var s in m_Parts.waterSurface)
			{
				s.RequestOneShot();
			}
			
			foreach(var s in m_Parts.fountainColores)
			{
				s.RequestOneShot();
			}
			// Only fountainAnimes[0] is polled to decide when a burst is over; the other
			// animations are not waited on.
			while(m_Parts.fountainAnimes[0].IsPlaying(m_Parts.fountainAnimes[0].defaultAnimation.name))
			{
				yield return null;
			}
			
			count++;
		}

		foreach(var s in m_Parts.fountainColores)
		{
			s.gameObject.SetActive(false);
		}

		foreach(var s in m_Parts.waterSurface)
		{
			s.ResetColor();
		}
		yield return null;

		onComplete();
	}

	// アクション2
	// 順噴水
	private IEnumerator _FountainOrderAction(System.Action onComplete)
	{
		int count = 0;
		while(count < Random.Range(m_FountainOrderParam.minAction, m_FountainOrderParam.maxAction))
		{
			// Each _Fountain callback increments this captured counter once; the wait below ends
			// when all fountains have reported.
			int completedCount = 0;
			foreach(var s in m_Parts.waterSurface)
			{
				s.RequestOneShot();
			}
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Departure1, -1);
			// Starts are staggered, e.g. 3 fountains with delay 0.5 start at 0, 0.5 and 1.0 s,
			// then another 0.5 s passes before the completion wait.
			for(int index = 0; index < m_Parts.fountainColores.Count; index++)
			{
				m_FountainOrderCoroutine.Add(StartCoroutine(_Fountain(m_Parts.fountainColores[index], m_Parts.fountainAnimes[index], () => {completedCount++;})));

				yield return new WaitForSeconds(m_FountainOrderParam.delay);
			}

			while(completedCount != m_Parts.fountainColores.Count)
			{
				yield return null;
			}
			
			count++;
		}

		foreach(var s in m_Parts.waterSurface)
		{
			s.ResetColor();
		}
		yield return null;

		onComplete();
	}

	/// <summary>
	/// Shows one fountain sprite, plays its animation, hides the sprite when the animation stops,
	/// and reports completion one frame later.
	/// </summary>
	private IEnumerator _Fountain(SpriteColorFadeChanger sprite, exSpriteAnimation anime, System.Action onComplete)
	{
		sprite.gameObject.SetActive(true);
		sprite.RequestOneShot();
		anime.Play(anime.defaultAnimation.name);
		while(anime.IsPlaying(anime.defaultAnimation.name))
		{
			yield return null;
		}
		sprite.gameObject.SetActive(false);
		yield return null;

		onComplete();
	}

	// アクション3
	// カーテンにゃんこ
	private IEnumerator _CurtainNyankoAction(System.Action onComplete)
	{
		Color baseClearColor = new Color(m_CurtainNyankoParam.baseColor.r, m_CurtainNyankoParam.baseColor.g, m_CurtainNyankoParam.baseColor.b, 0);

		foreach(var s in m_Parts.curtainMainColores)
		{
			s.Reset();
			s.gameObject.SetActive(true);
		}

		m_Parts.nyanko.gameObject.SetActive(true);
		PlayBGM( true );

		//フェードイン
		{
			float now = 0;
			while(now < CURTAIN_FADE_TIME)
			{
				now += Time.deltaTime;
				foreach(var s in m_Parts.curtainSubSprites)
				{
					// now/CURTAIN_FADE_TIME can pass 1 on the last frame; Color.Lerp clamps t, so
					// the fade ends exactly on the target colour.
					s.color = Color.Lerp(baseClearColor, m_CurtainNyankoParam.baseColor, now / CURTAIN_FADE_TIME);
				}
				foreach(var s in m_Parts.curtainMainSprites)
				{
					s.color = Color.Lerp(baseClearColor, m_CurtainNyankoParam.baseColor, now / CURTAIN_FADE_TIME);
				}

				yield return null;
			}
		}

		int count = 0;
		// Each pass plays the big curtain and nyanko animations together but waits only for nyanko
		// to finish.
		while(count < Random.Range(m_CurtainNyankoParam.minAction, m_CurtainNyankoParam.maxAction))
		{
			foreach(var s in m_Parts.curtainMainColores)
			{
				s.RequestOneShot();
			}
			m_Parts.bigFountainCurtainAnime.Play(m_Parts.bigFountainCurtainAnime.defaultAnimation.name);
			m_Parts.nyanko.Play(m_Parts.nyanko.defaultAnimation.name);
			yield return null;
			while(m_Parts.nyanko.IsPlaying(m_Parts.nyanko.defaultAnimation.name))
			{
				yield return null;
			}

			count++;
		}
		//余韻
		yield return new WaitForSeconds(4f);

		//フェードアウト
		{
			float now = 0;
			while(now < CURTAIN_FADE_TIME)
			{
				now += Time.deltaTime;
				foreach(var s in m_Parts.curtainSubSprites)
				{
					s.color = Color.Lerp(m_CurtainNyankoParam.baseColor, baseClearColor, now / CURTAIN_FADE_TIME);
				}
				foreach(var s in m_Parts.curtainMainSprites)
				{
					s.color = Color.Lerp(m_CurtainNyankoParam.baseColor, baseClearColor, now / CURTAIN_FADE_TIME);
				}
				yield return null;
			}
		}
		// BGM started by PlayBGM(true) before the fade-in stops only after the fade-out.
		StopBGM();

		//後片付け
		foreach(var s in m_Parts.curtainMainColores)
		{
			s.gameObject.SetActive(false);
		}

		m_Parts.nyanko.gameObject.SetActive(false);

		yield return null;
		onComplete();
	}

	//アクション4
	//カーテン星
	private IEnumerator _CurtainStarAction(System.Action onComplete)
	{
		Color baseClearColor = new Color(m_CurtainStarParam.baseColor.r, m_CurtainStarParam.baseColor.g, m_CurtainStarParam.baseColor.b, 0);

		foreach(var s in m_Parts.curtainMainColores)
		{
			s.Reset();
			s.gameObject.SetActive(true);
		}

		PlayBGM( true );

		//フェードイン
		{
			float now = 0;
			while(now < CURTAIN_FADE_TIME)
			{
				now += Time.deltaTime;
				foreach(var s in m_Parts.curtainSubSprites)
				{
					s.color = Color.Lerp(baseClearColor, m_CurtainStarParam.baseColor, now / CURTAIN_FADE_TIME);
				}
				foreach(var s in m_Parts.curtainMainSprites)
				{
					s.color = Color.Lerp(baseClearColor, m_CurtainStarParam.nightColor, now / CURTAIN_FADE_TIME);
				}
				yield return null;
			}
		}

		//演出開始
		foreach(var s in m_Parts.stars)
		{
			// Every star emitter is set to the same fixed local rotation before emission starts.
			s.transform.localRotation = Quaternion.Euler( new Vector3(90f, 180f, 0f) );
		}
		foreach(var s in m_Parts.stars)
		{
			s.enableEmission = true;
		}
		// Integer Random.Range makes this whole seconds, e.g. min 3 and max 6 wait 3, 4 or 5 s;
		// equal values wait exactly min.
		yield return new WaitForSeconds(Random.Range(m_CurtainStarParam.minAction, m_CurtainStarParam.maxAction));
		//演出終わり
		foreach(var s in m_Parts.stars)
		{
			// Emission stops but live particles are not cleared, so they fade out during the
			// following hold.
			s.enableEmission = false;
		}

		//余韻
		yield return new WaitForSeconds(4f);

		//フェードアウト
		{
			float now = 0;
			while(now < CURTAIN_FADE_TIME)
			{
				now += Time.deltaTime;
				foreach(var s in m_Parts.curtainSubSprites)
				{
					s.color = Color.Lerp(m_CurtainStarParam.baseColor, baseClearColor, now / CURTAIN_FADE_TIME);
				}
				foreach(var s in m_Parts.curtainMainSprites)
				{
					s.color = Color.Lerp(m_CurtainStarParam.nightColor, baseClearColor, now / CURTAIN_FADE_TIME);
				}
				yield return null;
			}
		}
		StopBGM();

		//後片付け
		foreach(var s in m_Parts.curtainMainColores)
		{
			// The curtain sprites stay at the transparent colour from the fade-out; only the main
			// colour objects are hidden.
			s.gameObject.SetActive(false);
		}
		yield return null;

		onComplete();
	}
}
