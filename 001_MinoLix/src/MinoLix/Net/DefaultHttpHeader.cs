/*
 * Maps standard HTTP header names to HeaderKey values by position. Keys lists the names in the
 * same order as the enum, so a name found at index i becomes (HeaderKey)i.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MinoLix.Net
{
    public class DefaultHttpHeader
    {
        public enum HeaderKey
        {
            Invalid=-1,
            Accept,
            Connection,
            ContentLength,
            ContentType,
            Except,
            Date,
            Host,
            IfModifiedSince,
            Range,
            Referer,
            TransferEncoding,
            UserAgent
        }

        /// <summary>
        /// Shared instance that gives callers the instance indexer, since the name list itself is
        /// static.
        /// </summary>
        public static DefaultHttpHeader s_HttpHeaders = new DefaultHttpHeader();

        /// <summary>
        /// Order must match HeaderKey from Accept onward; inserting a name here without the
        /// matching enum member shifts every later mapping.
        /// </summary>
        static List<string> Keys=new List<string>
        {
            "Accept",
            "Connection",
            "Content-Length",
            "Content-Type",
            "Except",
            "Date",
            "Host",
            "If-Modified-Since",
            "Range",
            "Referer",
            "Transfer-Encoding",
            "User-Agent"
        };

        /// <summary>
        /// Linear scan with ==, so "Content-Type" returns ContentType (index 3) while
        /// "content-type" returns Invalid.
        /// </summary>
        public HeaderKey this[string key]
        {
            get
            {
                for (int i = 0; i < Keys.Count; i++)
                {
                    if (Keys[i] == key)
                    {
                        return (HeaderKey)i;
                    }
                }
                return HeaderKey.Invalid;
            }
        }

        public static bool IsDefaultKey(string key)
        {
            return Keys.Contains(key);
        }
    }
}
