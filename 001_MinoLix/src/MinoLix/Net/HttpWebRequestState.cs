/*
 * Carries one request's data between the managed caller and the native callbacks: the request and
 * wrapper used for marshalling, the progress and finish callbacks, byte counters, any failure and
 * the collected result bytes. The native layer writes the counters, Exception and ArrResult before
 * invoking the callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Net;

namespace MinoLix.Net
{
    public class HttpWebRequestState
    {

        private long m_lBytesBeforeRead = 0;
        private OnResponseInfo cbOnResponse;
        private OnProgressChanged cbOnProgress;
        private OnFinished cbOnFinished;
        private HttpWrapper httpWrap;
        private HttpWebRequest m_request;
        private long lTotalBytes;
        private long lBytesRead;
        private byte[] buffer;
        private Exception exception;
        private string strStatusDesc = "";
        /// <summary>
        /// Starts empty, so a finish without result data still yields an empty list rather than
        /// null.
        /// </summary>
        private List<byte> arrResult = new List<byte>();
        public long LBytesRead
        {
            get { return lBytesRead; }
            // Each assignment keeps the previous value in LBytesBeforeRead; setting 4096 then 8192
            // leaves LBytesBeforeRead at 4096 and LBytesRead at 8192.
            set { m_lBytesBeforeRead = lBytesRead; lBytesRead = value; }
        }
        public long LTotalBytes
        {
            get { return lTotalBytes; }
            set { lTotalBytes = value; }
        }
        public string StrStatusDesc
        {
            get { return strStatusDesc; }
            set { strStatusDesc = value; }
        }
        public Exception Exception
        {
            get { return exception; }
            set { exception = value; }
        }
        public List<byte> ArrResult
        {
            get { return arrResult; }
            set { arrResult = value; }
        }
        public byte[] Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }
        public HttpWebRequest Request
        {
            get { return m_request; }
            set { m_request = value; }
        }
        public HttpWrapper HttpWrap
        {
            get { return httpWrap; }
            set { httpWrap = value; }
        }
        public OnFinished CbOnFinished
        {
            get { return cbOnFinished; }
            set { cbOnFinished = value; }
        }
        public OnProgressChanged CbOnProgress
        {
            get { return cbOnProgress; }
            set { cbOnProgress = value; }
        }
        public OnResponseInfo CbOnResponse
        {
            get { return cbOnResponse; }
            set { cbOnResponse = value; }
        }
        public long LBytesBeforeRead
        {
            get { return m_lBytesBeforeRead; }
            set { m_lBytesBeforeRead = value; }
        }
    }

}
