/*
 * Describes one house data file download: the constructor records the file path and an optional
 * listener, while the response message and the related game object stay null until later code
 * assigns them.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    public class DownloadHouseFileEvent : EventBase
    {
        public CommonListener saveLoadListener = null;

        public ResMessages ResponseMsg
        {
            get;
            set;
        }

        public GameObject EventResourceObj
        {
            get;
            set;
        }

        /// <summary>
        /// The listener defaults to null, so callers that pass none get a null saveLoadListener.
        /// </summary>
        public DownloadHouseFileEvent(string filePath, CommonListener listen = null)
            : base()
        {
            this.saveLoadListener = listen;
            this.DataFilePath = filePath;
        }

        /// <summary>
        /// 数据文件路径
        /// </summary>
        public string DataFilePath
        {
            get;
            set;
        }
    }
}
