/*
 * Hands out the entry slots of a decoration to nearby characters and tracks which slots are taken
 * in the bitmask m_Used. IsUsable picks the first free slot whose turned entry point lies within
 * range and sets that slot's bit. It then builds a RoutineParam carrying the slot's route and
 * returns it for the Decoparts_Newyear17Fukuwarai state. Finish releases the slot, and once no
 * slot is taken it resets all flags. Clear(true) also puts every part sprite back at its set
 * position; it runs on Awake, on position or turn change, and on every Update while objManager is
 * not fixed. Outside callers set and read the success, result and finish flags, and a raised
 * finish flag stops new characters from being accepted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Newyear17Fukuwarai : DecopartsManager {
    public enum ActionType {
        IN,
        GUEST,
        NUM
    }
    /// <summary>
    /// Data for one character's assignment: index is the slot number and useFlag is that slot's
    /// single bit in m_Used.
    /// </summary>
    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType = ActionType.IN;
        public int index = 0;
        public int useFlag = 0;
        public RouteParam param = null;
    }
    /// <summary>
    /// Serializable so the array can be filled in the inspector; IsUsable pairs routeParam[i] with
    /// entryPoints[i] by index, so routeParam needs at least as many entries as entryPoints.
    /// </summary>
    [System.Serializable]
    public class RouteParam {
        public ActionType type = ActionType.IN;
        public Vector3[] path;
        public int index = 0;
    }
    /// <summary>
    /// Local offsets from this object; each one is flipped with RevisionTurn before the range
    /// check.
    /// </summary>
    public Vector3[] entryPoints;
    public RouteParam[] routeParam;
    public Vector3[] partsSuccessPosition;
    /// <summary>
    /// Read as partsSetPosition[i] for each partsObject[i] in Clear, so it needs at least as many
    /// entries as partsObject.
    /// </summary>
    public Vector3[] partsSetPosition;
    public exSprite[] partsObject;
    public Vector3 rollingPosition;

    private List<Character> m_CharaList = new List<Character>();
    /// <summary>
    /// Bit i set means entry slot i is taken.
    /// </summary>
    private int m_Used = 0;
    private int m_PrevUsed = 0;
    private float m_WaitTime = 0.0f;
    private float m_WaitTimeMax = 0.0f;
    private bool m_SuccessFlag = false;
    private bool m_ResultFlag = false;
    private bool m_FinishFlag = false;

    /// <summary>
    /// With pos false the flags and character list are reset but the part sprites stay where they
    /// are, which is how Finish calls it.
    /// </summary>
    private void Clear(bool pos = true) {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0.0f;
        m_WaitTimeMax = 0.0f;
        m_SuccessFlag = false;
        m_ResultFlag = false;
        m_FinishFlag = false;
        m_CharaList.Clear();
        if (pos == true) {
            for (int i = 0; i < partsObject.Length; i++) {
                this.SetActivePartsObject(i, true, RevisionTurn(partsSetPosition[i]));
            }
        }
    }

    /// <summary>
    /// Returns the first route whose type matches, or null when none matches.
    /// </summary>
    public RouteParam GetRouteParam(ActionType type) {
        for (int i = 0; i < routeParam.Length; i++) {
            if (routeParam[i].type == type) {
                return routeParam[i];
            }
        }
        return null;
    }

    /// <summary>
    /// For example, with m_Used = 0b101, index 2 gives true and index 1 gives false.
    /// </summary>
    public bool IsActive(int index) {
        if ((m_Used & (1 << index)) != 0) {
            return true;
        }
        return false;
    }

    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }

    protected override void Awake() {
        base.Awake();
        this.Clear(true);
    }

    protected override void OnChangePosition() {
        this.Clear(true);
    }

    protected override void OnChangeTurn() {
        this.Clear(true);
    }

    /// <summary>
    /// useFlag is the RoutineParam.useFlag given out by IsUsable; with m_Used = 0b11 and useFlag
    /// 0b01 the mask becomes 0b10, so Clear is not reached.
    /// </summary>
    public void Finish(int useFlag, Character chara, int index) {
        m_Used &= ~useFlag;
        if (m_CharaList.Contains(chara) == true) {
            m_CharaList.Remove(chara);
        }
        if (m_Used == 0) {
            this.Clear(false);
        }
    }

    /// <summary>
    /// Slots are tried in index order, so the lowest free slot in range wins; null means no slot,
    /// or the finish flag is set.
    /// </summary>
    protected override Param IsUsable(Character chara) {
        if (m_FinishFlag == true) {
            return null;
        }
        // Character offset from this object in local space, compared against each turned entry
        // point.
        Vector3 distance = chara.transform.localPosition - this.transform.localPosition;
        for (int i = 0; i < entryPoints.Length; i++) {
            int index = i;
            Vector3 entryPoint = RevisionTurn(entryPoints[index]);
            int useFlag = (1 << index);
            if ((useFlag & m_Used) != 0) {
                continue;
            }
            Vector3 offset = entryPoint - distance;
            // Only x and y are compared. A squared limit of 4 means within 2 units. Taken slots
            // and free slots that are out of range are skipped.
            if (new Vector2(offset.x, offset.y).sqrMagnitude > 4.0f) {
                continue;
            }
            // The bit is set before returning, so a later call for another character skips this
            // slot.
            m_Used |= useFlag;
            RoutineParam routineParam = new RoutineParam();
            routineParam.actionType = routeParam[index].type;
            routineParam.index = index;
            routineParam.useFlag = useFlag;
            // Stored with TransformPoint on the unturned point, unlike the RevisionTurn value used
            // for the range check.
            routineParam.entryPoint = TransformPoint(entryPoints[index]);
            routineParam.param = routeParam[index];
            if (m_CharaList.Contains(chara) == false) {
                m_CharaList.Add(chara);
            }
            return CreateParam(CharacterState.Decoparts_Newyear17Fukuwarai, routineParam);
        }
        return null;
    }

    public override void TapAction() {
        base.TapAction();
    }

    protected override void Update() {
        base.Update();
        // While objManager reports not fixed, every slot and flag is reset and the parts are
        // snapped back on every frame.
        if (this.objManager.IsFixed() == false) {
            Clear(true);
            return;
        }
    }

    public void SetActivePartsObject(int index, bool act, Vector3 pos) {
        // Position is set before the active state, so a part is placed before it shows.
        this.partsObject[index].transform.localPosition = pos;
        this.partsObject[index].gameObject.SetActive(act);
    }

    public bool CheckSucccess() {
        return m_SuccessFlag;
    }

    /// <summary>
    /// result defaults to false, so a one-argument call also clears the result flag.
    /// </summary>
    public void SetSucccess(bool success, bool result = false) {
        m_SuccessFlag = success;
        m_ResultFlag = result;
    }

    public bool CheckResult() {
        return m_ResultFlag;
    }

    public void SetFinish(bool finish) {
        m_FinishFlag = finish;
    }

    public bool CheckFinish() {
        return m_FinishFlag;
    }
}
