/*
 * Helpers that fill an order's special present list. Each lot adds at most one entry, and only
 * while the list holds fewer than two, so the order of the calls decides which lot wins when room
 * runs out. Finalize runs last and puts in a placeholder entry when nothing was added.
 * ExchangePieceType turns a puzzle piece into the exchange piece once the player already holds
 * enough pieces to finish its puzzle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public static class OrderUtilCommon
{
    /// <summary>
    /// The lots stop adding once the list holds this many entries.
    /// </summary>
    private static readonly int PRESENT_MAX_NUM = 2;

    //　花壇お手入れの種配布
    public static void LotFlowerSeed(List<OrderShopModel.SpecialPresent> present)
    {
        // The checks run left to right, so the random draw happens only after the room and
        // tutorial checks pass.
        if (present.Count < PRESENT_MAX_NUM
            && TutorialController.IsTutorialEnd("LetsFlower")
            && UnityEngine.Random.value < FlowerBedSettings.ORDER_SEED_RATE)
        {
            var seed = FlowerBedSettingsUtil.I.LotOrderSeed();
            present.Add(new OrderShopModel.SpecialPresent { ItemId = (int)seed.Key, ItemCount = seed.Value });
        }
    }

    //　探検トークンバケツの配布
    public static void LotScoop(List<OrderShopModel.SpecialPresent> present)
    {
        if (FunctionController.I.IsFunctionUnlocked(FunctionType.EXPLORER)
            && present.Count < PRESENT_MAX_NUM
            && TutorialController.IsTutorialEnd("LetsExplorer")
            && UnityEngine.Random.value < ExplorerParameterSettings.ORDER_SCOOP_RATE)
        {
            var scoop = ExplorerParameterSettingsUtil.I.LotOrderScoop();
            present.Add(new OrderShopModel.SpecialPresent { ItemId = (int)scoop.Key, ItemCount = scoop.Value });
        }
    }

    // Presentが無かったらダミーデータを入れる

    public static void Finalize(List<OrderShopModel.SpecialPresent> present)
    {
        if (present.Count == 0)
        {
            // The placeholder has item -1 and count 0.
            present.Add(new OrderShopModel.SpecialPresent { ItemId = -1, ItemCount = 0 });
        }
    }

    // パズルのかけらを超えたら、交換する場合の処理
    public static ItemList ExchangePieceType(ItemList itemName)
    {
        ItemListParam.InnerClass itemInfo = GameController.GetItemParam(itemName);

        if (itemInfo != null && itemInfo.ShopType == ShopType.PUZZLE_PIECE)
        {
            PuzzleParam puzzleParam = GameController.sInstance.GetPuzzleParam();
            foreach (var param in puzzleParam.Params)
            {
                // With divCnt 12, holding 12 pieces gives the exchange piece, while holding 11
                // keeps the piece.
                if (param.pieceID == itemName && PlayerController.GetItemCount(itemName) >= param.divCnt)
                {
                    //交換対象
                    return ItemList.PUZZLE_EXCHANGE_PIECE;
                }
            }
        }

        // Items that are not pieces, and pieces still short of a full puzzle, come back unchanged.
        return itemName;
    }
}
