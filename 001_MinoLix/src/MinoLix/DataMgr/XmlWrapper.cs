using System.Globalization;
using System.Xml;
using UnityEngine;

namespace MinoLix.DataMgr
{
    /// <summary>
    /// Writes and reads the house file's XML: values are child elements of a parent node, named
    /// after the value, holding the value as text. Numbers are written and read in invariant
    /// culture; vectors, rotations and colours are comma-separated components ("x,y", "x,y,z",
    /// quaternion "x,y,z,w", colour "r,g,b,a" in 0-255). A Get* call returns false (with the out
    /// value at its default) when the element is missing or does not parse.
    /// </summary>
    public static partial class XmlWrapper
    {
        /// <summary>
        /// Adds element name holding strValue under parent and returns it.
        /// </summary>
        public static XmlNode CreateNode(XmlDocument doc, XmlNode parent, string name, string strValue)
        {
            XmlNode node = CreateSubNode(doc, parent, name);
            node.InnerText = strValue ?? "";
            return node;
        }

        /// <summary>
        /// Adds an empty element name under parent and returns it.
        /// </summary>
        public static XmlNode CreateSubNode(XmlDocument doc, XmlNode parent, string name)
        {
            XmlNode node = doc.CreateElement(name);
            parent.AppendChild(node);
            return node;
        }

        /// <summary>
        /// Sets attribute name of parent to strValue.
        /// </summary>
        public static XmlAttribute CreateAttribute(XmlDocument doc, XmlNode parent, string name, string strValue)
        {
            XmlAttribute attr = doc.CreateAttribute(name);
            attr.Value = strValue ?? "";
            parent.Attributes.Append(attr);
            return attr;
        }

        /// <summary>
        /// The attribute's value; null when node has no such attribute.
        /// </summary>
        public static string GetAttribute(XmlNode node, string name)
        {
            XmlAttribute attr = null == node || null == node.Attributes ? null : node.Attributes[name];
            return null == attr ? null : attr.Value;
        }

        /// <summary>
        /// Text of the child element name; null when parent has no such child.
        /// </summary>
        public static string GetNodeValue(XmlNode parent, string name)
        {
            XmlNode node = null == parent ? null : parent.SelectSingleNode(name);
            return null == node ? null : node.InnerText;
        }

        public static XmlNode CreateVector2Node(XmlDocument doc, XmlNode parent, string name, Vector2 v)
        {
            return CreateNode(doc, parent, name, Join(v.x, v.y));
        }

        public static XmlNode CreateVector3Node(XmlDocument doc, XmlNode parent, string name, Vector3 v)
        {
            return CreateNode(doc, parent, name, Join(v.x, v.y, v.z));
        }

        public static XmlNode CreateRotationNode(XmlDocument doc, XmlNode parent, string name, Quaternion q)
        {
            return CreateNode(doc, parent, name, Join(q.x, q.y, q.z, q.w));
        }

        public static XmlNode CreateColorNode(XmlDocument doc, XmlNode parent, string name, Color32 c)
        {
            return CreateNode(doc, parent, name, Join(c.r, c.g, c.b, c.a));
        }

        public static bool GetFloat(XmlNode parent, string name, out float fValue)
        {
            fValue = 0f;
            string str = GetNodeValue(parent, name);
            return null != str && float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue);
        }

        public static bool GetInt(XmlNode parent, string name, out int nValue)
        {
            nValue = 0;
            string str = GetNodeValue(parent, name);
            return null != str && int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue);
        }

        public static bool GetVector2(XmlNode parent, string name, out Vector2 v)
        {
            v = Vector2.zero;
            float[] arr;
            if (!Split(parent, name, 2, out arr))
            {
                return false;
            }
            v = new Vector2(arr[0], arr[1]);
            return true;
        }

        /// <summary>
        /// Reads the text of node itself (as CreateVector2Node writes it); false, with zero, when
        /// the node is null or its text is not two numbers.
        /// </summary>
        public static bool GetVector2(XmlNode node, out Vector2 v)
        {
            v = Vector2.zero;
            float[] arr;
            if (null == node || !Split(node.InnerText, 2, out arr))
            {
                return false;
            }
            v = new Vector2(arr[0], arr[1]);
            return true;
        }

        public static bool GetVector3(XmlNode parent, string name, out Vector3 v)
        {
            v = Vector3.zero;
            float[] arr;
            if (!Split(parent, name, 3, out arr))
            {
                return false;
            }
            v = new Vector3(arr[0], arr[1], arr[2]);
            return true;
        }

        public static bool GetRotation(XmlNode parent, string name, out Quaternion q)
        {
            q = Quaternion.identity;
            float[] arr;
            if (!Split(parent, name, 4, out arr))
            {
                return false;
            }
            q = new Quaternion(arr[0], arr[1], arr[2], arr[3]);
            return true;
        }

        public static bool GetColor(XmlNode parent, string name, out Color32 c)
        {
            c = new Color32(0, 0, 0, 0);
            float[] arr;
            if (!Split(parent, name, 4, out arr))
            {
                return false;
            }
            c = new Color32((byte)arr[0], (byte)arr[1], (byte)arr[2], (byte)arr[3]);
            return true;
        }

        private static string Join(params float[] values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                parts[i] = values[i].ToString("R", CultureInfo.InvariantCulture);
            }
            return string.Join(",", parts);
        }

        private static bool Split(XmlNode parent, string name, int nCount, out float[] arr)
        {
            return Split(GetNodeValue(parent, name), nCount, out arr);
        }

        private static bool Split(string str, int nCount, out float[] arr)
        {
            arr = new float[nCount];
            if (null == str)
            {
                return false;
            }
            string[] parts = str.Split(',');
            if (parts.Length != nCount)
            {
                return false;
            }
            for (int i = 0; i < nCount; i++)
            {
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out arr[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
