/*
 * Measures HTTP transfer speed in bytes per second, over windows of at least one second, both
 * overall and per request guid. Callers report byte counts through AddHttpSpeedInfo and, for guids
 * registered with RegistSubHttpListen, through UpdateHttpSpeedSubInfo. Tick, called repeatedly,
 * turns the accumulated counts into rates once a window closes, resets the counters and notifies
 * RegistUpdate listeners. Speeds are read back in KB/s rounded to two places, and the fastest
 * per-guid download rate of the last window is held in a static shared by all entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MinoLix.Net
{
    public class HttpSpeedWrapper:Sington<HttpSpeedWrapper>
    {
        private DateTime m_oldTime = DateTime.Now;
        private double m_downloadSpeed=0;
        private double m_uploadSpeed=0;
        private Int64 m_DownLoadSize = 0;
        private Int64 m_UpLoadSize = 0;
        private object syncObj = new object();

        

        public double DownLoadSpeed
        {
            // Bytes per second divided by 1024 and rounded, so 2048000 B/s reads as 2000.
            get {  return Math.Round(m_downloadSpeed / 1024,2);}
        }
        public double UploadSpeed
        {
            get { return Math.Round(m_uploadSpeed / 1024,2);}
        }

        private TickCallBack m_TickCallBack;
        /// <summary>
        /// The per-guid peak is reset on every call, but rates are recomputed only after at least
        /// 1000 ms have passed since the last closed window; shorter intervals leave the counters
        /// accumulating. Example: 5120000 bytes over 2500 ms gives 5120000 / 2500 * 1000 = 2048000
        /// B/s.
        /// </summary>
        public void Tick()
        {
            DateTime newTime = DateTime.Now;
            {
                SubHttpSpeed.ResetState();
                Int64 temp = (Int64)Math.Round((newTime-m_oldTime).TotalMilliseconds);
                if (1000 <= temp)
                {
                    m_downloadSpeed =  (double)m_DownLoadSize /temp * 1000;
                    m_DownLoadSize = 0;
                    m_uploadSpeed = (double)m_UpLoadSize / temp * 1000;
                    m_UpLoadSize = 0;
                    lock (m_dicSubSpeed)
                    {
                        for (int i = 0; i < m_dicSubSpeed.Count; ++i)
                        {
                            // ElementAt walks the value collection on each pass; the loop runs
                            // under the dictionary lock so registration changes cannot interleave.
                            var speedInfo = m_dicSubSpeed.Values.ElementAt(i);
                            if(speedInfo!=null)
                            { 
                                speedInfo.Update(temp);
                            }
                        }
                    }

                    m_oldTime = newTime;
                    // Listeners fire once per closed window, after all rates have been updated.
                    if(m_TickCallBack!=null)
                    { 
                        m_TickCallBack();
                    }
                }
            }
        }

        //下载和上传速度
        public void AddHttpSpeedInfo(Int64 size, HttpDUType type)
        {
            lock (syncObj)
            {
                if (HttpDUType.Download == type)
                {
                    m_DownLoadSize += size;
                }
                else
                {
                    m_UpLoadSize += size;
                }
            }
        }

        /// <summary>
        /// Bytes for a guid that was never registered, or has been unregistered, are dropped.
        /// </summary>
        public void UpdateHttpSpeedSubInfo(string guid, Int64 size, HttpDUType type)
        {

            lock (m_dicSubSpeed)
            {
                if (m_dicSubSpeed.ContainsKey(guid))
                {
                    var SubSpeed = m_dicSubSpeed[guid];
                    if (HttpDUType.Download == type)
                    {
                        SubSpeed.m_DownLoadSize += size;
                    }
                    else
                    {
                        SubSpeed.m_UpLoadSize += size;
                    }
                }
            }
        }

        //请求包的下载和上传速度

        public double GetSubHttpSpeed(string guid, HttpDUType type)
        {
            lock (m_dicSubSpeed)
            {
                // Unknown guids report 0.0 rather than throwing.
                if (m_dicSubSpeed.ContainsKey(guid))
                {
                    if (type == HttpDUType.Download)
                        return Math.Round(m_dicSubSpeed[guid].m_downloadSpeed / 1024,2);
                    else
                        return Math.Round(m_dicSubSpeed[guid].m_uploadSpeed / 1024,2) ;
                }
                return 0.0;
            }
        }

        /// <summary>
        /// Peak per-guid download speed from the most recent window, in KB/s; the stored value is
        /// -1 when no entry has updated since the last reset.
        /// </summary>
        public double GetSubHttpSpeed()
        {
            return Math.Round(SubHttpSpeed.s_GlobalSubSpeedOfDown / 1024,2);
        }
        public void RegistUpdate(TickCallBack callBack)
        {
            m_TickCallBack += callBack;
        }


        private Dictionary<string, SubHttpSpeed> m_dicSubSpeed = new Dictionary<string, SubHttpSpeed>();

        public void UnRegistSubHttpListen(string guid)
        {
            lock (m_dicSubSpeed)
            {
                if (m_dicSubSpeed.ContainsKey(guid))
                    m_dicSubSpeed.Remove(guid);
            }
        }
        //绑定一个请求包的监听时间
        public void RegistSubHttpListen(string guid)
        {
            lock (m_dicSubSpeed)
            {
                // Registering an existing guid keeps its current counters.
                if (!m_dicSubSpeed.ContainsKey(guid))
                {
                    m_dicSubSpeed.Add(guid, new SubHttpSpeed());
                }
            }
        }

        public void ClearAllSub()
        {
            lock(m_dicSubSpeed)
            {
                m_dicSubSpeed.Clear();
            }
        }

        //下载包的监听类
        class SubHttpSpeed
        {
            public static void ResetState()
            {
                s_GlobalSubSpeedOfDown = -1;
            }
            public static double s_GlobalSubSpeedOfDown = -1;
            public string m_guid;
            public double m_downloadSpeed = 0;
            public double m_uploadSpeed = 0;
            public Int64 m_DownLoadSize = 0;
            public Int64 m_UpLoadSize = 0;
            /// <summary>
            /// talSec is the window length in milliseconds from Tick, so dividing and then
            /// multiplying by 1000 gives bytes per second. The counters are zeroed for the next
            /// window. The static peak takes this entry's download rate when it is the first update
            /// after a reset or faster than the current peak.
            /// </summary>
            public void Update(Int64 talSec)
            {
                m_downloadSpeed = (double)m_DownLoadSize / talSec * 1000;
                m_DownLoadSize = 0;
                m_uploadSpeed = (double)m_UpLoadSize / talSec * 1000;
                m_UpLoadSize = 0;

                //取最大下载速度
                if (-1 == s_GlobalSubSpeedOfDown || s_GlobalSubSpeedOfDown < m_downloadSpeed)
                {
                    s_GlobalSubSpeedOfDown = m_downloadSpeed;
                }
            }
        }

        public enum HttpDUType
        {
            Upload = 0,
            Download = 1,
        }

        public delegate void TickCallBack();
    }
}
