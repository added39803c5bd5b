/*
 * Keeps a list of DropCeiling objects and lets callers add, query, rebuild and tear them down,
 * either all at once or only those whose AttachRoom matches a given Room. Adding skips null and
 * duplicate entries. The Remove methods call Destroy on each ceiling and drop it from the list.
 * The Destroy methods call Destroy but keep the entries in the list.
 */
using MinoLix.Game.HouseManager;
using System.Collections.Generic;
using UnityEngine;
namespace MinoLix.DropCeilings
{
    internal class CeilingManager :Sington<CeilingManager> 
    {
        /// <summary>
        /// Every method works on this list in insertion order. It never holds null or the same
        /// instance twice, because AddCeiling is the only method that adds to it.
        /// </summary>
        List<DropCeiling> m_ceilings = new List<DropCeiling>();

        //增加顶面
        public void AddCeiling(DropCeiling ceil)
        {
            // A null or already listed ceiling is ignored, so calling this again with the same
            // object has no effect.
            if(ceil==null||m_ceilings.Contains(ceil))
            {
                return;
            }
            m_ceilings.Add(ceil);
        }
        //增加多个顶面
        public void AddCeilings(IList<DropCeiling> ceils)
        {
            if(ceils==null)
            {
                return;
            }
            for(int i=0;i<ceils.Count;i++)
            {
                AddCeiling(ceils[i]);
            }
        }


        /// <summary>
        /// Concatenates the brush meshes of each ceiling in list order into a new list. An empty
        /// manager gives an empty list.
        /// </summary>
        public List<GameObject> GetMeshObject()
        {
            List<GameObject> list = new List<GameObject>();
            for (int i = 0; i < m_ceilings.Count; i++)
            {
                list.AddRange(m_ceilings[i].GetBrushManager().GetBrushMeshes());
            }
            return list;
        }

        //删除顶面
        public void RemoveCeiling(DropCeiling ceil)
        {
            // Destroy runs even when the ceiling is not in the list. In that case Remove just
            // returns false.
            ceil.Destroy();
            m_ceilings.Remove(ceil);
        }

        public void RemoveAll()
        {
            // The ++i,--i pair leaves i at 0. Each pass destroys and removes the first entry until
            // Count reaches 0.
            for (int i = 0; i < m_ceilings.Count; ++i,--i)
            {
                m_ceilings[i].Destroy();
                m_ceilings.RemoveAt(i);
            }
        }

        public void RemoveCeilingAtRoom(Room room)
        {
             for(int i=0;i<m_ceilings.Count;i++)
             {
                 if(m_ceilings[i].AttachRoom==room)
                 {
                     m_ceilings[i].Destroy();
                     m_ceilings.RemoveAt(i);
                     // Stepping back one keeps the entry that slid into index i after RemoveAt
                     // from being skipped.
                     i--;
                 }
             }
        }

        public List<DropCeiling> GetCeilingAtOwner(Room room)
        {
            List<DropCeiling> ceilins = new List<DropCeiling>();
            for (int i = 0; i < m_ceilings.Count; i++)
            {
                if (m_ceilings[i].AttachRoom == room)
                {
                    ceilins.Add(m_ceilings[i]);
                }
            }
            return ceilins;
        }

        public void UpdateBrush(Room room=null)
        {
            // A null room means every ceiling. Otherwise it uses a filtered copy, so m_ceilings
            // itself is not changed here.
            List<DropCeiling> ceilins = room == null ? m_ceilings : GetCeilingAtOwner( room);
            for (int i = 0; i < ceilins.Count; i++)
            {
                ceilins[i].UpdateBrush();
            }
        }

        //对象都销毁,资产还保存
        public void DestroyAll()
        {
            // Unlike RemoveAll, the entries stay in m_ceilings after Destroy.
            for(int i=0;i<m_ceilings.Count;i++)
            {
                m_ceilings[i].Destroy();
            }
        }

        public void DestroyAtRoom(Room room)
        {
            // Works on a filtered copy, so the ceilings destroyed here remain in m_ceilings.
            var ceilins = GetCeilingAtOwner(room);
            for (int i = 0; i < ceilins.Count; i++)
            {
                ceilins[i].Destroy();
            }
        }
    }
}
