/*
 * Read-only record of a user's island. userId, name and likeCount are filled through
 * SerializableField keys and exposed only through getters.
 */
using Drarivan;

namespace Drarivan.Models
{
	public class IslandMin
	{
		[SerializableField("userId", "ユーザーID ")]
		protected int m_userId;

		[SerializableField("name", "島の名前")]
		protected string m_name;

		[SerializableField("likeCount", "イイにゃの数")]
		protected long m_likeCount;

		public int userId
		{
			get
			{
				return m_userId;
			}
		}

		public string name
		{
			get
			{
				return m_name;
			}
		}

		public long likeCount
		{
			get
			{
				return m_likeCount;
			}
		}
	}
}
