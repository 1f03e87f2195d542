/*
 * Scripts a character's visit to the SakuraRiverBedHouse decoration in one of two patterns chosen
 * by RoutineParam.actionType: SLEEP, a nap at the sleep point, or SIT, a seat at the tea point.
 * DecopartsRoutine stores the part and its params in fields, then runs _SleepMode or _SitMode.
 * Both patterns pass through EnterHouse and ExitHouse, which open and close the door around walks
 * through the threshold point. Door animation is coordinated through the part's
 * RequestLockAnimation and IsAnimating. OnDecopartsMoving returns the character to the stored
 * entry point and resets door and window, and OnFinished reports useMask.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// さくらー・テラスのデコパーツ
/// </summary>
#region CharacterState_Decoparts_SakuraRiverBedHouse
public class CharacterState_Decoparts_SakuraRiverBedHouse : CharacterState_DecopartsBase
{

    #region MEMBER_VARIABLES

    /// <summary>
    /// デコパーツコンポーネント
    /// </summary>
    private SakuraRiverBedHouse m_Decoparts;

    /// <summary>
    /// ルーチンパラメーター
    /// </summary>
    private SakuraRiverBedHouse.RoutineParam m_Param;

    /// <summary>
    /// ネコニャン入口座標
    /// </summary>
    private Vector3 m_EntryPos = Vector3.zero;

    #endregion // MEMBER_VARIABLES


    #region PROPERTIES

    #endregion // PROPERTIES
    #region FOR_STATE_USER

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CharacterState_Decoparts_SakuraRiverBedHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_SakuraRiverBedHouse)
    {
    }
    /// <summary>
    /// base.OnFinished runs first, then the shadow is restored; Finish is reported only if the
    /// routine stored both the part and its params.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();

        // 終了デコパーツ通知
        if (m_Decoparts != null)
        {
            if (m_Param != null)
            {
                m_Decoparts.Finish(m_Param.useMask);
            }
        }
    }

    /// <summary>
    /// デコパーツ移動時の処理
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        // 影も設定
        RestoreShadow();
        
        // 座標の設定
        SetPosition(m_EntryPos);

        // デコパーツ情報設定
        if (m_Decoparts != null)
        {
            // m_EntryPos is set only in DecopartsRoutine, so a move before the routine ran places
            // the character at Vector3.zero.
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            
            // ドアと窓を初期状態に戻す
            m_Decoparts.ResetDoor();
            m_Decoparts.CloseWindow();
        }

        // 非同期実行
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        yield return null;
    }


    #endregion // FOR_STATE_USER
    #region FOR_STATE_INTERNAL

    #region ルーチン

    /// <summary>
    /// ルーチン処理
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // デコパーツコンポーネントを取得
        m_Decoparts = (SakuraRiverBedHouse)decoparts;

        // ルーチンパラメーター設定
        m_Param = (SakuraRiverBedHouse.RoutineParam)param_;

        // ネコニャン座標設定
        m_EntryPos = m_Param.entryPoint;

        // Action types other than SLEEP and SIT match no case, and the routine ends without moving
        // the character.
        switch (m_Param.actionType)
        {
            // Sleep
            case SakuraRiverBedHouse.ActionType.SLEEP:

                // 並行処理
                RunAsyncAndBlockedResume(_SleepMode(), null, null);
                yield return null;
                break;

            // Sit
            case SakuraRiverBedHouse.ActionType.SIT:

                // 並行処理
                RunAsyncAndBlockedResume(_SitMode(), null, null);
                yield return null;
                break;
        }
    }

    // 部屋を出入りする場合の向き
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // 部屋に入る場合
        if (IsEnteringRoom)
        {
            // 向きを変える処理
            character.SetBack();

            // Entering sets the back side and then left when HasTurned, right otherwise; leaving
            // sets the front side and the opposite sideways facing.
            if (objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }

        // 部屋から出る場合
        else
        {
            // 向きを変える処理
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

    #endregion // ルーチン

    #region Pattern A: テラスでお昼寝

    // Sleepのときの実装
    private IEnumerator _SleepMode()
    {
        // スリープパラメーター
        SakuraRiverBedHouse.SleepParam param = m_Param.sleepParams;

        Vector3 fromPosition = m_Param.entryPoint;
        // enterPos below lies 30% of the way from the threshold to the sleep point, so threshold
        // (0,0,0) and sleep point (10,0,0) give (3,0,0); the character also walks back there after
        // waking.
        Vector3 toPosition = param.sleepPoint;

        // 計算式でthresholdPointとsleepPointを内分する座標を取得
        Vector3 enterPos = Vector3.Lerp(param.thresholdPoint, param.sleepPoint, 0.3f);

        // 家に入る
        RunAsyncAndBlockedResume(EnterHouse(param.thresholdPoint, enterPos), null, null);
        yield return null;

        // 向きの設定
        Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.BackLeft : Character.DIRECTION.BackRight;
        // A sleep point with larger x than the entry point gives BackLeft, otherwise BackRight;
        // the same facing is set again after the SetPosition below.
        character.Direction = sitDirection;

        // 移動
        GotoWalkLinerNoNormalize(toPosition);
        yield return null;

        // 座標の設定
        SetPosition(toPosition);

        // 反転切り替え再設定
        character.Direction = (fromPosition.x < toPosition.x) ? Character.DIRECTION.BackLeft : Character.DIRECTION.BackRight;

        // 寝床で転がる動作 再生
        PlayAnimeAsync(CharaAnime.SleepBegin);
        yield return null;

        // お昼寝するアニメーションの再生
        PlaySleepingAnimeWithRequestingAbort(Random.Range(10f, 20f), null);
        // The nap lasts a random 10 to 20 seconds.
        yield return null;

        // 起き上がるアニメーション
        PlayAnimeAsync(CharaAnime.SleepEnd);
        yield return null;
        
        // 元の位置に戻る
        GotoWalkLinerNoNormalize(enterPos);
        yield return null;

        // 家から出る
        RunAsyncAndBlockedResume(ExitHouse(param.thresholdPoint, m_EntryPos), null, null);
        // m_EntryPos equals fromPosition, so the character ends where it started.
        yield return null;
    }
    #endregion // Pattern A: テラスでお昼寝

    #region Pattern B: テーブルでお茶

    // Sitmode
    private IEnumerator _SitMode()
    {
        // 入場パラメーター
        SakuraRiverBedHouse.Entering param = m_Param.enteringParams;

        Vector3 thresholdPosition = param.thresholdPoint;
        Vector3 stayPosition = param.stayPoint;
        Vector3 teaPosition = param.teaPoint;
        // middlePosition is 70% of the way from the stay point to the tea point but keeps the stay
        // point's z, so stay (0,0,5) and tea (10,2,8) give (7,1.4,5).
        Vector3 tempMiddlePos = Vector3.Lerp(stayPosition, teaPosition, 0.7f);
        Vector3 middlePosition = new Vector3(tempMiddlePos.x, tempMiddlePos.y, stayPosition.z);

        // 家に入る
        RunAsyncAndBlockedResume(EnterHouse(thresholdPosition, stayPosition), null, null);
        yield return null;

        // 再生中 / ライト / 煙
        playing = true;//音用フラグ
        // playing, light and smoke stay on from entry until the character is back at the stay
        // point.
        m_Decoparts.SetLight(true);
        m_Decoparts.SetSmog(true);

        // 向きの設定
        character.Direction = (stayPosition.x < teaPosition.x) ? Character.DIRECTION.BackRight : Character.DIRECTION.BackLeft;

        // 椅子に向かって移動
        GotoWalkLinerNoNormalize(middlePosition);
        yield return null;

        // 反転
        SetDirection(true);

        // 椅子に座るアニメーションの再生
        animeManager.Play(CharaAnime.Sitdown);

        float t = 0f;
        float time = param.sitTime;
        float tempZ = teaPosition.z;
        // Over sitTime seconds the character slides from middlePosition to the tea point with z
        // held at the tea point's z; Lerp clamps t/time to 1, so an overshooting last frame still
        // lands on the tea point, and a sitTime of zero or less skips the slide.
        while (t < time)
        {
            t += Time.deltaTime;

            // 計算式でmiddlePositionとteaPositionを内分する座標を取得
            Vector3 _tempPos = Vector3.Lerp(middlePosition, teaPosition, (t / time));

            SetPosition(new Vector3(_tempPos.x, _tempPos.y, tempZ));
            yield return null;
        }

        // 座りループアニメーションの再生
        animeManager.PlayLoop(CharaAnime.Sit);
        WaitForSecondWithRequestingAbort(Random.Range(param.minStaySec, param.maxStaySec));
        yield return null;

        // 立ち上がるアニメーションの再生
        animeManager.Play(CharaAnime.Situp);

        t = 0f;
        time = param.sitTime;
        // The reverse slide is not z-locked, so z moves from the tea point's z back to
        // middlePosition's z, the stay point's z, together with x and y.
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(teaPosition, middlePosition, (t / time)));
            yield return null;
        }

        // 座標の設定
        SetPosition(new Vector3(middlePosition.x, middlePosition.y, stayPosition.z));

        // 退場準備
        m_Decoparts.RequestLockAnimation(true);

        // 退場できるまで待つ
        while ((m_Decoparts.IsAnimating() == true) || (m_Decoparts.CanExitRoom() == false))
        {
            // The lock requested just above is released only after ExitHouse returns; this waits
            // until the part is not animating and CanExitRoom allows leaving.
            yield return null;
        }

        // 向きの設定
        character.Direction = (stayPosition.x < teaPosition.x) ? Character.DIRECTION.BackLeft : Character.DIRECTION.BackRight;

        // 立っていた位置に移動
        GotoWalkLinerNoNormalize(stayPosition);
        yield return null;

        // 再生終了 / ライト / 煙
        playing = false;//音用フラグ
        m_Decoparts.SetLight(false);
        m_Decoparts.SetSmog(false);

        // 閾値に退場
        RunAsyncAndBlockedResume(ExitHouse(thresholdPosition, m_EntryPos), null, null);
        yield return null;

        m_Decoparts.RequestLockAnimation(false);

        // 余韻を持った動作
        switch (Random.Range(0, 4))
        {
            // The int Random.Range excludes its upper bound, giving 0 to 3; 0, 1 and 2 add a
            // closing animation, and 3 adds none.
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
    #endregion // Pattern B: テーブルでお茶

    /// <summary>
    ///  家に入る
    /// </summary>
    /// <param name="waitPos">敷居の位置</param>
    /// <param name="targetPos">移動先の位置</param>
    private IEnumerator EnterHouse(Vector3 waitPos, Vector3 targetPos)
    {
        // 向きの設定
        UpdateCharacterDivision(true);

        // 待機アニメ
        animeManager.Play(CharaAnime.Wait);
        // WaitForSeconds pauses this coroutine for half a second of scaled game time before the
        // door is handled.
        yield return new WaitForSeconds(.5f);

        // 扉のアニメーション
        m_Decoparts.RequestLockAnimation(true);
        // After the lock is requested, this waits for any running part animation to finish before
        // OpenDoor; the lock is released after CloseDoor.
        while (m_Decoparts.IsAnimating() == true)
        {
            yield return null;
        }

        // ドアを開く
        m_Decoparts.OpenDoor();


        // 位置
        GotoWalkLinerNoNormalize(waitPos);
        yield return null;
        GotoWalkLinerNoNormalize(targetPos);
        yield return null;

        // ドアを閉じる
        m_Decoparts.CloseDoor();
        m_Decoparts.RequestLockAnimation(false);
        yield return null;
    }

    /// <summary>
    /// 家から出る
    /// </summary>
    /// <param name="outPos">敷居の位置</param>
    /// <param name="entryPos">最初にいた場所</param>
    private IEnumerator ExitHouse(Vector3 outPos, Vector3 entryPos)
    {
        // ドアを開く
        m_Decoparts.OpenDoor();

        // <敷居の位置>に移動
        GotoWalkLinerNoNormalize(outPos);
        yield return null;

        // <最初にいた場所>に移動
        GotoWalkLinerNoNormalize(entryPos);
        yield return null;

        // The door closes only after the walk back to entryPos; this method takes no lock itself,
        // so _SitMode wraps its call in one while _SleepMode calls it without.
        SetNormalizePosition();

        // ドアを閉じる
        m_Decoparts.CloseDoor();
    }

    #endregion // FOR_STATE_INTERNAL
}

#endregion // CharacterState_Decoparts_SakuraRiverBedHouse
