/*
 * Tracks one house file upload: the constructor keeps the previous house info and an optional
 * listener, while public fields hold the result.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using Newtonsoft.Json.Linq;

namespace MinoLix.Game.Event
{
    public class UploadHouseFileEvent : EventBase
    {
        public HouseManager.HouseInfo m_OldHouseInfo;
        public Impl.CommonListener saveLoadListener = null;
        /// <summary>
        /// Starts true, so the upload counts as successful unless some code clears it.
        /// </summary>
        public bool m_bSuccess = true;
        public string m_strErrorMessage = "";
        /// <summary>
        /// Starts empty and is only filled when code assigns it.
        /// </summary>
        public string m_strHouseGuid = "";
        public UploadHouseFileEvent(HouseManager.HouseInfo oldHouseInfo, Impl.CommonListener listen = null)
            : base()
        {
            m_OldHouseInfo = oldHouseInfo;
            this.saveLoadListener = listen;
        }
    }
}
