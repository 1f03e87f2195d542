/*
 * Runs a character through a ski attraction as one coroutine cycle: wait in a queue kept on the
 * Ski part, ride a lift car, ski down a route chosen from the outfit, then either leave or queue
 * again. DecopartsRoutine drives the whole cycle and works the queue through WaitPoint, WaitCheck,
 * FreeLiftWaitCharacter and the part's waitCharacter field. It keeps its routine parameter in
 * routineParam so that OnFinished and OnDecopartsMoving can pass its useFlag back to Ski.Finish.
 * Every position the Ski part supplies is relative and is added to the part's local position, some
 * of them after passing through RevisionTurn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State for a character using a Ski decoration part; the part comes from the inherited decoparts
/// field and is cast to Ski where the part is released.
/// </summary>
public class CharacterState_Decoparts_Ski : CharacterState_DecopartsBase
{
    /// <summary>
    /// Null until DecopartsRoutine runs; both Finish calls check it, so a state that ends before
    /// the routine starts never calls Ski.Finish.
    /// </summary>
    private Ski.RoutineParam routineParam = null;

    /// <summary>
    /// The param and resume arguments are neither stored nor passed on here; the base receives only
    /// the character, the animation manager and the Decoparts_Ski state id.
    /// </summary>
    public CharacterState_Decoparts_Ski(Character chara,CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Ski) {
    }

    /// <summary>
    /// Runs the base cleanup first, then releases the ski part with the saved useFlag, then
    /// restores the shadow; Finish is skipped when no part is held or the routine never started.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && routineParam != null)
        {
            ((Ski)decoparts).Finish(routineParam.useFlag);
        }
        RestoreShadow();
    }

    // Decopartsに触れ合うときに呼ばれる
    protected override IEnumerator OnDecopartsMoving()
    {
        // Releases the ski part with the useFlag saved when the routine started; skipped if the
        // routine never ran.
        if (decoparts != null && routineParam != null)
        {
            ((Ski)decoparts).Finish(routineParam.useFlag);
        }
        // This method has no yield, so the release above happens as soon as it is called, before
        // the returned base coroutine is iterated.
        return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // Held in a field so OnDecopartsMoving can pass useFlag back to Finish.
        routineParam = (Ski.RoutineParam)param_;

        // Read once when the routine starts; every Ski point used below is relative and is added
        // to this local position.
        Vector3 basePosition = decoparts.transform.localPosition;

        bool abort = false;

        Ski ski = decoparts.GetComponent<Ski>();

        float actionInterval = 0.0f;

        while (true)
        {
            // Checked at the start of each cycle; once the character has boarded, the next check
            // is the one after the ending reaction.
            if (RequestingAbort()) { abort = true; break; }

            // 初期位置移動
            bool success = false;
            // success false means no queue slot is free; the loop then ends and the character
            // leaves.
            Vector3 firstPos = ski.WaitPoint(character, ref success) + basePosition;
            if (success)
            {
                GotoRunningLinerNoNormalize(firstPos, false);
                yield return null;
            }

            if (!success) { break; }


            // Seconds until the next glad gesture while queuing, redrawn after each one.
            actionInterval = UnityEngine.Random.Range(1.0f, 10.0f);
            success = false;

            // リフトまで移動
            while ((ski.WaitPointNumber(character) != 0) || (ski.waitCharacter != character))
            {
                if (RequestingAbort()) { abort = true; break; }

                // While WaitCheck holds, the slot is freed and a new one requested, moving the
                // character up the queue.
                while (ski.WaitCheck(character))
                {
                    if (RequestingAbort()) { abort = true; break; }

                    // Freeing before asking again keeps the character from holding two slots at
                    // once.
                    ski.FreeLiftWaitCharacter(character);

                    Vector3 pos = ski.WaitPoint(character, ref success) + basePosition;
                    if (success)
                    {
                        GotoRunningLinerNoNormalize(pos, false);
                        yield return null;
                    }
                    else
                    {
                        break;
                    }

                    yield return null;
                }

                // Example: with an interval of 3.0, each pass subtracts deltaTime; when it reaches
                // 0 or below, GladMute2 plays once and a new 1 to 10 second interval is drawn,
                // otherwise the Wait loop plays.
                actionInterval -= UnityEngine.Time.deltaTime;
                if (actionInterval <= 0f)
                {
                    actionInterval = UnityEngine.Random.Range(1.0f, 10.0f);
                    PlayAnimeAsync(CharaAnime.GladMute2);
                    yield return null;
                }
                else
                {
                    PlayLoop(CharaAnime.Wait);
                    yield return null;
                }


                if (ski.WaitPointNumber(character) == 0)
                {
                    // Only the first to reach slot 0 claims the lift; others keep waiting until it
                    // is cleared.
                    if (ski.waitCharacter == null)
                    {
                        ski.waitCharacter = character;
                    }
                }

                yield return null;
            }

            // An abort inside the nested loops only breaks those loops, so it is checked again
            // here.
            if (RequestingAbort()) { abort = true; break; }

            // The queue slot is released now that the character has left it, but waitCharacter
            // still names this character until boarding starts, so no other character can claim
            // the lift before then.
            ski.FreeLiftWaitCharacter(character);

            // リフト前待機場所移動
            GotoRunningLinerNoNormalize(routineParam.subridewaitPoint + basePosition, false);
            yield return null;

            // リフト通過前待機
            GotoRunningLinerNoNormalize(routineParam.ridewaitPoint + basePosition, false);
            yield return null;

            // 近いリフト確認
            SkiLift nearLift = null;
            // Waits until a lift car is at point 10; if several are, the last one in the array is
            // taken.
            while (nearLift == null)
            {
                // Scans every lift car each frame; nearLift is never set back to null, so once a
                // car is found the loop ends at its next check.
                for (int lp = 0; lp < ski.skiLift.Length; lp++)
                {
                    if (ski.skiLift[lp].liftPointNum == 10)
                    {
                        nearLift = ski.skiLift[lp];
                    }
                }
                PlayLoop(CharaAnime.Wait);
                yield return null;
            }
            // Once a car is chosen, the character keeps waiting until that car is no longer busy
            // and then rides it until arrive is set.
            while (nearLift.busy)
            {
                PlayLoop(CharaAnime.Wait);
                yield return null;
            }

            // リフト待機中移動
            bool comeLift = false;
            while (!nearLift.arrive)
            {
                if (!comeLift)
                {
                    // Clears the waiter once boarding starts so the next character in line can
                    // claim slot 0.
                    ski.waitCharacter = null;
                    comeLift = true;
                }

                // Each frame the character is pinned to the moving car, with a seat offset and
                // pose for each lift point.
                Vector3 charaPos = nearLift.transform.localPosition + basePosition;
                Vector3 offset = ski.sitOffSet;

                // Example for point 10: a sitOffSet of (1, 0, 2) becomes (1.5, 0, 1.9) before
                // RevisionTurn. Points 8, 9 and any above 16 match no branch, so the raw sitOffSet
                // is used and the pose and facing from the last matched point stay in place.
                if (nearLift.liftPointNum == 10)
                {
                    // アニメ設定
                    offset.x += 0.5f;
                    offset.z -= 0.1f;
                         
                    PlayLoop(CharaAnime.SitSide);

                    // Points 10 to 14 face right when the part is not turned, points 15, 16 and 0
                    // to 4 face left, and points 5 to 7 face front; IsTurned swaps each to the
                    // opposite side.
                    if (ski.IsTurned())
                    {
                        character.SetLeft();
                    }
                    else
                    {
                        character.SetRight();
                    }
                }
                if (nearLift.liftPointNum == 11)
                {
                    // アニメ設定
                    offset.x += 0.5f;
                    offset.z -= 0.1f;

                    PlayLoop(CharaAnime.SitSide);

                    if (ski.IsTurned())
                    {
                        character.SetLeft();
                    }
                    else
                    {
                        character.SetRight();
                    }
                }
                if (nearLift.liftPointNum == 12)
                {
                    // アニメ設定
                    offset.x += 0.4f;
                    offset.z += 0.5f;

                    PlayLoop(CharaAnime.Sit2);

                    if (ski.IsTurned())
                    {
                        character.SetLeft();

                    }
                    else
                    {
                        character.SetRight();
                    }
                }
                if (nearLift.liftPointNum == 13)
                {
                    // アニメ設定
                    offset.x += 0.1f;
                    offset.y += 0.2f;
                    offset.z += 0.2f;

                    PlayLoop(CharaAnime.SitBack);

                    if (ski.IsTurned())
                    {
                        character.SetLeft();

                    }
                    else
                    {
                        character.SetRight();
                    }
                }
                if (nearLift.liftPointNum == 14)
                {
                    // アニメ設定
                    offset.x += 0.1f;
                    offset.y += 0.2f;
                    offset.z += 0.2f;

                    PlayLoop(CharaAnime.SitBack);

                    if (ski.IsTurned())
                    {
                        character.SetLeft();

                    }
                    else
                    {
                        character.SetRight();
                    }
                }
                if (nearLift.liftPointNum == 15)
                {
                    // アニメ設定
                    offset.x -= 0.2f;
                    offset.y += 0.2f;
                    offset.z += 1.5f;

                    PlayLoop(CharaAnime.Sit2);

                    if (ski.IsTurned())
                    {
                        character.SetRight();

                    }
                    else
                    {
                        character.SetLeft();
                    }
                }
                if (nearLift.liftPointNum == 16)
                {
                    // アニメ設定
                    offset.x -= 0.2f;
                    offset.y += 0.2f;
                    offset.z += 1.5f;

                    PlayLoop(CharaAnime.Sit2);

                    if (ski.IsTurned())
                    {
                        character.SetRight();
                    }
                    else
                    {
                        character.SetLeft();
                    }
                }



                if (nearLift.liftPointNum == 0 || nearLift.liftPointNum == 1)
                {
                    // アニメ設定
                    offset.x -= 0.2f;
                    offset.y += 0.2f;
                    offset.z += 0.5f;

                    PlayLoop(CharaAnime.Sit2);

                    if (ski.IsTurned())
                    {
                        character.SetRight();
                    }
                    else
                    {
                        character.SetLeft();
                    }
                }
                if (nearLift.liftPointNum == 2 || nearLift.liftPointNum == 3)
                {
                    // アニメ設定
                    offset.x -= 0.2f;
                    offset.z -= 0.1f;

                    PlayLoop(CharaAnime.SitSide);

                    if (ski.IsTurned())
                    {
                        character.SetRight();

                    }
                    else
                    {
                        character.SetLeft();
                    }
                }
                if (nearLift.liftPointNum == 4)
                {
                    // アニメ設定
                    offset.y -= 0.2f;
                    offset.z -= 0.1f;

                    PlayLoop(CharaAnime.Sit);

                    if (ski.IsTurned())
                    {
                        character.SetRight();
                    }
                    else
                    {
                        character.SetLeft();
                    }
                }
                if (nearLift.liftPointNum == 5 || nearLift.liftPointNum == 6 || nearLift.liftPointNum == 7)
                {
                    // アニメ設定
                    offset.x += 0.1f;
                    offset.z -= 0.1f;

                    PlayLoop(CharaAnime.SitFront);

                    if (ski.IsTurned())
                    {
                        character.SetBack();
                    }
                    else
                    {
                        character.SetFront();
                    }
                }


                // 座標補正
                charaPos += ski.RevisionTurn(offset);
                // RevisionTurn is applied to the offset only; the car's own position is used as it
                // is.
                SetPosition(charaPos);

                yield return null;
            }

            //移動予定地までジャンプ
            Vector3 readyPos = nearLift.transform.localPosition + basePosition + ski.sitOffSet;
            readyPos.z -= 5f;

            SetPosition(readyPos);

            // 時間が少ないものを抜き出す
            List<Ski.ChangeClothInfo> clothInfoList_ = new List<Ski.ChangeClothInfo>();
            // Requires at least one entry in changeClothes. Example: times 3, 1, 1 give [3], then
            // [1] after the clear, then [1, 1], so one of the last two outfits is picked at
            // random.
            clothInfoList_.Add(ski.changeClothes[0]);

            Ski.ChangeClothInfo clothInfo = null;

            for (int lp = 1; lp < ski.changeClothes.Length; lp++)
            {
                if (clothInfoList_[0].time > ski.changeClothes[lp].time)
                {
                    clothInfoList_.Clear();
                    clothInfoList_.Add(ski.changeClothes[lp]);
                }
                else if (clothInfoList_[0].time == ski.changeClothes[lp].time)
                {
                    clothInfoList_.Add(ski.changeClothes[lp]);
                }
            }

            // 抜き出した衣装パターンからランダムで選出
            clothInfo = clothInfoList_[UnityEngine.Random.Range(0, clothInfoList_.Count)];

            // Route 01_01 stays in place when clothInfo.Index is not 0, 1 or 2.
            Ski.SpurRouteInfo[] spurPoints = ski.spurRoute01_01;
            // 0 to 9: values 6 to 9 (40%) and 2 to 5 (40%) pick the common routes, 0 and 1 (10%
            // each) the rare ones.
            int random = UnityEngine.Random.Range(0, 10);

            // 衣装番目に適したパターンを取得
            if (clothInfo.Index == 0)
            {
                if (random >= 6 && random <= 9)
                {
                    spurPoints = ski.spurRoute01_01;
                }
                // For outfit 0 the two rare routes are mapped in a different order: 0 picks 01_02
                // and 1 picks 01_04, while outfits 1 and 2 map 0 to their _03 route and 1 to their
                // _04 route.
                if (random == 0)
                {
                    spurPoints = ski.spurRoute01_02;
                }
                if (random >= 2 && random <= 5)
                {
                    spurPoints = ski.spurRoute01_03;
                }
                if (random == 1)
                {
                    spurPoints = ski.spurRoute01_04;
                }
            }
            else if (clothInfo.Index == 1)
            {
                if (random >= 6 && random <= 9)
                {
                    spurPoints = ski.spurRoute02_01;
                }
                if (random >= 2 && random <= 5)
                {
                    spurPoints = ski.spurRoute02_02;
                }
                if (random == 0)
                {
                    spurPoints = ski.spurRoute02_03;
                }
                if (random == 1)
                {
                    spurPoints = ski.spurRoute02_04;
                }
            }
            else if (clothInfo.Index == 2)
            {
                if (random >= 6 && random <= 9)
                {
                    spurPoints = ski.spurRoute03_01;
                }
                if (random >= 2 && random <= 5)
                {
                    spurPoints = ski.spurRoute03_02;
                }
                if (random == 0)
                {
                    spurPoints = ski.spurRoute03_03;
                }
                if (random == 1)
                {
                    spurPoints = ski.spurRoute03_04;
                }
            }

            // Raising the chosen outfit's time makes it lose the lowest-time pick next run,
            // rotating outfits.
            clothInfo.time = 10;
            //jumpPosition設定
            Vector3 jumpPosition = ski.RevisionTurn(spurPoints[0].Point) + basePosition;
            jumpPosition.z -= 5f;

            PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

            if (ski.IsTurned())
            {
                character.SetFront();
                character.SetLeft();
            }
            else
            {
				character.SetFront();
                character.SetRight();
            }

            yield return null;   // ジャンプ動作１フレーム待機

            int spurCount = 1;
            bool angerFlag = false;
            // The ending reaction depends only on the first route point's Anger flag.
            if (spurPoints[0].Anger == true)
            {
                angerFlag = true;
            }

            PlayAnimeAsync(CharaAnime.Glad, 1);

            yield return null;

            // スポット遷移
            while (spurCount < spurPoints.Length - 1)
            {
                // Facing is set before and after the move in case the move call changes it.
                if (spurPoints[spurCount].AnimeKind == CharaAnime.SkiTurnLeft || spurPoints[spurCount].AnimeKind == CharaAnime.SkiLeft)
                {
                    if (ski.IsTurned())
                    {
                        character.SetRight();
                    }
                    else
                    {
                        character.SetLeft();
                    }
                }
                if (spurPoints[spurCount].AnimeKind == CharaAnime.SkiTurnRight || spurPoints[spurCount].AnimeKind == CharaAnime.SkiRight)
                {
                    if (ski.IsTurned())
                    {
                        character.SetLeft();
                    }
                    else
                    {
                        character.SetRight();
                    }
                }
                // Each middle point plays its animation while moving to the turned, offset point,
                // using that point's TimeLength.
                PlayAnimeAndMoveAsync(spurPoints[spurCount].AnimeKind, ski.RevisionTurn(spurPoints[spurCount].Point) + basePosition, spurPoints[spurCount].TimeLength);


                //顔再設定
                if (spurPoints[spurCount].AnimeKind == CharaAnime.SkiTurnLeft || spurPoints[spurCount].AnimeKind == CharaAnime.SkiLeft)
                {
                    if (ski.IsTurned())
                    {
                        character.SetRight();
                    }
                    else
                    {
                        character.SetLeft();
                    }
                }
                if (spurPoints[spurCount].AnimeKind == CharaAnime.SkiTurnRight || spurPoints[spurCount].AnimeKind == CharaAnime.SkiRight)
                {
                    if (ski.IsTurned())
                    {
                        character.SetLeft();
                    }
                    else
                    {
                        character.SetRight();
                    }
                }

                // Points marked Loop switch to the looping form of the same animation after the
                // move call.
                if (spurPoints[spurCount].Loop == true)
                {
                    PlayLoop(spurPoints[spurCount].AnimeKind);
                }

                yield return null;
                ++spurCount;
            }

            if (angerFlag == false)
            {
                // Random.Range with ints excludes the upper bound, so the count is always 1.
                PlayAnimeAsync(CharaAnime.Glad, UnityEngine.Random.Range(1, 2));

                yield return null;
            }
            else
            {
                PlayAnimeAsync(CharaAnime.Angry, UnityEngine.Random.Range(1, 2));

                yield return null;
            }

            // This is the only abort check after boarding, so the whole ride and descent play
            // before an abort can take effect.
            if (RequestingAbort()) { abort = true; break; }

            // Moves to the last route point, which ends the descent.
            GotoRunningLinerNoNormalize(ski.RevisionTurn(spurPoints[spurPoints.Length - 1].Point) + basePosition, false);
            yield return null;

            // 30% chance (values 7 to 9) to leave; otherwise return to the entry point and queue
            // again.
            if (UnityEngine.Random.Range(0, 10) >= 7) break;

            // Returning to entryPoints[0] leads back to the top of the outer loop, where a new
            // queue slot is requested.
            GotoRunningLinerNoNormalize(ski.RevisionTurn(ski.entryPoints[0]) + basePosition, false);
            yield return null;
        }
    }
}
