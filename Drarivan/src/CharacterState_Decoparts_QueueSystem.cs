/*
 * Keeps a character waiting at a point in a line before a decoration until it is at the front and
 * the decoration accepts it, then walks it to the decoration's entry point and switches to the
 * queue's transition state. A shared QueueSystem from the routine parameter tracks each waiter's
 * point and neighbours. DecopartsRoutine polls it on a random interval to advance, skip or wake
 * neighbours, and between polls plays idle actions chosen by the queue's percentage weights. Taps,
 * outside WakeUp calls and the skip flag reach the sleep and idle coroutines through fields.
 * OnFinished and the routine's closing steps release the character's wait point.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_QueueSystem : CharacterState_DecopartsBase
{

    public int WaitPointIndex = -1;
    private QueueSystem queue;
    private bool taped;
    /// <summary>
    /// Reports sleeping only while more than 3 seconds of sleep remain, so a character about to
    /// wake counts as awake.
    /// </summary>
    public bool Sleeping { get { return sleepTime > 3f; } }
    private float sleepTime;
    public bool BeSkiped;
    private bool wakeup;

    public CharacterState_Decoparts_QueueSystem(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_QueueSystem)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (queue != null)
        {
            queue.ReleaseWaitPointSafe(this);
        }
        playing = false;
    }

    protected override void TapReaction()
    {
        // Only records the tap; the sleep loop or the queue loop reacts to it on its next frame
        // and clears it.
        taped = true;
    }


    IEnumerator _Sleep()
    {
        wakeup = false;
        sleepTime = Random.Range(queue.minSleepTime, queue.maxSleepTime);
        if (queue.fixedSleepDirection)
        {
            // The sleep side flips when the decoration is turned.
            character.SetLeftOrRight(queue.sleepDirection != decoparts.IsTurned());
        }
        
        PlayAnimeAsync(CharaAnime.SleepBegin, false);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Sleeping, false);

        while (sleepTime > 0.0f && !RequestingAbort())
        {
            // Taps are checked before WakeUp: 80% wake the character at once with a surprise and
            // leave without SleepEnd or looking around; the rest make it angry, after which it
            // falls asleep again with a fresh random time.
            if (taped)
            {
                taped = false;
                
                if (Random.Range(0, 100) < 80)
                {
                    sleepTime = 0.0f;
                    PlayAnimeAsync(CharaAnime.Surprise, false);
                    yield return null;
                    yield break;
                }
                else
                {
                    PlayAnimeAsync(CharaAnime.Angry, false);
                    yield return null;
                    
                    PlayAnimeAsync(CharaAnime.SleepBegin, false);
                    yield return null;
                    
                    animeManager.PlayLoop(CharaAnime.Sleeping, false);

                    sleepTime = Random.Range(queue.minSleepTime, queue.maxSleepTime);

                }
            }
            else if (wakeup)
            {
                // A WakeUp request ends the sleep normally, so SleepEnd still plays.
                wakeup = false;
                sleepTime = 0.0f;
                break;
            }
            
            float dt = Time.deltaTime;

            sleepTime -= dt;
            yield return null;
        }

        PlayAnimeAsync(CharaAnime.SleepEnd, false);
        yield return null;

        if (BeSkiped && !RequestingAbort())
        {
            RunAsyncAndBlockedResume(_LookAround());
            yield return null;
        }
    }

    public void WakeUp()
    {
        wakeup = true;
    }

    IEnumerator _LookAround()
    {
        animeManager.PlayLoop(CharaAnime.Wait, false);

        character.SetFront();
        float time = Random.Range(queue.minLookAround, queue.maxLookAround);
        float action = 0.0f;
        while (time > 0.0f && !RequestingAbort())
        {
            // Every accumulated half second picks a random side, keeping the leftover time; the
            // image is refreshed only when the side actually changed.
            if (action > 0.5f)
            {
                Character.DIRECTION beforeDirection = character.Direction;
                character.SetLeftOrRight((Random.Range(0, 2) == 0));
                action -= 0.5f;
                if (character.Direction != beforeDirection)
                {
                    animeManager.UpdateImage();
                }
            }
            float dt = Time.deltaTime;
            time -= dt;
            action += dt;
            yield return null;
        }
    }

    private bool _IsWaitedOnNext()
    {
        // The front character never waits on another; others wait while the queue reports the
        // point after theirs as taken.
        if (queue.IsTop(this)) return false;
        return queue.IsWaited(queue.NextWaitPoint(WaitPointIndex));
    }
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        playing = true;

        QueueSystem.RoutineParam param = param_ as QueueSystem.RoutineParam;

        queue = param.queueSystem;
        // If the queue refuses the character, the routine ends at once.
        if(!queue.Assign(this, param))
        {
            yield break;
        }

        CharacterState_Decoparts_QueueSystem nextChara = queue.GetNextChara(this);
        float actionTimer = 0, checkTimer = 0;
        bool useDecoparts = false;
        bool first = true;
        int random = 0;

        while (!RequestingAbort())
        {
            float dt = Time.deltaTime;

            CharacterState_Decoparts_QueueSystem currentNext = queue.GetNextChara(this);

            // A different non-null next character means someone got in between, so the character
            // reacts angrily; nextChara is set to null wherever a change should not count.
            if (nextChara != null && currentNext != null && nextChara != currentNext)
            {
                PlayAnimeAsync(CharaAnime.Angry, false);
                yield return null;
            }
            nextChara = currentNext;

            checkTimer -= dt;


            // checkTimer starts at zero, so the first frame runs a queue check.
            if (checkTimer <= 0)
            {
                if (queue.IsSkippable(this))
                {
                    random = Random.Range(0, 100);
                    // Percentages are bands cut from one roll: with wakeup 20 and skip 30, rolls 0
                    // to 19 wake the next character, 20 to 49 skip ahead, and 50 to 99 do nothing.
                    if ((random -= queue.wakeupParsentOnSkippable) < 0)
                    {
                        PlayAnimeAsync(CharaAnime.GladMute2, 2, false);
                        yield return null;
                        queue.WalkupNextChara(this);
                    }
                    else if ((random -= queue.skippedParsentOnSkippable) < 0)
                    {
                        queue.SkipWaitPoint(this);
                        
                        Vector3 p = queue.GetSkipPointPosition(this);
                        
                        // Cleared so that the neighbour change caused by the skip does not trigger
                        // the angry reaction.
                        nextChara = null;
                        
                        PlayAnimeAsync(CharaAnime.Wait, 3, false);
                        yield return null;
                        
                        GotoRunningLinerNoNormalize(p);
                        yield return null;
                        
                        GotoRunningLinerNoNormalize(queue.GetWaitPointPosition(this));
                        yield return null;
                    }
                }
                // Steps forward point by point while the next point is free. At the front the loop
                // body runs once: acceptance by both the decoration and the queue ends the
                // waiting, otherwise the character stays put and retries at the next check.
                while (!_IsWaitedOnNext())
                {


                    if (queue.IsTop(this))
                    {
                        if (decoparts.AcceptableFromQueue() && queue.TryAccept())
                        {
                            useDecoparts = true;
                            break;

                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {

                        // Half the time, a sleeping character behind is woken before moving on.
                        if (queue.IsSleepingPrevChara(this) && Random.Range(0, 100) < 50)
                        {
                            SetLookDirection(queue.GetPrevWaitPointPosition(this));

                            PlayAnimeAsync(CharaAnime.GladMute2, 2, false);
                            yield return null;

                            queue.WalkupPrevChara(this);
                        }

                        queue.MoveNextWaitPoint(this);

                        Vector3 p = queue.GetWaitPointPosition(this);

                        // Moves during the first check use KeepGotoNoNormalize; later moves walk
                        // in a straight line.
                        if (first)
                        {
                            KeepGotoNoNormalize(p);
                            yield return null;
                        }
                        else
                        {
                            GotoWalkLinerNoNormalize(p);
                            yield return null;
                        }
                    }
                }

                if (useDecoparts)
                {
                    break;
                }
                
                checkTimer = Random.Range(queue.minCheckInterval, queue.maxCheckInterval);
            }

            animeManager.PlayLoop(CharaAnime.Wait, false);
            first = false;
            actionTimer += dt;

            if (taped)
            {
                taped = false;

                // Taps get a surprise 70% of the time, otherwise a glad reaction.
                if (Random.Range(0, 100) < 70)
                {

                    PlayAnimeAsync(CharaAnime.Surprise, false);
                    yield return null;
                }
                else
                {

                    PlayAnimeAsync(CharaAnime.Glad, false);
                    yield return null;
                }
                animeManager.PlayLoop(CharaAnime.Wait, false);
            }

            // Idle actions run once per actionInterval; subtracting the interval rather than
            // resetting keeps the surplus time.
            if (actionTimer < queue.actionInterval)
            {
                yield return null;
                continue;
            }

            actionTimer -= queue.actionInterval;

            random = Random.Range(0, 100);

            // The sleep band is subtracted before IsTop is tested, so with non-negative weights a
            // front character whose roll lands in that band also falls into the look-around band
            // and looks around instead of sleeping.
            if ((random -= queue.sleepParsent) < 0 && !queue.IsTop(this))
            {
                RunAsyncAndBlockedResume(_Sleep());
                yield return null;
                // After sleeping, a queue check runs on the next frame and nextChara is cleared so
                // that changes made during the sleep cause no anger.
                checkTimer = 0;
                nextChara = null;

                animeManager.PlayLoop(CharaAnime.Wait, false);
            }
            else if ((random -= queue.lookAroundParsent) < 0)
            {
                RunAsyncAndBlockedResume(_LookAround());
                yield return null;
            }
            else if ((random -= queue.lookToDecoparts) < 0)
            {
                SetLookDirection(decoparts.GetCenter());
                // The gesture plays only while the decoration reports Working.
                if (decoparts != null && decoparts.Working)
                {
                    PlayAnimeAsync(CharaAnime.GladMute2, Random.Range(2, 4), false);
                    yield return null;
                    animeManager.PlayLoop(CharaAnime.Wait, false);
                }
            }
            else if ((random -= queue.turnParsent) < 0)
            {
                character.SetLeftOrRight();
                PlayAnimeAsync(CharaAnime.FastTurn, Random.Range(5, 10), false);
                yield return null;
                
                PlayLoop(CharaAnime.Wait);
            }
            else if ((random -= queue.danceParsent) < 0)
            {
                // Drums three times facing one side, then three times facing the other.
                bool left = Util.RandomBool();
                character.SetLeftOrRight(left);
                PlayAnimeAsync(CharaAnime.DrumNoTool, 3, false);
                yield return null;
                
                character.SetLeftOrRight(!left);
                PlayAnimeAsync(CharaAnime.DrumNoTool, 3, false);
                yield return null;
                
                PlayLoop(CharaAnime.Wait);
            }
            else // Other chara
            {
                if (queue.IsTop(this))
                {
                    SetLookDirection(decoparts.GetCenter());
                }
                else
                {
                    SetLookDirection(queue.GetNextWaitPointPosition(this));
                }
            }

            yield return null;
        }

        if (!RequestingAbort())
        {
            if (useDecoparts)
            {
                // The wait point is released before the walk, and the state changes only if no
                // abort arrived during it.
                queue.ReleaseWaitPointSafe(this);
                GotoWalkLinerNoNormalize(decoparts.TransformPoint(queue.entryPoint));
                yield return null;

                if (!RequestingAbort())
                {
                    ChangeState(queue.transitionState, new DecopartsManager.Param(decoparts, null, queue.transitionState));
                    yield break;
                }
            }
        }

        if (RequestingAbort())
        {
            // On abort, 80% of characters show an angry or heartbroken reaction before the point
            // is released and the state quits.
            if (Random.Range(0, 100) < 80)
            {
                PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
            }
            queue.ReleaseWaitPointSafe(this);

            QuitCurrentState();
            yield return null;
        }
        else
        {
            queue.ReleaseWaitPointSafe(this);
        }
    }
}
