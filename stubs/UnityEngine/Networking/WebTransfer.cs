// Stand-in for the Unity engine: the transfer behind WWW and UnityWebRequest — real file:// reads
// and real HTTP through System.Net, on a worker thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine
{
    /// <summary>One request: method, URL, headers, body; fills status, headers, bytes or error.</summary>
    internal sealed class WebTransfer
    {
        public string m_strUrl;
        public string m_strMethod = "GET";
        public byte[] m_aBody;
        public readonly Dictionary<string, string> m_dicHeaders = new Dictionary<string, string>();
        public int m_nTimeoutSeconds;

        public volatile bool m_bDone;
        public string m_strError;
        public long m_lStatus;
        public byte[] m_aResult = new byte[0];
        public Dictionary<string, string> m_dicResponseHeaders = new Dictionary<string, string>();
        public long m_lDownloaded;
        public long m_lTotal = -1;
        public float m_fUploadProgress;

        /// <summary>Starts the transfer; a local file (file:// or a plain path) is read at once.</summary>
        public void Start()
        {
            // A local read finishes inside Start, so WWW and SendWebRequest on a file are already
            // done when they return; in Unity, completion shows up on a later frame.
            if (IsLocal(m_strUrl))
            {
                Run();
                return;
            }
            Thread t = new Thread(Run);
            t.IsBackground = true;
            t.Start();
        }

        private static bool IsLocal(string url)
        {
            return url != null && !url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        private static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string p = Uri.UnescapeDataString(url.Substring(7));
                // file:///C:/x and file://C:/x both name C:/x; on this machine paths start at '/'.
                if (p.Length > 2 && p[0] == '/' && p[2] == ':') p = p.Substring(1);
                return p;
            }
            return url;
        }

        private void Run()
        {
            try
            {
                if (IsLocal(m_strUrl)) RunFile();
                else RunHttp();
            }
            catch (Exception e)
            {
                m_strError = e.Message;
            }
            finally
            {
                m_fUploadProgress = 1f;
                m_bDone = true;
            }
        }

        private void RunFile()
        {
            string path = LocalPath(m_strUrl ?? "");
            if (!File.Exists(path))
            {
                m_strError = "Couldn't open file " + path;
                return;
            }
            m_aResult = File.ReadAllBytes(path);
            m_lDownloaded = m_lTotal = m_aResult.Length;
            m_lStatus = 0;
        }

        private void RunHttp()
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(m_strUrl);
            req.Method = m_strMethod;
            // With no timeout set, HttpWebRequest's own 100-second default applies, whereas
            // Unity's requests have no timeout unless one is set.
            if (m_nTimeoutSeconds > 0) req.Timeout = m_nTimeoutSeconds * 1000;
            foreach (KeyValuePair<string, string> kv in m_dicHeaders)
            {
                switch (kv.Key.ToLowerInvariant())
                {
                    case "content-type": req.ContentType = kv.Value; break;
                    case "user-agent": req.UserAgent = kv.Value; break;
                    case "accept": req.Accept = kv.Value; break;
                    case "content-length": break;
                    default: req.Headers[kv.Key] = kv.Value; break;
                }
            }
            if (m_aBody != null)
            {
                req.ContentLength = m_aBody.Length;
                using (Stream s = req.GetRequestStream()) s.Write(m_aBody, 0, m_aBody.Length);
            }
            HttpWebResponse resp;
            try
            {
                resp = (HttpWebResponse)req.GetResponse();
            }
            catch (WebException e)
            {
                resp = e.Response as HttpWebResponse;
                if (resp == null) throw;
            }
            using (resp)
            {
                m_lStatus = (long)resp.StatusCode;
                foreach (string key in resp.Headers.AllKeys) m_dicResponseHeaders[key.ToUpperInvariant()] = resp.Headers[key];
                m_lTotal = resp.ContentLength;
                using (Stream s = resp.GetResponseStream())
                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] buf = new byte[16384];
                    int n;
                    while ((n = s.Read(buf, 0, buf.Length)) > 0)
                    {
                        ms.Write(buf, 0, n);
                        m_lDownloaded += n;
                    }
                    m_aResult = ms.ToArray();
                }
                if (m_lStatus >= 400) m_strError = (int)m_lStatus + " " + resp.StatusDescription;
            }
        }

        public float DownloadProgress
        {
            get
            {
                if (m_bDone) return 1f;
                return m_lTotal > 0 ? (float)m_lDownloaded / m_lTotal : 0f;
            }
        }
    }
}
