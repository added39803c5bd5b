using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using MinoLix.Impl;
using MinoLix.Utility;
using MinoLix.Net;
using UnityEngine;
using UnityEngine.Networking;

namespace MinoLix.UploadMgr
{
    /// <summary>
    /// Http上传类的基类
    /// </summary>
    public abstract class Uploader : NetOperationBase
    {
        /// <summary>
        /// 普通数据
        /// </summary>
        protected Dictionary<string, DataVariant> m_mapData = new Dictionary<string, DataVariant>();
        /// <summary>
        /// 上传的头信息
        /// </summary>
        protected Dictionary<string, DataVariant> m_mapHeader = new Dictionary<string, DataVariant>();
        /// <summary>
        /// 上传文件
        /// </summary>
        protected Dictionary<string, DataVariant> m_mapFiles = new Dictionary<string, DataVariant>();
        /// <summary>
        /// 文件对应的KEY
        /// </summary>
        protected Dictionary<string, string> m_mapFileKeys = new Dictionary<string, string>();
        /// <summary>
        /// 文件的类型
        /// </summary>
        protected Dictionary<string, string> m_mapFileType = new Dictionary<string, string>();
        /// <summary>
        /// 写超时
        /// </summary>
        protected int m_nWriteTimeout;

        /// <summary>
        /// 上传状态
        /// </summary>
        protected UploadState m_eUploadState;

        public Uploader()
        {
            // Sets only the inherited timeout; the URL stays unset, so a subclass using this
            // constructor must supply m_strUrl itself.
            m_nTimeout = 60000;
        }

        /// <summary>
        /// Posts to strUrl with the default timeout of 60000.
        /// </summary>
        public Uploader(string strUrl) : this(strUrl, 60000)
        {
        }

        public Uploader(string strUrl, int nTimeout)
        {
            m_strUrl = strUrl;
            m_nTimeout = nTimeout;
        }

        public UploadState GetState()
        {
            // State reads and writes share lock(this), so a thread polling GetState sees the value
            // stored when the upload ended.
            lock (this)
            {
                return m_eUploadState;
            }
        }

        private void SetState(UploadState eState)
        {
            lock (this)
            {
                m_eUploadState = eState;
            }
        }

        public void SetWriteTimeout(int nTimeout)
        {
            // Applies only to the HttpWrapper paths, Execute and ExecuteAsync, and must be set
            // before either runs; the two Unity coroutines never read it.
            m_nWriteTimeout = nTimeout;
        }

        /// <summary>
        /// 添加上传的数据
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="variant">Variant.</param>
        /// <param name="bReplace">If set to <c>true</c> b replace.</param>
        protected bool AddValue(string key, DataVariant variant, bool bReplace = true)
        {
            // With bReplace false an existing key keeps its old value and false is returned;
            // otherwise the value is set or overwritten.
            if (!bReplace && m_mapData.ContainsKey(key))
            {
                return false;
            }
            m_mapData[key] = variant;
            return true;
        }

        /// <summary>
        /// 添加表头
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="variant">Variant.</param>
        /// <param name="bReplace">If set to <c>true</c> b replace.</param>
        protected bool AddHeader(string key, DataVariant variant, bool bReplace = true)
        {
            if (!bReplace && m_mapHeader.ContainsKey(key))
            {
                return false;
            }
            m_mapHeader[key] = variant;
            return true;
        }

        /// <summary>
        /// Adds the file.
        /// </summary>
        /// <returns><c>true</c> if adds the file, <c>false</c> otherwise.</returns>
        /// <param name="strFilePath">String file path.</param>
        /// <param name="bReplace">If set to <c>true</c> b replace.</param>
		protected bool AddFile(string strFilePath, string strFileType = "file", bool bReplace = true, string type = "image/jpeg")
        {
            // Files are keyed by path, so adding the same path twice with bReplace false logs a
            // warning and returns false.
            if (!bReplace && m_mapFiles.ContainsKey(strFilePath))
            {
                Debug.LogWarning("[Uploader.AddFile] Same file exists: " + strFilePath);
                return false;
            }

            byte[] arrBytes = null;

            //Read file bytes
            try
            {
                // The whole file is read into memory now, so later changes to the file on disk are
                // not uploaded. If the read fails, the maps are left untouched and false is
                // returned.
                arrBytes = File.ReadAllBytes(strFilePath);
            }
            catch (Exception)
            {
                Debug.LogWarning("[Uploader.AddFile] Read file error: " + strFilePath);
                return false;
            }
            m_mapFiles[strFilePath] = new DataVariant(arrBytes);
			// An empty strFileType adds no field-name entry, and any earlier entry for the same
			// path stays in place; the builders then use that entry or, if there is none, an empty
			// field name.
			if (strFileType != "") {
				m_mapFileKeys [strFilePath] = strFileType;
			}
			m_mapFileType [strFilePath] = type;
			return true;
        }

        /// <summary>
        /// 初始化头信息
        /// </summary>
        /// <param name="http">Http.</param>
        protected void PrivateInitHeaders(HttpWrapper http)
        {
            // Default headers are applied before the custom ones from m_mapHeader.
            http.ApplyDefaultHeaders();
            foreach (KeyValuePair<string, DataVariant> pair in m_mapHeader)
            {
                http.AddHeader(pair.Key, pair.Value.ToString());
            }
        }

        protected void PrivateInitHeaders(UnityWebRequest request)
        {
            // Unlike the HttpWrapper overload, no default headers are added here.
            foreach (KeyValuePair<string, DataVariant> pair in m_mapHeader)
            {
                request.SetRequestHeader(pair.Key, pair.Value.ToString());
            }
        }

        protected void PrivateInitHeaders(Dictionary<string, string> headers)
        {
            foreach (KeyValuePair<string, DataVariant> pair in m_mapHeader)
            {
                // Overwrites any entry in headers that has the same key.
                headers[pair.Key] = pair.Value.ToString();
            }
        }

        /// <summary>
        /// 初始化提交参数
        /// </summary>
        /// <param name="http">Http.</param>
        protected void PrivateInitParameters(HttpWrapper http)
        {
            foreach (KeyValuePair<string, DataVariant> pair in m_mapData)
            {
                // Plain values are passed with false as the fourth argument, together with fixed
                // "file" and "image/jpeg" arguments; files follow in the next loop with true.
                http.AddParameter(pair.Key, pair.Value, "file", false, "image/jpeg");
            }

            foreach (KeyValuePair<string, DataVariant> pair in m_mapFiles)
            {
                string type = "";
                if (m_mapFileKeys.ContainsKey(pair.Key))
                {
                    type = m_mapFileKeys[pair.Key];
                }

				string mineType = string.Empty;
				if (m_mapFileType.ContainsKey(pair.Key))
				{
					mineType = m_mapFileType[pair.Key];
				}

                // Only the file name is sent, so "C:/shots/a.png" goes out as "a.png". The
                // field-name entry from m_mapFileKeys and the MIME type from m_mapFileType fall
                // back to empty strings.
                string filename = Path.GetFileName(pair.Key);
				http.AddParameter(filename, pair.Value, type, true, mineType);
            }
        }

        protected void PrivateInitParameters(ref List<IMultipartFormSection> parts)
        {
            foreach (KeyValuePair<string, DataVariant> pair in m_mapData)
            {
                parts.Add(new MultipartFormDataSection(pair.Key, System.Text.Encoding.UTF8.GetBytes(pair.Value.ToString())));
            }

            foreach (KeyValuePair<string, DataVariant> pair in m_mapFiles)
            {
                string type = "";
                if (m_mapFileKeys.ContainsKey(pair.Key))
                {
                    type = m_mapFileKeys[pair.Key];
                }

                string mineType = string.Empty;
                if (m_mapFileType.ContainsKey(pair.Key))
                {
                    mineType = m_mapFileType[pair.Key];
                }

                string filename = Path.GetFileName(pair.Key);
                // The cast relies on DataVariant yielding the byte array AddFile stored. The field
                // name is the m_mapFileKeys entry for the path.
                parts.Add(new MultipartFormFileSection(type, (byte[])pair.Value, filename, mineType));
            }
        }

        protected void PrivateInitParameters(ref WWWForm form)
        {
            foreach (KeyValuePair<string, DataVariant> pair in m_mapData)
            {
                form.AddField(pair.Key, pair.Value.ToString());
            }

            foreach (KeyValuePair<string, DataVariant> pair in m_mapFiles)
            {
                string type = "";
                if (m_mapFileKeys.ContainsKey(pair.Key))
                {
                    type = m_mapFileKeys[pair.Key];
                }

				string mineType = string.Empty;
				if (m_mapFileType.ContainsKey(pair.Key))
				{
					mineType = m_mapFileType[pair.Key];
				}

                string filename = Path.GetFileName(pair.Key);
                // Same field name, file name and MIME type rules as the other builders, written
                // into the Unity form.
                form.AddBinaryData(type, (byte[])pair.Value, filename, mineType);
            }
        }

        protected UploadState Exception2State(Exception e)
        {
            // Every failure maps to UpState_ExceptionBase, including the null the Unity coroutines
            // pass on network or HTTP errors; the detail is kept in m_strError.
            return UploadState.UpState_ExceptionBase;
        }

        /// <summary>
        /// 同步上传
        /// </summary>
        public override void Execute()
        {
            // Start receives no callback, because the result is available once this method
            // returns.
            Start(null);

            UploadState ret = UploadState.UpState_Success;
            m_HttpWrapper = null;
            try
            {
                m_HttpWrapper = new HttpWrapper(m_strUrl, true);
                // Parameters are added before Connect, while timeouts and headers are applied
                // after it.
                PrivateInitParameters(m_HttpWrapper);

                if (!m_HttpWrapper.Connect())
                {
                    throw new Exception(m_HttpWrapper.GetException());
                }

                m_HttpWrapper.KeepAlive(false);
                m_HttpWrapper.SetTimeout(m_nTimeout);
                m_HttpWrapper.SetReadTimeout(m_nReadTimeout);
                m_HttpWrapper.SetWriteTimeout(m_nWriteTimeout);

                PrivateInitHeaders(m_HttpWrapper);

                if (!m_HttpWrapper.Send())
                {
                    throw new Exception(m_HttpWrapper.GetException());
                }

                m_HttpWrapper.WaitForResponse(null);

                // A non-empty exception text after waiting counts as failure even if Send
                // succeeded.
                if (m_HttpWrapper.GetException().Length > 0)
                {
                    throw new Exception(m_HttpWrapper.GetException());
                }

                byte[] arrBytes = m_HttpWrapper.GetData();
                if (null == arrBytes)
                {
                    throw new Exception("get nothing while upload was success");
                }

                ret = AnalyseResult(System.Text.Encoding.UTF8.GetString(arrBytes));
            }
            catch (Exception e)
            {
                m_strError = e.Message;
                ret = Exception2State(e);
            }
            finally
            {
                // Runs on success and failure alike: the state is stored before FinishUpload so
                // overrides can read it, then the wrapper is reset and Finish is called last.
                SetState(ret);
                FinishUpload(ret);
                Reset();
                Finish();
            }
        }

        /// <summary>
        /// 异步上传
        /// </summary>
        /// <param name="callback">Callback.</param>
        public override void ExecuteAsync(OnEndAsyncOperation callback)
        {
            // Only connection and setup run on the calling thread; the response is handled later
            // in OnGetDataAsync.
            Start(callback);

            UploadState ret = UploadState.UpState_Success;
            m_HttpWrapper = null;
            try
            {
                m_HttpWrapper = new HttpWrapper(m_strUrl, true);
                PrivateInitParameters(m_HttpWrapper);

                if (!m_HttpWrapper.Connect())
                {
                    throw new Exception(m_HttpWrapper.GetException());
                }

                m_HttpWrapper.KeepAlive(false);
                m_HttpWrapper.SetTimeout(m_nTimeout);
                m_HttpWrapper.SetReadTimeout(m_nReadTimeout);
                m_HttpWrapper.SetWriteTimeout(m_nWriteTimeout);

                PrivateInitHeaders(m_HttpWrapper);
            }
            catch (Exception e)
            {
                m_strError = e.Message;
                ret = Exception2State(e);
                // A setup failure ends the job here with the same closing sequence as Execute, and
                // nothing is posted.
                SetState(ret);
                FinishUpload(ret);
                Reset();
                Finish();
                return;
            }

            if (m_HttpWrapper != null)
            {
                // The job's Guid is passed as the last argument, and the method returns before any
                // response arrives.
                m_HttpWrapper.PostAsync(null,
                    null,
                    new OnFinished(this.OnGetDataAsync),
                    this.GetGuid().ToString());
            }
        }

        /// <summary>
        /// 使用Unetwork进行WEb异步传输
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public virtual IEnumerator UnityWebAsyncUpload(OnEndAsyncOperation callback)
        {
            // A coroutine, so it only does its work when Unity steps it, for example through
            // StartCoroutine.
            Start(callback);

            UploadState ret = UploadState.UpState_Success;
            WWWForm form = new WWWForm();
            PrivateInitParameters(ref form);

            using (UnityWebRequest request = UnityWebRequest.Post(m_strUrl, form))
            {
                // 自定义HTTP的Header
                PrivateInitHeaders(request);
                // Chunked transfer is turned off, and the upload handler is disposed together with
                // the request.
                request.chunkedTransfer = false;
                request.disposeUploadHandlerOnDispose = true;
                yield return request.SendWebRequest();

                // Both network and HTTP status errors are treated as failure, with the error text
                // kept in m_strError.
                if (request.isNetworkError || request.isHttpError)
                {
                    m_strError = request.error;
                    ret = this.Exception2State(null);
                }
                else
                {
                    try
                    {
                        // 解析数据
                        ret = this.AnalyseResult(System.Text.Encoding.UTF8.GetString(request.downloadHandler.data));
                    }
                    catch (Exception e)
                    {
                        m_strError = e.Message;
                        ret = Exception2State(e);
                    }
                }
                // Unlike the HttpWrapper paths, no Reset is called here before Finish.
                SetState(ret);
                FinishUpload(ret);
                Finish();
            }
        }

        public virtual IEnumerator WWWAsync(OnEndAsyncOperation callback)
        {
            this.Start(callback);

            UploadState ret = UploadState.UpState_Success;
            WWWForm form = new WWWForm();
            this.PrivateInitParameters(ref form);

            Dictionary<string, string> headers = new Dictionary<string, string>();
            this.PrivateInitHeaders(headers);

            // Form headers are copied after the custom ones, so a key present in both, such as
            // Content-Type with its multipart boundary, takes the form's value.
            foreach (KeyValuePair<string, string> pair in form.headers)
            {
                headers[pair.Key] = pair.Value;
            }

            using (WWW www = new WWW(this.m_strUrl, form.data, headers))
            {
                // Polls once per frame until the request completes.
                while (!www.isDone)
                {
                    yield return null;
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    this.m_strError = www.error;
                    ret = this.Exception2State(null);
                }
                else
                {
                    try
                    {
                        ret = this.AnalyseResult(System.Text.Encoding.UTF8.GetString(www.bytes));
                    }
                    catch (Exception error)
                    {
                        this.m_strError = error.Message;
                        ret = this.Exception2State(error);
                    }
                }

                this.SetState(ret);
                this.FinishUpload(ret);
                this.Finish();
            }

            yield break;
        }

		/// <summary>
        /// 接收数据
        /// </summary>
        /// <param name="state">State.</param>
        private void OnGetDataAsync(HttpWebRequestState state)
        {
            // Called when the asynchronous post ends. A null state raises inside the try, so it is
            // still turned into a failure state.
            UploadState ret = UploadState.UpState_Success;
            try
            {
                if (null == state.Exception)
                {
                    // The response text goes to AnalyseResult, and any exception it throws becomes
                    // an error state.
                    byte[] arrBytes = state.ArrResult.ToArray();
                    if (null == arrBytes)
                    {
                        throw new Exception("get nothing while upload was success");
                    }

                    ret = AnalyseResult(System.Text.Encoding.UTF8.GetString(arrBytes));

                }
                else
                {
                    m_strError = state.Exception.Message;
                    ret = Exception2State(state.Exception);
                }
            }
            catch (Exception e)
            {
                m_strError = e.Message;
                ret = Exception2State(e);
            }
            finally
            {
                // Same closing order as Execute, except that the wrapper carried in state is reset
                // and released before Finish.
                SetState(ret);
                FinishUpload(ret);
                if (state != null && state.HttpWrap != null)
                {
                    state.HttpWrap.Reset();
                    state.HttpWrap = null;
                }
                Finish();
            }
        }

        /// <summary>
        /// 初始化提交数据字段
        /// </summary>
        public virtual void InitValues()
        {
            // Adds post_time from StaticFuncs.GetTimeString; an override that skips the base call
            // leaves it out.
            AddValue("post_time", new DataVariant(PritaDex.Utility.StaticFuncs.GetTimeString()));
        }

        /// <summary>
        /// 初始化头部信息
        /// </summary>
        public virtual void InitHeaders()
        {
            // The authorization covers every value in m_mapData at this moment, so values added
            // after InitHeaders are not part of it.
            Dictionary<string, string> mapParameters = new Dictionary<string, string>();
            foreach (KeyValuePair<string, DataVariant> pair in m_mapData)
            {
                mapParameters[pair.Key] = pair.Value.ToString();
            }

            // Only the text after the first '=' and before any '&' is used; with "a?r=b=c" or
            // "a?r=b&c=d", r becomes "b".
            string[] arrUrls = m_strUrl.Split(new char[] { '=' });
            if (arrUrls.Length > 1)
            {
                mapParameters["r"] = arrUrls[1].Split(new char[] { '&' })[0];
            }

            string strAuthorization = HttpHeader.createHeaders(mapParameters);
            // AddHeader replaces by default, so calling InitHeaders again recomputes and
            // overwrites the header.
            AddHeader("Authorization", new DataVariant(strAuthorization));
        }

        /// <summary>
        /// 解析接收数据 
        /// </summary>
        /// <returns>The result.</returns>
        /// <param name="strRecieve">String recieve.</param>
        protected virtual UploadState AnalyseResult(string strRecieve)
        {
            // The default treats any response text as success; subclasses override this to parse
            // the reply.
            return UploadState.UpState_Success;
        }

        /// <summary>
        /// 完成上传
        /// </summary>
        /// <param name="eState">E state.</param>
        protected virtual void FinishUpload(UploadState eState)
        {
        }
    }
}
