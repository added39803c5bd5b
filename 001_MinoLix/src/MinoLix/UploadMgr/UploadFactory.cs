/*
 * Runs Uploader jobs with at most m_nMaxCount of them, set to 1, running at a time. m_Uploaders is
 * a first-in, first-out list of waiting jobs and m_Uploadings holds the running ones.
 * CreateAsyncUploader either starts a new job or queues it. When a running job ends,
 * OnEndAsyncOperation removes it and starts the oldest waiting job. All list access takes
 * lock(this), which is reentrant, so OnEndAsyncOperation can call Popup while already holding it.
 */
using System;
using System.Collections.Generic;
using MinoLix.Net;
using MinoLix.Utility;
using UnityEngine;

namespace MinoLix.UploadMgr
{
    public class UploadFactory
    {
        /// <summary>
        /// 上传
        /// </summary>
        protected List<Uploader> m_Uploaders = new List<Uploader>();
        /// <summary>
        /// Jobs started with ExecuteAsync whose end has not yet been reported to
        /// OnEndAsyncOperation.
        /// </summary>
        protected List<Uploader> m_Uploadings = new List<Uploader>();
        /// <summary>
        /// 最大数量
        /// </summary>
        protected int m_nMaxCount = 1;

        [Obsolete("Use CreateAsyncJob instead!")]
        public Guid CreateUploader(Type type, params object[] args)
        {
            lock (this)
            {
                // Activator throws when args match no constructor, and that exception is not
                // caught here. A type that is not an Uploader yields null from the cast, and
                // Guid.Empty is returned.
                Uploader uploader = Activator.CreateInstance(type, args) as Uploader;
                if (null == uploader)
                {
                    return Guid.Empty;
                }

                uploader.InitValues();
                uploader.InitHeaders();
                // Added to the waiting list without being started; it runs only when
                // OnEndAsyncOperation pops it after a running job ends.
                m_Uploaders.Add(uploader);
                return uploader.GetGuid();
            }
        }

        [Obsolete("Use CreateAsyncUploader<T> instead!")]
        public T CreateUploader<T>(params object[] args) where T : Uploader
        {
            lock (this)
            {
                T uploader = Activator.CreateInstance(typeof(T), args) as T;
                if (null == uploader)
                {
                    return default(T);
                }

                uploader.InitValues();
                uploader.InitHeaders();
                m_Uploaders.Add(uploader);
                return uploader;
            }
        }

        /// <summary>
        /// Runs on the calling thread and is never added to either list, so Clear does not reach
        /// it.
        /// </summary>
        public void CreateSyncJob(Uploader uploader)
        {
            if (null != uploader)
            {
                uploader.InitValues();
                uploader.InitHeaders();
                uploader.Execute();
            }
        }

        public T CreateAsyncUploader<T>(params object[] args) where T : Uploader
        {
            lock (this)
            {
                try
                {
                    T uploader = Activator.CreateInstance(typeof(T), args) as T;
                    if (null == uploader)
                    {
                        return default(T);
                    }

                    uploader.InitValues();
                    uploader.InitHeaders();
                    // With m_nMaxCount at 1, the first job starts at once, and a second job
                    // created while the first runs waits in m_Uploaders.
                    if (m_Uploadings.Count == m_nMaxCount)
                    {
                        m_Uploaders.Add(uploader);
                    }
                    else
                    {
                        m_Uploadings.Add(uploader);
                        uploader.ExecuteAsync(OnEndAsyncOperation);
                    }
                    return uploader;
                }
                catch (Exception e)
                {
                    // A constructor mismatch, or a throw from InitValues, InitHeaders or the start
                    // of ExecuteAsync, is logged and null is returned.
                    Debug.LogError("[UploadFactory.CreateAsyncUploader] " + e.Message + "\n" + e.StackTrace);
                    return default(T);
                }
            }
        }

        public void Clear()
        {
            lock (this)
            {
                for (int i = 0; i < m_Uploaders.Count; i++)
                {
                    // Waiting jobs are force-finished first, then running ones, and both lists end
                    // up empty.
                    m_Uploaders[i].ForceFinish("exit");
                }
                m_Uploaders.Clear();

                for (int i = 0; i < m_Uploadings.Count; i++)
                {
                    m_Uploadings[i].ForceFinish("exit");
                }
                m_Uploadings.Clear();
            }
        }

        private void OnEndAsyncOperation(NetOperationBase inst)
        {
            lock (this)
            {
                // The finished job frees a slot; the oldest waiting job, if any, takes it with the
                // same callback, so the queue drains one job at a time.
                m_Uploadings.Remove(inst as Uploader);
                if (m_Uploadings.Count < m_nMaxCount)
                {
                    Uploader uploader = Popup();
                    if (null != uploader)
                    {
                        m_Uploadings.Add(uploader);
                        uploader.ExecuteAsync(OnEndAsyncOperation);
                    }
                }
            }
        }

        /// <summary>
        /// Removes and returns the oldest waiting job, or null when none is waiting.
        /// </summary>
        public Uploader Popup()
        {
            lock (this)
            {
                if (0 == m_Uploaders.Count)
                {
                    return null;
                }

                Uploader uploader = m_Uploaders[0];
                m_Uploaders.RemoveAt(0);
                return uploader;
            }
        }
    }
}
