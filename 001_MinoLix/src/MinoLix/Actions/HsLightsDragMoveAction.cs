/*
 * Extends the 3D move action so that, alongside whatever the base records, the width and height of
 * each moved light are captured when the action is created and again when it ends, and are written
 * back on undo and redo. Both size lists are filled in the order of m_lstObjMoving, so index i in
 * each list refers to the same object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Actions
{
    class HsLightsDragMoveAction : Obj3DMoveAction
    {
        List<Vector2> m_vLstInitSize = new List<Vector2>();
        List<Vector2> m_vLstEndSize = new List<Vector2>();
        public override void OnInstantiate(object obj, params object[] args)
        {
            base.OnInstantiate(obj, args);
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                Game.EmLight light = m_lstObjMoving[i] as Game.EmLight;
                m_vLstInitSize.Add(new Vector2(light.GetWidth(), light.GetHeight()));
            }
        }

        public override void OnEnd()
        {
            base.OnEnd();
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                Game.EmLight light = m_lstObjMoving[i] as Game.EmLight;
                m_vLstEndSize.Add(new Vector2(light.GetWidth(), light.GetHeight()));
            }
        }

        public override void Undo()
        {
            base.Undo();
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                Game.EmLight light = m_lstObjMoving[i] as Game.EmLight;
                // Runs after base.Undo and reads the sizes by index, so m_lstObjMoving must keep
                // the same order and count it had when the sizes were captured.
                light.SetWidth(m_vLstInitSize[i].x);
                light.SetHeight(m_vLstInitSize[i].y);
            }
        }

        public override void Redo()
        {
            base.Redo();
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                Game.EmLight light = m_lstObjMoving[i] as Game.EmLight;
                light.SetWidth(m_vLstEndSize[i].x);
                light.SetHeight(m_vLstEndSize[i].y);
            }
        }

    }
}
