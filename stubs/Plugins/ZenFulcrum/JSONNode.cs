// Stand-in for the embedded browser plug-in's JSON value (ZenFulcrum.EmbeddedBrowser.JSONNode):
// the value passed between C# and a page's JavaScript. Written from the project's calls: Value,
// the indexers, Count, conversions from and to plain values, Parse and AsJSON.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using LitJson;

namespace ZenFulcrum.EmbeddedBrowser
{
    /// <summary>
    /// A JSON value: null, bool, number, string, array or object.
    /// </summary>
    public class JSONNode
    {
        private object m_objValue;

        public JSONNode()
        {
        }

        public JSONNode(object value)
        {
            m_objValue = value;
        }

        /// <summary>
        /// The plain value: null, bool, double, string, List&lt;JSONNode&gt; for an array or
        /// Dictionary&lt;string, JSONNode&gt; for an object.
        /// </summary>
        public object Value
        {
            get { return m_objValue; }
        }

        /// <summary>
        /// The number of items of an array or object; 0 for any other value.
        /// </summary>
        public int Count
        {
            get
            {
                if (m_objValue is List<JSONNode>)
                {
                    return ((List<JSONNode>)m_objValue).Count;
                }
                if (m_objValue is Dictionary<string, JSONNode>)
                {
                    return ((Dictionary<string, JSONNode>)m_objValue).Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// An array item; an index out of range or a non-array gives a null node, as in JavaScript.
        /// </summary>
        public JSONNode this[int nIndex]
        {
            get
            {
                List<JSONNode> list = m_objValue as List<JSONNode>;
                if (list == null || nIndex < 0 || nIndex >= list.Count)
                {
                    return new JSONNode();
                }
                return list[nIndex];
            }
        }

        /// <summary>
        /// An object member; a missing key or a non-object gives a null node.
        /// </summary>
        public JSONNode this[string strKey]
        {
            get
            {
                Dictionary<string, JSONNode> map = m_objValue as Dictionary<string, JSONNode>;
                JSONNode node;
                if (map == null || !map.TryGetValue(strKey, out node))
                {
                    return new JSONNode();
                }
                return node;
            }
            set
            {
                Dictionary<string, JSONNode> map = m_objValue as Dictionary<string, JSONNode>;
                if (map == null)
                {
                    map = new Dictionary<string, JSONNode>();
                    m_objValue = map;
                }
                map[strKey] = value;
            }
        }

        /// <summary>
        /// Parses JSON text (as a page would send it); throws on malformed text.
        /// </summary>
        public static JSONNode Parse(string strJson)
        {
            JsonReader reader = new JsonReader(strJson);
            return reader.Read() ? FromReader(reader) : new JSONNode();
        }

        private static JSONNode FromReader(JsonReader reader)
        {
            switch (reader.Token)
            {
                case JsonToken.ArrayStart:
                    List<JSONNode> list = new List<JSONNode>();
                    while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
                    {
                        list.Add(FromReader(reader));
                    }
                    return new JSONNode(list);
                case JsonToken.ObjectStart:
                    Dictionary<string, JSONNode> map = new Dictionary<string, JSONNode>();
                    while (reader.Read() && reader.Token == JsonToken.PropertyName)
                    {
                        string strKey = (string)reader.Value;
                        reader.Read();
                        map[strKey] = FromReader(reader);
                    }
                    return new JSONNode(map);
                case JsonToken.Int:
                case JsonToken.Long:
                case JsonToken.Double:
                    return new JSONNode(System.Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture));
                default:
                    return new JSONNode(reader.Value);
            }
        }

        /// <summary>
        /// The value as JSON text.
        /// </summary>
        public string AsJSON
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                JsonWriter writer = new JsonWriter(sb);
                Write(writer);
                return sb.ToString();
            }
        }

        private void Write(JsonWriter writer)
        {
            if (m_objValue is List<JSONNode>)
            {
                writer.WriteArrayStart();
                foreach (JSONNode item in (List<JSONNode>)m_objValue)
                {
                    item.Write(writer);
                }
                writer.WriteArrayEnd();
            }
            else if (m_objValue is Dictionary<string, JSONNode>)
            {
                writer.WriteObjectStart();
                foreach (KeyValuePair<string, JSONNode> item in (Dictionary<string, JSONNode>)m_objValue)
                {
                    writer.WritePropertyName(item.Key);
                    item.Value.Write(writer);
                }
                writer.WriteObjectEnd();
            }
            else if (m_objValue is string)
            {
                writer.Write((string)m_objValue);
            }
            else if (m_objValue is bool)
            {
                writer.Write((bool)m_objValue);
            }
            else if (m_objValue == null)
            {
                writer.Write(null);
            }
            else
            {
                // Whole numbers are written without a fraction, as JavaScript prints them.
                double fValue = System.Convert.ToDouble(m_objValue, CultureInfo.InvariantCulture);
                if (fValue == System.Math.Floor(fValue) && System.Math.Abs(fValue) < 1e15)
                {
                    writer.Write((long)fValue);
                }
                else
                {
                    writer.Write(fValue);
                }
            }
        }

        /// <summary>
        /// A string gives itself, null gives "", any other value its JSON text.
        /// </summary>
        public override string ToString()
        {
            if (m_objValue is string)
            {
                return (string)m_objValue;
            }
            return m_objValue == null ? "" : AsJSON;
        }

        public static implicit operator JSONNode(string value) { return new JSONNode(value); }
        public static implicit operator JSONNode(bool value) { return new JSONNode(value); }
        public static implicit operator JSONNode(int value) { return new JSONNode((double)value); }
        public static implicit operator JSONNode(float value) { return new JSONNode((double)value); }
        public static implicit operator JSONNode(double value) { return new JSONNode(value); }

        public static explicit operator string(JSONNode node) { return node == null ? null : node.ToString(); }
        public static explicit operator bool(JSONNode node) { return System.Convert.ToBoolean(node.m_objValue, CultureInfo.InvariantCulture); }
        public static explicit operator int(JSONNode node) { return System.Convert.ToInt32(node.m_objValue, CultureInfo.InvariantCulture); }
        public static explicit operator float(JSONNode node) { return System.Convert.ToSingle(node.m_objValue, CultureInfo.InvariantCulture); }
        public static explicit operator double(JSONNode node) { return System.Convert.ToDouble(node.m_objValue, CultureInfo.InvariantCulture); }
    }
}
