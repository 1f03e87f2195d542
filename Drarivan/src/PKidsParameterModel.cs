using System.Collections.Generic;

/// <summary>
/// Server values of the PKIDS coin event; IsEnable decides whether PKidsSettings reads them or the
/// built-in defaults.
/// </summary>
public class PKidsParameterModel
{
	private static bool m_IsEnable = false;
	public static bool IsEnable
	{
		get { return m_IsEnable; }
		set { m_IsEnable = value; }
	}

	/// <summary>
	/// 1 leaves the order coins as they are.
	/// </summary>
	public static float ORDER_PKIDSCOIN_RATE = 1f;

	public static List<DropPerItem> ORDER_PKIDSCOIN_TYPE_RATE = PKidsParameterBase.ORDER_PKIDSCOIN_TYPE_RATE;
}
