/*
 * Drives one cat through a sumo-ring decoration. DecopartsRoutine walks it to an entry point, then
 * runs one of three roles chosen by the action type: wrestler (_SUMO), referee (_GUUJI) or
 * spectator (_Gallary). Wrestlers register with the SumoRing and publish their progress through
 * m_WrestlerState. They wait on IsAllWrestlerStateOver so that the wrestlers move through the bout
 * in step, while the referee and spectators poll those states and the registered-wrestler count.
 * OnFinished and OnDecopartsMoving run the same cleanup, so the mask is handed back and this
 * wrestler is unregistered on either exit path.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SumoRing : CharacterState_DecopartsBase
{
    /// <summary>
    /// Holds the cast of decoparts, and the next field holds the routine parameter. Both stay null
    /// until DecopartsRoutine runs, which is why the cleanup paths test them before use.
    /// </summary>
    SumoRing m_Decoparts = null;
    SumoRing.RoutineParam m_Param = null;
    /// <summary>
    /// Public field. The loop in _SUMO_FIGHT waits for it to change away from FIGHT_WAITING, and
    /// code inside that loop never changes it.
    /// </summary>
    public SumoRing.WRESTLER_STATE m_WrestlerState = SumoRing.WRESTLER_STATE.NONE;
    Vector3 m_DefaultPosition = Vector3.zero;
    public CharacterState_Decoparts_SumoRing(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SumoRing) { }
    /// <summary>
    /// Ends playing, restores the shadow and unregisters the wrestler. It also stops the stamping
    /// particles that a Rickshaw action leaves on, then returns the mask to the ring through
    /// Finish.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();
        playing = false;
        RestoreShadow();
        if (m_Decoparts != null) m_Decoparts.UnregisterWrestler(this);
        character.animeManager.SetJitandaParticle(false);
        if ( decoparts != null && m_Param != null )
        {
            ((SumoRing)decoparts).Finish(m_Param.usemask);
        }
    }
    /// <summary>
    /// Runs the base moving routine, then repeats the OnFinished cleanup, so moving the ring
    /// mid-action does not leave this cat registered or its mask claimed.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;
        RestoreShadow();
        if (m_Decoparts != null) m_Decoparts.UnregisterWrestler(this);
        character.animeManager.SetJitandaParticle(false);
        if (decoparts != null && m_Param != null)
        {
            ((SumoRing)decoparts).Finish(m_Param.usemask);
        }
        yield return null;
    }
    /// <summary>
    /// First comes the approach to the ring, then the role coroutine. playing is true only from
    /// arrival until the role finishes.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (SumoRing)decoparts;
        m_Param = (SumoRing.RoutineParam)param_;

        m_DefaultPosition = GetPosition();
        m_WrestlerState = SumoRing.WRESTLER_STATE.NONE;

        // The entry point and its mirror across the ring's local X axis are both candidates. For a
        // local entry of (2,0,1) the mirror is (-2,0,1), and the cat runs to whichever lies closer
        // in world space.
        var entryA = m_Decoparts.TransformPoint( m_Decoparts.m_EntryPointList[m_Param.index] );
        var entryB = m_Decoparts.TransformPoint( XTurn(m_Decoparts.m_EntryPointList[m_Param.index]) );
        var now = GetPosition();

        if (Vector3.Distance( entryA , now) < Vector3.Distance(entryB, now))
        {
            GotoRunningLiner( entryA );
        }
        else
        {
            GotoRunningLiner( entryB );
        }
        yield return null;
        // LEAK_LENGTH is compared with a squared length, so the cat counts as off its entry point
        // once it is farther than about 0.447 units, the square root of 0.2.
        const float LEAK_LENGTH = 0.2f;
        if (LEAK_LENGTH < (m_Decoparts.EntryPointList[m_Param.index] - GetPosition()).sqrMagnitude)
        {
            // Off the entry point: the cat crosses to the mirrored entry, then to the ring centre.
            // West roles use CENTER_UP and all other roles use the transformed local origin.
            GotoRunningLiner( m_Decoparts.TransformPoint( XTurn(m_Decoparts.m_EntryPointList[m_Param.index] ) ) );
            yield return null;
            if( IsActionTypeWest() )
            {
                GotoRunningLiner( m_Decoparts.CENTER_UP );
            }
            else
            {
                GotoRunningLiner( m_Decoparts.TransformPoint(Vector3.zero) );
            }
            yield return null;
        }
        else
        {
            // Close enough: a short run onto the entry point itself settles the remaining offset.
            GotoRunningLiner(m_Decoparts.EntryPointList[m_Param.index]);
            yield return null;
        }

        playing = true;

        // Each role coroutine is handed to RunAsyncAndBlockedResume. West and east wrestlers
        // differ only in the SumoWrestlerParam waypoints they receive.
        switch(m_Param.actionType)
        {
            case SumoRing.ACTION_TYPE.EAST_SUMO:
                RunAsyncAndBlockedResume(_SUMO( m_Decoparts.m_EastSumoWrestler ));
                break;
            case SumoRing.ACTION_TYPE.WEST_SUMO:
                RunAsyncAndBlockedResume(_SUMO( m_Decoparts.m_WestSumoWrestler ));
                break;
            case SumoRing.ACTION_TYPE.GUUJI:
                GotoRunningLiner( m_Decoparts.EntryPointList[m_Param.index] );
                yield return null;
                RunAsyncAndBlockedResume(_GUUJI());
                break;
            // All six gallery slots share one routine. The slot is told apart only by
            // m_Param.index, which selects its gallery and exit points.
            case SumoRing.ACTION_TYPE.WEST_GALLARY1:
            case SumoRing.ACTION_TYPE.EAST_GALLARY1:
            case SumoRing.ACTION_TYPE.WEST_GALLARY2:
            case SumoRing.ACTION_TYPE.EAST_GALLARY2:
            case SumoRing.ACTION_TYPE.WEST_GALLARY3:
            case SumoRing.ACTION_TYPE.EAST_GALLARY3:
                GotoRunningLiner( m_Decoparts.EntryPointList[m_Param.index] );
                yield return null;
                RunAsyncAndBlockedResume(_Gallary());
                break;
        }
        yield return null;

        playing = false;
    }

    /// <summary>
    /// Wrestler sequence: wait below the ring while recruiting, jump up, crouch, wait until every
    /// wrestler is ready, play the scripted fight, react, then leave. Each stage sets
    /// m_WrestlerState before acting, so the referee and the other wrestler can see it.
    /// </summary>
    IEnumerator _SUMO(SumoRing.SumoWrestlerParam sumoParam)
    {
        // first
        GotoRunningLinerNoNormalize(sumoParam.WaitPoint, false , 1f );
        yield return null;

        // Faces the centre and registers before recruiting, so the count that _Recruitment checks
        // already includes this wrestler.
        SetLookDirection(m_Decoparts.GetCenter());
        // 待ち始まり
        m_Decoparts.RegisterWrestler(this);
        // 雑兵募集笛地味待機
        m_WrestlerState = SumoRing.WRESTLER_STATE.WAITING_UNDER_DOHYOU;
        // 募集
	    RunAsyncAndBlockedResume( _Recruitment() );
        yield return null;

        // 土俵に上がる
        m_WrestlerState = SumoRing.WRESTLER_STATE.MOVEING_ON_DOHYOU;
        PlayJumpMotionAsync(sumoParam.ReadyPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        GotoWalkLinerNoNormalize(sumoParam.BattleStartPoint);
        yield return null;

        m_WrestlerState = SumoRing.WRESTLER_STATE.WAITING_ON_DOHYOU;
        // 構える
        PlayLoop(CharaAnime.HalfSitting);
        yield return null;
        WaitForSecond(1f);
        yield return null;

        // 他の全雑兵の準備が終わった
        // この人待ち終了
        m_WrestlerState = SumoRing.WRESTLER_STATE.READIED_ON_DOHYOU;
        // Polls once per frame until every registered wrestler has reached READIED_ON_DOHYOU, so
        // the wrestlers enter the fight together.
        while (true)
        {
            if( m_Decoparts.IsAllWrestlerStateOver( SumoRing.WRESTLER_STATE.READIED_ON_DOHYOU ) )
            {
                break;
            }
            yield return null;
        }

        // ごっつぁんです
        m_WrestlerState = SumoRing.WRESTLER_STATE.FIGHT_WAITING;
        RunAsyncAndBlockedResume( _SUMO_FIGHT() );
        yield return null;

        // 展開させる
        if (IsActionTypeWest())
        {
            // West always plays the turn-and-pose ending, while east reacts at random below.
            PlayAnimeAsync( CharaAnime.FastTurn , 2 );
            yield return null;
            PlayAnimeAsync( CharaAnime.SigPose , 13 );
            yield return null;
        }
        else
        {
            // Random.Range with ints returns 0–99, so 50 < r holds for 51–99. Angry therefore
            // plays with a 49-in-100 chance; otherwise Surprise plays, then Heartbroken.
            if (50 < Random.Range(0, 100))
            {
                PlayAnimeAsync(CharaAnime.Angry, 2);
                yield return null;
            }
            else
            {
                PlayAnimeAsync(CharaAnime.Surprise);
                yield return null;
                
                PlayAnimeAsync(CharaAnime.Heartbroken, 5);
                yield return null;
            }
        }

        // 退場確定
        m_WrestlerState = SumoRing.WRESTLER_STATE.GOOUT_FROM_DOHOU;

        // 特定の位置に行く
        GotoRunningLinerNoNormalize( sumoParam.ReadyPoint, false, 1f, false );
        yield return null;

        PlayJumpMotionAsync(sumoParam.WaitPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        // exit
        GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Param.index], false, 1f, false);
        yield return null;

        // Unregistering at the end matters to the referee and spectators, whose loops exit only
        // when m_Wrestlers.Count is zero.
        m_WrestlerState = SumoRing.WRESTLER_STATE.NONE;

        m_Decoparts.UnregisterWrestler(this);
        yield return null;
    }
    /// <summary>
    /// Plays the ring's scripted fight. For each action of each scenario, the wrestler parks in
    /// FIGHT_WAITING, waits to be released, then moves to its side's position with its side's
    /// animation. FIGHT_FINISHED is set only after the last action.
    /// </summary>
    IEnumerator _SUMO_FIGHT()
    {
        for( int scenarioCount = 0; scenarioCount < m_Decoparts.GetScenarioCount() ; ++scenarioCount )
        {
            for (int actionCount = 0; actionCount < m_Decoparts.GetScenarioActionCount( scenarioCount ) ; ++actionCount )
            {
                m_WrestlerState = SumoRing.WRESTLER_STATE.FIGHT_WAITING;
                // Nothing in this loop changes the state, so it ends only when other code writes
                // m_WrestlerState through the public field.
                while (m_WrestlerState == SumoRing.WRESTLER_STATE.FIGHT_WAITING)
                {
                    yield return null;
                }

                m_WrestlerState = SumoRing.WRESTLER_STATE.FIGHT_ACTIONING;
                
                var scenarioAction = m_Decoparts.GetScenarioAction( scenarioCount , actionCount );
                // West wrestlers take westPos and westAnime, all others eastPos and eastAnime.
                // Positions are ring-local and are transformed to world space here.
                var nextPos = m_Decoparts.TransformPoint( IsActionTypeWest() ? scenarioAction.westPos : scenarioAction.eastPos );
                var nextAnime = IsActionTypeWest() ? scenarioAction.westAnime : scenarioAction.eastAnime;
                var actionTime = scenarioAction.time;

                var isActionTimeEnable = scenarioAction.isTimeEnable;
                // With isTimeEnable set, the action is timed by actionTime and usually moves the
                // cat; otherwise only the animation plays in place.
                if(isActionTimeEnable)
                {
                    if(nextAnime == CharaAnime.Dive)
                    {
                        SetLookDirection(nextPos);
                        // The dive curve starts halfway between the current and target points. Its
                        // control point lies midway between that start and the target, lifted by
                        // half of Character.JumpVector. For example, from (0,0,0) to (4,0,0) it
                        // runs from (2,0,0) through (3,0,0) plus half the jump vector, ending at
                        // (4,0,0).
                        var middlePosition = Vector3.Lerp(GetPosition(), nextPos, 0.5f);
                        var bezier = new Bezier2(middlePosition, ((nextPos + middlePosition) * 0.5f) + Character.JumpVector * 0.5f, nextPos);

                        animeManager.Play(CharaAnime.Jump2);

                        float nowTime = 0f;

                        bool hasSwitched = false;
                        while( nowTime < actionTime )
                        {
                            nowTime += Time.deltaTime;
                            // Clamp01 stops the last frame from passing the curve end when
                            // deltaTime pushes nowTime beyond actionTime. Jump2 switches to Dive
                            // once, after the ratio passes 0.5.
                            float ratio = Mathf.Clamp01(nowTime / actionTime);

                            if(!hasSwitched && ratio > 0.5f)
                            {
                                animeManager.Play(CharaAnime.Dive);
                                hasSwitched = true;
                            }

                            SetPosition(bezier.GetPointAtTime(ratio));
                            yield return null;
                        }
                        WaitForSecond(2);
                        yield return null;
                    }
                    else if(nextAnime == CharaAnime.Jump1)
                    {
						// Uses a fixed jump speed of 10.8 rather than actionTime. Afterwards the
						// cat faces LEFT_UP and idles.
						PlayJumpMotionAsync(nextPos, 10.8f, DEFAULT_JUMP_HEIGHT);
                        yield return null;
                        SetLookDirection(m_Decoparts.LEFT_UP);
                        yield return null;

                        PlayLoop(CharaAnime.Wait);
                        yield return null;
                    }
                    else if(nextAnime == CharaAnime.Tumble)
                    {
                        Vector3 startPos = GetPosition();
                        WaitForSecond(0.4f);
                        yield return null;

                        float tumbleLimit = animeManager.GetAnimeLength( CharaAnime.Tumble1 );
                        // The tumble covers the distance in half of actionTime, with a 0.4 s pause
                        // before it and a 1 s hold after.
                        PlayAnimeAndMoveAsync(CharaAnime.Tumble1 , nextPos , actionTime / 2 );
                        yield return null;
                        
                        WaitForSecond(1f);
                        yield return null;

                        animeManager.PlayLoop( CharaAnime.Wait );
                        yield return null;
                    }
                    else if(nextAnime == CharaAnime.Rickshaw)
                    {
                        // The particles stay on after a Rickshaw action, because the check below
                        // skips turning them off for Rickshaw. They end with the next timed
                        // non-Rickshaw action or in the cleanup paths.
                        character.animeManager.SetJitandaParticle(true);
                        PlayAnimeAndMoveAsync(nextAnime , nextPos , actionTime );
                        yield return null;
                    }
                    else if(nextAnime == CharaAnime.FastTurn)
                    {
                        // Skipped when FastTurn is already the current animation, so consecutive
                        // FastTurn actions do not restart it.
                        if(animeManager.CurrentAnime != CharaAnime.FastTurn)
                        {
                            PlayAnimeAndMoveAsync(nextAnime , nextPos , actionTime );
                            yield return null;
                        }
                    }
                    else if(nextAnime == CharaAnime.Wait)
                    {
                        // Wait actions snap straight to the target position, then idle for
                        // actionTime.
                        SetPosition(nextPos);
                        yield return null;
                        PlayLoop( CharaAnime.Wait );
                        yield return null;
                        WaitAsync(actionTime);
                        yield return null;
                    }
                    else 
                    {
                        PlayAnimeAndMoveAsync(nextAnime , nextPos , actionTime );
                        yield return null;
                    }

                    if(nextAnime != CharaAnime.Rickshaw)
                    {
                        character.animeManager.SetJitandaParticle(false);
                    }
                }
                else
                {
                    PlayAnimeAsync(nextAnime);
                    yield return null;
                }

                yield return null;
            }

            yield return null;
        }


        // This is the state the referee and spectators wait for before their end reactions.
        m_WrestlerState = SumoRing.WRESTLER_STATE.FIGHT_FINISHED;
    }

    /// <summary>
    /// Referee: jumps to its ready point facing the centre and loops on an animation chosen from
    /// the wrestler states. Once no wrestlers are registered, it jumps back down and runs to its
    /// exit.
    /// </summary>
    IEnumerator _GUUJI()
    {
        GotoRunningLiner( m_Decoparts.m_Guuji.WaitPoint );
        yield return null;

        SetLookDirection( m_Decoparts.GetCenter() );
        PlayJumpMotionAsync(m_Decoparts.m_Guuji.ReadyPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        while(true)
        {
            if (m_Decoparts.m_Wrestlers.Count == 0)
            {
                break;
            }

            // The FIGHT_FINISHED test comes first, so the closing gesture wins over the
            // fight-waiting loop once all wrestlers are done.
            if( m_Decoparts.IsAllWrestlerStateOver( SumoRing.WRESTLER_STATE.FIGHT_FINISHED ) )
            {
                PlayAnimeAsync(CharaAnime.FarmCare, 2);
                yield return null;
                PlayLoop(CharaAnime.Wait);
                yield return null;

            }
            else if (m_Decoparts.IsAllWrestlerStateOver(SumoRing.WRESTLER_STATE.FIGHT_WAITING))
            {
                // Faster refereeing once every wrestler is in the fight stage, and the slower loop
                // before that.
                PlayLoop(CharaAnime.SumouRefereeFast);
                yield return null;
            }
            else
            {
                PlayLoop(CharaAnime.SumouReferee);
                yield return null;
            }
        }

        SetLookDirection( m_Decoparts.m_Guuji.WaitPoint );
        PlayJumpMotionAsync(m_Decoparts.m_Guuji.WaitPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
        
        GotoRunningLinerNoNormalize( m_Decoparts.ExitPointList[m_Param.index] , false , 1f , false );
        yield return null;
    }

    /// <summary>
    /// Spectator: runs to its gallery point, faces the centre and idles until no wrestlers remain.
    /// It reacts at random once the fight is over, then runs to its exit.
    /// </summary>
    IEnumerator _Gallary()
    {
        GotoRunningLinerNoNormalize(m_Decoparts.GallaryPointList[m_Param.index], false, 1f, false);
        yield return null;
        SetLookDirection(m_Decoparts.GetCenter());
        PlayLoop(CharaAnime.Wait);
        yield return null;

        while (true)
        {
            if (m_Decoparts.m_Wrestlers.Count == 0)
            {
                break;
            }

            if (m_Decoparts.IsAllWrestlerStateOver(SumoRing.WRESTLER_STATE.FIGHT_FINISHED))
            {
                // Rolls 51–99 (49 in 100) cheer with a cat voice; otherwise the cat idles for 4 s
                // before the next roll.
                if (50 < Random.Range(0, 100))
                {
                    PlayAnimeAsync(CharaAnime.GladMute2 , 1);
                    PlayRandomCatVoice();
                    yield return null;
                }
                else
                {
                    PlayLoop(CharaAnime.Wait);
                    yield return null;
                    WaitAsync( 4f );
                    yield return null;
                }
                yield return null;
            }
            yield return null;
        }

        GotoRunningLinerNoNormalize(m_Decoparts.ExitPointList[m_Param.index], false, 1f, false);
        yield return null;
    }

    /// <summary>
    /// True only for the four WEST_ action types. GUUJI and every EAST_ type count as not west.
    /// </summary>
    bool IsActionTypeWest()
    {
        return 
            m_Param.actionType == SumoRing.ACTION_TYPE.WEST_SUMO ||
            m_Param.actionType == SumoRing.ACTION_TYPE.WEST_GALLARY1 ||
            m_Param.actionType == SumoRing.ACTION_TYPE.WEST_GALLARY2 ||
            m_Param.actionType == SumoRing.ACTION_TYPE.WEST_GALLARY3;
    }

    /// <summary>
    /// Keeps the wrestler idling for up to 15 s of accumulated frame time, or until the ring holds
    /// MAX_WRESTLER_COUNT wrestlers. On each frame where GetGotoDecopartsChara() returns zero, it
    /// calls GotoFreeCatToDecoparts with MAX_TARGET_COUNT - 1.
    /// </summary>
    IEnumerator _Recruitment()
    {
        float nowWaitTime = 0.0f;
        float maxWaitTime = 15.0f;
        animeManager.PlayLoop(CharaAnime.Wait);

        while(m_Decoparts.GetWrestlers().Count < SumoRing.MAX_WRESTLER_COUNT && nowWaitTime < maxWaitTime)
        {
            nowWaitTime += Time.deltaTime;
            if (decoparts.GetGotoDecopartsChara() == 0)
            {
                character.GotoFreeCatToDecoparts(objManager, false, SumoRing.MAX_TARGET_COUNT - 1);
            }
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Vector3 is a struct, so only the local copy is negated and the caller's point is unchanged.
    /// For example, (1.5, 0, -2) becomes (-1.5, 0, -2).
    /// </summary>
    Vector3 XTurn(Vector3 p)
    {
        p.x = -p.x;
        return p;
    }
}
