/// <summary>
/// A serializable model with one public boolean, deriving from BaseModel typed with itself.
/// </summary>
[System.Serializable]
public class SerialButtonEnabledModel : BaseModel<SerialButtonEnabledModel>
{
	public bool isEnabled;
}
