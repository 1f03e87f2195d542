/*
 * Serializable holder of a bundle's name and version number, built on BaseModel.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

/// <summary> AssetBundle用ModelClass </summary>
[Serializable]
public class AssetBundleModel : BaseModel<AssetBundleModel>
{
    public string name;
    public int version;
}
