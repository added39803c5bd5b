/*
 * Internal event whose only data is an optional listener, which the constructor stores.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    class LoginOutEvent : EventBase
    {
        public CommonListener saveLoadListener = null;

        public LoginOutEvent(CommonListener listen = null)
            : base()
        {
            this.saveLoadListener = listen;
        }
    }
}
