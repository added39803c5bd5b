/*
 * Adds rotation to the move action, so one drag can change both position and orientation.
 * OnInstantiate and OnEnd let the base record first, then store each moving object's rotation in
 * lists indexed like m_lstObjMoving. Undo and Redo set rotations and then let the base restore the
 * rest.
 */
using System.Collections.Generic;
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.Actions
{
    class Obj3DDragAction : Obj3DMoveAction
    {
        private List<Quaternion> m_InitRot = new List<Quaternion>();
        private List<Quaternion> m_EndRot = new List<Quaternion>();

        /// <summary>
        /// The base call comes first because it fills m_lstObjMoving, which the loop reads.
        /// </summary>
        public override void OnInstantiate(object obj, params object[] args)
        {
            base.OnInstantiate(obj, args);
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                m_InitRot.Add(m_lstObjMoving[i].GetRotation());
            }
        }

        public override void OnEnd()
        {
            base.OnEnd();

            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                m_EndRot.Add(m_lstObjMoving[i].GetRotation());
            }
        }

        /// <summary>
        /// For unit quaternions the dot product equals cos(θ/2) for a turn of θ. A 2° turn gives
        /// cos 1° ≈ 0.99985, below 0.9999, so it counts as a change; turns under about 1.6° do not.
        /// </summary>
        public override bool Execute()
        {
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                // A dot product above 0.9999 means the rotation barely changed. If any rotation
                // changed, true is returned at once, and the position check in base.Execute is skipped.
                if (Quaternion.Dot(m_lstObjMoving[i].GetRotation(), m_InitRot[i]) < 0.9999f)
                {
                    return true;
                }
            }
            return base.Execute();
        }

        public override void Undo()
        {
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                m_lstObjMoving[i].SetRotation(m_InitRot[i]);
            }
            base.Undo();
        }

        public override void Redo()
        {
            for (int i = 0; i < m_lstObjMoving.Count; i++)
            {
                m_lstObjMoving[i].SetRotation(m_EndRot[i]);
            }
            base.Redo();
        }
    }
}
