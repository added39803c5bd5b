// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
using UnityEngine;

namespace Sellelia.SabreCSG
{
    /// <summary>
    /// Where one face's triangles sit in the built meshes: its own vertices and fan triangles
    /// (indices into Positions), and their offsets in BuiltMesh.
    /// </summary>
    public class PolygonEntry
    {
        public Vector3[] Positions;
        public int[] Triangles;
        public Material Material;
        public Mesh BuiltMesh;
        public int BuiltVertexOffset;
        public int BuiltTriangleOffset;

        /// <summary>True for an entry whose face made it into a mesh.</summary>
        public static bool IsValidAndBuilt(PolygonEntry entry)
        {
            return entry != null && entry.BuiltMesh != null;
        }
    }
}
