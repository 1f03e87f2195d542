/*
 * Lets characters claim tunnel entry points in random order and release them with Finish. IsUsable
 * shuffles the indices and skips places whose bit is set in m_Used or that lie too far away in x
 * and y. It then claims the bit and returns a RoutineParam with the entry point and the RouteParam
 * for that index. Clear drops all claims on Awake, on position or turn changes, and every frame
 * while the object manager is not fixed.
 */
using System;
using UnityEngine;

public partial class Cat17Tunnel : DecopartsManager
{
    public enum ActionType
    {
		YELLOW,
		PINK,
    	SIT_LEFT,
    	SIT_RIGHT,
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
    };

    // Member.
	private int				m_Used = 0;				// 使用中であることを表す変数
	private int				m_PrevUsed = 0;			// 使用中保存用の一時変数
	private float			m_WaitTime;				// 猫が待機でいる時間
	private float			m_WaitTimeMax;			// 待機時間の上限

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
		// Clears only the bits in useFlag, the value handed out in RoutineParam.useFlag. For
		// example, 5 & ~1 leaves 4.
		m_Used &= ~useFlag;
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
			// Swaps each slot with a random slot from the whole array. Three places [0,1,2] might
			// become [1,2,0], so place 1 is tried first.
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
			// A free place more than 2 units away is skipped and the search goes on.
			if( new Vector2(diff.x, diff.y).sqrMagnitude > 4.0f) continue;

			// The bit is set before returning, so another character asking in the same frame skips
			// this place.
			m_Used |= bitFlag;

			RoutineParam p = new RoutineParam();
			p.actionType = routeParam[index].type;
            p.index = index;
            p.useFlag = bitFlag;

			p.entryPoint = TransformPoint(entryPoints[index]);

            // routeParam shares the entry index, so it needs an entry for each entry point.
            p.param = routeParam[index];
            
			return CreateParam(CharacterState.Decoparts_Cat17Tunnel, p );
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
