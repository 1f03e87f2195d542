/*
 * Drives flower-clock hands from the system's local time and chimes on the hour. Update calls
 * _UpdateClock on every fifth frame, which reads the time and turns it into hand angles. It starts
 * the chime coroutine when the minute rolls from 59 to 0. It then sets the rotation and scale of
 * both hands on every entry in clocks.
 */
using System;
using System.Collections;
using UnityEngine;

public class FlowerClock : DecopartsManager {

	#region serializedfield
	[SerializeField]
	private SoundManager.SE timeSignalSE;

	[SerializeField]
	private float timeSignalInterval;

	[SerializeField]
	private Clock[] clocks;

	[SerializeField]
	private float m_MaxScale;

	[SerializeField]
	private float m_MinScale;
	#endregion

	#region privatefield
	/// <summary>
	/// Starts at -1 so the first update can never look like a 59-to-0 rollover and ring the chime.
	/// </summary>
	private int beforeMinute = -1;

	private Quaternion eyeRotateLeft;

	private Quaternion eyeRotateRight;
	#endregion

	private void Start()
	{
        eyeRotateLeft = Quaternion.Euler(30f, 0, 0) * Quaternion.Euler(0f, 0f, 0f);
        eyeRotateRight = Quaternion.Euler(30f, 0, 0) * Quaternion.Euler(0f, 0f, 0f);
    }

	private Quaternion _CalculateHandRotate(float angle, bool left)
	{
		return (left ? eyeRotateLeft : eyeRotateRight) * Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f));
	}

	private void _UpdateClockAngle(float hAngle, float mAngle, Clock clock)
	{
        bool left = true;
		
		clock.hourHand.transform.localPosition = Vector3.zero;
		clock.hourHand.transform.localRotation = _CalculateHandRotate(-hAngle, left);

		clock.minuteHand.transform.localPosition = Vector3.zero;
		clock.minuteHand.transform.localRotation = _CalculateHandRotate(-mAngle, left);
	}

	private void _UpdateClockScale(int hour, int minute, Clock clock) 
	{
		#region watch hour
        //hでスケールを与える
        int h = (hour % 12) * 60 + minute;
        // h counts minutes on the 12-hour dial, from 0 to 719. The hour hand's scale grows to its
        // peak at 6:00 and falls back to the minimum by 12:00. For example, 3:00 gives h = 180 and
        // t = 0.5, so the scale is midway between the two.
        if (h == 0)
            clock.hourHand.scale = new Vector2(m_MinScale, m_MinScale);
        else if (h == 360)
            clock.hourHand.scale = new Vector2(m_MaxScale, m_MaxScale);
        else if (h < 360)
        {
            float t = (360f - h) / 360f;
            float scale = Mathf.Lerp(m_MaxScale, m_MinScale, t);
            clock.hourHand.scale = new Vector2(scale,scale);
        }
        else
        {
            // After 6:00 the scale falls back toward the minimum, which it reaches at 12:00.
            float t = (h - 360f) / 360f;
            float scale = Mathf.Lerp(m_MaxScale, m_MinScale, t);
            clock.hourHand.scale = new Vector2(scale, scale);
        }
		#endregion

		#region watch minute
        //mでスケールを与える
        if (minute == 0)
            clock.minuteHand.scale = new Vector2(m_MinScale, m_MinScale);
        else if (minute == 30)
            clock.minuteHand.scale = new Vector2(m_MaxScale, m_MaxScale);
        else if (minute < 30)
        {
            // Same shape for the minute hand within one hour: smallest on the hour and largest at
            // half past. At 15 minutes t = 0.5.
            float t = (30f - minute) / 30f;
            float scale = Mathf.Lerp(m_MaxScale, m_MinScale, t);
            clock.minuteHand.scale = new Vector2(scale, scale);
        }
        else
        {
            float t = (minute - 30f) / 30f;
            float scale = Mathf.Lerp(m_MaxScale, m_MinScale, t);
            clock.minuteHand.scale = new Vector2(scale, scale);
        }
		#endregion
	}

	private IEnumerator _PlaySE(int count)
	{
		// hour % 12 is 0 at midnight and noon, and that case strikes twelve times.
		if (count == 0)
			count = 12;

		for (int i = 0; i < count; i++)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(timeSignalSE, 0.8f, Time.frameCount);
			yield return new WaitForSeconds(timeSignalInterval);
		}
	}

	private void _UpdateClock()
	{
		#region get time
		DateTimeOffset dateTimeOffset = DateTime.Now;
		int hour = dateTimeOffset.Hour;
		int minute = dateTimeOffset.Minute;
		int second = dateTimeOffset.Second;
		#endregion

		#region adjust
		// The hour hand turns half a degree per minute, but the sum is divided as integers, so
		// 3:15 gives 195 / 2 = 97. Afternoon hours give angles past 360, which point the same way
		// as the morning ones. The minute hand turns 6 degrees per minute plus 0.1 per second.
		float hourAngle = (hour * 60 + minute) / 2;
		float minuteAngle = minute * 6 + second / 10f;
		#endregion
		
	
		if (beforeMinute == 59 && minute == 0)
			StartCoroutine(_PlaySE(hour % 12));

		beforeMinute = minute;

		foreach (Clock clock in clocks)
		{
			_UpdateClockAngle(hourAngle, minuteAngle, clock);
			_UpdateClockScale(hour, minute, clock);
		}
	}



	protected override void Update()
	{
		base.Update();
		if (Time.frameCount % 5 == 0)
			_UpdateClock();
	}

	[Serializable]
	private class Clock
	{
		public exSprite minuteHand;
		public exSprite hourHand;
	}
}
