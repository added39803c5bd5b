/*
 * Stores surface flags per material id and allows lookup in both directions.
 */
using System.Collections.Generic;

namespace wgModule.wgBSP
{
    using UnityEngine;

    public class SurfFlagsMapping : MonoBehaviour
    {
        Dictionary<int, int> m_MatId2SurfFlags = new Dictionary<int, int>();

        public void Map(int matId, int surfFlags)
        {
            m_MatId2SurfFlags[matId] = surfFlags;
        }
        /// <summary>
        /// An unmapped id gives 0, the same as an id mapped to 0.
        /// </summary>
        public int SurfFlags(int matId)
        {
            int surfFlags = 0;
            m_MatId2SurfFlags.TryGetValue(matId, out surfFlags);
            return surfFlags;
        }
        /// <summary>
        /// Scans every entry, so the cost grows with the map, and ids come in the dictionary's
        /// enumeration order.
        /// </summary>
        public List<int> MaterialIds(int surfFlags)
        {
            List<int> materialIds = new List<int>();
            foreach(var item in m_MatId2SurfFlags)
            {
                if (item.Value == surfFlags)
                    materialIds.Add(item.Key);
            }
            return materialIds;
        }
    }
}
