using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 消防署管理
/// </summary>
public class FireTraining : DecopartsManager
{
	/// <summary> 使用する入口情報リスト </summary>
	public	Vector3[]		entryPoints;

	/// <summary> 移動パラメータ </summary>
	public RouteParam[] routeParam;

	/// <summary> 消火器具 </summary>
	public exSpriteAnimation waterAnimation;

	/// <summary> 消火ホース(on) </summary>
	public GameObject hoseOn;
	/// <summary> 消火ホース(off) </summary>
	public GameObject hoseOff;

	/// <summary> 使用情報 </summary>
	int m_Used;
	/// <summary> 1つ前の使用情報 </summary>
	int m_PrevUsed;
	/// <summary> 待ち時間 </summary>
	float m_WaitTime;
	/// <summary> 最大待ち時間 </summary>
	float m_WaitTimeMax;
	//　行動の矛盾チェック用リスト
	List<Character> m_CharaList = new List<Character>();

	/// <summary>
	/// クリア
	/// </summary>
	void Clear()
	{
		// Resets every claim along with the hose visuals. It runs on start, on move or turn, when
		// the last entry frees, and every frame while the object is not fixed.
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_CharaList.Clear();

		// アニメーションの初期化
		WaterHose(false, false);
	}

	/// <summary>
	/// 開いている入口か確認（基本は絵梨のみ）
	/// </summary>
	/// <param name="index">移動パラメータ番号</param>
	/// <returns>true(開いている) / false(開いていない)</returns>
	public bool IsActive(int index)
	{
		if((m_Used & (1 << index)) != 0)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// 入口の座標リストを取得
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
    }

	/// <summary>
	/// 起動時
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		Clear();
	}

	/// <summary>
	/// 位置の変更時
	/// </summary>
    protected override void OnChangePosition()
    {
        Clear();
    }

	/// <summary>
	/// 位置の向きの処理
	/// </summary>
    protected override void OnChangeTurn()
    {
        Clear();
    }

	/// <summary>
	/// 完了（基本絵梨がはしごを登った時のみ）
	/// </summary>
	/// <param name="useFlag">使用したビットフラグ</param>
	/// <param name="chara">キャラクター</param>
	/// <param name="index">使用した移動パラメータ番号</param>
	public void Finish(int useFlag, Character chara, int index)
	{
		// Only the given bits are released. The character leaves the list regardless of which bits
		// it held.
		m_Used &= ~useFlag;

		// リストから削除
		if(m_CharaList.Contains(chara) == true)
		{
			m_CharaList.Remove(chara);
		}
		
		// 全て使われていない場合は初期化
		if(m_Used == 0)
		{
			Clear();
		}
    }

    /// <summary>
    /// ギミック使用判定
    /// </summary>
    /// <param name="chara">キャラクター</param>
    /// <returns>行動パラメータ</returns>
    protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// The character's offset from the piece, compared against turn-corrected entry points.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		int []cnt = new int[this.entryPoints.Length];
		
		for(int i = 0; i < this.entryPoints.Length; i++)
		{
			cnt[i] = i;
		}
		
		for(int i = 0; i < this.entryPoints.Length; i++)
		{
			int j = UnityEngine.Random.Range(0,this.entryPoints.Length);		// 入れ替え先
			int tmp = cnt[i];
			
			cnt[j] = i;								// 入れ替え
			cnt[i] = tmp;								// 入れ替え終了
		}
		
		for(int i2 = 0; i2 < this.entryPoints.Length; ++i2)
		{
			int i = i2;

			Vector3 vec = RevisionTurn(this.entryPoints[i]);
			
			int bit = 1 << i;

			// 入口に使用している
			if((bit & m_Used) != 0)
			{
				continue;
			}

			// Only x and y count. A limit of 4 on the squared length means 2 units. An offset of
			// (1.2,1.6) gives 1.44+2.56 = 4.0, which is still accepted.
			Vector3 vec1 = vec - charaPos;
			Vector2 vec2 = new Vector2(vec1.x, vec1.y);	
			float length = vec2.sqrMagnitude;

			// A free entry out of range is skipped.
			if(length > 4.0F)
			{
				continue;
			}

			// 入口使用
			m_Used |= (bit);

			// パラメータ設定
			RoutineParam param = new RoutineParam();
			// routeParam is indexed by entry, so it must be at least as long as entryPoints.
			param.actionType = this.routeParam[i].type;
			param.index = i;
			param.useFlag = bit;
			param.entryPoint = TransformPoint(this.entryPoints[i]);
			param.param = this.routeParam[i];

			// リストに追加
			if(m_CharaList.Contains(chara) == false)
			{
				m_CharaList.Add(chara);
			}

			return CreateParam(CharacterState.Decoparts_FireTraining, param);
		}

		return null;
	}

	protected override void Update()
	{
		base.Update();
		
		// Any claims are dropped every frame while the object is not fixed.
		if (!objManager.IsFixed())
		{
			Clear();
			return;
		}
	}

	/// <summary>
	/// 消火器具のアニメーション開始
	/// </summary>
	/// <param name="water">放水フラグ</param>
	/// <param name="hose">ホースフラグ</param>
	public void WaterHose(bool water, bool hose)
	{
		//　放水アニメーション
		if (waterAnimation != null)
		{
			// The water spray is shown independently of the hose state.
			waterAnimation.gameObject.SetActive(water);
		}

		//　ホース
		if (hose)
		{
			// hoseOn and hoseOff are always set opposite, so exactly one shows when both are
			// assigned.
			if (hoseOn != null)
			{
				hoseOn.SetActive(true);
			}

			if (hoseOff != null)
			{
				hoseOff.SetActive(false);
			}
		}
		else
		{
			if (hoseOn != null)
			{
				hoseOn.SetActive(false);
			}

			if (hoseOff != null)
			{
				hoseOff.SetActive(true);
			}
		}
	}

	/// <summary>
	/// 実行パラメータ
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;				//　入口座標
		public Vector3 actionPoint;				//　行動座標
		public ActionType actionType;			//　行動種類
		public int index;						//　入口を使用している移動パラメータ
		public int useFlag;						//　使用ビットフラグ
		public RouteParam param;				//　移動パラメータ
	}

	/// <summary>
	/// 経路パラメータ
	/// </summary>
	[System.Serializable]	// シリアライズ化
	public class RouteParam
	{
		public ActionType type;					// 行動種類
		public Vector3[] path;					// 経路
		public int index;						// 移動パラメータ
	}

	/// <summary>
	/// アクションの種類
	/// </summary>
	public enum ActionType
	{
		WATER =0,						// 放水の前
		ROPE,							// ロープでの上がり
		LADDER,							// 梯子での上がり
		NUM,							// 種類数
	}
}
