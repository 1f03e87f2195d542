/*
 * Sets up a parade that carries characters as a constellation train and decides which characters
 * may board. Start sets the grid size, departure time and character state on ParadeBase, and gives
 * every seat of every car a running number. IsUsable accepts a character only while the parade is
 * unlocked and in READY. It claims the first free bit in used and passes the entry's index, flag
 * and points to the ConstellationTrain state. GetCarsPosition mirrors a car's x when that car is
 * turned.
 */
using UnityEngine;

public class ConstellationTrain : ParadeBase {
	[SerializeField]
	private Vector3[] m_movePoints;
	
	private readonly int SHIP_SIZE = 2;
	public float AnimeTime = 1.0f;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start()
	{
		// 突入用のキャラクターの配置間隔を指定
		SetGridSize(SHIP_SIZE);
		
		// 発進までの時間を指定
		SetAnimeTime(AnimeTime);
		
		// 突入に登録するスペシャルステート名を指定
		SetCharacterState(CharacterState.Decoparts_ConstellationTrain);

		// Seats are numbered across all cars in order. For example, two cars with three and two
		// seats give numbers 0 to 4.
		int idx = 0;
		for (int i = 0; i < paradeCars.Length; ++i) {
			for (int j = 0; j < paradeCars[i].nyankoPos.Length; ++j) {
				paradeCars[i].SetRideCharaList(null, idx, j);
				++idx;
			}
		}
	}

	/// <summary>
	/// このデコパーツで使用可能かどうかをキャラクター毎に判定
	/// </summary>
	/// <returns>true:使用可, false:使用不可</returns>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (lockFlag) {
			return null;
		}

		if (state != ParadeBase.State.READY) {
			return null;
		}
		
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		
		for (int i = 0; i < entryPoints.Length; ++i){
			Vector3 start = RevisionTurn(entryPoints[i]);
			
			int myFlag = (1 << i);
			
			// 既にキャラクターがこのデコを使用している場合
			if ((myFlag & used) != 0) {
				continue;
			}
			
			// エントリーポイントと自分自身の座標を比較
			float entryDist = (new Vector2(start.x, start.y) - new Vector2(charaPos.x, charaPos.y)).sqrMagnitude;
			// A squared limit of 0.05 on x and y means within about 0.22 units.
			if (entryDist > 0.05f) {
				continue;
			}
			
			// ここまで来たら使用可能
			used |= myFlag;
			
			CharacterState_Decoparts_ConstellationTrain.RoutineParam param = new CharacterState_Decoparts_ConstellationTrain.RoutineParam();
			param.index = i;
			// The bit is handed on so the state can give back exactly this claim.
			param.useFlag = myFlag;
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.movePoints = TransformPoint(m_movePoints);
			param.actionPoint = TransformPoint(actionPoints[i]);
			
			return CreateParam(characterState, param);
		}
		
		return null;
	}
	

	protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos)
	{
		if (parade.IsHTurn()) {
			// Only x is mirrored; y and z are kept.
			pos.x = -pos.x;
		}
		return pos;
	}
}
