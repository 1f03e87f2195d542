/*
 * Gives characters one of several fixed spots at a spring, each spot being one bit of sits. The
 * six serialized lists are parallel, so entry i of each describes spot i. IsUsable takes the first
 * free spot in list order, marks its bit and packs its turn-corrected points and time range into
 * the parameter. That parameter is returned for the changeState state, and Finish clears the mask
 * again. The remaining methods play or stop the front and back sprite animations together and pass
 * BGM requests through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeptSpring : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 actionPoint;
        public Vector3 exitPoint;
        public float minActionTime;
        public float maxActionTime;
        public int index;
        public int useMask;
    }

    [SerializeField]
    private List<Vector3> m_EntryPoint;

    [SerializeField]
    private List<Vector3> m_MiddlePoint;
    
    [SerializeField]
    private List<Vector3> m_ActionPoint;
    
    [SerializeField]
	private List<Vector3> m_ExitPoint;
    
    [SerializeField]
    private List<float> m_MinActionTime;
    
    [SerializeField]
    private List<float> m_MaxActionTime;

	[SerializeField]
	private exSpriteAnimation m_FrontAnimation;
	
	[SerializeField]
	private exSpriteAnimation m_BackAnimation;

    private int sits;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_DeptSpring;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoint.ToArray());
    }

    public override bool IsBusy()
    {
        return sits != 0;
    }

    public override bool IsAllBusy()
    {
        // With 3 action points the mask is 0b111, or 7, and all three bits must be set.
        int allSeatsMask = (1 << m_ActionPoint.Count) - 1;
        return (sits & allSeatsMask) == allSeatsMask;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (sits & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish(int useMask)
    {
        sits &= ~useMask;
    }

    protected override void Awake()
    {
        base.Awake();

        sits = 0;
    }

    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        // This loops over m_EntryPoint while IsAllBusy counts m_ActionPoint, so the lists must
        // have equal lengths.
        for (int i = 0; i < m_EntryPoint.Count; i++)
        {
            Vector3 entryPoint = RevisionTurn(m_EntryPoint[i]);
            Vector3 middlePoint = RevisionTurn(m_MiddlePoint[i]);
            Vector3 actionPoint = RevisionTurn(m_ActionPoint[i]);
            Vector3 exitPoint = RevisionTurn(m_ExitPoint[i]);

            int flg = 1 << i;

            // 使用中ならスルー.
            if ((sits & flg) != 0)
            {
                continue;
            }

            RoutineParam routineParam = new RoutineParam();

            routineParam.entryPoint = entryPoint;
            routineParam.middlePoint = middlePoint;
            routineParam.actionPoint = actionPoint;
            routineParam.exitPoint = exitPoint;
            routineParam.minActionTime = m_MinActionTime[i];
            routineParam.maxActionTime = m_MaxActionTime[i];
            routineParam.index = i;
            routineParam.useMask = flg;

            sits |= routineParam.useMask;

            return CreateParam(changeState, routineParam);
        }

        return null;
    }

    public bool IsAnimating()
    {
        // Unity's overloaded == is true for a destroyed object, and that case, like a missing
        // Animation, reports that the animation is still playing.
        if (this == null)
        {
            return true;
        }
        
        Animation animation = GetComponent<Animation>();
        if (animation == null)
        {
            return true;
        }

        return animation.isPlaying;
    }

	public bool IsFrontOrBackAnimating()
	{
	    return m_FrontAnimation.IsPlaying(m_FrontAnimation.defaultAnimation.name) || m_BackAnimation.IsPlaying(m_BackAnimation.defaultAnimation.name);
	}
	
	public void PlaySpriteAnimation()
	{
	    // The guard keeps a running animation from restarting, and both animations always start
	    // together.
	    if (!IsFrontOrBackAnimating())
	    {
	    	m_FrontAnimation.Play(m_FrontAnimation.defaultAnimation.name);
	    	m_BackAnimation.Play(m_BackAnimation.defaultAnimation.name);
	    }
	}
	
	public void StopSpriteAnimation()
	{
	    if (IsFrontOrBackAnimating())
	    {
	    	m_FrontAnimation.Stop();
	    	m_BackAnimation.Stop();
	    }
	}

	/// <summary>
	/// new hides the base member of the same name; playback goes through PlayBGM with true.
	/// </summary>
	public new void RequestPlayBGM()
	{
	    PlayBGM(true);
	}
	public new void RequestStopBGM()
	{
	    StopBGM();
	}
}
