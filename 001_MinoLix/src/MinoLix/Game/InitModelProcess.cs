/*
 * Tracks one batch of model load tasks by id in a shared singleton. Each id waits in a pending
 * list until its task reports, then moves to a success list or a failure list. The counts from all
 * three lists build a progress string. Clear resets all three lists; otherwise counts from earlier
 * tasks stay in the totals.
 */
using System.Collections.Generic;
using UnityEngine;

using MinoLix;
using MinoLix.Net;
using StorableParamService;

using System;

namespace MinoLix.Game
{
    /// <summary>
    /// 模型文件下载
    /// </summary>
    public class InitModelProcess : Sington<InitModelProcess>
    {
		List<string> m_lstGuid = new List<string>();
		List<string> m_lstSuccess = new List<string>();
		List<string> m_lstUnSuccess = new List<string>();

		public void AddOneLoadTask(string guid)
		{
			if (!string.IsNullOrEmpty(guid) && !m_lstGuid.Contains(guid))
			{
				m_lstGuid.Add(guid);
			}
		}

		/// <summary>
		/// Ids that were never added, or that already reported, are ignored, so a second report for
		/// the same id changes no count.
		/// </summary>
		public void OneTaskFinish(string guid, bool isSuccess)
		{
			if (!m_lstGuid.Contains(guid))
			{
				return;
			}
			if (isSuccess)
			{
				m_lstSuccess.Add(guid);
			}
			else
			{
				m_lstUnSuccess.Add(guid);
			}
			m_lstGuid.Remove(guid);
		}

		public void Clear()
		{
			m_lstGuid.Clear();
			m_lstSuccess.Clear();
			m_lstUnSuccess.Clear();
		}

		public int GetUnSuccessCount()
		{
			return m_lstUnSuccess.Count;
		}

		public string GetProcessInfoString()
		{
			int finishedCount = m_lstSuccess.Count;
			int unSuccessCount = m_lstUnSuccess.Count;
			// The total is pending plus finished plus failed. For example, 3 pending, 5 succeeded
			// and 2 failed gives "5 / 10" with a failure count of 2.
			int totalCount = finishedCount + unSuccessCount + m_lstGuid.Count;
			string str = "加载进度：" + finishedCount + " / " + totalCount +
				(unSuccessCount == 0 ? "" : "   失败个数 : " + unSuccessCount);
			return str;
		}
    }
}
