/*
 * Animates a farm animal sprite on a small state machine driven by its AnimalManager's state. Each
 * frame's state is mapped to Hungry or Walk. An outside caller invokes UpdateInternal with a
 * visibility flag, and that call ends the old state and starts the new one on change. Walking
 * interpolates between move points handed out by the parent's DomesticAnimalManager, with random
 * pauses that play a wait animation, and a Jump overrides everything until it ends. Positions have
 * their z derived from y so that higher animals sit further back.
 */
using System;
using UnityEngine;

/// <summary>
/// Domestic animal action.
/// </summary>
public class AnimalAction : MonoBehaviour {

	/// <summary>
	/// Walk speed.
	/// </summary>
	[SerializeField]
	private float walkSpeed = 2.0f;
	
	/// <summary>
	/// Wait action frequency.
	/// </summary>
	[SerializeField]
	private float waitActionFreq = 2.0f;

    [SerializeField]
    private float JumpTime = 0.33333333f;
	
	protected exSprite sprite;
	protected exSpriteAnimation spriteAnimation;
	protected AnimalManager animalManager;

	protected string hungryAnimeName;
	protected string walkAnimName;
	protected string waitAnimName;
	
	protected DomesticAnimalManager domesticAnimalManage;
	
	private State beforeState;
	
	private Vector3 fromPosition;
	private Vector3 toPosition;
	private float moveTime;
	private float moveTimeCount;

    /// <summary>
    /// A value of -1 means no jump is active; 0 or more means a jump is in progress and
    /// UpdateInternal plays only the jump.
    /// </summary>
    private float jumpTimeCount = -1;
    private Vector3 jumpStartPosition = Vector3.zero;
    private Vector3 jumpTopPosition = Vector3.zero;
	
	/// <summary>
	/// Is animation enabled before Visiable state.
	/// </summary>
	private bool m_BeforeAnimationEnabled = true;
	
	private int movePointIndex = -1;
	
	// 歩いているときの待つ処理
	float waitTimeCountdown = float.MaxValue;

	/// <summary>
	/// A value of -1 means a new count of wait animations is drawn the next time the wait countdown
	/// runs out.
	/// </summary>
	int waitCount = -1;

	protected virtual void Awake()
	{
		sprite = GetComponent<exSprite>();
		spriteAnimation = GetComponent<exSpriteAnimation>();
		animalManager = GetComponent<AnimalManager>();
		
		// Clip names come from the lower-cased object name; an object "Cow" uses "cow_hungry",
		// "cow_walk" and "cow_wait".
		var s = this.transform.name.ToLower();
		hungryAnimeName = s + "_hungry";
		walkAnimName = s + "_walk";
		waitAnimName = s + "_wait";
		
		domesticAnimalManage = animalManager.m_Parent.GetComponent<DomesticAnimalManager>();
		transform.localPosition = NormalizePosition(transform.localPosition);
	}
	
	/// <summary>
	/// NONE and FINISH show the hungry animation, GROWING walks, and any other state maps to None,
	/// which starts and updates nothing.
	/// </summary>
	private static State ConvertState(AnimalManager.AnimalState state)
	{
		switch (state) {
		    case AnimalManager.AnimalState.NONE:
			case AnimalManager.AnimalState.FINISH:
				return State.Hungry;
			case AnimalManager.AnimalState.GROWING:
					return State.Walk;
			default:
				return State.None;
		}
	}
	
    public void Jump()
    {
         // 見やすく上がるだけにしてみる
        Vector3 _offset = new Vector3(0, 1, -0.57735056f);

		if (spriteAnimation != null) {
			spriteAnimation.Play(walkAnimName);
		}

        jumpTimeCount = 0;
        jumpStartPosition = transform.localPosition;
        jumpTopPosition = jumpStartPosition + _offset;
    }

    void UpdateJump()
    {
        jumpTimeCount += Time.deltaTime;
        // The first half of JumpTime rises and the second half falls; for example, 0.25 of the
        // time gives 0.5 of the way up, and 0.75 gives 0.5 of the way back down.
        float t = Mathf.Clamp01(jumpTimeCount / JumpTime);
        if (t < 0.5f)
        {
            t += t;
            transform.localPosition = Vector3.Lerp(jumpStartPosition, jumpTopPosition, t);
        }
        else
        {
            t = t + t - 1;
            transform.localPosition = Vector3.Lerp(jumpTopPosition, jumpStartPosition, t);
        }
        if (jumpTimeCount >= JumpTime)
        {
            // Snaps back to the exact start and clears the jump so normal updates resume.
            transform.localPosition = jumpStartPosition;
            jumpTimeCount = -1;
        }
    }

	private void _Start(State state)
	{
		switch (state) {
			case State.Hungry:
				StartHungry();
				break;
			case State.Walk:
				StartWalk();
            break;
		}
	}
	
	private void _Update(State state)
	{
		switch (state) {
			case State.Hungry:
				UpdateHungry();
				break;
			
			case State.Walk:
				UpdateWalk();
				break;
		}
	}

	private void _End(State state)
	{
		switch (state) {
			case State.Hungry:
				EndHungry();
				break;
			
			case State.Walk:
				EndWalk();
				break;
		}
	}
	
	/// <summary>
	/// Set animation enabled.
	/// </summary>
	protected virtual void _SetAnimationEnabled(bool enabled)
	{
		if (enabled) {
		} 
		else 
		{
			spriteAnimation.Stop();
		}
	}
	
	/// <summary>
	/// Update the specified isVisiable.
	/// </summary>
	public void UpdateInternal(bool visiable)
	{
        if (jumpTimeCount >= 0) {
            UpdateJump();
            return;
        }

		if ( !visiable )
		{
			// When hidden, the animation is stopped and the state machine skips the frame.
			if (m_BeforeAnimationEnabled != visiable)
			{
				m_BeforeAnimationEnabled = this.enabled;
				_SetAnimationEnabled(visiable);
			}
			return;
		}
		
		State state = ConvertState(animalManager.m_State);
		// beforeState starts as None, so the first visible frame starts the mapped state.
		if (beforeState != state)
		{
			_End(beforeState);
			_Start(state);
			beforeState = state;
		}
		_Update(state);
	}
	
	public void SetStart()
	{
		State state = ConvertState(animalManager.m_State);
		_Start(state);
	}
	
	protected virtual void StartHungry()
	{
		if (spriteAnimation != null)
		{
			spriteAnimation.Play(hungryAnimeName);
		}
	}
	
	protected virtual void EndHungry()
	{
	}
	
	protected virtual void UpdateHungry()
	{
		if (spriteAnimation == null) {
			return;
		}
		// エサを食べているので、アニメーションを再生する
		if (!spriteAnimation.IsPlaying(hungryAnimeName)) {
			spriteAnimation.Play(hungryAnimeName);
		}
	}

	protected virtual void StartWalk()
	{
        // The first pause comes after a random 0 to waitActionFreq seconds.
        waitTimeCountdown = UnityEngine.Random.value * waitActionFreq;
        waitCount = -1;
		_SetNextMovePoint();
	}
	
	protected virtual void EndWalk()
	{
		// Hands the held move point back to the DomesticAnimalManager.
		domesticAnimalManage.ResetMovePoint(movePointIndex);
	}

	protected void _SetNextMovePoint()
	{
		if (!spriteAnimation.IsPlaying(walkAnimName))
		{
			spriteAnimation.Play(walkAnimName);
		}
		
		var nextMovePoint = domesticAnimalManage.GetMovePoint(movePointIndex);
		
		fromPosition = NormalizePosition(transform.localPosition);
		toPosition = NormalizePosition(nextMovePoint.Key);
		// Keeps the index of the claimed point so the manager can choose the next point from it
		// and release it in EndWalk.
		movePointIndex = nextMovePoint.Value;
        // Speed varies by up to 10% per leg; for example, a distance of 4 at walkSpeed 2 takes
        // about 1.8 to 2.2 seconds.
        moveTime = (toPosition - fromPosition).magnitude / (UnityEngine.Random.Range(0.9f, 1.1f) * walkSpeed);
		moveTimeCount = 0;
	}
	
	protected virtual void UpdateWalk()
	{
		float deltaTime = Time.deltaTime;

		waitTimeCountdown -= deltaTime;
		
		if (waitTimeCountdown <= 0)
		{
			if (waitCount < 0)
			{
				// Picks 2, 3 or 4 plays of the wait animation, because the integer upper bound is
				// exclusive.
				waitCount = UnityEngine.Random.Range(2, 5);
			}
			
			if (0 < waitCount)
			{
				var animName = waitAnimName;
				// Movement stays paused while a wait animation plays, and the next one starts only
				// after it ends.
				if (spriteAnimation.IsPlaying(animName))
				{
					return;
				}
				waitCount--;
				spriteAnimation.Play(animName);
				return;
			}
			
			waitTimeCountdown = UnityEngine.Random.Range(0.8f, 1.2f) * waitActionFreq;
			// Takes the count from 0 to -1 so the next pause draws a fresh count.
			waitCount--;
		}
		
		if (!spriteAnimation.IsPlaying (walkAnimName)) {
			spriteAnimation.Play (walkAnimName);
		}
		
		moveTimeCount += deltaTime;
		float t = Mathf.Clamp01 (moveTimeCount / moveTime);
		
		transform.localPosition = Vector3.Lerp (fromPosition, toPosition, t);
		_SetSpriteDirection(fromPosition.x < toPosition.x);
		
		if (moveTimeCount >= moveTime)
		{
			// Arriving at a point brings the next pause 2 seconds closer.
			waitTimeCountdown -= 2.0f;
			_SetNextMovePoint();
		}
	}
	
	void _SetSpriteDirection(bool left)
	{
		var size = sprite.scale;
		// The x scale is positive when moving toward larger x and negative otherwise; its size is
		// kept.
		size.x = left ? Mathf.Abs(size.x) : -Mathf.Abs(size.x);
		sprite.scale = size;
	}
	
	private static Vector3 NormalizePosition(Vector3 p)
	{
		// For example, y = 150 gives z = 0.2, so animals further up the screen are drawn behind
		// lower ones.
		p.z = p.y / 750f;
		return p;
	}
	
	private enum State
	{
		None,
		Hungry,
		Walk,
	}
}
