/*
 * Plays a character using the bubble device: it walks to the target point, the lever is disabled
 * and a bubble runs, facing by the object's turn, for activeTime seconds, then the bubble stops,
 * the lever is re-enabled and it walks back to the entry point. Only CUSTOMER_00 is accepted; any
 * other type throws. OnDecopartsMoving and OnFinished both restore the shadow and call Finish with
 * the param's type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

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
    /// Entering faces the back, leaving faces the front; a turned object swaps the side, so
    /// entering is right when turned and left otherwise, and leaving is the reverse.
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
        // The lever is re-enabled first because TurnAction disables it during the bubble, and a
        // move mid-wait would otherwise leave it off.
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

        switch (m_param.type)
        {
            case PastelBubble.ActionType.CUSTOMER_00:
                RunAsyncAndBlockedResume(TurnAction());
                break;
            default: throw new System.Exception("unknown customer type");
        }

        yield return null;
    }

    private IEnumerator TurnAction()
    {
        UpdateCharacterDivision(false);
        SetDirection(true);

        // SetBack overrides the front set just above, keeping only the left or right side.
        character.SetBack();

        GotoWalkLinerNoNormalize(m_param.targetPoint);
        yield return null;

        // After arriving, the character faces the front again with the leaving side.
        UpdateCharacterDivision(false);

        m_deco.DisableLever();

        PlayLoop(CharaAnime.PastelBubble);

        m_deco.EnableBubble( this.objManager.HasTurned );

        // 待ち時間
        float timer = m_param.activeTime;
        // The loop runs until timer drops below zero, so activeTime 0 still waits one frame; with
        // 2 seconds at 60 fps it runs about 121 frames.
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
