using System;
using System.Collections.Generic;
using UnityEngine;

public class Valentine17DollHouse : DecopartsManager
{
    //! アクションの種類
	public enum ActionType
	{
        //! いす
		CHAIR,
        //! キッチン
		KITCHEN,
        //! チョコ
		CHOCO,
        //! ぶーる
		BOUL
	}

	public List<Vector3> EntryPoints;//! 入り口

    //! ルーティンパラメータ
	[System.Serializable]
	public class RoutineParam : ICloneable
	{
        //! アクションの種類
		public ActionType actionType;
        //! 入り口
		public Vector3 entryPoint;
        //! アクション座標
		public List<Vector3> actionRoute;
        //! ノネ子の向いている方向
		public Character.DIRECTION direction;
        //! 最小アクション時間
		public float minActionTime;
        //! 最大アクション時間
		public float maxActionTime;
        //! indexの受け渡しに利用
		public int index;
        //! ユースマスク
		public int useMask;

        /// <summary>
        /// ベクトルのクローン
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3( pos.x, pos.y, pos.z );
		}

        /// <summary>
        /// パラメータの複数利用受け渡し
        /// </summary>
        /// <returns></returns>
		public object Clone()
		{
			RoutineParam obj = (RoutineParam)this.MemberwiseClone();
			obj.entryPoint = PosClone( entryPoint );
			// A new list keeps the serialized actionRoute from being changed by
			// _NormalizePositions on the clone.
			obj.actionRoute = new List<Vector3>( actionRoute );
			obj.direction = direction;
			return obj;
		}
	};

    //! ルーチン
	public List<RoutineParam> ParamList;	//! 汎用リストパラメータ

	// ギミック
	public GameObject[] LightObject;     //! 光るギミック
	public GameObject Fridge1;     //! 冷蔵庫１
	public GameObject Fridge2;     //! 冷蔵庫２

    //! キッチンツール
	public enum KITCHEN_TOOL
	{
        //! 卵
		EGG,
        //! 奥のお鍋
		POT_BACK,
        //! 手前のお鍋
		POT_FRONT,
        //! 計り
		SCALE,
        //! お鍋（左側）
		POT_LEFT,
        //! やかん
		KATTLE,
        //! フライパン
		PAN,
        //! キッチンツールの数
		NUM
	};

    //! 割っている卵などのアニメーション
	public Animation[] KitchenAnim;

    /// <summary>
    /// 割っている卵などのアニメーションの再生
    /// </summary>
    /// <param name="kind"></param>
    /// <param name="play"></param>
	public void KitchenAnimPlay(KITCHEN_TOOL kind,bool  play = true)
	{
		if(play)
		{
			// KitchenAnim must have one entry per KITCHEN_TOOL before NUM (7), indexed by the enum
			// value; a null entry throws.
			KitchenAnim[(int)kind].Play("VALENTINE17DOLLHOUSE_jump");
		}
		else
		{
			KitchenAnim[(int)kind].Stop();
		}
	}
    /// <summary>
    /// 使用中管理変数
    /// </summary>
	int m_UseMask;

    /// <summary>
    /// ターンによる反転入口座標を返す
    /// </summary>
    /// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(EntryPoints.ToArray());
	}
    /// <summary>
    /// キャラクターが入ってきた通過処理（ユースフラグを落とす）
    /// </summary>
    /// <param name="flag"></param>
	public void Finish(int flag)
	{
        // The gimmicks turn off only when the last entry bit is cleared.
        m_UseMask &= ~flag;

        if (m_UseMask == 0)
        {
            Clear();
        }
    }

    /// <summary>
    /// 使用中フラグを返す
    /// </summary>
    /// <returns></returns>
    public int CheckUseMask()
    {
        return m_UseMask;
    }

    /// <summary>
    /// 開始位置
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_UseMask = 0;
        Clear();
    }
    /// <summary>
    /// 位置が更新されたらフィールド変数を初期化する関数を呼ぶ
    /// </summary>
	protected override void OnChangePosition()
	{
		Clear();
	}
    /// <summary>
    /// 向きが変わったらフィールド変数を初期化する変数を呼ぶ
    /// </summary>
	protected override void OnChangeTurn()
	{
		Clear();
	}
    /// <summary>
    /// ギミックをオフにする関数
    /// </summary>
	void Clear()
    {
        ActiveLight(false);
    	if(Fridge1!=null)
    	{
    		Fridge1.SetActive(false);
    	}
    	if(Fridge2!=null)
    	{
    		Fridge2.SetActive(false);
    	}

        // Stops every kitchen animation, so KitchenAnim needs at least KITCHEN_TOOL.NUM elements.
        for (int i = 0; i < (int)KITCHEN_TOOL.NUM;i++ )
        {
			KitchenAnimPlay((KITCHEN_TOOL)i,false);
        }
    }

    /// <summary>
    /// 使用可能か使用不可能かを判断する関数
    /// </summary>
    /// <param name="chara"></param>
    /// <returns></returns>
	protected override Param IsUsable(Character chara)
	{
		if (ParamList.Count <= 0)
		{
			return null;
		}

        Vector3 localPos = chara.transform.localPosition; // キャラクターのLocalPosition
        // Picks a random template and then reads ParamList at its index field, so the index values
        // must be valid ParamList positions and each must match its own slot.
        RoutineParam param = ArrayUtility_.RandomElement(ParamList);

        int index = param.index;		//! 空き使用口検索
        int flag = 1 << index;
        // 使用している使用口は飛ばす
        if((flag & m_UseMask)!=0)
        {
            // If the randomly chosen entry is taken, this call fails even when other entries are
            // free; a later call may pick another.
            return null;
        }
        //! 新しい開始アクションの生成
        RoutineParam p = (RoutineParam)ParamList[index].Clone();

        // ワールドのターンを反転し逆の場合、ローカルパラメータを差し込み値返しで反転させている
        Vector3 nearPoint = TransformPoint(p.entryPoint);//! ターンの考慮
        Vector3 delta = nearPoint - localPos;//! ターンによる位置の差


        //! ヒット範囲検索
        float length = ((Vector2)delta).sqrMagnitude;
        // The squared x/y distance limit of 40 is about 6.3 units.
        if (length > 40f)
        {
            return null;
        }

        m_UseMask |= flag;		// フラグを立てて、立っていたら無視する為のフィルターマスク

        // Transformed from the clone's own local entryPoint, so it gives the same value as
        // nearPoint.
        p.entryPoint = TransformPoint(p.entryPoint);	// ローカルからワールド座標へ
        _NormalizePositions(p.actionRoute);

        p.useMask = flag;	// 使用済みフラグ

        return CreateParam(CharacterState.Decoparts_Valentine17DollHouse, p);	//! 入る点によりステートを変更する必要があるため入力
    }



    /// <summary>
    /// 行動を正規化する
    /// </summary>
    /// <param name="pos"></param>
    private void _NormalizePositions(Vector3 pos)
    {
        // Assigns only the local copy of the Vector3, so callers see no change.
        pos = TransformPoint(pos);
    }

    /// <summary>
    /// 行動誘導リストを正規化する
    /// </summary>
    /// <param name="poses"></param>
    private void _NormalizePositions(List<Vector3> poses)
    {
        for(int i = 0;i < poses.Count;i++)
        {
            poses[i] = TransformPoint(poses[i]);
        }
    }
    /// <summary>
    /// ライトを活性化/非活性化
    /// </summary>
    /// <param name="act"></param>
    public void ActiveLight(bool act)
    {
        for (int i = 0; i < LightObject.Length; i++)
        {
            if (LightObject[i] != null)
            {
                LightObject[i].SetActive(act);
            }
        }
    }
}
