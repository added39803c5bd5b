/*
 * Carries a name and a response message together with an optional listener fixed at construction;
 * Name and ResponseMsg stay null until someone assigns them.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    public class HouseModelListDataEvent : EventBase
    {
        public CommonListener saveLoadListener = null;
    
        public string Name
        {
            get;
            set;
        }

        public ResMessages ResponseMsg
        {
            get;
            set;
        }

        public HouseModelListDataEvent(CommonListener listen = null)
            : base()
        {
            this.saveLoadListener = listen;
        }
    }
}
