using MinoLix.Main;
using MinoLix.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace MinoLix.DownloadMgr
{
	public class Downloader : NetOperationBase
	{
		/// <summary>
		/// Target file path, and also the key DownloadFactory uses to detect duplicates. When
		/// empty, the callback path keeps the bytes in m_ReceiveBytes instead of writing a file.
		/// </summary>
		protected string m_strPath;

		protected DownloadState m_eState;

		/// <summary>
		/// Filled only by OnFinishDownload when there is no target path.
		/// </summary>
		protected List<byte> m_ReceiveBytes;

		protected string m_header = "";

		public Downloader()
		{
			// Default timeout of 60000; the three-argument constructor takes the timeout from the
			// caller instead.
			this.m_nTimeout = 60000;
		}

		public Downloader(string strUrl, string strPath, int nTimeout)
		{
			this.m_strUrl = strUrl;
			this.m_strPath = strPath;
			this.m_nTimeout = nTimeout;
			// Each instance gets a fresh guid, which DownloadFileAsync passes as a string to
			// GetAsync.
			this.m_Guid = Guid.NewGuid();
		}

		public virtual string GetFilePath()
		{
			return this.m_strPath;
		}

		public DownloadState GetState()
		{
			DownloadState eState;
			// GetState and SetState share a lock on the instance, so reads from callers and writes
			// from the download callbacks are serialized.
			lock (this)
			{
				eState = this.m_eState;
			}
			return eState;
		}

		public void SetState(DownloadState eState)
		{
			lock (this)
			{
				this.m_eState = eState;
			}
		}

		public override void Execute()
		{
			// Finish in the finally block runs even when DownloadFile or PostDownload throws, so a
			// started run is always closed.
			this.Start(null);
			try
			{
				if (!File.Exists(this.m_strPath))
				{
					this.DownloadFile();
				}
				else
				{
					this.SetState(DownloadState.DownState_FileExist);
				}
				this.PostDownload(this.m_strError);
			}
			finally
			{
				this.Finish();
			}
		}

		public override void ExecuteAsync(OnEndAsyncOperation callback)
		{
			this.Start(callback);
			if (!File.Exists(this.m_strPath))
			{
				// A true return means the request was submitted and completion is left to
				// OnFinishDownload. Only a failed start is closed here.
				if (!this.DownloadFileAsync())
				{
					this.PostDownload(this.m_strError);
					this.Finish();
				}
			}
			else
			{
				this.SetState(DownloadState.DownState_FileExist);
				this.PostDownload(this.m_strError);
				this.Finish();
			}
		}

		/// <summary>
		/// Hook for subclasses, called at the end of every execution path with m_strError.
		/// </summary>
		public virtual void PostDownload(string strMsg)
		{
		}

		public virtual void OnResponseInfo(HttpWebRequestState state)
		{
		}

		/// <summary>
		/// Progress hook taking the bytes read so far, the bytes added since the last report, and a
		/// third value whose meaning depends on the caller (see DownloadPercentCallback and
		/// OnProgressChanged).
		/// </summary>
		public virtual void DownLoadPercent(long lCurDataSize, long lOnceDatasize, float progress)
		{
		}

		public void OnFinishDownload(HttpWebRequestState state)
		{
			// A transport exception skips all file work and marks the run DownState_ServerError.
			if (state.Exception == null)
			{
				if (!string.IsNullOrEmpty(this.m_strPath))
				{
					string text = this.m_strPath + ".temp";
					FileStream fileStream = null;
					try
					{
						// The raw bytes go to the temp file and from there to m_strPath. Only the
						// copy handed to CacheManager can be in decrypted form.
						byte[] array = state.ArrResult.ToArray();
						fileStream = new FileStream(text, FileMode.Create);
						fileStream.Write(array, 0, state.ArrResult.Count);
						fileStream.Close();
						fileStream = null;
						int num = 0;
						// Decrypt's status decides the outcome: -4 aborts through the catch, 0
						// swaps in the decrypted bytes for the cache, and any other value keeps
						// the received bytes.
						byte[] array2 = PritaDex.Utility.VisionAssetLoader.Decrypt(array, out num);
						if (num == -4)
						{
							throw new InvalidDataException("VERIFY FAILED");
						}
						if (num == 0)
						{
							array = array2;
						}
						EmFile.Copy(text, this.m_strPath);
						Sington<CacheManager>.Instance().AddCache(this.m_strPath, array);
					}
					catch (Exception ex)
					{
						Debug.LogWarning(string.Concat(new string[]
						{
							"[Downloader.OnFinishDownload] Exception ",
							ex.Message,
							"\ncallback: ",
							ex.StackTrace
						}));
						// Only a state still at Down_None becomes DownState_ExceptionBase, so a
						// more specific state set earlier is kept.
						if (this.GetState() == DownloadState.Down_None)
						{
							this.SetState(DownloadState.DownState_ExceptionBase);
						}
						this.m_strError = ex.Message;
					}
					finally
					{
						if (fileStream != null)
						{
							fileStream.Close();
							fileStream = null;
						}
						// The temp file is removed whether or not the copy succeeded.
						if (File.Exists(text))
						{
							EmFile.Delete(text);
						}
					}
				}
				else
				{
					// Without a target path the bytes stay in memory, replacing any earlier
					// result.
					this.m_ReceiveBytes = new List<byte>();
					this.m_ReceiveBytes.AddRange(state.ArrResult);
				}
			}
			else
			{
				this.SetState(DownloadState.DownState_ServerError);
				this.m_strError = state.Exception.Message;
			}
			this.PostDownload(this.m_strError);
			this.Finish();
		}

		private void DownloadPercentCallback(HttpWebRequestState state)
		{
			// The delta, LBytesRead minus LBytesBeforeRead, is the chunk read in this callback.
			// For example, 12288 read with 8192 before gives 4096 for both the speed tracker and
			// DownLoadPercent.
			Sington<HttpSpeedWrapper>.Instance().AddHttpSpeedInfo(state.LBytesRead - state.LBytesBeforeRead, HttpSpeedWrapper.HttpDUType.Download);
			// The third argument is LTotalBytes converted to float, where OnProgressChanged passes
			// a fraction instead.
			this.DownLoadPercent(state.LBytesRead, state.LBytesRead - state.LBytesBeforeRead, state.LTotalBytes);
		}

		protected virtual bool DownloadFile()
		{
			bool result = false;
			string text = this.m_strPath + ".temp";
			FileStream fileStream = null;
			this.m_HttpWrapper = null;
			try
			{
				// The temp file is opened before connecting, so a file-system failure stops the
				// download without any network work.
				fileStream = new FileStream(text, FileMode.Create);
				this.m_HttpWrapper = new HttpWrapper(this.m_strUrl, false);
				if (!this.m_HttpWrapper.Connect())
				{
					this.SetState(DownloadState.DownState_InvalidServer);
					throw new Exception(this.m_HttpWrapper.GetException());
				}
				this.m_HttpWrapper.KeepAlive(false);
				this.m_HttpWrapper.SetTimeout(this.m_nTimeout);
				this.m_HttpWrapper.SetReadTimeout(this.m_nReadTimeout);
				this.m_HttpWrapper.ApplyDefaultHeaders();
				this.m_HttpWrapper.WaitForResponse(new OnProgressChanged(this.DownloadPercentCallback));
				// The wrapper reports errors through a non-empty exception string rather than by
				// throwing, so each step is checked here and turned into an exception.
				if (this.m_HttpWrapper.GetException().Length > 0)
				{
					this.SetState(DownloadState.DownState_ServerError);
					throw new Exception(this.m_HttpWrapper.GetException());
				}
				byte[] data = this.m_HttpWrapper.GetData();
				// Null data after a clean response gets its own state, DownState_InvalidData.
				if (data == null)
				{
					this.SetState(DownloadState.DownState_InvalidData);
					throw new Exception("get no data while downloading was success");
				}
				fileStream.Write(data, 0, data.Length);
				fileStream.Close();
				fileStream = null;
				EmFile.Copy(text, this.m_strPath);
				result = true;
			}
			catch (Exception ex)
			{
				Debug.LogWarning(string.Concat(new string[]
				{
					"[Downloader.DownloadFile] Exception ",
					ex.Message,
					"\ncallback: ",
					ex.StackTrace
				}));
				if (this.GetState() == DownloadState.Down_None)
				{
					this.SetState(DownloadState.DownState_ExceptionBase);
				}
				this.m_strError = ex.Message;
				result = false;
				if (fileStream != null)
				{
					fileStream.Close();
					fileStream = null;
				}
			}
			finally
			{
				// Reset and temp cleanup run on success and failure alike; on success the data has
				// already been copied to m_strPath.
				this.Reset();
				if (File.Exists(text))
				{
					EmFile.Delete(text);
				}
			}
			return result;
		}

		protected virtual bool DownloadFileAsync()
		{
			this.m_HttpWrapper = null;
			bool result;
			try
			{
				this.m_HttpWrapper = new HttpWrapper(this.m_strUrl, false);
				if (!this.m_HttpWrapper.Connect())
				{
					this.SetState(DownloadState.DownState_InvalidServer);
					throw new Exception(this.m_HttpWrapper.GetException());
				}
				this.m_HttpWrapper.KeepAlive(false);
				this.m_HttpWrapper.SetTimeout(this.m_nTimeout);
				this.m_HttpWrapper.SetReadTimeout(this.m_nReadTimeout);
				this.m_HttpWrapper.ApplyDefaultHeaders();
				// Returns as soon as the request is submitted. The three delegates report headers,
				// progress and completion, and OnFinishDownload then writes the file and finishes
				// the run.
				this.m_HttpWrapper.GetAsync(new OnResponseInfo(this.OnResponseInfo), new OnProgressChanged(this.DownloadPercentCallback), new OnFinished(this.OnFinishDownload), this.GetGuid().ToString());
				result = true;
			}
			catch (Exception ex)
			{
				Debug.LogWarningFormat("[Downloader.DownloadFile] url: {0}\nException: {1}\ncallback: {2}", new object[]
				{
					this.m_strUrl,
					ex.Message,
					ex.StackTrace
				});
				if (this.GetState() == DownloadState.Down_None)
				{
					this.SetState(DownloadState.DownState_ExceptionBase);
				}
				this.m_strError = ex.Message;
				// Reset happens only on failure; on success the wrapper is left in place for the
				// pending request.
				this.Reset();
				result = false;
			}
			return result;
		}

		internal override void OnProgressChanged(float fProgress, int nTotalLength)
		{
			base.OnProgressChanged(fProgress, nTotalLength);
			// Turns a fraction into a byte estimate: with fProgress 0.4 and nTotalLength 100, this
			// reports DownLoadPercent(40, 0, 0.4).
			this.DownLoadPercent((long)(fProgress * (float)nTotalLength), 0L, fProgress);
		}

		public virtual IEnumerator UnityWebAsyncDownload(OnEndAsyncOperation callback)
		{
			// Runs as a coroutine: each loop pass yields one frame, and the final progress report,
			// file write and Finish happen only after the request is done.
			this.Start(callback);
			DownloadState state = DownloadState.DownState_Success;
			using (UnityWebRequest request = UnityWebRequest.Get(this.m_strUrl))
			{
				request.chunkedTransfer = true;
				request.disposeUploadHandlerOnDispose = true;
				request.SendWebRequest();
				while (!request.isDone)
				{
					if (request.downloadedBytes > 0uL)
					{
						// Passing 100 as the total makes the byte figure in DownLoadPercent a
						// whole percentage. Before any bytes arrive, 0 is reported.
						this.OnProgressChanged(request.downloadProgress, 100);
					}
					else
					{
						this.OnProgressChanged(0f, 100);
					}
					yield return null;
				}
				this.OnProgressChanged(request.downloadProgress, 100);
				// Network and HTTP errors both map to DownState_ServerError and skip the file
				// write.
				if (request.isNetworkError || request.isHttpError)
				{
					this.m_strError = request.error;
					state = DownloadState.DownState_ServerError;
				}
				else
				{
					string text = this.m_strPath + ".temp";
					try
					{
						Stream stream = new FileStream(text, FileMode.Create);
						stream.Write(request.downloadHandler.data, 0, request.downloadHandler.data.Length);
						stream.Close();
						EmFile.Copy(text, this.m_strPath);
					}
					catch (Exception ex)
					{
						Debug.LogWarning(string.Concat(new string[]
						{
							"[Downloader.UnityWebAsync] Exception ",
							ex.Message,
							"\ncallback: ",
							ex.StackTrace
						}));
						if (this.GetState() == DownloadState.Down_None)
						{
							this.SetState(DownloadState.DownState_ExceptionBase);
						}
						// The local state takes whatever the catch leaves, which is
						// DownState_ExceptionBase unless a more specific state was already set.
						state = this.GetState();
						this.m_strError = ex.Message;
					}
				}
				// The local state holds the final outcome, including any exception state taken
				// in the catch.
				this.SetState(state);
				this.PostDownload(this.m_strError);
				this.Finish();
			}
			yield break;
		}

		public virtual IEnumerator WWWAsync(OnEndAsyncOperation callback)
		{
			this.Start(callback);
			// Starts as success and is overwritten only by a request error or a failed write.
			DownloadState state = DownloadState.DownState_Success;
			using (WWW request = new WWW(this.m_strUrl))
			{
				long lBytesSizeBefore = 0L;
				while (!request.isDone)
				{
					Debug.Log(string.Concat(new object[]
					{
						"wwwasync: ",
						request.bytesDownloaded,
						", framecount: ",
						Time.frameCount
					}));
					// The second value is the growth since the previous frame: 1500 bytes after
					// 1000 reports 500.
					this.DownLoadPercent(request.bytesDownloaded, request.bytesDownloaded - lBytesSizeBefore, request.progress);
					lBytesSizeBefore = request.bytesDownloaded;
					yield return null;
				}
				// An empty error string means success; any text routes the run to
				// DownState_ServerError.
				if (!string.IsNullOrEmpty(request.error))
				{
					this.m_strError = request.error;
					state = DownloadState.DownState_ServerError;
				}
				else
				{
					string text = this.m_strPath + ".temp";
					try
					{
						Stream stream = new FileStream(text, FileMode.Create);
						stream.Write(request.bytes, 0, request.bytes.Length);
						stream.Close();
						EmFile.Copy(text, this.m_strPath);
					}
					catch (Exception ex)
					{
						Debug.LogWarning(string.Concat(new string[]
						{
							"[Downloader.UnityWebAsync] Exception ",
							ex.Message,
							"\ncallback: ",
							ex.StackTrace
						}));
						if (this.GetState() == DownloadState.Down_None)
						{
							this.SetState(DownloadState.DownState_ExceptionBase);
						}
						state = this.GetState();
						this.m_strError = ex.Message;
					}
				}
				this.SetState(state);
				this.PostDownload(this.m_strError);
				this.Finish();
			}
			yield break;
		}
	}
}
