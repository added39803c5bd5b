/*
 * Holds the HUD's text state: a queue of timed messages guarded by m_objSyncMsg, plus two
 * single-slot status messages (resource loading and statistics) that expire after their own hold
 * time. Producers call AddMessage or the Set methods, and each of these posts a change. A caller
 * that runs periodically uses TryPop to expire the oldest queued message and clear any timed-out
 * status slot. TryPop posts a change only if it removed something. GetMessages hands readers a
 * copy taken under the lock. Exec splits a command line on spaces and passes the pieces to the
 * console singleton.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MinoLix.Game;
using MinoLix.Network.Sock;
using MinoLix.UIMgr;
using MinoLix.UI;
using UnityEngine;
namespace MinoLix.HUD
{
    /// <summary>
    /// 关于HUD，游戏中显示的文字用这个类来进行线程安全处理，数据结构直接选择数组，不考虑增加删除的迭代问题
    /// 在发送PostChange的时候，用另外的地方缓存记录列表更新之后的数据，这样其他地方都不用考虑线程同步
    /// </summary>
    public class HUDModel : UIModel
    {
        public struct HUDMessage
        {
                public string strMessage;
                public System.DateTime startTime;
                public double fHoldTime;
                public MessageColor fontColor;
                /// <summary>
                /// startTime is read from the local clock at construction, and holdTime defaults to
                /// 3 seconds.
                /// </summary>
                internal HUDMessage(string msg, MessageColor fontCol, double holdTime = 3)
                {
                        strMessage = msg;
                        fHoldTime = holdTime;
                        fontColor = fontCol;
                        startTime = System.DateTime.Now;
                }
        }

        private HUDMessage m_ResLoadingMsg;
        private HUDMessage m_ResStatisticalMsg;

        /// <summary>
        /// The copy is taken inside the lock, so later adds or removals don't change the list the
        /// caller gets back.
        /// </summary>
        public List<HUDMessage> GetMessages()
        {
                List<HUDMessage> tmp = new List<HUDMessage>();
                lock (m_objSyncMsg)
                {
                        for (int index = 0; index < m_Messages.Count; ++index)
                        {
                                tmp.Add(m_Messages[index]);
                        }
                        return tmp;
                }
        }

        /// <summary>
        /// Only the head of the queue is checked, so each call removes at most one queued message.
        /// If three messages have all expired, clearing them takes three calls.
        /// </summary>
        public void TryPop()
        {
                bool hasUpdate = false; //消息中心是否有变化
                lock(m_objSyncMsg)
                {
                        // 刷消息
                        if (m_Messages.Count > 0)
                        {
                                    
                                long tick = DateTime.Now.Ticks;
                                HUDMessage msg = m_Messages[0];
                                long delta = tick - msg.startTime.Ticks;
                                TimeSpan t = new TimeSpan(delta);
                                // Queued messages use a fixed 3.0-second limit whatever their
                                // fHoldTime. A message added 3.5 seconds ago is removed, while one
                                // added exactly 3.0 seconds ago stays.
                                if ((double)t.TotalSeconds > 3.0)
                                {
                                        m_Messages.RemoveAt(0);
                                        hasUpdate = true;
                                }
                                
                        }
                }
                //如果没有就加载状态的消息考察存活时间，如果时间到就重置掉
                if (!string.IsNullOrEmpty(m_ResLoadingMsg.strMessage))
                {
                        long tick = DateTime.Now.Ticks;
                        long delta = tick - m_ResLoadingMsg.startTime.Ticks;
                        TimeSpan t = new TimeSpan(delta);
                        if ((double)t.TotalSeconds > m_ResLoadingMsg.fHoldTime)
                        {
                                // An empty string marks the slot as free, so the IsNullOrEmpty
                                // check skips it on later calls. A slot that was never set holds a
                                // null string and is skipped the same way.
                                m_ResLoadingMsg.strMessage = "";
                                hasUpdate = true;
                        }
                }
                //统计信息的消息的时间刷新
                if (!string.IsNullOrEmpty(m_ResStatisticalMsg.strMessage))
                {
                        long tick = DateTime.Now.Ticks;
                        long delta = tick - m_ResStatisticalMsg.startTime.Ticks;
                        TimeSpan t = new TimeSpan(delta);
                        if ((double)t.TotalSeconds > m_ResStatisticalMsg.fHoldTime)
                        {
                                m_ResStatisticalMsg.strMessage = "";
                                hasUpdate = true;
                        }
                }
                //抛刷新消息
                if (hasUpdate)
                    this.PostChanged();
                

        }

        public void AddMessage(string message, MessageColor col)
        {
            lock (m_objSyncMsg)
            {
                    // PostChanged is called after the lock is released.
                    m_Messages.Add(new HUDMessage(message, col));
            }
            this.PostChanged();
        }

        public void SetResLoadingMsg(string message, MessageColor col,float holdTime)
        {
                // Replacing the whole struct restarts the slot's timer. The float holdTime is
                // widened to double.
                m_ResLoadingMsg = new HUDMessage(message, col, holdTime);
                this.PostChanged();
        }

        public void SetResStatisticalMsg(string message, MessageColor col, float holdTime)
        {
                m_ResStatisticalMsg = new HUDMessage(message, col, holdTime);
                this.PostChanged();
        }

        public HUDMessage GetResLoadingMsg()
        {
                return m_ResLoadingMsg;
        }

        public HUDMessage GetResStatisticalMsg()
        {
                return m_ResStatisticalMsg;
        }

        public void Exec(string strValue)
        {
                // Splitting on a single space keeps empty entries, and Trim does not remove them.
                // For example, "a  b" gives "a", "", "b".
                string[] strArgs = strValue.Split(' ');
                for (int i = 0; i < strArgs.Length; ++i)
                    strArgs[i] = strArgs[i].Trim();
                Sington<MinoLix.Game.Console>.Instance().ExecuteCommand(strArgs);
        }

        /// <summary>
        /// Every read and write of this list goes through a lock on m_objSyncMsg.
        /// </summary>
        protected List<HUDMessage> m_Messages = new List<HUDMessage>();

        protected object m_objSyncMsg = new object();
    }
}
