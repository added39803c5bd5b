/*
 * Carries the response message of a room name list request plus an optional listener, which the
 * constructor stores; ResponseMsg stays null until set.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    public class RoomNameListEvent : EventBase
    {
        public CommonListener saveLoadListener = null;

        public ResMessages ResponseMsg
        {
            get;
            set;
        }
        public RoomNameListEvent(CommonListener listen = null)
            : base()
        {
            this.saveLoadListener = listen;
        }
    }
}
