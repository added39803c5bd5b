/*
 * Drags a single cupboard item in 3D through the MonoActor on its root object, recording the drag
 * as an undoable Obj3DDragAction. Enter begins the action and starts the move from the initial ray
 * and hit, unless the item is animating or is a table board. Exit stops the move and, only if one
 * was in progress, ends the action a frame later and refreshes the undo and redo controls.
 * Releasing the left button with no move in progress opens the right menu for the cupboard.
 */
using AutodeskAPI;
using MinoLix.CupboardTool;
using MinoLix.Game;
using MinoLix.Game.States;
using MinoLix.Actions;
using MinoLix.Main;
using MinoLix.OM;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
    public class CupboardMode3D : OperationMode
    {
        private CupboardItem m_Cup;
        private MonoActor m_MoveInst;
        private Vector3 m_InitHit = Vector3.zero;
        private Ray m_InitRay;
        public CupboardMode3D(CupboardItem cup, Ray initRay, Vector3 initHit)
        {
            m_Cup = cup;
            // If the cup or its root is null, m_MoveInst stays null; Enter and Exit then do
            // nothing, and OnLButtonUp only returns true.
            GameObject obj = cup?.GetRoot();
            if (obj != null)
            {
                m_MoveInst = obj.GetComponent<MonoActor>();
                m_InitRay = initRay;
                m_InitHit = initHit;
            }
        }

        internal override void Enter()
        {
            if (m_MoveInst != null && !m_Cup.IsAnimating && !m_Cup.IsTableBoard)
            {
                ActionManager.Get(ActionType.AMT_Cupboard).Begin<Obj3DDragAction>(m_Cup);
                m_MoveInst.StartMove(m_InitRay, m_InitHit);
            }
        }

        internal override void Exit()
        {
            if (m_MoveInst != null)
            {
                bool isMoved = m_MoveInst.IsMoving();
                m_MoveInst.StopMove();
                if (isMoved)
                {
                    m_MoveInst.StartCoroutine(DoneMove());
                }
            }
        }

        IEnumerator DoneMove()
        {
            yield return 0;
            ActionManager.Get(ActionType.AMT_Cupboard).End(Sington<UIController>.Instance().GetView<NewCupboardEditView>().UpdateUndoRedo);
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (m_MoveInst != null && !m_MoveInst.IsMoving())
            {
                NewCupboardEditState curState = Sington<StateMgr>.Instance().GetCurState() as NewCupboardEditState;
                curState.ShowRightMenu(m_Cup);
            }
            return true;
        }
    }
}
