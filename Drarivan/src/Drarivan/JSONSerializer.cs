/*
 * Converts object graphs to JSON text and back by reflection. Hand-written writers and readers for
 * strings, numbers, bools, Unity vector and colour types, int, long and byte lists, int arrays and
 * DateTime sit in two type-keyed tables that the static constructor fills. Serialize walks a value
 * from its declared type through _Serialize, which falls back to enums, arrays, one- or
 * two-argument generics and field-by-field objects; fields holding a registered subclass also get
 * a "type" key taken from the attribute maps that GenerateSuperClassMappingCache builds.
 * Deserialize and TryDeserialize both build those maps first and then walk a Reader cursor over
 * the text. Deserialize logs failures and returns default, while TryDeserialize throws and also
 * throws when the text ends inside a container. Both directions name fields through _GetFieldName,
 * so written keys and read keys match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System.Text;
using System.Globalization;

namespace Drarivan
{
    /// <summary>
    /// All state here is static and shared by every call: the two delegate tables, the two subclass
    /// maps and the per-type field cache. Nothing is cleared once it has been filled.
    /// </summary>
    public static class JSONSerializer
    {
        /// <summary>
        /// Non-public instance fields are included so that private fields carrying
        /// SerializableFieldAttribute can be found. Static fields are never read or written.
        /// </summary>
        const BindingFlags fieldBindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// One entry per class marked with SuperClass. It holds the concrete types a JSON "type"
        /// string can select, plus a fallback type to create when the string is not recognised.
        /// </summary>
        class SubclassInfo
        {
            /// <summary>
            /// Copied from the SuperClass attribute. The reader creates this type when the "type"
            /// value matches no registered subclass.
            /// </summary>
            public Type nothingType;
            public Dictionary<string, Type> subclasses;// nothing を除くの enum 型文字列から実際の class type
        }

        /// <summary>
        /// Appends the JSON text for one boxed value to sb. Entries in fixedSerializeType have this
        /// shape.
        /// </summary>
        delegate void SerializeDelegate(object obj, StringBuilder sb);

        /// <summary>
        /// The backslash is used when writing short escapes and when detecting escapes while
        /// reading or skipping strings.
        /// </summary>
        const char escape = '\\';

        //super(abstract) class と subclass の相互変換 info
        //型名生成やシリアライズなどに
        static Dictionary<Type, SubclassInfo> s_superAndSubClassMapping = null;

        //subclass の type と TypeElement(enum 型名) info
        //シリアライズに
        static Dictionary<Type, String> s_subclassToTypeElement = null;

        /// <summary>
        /// Keyed by exact Type. _Serialize checks this table before enums, arrays and generics, so
        /// a listed type always uses its own writer. For example, List&lt;int&gt; never reaches the
        /// reflective list path.
        /// </summary>
        private static readonly Dictionary<System.Type, SerializeDelegate> fixedSerializeType = new Dictionary<System.Type, SerializeDelegate>();
        /// <summary>
        /// The reading counterpart, checked by _Deserialize and _TryDeserialize before they look at
        /// the first character. Hashtable has a writer in the other table but no entry here.
        /// </summary>
        private static readonly Dictionary<System.Type, DeserializeDelegate> fixedDeserializeType = new Dictionary<System.Type, DeserializeDelegate>();

        /// <summary>
        /// Indexed by character code 0 to 127. A slot holds the letter written after a backslash,
        /// and '\0' means the character has no short escape.
        /// </summary>
        static readonly char[] encodeTable = new char[128];
        /// <summary>
        /// Maps an escape letter back to its character for ReadString. It is built by inverting
        /// encodeTable below.
        /// </summary>
        static readonly char[] decodeTable = new char[128];

        /// <summary>
        /// Runs once before the first use of the class, so both delegate tables and both escape
        /// tables are ready before any Serialize or Deserialize call.
        /// </summary>
        static JSONSerializer()
        {
            fixedSerializeType.Add(typeof(string), StringSerialize);
            // float, short, int, long and double all share DefaultSerialize, which formats with
            // the invariant culture. For example, 1.5f is written as "1.5" even under a locale
            // that uses a decimal comma.
            fixedSerializeType.Add(typeof(float), DefaultSerialize);
            fixedSerializeType.Add(typeof(short), DefaultSerialize);
            fixedSerializeType.Add(typeof(int), DefaultSerialize);
            fixedSerializeType.Add(typeof(long), DefaultSerialize);
            // Written as true or false without quotes, matching what BoolDeserialize checks.
            fixedSerializeType.Add(typeof(bool), ToLowerSerialize);
            // The Unity structs are written as plain number arrays in a fixed component order that
            // their readers follow.
            fixedSerializeType.Add(typeof(Vector2Int), Vector2IntSerialize);
            fixedSerializeType.Add(typeof(Vector2), Vector2Serialize);
            fixedSerializeType.Add(typeof(Vector3), Vector3Serialize);
            fixedSerializeType.Add(typeof(Vector4), Vector4Serialize);
            fixedSerializeType.Add(typeof(Quaternion), QuaternionSerialize);
            fixedSerializeType.Add(typeof(Color), ColorSerialize);
            fixedSerializeType.Add(typeof(Rect), RectSerialize);
            // Only these exact list and array types use the fast writers. Other element types,
            // such as List<short>, go through the reflective generic path.
            fixedSerializeType.Add(typeof(List<int>), IntListSerialize);
            fixedSerializeType.Add(typeof(List<byte>), ByteListSerialize);
            fixedSerializeType.Add(typeof(List<long>), LongListSerialize);
            fixedSerializeType.Add(typeof(int[]), IntArraySerialize);
            fixedSerializeType.Add(typeof(double), DefaultSerialize);
            fixedSerializeType.Add(typeof(Hashtable), HashtableSerialize);
            fixedSerializeType.Add(typeof(System.DateTime), DateTimeSerialize);

            // Every writer above except Hashtable has a reader with the same key.
            fixedDeserializeType.Add(typeof(string), StringDeserialize);
            fixedDeserializeType.Add(typeof(float), SingleDeserialize);
            fixedDeserializeType.Add(typeof(short), Int16Deserialize);
            fixedDeserializeType.Add(typeof(int), Int32Deserialize);
            fixedDeserializeType.Add(typeof(long), Int64Deserialize);
            fixedDeserializeType.Add(typeof(bool), BoolDeserialize);
            fixedDeserializeType.Add(typeof(Vector2Int), Vector2IntDeserialize);
            fixedDeserializeType.Add(typeof(Vector2), Vector2Deserialize);
            fixedDeserializeType.Add(typeof(Vector3), Vector3Deserialize);
            fixedDeserializeType.Add(typeof(Vector4), Vector4Deserialize);
            fixedDeserializeType.Add(typeof(Quaternion), QuaternionDeserialize);
            fixedDeserializeType.Add(typeof(Color), ColorDeserialize);
            fixedDeserializeType.Add(typeof(Rect), RectDeserialize);
            fixedDeserializeType.Add(typeof(List<int>), IntListDeserialize);
            fixedDeserializeType.Add(typeof(List<byte>), ByteListDeserialize);
            fixedDeserializeType.Add(typeof(List<long>), LongListDeserialize);
            fixedDeserializeType.Add(typeof(int[]), IntArrayDeserialize);
            fixedDeserializeType.Add(typeof(double), DoubleDeserialize);
            fixedDeserializeType.Add(typeof(System.DateTime), DateTimeDeserialize);

            encodeTable['"'] = '"';
            encodeTable[escape] = escape;
            encodeTable['/'] = '/';
            encodeTable['\b'] = 'b';
            encodeTable['\f'] = 'f';
            encodeTable['\n'] = 'n';
            encodeTable['\r'] = 'r';
            encodeTable['\t'] = 't';

            // Inverts encodeTable so an escape letter maps back to its character, for example 'n'
            // to '\n' and 't' to '\t'. Slots with no entry hold '\0', so their inverse all lands
            // on decodeTable['\0'].
            for (var i = 0; i < encodeTable.Length; ++i)
            {
                decodeTable[encodeTable[i]] = (char)i;
            }
        }

        /// <summary>
        /// Scans the attributes once and fills s_superAndSubClassMapping and
        /// s_subclassToTypeElement. Serialize, Deserialize and TryDeserialize call it first,
        /// because _Serialize and the object readers use both maps without a null check.
        /// </summary>
        public static void GenerateSuperClassMappingCache()
        {
            // Builds the maps only once. Later calls return at once, so types loaded after the
            // first call are not scanned.
            if (s_superAndSubClassMapping != null)
            {
                return;
            }

            // Each type marked with SuperClass, kept together with its attribute so that
            // nothingType can be read later.
            var superMap = new List<KeyValuePair<Type, SuperClass>>();
            // Maps the enum type named in a SuperClass attribute to that super class. If two super
            // classes name the same enum, the later one in scan order replaces the earlier one.
            Dictionary<Type, Type> enumToSuperMapping = new Dictionary<Type, Type>();

            //get enumType->subclass type mapping
            Dictionary<Type, List<KeyValuePair<string, Type>>> enumToSubMapping = new Dictionary<Type, List<KeyValuePair<string, Type>>>();

            // Only the assembly that contains this serializer is scanned, so attributed types that
            // live in other assemblies are never mapped.
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes())
            {
                // Passing false skips inherited attributes, so a subclass does not pick up its
                // base class's SuperClass attribute through inheritance.
                foreach (var attr in type.GetCustomAttributes(false))
                {
                    if (attr is SuperClass)
                    {
                        var superClass = (SuperClass)attr;
                        superMap.Add(new KeyValuePair<Type, SuperClass>(type, (SuperClass)attr));
                        enumToSuperMapping[superClass.enumType] = type;
                        // Only the first SuperClass or SubClass attribute on a type is used. A
                        // type cannot be both a super class and a subclass here.
                        break;
                    }
                    else if (attr is SubClass)
                    {
                        var subClass = (SubClass)attr;
                        var enumValue = subClass.enumValue;
                        // The runtime type of the enum value groups subclasses. All subclasses
                        // tagged with values of one enum belong to the super class registered for
                        // that enum.
                        var enumType = enumValue.GetType();
                        List<KeyValuePair<string, Type>> subTypes = null;
                        if (!enumToSubMapping.TryGetValue(enumType, out subTypes))
                        {
                            enumToSubMapping[enumType] = subTypes = new List<KeyValuePair<string, Type>>();
                        }

                        // ToString on the enum value gives its name. For example, a value named
                        // Fire is stored as "Fire", and that exact string is later written and
                        // matched as the "type" value.
                        subTypes.Add(new KeyValuePair<string, Type>(enumValue.ToString(), type));
                        break;
                    }
                }
            }

            // The field is set before it is filled. This is what the early return at the top of
            // the method tests.
            var mapping = s_superAndSubClassMapping = new Dictionary<Type, SubclassInfo>();

            // Maps a concrete subclass to its enum name. _Serialize looks here to decide whether
            // to write a "type" key.
            var subToEnumElem = s_subclassToTypeElement = new Dictionary<Type, string>();

            //create mapping
            foreach (var pair in superMap)
            {
                var superClass = pair.Value;
                var subInfo = new SubclassInfo();
                subInfo.nothingType = superClass.nothingType;
                subInfo.subclasses = new Dictionary<string, Type>();
                mapping[pair.Key] = subInfo;
            }

            foreach (var pair in enumToSubMapping)
            {
                var enumType = pair.Key;
                var enumSubs = pair.Value;
                Type superType;
                enumToSuperMapping.TryGetValue(enumType, out superType);

                // Every enum used by a SubClass attribute needs a matching SuperClass for that
                // enum type. Without one, superType stays null and this lookup throws.
                var subInfo = mapping[superType];
                foreach (var elem in enumSubs)
                {
                    var subEnumValue = elem.Key;
                    var subType = elem.Value;
                    // If two subclasses use the same enum name, the later one replaces the earlier
                    // one in subclasses, although both still map to that name in subToEnumElem.
                    subInfo.subclasses[subEnumValue] = subType;
                    subToEnumElem[subType] = subEnumValue;
                }
            }
        }

        /// <summary>
        /// Used for numbers. The invariant culture keeps '.' as the decimal separator, which
        /// SingleDeserialize and DoubleDeserialize also expect.
        /// </summary>
        static void DefaultSerialize(object obj, StringBuilder sb)
        {
            sb.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes obj.ToString() between quotes with JSON escapes. For example, the text a"b
        /// followed by a newline becomes "a\"b\n": 'a' and 'b' pass through, while '"' and the
        /// newline take their encodeTable letters after a backslash.
        /// </summary>
        static void StringSerialize(object obj, StringBuilder sb)
        {
            sb.Append('\"');

            var str = obj.ToString();
            for (int i = 0; i < str.Length; ++i)
            {
                var c = str[i];
                // Passes through everything from ' ' upward except '"' (0x22) and '\' (0x5C). That
                // includes '/', which therefore is written as is even though encodeTable has an
                // entry for it.
                if (c >= ' ' && c <= '!' || (c >= '#' && c <= '[') || c >= ']')
                {
                    sb.Append(c);
                }
                else if (c >= '\0' && c < encodeTable.Length && encodeTable[c] != '\0')
                {
                    sb.Append(escape);
                    sb.Append(encodeTable[c]);
                }
                else
                {
                    sb.Append(string.Format("\\u{0,4:X4}", (int)c));
                }
            }

            sb.Append('\"');
        }

        // 値を文字列に変換(小文字)
        static void ToLowerSerialize(object obj, StringBuilder sb)
        {
            // bool.ToString gives "True", so this lowers it to the JSON literal "true".
            sb.Append(obj.ToString().ToLower());
        }

        // Vector2をJSON化
        static void Vector2Serialize(object obj, StringBuilder sb)
        {
            // Written as [x,y] using the invariant culture. For example, (1.5, -2) becomes
            // [1.5,-2].
            var v = (Vector2)obj;
            sb.Append('[');
            sb.Append(v.x.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.y.ToString(CultureInfo.InvariantCulture));
            sb.Append(']');
        }

        static void Vector2IntSerialize(object obj, StringBuilder sb)
        {
            // Integer components are appended directly, so the output holds no decimal point and
            // Vector2IntDeserialize parses it with int.Parse.
            var v = (Vector2Int)obj;
            sb.Append('[');
            sb.Append(v.x);
            sb.Append(',');
            sb.Append(v.y);
            sb.Append(']');
        }

        // Vector3をJSON化
        static void Vector3Serialize(object obj, StringBuilder sb)
        {
            // Written as [x,y,z]. Vector3Deserialize reads the three numbers back in the same
            // order.
            var v = (Vector3)obj;
            sb.Append('[');
            sb.Append(v.x.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.y.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.z.ToString(CultureInfo.InvariantCulture));
            sb.Append(']');
        }

        // Vector4をJSON化
        static void Vector4Serialize(object obj, StringBuilder sb)
        {
            // Written as [x,y,z,w]. Vector4Deserialize reads the four numbers back in the same
            // order.
            var v = (Vector4)obj;
            sb.Append('[');
            sb.Append(v.x.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.y.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.z.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.w.ToString(CultureInfo.InvariantCulture));
            sb.Append(']');
        }

        // Quaternionデータをjson化する (4要素)
        static void QuaternionSerialize(object obj, StringBuilder sb)
        {
            // The component order is x, y, z, w, the same order the Quaternion constructor takes
            // in QuaternionDeserialize.
            var v = (Quaternion)obj;
            sb.Append('[');
            sb.Append(v.x.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.y.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.z.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.w.ToString(CultureInfo.InvariantCulture));
            sb.Append(']');
        }

        // ColorデータをJSON化する (4要素)
        static void ColorSerialize(object obj, StringBuilder sb)
        {
            // The channel order is r, g, b, a, matching the Color constructor used in
            // ColorDeserialize.
            var v = (Color)obj;
            sb.Append('[');
            sb.Append(v.r.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.g.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.b.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.a.ToString(CultureInfo.InvariantCulture));
            sb.Append(']');
        }

        // Rectデータをシリアル化する (4要素)
        static void RectSerialize(object obj, StringBuilder sb)
        {
            // Written as position then size, [x,y,width,height], which is the argument order of
            // the Rect constructor in RectDeserialize.
            var v = (Rect)obj;
            sb.Append('[');
            sb.Append(v.x.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.y.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.width.ToString(CultureInfo.InvariantCulture));
            sb.Append(',');
            sb.Append(v.height.ToString(CultureInfo.InvariantCulture));
            sb.Append(']');
        }

        // Int32リストをJSON文字列に変換してStringBuilderに格納する
        static void IntListSerialize(object obj, StringBuilder sb)
        {
            // Written as [1,2,3] with no spaces. An empty list gives [], which ReadIntList turns
            // back into an empty list. A null list never gets here, because _Serialize writes null
            // first.
            var list = (List<int>)obj;
            sb.Append('[');

            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (i > 0) sb.Append(',');
                    sb.Append(list[i]);
                }
            }


            sb.Append(']');
        }

        // Int64リストをJSON文字列に変換してStringBuilderに格納する
        static void LongListSerialize(object obj, StringBuilder sb)
        {
            // Same layout as IntListSerialize, with long elements. ReadLongList reads it back.
            var list = (List<long>)obj;
            sb.Append('[');

            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (i > 0) sb.Append(',');
                    sb.Append(list[i]);
                }
            }

            sb.Append(']');
        }

        // ByteリストをJSN文字列に変換してStringBuilderに格納する
        static void ByteListSerialize(object obj, StringBuilder sb)
        {
            // Bytes are written as decimal numbers in an array, not as an encoded string. For
            // example, {0, 255} becomes [0,255].
            var list = (List<byte>)obj;
            sb.Append('[');

            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (i > 0) sb.Append(',');
                    sb.Append(list[i]);
                }
            }

            sb.Append(']');
        }

        // Int32配列をJSON文字列に変換してStringBuilderに格納する
        static void IntArraySerialize(object obj, StringBuilder sb)
        {
            // Uses the same text form as List<int>, so IntArrayDeserialize can reuse ReadIntList
            // and then convert the result to an array.
            var list = (int[])obj;
            sb.Append('[');

            if (list.Length > 0)
            {
                for (int i = 0; i < list.Length; ++i)
                {
                    if (i > 0) sb.Append(',');
                    sb.Append(list[i]);
                }
            }

            sb.Append(']');
        }

        // DateTimeをUNIX時間に変換してシリアライズ化
        static void DateTimeSerialize(object obj, StringBuilder sb)
        {
            // The date is written as a bare integer from DateTimeUtil.ToUnixTimeStamp.
            // DateTimeDeserialize parses it as a long and passes it to
            // DateTimeUtil.FromUnixTimeStamp.
            var unixTime = DateTimeUtil.ToUnixTimeStamp((System.DateTime)obj);
            sb.Append(unixTime.ToString());
        }

        static void HashtableSerialize(object obj, StringBuilder sb)
        {
            // Written as a JSON object whose pairs follow the Hashtable's own enumeration order.
            var hash = (Hashtable)obj;
            sb.Append('{');

            if (hash.Count > 0)
            {
                var count = 0;
                foreach (DictionaryEntry elem in hash)
                {
                    if (count++ > 0) sb.Append(',');
                    // Keys are always written as quoted strings via ToString. Values are written
                    // using their runtime type.
                    StringSerialize(elem.Key, sb);
                    sb.Append(':');

                    var o = elem.Value;
                    if (o != null)
                    {
                        // Null values are written as the literal null, without a type lookup.
                        _Serialize(o.GetType(), o, sb);
                    }
                    else
                    {
                        sb.Append("null");
                    }
                }
            }

            sb.Append('}');
        }

        /// <summary>
        /// Writes any Array as a JSON array, separating elements with commas in index order.
        /// </summary>
        static void ArraySerialize(object obj, StringBuilder sb)
        {
            var array = (Array)obj;
            sb.Append('[');
            var Count = array.Length;
            if (Count > 0)
            {
                // The element type comes from the first element, so the first element must be
                // non-null, and every element is written as that type.
                var type = array.GetValue(0).GetType();
                for (int i = 0; i < Count; ++i)
                {
                    if (i > 0) sb.Append(',');
                    _Serialize(type, array.GetValue(i), sb);
                }
            }

            sb.Append(']');
        }

        // データ構造をシリアライズして文字列を取得する
        public static string Serialize<T>(T obj)
        {
            // Must run before _Serialize, which reads s_subclassToTypeElement and
            // s_superAndSubClassMapping directly.
            GenerateSuperClassMappingCache();

            var sb = new StringBuilder();
            // typeof(T) picks the writer for the top-level value, so the caller's static type
            // decides the format, not the runtime type of obj.
            _Serialize(typeof(T), obj, sb);
            return sb.ToString();
        }

        // データ構造をシリアライズして文字列を取得する
        static void _Serialize(Type type, object obj, StringBuilder sb)
        {
            // Null is handled before any lookup, so a null of any type, including a string or
            // list, is written as null.
            if (obj == null)
            {
                sb.Append("null");
                return;
            }

            SerializeDelegate del;
            // An exact type match takes priority over every structural check below.
            if (fixedSerializeType.TryGetValue(type, out del))
            {
                del.Invoke(obj, sb);
            }
            else if (type.IsEnum)
            {
                // Enums are written as their quoted name, for example "Fire", and read back with
                // Enum.Parse.
                StringSerialize(obj, sb);
            }
            else if (type.IsArray)
            {
                // Arrays without a fixed writer are walked element by element. Each element uses
                // the declared element type, and null elements are written as null.
                var array = (Array)obj;
                sb.Append('[');
                var Count = array.Length;
                if (Count > 0)
                {
                    var elementType = type.GetElementType();
                    for (int i = 0; i < Count; ++i)
                    {
                        if (i > 0) sb.Append(',');
                        _Serialize(elementType, array.GetValue(i), sb);
                    }
                }
                sb.Append(']');
            }
            else if (type.IsGenericType)
            {
                // The number of generic arguments is the only test here. One argument is treated
                // as a list and two as a dictionary.
                var types = type.GetGenericArguments();
                if (types.Length == 1) //List<>
                {
                    var valueType = types[0];

                    // The list type is rebuilt from the element type so its Count and Item
                    // properties can be fetched by reflection.
                    var listType = typeof(List<>).MakeGenericType(valueType);

                    // Any one-argument generic is read through List<T>'s Count and indexer, so the
                    // object must be a List<T> at runtime.
                    var Count = (int)listType.GetProperty("Count").GetValue(obj, null);
                    sb.Append('[');
                    if (Count > 0)
                    {
                        var item = listType.GetProperty("Item");
                        for (int i = 0; i < Count; ++i)
                        {
                            if (i > 0) sb.Append(',');
                            // Item is List<T>'s indexer. Each element is read by index and written
                            // with the declared element type.
                            _Serialize(valueType, item.GetValue(obj, new object[] { i }), sb);
                        }
                    }

                    sb.Append(']');
                }
                else if (types.Length == 2) // Dictionary<,>
                {
                    // Written as a JSON object. The dictionary's own enumerator is fetched by
                    // reflection and driven through IEnumerator.
                    var keyType = types[0];
                    var valueType = types[1];
                    var baseDictType = typeof(Dictionary<,>);
                    var dictType = baseDictType.MakeGenericType(keyType, valueType);
                    // The enumerator is kept as one object, and MoveNext and Current are called on
                    // that same object.
                    var enumerator = dictType.GetMethod("GetEnumerator").Invoke(obj, null);
                    var base_enumerator = typeof(IEnumerator);
                    var moveNext = base_enumerator.GetMethod("MoveNext");
                    var current = base_enumerator.GetProperty("Current");

                    var baseKvType = typeof(KeyValuePair<,>);
                    var kvType = baseKvType.MakeGenericType(keyType, valueType);
                    var Key = kvType.GetProperty("Key");
                    var Value = kvType.GetProperty("Value");

                    var reset = typeof(IEnumerator).GetMethod("Reset");
                    // Resets before the walk. Pairs are then written in the dictionary's
                    // enumeration order as "key":value.
                    reset.Invoke(enumerator, null);

                    bool isFirst = true;
                    sb.Append('{');
                    // Writes a comma before every pair except the first, so the output is
                    // {"a":1,"b":2} with no trailing comma.
                    while ((bool)moveNext.Invoke(enumerator, null))
                    {
                        if (isFirst == false)
                            sb.Append(',');
                        else
                            isFirst = false;

                        var pair = current.GetValue(enumerator, null);
                        // Keys go through the normal serializer, so string keys are quoted and
                        // number keys are written bare.
                        _Serialize(keyType, Key.GetValue(pair, null), sb);
                        sb.Append(':');
                        _Serialize(valueType, Value.GetValue(pair, null), sb);
                    }
                    sb.Append('}');
                }
                else
                {
                    // Generic types with three or more arguments are written as an empty object.
                    sb.Append("{}");
                }
            }
            else
            {
                // Every remaining type is written field by field as a JSON object.
                sb.Append('{');

                bool isFirst = true;

                {
                    //特殊な手法で Serialize。常に引数が subclass。常に typeElement を書き込み
                    String enumType;
                    // Only types registered as subclasses get a "type" key, and it is written
                    // before every field. The reader depends on that order to pick the concrete
                    // class before filling any field.
                    if (s_subclassToTypeElement.TryGetValue(type, out enumType))
                    {
                        sb.Append("\"type\":\"");
                        sb.Append(enumType);
                        sb.Append("\"");
                        isFirst = false;
                    }
                }

                // Fields are written in the order GetFields returns them. The reader matches by
                // name, so field order in the text does not affect reading.
                foreach (var field in type.GetFields(fieldBindingFlags))
                {
                    // A null name means the field is not serialized. This is the same rule
                    // _GetFieldsCache uses when reading.
                    var fieldName = _GetFieldName(field);
                    if (fieldName == null)
                    {
                        continue;
                    }

                    // isFirst is already false when a "type" key was written, so the first field
                    // then gets a leading comma.
                    if (!isFirst)
                    {
                        sb.Append(",\"");
                    }
                    else
                    {
                        isFirst = false;
                        sb.Append('\"');
                    }

                    sb.Append(fieldName);
                    sb.Append("\":");
                    var value = field.GetValue(obj);
                    // If the field's declared type is a registered super class and the value is
                    // not null, the runtime type is used instead. For example, a super-class field
                    // holding a subclass tagged Fire is written as {"type":"Fire",...} with that
                    // subclass's fields. Otherwise the declared field type is used.
                    _Serialize(value != null && s_superAndSubClassMapping.ContainsKey(field.FieldType) ? value.GetType() : field.FieldType, value, sb);
                }
                sb.Append('}');
            }
        }

        // フィールド名を取得する
        static string _GetFieldName(FieldInfo field)
        {
            // Only SerializableFieldAttribute is looked for. The name it returns is asked for with
            // the field's type.
            foreach (var attr in field.GetCustomAttributes(false))
            {
                if (attr is SerializableFieldAttribute)
                {
                    var sattr = (SerializableFieldAttribute)attr;
                    // An attribute-given name wins over the field name. Non-public fields without
                    // the attribute are never read or written.
                    return sattr.GetFieldName(field.FieldType);
                }
            }

            if (field.IsPublic)
            {
                return field.Name;
            }
            return null;
        }

        /// <summary>
        /// Reads one value starting at the reader's current position and returns it boxed, leaving
        /// the reader just after that value.
        /// </summary>
        delegate object DeserializeDelegate(Reader reader);

        // json => 文字列のデシリアライズ処理
        static object StringDeserialize(Reader reader)
        {
            // ReadString expects the reader to be on an opening quote, possibly after whitespace.
            return reader.ReadString();
        }

        // json => float のデシリアライズ処理
        static object SingleDeserialize(Reader reader)
        {
            // Parse uses the invariant culture, as does the serializer that wrote the value.
            // Text must therefore be read with the same number format it was written with.
            return Single.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
        }

        // json => double のデシリアライズ処理
        static object DoubleDeserialize(Reader reader)
        {
            // Parsed with the invariant culture, matching the text DefaultSerialize writes for
            // doubles.
            return double.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
        }

        // json => short のデシリアライズ処理
        static object Int16Deserialize(Reader reader)
        {
            // Integer text is parsed without a format provider, so the current culture applies.
            return short.Parse(reader.ReadValue());
        }

        // json => int のデシリアライズ処理
        static object Int32Deserialize(Reader reader)
        {
            // ReadValue stops at ',', ']', '}', ':' or whitespace, so for 12,34 only "12" is
            // parsed and the reader stays on the comma.
            return int.Parse(reader.ReadValue());
        }

        // json => long のデシリアライズ処理
        static object Int64Deserialize(Reader reader)
        {
            // Parses a long the same way as Int32Deserialize parses an int. This is also used for
            // the Unix timestamp in DateTimeDeserialize.
            return long.Parse(reader.ReadValue());
        }

        // json => bool のデシリアライズ処理
        static object BoolDeserialize(Reader reader)
        {
            // Leading whitespace must be skipped before Peek, otherwise a space would fall into
            // the plain false return.
            reader.SkipSpace();
            int code = reader.Peek();

            // Only the first letter is checked. "true" consumes 4 characters and "false" consumes
            // 5. Any other input returns false and consumes nothing.
            if (code == (int)'t')
            {
                reader.Skip(4);
                return true;
            }
            else if (code == (int)'f')
            {
                reader.Skip(5);
                return false;
            }

            return false;
        }

        // json => Vector2のデシリアライズ
        static object Vector2Deserialize(Reader reader)
        {
            // Reads the [x,y] text written by Vector2Serialize. For [1, 2.5] the steps are: skip
            // '[', ReadValue returns "1", SkipSpaceOrColon passes ", ", ReadValue returns "2.5",
            // and then ']' is skipped.
            reader.SkipSpace();

            // Skips '['. SkipSpaceOrColon between components actually skips the ',' separators,
            // and the final Skip(1) consumes ']'.
            reader.Skip(1);
            float x = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float y = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpace();

            reader.Skip(1);
            return new Vector2(x, y);
        }

        /// <summary>
        /// Same layout as Vector2Deserialize, but each component is parsed with int.Parse.
        /// </summary>
        static object Vector2IntDeserialize(Reader reader)
        {
            reader.SkipSpace();

            reader.Skip(1);
            int x = int.Parse(reader.ReadValue());
            reader.SkipSpaceOrColon();

            int y = int.Parse(reader.ReadValue());
            reader.SkipSpace();

            reader.Skip(1);
            return new Vector2Int(x, y);
        }

        // json => Vector3のデシリアライズ
        static object Vector3Deserialize(Reader reader)
        {
            // Follows the Vector2 pattern with three components. Separators are skipped with
            // SkipSpaceOrColon, and the closing bracket with the final Skip(1).
            reader.SkipSpace();

            reader.Skip(1);
            float x = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float y = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float z = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpace();

            reader.Skip(1);
            return new Vector3(x, y, z);
        }

        // json => Vector4のデシリアライズ
        static object Vector4Deserialize(Reader reader)
        {
            // Four components in the order x, y, z, w, matching Vector4Serialize.
            reader.SkipSpace();

            reader.Skip(1);
            float x = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float y = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float z = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float w = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpace();

            reader.Skip(1);
            return new Vector4(x, y, z, w);
        }

        // json => Quaternionのデシリアライズ
        static object QuaternionDeserialize(Reader reader)
        {
            // Reads the same four-number layout as Vector4Deserialize and passes the values
            // straight to the Quaternion constructor.
            reader.SkipSpace();

            reader.Skip(1);
            float x = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float y = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float z = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float w = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpace();

            reader.Skip(1);
            return new Quaternion(x, y, z, w);
        }

        // json => Colorのデシリアライズ
        static object ColorDeserialize(Reader reader)
        {
            // Channels are read in the order r, g, b, a, as ColorSerialize writes them.
            reader.SkipSpace();

            reader.Skip(1);
            float r = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float g = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float b = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float a = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpace();

            reader.Skip(1);
            return new Color(r, g, b, a);
        }

        // json => Rectのデシリアライズ
        static object RectDeserialize(Reader reader)
        {
            // The four numbers are x, y, width and height, in that order.
            reader.SkipSpace();

            reader.Skip(1);
            float x = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float y = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float w = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpaceOrColon();

            float h = float.Parse(reader.ReadValue(), CultureInfo.InvariantCulture);
            reader.SkipSpace();

            reader.Skip(1);
            return new Rect(x, y, w, h);
        }

        // json => List<int>のデシリアライズ
        static object IntListDeserialize(Reader reader)
        {
            // ReadIntList handles only a flat array of integers, with no nested values or nulls
            // inside it.
            return reader.ReadIntList();
        }

        // json => List<long>のデシリアライズ
        static object LongListDeserialize(Reader reader)
        {
            return reader.ReadLongList();
        }

        // json => List<byte>のデシリアライズ
        static object ByteListDeserialize(Reader reader)
        {
            return reader.ReadByteList();
        }

        // json => int[]のデシリアライズ
        static object IntArrayDeserialize(Reader reader)
        {
            // The same text as List<int> is read into a list and then copied into an array.
            return reader.ReadIntList().ToArray();
        }

        // json → DateTime のデシリアライズ
        static object DateTimeDeserialize(Reader reader)
        {
            // The text is read as a long, so values beyond the int range still parse. The int
            // limits are checked below.
            var unixTime = long.Parse(reader.ReadValue());

            // int.MaxValue is read back as DateTime.MaxValue, and int.MinValue as epoch 0. These
            // are sentinel values rather than real timestamps.
            if (unixTime == int.MaxValue)
            {
                return System.DateTime.MaxValue;
            }

            return DateTimeUtil.FromUnixTimeStamp(unixTime == int.MinValue ? 0 : unixTime);
        }

        /// <summary>
        /// Returns the map from JSON key to field for a type. It is filled on first use with
        /// _GetFieldName, so keys match what _Serialize writes.
        /// </summary>
        static Dictionary<string, FieldInfo> _GetFieldsCache(Type type)
        {
            Dictionary<string, FieldInfo> dstFields = null;
            if (!cacheType2FiledTable.TryGetValue(type, out dstFields))
            {
                dstFields = new Dictionary<string, FieldInfo>();
                foreach (var field in type.GetFields(fieldBindingFlags))
                {
                    var fieldName = _GetFieldName(field);
                    if (fieldName != null)
                    {
                        // Two fields that map to the same name make Add throw.
                        dstFields.Add(fieldName, field);
                    }
                }
                // Cached per type, so the reflection scan runs once for each type.
                cacheType2FiledTable.Add(type, dstFields);
            }
            return dstFields;
        }

        /// <summary>
        /// Filled lazily by _GetFieldsCache, one entry per type, and never cleared.
        /// </summary>
        static Dictionary<Type, Dictionary<string, FieldInfo>> cacheType2FiledTable = new Dictionary<Type, Dictionary<string, FieldInfo>>();


        // データ構造をデシリアライズして取得する
        static object _Deserialize(Type type, Reader reader)
        {
            // Reads one value of the given type, trying in turn: null, a fixed-type reader, an
            // enum, an array or list on '[', a dictionary or object on '{'. Anything else throws.
            // It calls itself for each element, entry and field, so nested values are read
            // depth-first.
            reader.SkipSpace();
            int code = reader.Peek();
            // Checked before type dispatch, so any value starting with 'n' is taken as null and 4
            // characters are skipped.
            if (code == (int)'n')
            {
                reader.Skip(4);
                return null;
            }

            DeserializeDelegate del;
            // Fixed readers run whatever the first character is. For example, a Vector3 field
            // reads its [x,y,z] through Vector3Deserialize, not through the list code below.
            if (fixedDeserializeType.TryGetValue(type, out del))
            {
                return del.Invoke(reader);
            }
            if (type.IsEnum)
            {
                // Reads the quoted name and converts it with Enum.Parse. A name that is not in the
                // enum throws, and Deserialize catches it.
                return Enum.Parse(type, (string)StringDeserialize(reader));
            }

            // 配列を確認する
            if (code == (int)'[')
            {
                reader.Skip(1);
                // The opening '[' has already been consumed, so every branch below starts on the
                // first element or on whitespace.
                if (type.IsGenericType)
                {
                    var types = type.GetGenericArguments();
                    if (types.Length == 1)
                    {
                        var valueType = types[0];
                        var baseListType = typeof(List<>);
                        var listType = baseListType.MakeGenericType(valueType);
                        var addMethod = listType.GetMethod("Add");
                        // An empty list is created and filled through its Add method, one element
                        // per loop pass.
                        var list = Activator.CreateInstance(listType);
                        {
                            // Stops at ']' or at the end of the text. If the text ends first, the
                            // list read so far is returned.
                            while (reader.Peek() != (int)']' && reader.Peek() != -1)
                            {
                                var obj = _Deserialize(valueType, reader);
                                addMethod.Invoke(list, new object[] { obj });
                                reader.SkipSpace();
                                if (reader.Peek() == (int)',')
                                {
                                    reader.Skip(1);
                                }
                            }
                            // Consumes the closing ']' so the caller continues after the list.
                            reader.Read();     // skip ']'
                        }
                        return list;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (type.IsArray)
                {
                    // Arrays are collected in a List<T> first, because the element count is not
                    // known until ']' is reached. They are converted with ToArray at the end.
                    var baseType = type.GetElementType();
                    var baseListType = typeof(List<>);
                    var listType = baseListType.MakeGenericType(baseType);
                    var addMethod = listType.GetMethod("Add");
                    var toArrayMethod = listType.GetMethod("ToArray");
                    var list = Activator.CreateInstance(listType);
                    {
                        while (reader.Peek() != (int)']' && reader.Peek() != -1)
                        {
                            var obj = _Deserialize(baseType, reader);
                            addMethod.Invoke(list, new object[] { obj });
                            reader.SkipSpace();
                            if (reader.Peek() == (int)',')
                            {
                                reader.Skip(1);
                            }
                        }
                        reader.Read();     // skip ']'
                    }
                    return toArrayMethod.Invoke(list, new object[] { });
                }
                else
                {
                    // Steps back onto '[' so _SkipElement sees the opening bracket and balances
                    // the whole array.
                    reader.Skip(-1);
                    _SkipElement(reader);
                    //ListではないかNull
                    return null;
                }
            }
            // オブジェクトを確認する
            else if (code == (int)'{')
            {
                // Only Dictionary<,> itself is read as a dictionary. Other generic types starting
                // with '{' are read as field-by-field objects below.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    reader.Skip(1); // skip '{'
                    var types = type.GetGenericArguments();

                    var keyType = types[0];
                    var valueType = types[1];

                    var baseType = typeof(Dictionary<,>);
                    var dictType = baseType.MakeGenericType(keyType, valueType);
                    var addMethod = dictType.GetMethod("Add");
                    var dic = Activator.CreateInstance(dictType);

                    while (reader.Peek() != (int)'}' && reader.Peek() != -1)
                    {
                        // The key is read with the key type's reader. This matches the writer,
                        // which quotes string and enum keys and writes number keys bare, so
                        // Int32Deserialize stops at the ':'.
                        var k = _Deserialize(keyType, reader);
                        // Assumes ':' directly follows the key, with no space in between.
                        reader.Skip(1); //skip ':'
                        var v = _Deserialize(valueType, reader);
                        // Dictionary.Add throws on a duplicate key, which is then caught in
                        // Deserialize and logged.
                        addMethod.Invoke(dic, new object[] { k, v });
                        // No whitespace is skipped after a value here, so a comma is consumed only
                        // when it directly follows the value.
                        if (reader.Peek() == (int)',')
                            reader.Skip(1);
                    }
                    reader.Read();     // skip '}'

                    return dic;
                }
                else
                {
                    // Reads a class or struct from its fields. fields and obj stay null for a
                    // super class until its "type" key picks the concrete type.
                    Dictionary<string, FieldInfo> fields = null;

                    reader.Skip(1);
                    reader.SkipSpace();

                    object obj = null;

                    // A type with an entry in the super-class map is not created directly. Every
                    // other type is created at once with its field table loaded.
                    SubclassInfo subClasses = null;
                    if (!s_superAndSubClassMapping.TryGetValue(type, out subClasses))
                    {
                        obj = Activator.CreateInstance(type);
                        fields = _GetFieldsCache(type);
                    }

                    while (reader.Peek() != (int)'}' && reader.Peek() != -1)
                    {
                        // Keys are read as quoted strings, and the reader ends up just past the
                        // closing quote.
                        var key = reader.ReadString();
                        // Consumes ':' directly after the key. Whitespace before the colon is not
                        // allowed here.
                        code = reader.Read();// skip ':'
                        //typeElement の要素なら
                        if (obj == null && subClasses != null && key == "type")
                        {
                            // The "type" key is used only while obj is still null, which happens
                            // only for a super class. For other classes a "type" key is looked up
                            // as an ordinary field.
                            Type subType;
                            // The value is the enum name written by _Serialize. It is looked up in
                            // this super class's subclass table.
                            if (subClasses.subclasses.TryGetValue(reader.ReadString(), out subType))
                            {
                                obj = Activator.CreateInstance(subType);   //サブクラスのインスタンスを生成
                            }
                            else
                            {
                                // An unrecognised enum name falls back to nothingType, so a newer
                                // or unknown tag still yields an object and its remaining keys are
                                // matched against that type's fields.
                                obj = Activator.CreateInstance(subType = subClasses.nothingType);  //unknown なので super(abstract) class のインスタンスを生成
                            }
                            // The field table of the chosen type is used for every remaining key.
                            fields = _GetFieldsCache(subType);
                        }
                        else if (fields.TryGetValue(key, out FieldInfo field))
                        {
                            // Each field is read with its declared type, so a super-class field
                            // goes back through this same path and reads its own "type" key.
                            field.SetValue(obj, _Deserialize(field.FieldType, reader));
                        }
                        else
                        {
                            // Keys with no matching field are skipped whole, so unknown data does
                            // not break parsing.
                            _SkipElement(reader);
                        }
                        // A ',' between members is optional. Missing commas are tolerated and do
                        // not fail the read.
                        reader.SkipSpace();
                        if (reader.Peek() == (int)',')
                            reader.Skip(1);
                        reader.SkipSpace();
                    }

                    // Consumes the closing '}'. A super-class object with no "type" key, such as
                    // {}, returns null.
                    reader.Read();     // skip '}'

                    return obj;
                }
            }

            // The type name is logged before the stack trace and the exception, so the log shows
            // which type could not be read.
            Debug.Log("オブジェクトの先頭が { でも null のどちらでもありません あるいは対応していない型です" + type.Name);

            {
                var trace = UnityEngine.StackTraceUtility.ExtractStackTrace();
                Debug.LogError(trace);
            }

            // Reached when the value is neither null, a fixed type, an enum, '[' nor '{'. For
            // example, a bare number for a class type ends up here.
            throw new System.Exception("JSON data format Error!");
        }


        /// <summary>
        /// Moves the reader past one whole JSON value without building it. It is used for keys with
        /// no matching field and for arrays read into a type that is neither a list nor an array.
        /// </summary>
        static void _SkipElement(Reader reader)
        {
            reader.SkipSpace();
            int code = reader.Peek();
            switch (code)
            {
                case (int)'[':
                case (int)'{':
                    {
                        // Counts {} and [] separately and stops once both return to zero, which is
                        // one whole balanced value. Quoted strings are skipped, so brackets inside
                        // them are not counted.
                        int blanket = 0;
                        // For example, skipping {"a":[1,{}]} goes: '{' sets blanket to 1, "a" is
                        // skipped as a string, '[' sets round to 1, the inner '{' and '}' raise
                        // blanket and lower it back, ']' sets round to 0, and the final '}' sets
                        // blanket to 0. The loop stops with the reader just after the final '}'.
                        int round = 0;
                        do
                        {
                            // Read consumes each character, so the closing bracket of the value is
                            // also consumed before the loop ends.
                            code = reader.Read();
                            switch (code)
                            {
                                case (int)'[':
                                    ++round;
                                    break;
                                case (int)'{':
                                    ++blanket;
                                    break;
                                case (int)']':
                                    --round;
                                    break;
                                case (int)'}':
                                    --blanket;
                                    break;
                                case (int)'"':
                                    do
                                    {
                                        code = reader.Read();
                                        // The character after a backslash is always consumed, so
                                        // an escaped quote does not end the string.
                                        if (code == escape)
                                        {
                                            reader.Read();
                                        }
                                    } while (code != '"' && code != -1);
                                    break;
                            }

                        } while (code != -1 && (blanket != 0 || round != 0));
                    }
                    break;
                case (int)'n':
                case (int)'t':
                    // "null" and "true" are 4 characters long.
                    reader.Skip(4);
                    break;
                case (int)'f':
                    reader.Skip(5);
                    break;
                // Skips the opening quote, then reads up to and including the closing quote.
                case (int)'"':
                    reader.Skip(1);
                    do
                    {
                        code = reader.Read();
                        if (code == escape)
                        {
                            reader.Read();
                        }
                    } while (code != -1 && code != '"');
                    break;
                // Any other first character, such as a digit or '-', is treated as a bare scalar.
                default:
                    // Scalars such as numbers are skipped up to the next delimiter, which is left
                    // unread for the caller.
                    while (true)
                    {
                        code = reader.Peek();

                        // A quote met while skipping a scalar is skipped as a whole string by a
                        // recursive call, so delimiters inside it do not end the scan.
                        if (code == '"')
                        {
                            _SkipElement(reader);
                        }
                        else if (code == ']'
                            || code == '}'
                            || code == ','
                            || code == ':' || code == -1)
                        {
                            break;
                        }
                        else
                        {
                            reader.Skip(1);
                        }
                    }
                    break;
            }
        }

        // jsonをデシリアライズしてデータ構造の取得を行う
        public static T Deserialize<T>(string json)
            where T : new()
        {
            // Builds the subclass maps on the first call. The object reader needs
            // s_superAndSubClassMapping before it reads anything.
            GenerateSuperClassMappingCache();

            // Each call gets its own Reader starting at index 0, so calls do not share a cursor.
            var reader = new Reader(json);
            // This is the lenient path. Any failure is logged together with the whole input and
            // the method returns default(T), which is null for classes.
            try
            {
                // The top-level read uses typeof(T). Text such as null or an unusable array
                // returns null here, and the cast then gives default(T).
                return (T)_Deserialize(typeof(T), reader);
            }
            catch (Exception e)
            {
                Debug.LogError("Deserialize Failed!!" + e.Message + Environment.NewLine + json);
                return default(T);
            }
        }

        // データ構造をデシリアライズして取得する
        static object _TryDeserialize(Type type, Reader reader)
        {
            // Mirrors _Deserialize step for step, except that it checks for the end of the text
            // after each container and skips with _TrySkipElement, which also throws on unfinished
            // input.
            reader.SkipSpace();
            int code = reader.Peek();
            // null
            if (code == (int)'n')
            {
                reader.Skip(4);
                return null;
            }

            DeserializeDelegate del;
            if (fixedDeserializeType.TryGetValue(type, out del))
            {
                return del.Invoke(reader);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, (string)StringDeserialize(reader));
            }

            // 配列を確認する
            if (code == (int)'[')
            {
                reader.Skip(1);
                if (type.IsGenericType)
                {
                    var types = type.GetGenericArguments();
                    if (types.Length == 1)
                    {
                        var valueType = types[0];
                        var baseListType = typeof(List<>);
                        var listType = baseListType.MakeGenericType(valueType);
                        var addMethod = listType.GetMethod("Add");
                        var list = Activator.CreateInstance(listType);
                        // terminator keeps the last peeked character, so after the loop it tells
                        // whether ']' was found or the text ran out.
                        int terminator;
                        while ((terminator = reader.Peek()) != (int)']' && terminator != -1)
                        {
                            // Elements are read with the strict reader too, so broken input at any
                            // depth throws.
                            var obj = _TryDeserialize(valueType, reader);
                            addMethod.Invoke(list, new object[] { obj });
                            reader.SkipSpace();
                            if (reader.Peek() == (int)',')
                            {
                                reader.Skip(1);
                            }
                        }
                        // This is the strict path. Running out of text before ']' throws instead
                        // of returning a partial list.
                        if (terminator == -1) throw new System.Exception("JSON data is broken.");
                        reader.Read();     // skip ']'
                        return list;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (type.IsArray)
                {
                    var baseType = type.GetElementType();
                    var baseListType = typeof(List<>);
                    var listType = baseListType.MakeGenericType(baseType);
                    var addMethod = listType.GetMethod("Add");
                    var toArrayMethod = listType.GetMethod("ToArray");
                    var list = Activator.CreateInstance(listType);
                    int terminator;
                    // Same strict end check as the list branch, applied before the collected items
                    // are copied to an array.
                    while ((terminator = reader.Peek()) != (int)']' && terminator != -1)
                    {
                        var obj = _TryDeserialize(baseType, reader);
                        addMethod.Invoke(list, new object[] { obj });
                        reader.SkipSpace();
                        if (reader.Peek() == (int)',')
                        {
                            reader.Skip(1);
                        }
                    }
                    if (terminator == -1) throw new System.Exception("JSON data is broken.");
                    reader.Read();     // skip ']'
                    return toArrayMethod.Invoke(list, new object[] { });
                }
                else
                {
                    // Steps back onto '[' so _TrySkipElement can balance the whole array, and
                    // throws if it never closes.
                    reader.Skip(-1);
                    _TrySkipElement(reader);
                    //ListではないかNull
                    return null;
                }
            }
            // オブジェクトを確認する
            else if (code == (int)'{')
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    reader.Skip(1); // skip '{'
                    var types = type.GetGenericArguments();

                    var keyType = types[0];
                    var valueType = types[1];

                    var baseType = typeof(Dictionary<,>);
                    var dictType = baseType.MakeGenericType(keyType, valueType);
                    var addMethod = dictType.GetMethod("Add");
                    var dic = Activator.CreateInstance(dictType);

                    int terminator;
                    // A dictionary must end with '}' before the text runs out. Otherwise the check
                    // after the loop throws.
                    while ((terminator = reader.Peek()) != (int)'}' && terminator != -1)
                    {
                        // Keys and values are read with the strict reader, the same way as in
                        // _Deserialize.
                        var k = _TryDeserialize(keyType, reader);
                        reader.Skip(1); //skip ':'
                        var v = _TryDeserialize(valueType, reader);
                        addMethod.Invoke(dic, new object[] { k, v });
                        if (reader.Peek() == (int)',')
                            reader.Skip(1);
                    }
                    if (terminator == -1) throw new System.Exception("JSON data is broken.");
                    reader.Read();     // skip '}'

                    return dic;
                }
                else
                {
                    Dictionary<string, FieldInfo> fields = null;

                    reader.Skip(1);
                    reader.SkipSpace();

                    object obj = null;

                    SubclassInfo subClasses = null;
                    // Same rule as the lenient path: a registered super class waits for its "type"
                    // key, and any other type is created at once.
                    if (!s_superAndSubClassMapping.TryGetValue(type, out subClasses))
                    {
                        obj = Activator.CreateInstance(type);
                        fields = _GetFieldsCache(type);
                    }

                    int terminator;
                    while ((terminator = reader.Peek()) != (int)'}' && terminator != -1)
                    {
                        var key = reader.ReadString();
                        code = reader.Read();// skip ':'
                        //typeElement の要素なら
                        if (obj == null && subClasses != null && key == "type")
                        {
                            Type subType;
                            // An unrecognised name falls back to nothingType here as well, so the
                            // strict path does not throw for an unknown tag.
                            if (subClasses.subclasses.TryGetValue(reader.ReadString(), out subType))
                            {
                                obj = Activator.CreateInstance(subType);   //サブクラスのインスタンスを生成
                            }
                            else
                            {
                                obj = Activator.CreateInstance(subType = subClasses.nothingType);  //unknown なので　super(abstract) class のインスタンスを生成
                            }
                            fields = _GetFieldsCache(subType);
                        }
                        else if (fields.TryGetValue(key, out FieldInfo field))
                        {
                            field.SetValue(obj, _TryDeserialize(field.FieldType, reader));
                        }
                        else
                        {
                            // Unknown keys are skipped strictly, so a value that does not close
                            // throws instead of reading to the end.
                            _TrySkipElement(reader);
                        }
                        reader.SkipSpace();
                        if (reader.Peek() == (int)',')
                            reader.Skip(1);
                        reader.SkipSpace();
                    }
                    // Input that ends before '}' throws, so a truncated object is never returned.
                    if (terminator == -1) throw new System.Exception("JSON data is broken.");
                    reader.Read();     // skip '}'

                    return obj;
                }
            }

            // Unlike _Deserialize, no stack trace is logged before the throw.
            Debug.Log("オブジェクトの先頭が { でも null のどちらでもありません あるいは対応していない型です" + type.Name);

            throw new System.Exception("JSON data format Error!");
        }
        /// <summary>
        /// Same skipping rules as _SkipElement. It throws only when the text ends inside a
        /// container or a quoted string. Bare scalars and literals that reach the end do not throw.
        /// </summary>
        static void _TrySkipElement(Reader reader)
        {
            reader.SkipSpace();
            int code = reader.Peek();
            switch (code)
            {
                case (int)'[':
                case (int)'{':
                    {
                        int blanket = 0;
                        int round = 0;
                        do
                        {
                            code = reader.Read();
                            switch (code)
                            {
                                case (int)'[':
                                    ++round;
                                    break;
                                case (int)'{':
                                    ++blanket;
                                    break;
                                case (int)']':
                                    --round;
                                    break;
                                case (int)'}':
                                    --blanket;
                                    break;
                                case (int)'"':
                                    do
                                    {
                                        code = reader.Read();
                                        if (code == escape)
                                        {
                                            reader.Read();
                                        }
                                    } while (code != '"' && code != -1);
                                    // An unterminated string inside a skipped container throws
                                    // here.
                                    if (code == -1) throw new System.Exception("JSON data is broken.");
                                    break;
                            }
                        } while (code != -1 && (blanket != 0 || round != 0));
                        // Reaching the end before every bracket has closed means the container was
                        // cut off.
                        if (code == -1) throw new System.Exception("JSON data is broken.");
                    }
                    break;
                case (int)'n':
                case (int)'t':
                    reader.Skip(4);
                    break;
                case (int)'f':
                    reader.Skip(5);
                    break;
                case (int)'"':
                    reader.Skip(1);
                    do
                    {
                        code = reader.Read();
                        if (code == escape)
                        {
                            reader.Read();
                        }
                    } while (code != -1 && code != '"');
                    // A top-level string that never closes throws, as it does inside a container.
                    if (code == -1) throw new System.Exception("JSON data is broken.");
                    break;
                default:
                    // Scalars stop at the end of the text without throwing, because -1 counts as a
                    // delimiter.
                    while (true)
                    {
                        code = reader.Peek();

                        if (code == '"')
                        {
                            _TrySkipElement(reader);
                        }
                        else if (code == ']'
                            || code == '}'
                            || code == ','
                            || code == ':' || code == -1)
                        {
                            break;
                        }
                        else
                        {
                            reader.Skip(1);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// No try/catch here, so parse errors and broken-input exceptions reach the caller.
        /// </summary>
        public static T TryDeserialize<T>(string json)
            where T : new()
        {
            // Builds the subclass maps before the strict read, as Deserialize does.
            GenerateSuperClassMappingCache();

            var reader = new Reader(json);
            return (T)_TryDeserialize(typeof(T), reader);
        }

        // json構文を読むためのユーティリティ
        class Reader
        {
            /// <summary>
            /// The text, its length taken once in the constructor, and a cursor. index starts at 0
            /// and only moves forward, except for Skip(-1).
            /// </summary>
            readonly string json;
            readonly int jsonLength;
            int index;

            public Reader(string json_)
            {
                json = json_;
                jsonLength = json.Length;
            }

            /// <summary>
            /// True once the cursor is at or past the last character.
            /// </summary>
            public bool IsEnd()
            {
                return index >= jsonLength;
            }

            public void SkipSpace()
            {

                while (index < jsonLength)
                {
                    var c = json[index];

                    // Treats every character at or below ' ', including control characters, as
                    // whitespace.
                    if (c <= ' ')
                    {
                        ++index;
                        continue;
                    }

                    break;
                }
            }

            /// <summary>
            /// Skips ',' and every character at or below ' '. ':' is not skipped. The component
            /// readers use this between numbers.
            /// </summary>
            public void SkipSpaceOrColon()
            {
                while (index < jsonLength)
                {
                    var c = json[index];

                    if (c == ',' || c <= ' ')    // カンマを読み飛ばす
                    {
                        ++index;
                        continue;
                    }

                    break;
                }
            }

            /// <summary>
            /// Moves the cursor without a bounds check. A negative n steps back, and a position
            /// past the end makes Peek and Read return -1.
            /// </summary>
            public void Skip(int n)
            {
                index += n;
            }

            /// <summary>
            /// Returns the current character as an int, or -1 at the end, without moving the
            /// cursor.
            /// </summary>
            public int Peek()
            {
                return index < jsonLength
                    ? json[index]
                    : -1;
            }

            /// <summary>
            /// Like Peek, but also moves past the character it returns. At the end it returns -1
            /// and does not move.
            /// </summary>
            public int Read()
            {
                return index < jsonLength
                    ? json[index++]
                    : -1;
            }

            /// <summary>
            /// Reads a quoted string and decodes its escapes. It returns the decoded text and
            /// leaves the cursor just after the closing quote.
            /// </summary>
            public string ReadString()
            {
                SkipSpace();

                var start = index;
                var builder = new StringBuilder();
                // The pre-increment skips the opening quote, so the reader must already sit on '"'
                // once leading spaces are skipped.
                while (++index < jsonLength)
                {
                    var c = json[index];

                    if (c == escape)
                    {
                        // A backslash that is the last character ends the string, so the text read
                        // so far is returned.
                        if (index + 1 >= jsonLength)
                        {
                            break;
                        }

                        c = json[++index];

                        if (c != 'u')
                        {
                            // Escape letters outside the table's 128 slots are dropped rather than
                            // copied.
                            if (c < decodeTable.Length)
                            {
                                // \t等はescapeされる
                                builder.Append(decodeTable[c]);
                            }
                            continue;
                        }
                        else
                        {
                            builder.Append((char)Convert.ToInt32(json.Substring(index + 1, 4), 16));
                            index += 4; //(u0000)分スキップ
                        }
                    }
                    else if (c == '"')
                    {
                        // Steps past the closing quote so the next read starts at ':' or ','.
                        index++;
                        break;
                    }
                    else
                    {
                        builder.Append(c);
                    }
                }

                // If the text ends with no closing quote, the characters read so far are returned.
                return builder.ToString();
            }

            /// <summary>
            /// Returns the raw text of a number or other bare scalar, with no unescaping. The
            /// reader is left on the delimiter that ended it.
            /// </summary>
            public string ReadValue()
            {
                SkipSpace();

                var start = index;
                char c;
                do
                {
                    // Starts indexing before checking bounds, so this must not be called at the
                    // end of the text.
                    c = json[index];

                    // A scalar ends at the next delimiter or whitespace. For example, "12.5,3"
                    // returns "12.5" and leaves the reader on ','.
                    if (c == ','
                        || c == ']'
                        || c == '}'
                        || c == ':'
                        || c <= ' ')
                    {
                        break;
                    }

                    ++index;
                } while (index < jsonLength);

                return json.Substring(start, index - start);
            }

            /// <summary>
            /// Reads a flat integer array by scanning characters. Each ',' or ']' closes the
            /// current number, and start marks where the next number begins.
            /// </summary>
            public List<int> ReadIntList()
            {
                var ret = new List<int>();

                SkipSpace();

                // Skips '[' without checking that it is there.
                Skip(1);

                var start = index;
                do
                {
                    // Reads and advances in one step, so index - 1 is the separator just seen.
                    // This is why the substring length below subtracts 1.
                    var c = json[index++];

                    if (c == ',')
                    {
                        // Each number is the text between the previous separator and this ','. For
                        // "[1,2]", the comma at index 2 gives the substring "1". Surrounding
                        // spaces are allowed by int.Parse.
                        ret.Add(int.Parse(json.Substring(start, index - start - 1)));
                        start = index;
                    }

                    else if (c == ']')
                    {
                        // Length of the last item. For "[]" it is 0, so an empty list is returned
                        // instead of parsing "".
                        var ln = index - start - 1;

                        if (ln > 0)
                        {
                            ret.Add(int.Parse(json.Substring(start, ln)));
                        }
                        break;
                    }
                } while (index < jsonLength);
                return ret;
            }

            /// <summary>
            /// Same scan as ReadIntList, with each number parsed by long.Parse.
            /// </summary>
            public List<long> ReadLongList()
            {
                var ret = new List<long>();

                SkipSpace();

                Skip(1);

                var start = index;
                do
                {
                    var c = json[index++];

                    if (c == ',')
                    {
                        // The number runs from start up to, but not including, this comma.
                        ret.Add(long.Parse(json.Substring(start, index - start - 1)));
                        start = index;
                    }

                    else if (c == ']')
                    {
                        var ln = index - start - 1;

                        if (ln > 0)
                        {
                            ret.Add(long.Parse(json.Substring(start, ln)));
                        }
                        break;
                    }
                } while (index < jsonLength);
                return ret;
            }

            /// <summary>
            /// Same scan as ReadIntList. byte.Parse throws an OverflowException for values outside
            /// 0 to 255, such as 300.
            /// </summary>
            public List<byte> ReadByteList()
            {
                var ret = new List<byte>();

                SkipSpace();

                Skip(1);

                var start = index;
                do
                {
                    var c = json[index++];

                    if (c == ',')
                    {
                        // The number runs from start up to, but not including, this comma.
                        ret.Add(byte.Parse(json.Substring(start, index - start - 1)));
                        start = index;
                    }

                    else if (c == ']')
                    {
                        var ln = index - start - 1;

                        if (ln > 0)
                        {
                            ret.Add(byte.Parse(json.Substring(start, ln)));
                        }
                        break;
                    }
                } while (index < jsonLength);
                return ret;
            }
        }
    }
}
