/*
 * An undoable command that deletes a set of groups and can restore them with their attachments.
 * OnInstantiate copies the list and records each group's GetAttached result at the same index, so
 * m_attachList stays parallel to m_delList. Execute and Redo detach each non-null group and delete
 * it. Undo reattaches the recorded object and calls Recover. Execute returns true only if at least
 * one group was deleted.
 */
using System.Collections.Generic;

namespace MinoLix
{
    public class GroupDeleteAction : MinoLix.Actions.ActionBase
    {
        List<MinoLix.Game.Main.Group> m_delList = new List<MinoLix.Game.Main.Group>();
        List<MinoLix.Game.Object3D> m_attachList = new List<MinoLix.Game.Object3D>();

        public override void OnInstantiate(object obj, params object[] args)
        {
            List<MinoLix.Game.Main.Group> delList = obj as List<MinoLix.Game.Main.Group>;
            if (delList != null && delList.Count > 0)
            {
                m_delList.AddRange(delList);
            }

            for (int i = 0; i < m_delList.Count; i++)
            {
                // The attachment is captured before any deletion, because Execute and Redo set it
                // to null and Undo needs the old value.
                m_attachList.Add(m_delList[i].GetAttached());
            }
        }

        public override bool Execute()
        {
            bool bDelete = false;
            for (int i = 0; i < m_delList.Count; i++)
            {
                if (null != m_delList[i])
                {
                    m_delList[i].TryAttach(null);
                    m_delList[i].DeleteMe();
                    bDelete = true;
                }
            }

            return bDelete;
        }

        public override void Undo()
        {
            for (int i = 0; i < m_delList.Count; i++)
            {
                if (null != m_delList[i])
                {
                    // Reattaches the object before recovering, mirroring the detach-then-delete
                    // order used in Execute.
                    m_delList[i].TryAttach(m_attachList[i]);
                    m_delList[i].Recover();
                }
            }
        }

        public override void Redo()
        {
            for (int i = 0; i < m_delList.Count; i++)
            {
                if (null != m_delList[i])
                {
                    m_delList[i].TryAttach(null);
                    m_delList[i].DeleteMe();
                }
            }
        }
    }
}
