/*
 * Runs a spinning toy with claimable entry points and a rotating bar that characters play around.
 * IsUsable claims the first free entry point within ENTRY_DISTANCE_LIMIT_SQR, sets its bit in
 * m_UsedMask and randomly picks RUN or JUMP; Finish clears that bit. Characters register jump and
 * completion callbacks keyed by their state object. StartRotateBar runs a coroutine that steps the
 * bar and butterfly through m_RotateBarParams, firing the jump callbacks at the start of each
 * cycle and the completion callbacks once all cycles end.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Cat17Spintoy : DecopartsManager
{
	public enum ActionParam
	{
		JUMP,
		RUN,
		SLEEP,
	}

	// シュリーク
    [SerializeField,HeaderAttribute("シュリーク")]
    public List<RunningParams> m_RunningParams = null;
	[System.Serializable]
	public class RunningParams
    {
	    [SerializeField,HeaderAttribute("移動場所")]
        public List<Vector3>    pointList = null;
    };

	// ジャンプ
    [SerializeField,HeaderAttribute("座標(進入)")]
    public List<Vector3>    m_EntryPointList = null;          // 進入場所(for descendants class)

	[SerializeField,HeaderAttribute("座標(見る)")]
	public List<Vector3>    m_ActionPointList = null;          // 見る場所(for descendants class)

	[SerializeField,HeaderAttribute("座標(出口)")]
	public List<Vector3>    m_ExitPointList = null;           // 出口場所(for descendants class)
	
	// クルクルバルバル
    [SerializeField,HeaderAttribute("棒")]
    private Transform		m_RotateBar = null;				// 回転する棒

    [SerializeField,HeaderAttribute("蝶")]
    private exSprite		m_Butterfly = null;				// 蝶

    /// <summary>
    /// Needs at least one entry, because ResetRotateBar and the end of the coroutine read element
    /// 0.
    /// </summary>
    [SerializeField,HeaderAttribute("棒回転情報")]
    public List<RotateBarParams> m_RotateBarParams = null;
	[System.Serializable]
	public class RotateBarParams
	{
        [SerializeField,HeaderAttribute("棒回転軸")]
    	public Vector3			point;					// 棒の回転角

	    [SerializeField,HeaderAttribute("奥行き")]
 		public float			zOrder;					// 棒のz オーダー

		[SerializeField,HeaderAttribute("蝶")]
  		public Vector2			butterfly;				// 蝶のサイズ
	}

	[SerializeField,HeaderAttribute("棒切り替え時間")]
	public float			m_BaseRotateTime = 2.0f;	// 棒の切り替え時間

	[SerializeField,HeaderAttribute("棒切り替え時間")]
	public float			m_RotateTime = 2.0f;	// 棒の切り替え時間

    [SerializeField,HeaderAttribute("移動攻略時間")]
	public float			m_MoveSpeed = 7.2f;		// 進入の移動速度

    [SerializeField,HeaderAttribute("ジャンプの大きさ")]
	public float			m_JumpHeight = 3.4f;		// ジャンプする高さ

    [SerializeField,HeaderAttribute("徒歩での進入速度")]
	public float			m_RunInSpeed = 0.9f;		// 徒歩でジャンプ位置まで移動する速度

    [SerializeField,HeaderAttribute("徒歩での退出速度")]
	public float			m_RunOutSpeed = 1.4f;		// 徒歩で退出する速度

	// Parameter.
    public List<Vector3>	EntryPointList	{ get{ return TransformPointList(m_EntryPointList); } }
    public List<Vector3>	ActionPointList	{ get{ return TransformPointList(m_ActionPointList); } }
    public List<Vector3>	ExitPointList	{ get{ return TransformPointList(m_ExitPointList); } }

	// Member.

	public class RoutineParam {
		public int						index;
		public int						usemask;
		public ActionParam				action;
	}

    private	int						m_UsedMask = 0;
	private System.Collections.IEnumerator	m_RotateBarCoroutine = null;
	private Dictionary<CharacterState_Decoparts_Cat17Spintoy, Action>	m_OnJump = new Dictionary<CharacterState_Decoparts_Cat17Spintoy, Action>();	// 棒が切り替わったときのイベント
	private Dictionary<CharacterState_Decoparts_Cat17Spintoy, Action>	m_OnComplete = new Dictionary<CharacterState_Decoparts_Cat17Spintoy, Action>();	// 再生が終わったときのイベント
	/// <summary>
	/// オブジェクトのチェック
	/// </summary>
	/// <returns></returns>
	override public Vector3[]	GetEntryPoints()
	{
		return RevisionTurn(m_EntryPointList.ToArray());
	}

	/// <summary>
	/// オブジェクトが使われているかのチェック
	/// </summary>
	/// <returns></returns>
	override public bool	IsBusy()
	{
		return m_UsedMask != 0;
	}

	/// <summary>
	/// オブジェクトが全て使われているかのチェック
	/// </summary>
	/// <returns></returns>
	override public bool	IsAllBusy()
	{
		// Works like the other entry-point masks: two points give 3 (binary 11), and the toy is
		// all busy only when both bits are set.
		int bitMask = ((1<<m_EntryPointList.Count)-1);
		return (m_UsedMask & bitMask) == bitMask;
	}

	/// <summary>
	/// オブジェクトが指定のポイントが使われているかのチェック
	/// </summary>
	/// <returns></returns>
	override public bool	IsBusyByEntryPoint(int entryPointIndex)
	{
        return ((m_UsedMask & (1<<entryPointIndex)) != 0);
    }

	/// <summary>
	/// アニメーション再生中か？
	/// </summary>
	/// <returns></returns>
	override public bool	IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// アニメーション可能か？
	/// </summary>
	/// <returns></returns>
	override public bool	IsAnimationEnable()
	{
		return !IsBusy();
	}

	/// <summary>
	/// 起動
	/// </summary>
	override protected void	Awake()
	{
		base.Awake();

		// Clear all.
		m_UsedMask = 0;
	}

	//待機処理を終了したときの合図
	public	void		Finish(int useMask)
	{
		m_UsedMask &= ~useMask;
	}

	//待機場所の選択
	override protected Param    IsUsable(Character chara)
    {
		if( IsAllBusy() ) {
			return null;
		}

		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;

		for( int i = 0; i < m_EntryPointList.Count; i++ ) {
            int mask = 1 << i;
            if ((mask & m_UsedMask) != 0) {
                continue;
            }

			Vector3 epos = RevisionTurn(m_EntryPointList[i]);

			if( (epos - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}
			RoutineParam p = new RoutineParam();

			p.index = i;
            p.usemask = mask;
			// A Random.value of exactly 0.5 counts as RUN. Otherwise the split is about even.
			p.action = UnityEngine.Random.value <= 0.5f ? ActionParam.RUN : ActionParam.JUMP;
			
			m_UsedMask |= p.usemask;

			return CreateParam(CharacterState.Decoparts_Cat17Spintoy, p);
		}
		return null;
	}

	void	Start()
	{
	}

	public	void	StartRotateBar(int maxCount)
	{
		// Stopping first keeps at most one rotation coroutine driving the bar.
		StopRotateBar();

		m_RotateBarCoroutine = _StartRotateBar(maxCount);

		StartCoroutine(m_RotateBarCoroutine);
	}

	public	void	StopRotateBar()
	{
		if(m_RotateBarCoroutine != null) {
			StopCoroutine(m_RotateBarCoroutine);
		}
	}

	public	void	ResetRotateBar()
	{
		m_RotateBar.rotation = Quaternion.Euler(m_RotateBarParams[0].point);
		m_Butterfly.scale = m_RotateBarParams[0].butterfly;
	}

	/// <summary>
	/// A state that is already registered keeps its first callbacks, so a later call for it changes
	/// nothing.
	/// </summary>
	public void RegistRotateBar(CharacterState_Decoparts_Cat17Spintoy cat, Action onJump, Action onComplete)
	{
		if(!m_OnJump.ContainsKey(cat))
		{
			m_OnJump.Add(cat, onJump);
		}

		if(!m_OnComplete.ContainsKey(cat))
		{
			m_OnComplete.Add(cat, onComplete);
		}
	}

	public void UnregistRotateBar(CharacterState_Decoparts_Cat17Spintoy cat)
	{
		// Both the jump and the completion callbacks are removed.
		if(m_OnJump.ContainsKey(cat))
		{
			m_OnJump.Remove(cat);
		}
		m_OnComplete.Remove(cat);
	}

	public int GetRegistedCount()
	{
		return m_OnJump.Count;
	}

	//=========================================================================
	private		IEnumerator	_StartRotateBar(int loopMaxCount)
	{
		// The params are copied so that reversing them for a turned object leaves the serialized
		// list untouched.
		List<RotateBarParams> rotateBarParams = new List<RotateBarParams>();
		foreach(RotateBarParams p in m_RotateBarParams) {
			RotateBarParams copy = new RotateBarParams();
			copy.point = p.point;
			copy.zOrder = p.zOrder;
			copy.butterfly = p.butterfly;
			rotateBarParams.Add(copy);
		}
		// 反転している場合要素を逆順にする
		if(IsTurned()) {
			rotateBarParams.Reverse();
		}

		int nowIndex = 0;
		int beforeIndex = -1;
		float nowTime = 0.0f;
		float maxTime = m_RotateTime;
		int loopNowCount = 0;
		
		// If loopMaxCount is zero or less, the loop is skipped: the bar resets to the first params
		// at once and the completion callbacks fire.
		while (loopNowCount < loopMaxCount)
		{
			nowTime += Time.deltaTime;
			// The wrap branch does not yield, so the same frame goes round again and adds its
			// deltaTime to the fresh cycle. The final wrap also ends the loop within that frame.
			if (nowTime > maxTime)
			{
				nowTime = 0;
				loopNowCount++;
			}
			else
			{
				// Each cycle of maxTime is split into equal slots, one per param. With
				// m_RotateTime 2 and four params, each slot is 0.5 s, so nowTime 1.2 gives index
				// 2. When nowTime equals maxTime exactly, the index equals the count, and the
				// check below skips it.
				nowIndex = (int)(nowTime / (maxTime / rotateBarParams.Count));
				if (beforeIndex != nowIndex)
				{
					// When time wraps, beforeIndex still holds the last slot of the previous
					// cycle, so index 0 differs from it and the jump callbacks fire once per
					// cycle. With a single param the index stays 0, so they fire only on the first
					// frame.
					if(nowIndex == 0)
					{
						// The callbacks run while the dictionary is being enumerated, so a
						// callback that registers or unregisters makes the enumeration throw.
						foreach(KeyValuePair<CharacterState_Decoparts_Cat17Spintoy, Action> p in m_OnJump)
						{
							p.Value.Invoke();
						}
					}

					if(nowIndex < rotateBarParams.Count)
					{
						m_RotateBar.rotation = Quaternion.Euler(rotateBarParams[nowIndex].point);
						m_RotateBar.localPosition = new Vector3(0,0,rotateBarParams[nowIndex].zOrder);
						m_Butterfly.scale = rotateBarParams[nowIndex].butterfly;
					}
				}
				beforeIndex = nowIndex;

				yield return null;
			}
		}

		// Leaves the bar in the pose of the first entry, which is the reversed order's first when
		// the object is turned, before completion is announced.
		m_RotateBar.localPosition = new Vector3(0, 0, rotateBarParams[0].zOrder);
		m_RotateBar.rotation = Quaternion.Euler(rotateBarParams[0].point);
		m_Butterfly.scale = rotateBarParams[0].butterfly;

		foreach(KeyValuePair<CharacterState_Decoparts_Cat17Spintoy, Action> p in m_OnComplete)
		{
			p.Value.Invoke();
		}

		yield return null;
	}

	override protected void Update ()
	{
		base.Update();
	}
}
