/*
 * A character walks to a stand point, starts the decoration, cheers, then holds a swaying
 * sparkler. Its child objects are cycled as frames until the decoration reports its state has
 * ended. Then the frames are hidden, the sway stops, the character looks heartbroken, releases the
 * decoration and walks to the entry point. The routine fills the shared fields, and OnFinished
 * uses them to hide the sparkler and reset the frame counter. The parameter's type picks the
 * action, and CUSTOMER_00 is the only one handled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class CharacterState_Decoparts_HandFireWorks : CharacterState_DecopartsBase
{
    private HandFireWorks m_deco;
    private HandFireWorks.RoutineParam m_param;
    /// <summary>
    /// Each child of this object is one frame of the sparkler animation.
    /// </summary>
    private GameObject m_handFireWork;
    private Vector3 m_standPoint;
    private Vector3 m_endPos;
    private Animation m_swayAnim;
    /// <summary>
    /// One-based number of the shown child; 0 means no frame has been shown yet.
    /// </summary>
    private int m_childNo;
    /// <summary>
    /// Seconds per sparkler frame, restored after each step.
    /// </summary>
    private float m_timer = 0.08f;
    public CharacterState_Decoparts_HandFireWorks(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_HandFireWorks)
    {
    }

    
    /// <summary>
    /// Called only with true, and each call is followed by SetFront, so only the left or right
    /// choice is kept.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.HasTurned)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
        else
        {
            character.SetFront();
            if (objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
    }


    /// <summary>
    /// In an unturned scene an x of 0.3 becomes -0.3, while a negative x stays as it is.
    /// </summary>
    private void StartSway()
    {
        var pos = m_handFireWork.transform.localPosition.x;
        if (objManager.HasTurned)
        {
            if (null != m_swayAnim)
            {
                m_swayAnim.Play("HANDFIREWORK_Sway___turn");
            }
        }
        else
        {
            // Unturned scenes force a non-positive x so the sparkler sits on the left.
            if (pos > 0)
            {
                pos = -m_handFireWork.transform.localPosition.x;
            }
            
            if (null != m_swayAnim)
            {
                m_swayAnim.Play("HANDFIREWORK_Sway");
            }
        }
        m_handFireWork.transform.localPosition
            = new Vector3(pos, m_handFireWork.transform.localPosition.y, m_handFireWork.transform.localPosition.z);
    }

    private void StopSway()
    {
        // Like StartSway, this checks for a missing animation.
        if (null != m_swayAnim)
        {
            m_swayAnim.Stop();
        }
    }

    /// <summary>
    /// 飾り物moving状態.
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator OnDecopartsMoving()
    {
        // The base moving routine runs first, then the performance is ended and the shadow
        // restored.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        playing = false;
        RestoreShadow();
        animeManager.SetActiveShadow(true);

        if (decoparts != null)
        {
            (decoparts as HandFireWorks).Finish(m_param.type);
        }

        yield return null;
    }

    /// <summary>
    /// 飾り物終了状態.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        // This assumes the routine ran; m_handFireWork is null before that.
        m_handFireWork.SetActive(false);
        m_childNo = 0;
        RestoreShadow();
        animeManager.SetActiveShadow(true);

        if (decoparts != null)
        {
            (decoparts as HandFireWorks).Finish(m_param.type);
        }
    }
    
    /// <summary>
    /// 飾り物のメインルーチン.
    /// </summary>
    /// <param name="param_"></param>
    /// <param name="resumed"></param>
    /// <returns></returns>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        //キャッシュ
        m_deco = decoparts.GetComponent<HandFireWorks>();
        m_param = (HandFireWorks.RoutineParam)param_;
        // Both points are offsets from the decoration's local position.
        Vector3 basePos = m_deco.transform.transform.localPosition;
        m_standPoint = basePos + m_param.standPoint;
        m_endPos = basePos + m_param.entryPoint;
        m_handFireWork = m_param.handFireWork;
        m_swayAnim = m_param.swayAnim;

        switch (m_param.type)
        {
            case HandFireWorks.ActionType.CUSTOMER_00:
                RunAsyncAndBlockedResume(DefaultAction());
                break;
            default:
                // Only DEFAULT is handled, and any other type throws.
                throw new Exception("unknown customer type");
        }
		yield return null;
    }
   
    //立ちスパークルのパラパラアニメーション
    private void Frame()
    {
        // With four children, m_childNo goes 0 to 1, 2, 3, 4 and then wraps to 1, so children 0 to
        // 3 are shown in turn.
        m_timer -= Time.deltaTime;
        // Steps the frame about every 0.08 s, not every rendered frame.
        if (m_timer > 0.0f) { return; }
        foreach (Transform child in m_handFireWork.transform) // しかもループのため、配列を作る必要がない！ 
        {
            child.gameObject.SetActive(false);
        }
        //オブジェクトを回す.
        if (m_childNo + 1 < m_handFireWork.transform.childCount && m_childNo != 0)
        {
            m_childNo = m_childNo + 1;
        }
        else
        {
            m_childNo = 1;
        }
        // Converts the one-based counter to a child index.
        m_handFireWork.transform.GetChild(m_childNo - 1).gameObject.SetActive(true);
        m_timer = 0.08f;
    }
    
    /// <summary>
    /// パーティクル再生ルーチン
    /// </summary>
    private IEnumerator DefaultAction()
    {
        UpdateCharacterDivision(true);
        character.SetFront();
        GotoWalkLiner(m_standPoint);
        yield return null;

        m_deco.StartDeco();
        UpdateCharacterDivision(true);
        character.SetFront();
        PlayAnimeAsync(CharaAnime.Glad);
        yield return new WaitForSeconds(2.0f);
        PlayAnimeAsync(CharaAnime.HandFireWork_PrePare);
        yield return null;
 
        m_handFireWork.SetActive(true);
        StartSway();

        // The sparkler animates until the decoration reports that its state has ended.
        while(!m_deco.IsStateEnd())
        {
            // The looping pose is requested on every frame while the sparkler animates.
            PlayLoop(CharaAnime.HandFireWork_Active);
            Frame();
            yield return null;
        }

        // Hides every frame before the 3-second wind-down.
        foreach (Transform child in m_handFireWork.transform)
        {
            child.gameObject.SetActive(false);
        }
       
        yield return new WaitForSeconds(3.0f);
        m_handFireWork.SetActive(false);
        StopSway();
        character.SetFront();
        PlayLoop(CharaAnime.Heartbroken);
        yield return new WaitForSeconds(3.0f);

        // The decoration is released before the walk off, so it does not wait for the character to
        // leave.
        m_deco.ReleaseDeco();
        GotoWalkLinerNoNormalize(m_endPos);
        yield return null;

    }
}
