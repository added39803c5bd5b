// Stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequest and its handlers
// (real file:// and http:// work).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>Receives the response body.</summary>
    public class DownloadHandler : IDisposable
    {
        internal UnityWebRequest m_request;

        public byte[] data { get { return m_request != null && m_request.isDone ? m_request.m_transfer.m_aResult : null; } }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>Sends the request body.</summary>
    public class UploadHandler : IDisposable
    {
        internal byte[] m_aData;

        public byte[] data { get { return m_aData; } }

        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_aData = data; }
    }

    /// <summary>Yielded by SendWebRequest; done when the request is.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    /// <summary>An HTTP (or file://) request, sent by SendWebRequest on a worker thread.</summary>
    public class UnityWebRequest : IDisposable
    {
        internal readonly WebTransfer m_transfer = new WebTransfer();
        private DownloadHandler m_download;
        private bool m_bSent;

        public UnityWebRequest(string url, string method)
        {
            m_transfer.m_strUrl = url;
            m_transfer.m_strMethod = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public bool chunkedTransfer { get; set; }
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler
        {
            get { return m_download; }
            set
            {
                m_download = value;
                if (value != null) value.m_request = this;
            }
        }

        public bool isDone { get { return m_bSent && m_transfer.m_bDone; } }
        /// <summary>True when the request failed before an HTTP answer came (connection, file…).</summary>
        public bool isNetworkError { get { return isDone && m_transfer.m_strError != null && m_transfer.m_lStatus == 0; } }
        /// <summary>True when the server answered with an error status (400 or more).</summary>
        public bool isHttpError { get { return isDone && m_transfer.m_lStatus >= 400; } }
        public string error { get { return isDone ? m_transfer.m_strError : null; } }
        public float downloadProgress { get { return m_bSent ? m_transfer.DownloadProgress : -1f; } }
        public ulong downloadedBytes { get { return (ulong)m_transfer.m_lDownloaded; } }

        public void SetRequestHeader(string name, string value) { m_transfer.m_dicHeaders[name] = value; }

        /// <summary>Starts the request; the operation is done when the answer is in.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            if (uploadHandler != null) m_transfer.m_aBody = uploadHandler.data;
            m_bSent = true;
            m_transfer.Start();
            op.m_funcDone = () => m_transfer.m_bDone;
            op.m_funcProgress = () => m_transfer.DownloadProgress;
            return op;
        }

        public void Dispose() { }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        }

        /// <summary>A POST of the form's fields (URL-encoded or multipart).</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UploadHandlerRaw up = new UploadHandlerRaw(formData.data);
            UnityWebRequest r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), up);
            foreach (KeyValuePair<string, string> kv in formData.headers) r.SetRequestHeader(kv.Key, kv.Value);
            return r;
        }
    }
}
