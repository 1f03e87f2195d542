using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;

/// <summary>
/// 汎用的に使用できる拡張メソッドのクラス
/// </summary>
public static class CommonExtension
{
	/// <summary>
	/// オブジェクトのDeepCopyを行う
	/// </summary>
	/// <typeparam name="T">Tは復元する時にキャストする型</typeparam>
	/// <param name="item">シリアライズ可能なオブジェクト</param>
	public static T Clone<T>(this object item)
	{
		if (item != null)
		{
			// Round trips through binary serialization, so item and every object it reaches must
			// be serializable.
			var formatter = new BinaryFormatter();
			var stream = new MemoryStream();
			formatter.Serialize(stream, item);
			stream.Seek(0, SeekOrigin.Begin);
			T result = (T)formatter.Deserialize(stream);
			stream.Close();
			return result;
		}
		// A null item gives default(T), which is null for reference types.
		return default(T);
	}

	/// <summary>
	/// x, y だけのVector2 (z を除いた平面上の距離に使う)
	/// </summary>
	public static Vector2 xy(this Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}
}
