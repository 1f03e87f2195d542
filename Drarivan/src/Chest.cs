/*
 * Lets characters claim entry points of a chest decoration and records the taken ones in the
 * bitmask m_Used, one bit per entry index. IsUsable picks a free, nearby entry in random order,
 * sets its bit and returns a Decoparts_Chest parameter. Finish clears that bit again. Once no bit
 * is left, Clear resets the state and hides every chest object. Moving or turning the part calls
 * Clear, and so does every frame in which the part is not fixed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chest : DecopartsManager {
	// ユニット間の距離制限
	// 2 * 2 = 4
	private const float ENTRY_DISTANCE_LIMIT_2D_SQR = 2.0f * 2.0f;

	[System.SerializableAttribute]
	public class RouteParam {
		public ActionType type;					// アクションタイプ
		public Vector3[] path;					// 経路
		public int index;						// index
	};

	public enum ActionType {
		SIT,		// 座る

		NUM,
	};

	public Vector3[] entryPoints;
	public RouteParam[] routeParam;
	
	public GameObject[] chestObject;			// チェストオブジェクト

	// プライベート
	private List<Character> m_CharaList = new List<Character>();
	/// <summary>
	/// Bit i is set while entry point i is taken; an int holds bits for entry indexes 0 to 31.
	/// </summary>
	private int m_Used;
	private int m_PrevUsed;
	private float m_WaitTime;
	private float m_WaitTimeMax;						// Duration

	//パラメータの構造体
	public class RoutineParam {
		public Vector3 entryPoint;       		// 近づく地点
		public Vector3 actionPoint;				// 言葉を言う地点
		public ActionType actionType;			// 言葉を言う種類
		public int index;						// index
		public int useFlag;						// フラグ
		public RouteParam param;
	};

	/// <summary>
	/// 管理変数の初期化
	/// </summary>
	void Clear() {
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_CharaList.Clear();
		// Objects shown through SetActiveChest are hidden here, so every reset also clears the
		// visuals.
		for (int i = 0; i < chestObject.Length; ++i) {
			if (chestObject[i] != null) {
				chestObject[i].SetActive( false );
			}
		}
	}

	/// <summary>
	/// アクティブ状態設定
	/// </summary>
	/// <param name="index"></param>
	/// <param name="act"></param>
	public void SetActiveChest( int index, bool act ) {
		if (index < 0 || index >= chestObject.Length) {
			return;
		}
		if (chestObject[index] != null) {
			chestObject[index].SetActive( act );
		}
	}

	/// <summary>
	/// アクティブ取得
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public bool IsActive( int index ) {
		if ((m_Used & (1 << index)) != 0){
			return true;
		}
		return false;
	}

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( entryPoints );
	}

	protected override void Awake() {
		base.Awake();
		Clear();
	}

	//位置の変更通知を受けとる
	protected override void OnChangePosition() {
		Clear();
	}

	//反転の変更通知を受けとる
	protected override void OnChangeTurn() {
		Clear();
	}

	/// <summary>
	/// 最後のアクションに
	/// 外部から終了フラグを貰う
	/// </summary>
	public void Finish( int useFlag, Character chara, int index ) {			// フラグ
		// useFlag is the bit handed out in RoutineParam; clearing a bit that is not set changes
		// nothing.
		m_Used &= ~useFlag;
		if (m_CharaList.Contains( chara )) {
			m_CharaList.Remove( chara );
		}
		if (m_Used == 0) {
			Clear();
		}
	}

	//配置できるかどうか
	protected override Param IsUsable(Character chara) {
		Vector3 pos = chara.transform.localPosition - transform.localPosition;

		//ランダムに使えるかをチェック
		int[] entryArray = new int[entryPoints.Length];
		for (int i = 0; i < entryPoints.Length; ++i) {
			entryArray[i] = i;
		}
		for (int i = 0; i < entryPoints.Length; ++i) {
			int t = Random.Range( 0, entryPoints.Length );
			int tmp = entryArray[t];
			entryArray[t] = entryArray[i];
			entryArray[i] = tmp;
		}

		//ランダム配列から利用可能かをチェックして空いていれば設定
		for (int i = 0; i < entryPoints.Length; ++i) {
			int idx = entryArray[i];// エントリーインデックス
			Vector3 entryPoint = RevisionTurn( entryPoints[idx] );
			int useFlag = (1 << idx); 
			if ((useFlag & m_Used) != 0) {
				continue;
			}
			Vector3 diff = entryPoint - pos;
			// z is ignored here. An offset of (1.5, 1.5, 9) gives 4.5 > 4 and is rejected, while
			// (1, 1, 9) gives 2 and passes.
			if (new Vector2( diff.x, diff.y ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_2D_SQR) {
				continue;
			}
			//使用
			m_Used |= useFlag;
			//引数を作る
			RoutineParam param = new RoutineParam();
			param.actionType = routeParam[idx].type;
			param.index = idx;
			param.useFlag = useFlag;
			param.entryPoint = TransformPoint( entryPoints[idx] );
			param.param = routeParam[idx];

			if(!m_CharaList.Contains( chara )) {
				m_CharaList.Add( chara );
			}
			return CreateParam( CharacterState.Decoparts_Chest, param );
		}
		return null;
	}

	/// <summary>
	/// タップされた時
	/// </summary>
	public override void TapAction() {
		base.TapAction();
	}

	protected override void Update() {
		base.Update();
		// While the part is not fixed, all claims and visuals are dropped on every frame.
		if (!objManager.IsFixed()) {
			Clear();
			return;
		}
	}
}
