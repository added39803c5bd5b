/*
 * Reassembles frames from a byte stream that may arrive split or merged at any point, and hands
 * each body to the MessageBase registered for its type. Recv is a state machine whose state lasts
 * between calls: it reads the two-byte length, then the two-byte type, then length minus 4 body
 * bytes. Partial headers are kept in m_szBuf, and m_nLength counts the bytes gathered so far for
 * the current field. A complete body is decoded as UTF-8 and passed to that handler's Recv, and
 * parsing then returns to the length state.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using MinoLix.Utility;

namespace MinoLix.SocketClient.Message
{
    //
    // Socket 消息管理类，负责管理接收消息后的相关处理
    // 解析方式为：
    // 协议长度（包括本身）+消息ID+消息包体
    // 该项目消息包为json格式，因此消息体格式定义如下：{"data1":"11111", "data2":"22222"}
    // 用上面的消息体作例子，则协议全长：2+2+34=38字节
    // 
    internal class MessageMgr : Sington<MessageMgr>
    {
        // 消息列表
        private Dictionary<Int16, MessageBase> m_dicMessage = new Dictionary<Int16, MessageBase>();

        //
        // 接收类型定义
        //
        enum RecvType
        {
            /// <summary>
            /// Waiting for the two-byte message type, which follows the length on the wire.
            /// </summary>
            e_Head,
            /// <summary>
            /// Waiting for the two-byte total length; parsing starts here and returns here after
            /// each frame or a rejected length.
            /// </summary>
            e_Length,
            /// <summary>
            /// Collecting the body, which is the total length minus 4 bytes.
            /// </summary>
            e_Data
        };

        /// <summary>
        /// 当前的类别
        /// </summary>
        private RecvType m_recvType = RecvType.e_Length;

        /// <summary>
        /// 当前需要解析的消息类
        /// </summary>
        private MessageBase m_curMessage;
        
        /// <summary>
        /// 当前包长度
        /// </summary>
        private int m_nMessageLenght = 0;

        /// <summary>
        /// 当前接收的长度
        /// </summary>
        private int m_nLength = 0;
        
        /// <summary>
        /// 读取的数据包
        /// </summary>
        private Byte[] m_dataBuf = null;

        /// <summary>
        /// 类型长度标志
        /// </summary>
        byte[] m_szBuf = new byte[2];

        /// <summary>
        /// The first handler registered for a type wins; a later registration of the same type is
        /// ignored, so UnRegisterMessage must come first to replace it. The same instance receives
        /// every frame of that type.
        /// </summary>
        public void RegisterMessage(Int16 type, MessageBase message)
        {
            if (m_dicMessage.ContainsKey(type))
            {
                return;
            }

            m_dicMessage.Add(type, message);
            return;
        }

        /// <summary>
        /// Removing a type that was never registered does nothing.
        /// </summary>
        public void UnRegisterMessage(Int16 type)
        {
            if (!m_dicMessage.ContainsKey(type))
            {
                return;
            }
            m_dicMessage.Remove(type);
            return;
        }

        //
        // 服务器接收到的数据字节流
        //
        public void Recv(Byte[] data, int length)
        {
            // index walks data while length counts the bytes still unread. Each state consumes
            // some of them, and the loop repeats until none are left, so one call can complete
            // several frames. Example: a 1-byte chunk stores half the length and returns; a
            // following 3-byte chunk completes the length and then reads both type bytes in one
            // step.
            int index = 0;
            while (length > 0)
            {
                switch (m_recvType)
                {
                    case RecvType.e_Head:
                        {
                            // A type field half-filled by an earlier call is completed byte by
                            // byte from this chunk.
                            if (m_nLength != 0)
                            {
                                for (; m_nLength < 2 && length > 0; length--)
                                {
                                    m_szBuf[m_nLength++] = data[index++];
                                }
                            }
                            else if (length < 2)
                            {
                                // Only one byte is available, so it is saved and the type is
                                // decoded on a later call.
                                for (; length > 0; length--)
                                {
                                    m_szBuf[m_nLength++] = data[index++];
                                }
                            }

                            // Either the saved bytes are now complete, or this chunk holds both
                            // type bytes and they are read straight from data.
                            if (m_nLength == 2 || length >= 2)
                            {
                                short type;
                                if (m_nLength == 2)
                                {
                                    byte[] arr = new byte[2] { m_szBuf[0], m_szBuf[1] };
                                    // Decoded big-endian, matching how MessageBase.SendMessage
                                    // writes the type.
                                    Array.Reverse(arr);
                                    type = BitConverter.ToInt16(arr, 0);
                                }
                                else
                                {
                                    byte[] arr = new byte[2] { data[index++], data[index++] };
                                    Array.Reverse(arr);
                                    type = BitConverter.ToInt16(arr, 0);

                                    // 注意长度扣除
                                    length -= 2;
                                }

                                // An unregistered type still has its body read, which is then
                                // discarded without dispatch.
                                if (!m_dicMessage.TryGetValue(type, out m_curMessage))
                                {
                                    Debug.Log(" RenderMessageMgr m_dicMessage not ContainKey : " + type);
                                }

                                m_recvType = RecvType.e_Data;
                                // 长度置0，重新计算长度
                                m_nLength = 0;
                            }

                            break;
                        }
                    case RecvType.e_Length:
                        {
                            // Same partial-field handling as the type state, sharing m_szBuf and
                            // m_nLength.
                            if (m_nLength != 0)
                            {
                                for (; m_nLength < 2 && length > 0; length--)
                                {
                                    m_szBuf[m_nLength++] = data[index++];
                                }
                            }
                            else if (length < 2)
                            {
                                for (; length > 0; length--)
                                {
                                    m_szBuf[m_nLength++] = data[index++];
                                }
                            }

                            if (m_nLength == 2 || length >= 2)
                            {
                                if (m_nLength == 2)
                                {
                                    byte[] arr = new byte[2];
                                    arr[0] = m_szBuf[0];
                                    arr[1] = m_szBuf[1];
                                    Array.Reverse(arr);
                                    // The value is a signed Int16, so a first byte of 0x80 or more
                                    // gives a negative length, which the check below rejects.
                                    m_nMessageLenght = BitConverter.ToInt16(arr, 0);
                                }
                                else
                                {
                                    byte[] arr = new byte[2];
                                    arr[0] = data[index++];
                                    arr[1] = data[index++];
                                    Array.Reverse(arr);
                                    m_nMessageLenght = BitConverter.ToInt16(arr, 0);

                                    // 注意长度扣除
                                    length -= 2;
                                }

                                // 包长度至少包含长度2和类型2字节
                                if (m_nMessageLenght < 4)
                                {
                                    // The rest of this chunk is dropped and no handler is called;
                                    // the next call starts again at a length field.
                                    Debug.Log(" RenderMessageMgr invalid message length : " + m_nMessageLenght);
                                    m_recvType = RecvType.e_Length;
                                    m_nLength = 0;
                                    return;
                                }

                                // The type follows the length on the wire, so the type state comes
                                // next.
                                m_recvType = RecvType.e_Head;
                                // 长度置0，重新计算长度
                                m_nLength = 0;
                            }

                            break;
                        }

                    case RecvType.e_Data:
                        {
                            // The buffer is allocated only on entering the body; a body spread
                            // over several calls keeps filling it from m_nLength. A total length
                            // of 38 gives a 34-byte buffer.
                            if (m_nLength == 0)
                            {
                                // 减去长度2和类型2字节
                                m_dataBuf = new Byte[m_nMessageLenght - 4];
                            }

                            // Stops at the end of the body even when the chunk holds more; the
                            // extra bytes stay for the next frame's length.
                            while (0 < length && m_nLength < m_nMessageLenght - 4)
                            {
                                m_dataBuf[m_nLength++] = data[index++];
                                length--;
                            }
                                
                            // A total length of exactly 4 gives an empty body, which is dispatched
                            // as an empty string when this state next runs with input left.
                            if (m_nLength == m_nMessageLenght - 4)
                            {
                                if (m_curMessage != null)
                                {
                                    m_curMessage.Recv(Encoding.UTF8.GetString(m_dataBuf));
                                }
                                // Returns to the length state for the next frame.
                                m_recvType = RecvType.e_Length;
                                m_nLength = 0;
                            }

                            break;
                        }

                    default:
                        break;
                }
            }
        }

        public MessageMgr()
        {
            
        }
    }
}
