/// <summary>
/// Runs the shared order tutorial with order id 0.
/// </summary>
public class Tutorial_Order3 : Tutorial_OrderBase
{
	protected override int _GetOrderId()
	{
		return 0;
	}
}
