/*
 * Serializable holder of a single public integer id.
 */
using System;

[Serializable]
public class FlowerBedSettingsServerModel
{
    public int id;

    /// <summary>
    /// Leaves id at zero.
    /// </summary>
    public FlowerBedSettingsServerModel() { }
    public FlowerBedSettingsServerModel(int id) { this.id = id; }
}
