/*
 * Shows a rod's attack, defence and speed as gauges: under each gauge transform, the first value
 * children are activated and the rest hidden.
 */
using UnityEngine;

/// <summary>
/// 釣竿の能力（攻撃・防御・速さ）の目盛り表示
/// </summary>
public class RodStatus : MonoBehaviour
{
	// 子の数が目盛りの最大、値の数だけ点ける
	[SerializeField] private Transform m_Attack;
	[SerializeField] private Transform m_Deffence;
	[SerializeField] private Transform m_Speed;

	public void Init(FishingRodParam.Param param)
	{
		if (param == null) return;
		_SetGauge(m_Attack, param.TextAttack);
		_SetGauge(m_Deffence, param.TextDeffence);
		_SetGauge(m_Speed, param.TextSpeed);
	}

	void _SetGauge(Transform gauge, int value)
	{
		if (gauge == null) return;
		int i = 0;
		foreach (Transform child in gauge)
		{
			// A value above the child count lights every child, and zero or below lights none.
			child.gameObject.SetActive(i < value);
			i++;
		}
	}
}
