/*
 * Plays a character's visit to an AcornHouse part in one of three ways chosen by
 * RoutineParam.type: sit inside, rest inside, or crawl into the loft. Each visit runs to the stand
 * point, waits up to about one second at the door for canEnter, then walks in to the rest point,
 * opening and closing the door. Each visit ends by releasing the part and waiting for IsStateEnd,
 * then walks out through the stand point to the entry point. Sitting lowers the character 0.3
 * units and leaving raises it 0.3. The loft visit slides between two points over six seconds each
 * way. OnFinished also closes the door and window.
 */
using System.Collections;
using UnityEngine;
public class CharacterState_Decoparts_AcornHouse : CharacterState_DecopartsBase
{
    private AcornHouse m_deco;
    private AcornHouse.RoutineParam m_param;
    private GameObject m_acornHouse;
    private float m_timer = 1f;

    private Vector3 m_standPoint;
    private Vector3 m_sitPoint;
    private Vector3 m_endPos;
    private Vector3 m_restPos;
    private Vector3 m_loftPos;
    private Vector3 m_loftPreParePos;

    public CharacterState_Decoparts_AcornHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_AcornHouse)
    {

    }

    /// <summary>
    /// Entering faces back, leaving faces front; the side flips with HasTurned.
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

    protected override IEnumerator OnDecopartsMoving()
    {
        // Base handling (position fix, optional reaction, quit) runs first; the part is finished
        // afterwards.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        playing = false;
        RestoreShadow();
        animeManager.SetActiveShadow(true);
        if (decoparts != null)
        {
            (decoparts as AcornHouse).Finish(m_param.type);
        }
        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();
        animeManager.SetActiveShadow(true);
        // Door and window are closed here, but the moving interrupt only finishes the part.
        if (decoparts != null)
        {
            (decoparts as AcornHouse).CloseDoor();
            (decoparts as AcornHouse).CloseWindow();
            (decoparts as AcornHouse).Finish(m_param.type);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_deco = decoparts.GetComponent<AcornHouse>();
        m_param = (AcornHouse.RoutineParam)param_;
        // All points are offsets from the house's local position.
        Vector3 basePos = m_deco.transform.transform.localPosition;
        m_standPoint = basePos + m_param.standPoint;
        m_sitPoint = basePos + m_param.sitPoint;
        m_endPos = basePos + m_param.entryPoint;
        m_restPos = basePos + m_param.restPoint;
        m_loftPos = basePos + m_param.loftPoint;
        m_loftPreParePos = basePos + m_param.loftPreParePoint;

        UpdateCharacterDivision(true);
        character.SetFront();

        GotoRunningLinerNoNormalize(m_standPoint, false, 1, false);
        yield return null;

        // CUSTOMER_00 sits, CUSTOMER_01 rests, CUSTOMER_02 uses the loft; any other type throws.
        AcornHouse.ActionType a_type = m_param.type;
        switch (a_type)
        {
            case AcornHouse.ActionType.CUSTOMER_00:
                RunAsyncAndBlockedResume(SitAction());
                break;
            case AcornHouse.ActionType.CUSTOMER_01:
                RunAsyncAndBlockedResume(RestAction());
                break;
            case AcornHouse.ActionType.CUSTOMER_02:
                RunAsyncAndBlockedResume(LoftAction());
                break;
            default:
                throw new System.Exception("unknown customer type");
        }
        yield return null;
    }

    private IEnumerator SitAction(){
        // ドア前待機
        m_deco.PrepareDeco();
        // Waits until canEnter or about one second, whichever comes first; the door is opened
        // either way.
        m_timer = 1f;
        while (!m_deco.canEnter() && m_timer >= 0)
        {
            m_timer -= Time.deltaTime;
            PlayLoop(CharaAnime.Wait);
            yield return null;
        }

        // ドアが開いたら入室
        m_deco.OpenDoor();
        yield return null;
        // Every visit walks in to the rest point first; the sit visit goes on from there to the
        // sit point.
        GotoWalkLinerNoNormalize(m_restPos);
        yield return null;
        m_deco.CloseDoor();
        yield return null;

        // 移動
        GotoWalkLinerNoNormalize(m_sitPoint);
        yield return null;
        // Sit pose is set up only after the part starts.
        m_deco.StartDeco();

        UpdateCharacterDivision(true);
        character.SetFront();
        SetSitPosition();

        PlayLoop(CharaAnime.Sit);
        yield return null;

        // Sits for about 18 seconds of frame time before release.
        m_timer = 18f;
        while(m_timer >= 0)
        {
            m_timer -= Time.deltaTime;
            PlayLoop(CharaAnime.Sit);
            yield return null;
        }

        // 離席
        m_deco.ReleaseDeco();
        while (!m_deco.IsStateEnd())
        {
            PlayLoop(CharaAnime.Sit);
            yield return null;
        }

        // 移動
            
        m_deco.OpenDoor();
        yield return null;
        // Raises the character 0.3 before walking out, undoing SetSitPosition so the height
        // matches the one it entered with.
        SetStandPosition();
        GotoWalkLinerNoNormalize(m_standPoint);
        yield return null;
        GotoWalkLinerNoNormalize(m_endPos);
        yield return null;
        m_deco.CloseDoor();
        yield return null;
    }
    private IEnumerator RestAction()
    {
        // ドア前待機
        m_deco.PrepareDeco();
        m_timer = 1f;
        while (!m_deco.canEnter() && m_timer >= 0)
        {
            m_timer -= Time.deltaTime;
            PlayLoop(CharaAnime.Wait);
            yield return null;
        }
        // ドアが開いたら入室
        m_deco.OpenDoor();
        yield return null;
        GotoWalkLinerNoNormalize(m_restPos);
        yield return null;
        m_deco.CloseDoor();
        yield return null;

        // Unlike SitAction, the character sits right at the rest point.
        m_deco.StartDeco();

        UpdateCharacterDivision(true);
        character.SetFront();
        SetSitPosition();

        PlayLoop(CharaAnime.Sit);
        yield return null;

        m_timer = 18f;
        while (m_timer >= 0)
        {
            m_timer -= Time.deltaTime;
            PlayLoop(CharaAnime.Sit);
            yield return null;
        }

        m_deco.ReleaseDeco();
        while (!m_deco.IsStateEnd())
        {
            PlayLoop(CharaAnime.Sit);
            yield return null;
        }
        m_deco.OpenDoor();
        yield return null;
        SetStandPosition();
        GotoWalkLinerNoNormalize(m_standPoint);
        yield return null;
        GotoWalkLinerNoNormalize(m_endPos);
        yield return null;
        m_deco.CloseDoor();
        yield return null;
    }
    private IEnumerator LoftAction()
    {
        // ドア前待機
        m_deco.PrepareDeco();
        m_timer = 1f;
        while (!m_deco.canEnter() && m_timer >= 0)
        {
            m_timer -= Time.deltaTime;
            PlayLoop(CharaAnime.Wait);
            yield return null;
        }
        // ドアが開いたら入室
        m_deco.OpenDoor();
        yield return null;
        GotoWalkLinerNoNormalize(m_restPos);
        yield return null;
        m_deco.CloseDoor();
        yield return null;

        m_deco.StartDeco();

        UpdateCharacterDivision(true);
        character.SetFront();
        // Jumps to the loft prepare point and crawls in place for about 3 seconds before the
        // window opens.
        SetPosition(m_loftPreParePos);
        PlayLoop(CharaAnime.CrawlFront);
        yield return null;

        m_timer = 3;
        while (m_timer >= 0)
        {
            m_timer -= Time.deltaTime;
            yield return null;
        }

        m_deco.OpenWindow();
        yield return null;

        const float time = 6f;
        float t = 0.0f;
        // t / time runs from 0 to 1 over six seconds; at t = 3 the character is halfway from the
        // prepare point to the loft point. Vector3.Lerp clamps t, so the last frame cannot
        // overshoot.
        while (t < time)
        {
            t += Time.deltaTime;

            SetPosition(Vector3.Lerp(m_loftPreParePos, m_loftPos, t / time));
            PlayLoop(CharaAnime.CrawlFront);
            yield return null;
        }
        // Stays in the loft for about 10 seconds.
        m_timer = 10;
        while (m_timer >= 0)
        {
            m_timer -= Time.deltaTime;
            PlayLoop(CharaAnime.CrawlFront);
            yield return null;
        }

        // The same six-second slide in reverse, from loft back to the prepare point.
        t = 0.0f;
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(m_loftPos, m_loftPreParePos, t / time));
            PlayLoop(CharaAnime.CrawlFront);
            yield return null;
        }
        m_deco.CloseWindow();
        yield return null;
        // Jumps back to the rest point once the window is closed.
        SetPosition(m_restPos);
        yield return null;
        m_deco.ReleaseDeco();
        while (!m_deco.IsStateEnd())
        {
            PlayLoop(CharaAnime.Sit);
            yield return null;
        }
        m_deco.OpenDoor();
        yield return null;
        SetStandPosition();
        GotoWalkLinerNoNormalize(m_standPoint);
        yield return null;
        GotoWalkLinerNoNormalize(m_endPos);
        yield return null;
        m_deco.CloseDoor();
        yield return null;
    }

    /// <summary>
    /// Shifts y relative to the current position, so two calls lower the character by 0.6.
    /// </summary>
    private void SetSitPosition()
    {
        var position = GetPosition();
        position.y -= 0.3f;
        SetPosition(position);
    }

    private void SetStandPosition()
    {
        var position = GetPosition();
        position.y += 0.3f;
        SetPosition(position);
    }
}
