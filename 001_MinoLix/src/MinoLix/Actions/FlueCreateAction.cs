/*
 * Records the creation of a flue as an undoable step. Undo removes the flue through FlueOperation,
 * and Redo recovers it and adds it back to the floor it reports as its owner, skipping the add
 * when there is none. DoAction begins and ends the action at once, after the flue already exists.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Actions
{
    class FlueCreateAction : ActionBase
    {
        private Flue m_Flue;
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Flue = obj as Flue;
        }

        public override bool Execute()
        {
            return m_Flue != null;
        }

        public override void Undo()
        {
            Sington<FlueOperation>.Instance().DeleteFlue(m_Flue);
        }

        public override void Redo()
        {
            m_Flue.Recover();
            Floor floor = m_Flue.GetOwner<Floor>();
            if (floor != null)
            {
                floor.AddFlue(m_Flue);
            }
        }

        public static void DoAction(Flue flue)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<FlueCreateAction>(flue);
            ActionManager.Get(ActionType.AMT_2D).End(Sington<UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }
    }
}
