/*
 * Records the creation of a pillar as an undoable step. Undo removes the pillar through
 * PillarOperation, and Redo recovers it and adds it back to the floor it reports as its owner,
 * skipping the add when there is none. DoAction begins and ends the action at once, after the
 * pillar already exists.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Actions
{
    class PillarCreateAction : ActionBase
    {
        private Pillar m_Pillar;
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Pillar = obj as Pillar;
        }

        public override bool Execute()
        {
            return m_Pillar != null;
        }

        public override void Undo()
        {
            Sington<PillarOperation>.Instance().DeletePillar(m_Pillar);
        }

        public override void Redo()
        {
            m_Pillar.Recover();
            Floor floor = m_Pillar.GetOwner<Floor>();
            if (floor != null)
            {
                floor.AddPillar(m_Pillar);
            }
        }

        public static void DoAction(Pillar pillar)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<PillarCreateAction>(pillar);
            ActionManager.Get(ActionType.AMT_2D).End(Sington<UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }
    }
}
