using UnityEngine;

/// <summary>
/// 拡張した島への坂: a character at one end walks to the other. Enabled only while the grid it sits
/// on is extended.
/// </summary>
public class Slope : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 point;	// 行き先
	}

	[SerializeField]
	private Vector3[] m_EndPoints = new Vector3[2];	// 坂の両端

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EndPoints);
	}

	protected override Param IsUsable(Character chara)
	{
		if (!enabled)
		{
			return null;
		}
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_EndPoints.Length; i++)
		{
			if ((RevisionTurn(m_EndPoints[i]) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.point = TransformPoint(m_EndPoints[(i + 1) % m_EndPoints.Length]);
			return CreateParam(CharacterState.Decoparts_Slope, param);
		}
		return null;
	}
}
