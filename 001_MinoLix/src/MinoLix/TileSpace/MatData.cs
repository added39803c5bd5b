using System.Collections.Generic;
using MinoLix.Game;
using Newtonsoft.Json;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// The material slots of a tile: a tile piece or side names its material by slot index.
    /// </summary>
    public class MatData
    {
        /// <summary>
        /// One material slot: the material's asset id and, once asked for, its material object.
        /// </summary>
        public class MatInfo
        {
            public string Guid { get; set; }

            /// <summary>
            /// Not serialized; it is made again from Guid when needed.
            /// </summary>
            [JsonIgnore]
            public EmMaterial Material { get; set; }
        }

        private List<MatInfo> m_lstMatInfos = new List<MatInfo>();

        /// <summary>
        /// The slots in index order; never null.
        /// </summary>
        public List<MatInfo> MatInfos
        {
            get { return m_lstMatInfos; }
            set { m_lstMatInfos = value ?? new List<MatInfo>(); }
        }

        /// <summary>
        /// True when at least one slot names a material.
        /// </summary>
        [JsonIgnore]
        public bool HasMat
        {
            get
            {
                for (int i = 0; i < m_lstMatInfos.Count; i++)
                {
                    if (!string.IsNullOrEmpty(m_lstMatInfos[i].Guid))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The asset id of every slot, in slot order (an unset id stays in its place as null).
        /// </summary>
        public List<string> GetGuids()
        {
            List<string> guids = new List<string>();
            for (int i = 0; i < m_lstMatInfos.Count; i++)
            {
                guids.Add(m_lstMatInfos[i].Guid);
            }
            return guids;
        }

        /// <summary>
        /// The material of every slot, in slot order. A slot without a material object gets a new,
        /// not yet loaded one for its asset id, kept on the slot.
        /// </summary>
        public List<EmMaterial> GetMaterials()
        {
            List<EmMaterial> mats = new List<EmMaterial>();
            for (int i = 0; i < m_lstMatInfos.Count; i++)
            {
                MatInfo info = m_lstMatInfos[i];
                if (info.Material == null)
                {
                    info.Material = new EmMaterial(info.Guid);
                }
                mats.Add(info.Material);
            }
            return mats;
        }

        /// <summary>
        /// A copy with its own slot list and slots; the material objects are shared.
        /// </summary>
        public MatData Copy()
        {
            MatData data = new MatData();
            for (int i = 0; i < m_lstMatInfos.Count; i++)
            {
                data.MatInfos.Add(new MatInfo { Guid = m_lstMatInfos[i].Guid, Material = m_lstMatInfos[i].Material });
            }
            return data;
        }
    }
}
