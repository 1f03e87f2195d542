/*
 * Makes a muted character wander over a looped list of points as an island icon. Routine starts at
 * BeginPointIndex, and on each pass it draws 0 to 99 to pick an action. Below 30 it walks or runs
 * to the current point, and below 50 it sleeps for 1 to 3 seconds. Below 70 it waits and reverses
 * direction, below 90 it plays GladMute, and otherwise it plays Surprise.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_IslandIcon : CharacterStateBase
{
    public class RoutineParam
    {
        public int BeginPointIndex;
        public Vector3[] MovePoint;
    }

    public CharacterState_IslandIcon(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.IslandIcon, CharacterStateType.Free)
    {
        chara.Mute = true;
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        RoutineParam routineParam = (RoutineParam)param;
        Vector3[] movePoint = routineParam.MovePoint;

        // No range check is made, so BeginPointIndex has to lie inside MovePoint.
        int currentIndex = routineParam.BeginPointIndex;

        SetPosition(movePoint[currentIndex]);

        int moveDirection = 1;
        while (true)
        {
            int random = UnityEngine.Random.Range(0, 100);

            //歩け
            if (random < 30)
            {
                // Heads to the point at currentIndex, then advances the index for the next walk.
                Vector3 position = movePoint[currentIndex];

                //抽選次第で3パターン
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    GotoWalkLinerNoNormalize(position);
                }
                else
                {
                    GotoRunningLinerNoNormalize(position);
                }

                //パターン次第で、歩き・走った後に転がる
                currentIndex = (currentIndex + moveDirection + movePoint.Length) % movePoint.Length;
                yield return null;
                // Draws 0 to 4, a subset of the walk draws, also tumble afterwards (5 in 100).
                if (random < 5)
                {
                    PlayAnimeAsync(CharaAnime.Tumble);
                    yield return null;
                }
            }
            // おやすみ
            else if (random < 50)
            {
                PlayAnimeAsync(CharaAnime.SleepBegin);
                yield return null;

                animeManager.PlayLoop(CharaAnime.Sleeping);

                float sleepTime = UnityEngine.Random.Range(1.0f, 3.0f);

                while (sleepTime > 0)
                {
                    sleepTime -= Time.deltaTime;
                    yield return null;
                }
                
                PlayAnimeAsync(CharaAnime.SleepEnd);
                yield return null;
            }
            //待機
            else if (random < 70)
            {
                PlayAnimeAsync(CharaAnime.Wait);
                yield return null;
                
                // Later walks step through the points in the opposite order.
                moveDirection = -moveDirection;
            }
            //外ネコだけの顔差分
            else if (random < 90)
            {
                PlayAnimeAsync(CharaAnime.GladMute);
                yield return null;
            }
            else
            {
                PlayAnimeAsync(CharaAnime.Surprise);
                yield return null;
            }
        }
    }
}
