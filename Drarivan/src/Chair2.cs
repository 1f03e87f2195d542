/*
 * Lets characters claim chair entry points and records who is seated. IsUsable scans the places in
 * index order and claims the first free one within 2 units in x and y. It copies timeMin and
 * timeMax into the RoutineParam and adds the character to m_CharaList; Finish clears the bit and
 * removes the character. Clear drops all claims and the list on Awake, on position or turn
 * changes, and every frame while the object manager is not fixed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Chair2 : DecopartsManager
{
    public enum ActionType
    {
		IN,
    	NUM,
    };
    // Parameter.
	public Vector3[]	    entryPoints;				// 待機場所
    public RouteParam[]     routeParam;                 // 移動経路
    [System.Serializable]
    public class RouteParam
    {
        public ActionType       type;
        public Vector3[]        path;
        public int              index;
		public Character.DIRECTION	dir;
    };

    // Member.
	private int				m_Used = 0;				// 使用中であることを表す変数
	private int				m_PrevUsed = 0;			// 使用中保存用の一時変数
	private float			m_WaitTime;				// 猫が待機でいる時間
	private float			m_WaitTimeMax;			// 待機時間の上限
	public 	float			timeMin = 1.5f;
	public 	float			timeMax = 2.0f;
 
	private	List<Character>			m_CharaList = new List<Character>();
			
	// Event.
	public class RoutineParam {
		public Vector3				entryPoint;
		public Vector3				actionPoint;
		public ActionType			actionType;
		public	float				timeMin;
		public	float				timeMax;
		public  int					index;
		public  int					useFlag;

		public RouteParam			param;
	}

	private void	Clear() {
		m_Used = m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_CharaList.Clear();
	}
	/// <summary>
	/// Returns the first RouteParam whose type matches, or null when none does.
	/// </summary>
	public RouteParam	GetRouteParam(ActionType type)
	{
		for( int i = 0; i < routeParam.Length; i++ ) {
			if( routeParam[i].type == type ) {
				return routeParam[i];
			}
		}
		return null;
	}
	public bool   IsActive( int index )
	{
		if( (m_Used & (1 << index)) != 0 ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 進入場所の取得
	/// </summary>
	/// <returns></returns>
	override public Vector3[]	GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	/// <summary>
	/// 起動
	/// </summary>
	override protected void Awake()
	{
		base.Awake();
		Clear();
	}

	/// <summary>
	/// POSのチェック
	/// </summary>
	protected override void OnChangePosition()
	{
		Clear();
	}
	override protected void OnChangeTurn()
	{
		Clear();
	}

	//待機処理を終了したときの合図
	public	void		Finish(int useFlag, Character chara, int index)
	{
		m_Used &= ~useFlag;
		
		// Removal is skipped when the character is not listed, so a repeated Finish does nothing
		// more to the list.
		if( m_CharaList.Contains( chara ) ) {
			m_CharaList.Remove( chara );
		}
	}

	//待機場所の選択
	override protected Param    IsUsable(Character chara)
    {
		// 猫からDecopartsへの位置ベクトル
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;

		// There is no shuffle here: with two free, close places, place 0 is always chosen before
		// place 1.
		for( int ii = 0; ii < entryPoints.Length; ii++ ) {
			int i = ii;

			// 実際の位置
			Vector3 epos = RevisionTurn(entryPoints[i]); // Decopartsの座標ではなく移動先

			// ビットマック
			int bitFlag = 1 << i;
			if( (bitFlag & m_Used) != 0 ) continue;

			// Decopartsと猫のベクトルの長さ
			Vector3 diff = epos - pos;
			// A place beyond 2 units is skipped, so a close later place can still be taken.
			if( new Vector2(diff.x, diff.y).sqrMagnitude > 4.0f) {
				continue;
			}

			m_Used |= bitFlag;

			RoutineParam p = new RoutineParam();
			p.actionType = ActionType.IN;
            p.index = i;
            p.useFlag = bitFlag;
			// The limits are copied for each claim, so changing timeMin or timeMax later leaves
			// already claimed RoutineParams as they were.
			p.timeMin = timeMin;
			p.timeMax = timeMax;

			p.entryPoint = TransformPoint(entryPoints[i]);

            // routeParam is indexed by the entry index, so it needs an entry for each entry point.
            p.param = routeParam[p.index];
			
			// The Contains check keeps one list entry per character.
			if( !m_CharaList.Contains(chara ) ) {
				m_CharaList.Add( chara );
			}

			return CreateParam(CharacterState.Decoparts_Chair2, p );
		}
		return null;
	}

	override public void TapAction()
	{
		base.TapAction();
	}

	override protected	void	Update()
	{
		base.Update();

        if (!objManager.IsFixed())
        {
            Clear();
			return;
        }
	}
}
