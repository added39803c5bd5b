/*
 * Spawning of a 3D object as an undoable step. OnInstantiate records the owner, Spawn creates the
 * object under it and remembers it, and OnEnd records what the object is attached to at that
 * point. Undo clears the selection, detaches and deletes the instance; Redo recovers it and
 * reattaches it to the recorded object.
 */
using MinoLix.Game;

namespace MinoLix.Actions
{
    public class Obj3DCreateAction : ActionBase
    {
        protected Object3D m_Instance;

        /// <summary>
        /// Set in OnInstantiate and read by Spawn, so Spawn must come after OnInstantiate.
        /// </summary>
        private LogicObject m_Owner;
        private Object3D m_AttachObj;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Owner = obj as LogicObject;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            if (m_Instance != null)
            {
                m_AttachObj = m_Instance.GetAttached();
            }
        }

        public override void Undo()
        {
            Sington<SelectionManager>.Instance().Clear();
            if (m_Instance != null)
            {
                m_Instance.TryAttach(null);
                m_Instance.DeleteMe();
            }
        }

        public override void Redo()
        {
            if (m_Instance != null)
            {
                m_Instance.Recover();
                m_Instance.TryAttach(m_AttachObj);
            }
        }

        /// <summary>
        /// The most recent Spawn replaces m_Instance, and only that object is affected by Undo and
        /// Redo.
        /// </summary>
        public T Spawn<T>(string path, UnityEngine.Vector3 vSize, UnityEngine.Vector3 vPos, UnityEngine.Quaternion vRot, UnityEngine.Vector3 vScale, object userdata = null, PlaceType eType = PlaceType.Floor) where T : Object3D
        {
            m_Instance = Object3D.Spawn<T>(m_Owner, path, vSize, vPos, vRot, vScale, userdata, eType);
            return m_Instance as T;
        }
    }
}
