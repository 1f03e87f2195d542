using UnityEngine;

/// <summary>
/// A timer placed on a scene object: runs needTime seconds from its start time (GameController.GetNowTime ticks)
/// and calls the completion once, from Update, when the time is up.
/// </summary>
public class CommonTimer : MonoBehaviour
{
	private long m_StartTime;
	private int m_NeedTime;
	private System.Action m_OnComplete;

	public void SetComplete(System.Action onComplete)
	{
		m_OnComplete = onComplete;
	}

	/// <summary>
	/// A start time of 0 means no timer runs.
	/// </summary>
	public void SetSaveData(long startTime, int needTime)
	{
		m_StartTime = startTime;
		m_NeedTime = needTime;
	}

	public void SetNeedTime(int needTime)
	{
		m_NeedTime = needTime;
	}

	public void RequestStart()
	{
		m_StartTime = GameController.GetNowTime();
	}

	public long GetStartTime()
	{
		return m_StartTime;
	}

	public int GetNeedTime()
	{
		return m_NeedTime;
	}

	public bool IsRunning()
	{
		return m_StartTime != 0;
	}

	/// <summary>
	/// Seconds left; -1 while no timer runs.
	/// </summary>
	public long GetDiffTime()
	{
		return IsRunning() ? m_NeedTime - GameController.GetDiffTime(m_StartTime) : -1;
	}

	public void SkipTime()
	{
		if (IsRunning())
		{
			Complete();
		}
	}

	void Update()
	{
		if (IsRunning() && GetDiffTime() <= 0)
		{
			Complete();
		}
	}

	private void Complete()
	{
		m_StartTime = 0;
		if (m_OnComplete != null)
		{
			m_OnComplete();
		}
	}
}
