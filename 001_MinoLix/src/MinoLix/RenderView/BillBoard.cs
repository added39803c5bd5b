/*
 * Wraps one instance of a model prefab loaded from Resources under Prefab/Models. It exposes the
 * root's position and active flag, and the color of the MeshRenderer on its first child.
 */
using UnityEngine;

namespace MinoLix.RenderView
{
    public class BillBoard
    {
        protected GameObject m_BillBoardObj;
        protected GameObject m_Quad;
        protected MeshRenderer m_QuadRender;
        public BillBoard(string prefabName)
        {
            // The prefab must exist at this path and have at least one child with a MeshRenderer,
            // since the first child is taken as the quad.
            m_BillBoardObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/Models/" + prefabName));
            m_Quad = m_BillBoardObj.transform.GetChild(0).gameObject;
            m_QuadRender = m_Quad.GetComponent<MeshRenderer>();
        }
        public BillBoard(string prefabName, Vector3 position)
        {
            m_BillBoardObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/Models/" + prefabName));
            m_Quad = m_BillBoardObj.transform.GetChild(0).gameObject;
            m_QuadRender = m_Quad.GetComponent<MeshRenderer>();
            m_BillBoardObj.transform.position = position;
        }

        public Vector3 Position
        {
            set
            {
                m_BillBoardObj.transform.position = value;
            }
            get
            {
                return m_BillBoardObj.transform.position;
            }
        }
        public bool IsAvtive
        {
            set
            {
                m_BillBoardObj.SetActive(value);
            }
            get
            {
                // Reads activeInHierarchy, so this stays false while any parent is inactive, even
                // after true was set.
                return m_BillBoardObj.activeInHierarchy;
            }
        }

        public GameObject GetBillBoard()
        {
            return m_BillBoardObj;
        }
        public void SetColor(Color col)
        {
            // Renderer.material gives this renderer its own material instance, so other objects
            // using the prefab's material keep their color.
            m_QuadRender.material.color = col;
        }
        public Color GetColor()
        {
            return m_QuadRender.material.color;
        }
    }
}
