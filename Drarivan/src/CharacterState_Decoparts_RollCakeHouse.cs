/*
 * Drives a character through a visit to a house-type deco part: a roll-cake house, or a chimney
 * house in its stay mode. A clock tower is handled only when the state ends or moves.
 * DecopartsRoutine stores the parameter in m_Param and the shadow in m_Shadow. OnFinished later
 * reads both to pick which part's Finish to call and to make the shadow opaque again. In the
 * roll-cake path the character runs in through entry, threshold and stay points, sits through a
 * random number of stay loops, runs back out and celebrates; the chimney path instead jumps onto a
 * roof seat and back. OnDecopartsMoving returns the character to the position saved before
 * entering and resets the part's transform and door.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_RollCakeHouse : CharacterState_DecopartsBase
{
    /** パラメータ */
    private object m_Param = null;

    /** 影 */
    private exSprite m_Shadow = null;

    /// <summary>
    /// Saved by the roll-cake branch of DecopartsRoutine just before entering, and restored by
    /// OnDecopartsMoving. It stays Vector3.zero if that branch has not run, as in the chimney stay
    /// mode.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_RollCakeHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_RollCakeHouse) { }

    /// <summary>
    /// ステート終了
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null)
        {
            // The parameter's type, not the part's, selects the chimney case, and Finish takes the
            // seat index from it. While m_Param is still null the choice falls to the part's type,
            // and anything that is neither a chimney parameter nor a clock tower is cast to
            // RollCakeHouse.
            if(m_Param is DecoHouseWithChimney.RoutineParam)
            {
                DecoHouseWithChimney.RoutineParam param = (DecoHouseWithChimney.RoutineParam)m_Param;
                if(param != null)
                {
                    ((DecoHouseWithChimney)decoparts).Finish(param.sitIndex);
                }
            }else if(decoparts is Halloween15ClockTower) {
                ((Halloween15ClockTower)decoparts).Finish();
            }
            else
            {
                ((RollCakeHouse)decoparts).Finish();
            }
        }
        //影を戻す
        if( m_Shadow != null )
        {
            // Full opacity undoes the alpha of 0 set for the chimney stay mode. m_Shadow is looked
            // up on every run of DecopartsRoutine, so this also runs after a roll-cake visit,
            // where the alpha was not changed.
            m_Shadow.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
    }

	/// <summary>
	/// 移動遷移時あった場合の処理
	/// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        // Puts the character back on the spot saved before it went in, then resets the part's
        // scale and rotation to identity.
        SetPosition(defaultPosition);

        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        if (decoparts != null)
        {
            //ハロウィンパーツの初期化
            switch (decoparts)
            {
                // Chimney house: the door is reset and, when a chimney parameter is stored, the
                // character is moved to the part's position plus entryPoint, replacing the spot
                // set above. Example: a part at (4, 0, 2) with entryPoint (-1, 0, 0) places it at
                // (3, 0, 2).
                case DecoHouseWithChimney _:
                    ((DecoHouseWithChimney)decoparts).ResetDoor();

                    if(m_Param != null && m_Param is DecoHouseWithChimney.RoutineParam)
                    {
                        Vector3 basePosition = decoparts.transform.localPosition;
                        // 出発点座標
                        SetPosition(basePosition + ((DecoHouseWithChimney.RoutineParam)m_Param).entryPoint);
                    }

                    break;
                case Halloween15ClockTower _:
                    ((Halloween15ClockTower)(decoparts)).DecoPartsMove();
                    break;
                // Every other part is cast to RollCakeHouse, so a part of any other type throws
                // InvalidCastException here.
                default:
                    ((RollCakeHouse)decoparts).ResetDoor();
                    break;
            }
        }

        // 継続実行
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }

	/// <summary>
	/// ルーチンワークをオーバーライド
	///
	/// 戻り値について。
	/// trueに設定することでルーチン終了後、直ちに次のステートに移行できます。
	/// falseに設定するとCharacterStateBase.normalizeWaitの秒数分だけ余韻を残してから次のステートに移行します
	/// ステート側で時間制御をしたい時はfalseを設定すると良いです。
	///
	/// 召喚やProtagonist、BigGirl等の特殊状態に移行すると"強制的に"ステート終了するので、
	/// dontInterruptをtrueに設定している場合は必ず制御を返すルーチンワークを書くこと。
	/// さもないとステート終了処理が行われなくなり、製作は非常に困難になります。
	/// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // Stored for OnFinished, which picks the Finish call and seat index from it. The Shadow
        // lookup that follows uses Transform.Find, which searches only direct children, so the
        // character needs a child named exactly Shadow.
        m_Param = param_;
        //影を非表示
        m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();

        //アドベントカレンダー
        if (param_ is DecoHouseWithChimney.RoutineParam && ((DecoHouseWithChimney.RoutineParam)param_).isStayMode)
        {
            // Alpha 0 hides the shadow while the character sits on the roof; only OnFinished sets
            // it back to 1.
            m_Shadow.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            RunAsyncAndBlockedResume(_WithChimneyStayAnimation((DecoHouseWithChimney.RoutineParam)param_));
            yield return null;
        }
        else
        {
            // Any parameter that is not a chimney stay request must be a
            // RollCakeHouse.RoutineParam, and the part a RollCakeHouse, or these casts throw
            // InvalidCastException. A chimney parameter with isStayMode false also lands here.
            RollCakeHouse.RoutineParam param = (RollCakeHouse.RoutineParam)param_;
            RollCakeHouse decoHouse = (RollCakeHouse)decoparts;

            // 以前の位置情報の保存
            defaultPosition = GetPosition();

            // Every route point is an offset from the part's local position. Example: a part at
            // (3, 0, 5) with entryPoint (-1, 0, 0) gives an entry of (2, 0, 5).
            Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
            Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
            Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;

			// キャラの座標を部屋に合わせているか
            UpdateCharacterDivision(true);

            // ここで入り口に移動
            PlayLoop(CharaAnime.Wait);
            // Half a second of the looping Wait pose before the door sequence starts.
            yield return new WaitForSeconds(0.5f);

            // 家にはいる
            decoHouse.RequestLockAnimation(true);
            // The house animation is locked first, and this loop then waits for any animation
            // already running to end, so OpenDoor is not called while the house is still
            // animating.
            while (decoHouse.IsAnimating())
            {
                yield return null;
            }
            decoHouse.OpenDoor();
            animeManager.Play(CharaAnime.Run);
            {
                float now = 0.0f;
                float limit = param.thresholdPointReachTime;
                // Runs from entry to threshold over thresholdPointReachTime seconds. The ratio
                // passes 1 on the last frame, but Vector3.Lerp clamps it, so the leg ends exactly
                // on the target. Example: a limit of 1.0 with 0.3 s frames samples 0.3, 0.6, 0.9
                // and then 1.2, which lands on thresholdPosition. A limit of 0 or less skips the
                // loop and leaves the character in place.
                while (now < limit)
                {
                    now += Time.deltaTime;

                    Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
                    SetPosition(position);
                    yield return null;
                }
            }

            yield return null;
            animeManager.Play(CharaAnime.Run);
            {
                float now = 0.0f;
                // The second leg, threshold to stay point, uses stayPointReachTime; the way out
                // reuses the same two times in reverse order.
                float limit = param.stayPointReachTime;
                while (now < limit)
                {
                    now += Time.deltaTime;

                    Vector3 position = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);
                    SetPosition(position);
                    yield return null;
                }
            }

            yield return null;
            // The door closes behind the character, and the lock is released so the house can run
            // its tap and stay animations while the character sits.
            decoHouse.CloseDoor(true);

			// アニメーションロックを解いておく
			decoHouse.RequestLockAnimation(false);

            // playing is true only from sitting down here until standing up below.
            playing = true;
            animeManager.Play(CharaAnime.Sit);

            // 休憩 / ここで移動座標修正
            Vector3 sitDownPosition = character.transform.localPosition;
            // Moves 0.1 toward +z while seated; the matching Vector3.back step before leaving
            // undoes it. Example: z of 2.0 becomes 2.1 here and 2.0 again below, since nothing
            // moves the character in between.
            sitDownPosition += Vector3.forward * 0.1f;
            SetPosition(sitDownPosition);

            // 座ってるとき
            UpdateCharacterDivision(false);

            // The first seated loop plays the tap variant; every later loop uses _StayAnimation.
            RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime));
            yield return null;

            // 座り回数
            int stayCount = UnityEngine.Random.Range(param.minStayCount, param.maxStayCount);
            // The int overload of Random.Range excludes its upper bound, so minStayCount 2 and
            // maxStayCount 5 give 2, 3 or 4 more loops, and equal bounds give exactly that count.
            // An abort request stops the loop before the next pass starts.
            for (; stayCount > 0 && !RequestingAbort(); --stayCount)
            {
                RunAsyncAndBlockedResume(_StayAnimation(param.stayAnimTime));
                yield return null;
            }
            
            // アニメが終わるまでここでステートで演出を止める
            decoHouse.RequestLockAnimation(true);
            // The house is locked again, and the character stays put until the house stops
            // animating and CanExitRoom allows leaving.
            while(decoHouse.IsAnimating() || !decoHouse.CanExitRoom()) { yield return null; }

            // 出る、出てる時のキャラの位置補正用
            Vector3 sitUpPosition = character.transform.localPosition;
            sitUpPosition += Vector3.back * 0.1f;
            SetPosition(sitUpPosition);

            playing = false;

            decoHouse.OpenDoor();
            animeManager.Play(CharaAnime.Run);
            {
                float now = 0.0f;
                float limit = param.stayPointReachTime;
                while (now < limit)
                {
                    now += Time.deltaTime;

                    // Leaving retraces the entry legs backwards: stay point to threshold, then
                    // threshold to entry.
                    Vector3 position = Vector3.Lerp(stayPosition, thresholdPosition, now / limit);
                    SetPosition(position);
                    yield return null;
                }
            }

            yield return null;

            // 狭い場合、Zが大きくても通れるようにしておいてもZを小さくしておく
            SetNormalizePosition();

            animeManager.Play(CharaAnime.Run);
            {
                float now = 0.0f;
                float limit = param.thresholdPointReachTime;
                while (now < limit)
                {
                    now += Time.deltaTime;

                    Vector3 position = Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
                    SetPosition(position);
                    yield return null;
                }
            }

            // ここで入り口に移動
            decoHouse.CreateHeartEffect(character.transform.localPosition + new Vector3(0.0f, 2.0f, -1.0f));

            // The heart effect just above is spawned 2 units above the character and 1 unit toward
            // -z; Glad then plays three times in a row.
            PlayAnimeAsync(CharaAnime.Glad);

            yield return null;
            PlayAnimeAsync(CharaAnime.Glad, false);
            yield return null;
            PlayAnimeAsync(CharaAnime.Glad, false);
            yield return null;

            // The door closes and the lock is released before the random follow-up, so the house
            // is free again while it plays.
            decoHouse.CloseDoor(false);

            decoHouse.RequestLockAnimation(false);

            // 次の動作
            switch (Random.Range(0, 4))
            {
                // Random.Range(0, 4) yields 0 to 3. A 3 matches no case, so one time in four the
                // routine ends without a follow-up animation.
                case 0:
                    PlayAnimeAsync(CharaAnime.Glad);
                    yield return null;
                    break;

                case 1:
                    PlayAnimeAsync(CharaAnime.FarmCare);
                    yield return null;
                    break;

                case 2:
                    PlayAnimeAsync(CharaAnime.Tumble);
                    yield return null;
                    PlayAnimeAsync(CharaAnime.Surprise);
                    yield return null;
                    break;
            }
        }
    }

    /// <summary>
    /// 座ったときのアニメーション制御。Tap前
    /// </summary>
    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        RollCakeHouse decoHouse = (RollCakeHouse)decoparts;

        float now = 0.0f;
        float limit = animTime;

        // The tap variant of the house animation plays only on this first seated loop. The wait
        // then sums deltaTime until it reaches animTime, so a value of 0 or less skips it, and a
        // one-second wait that an abort request can cut short follows.
        decoHouse.PlayTapAnimation();

        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null;
        }
		// 状態変更したい場合が多いのでアニメーション任意に変更
		WaitForSecondWithRequestingAbort(1.0f); yield return null;
    }

    /// <summary>
    /// 座ったときのアニメーション制御
    /// </summary>
    protected IEnumerator _StayAnimation(float animTime)
    {
        RollCakeHouse decoHouse = (RollCakeHouse)decoparts;

        float now = 0.0f;
        float limit = animTime;

        // Same timing as the first loop, but with the house's regular animation and a closing
        // pause of a random 0.1 to 0.5 seconds. The float overload includes both ends, so
        // consecutive loops do not line up evenly.
        decoHouse.PlayAnimation();

        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null;
        }

		// 状態変更したい場合が多いのでアニメーション任意に変更 / 乱数で状態を分散させる
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
    }

    /// <summary>
    /// 部屋の中の場合、前後の表示を調節する処理
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // 部屋に入る時
        if (IsEnteringRoom)
        {
			// Entering faces the character away, on the side chosen by objManager.HasTurned.
			// Leaving, in the else branch, turns it to the front and to the opposite side, so the
			// two branches mirror each other.
			character.SetBack();

			if( objManager.HasTurned ) {
				character.SetLeft();
			}
			else {
				character.SetRight();
			}
        }
        else // 部屋から出て待機中はここ
        {
            // 正面に戻す
            character.SetFront();

			// 反転制限していないからセットしておこう
			if ( objManager.HasTurned ) {
				character.SetRight();
			}
			else {
				character.SetLeft();
			}
        }
    }

    /// <summary>
    /// 第二クリスマス煙突の家休憩ルーチン
    /// </summary>
    private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param)
    {
        // The path runs from the entry point, jumps to sitLand on the roof, snaps to sitRotate and
        // moves down to sit; the return runs from sitLand back to entry with a second jump.
        Vector3 basePosition = decoparts.transform.localPosition;

        // 出発点座標
        Vector3 entryPosition = basePosition + m_Param.entryPoint;

        // 座る屋根の降りる座標
        Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;

        // 座る屋根の回す座標(屋根に都合がいいように)
        Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;

        // 座りの地面の座標
        Vector3 sitPosition = basePosition + m_Param.sitPoint;

        // The control point is the midpoint of entry and landing shifted by twice
        // Character.JumpVector, so the curve bows out by that vector between the two ends. The
        // return jump below builds the same curve in reverse.
        var bezier = new Bezier2(entryPosition, (entryPosition + sitLandPosition) * 0.5f + ((Character.JumpVector) * 2), sitLandPosition);

        // 向きを合わせる
        character.Direction = (Character.DIRECTION)(((sitLandPosition.x > entryPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back);

        // ジャンプ
        PlayAnimeAsync(CharaAnime.Jump1);
        yield return null;

        // Facing is set again with the same expression after Jump1, so Jump2 starts with the
        // direction computed from the two x values. Example: an entry x of 1 and a landing x of 3
        // give Right | Back.
        character.Direction = (Character.DIRECTION)(((sitLandPosition.x > entryPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back);
        animeManager.Play(CharaAnime.Jump2);

        {
            float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
            float t = 0.0f;
            // The ratio is sampled before t grows, so the last sample stays below 1; the
            // SetPosition after the loop puts the character exactly on the curve's end. A clip
            // length of 0 skips the loop entirely.
            while (t < limit)
            {
                // 終点到達
                SetPosition(bezier.GetPointAtTime(t / limit));

                // 進行
                t += Time.deltaTime;

                yield return null;
            }
        }
        // 終点座標
        SetPosition(bezier.GetPointAtTime(1.0f));
        animeManager.PlayLoop(CharaAnime.HalfSitting);
        yield return null;
        WaitForSecond(0.2f);
        yield return null;

        // Two short HalfSitting holds, the first still facing back and the second turned to the
        // front.
        character.SetFront();
        animeManager.PlayLoop(CharaAnime.HalfSitting);
        yield return null;
        WaitForSecond(0.2f);
        yield return null;

        // 正面転向
        character.Direction = (Character.DIRECTION)(((sitPosition.x - sitLandPosition.x > 0) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front);
        // Facing follows the sign of sitPosition.x - sitLandPosition.x, Right when it is positive.
        // The character then snaps to sitRotatePosition before the sit-down move.
        SetPosition(sitRotatePosition);

        WaitForSecond(0.4f);

        yield return null;

        // Sitdown moves the character from there to sitPosition over the Sitdown clip's length;
        // Situp below moves it back to sitLandPosition over its own clip length.
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
        yield return null;
        animeManager.PlayLoop(CharaAnime.Sit);

        // 座る時間
        float sitTime = UnityEngine.Random.Range(m_Param.minSitTime, m_Param.maxSitTime);

        // The sit time is a random float between minSitTime and maxSitTime, both ends included,
        // and an abort request can end the wait earlier.
        WaitForSecondWithRequestingAbort(sitTime);
        yield return null;
        PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
        yield return null;

        // 終点位置
        bezier = new Bezier2(sitLandPosition, (sitLandPosition + entryPosition) * 0.5f + ((Character.JumpVector) * 2), entryPosition);
        // 向きを合わせる
        character.Direction = (Character.DIRECTION)(((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Front);

        // ジャンプ
        PlayAnimeAsync(CharaAnime.Jump1);
        yield return null;

        // 向きを合わせる
        character.Direction = (Character.DIRECTION)(((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Front);
        // Direction is Left when the entry lies at lower x than the landing point and Right
        // otherwise, always combined with Front.
        character.SetFront();
        animeManager.Play(CharaAnime.Jump2);
        {
            float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
            float t = 0.0f;
            // Same sampling as the first jump. entryPosition, set right after the loop, is the
            // curve's last point, so the character lands exactly on it before Jump3.
            while (t < limit)
            {
                // 終点到達
                SetPosition(bezier.GetPointAtTime(t / limit));

                // 進行
                t += Time.deltaTime;
                yield return null;
            }
        }

        // もどすぽいん
        SetPosition(entryPosition);

        // 最後にジャンプ
        PlayAnimeAsync(CharaAnime.Jump3);
        yield return null;
    }
}
