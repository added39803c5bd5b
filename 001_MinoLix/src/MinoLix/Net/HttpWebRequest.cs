/*
 * Collects the settings of a web request without sending it. Instances come only from Create,
 * because the constructor is private. Setting Accept, ContentLength, ContentType, Expect, Referer,
 * TransferEncoding or UserAgent also writes the value into the Headers dictionary under its HTTP
 * header name; a later set of the same property replaces the entry. Method, Connection,
 * IfModifiedSince, Timeout and KeepAlive keep their values only in their fields. Abort passes ID
 * to EmWebRequest, so ID has to be set to the request's identifier first; its default is 0.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace MinoLix.Net
{
    /// <summary>
    /// Holds the values and does no network work itself.
    /// </summary>
    public class HttpWebRequest
    {
        private int m_nId = 0;
        private string m_strUrl = "";
        private string m_strMethod = "";
        private string m_strAccept = "";
        private string m_strConnection = "";
        private string m_strContentType = "";
        /// <summary>
        /// Backing field of the Expect property.
        /// </summary>
        private string m_strExcept = "";
        private long m_lContentLength = 0;
        /// <summary>
        /// Starts as the time the object was created, until IfModifiedSince is set.
        /// </summary>
        private System.DateTime m_time = System.DateTime.Now;
        private string m_strReferer = "";
        private string m_strTransferEncoding = "";
        private string m_strUserAgent = "";
        private int m_nTimeout = 0;
        private bool m_bKeepAlive = false;
        /// <summary>
        /// Header name to value, filled by the mirrored property setters.
        /// </summary>
        private Dictionary<string, string> m_Headers = new Dictionary<string,string>();

        private HttpWebRequest()
        { 
        }	
        /// <summary>
        /// The only way to get an instance from outside, with only the URL set.
        /// </summary>
        public static HttpWebRequest Create(string url)
        {
            HttpWebRequest req = new HttpWebRequest();
            req.m_strUrl = url;
            return req;
        }
        public string Method
        {
            set { this.m_strMethod = value; }
            get { return this.m_strMethod; }
        }

        public string Accept
        {
            set
            {
                this.m_strAccept = value;
                // The indexer overwrites an existing Accept entry instead of adding a second one.
                this.m_Headers["Accept"] = this.m_strAccept;
            }
            get
            {
                return this.m_strAccept;
            }
        }

        public string Connection
        {
            // Not mirrored into Headers, unlike most setters.
            set { this.m_strConnection = value; }
            get
            {
                return this.m_strConnection;
            }
        }
        public long ContentLength
        {
            set
            {
                this.m_lContentLength = value;
                // Stored in the headers as the decimal string of the length.
                this.m_Headers["Content-Length"] = this.m_lContentLength.ToString();
            }
            get
            {
                return this.m_lContentLength;
            }
        }
        public string ContentType
        {
            set
            {
                this.m_strContentType = value;
                this.m_Headers["Content-Type"] = this.m_strContentType;
            }
            get
            {
                return this.m_strContentType;
            }
        }

        public string Expect
        {
            set
            {
                this.m_strExcept = value;
                this.m_Headers["Expect"] = this.m_strExcept;
            }
            get
            {
                return this.m_strExcept;
            }
        }

        public DateTime IfModifiedSince
        {
            set
            {
                // Kept only in the field; no header entry is written.
                this.m_time = value;
            }
            get
            {
                return this.m_time;
            }
        }

        public string Referer
        {
            set
            {
                this.m_strReferer = value;
                this.m_Headers["Referer"] = this.m_strReferer;
            }
            get
            {
                return this.m_strReferer;
            }
        }

        public string TransferEncoding
        {
            set
            {
                this.m_strTransferEncoding = value;
                this.m_Headers["Transfer-Encoding"] = this.m_strTransferEncoding;
            }
            get
            {
                return this.m_strTransferEncoding;
            }
        }

        public string UserAgent
        {
            set
            {
                this.m_strUserAgent = value;
                this.m_Headers["User-Agent"] = this.m_strUserAgent;
            }
            get
            {
                return this.m_strUserAgent;
            }
        }

        public int Timeout
        {
            set
            {
                this.m_nTimeout = value;
            }
            get
            {
                return this.m_nTimeout;
            }

        }

        public bool KeepAlive
        {
            set
            {
                this.m_bKeepAlive = value;
            }
            get
            {
                return this.m_bKeepAlive;
            }
        }

        public Dictionary<string, string> Headers
        {
            get 
            {
                // Returns the live dictionary, so changes a caller makes are seen by anything
                // reading the request later.
                return this.m_Headers;
            }
        }

        public void Abort()
        {            
            // Cancellation is handed to EmWebRequest by ID.
            EmWebRequest.AbortWebRequest(this.m_nId);
        }

        /// <summary>
        /// Identifier used by Abort; assigned from outside after creation.
        /// </summary>
        public int ID
        {
            get
            {
                return this.m_nId;
            }
            set 
            {
                this.m_nId = value;
            }
        }
    }
}
