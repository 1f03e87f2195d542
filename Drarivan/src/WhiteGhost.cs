using UnityEngine;

/// <summary>
/// おばけ: a pet that comes close gets scared and runs away from it.
/// </summary>
public class WhiteGhost : DecopartsManager
{
	public class RoutineParam
	{
	}

	[SerializeField]
	private float m_ScareDistance = 1.5f;	// この距離まで近づいたら怖がる

	protected override Param IsUsable(Character chara)
	{
		Vector3 v = chara.transform.localPosition - GetCenter();
		if (new Vector2(v.x, v.y).sqrMagnitude > m_ScareDistance * m_ScareDistance)
		{
			return null;
		}
		return CreateParam(CharacterState.Decoparts_WhiteGhost, new RoutineParam());
	}
}
