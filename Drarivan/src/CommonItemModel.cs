/*
 * Pairs an item identifier with a count and holds no logic.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

public class CommonItemModel
{
    public ItemList itemID;
    public int cnt;
}
