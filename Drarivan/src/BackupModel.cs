/*
 * A serializable response model that adds a single string field, seed, to the BaseModel fields.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class BackupModel : BaseModel<BackupModel>
{
    public string seed;
}
