/*
 * Drives a clock-tower prop that sets every clock face's hour and minute hands from the local
 * system time every fifth frame. When the minute rolls from 59 to 0, it plays one chime per hour
 * on a 12-hour count and then starts a light fade. A tap restarts the tap animations and runs the
 * same light-up and fade-out sequence.
 */
using UnityEngine;
using System.Collections;
using System;

public class ClockTower : DecopartsManager {
    [SerializeField]
    private SoundManager.SE timeSignalSE;
    [SerializeField]
    private float timeSignalInterval = 0f;
    [SerializeField]
    private Animation[] tapAnimations; 
    [SerializeField]
    private exSprite[] illuminameLightLists;
    [SerializeField]
    private float fadeTimer = 4.0f;
    [Serializable]
    class Clock {
        public exSprite minuteHand;
        public exSprite hourHand;
    }
    [SerializeField]
    Clock[] clocks;


    Quaternion eyeRotateLeft, eyeRotateRight;
    int beforeMinute = -1;
    /// <summary>
    /// Both face orientations tilt 30° about X and then yaw ±45°, one for each side of the tower.
    /// </summary>
    void Start() {
        eyeRotateLeft = Quaternion.Euler(30.0f, 0, 0) * Quaternion.Euler(0, -45.0f, 0);
        eyeRotateRight = Quaternion.Euler(30.0f, 0, 0) * Quaternion.Euler(0, 45.0f, 0);
    }

    public override void TapAction()
    {
        base.TapAction();
        if (tapAnimations != null && tapAnimations.Length > 0)
        {
            for(int i = 0; i < tapAnimations.Length; i++)
            {
                // Each animation is stopped first, so a tap always replays it from the start.
                if (tapAnimations[i].isPlaying) tapAnimations[i].Stop();
                tapAnimations[i].Play();
            }
        }
        if (illuminameLightLists != null && illuminameLightLists.Length > 0)
        {
            StartCoroutine(_LightsUp(true, fadeTimer));
        }
    }

    /// <summary>
    /// Lerps the alpha of every light sprite over `time` seconds. A light-up pass then starts a
    /// fade-out pass over `fadeTimer`. During fade-out, the sprites are disabled once the elapsed
    /// time passes time/1.2, which is about 83% of the pass.
    /// </summary>
    IEnumerator _LightsUp(bool lightUp,float time)
    {
        for (float t = time, _t = 0; _t < t; _t += Time.deltaTime)
        {
            for (int i = 0; i < illuminameLightLists.Length; i++)
            {
                if (lightUp)
                {
                    illuminameLightLists[i].color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, _t / t);
                    illuminameLightLists[i].enabled = lightUp;
                }
                else
                {
                    illuminameLightLists[i].color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), _t / t);
                    if (_t > time / 1.2f)
                        illuminameLightLists[i].enabled = lightUp;
                }
            }
            yield return null;
        }
        if (lightUp)
        {
            yield return StartCoroutine(_LightsUp(false, fadeTimer));
        }
        else yield return null;
    }
    Quaternion _CalculateHandRotate(float angle, bool left) {
        return (left ? eyeRotateLeft : eyeRotateRight) * Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));
    }

    void _UpdateClock(float hAngle, float mAngle, Clock clock) {
        // A face whose parent sits left of centre (x < 0) uses the left orientation.
        bool left = clock.hourHand.transform.parent.localPosition.x < 0;

        clock.hourHand.transform.localPosition = Vector3.zero;
        clock.hourHand.transform.localRotation = _CalculateHandRotate(-(hAngle), left);

        clock.minuteHand.transform.localPosition = Vector3.zero;
        clock.minuteHand.transform.localRotation = _CalculateHandRotate(-mAngle, left);
    }
   
    IEnumerator _PlaySE(int count)
    {
        // Hour 0 on the 12-hour count means twelve strikes; at 15:00 hour%12 is 3, so there are
        // three strikes.
        if (count == 0) count = 12;
        for(int i = 0; i < count; i++)
        {
            SoundManager.GetInstance().Play(timeSignalSE,0.8f, Time.frameCount);
            yield return new WaitForSeconds(timeSignalInterval);
        }
        if (illuminameLightLists != null && illuminameLightLists.Length > 0)
        {
            StartCoroutine(_LightsUp(true, timeSignalInterval));
        }
    }
    void _UpdateClock() {
        var time = DateTimeOffset.Now;
        int hour = time.Hour;
        int min = time.Minute;
        int sec = time.Second;
        // The division happens in integers, at 0.5° per minute: 15:30 gives (900+30)/2 = 465°,
        // which is one full turn plus 105°.
        float hAngle = ((hour * 60 + min) / 2);
        // The hand moves 6° per minute plus 0.1° per second: 30 min 15 s gives 180 + 1.5 = 181.5°.
        float mAngle = (min * 6.0f + sec / 10.0f);

        // This only fires when a sampled minute of 59 is followed by a sample reading 0, so the
        // chime plays once per hour.
        if (beforeMinute == 59 && min == 0)
        {
            StartCoroutine( _PlaySE(hour % 12) );
        }
        beforeMinute = min;
        foreach (var clock in clocks) {
            _UpdateClock(hAngle, mAngle, clock);
        }
    }

    protected override void Update()
    {
        base.Update();
        if (Time.frameCount % 5 == 0)
        {
            _UpdateClock();
        }
    }
}
