/*
 * Drives the player's own traveler around its base point. It runs to path node 2 and idles for
 * five seconds. It then loops forever: it picks a random activity, walks the A* path from the
 * current node to that activity's node, and runs the matching animation coroutine before picking
 * again. The chair and bench coroutines capture the current position, slide to a target point
 * taken from the base point, hold a looping pose for five seconds and slide back. curPathNo
 * carries the node the character stands on between iterations, so each search starts where the
 * last walk ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_MyTraveler : CharacterStateBase
{
    /// <summary>
    /// Indexes both m_pathIndexTable and the random pick. Max is the exclusive upper bound for
    /// Random.Range, so only Wait, Bench and Chair are ever chosen.
    /// </summary>
    enum ActionType
    {
        Wait,
        Bench,
        Chair,

        Max
    }

    /// <summary>
    /// Path node for each ActionType, in enum order: Wait goes to node 2, Bench to node 4 and Chair
    /// to node 0. Any enum value added before Max needs a matching entry here, or the lookup runs
    /// out of range.
    /// </summary>
    private int[] m_pathIndexTable = new int[]
    {
        2,
        4,
        0,
    };

    public CharacterState_MyTraveler( Character chara, CharacterAnimeManager anime, object param, bool resume )
                : base( chara, anime, CharacterState.MyTraveler, CharacterStateType.Work )
    {
    }

    public override IEnumerator Routine( object param, bool resumed )
    {
        TravelerBasePoint basePoint = EL_Singleton<TravelerController>.GetInstance().GetBasePoint();

        List<TransNode> pathList = basePoint.GetPath();

        // Node 2 is also the Wait destination, so a first pick of Wait searches a path from node 2
        // to itself.
        int curPathNo = 2;
        GotoRunningLinerNoNormalize( pathList [ curPathNo ].transform.localPosition, false, 1f );
        yield return null;

        character.SetFront();
        character.SetLeft();
        PlayLoop( CharaAnime.Wait );

        {
            float time = 5;
            while ( time > 0 )
            {
                time -= Time.deltaTime;

                yield return null;
            }
        }

        int prevActNo = -1;
        while ( true )
        {
            // Integer Random.Range excludes the upper bound, which gives 0, 1 or 2.
            int actNo = UnityEngine.Random.Range( 0, (int)ActionType.Max );

            // 前回と同じだったら待機入れる
            if ( actNo == prevActNo )
            {
                // A repeat of the previous pick skips both the walk and the action. prevActNo
                // stays unchanged, so the loop keeps rolling until a different activity comes up.
                WaitAsync( 5 );
				yield return null;
                continue;
            }

            SearchPathUtil.Result result = SearchPathUtil.SearchPath_AStar( pathList, curPathNo, m_pathIndexTable [ actNo ] );

            foreach ( TransNode p in result.path )
            {
                // Each node target is pulled 0.1 back along z from the node's local position.
                GotoWalkLinerNoNormalize( p.transform.localPosition - new Vector3( 0, 0, 0.1f ) );
                yield return null;
            }

            // Updated only after the walk, so the next search starts from the node just reached.
            curPathNo = m_pathIndexTable [ actNo ];

            switch ( (ActionType)actNo )
            {
                case ActionType.Wait:
                {
                    RunAsyncAndBlockedResume( WaitAction() );
                    break;
                }
                case ActionType.Chair:
                {
                    RunAsyncAndBlockedResume( ChairAction( basePoint.GetSitPoint() ) );
                    break;
                }
                case ActionType.Bench:
                {
                    // Range(0, 256) yields 0 to 255, so the test against 128 splits the choice
                    // evenly between sitting and lying on the bench.
                    int random = UnityEngine.Random.Range( 0, 256 );
                    if ( random < 128 )
                    {
                        RunAsyncAndBlockedResume( BenchSitAction( basePoint.GetBenchSitPoint() ) );
                    }
                    else
                    {
                        RunAsyncAndBlockedResume( BenchAction( basePoint.GetBenchPoint() ) );
                    }
                    break;
                }
            }

            prevActNo = actNo;

            yield return null;
        }
    }

    /// <summary>
    /// basePos is captured first so the character slides back to where the walk left it.
    /// </summary>
    IEnumerator ChairAction( Vector3 targetPos )
    {
        Vector3 basePos = GetPosition();
        {
            float t = 0;
            float time = 0.2f;

            character.SetLeft();
            character.SetFront();
            animeManager.Play( CharaAnime.Sitdown, null );

            while ( t < time )
            {
                t += Time.deltaTime;
                // On the last frame t / time passes 1, and Vector3.Lerp clamps it, so the
                // character ends exactly on targetPos. Example: at 60 fps the 0.2 s slide takes
                // about 12 frames.
                SetPosition( Vector3.Lerp( basePos, targetPos, t / time ) );
                yield return null;
            }
        }

        //
        // イス座り
        //
        {
            character.SetBack();
            character.SetLeft();
            PlayLoop( CharaAnime.Sit2 );

            float time = 5;
            while ( time > 0 )
            {
                time -= Time.deltaTime;

                yield return null;
            }
        }

        {
            float t = 0;
            float time = 0.2f;

            character.SetFront();
            animeManager.Play( CharaAnime.Situp, null );

            while ( t < time )
            {
                t += Time.deltaTime;
                // The reverse slide back to basePos starts together with the Situp animation.
                SetPosition( Vector3.Lerp( targetPos, basePos, t / time ) );
                yield return null;
            }
        }

        character.SetFront();
        character.SetRight();
        PlayLoop( CharaAnime.Wait );
        yield return null; 
    }

    /// <summary>
    /// Lying on the bench uses a 0.5 s slide in and a 0.4 s slide out. SleepEnd starts before the
    /// slide back.
    /// </summary>
    IEnumerator BenchAction( Vector3 targetPos )
    {
        Vector3 basePos = GetPosition();
        {
            float t = 0;
            float time = 0.5f;

            character.SetLeft();
            character.SetFront();
            animeManager.Play( CharaAnime.SleepBegin, null );

            while ( t < time )
            {
                t += Time.deltaTime;
                SetPosition( Vector3.Lerp( basePos, targetPos, t / time ) );
                yield return null;
            }
        }

        PlayLoop( CharaAnime.Sleeping );

        {
            float time = 5;
            while ( time > 0 )
            {
                time -= Time.deltaTime;

                yield return null;
            }
        }

        character.SetLeft();
        character.SetFront();
        animeManager.Play( CharaAnime.SleepEnd, null );

        WaitAsync( 0.8f );
        yield return null; 

        {
            float t = 0;
            float time = 0.4f;

            while ( t < time )
            {
                t += Time.deltaTime;
                SetPosition( Vector3.Lerp( targetPos, basePos, t / time ) );
                yield return null;
            }
        }

        character.SetLeft();
        character.SetFront();
        PlayLoop( CharaAnime.Wait );
        yield return null; 
    }

    /// <summary>
    /// Same flow as ChairAction, but toward the bench sit point. The character faces right and
    /// keeps that facing while seated.
    /// </summary>
    IEnumerator BenchSitAction( Vector3 targetPos )
    {
        Vector3 basePos = GetPosition();
        {
            float t = 0;
            float time = 0.2f;

            character.SetRight();
            character.SetFront();
            animeManager.Play( CharaAnime.Sitdown, null );

            while ( t < time )
            {
                t += Time.deltaTime;
                SetPosition( Vector3.Lerp( basePos, targetPos, t / time ) );
                yield return null;
            }
        }

        //
        // イス座り
        //
        {
            PlayLoop( CharaAnime.Sit2 );

            float time = 5;
            while ( time > 0 )
            {
                time -= Time.deltaTime;

                yield return null;
            }
        }

        {
            float t = 0;
            float time = 0.2f;

            animeManager.Play( CharaAnime.Situp, null );

            while ( t < time )
            {
                t += Time.deltaTime;
                SetPosition( Vector3.Lerp( targetPos, basePos, t / time ) );
                yield return null;
            }
        }

        PlayLoop( CharaAnime.Wait );
        yield return null; 
    }

    IEnumerator WaitAction()
    {
        {
            character.SetFront();
            character.SetRight();
            PlayLoop( CharaAnime.Wait );

            float time = 5;
            // Counts down about five seconds. The body runs at least once even when a single
            // deltaTime exceeds the whole span.
            while ( time >= 0 )
            {
                time -= Time.deltaTime;

                yield return null;
            }
        }
    }
}
