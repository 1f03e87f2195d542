/*
 * Reads a deserialized value tree: type checks, counts and typed getters for the current node,
 * plus Push, TryPush and Pop by dictionary key or list index.
 */
using System;

namespace Drarivan
{
	public interface IDeserializationRoot
	{
		bool isNull { get; }
		bool isString { get; }
		bool isNumber { get; }
		bool isList { get; }
		bool isDictionary { get; }

		int listCount { get; }
		int dictionaryCount { get; }

		string stringValue { get; }
		object rawValue { get; }

		int intValue { get; }
		long longValue { get; }

		float floatValue { get; }
		double doubleValue { get; }

		bool boolValue { get; }

		IDeserializationRoot Push(DicKey key);
		IDeserializationRoot Push(int key);

		void Pop();

		bool TryPush(DicKey key);

		bool ContainsKey(DicKey key);

		/// <summary>
		/// Dictionary iteration passes each entry's string key to the callback, while list
		/// iteration passes nothing.
		/// </summary>
		void EachDic(Action<string> callback);
		void EachList(Action callback);
	}
}
