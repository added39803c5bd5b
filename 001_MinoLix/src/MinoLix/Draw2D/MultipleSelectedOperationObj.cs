/*
 * Declares MultipleSelectedOperationObj, a public class with only an empty constructor and no
 * state or behavior.
 */
using MinoLix.Attachment;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Draw2D
{
    public class MultipleSelectedOperationObj
    {
        public MultipleSelectedOperationObj()
        {
            
        }

    }
}
