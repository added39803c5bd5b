// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
using System.Collections.Generic;
using UnityEngine;

namespace Sellelia.SabreCSG
{
    /// <summary>
    /// The built mesh objects of a model per material, in the order they were made (a material
    /// whose mesh is full gets another).
    /// </summary>
    public class MaterialMeshDictionary
    {
        public class MeshObjectMapping
        {
            public Mesh Mesh;
            public GameObject GameObject;
        }

        private readonly Dictionary<Material, List<MeshObjectMapping>> m_mapMeshes = new Dictionary<Material, List<MeshObjectMapping>>();

        /// <summary>Throws KeyNotFoundException for a material with no mesh.</summary>
        public List<MeshObjectMapping> this[Material material]
        {
            get { return m_mapMeshes[material]; }
        }

        public bool Contains(Material material)
        {
            return m_mapMeshes.ContainsKey(material);
        }

        public void Add(Material material, Mesh mesh, GameObject gameObject)
        {
            if (!m_mapMeshes.ContainsKey(material))
            {
                m_mapMeshes[material] = new List<MeshObjectMapping>();
            }
            m_mapMeshes[material].Add(new MeshObjectMapping { Mesh = mesh, GameObject = gameObject });
        }

        /// <summary>Every mapping of every material.</summary>
        public IEnumerable<MeshObjectMapping> All()
        {
            foreach (List<MeshObjectMapping> list in m_mapMeshes.Values)
            {
                foreach (MeshObjectMapping mapping in list)
                {
                    yield return mapping;
                }
            }
        }

        public void Clear()
        {
            m_mapMeshes.Clear();
        }
    }
}
