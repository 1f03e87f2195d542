/*
 * Hands characters numbered places, each with its own route points and bell, and tracks the taken
 * places in a bit mask. Admitted routes are collected through AddHasRoute. CanPlayBell reports
 * when ringing may begin: once the list reaches maxCharacterCount, or after m_WaitTime seconds of
 * calls. Finish releases a place, and when place 0 finishes it also empties the list. PlayBGM and
 * StopBGM consult a static list of enabled instances, so the looping sound starts only when no
 * instance is playing and stops only when none is. Awake records each bell's rest position so that
 * _ResetBells can restore it, mirrored if the object is turned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HandBell : DecopartsManager
{
	public enum ActionState
	{
		START = 0,
		WAIT = 1,
		PLAYING = 2,
		END = 3,
	}

	[System.Serializable]
	public class BellData
	{
		public string AnimationName = "XMAS2015HANDBELL_MiniBell";
		public Transform CurrentBell;
		public Transform[] BellLists;
		public Vector3[] InitPosition;
		public Vector3[] InitFlipPosition;
		public Vector3[] PickOffset;
		int m_Index;
		public int Index
		{
			get
			{
				// The getter ignores the stored m_Index and returns a random index in [0,
				// BellLists.Length); only NextIndex reads m_Index.
				return Random.Range(0, BellLists.Length);
			}
			set
			{
				m_Index = value;
			}
		}

		/// <summary>
		/// Advances m_Index cyclically: with three bells it yields 1, 2, 0, 1 and so on.
		/// </summary>
		public int NextIndex()
		{
			if (m_Index == BellLists.Length - 1)
			{
				m_Index = 0;
			}
			else
			{
				m_Index++;
			}
			
			return m_Index;
		}

		public bool Pick
		{ get { return CurrentBell != null; } }

		public void BellMove()
		{
			if (CurrentBell != null)
			{
				CurrentBell.gameObject.GetComponent<Animation>().Play(AnimationName);
			}
		}

		public void BellMoveEnd()
		{
			if (CurrentBell != null)
			{
				CurrentBell.gameObject.GetComponent<Animation>().Stop();
				CurrentBell.rotation = Quaternion.Euler(0f, 0f, 0f); // 角度整え
			}
		}
	}
	

	[System.Serializable]
	public class RoutineParam
	{
		public BellData Bell;
		public ActionState State;
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public Vector3 endPoint;
		public int index;
		/// <summary>
		/// Holds the single bit 1 &lt;&lt; index that IsUsable set in used; Finish clears it again.
		/// </summary>
		public int useFlag;
		public bool ready; // BGM再生用
	}

	public CharacterState changeState = CharacterState.Decoparts_HandBells;

	public Vector3 BaseOffset = new Vector3(0, 0, 0.012f);

	public Vector3 SitdownOffset;

	public float waitTimeOnTop = 0.5f;
	public float bgmPlayTime = 36.0f;
	public float SitTime = 0.4f;

	[SerializeField]
	private float m_WaitTime = 6.0f; //人数が揃わない時の待ち時間

	[SerializeField]
	private int maxCharacterCount = 6; // ベル再生の最大人数
	[SerializeField]
	private List<RoutineParam> m_HasRoute;

	[SerializeField]
	private Vector3[] m_EntryPoints = null;
	[SerializeField]
	private Vector3[] m_MiddlePoints = null;
	[SerializeField]
	private Vector3[] m_ActionPoints = null;
	[SerializeField]
	private Vector3[] m_EndPoints = null;
	[SerializeField]
	private BellData[] m_Bells = null;
	[SerializeField]
	private float m_PlayingTime;
	[SerializeField]
	private float m_limitTime;
	[SerializeField]
	private bool simultaneousUse = false; //複数同時で使用するか。例：祈りはfalse
	/// <summary>
	/// Bit mask of occupied places; bit i is set while place i is in use.
	/// </summary>
	int used = 0;

	[SerializeField]
	private bool enableBaseRoute = false;

	[SerializeField]
	private bool enableBellPoint = false;

	public bool Playing
	{ get; set; }

	public float PlayingTime
	{
		get
		{
			// Returns bgmPlayTime, not m_PlayingTime.
			return bgmPlayTime;
		}
	}

	public List<RoutineParam> HasRoute
	{
		get
		{
			return m_HasRoute;
		}
	}

	public int MaxCharacterCount
	{
		get
		{
			return maxCharacterCount;
		}
	}

	public float WaitTime
	{
		get
		{
			return m_WaitTime;
		}
	}

	public float LimitTime
	{
		get
		{
			return m_limitTime;
		}
		set
		{
			m_limitTime = value;
		}
	}

	public Transform GetBell(Character pCharacter, BellData pBell, int pIndex)
	{
		return pBell.BellLists[pIndex];
	}

	public void AddHasRoute(RoutineParam pRoute)
	{
		m_HasRoute.Add(pRoute);
	}
	
	public bool CanPlayBell()
	{
		// When the list is full, the wait timer is reset and the ready flags decide: the result is
		// true at the first ready entry, and false if a null entry comes first or no entry is
		// ready.
		if (m_HasRoute.Count == maxCharacterCount)
		{
			m_limitTime = 0;

			for (int i = 0; i < m_HasRoute.Count; ++i)
			{
				if (m_HasRoute[i] == null)
				{
					return false;
				}

				if (m_HasRoute[i].ready == true)
				{
					return true;
				}
			}
            
			return false;
		}

		return _GetLimitTimer();
	}

	bool _GetLimitTimer()
	{
		// The body runs at most once per call, so each call adds one Time.deltaTime; at 60 frames
		// per second the default 6-second wait needs about 360 calls before this returns true.
		while (m_limitTime < m_WaitTime)
		{
			m_limitTime += Time.deltaTime;
			
			return false;
		}

		return true;
	}

	// ? 到達判定地点
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(this.m_EntryPoints);
	}

	// ? 使用中かどうか
	public override bool IsBusy()
	{
		return !(used == 0);
	}

	public override bool IsAllBusy()
	{
		// Without simultaneous use, any taken place fills the object; with it, every entry bit
		// must be set, so three entry points need used == 7 (binary 111).
		return (!this.simultaneousUse && this.used != 0) || (this.simultaneousUse && this.used == ((1 << m_EntryPoints.Length) - 1));
	}

	// ? アニメーション中かどうか
	public override bool IsPlayingAnimation()
	{
		return !this.simultaneousUse ? this.IsBusy() : this.IsAllBusy();
	}

	// ? 指定した到達ポイントが使用中かどうか
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (this.simultaneousUse)
			return (((1 << entryPointIndex) & this.used) != 0);
		return (this.used != 0);
	}

	//ベル鳴らし完了時に呼ぶ
	public void Finish(int pFlag, int pIndex)
	{
		used &= ~pFlag;
		m_limitTime = 0;

		// When place 0 finishes, the whole collected list is emptied, not just its own entry.
		if (pIndex == 0)
		{
			m_HasRoute.Clear();
		}

		// Passes true only when no place remains taken, so the sound continues while anyone is
		// still ringing.
		StopBGM(!this.IsBusy());
	}

	/// <summary>
	/// Shared by all instances: OnEnable adds to it, OnDestroy removes from it, and CanStopBgm
	/// scans it.
	/// </summary>
	private static List<HandBell> HandBells = new List<HandBell>();

	// MonoBehaviour.OnDestroy()メソッド相当
	void OnDestroy()
	{
		HandBells.Remove(this);
	}

	// MonoBehaviour.OnEnable()メソッド相当
	void OnEnable()
	{
		HandBells.Add(this);
	}

	// MonoBehaviour.Awake()メソッド相当
	protected override void Awake()
	{
		base.Awake();
		this.used = 0;
		Playing = false;
		m_limitTime = 0f;
		m_HasRoute = new List<RoutineParam>();

		_SetBells();
	}

	public void KillPlay()
	{
		Playing = false;
		m_limitTime = 0;
		m_HasRoute.Clear();
		_ResetBells();

		StopBGM(true);
	}

	// BGM再生
	public void PlayBGM()
	{
		if (Playing)
		{
			return;
		}

		// Checked before Playing is set, so this instance's own flag does not count; the loop
		// starts only if no registered bell is already playing.
		if (CanStopBgm())
		{
			SoundManager.GetInstance().PlayLoop(this.bgm, SoundManager.ObjectManagerToSubIndex(base.GetComponent<ObjectManager>()));
			SoundManager.GetInstance().FadeToLowVolumeBGM(1f, null);
		}

		Playing = true;
	}

	bool CanStopBgm()
	{
		// True when no registered bell has Playing set; it decides both whether to start and
		// whether to stop the shared sound.
		return HandBells.Where((HandBell arg) => arg.Playing).Count() == 0;
	}


	// BGM停止
	public void StopBGM(bool busy)
	{
		// Nothing happens unless the argument is true; this bell then stops counting as playing,
		// and the volume is restored and the sound stopped only if no other bell still plays.
		if (busy)
		{
			Playing = false;

			if (CanStopBgm())
			{
				SoundManager.GetInstance().FadeToDefaultVolumeBGM(0f, false, null);
				SoundManager.GetInstance().StopSE(this.bgm);
			}
		}
	}

	void _ResetBells()
	{
		for (int index = 0; index < m_Bells.Length; ++index)
		{
			for (int i = 0; i < m_Bells[index].BellLists.Length; ++i)
			{
				if (m_Bells[index].BellLists[i] != null)
				{
					// 左右対称回避
					if (!IsTurned())
					{
						m_Bells[index].BellLists[i].localPosition = m_Bells[index].InitPosition[i];
					}
					else
					{
						m_Bells[index].BellLists[i].localPosition = m_Bells[index].InitFlipPosition[i];
					}

					m_Bells[index].BellLists[i].rotation = Quaternion.Euler(0f, 0f, 0f); // 角度整え1
					
					// 揺れを止める
					Animation anim = m_Bells[index].BellLists[i].gameObject.GetComponent<Animation>();
					if (anim != null)
					{
						anim.Stop();
					}
				}
			}
		}
	}

	void _SetBells()
	{
		for (int index = 0; index < m_Bells.Length; ++index)
		{
			// Runs once from Awake, before any bell moves, so the captured positions are rest
			// positions; null slots keep a zero vector.
			m_Bells[index].InitPosition = new Vector3[m_Bells[index].BellLists.Length];
			m_Bells[index].InitFlipPosition = new Vector3[m_Bells[index].BellLists.Length];

			for (int i = 0; i < m_Bells[index].BellLists.Length; ++i)
			{
				if (m_Bells[index].BellLists[i] != null)
				{
					m_Bells[index].InitPosition[i] = m_Bells[index].BellLists[i].localPosition;
					
					Vector3 pos = m_Bells[index].InitPosition[i];
					// Example: a bell at (0.1, 0.2, 0) stores (-0.1, 0.2, 0) as its mirrored
					// position.
					pos.x = pos.x * -1f;
					m_Bells[index].InitFlipPosition[i] = pos;
				}
			}
		}
	}

	//利用開始判定
	protected override Param IsUsable(Character chara)
	{
		// 満員の時は判定しない
		if (IsAllBusy())
		{
			return null;
		}

		// Unlike the cherry tree, this passes the entry points through RevisionTurn instead of the
		// character offset.
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		for(int i = 0; i < m_EntryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			
			int flag = 1 << i;
			if ((flag & used) != 0)
			{
				continue;
			}
			
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// Claims the place before building the route, so later callers skip this index until
			// Finish.
			this.used |= flag;
			
			RoutineParam routineParam = new RoutineParam();
			// m_MiddlePoints, m_ActionPoints, m_EndPoints and m_Bells are read at the same index,
			// so each needs at least as many entries as m_EntryPoints.
			routineParam.entryPoint = RevisionTurn(m_EntryPoints[i]);
			routineParam.middlePoint = RevisionTurn(m_MiddlePoints[i]);
			routineParam.actionPoint = RevisionTurn(m_ActionPoints[i]);
			routineParam.endPoint = RevisionTurn(m_EndPoints[i]);
			routineParam.State = ActionState.START;
			routineParam.Bell = m_Bells[i];
			routineParam.useFlag = flag;
			routineParam.index = i;
			return CreateParam(changeState, routineParam);
		}

		return null;
	}

}
