/*
 * Manages a shelf whose entry points characters claim in random order. Each claim sets a bit in
 * m_Used and carries the matching RouteParam's action type and path in a RoutineParam to
 * CreateParam. Finish releases a claim's bits. Clear, run on Awake and on any position or turn
 * change, drops every claim and empties the character list. A ten-second shelf timer, set by
 * SetShelfWait and counted down in Update, holds CheckShelfWait false unless six or more
 * characters are listed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Cat17Shelf : DecopartsManager
{
	public enum ActionType {
		BOX,
		BOOK,
		CUSHION,
		NUM,
	};
    // Parameter.
	public Vector3[] entryPoints;//待機場所
    public RouteParam[] routeParam;//移動経路
    [System.Serializable]
    public class RouteParam
    {
        public ActionType       type;
        public Vector3[]        path;
    };

    // Member.
	private int				m_Used = 0;				// 使用中であることを表す変数
	private int				m_PrevUsed = 0;			// 使用中保存用の一時変数
	private float			m_WaitTime;				// 猫が待機でいる時間
	private float			m_WaitTimeMax;			// 待機時間の上限
	private float			m_ShelfWaitTime;

	private List<Character> m_CharaList = new List<Character>();

	// Event.
	public class RoutineParam {
		public ActionType			actionType;
		public Vector3				entryPoint;
		public Vector3				actionPoint;
		public  int					index;
		public  int					useFlag;

		public RouteParam			routeParam;
	}

	private void	Clear() {
		m_Used = m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_ShelfWaitTime = 0.0f;
		m_CharaList.Clear();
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
	public void Finish(int useFlag, Character chara, int index)
	{
		m_Used &= ~useFlag;
	}

	//待機場所の選択
	override protected Param    IsUsable(Character chara)
    {
		int[] lines = new int[entryPoints.Length];
		int i, j;

		// シェルフのどの場所で遊びたいか選択する。
		for(i = 0; i < lines.Length; i++) {
			lines[i] = i;
		}
		// Swaps each slot with a random slot from the whole array, so places are tried in a random
		// order. With three points, [0,1,2] might become [2,0,1], which tries place 2 first.
		for(i = 0; i < lines.Length; i++) {
			j = UnityEngine.Random.Range(0, lines.Length);
			int value = lines[i];
			lines[i] = lines[j];
			lines[j] = value;
		}

		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;

		for (int ii = 0; ii < entryPoints.Length; ii++)
		{
			int index = lines[ii];
			// 使用されているものならパス
			// 使用希望の場所を探す
			Vector3 epos = RevisionTurn(entryPoints[index]); // シェルフに登る場所

			// 以下の条件なら他の場所を探す
			//・指定した場所が遠い
			//・指定した場所が誰かに使われている
			int bitFlag = 1 << index;
			if( (bitFlag & m_Used) != 0 ) continue;
			Vector3 diff = epos - pos;
			// Only x and y count here. A limit of 3.3 on the squared distance allows about 1.8
			// units.
			if( new Vector2(diff.x, diff.y).sqrMagnitude > 3.3f ) continue;

			m_Used |= bitFlag;

			RoutineParam p = new RoutineParam();
            p.index = index;
            p.useFlag = bitFlag;

			p.entryPoint = TransformPoint(entryPoints[index]);

			// routeParam is read by the same index as entryPoints, so it needs at least as many
			// entries.
			p.actionType = routeParam[index].type;
            p.routeParam = routeParam[index];

			return CreateParam(CharacterState.Decoparts_Cat17Shelf, p );
		}
		return null;
	}

	override protected void Update()
	{
		base.Update();

		if (m_ShelfWaitTime > 0.0f)
		{
			m_ShelfWaitTime -= Time.deltaTime;
			if (m_ShelfWaitTime <= 0.0f)
			{
				m_ShelfWaitTime = 0.0f;
			}
		}
	}

	public bool CheckShelfWait()
	{
		if (m_ShelfWaitTime <= 0.0f)
		{
			return true;
		}

		// A list of six or more characters lets the check pass even while the timer is still
		// running.
		if (m_CharaList.Count >= 6)
		{
			return true;
		}

		return false;
	}

	public void SetShelfWait()
	{
		m_ShelfWaitTime = 10.0f;
	}

	public void AddCharaList(Character chara)
	{
		if (!m_CharaList.Contains(chara))
		{
			m_CharaList.Add(chara);
		}
	}

	public void RemoveCharaList(Character chara)
	{
		if (m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}
	}
}
