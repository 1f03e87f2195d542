/*
 * Gives each entry point of a shop decoration to at most one character, along with the route
 * stored at the same index. m_Used holds one bit per entry. IsUsable sets the bit for the first
 * free entry within reach and records the character in m_CharaList, and Finish clears the given
 * flag and drops the character. Awake, moving, turning, and every Update in which objManager
 * reports the object as not fixed clear all of it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Convenience : DecopartsManager {
	public enum ActionType {
		IN,

		NUM,
	}
	
	[System.Serializable]
	public class RouteParam {
		public ActionType type;
		public Vector3[] path;
		public int index;
	};
	
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Convenience.ActionType actionType;
		public int index;
		public int useFlag;
		public RouteParam param;
	};
	
	public Vector3[] entryPoints;
	/// <summary>
	/// routeParam is indexed like entryPoints, so it needs an element for every entry point.
	/// </summary>
	public RouteParam[] routeParam;

	private int m_Used;
	private int m_PrevUsed;

	private float m_WaitTime;
	private float m_WaitTimeMax;

	private List<Character> m_CharaList = new List<Character>();

	/// <summary>
	/// 作業用のフラグをクリアします。
	/// </summary>
	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;

		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;

		m_CharaList.Clear();
	}

	/// <summary>
	/// 指定したアクションの情報を返します。
	/// </summary>
	public RouteParam GetRouteParam(ActionType type)
	{
		// Returns the first element of that type, or null if none matches.
		for (int i = 0; i < routeParam.Length; ++i) {
			if (routeParam[i].type == type) {
				return routeParam[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 指定したインデックスが使用中なのか返します。
	/// </summary>
	public bool IsActive(int index)
	{
		// True while the bit for index is set in m_Used.
		if ((m_Used & (1 << index)) != 0)
			return true;
		return false;
	}

	/// <summary>
	/// 次のステートで使用するパラメータをVector3配列型で返します。
	/// </summary>
	/// <returns>The entry points.</returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	protected override void Awake()
	{
		base.Awake();
		
		// フラグクリア
		Clear();
	}

	/// <summary>
	/// デコレーションエディタ上で、移動を加えた時に呼ばれます。
	/// </summary>
	protected override void OnChangePosition()
	{
		Clear();
	}
	
	/// <summary>
	/// デコレーションエディタ上で、回転を加えた時に呼ばれます。
	/// </summary>
	protected override void OnChangeTurn()
	{
		Clear();
	}
	
	/// <summary>
	/// ユーザーに終了を知らせます。
	/// </summary>
	/// <param name="useFlag">フラグ。</param>
	public void Finish(int useFlag, Character chara, int index)
	{
			// Clears only the bits in useFlag. The character is removed only if it is listed.
			m_Used &= ~useFlag;
		if (m_CharaList.Contains(chara)) {
			m_CharaList.Remove(chara);
		}
	}

	/// <summary>
	/// 次のキャラが出現するとき、出現位置に、登録済みのデコパーツが存在している場合に呼ばれます。
	/// 利用可能かどうかを判定します。
	/// </summary>
	/// <param name="chara">そのデコパーツに訪れるキャラクター.</param>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i) {
			int index = i;
			Vector3 start = RevisionTurn(entryPoints[index]);

			int myFlag = (1 << index);

			// 既にキャラクターがこのデコを使用している場合
			if ((myFlag & m_Used) != 0) {
				continue;
			}

			// エントリーポイントと自分自身の座標を比較
			float entryDist = (new Vector2(start.x, start.y) - new Vector2(charaPos.x, charaPos.y)).sqrMagnitude;
			// A free entry point that is too far is skipped, and later points are still
			// tried.
			if (entryDist > 4.0f) {
				continue;
			}

			// ここまで来たら使用可能
			m_Used |= myFlag;

			RoutineParam param = new RoutineParam();
			// Reads routeParam[index] directly, so a short array throws here.
			param.actionType = routeParam[index].type;
			param.index = index;
			param.useFlag = myFlag;
			param.entryPoint = TransformPoint(entryPoints[index]);
			param.param = routeParam[index];

			// A character already listed is not added a second time.
			if (!m_CharaList.Contains(chara)) {
				m_CharaList.Add(chara);
			}

			return CreateParam(CharacterState.Decoparts_Convenience, param);
		}
		
		return null;
	}

	public override void TapAction()
	{
		base.TapAction();
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// While the object is not fixed, every frame releases all claims and empties the character
		// list.
		if (!objManager.IsFixed()) {
			Clear();
			return;
		}
	}
}
