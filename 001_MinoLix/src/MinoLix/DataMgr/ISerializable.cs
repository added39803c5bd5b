using System.Xml;

namespace MinoLix.DataMgr
{       
    /// <summary>
	/// 可序列化的类的接口，包括输入和输出
	/// </summary>
    public interface ISerializable
    {
        /// <summary>
        /// 输出序列化
        /// </summary>
        /// <param name="doc">xml文档</param>
        /// <param name="parent">父结点</param>
        void SerializeOut(XmlDocument doc, XmlNode parent);

        /// <summary>
        /// 输入序列化
        /// </summary>
        /// <param name="doc">xml文档</param>
        /// <param name="parent">父结点</param>
        /// <returns>成功true， 失败false</returns>
        bool SerializeIn(XmlDocument doc, XmlNode parent);
    }
}
