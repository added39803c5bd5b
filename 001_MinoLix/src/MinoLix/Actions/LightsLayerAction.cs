/*
 * Records a light list's order before and after an edit, so the order can be put back.
 * OnInstantiate keeps a reference to the caller's list and copies its contents, and OnEnd copies
 * the same list again. Undo and Redo clear and refill that shared list in place, so every holder
 * of it sees the restored order.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using System.Collections.Generic;

namespace MinoLix.Actions
{
    class LightsLayerAction : ActionBase
    {
        protected List<EmLight> m_lstObj;
        private List<EmLight> m_InitLstObj = new List<EmLight>();
        private List<EmLight> m_EndLstObj = new List<EmLight>();

        public override void OnInstantiate(object obj, params object[] args)
        {
            List<EmLight> objs = obj as List<EmLight>;
            m_lstObj = objs;
            if (objs != null && objs.Count > 0)
            {
                m_InitLstObj.AddRange(objs);
            }
        }

        public override void OnEnd()
        {
            if (m_lstObj != null)
            {
                m_EndLstObj.AddRange(m_lstObj);
            }
        }

        /// <summary>
        /// Compares references slot by slot. A reorder returns true at the first slot holding a
        /// different light; an unchanged order gives false. The list must hold at least as many
        /// items as the initial copy.
        /// </summary>
        public override bool Execute()
        {
            for (int i = 0; i < m_InitLstObj.Count; i++)
            {
                if (m_InitLstObj[i] != m_lstObj[i])
                {
                    return true;
                }
            }

            return false;
        }

        public override void Undo()
        {
            m_lstObj.Clear();
            m_lstObj.AddRange(m_InitLstObj);
        }

        public override void Redo()
        {
            m_lstObj.Clear();
            m_lstObj.AddRange(m_EndLstObj);
        }
    }
}
