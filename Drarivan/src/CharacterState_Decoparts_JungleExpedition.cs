/*
 * Takes a character across the jungle decoration in one of two ways, picked by the action type. It
 * either walks the path while the bridge is marked in use, or jumps onto a rope, rides its swing
 * and leaps off to the side it swung toward. The grab is recorded in m_RopeUse. ReleaseRope is
 * called from the routine, from OnFinished and from OnDecopartsMoving, so the rope is handed back
 * whichever way the state ends.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Jungle expedition: swing across on a rope and let go when it swings far enough, or cross the
/// swaying wooden bridge, then leave.
/// </summary>
public class CharacterState_Decoparts_JungleExpedition : CharacterState_DecopartsBase
{
    private JungleExpedition m_Decoparts;
    private JungleExpedition.RoutineParam m_Param;
    /// <summary>
    /// True only between taking a rope or bridge with SetRopeUse and handing it back. ReleaseRope
    /// clears it first, so a second call does nothing.
    /// </summary>
    private bool m_RopeUse = false;

    public CharacterState_Decoparts_JungleExpedition(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_JungleExpedition)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();
        if (m_Decoparts != null && m_Param != null)
        {
            ReleaseRope();
            // Finish also puts the character's rotation back.
            m_Decoparts.Finish(m_Param.useFlag, character, m_Param.index);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        if (m_Decoparts != null)
        {
            ReleaseRope();
            character.transform.localRotation = Quaternion.identity;
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    private void ReleaseRope()
    {
        if (!m_RopeUse) return;
        m_RopeUse = false;
        Transform dummy = null;
        // SetRopeUse needs the ref argument, but its result is not needed when releasing.
        m_Decoparts.SetRopeUse(m_Param.actionType, false, ref dummy);
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (JungleExpedition)decoparts;
        m_Param = (JungleExpedition.RoutineParam)param_;
        Vector3[] path = TransformPoint(m_Param.routeParam.path);
        Transform rope = null;

        GotoRunningLinerNoNormalize(m_Param.entryPoint);
        yield return null;

        playing = true;
        if (m_Param.actionType == JungleExpedition.ActionType.WOOD_WALK1 || m_Param.actionType == JungleExpedition.ActionType.WOOD_WALK2)
        {
            // 揺れる吊り橋を渡る
            m_Decoparts.SetRopeUse(m_Param.actionType, true, ref rope);
            m_RopeUse = true;
            GotoWalkLinerNoNormalize(path);
            yield return null;
            ReleaseRope();
        }
        else
        {
            // ロープに飛びつく
            SetLookDirectionLR(path[0]);
            PlayJumpMotionAsync(path[0]);
            yield return null;
            HideShadow();

            m_Decoparts.SetRopeUse(m_Param.actionType, true, ref rope);
            m_RopeUse = true;
            // The character's position in the rope's local space. Re-applying it each frame keeps
            // the character on the same spot of the swinging rope.
            Vector3 offset = rope.InverseTransformPoint(character.transform.position);
            PlayLoop(CharaAnime.RopeHangOnFront);

            // ロープが大きく振れたところで手を離す
            int ropeIndex = (int)m_Param.actionType;
            float hold = Random.Range(3f, 8f);
            bool throwLeft = false;
            while (!RequestingAbort())
            {
                character.transform.position = rope.TransformPoint(offset);
                character.transform.localRotation = rope.localRotation;
                hold -= Time.deltaTime;
                // After a random 3 to 8 second hold, each frame checks the left side first, then
                // the right. The loop ends as soon as either check returns true, or on an abort
                // request, which leaves throwLeft false.
                if (hold <= 0f)
                {
                    throwLeft = m_Decoparts.CheckRopeThrowLeft(ropeIndex);
                    if (throwLeft || m_Decoparts.CheckRopeThrowRight(ropeIndex)) break;
                }
                yield return null;
            }
            ReleaseRope();
            character.transform.localRotation = Quaternion.identity;

            // 振れた側の端に着地する
            Vector3 land = path[path.Length - 1];
            // With a path such as [grab, left end, right end], a left throw lands on path[1], and
            // a right throw or an abort lands on path[2]. A two-point path always lands on its
            // last point.
            if (throwLeft && path.Length > 2) land = path[1];
            SetLookDirectionLR(land);
            PlayJumpMotionAsync(land);
            yield return null;
            RestoreShadow();
            PlayAnimeAsync(CharaAnime.Glad);
            yield return null;
        }
        playing = false;
        SetNormalizePosition();
    }
}
