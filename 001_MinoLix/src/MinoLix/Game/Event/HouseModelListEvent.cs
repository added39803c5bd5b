/*
 * Links an Image to a picture path, with an optional listener and a response message property. The
 * constructor sets the image, path and listener, while the response stays null until assigned; the
 * class is internal to its assembly.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    class HouseModelListEvent : EventBase
    {
        public CommonListener saveLoadListener = null;

        public Image ImgObj
        {
            get;
            set;
        }

        public string ImgPath
        {
            get;
            set;
        }

        public ResMessages ResponesMsg
        {
            get;
            set;
        }

        public HouseModelListEvent(Image img, string filePath, CommonListener listen = null)
            : base()
        {
            this.saveLoadListener = listen;
            this.ImgObj = img;
            this.ImgPath = filePath;
        }
    }
}
