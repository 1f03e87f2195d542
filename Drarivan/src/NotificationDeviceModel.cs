/// <summary>
/// BaseModel subclass declaring no members besides its empty constructor.
/// </summary>
public class NotificationDeviceModel : BaseModel<NotificationDeviceModel>
{
	public NotificationDeviceModel()
	{
	}
}
