/*
 * Runs downloads with a cap on how many execute at once. CreateAsyncDownloader builds a downloader
 * by reflection. If a waiting or running entry already targets the same file path, it returns that
 * entry instead. Otherwise it starts the new downloader, or parks it in the waiting list once the
 * running list has reached the limit. Each async completion comes back through
 * OnEndAsyncOperation, which drops the finished item and starts the oldest waiting one. Every list
 * access goes through m_objSync.
 */
using MinoLix.Net;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityThreading;

namespace MinoLix.DownloadMgr
{
	public class DownloadFactory<T> where T : Downloader
	{
		/// <summary>
		/// Guards both lists. Monitor locks are reentrant, so methods here that call each other
		/// while holding it do not deadlock.
		/// </summary>
		protected object m_objSync = new object();

		/// <summary>
		/// Downloaders waiting to start, in submission order; Popup always takes from the front.
		/// </summary>
		protected List<T> m_DownloadList = new List<T>();

		/// <summary>
		/// Downloaders currently executing; its size is compared with m_nMaxCount to decide whether
		/// a new one may start.
		/// </summary>
		protected List<T> m_DownloadingList = new List<T>();

		/// <summary>
		/// Concurrency limit, set only by CreateDownloader(int). While it stays 0, a new submission
		/// sees 0 == 0 and is queued rather than started.
		/// </summary>
		protected int m_nMaxCount;

		[Obsolete("CreateDownloader<S> is deprecated, please use CreateAsyncDownloader to submit a download.")]
		public S CreateDownloader<S>(params object[] args) where S : T
		{
			object objSync;
			S result;
			lock (objSync = this.m_objSync)
			{
				T t = Activator.CreateInstance(typeof(S), args) as T;
				if (t == null)
				{
					throw new InvalidOperationException("[CreateDownloader] Attempt to create a downloader with wrong parameters.");
				}
				T t2;
				if (this.IsExist(t, out t2))
				{
					result = (t2 as S);
				}
				else
				{
					// This only queues the downloader; nothing in this method starts it.
					this.m_DownloadList.Add(t as S);
					result = (t as S);
				}
			}
			return result;
		}

		public void Clear()
		{
			object objSync;
			lock (objSync = this.m_objSync)
			{
				for (int i = 0; i < this.m_DownloadList.Count; i++)
				{
					// Each entry is force-finished before its list is emptied.
					this.m_DownloadList[i].ForceFinish("exit");
				}
				this.m_DownloadList.Clear();
				for (int i = 0; i < this.m_DownloadingList.Count; i++)
				{
					this.m_DownloadingList[i].ForceFinish("exit");
				}
				this.m_DownloadingList.Clear();
			}
		}

		private void OnEndAsyncOperation(NetOperationBase inst)
		{
			// Removing the finished item first frees a slot, so the count check below can pass.
			this.RemoveDownloading(inst as T);
			object objSync;
			lock (objSync = this.m_objSync)
			{
				if (this.m_DownloadingList.Count < this.m_nMaxCount)
				{
					T t = this.Popup();
					if (t != null)
					{
						t.ExecuteAsync(new OnEndAsyncOperation(this.OnEndAsyncOperation));
					}
				}
			}
		}

		public S CreateAsyncDownloader<S>(params object[] args) where S : T
		{
			object objSync;
			S result;
			lock (objSync = this.m_objSync)
			{
				T t = Activator.CreateInstance(typeof(S), args) as T;
				if (t == null)
				{
					throw new InvalidOperationException("[CreateAsyncDownloader] Attempt to create a downloader with wrong parameters.");
				}
				T t2;
				if (this.IsExist(t, out t2))
				{
					result = (t2 as S);
				}
				else
				{
					// Example with a limit of 2: the first two submissions start at once, and the
					// third lands in m_DownloadList until one of the first two ends.
					if (this.m_DownloadingList.Count == this.m_nMaxCount)
					{
						this.m_DownloadList.Add(t);
					}
					else
					{
						this.m_DownloadingList.Add(t);
						t.ExecuteAsync(new OnEndAsyncOperation(this.OnEndAsyncOperation));
					}
					result = (t as S);
				}
			}
			return result;
		}

		protected bool IsExist(T downloader, out T exist)
		{
			object objSync;
			bool result;
			lock (objSync = this.m_objSync)
			{
				exist = default(T);
				// An empty path never matches, so downloaders without a target file are always
				// treated as new.
				if (string.IsNullOrEmpty(downloader.GetFilePath()))
				{
					result = false;
				}
				else
				{
					// The waiting list is searched first, then the running list; the first entry
					// with an equal path is returned.
					exist = this.m_DownloadList.Find((T item) => item.GetFilePath() == downloader.GetFilePath());
					if (exist == null)
					{
						exist = this.m_DownloadingList.Find((T item) => item.GetFilePath() == downloader.GetFilePath());
					}
					result = (exist != null);
				}
			}
			return result;
		}

		/// <summary>
		/// Moves the oldest waiting downloader into the running list and returns it, or returns
		/// null when nothing waits. The caller must start it.
		/// </summary>
		private T Popup()
		{
			object objSync;
			T result;
			lock (objSync = this.m_objSync)
			{
				if (this.m_DownloadList.Count == 0)
				{
					result = default(T);
				}
				else
				{
					T t = this.m_DownloadList[0];
					this.m_DownloadList.RemoveAt(0);
					this.m_DownloadingList.Add(t);
					result = t;
				}
			}
			return result;
		}

		protected void RemoveDownloading(T item)
		{
			object objSync;
			lock (objSync = this.m_objSync)
			{
				this.m_DownloadingList.Remove(item);
			}
		}

		[Obsolete("")]
		private static void DownloadExecution(DownloadFactory<T> factory)
		{
			if (factory == null)
			{
				Debug.LogError("[DownloadExecution] thread created with null DownloadFactory");
			}
			else
			{
				while (!ThreadBase.CurrentThread.ShouldStop)
				{
					T t = factory.Popup();
					if (t != null)
					{
						t.Execute();
						factory.RemoveDownloading(t);
					}
					else
					{
						Thread.Sleep(10);
					}
				}
			}
		}

		/// <summary>
		/// Sets the concurrency limit only; it creates nothing and does not start waiting
		/// downloads.
		/// </summary>
		public void CreateDownloader(int nCount)
		{
			this.m_nMaxCount = nCount;
		}
	}
}
