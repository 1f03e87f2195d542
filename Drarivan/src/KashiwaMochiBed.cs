/*
 * Gives one character at a time a lie-down action on a bed. A single busy flag answers every busy
 * query; IsUsable sets it and Finish clears it. OpenBed and CloseBed swap which of two bed objects
 * is shown.
 */
using System;
using UnityEngine;

public class KashiwaMochiBed : DecopartsManager
{
    [Serializable]
    public class Route
    {
        public Vector3 sitStartPoint;

        public int sitPointIndex;
    }

    [SerializeField]
    public Vector3[] entryPoints;

    [SerializeField]
    public Vector3[] layStartPoints;

    [SerializeField]
    public Vector3[] layPoints;

    [SerializeField]
    public Vector3[] layEndPoints;

    [SerializeField]
    public GameObject closeBed;

    [SerializeField]
    public GameObject openBed;

    private bool busy;

    [SerializeField]
    public float sittingTime = 0.6f;

    [SerializeField]
    public float minLayTime = 20f;

    [SerializeField]
    public float maxLayTime = 40f;

    public override Vector3[] GetEntryPoints()
    {
        return this.RevisionTurn(this.entryPoints);
    }

    public override bool IsBusy()
    {
        return this.busy;
    }

    public override bool IsAllBusy()
    {
        return this.IsBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return this.IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return this.IsBusy();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public void Finish()
    {
        this.busy = false;
    }

    /// <summary>
    /// Passes the character's offset through RevisionTurn and compares it with the unturned entry
    /// points. The first entry in reach decides: if the bed is busy, it returns null without trying
    /// the rest.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        Vector3 charaPos = this.RevisionTurn(chara.transform.localPosition - base.transform.localPosition);
        for (int i = 0; i < this.entryPoints.Length; i++)
        {
            Vector3 entryPoint = this.entryPoints[i];
            if ((entryPoint - charaPos).sqrMagnitude <= DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR)
            {
                if (!this.busy)
                {
                    this.busy = true;
                    KashiwaMochiBed.RoutineParam routineParam = new KashiwaMochiBed.RoutineParam();
                    routineParam.entryPoint = this.TransformPoint(entryPoint);
                    // layStartPoints, layPoints and layEndPoints are indexed like entryPoints and
                    // need at least as many elements; each point goes out through TransformPoint.
                    routineParam.layStartPoint = this.TransformPoint(this.layStartPoints[i]);
                    routineParam.layPoint = this.TransformPoint(this.layPoints[i]);
                    routineParam.layEndPoint = this.TransformPoint(this.layEndPoints[i]);
                    return base.CreateParam(CharacterState.Decoparts_KashiwaMochiBed, routineParam);
                }
                return null;
            }
        }
        return null;
    }

    public void OpenBed()
    {
        // Exactly one of the two bed objects is left active after each call.
        this.closeBed.SetActive(false);
        this.openBed.SetActive(true);
    }

    public void CloseBed()
    {
        this.openBed.SetActive(false);
        this.closeBed.SetActive(true);
    }

    [Serializable]
    public class RoutineParam
    {
        public Vector3 entryPoint;

        public Vector3 layStartPoint;

        public Vector3 layPoint;

        public Vector3 layEndPoint;
    }
}
