/*
 * Makes one drag of a 2D item undoable by snapshotting its scale, position, base height, attached
 * segment and, for WinDoorBase items, rotation state. Static Begin takes the start snapshot when
 * the drag starts. Static End goes through ActionManager, which calls Execute to see whether
 * anything changed and, if so, OnEnd to take the end snapshot. Undo and Redo each write one
 * snapshot back into the drag info and refresh the item.
 */
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Draw2D;
using MinoLix.Game.WinDoor;
using MinoLix.OM;

namespace MinoLix.Actions
{
    internal class Draggable2DItemDragAction : ActionBase
    {
        private Draggable2DItem m_DragItem;
        private Drag2DInfo m_DragInfo;

        /// <summary>
        /// Start values come from OnInstantiate and end values from OnEnd; Undo writes back the
        /// start set and Redo the end set.
        /// </summary>
        private Vector2 m_vStartPoint = Vector2.zero;
        private Vector2 m_vEndPoint = Vector2.zero;

        private Vector3 m_vStartScale = Vector3.one;
        private Vector3 m_vEndScale = Vector3.one;

        private Segment m_StartAttach;
        private Segment m_EndAttach;

        private float m_fStartBaseHeight;
        private float m_fEndBaseHeight;

        /// <summary>
        /// Filled only when the item is a WinDoorBase; otherwise they keep their default and are
        /// never applied.
        /// </summary>
        private WinDoorBase.RotateAroundState m_StartRotateState;
        private WinDoorBase.RotateAroundState m_EndRotateState;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_DragItem = obj as Draggable2DItem;
            m_DragInfo = null != m_DragItem ? m_DragItem.GetDragInfo() : null;
            if (null != m_DragInfo)
            {
                m_vStartScale = m_DragInfo.GetScale();
                m_vStartPoint = m_DragInfo.GetvPos();
                m_fStartBaseHeight = m_DragInfo.GetBaseHeight();
                m_StartAttach = m_DragInfo.GetAttachSeg();
                WinDoorBase startWinDoor = m_DragItem as WinDoorBase;
                if (startWinDoor != null)
                {
                    m_StartRotateState = startWinDoor.GetRotateAroundState();
                }
            }
        }

        public override void OnEnd()
        {
            if (null != m_DragInfo)
            {
                m_vEndScale = m_DragInfo.GetScale();
                m_vEndPoint = m_DragInfo.GetvPos();
                m_fEndBaseHeight = m_DragInfo.GetBaseHeight();
                m_EndAttach = m_DragInfo.GetAttachSeg();
                WinDoorBase endWinDoor = m_DragItem as WinDoorBase;
                if (endWinDoor != null)
                {
                    m_EndRotateState = endWinDoor.GetRotateAroundState();
                }
            }
        }

        public override bool Execute()
        {
            if (null != m_DragInfo && null != m_StartAttach)
            {
                Vector3 deltaM = (Vector3)(m_DragInfo.GetvPos() - m_vStartPoint);
                Vector3 deltaS = m_DragInfo.GetScale() - m_vStartScale;
                float deltaH = m_DragInfo.GetBaseHeight() - m_fStartBaseHeight;
                // Only position, scale and base height are compared, each against a 0.0001
                // tolerance. A move of 0.00005 along one axis with nothing else changed returns
                // false, and the drag is discarded. A new segment or rotation state alone does not
                // commit either.
                if (!CGMath.IsZeroVector(deltaM, 0.0001f) || !CGMath.IsZeroVector(deltaS, 0.0001f) || !CGMath.IsZeroFloat(deltaH, 0.0001f))
                {
                    return true;
                }
            }
            return false;
        }

        public override void Undo()
        {
            if (null != m_DragInfo && null != m_StartAttach)
            {
                m_DragInfo.SetScale(m_vStartScale);
                m_DragInfo.SetBaseHeight(m_fStartBaseHeight);
                // Scale and height are set before reattaching, and UpdateWithDragInfo runs last,
                // so the item is rebuilt from the fully restored drag info.
                m_DragInfo.AttachSegmentPure(m_StartAttach,m_vStartPoint);
                m_DragItem.UpdateWithDragInfo();

                WinDoorBase winDoor = m_DragItem as WinDoorBase;
                if (winDoor != null)
                {
                    // The rotation state is restored to the value recorded at the start of the drag.
                    winDoor.SetRotateAroundState(m_StartRotateState);
                }
            }
        }

        public override void Redo()
        {
            // The end segment is known only after OnEnd has run, which happens only for a
            // committed drag, so Redo needs it to be non-null.
            if (null != m_DragInfo && null != m_EndAttach)
            {
                m_DragInfo.SetScale(m_vEndScale);
                m_DragInfo.SetBaseHeight(m_fEndBaseHeight);
                m_DragInfo.AttachSegmentPure(m_EndAttach, m_vEndPoint);
                m_DragItem.UpdateWithDragInfo();

                WinDoorBase winDoor = m_DragItem as WinDoorBase;
                if (winDoor != null)
                {
                    winDoor.SetRotateAroundState(m_EndRotateState);
                }
            }
        }

        public static void Begin(Draggable2DItem item)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<Draggable2DItemDragAction>(item);
        }

        public static void End()
        {
            ActionManager.Get(ActionType.AMT_2D).End(UIController.Instance().GetView<Draw2DView>().UpdateUndoRedo);
        }
    }
}
