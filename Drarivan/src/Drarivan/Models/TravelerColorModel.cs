/*
 * A traveler color read from JSON: an id and a hex code turned into a Unity Color.
 */
namespace Drarivan.Models
{
	/// <summary>
	/// 旅人カラーモデル
	/// </summary>
	public class TravelerColorModel
	{
		[SerializableField("id", "カラーID")]
		protected int m_id;

		public int id { get { return m_id; } }

		[SerializableField("colorCode", "カラー")]
		protected string m_travelerColorCode;

		public UnityEngine.Color travelerColor
		{
			get
			{
				UnityEngine.Color color;
				// The code is stored without '#'; a null or malformed code falls back to a fixed
				// color.
				if (!UnityEngine.ColorUtility.TryParseHtmlString("#" + m_travelerColorCode, out color))
				{
					color = new UnityEngine.Color(1.0f, (254.0f / 255.0f), (169.0f / 255.0f));
				}

				// Alpha is set after either branch, so the color is always opaque.
				color.a = 1.0f;

				return color;
			}
		}

		public TravelerColorModel() { }
	}
}
