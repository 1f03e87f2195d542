/*
 * Runs a tap-driven stacking show on a decoration. A character that comes near a free entry point
 * claims it, and StartTotem then drives a per-frame state machine: the base sprites fade out, cat
 * sprites drop onto a stack until five are there, taps add more, and then everything fades back.
 * Occupied entry points are kept as bits in m_Used. Finish clears those bits, and once none
 * remain, Clear destroys the stacked sprites and returns to READY. Each Update runs one state
 * step, then every stacked sprite's fade and drop timers, then the base-sprite fade.
 */
using UnityEngine;
using System.Collections.Generic;

public class TotemNyanko : DecopartsManager
{
    public enum ActionType
    {
        IN,
        NUM
    }

    /// <summary>
    /// ExecState walks these states in declaration order from BASE_HIDE to END. READY waits for
    /// StartTotem, and END holds until Clear runs.
    /// </summary>
    public enum STATE
    {
        READY,
        BASE_HIDE,
        BASE_HIDE_WAIT,
        DEFAULT_STACK,
        INPUT,
        TOTEM_HIDE,
        TOTEM_HIDE_WAIT,
        BASE_VISIBLE,
        BASE_VISIBLE_WAIT,
        END,
        NUM
    }

    [System.Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;
        public int index;
    }

    /// <summary>
    /// One stacked sprite. Its colour lerps from baseColor to targetColor by
    /// colorTime/colorTimeMax, and its position slerps from basePos to targetPos by
    /// posTime/posTimeMax.
    /// </summary>
    [System.Serializable]
    public class TotemParam
    {
        public Color baseColor;
        public Color targetColor;
        public float colorTime;
        public float colorTimeMax;
        public Vector3 basePos;
        public Vector3 targetPos;
        public float posTime;
        public float posTimeMax;
        public string textureName;
        public exSprite sprite;
        public Renderer render;
        public bool hide;
        public bool voice;
        public bool action;

        /// <summary>
        /// Starts a fade-out lasting 0.2 s per index step; index 3, for example, fades over 0.6 s.
        /// colorTime begins at its max, so the colour runs back from targetColor to baseColor. A
        /// sprite that is still dropping (IsFall) ignores the call and keeps hide false.
        /// </summary>
        public void Hide(int index)
        {
            if (IsFall())
            {
                return;
            }

            hide        = true;
            colorTimeMax= 0.2f * index;
            colorTime   = colorTimeMax;
        }

        public bool IsHide()
        {
            if( hide && colorTime <= 0.0f)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A sprite counts as falling until its drop ends, because voice is only set when posTime
        /// first reaches posTimeMax.
        /// </summary>
        public bool IsFall()
        {
            if(!hide && !voice)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// One-shot: the flag is set once, on landing, and this clears it, so it returns true at
        /// most once per sprite.
        /// </summary>
        public bool IsAction()
        {
            if(!hide && action)
            {
                action = false;
                return true;
            }

            return false;
        }

        public void Update()
        {
            // createTotemNyanko leaves the renderer disabled; it is shown only after the dynamic
            // sprite has loaded and its blit is reported.
            if(render != null && sprite.IsLoadComplete() && DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite))
            {
                render.enabled = true;
            }

            posTime += Time.deltaTime;

            // colorTime rises toward its max (fade in) while shown, and falls toward zero after
            // Hide has run.
            if (!hide)
            {
                colorTime += Time.deltaTime;
            }
            else
            {
                colorTime -= Time.deltaTime;
            }

            if (colorTime >= colorTimeMax)
            {
                colorTime = colorTimeMax;
            }

            if (colorTime <= 0.0f)
            {
                colorTime = 0.0f;
            }

            // On first reaching the end of the drop, this plays the sprite's animation and a
            // random cat voice. The voice flag keeps that from repeating on later frames.
            if( posTime >= posTimeMax)
            {
                if (!voice)
                {
                    action  = true;
                    voice   = true;

                    SoundManager.SE[] list = new SoundManager.SE[]
                    {
                        SoundManager.SE.CatVoice1,
                        SoundManager.SE.CatVoice2,
                        SoundManager.SE.CatVoice3,
                        SoundManager.SE.CatVoice4,
                        SoundManager.SE.CatVoice5
                    };
                    sprite.GetComponent<Animation>().Play();
                    // The int overload of Random.Range excludes the max, so the index is 0 to 4.
                    EL_Singleton<SoundManager>.GetInstance().Play(list[Random.Range(0, list.Length)], -1);
                }

                posTime = posTimeMax;
            }
            if (posTime <= 0.0f)
            {
                posTime = 0.0f;
            }

            // Both ratios are clamped to 0..1 above. For example, posTime at half its max places
            // the sprite halfway along the slerp from one unit above its slot down to the slot.
            sprite.color        = Color.Lerp(baseColor, targetColor, colorTime / colorTimeMax);
            sprite.transform.localPosition = Vector3.Slerp(basePos, targetPos, posTime/posTimeMax);
        }
    }

    /// <summary>
    /// Data handed to CreateParam for the character state when an entry point is claimed.
    /// </summary>
    public class RoutineParam
    {
        public Vector3      entryPoint;
        public Vector3      actionPoint;
        public ActionType   actionType;
        public int          index;
        public int          useFlag;
        public RouteParam   param;
    }

    public Vector3[]            entryPoints;
    public RouteParam[]         routeParam;
    public Vector3              stackPosition;
    public float                nyankoHeight;
    public exSprite             totemObjPrefab;
    public Transform            baseTransform;
    public exSprite[]           arraySprite;
    /// <summary>
    /// Bitmask of claimed entry points, where bit i stands for entryPoints[i].
    /// </summary>
    int                         m_Used              = 0;
    int                         m_PrevUsed          = 0;
    STATE                       m_State             = STATE.READY;
    /// <summary>
    /// Countdown of the input phase. It is set to 5 s by StartTotem and by every added sprite, and
    /// only decreases in INPUT.
    /// </summary>
    float                       m_WaitTime          = 0.0f;
    float                       m_WaitTimeMax       = 0.0f;
    /// <summary>
    /// Duration of the base-sprite fade. m_baseSpriteTime moves between 0 and this value.
    /// </summary>
    float                       m_baseSpriteTimeMax = 0.2f;
    float                       m_baseSpriteTime    = 0.0f;
    bool                        m_baseSpriteFlag    = false;
    bool                        m_TimeOutFlag       = false;
    List<TotemParam>            m_TotemList         = new List<TotemParam>();
    float                       m_CreateTime        = 0.0f;

    /// <summary>
    /// Restores the idle state. Each stacked sprite object is destroyed before the list is emptied,
    /// so none are left in the scene, and the base sprites go back to opaque white. This runs on
    /// Awake, on position or turn change, on every frame objManager is not fixed, and when the last
    /// user finishes.
    /// </summary>
    void Clear()
    {
        m_Used              = 0;
        m_PrevUsed          = 0;
        m_State             = STATE.READY;
        m_WaitTime          = 0.0f;
        m_WaitTimeMax       = 0.0f;
        m_baseSpriteTime    = 0.0f;
        m_baseSpriteFlag    = false;
        m_TimeOutFlag       = false;
        m_CreateTime        = 0.0f;

        for (int i = 0; i < m_TotemList.Count; ++i)
        {
            if (m_TotemList[i].sprite.gameObject != null)
            {
                GameObject.Destroy(m_TotemList[i].sprite.gameObject);
            }
        }
        m_TotemList.Clear();

        for (int i = 0; i < arraySprite.Length; ++i)
        {
            arraySprite[i].color = Color.white;
        }
    }

    /// <summary>
    /// Returns the first entry whose type matches, or null when none does.
    /// </summary>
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

    /// <summary>
    /// Tests one bit of m_Used; index 2, for example, checks mask 4.
    /// </summary>
    public bool IsActive(int index)
    {
        if ((m_Used & (1 << index)) != 0)
        {
            return true;
        }

        return false;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    protected override void Awake()
    {
        base.Awake();

        Clear();
    }

    protected override void OnChangePosition()
    {
        Clear();
    }

    protected override void OnChangeTurn()
    {
        Clear();
    }

    /// <summary>
    /// Clears the caller's bits. The whole show is reset only when no entry point is left claimed.
    /// </summary>
    public void Finish(int useFlag, Character chara, int index)
    {
        m_Used &= ~useFlag;

        if(m_Used == 0)
        {
            Clear();
        }
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// Hands out an entry point only while READY, so no one joins during a show. Entry points are
    /// scanned in order and occupied ones are skipped. The first one within 2 units is claimed:
    /// squared distance ≤ 4, measured in x and y only because the difference is converted to
    /// Vector2.
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
        Vector3 targetPos;

        if(m_State != STATE.READY)
        {
            return null;
        }

        for(int i = 0; i < entryPoints.Length; ++i)
        {
            targetPos = RevisionTurn(entryPoints[i]);

            int flag = 1 << i;

            if ((flag & m_Used) != 0)
            {
                continue;
            }

            Vector2 delta   = targetPos - charaPos;
            float distSqr   = delta.sqrMagnitude;

            if (distSqr <= 4.0f)
            {
                // The bit is set before returning, so the same point cannot be claimed again until
                // Finish clears it.
                m_Used         |= flag;

                RoutineParam routineParam   = new RoutineParam();
                routineParam.actionType     = ActionType.IN;
                routineParam.index          = i;
                routineParam.useFlag        = flag;
                routineParam.entryPoint     = this.TransformPoint(entryPoints[i]);
                routineParam.param          = GetRouteParam(routineParam.actionType);

                return CreateParam(CharacterState.Decoparts_TotemNyanko, routineParam);
            }
        }

        return null;
    }

    /// <summary>
    /// True only when nothing is stacked and the countdown has reached zero.
    /// </summary>
    bool IsTimeOut()
    {
        if(m_TotemList.Count <= 0 && m_WaitTime <= 0.0f)
        {
            return true;
        }

        return false;
    }

    public override void TapAction()
    {
        base.TapAction();

        if (m_State == STATE.INPUT)
        {
            // Random.Range(1,7) on ints gives a variant 1 to 6 for the texture name. Each added
            // sprite also restarts the 5 s countdown.
            createTotemNyanko(Random.Range(1,7), GetStackPosition());
        }
    }

    protected override void Update()
    {
        base.Update();

        // While the object is not fixed, the show is reset every frame and nothing else is
        // updated.
        if(!objManager.IsFixed())
        {
            Clear();
            return;
        }

        ExecState();

        for(int i = 0; i < m_TotemList.Count; ++i)
        {
        	m_TotemList[i].Update();
        }

        UpdateBaseSprite();
    }

    /// <summary>
    /// Starts the show. Setting m_baseSpriteFlag begins the base fade-out, and the state machine
    /// advances on the next Update. The current state is not checked.
    /// </summary>
    public void StartTotem()
    {
        m_WaitTime          = 5.0f;
        m_baseSpriteFlag    = true;

        m_State = STATE.BASE_HIDE;
    }

    /// <summary>
    /// Adds one sprite every 0.4 s, so the first appears 0.4 s after entry and the fifth at 2.0 s.
    /// Reaching five moves on to BASE_HIDE_WAIT.
    /// </summary>
    void ExecDefaultStack()
    {
        m_CreateTime += Time.deltaTime;

        if (m_CreateTime >= 0.4f)
        {
            createTotemNyanko(Random.Range(1,7), GetStackPosition());

            if (m_TotemList.Count >= 5)
            {
                m_State = STATE.BASE_HIDE_WAIT;
            }

            m_CreateTime = 0.0f;
        }
    }

    void ExecState()
    {
        switch (m_State)
        {
            case STATE.READY:
                {
                }
                break;

            case STATE.BASE_HIDE:
                {
                    m_State = STATE.DEFAULT_STACK;
                }
                break;

            case STATE.DEFAULT_STACK:
                {
                    ExecDefaultStack();
                }
                break;

            case STATE.BASE_HIDE_WAIT:
                {
                    // Waits until the base sprites are fully transparent (0.2 s), which is when
                    // taps start being accepted.
                    if (m_baseSpriteTime >= m_baseSpriteTimeMax)
                    {
                        m_State = STATE.INPUT;
                    }
                }
                break;

            case STATE.INPUT:
                {
                    // The timeout needs an empty stack and the finish needs a non-empty one, so at
                    // most one applies. The timeout also sets m_TimeOutFlag, which IsTimeOutFlag
                    // exposes. The countdown only decrements when neither applies, and it is
                    // clamped at zero.
                    if(IsTimeOut())
                    {
                        m_TimeOutFlag   = true;
                        m_State         = STATE.TOTEM_HIDE;
                        break;
                    }
                    else if(CheckFinish())
                    {
                        m_State         = STATE.TOTEM_HIDE;
                        break;
                    }

                    m_WaitTime -= Time.deltaTime;

                    if(m_WaitTime <= 0.0f)
                    {
                        m_WaitTime = 0.0f;
                    }
                }
                break;

            case STATE.TOTEM_HIDE:
                {
                    for(int i = 0; i < m_TotemList.Count; ++i)
                    {
                        // Passing Count-i gives the bottom sprite the longest fade, so the stack
                        // clears top-down. With 5 sprites, the bottom fades over 1.0 s and the top
                        // over 0.2 s. The index is never below 1.
                        m_TotemList[i].Hide(m_TotemList.Count-i);
                    }

                    m_State = STATE.TOTEM_HIDE_WAIT;
                }
                break;

            case STATE.TOTEM_HIDE_WAIT:
                {
                    // IsTotemHide is also true for an empty list, so an empty stack passes
                    // straight through.
                    if(IsTotemHide())
                    {
                        m_State = STATE.BASE_VISIBLE;
                    }
                }
                break;

            case STATE.BASE_VISIBLE:
                {
                    // Clearing the flag makes UpdateBaseSprite fade the base sprites back in.
                    m_baseSpriteFlag    = false;
                    m_State = STATE.BASE_VISIBLE_WAIT;
                }
                break;

            case STATE.BASE_VISIBLE_WAIT:
                {
                    if (m_baseSpriteTime <= 0.0f)
                    {
                        m_State = STATE.END;
                    }
                }
                break;

            case STATE.END:
                {
                }
                break;
        }
    }

    public bool IsTimeOutFlag()
    {
        return m_TimeOutFlag;
    }

    public bool IsState(STATE state)
    {
        if(m_State == state)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Slot for the next sprite. It is raised by nyankoHeight per stacked sprite and shifted 0.05
    /// toward negative z per sprite. With 3 stacked, it is stackPosition + (0, 3·nyankoHeight,
    /// −0.15), then passed through RevisionTurn.
    /// </summary>
    public Vector3 GetStackPosition()
    {
        Vector3 pos = stackPosition + Vector3.up * nyankoHeight * m_TotemList.Count;

        pos.z += -(m_TotemList.Count * 0.05f);

        return this.RevisionTurn(pos);
    }

    public bool CheckFinish()
    {
        if(m_WaitTime <= 0.0f && m_TotemList.Count > 0 && !IsTotemFall())
        {
            return true;
        }

        return false;
    }

    public int GetCharaCount()
    {
        return m_TotemList.Count;
    }

    void createTotemNyanko(int index, Vector3 pos)
    {
        // Caps the stack at 15. Beyond that, taps add nothing and do not restart the countdown.
        if(m_TotemList.Count >= 15)
        {
            return;
        }

        TotemParam param    = new TotemParam();
        param.textureName   = "4109_ANIV3RDPILETOTEM_" + index;
        param.colorTime     = 0.0f;
        // Both the fade-in and the drop use ENTRY_DISTANCE_LIMIT_SQR as their duration.
        param.colorTimeMax  = ENTRY_DISTANCE_LIMIT_SQR;
        param.baseColor     = new Color(1.0f,1.0f,1.0f,0.0f);
        param.targetColor   = new Color(1.0f,1.0f,1.0f,1.0f);
        param.posTime       = 0.0f;
        param.posTimeMax    = ENTRY_DISTANCE_LIMIT_SQR;
        param.basePos       = new Vector3(0.0f, 1.0f, 0.0f) + pos;
        param.targetPos     = new Vector3(0.0f, 0.0f, 0.0f) + pos;
        param.hide          = false;
        param.voice         = false;
        param.action        = false;

        // If the prefab, the instance or its exSprite is missing, nothing is added and the
        // countdown is left as it was.
        if(totemObjPrefab == null)
        {
            return;
        }

        GameObject go = GameObject.Instantiate(totemObjPrefab.gameObject);

        if(go == null)
        {
            return;
        }

        if (baseTransform != null)
        {
            go.SetParent(baseTransform);
        }

        go.transform.localPosition  = param.basePos;

        exSprite sprite = go.GetComponent<exSprite>();

        if(sprite == null)
        {
            return;
        }

        sprite.gameObject.SetActive(true);
        sprite.color    = param.baseColor;
        param.render    = sprite.GetComponent<Renderer>();

        sprite.CancelLoad();
        SpriteUtility.SetSpriteFromName(sprite, param.textureName);
        sprite.LoadDynamicSprite();
        // The sprite starts transparent, one unit above its slot, with its renderer hidden until
        // TotemParam.Update sees the load complete.
        param.render.enabled = false;

        param.sprite = sprite;

        m_WaitTime = 5.0f;
        m_TotemList.Add(param);
    }

    public bool IsTotemHide()
    {
        for(int i = 0; i < m_TotemList.Count; ++i)
        {
            if(!m_TotemList[i].IsHide())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True when any stacked sprite is still dropping. CheckFinish waits for this to clear.
    /// </summary>
    public bool IsTotemFall()
    {
        bool anyFalling = false;

        for (int i = 0; i < m_TotemList.Count; ++i)
        {
            if (m_TotemList[i].IsFall())
            {
                anyFalling = true;
            }
        }

        return anyFalling;
    }

    /// <summary>
    /// Every sprite is visited rather than stopping at the first hit, so all pending one-shot
    /// action flags are consumed in a single call.
    /// </summary>
    public bool IsTotemAction()
    {
        bool anyAction = false;

        for (int i = 0; i < m_TotemList.Count; ++i)
        {
            if (m_TotemList[i].IsAction())
            {
                anyAction = true;
            }
        }

        return anyAction;
    }

    /// <summary>
    /// Busy whenever any entry point is claimed. IsAllBusy, IsBusyByEntryPoint and
    /// IsPlayingAnimation all report this same condition.
    /// </summary>
    public override bool IsBusy()
    {
        if(m_Used != 0)
        {
            return true;
        }

        return false;
    }

    public override bool IsAllBusy()
    {
        if(m_Used != 0)
        {
            return true;
        }

        return false;
    }

    public override bool IsBusyByEntryPoint(int i)
    {
        return IsAllBusy();
    }

    /// <summary>
    /// The base sprites' alpha is 1 − m_baseSpriteTime/0.2, so at 0.1 s they are half transparent.
    /// A true flag fades them out and a false flag fades them back.
    /// </summary>
    void UpdateBaseSprite()
    {
        if(m_baseSpriteFlag)
        {
            m_baseSpriteTime += Time.deltaTime;

            if(m_baseSpriteTime >= m_baseSpriteTimeMax)
            {
                m_baseSpriteTime = m_baseSpriteTimeMax;
            }
        }
        else
        {
            m_baseSpriteTime -= Time.deltaTime;

            if(m_baseSpriteTime <= 0.0f)
            {
                m_baseSpriteTime = 0.0f;
            }
        }

        for(int i = 0; i < arraySprite.Length; ++i)
        {
            arraySprite[i].color = Color.Lerp(Color.white, new Color(1.0f,1.0f,1.0f,0.0f), m_baseSpriteTime / m_baseSpriteTimeMax);
        }
    }
};
