using System;

namespace MinoLix.Net
{
    /// <summary>
    /// Base of every network job (uploaders and downloaders): the address, the timeouts in
    /// milliseconds, the last error text, the HttpWrapper in use and a guid naming the job. Start
    /// marks the job running; Finish marks it finished once and then calls the callback given to
    /// Start, which is how the factories and AsyncNetOp learn that it ended.
    /// </summary>
    public abstract class NetOperationBase
    {
        protected string m_strUrl = "";
        protected int m_nTimeout = 0;
        protected int m_nReadTimeout = 0;
        /// <summary>
        /// Empty while no error happened; the job's callers treat any text as a failure.
        /// </summary>
        protected string m_strError = "";
        protected HttpWrapper m_HttpWrapper = null;
        protected Guid m_Guid = Guid.NewGuid();

        private OnEndAsyncOperation m_cbEnd = null;
        private bool m_bFinished = false;
        private DateTime m_StartTime = DateTime.Now;

        public Guid GetGuid()
        {
            return m_Guid;
        }

        /// <summary>
        /// The job's type name, used in log lines.
        /// </summary>
        public string GetName()
        {
            return GetType().Name;
        }

        public string GetErrorMsg()
        {
            return m_strError;
        }

        public string GetUrl()
        {
            return m_strUrl;
        }

        public void SetTimeout(int nTimeout)
        {
            m_nTimeout = nTimeout;
        }

        public void SetReadTimeout(int nTimeout)
        {
            m_nReadTimeout = nTimeout;
        }

        public int GetReadTimeout()
        {
            return m_nReadTimeout;
        }

        /// <summary>
        /// Marks the job running and keeps the callback Finish will call (null for none).
        /// </summary>
        protected void Start(OnEndAsyncOperation callback)
        {
            lock (this)
            {
                m_cbEnd = callback;
                m_bFinished = false;
                m_StartTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Marks the job finished and calls the end callback; a second call does nothing, so a
        /// reply arriving after ForceFinish is not reported twice.
        /// </summary>
        protected void Finish()
        {
            OnEndAsyncOperation callback = null;
            lock (this)
            {
                if (m_bFinished)
                {
                    return;
                }
                m_bFinished = true;
                callback = m_cbEnd;
                m_cbEnd = null;
            }
            if (callback != null)
            {
                callback(this);
            }
        }

        public virtual bool IsFinished()
        {
            lock (this)
            {
                return m_bFinished;
            }
        }

        /// <summary>
        /// True when the job is still running nMilliseconds after it started.
        /// </summary>
        public bool IsTimeout(int nMilliseconds)
        {
            lock (this)
            {
                return !m_bFinished && (DateTime.Now - m_StartTime).TotalMilliseconds > nMilliseconds;
            }
        }

        /// <summary>
        /// Releases the HttpWrapper (aborting a request still running).
        /// </summary>
        public virtual void Reset()
        {
            HttpWrapper http = m_HttpWrapper;
            m_HttpWrapper = null;
            if (http != null)
            {
                http.Reset();
            }
        }

        /// <summary>
        /// Stops the job: keeps strError as its error, aborts a running request and finishes it.
        /// </summary>
        public virtual void ForceFinish(string strError)
        {
            m_strError = strError;
            HttpWrapper http = m_HttpWrapper;
            if (http != null)
            {
                http.Abort();
            }
            Finish();
        }

        /// <summary>
        /// Runs the job on the caller's thread and returns when it ended.
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Starts the job; callback is called from Finish when it ends.
        /// </summary>
        public abstract void ExecuteAsync(OnEndAsyncOperation callback);

        /// <summary>
        /// Progress report of a job run through the engine's web classes; the base does nothing.
        /// </summary>
        internal virtual void OnProgressChanged(float fProgress, int nTotalLength)
        {
        }
    }
}
