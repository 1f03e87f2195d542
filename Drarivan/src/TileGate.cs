/*
 * Manages a one-at-a-time gate. The single used flag covers all entry points. IsUsable takes the
 * first entry point within range, sets used, and returns its entry, wait and exit points through
 * CreateParam, while Finish clears the flag. Door coroutines build the clip name from the object's
 * name and add a turn suffix when the object has turned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TileGate : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 waitPoint;
        public Vector3 exitPoint;
    }

    [SerializeField]
    private Vector3[] m_EntryPoints;
    [SerializeField]
    private Vector3[] m_WaitPoint;
    [SerializeField]
    private Vector3[] m_ExitPoints;
    [SerializeField]
    private GameObject m_DoorObject;
    [SerializeField]
    private Animation m_DoorAnimation;
    [SerializeField]
    private Vector3 m_DoorDefaultPosition = new Vector3(0.5f, 1.25f, 0.0f);
    private readonly string DOOR_ANIME_NAME = "_Door";
    private readonly string DOOR_OPEN = "_Open";
    private readonly string DOOR_CLOSE = "_Close";
    private readonly string DOOR_TURN = "___turn";

    /// <summary>
    /// True from a successful IsUsable until Finish, and it blocks every entry point at once.
    /// </summary>
    private bool used;


    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    public override bool IsBusy()
    {
        return used;
    }

    public override bool IsAllBusy()
    {
        return used;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation()
    {
        // Busy here means only that the door animation is playing, not that the gate is in use.
        return m_DoorAnimation.isPlaying;
    }

    public void Finish()
    {
        used = false;
    }

    protected override void Awake()
    {
        base.Awake();

        used = false;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Length; i++)
        {
            if (IsBusyByEntryPoint(i))
            {
                continue;
            }

            Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
            {
                if ((entryPoint - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                {
                    continue;
                }

                // Set before returning, so no second character can use the gate until Finish.
                used = true;

                // チケットの登録
                RoutineParam routineParam = new RoutineParam();
                routineParam.entryPoint = entryPoint;
                routineParam.waitPoint = RevisionTurn(m_WaitPoint[i]);
                routineParam.exitPoint = RevisionTurn(m_ExitPoints[i]);
                return CreateParam(CharacterState.Decoparts_TileGate, routineParam);
            }
        }

        return null;
    }

    public void ResetDoor()
    {
        m_DoorAnimation.Stop();
        // Puts the door back at its default position, taken through RevisionTurn so it matches the
        // gate's turn.
        m_DoorAnimation.transform.localPosition = RevisionTurn(m_DoorDefaultPosition);
    }

    public IEnumerator PlayOpenDoorAnimation()
    {
        // For an object named "Gate", this builds "Gate_Door_Open", or "Gate_Door_Open___turn"
        // when objManager reports a turn.
        string doorAnimationName = transform.name + DOOR_ANIME_NAME + DOOR_OPEN;
        if (objManager.HasTurned)
        {
            doorAnimationName += DOOR_TURN;
        }

        // If another clip is already playing, this clip is not started, and the wait loop below
        // then only waits while this named clip itself is playing.
        if (m_DoorAnimation.isPlaying == false)
        {
            m_DoorAnimation.Play(doorAnimationName);
            // Waits one frame after Play before the playing check, so the loop below sees the clip
            // as started.
            yield return null;
        }

        // プレイが終わるまで待機
        while (m_DoorAnimation.IsPlaying(doorAnimationName))
        {
            yield return null;
        }

        yield return null;
    }

    public IEnumerator PlayCloseDoorAnimation()
    {
        string doorAnimationName = transform.name + DOOR_ANIME_NAME + DOOR_CLOSE;
        if (objManager.HasTurned)
        {
            doorAnimationName += DOOR_TURN;
        }

        // Unlike opening, closing does not wait for the clip to end; the coroutine finishes after
        // about two frames.
        if (m_DoorAnimation.isPlaying == false)
        {
            m_DoorAnimation.Play(doorAnimationName);
            yield return null;
        }

        yield return null;
    }
}
