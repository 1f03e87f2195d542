/*
 * Runs a character up and down a spiral slide decoration as a small state machine.
 * DecopartsRoutine takes a slot index from the slide, stores it in the routine param, and loops
 * over m_NowState, running one step coroutine per pass. Each step sets the next state: landing
 * point, three top-point legs, a short pause at the top, the slide, then a finishing animation.
 * ABORT ends the loop, and the character runs to the exit point. The slot index shifts the slide
 * and finish positions per character; OnFinished releases it, and OnDecopartsMoving resets every
 * slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SpiralSlide : CharacterState_DecopartsBase
{
    /// <summary>
    /// Cast from the routine's param. Its index field is overwritten with catIndex so the position
    /// offsets use this character's slot.
    /// </summary>
    private SpiralSlide.RoutineParam m_RoutineParam;
    /// <summary>
    /// 動かすオブジェクト
    /// </summary>
    private SpiralSlide m_Decoparts;
    /// <summary>
    /// 現在の状態
    /// </summary>
    private SpiralSlide.MoveState m_NowState;
    /// <summary>
    /// 表示終了フラグ
    /// </summary>
    public bool m_Exit;
    /// <summary>
    /// 滑り台を登る逆方向に進むかのフラグ。
    /// </summary>
    public bool m_GoReversePath;
	public bool m_ReverseSuccess;
    /// <summary>
    /// Slot obtained from getCatIndex at the start of the routine and handed back through
    /// SetNotUsingIndex when the state finishes.
    /// </summary>
    private int catIndex;

    public CharacterState_Decoparts_SpiralSlide(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_SpiralSlide)
    {
    }

    public override void OnFinished()
    {
        // Shadow and rotation are restored here because _Sliding hides the shadow and tilts the
        // character.
        base.OnFinished();
		
		RestoreShadow();
		SetRotate(0);
		
        if (m_Decoparts != null)
        {
            m_Decoparts.Finish();
            m_Decoparts.SetNotUsingIndex(catIndex);
        }
    }

    /// <summary>
    /// Not an iterator, so these resets run as soon as the method is called, before the caller
    /// steps the base enumerator it returns. SetResetIsUsingIndex is called rather than releasing
    /// only this slot.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
		RestoreShadow();
		SetRotate(0);
		
		if (m_Decoparts != null)
		{
			m_Decoparts.SetResetIsUsingIndex();
		}

		// 画面外に出たらLODを落とすため、影の非表示処理はやめる
		animeManager.SetActiveShadow(true);

        return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (SpiralSlide)decoparts;
        m_RoutineParam = (SpiralSlide.RoutineParam)param_;

        // Every run starts from the landing leg, whether or not it is resumed.
        m_NowState = SpiralSlide.MoveState.GO_LANDING_POINT;
        catIndex = m_Decoparts.getCatIndex();
        m_RoutineParam.index = catIndex;
        // Each pass runs the coroutine for the current state and then yields. Only the ABORT check
        // ends the loop, and a state without a case just logs and loops again.
        while (true)
        {
            switch (m_NowState)
            {
                case SpiralSlide.MoveState.GO_LANDING_POINT:
                    this.RunAsyncAndBlockedResume(_GoLandingPoint());
                    yield return null;
                    break;

                case SpiralSlide.MoveState.WAIT_LANDING_POINT:
                    this.RunAsyncAndBlockedResume(_WaitLandingPoint());
                    yield return null;
                    break;

                case SpiralSlide.MoveState.GO_TOP_POINT_3:
                    this.RunAsyncAndBlockedResume(_GoTopPoint3());
                    yield return null;
                    break;

                case SpiralSlide.MoveState.WAIT_TOP_POINT_3:
                    this.RunAsyncAndBlockedResume(_WaitTopPoint3());
                    yield return null;
                    break;

                case SpiralSlide.MoveState.GO_TOP_POINT_2:
                    this.RunAsyncAndBlockedResume(_GoTopPoint2());
                    yield return null;
                    break;

                case SpiralSlide.MoveState.WAIT_TOP_POINT_2:
                    this.RunAsyncAndBlockedResume(_WaitTopPoint2());
                    yield return null;
                    break;

                case SpiralSlide.MoveState.GO_TOP_POINT_1:
                    this.RunAsyncAndBlockedResume(_GoTopPoint1());
                    yield return null;
                    break;

                case SpiralSlide.MoveState.WAIT_TOP_POINT_1:
                    this.RunAsyncAndBlockedResume(_WaitTopPoint1());
                    yield return null;
                    break;

                case SpiralSlide.MoveState.FINISH:
                    this.RunAsyncAndBlockedResume(_Finish());
                    yield return null;
                    break;

                case SpiralSlide.MoveState.SLIDING:
                    this.RunAsyncAndBlockedResume(_Sliding());
                    yield return null;
                    break;

                default:
                    Debug.Log("@@@ In default.");
                    yield return null;
                    break;
            }

            if (m_NowState == SpiralSlide.MoveState.ABORT)
            {
                break;
            }
        }

        GotoRunningLinerNoNormalize(m_RoutineParam.exitPoint, false, 1.0f, false);
        yield return null;
    }

    /// <summary>
    /// Runs through the landing waypoints, then hands over to the climb toward top point 3.
    /// </summary>
    private IEnumerator _GoLandingPoint()
    {
        GotoRunningLinerNoNormalize(m_RoutineParam.goLandingPoints.ToArray(), false);
        yield return null;

        m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_3;
        yield return null;
    }

    private IEnumerator _WaitLandingPoint()
    {
        m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_3;
        yield return null;
    }

    private IEnumerator _GoTopPoint3()
    {
        this.GotoRunningLinerNoNormalize(m_RoutineParam.goTop3Points.ToArray(), false);
        yield return null;

        m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_2;
        yield return null;
    }

    private IEnumerator _WaitTopPoint3()
    {
        m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_2;
        yield return null;
    }

    private IEnumerator _GoTopPoint2()
    {
        this.GotoRunningLinerNoNormalize(m_RoutineParam.goTop2Points.ToArray(), false);
        yield return null;

        m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_1;
        yield return null;
    }

    private IEnumerator _WaitTopPoint2()
    {
        m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_1;
        yield return null;
    }

    private IEnumerator _GoTopPoint1()
    {
        this.GotoRunningLinerNoNormalize(m_RoutineParam.goTop1Points.ToArray(), false);
        yield return null;

        // The last climb leg moves to WAIT_TOP_POINT_1 instead of going straight to sliding, which
        // gives a short pause in Wait at the top.
        m_NowState = SpiralSlide.MoveState.WAIT_TOP_POINT_1;
        yield return null;
    }
	
    private IEnumerator _WaitTopPoint1()
    {
        animeManager.PlayLoop(CharaAnime.Wait, false);

        float waitTime = 0.0f;
        float direction = 0.0f;
        // Holds the Wait loop for about 0.1 s of frame time before the slide starts.
        while (waitTime < 0.1f)
        {
            waitTime += Time.deltaTime;
            direction += Time.deltaTime;
            if (1.0f < direction)
            {
                Character.DIRECTION beforeDirection = character.Direction;

                direction = 0.0f;
                character.SetLeftOrRight((Random.Range(0, 2) == 0)? true : false);
                character.SetFrontOrBack((Random.Range(0, 2) == 0)? true : false);

                if (character.Direction != beforeDirection)
                {
                    animeManager.UpdateImage();
                }                
            }

            yield return null;
        }

        m_NowState = SpiralSlide.MoveState.SLIDING;
        yield return null;
    }

    private IEnumerator _Sliding()
    {
        HideShadow();

        int count = 0;
        // Each route entry is one slide segment; its target is the route point shifted by
        // baseOffset times the slot index.
        foreach (SpiralSlide.Route route in m_RoutineParam.slidingPoints)
        {
            Vector3 fromPosition = base.GetPosition();
            Vector3 toPosition = route.p + m_Decoparts.baseOffset * m_RoutineParam.index;
            // When the slide is turned, the tilt angle is negated to match it.
            float charaRotate = (!m_Decoparts.IsTurned()) ? route.charaRotate : -route.charaRotate;
            // Passes true when the target lies at a smaller x than the current position, and
            // reverseLR inverts that result. For example, moving from x 2 to x 1 with reverseLR
            // false passes true.
            character.SetLeftOrRight(((fromPosition.x > toPosition.x) != route.reverseLR)? true : false);
            character.SetFrontOrBack(route.isFront);

            // ほんとはアニメーションの長さから速度算出が美しくはある
            // 再生アニメ速度算出こっち
            Debug.Log("@@@ " + count + " " + (((Vector2)(toPosition-fromPosition)).magnitude / (((Vector2)(toPosition-fromPosition)).magnitude/route.slideSpeed)));
            count++;
            // Segment duration is the 2D distance divided by slideSpeed; for example, a 3-unit
            // segment at speed 1.5 takes 2 s. The target also adds the turn-adjusted
            // sitdownOffset.
            PlayAnimeAndTransformAsync(CharaAnime.Sit2, toPosition + m_Decoparts.RevisionTurn(m_Decoparts.sitdownOffset), charaRotate, ((Vector2)(toPosition-fromPosition)).magnitude/route.slideSpeed);
            yield return null;
        }

        m_NowState = SpiralSlide.MoveState.FINISH;
        yield return null;
    }

    private IEnumerator _Finish()
    {
        Vector3 currentPos = GetPosition();
        // Nudges the character by slot after landing; for example, slot 2 moves by (0.4, -0.4,
        // -0.03).
        Vector3 charaOffset = new Vector3(0.2f, -0.2f, -0.015f) * m_RoutineParam.index;
        SetPosition(currentPos + charaOffset);
        yield return null;

        // Integer Random.Range(0, 2) yields 0 or 1, so the two ending animations have even odds.
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
                PlayAnimeAsync(CharaAnime.Glad, 3);
                yield return null;
                break;

            case 1:
                PlayAnimeAsync(CharaAnime.FarmCare);
                yield return null;
                break;
        }

        // ABORT is the normal exit here; it ends the state loop in DecopartsRoutine, which then
        // sends the character to the exit point.
        m_NowState = SpiralSlide.MoveState.ABORT;
        yield return null;
    }
}
