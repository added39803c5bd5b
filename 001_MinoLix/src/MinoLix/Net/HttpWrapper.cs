using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace MinoLix.Net
{
    /// <summary>
    /// One HTTP exchange over the native HttpWebRequest library (through EmWebRequest). Parameters
    /// may be added before Connect; Connect creates the request, headers and timeouts follow, then
    /// Send/WaitForResponse run it synchronously, or GetAsync/PostAsync start it and report through
    /// the callbacks from the native worker thread. A POST body is url-encoded form fields, or
    /// multipart/form-data as soon as a file is added.
    /// </summary>
    public class HttpWrapper
    {
        private class Parameter
        {
            public string m_strKey;
            public DataVariant m_Value;
            public string m_strFileKey;
            public bool m_bFile;
            public string m_strMimeType;
        }

        private string m_strUrl;
        private bool m_bPost;
        private HttpWebRequest m_Request = null;
        private int m_nReadTimeout = 0;
        private int m_nWriteTimeout = 0;
        private List<Parameter> m_Parameters = new List<Parameter>();
        private string m_strBoundary = "----MinoLixBoundary" + Guid.NewGuid().ToString("N");
        private byte[] m_arrSendContent = null;
        private byte[] m_arrData = null;
        private string m_strException = "";
        private WebExceptionStatus m_eExceptionCode = WebExceptionStatus.Success;
        private bool m_bDispatched = false;
        private bool m_bAborted = false;
        private ManualResetEvent m_evtDone = new ManualResetEvent(false);
        private OnProgressChanged m_cbWaitProgress = null;

        public HttpWrapper(string url, bool isPost)
        {
            m_strUrl = url;
            m_bPost = isPost;
        }

        public string GetUrl()
        {
            return m_strUrl;
        }

        public bool IsPost()
        {
            return m_bPost;
        }

        /// <summary>
        /// Creates the request for the address; false (with the reason in GetException) when the
        /// address is empty or not an http(s) URL.
        /// </summary>
        public bool Connect()
        {
            try
            {
                Uri uri = new Uri(m_strUrl);
                if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                {
                    throw new NotSupportedException("unsupported scheme: " + uri.Scheme);
                }
                m_Request = HttpWebRequest.Create(m_strUrl);
                m_Request.Method = m_bPost ? "POST" : "GET";
                return true;
            }
            catch (Exception e)
            {
                SetException("[HttpWrapper.Connect] " + (m_strUrl ?? "null") + ": " + e.Message, WebExceptionStatus.NameResolutionFailure);
                return false;
            }
        }

        public void KeepAlive(bool bKeepAlive)
        {
            m_Request.KeepAlive = bKeepAlive;
        }

        /// <summary>
        /// Connect timeout in milliseconds; 0 leaves it to the native default.
        /// </summary>
        public void SetTimeout(int nTimeout)
        {
            m_Request.Timeout = nTimeout;
        }

        public void SetReadTimeout(int nTimeout)
        {
            m_nReadTimeout = nTimeout;
        }

        public void SetWriteTimeout(int nTimeout)
        {
            m_nWriteTimeout = nTimeout;
        }

        public int GetReadTimeout()
        {
            return m_nReadTimeout;
        }

        public int GetWriteTimeout()
        {
            return m_nWriteTimeout;
        }

        /// <summary>
        /// Sets the headers every request carries: agent, accept, and for a POST the body type.
        /// </summary>
        public void ApplyDefaultHeaders()
        {
            m_Request.UserAgent = "MinoLix";
            m_Request.Accept = "*/*";
            if (m_bPost)
            {
                m_Request.ContentType = HasFiles() ? "multipart/form-data; boundary=" + m_strBoundary : "application/x-www-form-urlencoded";
            }
        }

        /// <summary>
        /// A standard header goes through the request's property of that name, any other one into
        /// its header map; a later value replaces an earlier one.
        /// </summary>
        public void AddHeader(string key, string value)
        {
            switch (DefaultHttpHeader.s_HttpHeaders[key])
            {
                case DefaultHttpHeader.HeaderKey.Accept: m_Request.Accept = value; break;
                case DefaultHttpHeader.HeaderKey.Connection: m_Request.Connection = value; break;
                case DefaultHttpHeader.HeaderKey.ContentLength: m_Request.ContentLength = long.Parse(value); break;
                case DefaultHttpHeader.HeaderKey.ContentType: m_Request.ContentType = value; break;
                case DefaultHttpHeader.HeaderKey.Except: m_Request.Expect = value; break;
                case DefaultHttpHeader.HeaderKey.Referer: m_Request.Referer = value; break;
                case DefaultHttpHeader.HeaderKey.TransferEncoding: m_Request.TransferEncoding = value; break;
                case DefaultHttpHeader.HeaderKey.UserAgent: m_Request.UserAgent = value; break;
                default: m_Request.Headers[key] = value; break;
            }
        }

        /// <summary>
        /// Adds a form field, or with bFile a file part named strFileKey whose file name is key.
        /// </summary>
        public void AddParameter(string key, DataVariant value, string strFileKey, bool bFile, string strMimeType)
        {
            Parameter param = new Parameter();
            param.m_strKey = key;
            param.m_Value = value;
            param.m_strFileKey = strFileKey;
            param.m_bFile = bFile;
            param.m_strMimeType = string.IsNullOrEmpty(strMimeType) ? "application/octet-stream" : strMimeType;
            m_Parameters.Add(param);
        }

        private bool HasFiles()
        {
            return m_Parameters.Exists(p => p.m_bFile);
        }

        /// <summary>
        /// The body the request sends: empty for a GET or a POST without parameters.
        /// </summary>
        public byte[] GetSendContent()
        {
            if (m_arrSendContent != null)
            {
                return m_arrSendContent;
            }
            if (!m_bPost || m_Parameters.Count == 0)
            {
                m_arrSendContent = new byte[0];
            }
            else if (!HasFiles())
            {
                StringBuilder sb = new StringBuilder();
                foreach (Parameter param in m_Parameters)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }
                    sb.Append(Uri.EscapeDataString(param.m_strKey)).Append('=').Append(Uri.EscapeDataString(param.m_Value.ToString()));
                }
                m_arrSendContent = Encoding.UTF8.GetBytes(sb.ToString());
            }
            else
            {
                MemoryStream ms = new MemoryStream();
                foreach (Parameter param in m_Parameters)
                {
                    string strHead = "--" + m_strBoundary + "\r\n";
                    if (param.m_bFile)
                    {
                        strHead += "Content-Disposition: form-data; name=\"" + param.m_strFileKey + "\"; filename=\"" + param.m_strKey + "\"\r\nContent-Type: " + param.m_strMimeType + "\r\n\r\n";
                    }
                    else
                    {
                        strHead += "Content-Disposition: form-data; name=\"" + param.m_strKey + "\"\r\n\r\n";
                    }
                    byte[] arrHead = Encoding.UTF8.GetBytes(strHead);
                    byte[] arrValue = param.m_Value.ToBytes();
                    ms.Write(arrHead, 0, arrHead.Length);
                    ms.Write(arrValue, 0, arrValue.Length);
                    ms.Write(Encoding.ASCII.GetBytes("\r\n"), 0, 2);
                }
                byte[] arrTail = Encoding.ASCII.GetBytes("--" + m_strBoundary + "--\r\n");
                ms.Write(arrTail, 0, arrTail.Length);
                m_arrSendContent = ms.ToArray();
            }
            return m_arrSendContent;
        }

        /// <summary>
        /// Starts the synchronous exchange; false (with the reason in GetException) when the native
        /// library refused it.
        /// </summary>
        public bool Send()
        {
            return Dispatch(null, OnWaitProgress, OnWaitFinished, Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Blocks until the reply arrived or failed (starting the exchange if Send did not), calling
        /// cbProgress as data comes in. The result is read through GetData and GetException.
        /// </summary>
        public void WaitForResponse(OnProgressChanged cbProgress)
        {
            m_cbWaitProgress = cbProgress;
            if (!m_bDispatched && !Send())
            {
                return;
            }
            int nWait = m_Request.Timeout + m_nReadTimeout + m_nWriteTimeout;
            if (!m_evtDone.WaitOne(nWait > 0 ? nWait + 5000 : Timeout.Infinite))
            {
                Abort();
                SetException("[HttpWrapper.WaitForResponse] timeout: " + m_strUrl, WebExceptionStatus.Timeout);
            }
        }

        public void GetAsync(OnResponseInfo cbResponse, OnProgressChanged cbProgress, OnFinished cbFinished, string guid)
        {
            DispatchAsync(cbResponse, cbProgress, cbFinished, guid);
        }

        public void PostAsync(OnResponseInfo cbResponse, OnProgressChanged cbProgress, OnFinished cbFinished, string guid)
        {
            DispatchAsync(cbResponse, cbProgress, cbFinished, guid);
        }

        /// <summary>
        /// Starts the exchange; when the native library refuses it, cbFinished is still called once
        /// with the exception set, so the caller's job ends.
        /// </summary>
        private void DispatchAsync(OnResponseInfo cbResponse, OnProgressChanged cbProgress, OnFinished cbFinished, string guid)
        {
            OnFinished cbBoth = state =>
            {
                OnWaitFinished(state);
                if (cbFinished != null)
                {
                    cbFinished(state);
                }
            };
            if (!Dispatch(cbResponse, cbProgress, cbBoth, guid))
            {
                HttpWebRequestState state = new HttpWebRequestState();
                state.HttpWrap = this;
                state.Request = m_Request;
                state.Exception = new WebException(m_strException, m_eExceptionCode);
                cbBoth(state);
            }
        }

        private bool Dispatch(OnResponseInfo cbResponse, OnProgressChanged cbProgress, OnFinished cbFinished, string guid)
        {
            m_bDispatched = true;
            HttpWebRequestState state = new HttpWebRequestState();
            state.HttpWrap = this;
            state.Request = m_Request;
            state.CbOnResponse = cbResponse;
            state.CbOnProgress = cbProgress ?? (s => { });
            state.CbOnFinished = cbFinished;
            if (!EmWebRequest.DispatchWebRequest(state, guid))
            {
                SetException("[HttpWrapper] request not dispatched: " + m_strUrl, WebExceptionStatus.SendFailure);
                m_evtDone.Set();
                return false;
            }
            return true;
        }

        private void OnWaitProgress(HttpWebRequestState state)
        {
            if (m_cbWaitProgress != null)
            {
                m_cbWaitProgress(state);
            }
        }

        private void OnWaitFinished(HttpWebRequestState state)
        {
            if (state.Exception != null)
            {
                SetException(state.Exception.Message, m_bAborted ? WebExceptionStatus.RequestCanceled : WebExceptionStatus.ReceiveFailure);
            }
            else
            {
                m_arrData = state.ArrResult.ToArray();
            }
            m_evtDone.Set();
        }

        private void SetException(string strMessage, WebExceptionStatus eCode)
        {
            m_strException = strMessage;
            m_eExceptionCode = eCode;
        }

        /// <summary>
        /// The reply body; null until a reply arrived.
        /// </summary>
        public byte[] GetData()
        {
            return m_arrData;
        }

        /// <summary>
        /// The error text; empty when nothing failed.
        /// </summary>
        public string GetException()
        {
            return m_strException;
        }

        public WebExceptionStatus GetExceptionCode()
        {
            return m_eExceptionCode;
        }

        /// <summary>
        /// Asks the native library to stop the running exchange; it then finishes with an error.
        /// </summary>
        public void Abort()
        {
            if (m_Request != null && m_bDispatched && m_Request.ID > 0)
            {
                m_bAborted = true;
                m_Request.Abort();
            }
        }

        /// <summary>
        /// Aborts an exchange still running and drops the parameters and reply.
        /// </summary>
        public void Reset()
        {
            if (!m_evtDone.WaitOne(0))
            {
                Abort();
            }
            m_Parameters.Clear();
            m_arrSendContent = null;
        }
    }
}
