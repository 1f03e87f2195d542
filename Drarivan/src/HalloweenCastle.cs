using UnityEngine;

/// <summary>
/// ハロウィンのお城: Castle と同じルートと仕掛けで猫が探検する。専用のステートで動き、入場番号は使わない
/// </summary>
public class HalloweenCastle : Castle
{
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		DecopartsManager.Param param = base.IsUsable(chara);
		if (param == null)
		{
			return null;
		}
		// The Halloween state keeps no slot index, so the slot taken by Castle is given back at once.
		SetNotUsingIndex(((RoutineParam)param.param).index);
		return CreateParam(CharacterState.Decoparts_HalloweenCastle, param.param);
	}
}
