using System.Xml;
using MinoLix.Game;

namespace MinoLix.DataMgr
{
    public static partial class XmlWrapper
    {
        /// <summary>
        /// Adds element name holding the material's own nodes (EmMaterial.SerializeOut).
        /// </summary>
        public static XmlNode CreateMaterialNode(XmlDocument doc, XmlNode parent, string name, EmMaterial material)
        {
            XmlNode node = CreateSubNode(doc, parent, name);
            if (null != material)
            {
                material.SerializeOut(doc, node);
            }
            return node;
        }

        /// <summary>
        /// Reads the material written by CreateMaterialNode; false (material null) when the
        /// element is missing.
        /// </summary>
        public static bool GetMaterial(XmlNode parent, string name, out EmMaterial material)
        {
            material = null;
            XmlNode node = null == parent ? null : parent.SelectSingleNode(name);
            if (null == node)
            {
                return false;
            }
            material = new EmMaterial();
            return material.SerializeIn(node.OwnerDocument, node);
        }
    }
}
