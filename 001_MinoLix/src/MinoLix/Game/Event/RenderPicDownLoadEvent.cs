/*
 * Specializes ImageDownloadEvent by taking only a file path; the base listener is always null.
 */
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game.HouseDetails;
using MinoLix.Game.Event;
using MinoLix.Game;
using MinoLix.Impl;

namespace MinoLix.Game.Event
{
    public class RenderPicDownLoadEvent : ImageDownloadEvent
    {
        public RenderPicDownLoadEvent(string filePath) : base(null, filePath)
        { 
        }
    }
}
