/*
 * Downloads a blueprint design file and, on success, saves its details row to the local database
 * before announcing the result. PostDownload sets the event's response to success or failure and
 * dispatches it on each of its paths.
 */
using MinoLix.Game.Event;
using MinoLix.Message;
using System;
using UnityEngine;
using MinoLix.UploadMgr;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;

namespace MinoLix.Impl
{
    internal class MyBluePrintDataFileDownload : DesignDownloader
    {
        protected MyBluePrintDetails m_Details;
        /// <summary>
        /// Must be non-null, because every path of PostDownload writes to it.
        /// </summary>
        protected DownloadHouseFileEvent m_DownloadEvent;

        public MyBluePrintDataFileDownload(string strUrl, string strPath, int timeOut, MyBluePrintDetails itemObj,
            DownloadHouseFileEvent downloadEvent)
            : base(strUrl, strPath, timeOut)
        {
            m_Details = itemObj;
            m_DownloadEvent = downloadEvent;
        }

        public override void PostDownload(string strMsg)
        {
            try
            {
                if (string.IsNullOrEmpty(strMsg))
                {
                    // The database write comes before Success is set, so a failed write drops into
                    // the catch and reports Unsuccess instead.
                    Sington<DatabaseHelper>.Instance().MyBluePrintDetailsDataOne(m_Details);
                    m_DownloadEvent.ResponseMsg = ResMessages.Success;
                    Sington<MinoLix.Game.Event.EventDispatcher>.Instance().DispatchEvent(m_DownloadEvent);
                }
                else
                {
                    m_DownloadEvent.ResponseMsg = ResMessages.Unsuccess;
                    Sington<MinoLix.Game.Event.EventDispatcher>.Instance().DispatchEvent(m_DownloadEvent);
                }
            }
            catch (Exception e)
            {
                Debug.Log("Database Download inset MyBluePrintDetails::::::::::::::::::::::::::" + e.Message);

                m_DownloadEvent.ResponseMsg = ResMessages.Unsuccess;
                Sington<MinoLix.Game.Event.EventDispatcher>.Instance().DispatchEvent(m_DownloadEvent);
            }

        }
        public static void Download(object[] obj)
        {
            // obj follows the constructor order: url, path, timeout, details, event.
            MinoLix.Tool.ThreadHelper.CreateDesignDownloader<MyBluePrintDataFileDownload>(obj);
        }
    }
}
