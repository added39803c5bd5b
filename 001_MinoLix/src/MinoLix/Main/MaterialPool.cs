/*
 * Makes copies of template materials and keeps at most 50 of them in a ring. Until the ring is
 * full each copy is appended; after that each request destroys the material in the current slot
 * and puts the new copy there, so a returned material is destroyed after 50 more requests. Clear
 * destroys every copy and starts the ring again from slot 0.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MinoLix.Main
{
    /// <summary>
    /// 材质池
    /// </summary>
    class MaterialPool : Sington<MaterialPool>
    {
        private List<Material> m_Materials = new List<Material>();
        private const int MAX_COUNT = 50;
        private int m_nCurrentIndex =  0;

        /// <summary>
        /// 清理资源
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < m_Materials.Count; ++i)
            {
                GameObject.Destroy(m_Materials[i]);
            }
            m_Materials.Clear();
            m_nCurrentIndex = 0;
        }

        /// <summary>
        /// 获取一个材质实例
        /// </summary>
        /// <param name="template">材质模板</param>
        /// <returns>材质实例</returns>
        public Material GetMaterial(Material template)
        {
            if (null == template || null == template.shader)
            {
                throw new System.InvalidOperationException("[MaterialPool.GetMaterial] passed in invalid material or shader");
            }
            // The slot is remembered before the index moves on. While filling, Count equals
            // m_nCurrentIndex, so Add lands in that slot; on the 51st call the slot is 0, its old
            // material is destroyed, and the index becomes 1.
            int nCount = m_nCurrentIndex;
            if (m_Materials.Count < MAX_COUNT)
            {
                m_Materials.Add(new Material(template));
            }
            else
            {
               GameObject.Destroy(m_Materials[m_nCurrentIndex]);
               m_Materials[m_nCurrentIndex] = new Material(template);
            }
            // HideAndDontSave keeps the copy out of the hierarchy and out of saved scenes, and
            // Resources.UnloadUnusedAssets does not unload it, so it goes only through the Destroy
            // calls in this class.
            m_Materials[m_nCurrentIndex].hideFlags = HideFlags.HideAndDontSave;
            m_nCurrentIndex++;
            if (m_nCurrentIndex == MAX_COUNT)
            {
                m_nCurrentIndex = 0;
            }
            return m_Materials[nCount];
        }
    }
}
