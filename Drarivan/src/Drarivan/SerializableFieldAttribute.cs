using System;

namespace Drarivan
{
	/// <summary>
	/// Gives a field its JSON key for JSONSerializer; a non-public field is read and written only
	/// with this tag.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializableFieldAttribute : Attribute, IHasDescriptionAttribute
	{
		protected string m_fieldName;
		protected string m_description;

		public SerializableFieldAttribute(string fieldName)
			: this(fieldName, string.Empty)
		{
		}

		public SerializableFieldAttribute(string fieldName, string description)
		{
			m_fieldName = fieldName;
			m_description = description;
		}

		public string fieldName { get { return m_fieldName; } }

		public string description { get { return m_description; } }

		/// <summary>
		/// The key is the same for every field type.
		/// </summary>
		public string GetFieldName(Type fieldType)
		{
			return m_fieldName;
		}
	}
}
