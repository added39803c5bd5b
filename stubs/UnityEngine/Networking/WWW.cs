// Stand-in for the Unity engine: UnityEngine.WWW and WWWForm (real file:// and http:// work).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>A GET, or a POST when there is data; a coroutine yielding it waits until isDone.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebTransfer m_transfer;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_transfer = new WebTransfer();
            m_transfer.m_strUrl = url;
            if (postData != null)
            {
                m_transfer.m_strMethod = "POST";
                m_transfer.m_aBody = postData;
                m_transfer.m_dicHeaders["Content-Type"] = "application/x-www-form-urlencoded";
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> kv in headers) m_transfer.m_dicHeaders[kv.Key] = kv.Value;
            }
            m_transfer.Start();
        }

        public override bool keepWaiting { get { return !m_transfer.m_bDone; } }
        public bool isDone { get { return m_transfer.m_bDone; } }
        public float progress { get { return m_transfer.DownloadProgress; } }
        public int bytesDownloaded { get { return (int)m_transfer.m_lDownloaded; } }
        /// <summary>Null on success; the failure's text otherwise.</summary>
        public string error { get { return m_transfer.m_bDone ? m_transfer.m_strError : null; } }
        public byte[] bytes { get { return m_transfer.m_bDone ? m_transfer.m_aResult : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// <summary>The downloaded image as a texture (a new one each call, as Unity does).</summary>
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public void Dispose() { }
    }

    /// <summary>Form fields and files for a POST: URL-encoded, or multipart once a file is added.</summary>
    public class WWWForm
    {
        private readonly List<string> m_lstNames = new List<string>();
        private readonly List<byte[]> m_lstValues = new List<byte[]>();
        private readonly List<string> m_lstFileNames = new List<string>();
        private readonly List<string> m_lstTypes = new List<string>();
        private readonly string m_strBoundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");
        private bool m_bMultipart;

        public void AddField(string fieldName, string value)
        {
            AddField(fieldName, value, Encoding.UTF8);
        }

        public void AddField(string fieldName, string value, Encoding e)
        {
            m_lstNames.Add(fieldName);
            m_lstValues.Add(e.GetBytes(value ?? ""));
            m_lstFileNames.Add(null);
            // The part is labelled utf-8 whatever Encoding e is passed, while Unity names the
            // given encoding's charset.
            m_lstTypes.Add("text/plain; charset=\"utf-8\"");
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_bMultipart = true;
            m_lstNames.Add(fieldName);
            m_lstValues.Add(contents ?? new byte[0]);
            m_lstFileNames.Add(fileName ?? "file.dat");
            m_lstTypes.Add(string.IsNullOrEmpty(mimeType) ? "application/octet-stream" : mimeType);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_bMultipart ? "multipart/form-data; boundary=\"" + m_strBoundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        /// <summary>The encoded body.</summary>
        public byte[] data
        {
            get
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    if (!m_bMultipart)
                    {
                        for (int i = 0; i < m_lstNames.Count; i++)
                        {
                            string part = (i > 0 ? "&" : "") + Uri.EscapeDataString(m_lstNames[i]) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(m_lstValues[i]));
                            byte[] b = Encoding.ASCII.GetBytes(part);
                            ms.Write(b, 0, b.Length);
                        }
                        return ms.ToArray();
                    }
                    for (int i = 0; i < m_lstNames.Count; i++)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.Append("--").Append(m_strBoundary).Append("\r\n");
                        sb.Append("Content-Disposition: form-data; name=\"").Append(m_lstNames[i]).Append('"');
                        if (m_lstFileNames[i] != null) sb.Append("; filename=\"").Append(m_lstFileNames[i]).Append('"');
                        sb.Append("\r\nContent-Type: ").Append(m_lstTypes[i]).Append("\r\n\r\n");
                        byte[] head = Encoding.UTF8.GetBytes(sb.ToString());
                        ms.Write(head, 0, head.Length);
                        ms.Write(m_lstValues[i], 0, m_lstValues[i].Length);
                        ms.Write(new byte[] { 13, 10 }, 0, 2);
                    }
                    byte[] tail = Encoding.UTF8.GetBytes("--" + m_strBoundary + "--\r\n");
                    ms.Write(tail, 0, tail.Length);
                    return ms.ToArray();
                }
            }
        }
    }
}
