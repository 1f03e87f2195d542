/*
 * Wait-line state for a customer on a shop; its routine does no movement or animation and ends
 * after a single yield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// お店の上で移動用
public class CharacterState_Decoparts_Customer_ShopWaitLine : CharacterState_DecopartsBase
{
    // コンストラクタ
    public CharacterState_Decoparts_Customer_ShopWaitLine(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_Customer_ShopWaitLine)
    {}


    // BGオブジェクトごとのアクション
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        yield return null;
    }
}
