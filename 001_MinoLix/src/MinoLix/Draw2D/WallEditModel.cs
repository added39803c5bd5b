/*
 * Holds a 2D target position for a view, flagging it as changed and calling PostChanged whenever
 * it is assigned.
 */
using UnityEngine;
using MinoLix;
using MinoLix.UIMgr;
using UnityEngine.UI;
using MinoLix.Tool;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Actions;

namespace MinoLix.Draw2D
{
    class WallEditModel : UIModel
    {
        private Vector2 m_ViewTargetPos = Vector2.zero;

        private bool isPosChanged = false;
        public bool PositionChanged{
            get { return isPosChanged; }
            set { isPosChanged = value;}
        }

        public Vector2 ViewTargetPos{
            get { return m_ViewTargetPos;}
            // The flag is only raised here; it is cleared solely through the PositionChanged
            // setter.
            set { m_ViewTargetPos = value; isPosChanged = true; PostChanged(); }
        }
    }
}
