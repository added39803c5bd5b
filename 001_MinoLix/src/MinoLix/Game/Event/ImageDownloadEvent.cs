/*
 * Describes an image download with an optional listener, a local path and a response message.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    public class ImageDownloadEvent : EventBase
    {
        public CommonListener m_saveLoadListener = null;

        public ResMessages ResponseMsg
        {
            get;
            set;
        }

        /// <summary>
        /// 图片本地路径
        /// </summary>
        public string ImgPath
        {
            get;
            set;
        }

        /// <summary>
        /// Both parameters are optional with the listener first, so passing only a path needs
        /// either a listener argument or a named argument; the path defaults to an empty string.
        /// </summary>
        public ImageDownloadEvent( CommonListener listen = null,string path ="")
            : base()
        {
            this.m_saveLoadListener = listen;

            this.ImgPath = path;
        }
    }
}
