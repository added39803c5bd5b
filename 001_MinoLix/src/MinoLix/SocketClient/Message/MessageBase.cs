/*
 * Builds the outgoing frame for one socket message. A subclass fills m_mapData through AddValue
 * and sets m_messageType. SendMessage then serializes the map to JSON and puts a two-byte total
 * length and a two-byte type in front of it before handing the bytes to the shared SClient. Recv
 * is the hook MessageMgr calls with the decoded body text of an incoming frame of the registered
 * type.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using MinoLix.Utility;

namespace MinoLix.SocketClient.Message
{
    //
    // Socket 消息基类
    // 所有的消息类（如登陆类）都必须继承该类，否则可能引发解析异常
    // 解析方式为：
    // 协议长度（包括本身）+消息ID+消息包体
    // 该项目消息包为json格式，因此消息体格式定义如下：{"data1":"11111", "data2":"22222"}
    // 用上面的消息体作例子，则协议全长：2+2+34=38字节
    // 
    internal class MessageBase
    {
        /// <summary>
        /// 消息type
        /// </summary>
        protected short m_messageType;
        /// <summary>
        /// 消息总长度
        /// </summary>
        protected short m_nDataLength;
        /// <summary>
        /// 消息体原始数据
        /// </summary>
        protected string m_strData;
        /// <summary>
        /// 消息结果码
        /// </summary>
        protected int m_nErrorcode;
        /// <summary>
        /// 消息错误原因
        /// </summary>
        protected string m_strError;
        /// <summary>
        /// 消息体解析后数据
        /// </summary>
        protected Dictionary<string, DataVariant> m_mapData = new Dictionary<string, DataVariant>();

        public MessageBase()
        {

        }

        /// <summary>
        /// Hook for a subclass to fill m_mapData and set m_messageType. The base does nothing here
        /// and never assigns m_messageType, so a plain MessageBase sends type 0.
        /// </summary>
        public virtual void InitValues()
        {
        }

        public string ToJson()
        {
            string data = string.Empty;
            JsonData jd = new JsonData();
            // Every value is written through its ToString, so numbers and flags reach the server
            // as JSON strings. The key order follows the dictionary's enumeration.
            foreach (var key in m_mapData.Keys)
            {
                jd[key] = m_mapData[key].ToString();
            }
            data = jd.ToJson();

            return data;
        }

        protected bool AddValue(string key, DataVariant variant, bool bReplace = true)
        {
            // With bReplace false an existing key keeps its old value and false is returned;
            // otherwise the key is set or overwritten.
            if (!bReplace && m_mapData.ContainsKey(key))
            {
                return false;
            }
            m_mapData[key] = variant;
            return true;
        }

        public virtual void Recv(string strRecieve)
        {
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <returns></returns>
        public virtual bool SendMessage()
        {
            m_strData = ToJson();
            List<byte> arrData = new List<byte>();

            // 包括包头信息(总长度2+消息类型2)+消息内容
            m_nDataLength = (Int16)(m_strData.Length + 4);
            
            // 消息长度
            var arrLength = BitConverter.GetBytes(m_nDataLength);
            // BitConverter uses host byte order, so reversing gives big-endian on little-endian
            // hosts, which is the order MessageMgr reverses back on receipt. For a 12-character
            // body, the length 16 goes out as 00 10 and type 1000 goes out as 03 E8.
            Array.Reverse(arrLength);
            arrData.AddRange(arrLength);
            
            // 消息类型
            var arrMsgType = BitConverter.GetBytes(m_messageType);
            Array.Reverse(arrMsgType);
            arrData.AddRange(arrMsgType);

            // 消息内容
            var arrMsgContent = Encoding.UTF8.GetBytes(m_strData);
            arrData.AddRange(arrMsgContent);
            
            byte[] arrSendData = new byte[arrData.Count];
            arrData.CopyTo(arrSendData);

            // Returns whatever SClient.SendMessage reports for the assembled frame.
            return Sington<SClient>.Instance().SendMessage(arrSendData);
        }
    }
}
