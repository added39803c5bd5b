/*
 * Undo record for moving a cupboard item. OnInstantiate stores its start position and attachment,
 * OnEnd stores the end values, Execute says whether anything moved, and Undo/Redo restore both.
 */
using UnityEngine;
using MinoLix.Actions;
using MinoLix.Game;
using MinoLix.Game.Main;

namespace MinoLix
{
    public class GroupMoveAction : ActionBase
    {
        /// <summary>
        /// Starts as a fresh CupboardItem; OnInstantiate replaces it only when obj is a
        /// CupboardItem.
        /// </summary>
        protected CupboardItem m_ObjMoving = new CupboardItem();
        private Vector3 m_vLstInitPos;
        private Vector3 m_vLstEndPos;
        private Object3D m_InitAttachOn = new Object3D();
        private Object3D m_EndAttachOn = new Object3D();

        public override void OnInstantiate(object obj, params object[] args)
        {
            CupboardItem obj3D = obj as CupboardItem;
            if (obj3D != null)
            {
                m_ObjMoving = obj3D;
            }

            m_vLstInitPos = m_ObjMoving.GetPosition();
            m_InitAttachOn = m_ObjMoving.GetAttached();
        }

        public override void OnEnd()
        {
            m_vLstEndPos = m_ObjMoving.GetPosition();
            m_EndAttachOn = m_ObjMoving.GetAttached();
        }

        public override bool Execute()
        {
            // 未移动不记录Action
            if (!CGMath.IsZeroVector(m_ObjMoving.GetPosition() - m_vLstInitPos, 0.0001f))
            {
                // True only when the item has moved more than 0.0001 from its start position.
                return true;
            }

            return false;
        }

        public override void Undo()
        {
            m_ObjMoving.SetPosition(m_vLstInitPos);
            // The position is set before reattaching to the stored object.
            m_ObjMoving.TryAttach(m_InitAttachOn);
        }

        public override void Redo()
        {
            m_ObjMoving.SetPosition(m_vLstEndPos);
            m_ObjMoving.TryAttach(m_EndAttachOn);
        }
    }
}
