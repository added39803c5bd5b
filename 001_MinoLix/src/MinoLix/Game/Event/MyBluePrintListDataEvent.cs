/*
 * Carries the response message of a blueprint list request, plus an optional listener set at
 * construction; the response is null until assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    public class MyBluePrintListDataEvent : EventBase
    {
        public CommonListener saveLoadListener = null;

        public ResMessages ResponseMsg
        {
            get;
            set;
        }
        public MyBluePrintListDataEvent(CommonListener listen = null)
            : base()
        {
            this.saveLoadListener = listen;
        }
    }
}
