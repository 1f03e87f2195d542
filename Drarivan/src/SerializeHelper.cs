/*
 * Saves an object into PlayerPrefs as BinaryFormatter bytes encoded in Base64, and reads it back
 * from the same key. Deserialize attaches a RestrictedBinder built from the requested type T.
 * Every type named in the stored data is resolved through BindToType and must pass IsAllowed
 * before it is created. A missing key returns default(T); data naming a rejected or unresolvable
 * type throws SerializationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SerializeHelper
{
    public static void Serialize<T>(string prefKey, T serializableObject)
    {
        MemoryStream memoryStream = new MemoryStream();
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        binaryFormatter.Serialize(memoryStream, serializableObject);    //バイナリに変換
        string saveData = Convert.ToBase64String(memoryStream.ToArray()); //バイナリを文字列に
        PlayerPrefs.SetString(prefKey, saveData);
    }

    public static T Deserialize<T>(string prefKey)
    {
        if (!PlayerPrefs.HasKey(prefKey)) return default(T);
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        binaryFormatter.Binder = new RestrictedBinder(typeof(T));
        string saveData = PlayerPrefs.GetString(prefKey); //保存データを文字列として取得
        MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(saveData)); //取得した文字列からバイナリデータに
        // The cast throws InvalidCastException if the stored root object is not a T.
        T target = (T)binaryFormatter.Deserialize(memoryStream); //バイナリデータを自分で取得した構造体に変換
        return target;
    }

    //想定した型のアセンブリの型と、基本型・ジェネリックコレクション以外の型は復元しない
    private sealed class RestrictedBinder : SerializationBinder
    {
        private readonly List<Assembly> m_AllowedAssemblies = new List<Assembly>();
        private readonly List<Type> m_AllowedTypes = new List<Type>();

        /// <summary>
        /// The core library assembly is always allowed; then come the root type's own assembly and
        /// those of its element and generic argument types.
        /// </summary>
        public RestrictedBinder(Type rootType)
        {
            m_AllowedAssemblies.Add(typeof(object).Assembly);
            AddAssemblies(rootType);
        }

        /// <summary>
        /// Walks the type recursively; for example, for List&lt;MyData&gt; it records
        /// List&lt;MyData&gt; and MyData as allowed types and adds MyData's assembly. The Contains
        /// checks keep both lists free of duplicates.
        /// </summary>
        private void AddAssemblies(Type type)
        {
            if (type == null) return;
            if (!m_AllowedTypes.Contains(type))
                m_AllowedTypes.Add(type);
            if (!m_AllowedAssemblies.Contains(type.Assembly))
                m_AllowedAssemblies.Add(type.Assembly);
            if (type.IsArray)
                AddAssemblies(type.GetElementType());
            if (type.IsGenericType)
            {
                foreach (Type argument in type.GetGenericArguments())
                    AddAssemblies(argument);
            }
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType returns null when the name cannot be resolved, and that case is
            // rejected the same way as a disallowed type.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
                throw new SerializationException("Type not allowed: " + typeName);
            return type;
        }

        private bool IsAllowed(Type type)
        {
            if (type.IsArray) return IsAllowed(type.GetElementType());
            if (typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.IsGenericType)
            {
                foreach (Type argument in type.GetGenericArguments())
                    if (!IsAllowed(argument)) return false;
            }
            // A type from any other assembly is judged only by its assembly, so every type in an
            // allowed assembly passes, not just T itself.
            if (type.Assembly != typeof(object).Assembly)
                return m_AllowedAssemblies.Contains(type.Assembly);
            if (m_AllowedTypes.Contains(type)) return true;
            if (type.IsPrimitive || type.IsEnum || type == typeof(object) || type == typeof(string) ||
                type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
                return true;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) return true;
            // Remaining core library types pass only if they are in System.Collections.Generic,
            // such as List<> or Dictionary<,>. Their generic arguments were already checked above.
            return type.Namespace == "System.Collections.Generic";
        }
    }
}
