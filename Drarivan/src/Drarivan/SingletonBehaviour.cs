using UnityEngine;

namespace Drarivan
{
	/// <summary>
	/// Component that exists once. Instance finds it in the scene, or makes a lasting GameObject
	/// that holds it when no scene placed one.
	/// </summary>
	public abstract class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
	{
		private static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = (T)FindObjectOfType(typeof(T));
				}
				if (s_instance == null)
				{
					var go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					s_instance = go.AddComponent<T>();
				}
				return s_instance;
			}
		}
	}
}
