/*
 * Holds the 16-bit type codes written after the length in each frame. A handler must be registered
 * in MessageMgr under the same value the sender puts in m_messageType.
 */
using System;
using UnityEngine;

namespace MinoLix.SocketClient.Message
{
    //
    // Socket 消息类型
    //
    class MessageType
    {
        #region MessageType ClientMessage To ServerMessage
        /// <summary>
        /// 注册协议类型
        /// </summary>
        public static Int16 RegisterMessage = 1000;
        /// <summary>
        /// 通讯消息
        /// </summary>
        public static Int16 CommunicationMessage = 1001;
        /// <summary>
        /// 心跳消息
        /// </summary>
        public static Int16 HeartMessage = 1002;
        #endregion

        public MessageType()
        {
            
        }
    };
}
