/*
 * Switches the ship's door, wave and wake objects between paired states and turns taps into either
 * a request or a small animation. Start shows the closed door and the waves and hides the wake,
 * with no sound. A delayed close runs as a single coroutine kept in m_DoorClose, and OpenDoor
 * cancels it so a pending close cannot undo a later open. When an effect has been set through
 * SetEffect, a tap raises a static flag on GameController instead of animating.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// クルーズ船: 扉の開け閉め、波と航跡の演出、新しいお客さんの演出を持つ。タップで新しいお客さんを迎える
/// </summary>
public class CruiseShip : MonoBehaviour
{
	public Transform DoorPoint;									// 乗り降りする扉の位置
	[SerializeField] private GameObject[] m_OpenDoorObjects = new GameObject[0];
	[SerializeField] private GameObject[] m_CloseDoorObjects = new GameObject[0];
	[SerializeField] private GameObject[] m_WaveObjects = new GameObject[0];		// 停泊中の波
	[SerializeField] private GameObject[] m_ParticleObjects = new GameObject[0];	// 入港中の航跡

	private GameObject m_Effect;								// 新しいお客さんの演出
	private Coroutine m_DoorClose;

	void Start()
	{
		CloseDoor(true);
		SetParticleObj(false);
		SetWaveAct(true);
	}

	/// <summary>
	/// 扉を開ける。mute でなければ扉の音を鳴らす
	/// </summary>
	public void OpenDoor(bool mute)
	{
		// Stopping a pending delayed close keeps it from shutting the door right after this open.
		if (m_DoorClose != null)
		{
			StopCoroutine(m_DoorClose);
			m_DoorClose = null;
		}
		_SetDoor(true);
		if (!mute)
		{
			SoundManager.GetInstance().Play(SoundManager.SE.SHIPDOOR);
		}
	}

	public void CloseDoor(bool mute)
	{
		_SetDoor(false);
		if (!mute)
		{
			SoundManager.GetInstance().Play(SoundManager.SE.SHIPDOOR);
		}
	}

	/// <summary>
	/// time 秒後に扉を閉める
	/// </summary>
	public void AsyncDoorClose(float time)
	{
		if (m_DoorClose != null)
		{
			// Restarting replaces the earlier timer, so only the latest delay counts: calls with 2
			// and then 1 second close the door once, 1 second after the second call.
			StopCoroutine(m_DoorClose);
		}
		m_DoorClose = StartCoroutine(_DoorClose(time));
	}

	IEnumerator _DoorClose(float time)
	{
		yield return new WaitForSeconds(time);
		// Cleared first so that later open and close calls see no pending timer.
		m_DoorClose = null;
		CloseDoor(false);
	}

	void _SetDoor(bool open)
	{
		// The open and closed sets always get opposite states, so only one of them shows.
		foreach (var obj in m_OpenDoorObjects) obj.SetActive(open);
		foreach (var obj in m_CloseDoorObjects) obj.SetActive(!open);
	}

	public void SetWaveAct(bool act)
	{
		foreach (var obj in m_WaveObjects) obj.SetActive(act);
	}

	public void SetParticleObj(bool act)
	{
		foreach (var obj in m_ParticleObjects) obj.SetActive(act);
	}

	/// <summary>
	/// 新しいお客さんの演出。null で外す
	/// </summary>
	public void SetEffect(GameObject effect)
	{
		m_Effect = effect;
	}

	/// <summary>
	/// 新しいお客さんが乗っていればタップで入港演出を頼む。いなければタップアニメーション
	/// </summary>
	public void TapAction()
	{
		// While an effect is set, the tap only raises the static flag and skips the tap animation.
		if (m_Effect != null)
		{
			GameController.TouchCruiseShip = true;
			return;
		}
		Animation anim = GetComponent<Animation>();
		// The animation starts only when the component is idle and has the clip, so repeated taps
		// don't restart it.
		if (anim != null && !anim.isPlaying && anim.GetClip("DecopartsTap") != null)
		{
			anim.Play("DecopartsTap");
		}
	}
}
