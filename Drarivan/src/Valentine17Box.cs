/*
 * Lets characters enter a box decoration through indexed entry points, with one bit per point in
 * m_Used marking it taken. IsUsable sets the bit for the first free point in range and builds an
 * IN parameter. Finish clears the given bits, forgets the character and sets the lid to open.
 * Update steps the lid frames every 0.1 seconds toward closed or open according to m_LidAnimFlag.
 * A reset on wake, move or turn, or while placement is not fixed, clears all state and shows the
 * open frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Valentine17Box : DecopartsManager
{
	// 入場ポイント
	public Vector3[] entryPoints;
	// ルートパラメータ
	public RouteParam[] routeParam;
	// 箱の開閉アニメーション
	public exSprite[] lidSpriteAnimation;

	/// <summary>
	/// アクションタイプ
	/// </summary>
	public enum ActionType
	{
		IN,
		NUM
	}

	/// <summary>
	/// 使用中管理変数
	/// </summary>
	private int m_Used;
	private int m_PrevUsed;

	private float m_WaitTime;
	private float m_WaitTimeMax;
	private bool m_LidAnimFlag;		// 蓋を閉じる方向にアニメーションするか
	private float m_LidAnimTime;
	/// <summary>
	/// Current lid frame: 0 is open and the last index of lidSpriteAnimation is closed.
	/// </summary>
	private int m_LidAnimIndex;

	/// <summary>
	/// 入るところと座標をパスで変数化したルーチン
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;

		public ActionType actionType;

		public int index;
		public int useFlag;

		public RouteParam param;
	}

	/// <summary>
	/// ネコの巡回、アクション目標とパスの格納
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index;
	}

	/// <summary>
	/// キャラクターリスト初期化
	/// </summary>
	private List<Character>	m_CharaList = new List<Character>();
    /// <summary>
    /// フィールド変数初期化
    /// </summary>
	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;

		m_WaitTime = 0;
		m_WaitTimeMax = 0;
		m_LidAnimFlag = false;
		m_LidAnimTime = 0;
		m_LidAnimIndex = 0;

		m_CharaList.Clear();

		// 最初は開く
		LidSpriteAnim(m_LidAnimIndex);
	}

    /// <summary>
    /// 指定したスプライトだけを表示する
    /// </summary>
    /// <param name="index"></param>
	private void LidSpriteAnim( int index )
	{
		// Hides every frame and then shows only the chosen one; the array must not be empty and
		// the index must lie within it.
		for( int i = 0; i < lidSpriteAnimation.Length; i++ )
		{
			lidSpriteAnimation[i].gameObject.SetActive( false );
		}

		lidSpriteAnimation[index].gameObject.SetActive( true );
	}

	/// <summary>
	/// 箱の蓋閉じるアニメーション格納
	/// </summary>
	/// <param name="flag"></param>
	public void SetLidAnim(bool flag )
	{
		m_LidAnimFlag = flag;
	}

    /// <summary>
    /// ルートの各パラメーターを返す
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
	public RouteParam GetRouteParam( ActionType type )
	{
		for( int i = 0; i < routeParam.Length; i++ )
		{
			// Returns the first entry of the matching type, or null when none matches.
			if( routeParam[i].type == type )
			{
				return routeParam[i];
			}
		}

		return null;
	}

    /// <summary>
    /// ターンによる反転した時の入場場所を返す
    /// </summary>
    /// <returns></returns>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

	/// <summary>
	/// 指定したIndex配列参照アクティブになるかの判定
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public bool IsActive( int index )
	{
		// Index 2, for example, tests bit value 4.
		if( ( m_Used & ( 1 << index ) ) != 0 )
		{
			return true;
		}

		return false;
	}

    /// <summary>
    /// 開始
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Clear();
    }
	/// <summary>
	/// 位置が更新されるとそのフィールド変数を初期化する関数を呼ぶ
	/// </summary>
	protected override void OnChangePosition()
	{
		Clear();
	}
    /// <summary>
    /// 向きが変わるとフィールドの初期化を行う関数を呼ぶ
    /// </summary>
	protected override void OnChangeTurn()
	{
		Clear();
	}

	/// <summary>
	/// 指定したユースフラグの入り場所にキャラクターがいるかを取得し
	/// </summary>
	/// <param name="useFlag"></param>
	/// <param name="chara"></param>
	/// <param name="index"></param>
	public void Finish( int useFlag, Character chara, int index )
	{
		// useFlag is a bit mask, so several points can be released at once; bits not set in it are
		// unaffected.
		m_Used &= ~useFlag;

		if( m_CharaList.Contains( chara ) )
		{
			m_CharaList.Remove( chara );
		}

        // 箱の蓋を開く
		SetLidAnim(false);
	}

    /// <summary>
    /// いまキャラクターが入場地点の範囲にいるかを検知し、入るが取っているかをする
    /// OKならCreateParamにて、入ってくるノネコ専用のステートに遷移する
    /// </summary>
    /// <param name="chara"></param>
    /// <returns></returns>
	protected override Param IsUsable(Character chara)
	{
		Vector3 localPos = chara.transform.localPosition - this.transform.localPosition; // LocalPositionの差

		for( int i = 0; i < entryPoints.Length; i++ )
		{
			int index = i;
			Vector3 nearPoint = RevisionTurn(entryPoints[index]);

			int flag = 1 << index;

			// 使用している使用口は飛ばす
			if( ( flag & m_Used ) != 0 )
			{
				continue;
			}

			// ヒット範囲検索
			float sqrLength = Vector2.SqrMagnitude( nearPoint - localPos );

			// ２ｍ以上離れてたら飛ばす
			if( sqrLength > ( 2 * 2 ) )
			{
				continue;
			}

			// 使用口を増やした場合は、入口との判定を併せて行う
			m_Used |= flag;		// フラグを立てる

			RoutineParam param = new RoutineParam();

			param.actionType = ActionType.IN;	// 開始
			param.index = index;
			param.useFlag = flag;
			param.entryPoint = TransformPoint(entryPoints[index]);	// 入口は、派生先で処理が分かれる。今回はトランスフォーム通過
			param.param = GetRouteParam( param.actionType );

			// キャラクター登録
			if( !m_CharaList.Contains( chara ) )
				m_CharaList.Add( chara );

			return CreateParam( CharacterState.Decoparts_Valentine17Box, param );	//! 入る口によりステートを変更する必要があるため入力
		}

		return null;
	}

    /// <summary>
    /// タップ時の処理
    /// </summary>
	public override void TapAction()
	{
		base.TapAction();
	}

    /// <summary>
    /// ねこが入ってくるまでのフラグ管理、アニメーションの状態管理
    /// </summary>
	protected override void Update()
	{
		base.Update();

        // 設置が確定していなければ初期化
		if( objManager.IsFixed() == false )
		{
			Clear();
            return;
		}
        // 蓋のアニメーション
		if( m_LidAnimFlag == false )
		{
			// When opening, the frame counts down once per 0.1 s and then holds at 0.
			m_LidAnimTime += Time.deltaTime;
			if( m_LidAnimTime >= 0.1f )
			{
				m_LidAnimTime = 0;
				m_LidAnimIndex--;
				if( m_LidAnimIndex < 0 )
				{
					m_LidAnimIndex = 0;
				}
				LidSpriteAnim( m_LidAnimIndex );
			}
		}
		else
		{
			// When closing, a four-frame lid goes 0, 1, 2, 3 over 0.3 s and then holds on 3.
			m_LidAnimTime += Time.deltaTime;
			if( m_LidAnimTime >= 0.1f )
			{
				m_LidAnimTime = 0;
				m_LidAnimIndex++;
				if( m_LidAnimIndex >= lidSpriteAnimation.Length )
				{
					m_LidAnimIndex = lidSpriteAnimation.Length-1;
				}
				LidSpriteAnim( m_LidAnimIndex );
			}

		}
	}
}
