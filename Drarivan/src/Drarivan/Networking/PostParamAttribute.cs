/*
 * Attribute naming a POST parameter; both constructors pass the name, and optionally a
 * description, straight to the base attribute.
 */
namespace Drarivan.Networking
{
    public class PostParamAttribute : SerializableFieldAttribute, IHasDescriptionAttribute
    {
        public PostParamAttribute(string name)
            : base(name)
        {
        }

        public PostParamAttribute(string name, string description)
            : base(name, description)
        {
        }

        /// <summary>
        /// Read-only view of the inherited fieldName.
        /// </summary>
        public string name
        {
            get
            {
                return fieldName;
            }
        }
    }
}
