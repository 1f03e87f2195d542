/*
 * DeviceSwitch drives a chain of animated contraptions that characters can enter at fixed entry
 * points. IsUsable claims a free entry point by setting its bit in m_Used and hands the character
 * a RoutineParam; Finish releases that bit later. Once started from outside, the car routine runs
 * the domino routine, which runs the ball routine, which usually runs the rod and elevator
 * routine. The propeller routine is started on its own and is tracked in LateUpdate. EndRoutine
 * plays the chain back in reverse, and Clear restores every transform, flag and coroutine handle
 * to its rest state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeviceSwitch : DecopartsManager
{
	/// <summary>
	/// Values match routeParam entries to entry points. NUM comes after the last real value, so it
	/// equals 3.
	/// </summary>
	public enum ActionType
	{
		IN = 0,
		GUEST1,
		GUEST2,
		NUM,
	}

	/// <summary>
	/// Entry points in device-local space. Index i pairs with routeParam[i] and with bit (1
	/// &lt;&lt; i) of m_Used.
	/// </summary>
	public Vector3[] entryPoints;
    /// <summary>
    /// Read by array index in IsUsable, so it needs at least as many entries as entryPoints.
    /// GetRouteParam searches it by type instead.
    /// </summary>
    public RouteParam[] routeParam;
    public Animation trampoline1Anim;
    public Animation trampoline2Anim;
    public GameObject ballObject;
    public GameObject car1Object;
    public GameObject car2Object;
    public GameObject[] domino1Objects;
    public GameObject[] domino2Objects;
    /// <summary>
    /// Waypoints the ball rolls along. Clear and GetBallPathPos index it, so it needs at least one
    /// point, and x/y/z are interpolated between neighbours.
    /// </summary>
    public Vector3[] ballPath;
    public exSpriteAnimation rodDownAnim;
    public GameObject elevatorObject;
    public GameObject weightObject;
    public GameObject ropeObject;
    public exSpriteAnimation propellerAnim;
    /// <summary>
    /// One position per frame of propellerAnim. LateUpdate indexes it with the current frame, so it
    /// needs an entry for every frame.
    /// </summary>
    public Vector3[] propellerPositions;
    public exSpriteAnimation goalAnim;
    public exSpriteAnimation ropeAnim;
    public Vector3[] failedPositions;

    //-------------------------------------
    private int m_Used = 0;
    private int m_PrevUsed = 0;
    private float m_WaitTime = 0;
    private float m_WaitTimeMax = 0;
    private bool m_LockFlag = false;
    private bool m_FinishFlag = false;
    private bool m_StartFlag = false;
    private List<Character> m_CharaList = new List<Character>(); 
    private bool m_CarComplete = false;
    private bool m_ElevatorComplete = false;
    /// <summary>
    /// -1 while the run is on course. BallRoutine sets 1 when the rod step is skipped, and
    /// EndRoutine picks which parts to reverse from this value.
    /// </summary>
    private int m_ElevatorFailed = -1;
    private Coroutine m_CarCoroutine = null;
    private Coroutine m_DominoCoroutine = null;
    private Coroutine m_BallCoroutine = null;
    private Coroutine m_RodCoroutine = null;
    private Coroutine m_PropellerCoroutine = null;
    private Coroutine m_EndCoroutine = null;
    private Coroutine m_FailedCoroutine = null;
    private Character m_PropellerChara = null;
    /// <summary>
    /// Total x/y length of ballPath, summed once in Awake. GetBallPathPos maps a 0..1 progress onto
    /// it.
    /// </summary>
    private float m_BallDistance = 0f;
    /// <summary>
    /// Rest transforms captured in Awake, before any routine moves the objects. Clear and the
    /// Set*Progress methods return to or interpolate from these.
    /// </summary>
    private Vector3 m_Car1ObjectPos = Vector3.zero;
    private Vector3 m_ElevatorPos = Vector3.zero;
    private Vector3 m_WeightPos = Vector3.zero;
    private Vector3 m_RopeScale = Vector3.one;

    //-------------------------------------
    public bool LockFlag
    {
        get { return m_LockFlag; }
        set { m_LockFlag = value; }
    }

    //-------------------------------------
    public bool FinishFlag
    {
        get { return m_FinishFlag; }
        set { m_FinishFlag = value; }
    }

    //-------------------------------------
    public bool StartFlag
    {
        get { return m_StartFlag; }
        set { m_StartFlag = value; }
    }

    //-------------------------------------
    public bool CarComplete
    {
        get { return m_CarComplete; }
    }

    //-------------------------------------
    public bool ElevatorComplete
    {
        get { return m_ElevatorComplete; }
    }

    //-------------------------------------
    public int ElevatorFailed
    {
        get { return m_ElevatorFailed; }
        set { m_ElevatorFailed = value; }
    }

    //-------------------------------------
    public Character PropellerChara
    {
        get { return m_PropellerChara; }
    }

    //-------------------------------------
    public Vector3 ElevatorPos
    {
        get { return RevisionTurn(m_ElevatorPos); }
    }

    //-------------------------------------
    public Vector3 WeightPos
    {
        get { return RevisionTurn(m_WeightPos); }
    }

    //-------------------------------------
    public Vector3 Car1ObjectPos
    {
        get { return RevisionTurn(m_Car1ObjectPos); }
    }

    //-------------------------------------
    private void Clear()
    {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0;
        m_WaitTimeMax = 0;
        m_CharaList.Clear();
        m_LockFlag = false;
        m_FinishFlag = false;
        m_StartFlag = false;
        m_CarComplete = false;
        m_ElevatorComplete = false;
        m_ElevatorFailed = -1;
        m_PropellerChara = null;

        StopCarCoroutine();
        StopDominoCoroutine();
        StopBallCoroutine();
        StopRodCoroutine();
        StopPropellerCoroutine();
        StopEndCoroutine();
        StopFailedCoroutine();

        if (car1Object != null)
        {
            // Car1ObjectPos and the other stored positions are read through their properties, so
            // the reset honours RevisionTurn.
            car1Object.transform.localPosition = Car1ObjectPos;
        }

        SetActiveCar(true);

        if (ballObject != null)
        {
            // Needs a non-empty ballPath. The ball goes back to the first waypoint with its spin
            // cleared.
            ballObject.transform.localPosition = RevisionTurn(ballPath[0]);
            ballObject.transform.localRotation = Quaternion.identity;
        }

        // Restores the SetActiveDomino(i, false) state across both arrays: every domino1 object
        // shown, every domino2 object hidden.
        for (int i = 0; i < domino1Objects.Length; ++i)
        {
            if (domino1Objects[i] != null)
            {
                domino1Objects[i].SetActive(true);
            }
        }

        for (int i = 0; i < domino2Objects.Length; ++i)
        {
            if (domino2Objects[i] != null)
            {
                domino2Objects[i].SetActive(false);
            }
        }

        if (elevatorObject != null)
        {
            elevatorObject.transform.localPosition = ElevatorPos;
        }

        if (weightObject != null)
        {
            weightObject.transform.localPosition = WeightPos;
        }

        if (ropeObject != null)
        {
            ropeObject.transform.localScale = m_RopeScale;
        }

        PlayRodDownAnim("DEVICESWITCH_Rod_Wait");
        PlayPropellerAnim("DEVICESWITCH_Propeller_Wait");
        PlayGoalAnim("DEVICESWITCH_Goal_Wait");
        PlayRopeAnim("DEVICESWITCH_Rope_Wait");

		StopBGM1();
    }

    //-------------------------------------
    public RouteParam GetRouteParam(ActionType type)
    {
        for (int i = 0; i < routeParam.Length; ++i)
        {
            if (routeParam[i].type == type)
            {
                return routeParam[i];
            }
        }

        return null;
    }

    //-------------------------------------
    public bool IsActive(int index)
    {
        if ((m_Used & (1 << index)) != 0)
        {
            return true;
        }

        return false;
    }

    //-------------------------------------
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    //-------------------------------------
    protected override void Awake()
    {
        base.Awake();

        if (car1Object != null)
        {
            m_Car1ObjectPos = car1Object.transform.localPosition;
        }

        // Uses Vector2.Distance, so z differences do not count. For example, points (0,0), (3,0)
        // and (3,4) give 3 + 4 = 7.
        for (int i = 0; i < ballPath.Length - 1; ++i)
        {
            m_BallDistance += Vector2.Distance(ballPath[i], ballPath[i + 1]);
        }

        if (elevatorObject != null)
        {
            m_ElevatorPos = elevatorObject.transform.localPosition;
        }

        if (weightObject != null)
        {
            m_WeightPos = weightObject.transform.localPosition;
        }

        if (ropeObject != null)
        {
            m_RopeScale = ropeObject.transform.localScale;
        }

        Clear();
        // Queues sound effects through SoundDelayLoad. Basket2Tap, ExplorerTimber and TREAD are
        // the ones played by the routines below.
        SoundDelayLoad(SoundManager.SE.BoatResultRich);
        SoundDelayLoad(SoundManager.SE.Basket2Tap);
        SoundDelayLoad(SoundManager.SE.ExplorerTimber);
        SoundDelayLoad(SoundManager.SE.TREAD);
        SoundDelayLoad(SoundManager.SE.PopUpTap);
        SoundDelayLoad(SoundManager.SE.QuizUncorrect);
    }

    //-------------------------------------
    protected override void OnChangePosition()
    {
        Clear();
    }

    //-------------------------------------
    protected override void OnChangeTurn()
    {
        Clear();
    }

    //-------------------------------------
    public void Finish(int useFlag, Character chara, int index)
    {
        m_Used &= ~useFlag;
        if (m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }
    }

    //-------------------------------------
    protected override Param IsUsable(Character chara)
    {
        if (m_LockFlag == true) return null;

		// Both positions are local, so the comparison is made in the device's local frame relative
		// to its own position.
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int index = i;
			Vector3 entryPos = RevisionTurn(entryPoints[index]);
			int bitFlag = 1 << index;

			// An occupied entry is skipped. The first free entry that is out of range ends the
			// whole search, so later entries are not tried.
			if ((bitFlag & m_Used) != 0)
				continue;

			{

				// Only x/y count. The entry is accepted within 2 units: for example, an offset of
				// (1.5, 1) gives 2.25 + 1 = 3.25 <= 4, so it is accepted.
				float distSqr = (new Vector2((entryPos - charaPos).x, (entryPos - charaPos).y)).sqrMagnitude;
				if (!(distSqr <= 2 * 2))
                {
					break;
                }

                // The bit is claimed before the parameter is built, so a second character checked
                // in the same frame sees this entry as taken.
                m_Used |= bitFlag;

                RoutineParam param = new RoutineParam();
                param.actionType = routeParam[index].type;
                param.index = index;
                param.useFlag = bitFlag;
                // Converts the raw entryPoints value with TransformPoint, not the RevisionTurn
                // result used for the distance test above.
                param.entryPoint = TransformPoint(entryPoints[index]);
                param.param = routeParam[index];

                // Keeps at most one list entry per character, even when the same character takes
                // several entry points.
                if (!m_CharaList.Contains(chara))
                {
                    m_CharaList.Add(chara);
                }

                return CreateParam(CharacterState.Decoparts_DeviceSwitch, param);
            }
        }

        return null;
    }

    //-------------------------------------
    public override void TapAction()
    {
        base.TapAction();
    }

	public void PlayBGM1()
	{
		PlayBGM(true);
	}

	public void StopBGM1()
	{
		StopBGM();
	}

    //-------------------------------------
    protected override void Update()
    {
        // Whenever objManager.IsFixed() reports false, the device is reset on every frame, so no
        // routine can progress until it does.
        base.Update();

        if (!objManager.IsFixed())
        {
            Clear();
            return;
        }
    }

    //-------------------------------------
    public void PlayTrampoline1Anim()
    {
        if (trampoline1Anim != null)
        {
            trampoline1Anim.Play("DEVICESWITCH_Trampoline_Poyo");
        }
    }

    //-------------------------------------
    public void PlayTrampoline2Anim()
    {
        if (trampoline2Anim != null)
        {
            trampoline2Anim.Play("DEVICESWITCH_Trampoline_Poyo");
        }
    }

    //-------------------------------------
    public void SetActiveCar(bool act)
    {
        if (act)
        {
            if (car1Object != null)
            {
                car1Object.SetActive(true);
            }

            if (car2Object != null)
            {
                car2Object.SetActive(false);
            }
        }
        else
        {
            if (car1Object != null)
            {
                car1Object.SetActive(false);
            }

            if (car2Object != null)
            {
                car2Object.SetActive(true);
            }
        }
    }

    //-------------------------------------
    private void StopCarCoroutine()
    {
        if (m_CarCoroutine != null)
        {
            StopCoroutine(m_CarCoroutine);
            m_CarCoroutine = null;
        }
    }

    //-------------------------------------
    public void StartCarCoroutine(Character chara, Vector3 pos)
    {
        StopCarCoroutine();
        m_CarCoroutine = StartCoroutine(CarRoutine(chara, pos));
    }

    //-------------------------------------
    private IEnumerator CarRoutine(Character chara, Vector3 pos)
    {
		bool playFlag = false;
        float time = 0f;
        float max = 2f;
        Vector3 offset = TransformPoint(pos) - car1Object.transform.position;
        // z is zeroed so the character's depth comes only from pos.z inside SetCarProgress.
        offset.z = 0;

        while (time < max)
        {
            time = Mathf.Min(time + Time.deltaTime, max);
            SetCarProgress(time / max, pos, chara, offset);

			// With max = 2 s, CarComplete turns true from 1.2 s on, and the sound fires once on
			// the first frame past 1.8 s.
			if (time / max >= 0.6f)
				m_CarComplete = true;

			if (time / max >= 0.9f)
			{
				if (playFlag == false)
					SoundManager.GetInstance().Play(SoundManager.SE.Basket2Tap);
				playFlag = true;
			}

            yield return null;
        }


		m_CarComplete = true;
        // Continues the chain with the dominoes. The next frame swaps car1 for car2, which
        // SetCarProgress used as the end position.
        StartDominoCoroutine(chara);


        yield return null;

        SetActiveCar(false);


        yield return null;
    }

    //-------------------------------------
    private void StopDominoCoroutine()
    {
        if (m_DominoCoroutine != null)
        {
            StopCoroutine(m_DominoCoroutine);
            m_DominoCoroutine = null;
        }
    }

    //-------------------------------------
    public void StartDominoCoroutine(Character chara)
    {
        StopDominoCoroutine();
        m_DominoCoroutine = StartCoroutine(DominoRoutine(chara));
    }

    //-------------------------------------
    private IEnumerator DominoRoutine(Character chara)
    {
        int count = 0;
        float time = 0f;
        float max = 0.1f;
		bool playFlag = false;

		while (count < domino1Objects.Length)
        {
            time = Mathf.Min(time + Time.deltaTime, max);

            if (time >= max)
            {
				if (playFlag == false)
					SoundManager.GetInstance().Play(SoundManager.SE.ExplorerTimber);
				playFlag = true;
                SetActiveDomino(count, true);
                ++count;
                time = 0f;
            }

            yield return null;
        }

        // When every domino has fallen, the ball routine continues the chain.
        StartBallCoroutine(chara);
    }

    //-------------------------------------
    public void SetActiveDomino(int index, bool act)
    {
        if (act)
        {
            domino1Objects[index].SetActive(false);
            domino2Objects[index].SetActive(true);
        }
        else
        {
            domino1Objects[index].SetActive(true);
            domino2Objects[index].SetActive(false);
        }
    }

    //-------------------------------------
    private void StopBallCoroutine()
    {
        if (m_BallCoroutine != null)
        {
            StopCoroutine(m_BallCoroutine);
            m_BallCoroutine = null;
        }
    }

    //-------------------------------------
    public void StartBallCoroutine(Character chara)
    {
        StopBallCoroutine();
        m_BallCoroutine = StartCoroutine(BallRoutine(chara));
    }

    //-------------------------------------
    private IEnumerator BallRoutine(Character chara)
    {
        float time = 0f;
        float max = 6f;
        RouteParam param = GetRouteParam(ActionType.IN);

        while (time < max)
        {
            time = Mathf.Min(time + Time.deltaTime, max);
            float progress = Tween.easeInOutSine(0, 1, time / max);
            Vector3 pos = GetBallPathPos(progress);
            ballObject.transform.localPosition = pos;

            Vector3 quaAngle = ballObject.transform.localRotation.eulerAngles;
            if (!IsTurned())
            {
                quaAngle.z = quaAngle.z - Time.deltaTime * 300f;
            }
            else
            {
                quaAngle.z = quaAngle.z + Time.deltaTime * 300f;
            }

            ballObject.transform.localRotation = Quaternion.Euler(quaAngle);

            // Runs once: after it fires, either m_RodCoroutine is non-null or m_ElevatorFailed is
            // 1, and either one blocks it afterwards. param.path needs at least 21 points for
            // index 20.
            if (progress >= 0.94f && param != null && m_RodCoroutine == null && m_ElevatorFailed == -1)
            {
                SoundManager.GetInstance().Play(SoundManager.SE.TREAD);

                // Random.Range with ints excludes 100, so values 0..80 start the rod: an 81 in 100
                // chance. Otherwise the run is marked with m_ElevatorFailed = 1.
                if (Random.Range(0, 100) <= 80)//失敗させない
                {
                    StartRodCoroutine(chara, param.path[20]);
                }
                else
                {
                    m_ElevatorFailed = 1;
                }
            }

            yield return null;
        }

        // Same guard after the loop. It acts only if neither outcome was set inside the loop, for
        // example when param was null.
        if (param != null && m_RodCoroutine == null && m_ElevatorFailed == -1)
        {
            if (Random.Range(0, 100) <= 80)//失敗させない
            {
                StartRodCoroutine(chara, param.path[20]);
            }
            else
            {
                m_ElevatorFailed = 1;
            }
        }
    }

    //-------------------------------------
    private Vector3 GetBallPathPos(float per)
    {
        float dist = 0f;
        float curDist = 0f;
        float calcDist = m_BallDistance * per;

        for (int i = 0; i < ballPath.Length - 1; ++i)
        {
            curDist = Vector2.Distance(RevisionTurn(ballPath[i]), RevisionTurn(ballPath[i + 1]));
            if (calcDist <= dist + curDist)
            {
                float ratio = 1f - (dist + curDist - calcDist) / curDist;
                // z is interpolated from the raw waypoints, since Vector2.Lerp drops z.
                float z = (ballPath[i + 1].z - ballPath[i].z) * ratio + ballPath[i].z;
                Vector3 pos = Vector2.Lerp(RevisionTurn(ballPath[i]), RevisionTurn(ballPath[i + 1]), ratio);
                
                pos.z = z;

                return pos;
            }

            dist += curDist;
        }

        // Reached when per pushes past the summed length, for example through float rounding at 1.
        // The ball then sits on the last waypoint.
        return RevisionTurn(ballPath[ballPath.Length - 1]);
    }

    //-------------------------------------
    private void PlayRodDownAnim(string anim)
    {
        if (rodDownAnim != null)
        {
            rodDownAnim.Play(anim);
        }
    }

    //-------------------------------------
    public void PlayRopeAnim(string anim)
    {
        if (ropeAnim != null)
        {
            ropeAnim.Play(anim);
        }
    }

    //-------------------------------------
    public void PlayGoalAnim(string anim)
    {
        if (goalAnim != null)
        {
            goalAnim.Play(anim);
        }
    }

    //-------------------------------------
    public bool CheckGoalAnim(string anim)
    {
        if (goalAnim != null)
        {
            if (goalAnim.IsPlaying(anim))
            {
                return true;
            }
        }

        return false;
    }

    // Rod
    //-------------------------------------
    private void StopRodCoroutine()
    {
        if (m_RodCoroutine != null)
        {
            StopCoroutine(m_RodCoroutine);
            m_RodCoroutine = null;
        }
    }

    //-------------------------------------
    public void StartRodCoroutine(Character chara, Vector3 pos)
    {
        StopRodCoroutine();
        m_RodCoroutine = StartCoroutine(RodRoutine(chara, pos));
    }

    //-------------------------------------
    private IEnumerator RodRoutine(Character chara, Vector3 pos)
    {
        float time = 0f;
        float max = 3f;
        Vector3 offset = Vector3.zero;

        if (elevatorObject != null)
        {
            // Without an elevator the offset stays zero. The offset is taken once, so the
            // character keeps its x/y distance from the elevator while it rises.
            offset = TransformPoint(pos) - elevatorObject.transform.position;
        }
        offset.z = 0;

        PlayRodDownAnim("DEVICESWITCH_Rod_Down");

        yield return new WaitForSeconds(1f);

        while (time < max)
        {
            time = Mathf.Min(time + Time.deltaTime, max);
            SetElevatorProgress(time / max, pos, chara, offset);

            yield return null;
        }

        m_ElevatorComplete = true;

        yield return null;
    }

    // Propeller
    //-------------------------------------
    private void PlayPropellerAnim(string anim)
    {
        if (propellerAnim != null)
        {
            propellerAnim.Play(anim);
        }
    }

    //-------------------------------------
    private void StopPropellerCoroutine()
    {
        if (m_PropellerCoroutine != null)
        {
            StopCoroutine(m_PropellerCoroutine);
            m_PropellerCoroutine = null;
        }
    }

    //-------------------------------------
    public void StartPropellerCoroutine(Character chara, Vector3 pos)
    {
        StopPropellerCoroutine();
        m_PropellerCoroutine = StartCoroutine(PropellerRoutine(chara, pos));
    }

    //-------------------------------------
    private IEnumerator PropellerRoutine(Character chara, Vector3 pos)
    {
        m_PropellerChara = chara;

        PlayPropellerAnim("DEVICESWITCH_Propeller_Roll");

        if (propellerAnim != null)
        {
            while (propellerAnim.IsPlaying("DEVICESWITCH_Propeller_Roll"))
            {
                yield return null;
            }
        }

        m_PropellerChara = null;

        yield return null;
    }

    // End
    //-------------------------------------
    private void StopEndCoroutine()
    {
        if (m_EndCoroutine != null)
        {
            StopCoroutine(m_EndCoroutine);
            m_EndCoroutine = null;
        }
    }

    //-------------------------------------
    public void StartEndCoroutine()
    {
        StopEndCoroutine();
        m_EndCoroutine = StartCoroutine(EndRoutine());
    }

    //-------------------------------------
    private IEnumerator EndRoutine()
    { 
        RouteParam ballParam = GetRouteParam(ActionType.IN);

        // The back animations are played only when the run was not marked failed.
        if (m_ElevatorFailed == -1)
        {
            PlayPropellerAnim("DEVICESWITCH_Propeller_Roll_Back");
            PlayRodDownAnim("DEVICESWITCH_Rod_Down_Back");
            PlayGoalAnim("DEVICESWITCH_Goal_Back");
            PlayRopeAnim("DEVICESWITCH_Rope_Back");

            yield return null;
        }

        float time = 0f;
        float max = 2f;
          
        while (time < max)
        {
            time = Mathf.Min(time + Time.deltaTime, max);

            // Stands dominoes back up in proportion to time. For example, with 10 dominoes at 1 s
            // of 2 s, indices 0..4 are reset.
            for (int i = 0; i < domino1Objects.Length * (time / max); ++i)
            {
                SetActiveDomino(i, false);
            }

            if (m_ElevatorFailed == -1)
            {
                // Progress runs from 1 down to 0, so the elevator, weight and rope ease back to
                // their rest values. With a null character, only the pos argument's z would
                // matter, and it is unused here.
                SetElevatorProgress(1 - (time / max), ballParam.path[19], null, Vector3.zero);
            }

            // The ball and car are reversed for both -1 and 1. Only the elevator part depends on
            // -1.
            if (m_ElevatorFailed == -1 || m_ElevatorFailed == 1)
            {
                SetBallProgress(1 - (time / max));
                SetCarProgress(1 - (time / max), ballParam.path[17], null, Vector3.zero);
            }

            yield return null;
        }

        // A final pass guarantees every domino is reset even if the last frame's proportion
        // stopped short.
        for (int i = 0; i < domino1Objects.Length; ++i)
        {
            SetActiveDomino(i, false);
        }

        yield return new WaitForSeconds(1);

        Clear();
    }

    //-------------------------------------
    void LateUpdate()
    {
        if (m_PropellerChara != null && propellerAnim != null && propellerAnim.IsPlaying("DEVICESWITCH_Propeller_Roll"))
        {
            int index = propellerAnim.GetCurFrameIndex();
            m_PropellerChara.transform.localPosition = TransformPoint(propellerPositions[index]) + new Vector3(0f, 0f, -0.01f + propellerAnim.transform.localPosition.z);
            
            // Frames 0 and 1 use SlideFront facing Right, or Left when turned. Frame 2 uses
            // SlideBack with BackRight, or Back when turned. Frame 3 swaps those two. Later frames
            // only reposition the character.
            if (index == 0)
            {
                m_PropellerChara.PlayLoopAnime(CharaAnime.SlideFront);
                if (!IsTurned())
                {
                    m_PropellerChara.Direction = Character.DIRECTION.Right;
                }
                else
                {
                    m_PropellerChara.Direction = Character.DIRECTION.Left;
                }
            }
            if (index == 1)
            {
                m_PropellerChara.PlayLoopAnime(CharaAnime.SlideFront);
                if (!IsTurned())
                {
                    m_PropellerChara.Direction = Character.DIRECTION.Right;
                }
                else
                {
                    m_PropellerChara.Direction = Character.DIRECTION.Left;
                }
            }
            if (index == 2)
            {
                m_PropellerChara.PlayLoopAnime(CharaAnime.SlideBack);
                if (!IsTurned())
                {
                    m_PropellerChara.Direction = Character.DIRECTION.BackRight;
                }
                else
                {
                    m_PropellerChara.Direction = Character.DIRECTION.Back;
                }
            }
            if (index == 3)
            {
                m_PropellerChara.PlayLoopAnime(CharaAnime.SlideBack);
                if (!IsTurned())
                {
                    m_PropellerChara.Direction = Character.DIRECTION.Back;
                }
                else
                {
                    m_PropellerChara.Direction = Character.DIRECTION.BackRight;
                }
            }
        }
    }

    //-------------------------------------
    // Car
    //-------------------------------------
    private void SetCarProgress(float per, Vector3 pos, Character chara, Vector3 offset)
    {
        float x = 0f;
        Vector3 posX = Vector3.zero;
        SetActiveCar(true);

        if (car2Object != null)
        {
            posX = car2Object.transform.localPosition;
        }

        x = Tween.easeOutCubic(0, 1, per);
        
        if (car1Object != null)
        {
            car1Object.transform.localPosition = Vector3.Lerp(Car1ObjectPos, posX, x);
        }

        if (chara != null)
        {
            // The character follows car1's world position plus the fixed offset, with its depth
            // taken from pos.z.
            chara.transform.position = offset + car1Object.transform.position + new Vector3(0, 0, pos.z);
        }
    }

    //-------------------------------------
    // Elevator
    //-------------------------------------
    private void SetElevatorProgress(float per, Vector3 pos, Character chara, Vector3 offset)
    {
        Vector3 posY = ElevatorPos + Vector3.up * 3.5f;
        Vector3 weightY = WeightPos - Vector3.up * 3.5f;
        float x = Tween.easeOutCubic(0, 1, per);

        if (elevatorObject != null)
        {
            elevatorObject.transform.localPosition = Vector3.Lerp(ElevatorPos, posY, x);
        }

        if (weightObject != null)
        {
            weightObject.transform.localPosition = Vector3.Lerp(WeightPos, weightY, x);
        }

        if (ropeObject != null)
        {
            ropeObject.transform.localScale = Vector3.Lerp(m_RopeScale, new Vector3(1f, 1.5f, 1f), x);
        }

        if (chara != null)
        {
            // Places the character at the elevator plus its offset, nudged 0.01 toward the camera
            // in z.
            chara.transform.position = offset + elevatorObject.transform.position + new Vector3(0, 0, -0.01f);
        }
    }

    //-------------------------------------
    // Ball
    //-------------------------------------
    private void SetBallProgress(float per)
    {
        Vector3 pos = GetBallPathPos(per);

        if (ballObject != null)
        {
            ballObject.transform.localPosition = pos;
        }
    }

    //-------------------------------------
    // Failed
    //-------------------------------------
    private void StopFailedCoroutine()
    {
        if (m_FailedCoroutine != null)
        {
            StopCoroutine(m_FailedCoroutine);
            m_FailedCoroutine = null;
        }
    }

    //-------------------------------------
    public void StartFailedCoroutine(int index)
    {
        StopFailedCoroutine();
        m_FailedCoroutine = StartCoroutine(FailedRoutine(index));
    }

    //-------------------------------------
    private IEnumerator FailedRoutine(int index)
    {
        if (m_ElevatorFailed == 0)
        { 
        }

        if (m_ElevatorFailed == 1)
        {
        }

        yield return null;
    }

    //-------------------------------------
    // クラス
    //-------------------------------------
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public int index;
        public int useFlag;
        public RouteParam param;
    }

    //-------------------------------------
    [System.Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;
        public int index;
    }
}
