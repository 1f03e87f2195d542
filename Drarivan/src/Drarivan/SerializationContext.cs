namespace Drarivan
{
	/// <summary>
	/// State shared by the IStaticSerializable models of one deserialization.
	/// </summary>
	public class SerializationContext
	{
	}
}
