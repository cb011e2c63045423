// Stand-in for the SimpleJSON library (JSON, JSONNode, JSONArray, JSONClass): parses with System.Text.Json into a node tree that reads as SimpleJSON's does, and writes back compact JSON.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>The tree of the text; null for empty text, or text that is not JSON.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return null;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(aJSON))
                {
                    return JSONNode.FromElement(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// A node of the tree. A missing member reads as a node that equals null; Value, AsInt, ...
    /// read a value node's text; (string)node is its Value.
    /// </summary>
    public abstract class JSONNode
    {
        /// <summary>
        /// This stub's indexers only read; SimpleJSON's indexers can also set a member or an item.
        /// </summary>
        public virtual JSONNode this[string aKey]
        {
            get { return null; }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return null; }
        }

        public virtual string Value
        {
            get { return string.Empty; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual IEnumerable<string> Keys
        {
            get { return new string[0]; }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public virtual JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public virtual double AsDouble
        {
            get
            {
                double value;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0;
            }
        }

        public virtual int AsInt
        {
            get { return (int)AsDouble; }
        }

        public virtual bool AsBool
        {
            get
            {
                bool value;
                return bool.TryParse(Value, out value) ? value : !string.IsNullOrEmpty(Value);
            }
        }

        /// <summary>True for a missing member and for JSON's null.</summary>
        internal virtual bool IsNull
        {
            get { return false; }
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            JSONNode other = b as JSONNode;
            bool aIsNull = ReferenceEquals(a, null) || a.IsNull;
            bool bIsNull = ReferenceEquals(b, null) || (!ReferenceEquals(other, null) && other.IsNull);
            if (aIsNull || bIsNull)
            {
                return aIsNull && bIsNull;
            }
            return a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>The node as compact JSON.</summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            WriteTo(builder);
            return builder.ToString();
        }

        internal abstract void WriteTo(StringBuilder builder);

        internal static JSONNode FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj.m_Members[property.Name] = FromElement(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.m_Items.Add(FromElement(item));
                    }
                    return array;
                default:
                    return new JSONData(element);
            }
        }
    }

    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> m_Items = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < m_Items.Count ? m_Items[aIndex] : new JSONLazyCreator(); }
        }

        public override int Count
        {
            get { return m_Items.Count; }
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append('[');
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(',');
                }
                m_Items[i].WriteTo(builder);
            }
            builder.Append(']');
        }
    }

    public class JSONClass : JSONNode
    {
        internal readonly Dictionary<string, JSONNode> m_Members = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode member;
                return m_Members.TryGetValue(aKey, out member) ? member : new JSONLazyCreator();
            }
        }

        public override int Count
        {
            get { return m_Members.Count; }
        }

        public override IEnumerable<string> Keys
        {
            get { return m_Members.Keys; }
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> member in m_Members)
            {
                if (!first)
                {
                    builder.Append(',');
                }
                first = false;
                builder.Append(JsonSerializer.Serialize(member.Key)).Append(':');
                member.Value.WriteTo(builder);
            }
            builder.Append('}');
        }
    }

    /// <summary>A string, number, true, false or null; equal to a string of the same text.</summary>
    internal sealed class JSONData : JSONNode
    {
        private readonly JsonValueKind m_Kind;
        private readonly string m_Data;

        public JSONData(JsonElement element)
        {
            m_Kind = element.ValueKind;
            m_Data = m_Kind == JsonValueKind.String ? element.GetString() : element.GetRawText();
        }

        public override string Value
        {
            get { return m_Data; }
        }

        public override bool AsBool
        {
            get { return m_Kind == JsonValueKind.Number ? AsDouble != 0.0 : base.AsBool; }
        }

        internal override bool IsNull
        {
            get { return m_Kind == JsonValueKind.Null; }
        }

        public override bool Equals(object obj)
        {
            JSONData other = obj as JSONData;
            if (!ReferenceEquals(other, null))
            {
                return other.m_Kind == m_Kind && other.m_Data == m_Data;
            }
            string text = obj as string;
            return text != null ? text == m_Data : ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return m_Data.GetHashCode();
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append(m_Kind == JsonValueKind.String ? JsonSerializer.Serialize(m_Data) : m_Data);
        }
    }

    /// <summary>What a missing member or index reads as: equal to null, empty, and read as an empty array or object.</summary>
    internal sealed class JSONLazyCreator : JSONNode
    {
        /// <summary>
        /// This stub returns a new, detached array, so items added to it are lost; SimpleJSON's
        /// lazy creator stores the array it creates in the parent node.
        /// </summary>
        public override JSONArray AsArray
        {
            get { return new JSONArray(); }
        }

        /// <summary>
        /// This stub returns a new, detached object, as with AsArray; SimpleJSON's lazy creator
        /// stores the object it creates in the parent node.
        /// </summary>
        public override JSONClass AsObject
        {
            get { return new JSONClass(); }
        }

        internal override bool IsNull
        {
            get { return true; }
        }

        internal override void WriteTo(StringBuilder builder)
        {
        }
    }
}
