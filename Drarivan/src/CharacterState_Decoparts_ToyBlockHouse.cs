/*
 * Walks a character into a toy block house decoration, keeps it there for a random number of house
 * animations, and walks it back out. All waypoints are offsets from the house's local position,
 * and each leg is a time-based Vector3.Lerp from one point to the next. The action type picks the
 * pose inside (sitting, half-sitting, sleeping or a circus half-sit) and changes the crawl
 * variant's timing and depth. _FirstStayAnimation and _StayAnimation are run in turn by the
 * routine to fill the stay, while OnDecopartsMoving and OnFinished use the stored start position
 * and parameter to reset the house and character.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ToyBlockHouse : CharacterState_DecopartsBase
{
    /// <summary>
    /// Null until DecopartsRoutine runs; OnFinished skips the house's Finish call while it is null.
    /// </summary>
    private ToyBlockHouse.RoutineParam routineParam = null;

    /// <summary>
    /// Position captured when the routine starts; OnDecopartsMoving puts the character back here.
    /// </summary>
    UnityEngine.Vector3 defaultPosition = UnityEngine.Vector3.zero;

    public CharacterState_Decoparts_ToyBlockHouse(Character chara, CharacterAnimeManager anime, object param,bool resume)
        : base(chara, anime, CharacterState.Decoparts_ToyBlockHouse)
    {
    }

    /// 行動終了時処理のオーバーライド実装
    public override void OnFinished()
    {
        // Base handling runs first; the house then finishes with useFlag, skipped when no house or
        // parameter is stored.
        base.OnFinished();

        if (decoparts != null && routineParam != null)
        {
            (decoparts as ToyBlockHouse).Finish(routineParam.useFlag);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // The character returns to where the routine began, and the house's scale, rotation and
        // door are reset before the base moving routine runs.
        this.SetPosition(defaultPosition);

        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            (decoparts as ToyBlockHouse).ResetDoor();
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }


    /// ルーチン実装入り口
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (ToyBlockHouse.RoutineParam)param_;
        ToyBlockHouse decoHouse = decoparts as ToyBlockHouse;

        // Captured before the first move, so OnDecopartsMoving can put the character back at the
        // starting point.
        defaultPosition = GetPosition();
        // 以下ここからとれるデータ
        UnityEngine.Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
        UnityEngine.Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
        UnityEngine.Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
        UnityEngine.Vector3 middle = decoparts.transform.localPosition + routineParam.middlePoint;

        GotoRunningLiner(entryPosition, false, true);
        yield return null;

        // ドアを突いている
        animeManager.PlayLoop(CharaAnime.Wait);
        this.SetLookDirection(thresholdPosition);
        // MEMO:キャラの向きを即時更新でドアを開くタイミング調整
        animeManager.UpdateImage();
        yield return new WaitForSeconds(0.5f);
        decoHouse.RequestLockAnimation(true);
        while (decoHouse.IsAnimating()) yield return null;

        // 行動タイプをキャッシュ
        ToyBlockHouse.ActionType m_NowType = routineParam.actionType;

        decoHouse.OpenDoor();
        animeManager.PlayLoop(m_NowType != ToyBlockHouse.ActionType.CRAWL ? CharaAnime.Run : CharaAnime.Run);

        // now is advanced before the Lerp, so the first frame is already partway. Vector3.Lerp
        // clamps t to 1: with limit 0.5 and 0.2 s frames the steps are 0.4, 0.8, then the
        // threshold point itself. A limit of zero or less skips the leg.
        for (float now = 0.0f, limit = routineParam.thresholdPointReachTime; now < limit; )
        {
            now += UnityEngine.Time.deltaTime;

            UnityEngine.Vector3 position = UnityEngine.Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
            this.SetPosition(position);
            yield return null;
        }
        yield return null;

        animeManager.PlayLoop(m_NowType != ToyBlockHouse.ActionType.CRAWL ? CharaAnime.Sit : CharaAnime.Crouch);

        for (float now = 0.0f, limit = routineParam.stayPointReachTime; now < limit; )
        {
            now += UnityEngine.Time.deltaTime;

            UnityEngine.Vector3 position = UnityEngine.Vector3.Lerp(thresholdPosition, stayPosition, now / limit);
            // 匍匐デコデコの場合は没入感出すためにZ軸固定しない
            if (m_NowType != ToyBlockHouse.ActionType.CRAWL)
            {
                // Outside the crawl variant, depth is pinned to the house's z plus 0.09 while x
                // and y follow the Lerp.
                position.z = decoparts.transform.localPosition.z + 0.09f;
            }
            

            this.SetPosition(position);
            yield return null;
        }
        yield return null;

        decoHouse.CloseDoor();
        decoHouse.RequestLockAnimation(false);
        playing = true;

        // SIT and CRAWL both end in the Sit loop, moved 0.1 forward in z and 0.7 down from where
        // the walk stopped; the other types snap to stayPosition instead.
        if(routineParam.actionType == ToyBlockHouse.ActionType.SIT || routineParam.actionType == ToyBlockHouse.ActionType.CRAWL)
        {
            animeManager.PlayLoop(CharaAnime.Sit);
            Vector3 sitDownPosition = character.transform.localPosition;
            sitDownPosition += Vector3.forward * 0.1f;
            sitDownPosition.y += -0.7f;
            this.SetPosition(sitDownPosition);
        }
        else if (routineParam.actionType == ToyBlockHouse.ActionType.SITHALF)
        {
            // Half-sitting faces left when the house IsTurned and right otherwise; the circus
            // branch below uses the opposite mapping.
            character.Direction = (decoHouse.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
            PlayAnimeAsync(CharaAnime.Glad, 2); yield return null;
            animeManager.PlayLoop(CharaAnime.HalfSitting);
            this.SetPosition(stayPosition);
        }
        else if (routineParam.actionType == ToyBlockHouse.ActionType.SLEEP)
        {
            animeManager.PlayLoop(CharaAnime.Sleeping);
            this.SetPosition(stayPosition);
        }
        // サーカステント
        else if (routineParam.actionType == ToyBlockHouse.ActionType.CIRCUS_SIT_HALF)
        {
            // LookAround receives an integer from 0 to 3.
            LookAround(Random.Range(0, 4));
            yield return null;
            character.Direction = (decoHouse.IsTurned()) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
            animeManager.PlayLoop(CharaAnime.HalfSitting);
            this.SetPosition(stayPosition);
        }

        // One tap animation runs first, then the house's regular animation repeats stayCount
        // times.
        RunAsyncAndBlockedResume(_FirstStayAnimation(decoHouse.m_StayAnimTime));
        yield return null;

        // Integer Random.Range excludes the maximum: with m_MinStayCount 2 and m_MaxStayCount 5
        // the loop runs two to four times, and it stops early once RequestingAbort returns true.
        for (int stayCount = Random.Range(decoHouse.m_MinStayCount, decoHouse.m_MaxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)
        {
            RunAsyncAndBlockedResume(_StayAnimation(decoHouse.m_StayAnimTime));
            yield return null;
        }
        // アニメーションが終わり次第後片付け
        decoHouse.RequestLockAnimation(true);
        while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom()) yield return null;

        // The character steps 0.1 back in z before heading to the middle point.
        Vector3 sitUpPosition = character.transform.localPosition;
        sitUpPosition += Vector3.back * 0.1f;
        this.SetPosition(sitUpPosition);

        playing = false;

        animeManager.PlayLoop(CharaAnime.Run);
        SetLookDirection(middle);
        for (float now = 0.0f, limit = routineParam.stayPointReachTime; now < limit; )
        {
            now += UnityEngine.Time.deltaTime;

            UnityEngine.Vector3 position = UnityEngine.Vector3.Lerp(stayPosition, middle, now / limit);
            this.SetPosition(position);
            yield return null;
        }
        yield return null;

        SetNormalizePosition();        
        decoHouse.OpenDoor();
        // On the way out the poses swap: crawl waits and the other types sit while sliding from
        // the middle point to the threshold.
        animeManager.PlayLoop(m_NowType == ToyBlockHouse.ActionType.CRAWL ? CharaAnime.Wait : CharaAnime.Sit);

        SetLookDirection(thresholdPosition);
        {
            float now = 0.0f;
            // The crawl variant reuses stayPointReachTime for this leg; the other types use
            // thresholdPointReachTime.
            float limit = m_NowType == ToyBlockHouse.ActionType.CRAWL ? routineParam.stayPointReachTime : routineParam.thresholdPointReachTime;
            while (now < limit)
            {
                now += UnityEngine.Time.deltaTime;

                var position = UnityEngine.Vector3.Lerp(middle, thresholdPosition, now / limit);
                // Depth on this leg is the house's z plus reverseOffset rather than the 0.09 used
                // on the way in.
                position.z = decoparts.transform.localPosition.z + decoHouse.reverseOffset;
                this.SetPosition(position);
                yield return null;
            }
        }

        yield return null;

        animeManager.PlayLoop(m_NowType != ToyBlockHouse.ActionType.CRAWL ? CharaAnime.Run : CharaAnime.Run);

        SetLookDirection(entryPosition);
        for (float now = 0.0f, limit = routineParam.thresholdPointReachTime; now < limit; )
        {
            now += UnityEngine.Time.deltaTime;

            UnityEngine.Vector3 position = UnityEngine.Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
            this.SetPosition(position);
            yield return null;
        }

        yield return null;

        decoHouse.CloseDoor();
        decoHouse.RequestLockAnimation(false);
        // ランダムリアクション追加
        switch (Random.Range(0, 4))
        {
            // Integer Random.Range(0, 4) returns 0 to 3, so a roll of 3 plays no reaction.
            case 0: PlayAnimeAsync(CharaAnime.Surprise); yield return null; break; // ビックリ
            case 1: PlayAnimeAsync(CharaAnime.FarmCare); yield return null; break; // 面倒くさい
            case 2: PlayAnimeAsync(CharaAnime.Tumble); yield return null;   break; // つまづき
            default: break;
        }
        // The visit ends with a run to the entry point.
        GotoRunningLiner(entryPosition, false, true); yield return null;
    }

    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        ToyBlockHouse decoHouse = decoparts as ToyBlockHouse;

        var now = 0.0f;
        var limit = animTime;

        // Starts the tap animation, counts frame times until animTime seconds pass, then hands off
        // to WaitForSecondWithRequestingAbort for one more second.
        decoHouse.PlayTapAnimation();

        while (now < limit)
        {
            now += UnityEngine.Time.deltaTime;

            yield return null;
        }

        this.WaitForSecondWithRequestingAbort(1.0f);
        yield return null;
    }

    protected IEnumerator _StayAnimation(float animTime)
    {
        ToyBlockHouse decoHouse = decoparts as ToyBlockHouse;
        
        var now = 0.0f;
        var limit = animTime;

        // Plays the house's regular animation, waits animTime seconds, then pauses a random 0.1 to
        // 0.5 s before the next repetition.
        decoHouse.PlayAnimation();

        while (now < limit)
        {
            now += UnityEngine.Time.deltaTime;

            yield return null;
        }

        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
    }

    /// 出入りの時とそれ以外に分ける
    /// true = 入る
    /// false = 出る
    private void UpdateCharacterDivision(bool IsEnteringRoom = false)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        else
        {
            character.SetFront();
            if (objManager.HasTurned)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }
}
