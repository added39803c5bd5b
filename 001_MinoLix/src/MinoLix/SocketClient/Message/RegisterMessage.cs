/*
 * Registers the client with the server. The frame carries a uuid and an authorization string built
 * from the given parameters, and the reply's errorcode tells whether registration succeeded. A
 * non-zero code and its msg are kept in m_nErrorcode and m_strError.
 */
using System;
using System.Collections.Generic;
using LitJson;
using MinoLix.Impl;
using MinoLix.Utility;
using UnityEngine;

namespace MinoLix.SocketClient.Message
{
    //
    // 注册消息：向服务器发送uuid和授权信息
    // 返回数据里面定义是否注册成功
    //
    internal class RegisterMessage : MessageBase
    {
        /// <summary>
        /// 请求的uuid
        /// </summary>
        private string m_strUid = string.Empty;
        /// <summary>
        /// 授权码
        /// </summary>
        private string m_strAuthor = string.Empty;

        public RegisterMessage()
        {
            
        }

        public RegisterMessage(string uid, Dictionary<string, string> pList)
        {
            m_strUid = uid;
            // The authorization text is computed once here by HttpHeader.createHeaders. The
            // parameterless constructor leaves both fields empty.
            m_strAuthor = HttpHeader.createHeaders(pList);
        }

        public override void InitValues()
        {
            AddValue("uuid", new DataVariant(m_strUid), true);
            AddValue("authorization", new DataVariant(m_strAuthor), true);

            m_messageType = MessageType.RegisterMessage;
        }

        public override bool SendMessage()
        {
            // InitValues must run first, because it fills the map and sets the type; without it
            // the base would send type 0 with no fields.
            InitValues();
            return base.SendMessage();
        }

        public override void Recv(string strRecieve)
        {
            // An empty body, such as MessageMgr dispatches for a 4-byte frame, is ignored.
            if (string.Empty == strRecieve)
            {
                return;
            }

            try
            {
                JsonData jd = JsonMapper.ToObject(strRecieve);
                // Success requires errorcode to read "0" as text.
                if (jd["errorcode"].ToString() == "0")
                {
                    Debug.Log("[RegisterMessage] : 注册 成功");
                }
                else
                {
                    lock (this)
                    {
                        m_nErrorcode = Convert.ToInt32(jd["errorcode"].ToString());
                    }
                    lock (this)
                    {
                        m_strError = jd["msg"].ToString();
                    }
                    Debug.LogWarning("[RenderRegisterMessage] error code: " + m_nErrorcode + "  Error  Message  :  " + m_strError);
                }
            }
            catch (Exception e)
            {
                // Any parse or conversion failure ends here. Only m_strError is updated, and
                // m_nErrorcode keeps its earlier value.
                Debug.LogWarning("[RenderRegisterMessage] " + e.Message + "\n" + e.StackTrace);
                m_strError = e.Message;
            }
        }
    }
}
