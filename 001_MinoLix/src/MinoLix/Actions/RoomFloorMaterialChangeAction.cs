/*
 * Records a change to a room's floor material. HSFloorMaterial is read when the action begins and
 * again in OnEnd, and Undo or Redo reapplies the stored value through ChangeMaterial with the
 * Floor polygon flag instead of assigning the property directly. With no room, every step does
 * nothing.
 */
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.Game.HouseManager;

namespace MinoLix.Actions
{
    public class RoomFloorMaterialChangeAction : ActionBase
    {
        private Room m_Room;

        //起始
        EmMaterial m_StartFloorMaterial;
        
        //结束
        EmMaterial m_EndFloorMaterial;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Room = obj as Room;
            if (m_Room != null)
            {
                m_StartFloorMaterial = m_Room.HSFloorMaterial;
            }
        }

        public override void OnEnd()
        {
            if (m_Room != null)
            {
                m_EndFloorMaterial = m_Room.HSFloorMaterial;
            }
        }
        public override void Undo()
        {
            if (m_Room != null)
            {
                m_Room.ChangeMaterial(m_StartFloorMaterial, PolygonFlag.Floor);
            }
        }
        public override void Redo()
        {
            if (m_Room != null)
            {
                m_Room.ChangeMaterial(m_EndFloorMaterial, PolygonFlag.Floor);
            }
        }
    }
}
