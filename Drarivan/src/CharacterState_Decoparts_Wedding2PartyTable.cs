// パーツ相手に動く系のステート
using System.Collections;
using UnityEngine;

/// <summary>
/// Sends a character to a wedding party table. FRONT and BACK make it stand and idle for 20 to 25
/// seconds. CHIKEN makes it eat, driving the table's meat and dish display through four eating
/// stages before leaving.
/// </summary>
public class CharacterState_Decoparts_Wedding2PartyTable : CharacterState_DecopartsBase
{
    private Wedding2PartyTable nyankoStatue = null;
    Wedding2PartyTable.RoutineParam routineParam = null;
    Wedding2PartyTable.RouteParam routeParam = null;
    Wedding2PartyTable.ActionType actionType = Wedding2PartyTable.ActionType.NUM;

    public CharacterState_Decoparts_Wedding2PartyTable(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Wedding2PartyTable)
    {
    }

    // 終了処理
    public override void OnFinished()
    {
        // The shadow is restored before the table releases this character's slot.
        RestoreShadow();
        if (decoparts != null && routineParam != null)
        {
            // The use flag, the character and the index are passed so the table can free that
            // character's place.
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
            // Clears any scale or rotation left on the decopart before the base movement takes
            // over.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }

    // 経路に沿って移動するルーチン
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (Wedding2PartyTable.RoutineParam)param_;
        nyankoStatue = decoparts.GetComponent<Wedding2PartyTable>();

        // CHIKEN, FRONT and BACK each start a blocking routine. Any other action type leaves the
        // routine with nothing done.
        switch (routineParam.actionType)
        {
            case Wedding2PartyTable.ActionType.CHIKEN:
                RunAsyncAndBlockedResume(ChikenRoutine(routineParam, true));
                yield return null;
                break;
            case Wedding2PartyTable.ActionType.FRONT:
                RunAsyncAndBlockedResume(InRoutine(routineParam, true));
                yield return null;
                break;
            case Wedding2PartyTable.ActionType.BACK:
                RunAsyncAndBlockedResume(InRoutine(routineParam, false));
                yield return null;
                break;
        }
    }

    /// <summary>
    /// The resumed argument is not read in this routine.
    /// </summary>
    private IEnumerator ChikenRoutine(Wedding2PartyTable.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint);
        yield return null;
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path));
        yield return null;


        // Registration with the table comes before the chicken calls that rely on this character
        // being present.
        nyankoStatue.AddCharaList(character);
        if (!nyankoStatue.IsTurned())
        {
            character.Direction = Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = Character.DIRECTION.Back;
        }
        PlayLoop(CharaAnime.Wait);
        yield return null;

        // 食ってる時に待機
        if (!nyankoStatue.IsTurned())
        {
            // While eating, the character turns to face sideways, and the side flips when the
            // decopart is turned.
            character.Direction = Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = Character.DIRECTION.Left;
        }
        nyankoStatue.SetChikenChara(character);
        // The dish is switched off while the character eats and switched back on only after it has
        // walked away (see the last line).
        nyankoStatue.SetChikenDishAct(false);
        nyankoStatue.SetMeatSprite(0);
        yield return null;

        // 食うやつー
        for (int i = 1; i < 5; i++)
        {
            nyankoStatue.SetMeatType(i);
            PlayAnimeAsync(CharaAnime.EatFoodFast);
            yield return null;
        }

        // The table's reference to the eater is cleared before the meat position is reset with
        // these arguments.
        nyankoStatue.SetChikenChara(null);
        nyankoStatue.SetChikenPosition(-1, Vector3.zero, 4);

        PlayAnimeAsync(CharaAnime.FarmCare);
        yield return null;
        PlayLoop(CharaAnime.Wait);
        yield return null;
        // A fixed half-second idle comes before the farewell animation.
        float time = 0.5f;
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        PlayAnimeAsync(CharaAnime.Glad, 3);
        yield return null;

        // Walks back to the second-to-last path point, so the path needs at least two points.
        GotoWalkLinerNoNormalize(TransformPoint(param.param.path[param.param.path.Length - 2]));
        yield return null;

        nyankoStatue.SetChikenDishAct(true);
    }
    /// <summary>
    /// The resumed flag selects front or back facing and the matching idle and farewell animations.
    /// </summary>
    private IEnumerator InRoutine(Wedding2PartyTable.RoutineParam param, bool resumed)
    {
        GotoRunningLiner(param.entryPoint);
        yield return null;
        GotoRunningLinerNoNormalize(TransformPoint(param.param.path));
        yield return null;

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
        // Random.Range with float bounds gives an idle time of 20 to 25 seconds, longer than at
        // the mini table.
        float time = Random.Range(20.0f, 25.0f);

        while (time > 0.0f)
        {
            // Only 0 satisfies this, giving a 1-in-100 chance per frame of a fidget animation.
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
        time = 0.5f;
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        if (resumed)
        {
            PlayAnimeAsync(CharaAnime.Glad, 3);
        }
        else
        {
            PlayAnimeAsync(CharaAnime.GladMute2, 3);
        }
        yield return null;
        // The character leaves by walking rather than running, to the second-to-last path point,
        // so the path needs at least two points.
        GotoWalkLinerNoNormalize(TransformPoint(param.param.path[param.param.path.Length - 2]));
        yield return null;
    }
}
