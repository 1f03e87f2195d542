/*
 * Makes a character a spectator at a parade stage. It takes a visitor slot and runs to the spot
 * the stage gives it. It reacts there until an abort request, a performer abort or Quit ends the
 * loop, then runs to the nearest exit point. Other code steers it through Action, which queues a
 * reaction with a deadline, and Quit, which sets a flag the loop checks. OnFinished releases the
 * visitor slot and normalizes the position.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ステージのお客さんON
/// </summary>
public class CharacterState_Decoparts_ThemeParkParadeStage : CharacterState_DecopartsBase
{
    private ThemeParkParadeStage stage;
    private ThemeParkParadeStage.RoutineParam param;
    private ThemeParkParadeStage.Visitor visitor;
    private ThemeParkParadeStage.VisitorAction action;
    /// <summary>
    /// Game-time deadline for the queued action; an action reached after it is dropped without
    /// playing.
    /// </summary>
    private long period = 0L;
    private bool quit = false;

    public CharacterState_Decoparts_ThemeParkParadeStage(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ThemeParkParadeStage)
    {

    }

    public override void OnFinished()
    {
        playing = false;
        if (stage != null)
        {
            stage.ReleaseVisitor(visitor);
        }
        SetNormalizePosition();
        base.OnFinished();
    }

    public void Action(ThemeParkParadeStage.VisitorAction action_, long period_ = -1)
    {
        // The default of -1 becomes a deadline half a second from now, from
        // GameController.GetAfterTime(0.5f).
        if (period_ == -1L)
        {
            period_ = GameController.GetAfterTime(0.5f);
        }
        action = action_;
        period = period_;
    }

    // お客さんの座標は土台の相対座標から
    private Vector3 _TransformPoint(Vector3 p)
    {
        return stage.TransformPoint(p);
    }

    public void Quit()
    {
        quit = true;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        stage = decoparts as ThemeParkParadeStage;
        param = param_ as ThemeParkParadeStage.RoutineParam;
        visitor = stage.AssignVisitor(character, this);

        if (visitor == null)
        {
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
            QuitCurrentState();
            yield return null;
        }

        // Random gap between spontaneous cheers during a performance; it counts down only while
        // the character stands at its spot with nothing else to do.
        float actionInterval = Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
        playing = true;
        while (RequestingAbort() == false
               && stage.IsPerformerAbort() == false
               && quit == false)
        {
            // The target is fetched on every pass, so if the visitor spot changes the character
            // runs to the new one.
            Vector3 target = stage.GetVisitorPosition(visitor);

            // 指定位置に到達したら
            if (Vector3.SqrMagnitude(target - GetPosition()) < 0.001f)
            {
                // Arrival means a squared distance under 0.001, about 0.03 units. A queued action
                // is handled first, then cheering for an entering performer, then the interval
                // cheer.
                if (action != ThemeParkParadeStage.VisitorAction.None)
                {
                    if (GameController.GetNowTime() < period)
                    {
                        RunAsyncAndBlockedResume(_Action(), null, null);
                        yield return null;
                    }
                    // The action is cleared whether it played or had expired.
                    action = ThemeParkParadeStage.VisitorAction.None;
                }
                // ステージ前で立ち止まったら。
                else if (stage.EntryPerformer)
                {
                    stage.PlayCheerSE();
                    PlayAnimeAsync(CharaAnime.GladMute2, Random.Range(1, 4));
                    yield return null;

                    WaitAsync(Random.Range(0.1f, 0.4f), true);
                    yield return null;
                }
                else
                {
                    actionInterval -= Time.deltaTime;
                    if (stage.NowPerformance && actionInterval < 0.0f)
                    {
                        actionInterval = Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
                        PlayAnimeAsync(CharaAnime.GladMute2);
                        yield return null;
                        PlayLoop(CharaAnime.Wait);
                    }
                }

                // Every pass at the spot ends with a short random wait of 0.1–0.4 s.
                WaitAsync(Random.Range(0.1f, 0.4f), false);
                yield return null;
            }
            else
            {
                GotoRunningLinerNoNormalize(target, false, 1.0f, false);
                yield return null;
                SetLookDirection(stage.GetLookPoint());
                animeManager.PlayLoop(CharaAnime.Wait);
            }
        }

        playing = false;
        if (stage.IsPerformerAbort())
        {
            // random is 0–99: below 80 plays Heartbroken (80%), 80–89 plays Angry (10%), and 90–99
            // plays nothing.
            int random = Random.Range(0, 100);

            // 80%でハートブロークン
            if (random < 80)
            {
                PlayAnimeAsync(CharaAnime.Heartbroken, 8);
                yield return null;
            }
            // 10%でキレる
            else if (random < 90)
            {
                PlayAnimeAsync(CharaAnime.Angry);
                yield return null;
            }
        }
        RunAsyncAndBlockedResume(_Exit(), null, null);
        yield return null;
    }

    IEnumerator _Action()
    {
        switch (action)
        {
        case ThemeParkParadeStage.VisitorAction.Glad:
            PlayAnimeAsync(CharaAnime.GladMute2, Random.Range(2, 4));
            yield return null;
            break;
        case ThemeParkParadeStage.VisitorAction.AngryOrHeartBroken:
            PlayAngryOrHeartBrokenAnimeAsync();
            yield return null;
            break;
        }
        PlayLoop(CharaAnime.Wait);
    }

    IEnumerator _Exit()
    {
        var decoBasePosition = decoparts.transform.localPosition;
        Vector2 charaPosition = stage.RevisionTurn(GetPosition() - decoBasePosition);
        Vector2[] nd = {
                new Vector2(1.0f / 2.0f, 1.0f),
                new Vector2(1.0f / 2.0f, -1.0f),
                new Vector2(1.0f / 2.0f, 1.0f)
            };
        float[] nn = {
                0.0f,
                0.0f,
                6.0f
            };
        const float eps = 0.001f;
        float[,] limit = {
                {
                    0 - eps, 2.5f + eps
                },
                {
                    -6.0f - eps, 0 + eps
                },
                {
                    -6.0f - eps, -4.5f + eps
                },
            };
        float[,] slope = {
                {
                    0.5f, 0.0f
                },
                {
                    -0.5f, 0.0f
                },
                {
                    0.5f, 6.0f
                },
            };
        // If no line is in range, the exit stays at the zero point before RevisionTurn and the
        // base offset are applied.
        Vector2 nearExitPoint = Vector3.zero;
        float distance = float.MaxValue;
        for (int i = 0; i < nd.Length; ++i)
        {
            float nx = Vector2.Dot(nd[i], charaPosition) + nn[i];
            if (nx < limit[i, 0] || limit[i, 1] < nx)
            {
                continue;
            }
            float ny = slope[i, 0] * nx + slope[i, 1];
            Vector2 p = new Vector2(nx, ny);
            float newDistance = (p - charaPosition).sqrMagnitude;
            if (newDistance > distance)
            {
                continue;
            }
            nearExitPoint = p;
            distance = newDistance;
        }

        Vector3 exitPoint = stage.RevisionTurn(nearExitPoint);
        exitPoint += decoBasePosition;
        // z is set from y minus 0.2; e.g. an exit y of 1.0 gives z 0.8.
        exitPoint.z = exitPoint.y - 0.2f;
        GotoRunningOrWalkNoNormalizeIfAbort(exitPoint);
        yield return null;
    }
}
