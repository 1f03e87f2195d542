using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_PastaShopDecoparts : CharacterState_DecopartsBase
{
    PastaShopDecoparts.RoutineParam m_RoutineParam;
    PastaShopDecoparts m_Facility;

    Vector3 m_EntryPosition = Vector3.zero;
    List<Vector3> m_ThreshouldPositions = new List<Vector3>();
    Vector3 m_SitPosition = Vector3.zero;


    public CharacterState_Decoparts_PastaShopDecoparts(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PastaShopDecoparts)
    {
    }
    public override void OnFinished()
    {
        base.OnFinished();

        if (m_Facility != null) m_Facility.HidePasta();

        RestoreShadow();

        if (m_Facility != null) 
        {
            m_Facility.Finish();
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_RoutineParam = (PastaShopDecoparts.RoutineParam)param_;
        m_Facility = (PastaShopDecoparts)decoparts;

        m_EntryPosition = m_RoutineParam.entryPoint;
        m_ThreshouldPositions = m_RoutineParam.threthouldPoints;
        m_SitPosition = m_RoutineParam.sitPoint;


        // An unplayable facility makes the customer react angrily, then releases the facility
        // without sitting.
        if (m_Facility.IsFacilityPlayable())
        {
            RunAsyncAndBlockedResume(_SitDown());
            yield return null;
        }
        else
        {
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;

            m_Facility.Finish();
            yield break;
        }
    }

    private IEnumerator _SitDown()
    {
        GotoWalkLinerNoNormalize(m_EntryPosition);
        yield return null;

        // The threshold points are walked in list order, from the entry side toward the seat.
        GotoWalkLinerNoNormalize( m_ThreshouldPositions.ToArray());
        yield return null;

        SetLookDirection(m_EntryPosition);

        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_SitPosition, m_Facility.m_SitTime);
        yield return null;

        SetPosition(m_SitPosition);

        m_Facility.ShowPasta(); //●パスタを表示

        // The shadow stays hidden while seated and is restored before standing up and when the
        // state finishes.
        HideShadow();

        SetLookDirection(m_Facility.transform.localPosition);

        animeManager.PlayLoop(CharaAnime.Sit2);

        // Sit duration is a random float between the facility's minimum and maximum sit times.
        float waitTime = Random.Range(m_Facility.m_MinSitTime, m_Facility.m_MaxSitTime);
        float waitDeltaTime = 0;

        // Sitting ends early when an abort is requested or when the facility manager stops
        // reporting IsCreating, even if the random sit time has not run out.
        while (!RequestingAbort() && (m_Facility.GetFacilityManager().IsCreating && waitDeltaTime < waitTime))
        {
            waitDeltaTime += Time.deltaTime;

            animeManager.PlayLoop(CharaAnime.Sit2);
            WaitForSecondWithRequestingAbort( 1f );
            yield return null;

            //さりげなくアニメも再生してあげる
            if (40 < Random.Range(0, 100))
            {
                PlayAnimeAsync(CharaAnime.SitShake, Random.Range(2, 5));
                yield return null;
            }
        }
        // This reverses in place the same list object taken from the routine param, so the way out
        // runs through the threshold points in the opposite order to the way in.
        m_ThreshouldPositions.Reverse();

        m_Facility.HidePasta();

        RestoreShadow();

        SetLookDirection(m_EntryPosition);

        // After the reversal, index 0 is the threshold point reached last on the way in, next to
        // the seat. The list must hold at least one point or this indexing throws.
        PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_ThreshouldPositions[0], m_Facility.m_SitTime);
        yield return null;

        SetPosition(m_ThreshouldPositions[0]);

        GotoWalkLinerNoNormalize(m_ThreshouldPositions.ToArray());
        yield return null;

        GotoWalkLinerNoNormalize(m_EntryPosition);
        yield return null;

    }

}


public class CharacterState_Decoparts_PastelBath : CharacterState_DecopartsBase
{
    PastelBath m_Decoparts;
    PastelBath.RoutineParam m_Param;

    Vector3 m_DefaultPosition = Vector3.zero;

    public CharacterState_Decoparts_PastelBath(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PastelBath)
    {
    }
    public override void OnFinished()
    {
        RestoreShadow();

        if (m_Decoparts != null) {
            // The index tells the bath which slot this character occupied, so only that slot is
            // released.
            m_Decoparts.Finish(m_Param.index);
        }

        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // The shadow was hidden for the jump, so it is restored before the base handling for a
        // moved attraction.
        RestoreShadow();

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (PastelBath)decoparts;
        m_Param = (PastelBath.RoutineParam)param_;

        m_DefaultPosition = GetPosition();

        RunAsyncAndBlockedResume(_JumpRoutine());

        yield return null;
    }

    private IEnumerator _JumpRoutine()
    {
        Vector3 entryPosition = m_Param.entryPoint;
        // The landing point sits 0.5 units above the seat. Sitdown then lowers the character onto
        // sitPoint, and Situp raises it back here before the exit jump.
        Vector3 landingPosition = m_Param.sitPoint + new Vector3(0f, 0.5f, 0f);
        Vector3 sitPosition = m_Param.sitPoint;
        Vector3 exitPosition = m_Param.exitPoint;

        GameObject rippleeffect = m_Param.ripple;

        HideShadow();

        SetLookDirection(landingPosition);

        // This callback spawns two ripple effects under the attraction, at m_RipplePoint[0] and
        // [1], so that array needs at least two entries. It also plays the ripple sound. It is
        // passed to the landing jump only, and the exit jump has no callback.
        System.Action ac = delegate() { for (var i = 0; i < 2; i++) { var obj = GameObject.Instantiate(rippleeffect) as GameObject; obj.SetParent(decoparts.transform); obj.transform.position = m_Decoparts.TransformPoint(m_Decoparts.m_RipplePoint[i]); } EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1); };
        GotoJumpLinerNoNormalize(landingPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, ac);

        yield return null;

        WaitAsync( 0.5f );
        yield return null;

        SetLookDirection(m_Decoparts.LEFT_DOWN);

        WaitAsync( 0.5f );
        yield return null;

        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, 0.3f);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Sit);
        // The bath soak lasts a random 10 to 20 seconds.
        WaitAsync( Random.Range(10f, 20f), false );
        yield return null;

        PlayAnimeAndMoveAsync(CharaAnime.Situp, landingPosition, 0.3f);
        yield return null;

        PlayAnimeAsync(CharaAnime.FarmCare);
        yield return null;

        GotoJumpLinerNoNormalize(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
    }
}

public class CharacterState_Decoparts_PastelBubble : CharacterState_DecopartsBase
{
    private PastelBubble m_deco;
    private PastelBubble.RoutineParam m_param;
    private Vector3 m_beforePos = Vector3.zero;

    public CharacterState_Decoparts_PastelBubble(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PastelBubble)
    {
    }

    /// <summary>
    /// Entering faces the character's back, and leaving faces its front. The left/right side is
    /// mirrored when the attraction has been turned.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (this.objManager.HasTurned) character.SetRight();
            else character.SetLeft();
        }
        else
        {
            character.SetFront();
            if (this.objManager.HasTurned) character.SetLeft();
            else character.SetRight();
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // TurnAction disables the lever while the bubbles play, so moving the attraction
        // mid-action turns it back on before the base handling runs.
        m_deco.EnableLever();

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        this.playing = false;

        RestoreShadow();
        animeManager.SetActiveShadow(true);

        if (decoparts != null) ((PastelBubble)decoparts).Finish(m_param.type);

        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();

        RestoreShadow();
        animeManager.SetActiveShadow(true);

        if (decoparts != null) ((PastelBubble)decoparts).Finish(m_param.type);
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_deco = decoparts.GetComponent<PastelBubble>();
        m_param = (PastelBubble.RoutineParam)param_;

        PastelBubble.ActionType type = m_param.type;
        switch (type)
        {
            case PastelBubble.ActionType.CUSTOMER_00:
                RunAsyncAndBlockedResume(TurnAction());
                break;
            // Only CUSTOMER_00 is handled. Any other action type throws.
            default: throw new System.Exception("unknown customer type");
        }

        yield return null;
    }

    private IEnumerator TurnAction()
    {
        UpdateCharacterDivision(false);
        SetDirection(true);

        character.SetBack();

        GotoWalkLinerNoNormalize(m_param.targetPoint);
        yield return null;

        UpdateCharacterDivision(false);

        m_deco.DisableLever();

        PlayLoop(CharaAnime.PastelBubble);

        m_deco.EnableBubble( this.objManager.HasTurned );

        // 待ち時間
        float timer = m_param.activeTime;
        // With activeTime at exactly 0 the loop still runs one frame, because the test is >=
        // rather than >.
        while (timer >= 0f)
        {
            timer -= Time.deltaTime;
            yield return null;
        }

        m_deco.DisableBubble();
        m_deco.EnableLever();

        GotoWalkLinerNoNormalize(m_param.entryPoint);
        yield return null;
    }
}

public class CharacterState_Decoparts_PastelHouse : CharacterState_DecopartsBase
{
    private PastelHouse m_Deco;
    private PastelHouse.RoutineParam m_Param;

    private float m_timer;

    public CharacterState_Decoparts_PastelHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PastelHouse)
    {
    }

    /// <summary>
    /// Entering faces the character's back, and leaving faces its front. The left/right side is
    /// mirrored when the attraction has been turned.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (this.objManager.HasTurned) character.SetRight();
            else character.SetLeft();
        }
        else
        {
            character.SetFront();
            if (this.objManager.HasTurned) character.SetLeft();
            else character.SetRight();
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        this.playing = false;

        RestoreShadow();
        animeManager.SetActiveShadow(true);

        if (decoparts != null) ((PastelHouse)decoparts).Finish(m_Param.type);

        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();

        RestoreShadow();
        animeManager.SetActiveShadow(true);

        if (decoparts != null) ((PastelHouse)decoparts).Finish(m_Param.type);
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Deco = decoparts.GetComponent<PastelHouse>();
        m_Param = (PastelHouse.RoutineParam)param_;

        PastelHouse.ActionType type = m_Param.type;
        switch (type)
        {
            case PastelHouse.ActionType.CUSTOMER_00:
                RunAsyncAndBlockedResume(GreenAction());
                break;
            case PastelHouse.ActionType.CUSTOMER_01:
                RunAsyncAndBlockedResume(YellowAction());
                break;
            case PastelHouse.ActionType.CUSTOMER_02:
                RunAsyncAndBlockedResume(PinkAction());
                break;
            // Each customer type has its own route: green goes over the roof and chimney, while
            // yellow and pink go through the door and window.
            default: throw new System.Exception("unknown customer type");
        }

        yield return null;
    }

    private IEnumerator GreenAction()
    {
        // The chimney array must hold at least three points, although only index 1 is used below.
        // roofPoints is read at indices 1 and 2, so it needs three entries too, but this check
        // does not cover it.
        if (m_Param.chimneyPoints.Length < 3) throw new System.Exception("require => 3 chimney points");

        UpdateCharacterDivision(false);
        SetDirection(true);

        character.SetFront();

        GotoRunningLinerNoNormalize(m_Param.targetPoint);
        yield return null;

        m_Deco.OpenDoor(m_Param.type);
        // The door is opened per customer type, and the routine waits each frame until that door
        // reports open before walking in.
        while (!m_Deco.IsOpenDoor(m_Param.type))
        {
            yield return null;
        }

        character.SetBack();

        GotoRunningLinerNoNormalize(m_Param.restPoint);
        yield return null;

        // The door is closed and the room lit only once the character has reached the rest point
        // inside.
        m_Deco.CloseDoor(m_Param.type);
        m_Deco.LightUp(m_Param.type);

        PlayLoop(CharaAnime.CrawlBack);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.readyPoint, 4f));
        yield return null;

        PlayLoop(CharaAnime.CrawlBack);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.actionPoint, 4f));
        yield return null;

        UpdateCharacterDivision(false);

        GotoJumpLinerNoNormalize(m_Param.roofPoints[1], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        character.SetBack();

        if (objManager.HasTurned) character.SetLeft();
        else character.SetRight();

        GotoJumpLinerNoNormalize(m_Param.chimneyPoints[1], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        UpdateCharacterDivision(true);

        PlayLoop(CharaAnime.Sit);

        // The character is lowered 0.4 units into the chimney. The move below targets its own
        // current position, and the 0.4 is added back afterwards, so it returns to the chimney
        // point.
        Vector3 sitDownPosition = GetPosition();
        sitDownPosition -= Vector3.up * 0.4f;
        SetPosition(sitDownPosition);

        RunAsyncAndBlockedResume(_MoveLinearAsync(sitDownPosition, 12f));
        yield return null;

        // This is read after the move, so adding 0.4 exactly undoes the earlier lowering.
        Vector3 standUpPosition = GetPosition();
        standUpPosition += Vector3.up * 0.4f;
        SetPosition(standUpPosition);

        character.SetFront();

        if (objManager.HasTurned) character.SetRight();
        else character.SetLeft();

        GotoJumpLinerNoNormalize(m_Param.roofPoints[1], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
        UpdateCharacterDivision(false);

        GotoJumpLinerNoNormalize(m_Param.roofPoints[2], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        GotoJumpLinerNoNormalize(m_Param.leavePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        m_Deco.LightDown(m_Param.type);
        yield return null;
    }

    private IEnumerator YellowAction()
    {
        UpdateCharacterDivision(false);
        SetDirection(true);

        character.SetFront();

        GotoRunningLinerNoNormalize(m_Param.targetPoint);
        yield return null;

        m_Deco.OpenDoor(m_Param.type);
        while (!m_Deco.IsOpenDoor(m_Param.type))
        {
            yield return null;
        }

        character.SetBack();

        GotoRunningLinerNoNormalize(m_Param.restPoint);
        yield return null;

        m_Deco.CloseDoor(m_Param.type);
        m_Deco.LightUp(m_Param.type);

        PlayLoop(CharaAnime.CrawlFront);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.readyPoint, 4f));
        yield return null;

        UpdateCharacterDivision(true);
        m_Deco.OpenWindow(m_Param.type);
        PlayLoop(CharaAnime.CrawlFront);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.actionPoint, 4f));
        yield return null;

        UpdateCharacterDivision(true);
        PlayLoop(CharaAnime.CrawlFront);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.actionPoint, 8f));
        yield return null;

        UpdateCharacterDivision(true);
        PlayLoop(CharaAnime.CrawlFront);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.actionPoint, 4f));
        yield return null;

        m_Deco.CloseWindow(m_Param.type);

        GotoRunningLinerNoNormalize(m_Param.restPoint);
        yield return null;

        // Unlike entry, the exit does not wait for the door to finish opening.
        m_Deco.OpenDoor(m_Param.type);

        character.SetBack();

        GotoRunningLinerNoNormalize(m_Param.leavePoint);
        yield return null;

        m_Deco.CloseDoor(m_Param.type);

        m_Deco.LightDown(m_Param.type);

        GotoRunningLinerNoNormalize(m_Param.entryPoint);
        yield return null;
    }

    private IEnumerator PinkAction()
    {
        UpdateCharacterDivision(false);
        SetDirection(true);

        character.SetFront();

        GotoRunningLinerNoNormalize(m_Param.targetPoint);
        yield return null;

        m_Deco.OpenDoor(m_Param.type);
        while (!m_Deco.IsOpenDoor(m_Param.type))
        {
            yield return null;
        }

        character.SetBack();

        GotoRunningLinerNoNormalize(m_Param.restPoint);
        yield return null;

        m_Deco.CloseDoor(m_Param.type);

        m_Deco.LightUp(m_Param.type);

        PlayLoop(CharaAnime.CrawlBack);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.readyPoint, 4f));
        yield return null;

        m_Deco.OpenWindow(m_Param.type);

        PlayLoop(CharaAnime.CrawlFront);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.actionPoint, 4f));
        yield return null;

        character.SetFront();

        PlayLoop(CharaAnime.CrawlFront);

        // 待ち時間
        m_timer = 8f;
        // The pink customer waits at the window for a fixed 8 seconds.
        while (m_timer > 0f)
        {
            m_timer -= Time.deltaTime;
            yield return null;
        }

        PlayLoop(CharaAnime.CrawlFront);
        RunAsyncAndBlockedResume(_MoveLinearAsync(m_Param.readyPoint, 4f));
        yield return null;

        m_Deco.CloseWindow(m_Param.type);

        GotoRunningLinerNoNormalize(m_Param.restPoint);
        yield return null;

        m_Deco.OpenDoor(m_Param.type);

        character.SetBack();

        GotoRunningLinerNoNormalize(m_Param.leavePoint);
        yield return null;

        m_Deco.CloseDoor(m_Param.type);

        m_Deco.LightDown(m_Param.type);

        GotoRunningLinerNoNormalize(m_Param.entryPoint);
        yield return null;
    }
}

public class CharacterState_Decoparts_PastelBalloon : CharacterState_DecopartsBase
{
    private ParadeBase m_deco;
    private ParadeBase.RoutineParam m_param;

    private Vector3 m_entryPos;

    public CharacterState_Decoparts_PastelBalloon(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_PastelBalloon)
    {
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        if (decoparts != null)
        {
            // Scale and rotation are reset to identity before the base handling for a moved
            // attraction runs.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    public override void OnFinished()
    {
        RestoreShadow();

        // m_param is null if the routine never started, so Finish is called only once parameters
        // were assigned.
        if ((decoparts != null) && (m_param != null))
        {
            m_deco.Finish(m_param.useFlag);
        }

        base.OnFinished();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_deco = decoparts.GetComponent<ParadeBase>();
        m_param = (ParadeBase.RoutineParam)param_;

        Vector3 fromPosition = m_param.entryPoint;
        Vector3 toPosition = m_param.actionPoint;

        GotoRunningLinerNoNormalize(fromPosition);
        yield return null;

        // Facing is set from the attraction's turned state after each run, so it matches the
        // ride's orientation before boarding.
        if (m_deco.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        GotoRunningLinerNoNormalize(toPosition);
        yield return null;

        if (m_deco.IsTurned())
        {
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        Vector3 pos = m_deco.UpdatePosition(character.gameObject, m_param.index);
        PlayAnimeAndMoveAsync(CharaAnime.Sit2, pos, -1f);
        yield return null;

        // The seat is registered only after the sitting animation has moved the character into
        // place.
        m_deco.SetSitDown(m_param.index, true, character);

        PlayLoop(CharaAnime.Sit2);
        yield return null;


        // Each frame the character is snapped to its seat position and copies the car's direction
        // and animation, until the parade reaches FINISH.
        while (!m_deco.IsState(ParadeBase.State.FINISH))
        {
            // An abort asks the parade to finish and leaves the loop at once, rather than waiting
            // for FINISH.
            if (RequestingAbort())
            {
                m_deco.ReqFinish();
                break;
            }

            character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);

            ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
            ParadeCarBase car = null;
            if (ride != null)
            {
                car = ride.car;
                if (car != null)
                {
                    character.Direction = car.GetNowDirection();
                    PlayLoop(car.GetCharaAnime());
                }
            }

            yield return null;
        }
    }

}
