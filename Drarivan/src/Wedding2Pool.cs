/*
 * Runs a wedding scene on a placeable piece. Characters claim numbered slots through IsUsable,
 * which records each claim as one bit in m_Used. Update first waits for arrivals, then steps
 * through a state machine; each step advances once the participating characters have reported
 * through AddLockCount. While a character holds the bouquet, LateUpdate keeps the bouquet in its
 * hand, and SetBoquetPosition throws it to a randomly drawn guest. Petals, doves and a heart
 * animation are started at given points of the ceremony. Clear returns all shared state and
 * effects to idle; it runs on Awake, on a move or turn, every frame while the piece is not fixed,
 * and when the last slot is released.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Extends DecopartsManager and overrides Awake, Update, IsUsable, GetEntryPoints, TapAction,
/// OnChangePosition and OnChangeTurn; RevisionTurn, TransformPoint, IsTurned, CreateParam and
/// objManager are used here without being declared in this class.
/// </summary>
public class Wedding2Pool : DecopartsManager
{
	/// <summary>
	/// The numeric values double as slot indices: IsUsable and ExecPose treat slots 3 to 6 as the
	/// bouquet slots, and EmitParticle maps these values to petal coroutine slots, so entryPoints
	/// and routeParam must follow this order.
	/// </summary>
	public enum ActionType
    {
        PRIEST = 0,
        MEN,
        MAN,
        BOUQUET_FRONT1,
        BOUQUET_BACK1,
        BOUQUET_FRONT2,
        BOUQUET_BACK2,
        GUEST_FRONT1,
        GUEST_BACK1,
        GUEST_FRONT2,
        GUEST_BACK2,
        NUM
    }

    /// <summary>
    /// The order matters beyond Update: IsStateOver compares numeric values, so FINISH and FAILED
    /// count as past every ceremony step.
    /// </summary>
    public enum STATE
    {
        WAIT = 0,
        START,
        POSE,
        WALK_WAIT,      // 着弾前待機
        WALK2,          // 着弾前アクション
        THROWWAIT,      // 投げ待機
        THROW1,         // 投げ受け取り（新郎新婦）
        THROW2,         // 投げ受け取り（招待客）
        GLAD,           // ハトふれ前（新郎新婦）
        BRAVO,          // ハトふれ前（招待客）
        FINISH,         // 終了

        FAILED,         // 失敗処理
        NUM
    }

    /// <summary>
    /// Slot positions relative to the piece; slot i owns bit i of m_Used, and the array length is
    /// also the count that lets ExecWait start before the timer runs out.
    /// </summary>
    public Vector3[] entryPoints;
	/// <summary>
	/// Read by slot index in IsUsable, so it needs at least as many entries as entryPoints;
	/// GetRouteParam instead searches it by type.
	/// </summary>
	public RouteParam[] routeParam;
	public GameObject petalFrontParticle;
    public GameObject petalBackParticle;

    public Animation heartAnim;
    public GameObject boquetObj;
    public GameObject boquetSprite;
    public exSprite[] pigeonSprites;
    public GameObject heartRoot;

    /// <summary>
    /// Bitmask of occupied slots, set in IsUsable and cleared bit by bit in Finish; zero means the
    /// piece is idle.
    /// </summary>
    private int m_Used = 0;
    private int m_PrevUsed = 0;

    /// <summary>
    /// Seconds left before the ceremony decides between START and FAILED; it counts down only while
    /// at least one character is registered.
    /// </summary>
    private float m_WaitTime = 0.0f;
    private float m_WaitTimeMax = 0.0f;

    /// <summary>
    /// Set once the ceremony has been decided; IsUsable refuses every character until Clear resets
    /// it.
    /// </summary>
    private bool m_IsLock = false;

    private STATE m_State = STATE.WAIT;
    /// <summary>
    /// Raised from outside through AddStartLockCount; ExecWait compares it with the previous value
    /// to spot new arrivals and needs at least 3 to start.
    /// </summary>
    private int m_StartLockCount = 0;
    private int m_PrevStartLockCount = 0;

    /// <summary>
    /// The character currently holding the bouquet; while set, LateUpdate moves the bouquet to its
    /// hand each frame.
    /// </summary>
    private Character m_BoquetChara = null;
    private bool m_ThrowBoquet = false;

    private Coroutine m_BoquetThrowCoroutine = null;

    /// <summary>
    /// Reports collected for the current step; each Exec method compares it with its threshold and
    /// sets it back to 0 when it advances.
    /// </summary>
    private int m_LockCount = 0;

    /// <summary>
    /// Full flight time of the throw in seconds, shared by BouquetThrowRoutine and
    /// CheckBoquetThrow.
    /// </summary>
    private float m_BoquetTimeLength = 3.0f;

    /// <summary>
    /// Elapsed flight time, written only by BouquetThrowRoutine and Clear.
    /// </summary>
    private float m_BoquetTime = 0.0f;

    /// <summary>
    /// Characters holding at least one slot, without duplicates; Finish removes them.
    /// </summary>
    private List<Character> m_CharaList = new List<Character>();

    /// <summary>
    /// Four instances of each kind are built in Awake, indexed 0 to 3 by EmitParticle.
    /// </summary>
    private List<Wedding2Pool_PetalParticle> m_PetalFrontList = new List<Wedding2Pool_PetalParticle>();
    private List<Wedding2Pool_PetalParticle> m_PetalBackList = new List<Wedding2Pool_PetalParticle>();

    /// <summary>
    /// Candidates to catch the bouquet, added for slots 3 to 6 in IsUsable; Finish leaves them in
    /// place, and only Clear empties the list.
    /// </summary>
    private List<BoquetParam> m_GetBoquetList = new List<BoquetParam>();

    /// <summary>
    /// Number of occupied bouquet slots, counted on leaving POSE; it raises the report threshold of
    /// most later steps.
    /// </summary>
    private int m_BoquetActiveCount = 0;

    /// <summary>
    /// Dove start positions taken in Awake, so Clear can put the doves back after a flight.
    /// </summary>
    private Vector3[] m_PigeonPosition;

    /// <summary>
    /// Handles kept so Clear can stop a delayed petal emit before it fires.
    /// </summary>
    private Coroutine[] m_PetalFrontCoroutine = new Coroutine[4];
    private Coroutine[] m_PetalBackCoroutine = new Coroutine[4];

    private Coroutine[] m_PigeonCoroutine = new Coroutine[4];

    /// <summary>
    /// The catcher drawn by LotteryBoquetChara, or null before the draw or when no candidate
    /// exists.
    /// </summary>
    private BoquetParam m_GetBoquetChara = null;

    /// <summary>
    /// Filled by IsUsable for the MEN and MAN slots; PlayHeartAnim places the heart between these
    /// two characters.
    /// </summary>
    private Character m_MenCharacter = null;
    private Character m_ManCharacter = null;

    /// <summary>
    /// Handed to the character through CreateParam; useFlag is the bit the character gives back to
    /// Finish.
    /// </summary>
    public class RoutineParam
    {
        public int index;
        public int useFlag = 0;
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public RouteParam param;
    }

    /// <summary>
    /// Pairs a bouquet candidate with the slot it claimed.
    /// </summary>
    public class BoquetParam
    {
        public int index;
        public Character chara;
    }

    /// <summary>
    /// Serializable so Unity can show and store it in the inspector as part of the routeParam
    /// array.
    /// </summary>
    [System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
        public int index; //emitする順番
    };

    /// <summary>
    /// Resets every field, stops every coroutine this class started, hides the heart, bouquet and
    /// doves, and puts the petal drift back in line with the current turn.
    /// </summary>
    private void Clear()
    {
        m_Used = 0;
        m_PrevUsed = 0;

        // The same 10 seconds that ExecWait restores on each new arrival.
        m_WaitTime = 10.0f;
        m_WaitTimeMax = 0.0f;

        m_CharaList.Clear();

        if (heartAnim != null)
        {
            heartAnim.Stop();
            // FindChild expects a child named "Heart" under the animation; a missing child throws
            // here.
            heartAnim.transform.FindChild("Heart").gameObject.SetActive(false);
        }

        // Hides the bouquet; it only shows again once SetBoquetPosition runs for a holder.
        SetBoquetActive(false);

        m_IsLock = false;
        m_State = STATE.WAIT;

        m_StartLockCount = 0;
        m_PrevStartLockCount = 0;

        m_BoquetChara = null;
        m_ThrowBoquet = false;

        m_LockCount = 0;

        m_BoquetTime = 0.0f;
        m_BoquetTimeLength = 3.0f;

        m_BoquetActiveCount = 0;
        m_GetBoquetChara = null;

        m_MenCharacter = null;
        m_ManCharacter = null;

        m_GetBoquetList.Clear();
        // Stopping the pending petal coroutines keeps a delayed emit from firing after the reset.
        for (int i = 0; i < m_PetalFrontCoroutine.Length; i++)
        {
            if (m_PetalFrontCoroutine[i] != null)
            {
                StopCoroutine(m_PetalFrontCoroutine[i]);
                m_PetalFrontCoroutine[i] = null;
            }
        }
        for (int i = 0; i < m_PetalBackCoroutine.Length; i++)
        {
            if (m_PetalBackCoroutine[i] != null)
            {
                StopCoroutine(m_PetalBackCoroutine[i]);
                m_PetalBackCoroutine[i] = null;
            }
        }
        // Clear also runs from OnChangeTurn, so this is where a turn reaches the drift direction
        // of the petals.
        for (int i = 0; i < m_PetalFrontList.Count; i++)
        {
            UpdateParticle(m_PetalFrontList[i].orageParticle, true);
            UpdateParticle(m_PetalFrontList[i].pinkParticle, true);
        }
        for (int i = 0; i < m_PetalBackList.Count; i++)
        {
            UpdateParticle(m_PetalBackList[i].orageParticle, false);
            UpdateParticle(m_PetalBackList[i].pinkParticle, false);
        }
        if (m_BoquetThrowCoroutine != null)
        {
            StopCoroutine(m_BoquetThrowCoroutine);
            m_BoquetThrowCoroutine = null;
        }
        // Unlike StartPigeon, this loop skips empty sprite entries.
        for (int i = 0; i < pigeonSprites.Length; i++)
        {

            if (pigeonSprites[i] != null)
            {
                pigeonSprites[i].gameObject.SetActive(false);
                pigeonSprites[i].color = Color.white;
                // Restores the position saved in Awake, mirrored in x when the piece is turned, so
                // the doves can fly again.
                pigeonSprites[i].transform.localPosition = m_PigeonPosition[i];
                if (IsTurned())
                {
                    pigeonSprites[i].transform.localPosition = SetVectorX(pigeonSprites[i].transform.localPosition, m_PigeonPosition[i].x * -1);
                }
            }
        }
        // A stopped flight is not resumed; the next StartPigeon starts again from the position
        // restored above.
        for (int i = 0; i < m_PigeonCoroutine.Length; i++)
        {
            if (m_PigeonCoroutine[i] != null)
            {
                StopCoroutine(m_PigeonCoroutine[i]);
                m_PigeonCoroutine[i] = null;

                pigeonSprites[i].gameObject.SetActive(false);
            }
        }

        // Reloads the ceremony sound and stops the music with every reset.
        SoundDelayLoad(SoundManager.SE.ChurchHouse);
        StopBGM2();
    }

    /// <summary>
    /// Public wrapper so other code can start the base class music with the argument true.
    /// </summary>
    public void PlayBGM2()
    {
        PlayBGM(true);
    }

    public void StopBGM2()
    {
        StopBGM();
    }

    /// <summary>
    /// Vector3 is a struct and transform.localPosition returns a copy, so a single axis is changed
    /// on a copy and the whole vector is assigned back.
    /// </summary>
    private Vector3 SetVectorX(Vector3 vec, float val)
    {
        Vector3 temp = vec;
        temp.x = val;
        return temp;
    }

    private Vector3 SetVectorZ(Vector3 vec, float val)
    {
        Vector3 temp = vec;
        temp.z = val;
        return temp;
    }

    /// <summary>
    /// Forces the sign of the x velocity while keeping its size. Example: localVelocity.x of -2 on
    /// a front emitter of an unturned piece becomes +2, and its rndVelocity.x becomes negative; a
    /// back emitter gets the opposite signs. A null emitter is ignored.
    /// </summary>
    private void UpdateParticle(ParticleEmitter particle, bool front)
    {
        if (particle == null)
        {
            return;
        }
        float speedX;
        float rndSpeedX;

        speedX = Mathf.Abs(particle.localVelocity.x);
        rndSpeedX = Mathf.Abs(particle.rndVelocity.x);

        // Front and back petals drift in opposite x directions, and turning swaps them. Taking
        // absolute values first makes repeated calls give the same result.
        if (!IsTurned())
        {
            if (front)
            {
                particle.localVelocity = SetVectorX(particle.localVelocity, speedX);
                particle.rndVelocity = SetVectorX(particle.rndVelocity, rndSpeedX * -1);
            }
            else
            {
                particle.localVelocity = SetVectorX(particle.localVelocity, speedX * -1);
                particle.rndVelocity = SetVectorX(particle.rndVelocity, rndSpeedX);
            }
        }
        else
        {
            if (front)
            {
                particle.localVelocity = SetVectorX(particle.localVelocity, speedX * -1);
                particle.rndVelocity = SetVectorX(particle.rndVelocity, rndSpeedX);
            }
            else
            {
                particle.localVelocity = SetVectorX(particle.localVelocity, speedX);
                particle.rndVelocity = SetVectorX(particle.rndVelocity, rndSpeedX * -1);
            }
        }

    }

    /// <summary>
    /// Plays the heart animation, places the heart relative to the piece and plays the ceremony
    /// sound. Example: MAN at (2,0), MEN at (4,0) and the piece at (1,0) give a midpoint of (3,0),
    /// which is (2,0) relative to the piece and (2,1.2) once raised.
    /// </summary>
    public void PlayHeartAnim()
    {
        if (heartAnim != null)
        {
            heartAnim.Play();
        }

        if(heartRoot != null)
        {
            Vector3 temp = Vector3.zero;
            if(m_ManCharacter != null && m_MenCharacter != null)
            {
                temp = Vector3.Lerp(m_ManCharacter.transform.localPosition,
                    m_MenCharacter.transform.localPosition, 0.5f) - transform.localPosition;
                // The heart floats 1.2 units above the midpoint of the couple, keeping its own
                // depth; with either partner missing it sits at the piece's origin.
                temp.y += 1.2f;
                temp.z = heartRoot.transform.localPosition.z;
            }
            heartRoot.transform.localPosition = temp;
        }

        // Passed -1, the same value used for every play of this sound here.
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ChurchHouse, -1);
    }

	/// <summary>
	/// Linear scan that returns the first entry with a matching type, or null when none matches.
	/// </summary>
	public RouteParam GetRouteParam(ActionType type)
	{
		for(int i = 0; i < routeParam.Length; i++)
		{
			if(routeParam[i].type == type)
			{
				return routeParam[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Bit test on m_Used. Example: index 4 checks mask 16, which is set only while slot 4 is
	/// occupied.
	/// </summary>
	public bool IsActive(int index)
	{
		if((m_Used & (1 << index)) != 0x00)
			return true;

		return false;
	}

	/// <summary>
	/// Uses the same turn correction that IsUsable applies to each point for its distance check.
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	// Awake is called when the script instance is being loaded.
	protected override void Awake()
	{
		// The base setup runs before the effects are built and before Clear reads IsTurned.
		base.Awake();

        // パーティクルオブジェクトを作成
        for (int i = 0; i < 4; i++)
        {
            // Four copies of each kind, matching the four coroutine slots; a copy without a
            // Wedding2Pool_PetalParticle component stays parented but is not listed, so a list can
            // end up shorter than four.
            if (petalFrontParticle != null)
            {
                Wedding2Pool_PetalParticle particle = null;
                GameObject petalObject = Instantiate(petalFrontParticle);
                if (petalObject != null)
                {
                    // The copy is parented first, so the zero position is relative to the piece.
                    petalObject.transform.parent = transform;
                    petalObject.transform.localPosition = Vector3.zero;
                    particle = petalObject.GetComponent<Wedding2Pool_PetalParticle>();
                }
                if (particle != null)
                {
                    m_PetalFrontList.Add(particle);
                }
            }

            if (petalBackParticle != null)
            {
                Wedding2Pool_PetalParticle particle = null;
                GameObject petalObject = Instantiate(petalBackParticle);
                if (petalObject != null)
                {
                    petalObject.transform.parent = transform;
                    petalObject.transform.localPosition = Vector3.zero;
                    particle = petalObject.GetComponent<Wedding2Pool_PetalParticle>();
                }
                if (particle != null)
                {
                    m_PetalBackList.Add(particle);
                }
            }
        }

        // Positions must be saved before Clear, which reads them back.
        m_PigeonPosition = new Vector3[pigeonSprites.Length];
        for (int i = 0; i < pigeonSprites.Length; i++)
        {
            if (pigeonSprites[i] != null)
            {
                m_PigeonPosition[i] = pigeonSprites[i].transform.localPosition;
            }
        }

        // Runs last, so the dove positions saved above already exist and the piece starts idle.
        Clear();
	}
    /// <summary>
    /// Moving the piece drops any ceremony in progress and releases every slot.
    /// </summary>
    protected override void OnChangePosition()
    {
        Clear();
    }

    /// <summary>
    /// Turning also resets, which is how the mirrored petal drift and dove positions take effect.
    /// </summary>
    protected override void OnChangeTurn()
    {
        Clear();
    }

    /// <summary>
    /// Called with the bit a character received in its RoutineParam. Example: useFlag 4 with m_Used
    /// 6 leaves 2, so no reset yet.
    /// </summary>
    public void Finish(int useFlag, Character chara, int index)
    {
        // Releasing a slot clears only its own bit; the whole piece resets once the last bit is
        // gone, which also stops every running effect.
        m_Used &= ~useFlag;

        if (m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }

        if (m_Used == 0)
        {
            Clear();
        }
    }

    /// <summary>
    /// Returns null while locked; otherwise it tries the slots in order and hands the first
    /// suitable one to the character as a RoutineParam.
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        if (m_IsLock)
        {
            return null;
        }
        Vector3 hitPosition = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < entryPoints.Length; i++)
        {
            int index = i;
            Vector3 entryPoint = RevisionTurn(entryPoints[index]);

            //登が使用中なら可能か判定する
            int useFlag = 1 << index;
            if ((useFlag & m_Used) != 0x00)
                continue;
            // Example: entry (1,0) and character at (0,1.5) give a difference of (1,-1.5) and a
            // squared distance of 3.25, which is within the limit of 4.
            Vector3 diffEntry = entryPoint - hitPosition;
            // Distance is measured in x/y only; z is ignored so depth layering never blocks an
            // entry.
            float dis = new Vector2(diffEntry.x, (entryPoint - hitPosition).y).sqrMagnitude;
            // The loop breaks rather than continues, so once the first free slot is farther than 2
            // units (squared distance 4) no later slot is tried; slot order therefore decides who
            // gets placed.
            if (dis > 4.0f)
                break;

            // The bit is claimed before the parameter is built, so a second character can never
            // receive the same slot.
            m_Used |= useFlag;
            RoutineParam param = new RoutineParam();
            param.actionType = routeParam[index].type;
            param.index = index;
            param.useFlag = useFlag;
            // The stored entry point uses the raw array value through TransformPoint, while the
            // distance check above uses the turn-corrected value.
            param.entryPoint = TransformPoint(entryPoints[index]);
            param.param = routeParam [index];

            // A character that claims a second slot is still listed once.
            if (!m_CharaList.Contains(chara))
            {
                m_CharaList.Add(chara);
            }

            // Indices 3 to 6 match BOUQUET_FRONT1..BOUQUET_BACK2 in ActionType; only characters in
            // those slots can be picked to catch the bouquet.
            if (index == 3 || index == 4 || index == 5 || index == 6)
            {
                BoquetParam boquetParam = new BoquetParam();
                boquetParam.chara = chara;
                boquetParam.index = index;
                m_GetBoquetList.Add(boquetParam);
            }

            // A later claim on the MAN or MEN slot replaces the stored character.
            if (param.actionType == ActionType.MAN)
            {
                m_ManCharacter = chara;
            }

            if (param.actionType == ActionType.MEN)
            {
                m_MenCharacter = chara;
            }

            return CreateParam(CharacterState.Decoparts_Wedding2Pool, param);
        }

        return null;
    }

    public override void TapAction()
    {
        base.TapAction();
    }

    // Update is called once per frame
    protected override void Update()
    {
        // The base update runs even while the piece is being moved.
        base.Update();

        // While the piece is being moved or placed, everything resets every frame.
        if (!objManager.IsFixed())
        {
            Clear();
            return;
        }

        // FINISH and FAILED have no case, so the machine idles there until Clear runs.
        switch (m_State)
        {
            case STATE.WAIT:
                {
                    ExecWait();
                    break;
                }
            case STATE.START:
                {
                    ExecStart();
                    break;
                }
            case STATE.POSE:
                {
                    ExecPose();
                    break;
                }
            case STATE.WALK_WAIT:
                {
                    ExecWalkWait();
                    break;
                }
            case STATE.WALK2:
                {
                    ExecWalk2();
                    break;
                }
            case STATE.THROWWAIT:
                {
                    ExecThrowWait();
                    break;
                }
            case STATE.THROW1:
                {
                    ExecThrow1();
                    break;
                }
            case STATE.THROW2:
                {
                    ExecThrow2();
                    break;
                }
            case STATE.GLAD:
                {
                    ExecGlad();
                    break;
                }
            case STATE.BRAVO:
                {
                    ExecBravo();
                    break;
                }
        }
    }

    /// <summary>
    /// Unity calls LateUpdate after every Update of the frame, so the bouquet uses the holder's
    /// position and animation frame for that frame.
    /// </summary>
    void LateUpdate()
    {
        if (m_BoquetChara != null)
        {
            SetBoquetPosition(m_BoquetChara);
        }
    }

    /// <summary>
    /// Cleared again only by Clear.
    /// </summary>
    public void SetLock(bool act)
    {
        m_IsLock = act;
    }

    /// <summary>
    /// Each call restarts the countdown in ExecWait and counts toward the 3 needed to start.
    /// </summary>
    public void AddStartLockCount(int add = 1)
    {
        m_StartLockCount += add;
    }

    public int GetStartLockCount()
    {
        return m_StartLockCount;
    }

    /// <summary>
    /// Reports collected for the current step of the state machine.
    /// </summary>
    public void AddLockCount(int add = 1)
    {
        m_LockCount += add;
    }

    public bool IsState(STATE state)
    {
        if (m_State == state)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Example: IsStateOver(THROW1) is true in THROW1, THROW2, GLAD, BRAVO, FINISH and FAILED.
    /// </summary>
    public bool IsStateOver(STATE state)
    {
        if (m_State >= state)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Example with 5 entry points: if 3 have registered when the 10 seconds run out, the state
    /// goes to START; with 2 it goes to FAILED; if all 5 register, it starts at once.
    /// </summary>
    private void ExecWait()
    {
        if (m_PrevStartLockCount != m_StartLockCount)
        {
            // Each new arrival restarts the 10 second countdown, so a steady stream of characters
            // keeps the ceremony from starting.
            m_WaitTime = 10.0f;

            m_PrevStartLockCount = m_StartLockCount;
        }
        if (m_CharaList.Count > 0)
        {
            m_WaitTime -= Time.deltaTime;
            // The ceremony triggers either after the wait runs out or when every entry point has
            // registered. With fewer than 3 registered it goes to FAILED, which Update never
            // handles, so the piece stays locked until Finish empties m_Used and Clear runs.
            if (m_WaitTime <= 0.0f || m_StartLockCount >= entryPoints.Length)
            {
                m_WaitTime = 0.0f;
                SetLock(true);
                if (m_StartLockCount >= 3)
                {
                    m_State = STATE.START;
                }
                else
                {
                    m_State = STATE.FAILED;
                }
            }
        }
    }

    private void ExecStart()
    {
        // The state steps advance on counts added by the participating characters: 2 for the
        // couple alone, or 2 plus the bouquet slot count where the guests also take part. Each
        // step resets the count to 0, so a late report carries into the next step.
        if (m_LockCount >= 2)
        {
            m_LockCount = 0;
            m_State = STATE.POSE;
        }
    }

    /// <summary>
    /// Example: with slots 3 and 5 occupied, m_BoquetActiveCount becomes 2, and the steps that add
    /// it then need 4 reports.
    /// </summary>
    private void ExecPose()
    {
        if (m_LockCount >= 2)
        {
            for (int i = (int)ActionType.BOUQUET_FRONT1; i <= (int)ActionType.BOUQUET_BACK2; i++)
            {
                if (IsActive(i))
                {
                    // Counted once, on leaving POSE; later steps wait for this many extra reports.
                    // m_BoquetActiveCount is zeroed only in Clear.
                    m_BoquetActiveCount += 1;
                }
            }
            m_LockCount = 0;
            m_State = STATE.WALK_WAIT;
        }
    }

    private void ExecWalkWait()
    {
        if (m_LockCount >= 2 + m_BoquetActiveCount)
        {
            m_LockCount = 0;
            m_State = STATE.WALK2;
            
        }
    }

    /// <summary>
    /// Needs only the two base reports, without the bouquet-slot count that the neighbouring steps
    /// add.
    /// </summary>
    private void ExecWalk2()
    {
        if (m_LockCount >= 2)
        {
            m_LockCount = 0;
            m_State = STATE.THROWWAIT;
        }
    }

    private void ExecThrowWait()
    {
        if (m_LockCount >= 2 + m_BoquetActiveCount)
        {
            m_LockCount = 0;
            m_State = STATE.THROW1;
        }
    }

    private void ExecThrow1()
    {
        if (m_LockCount >= 2 + m_BoquetActiveCount)
        {
            m_LockCount = 0;
            m_State = STATE.THROW2;
        }
    }

    private void ExecThrow2()
    {
        if (m_LockCount >= 2 + m_BoquetActiveCount)
        {
            // Doves are released as the couple and bouquet guests finish the second throw step,
            // before GLAD.
            StartPigeon();

            m_LockCount = 0;
            m_State = STATE.GLAD;
        }
    }

    private void ExecGlad()
    {
        if (m_LockCount >= 2 + m_BoquetActiveCount)
        {
            m_LockCount = 0;
            m_State = STATE.BRAVO;
        }
    }

    private void ExecBravo()
    {
        if (m_LockCount >= 2 + m_BoquetActiveCount)
        {
            m_LockCount = 0;
            m_State = STATE.FINISH;
        }
    }

    /// <summary>
    /// index must be below the number of petal instances Awake managed to build.
    /// </summary>
    private void EmitPetalFront(int index, Vector3 pos)
    {
        m_PetalFrontList[index].Emit(pos);
    }

    private void EmitPetalBack(int index, Vector3 pos)
    {
        m_PetalBackList[index].Emit(pos);
    }

    /// <summary>
    /// The position is made relative to the piece. Front types map to slots 0 to 3 in the order
    /// BOUQUET_FRONT1, BOUQUET_FRONT2, GUEST_FRONT1, GUEST_FRONT2, and back types likewise; PRIEST,
    /// MEN and MAN emit nothing.
    /// </summary>
    public void EmitParticle(int index, Vector3 playerPos, float time)
    {
        Vector3 pos = playerPos - transform.localPosition;
        // Pulled 3 units toward the camera so the petals draw over the characters.
        pos.z -= 3f;

        if (index == (int)ActionType.BOUQUET_FRONT1)
        {
            m_PetalFrontCoroutine[0] = StartCoroutine(PetalFrontRoutine(0, pos, time));
        }
        if (index == (int)ActionType.BOUQUET_FRONT2)
        {
            m_PetalFrontCoroutine[1] = StartCoroutine(PetalFrontRoutine(1, pos, time));
        }
        if (index == (int)ActionType.GUEST_FRONT1)
        {
            m_PetalFrontCoroutine[2] = StartCoroutine(PetalFrontRoutine(2, pos, time));
        }
        if (index == (int)ActionType.GUEST_FRONT2)
        {
            m_PetalFrontCoroutine[3] = StartCoroutine(PetalFrontRoutine(3, pos, time));
        }

        if (index == (int)ActionType.BOUQUET_BACK1)
        {
            m_PetalBackCoroutine[0] = StartCoroutine(PetalBackRoutine(0, pos, time));
        }
        if (index == (int)ActionType.BOUQUET_BACK2)
        {
            m_PetalBackCoroutine[1] = StartCoroutine(PetalBackRoutine(1, pos, time));
        }
        if (index == (int)ActionType.GUEST_BACK1)
        {
            m_PetalBackCoroutine[2] = StartCoroutine(PetalBackRoutine(2, pos, time));
        }
        if (index == (int)ActionType.GUEST_BACK2)
        {
            m_PetalBackCoroutine[3] = StartCoroutine(PetalBackRoutine(3, pos, time));
        }
    }

    /// <summary>
    /// Waits the given delay, then emits once; Clear stops the coroutine if it is still waiting.
    /// </summary>
    private IEnumerator PetalFrontRoutine(int index, Vector3 pos, float time)
    {
        yield return new WaitForSeconds(time);

        EmitPetalFront(index, pos);

        yield return null;
    }

    private IEnumerator PetalBackRoutine(int index, Vector3 pos, float time)
    {
        yield return new WaitForSeconds(time);

        EmitPetalBack(index, pos);

        yield return null;
    }


    /// <summary>
    /// Passing null stops the bouquet from following anyone.
    /// </summary>
    public void SetBoquetChara(Character chara)
    {
        m_BoquetChara = chara;
    }

    /// <summary>
    /// basePos moves the holder object onto the character, and pos places the sprite inside it, so
    /// the hand offset stays relative to the character.
    /// </summary>
    private void SetBoquetPosition(Vector3 basePos, Vector3 pos, Quaternion qua)
    {
        if (boquetObj != null)
        {
            boquetObj.transform.localPosition = basePos;
            boquetObj.transform.localRotation = Quaternion.identity;
        }

        if (boquetSprite != null)
        {
            boquetSprite.transform.localPosition = pos;
            boquetSprite.transform.localRotation = qua;
        }
    }

    /// <summary>
    /// Calls SetActive only when the state in the hierarchy differs from the one requested.
    /// </summary>
    public void SetBoquetActive(bool act)
    {
        if (boquetSprite != null && boquetSprite.gameObject.activeInHierarchy != act)
        {
            boquetSprite.gameObject.SetActive(act);
        }
    }

    /// <summary>
    /// Looks up a hand offset and roll for the holder's current animation frame: 8 frames for Walk
    /// and EyeWalk, 6 for Wait (with separate values for IsFront), and 3 for PutTop, which also
    /// starts the throw. A frame outside these tables leaves the offset at zero and the roll at
    /// identity.
    /// </summary>
    private void SetBoquetPosition(Character chara)
    {
        if (chara == null)
        {
            return;
        }

        SetBoquetActive(true);

        // Every animation handled below replaces this value before it is used.
        float zOffset = -0.007f;
        int frame = chara.animeManager.exSpriteAnime.GetCurFrameIndex();
        Vector3 pos = Vector3.zero;
        Vector3 basePos = chara.transform.localPosition - transform.localPosition;
        Quaternion qua = Quaternion.identity;
        if (chara.animeManager.CurrentAnime == CharaAnime.Walk ||
            chara.animeManager.CurrentAnime == CharaAnime.EyeWalk)
        {
            zOffset = -0.004f;
            if (frame == 0)
            {
                pos = new Vector3(0.25f, 0.48f, zOffset);
            }
            if (frame == 0)
            {
                qua = Quaternion.Euler(0.0f, 0.0f, 80.0f);
            }
            if (frame == 1)
            {
                pos = new Vector3(0.44f, 0.53f, zOffset);
            }
            if (frame == 1)
            {
                qua = Quaternion.Euler(0.0f, 0.0f, 94.0f);
            }
            if (frame == 2)
            {
                pos = new Vector3(0.57f, 0.65f, zOffset);
            }
            if (frame == 2)
            {
                qua = Quaternion.Euler(0.0f, 0.0f, 112.0f);
            }
            if (frame == 3)
            {
                pos = new Vector3(0.44f, 0.53f, zOffset);
            }
            if (frame == 3)
            {
                qua = Quaternion.Euler(0.0f, 0.0f, 94.0f);
            }
            if (frame == 4)
            {
                pos = new Vector3(0.25f, 0.48f, zOffset);
            }
            if (frame == 4)
            {
                qua = Quaternion.Euler(0.0f, 0.0f, 80.0f);
            }
            if (frame == 5)
            {
                pos = new Vector3(0.00f, 0.51f, zOffset);
            }
            if (frame == 5)
            {
                qua = Quaternion.Euler(0.0f, 0.0f, 63.0f);
            }
            if (frame == 6)
            {
                pos = new Vector3(-0.19f, 0.56f, zOffset);
            }
            if (frame == 6)
            {
                qua = Quaternion.Euler(0.0f, 0.0f, 41.0f);
            }
            if (frame == 7)
            {
                pos = new Vector3(-0.01f, 0.53f, zOffset);
            }
            if (frame == 7)
            {
                qua = Quaternion.Euler(0.0f, 0.0f, 48.0f);
            }
        }
        else if (chara.animeManager.CurrentAnime == CharaAnime.Wait)
        {
            zOffset = -0.004f;
            if (chara.IsFront())
            {
                if (frame == 0)
                {
                    pos = new Vector3(0.30f, 0.47f, zOffset);
                }
                if (frame == 0)
                {
                    qua = Quaternion.Euler(0.0f, 0.0f, 80.0f);
                }
                if (frame == 1)
                {
                    pos = new Vector3(0.315f, 0.47f, zOffset);
                }
                if (frame == 1)
                {
                    qua = Quaternion.Euler(0.0f, 0.0f, 79.5f);
                }
                if (frame == 2)
                {
                    pos = new Vector3(0.33f, 0.47f, zOffset);
                }
                if (frame == 2)
                {
                    qua = Quaternion.Euler(0.0f, 0.0f, 79.0f);
                }
                if (frame == 3)
                {
                    pos = new Vector3(0.345f, 0.47f, zOffset);
                }
                if (frame == 3)
                {
                    qua = Quaternion.Euler(0.0f, 0.0f, 78.5f);
                }
                if (frame == 4)
                {
                    pos = new Vector3(0.33f, 0.47f, zOffset);
                }
                if (frame == 4)
                {
                    qua = Quaternion.Euler(0.0f, 0.0f, 79.0f);
                }
                if (frame == 5)
                {
                    pos = new Vector3(0.315f, 0.47f, zOffset);
                }
                if (frame == 5)
                {
                    qua = Quaternion.Euler(0.0f, 0.0f, 79.5f);
                }
            }
            else
            {
                zOffset = -0.004f;
                if (frame == 0)
                {
                    pos = new Vector3(0.39f, 0.52f, zOffset);
                }
                if (frame == 0)
                {
                    qua = Quaternion.Euler(0.0f, 0.0f, 305f);
                }
                if (frame == 1)
                {
                    pos = new Vector3(0.40f, 0.52f, zOffset);
                }
                if (frame == 1)
                {
                    qua = Quaternion.Euler(0.0f, 0.0f, 305f);
                }
                if (frame == 2)
                {
                    pos = new Vector3(0.41f, 0.52f, zOffset);
                }
                if (frame == 2)
                {
                    qua = Quaternion.Euler(0.0f, 0.0f, 305f);
                }
                if (frame == 3)
                {
                    pos = new Vector3(0.42f, 0.52f, zOffset);
                }
                if (frame == 3)
                {
                    qua = Quaternion.Euler(0.0f, 0.0f, 305f);
                }
                if (frame == 4)
                {
                    pos = new Vector3(0.41f, 0.52f, zOffset);
                }
                if (frame == 4)
                {
                    qua = Quaternion.Euler(0.0f, 0.0f, 305f);
                }
                if (frame == 5)
                {
                    pos = new Vector3(0.40f, 0.52f, zOffset);
                }
                if (frame == 5)
                {
                    qua = Quaternion.Euler(0.0f, 0.0f, 305f);
                }
            }
        }
        else if (chara.animeManager.CurrentAnime == CharaAnime.PutTop)
        {
            zOffset = -0.004f;
            if (frame == 0)
            {
                pos = new Vector3(0.39f, 0.52f, zOffset);
            }
            if (frame == 0)
            {
                qua = Quaternion.Euler(0.0f, 0.0f, 305f);
            }
            if (frame == 1)
            {
                pos = new Vector3(0.66f, 1.0f, zOffset);
            }
            if (frame == 1)
            {
                qua = Quaternion.Euler(0.0f, 0.0f, 338f);
            }
            if (frame == 2)
            {
                pos = new Vector3(0.63f, 1.4f, zOffset);
            }
            if (frame == 2)
            {
                qua = Quaternion.Euler(0.0f, 0.0f, 9.16f);
            }
            // Reached on every LateUpdate from frame 2 on, but m_BoquetChara is nulled right
            // after, so the throw starts only once per hold.
            if (frame >= 2)
            {
                // Without any occupied bouquet slot nothing is thrown, yet the bouquet is still
                // released and m_ThrowBoquet is set.
                if (m_BoquetActiveCount > 0 && LotteryBoquetChara())
                {
                    // The target is the catcher's position raised 0.5, minus the piece and the
                    // sprite parent's local offsets, which puts it in the same local space as the
                    // sprite; the world difference passed last is used only for its z.
                    m_BoquetThrowCoroutine = StartCoroutine(BouquetThrowRoutine(boquetSprite.gameObject, boquetSprite.transform.localPosition,
                        m_GetBoquetChara.chara.transform.localPosition + new Vector3(0.0f, 0.5f, 0.0f) - (transform.localPosition + boquetSprite.transform.parent.localPosition),
                        m_BoquetTimeLength, 
                        m_GetBoquetChara.chara.transform.position - (boquetSprite.transform.position)));
                }
                m_BoquetChara = null;
                m_ThrowBoquet = true;
            }
        }
        else
        {
            // Any other animation leaves the bouquet where it last was.
            return;
        }
        // Mirroring flips the roll so the bouquet tilts the right way when the piece is turned;
        // the offset is mirrored through RevisionTurn.
        if (IsTurned())
        {
            // Example: a roll of 94 degrees becomes -94 when the piece is turned.
            qua.eulerAngles = SetVectorZ(qua.eulerAngles,
                qua.eulerAngles.z * -1);
        }
        SetBoquetPosition(basePos, RevisionTurn(pos), qua);
    }

    /// <summary>
    /// Draws uniformly from the candidate list with the integer Random.Range, whose upper bound is
    /// exclusive, so 3 candidates give 0 to 2; a character listed twice has twice the chance.
    /// </summary>
    private bool LotteryBoquetChara()
    {
        int rand = -1;
        if (m_GetBoquetList.Count > 0)
        {
            rand = Random.Range(0, m_GetBoquetList.Count);
            m_GetBoquetChara = m_GetBoquetList[rand];
            return true;
        }
        m_GetBoquetChara = null;
        return false;
    }

    /// <summary>
    /// Returns false for a null character or before any catcher has been drawn.
    /// </summary>
    public bool CheckGetBoquetChara(Character chara)
    {
        if (chara == null)
        {
            return false;
        }
        if (m_GetBoquetChara == null)
        {
            return false;
        }
        // Matches only the single character drawn by LotteryBoquetChara.
        if (m_GetBoquetChara.chara.Equals(chara))
        {
            return true;
        }
        return false; 
    }

    /// <summary>
    /// Returns null until LotteryBoquetChara has found a candidate.
    /// </summary>
    public BoquetParam GetGetBoquetParam()
    {
        return m_GetBoquetChara;
    }

    /// <summary>
    /// Moves obj along the curve each frame until the flight is complete, then hides it. Example
    /// with the default length of 3 s: the curve starts at 0.3 s, or fraction 0.1, and the z switch
    /// at 2.0 s falls at fraction 0.67.
    /// </summary>
    private IEnumerator BouquetThrowRoutine(GameObject obj, Vector3 start, Vector3 end, float length, Vector3 charaPos)
    {
        start.z -= 0.05f;
        // The control point sits 5 units above the midpoint in x/y; the cast to Vector2 drops z,
        // which the loop then sets itself.
        Bezier2 bezier = new Bezier2(start, Vector2.Lerp(start, end, 0.5f) + Vector2.up * 5.0f, end);

        // The flight starts 10% into its length, so with the 3 s default it lasts about 2.7 s.
        m_BoquetTime = length * 0.1f;
        while (m_BoquetTime < length)
        {
            m_BoquetTime += Time.deltaTime;
            if (m_BoquetTime >= length)
            {
                m_BoquetTime = length;
            }
            // m_BoquetTime is capped at length above, so the curve fraction never goes past 1.
            Vector3 temp = bezier.GetPointAtTime(m_BoquetTime / length);
            // For the first 2 s of the curve the bouquet keeps its launch depth; after that it
            // moves just behind the catcher (z + 0.01) so it appears to land in their hands.
            if (m_BoquetTime <= 2.0f)
            {
                temp.z = start.z;
            }
            else
            {
                temp.z = charaPos.z + 0.01f;
            }
            obj.transform.localPosition = temp;
            yield return null;
        }
        // Hiding it here only changes the object; SetBoquetActive shows it again the next time a
        // holder is set.
        obj.SetActive(false);
        
        yield return null;
    }

    public bool CheckBoquetThrow()
    {
        // True once the flight has reached its full length; m_BoquetTime keeps that value until
        // Clear resets it.
        if (m_BoquetTime >= m_BoquetTimeLength)
        {
            return true;
        }
        return false;
    }

    public int GetBoquetActiveCount()
    {
        return m_BoquetActiveCount;
    }

    /// <summary>
    /// Shows every dove and starts a flight for each, keeping the handles so Clear can stop them.
    /// </summary>
    private void StartPigeon()
    {
        for (int i = 0; i < pigeonSprites.Length; i++)
        {
            pigeonSprites[i].gameObject.SetActive(true);
            if (!IsTurned())
            {
                // Doves fan out at 30 degree steps starting at 40 degrees (40, 10, -20, -50 for
                // four birds), mirrored when turned. m_PigeonCoroutine holds 4 entries, so more
                // than 4 sprites would overflow it.
                m_PigeonCoroutine[i] = StartCoroutine(PigeonRoutine(pigeonSprites[i], 40.0f - 30.0f * i));
            }
            else
            {
                m_PigeonCoroutine[i] = StartCoroutine(PigeonRoutine(pigeonSprites[i], -40.0f + 30.0f * i));
            }
        }
    }

    /// <summary>
    /// Moves the sprite 8 units in a straight line over 2 seconds, then hides it. Example: an angle
    /// of 40 degrees turns the up vector counterclockwise, giving an offset of about (-5.14, 6.13).
    /// </summary>
    private IEnumerator PigeonRoutine(exSprite obj, float angle)
    {
        Vector3 start = obj.gameObject.transform.localPosition;
        Quaternion qua = Quaternion.Euler(0.0f, 0.0f, angle);
        // Each dove travels 8 units along its angle from where it started.
        Vector3 pos = qua * Vector3.up * 8.0f;
        float time = 0.0f;
        float length = 2.0f;
        // time is capped at length, so the final frame lands exactly on the end point and at full
        // transparency.
        while (time < length)
        {
            time += Time.deltaTime;
            if (time >= length)
            {
                time = length;
            }

            obj.gameObject.transform.localPosition = Vector3.Lerp(start, start + pos, time / length);

            // Fades to transparent over the last 10% of the 2 s flight, from 1.8 s to 2.0 s.
            if (time >= length * 0.9f)
            {
                // Example: at 1.9 s the alpha factor is (1.9 - 1.8) / 0.2 = 0.5, so the dove is
                // half transparent.
                float alpha = (time - (length * 0.9f)) / (length * 0.1f);
                obj.color = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), alpha);
            }

            yield return null;
        }

        // Clear later restores the position and the white colour, so the dove can fly again.
        obj.gameObject.SetActive(false);

        yield return null;
    }
}
