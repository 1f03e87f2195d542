// パーツ相手に動く系のステート
using System.Collections;
using UnityEngine;

/// <summary>
/// Sends a character to a wedding mini table. The character registers with the table, faces it from
/// the front or back, idles for 10 to 15 seconds, and then walks back along the path.
/// </summary>
public class CharacterState_Decoparts_Wedding2MiniTable : CharacterState_DecopartsBase
{
    private Wedding2MiniTable nyankoStatue = null;
    Wedding2MiniTable.RoutineParam routineParam = null;
    Wedding2MiniTable.RouteParam routeParam = null;
    Wedding2MiniTable.ActionType actionType = Wedding2MiniTable.ActionType.NUM;

    public CharacterState_Decoparts_Wedding2MiniTable(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Wedding2MiniTable)
    {
    }

    // 終了処理
    public override void OnFinished()
    {
        // The shadow is restored before the decopart is told this character has finished.
        RestoreShadow();
        if (decoparts != null && routineParam != null)
        {
            // The use flag, the character and the slot index are passed so the table can release
            // that character's spot.
            nyankoStatue.Finish(routineParam.useFlag, character, routineParam.index);
        }

        base.OnFinished();
    }

    // 移動メイン
    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();

        // デコパーツを元に戻す
        if (decoparts != null)
        {
            // Undoes any scale or rotation left on the decopart before the base movement runs.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }

    // 経路に沿って移動するルーチン
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (Wedding2MiniTable.RoutineParam)param_;
        nyankoStatue = decoparts.GetComponent<Wedding2MiniTable>();

        // Only FRONT and BACK start a routine. Any other action type ends the routine at once.
        switch (routineParam.actionType)
        {
            case Wedding2MiniTable.ActionType.FRONT:
                RunAsyncAndBlockedResume(InRoutine(routineParam, true));
                yield return null;
                break;
            case Wedding2MiniTable.ActionType.BACK:
                RunAsyncAndBlockedResume(InRoutine(routineParam, false));
                yield return null;
                break;
        }
    }

    /// <summary>
    /// The resumed flag here selects front or back: it sets the facing and which idle and farewell
    /// animations play.
    /// </summary>
    private IEnumerator InRoutine(Wedding2MiniTable.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint);
        yield return null;
        // The character runs to the entry point first and then along the decopart's path,
        // converted into world space.
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path));
        yield return null;

        // The character is registered with the table before it poses, so Finish can later remove
        // it.
        nyankoStatue.AddCharaList(character);
        if (resumed)
        {
            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.Left;
            }
            else
            {
                character.Direction = Character.DIRECTION.Right;
            }
        }
        else
        {
            if (!nyankoStatue.IsTurned())
            {
                character.Direction = Character.DIRECTION.BackRight;
            }
            else
            {
                character.Direction = Character.DIRECTION.Back;
            }
        }
        PlayLoop(CharaAnime.Wait);
        yield return null;
        // Random.Range with float bounds returns a value between 10 and 15 seconds.
        float time = Random.Range(10.0f, 15.0f);

        while (time > 0.0f)
        {
            // Only 0 passes this test, so each frame has a 1-in-100 chance of playing the fidget
            // animation.
            if (Random.Range(0, 100) <= 0)
            {
                if (resumed)
                {
                    PlayAnimeAsync(CharaAnime.ToyWorkShopFront, 1);
                }
                else
                {
                    PlayAnimeAsync(CharaAnime.PaintNonBlush, 1);
                }
                yield return null;
                PlayLoop(CharaAnime.Wait);
            }
            time -= Time.deltaTime;
            yield return null;
        }

        PlayLoop(CharaAnime.Wait);
        yield return null;
        // A fixed half-second pause comes before the farewell animation.
        time = 0.5f;
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        if (resumed)
        {
            PlayAnimeAsync(CharaAnime.Glad);
        }
        else
        {
            PlayAnimeAsync(CharaAnime.GladMute2);
        }
        yield return null;

        // Moves back to the second-to-last path point, so the path needs at least two points.
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path[param.param.path.Length - 2]));
        yield return null;
    }
}
