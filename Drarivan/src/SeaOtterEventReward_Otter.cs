/*
 * Drives the otter of the reward decoration as a per-frame state machine. Update dispatches on
 * m_State, and the moving states advance m_Progress in seconds. They place the otter at m_Progress
 * / SPEED along startPath, where 0 is the sleep spot, 0.45 the waiting spot and 1 the far end.
 * PlayMove wakes it from SLEEP, BackMove sends it home from any state, and the other transitions
 * happen by themselves with random timings. UpdateSound plays a step sound on set frames of the
 * shellfish animation.
 */
using UnityEngine;

public class SeaOtterEventReward_Otter : MonoBehaviour
{
  public Vector3[] path;
  public DecoSimplePath startPath;
  public DecoSimplePath swimPath;

  /// <summary>
  /// Seconds for the whole path: progress is capped at SPEED, so going from 0 to 1 takes 5 seconds.
  /// </summary>
  private const float SPEED = 5f;

  private const float SLEEP_POSITION = 0f;
  private const float WAIT_POSITION = 0.45f;
  private const float SWIM_POSITION = 1.0f;

  public enum STATE
  {
    SLEEP,
    WAIT,
    START,
    BACK,
    SWIM1,
    SWIM2, 
    SHELL,
    NUM,
  }
  private STATE m_State;

  private exSpriteAnimation m_OtterSpriteAnim;

  /// <summary>
  /// m_Progress is seconds along startPath; m_Time counts down in WAIT and up in SHELL; m_Count is
  /// the number of swim laps left.
  /// </summary>
  private float m_Progress;
  private float m_Time;
  private int m_Count;

  /// <summary>
  /// Latch so each marked animation frame plays the sound once rather than on every Update spent on
  /// that frame.
  /// </summary>
  private bool m_SoundWait;

  // Use this for initialization
  void Start()
  {
    Clear();
  }

  /// <summary>
  /// Puts the otter to sleep at the start of the path and resets every timer; the paths are
  /// re-initialized before GetPath2 is used.
  /// </summary>
  public void Clear()
  {
    int index = 0;
    m_State = STATE.SLEEP;
    m_Progress = 0f;
    m_Time = 0f;
    m_Count = 0;

    m_SoundWait = false;

    if (startPath != null) startPath.Init();
    if (swimPath != null) swimPath.Init();

    if (m_OtterSpriteAnim == null) m_OtterSpriteAnim = GetComponent<exSpriteAnimation>();

    if (m_State == STATE.SLEEP)
    {
      transform.localPosition = startPath.GetPath2(SLEEP_POSITION, ref index);
    }
    if (m_State == STATE.WAIT)
    {
      transform.localPosition = startPath.GetPath2(WAIT_POSITION, ref index);
    }
  }

  // Update is called once per frame
  void Update()
  {
    switch (m_State)
    {
      case STATE.SLEEP:
        ExecSleep();
        break;
      case STATE.START:
        ExecStart();
        break;
      case STATE.BACK:
        ExecBack();
        break;
      case STATE.WAIT:
        ExecWait();
        break;
      case STATE.SHELL:
        ExecShell();
        break;
      case STATE.SWIM1:
        ExecSwim1();
        break;
      case STATE.SWIM2:
        ExecSwim2();
        break;
    }

    UpdateSound();
  }

  private void UpdateSound()
  {
    // Plays TREAD when the shellfish clip reaches frame 0 or 2; any other frame resets the latch.
    if (m_OtterSpriteAnim != null && m_OtterSpriteAnim.IsPlaying("SEAOTTEREVENTREWARD_Otter_ShellFish"))
    {
      if (m_OtterSpriteAnim.GetCurFrameIndex() == 0) 
      {
        if (!m_SoundWait)
        {
          SoundManager.GetInstance().Play(SoundManager.SE.TREAD, -1);
          m_SoundWait = true;
        }
      }
      else if (m_OtterSpriteAnim.GetCurFrameIndex() == 2) 
      {
        if (!m_SoundWait)
        {
          SoundManager.GetInstance().Play(SoundManager.SE.TREAD, -1);
          m_SoundWait = true;
        }
      }
      else
      {
        m_SoundWait = false;
      }
    }
  }

  private void ExecSleep()
  {
    if (!m_OtterSpriteAnim.IsPlaying("SEAOTTEREVENTREWARD_Otter_Sleep"))
      m_OtterSpriteAnim.Play("SEAOTTEREVENTREWARD_Otter_Sleep");
  }

  private void ExecStart()
  {
    int index = 0;

    if (!m_OtterSpriteAnim.IsPlaying("SEAOTTEREVENTREWARD_Otter_Swim"))
      m_OtterSpriteAnim.Play("SEAOTTEREVENTREWARD_Otter_Swim");

    m_Progress = Mathf.Min(m_Progress + Time.deltaTime, SPEED);
    transform.localPosition = startPath.GetPath2(m_Progress / SPEED, ref index);
    // Reaching 0.45 of the path, 2.25 seconds after leaving the sleep spot, hands over to WAIT.
    if (m_Progress / SPEED >= WAIT_POSITION)
    {
      RequestWait();
    }
  }

  private void RequestWait()
  {
    // The wait lasts a random 1 to 2 seconds.
    m_Time = Random.Range(1f, 2f);
    m_State = STATE.WAIT;
  }

  private void ExecBack()
  {
    int index = 0;

    if (!m_OtterSpriteAnim.IsPlaying("SEAOTTEREVENTREWARD_Otter_Swim"))
      m_OtterSpriteAnim.Play("SEAOTTEREVENTREWARD_Otter_Swim");

    m_Progress = Mathf.Max(m_Progress - Time.deltaTime, SLEEP_POSITION);
    transform.localPosition = startPath.GetPath2(m_Progress / SPEED, ref index);

    // Once back at the start of the path, the otter sleeps again.
    if (m_Progress <= SLEEP_POSITION)
    {
      m_State = STATE.SLEEP;
    }
  }

  private void ExecWait()
  {
    if (!m_OtterSpriteAnim.IsPlaying("SEAOTTEREVENTREWARD_Otter_Wait"))
      m_OtterSpriteAnim.Play("SEAOTTEREVENTREWARD_Otter_Wait");

    m_Time = Mathf.Max(m_Time - Time.deltaTime, 0f);
    if (m_Time <= 0)
    {
      m_Time = 0f;
      // Random.Range(0, 100) yields 0 to 99, so 51 of the 100 values choose SHELL and the rest
      // start one swim lap.
      if (Random.Range(0, 100) <= 50)
      {
        m_State = STATE.SHELL;
      }
      else
      {
        m_Count = 1;
        m_State = STATE.SWIM1;
      }
    }
  }

  private void ExecShell()
  {
    int index = 0;
    float MAX = 5f;

    if (!m_OtterSpriteAnim.IsPlaying("SEAOTTEREVENTREWARD_Otter_ShellFish"))
      m_OtterSpriteAnim.Play("SEAOTTEREVENTREWARD_Otter_ShellFish");

    // m_Time enters SHELL at 0 from WAIT and counts up; after 5 seconds the otter waits again.
    m_Time = Mathf.Min(m_Time + Time.deltaTime, MAX);
    if (m_Time >= MAX)
    {
      m_Time = Random.Range(1f, 2f);
      m_State = STATE.WAIT;
    }
  }

  private void ExecSwim1()
  {
    int index = 0;

    if (!m_OtterSpriteAnim.IsPlaying("SEAOTTEREVENTREWARD_Otter_Swim"))
      m_OtterSpriteAnim.Play("SEAOTTEREVENTREWARD_Otter_Swim");

    m_Progress = Mathf.Min(m_Progress + Time.deltaTime, SPEED);
    transform.localPosition = startPath.GetPath2(m_Progress / SPEED, ref index);
    // From the waiting spot to the far end takes about 0.55 × 5 = 2.75 seconds, after which SWIM2
    // swims back.
    if (m_Progress / SPEED >= SWIM_POSITION)
    {
      m_State = STATE.SWIM2;
    }
  }

  private void ExecSwim2()
  {
    int index = 0;

    if (!m_OtterSpriteAnim.IsPlaying("SEAOTTEREVENTREWARD_Otter_Swim"))
      m_OtterSpriteAnim.Play("SEAOTTEREVENTREWARD_Otter_Swim");

    m_Progress = Mathf.Max(m_Progress - Time.deltaTime, SLEEP_POSITION);
    transform.localPosition = startPath.GetPath2(m_Progress / SPEED, ref index);
    // Back at the waiting spot, one lap is done; since ExecWait sets m_Count to 1, a single lap
    // leads straight to WAIT.
    if (m_Progress / SPEED <= WAIT_POSITION)
    {
      m_Count--;
      if (m_Count <= 0)
      {
        m_Time = Random.Range(1f, 2f);
        m_State = STATE.WAIT;
      }
      else
      {
        m_State = STATE.SWIM1;
      }
    }
  }

  public void PlayMove()
  {
    // Only a sleeping otter starts moving; calls in any other state are ignored.
    if (m_State == STATE.SLEEP)
    {
      m_State = STATE.START;
    }
  }

  public void BackMove()
  {
    m_State = STATE.BACK;
  }

  public bool CheckShellFish() 
  {
    // Reads the animation rather than m_State, so this is true only while the shellfish clip is
    // playing.
    if (m_OtterSpriteAnim != null && m_OtterSpriteAnim.IsPlaying("SEAOTTEREVENTREWARD_Otter_ShellFish"))
    {
      return true;              
    }

    return false;
  }

  public bool CheckSwim()
  {
    if ((m_State == STATE.SWIM1) || (m_State == STATE.SWIM2))
    {
      return true;
    }

    return false;
  }

}
