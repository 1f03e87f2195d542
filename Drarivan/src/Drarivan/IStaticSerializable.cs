/*
 * Lets a type fill itself from a deserialization root within a context.
 */
namespace Drarivan
{
	public interface IStaticSerializable
	{
		void Deserialize(SerializationContext ctx, IDeserializationRoot o);
	}
}
