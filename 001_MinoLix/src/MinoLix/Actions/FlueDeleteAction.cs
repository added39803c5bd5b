/*
 * Records deleting a flue as an undoable step, the reverse of flue creation. Undo recovers the
 * flue and adds it to its owner floor when one exists, and Redo deletes it again through
 * FlueOperation.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Actions
{
    class FlueDeleteAction : ActionBase
    {
        private Flue m_Flue;
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Flue = obj as Flue;
        }

        public override bool Execute()
        {
            // Hides the 2D context menu for this flue before reporting whether there is a flue to
            // record; the menu call runs even when m_Flue is null.
            Sington<UIHelper>.Instance().ShowDraw2DMenuView(false, Vector2.zero, m_Flue);

            return m_Flue != null;
        }

        public override void Undo()
        {
            m_Flue.Recover();
            Floor floor = m_Flue.GetOwner<Floor>();
            if (floor != null)
            {
                floor.AddFlue(m_Flue);
            }
        }

        public override void Redo()
        {
            Sington<FlueOperation>.Instance().DeleteFlue(m_Flue);
        }

        public static void DoAction(Flue flue)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<FlueDeleteAction>(flue);
            ActionManager.Get(ActionType.AMT_2D).End(Sington<UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }
    }

}
