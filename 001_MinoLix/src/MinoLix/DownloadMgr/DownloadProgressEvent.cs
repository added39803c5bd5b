/*
 * Carries a download's guid and success flag to finish-event listeners.
 */
using MinoLix.Game.Event;

namespace MinoLix.DownloadMgr
{
	public class DownloadProgressEvent : EventBase
	{
		public string guid;

		public bool IsSuccess;
	}
}
