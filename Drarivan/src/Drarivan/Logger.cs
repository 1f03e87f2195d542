using UnityEngine;

namespace Drarivan
{
	/// <summary>
	/// Writes to the Unity log with the tag of its owner in front, for example "[api] ...".
	/// </summary>
	public class Logger
	{
		private readonly string m_tag;

		public Logger(string tag)
		{
			m_tag = tag;
		}

		public void Error(string message)
		{
			Debug.LogError("[" + m_tag + "] " + message);
		}
	}
}
