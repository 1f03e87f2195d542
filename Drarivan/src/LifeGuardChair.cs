/*
 * Manages a decoration with several seats that characters claim one at a time. IsUsable claims the
 * first free seat within range by setting its bit in used, then packs that seat's points and the
 * shared timing ranges into a RoutineParam for CreateParam. The routine later calls Finish with
 * the same bit to release the seat. The busy queries read that mask, and any claim blocks the
 * object unless simultaneousUse is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LifeGuardChair : DecopartsManager
{
    /// <summary>
    /// Per-use settings: the entry, middle and action points belong to one seat, while the timing
    /// ranges and pose probability are shared by every seat.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 actionPoint;
        public float actionTime;
        public float actionStartTiming;
        public int useFlag;
        public int randomType;
        public float minActionTime;
        public float maxActionTime;
        public float minPlayTime;
        public float maxPlayTime;
        public float poseProbability;
        public Vector3 jumpOffset;
    }

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_LifeGuardChair;
    [SerializeField]
	private Vector3[] entryPoints;
    [SerializeField]
    private Vector3[] middlePoints;
    [SerializeField]
    private Vector3[] actionPoints;
    [SerializeField]
    private float[] sitTimes;
    [SerializeField]
    private float[] sitStartTimings;
    [SerializeField]
    private float minActionTime = 5.0f;
    [SerializeField]
    private float maxActionTime = 10.0f;
    [SerializeField]
    private float minPlayTime = 3.0f;
    [SerializeField]
    private float maxPlayTime = 10.0f;
    [SerializeField]
    private float poseProbability = 0.1f;
    [SerializeField]
    private bool simultaneousUse = false;
    [SerializeField]
    private Vector3 jumpOffset;
    [SerializeField]
    private float diffY;
    [SerializeField]
    protected List<SoundManager.SE> tapSE;
    [SerializeField]
    protected List<SoundManager.SE> actionSE;
    [SerializeField]
    private Renderer objectRenderer;
    /// <summary>
    /// Bitmask of claimed seats, where bit i set means entry point i is in use; only IsUsable and
    /// Finish change it after Awake.
    /// </summary>
    private int used;

    /// <summary>
    /// Three of the five entries are Left, so SetDirection faces a character left with probability
    /// 3/5.
    /// </summary>
    private Character.DIRECTION[] Directions = new Character.DIRECTION[]
    {
        Character.DIRECTION.Left,
        Character.DIRECTION.Left,
        Character.DIRECTION.Right,
        Character.DIRECTION.Left,
        Character.DIRECTION.Right,
    };

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy()
    {
        return used != 0;
    }

    public override bool IsAllBusy()
    {
        // With simultaneous use every seat bit must be set, e.g. three entry points need used ==
        // (1<<3)-1 = 7; otherwise a single claim makes the object fully busy.
        return (!simultaneousUse && used != 0) ||
               (simultaneousUse && used == (1 << entryPoints.Length) - 1);
    }

    public override bool IsPlayingAnimation()
    {
        return simultaneousUse ? IsAllBusy() : IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse)
            return ((1 << entryPointIndex) & used) != 0;

        return used != 0;
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

    public override void TapAction()
    {
        if (tapSE.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, tapSE.Count);
            EL_Singleton<SoundManager>.GetInstance().Play(tapSE[index]);
        }
    }

    public void PlaySE()
    {
        if (actionSE.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, actionSE.Count);
            // The action sound is skipped while the renderer is off-screen, though a random index
            // is still drawn.
            if (objectRenderer.isVisible)
                EL_Singleton<SoundManager>.GetInstance().Play(actionSE[index]);
        }
    }

    public IEnumerator SetDirection(Character character)
	{
		character.Direction = Directions[UnityEngine.Random.Range(0, Directions.Length)];
		// The three-second wait holds any caller that yields on this coroutine after the direction
		// is set.
		yield return new WaitForSeconds(3f);
	}

    public void Finish(int useFlag)
    {
        // Clears only the given bits, e.g. used 0b101 with Finish(0b001) leaves 0b100, so passing
        // the useFlag from IsUsable frees exactly that seat.
        used &= ~(useFlag);
    }

    protected override Param IsUsable(Character chara)
    {
        if (!simultaneousUse && used != 0)
        {
            return null;
        }

        var currentPos = chara.transform.localPosition - transform.localPosition;

        for (var index = 0; index < entryPoints.Length; index++)
        {
            var entry = RevisionTurn(entryPoints[index]);
            var useFlag = 1 << index;

            if ((used & useFlag) != 0) continue; // 使用中

            // The character must be near the turn-corrected entry point, with the squared distance
            // compared against ENTRY_DISTANCE_LIMIT_SQR.
            if ((entry - currentPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

            // The seat is claimed before the param is built, so a later call skips it until Finish
            // clears the bit.
            used |= (useFlag);

            RoutineParam param = new RoutineParam();
            param.entryPoint = TransformPoint(entryPoints[index]);
            param.middlePoint = TransformPoint(middlePoints[index]);
            param.actionPoint = TransformPoint(actionPoints[index]);
            param.actionTime = sitTimes[index];
            param.actionStartTiming = sitStartTimings[index];
            param.useFlag = useFlag;
            param.minActionTime = minActionTime;
            param.maxActionTime = maxActionTime;
            param.minPlayTime = minPlayTime;
            param.maxPlayTime = maxPlayTime;
            param.poseProbability = poseProbability;
            param.jumpOffset = jumpOffset;
            // When randomType is 0 the action point is lowered by diffY, e.g. y 5 with diffY 1.5
            // gives 3.5.
            if (param.randomType == 0)
            {
                var postion = param.actionPoint;
                postion.y = postion.y - diffY;
                param.actionPoint = postion;
            }

            return CreateParam(changeState, param);
        }

        return null;
    }
}
