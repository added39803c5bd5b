/*
 * Records renaming a room. The name is read when the action begins and again in OnEnd, and Undo or
 * Redo assigns the stored name back.
 */
using MinoLix.Game.HouseManager;

namespace MinoLix.Actions
{
    public class RoomNameSetAction : ActionBase
    {
        private Room m_Room;

        //起始名字
        string m_StartRoomName = "";
        
        //结束名字
        string m_EndRoomName = "";

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Room = obj as Room;
            if (m_Room != null)
            {
                m_StartRoomName = m_Room.RoomName;
            }
        }

        public override void OnEnd()
        {
            if (m_Room != null)
            {
                m_EndRoomName = m_Room.RoomName;
            }
        }

        public override bool Execute()
        {
            // The plain string Equals comparison is case-sensitive, so renaming "Kitchen" to
            // "kitchen" counts, while setting the same name again does not.
            return m_Room != null && !m_Room.RoomName.Equals(m_StartRoomName);
        }
        public override void Undo()
        {
            if (m_Room != null)
            {
                m_Room.RoomName = m_StartRoomName;
            }
        }

        public override void Redo()
        {
            if (m_Room != null)
            {
                m_Room.RoomName = m_EndRoomName;
            }
        }
    }
}
