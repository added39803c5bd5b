/*
 * Tracks download speed per asset id and drives a status display once per tick. Each added id
 * registers a speed listener, and a reported result marks the id done. Each SecondTick, registered
 * by Init, reads the overall speed and schedules a delayed unregister and removal for finished
 * ids. It also logs the model progress string when that string changes, and shows speed and
 * resource statistics while the last resource notification is under 5 seconds old.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MinoLix.Net;
using MinoLix.Tool;
using UnityEngine;


namespace MinoLix.Game
{
	public class SpawnsLoadProgress : Sington<SpawnsLoadProgress>
	{
		/// <summary>
		/// Setting Guid registers a speed listener, and Result is 0 while pending, 1 on success and
		/// -1 on failure.
		/// </summary>
		private class Info
		{
			private string m_guid;
			private int m_result;

			public string Guid
			{
				get { return m_guid; }
				set
				{
					m_guid = value;
					if (!string.IsNullOrEmpty(m_guid))
					{
						HttpSpeedWrapper.Instance().RegistSubHttpListen(m_guid);
					}
				}
			}

			public int Result
			{
				get { return m_result; }
				set { m_result = value; }
			}
		}

		List<Info> m_lstInfos = new List<Info>();

		private string m_strInitModelProcess;
		private int m_InitModelReturnCount;

		/// <summary>
		/// Marks only the first entry with this id, and unknown ids are ignored.
		/// </summary>
		public void OneAssetLoad(string guid, bool isSuccess)
		{
			lock (m_lstInfos)
			{
				for (int i = 0; i < m_lstInfos.Count; ++i)
				{
					if (m_lstInfos[i].Guid == guid)
					{
						m_lstInfos[i].Result = isSuccess ? 1 : -1;
						break;
					}
				}
			}
		}

		public void AddAsset(string guid)
		{
			lock (m_lstInfos)
			{
				m_lstInfos.Add(new Info() { Guid = guid });
			}
		}

		public void ShowResInitDownInfo()
		{
			UIHelper.Instance().LogResLoadingMsg( GetSpeedStringOnInit(), 2, HUD.MessageColor.Black );
		}

		public string GetSpeedString(string guid)
		{
			return (HttpSpeedWrapper.Instance().GetSubHttpSpeed(guid, HttpSpeedWrapper.HttpDUType.Download)).ToString() + " KiB/s";
		}

		public string GetSpeedStringOnInit()
		{
			return " " + m_downLoadSpeed.ToString().PadRight(6, ' ') + " KiB/s";
		}

		public void Init()
		{
			m_lstInfos.Clear();
			HttpSpeedWrapper.Instance().RegistUpdate(SecondTick);
		}

		double m_downLoadSpeed = 0;

		public void SecondTick()
		{
			UpdateData();


			//-- 警告信息，下载进度
			string str = InitModelProcess.Instance().GetProcessInfoString();
			// m_InitModelReturnCount counts the ticks the progress string stayed the same, and it
			// gates the speed message below.
			if (str != null)
			{
				if (str != m_strInitModelProcess)
				{
					m_strInitModelProcess = str;
					m_InitModelReturnCount = 0;
					Debug.Log(str);
				}
				else
				{
					m_InitModelReturnCount++;
				}
			}
			//-- 资源下载状态信息
			var data = ResourceLoadStatisticalMgr.Instance().ResStatistical;
			if ( data != null && Time.realtimeSinceStartup - data.LastNotifyTime < 5 && data.ResourceCount > 0)
			{
				string strTotal = data.GetResourceStatisticalData();
				int total = InitModelProcess.Instance().GetUnSuccessCount() + data.GetUnfinished();
				if ( total != 0 )
				{
					strTotal += " 加载失败" + total;
				}

				// The speed line shows right after a progress change or while the speed is above
				// 0.001.
				if (m_InitModelReturnCount == 0 || m_downLoadSpeed - 0 > 0.001f)
				{
					UIHelper.Instance().LogResLoadingMsg(GetSpeedStringOnInit(), 2, HUD.MessageColor.Black);
				}
				UIHelper.Instance().LogStatisticalMsg( strTotal, 3, HUD.MessageColor.Black );
			}

		}

		private void UpdateData()
		{
			lock (m_lstInfos)
			{
				m_downLoadSpeed = HttpSpeedWrapper.Instance().GetSubHttpSpeed();

				for (int i = 0; i < m_lstInfos.Count; ++i)
				{
					var info = m_lstInfos[i];
					// A finished entry stays in the list until its delayed removal runs, so each
					// tick before then starts another UnRegistSpeed for the same id.
					if (info.Result != 0)
					{
						SingtonWithComponent<SystemManager>.Instance().StartCoroutine(UnRegistSpeed(info.Guid));
					}
				}
			}
		}

		/// <summary>
		/// Waits 5 seconds of scaled time, then unregisters the listener and removes the first
		/// entry with that id.
		/// </summary>
		public IEnumerator UnRegistSpeed(string guid)
		{
			yield return new WaitForSeconds(5);
			HttpSpeedWrapper.Instance().UnRegistSubHttpListen(guid);

			lock (m_lstInfos)
			{
				for (int i = 0; i < m_lstInfos.Count; ++i)
				{
					if (guid == m_lstInfos[i].Guid)
					{
						m_lstInfos.RemoveAt(i);
						yield break;
					}
				}
			}
		}
	}
}
