/*
 * Holds the inputs and results of an image upload. The constructor takes an upload path, an image
 * path, a house path and a listener, and every property only reads or writes a private field.
 * Data, the URL list, the success flag and the error message are left for later code to fill in.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using System.Collections.Generic;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    public class UploadImgFileEvent : EventBase
    {
        /// <summary>
        /// Private here, unlike in the other events; outside code reaches it through
        /// SaveLoadListener.
        /// </summary>
        CommonListener saveLoadListener = null;
        /// <summary>
        /// Starts false, the reverse of UploadHouseFileEvent's flag, so success has to be set
        /// explicitly.
        /// </summary>
        bool m_bSuccess = false;

        string m_strHousePath;
        string m_strImgPath;
        string m_strPath;
        string m_strData;
        /// <summary>
        /// Has no initializer, so Urls is null until a list is assigned; readers must check before
        /// iterating.
        /// </summary>
        List<string> m_strUrl;
        /// <summary>
        /// Starts empty, so ErrorMessage is not null unless null is assigned.
        /// </summary>
        string m_strErrorMsg = "";
        /// <summary>
        /// The listener has no default here, unlike the other events, so callers must pass one,
        /// even if it is null.
        /// </summary>
        public UploadImgFileEvent(string path, string imgPath, string housePath, CommonListener listen)
            : base()
        {
            this.m_strPath = path;
            this.m_strImgPath = imgPath;
            this.m_strHousePath = housePath;
            this.saveLoadListener = listen;
        }

        public string HousePath
        {
            get
            {
                return m_strHousePath;
            }
            set
            {
                m_strHousePath = value;
            }
        }

        public string ImagePath
        {
            get
            {
                return m_strImgPath;
            }
            set
            {
                m_strImgPath = value;
            }
        }

        public string Path
        {
            get 
            {
                return m_strPath; 
            }
            set 
            { 
                m_strPath = value; 
            }
        }
        public string Data
        {
            get 
            { 
                return m_strData; 
            }
            set 
            { 
                m_strData = value; 
            }
        }

        public CommonListener SaveLoadListener
        {
            get 
            { 
                return saveLoadListener; 
            }
            set 
            { 
                saveLoadListener = value; 
            }
        }

        /// <summary>
        /// The list reference itself is returned and stored, so changes made through the caller's
        /// list and through this property are shared.
        /// </summary>
        public List<string> Urls
        {
            get 
            { 
                return m_strUrl; 
            }
            set 
            { 
                m_strUrl = value; 
            }
        }

        public bool Success
        {
            get 
            { 
                return m_bSuccess; 
            }
            set 
            { 
                m_bSuccess = value; 
            }
        }

        public string ErrorMessage
        {
            get
            {
                return m_strErrorMsg;
            }
            set
            {
                m_strErrorMsg = value;
            }
        }
    }
}
