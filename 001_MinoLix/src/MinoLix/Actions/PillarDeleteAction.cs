/*
 * Records deleting a pillar as an undoable step, the reverse of pillar creation. Undo recovers the
 * pillar and adds it to its owner floor when one exists, and Redo deletes it again through
 * PillarOperation.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Actions
{
    class PillarDeleteAction : ActionBase
    {
        private Pillar m_Pillar;
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Pillar = obj as Pillar;
        }

        public override bool Execute()
        {
            // Hides the 2D context menu for this pillar before reporting whether there is a pillar
            // to record; the menu call runs even when m_Pillar is null.
            Sington<UIHelper>.Instance().ShowDraw2DMenuView(false, Vector2.zero, m_Pillar);
            return m_Pillar != null;
        }

        public override void Undo()
        {
            m_Pillar.Recover();
            Floor floor = m_Pillar.GetOwner<Floor>();
            if (floor != null)
            {
                floor.AddPillar(m_Pillar);
            }
        }

        public override void Redo()
        {
            Sington<PillarOperation>.Instance().DeletePillar(m_Pillar);
        }

        public static void DoAction(Pillar pillar)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<PillarDeleteAction>(pillar);
            ActionManager.Get(ActionType.AMT_2D).End(Sington<UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }
    }

}
