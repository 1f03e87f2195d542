/*
 * Takes a character to a toy factory decoration and runs one of three jobs there: working the
 * lever, reacting to present boxes, or staying inside the house. DecopartsRoutine runs to the
 * entry point, runs the job chosen by actionType, then runs back to the entry point. Each job
 * walks a path from the parameter through TransformPoint, waits in a per-frame loop until the
 * factory's lever flag is clear and no present box is active, then walks the same path reversed.
 * The factory instance is looked up once and kept in a field the jobs share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_ToyFactory : CharacterState_DecopartsBase
{
    /// <summary>
    /// Filled by DecopartsRoutine from the decoration's ToyFactory component; the job routines use
    /// it without a null check.
    /// </summary>
    private ToyFactory nyankoStatue;

    private ToyFactory.RoutineParam routineParam = null;
    private ToyFactory.RouteParam routeParam = null;
    private ToyFactory.ActionType actionType = ToyFactory.ActionType.NUM;

    public CharacterState_Decoparts_ToyFactory(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ToyFactory)
    {
    }

    /// 行動終了時処理のオーバーライド実装
    public override void OnFinished()
    {
        // The shadow is restored and the factory's Finish is called with the character and its
        // index before base handling runs; Finish is skipped when no routine parameter was stored.
        this.RestoreShadow();

        if (decoparts != null && routineParam != null)
        {
            (decoparts as ToyFactory).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
        }

        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // Restores the shadow and resets the factory's scale and rotation before the base moving
        // routine runs.
        this.RestoreShadow();

        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    /// ルーチン実装入り口
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.routineParam = (ToyFactory.RoutineParam)param_;
        nyankoStatue = decoparts.GetComponent<ToyFactory>();
        GotoRunningLiner(this.routineParam.entryPoint, true, true); yield return null;

        // An action type outside the three cases goes straight to the run back to the entry point.
        switch(this.routineParam.actionType)
        {
            case ToyFactory.ActionType.LEVER:
                RunAsyncAndBlockedResume(this.LeverRoutine(this.routineParam, resumed)); yield return null;
                break;
            case ToyFactory.ActionType.PRESENT:
                RunAsyncAndBlockedResume(this.PresentRoutine(this.routineParam, resumed)); yield return null;
                break;
            case ToyFactory.ActionType.HOUSE:
                RunAsyncAndBlockedResume(this.HouseRoutine(this.routineParam, resumed)); yield return null;
                break;
            default:
                break;
        }

        GotoRunningLiner(this.routineParam.entryPoint, true, true); yield return null;
    }

    /// ルーチンレバー
    private IEnumerator LeverRoutine(ToyFactory.RoutineParam param, bool resumed)
    {
        // レバーへ移動
        GotoRunningLinerNoNormalize(this.TransformPoint(param.param.path), true); yield return null;

        // At the lever the character faces BackRight when the factory IsTurned, Back otherwise.
        if (nyankoStatue.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Back;
        }

        // BGM
        nyankoStatue.PlayBGM();
        // ベルトのストップフラグを立てる
        nyankoStatue.SetLeverFlag(true);
        nyankoStatue.BeltActive(true);
        nyankoStatue.SmokeActive(true);
        // ループtil解除
        PlayLoop(CharaAnime.Wait); yield return null;

        // This routine sets the lever flag and clears it only after the loop, so the loop ends
        // once the flag is cleared outside this method and no present box is active.
        while (true)
        {
            // おわり
            if ((!nyankoStatue.CheckLeverFlag() && !nyankoStatue.IsActivePresentBox()))
            {
                break;
            }

            // The press request flag is cleared before the lever, bell and paint animation play,
            // so one request triggers them once.
            if (nyankoStatue.CheckPressRequest())
            {
                nyankoStatue.SetPressRequestFlag(false);
                nyankoStatue.SetLeverAnim(true);
                nyankoStatue.PressBellActive(true);
                PlayAnimeAsync(CharaAnime.PaintNonBlush, false); yield return null;

                PlayLoop(CharaAnime.Wait); yield return null;
            }
            yield return null;
        }

        // 戻る処理
        // ベルトのストップフラグを立てる
        nyankoStatue.BeltActive(false);
        nyankoStatue.SetLeverFlag(false);
        nyankoStatue.SmokeActive(false);

        // A copy of the transformed path is reversed, leaving the parameter's path untouched.
        List<Vector3> rever = new List<Vector3>(TransformPoint(param.param.path));
        rever.Reverse();
        GotoRunningLinerNoNormalize(rever.ToArray(), true); yield return null;
    }

    /// ルーチンプレゼント
    private IEnumerator PresentRoutine(ToyFactory.RoutineParam param, bool resumed)
    {
        // レバーへ移動
        GotoRunningLinerNoNormalize(this.TransformPoint(param.param.path), true); yield return null;
        
        if (nyankoStatue.IsTurned())
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Right;
        }
        // ループ解除
        PlayLoop(CharaAnime.Wait);

        while (true)
        {
            // おわり
            if ((!nyankoStatue.CheckLeverFlag() && !nyankoStatue.IsActivePresentBox()))
            {
                break;
            }

            // Range(0, 100) gives 0 to 99 and values up to 50 pass, so Glad plays on 51 of 100
            // rolls and FishingSuccess on the other 49.
            if (nyankoStatue.CheckStopPresentBox())
            {
                // ランダム
                if (UnityEngine.Random.Range(0, 100) <= 50)
                {
                    // リアクションアニメーション (喜ぶ)
                    PlayAnimeAsync(CharaAnime.Glad, false);
                }
                else
                {
                    // リアクションアニメーション (挑発)
                    PlayAnimeAsync(CharaAnime.FishingSuccess, false);
                }

                yield return null;
                PlayLoop(CharaAnime.Wait);

            }

            yield return null;
        }

        // ループ
        List<Vector3> rever = new List<Vector3>(TransformPoint(param.param.path));
        rever.Reverse();
        GotoRunningLinerNoNormalize(rever.ToArray(), true); yield return null;
    }

    private IEnumerator HouseRoutine(ToyFactory.RoutineParam param, bool resumed)
    {
        // ドアを開放
        nyankoStatue.DoorActive(true);

        // The door is opened before the walk in and closed once the character has been added to
        // the house.
        GotoRunningLinerNoNormalize(this.TransformPoint(param.param.path), true); yield return null;
        // 開始処理
        nyankoStatue.AddHouseChara(this.character);

        nyankoStatue.DoorActive(false);
        nyankoStatue.LightActive(true);

        // 待ち処理
        PlayLoop(CharaAnime.Wait);
        while (true)
        {
            // もし、戻され当た場合
            if (nyankoStatue.CheckFinish(character))
            {
                // When CheckFinish reports this character, it faces out, is cleared with
                // RemoveFinish, reacts, hops to HouseRestartPoints[0], runs to [1], and then
                // repeats the walk in and AddHouseChara from the start.
                if (nyankoStatue.IsTurned())
                {
                    this.character.Direction = Character.DIRECTION.Right;
                }
                else
                {
                    this.character.Direction = Character.DIRECTION.Left;
                }
                // レール外に出たのを見られちゃった
                this.nyankoStatue.RemoveFinish(this.character);
                PlayAnimeAsync(CharaAnime.Glad, 1);                     yield return null;
                PlayJumpMotionAsync(this.TransformPoint(nyankoStatue.HouseRestartPoints[0]));  yield return null;
                GotoRunningLiner(this.TransformPoint(nyankoStatue.HouseRestartPoints[1]), true, true);     yield return null;
                // ドアを開放
                nyankoStatue.DoorActive(true);
                // ルートへ
                GotoRunningLinerNoNormalize(this.TransformPoint(param.param.path), true); yield return null;
                // 開始処理
                nyankoStatue.AddHouseChara(this.character);

                nyankoStatue.DoorActive(false);
                nyankoStatue.LightActive(true);

                // 待ち処理
                PlayLoop(CharaAnime.Wait);
                yield return null;
            }
            
            // 終わり
            if((!nyankoStatue.CheckLeverFlag() && !nyankoStatue.IsActivePresentBox()))
            {
                break;
            }

            yield return null;
        }
        
        // Characters leave in turn: each waits index × 0.5 s, so index 0 leaves on the first frame
        // and index 3 after 1.5 s.
        float time = param.index * 0.5f;
        while (true)
        {
            time -= UnityEngine.Time.deltaTime;
            if (time <= 0.0f)
            {
                break;
            }
            yield return null;
        }

        // 戻る処理
        nyankoStatue.RemoveHouseChara(this.character);
        nyankoStatue.DoorActive(true);
        nyankoStatue.LightActive(false);

        List<Vector3> rever = new List<Vector3>(TransformPoint(param.param.path));
        rever.Reverse();
        GotoRunningLinerNoNormalize(rever.ToArray(), true); yield return null;
        // The door closes again only after the walk back along the reversed path.
        nyankoStatue.DoorActive(false);

    }
}
