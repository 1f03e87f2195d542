/*
 * Drives a customer cat eating at a second-facility shop. DecopartsRoutine runs as a coroutine:
 * the customer runs to the shop's coordinate plus a side offset, walks to the entry point, and
 * sits. It eats for 5–10 seconds unless an abort is requested, then stands, walks back and goes to
 * Customer_CruiseShipIn through ShipGo. Every routine point is an offset from the shop's local
 * position. OnDecopartsMoving ends the visit where the cat stands and sends it to the ship.
 * OnFinished hands the routine's seat mask back to the shop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Customer_EatSecondFacilityShop : CharacterState_DecopartsBase
{
    SecondFacilityShop.RoutineParam m_RoutineParam;
    SecondFacilityShop m_Shop;

    public CharacterState_Decoparts_Customer_EatSecondFacilityShop(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Customer_EatSecondFacilityShop)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null && m_RoutineParam != null)
        {
            var shop = decoparts as SecondFacilityShop;
            // The shop gets useMask whenever the state ends, whether the meal finished or was cut
            // short.
            shop.Finish(m_RoutineParam.useMask);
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
        SetPosition(GetPosition());

        if (RequestingAbort())
        {
            Exit();
        }
        else
        {
            Exit();
        }

        // Restores the shadow that was hidden while the cat sat, then starts the return to the
        // ship.
        RestoreShadow();
        ShipGo();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_RoutineParam = (SecondFacilityShop.RoutineParam)param_;

        m_Shop = decoparts as SecondFacilityShop;

        var basePosition = decoparts.transform.localPosition;
        var fromPosition = basePosition + m_RoutineParam.entryPoint;
        var toPosition = basePosition + m_RoutineParam.sitPoint;
        var lookPosition = basePosition + m_RoutineParam.lookPoint;
        var customer = character as Customer;
        if (decoparts == null || customer == null)
        {
            // Without a shop or a Customer, the cat goes straight to the ship state with no param.
            ChangeState(CharacterState.Customer_CruiseShipIn, null);
            yield break;
        }

        // マップに侵入.
        GotoCustomerRunning(objManager.m_Coord + GetHosei(), Customer.TapEnableFlag);
        yield return null;

        // 店の側に移動.
        GotoCustomerRunningLiner(fromPosition, Customer.TapEnableFlag);
        yield return null;

        // 影を隠す.
        HideShadow();

        // 座る前の中間地点を算出.
        var middlePosition = Vector3.Lerp(fromPosition, toPosition, m_RoutineParam.sitStartTiming);

        // 顔の方向を調整する.
        SetLookDirection(lookPosition);

        // 食材の向きを変更
        Transform trans = character.transform.FindChild("FacilityFood1");
        // Mirrors the held food's x when the cat faces left. For example, a local x of 0.2 becomes
        // -0.2. Facing right, it stays as it is.
        trans.localPosition = Vector3.Scale(trans.localPosition, new Vector3(Character.IsLeft(character.Direction) == false ? 1.0f : -1.0f, 1.0f, 1.0f));

        // z 座標の調整.
        var pos = character.transform.localPosition;
        // The cat takes the seat's depth before the sit animation, so it is drawn at the seat's z
        // from the start.
        pos.z = toPosition.z;
        SetPosition(pos);

        // 座る.
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, 0.4f);
        yield return null;

        // 座る姿勢の時に補正
        SetPosition(toPosition);
        SetLookDirection(lookPosition);

        // 食べているポーズをループ再生.
        animeManager.PlayLoop(CharaAnime.CustomerEatMiddle, false);

        // 食事（5-10秒間）.
        float eatingTime = Random.Range(5.0f, 10.0f);
        float time = 0.0f;
        // Accumulates frame time against the drawn duration. An abort request stops the meal
        // early, but the cat still stands up and walks out.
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

        // マップに侵入.
        GotoCustomerRunning(objManager.m_Coord + GetHosei(), Customer.TapEnableFlag);
        yield return null;

        // 船に帰る
        ShipGo();

        yield return null;
    }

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
        // Returns with the FACILITY_EAT_FOOD kind, heading for the position that
        // GetIsland2NearRoad gives.
        param.Position = comp.GetIsland2NearRoad();
        ChangeState(CharacterState.Customer_CruiseShipIn, param);
    }

    //左右反転設定のほけい
    private Vector2Int GetHosei()
    {
        // Gives (0,0) when the shop's turned flag differs from isSitPositionLeft and (1,1) when
        // they match. For example, an unturned shop with a right-hand seat gives (1,1).
        return m_Shop.IsTurned() != m_RoutineParam.isSitPositionLeft ? new Vector2Int(0, 0) : new Vector2Int(1, 1);
    }
}
