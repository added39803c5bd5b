/*
 * Carries the outcome of a version check as plain mutable state: a download flag, a success flag,
 * a download address, an integer state code and a message. Each property only reads or writes its
 * backing field, so the code that raises the event fills these in and a listener reads them back.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    public class CheckVersionEvent : EventBase
    {
        public CheckVersionEvent()
        {
        }

        bool m_bIsDownload = false;
        public bool IsDownload
        {
            get 
            { 
                return m_bIsDownload; 
            }
            set 
            { 
                m_bIsDownload = value; 
            }
        }

        private bool m_bIsCheckSuccess = false;
        public bool IsCheckSuccess
        {
            get
            {
                return m_bIsCheckSuccess;
            }
            set
            {
                m_bIsCheckSuccess = value;
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so reading DownloadUrl before any assignment
        /// gives an empty value.
        /// </summary>
        string m_DownloadUrl = "";
        public string DownloadUrl
        {
            get
            {
                return m_DownloadUrl;
            }
            set
            {
                m_DownloadUrl = value;
            }
        }

        /// <summary>
        /// The integer is stored and returned unchanged; no meaning is attached to its values here.
        /// </summary>
        int m_versionState;
        public int VersionState
        {
            get
            {
                return m_versionState;
            }
            set
            {
                m_versionState = value;
            }
        }

        /// <summary>
        /// Unlike m_DownloadUrl, this has no initializer and stays null until Msg is set.
        /// </summary>
        string m_msg;
        public string Msg
        {
            get
            {
                return m_msg;
            }
            set
            {
                m_msg = value;
            }
        }
    }
}
