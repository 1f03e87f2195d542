using UnityEngine;

/// <summary>
/// Boot scene opening: the picture story of the first play and the fall onto the island. Both run
/// on the clock, so BootController can wait on IsPictureStoryPlaying and follow FallingProgress.
/// </summary>
public class Opening : MonoBehaviour
{
	private enum Phase { NONE, STORY_READY, STORY, FALL_READY, FALL }

	[SerializeField]
	private float m_PictureStoryTime = 8f;		// 絵本演出の時間
	[SerializeField]
	private float m_FirstFallTime = 4f;			// 初回起動時の落下時間
	[SerializeField]
	private float m_FallTime = 2.5f;			// 2回目以降の落下時間

	private Phase m_Phase = Phase.NONE;
	private float m_StartTime;
	private float m_Duration;

	public void SetupPictureStory()
	{
		m_Phase = Phase.STORY_READY;
	}

	public void PlayPictureStory()
	{
		Begin(Phase.STORY, m_PictureStoryTime);
	}

	public bool IsPictureStoryPlaying
	{
		get { return m_Phase == Phase.STORY && Progress < 1f; }
	}

	public void SetupFall()
	{
		m_Phase = Phase.FALL_READY;
	}

	public void PlayFall(bool isFirstPlay)
	{
		Begin(Phase.FALL, isFirstPlay ? m_FirstFallTime : m_FallTime);
	}

	public bool IsFalling
	{
		get { return m_Phase == Phase.FALL && Progress < 1f; }
	}

	/// <summary>
	/// 落下の進み具合 (0 to 1); 1 once the fall is over.
	/// </summary>
	public float FallingProgress
	{
		get { return m_Phase == Phase.FALL ? Progress : 0f; }
	}

	private float Progress
	{
		get { return m_Duration <= 0f ? 1f : Mathf.Clamp01((Time.time - m_StartTime) / m_Duration); }
	}

	private void Begin(Phase phase, float duration)
	{
		m_Phase = phase;
		m_StartTime = Time.time;
		m_Duration = duration;
	}
}
