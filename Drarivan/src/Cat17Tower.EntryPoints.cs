/*
 * Part of a tower where characters claim entry points and queue to climb or descend. IsUsable
 * tries the entry points in shuffled order, skipping claimed ones and those too far away in x and
 * y. It then sets the index bit in m_Used and returns a RoutineParam carrying the matching
 * RouteParam and its action type. AddInList and AddOutList append characters to the climbing and
 * descending queues, and StackInList and StackOutList report a character's place in them. Clear
 * empties the claims and both queues on Awake, on position or turn changes, and every frame while
 * the object manager is not fixed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public partial class Cat17Tower : DecopartsManager
{
    // Parameter.
	public Vector3[]	    entryPoints;				// 待機場所
    public RouteParam[]     routeParam;                 // 移動経路
    [System.Serializable]
    public class RouteParam
    {
        public ActionType       type;
        public Vector3[]        path;
        public int              index;
    };

    // Member.
	private int				m_Used = 0;				// 使用中であることを表す変数
	private int				m_PrevUsed = 0;			// 使用中保存用の一時変数
	private float			m_WaitTime;				// 猫が待機でいる時間
	private float			m_WaitTimeMax;			// 待機時間の上限

	private List<Character> m_InList = new List<Character>();
	private List<Character> m_OutList = new List<Character>();

	// Event.
	public class RoutineParam {
		public Vector3				entryPoint;
		public Vector3				actionPoint;
		public ActionType			actionType;
		public  int					index;
		public  int					useFlag;

		public RouteParam			param;
	}

	private void	Clear() {
		m_Used = m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_InList.Clear();
		m_OutList.Clear();
	}

	public bool   IsActive( int index )
	{
		// Tests the claim bit for index; for example, index 3 checks mask 8.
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

	// 登る列に入る
	public void		AddInList(Character chara)
	{
		if (chara != null && !m_InList.Contains(chara))
		{
			// Inserting at Count appends, so earlier arrivals stay nearer the front.
			m_InList.Insert(m_InList.Count, chara);
		}
	}

	// 登る列から消える
	public void		RemoveInList(Character chara)
	{
		if (chara != null && m_InList.Contains(chara))
		{
			m_InList.Remove(chara);
		}
	}

	// 登る列の数をカウントする
	public int		StackInList(Character chara)
	{
		if (chara != null && m_InList.Contains(chara))
		{
			// The position is counted from the front: in [A, B, C], C gives 2.
			return m_InList.IndexOf(chara);
		}
		
		// A character that is not in the queue, or null, also gets 0, the same value as the front.
		return 0;
	}

	// 降りる列に入る
	public void		AddOutList(Character chara)
	{
		if (chara != null && !m_OutList.Contains(chara))
		{
			m_OutList.Insert(m_OutList.Count, chara);
		}
	}

	// 降りる列から消える
	public void		RemoveOutList(Character chara)
	{
		if (chara != null && m_OutList.Contains(chara))
		{
			m_OutList.Remove(chara);
		}
	}

	// 降りる列の数をカウントする
	public int		StackOutList(Character chara)
	{
		if (chara != null && m_OutList.Contains(chara))
		{
			return m_OutList.IndexOf(chara);
		}

		return 0;
	}
	//待機場所の選択
	override protected Param    IsUsable(Character chara)
    {
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;

		int[] lines = new int[entryPoints.Length];
		for( int i = 0; i < entryPoints.Length; i++ ) {
			lines[i] = i;
		}

		//ランダムに待機場所を入れ替える
		for( int i = 0; i < entryPoints.Length; i++ ) {
			// Each slot swaps with a random slot anywhere in the array, which puts the places in
			// random order before the search.
			int j = UnityEngine.Random.Range( 0, entryPoints.Length  ); 
			int value = lines[i];
			lines[i] = lines[j];
			lines[j] = value;
		}

		for( int i = 0; i < entryPoints.Length; i++ ) {
			int index = lines[i];

			// 使用されているものならパス
			// 使用希望の場所を探す
			Vector3 epos = RevisionTurn(entryPoints[index]); // 進入場所

			// 以下の条件なら使用していない場合でも飛ばす
			//・指定した場所が遠い
			int bitFlag = 1 << index;
			if( (bitFlag & m_Used) != 0 ) continue;
			Vector3 diff = epos - pos;
			// Like a taken place, a place more than 2 units away is skipped, so later places in
			// the shuffled order are still tried.
			if( new Vector2(diff.x, diff.y).sqrMagnitude > 4.0f) continue;

			m_Used |= bitFlag;

			RoutineParam p = new RoutineParam();
			// routeParam is read by the entry index, so it needs at least as many entries as
			// entryPoints.
			p.actionType = routeParam[index].type;
            p.index = index;
            p.useFlag = bitFlag;

			// Stores the entry point through TransformPoint, whereas the distance test used
			// RevisionTurn on the raw point.
			p.entryPoint = TransformPoint(entryPoints[index]);

            p.param = routeParam[index];
            
			return CreateParam(CharacterState.Decoparts_Cat17Tower, p );
		}
		return null;
	}

	override public void TapAction()
	{
		base.TapAction();
	}

	override protected void		Update()
	{
		base.Update();

        if (!objManager.IsFixed())
        {
            Clear();
			return;
        }
	}
}
