/*
 * Pairs a UI Image with a picture path and an optional listener, all set by the constructor; the
 * class has no access modifier, so it is internal to its assembly.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    class GoodsListImgEvent : EventBase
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

        public GoodsListImgEvent(Image img, string filePath, CommonListener listen = null)
            : base()
        {
            this.saveLoadListener = listen;
            this.ImgObj = img;
            this.ImgPath = filePath;
        }
    }
}
