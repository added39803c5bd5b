/*
 * Tracks per-guid download progress for callers that poll it, and announces completion through the
 * shared EventDispatcher. RegisterGuidResDownload must come first: it seeds progress at 0 and
 * registers a finish event. SetResDowloadProgress and FinishDownload ignore guids that are not
 * registered. FinishDownload dispatches the stored event, and OnFinishDownload, the listener,
 * removes the guid from both maps. All state is guarded by m_objSync.
 */
using MinoLix.Game.Event;
using System;
using System.Collections.Generic;

namespace MinoLix.DownloadMgr
{
	public class DownloadProgressManager : Sington<DownloadProgressManager>
	{
		private object m_objSync = new object();

		private Dictionary<string, float> m_dicDownload = new Dictionary<string, float>();

		/// <summary>
		/// Progress listeners, kept free of duplicates by the Register/Remove methods.
		/// </summary>
		private List<Action<string, int>> m_actProgressChanges = new List<Action<string, int>>();

		/// <summary>
		/// One reusable event per registered guid; FinishDownload sets IsSuccess on it before
		/// dispatching.
		/// </summary>
		private Dictionary<string, DownloadProgressEvent> m_dicFinishEvent = new Dictionary<string, DownloadProgressEvent>();

		public void RegisterOnProgressChange(Action<string, int> act)
		{
			object objSync;
			lock (objSync = this.m_objSync)
			{
				if (!this.m_actProgressChanges.Contains(act))
				{
					this.m_actProgressChanges.Add(act);
				}
			}
		}

		public void RemoveOnProgressChange(Action<string, int> act)
		{
			object objSync;
			lock (objSync = this.m_objSync)
			{
				if (this.m_actProgressChanges.Contains(act))
				{
					this.m_actProgressChanges.Remove(act);
				}
			}
		}

		private void RemoveDownloadResource(string guid)
		{
			object objSync;
			lock (objSync = this.m_objSync)
			{
				if (this.m_dicDownload.ContainsKey(guid))
				{
					this.m_dicDownload.Remove(guid);
				}
			}
		}

		public void RegisterGuidResDownload(string guid)
		{
			object objSync;
			lock (objSync = this.m_objSync)
			{
				if (!this.m_dicDownload.ContainsKey(guid))
				{
					// A duplicate registration is ignored, so the progress and event created by
					// the first call stay in place.
					this.m_dicDownload.Add(guid, 0f);
					DownloadProgressEvent downloadProgressEvent = new DownloadProgressEvent();
					downloadProgressEvent.guid = guid;
					this.m_dicFinishEvent.Add(guid, downloadProgressEvent);
					EventDispatcher eventDispatcher = Sington<EventDispatcher>.Instance();
					eventDispatcher.RegistEventListener(downloadProgressEvent, new EventDispatcher.EventCallback(this.OnFinishDownload));
				}
			}
		}

		public float GetResDowloadProgress(string guid)
		{
			object objSync;
			lock (objSync = this.m_objSync)
			{
				float result = 0f;
				if (this.m_dicDownload.TryGetValue(guid, out result))
				{
					return result;
				}
			}
			// -1 marks a guid that is not registered or has already finished, distinct from the 0
			// a fresh registration reports.
			return -1f;
		}

		public void SetResDowloadProgress(string guid, float progress)
		{
			object objSync;
			lock (objSync = this.m_objSync)
			{
				if (this.m_dicDownload.ContainsKey(guid))
				{
					this.m_dicDownload[guid] = progress;
				}
			}
		}

		public void FinishDownload(string guid, bool bSuccess)
		{
			object objSync;
			lock (objSync = this.m_objSync)
			{
				if (this.m_dicFinishEvent.ContainsKey(guid))
				{
					this.m_dicFinishEvent[guid].IsSuccess = bSuccess;
					// Dispatch happens while the lock is held. Monitor is reentrant, so
					// OnFinishDownload can take the same lock if it runs on this thread.
					Sington<EventDispatcher>.Instance().DispatchEvent<DownloadProgressEvent>(this.m_dicFinishEvent[guid]);
				}
			}
		}

		private void OnFinishDownload(EventBase ins)
		{
			object objSync;
			lock (objSync = this.m_objSync)
			{
				DownloadProgressEvent downloadProgressEvent = ins as DownloadProgressEvent;
				// After this cleanup, progress queries for the guid return -1 and further
				// FinishDownload calls for it do nothing.
				this.RemoveDownloadResource(downloadProgressEvent.guid);
				this.m_dicFinishEvent.Remove(downloadProgressEvent.guid);
			}
		}
	}
}
