/// <summary>
/// Runs Tutorial_OrderBase with _GetOrderId giving 5.
/// </summary>
public class Tutorial_Order_ID1 : Tutorial_OrderBase
{
	protected override int _GetOrderId()
	{
		return 5;
	}
}
