/*
 * Downloads a house data file and reports the outcome as a DownloadHouseFileEvent through the
 * EventDispatcher singleton. On success it first stores the house details in the local database.
 */
using System;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Game.Event;
using MinoLix.Tool;
using UnityEngine;


namespace MinoLix.Impl
{
    internal class HouseModelDataFileDownload : HouseDownloader
    {
        protected HouseModelDetails m_Details;
        protected DownloadHouseFileEvent m_DownloadEvent;

        public HouseModelDataFileDownload(string strUrl, string strPath, int timeOut, HouseModelDetails itemObj, DownloadHouseFileEvent downloadEvent)
            : base(strUrl, strPath, timeOut)
        {
            m_Details = itemObj;
            m_DownloadEvent = downloadEvent;
        }

        /// <summary>
        /// The event object given to the constructor is updated and dispatched. It carries Success
        /// only after the database write returns. It carries Unsuccess when the download reports an
        /// error message or when anything in the try block throws.
        /// </summary>
        public override void PostDownload(String strMsg)
        {

            try
            {
                if (String.IsNullOrEmpty(strMsg))
                {
                    //数据库操作
                    Sington<DatabaseHelper>.Instance().HouseModelDetailsDataOne(m_Details);
                    m_DownloadEvent.ResponseMsg = ResMessages.Success;
                    Sington<EventDispatcher>.Instance().DispatchEvent<DownloadHouseFileEvent>(m_DownloadEvent);
                }
                else
                {
                    m_DownloadEvent.ResponseMsg = ResMessages.Unsuccess;
                    Sington<EventDispatcher>.Instance().DispatchEvent<DownloadHouseFileEvent>(m_DownloadEvent);
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log("Database Download inset MyBluePrintDetails::::::::::::::::::::::::::" + ex.Message);
                m_DownloadEvent.ResponseMsg = ResMessages.Unsuccess;
                Sington<EventDispatcher>.Instance().DispatchEvent<DownloadHouseFileEvent>(m_DownloadEvent);
            }
        }

        /// <summary>
        /// Starts the download through ThreadHelper and keeps no reference, so the outcome can only
        /// be observed through the dispatched event.
        /// </summary>
        public static void Download(object[] obj)
        {
            MinoLix.Tool.ThreadHelper.CreateHouseDownloader<HouseModelDataFileDownload>(obj);
        }
    }
}
