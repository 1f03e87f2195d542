using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 消防署管理
/// </summary>
public class FireDepartment : DecopartsManager
{
	/// <summary> 使用する入口情報リスト </summary>
	public Vector3[] entryPoints;

	/// <summary> 移動パラメータ </summary>
	public RouteParam[] routeParam;

	/// <summary> ベルのアニメーション </summary>
	public Animation bellAnim;

	/// <summary> 使用情報 </summary>
	int m_Used;
	/// <summary> 1つ前の使用情報 </summary>
	int m_PrevUsed;
	/// <summary> 待ち時間 </summary>
	float m_WaitTime;
	/// <summary> 最大待ち時間 </summary>
	float m_WaitTimeMax;
	/// <summary> プール使用フラグ </summary>
	bool m_PoolUseFlag = false;
	/// <summary> キャットジングルフラグ </summary>
	bool m_CatJingleFlag = false;
	/// <summary> 梯子で上がった使用情報 </summary>
	int m_Finish;
	//　行動の矛盾チェック用リスト
	List<Character> m_CharaList = new List<Character>();

	/// <summary>
	/// クリア
	/// </summary>
	void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_PoolUseFlag = false;
		m_CatJingleFlag = false;
		m_Finish = 0;
		m_CharaList.Clear();

		// アニメーションの初期化
		BellAnim(false);
	}

	/// <summary>
	/// プール使用フラグ設定
	/// </summary>
	/// <param name="use">使用フラグ</param>
	public void SetPoolUse(bool use)
	{
		m_PoolUseFlag = use;
	}

	/// <summary>
	/// プール使用フラグ取得
	/// </summary>
	/// <returns>プール使用フラグ</returns>
	public bool CheckPoolUse()
	{
		return m_PoolUseFlag;
	}

	/// <summary>
	/// キャットジングルフラグ設定
	/// </summary>
	/// <param name="jingle">使用フラグ</param>
	public void SetCatJingle(bool jingle)
	{
		m_CatJingleFlag = jingle;
	}

	/// <summary>
	/// キャットジングルフラグ取得
	/// </summary>
	/// <returns>キャットジングルフラグ</returns>
	public bool CheckCatJingle()
	{
		return m_CatJingleFlag;
	}

	/// <summary>
	/// ベルのアニメーション再生
	/// </summary>
	/// <param name="play">再生フラグ</param>
	public void BellAnim(bool play)
	{
		if (bellAnim != null)
		{
			if (play)
			{
				// 再生
				bellAnim["FIREDEPARTMENT_Bell"].time = 0.0f;
				// Speed 1 from time 0 restarts the bell swing from its first frame on every call,
				// even if it is already playing.
				bellAnim["FIREDEPARTMENT_Bell"].speed = 1.0f;
				bellAnim.Play();

				// 楽器音再生
				SoundManager sound = SoundManager.GetInstance();
				sound.Play(SoundManager.SE.FIREDEPARTMENT_JINGLE, -1);
			}
			else
			{
				// 停止
				bellAnim.transform.localRotation = Quaternion.identity;
				bellAnim["FIREDEPARTMENT_Bell"].time = 0.0f;
				// Speed 0 at time 0 holds the clip on its first frame after the stop.
				bellAnim["FIREDEPARTMENT_Bell"].speed = 0.0f;
				bellAnim.Stop();
			}
		}
	}

	/// <summary>
	/// 開いている入口か確認（基本は絵梨のみ）
	/// </summary>
	/// <param name="index">移動パラメータ番号</param>
	/// <returns>true(開いている) / false(開いていない)</returns>
	public bool IsActive(int index)
	{
		// Each entry owns bit `index` of m_Used. C# masks the shift count to 0..31, so an index of
		// 32 tests bit 0 again.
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
		// Entry points are stored unturned and corrected for the current facing each time they are
		// read.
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
		// Only the given bits are released, and the character is dropped from the list whether or
		// not it held them.
		m_Used &= ~useFlag;

		// リストから削除
		if(m_CharaList.Contains(chara) == true)
		{
			m_CharaList.Remove(chara);
		}
		
		// 全て使われていない場合は初期化
		if(m_Used == 0)
		{
			// The full reset runs only when the last entry is freed. It also clears both flags and
			// m_Finish, and stops the bell.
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
		// プールの中にキャットジングルが飛び込んでいる
		if(m_CatJingleFlag == true)
		{
			// While the jingle flag is set, no character may claim any entry.
			return null;
		}

		// The character's offset from the station, compared against turn-corrected entry points.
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
			
			cnt[j] = i;		// 入れ替え
			cnt[i] = tmp;			// 入れ替え終了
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

			// Only x and y count and z is ignored. The limit of 4 is a squared distance, so 2
			// units. Entry (1,0) with character (-0.5,1) gives 1.5²+1² = 3.25, which is accepted.
			Vector3 vec1 = vec - charaPos;
			Vector2 vec2 = new Vector2(vec1.x, vec1.y);
			float length = vec2.sqrMagnitude;

			// A free entry that is out of range is skipped, and the scan goes on to the next entry.
			if(length > 4.0F)
			{
				continue;
			}

			// 入口使用
			m_Used |= (bit);

			// パラメータ設定
			RoutineParam param = new RoutineParam();
			// routeParam is read with the entry index, so it must be at least as long as
			// entryPoints.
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

			return CreateParam(CharacterState.Decoparts_FireDepartment, param);
		}

		return null;
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void Update()
	{
		base.Update();
		
		// Whenever the placed object is not fixed, all claims are dropped every frame.
		if (!objManager.IsFixed())
		{
			Clear();
			return;
		}
	}

	/// <summary>
	/// はしごで上がりきった
	/// </summary>
	/// <param name="index">使用した移動パラメータ番号</param>
	public void SetFinish(int index)
	{
		// The index is masked to 0..31 so the shift stays inside an int. An index of 33 marks bit
		// 1.
		m_Finish |= (1 << (index & 31));
	}

	/// <summary>
	/// 全員がはしごを上がり終わっているか
	/// </summary>
	/// <returns>true(上がっている) /false(上がっていない) </returns>
	public bool CheckFinish()
	{
		// This holds only when the finished bits equal the claimed bits exactly. It is also true
		// when nothing is claimed, since both are 0 after Clear.
		if(m_Used == m_Finish)
		{
			return true;
		}
		return false;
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
		public ActionType type;				// 行動種類
		public Vector3[] path;					// 経路
		public int index;						// 移動パラメータ
	}

	/// <summary>
	/// アクションの種類
	/// </summary>
	public enum ActionType
	{
		BELL =0,						// ベルの前
		POLE,							// ポールの前
		GUEST,							// ポールの場所
		NUM,							// 種類数
	}
}
