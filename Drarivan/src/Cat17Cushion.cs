/*
 * Runs a cushion that characters reserve by entry point and then sleep or sit on. IsUsable claims
 * the first free entry point within ENTRY_DISTANCE_LIMIT_SQR of the character, sets its bit in
 * m_UsedMask, rolls SLEEP or SIT into the ActionParams at the same index and passes a RoutineParam
 * to CreateParam. Finish later clears that bit using the returned usemask. Apart from the claims,
 * RegistCharacter and UnregistCharacter fill a set that Update reads each frame to choose between
 * the occupied and the empty bed sprite.
 */
using UnityEngine;
using System.Collections.Generic;


public class Cat17Cushion : DecopartsManager
{
	public enum ActionType
	{
		SLEEP,
		SIT,
	}

	[System.Serializable]
	public class ActionParams
	{
		public Cat17Cushion m_Decoparts;
		public ActionType ActionType;
		public List<Vector3>    m_InRoute;

		/// <summary>
		/// Each read converts the stored points through the owning cushion's TransformPointList, so
		/// m_Decoparts must be assigned before InRoute is used.
		/// </summary>
		public List<Vector3> InRoute { get { return m_Decoparts.TransformPointList(m_InRoute); } }
	}

    [SerializeField,HeaderAttribute("座標(進入)")]
    public List<Vector3>    m_EntryPointList = null;          // 進入場所(for descendants class)

	[SerializeField,HeaderAttribute("座標(出口)")]
	public List<Vector3>    m_ExitPointList = null;           // 出口場所(for descendants class)

	/// <summary>
	/// IsUsable reads this list by entry-point index, so it needs at least as many entries as
	/// m_EntryPointList.
	/// </summary>
	[SerializeField]
	public List<ActionParams>	m_ActionParams = null;

	[SerializeField,HeaderAttribute("ベッド")]
	public exSprite m_BedIn = null;

	[SerializeField,HeaderAttribute("ベッド")]
	public exSprite m_BedOut = null;

	[SerializeField,HeaderAttribute("寝る時の待ち時間")]
	public float m_MinSleepTime;

	[SerializeField,HeaderAttribute("寝る時の待ち時間")]
	public float m_MaxSleepTime;

	[SerializeField,HeaderAttribute("座る時の待ち時間")]
	public float m_MinSitTime;

	[SerializeField,HeaderAttribute("座る時の待ち時間")]
	public float m_MaxSitTime;
    
	// Parameter.
	public  List<Vector3> EntryPointList    { get { return TransformPointList(m_EntryPointList); } }
	public  List<Vector3> ExitPointList     { get { return TransformPointList(m_ExitPointList); } }

    // Member.
    int                     m_UsedMask = 0;
    /// <summary>
    /// Holds the indices added by RegistCharacter. While the set is not empty, Update shows the
    /// bed-in sprite.
    /// </summary>
    HashSet<int>			m_RegistedCharacter = new HashSet<int>();

	public class RoutineParam {
		public int index;
		public int usemask;
	}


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
		// Builds one bit per entry point. With three points, (1<<3)-1 is 7 (binary 111), and a
		// used mask of 5 (101) gives 5 & 7 = 5, so not all are busy. Bits above the count are
		// ignored.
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

	// アニメーション再生中か
	override public bool	IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	// アニメーション可能か
	override public bool	IsAnimationEnable()
	{
		return !IsBusy();
	}

	override protected	void	Awake()
	{
		base.Awake();

		// Clear all.
		m_UsedMask = 0;
	}

	//=========================================================================
	public	void	Finish(int useMask)
	{
		// Clears only the bits in useMask, which is normally the usemask from IsUsable. For
		// example, 6 & ~2 leaves 4, so the other claims stay.
		m_UsedMask &= ~useMask;
	}

    // 使えるかの判定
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

			// The bit is set before the result is returned, so a second caller in the same frame
			// skips this point.
			m_UsedMask |= p.usemask;

			ActionParams ap = m_ActionParams[i];
			// Random.value lies between 0 and 1, so this picks SLEEP or SIT about evenly. The
			// choice is written into the shared ActionParams entry for this index.
			ap.ActionType = (UnityEngine.Random.value < 0.5f) ? ActionType.SLEEP : ActionType.SIT;

			return CreateParam(CharacterState.Decoparts_Cat17Cushion, p);
		}
		return null;
	}

	override protected void	Update()
	{
		base.Update();

		// While the object manager is not fixed, registrations are dropped every frame, so the
		// empty bed shows.
		if(!objManager.IsFixed()) {
			m_RegistedCharacter.Clear();
		}

		if(m_RegistedCharacter.Count == 0) {
			m_BedOut.gameObject.SetActive(true);
			m_BedIn.gameObject.SetActive(false);
		} else {
			m_BedOut.gameObject.SetActive(false);
			m_BedIn.gameObject.SetActive(true);
		}
	}

	public void RegistCharacter(int index)
	{
		if(!m_RegistedCharacter.Contains(index)) {
			m_RegistedCharacter.Add(index);
		}
	}

	public void UnregistCharacter(int index)
	{
		if(m_RegistedCharacter.Contains(index)) {
			m_RegistedCharacter.Remove(index);
		}
	}
}
