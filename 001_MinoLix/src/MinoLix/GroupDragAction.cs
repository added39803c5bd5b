using UnityEngine;
using MinoLix.Game;
using MinoLix.Actions;

namespace MinoLix
{
    class GroupDragAction : GroupMoveAction
    {
        private Object3D m_objMoving = null;
        private Quaternion m_InitRot = Quaternion.identity;
        private Quaternion m_EndRot = Quaternion.identity;

        /// <summary>
        /// Runs the base capture first, so m_ObjMoving is already resolved before its rotation is
        /// read here.
        /// </summary>
        public override void OnInstantiate(object obj, params object[] args)
        {
            base.OnInstantiate(obj, args);
            m_objMoving = m_ObjMoving;
            if (m_objMoving != null)
            {
                m_InitRot = m_objMoving.GetRotation();
            }
        }

        /// <summary>
        /// The end rotation is captured only after the base has recorded the end position and
        /// attachment.
        /// </summary>
        public override void OnEnd()
        {
            base.OnEnd();
            if (m_objMoving != null)
            {
                m_EndRot = m_objMoving.GetRotation();
            }
        }

        public override bool Execute()
        {
            // Execute runs before OnEnd, so the rotation is read from the item itself. A dot
            // product above 0.9999 treats the start and current rotations as the same. Otherwise
            // this returns true without consulting the base position check.
            if (m_objMoving != null && Quaternion.Dot(m_InitRot, m_objMoving.GetRotation()) <= 0.9999f)
            {
                return true;
            }

            return base.Execute();
        }

        /// <summary>
        /// Rotation is restored before the base resets position and reattaches.
        /// </summary>
        public override void Undo()
        {
            if (m_objMoving != null)
            {
                m_objMoving.SetRotation(m_InitRot);
            }
            base.Undo();
        }

        public override void Redo()
        {
            if (m_objMoving != null)
            {
                m_objMoving.SetRotation(m_EndRot);
            }
            base.Redo();
        }
    }
}
