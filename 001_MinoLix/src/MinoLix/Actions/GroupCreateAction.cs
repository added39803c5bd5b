/*
 * Undo step for a group creation: Undo deletes the group passed to OnInstantiate, and Redo brings
 * it back through its Recover method.
 */
using MinoLix.Game.Main;
using UnityEngine;

namespace MinoLix.Actions{
    public class GroupCreateAction : ActionBase
    {
        private Group m_group;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_group = (Group)obj;
        }

        public override void Undo()
        {
            m_group.DeleteMe();
        }

        public override void Redo()
        {
            m_group.Recover();
        }

    }
}
