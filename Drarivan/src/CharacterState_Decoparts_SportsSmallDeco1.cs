/*
 * Runs one of six small sports-decoration routines, chosen by the decoration's TargetDecoType.
 * Each routine is its own coroutine: run to an entry point, wait, move or jump to an action point,
 * perform for a random time between the decoration's minActionTime and maxActionTime, then leave
 * with an optional random reaction. Route points are the param's offsets added to the decoration's
 * local position. DecopartsRoutine stores the param untyped. OnFinished and OnDecopartsMoving
 * type-test it, so Finish and ResetDoor run only when a SportsSmallDeco1.RoutineParam was given.
 * The PaintBrush child object is hidden when the routine starts and shown again in OnFinished.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SportsSmallDeco1 : CharacterState_DecopartsBase
{
	/// <summary>
	/// Kept as object; every reader tests it with "is" before casting.
	/// </summary>
	private object m_Param;
	/// <summary>
	/// Whenever non-null, it is enabled again both on finishing and on moving away.
	/// </summary>
	private exSprite m_Sprite;

    //----------------------------.
    //  コンストラクタ.
    //----------------------------.
	public CharacterState_Decoparts_SportsSmallDeco1(
	    Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_SportsSmallDeco1) { }


    /// <summary>
    /// 終了時に呼ばれます.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null)
        {
            // An "is" test is false for null, so reaching the cast already means a typed, non-null
            // param.
            if (m_Param is SportsSmallDeco1.RoutineParam)
            {
                SportsSmallDeco1.RoutineParam param = (SportsSmallDeco1.RoutineParam)m_Param;
                if (param != null)
                {
                    ((SportsSmallDeco1)decoparts).Finish(param.useFlag);
                }
            }
            // Nested under the decoparts check, so the sprite is not re-enabled when the
            // decoration is gone.
            if (m_Sprite != null)
            {
                m_Sprite.enabled = true;
            }
        }
        // Runs whether or not decoparts exists, undoing the hide done at the start of
        // DecopartsRoutine.
        animeManager.SetActiveChildObject("PaintBrush", true);
    }

    /// <summary>
    /// 退去時処理.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        // Undoes the pose changes a routine may leave behind: shadow, rotation and the
        // decoration's scale and rotation. It then places the character at the decoration's local
        // position.
        RestoreShadow();
        SetRotate(0.0f);
        animeManager.SetActiveShadow(true);

        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            SetPosition(decoparts.transform.localPosition + Vector3.zero);
        }

        if (m_Param is SportsSmallDeco1.RoutineParam)
        {
            SportsSmallDeco1.RoutineParam param = (SportsSmallDeco1.RoutineParam)m_Param;
            if (param != null)
            {
                ((SportsSmallDeco1)decoparts).ResetDoor();
            }
        }
        if (m_Sprite != null)
        {
            m_Sprite.enabled = true;
        }
        // The method has no yield, so all the resets above run as soon as it is called, not when
        // the returned base routine is stepped.
        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// メインルーチン.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Param = param_;
		// The brush is hidden before the type test, so it is hidden even when no routine starts;
		// OnFinished shows it again.
		animeManager.SetActiveChildObject("PaintBrush", false);

		// Any other param type skips the decoration entirely: Playing is not set, and the routine
		// just yields once and ends.
		if (m_Param is SportsSmallDeco1.RoutineParam)
		{
			SportsSmallDeco1.RoutineParam param = (SportsSmallDeco1.RoutineParam)param_;
			SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;

			m_Decoparts.Playing = true;

			// Each known type hands its own route coroutine to RunAsyncAndBlockedResume; an
			// unknown type does nothing.
			switch (m_Decoparts.TargetDecoType)
			{
			case SportsSmallDeco1.DECOTYPE.FLAGPOLE:
				RunAsyncAndBlockedResume(_RouteFlagPole(param));
				break;
			case SportsSmallDeco1.DECOTYPE.PLATFORM:
				RunAsyncAndBlockedResume(_RoutePlatForm(param));
				break;
			case SportsSmallDeco1.DECOTYPE.GYMNASTICMAT:
				RunAsyncAndBlockedResume(_RouteMat(param));
				break;
			case SportsSmallDeco1.DECOTYPE.TOBIBAKO:
				RunAsyncAndBlockedResume(_RouteTobibako(param));
				break;

			case SportsSmallDeco1.DECOTYPE.SEVEN_NYANKO:
				RunAsyncAndBlockedResume(_RouteSevenNyanko(param));
				break;

			case SportsSmallDeco1.DECOTYPE.SREFRIGE_RATOR:
				RunAsyncAndBlockedResume(_RouteRator(param));
				break;

			default:
				break;
			}
		}
		yield return null;
    }

    IEnumerator _RouteFlagPole(SportsSmallDeco1.RoutineParam param_)
    {
        SportsSmallDeco1.RoutineParam m_Param = param_;
        SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;

        // All route points are offsets from the decoration's local position, so moving the
        // decoration moves the whole route.
        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint = decoparts.transform.localPosition + m_Param.actionPoint;

        // 向こうから歩いてくる
        GotoRunningLiner(entryPoint, false);
        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);

        //  移動
        SetLookDirection(middlePoint);
        GotoRunningLiner(middlePoint, false);
        yield return null;

        // 移動
        SetLookDirection(actionPoint);
        GotoRunningLiner(actionPoint, false);
        yield return null;


        // ここから作業開始
        playing = true;

        // The float Random.Range includes both ends. This one value sets both pauses (a third
        // each) and the duration passed to both FlagMove calls.
        float totalTime = Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);
        // 動く前のスキを生成
        animeManager.PlayLoop(CharaAnime.Paint);
        WaitForSecondWithRequestingAbort(totalTime / 3);
        yield return null;

        RunAsyncAndBlockedResume(m_Decoparts.FlagMove(totalTime));

        yield return null;

        // Set between the two FlagMove calls, so the second run sees FlagReverse as true.
        m_Decoparts.FlagReverse = true;
        yield return null;

        // 動く前のスキを生成
        animeManager.PlayLoop(CharaAnime.Paint);
        WaitForSecondWithRequestingAbort(totalTime / 3);
        yield return null;

        // The second FlagMove gets a callback that calls FlagDisplayOnReset.
        RunAsyncAndBlockedResume(m_Decoparts.FlagMove(totalTime,
            () =>
            {
                m_Decoparts.FlagDisplayOnReset();
            }
        ));

        yield return null;

        playing = false;

        RunAsyncAndBlockedResume(_RandomAnimation());

        // 帰り道
        SetLookDirection(entryPoint);
        GotoWalkLiner(entryPoint);
        yield return null;
    }

    IEnumerator _RoutePlatForm(SportsSmallDeco1.RoutineParam param_)
    {
        SportsSmallDeco1.RoutineParam m_Param = param_;
        SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;

        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint = decoparts.transform.localPosition + m_Param.actionPoint;
        // The return target is the decoration's position pushed 0.05 along negative z.
        Vector3 endPoint = decoparts.transform.localPosition + new Vector3(0, 0, -0.05f);

        // 向こうから歩いてくる
        GotoRunningLiner(entryPoint, false);
        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);

        //  移動
        SetLookDirection(middlePoint);
        GotoRunningLiner(middlePoint, false);
        yield return null;

        // 移動
        SetLookDirection(actionPoint);
        PlayJumpMotionAsync(actionPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;


        // ここから作業開始
        playing = true;

        float totalTime = Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);
        float n_time = 0f;
        float actionTime = 0f;
        float interval = 0f;

        // The act is drawn once from 0 to 2 and repeats for the whole session; it does not change
        // between repeats.
        int type = Random.Range(0, 3);
        while (n_time < totalTime)
        {
            // A fresh loop starts whenever actionTime is zero, which is on the first frame and on
            // the frame after each reset.
            if (actionTime == 0f)
            {
                switch (type)
                {
                    case 0:                     // 歌
                        // Each repeat lasts ten plays of the animation. Example: a 0.8 s Sing
                        // gives 8 s repeats, so a 20 s session restarts it near 0, 8 and 16 s.
                        interval = animeManager.GetAnimeLength(CharaAnime.Sing) * 10;
                        animeManager.PlayLoop(CharaAnime.Sing);
                        break;

                    case 1:                     // ドラム
                        interval = animeManager.GetAnimeLength(CharaAnime.DrumNoTool) * 10;
                        animeManager.PlayLoop(CharaAnime.DrumNoTool);
                        break;

                    case 2:                     // ターン
                        interval = animeManager.GetAnimeLength(CharaAnime.Turn) * 10;
                        animeManager.PlayLoop(CharaAnime.Turn);
                        break;
                }
            }
            n_time += Time.deltaTime;
            actionTime += Time.deltaTime;
            // Resetting to zero only after actionTime passes the interval makes the next frame
            // restart the loop.
            if (interval < actionTime)
            {
                actionTime = 0f;
            }
            yield return null;
        }

        playing = false;
        RunAsyncAndBlockedResume(_RandomAnimation());
        // 帰り道
        SetLookDirection(endPoint);
        PlayJumpMotionAsync(endPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
    }

    IEnumerator _RouteTobibako(SportsSmallDeco1.RoutineParam param_)
    {
        SportsSmallDeco1.RoutineParam m_Param = param_;
        SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;

        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint = decoparts.transform.localPosition + m_Param.actionPoint;
        Vector3 sitPoint = decoparts.transform.localPosition + m_Param.sitPoint;
        Vector3 endPoint = decoparts.transform.localPosition + Vector3.zero;
        // Whether the box can be jumped is read once, before the approach, and decides the whole
        // route.
        bool canJumpTobibako = m_Decoparts.CanJumpTobibako();
        float totalTime = Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);

        // 向こうから歩いてくる
        GotoRunningLiner(entryPoint, false);
        animeManager.PlayLoop(CharaAnime.Wait);

        // Waits twice waitTimeOnTop at the entry point, double the flagpole and platform wait.
        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2);

        // 移動
        SetLookDirection(actionPoint);
        if (canJumpTobibako)
        {
            PlayJumpMotionAsync(actionPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;
        }
        else
        {
            // When the box cannot be jumped, the character jumps to sitPoint and sits there
            // instead.
            PlayJumpMotionAsync(sitPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;

            animeManager.Play(CharaAnime.Sitdown);
            {
                float t = 0f;
                // The sit lerp lasts the param's actionTime. If that is zero or less the loop is
                // skipped and the position is not moved.
                float time = m_Param.actionTime;

                while (t < time)
                {
                    t += Time.deltaTime;
                    // Moves toward sitPoint plus the decoration's sitOffset, clamped there once t
                    // reaches time.
                    SetPosition(Vector3.Lerp(GetPosition(), sitPoint + m_Decoparts.sitOffset, t / time));
                    yield return null;
                }
            }
            animeManager.PlayLoop(CharaAnime.Sit);
            WaitForSecondWithRequestingAbort(totalTime);
            yield return null;

            animeManager.Play(CharaAnime.Situp);
            {
                float t = 0f;
                float time = m_Param.actionTime;

                while (t < time)
                {
                    t += Time.deltaTime;
                    // Standing up lerps back to plain sitPoint, dropping the sit offset.
                    SetPosition(Vector3.Lerp(GetPosition(), sitPoint, t / time));
                    yield return null;
                }
            }
            yield return null;
        }

        playing = false;
        // Only the sitting branch jumps back down to middlePoint before walking home.
        if (!canJumpTobibako)
        {
            // 移動
            SetLookDirection(middlePoint);
            PlayJumpMotionAsync(middlePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;
        }

        // 帰り道
        SetLookDirection(endPoint);
        // The walk ends at the decoration's own local position.
        GotoWalkLiner(endPoint);
        yield return null;

        RunAsyncAndBlockedResume(_RandomAnimation());

        yield return null;
    }

    IEnumerator _RouteMat(SportsSmallDeco1.RoutineParam param_)
    {
        SportsSmallDeco1.RoutineParam m_Param = param_;
        SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;

        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint = decoparts.transform.localPosition + m_Param.actionPoint;
        Vector3 exitPoint = decoparts.transform.localPosition + m_Param.exitPoint;
        Vector3 endPoint = decoparts.transform.localPosition + Vector3.zero;

        // Whether the mat can be tumbled on is read once, before the approach.
        bool canTumbleMat = m_Decoparts.CanTumbleMat();
        float totalTime = Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);

        // 向こうから歩いてくる
        GotoRunningLiner(entryPoint, false);
        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2);

        // 移動
        GotoRunningLiner(middlePoint, false);
        // The Run loop is started after the GotoRunningLiner call returns.
        animeManager.PlayLoop(CharaAnime.Run);
        yield return null;

        if (canTumbleMat)
        {
            animeManager.Play(CharaAnime.Tumble1);
            // The tumble faces Back, combined with Left when the decoration is turned and Right
            // otherwise.
            Character.DIRECTION tumbleDirection = m_Decoparts.IsTurned()
                ? Character.DIRECTION.Left | Character.DIRECTION.Back
                : Character.DIRECTION.Right | Character.DIRECTION.Back;
            character.Direction = tumbleDirection;

            {
                float t = 0f;
                float time = m_Param.actionTime;

                while (t < time)
                {
                    t += Time.deltaTime;
                    // Lerps toward actionPoint plus tumbleOffset over actionTime.
                    SetPosition(Vector3.Lerp(GetPosition(), actionPoint + m_Decoparts.tumbleOffset, t / time));
                    yield return null;
                }
            }
            // The tumble branch pauses a quarter of totalTime; the sleep branch pauses the full
            // totalTime.
            WaitForSecondWithRequestingAbort(totalTime / 4); ;
            yield return null;
        }
        else
        {
            animeManager.Play(CharaAnime.SleepBegin);

            // Faces by where the character came from. Example: entry x 1 and action x 3 give Left.
            Character.DIRECTION sitDirection = entryPoint.x < actionPoint.x ? Character.DIRECTION.Left : Character.DIRECTION.Right;
            character.Direction = sitDirection;


            {
                float t = 0f;
                float time = m_Param.actionTime;

                while (t < time)
                {
                    t += Time.deltaTime;
                    // Lerps into the lying position at actionPoint plus sleepStartOffset.
                    SetPosition(Vector3.Lerp(GetPosition(), actionPoint + m_Decoparts.sleepStartOffset, t / time));
                    yield return null;
                }
            }
            animeManager.PlayLoop(CharaAnime.Sleeping);
            WaitForSecondWithRequestingAbort(totalTime);
            yield return null;

            animeManager.Play(CharaAnime.SleepEnd);
            {
                float t = 0f;
                float time = m_Param.actionTime;

                while (t < time)
                {
                    t += Time.deltaTime;
                    // Waking lerps back to actionPoint without the offset.
                    SetPosition(Vector3.Lerp(GetPosition(), actionPoint, t / time));
                    yield return null;
                }
            }
            yield return null;
        }


        playing = false;
        // 移動
        SetLookDirection(exitPoint);
        GotoWalkLiner(exitPoint);
        yield return null;

        // 帰り道
        SetLookDirection(endPoint);

        GotoWalkLiner(endPoint);
        yield return null;

        RunAsyncAndBlockedResume(_RandomAnimation());

        yield return null;
    }

    /// <summary>
    /// ニャンコ像に触れた時の反応.
    /// </summary>
	private IEnumerator _RouteSevenNyanko(SportsSmallDeco1.RoutineParam param_)
    {
        SportsSmallDeco1.RoutineParam m_Param = param_;
        SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;

        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint = decoparts.transform.localPosition + m_Param.actionPoint;

        float totalTime = Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);

        // Unlike the other routines, playing is set before the approach rather than on arrival.
        playing = true;

        // 向こうから歩いてくる
        GotoRunningLiner(entryPoint, false);
        animeManager.PlayLoop(CharaAnime.Wait);

        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2);

        // 移動.
        SetLookDirection(middlePoint);
        GotoRunningLiner(middlePoint, false);
        yield return null;

        // 移動.
        SetLookDirection(actionPoint);
        PlayJumpMotionAsync(actionPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        // 時間攻撃
        SetLookDirection(middlePoint);

        // Performs random acts for totalTime seconds through _WaitAction.
        RunAsyncAndBlockedResume(_WaitAction(totalTime));
        yield return null;

        playing = false;

        // 移動
        SetLookDirection(middlePoint);
        PlayJumpMotionAsync(middlePoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        // 帰り道
        SetLookDirection(entryPoint);
        GotoWalkLiner(entryPoint);
        yield return null;

        RunAsyncAndBlockedResume(_RandomAnimation());

        yield return null;
    }

    /// <summary>
    /// 解放時モーションのランダム部.
    /// </summary>
    private IEnumerator _RandomAnimation()
    {
        // The integer Range draws 0 to 3, and 3 has no case. So one draw in four plays no reaction
        // and only yields.
        switch (Random.Range(0, 4))
        {
            case 0:
                PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
                break;
            case 1:
                PlayAnimeAsync(CharaAnime.FarmCare);
                yield return null;
                break;

            case 2:
                // Plays Tumble, then Surprise after one yield.
                PlayAnimeAsync(CharaAnime.Tumble);
                yield return null;
                PlayAnimeAsync(CharaAnime.Surprise);
                yield return null;
                break;
        }
        yield return null;
    }

    private IEnumerator _WaitAction(float pInterval)
    {
        // Uses the same timing as the platform loop, but draws a new act at every restart, so
        // consecutive acts can differ.
        float _playTime = pInterval;
        float _nowTime = 0f;
        float _actionTime = 0f, _actionInterval = 0f;

        while (_nowTime < _playTime)
        {
            if (_actionTime == 0f)
            {
                switch (Random.Range(0, 4))
                {
                    case 0:                                                     // かんda~
                        // GladMute repeats twice, and the other acts four times. Example: a 1 s
                        // Dance keeps going for 4 s before a new draw.
                        _actionInterval = animeManager.GetAnimeLength(CharaAnime.GladMute) * 2; ;
                        animeManager.PlayLoop(CharaAnime.GladMute);                    // かんだ~
                        break;

                    case 1:                                                     // 熱唱
                        _actionInterval = animeManager.GetAnimeLength(CharaAnime.SigPose) * 4;
                        animeManager.PlayLoop(CharaAnime.SigPose);                                   // 熱唱
                        break;
                    case 2:                                                     // よっしゃ
                        _actionInterval = animeManager.GetAnimeLength(CharaAnime.FishingSuccess) * 4;
                        animeManager.PlayLoop(CharaAnime.FishingSuccess);            // よっしゃ
                        break;

                    case 3:                                                     // ダンス
                        _actionInterval = animeManager.GetAnimeLength(CharaAnime.Dance) * 4;
                        animeManager.PlayLoop(CharaAnime.Dance);                     // ダンス
                        break;
                }
            }
            _nowTime += Time.deltaTime;
            _actionTime += Time.deltaTime;

            // Once the interval is exceeded, actionTime goes back to zero and the next frame draws
            // a new act.
            if (_actionInterval < _actionTime)
            {
                _actionTime = 0f;
            }
            yield return null;
        }
        // The last yield comes after the loop, so the routine runs at least one frame past
        // _playTime.
        yield return null;
    }

    /// <summary>
    /// 修理中デコ
    /// </summary>
    IEnumerator _RouteRator(SportsSmallDeco1.RoutineParam param_)
    {
        SportsSmallDeco1.RoutineParam m_Param = param_;
        SportsSmallDeco1 m_Decoparts = (SportsSmallDeco1)decoparts;

        Vector3 entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
        Vector3 middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
        Vector3 actionPoint = decoparts.transform.localPosition + m_Param.actionPoint;

        // 向こうから歩いてくる
        GotoRunningLiner(entryPoint, false);
        animeManager.PlayLoop(CharaAnime.Wait);
        yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);

        // 移動
        SetLookDirection(middlePoint);
        GotoRunningLiner(middlePoint, false);
        yield return null;

        //ドアを開ける
        m_Decoparts.OpenDoor();
        yield return null;

        // 移動
        SetLookDirection(actionPoint);
        GotoWalkLiner(actionPoint);
        yield return null;

        // ここから作業開始
        playing = true;

        float totalTime = Random.Range(m_Decoparts.minActionTime, m_Decoparts.maxActionTime);
        // The integer Range gives 0 or 1 with equal odds.
        int getType = Random.Range(0, 2);

        // Faces by the decoration's turned state: Right when turned, Left otherwise.
        character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Right : Character.DIRECTION.Left;
        if (getType == 0)
        {
            animeManager.PlayLoop(CharaAnime.Paint);
            WaitForSecondWithRequestingAbort(totalTime);
            yield return null;
        }
        else if (getType == 1)
        {
            float nowTime = 0f;
            float actionTime = 0f;
            float actionInterval = 0f;

            character.SetBack();
            // This loop also stops early when an abort is requested, unlike the platform loop.
            while (nowTime < totalTime && !RequestingAbort())
            {
                if (actionTime == 0f)
                {
                    switch (Random.Range(0, 2))
                    {
                        case 0:                                                         // 掃除シュコーッ
                            // Cleaning repeats ten plays of HalfSitting before a new draw.
                            actionInterval = animeManager.GetAnimeLength(CharaAnime.HalfSitting) * 10;
                            animeManager.PlayLoop(CharaAnime.HalfSitting);              // 掃除シュコーッ
                            break;

                        case 1:                                                         // かんだ~
                            // The interval is three lengths of GladMute while GladMute2 loops.
                            actionInterval = animeManager.GetAnimeLength(CharaAnime.GladMute) * 3; ;
                            animeManager.PlayLoop(CharaAnime.GladMute2);                // かんだ~
                            break;
                    }
                }
                nowTime += Time.deltaTime;
                actionTime += Time.deltaTime;

                if (actionInterval < actionTime)
                {
                    actionTime = 0f;
                }
                yield return null;
            }
            animeManager.Play(CharaAnime.Wait);
            yield return null;
        }

        playing = false;

        // ドアを閉める
        SetLookDirection(middlePoint);
        animeManager.Play(CharaAnime.Wait);
        // Pauses 0.5 s on Wait before heading back to middlePoint.
        yield return new WaitForSeconds(0.5f);


        SetLookDirection(middlePoint);

        GotoWalkLiner(middlePoint);

        yield return null;

        // The door closes after the character is back at middlePoint; two more yields follow
        // before the reaction.
        m_Decoparts.CloseDoor();

        yield return null;

        yield return null;

        RunAsyncAndBlockedResume(_RandomAnimation());

        // 帰り道
        SetLookDirection(entryPoint);
        GotoWalkLiner(entryPoint);

        // Records the use time from GameController.GetNowTime right after the walk home starts.
        character.LastUseDecopartsTime = GameController.GetNowTime();
        yield return null;
    }
}
