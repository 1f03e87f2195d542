/*
 * Serializable entry holding one flag for whether a customer's receive limit has been reached.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class CustomerAchievementRank
{
    /// <summary>
    /// お客さんの受け取り上限有無
    /// </summary>
    public bool hasAccepted;
}
