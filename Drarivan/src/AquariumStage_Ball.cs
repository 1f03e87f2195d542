/*
 * Each frame the ball's z rotation advances by m_Speed. While the acceleration flag is set, the
 * speed climbs by m_RotateAcc up to m_MaxRotateSpeed; clearing the flag drops it back to
 * m_RotateSpeed. The spin direction flips when the stage is turned. While a sea lion is set, the
 * ball follows its position plus the offset, mirrored by the stage.
 */
using UnityEngine;

/// <summary>
/// 水族館ステージのボール: 飛んでいる間は回り、アシカの鼻の上では勢いよく回る
/// </summary>
public class AquariumStage_Ball : MonoBehaviour
{
	[SerializeField] private float m_RotateSpeed = 90f;		// ふだんの回転速度(度/秒)
	[SerializeField] private float m_RotateAcc = 720f;		// 鼻の上での回転加速度(度/秒^2)
	[SerializeField] private float m_MaxRotateSpeed = 1080f;
	[SerializeField] private Vector3 m_SeaLionOffset = new Vector3(0f, 1f, -0.1f);	// アシカからの位置

	private AquariumStage m_Stage;
	private exSpriteAnimation m_SeaLion;
	private bool m_RotateAccFlag;
	private float m_Speed;
	private float m_Angle;

	public void Init(AquariumStage stage)
	{
		m_Stage = stage;
		Clear();
	}

	public void Clear()
	{
		m_SeaLion = null;
		m_RotateAccFlag = false;
		m_Speed = m_RotateSpeed;
		m_Angle = 0f;
		transform.localRotation = Quaternion.identity;
	}

	public void SetBallRotateAcc(bool acc)
	{
		m_RotateAccFlag = acc;
		if (!acc) {
			m_Speed = m_RotateSpeed;
		}
	}

	// ボールを乗せるアシカ(null で離れる)
	public void SetSeaLion(exSpriteAnimation seaLion)
	{
		m_SeaLion = seaLion;
	}

	void Update()
	{
		if (m_RotateAccFlag) {
			m_Speed = Mathf.Min(m_Speed + m_RotateAcc * Time.deltaTime, m_MaxRotateSpeed);
		}
		// With the defaults, one second of acceleration takes the speed from 90 to 810 degrees a
		// second; the modulo keeps the angle below 360.
		m_Angle = (m_Angle + m_Speed * Time.deltaTime) % 360f;
		transform.localRotation = Quaternion.Euler(0f, 0f, m_Stage != null && m_Stage.IsTurned() ? m_Angle : -m_Angle);
		if (m_SeaLion != null) {
			Vector3 offset = m_SeaLionOffset;
			if (m_Stage != null) {
				offset = m_Stage.RevisionTurn(offset);
			}
			transform.localPosition = m_SeaLion.transform.localPosition + offset;
		}
	}
}
