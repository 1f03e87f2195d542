/// <summary>
/// Runs the shared order tutorial with order id 1.
/// </summary>
public class Tutorial_Order2 : Tutorial_OrderBase
{
	protected override int _GetOrderId()
	{
		return 1;
	}
}
