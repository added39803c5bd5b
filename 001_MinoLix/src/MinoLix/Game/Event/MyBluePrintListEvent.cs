/*
 * Links a UI Image with a file path and an optional listener, all three set by the constructor.
 * Unlike the other image events, the path property here is named FilePath.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    public class MyBluePrintListEvent : EventBase
    {
        public CommonListener saveLoadListener = null;

        public Image ImgObj
        {
            get;
            set;
        }

        public string FilePath
        {
            get;
            set;
        }

        public MyBluePrintListEvent(Image img, string path, CommonListener listen = null)
            : base()
        {
            this.saveLoadListener = listen;
            this.ImgObj = img;
            this.FilePath = path;
        }
    }
}
