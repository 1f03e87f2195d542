/*
 * Drives a character through a short scripted visit to the RyuguSeatreasureBox decoration.
 * DecopartsRoutine casts its param to RoutineParam and keeps it, runs the character to the entry
 * point and faces it by the box's turned state. It then plays the box's open and effect steps in
 * time with the character's wait and surprise animations. OnFinished uses the stored routineParam
 * to pass useFlag and index back to the box, so the box's Finish is skipped if the routine never
 * started.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 龍宮・海の宝箱のデコパーツ状態
/// </summary>
#region CharacterState_Decoparts_RyuguSeatreasureBox
public class CharacterState_Decoparts_RyuguSeatreasureBox : CharacterState_DecopartsBase
{
    #region DEFINITIONS


    #endregion // DEFINITIONS

    #region MEMBER_VARIABLES

    /// <summary>
    /// 龍宮・海の宝箱
    /// </summary>
    RyuguSeatreasureBox nyankoStatue = null;

    /// <summary>
    /// Set only when DecopartsRoutine starts; OnFinished calls the box's Finish only while this is
    /// non-null.
    /// </summary>
    RyuguSeatreasureBox.RoutineParam routineParam = null;

    #endregion // MEMBER_VARIABLES


    #region PROPERTIES


    #endregion // PROPERTIES
    #region FOR_STATE_USER

    public CharacterState_Decoparts_RyuguSeatreasureBox(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_RyuguSeatreasureBox)
    {
    }
    public override void OnFinished()
    {
        RestoreShadow();
        if (decoparts != null)
        {
            if (routineParam != null)
            {
                (decoparts as RyuguSeatreasureBox).Finish(routineParam.useFlag, character,routineParam.index);
            }
        }
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            // The part goes back to unit scale and zero rotation before the base moving routine
            // runs.
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        yield return null;
    }


    #endregion // FOR_STATE_USER
    #region FOR_STATE_INTERNAL

    /******** CharacterState_Decoparts_RyuguSeatreasureBox フェーズ *******/
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        //ここに各デコパーツについてのキャラの動きを記述する。

        routineParam = (RyuguSeatreasureBox.RoutineParam)param_;

        nyankoStatue = decoparts.GetComponent<RyuguSeatreasureBox>();

        GotoRunningLinerNoNormalize(routineParam.entryPoint, false);
        yield return null;

        //向き設定（表示オブジェクトが反転しているかで向きを決める）
        if (decoparts.IsTurned())
        {
            character.Direction = Character.DIRECTION.Back;
        }
        else
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        yield return null;

        // Timeline after arrival: a 1.0 s wait loop, the box opens, 0.4 s, the effect plays, 0.1
        // s, a Surprise animation, then a 2.0 s wait loop.
        PlayLoop(CharaAnime.Wait);
        WaitForSecond(1.0f);
        yield return null;

        //----------

        nyankoStatue.PlayOpen();
        WaitForSecond(0.4f);
        yield return null;

        nyankoStatue.PlayEffect();
        WaitForSecond(0.1f);
        yield return null;

        PlayAnimeAsync(CharaAnime.Surprise);
        yield return null;

        PlayLoop(CharaAnime.Wait);
        WaitForSecond(2.0f);

        yield return null;
    }

    #endregion // FOR_STATE_INTERNAL
}
#endregion // CharacterState_Decoparts_RyuguSeatreasureBox
