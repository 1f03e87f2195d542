/*
 * Lets characters use a ball toy from several entry points, each recorded as one bit in m_Used and
 * released through Finish; when the last bit clears, everything resets. While the toy is in use,
 * the animated ball replaces the static ball, shadow and tail sprites. ActiveBall tosses the ball
 * upward with a simple gravity step run each Update. Once the object stops being fixed, Update
 * resets it every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WoolBall : DecopartsManager
{
	public enum ActionType {
		BALL,
		NUM,
	}

	[Serializable]
	public class RouteParam {
		public ActionType	type;
		public Vector3[]	path;
		public int			index;
	}

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 actionPoint;

		public ActionType	actionType;

		public int		index;
		public int		useFlag;

		public RouteParam	param;
	}

	public Vector3[] entryPoints;
    public RouteParam[] routeParam;
    public exSprite		ballSprite;
    public exSprite		ballActSprite;
    public exSprite		shadowSprite;
    public exSprite		tailSprite;

    public GameObject   ballActObj;

	public  float			BallSpeed;
	public  float			BallGravity;

    /// <summary>
    /// Bit i set means entry point i is taken; IsActive tests the same bit.
    /// </summary>
    int     m_Used      = 0;
    int     m_PrevUsed  = 0;

	float	m_WaitTime		= 0f;
	float	m_WaitTimeMax	= 0f;

    List<Character> m_CharaList = new List<Character>();

    float m_BallVelocity = 0f;
    bool  m_BallFlag = false;

	/// <summary>
	/// Resting z of the animated ball, read in Awake so Clear can put the ball back at that depth.
	/// </summary>
	float m_BallZ = 0f;

    /// <summary>
    /// Resets the play state and the animated ball's pose, then shows the static sprites again
    /// through SetUse(false).
    /// </summary>
    void Clear()
    {
        m_Used = 0;
        m_PrevUsed = 0;
		m_WaitTime		= 0f;
		m_WaitTimeMax	= 0f;
        m_BallVelocity = 0f;
        m_BallFlag		= false;
        m_BallAngleFlag	= false;

        if (ballActObj != null)
        {
            ballActObj.transform.localPosition = new Vector3(0f, 0f, m_BallZ);
            ballActObj.transform.localRotation = Quaternion.identity;
        }

        m_CharaList.Clear();

        SetUse(false);
    }

    /// <summary>
    /// true shows the animated ball sprite and hides the static ball, shadow and tail; false does
    /// the reverse.
    /// </summary>
    public void SetUse(bool use)
    {
        if (use)
        {
	        if (ballActObj != null) {
		        ballActSprite.gameObject.SetActive(true);
		        ballActObj.transform.localRotation = Quaternion.identity;
	        }
	        if(ballSprite != null){
		        ballSprite.gameObject.SetActive(false);
	        }
	        if(shadowSprite != null){
		        shadowSprite.gameObject.SetActive(false);
	        }
	        if(tailSprite != null){
		        tailSprite.gameObject.SetActive(false);
	        }
		}
        else
        {
	        if(ballActSprite != null){
		        ballActSprite.gameObject.SetActive(false);
	        }
	        if(ballSprite != null){
		        ballSprite.gameObject.SetActive(true);
	        }
	        if(shadowSprite != null){
		        shadowSprite.gameObject.SetActive(true);
	        }
	        if(tailSprite != null){
		        tailSprite.gameObject.SetActive(true);
	        }
        }
    }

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

		if (ballActObj != null) {
			m_BallZ = ballActObj.transform.localPosition.z;
		}

        this.Clear();
    }

    protected override void OnChangePosition()
    {
        this.Clear();
    }

    protected override void OnChangeTurn()
    {
        this.Clear();
    }

    public void Finish(int useFlag, Character chara, int index)
    {
        // useFlag is the bit the route carried. Clearing it frees only that entry point, even
        // while other characters still play.
        m_Used &= ~useFlag;


        if (m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }

        // The ball returns to rest only once no entry point is held.
        if (m_Used == 0)
        {
            this.Clear();
        }
    }

    protected override Param IsUsable(Character chara)
    {
        var relativePos = chara.transform.localPosition - this.transform.localPosition;

        for (var i = 0; i < entryPoints.Length; i++)
        {
            var index = i;
            var entryPoint = this.RevisionTurn(entryPoints[index]);

            var flag = 1 << index;
            if ((flag & m_Used) != 0)
            {
                continue;
            }

            // The cast drops z, so only the x/y offset counts. 4.0 is a squared distance of 2
            // units; for example, an offset of (1.5, 1.0) gives 3.25 and is accepted.
            var dist = ((Vector2)(entryPoint - relativePos)).sqrMagnitude;
            if (4.0f < dist)
            {
                // A free entry point out of reach is skipped.
                continue;
            }

			{
				m_Used |= flag;

		        var param = new RoutineParam();
		        // routeParam is read with the same index, so it needs at least as many entries as
		        // entryPoints.
		        param.actionType = this.routeParam[index].type;
                param.index      = index;
		        param.useFlag    = flag;
		        // The distance test above uses RevisionTurn, but the route's entry point here is
		        // computed through TransformPoint.
		        param.entryPoint = this.TransformPoint(entryPoints[index]);
		        param.param      = this.routeParam[index];

                if (m_CharaList.Contains(chara) == false)
                {
                    m_CharaList.Add(chara);
                }
                return CreateParam(CharacterState.Decoparts_WoolBall, param);
            }
        }
        return null;
    }

	public override void TapAction(){
		base.TapAction ();
	}

    protected override void Update()
    {
        base.Update();

        this.UpdateBall();

        this.UpdateBallAngle();

        // This runs after the ball updates. While the object is not fixed, any toss or spin from
        // this frame is undone at once.
        if (objManager.IsFixed() == false)
        {
            this.Clear();
            return;
        }
    }

    /// <summary>
    /// Starts a toss with upward speed BallSpeed * power; for example, BallSpeed 2 and power 1.5
    /// give 3 units per second.
    /// </summary>
    public void ActiveBall(bool act, float power = 1f)
    {
        m_BallFlag = true;
        m_BallVelocity = BallSpeed * power;
        SetUse (true);
    }

    public bool IsActiveBall()
    {
        return m_BallFlag;
    }

    void UpdateBall()
    {
        if (!m_BallFlag)
        {
            return;
        }

        if (ballActObj != null)
        {
            bool fix_y = false;

            var pos = ballActObj.transform.localPosition;
            // Explicit Euler step: the position moves by the current velocity, then the velocity
            // drops by BallGravity * deltaTime, until the ball comes back down to y = 0.
            pos.y += m_BallVelocity * Time.deltaTime;

            if (pos.y <= 0f)
            {
                pos.y = 0f;
                fix_y = true;
            }

            ballActObj.transform.localPosition = pos;

            {
                Vector3 angle = ballActObj.transform.localRotation.eulerAngles;
                // Spin per frame scales with speed at 10 degrees per unit. The ball therefore
                // turns fastest right after the toss and again just before landing.
                angle.z += Mathf.Abs(m_BallVelocity) * 10.0f;
                ballActObj.transform.localRotation = Quaternion.Euler(angle);
            }

            if (fix_y == false)
            {
                m_BallVelocity -= BallGravity * Time.deltaTime;
            }
            else
            {
                // On landing the toss ends and the velocity is reset to BallSpeed. The animated
                // sprite stays shown until Clear.
                m_BallFlag = false;
                m_BallVelocity = BallSpeed;
            }
        }
    }

    bool m_BallAngleFlag = false;

    public void SetActBallAngle(bool act)
    {
        m_BallAngleFlag = act;
    }

    /// <summary>
    /// While SetActBallAngle(true) is in effect, spins the ball at 100 degrees per second,
    /// independent of any toss.
    /// </summary>
    void UpdateBallAngle()
    {
        if (!m_BallAngleFlag)
        {
            return;
        }

        if (ballActObj != null)
        {
            var angle = ballActObj.transform.localRotation.eulerAngles;
            angle.z += Time.deltaTime * 100;
            ballActObj.transform.localRotation = Quaternion.Euler(angle);
        }
    }
}
