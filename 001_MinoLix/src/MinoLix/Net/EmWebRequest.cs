/*
 * Sends HTTP requests through a native library by copying each request into unmanaged memory and
 * receiving results through callbacks. DispatchWebRequest turns an HttpWebRequestState into a
 * state block that points to the marshalled request and holds three callback delegates. It
 * registers the block's address in s_Requests and passes it to native code along with allocate,
 * free and log hooks. Native code later calls OnProgressChanged and OnFinished with that same
 * address; they look up the managed state, copy progress or result bytes into it, and invoke its
 * callbacks. OnFinished then frees the unmanaged request data, the result buffer and the timing
 * block that the state block references.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using PritaDex.Utility;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

using System.Collections.Generic;


namespace MinoLix.Net
{
    public static class EmWebRequest
    {
        /// <summary>
        /// StdCall function-pointer types invoked from native code; the three state callbacks
        /// receive the state block address, while MemAlloc and MemRelease are backed by
        /// AllocHGlobal and FreeHGlobal in AllocateMemory and ReleaseMemory.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void OnResponseWrapper(IntPtr state);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void OnProgressChangedWrapper(IntPtr state);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void OnFinishedWrapper(IntPtr state);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate IntPtr MemAlloc(int nByteCount);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void MemRelease(IntPtr ptr);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void LogMessage(IntPtr ptr);
        /// <summary>
        /// Native entry point returning a request id; only a positive id counts as accepted (see
        /// the public overload below).
        /// </summary>
        [DllImport("HttpWebRequest", EntryPoint = "DispatchWebRequest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        static extern int DispatchWebRequest([In]IntPtr RequestStatePointer, [MarshalAs(UnmanagedType.FunctionPtr)]MemAlloc callbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)]MemRelease cbRelease, [MarshalAs(UnmanagedType.FunctionPtr)]LogMessage cbLog);
        /// <summary>
        /// Takes the id returned by DispatchWebRequest, which is stored in Request.ID.
        /// </summary>
        [DllImport("HttpWebRequest", EntryPoint = "AbortWebRequest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void AbortWebRequest(int nId);
        [DllImport("HttpWebRequest", EntryPoint = "InitWebRequest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitWebRequest();
        [DllImport("HttpWebRequest", EntryPoint = "UnInitWebRequest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UnInitWebRequest(int nMSTimeout);
        /// <summary>
        /// Sequential Pack = 1 layout read by native code: two pointers, each to an unmanaged
        /// LengthString block.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct HttpHeader
        {
            public IntPtr pszKey;
            public IntPtr pszValue;
            /// <summary>
            /// Reads each LengthString back from its block, lets it release its own data, then
            /// frees the block and zeroes the pointer on this value so a second Release on it does
            /// nothing.
            /// </summary>
            public void Release()
            {
                if (pszKey != IntPtr.Zero)
                {
                    LengthString lsKey = (LengthString)Marshal.PtrToStructure(pszKey, typeof(LengthString));
                    lsKey.Release();
                    Marshal.FreeHGlobal(pszKey);
                    pszKey = IntPtr.Zero;
                }
                if (pszValue != IntPtr.Zero)
                {
                    LengthString lsValue = (LengthString)Marshal.PtrToStructure(pszValue, typeof(LengthString));
                    lsValue.Release();
                    Marshal.FreeHGlobal(pszValue);
                    pszValue = IntPtr.Zero;
                }
            }
        }
        /// <summary>
        /// Field order and Pack = 1 fix the byte offsets native code reads; reordering or inserting
        /// fields moves them. KeepAlive and IsPost carry 0 or 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct HttpWebRequestStruct
        {
            public int nTimeout;
            public int nReadTimeout;
            public int nWriteTimeout;
            public int nHeaderCount;
            public IntPtr pHeaders;
            public IntPtr pContent;
            public IntPtr pszUrl;
            public IntPtr pszTag;
            public byte KeepAlive;
            public byte IsPost;
            /// <summary>
            /// Walks the contiguous header array, where element i sits at pHeaders + i *
            /// Marshal.SizeOf(HttpHeader). For example, with 8-byte pointers each header is 16
            /// bytes, so header 2 starts at offset 32. Each header's strings are released before
            /// the array block is freed, then content, URL and tag follow.
            /// </summary>
            public void Release()
            {
                if (nHeaderCount > 0 && pHeaders != IntPtr.Zero)
                {
                    for (long i = 0; i < nHeaderCount; ++i)
                    {
                        HttpHeader header = (HttpHeader)Marshal.PtrToStructure(new IntPtr(pHeaders.ToInt64() + i * Marshal.SizeOf(typeof(HttpHeader))), typeof(HttpHeader));
                        header.Release();
                    }
                    Marshal.FreeHGlobal(pHeaders);
                }
                pHeaders = IntPtr.Zero;
                nHeaderCount = 0;
                LengthData.Release(ref pContent);
                LengthString.Release(ref pszUrl);
                LengthString.Release(ref pszTag);
            }
        }
        /// <summary>
        /// Block whose address is both the handle passed to native code and the key in s_Requests;
        /// the error code, byte counts, result buffer and timing pointer are read back from it in
        /// the callbacks.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct HttpWebRequestStateStruct
        {
            public IntPtr pRequest;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public OnResponseWrapper cbOnResponseInfo;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public OnProgressChangedWrapper cbOnProgressChanged;
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public OnFinishedWrapper cbOnFinished;
            public long llErrorCode;
            public long llTotalBytes;
            public long llBytesRead;//表示当前下载段落大小 并不是已经下载的大小
            public IntPtr pResultBuffer;
            public IntPtr pCURLTimes;
            /// <summary>
            /// Frees the marshalled request and everything it owns, then the result buffer and the
            /// timing block, zeroing each pointer on this copy.
            /// </summary>
            public void Release()
            {
                if (pRequest != IntPtr.Zero)
                {
                    HttpWebRequestStruct request = (HttpWebRequestStruct)Marshal.PtrToStructure(pRequest, typeof(HttpWebRequestStruct));
                    request.Release();
                    Marshal.FreeHGlobal(pRequest);
                    pRequest = IntPtr.Zero;
                }
                LengthData.Release(ref pResultBuffer);
                if (pCURLTimes != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pCURLTimes);
                    pCURLTimes = IntPtr.Zero;
                }
            }
            /// <summary>
            /// Logs the native timing breakdown if one was attached; OnFinished calls this when a
            /// request fails.
            /// </summary>
            public void DebugCURLTime()
            {
                if (pCURLTimes != IntPtr.Zero)
                {
                    CURLTimes s = (CURLTimes)Marshal.PtrToStructure(pCURLTimes, typeof(CURLTimes));
                    Debug.LogWarning("[DebugCURLTime] : " + s.ToString());
                }
                else
				{
                    Debug.LogWarning("[DebugCURLTime] : No CURLTimes found.");
                }
            }
        }
        /// <summary>
        /// Seven doubles read from pCURLTimes; their order must match the native timing record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct CURLTimes
        {
            double TotalTime;
            double NameLookupTime;
            double ConnectTime;
            double PreTransferTime;
            double StartTransferTime;
            double RedirectTime;
            double AppConnectTime;
            public override string ToString()
            {
                return string.Format("\nCURL time conclusion\nTotalTime: {0}\nNameLookupTime: {1}\nConnectTime: {2}\nPreTransferTime: {3}\nStartTransferTime: {4}\nRedirectTime: {5}\nAppConnectTime: {6}", TotalTime, NameLookupTime, ConnectTime, PreTransferTime, StartTransferTime, RedirectTime, AppConnectTime);
            }
        }
        /// <summary>
        /// Maps the unmanaged state block address passed back by native callbacks to its managed
        /// state (native worker threads read it, so it is locked). Entries are added just before
        /// dispatch and kept after a successful one.
        /// </summary>
        private static Dictionary<IntPtr, HttpWebRequestState> s_Requests = new Dictionary<IntPtr, HttpWebRequestState>();
        /// <summary>
        /// The delegates handed to native code for every request, kept here so they stay reachable
        /// while requests are in flight.
        /// </summary>
        private static OnResponseWrapper s_cbOnResponseInfo = OnResponseInfo;
        private static OnProgressChangedWrapper s_cbOnProgressChanged = OnProgressChanged;
        private static OnFinishedWrapper s_cbOnFinished = OnFinished;
        private static MemAlloc s_cbAllocateMemory = AllocateMemory;
        private static MemRelease s_cbReleaseMemory = ReleaseMemory;
        private static LogMessage s_cbLogMsg = LogMsg;
        /// <summary>
        /// Builds the unmanaged request. URL, headers, timeouts, POST flag, body and guid tag are
        /// each copied into their own unmanaged blocks, and the filled struct is copied into one
        /// more block whose address is returned. The inner blocks are freed later through
        /// HttpWebRequestStruct.Release.
        /// </summary>
        private static IntPtr MarshalData(HttpWrapper wrapper, HttpWebRequest request, string guid)
        {
            IntPtr pRequest = IntPtr.Zero;
            HttpWebRequestStruct cRequest = new HttpWebRequestStruct();
            LengthString url = LengthString.Create(wrapper.GetUrl(), 2);
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct(ref cRequest.pszUrl, url);
            cRequest.KeepAlive = (byte)(request.KeepAlive ? 1 : 0);
            // The array is sized from Headers.Count and filled by enumerating the same collection,
            // so nHeaderCount matches the entries written to pHeaders.
            cRequest.nHeaderCount = request.Headers.Count;
            if (cRequest.nHeaderCount > 0)
            {
                HttpHeader[] arrHeaders = new HttpHeader[cRequest.nHeaderCount];
                int nIndex = 0;
                foreach (KeyValuePair<string, string> pair in request.Headers)
                {
                    LengthString key = LengthString.Create(pair.Key, 2);
                    LengthString value = LengthString.Create(pair.Value, 2);
                    arrHeaders[nIndex] = new HttpHeader();
                    PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct(ref arrHeaders[nIndex].pszKey, key);
                    PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct(ref arrHeaders[nIndex].pszValue, value);
                    ++nIndex;
                }
                // Copies the whole array into one contiguous block, the layout Release walks by
                // index.
                PritaDex.Utility.StaticFuncs.InitIntPtrFromStructArray(ref cRequest.pHeaders, arrHeaders);
            }
            else
            {
                cRequest.pHeaders = IntPtr.Zero;
            }
            // The three timeouts are passed separately; OnFinished logs their sum when a request
            // fails.
            cRequest.nTimeout = request.Timeout;
            cRequest.nReadTimeout = wrapper.GetReadTimeout();
            cRequest.nWriteTimeout = wrapper.GetWriteTimeout();
            cRequest.IsPost = (byte)(wrapper.IsPost() ? 1 : 0);
            byte[] arrContent = wrapper.GetSendContent();
            // An empty body leaves pContent null rather than pointing at a zero-length block.
            if (arrContent.Length > 0)
            {
                LengthData ldContent = LengthData.Create(arrContent);
                PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct(ref cRequest.pContent, ldContent);
            }
            else
            {
                cRequest.pContent = IntPtr.Zero;
            }
            // The guid travels with the request as pszTag.
            LengthString lsGuid = LengthString.Create(guid, 0);
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct(ref cRequest.pszTag, lsGuid);
            PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct(ref pRequest, cRequest);
            return pRequest;
        }

        [AOT.MonoPInvokeCallbackAttribute(typeof(OnResponseWrapper))]
        static void OnResponseInfo(IntPtr state)
        {
        }
        /// <summary>
        /// Can run on a native thread, hence the locked lookup. It copies the block's current
        /// counters into the managed state and invokes its progress callback; exceptions are logged
        /// rather than propagated back into native code.
        /// </summary>
        [AOT.MonoPInvokeCallbackAttribute(typeof(OnProgressChangedWrapper))]
        static void OnProgressChanged(IntPtr ptr)
        {
            HttpWebRequestState state = null;
            if (ptr != IntPtr.Zero)
            {
                lock (s_Requests)
                {
                    s_Requests.TryGetValue(ptr, out state);
                }
            }
            if (state != null)
            {
                try
                {
                    HttpWebRequestStateStruct cState = (HttpWebRequestStateStruct)Marshal.PtrToStructure(ptr, typeof(HttpWebRequestStateStruct));
                    // Setting LBytesRead also moves the previous value into LBytesBeforeRead.
                    state.LBytesRead = cState.llBytesRead;
                    state.LTotalBytes = cState.llTotalBytes;
                    state.CbOnProgress(state);
                }
                catch (Exception ex)
                {
                    Debug.LogError("[HSWebRequest.OnProgressChanged] failed to execute: " + ex.Message);
                }
            }
            else
            {
                Debug.LogError("[HSWebRequest.OnProgressChanged] null state fonud.");
            }
        }
        [AOT.MonoPInvokeCallbackAttribute(typeof(OnFinishedWrapper))]
        static void OnFinished(IntPtr ptr)
        {
            // A null address throws here, before anything is looked up or released.
            if (ptr == IntPtr.Zero)
            {
                throw new Exception("[HsWebRequest.OnFinished] null ptr.");
            }
            // Copied before the lookup so the Release at the end still runs when no managed state
            // is registered.
            HttpWebRequestStateStruct cState = (HttpWebRequestStateStruct)Marshal.PtrToStructure(ptr, typeof(HttpWebRequestStateStruct));
            HttpWebRequestState state = null;
            if (ptr != IntPtr.Zero)
            {
                lock (s_Requests)
                {
                    s_Requests.TryGetValue(ptr, out state);
                }
            }
            if (state != null)
            {
                bool bTraverCallBack = false;
                try
                {
                    // A non-zero native error code takes precedence: the result buffer is not
                    // read, the failure is stored on the state, and the timings are logged with
                    // the combined Timeout + write + read timeout.
                    if (cState.llErrorCode != 0)
                    {
                        state.Exception = new Exception(string.Format("CURL Failure ID: {0}", cState.llErrorCode));
                        cState.DebugCURLTime();
                        Debug.LogWarning("[OnFinished] FailureID: " + cState.llErrorCode + "\nTimeout set as " + (state.Request.Timeout + state.HttpWrap.GetWriteTimeout() + state.HttpWrap.GetReadTimeout()) );

                    }
                    else if (cState.llTotalBytes > 0 && cState.pResultBuffer != IntPtr.Zero)
                    {
                        LengthData ldResult = (LengthData)Marshal.PtrToStructure(cState.pResultBuffer, typeof(LengthData));
                        byte[] arrData = ldResult.GetData();
                        if (arrData.Length == cState.llTotalBytes)
                        {
                            state.ArrResult = arrData.ToList<byte>();
                        }
                        else
                        {
                            throw new Exception(string.Format("[HSWebRequest.OnFinished] received data is failed to verified: {0} != {1}", arrData.Length, cState.llTotalBytes));
                        }
                    }

                    // Set just before the callback, so an exception thrown by the callback itself
                    // is only logged, while an earlier failure still reaches the callback with
                    // state.Exception set.
                    bTraverCallBack = true;
                    state.CbOnFinished(state);
                }
                catch (Exception ex)
                {
                    Debug.LogError("[HSWebRequest.OnFinished] failed to execute: " + ex.Message);
                    if (!bTraverCallBack)
                    {
                        state.Exception = ex;
                        state.CbOnFinished(state);
                    }
                }
            }
            else
            {
                Debug.LogError("[HSWebRequest.OnFinished] null state fonud.");
            }
            // Frees the request data, result buffer and timing block whether or not a managed
            // state was found.
            cState.Release();
        }
        /// <summary>
        /// Returns a null pointer for zero or negative sizes instead of allocating.
        /// </summary>
        [AOT.MonoPInvokeCallbackAttribute(typeof(MemAlloc))]
        static IntPtr AllocateMemory(int nByteCount)
        {
            if (nByteCount > 0)
            {
                return Marshal.AllocHGlobal(nByteCount);
            }
            return IntPtr.Zero;
        }
        [AOT.MonoPInvokeCallbackAttribute(typeof(MemRelease))]
        static void ReleaseMemory(IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }
        [AOT.MonoPInvokeCallbackAttribute(typeof(LogMessage))]
        static void LogMsg(IntPtr ptr)
        {
            Debug.Log("aaaa");
        }
        /// <summary>
        /// Pairs the marshalled request with the static callback delegates and zeroes the result
        /// fields, so native code starts with no error, no byte counts and no result buffer.
        /// </summary>
        private static HttpWebRequestStateStruct ClassToStruct(HttpWebRequestState state, string guid)
        {
            HttpWebRequestStateStruct cState = new HttpWebRequestStateStruct();
            cState.pRequest = MarshalData(state.HttpWrap, state.Request, guid);
            cState.cbOnResponseInfo = s_cbOnResponseInfo;
            cState.cbOnProgressChanged = s_cbOnProgressChanged;
            cState.cbOnFinished = s_cbOnFinished;
            cState.pResultBuffer = IntPtr.Zero;
            cState.llErrorCode = 0;
            cState.llBytesRead = 0;
            cState.llTotalBytes = 0;
            return cState;
        }
        /// <summary>
        /// Returns true only when the native library accepts the request with a positive id; the id
        /// is written to Request.ID whenever the native call is made. On a rejected id or any
        /// exception, the unmanaged request data is released before returning false.
        /// </summary>
        public static bool DispatchWebRequest(HttpWebRequestState state, string guid)
        {
            bool bRet = false;
            // The default value lets the failure path call Release even if ClassToStruct throws,
            // since all its pointers start as zero.
            HttpWebRequestStateStruct cState = new HttpWebRequestStateStruct();
            try
            {
                cState = ClassToStruct(state, guid);
                // A null request pointer skips dispatch and falls through to the failure path.
                if (cState.pRequest != IntPtr.Zero)
                {
                    IntPtr pRequestState = IntPtr.Zero;
                    PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct(ref pRequestState, cState);
                    // Registered before the native call: its worker may report progress before
                    // the call returns. A rejected request is taken out again.
                    lock (s_Requests)
                    {
                        s_Requests[pRequestState] = state;
                    }
                    int nRequestId = DispatchWebRequest(pRequestState, s_cbAllocateMemory, s_cbReleaseMemory, s_cbLogMsg);
                    state.Request.ID = nRequestId;
                    if (nRequestId > 0)
                    {
                        bRet = true;
                    }
                    else
                    {
                        lock (s_Requests)
                        {
                            s_Requests.Remove(pRequestState);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                bRet = false;
            }
            if (!bRet)
            {
                cState.Release();
            }
            return bRet;
        }
    }
}
