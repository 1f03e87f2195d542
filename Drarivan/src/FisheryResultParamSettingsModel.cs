/*
 * Holds one fishing result entry: an id, a name, a fish name, a float Rate and a Sea number. They
 * are set after the empty constructor or copied in by the five-argument one.
 */
using System.Collections.Generic;

#region ResultParam
public class FisheryResultParamSettingsModel
{
    public int Id;
    public string Name;
    public string FishName;
    public float Rate;
    public int Sea;

    public FisheryResultParamSettingsModel() { }

    public FisheryResultParamSettingsModel(int Id, string Name, string FishName, float Rate, int Sea)
    {
        this.Id = Id;
        this.Name = Name;
        this.FishName = FishName;
        this.Rate = Rate;
        this.Sea = Sea;
    }
}
#endregion




//////////////////////////////////////////////////////////////////////////////////////////////////
