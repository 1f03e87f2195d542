/*
 * A work state that has a character water every growing field of one item type, picking the
 * nearest unvisited field each pass and walking or running there. The interrupt set in the
 * constructor ends the state once `fieldSet` is empty. Routine keeps a working list of unvisited
 * fields, removing each one as it is chosen or when it stops growing, and refills the list from
 * `fieldSet` when it runs empty. When only one field is left, the character crosses over the top
 * of it to the other side and waters again, repeating each pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Farming : CharacterStateBase
{
    /// <summary>
    /// Offsets passed with the field's object manager to `GotoRunning` and `GotoWalk`.
    /// </summary>
    static readonly Vector2Int[] moveOffset = { new Vector2Int(0, 0), new Vector2Int(1, 1) };

    ItemList targetItem;
    FieldManager currentTargetField;
    HashSet<FieldManager> fieldSet;

    public CharacterState_Farming(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Farming, CharacterStateType.Work)
    {
        RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        targetItem = (ItemList)param;
        currentTargetField = null;
        fieldSet = FieldManager.GetGrowingField(targetItem);
        var nonWateredField = new List<FieldManager>(fieldSet);

        if (resumed)
        {
            // When resuming, the character is placed at one of four random spots around a random
            // growing field, 1 unit left or right and 0.5 or 1.5 units up; with no fields it goes
            // to a fixed map cell.
            if (fieldSet.Count > 0)
            {
                var fields = new FieldManager[fieldSet.Count];
                fieldSet.CopyTo(fields);
                var pos = fields[Random.Range(0, fields.Length)].transform.localPosition;
                float[] x = { -1, 1, 1, -1 };
                float[] y = { 1.5f, 1.5f, .5f, .5f };
                int i = Random.Range(0, x.Length);
                SetNormalizePosition(pos + new Vector3(x[i], y[i]));
            }
            else
            {
                SetPosition(MapController.sInstance.GetPositionByCoord(14, 6));
            }
        }

        while (true)
        {
            currentTargetField = null;
            float nearFieldDistance = float.MaxValue;
            Vector3 pos = GetPosition();

            int nearFieldIndex = -1;
            // `RemoveAt(i--)` drops a field that is no longer growing while keeping the loop on
            // the next entry.
            for (int i = 0; i < nonWateredField.Count; ++i)
            {
                var field = nonWateredField[i];
                if (field.m_State != FieldManager.FieldState.GROWING)
                {
                    nonWateredField.RemoveAt(i--);
                    continue;
                }

                Vector3 off = pos + new Vector3(-2, 1) - field.transform.localPosition;
                // The distance is the smaller squared distance to the field from the position
                // shifted by (-2,1) or by (2,1).
                var distance = Mathf.Min(off.sqrMagnitude, (pos + new Vector3(2, 1) - field.transform.localPosition).sqrMagnitude);
                if (distance < nearFieldDistance)
                {
                    nearFieldIndex = i;
                    nearFieldDistance = distance;
                    currentTargetField = field;
                }
            }
            // The chosen field is taken out of the list, so each field is visited once until the
            // list is refilled.
            if (nearFieldIndex >= 0) nonWateredField.RemoveAt(nearFieldIndex);

            if (currentTargetField == null) // 水やりが必要なフィールドがなかった
            {
                // Leaving the loop ends Routine; otherwise the list is refilled and one frame is
                // yielded before the fields are counted again.
                if (fieldSet.Count == 0)
                {
                    break;
                }
                else // まだ存在は残っているので再数える
                {
                    nonWateredField.Clear();
                    nonWateredField.AddRange(fieldSet);
                    yield return null;
                }
            }
            else
            {
                ObjectManager objManager = currentTargetField.GetComponent<ObjectManager>();

                RegisterMoveTarget(objManager);

                // Because the distance is squared, 100 means 10 units: a field 12 units away (144)
                // is reached by running, one 8 units away (64) by walking.
                if (nearFieldDistance > 100)
                {
                    GotoRunning(objManager, moveOffset, false);
                }
                else
                {
                    GotoWalk(objManager, moveOffset);
                }
                yield return null;

                // The field may have stopped growing during the move, so watering is skipped in
                // that case.
                if (currentTargetField.m_State == FieldManager.FieldState.GROWING)
                {
                    RunAsyncAndBlockedResume(Watering(currentTargetField));
                    yield return null;
                }

                UnregisterMoveTarget();

                // ラスト1枚は何回も水やりアニメを見せるために畑の上を通って左右を往復する
                if (currentTargetField.m_State == FieldManager.FieldState.GROWING && fieldSet.Count == 1)
                {
                    var basePosition = currentTargetField.transform.localPosition;
                    Vector3 up = basePosition + new Vector3(0, 2);
                    // If the field lies left of the character, the character is on its right, so
                    // the walk goes over the top at (0,2) to the left side (-2,1); the sign of x
                    // is then flipped to walk back.
                    Vector3 opposite = basePosition.x < GetPosition().x ? new Vector3(-2, 1) : new Vector3(2, 1);

                    GotoWalkLiner(new[] { up, basePosition + opposite });
                    yield return null;

                    RunAsyncAndBlockedResume(Watering(currentTargetField));
                    yield return null;

                    // 反対側へ戻る
                    opposite.x = -opposite.x;
                    GotoWalkLiner(new[] { up, basePosition + opposite });
                    yield return null;
                }
            }
        }

        yield break;
    }

    bool _IsCompleted()
    {
        // Before Routine sets `fieldSet` this returns false, so the interrupt cannot fire early.
        return fieldSet != null && fieldSet.Count <= 0;
    }
}
