using System;
using System.Collections.Generic;

/// <summary>
/// Saved amusement buildings, one "id,completed(1/0),buildStartTime" string each.
/// </summary>
[Serializable]
public class AmuseBuildingModel
{
    public List<string> data = new List<string>();
}
