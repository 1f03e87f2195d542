/// <summary>
/// BaseModel subclass with no fields and an empty constructor.
/// </summary>
public class LogModel : BaseModel<LogModel>
{
	public LogModel()
	{
	}
}
