/*
 * Claims a traveler book achievement reward by posting an item id and a count; the reply is read
 * as ItemRewardModel.
 */
using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Models;
using UnityEngine;

namespace Drarivan.Models.Apis
{
    /// <summary>
    /// 旅人報酬取得
    /// </summary>
    [EntryPoint("/user-travel-nya-book-item-achievement/reward")]
    public class RewardTravelerBookAchievement : Api<ItemRewardModel>
    {
        [PostParam("itemId")]
        protected int m_itemId;
        [PostParam("itemCount")]
        protected int m_itemCount;

        public RewardTravelerBookAchievement() { }

        public RewardTravelerBookAchievement(ItemList item, int itemCount)
        {
            // The ItemList value is turned into an id through the game's item parameters. An item
            // with no parameter entry is posted as 0, and itemCount is passed through unchanged.
            var itemData = GameController.GetItemParam(item);
            m_itemId = itemData == null ? 0 : itemData.ObjectId;
            m_itemCount = itemCount;
        }
    }
}
