using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// The assist axis shown on the selected ground object in the 3D editor: a ring to turn it and
    /// an arrow to lift it. Init makes the axis from its prefab (Resources "Prefab/AssistAxis"),
    /// hidden; ShowAssistAxis puts it on an object, HideAssisAxis takes it away, Tick keeps it
    /// with the object. Each axis stands at the object's position, so the ring lies around its
    /// foot (AssistAxis sizes the ring and lifts the arrow above the object itself). The pointer
    /// drives them through the engine's mouse messages to AssistAxis.
    /// </summary>
    public class MoveObjAxisManager : Sington<MoveObjAxisManager>
    {
        private AssistAxis m_RotateAxis = null;
        private AssistAxis m_MoveAxis = null;
        private MovableObject m_Obj = null;

        public void Init()
        {
            if (null != m_RotateAxis)
            {
                return;
            }
            m_RotateAxis = CreateAxis("AssistAxisRotate", "AssistArrow");
            m_MoveAxis = CreateAxis("AssistAxisMove", "AssistCircle");
        }

        /// <summary>
        /// Shows the ring and the arrow on obj.
        /// </summary>
        public void ShowAssistAxis(MovableObject obj)
        {
            if (null == m_RotateAxis || null == obj)
            {
                return;
            }
            m_Obj = obj;
            m_RotateAxis.transform.position = m_MoveAxis.transform.position = obj.GetPosition();
            m_RotateAxis.gameObject.SetActive(true);
            m_MoveAxis.gameObject.SetActive(true);
            m_RotateAxis.InitAxis(obj, true);
            m_MoveAxis.InitAxis(obj, false);
        }

        public void HideAssisAxis()
        {
            if (null == m_RotateAxis)
            {
                return;
            }
            m_RotateAxis.OnHide();
            m_MoveAxis.OnHide();
            m_RotateAxis.gameObject.SetActive(false);
            m_MoveAxis.gameObject.SetActive(false);
        }

        public void Tick()
        {
            if (null != m_RotateAxis && m_RotateAxis.gameObject.activeSelf)
            {
                m_RotateAxis.transform.position = m_MoveAxis.transform.position = m_Obj.GetPosition();
                m_RotateAxis.UpdateAxis();
                m_MoveAxis.UpdateAxis();
            }
        }

        /// <summary>
        /// True once after a drag of the ring or the arrow ended (reading it clears it).
        /// </summary>
        public bool IsReleaseDragAssistAxis()
        {
            if (null == m_RotateAxis)
            {
                return false;
            }
            bool bRotate = m_RotateAxis.IsAssistAxisReleased();
            bool bMove = m_MoveAxis.IsAssistAxisReleased();
            return bRotate || bMove;
        }

        /// <summary>
        /// One axis from the prefab, hidden, named strName; its handle strUnused (the prefab holds
        /// both the ring and the arrow, each axis works one) is switched off so that it catches
        /// no pointer.
        /// </summary>
        private static AssistAxis CreateAxis(string strName, string strUnused)
        {
            GameObject obj = Object.Instantiate(Resources.Load<GameObject>("Prefab/AssistAxis"));
            obj.name = strName;
            AssistAxis axis = obj.GetComponent<AssistAxis>();
            if (null == axis)
            {
                axis = obj.AddComponent<AssistAxis>();
            }
            obj.transform.Find(strUnused).gameObject.SetActive(false);
            obj.SetActive(false);
            return axis;
        }
    }
}
