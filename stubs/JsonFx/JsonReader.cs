// Stand-in for JsonFx's JsonReader and JsonReaderSettings (JsonFx.Json): parses with System.Text.Json and fills the requested type as JsonFx does, by exact member names, converting values to the members' types.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace JsonFx.Json
{
    /// <summary>Reader options; the defaults are the only ones used.</summary>
    public class JsonReaderSettings
    {
    }

    public class JsonReader
    {
        private static readonly JsonDocumentOptions k_Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        private readonly string m_Input;

        public JsonReader(string input) : this(input, new JsonReaderSettings())
        {
        }

        public JsonReader(string input, JsonReaderSettings settings)
        {
            // The settings are not kept, so the reader always runs with the defaults shown here.
            // JsonFx's reader takes its options from the settings it is given.
            m_Input = input;
        }

        public static T Deserialize<T>(string value)
        {
            return new JsonReader(value).Deserialize<T>();
        }

        /// <summary>The input as a T; default(T) for empty input.</summary>
        public T Deserialize<T>()
        {
            if (string.IsNullOrWhiteSpace(m_Input))
            {
                return default(T);
            }
            using (JsonDocument document = JsonDocument.Parse(m_Input, k_Options))
            {
                return (T)Coerce(document.RootElement, typeof(T));
            }
        }

        private static object Coerce(JsonElement element, Type type)
        {
            if (element.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            string text = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return element.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, element.GetInt64()) : Enum.Parse(type, text, true);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                Type itemType = type.GetElementType();
                Array array = Array.CreateInstance(itemType, element.GetArrayLength());
                int index = 0;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    array.SetValue(Coerce(item, itemType), index++);
                }
                return array;
            }
            object target = Activator.CreateInstance(type, true);
            if (target is IDictionary dictionary)
            {
                Type valueType = type.IsGenericType ? type.GetGenericArguments()[1] : typeof(string);
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    dictionary[property.Name] = Coerce(property.Value, valueType);
                }
            }
            else if (target is IList list)
            {
                Type itemType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(string);
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(Coerce(item, itemType));
                }
            }
            else
            {
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    SetMember(target, property.Name, property.Value);
                }
            }
            return target;
        }

        /// <summary>Sets the public field or settable property of that exact name; other names are skipped.</summary>
        private static void SetMember(object target, string name, JsonElement value)
        {
            Type type = target.GetType();
            // Only the exact public member name matches. JsonFx's JsonName and JsonIgnore
            // attributes, which the library honours when it maps members, have no effect here.
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                field.SetValue(target, Coerce(value, field.FieldType));
                return;
            }
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && property.CanWrite)
            {
                property.SetValue(target, Coerce(value, property.PropertyType));
            }
        }
    }
}
