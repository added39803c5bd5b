/*
 * Builds the periodic heartbeat that ClientAgent sends, whose only field is the user's id under
 * the key uuid, and reads the server's reply. A reply with error code 0 is logged as success; any
 * other code and its msg text are stored on the message.
 */
using System;
using MinoLix.Utility;
using LitJson;
using UnityEngine;

namespace MinoLix.SocketClient.Message
{
    internal class HeartMessage : MessageBase
    {
        private string m_strUid = string.Empty;

        public HeartMessage()
        {
        }

        public HeartMessage(string uuid)
        {
            m_strUid = uuid;
        }

        /// <summary>
        /// Called from SendMessage so the value and message type are set just before the base class
        /// sends them.
        /// </summary>
        public override void InitValues()
        {
            AddValue("uuid", new DataVariant(m_strUid));
            m_messageType = MessageType.HeartMessage;
        }

        public override bool SendMessage()
        {
            InitValues();
            return base.SendMessage();
        }

        public override void Recv(string strRecieve)
        {
            if (string.Empty == strRecieve)
            {
                return;
            }
            try
            {
                JsonData rec = JsonMapper.ToObject(strRecieve);
                if (rec["errorcode"].ToString() == "0")
                {
                    Logger.Info("[RenderHeartMessage] : 心跳  操作成功");
                }
                else
                {
                    lock (this)
                    {
                        m_nErrorcode = Convert.ToInt32(rec["errorcode"].ToString());
                    }
                    lock (this)
                    {
                        m_strError = rec["msg"].ToString();
                    }

                    Debug.LogWarning("[RenderHeartMessage] error code: " + m_nErrorcode);
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON, or a reply lacking errorcode or msg, ends here and stores the
                // exception text.
                Debug.LogWarning("[RenderHeartMessage] " + ex.Message + "\n" + ex.StackTrace);
                m_strError = ex.Message;
            }
        }
    }
}
