/*
 * A customer state for eating at a soup shop. DecopartsRoutine runs the customer onto the map and
 * to the shop's entry point, then sits them at the seat. They eat for a random 5 to 10 seconds,
 * stand up, walk back to the entry point and hand off to the ship-return state through ShipGo. If
 * the shop is moved mid-visit, OnDecopartsMoving exits the same way at once. OnFinished returns
 * the seat slot recorded in routineParam, so that field must be set before release can happen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スープ食べに来店
/// </summary>
public class CharacterState_Decoparts_Customer_EatSoupShop : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set at the start of DecopartsRoutine; while it is still null, OnFinished releases no seat
    /// slot.
    /// </summary>
    SoupShop.RoutineParam routineParam;
    SoupShop shop;

    public CharacterState_Decoparts_Customer_EatSoupShop(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Customer_EatSoupShop)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && routineParam != null)
        {
            var shop = decoparts as SoupShop;
            // Hands the useMask slot back to the shop so another customer can take the seat.
            shop.Finish(routineParam.useMask);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // quit action along with the setting aspect.
        QuitAction();
        // wait for next frame.
        yield return null;
        // goodbye! shop-keeper~
    }

    private void QuitAction()
    {
        // The current position is written back before exiting, so the character stays where it
        // stood when the shop moved.
        SetPosition(GetPosition());

        if (RequestingAbort())
        {
            Exit();
        }
        else
        {
            Exit();
        }

        RestoreShadow();
        // ShipGo changes state, so the shadow is restored first.
        ShipGo();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (SoupShop.RoutineParam)param_;

        shop = decoparts as SoupShop;

        var basePosition = decoparts.transform.localPosition;
        var fromPosition = basePosition + routineParam.entryPoint;
        var toPosition = basePosition + routineParam.sitPoint;
        var customer = character as Customer;
        if (decoparts == null || customer == null)
        {
            ChangeState(CharacterState.Customer_CruiseShipIn, null);
            yield break;
        }

        //左右反転設定のほけい
        Vector2Int hosei = Vector2Int.zero;
        // The food sprite's side and the map entry offset both follow the shop's turned state.
        Transform trans = character.transform.FindChild("FacilityFood1");
        // pos is read before the null checks, so trans must exist here even though it is checked
        // below.
        Vector3 pos = trans.localPosition;
        // Scaling by (1,1,1) leaves the food position unchanged; only a turned shop flips it.
        if (decoparts.IsTurned() == true)
        {
            if (trans != null)
            {
                // A turned shop mirrors the food's x, so it sits in the hand on the left-facing
                // side.
                trans.localPosition = Vector3.Scale(pos, new Vector3(-1, 1, 1));
            }          
            // The offset is added to objManager.m_Coord: a turned shop enters at the manager's
            // tile, an unturned one at one tile over on both axes.
            hosei = new Vector2Int(0, 0);
        }
        else
        {
            if (trans != null)
            {
                trans.localPosition = Vector3.Scale(pos, new Vector3(1, 1, 1));

            }
            hosei = new Vector2Int(1, 1);
        }

        // マップに侵入.
        GotoCustomerRunning(objManager.m_Coord + hosei,Customer.TapEnableFlag);
        yield return null;

        // 店の側に移動.
        GotoCustomerRunningLiner(fromPosition, Customer.TapEnableFlag);
        yield return null;

        // 影を隠す.
        HideShadow();

        // 座る前の中間地点を算出.
        var middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTiming);

        // z 座標の調整.
        pos = character.transform.localPosition;
        // Only z is taken from the seat, so the character draws in seat order before the sit
        // animation moves x and y.
        pos.z = toPosition.z;
        SetPosition(pos);

        // 顔の方向を調整する.
        if (decoparts.IsTurned() == true)
        {
            // Facing is set from the shop's turned state, not from where the seat lies.
            character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            character.Direction = Character.DIRECTION.Right;
        }

        // 座る.
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, 0.4f);
        yield return null;


        // 座る姿勢の時に補正
        SetPosition(toPosition);
        // Once seated, the face is turned toward the shop's center.
        SetLookDirection(decoparts.GetCenter());

        // 食べているポーズをループ再生.
        animeManager.PlayLoop(CharaAnime.EatBackMiddle, false);

        // 食事（5-10秒間）.
        float eatingTime = Random.Range(5.0f, 10.0f);
        float time = 0.0f;
        // An abort request ends eating early, but the customer still stands up and walks back out
        // before leaving.
        while (RequestingAbort() == false && eatingTime > time)
        {
            time += Time.deltaTime;
            yield return null;
        }

        // 進行方向が向いている顔に補正してあげよう
        SetLookDirection(fromPosition);

        // 座る行動と同じタイミングで店の傍迄戻る.
        PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, 0.4f);
        yield return null;

        // 起きる姿勢のときに補正
        SetPosition(middlePosition);

        // 影を元に戻す.
        RestoreShadow();

        // 店の前まで戻る.
        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;

        // 船に帰る
        ShipGo();

        yield return null;
    }

    /// <summary>
    /// Goes to Customer_CruiseShipIn with a FACILITY_EAT_FOOD param positioned at the customer's
    /// island road point. Without a character or Customer component, it switches with a null param
    /// instead.
    /// </summary>
    void ShipGo()
    {
        if (character == null)
        {
            ChangeState(CharacterState.Customer_CruiseShipIn, null);
            return;
        }

        Customer comp = character.GetComponent<Customer>();
        if (comp == null)
        {
            ChangeState(CharacterState.Customer_CruiseShipIn, null);
            return;
        }

        var param = new CharacterState_Customer_CruiseShipIn.PARAM();
        param.Kind = CharacterState_Customer_CruiseShipIn.PARAM.KIND.FACILITY_EAT_FOOD;
        param.Position = comp.GetIsland2NearRoad();
        ChangeState(CharacterState.Customer_CruiseShipIn, param);
    }
}
