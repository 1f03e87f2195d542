/*
 * A serializable holder for two string fields, island_1 and island_2.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class BackupIslandList
{
    public string island_1;
    public string island_2;
}
