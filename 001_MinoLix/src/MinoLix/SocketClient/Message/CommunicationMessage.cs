/*
 * Carries a peer-to-peer text message over the socket link: a sender id, a receiver id and any
 * extra string fields. Sending turns these fields into message values under their keys and hands
 * them to the base class. Receiving sorts the text into server acknowledgements, which carry an
 * error code, and incoming messages from other clients, which go to every callback registered
 * through the static event.
 */
using System;
using System.Collections.Generic;
using MinoLix.Utility;
using LitJson;
using UnityEngine;

namespace MinoLix.SocketClient.Message
{
	internal class CommunicationMessage : MessageBase
	{
		private string m_strFromUuid = string.Empty;
		private string m_strToUuid = string.Empty;
		private Dictionary<string, string> m_dicMessages = new Dictionary<string, string>();
        /// <summary>
        /// Static, so the single instance registered with MessageMgr passes incoming messages to
        /// listeners registered from anywhere.
        /// </summary>
        private static event OnRecCommunicationMsg m_Callback;

		public CommunicationMessage()
		{
		}

		public CommunicationMessage(string fromUuid, string toUuid, Dictionary<string, string> messages)
		{
			m_strFromUuid = fromUuid;
			m_strToUuid = toUuid;
			foreach (var key in messages.Keys)
			{
				if (!m_dicMessages.ContainsKey(key))
				{
					m_dicMessages.Add(key, messages[key]);
				}
			}
		}

		public override void InitValues()
		{
			AddValue("from_uuid", new DataVariant(m_strFromUuid));
			AddValue("to_uuid", new DataVariant(m_strToUuid));
			foreach (var key in m_dicMessages.Keys)
			{
				AddValue(key, new DataVariant(m_dicMessages[key]));
			}
			m_messageType = MessageType.CommunicationMessage;
		}

		public override bool SendMessage()
		{
			// Values are filled in just before sending, so they reflect the fields at send time.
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
				// The test is a substring search on the raw text, so any payload that contains the
				// word errorcode is handled as an acknowledgement.
				if (strRecieve.Contains("errorcode"))
				{
					if (rec["errorcode"].ToString() == "0")
					{
						Debug.Log(" 发送消息 成功");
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

						Debug.LogWarning("[RenderCommunicationMessage] error code: " + m_nErrorcode + "  Error  Message  :  " + m_strError);
					}
				}
				else
				{
                    if (null != m_Callback)
                    {
                        m_Callback.Invoke(rec);
                    }
				}
			}
			catch (Exception ex)
			{
				// Parse failures, missing keys and non-numeric codes all end here, leaving the
				// exception text in m_strError.
				Debug.LogWarning("[RenderCommunicationMessage] " + ex.Message + "\n" + ex.StackTrace);
				m_strError = ex.Message;
			}
		}

        public static void RegistCallbackFunc(OnRecCommunicationMsg cb)
        {
            m_Callback += cb;
        }
        public static void UnRegistCallbackFunc(OnRecCommunicationMsg cb)
        {
            m_Callback -= cb;
        }
	}
}
