/*
 * Runs a church decoration that up to two piano characters can use at once, drawing in singer and
 * audience cats and driving its music, trumpet animations and floating note sprites. IsUsable
 * claims a free entry slot in the `used` bitmask and hands the character a cloned RoutineParam
 * moved into world space. Finish or Reset later frees the slot and clears the character arrays.
 * Singers and audience are summoned from nearby free cats with cloned or freshly built params. A
 * static list of live churches lets StopMainBGM restore the game BGM only once no church is still
 * playing its own loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Xmas2015BigChurch : DecopartsManager
{
	private const int MAX_USE_COUNT = 2;

	// -----------------------------------------------
	// Movement
	// -----------------------------------------------

	/* MoveState */
	public enum MoveState
	{
		GO_LANDING_POINT,
		WAIT_PARTNER,
		PIANO_READY,
		PIANO_PLAY,
		GO_TOP_POINT_1,
		GO_TOP_POINT_2,
		WAIT_TOP_POINT_1,
		WAIT_TOP_POINT_2,
		FINISH,
		ABORT,
		ACTION_1,
		ACTION_2,
	}

	/* ActionType */
	public enum ActionType
	{
		PLAY_PIANIST,
		PLAY_SINGER,
	}

	/* Route */
	[System.Serializable]
	public class Route : System.ICloneable
	{
		public Vector3	Point;
		public bool		IsFront = false;
		public bool 	IsRight = false;
		public bool		End = false;
		public bool		Finish = false;
		public bool		ReverseLR = false;
		public bool 	Action = false;
		public float 	CharaRotate = 0f;
		public float	Speed = 1.0f;

		public CharaAnime Anime;

		public float 	TumbleRate = 0.5f;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	/* RoutineParam */
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public Vector3				entryPoint;

		public Vector3				exitPoint;

		public Vector3				landingPoint;
		public Vector3				top2Point;
		public Vector3				top1Point;

		public List<Vector3>		goLandingPoints;
		public List<Vector3>		goReverseLandingPoints;
		public List<Vector3>		goTop2Points;
		public List<Vector3>		goTop1Points;
		public List<Route>			actionPoints1;
		public List<Route>			actionPoints2;

		public ActionType			type;
			
		public bool 				performer;

		public int					Index;
		/// <summary>
		/// Single bit for this slot (1 &lt;&lt; Index); Finish clears exactly this bit from `used`.
		/// </summary>
		public int					useMask;

		private static Route[] RoutesClone(Route[] routes)
		{
			Route[] clones = new Route[routes.Length];
			for(int i=0; i<clones.Length; ++i)
			{
				clones[i] = (Route)routes[i].Clone();
			}
			return clones;
		}

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// The lists are copied into new lists and action routes are cloned element by element, so
		/// the position rewrites done in IsUsable never reach the template. The other fields come
		/// from MemberwiseClone, which copies values and references as they stand.
		/// </summary>
		public object Clone()
		{
			var instance = (RoutineParam)MemberwiseClone();

			instance.entryPoint = entryPoint;
			instance.goLandingPoints = new List<Vector3>(goLandingPoints);
			instance.goReverseLandingPoints = new List<Vector3>(goReverseLandingPoints);
			instance.goTop1Points = new List<Vector3>(goTop1Points);
			instance.goTop2Points = new List<Vector3>(goTop2Points);
			instance.landingPoint = PosClone(landingPoint);
			instance.top1Point = PosClone(top1Point);
			instance.top2Point = PosClone(top2Point);
			// Route is a class, so copying only the list would still share the Route objects;
			// RoutesClone makes fresh ones.
			instance.actionPoints1 = new List<Route>(RoutesClone(actionPoints1.ToArray()));
			instance.actionPoints2 = new List<Route>(RoutesClone(actionPoints2.ToArray()));

			return instance;
		}
	}

	[System.Serializable]
	public class Note
	{
		public GameObject go;
		public exSprite sprite;

		public Vector3 bezierOffset;
		public Vector3 startPoint;
		public Vector3 flipStartPoint;
		public Vector3 endPoint;
		public Vector3 movePoint;
		public Vector3 flipMovePosition;
		public Vector3 turnEndPoint;

		public float moveTime;

		/// <summary>
		/// True while the note is in flight, so PlayNote does not start a second coroutine for it.
		/// </summary>
		public bool jump;

		public Vector2 baseScale;
		public Vector2 maxScale = new Vector2(1, 1);
	}

	[System.Serializable]
	public class SingerParam : System.ICloneable
	{
		public Xmas2015BigChurch			Instance;

		public Vector3						EntryPoint;
		public List<Route>					Routes;
		public List<Route>					ReverseRoutes;
		public Vector3						ActionPoint;
		public Vector3						ExitPoint;

		public bool 						Reverse;

		public int							Index;

	
		private static Route[] RoutesClone(Route[] routes)
		{
			Route[] clones = new Route[routes.Length];
			for(int i=0; i<clones.Length; ++i)
			{
				clones[i] = (Route)routes[i].Clone();
			}
			return clones;
		}

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		public object Clone()
		{
			var instance = (SingerParam)MemberwiseClone();

			instance.Routes = new List<Route>(RoutesClone(Routes.ToArray()));
			instance.ReverseRoutes = new List<Route>(RoutesClone(ReverseRoutes.ToArray()));

			return instance;
		}
	}


	public class AudienceParam
	{
		public Xmas2015BigChurch			Instance;

		public Vector3						EntryPoint;

		public Vector3						ThreholdPoint;
		public Vector3						MiddlePoint;
		public Vector3						ActionPoint;

		public Vector3						ExitPoint;
	}


	/// <summary>
	/// Registry of live churches, filled in OnEnable and emptied in OnDestroy; CanStopBgm scans it
	/// to see whether any church still plays its loop.
	/// </summary>
	public static List<Xmas2015BigChurch> Xmas2015BigChurchs = new List<Xmas2015BigChurch>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}	

	public override bool IsBusy()
	{
		// `used` holds one bit per entry slot, so any claimed slot makes the church busy.
		return (used != 0);
	}

	public override bool IsAllBusy()
	{
		// With two templates in ParamList the mask is (1 << 2) - 1 = 3, so the church is all busy
		// only when bits 0 and 1 are both set.
		int mask = ((1 << ParamList.Count) - 1);
		return (used & mask) == mask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (used & (1 << entryPointIndex)) != 0;
	}
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}
	void OnDestroy()
	{
		Xmas2015BigChurchs.Remove(this);
	}
	void OnEnable()
	{
		Xmas2015BigChurchs.Add(this);
	}

	public bool Playing { get; set; }
	public bool SoundPlay { get; set; }
	public bool Singing { get; set; }
	public MoveState BaseState { get; set; }


	/// <summary>
	/// Hides every note (alpha 0), puts it back at its start point and deactivates it. It also
	/// clears `jump` so PlayNote can launch it again and restores the base scale. It also
	/// recomputes the mirrored start, move and end points by negating x, for use when the church is
	/// turned.
	/// </summary>
	private void _NoteTipsReset()
	{
		for(int i = 0; i < NoteObjects.Count; i++)
		{
			NoteObjects[i].sprite.color = new Color(1, 1, 1, 0);

			var pos = NoteObjects[i].endPoint;
			pos.x = pos.x * -1;
			NoteObjects[i].turnEndPoint = pos;

			var movePos = NoteObjects[i].movePoint;
			movePos.x = movePos.x * -1;
			NoteObjects[i].flipMovePosition = movePos;

			var startPos = NoteObjects[i].startPoint;
			startPos.x = startPos.x * -1;
			NoteObjects[i].flipStartPoint = startPos;
			NoteObjects[i].go.transform.localPosition = NoteObjects[i].startPoint;
			NoteObjects[i].go.SetActive(false);
			NoteObjects[i].jump = false;
			NoteObjects[i].sprite.scale = NoteObjects[i].baseScale;
		}
	}

	/// <summary>
	/// First leg of a note's flight, lasting moveTime / 2 along a quadratic Bezier from the start
	/// point to the move point, then chains into _MoveWindowTip. With moveTime 2 the rise takes 1 s
	/// and the second leg 2 s. Turned churches use the mirrored points and a negated x scale.
	/// </summary>
	private IEnumerator _Fade(Note tips)
	{
		tips.jump = true;

		if(tips.go.activeSelf == false)
		{
			tips.go.SetActive(true);
		}
		var _scale = tips.baseScale;
		if(IsTurned())
		{
			_scale.x = _scale.x * -1;
		}

		tips.sprite.scale = _scale;

		var time = tips.moveTime / (float)2;
		var t = (float)0;

		Vector3 jCurves = tips.bezierOffset;
		Vector3 toPosition = (IsTurned() == true) ? tips.flipMovePosition : tips.movePoint;

		Vector3 sPoint = (IsTurned() == true) ? tips.flipStartPoint : tips.startPoint;

		var bezier = new Bezier2(sPoint, (sPoint + toPosition + jCurves) * tips.moveTime/2, toPosition);

		while(t < time)
		{
			var ct = Mathf.Clamp01(t / time);

			tips.sprite.color = new Color(1, 1, 1, (float)0 + Mathf.Clamp01(t / m_NoteTipAliveTime * 1.4f));
			tips.sprite.scale = new Vector2(Mathf.Clamp(-tips.sprite.scale.x, tips.sprite.scale.x + Mathf.Clamp01(t/m_NoteTipAliveTime)/5000, tips.maxScale.x), Mathf.Clamp(tips.sprite.scale.y, tips.sprite.scale.y + Mathf.Clamp01(t/m_NoteTipAliveTime)/5000, tips.maxScale.y));
			tips.go.transform.localPosition = bezier.GetPointAtTime(ct);

			tips.sprite.color = new Color(1, 1, 1, 1.5f - Mathf.Clamp01(t / m_NoteTipAliveTime));
			t += Time.deltaTime;
			yield return null;
		}

		// Snap to the exact target, because the loop stops on the last frame before t reaches
		// time.
		tips.go.transform.localPosition = toPosition;

		yield return null;

		yield return StartCoroutine(_MoveWindowTip(tips));
	}
	/// <summary>
	/// Second leg of the flight: a Bezier from the move point to the end point over the full
	/// moveTime, fading alpha as t approaches m_NoteTipAliveTime.
	/// </summary>
	private IEnumerator _MoveWindowTip(Note tips)
	{
		tips.go.SetActive(true);

		yield return null;

		Vector3 jCurves = tips.bezierOffset;
		Vector3 toPosition = (IsTurned() == true) ? tips.turnEndPoint : tips.endPoint;

		Vector3 fromPosition = (IsTurned() == true) ? tips.flipMovePosition : tips.movePoint;

		Vector3 sPoint = (IsTurned() == true) ? tips.flipStartPoint : tips.startPoint;

		var bezier = new Bezier2(fromPosition, (sPoint + toPosition + jCurves) * tips.moveTime/2, toPosition);

		var time = tips.moveTime;
		var t = (float)0;
		while(t < time)
		{
			var ct = Mathf.Clamp01(t / time);
			tips.go.transform.localPosition = bezier.GetPointAtTime(ct);

			tips.sprite.color = new Color(1, 1, 1, 1 - Mathf.Clamp01(t / m_NoteTipAliveTime));
			t += Time.deltaTime;
			yield return null;
		}

		tips.go.transform.localPosition = toPosition;

		yield return null;

		// _MoveWindowTipEnd resets every note in NoteObjects, not only this one, so the first note
		// to finish also returns the others to their start state.
		yield return StartCoroutine(_MoveWindowTipEnd());
	}

	private IEnumerator _MoveWindowTipEnd()
	{
		_NoteTipsReset();

		yield return null;
	}

	protected override void Awake()
	{
		base.Awake();
		// All slots start free; the character arrays are sized from the entry and singer start
		// point lists, so the Index values handed out later index straight into them.
		used = 0;
		Playing = false;
		SoundPlay = false;
		Singing = false;
		charas = new CharacterState_Decoparts_Xmas2015BigChurch[m_EntryPoints.Count];
		s_charas = new CharacterState_Decoparts_Xmas2015BigChurchSinger[m_SingStartPoints.Count];
		_NoteTipsReset();
	}	

	/* Publics */
	public void Finish(RoutineParam param)
	{
		// Invert the slot bit, e.g. useMask 2 gives ~2, which clears bit 1 and keeps bit 0, so the
		// partner's slot stays claimed.
		int target = ~param.useMask;
		used &= target;
		charas[param.Index] = null;
		LeaveAudience();

		m_UseCount--;
		m_IsBusy = false;

		// Trumpets stop only once no slot bit remains set, i.e. after the last piano user
		// finishes.
		StopTrumpet(!IsBusy());
	}

	public void ResetParams()
	{
		SetLight(false);
	}

	/// <summary>
	/// Abort path. It clears the play flags and the use count, sets BaseState to ABORT, stops this
	/// church's BGM and trumpets, and drops every assigned character.
	/// </summary>
	public void Reset()
	{
		LeaveAudience();
		m_IsBusy = false;
		Playing = false;
		Singing = false;
		m_UseCount = 0;
		BaseState = Xmas2015BigChurch.MoveState.ABORT;
		StopMainBGM(true);
		StopTrumpet(true);
		_AllRelease();
	}

	private void _AllRelease()
	{
		for(int i = 0; i < charas.Length; ++i)
		{
			if(charas[i] != null)
			{
				charas[i] = null;
			}
		}

		for(int i = 0; i < s_charas.Length; ++i)
		{
			if(s_charas[i] != null)
			{
				s_charas[i] = null;
			}
		}
	}
	
	public void SetLight(bool isEnable)
	{
		if(isEnable)
		{ }
	}
	
	public void Assign(CharacterState_Decoparts_Xmas2015BigChurch chara, RoutineParam param)
	{
		charas[param.Index] = chara;
	}
	
	public void Release(CharacterState_Decoparts_Xmas2015BigChurch chara, RoutineParam param)
	{
		int charaIndex = param.Index;
		if(charas[charaIndex] == chara)
		{
			charas[charaIndex] = null;
		}
	}

	public void SingerAssign(CharacterState_Decoparts_Xmas2015BigChurchSinger chara, SingerParam param)
	{
		s_charas[param.Index] = chara;
	}

	/// <summary>
	/// Slots are paired 0 and 1, so slot 0's partner is charas[1] and the reverse; the result is
	/// null when the other slot is empty.
	/// </summary>
	public CharacterState_Decoparts_Xmas2015BigChurch GetPartner(RoutineParam param)
	{
		int charaIndex = param.Index;
		return charas[1-charaIndex];
	}

	/// <summary>
	/// True only when every singer slot in s_charas holds a character.
	/// </summary>
	public bool FullSingerLength()
	{
		int full = 0;
		for(int i = 0; i < s_charas.Length; ++i)
		{
			if(s_charas[i] != null)
			{
				full++;
			}
		}
		return (full == m_SingStartPoints.Count);
	}
	public bool MinPianoCharacterLength()
	{
		// Checks the size of the piano slot array, not how many slots are filled.
		return (charas.Length > 0);
	}

	public ActionType GetActionType()
	{
		return ParamList[0].type;
	}
	/// <summary>
	/// Looks for up to one nearby free cat per singer start point, leaving out the player. Only the
	/// start points are shuffled, so which entry point pairs with which sing and exit point changes
	/// per call. Cats already in the piano state keep their state.
	/// </summary>
	public void SummonSinger(Character player)
	{
		Character[]	cats	= CatController.GetNearFreeCat(base.transform.localPosition, m_SingStartPoints.Count, new Character[]{ player } ,false);

		ArrayUtility_.Shuffle<Vector3>(m_SingStartPoints);

		for(int i = 0; i < cats.Length; i++)
		{
			SingerParam	Param = (SingerParam)SingerParamList[i].Clone();
			Param.Instance = this;
			Param.EntryPoint = RevisionTurn(m_SingStartPoints[i]);
			Param.ActionPoint = RevisionTurn(m_SingPoints[i]);
			Param.ExitPoint = RevisionTurn(m_SingExitPoints[i]);
			Param.Index = i;

			// Moves the cloned routes into world space; the Route objects inside the array are the
			// same ones held by Param's lists, so the change sticks.
			_NormalizeRoutes(Param.Routes.ToArray());
			_NormalizeRoutes(Param.ReverseRoutes.ToArray());

			if(cats[i].State != m_PianoState)
			{
				cats[i].ChangeState(m_SingState, Param, false);
			}
		}

	}
	/// <summary>
	/// Same pattern as SummonSinger, but each audience cat gets a newly built param. Every audience
	/// point list needs at least as many entries as cats returned. Cats already playing piano or
	/// singing are left alone.
	/// </summary>
	public void SummonAudience(Character player)
	{
		Character[]	cats	= CatController.GetNearFreeCat(base.transform.localPosition, m_AudienceStartPoints.Count, new Character[]{ player } ,false);
		
		ArrayUtility_.Shuffle<Vector3>(m_AudienceStartPoints);

		for(int i = 0; i < cats.Length; i++)
		{
			AudienceParam	Param = new AudienceParam();
			Param.Instance = this;
			Param.EntryPoint = RevisionTurn(m_AudienceStartPoints[i]);
			Param.ThreholdPoint = RevisionTurn(m_AudienceThresholdPoints[i]);
			Param.MiddlePoint = RevisionTurn(m_AudienceMiddlePoints[i]);
			Param.ActionPoint = RevisionTurn(m_AudiencePoints[i]);
			Param.ExitPoint = RevisionTurn(m_AudienceExitPoints[i]);

			if(cats[i].State != m_PianoState &&
			   cats[i].State != m_SingState )
			{
				cats[i].ChangeState(m_VisitorState, Param, false);
			}
		}
	}

	public void LeaveAudience()
	{
		Playing = false;
		_AllRelease();
	}

	/// <summary>
	/// Starts this church's loop only once while Playing, fades the game BGM out, and reads the
	/// loop's clip length into BgmTime. It finds the AudioSource by the name built from this
	/// object's coordinate.
	/// </summary>
	public void PlayMainBGM()
	{
		if(Playing && !SoundPlay)
		{
			SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
			
			instance.PlayLoop(bgm, SoundManager.ObjectManagerToSubIndex(GetComponent<ObjectManager>()));
			instance.FadeoutBGM( 1f, null );
			
			SoundPlay = true;

			AudioSource[] atmps = instance.GetComponentsInChildren<AudioSource>();
			foreach(var atmp in atmps)
			{
				if(atmp.name == ("SE(Clone)_" + GetComponent<ObjectManager>().m_Coord))
				{
					var length = atmp.gameObject.GetComponent<AudioSource>().clip.length;
					BgmTime = length;
				}
			}
		}
	}

	/// <summary>
	/// True when no registered church has SoundPlay set.
	/// </summary>
	private bool CanStopBgm()
	{
		return Xmas2015BigChurchs.Where(arg => arg.SoundPlay).Count() == 0;
	}

	public void StopMainBGM(bool busy)
	{
		if(busy)
		{
			// Cleared before CanStopBgm so this church no longer counts as playing.
			SoundPlay = false;
			
			AudioSource[] atmps = EL_Singleton<SoundManager>.GetInstance().GetComponentsInChildren<AudioSource>();
			foreach(var atmp in atmps)
			{
				if(atmp.name == ("SE(Clone)_" + GetComponent<ObjectManager>().m_Coord))
				{
					Destroy(atmp.gameObject);
				}
			}

			if(CanStopBgm())
			{
				EL_Singleton<SoundManager>.GetInstance().StopSE(bgm);

				// The game BGM fades back in only if nothing else is set as current BGM.
				if(EL_Singleton<SoundManager>.GetInstance().getCurrentBGM() == null)
				{
					EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1, BGMClips.BGM_Game_DL, null);
				}
			}
		}
	}

	public void PlayTrumpet()
	{
		if(TrumpetObjects == null || TrumpetObjects.Count == 0)
		{
			return;
		}

		// Starts only animations not already playing, so calling this every frame does not restart
		// them.
		TrumpetObjects.ForEach(anim =>
		{
			if(anim != null && anim.isPlaying == false)
			{
				anim.Play();
			}
		});
	}

	/// <summary>
	/// Does nothing unless `busy` is true; Finish passes !IsBusy() so the trumpets keep running
	/// while a slot is still in use.
	/// </summary>
	public void StopTrumpet(bool busy)
	{
		if(busy)
		{
			if(TrumpetObjects == null || TrumpetObjects.Count == 0)
			{
				return;
			}

			TrumpetObjects.ForEach(anim =>
			{
				if(anim != null)
				{
					anim.Stop();
				}
			});
		}
	}

    public void PlayNote()
    {
        if(NoteObjects == null || NoteObjects.Count == 0)
        {
            return;
        }

        NoteObjects.ForEach(note =>
        {
            if(note != null && note.jump == false)
            {
                StartCoroutine(_Fade(note));
            }
        });
    }

	/// <summary>
	/// Ignored while no slot is claimed; index selects the clip from bgmList.
	/// </summary>
	public void PlayStageBGM(int index)
	{
		if(IsBusy() == false) return;

		bgm = bgmList[index];
		PlayBGM(true);
	}
	public void StopStageBGM()
	{
		if(IsBusy() == false) return;

		StopBGM();
	}
	
	public void PlayCheerSE()
	{
		// Cheers only for a placed (fixed) object during a performance, picking one of five voices
		// at random and skipping it if that voice is already playing.
		if(objManager.IsFixed() == false || Playing == false) return;

		SoundManager.SE[] cheersounds = new SoundManager.SE[]{
			SoundManager.SE.CatVoice1,
			SoundManager.SE.CatVoice2,
			SoundManager.SE.CatVoice3,
			SoundManager.SE.CatVoice4,
			SoundManager.SE.CatVoice5};

		SoundManager.SE selectSE = cheersounds[Random.Range(0, cheersounds.Length)];

		SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
		if (instance.IsPlayingSE(selectSE) == false)
			instance.Play(selectSE, -1);
	}
	
	bool m_IsBusy;
	/// <summary>
	/// Number of piano users currently counted; it scales BaseOffset so each new user's points sit
	/// a little further along.
	/// </summary>
	int m_UseCount;
	
	/// <summary>
	/// Claims the first free entry slot whose entry point lies within ENTRY_DISTANCE_LIMIT_SQR
	/// (squared distance) of the character's position relative to the church. It returns null when
	/// every slot is taken or too far away.
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		var diff = chara.transform.localPosition - this.transform.localPosition;
		var eps = m_EntryPoints.ToArray();
		for(int i=0; i<eps.Length; i++)
		{
			var point = RevisionTurn(m_EntryPoints[i]);
			var r	= 1 << i;
			if((used & r) != 0)	continue;
			if((point - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;	// too long

			// The bit is set before building the param, so another character testing in the same
			// frame cannot take this slot.
			used |= r;
			var param = (RoutineParam)ParamList[i].Clone();
			// Per-slot z shift from offsetOfEachChara is applied first, then the use-count offset
			// and the world transform below.
			param.goLandingPoints  = this.AdjustPosList (param.goLandingPoints, i);
			param.landingPoint = this.AdjustPos (param.landingPoint, i);
			param.top1Point = this.AdjustPos (param.top1Point, i);
			param.top2Point = this.AdjustPos (param.top2Point, i);
			param.goTop1Points  = this.AdjustPosList (param.goTop1Points, i);
			param.goTop2Points = this.AdjustPosList (param.goTop2Points, i);

			_NormalizePositions(param.goLandingPoints);
			_NormalizePositions(param.goReverseLandingPoints);
			// m_UseCount is read before it is incremented, so the first user gets no extra offset
			// and the second gets BaseOffset once, e.g. z + 0.012.
			param.landingPoint = TransformPoint(param.landingPoint + BaseOffset * (float)m_UseCount);
			param.top1Point = TransformPoint(param.top1Point + BaseOffset * (float)m_UseCount);
			param.top2Point = TransformPoint(param.top2Point + BaseOffset * (float)m_UseCount);
			_NormalizePositions(param.goTop1Points);
			_NormalizePositions(param.goTop2Points);

			_NormalizeRoutes(param.actionPoints1.ToArray());
			_NormalizeRoutes(param.actionPoints2.ToArray());
			param.exitPoint   = TransformPoint(m_ExitPoints[i]);
			param.Index       = i;
			param.useMask     = r;
			
			m_UseCount++;
			return CreateParam(m_PianoState, param);
		}
		return null;		
	}
	
	/// <summary>
	/// Adds the use-count offset and transforms each Point in place; the Route objects are shared
	/// with the caller's list.
	/// </summary>
	void _NormalizeRoutes(Route[] routes)
	{
		for(int i = 0; i < routes.Length; ++i)
		{
			routes[i].Point = TransformPoint(routes[i].Point + BaseOffset * (float)m_UseCount);
		}
	}
	void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint(pos + BaseOffset * (float)m_UseCount);
	}
	/// <summary>
	/// Writes back by index because Vector3 is a value type and changing the loop copy would leave
	/// the list unchanged.
	/// </summary>
	void _NormalizePositions(List<Vector3> poses)
	{
		for(int i = 0; i < poses.Count; ++i)
		{
			poses[i] = TransformPoint(poses[i] + BaseOffset * (float)m_UseCount);		
		}
	}

	/// <summary>
	/// Adds the slot's z offset; an index past offsetOfEachChara leaves the position unchanged.
	/// </summary>
	Vector3 AdjustPos(Vector3 pos,int index)
	{
		float offset = 0f;

		if (index < offsetOfEachChara.Length)
		{
			offset = offsetOfEachChara.ElementAtOrDefault(index);
		}

		pos.z +=  offset;

		return pos;
	}

	List<Vector3> AdjustPosList(List<Vector3> posList,int index)
	{
		List<Vector3> newPosList = new List<Vector3> ();
		
		foreach(Vector3 pos in posList)
		{
			newPosList.Add (AdjustPos (pos, index));
		}

		return newPosList;
	}
	
	[SerializeField] List<bool> isUsingIndex = new List<bool>();
	
	/// <summary>
	/// Hands out the lowest free index and marks it used, growing the list when all are taken:
	/// [true, false] gives 1, and [true, true] appends and gives 2.
	/// </summary>
	public int getCatIndex()
	{
		int result = -1;
		int max    = isUsingIndex.Count;
		for(int i = 0; i < max; ++i)
		{
			if(isUsingIndex[i] == false)
			{
				isUsingIndex[i] = true;
				result = i;
				break;
			}
		}
		
		if(result < 0)
		{
			isUsingIndex.Add(true);
			result = isUsingIndex.Count - 1;
		}
		
		return result;
	}
	
	public void SetResetIsUsingIndex()
	{
		isUsingIndex.Clear();
	}
		
	/// <summary>
	/// Out-of-range indices are ignored, so freeing after SetResetIsUsingIndex has cleared the list
	/// does nothing.
	/// </summary>
	public void SetNotUsingIndex(int index)
	{
		if(index < isUsingIndex.Count)
		{
			isUsingIndex[index] = false;
		}
	}
	
	public float Speed = 4.0f;
	public float DefaultSpeed = 2.0f;
	
	[SerializeField] float m_Speed = 0.12f;
	
	public void CreateParticle(bool isEnable)
	{
		if(ConfettiParticle == null || ConfettiParticle.Count == 0)
		{
			return;
		}

		// For each prefab, spawns ConfettiParticle.Count copies at ParticlePosition[0..Count-1].
		// Two prefabs give four objects, and ParticlePosition needs at least as many entries as
		// there are prefabs.
		ConfettiParticle.ForEach(confetti =>
		{
			for(int i=0; i < ConfettiParticle.Count; i++)
			{
				GameObject go = Instantiate(confetti);
				go.SetParent(this.transform);
				go.transform.localPosition = RevisionTurn(ParticlePosition[i]);

				go.SetActive(true);
			}
		});
	}
	
	/// <summary>
	/// Step added once per current user to route and target points, so users who claim the church
	/// later sit slightly further along z.
	/// </summary>
	public Vector3 BaseOffset = new Vector3(0f, 0f, 0.012f);
	public float JumpSpeed = 7.2f;
	public float SlideSpeed = 4.2f;
	public float EndParsent = 30f;
	public float WaitTimeOnTop = 0.5f;
	public float ReverseParsent = 100f;
	public float SlideParsent = 85f;
	public float JumpPath1Parsent = 2.5f;
	public float TumbleRate = 0.5f;
	public float WaitActionInterval = 0.5f;
	public float MaxWaitTime = 10f;

	/// <summary>
	/// Extra z offset for each entry slot, applied by AdjustPos.
	/// </summary>
	[SerializeField] float[] offsetOfEachChara = new float[2];
	
	/// <summary>
	/// Overwritten by PlayMainBGM with the actual loop clip length when it is found.
	/// </summary>
	public float BgmTime = 44f;
    	
	[SerializeField] CharacterState m_PianoState   = CharacterState.Decoparts_Xmas2015BigChurch;
	[SerializeField] CharacterState m_SingState    = CharacterState.Decoparts_Xmas2015BigChurchSinger;
	[SerializeField] CharacterState m_VisitorState = CharacterState.Decoparts_Xmas2015BigChurchAudience;
	/// <summary>
	/// Time scale for note alpha and growth; notes fade relative to this, not to moveTime.
	/// </summary>
	[SerializeField] float m_NoteTipAliveTime = 4f;

	[SerializeField] private int index;
	/// <summary>
	/// Bitmask of claimed entry slots, bit i for m_EntryPoints[i].
	/// </summary>
	[SerializeField] private int used;
	public Vector3 SitdownOffset;
	public Vector3 TumbleOffset;
	public float SitdownTime;
	public float TumbleTime;
	[SerializeField] private List<Vector3> m_SingPoints;
	[SerializeField] private List<Vector3> m_SingStartPoints;
	[SerializeField] private List<Vector3> m_SingExitPoints;
	[SerializeField] private List<Vector3> m_AudienceStartPoints;
	[SerializeField] private List<Vector3> m_AudienceThresholdPoints;
	[SerializeField] private List<Vector3> m_AudienceMiddlePoints;
	[SerializeField] private List<Vector3> m_AudiencePoints;
	[SerializeField] private List<Vector3> m_AudienceExitPoints;
	public List<Vector3> m_EntryPoints;
	public List<Vector3> m_ExitPoints;
	[SerializeField] private List<SoundManager.SE> bgmList;
	[SerializeField] CharacterState_Decoparts_Xmas2015BigChurch[] charas;
	[SerializeField] CharacterState_Decoparts_Xmas2015BigChurchSinger[] s_charas;

	public List<RoutineParam>							ParamList;
	public List<SingerParam>							SingerParamList;
	
	public List<Animation>								TrumpetObjects;
	public List<Transform>								TrumpetNoteObjects;
	public List<GameObject>								ConfettiParticle;
	public List<Vector3>								ParticlePosition;
	public List<Note>									NoteObjects;

	[SerializeField] bool								enablePianoRoute;
	[SerializeField] bool								enableSingerRoute;
	[SerializeField] bool								enableVisitorRoute;
	[SerializeField] bool								enableTrumpetRoute;
}
