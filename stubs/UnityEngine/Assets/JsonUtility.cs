// Stand-in for the Unity engine's JsonUtility: real (de)serialization over the fields Unity serializes (public or [SerializeField], not [NonSerialized]), through System.Text.Json's JsonDocument and Utf8JsonWriter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Supported like Unity's serializer: primitives, strings, enums (as ints), [Serializable] classes and
    /// structs (and the engine's own structs such as Vector3), one-dimensional arrays and List&lt;T&gt; of
    /// those. References to UnityEngine.Object, dictionaries and other types are skipped.
    /// </summary>
    public static class JsonUtility
    {
        private const int k_MaxDepth = 10;
        private const BindingFlags k_Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            using (MemoryStream stream = new MemoryStream())
            {
                JsonWriterOptions options = new JsonWriterOptions();
                // Utf8JsonWriter indents by two spaces, so pretty-printed text here is laid out
                // differently from Unity's, which indents by four.
                options.Indented = prettyPrint;
                options.Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
                {
                    WriteObject(writer, obj, 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            Type type = typeof(T);
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            object result = Activator.CreateInstance(type, true);
            using (JsonDocument document = Parse(json))
            {
                ReadObject(document.RootElement, result, 0);
            }
            SerializedFields.ApplyDefaults(result);
            return (T)result;
        }

        /// <summary>Sets the fields named in the JSON on an existing object (also a MonoBehaviour or ScriptableObject); the others keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException("objectToOverwrite");
            }
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            using (JsonDocument document = Parse(json))
            {
                ReadObject(document.RootElement, objectToOverwrite, 0);
            }
        }

        private static JsonDocument Parse(string json)
        {
            JsonDocumentOptions options = new JsonDocumentOptions();
            options.AllowTrailingCommas = true;
            try
            {
                return JsonDocument.Parse(json, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        /// <summary>The serialized fields of a type, base class fields first.</summary>
        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !IsEngineObjectType(t); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            List<FieldInfo> list = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(k_Flags))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSupported(field.FieldType, true))
                    {
                        list.Add(field);
                    }
                }
            }
            fields = list.ToArray();
            s_Fields.Add(type, fields);
            return fields;
        }

        /// <summary>The engine's own Object classes (Object, MonoBehaviour, ScriptableObject, ...), whose state is not written.</summary>
        private static bool IsEngineObjectType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(type);
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static bool IsComposite(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsArray || IsList(type) || type.IsAbstract || type.IsInterface)
            {
                return false;
            }
            if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || typeof(IDictionary).IsAssignableFrom(type))
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false) || (type.IsValueType && type.Assembly == typeof(Object).Assembly);
        }

        /// <summary>Whether a field of this type is written; collections may hold elements but not other collections.</summary>
        private static bool IsSupported(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || IsComposite(type))
            {
                return true;
            }
            if (allowCollection && type.IsArray && type.GetArrayRank() == 1)
            {
                return IsSupported(type.GetElementType(), false);
            }
            if (allowCollection && IsList(type))
            {
                return IsSupported(type.GetGenericArguments()[0], false);
            }
            return false;
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            foreach (FieldInfo field in FieldsOf(obj.GetType()))
            {
                if (depth >= k_MaxDepth && IsComposite(field.FieldType))
                {
                    continue;
                }
                writer.WritePropertyName(field.Name);
                WriteValue(writer, field.FieldType, field.GetValue(obj), depth);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, Type type, object value, int depth)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(float))
            {
                writer.WriteNumberValue((float)value);
            }
            else if (type == typeof(double))
            {
                writer.WriteNumberValue((double)value);
            }
            else if (type == typeof(ulong))
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (type == typeof(char))
            {
                writer.WriteNumberValue((int)(char)value);
            }
            else if (type.IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type.IsArray || IsList(type))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, element, item, depth);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, value ?? NewObject(type), depth + 1);
            }
        }

        private static void ReadObject(JsonElement element, object target, int depth)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            foreach (FieldInfo field in FieldsOf(target.GetType()))
            {
                JsonElement value;
                if (!element.TryGetProperty(field.Name, out value))
                {
                    continue;
                }
                object current = field.GetValue(target);
                object result;
                if (TryRead(value, field.FieldType, current, depth, out result))
                {
                    field.SetValue(target, result);
                }
            }
        }

        /// <summary>Converts a JSON value to the field's type; false (field left alone) when the kinds don't match.</summary>
        private static bool TryRead(JsonElement value, Type type, object current, int depth, out object result)
        {
            result = null;
            if (type == typeof(string))
            {
                if (value.ValueKind == JsonValueKind.String)
                {
                    result = value.GetString();
                    return true;
                }
                if (value.ValueKind == JsonValueKind.Null)
                {
                    result = "";
                    return true;
                }
                return false;
            }
            if (type == typeof(bool))
            {
                if (value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False)
                {
                    result = value.GetBoolean();
                    return true;
                }
                return false;
            }
            if (type.IsEnum || type.IsPrimitive)
            {
                if (value.ValueKind != JsonValueKind.Number)
                {
                    return false;
                }
                if (type == typeof(float))
                {
                    result = value.GetSingle();
                }
                else if (type == typeof(double))
                {
                    result = value.GetDouble();
                }
                else
                {
                    long number;
                    if (!value.TryGetInt64(out number))
                    {
                        number = (long)value.GetDouble();
                    }
                    result = type.IsEnum ? Enum.ToObject(type, number) : Convert.ChangeType(number, type);
                }
                return true;
            }
            if (type.IsArray || IsList(type))
            {
                if (value.ValueKind != JsonValueKind.Array)
                {
                    return false;
                }
                Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                List<object> items = new List<object>();
                foreach (JsonElement item in value.EnumerateArray())
                {
                    object read;
                    if (!TryRead(item, elementType, null, depth, out read))
                    {
                        read = DefaultOf(elementType);
                    }
                    items.Add(read);
                }
                IList list;
                if (type.IsArray)
                {
                    list = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        list[i] = items[i];
                    }
                }
                else
                {
                    list = (IList)Activator.CreateInstance(type);
                    foreach (object item in items)
                    {
                        list.Add(item);
                    }
                }
                result = list;
                return true;
            }
            if (value.ValueKind != JsonValueKind.Object || depth >= k_MaxDepth)
            {
                return false;
            }
            result = current ?? NewObject(type);
            ReadObject(value, result, depth + 1);
            return true;
        }

        private static object DefaultOf(Type type)
        {
            if (type == typeof(string))
            {
                return "";
            }
            return type.IsValueType || IsComposite(type) ? NewObject(type) : null;
        }

        /// <summary>A new object through the type's parameterless constructor; without one, as the engine makes it, with no constructor run.</summary>
        private static object NewObject(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
