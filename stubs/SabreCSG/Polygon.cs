// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
using UnityEngine;

namespace Sellelia.SabreCSG
{
    /// <summary>
    /// A convex face of a brush. Its vertices wind so that cross(v1 - v0, v2 - v0) points out of
    /// the solid, which is also the side Unity draws.
    /// </summary>
    public class Polygon : IDeepCopyable<Polygon>
    {
        public Vertex[] Vertices;

        /// <summary>The material the face is drawn with; null draws the model's default.</summary>
        public Material Material;

        /// <summary>Set by the build: the face's index in the model's visual polygon index; -1 before.</summary>
        public int UniqueIndex = -1;

        /// <summary>A face the library leaves out of the built mesh.</summary>
        public bool ExcludeFromFinal;

        /// <summary>A face the user left out of the built mesh.</summary>
        public bool UserExcludeFromFinal;

        private Plane m_Plane;

        public Polygon(Vertex[] vertices, Material material, bool bExcludeFromFinal, bool bUserExcludeFromFinal, int nUniqueIndex = -1)
        {
            Vertices = vertices;
            Material = material;
            ExcludeFromFinal = bExcludeFromFinal;
            UserExcludeFromFinal = bUserExcludeFromFinal;
            UniqueIndex = nUniqueIndex;
            CalculatePlane();
        }

        /// <summary>
        /// The plane through the first vertex, facing out of the solid; kept up to date by
        /// CalculatePlane.
        /// </summary>
        public Plane Plane
        {
            get { return m_Plane; }
        }

        /// <summary>
        /// Recomputes the plane from the vertices (Newell's method, so slightly uneven faces still
        /// give a stable normal). Fewer than three vertices leave a default plane.
        /// </summary>
        public void CalculatePlane()
        {
            if (Vertices == null || Vertices.Length < 3)
            {
                m_Plane = new Plane();
                return;
            }
            Vector3 normal = Vector3.zero;
            for (int i = 0; i < Vertices.Length; i++)
            {
                Vector3 current = Vertices[i].Position;
                Vector3 next = Vertices[(i + 1) % Vertices.Length].Position;
                normal.x += (current.z + next.z) * (current.y - next.y);
                normal.y += (current.x + next.x) * (current.z - next.z);
                normal.z += (current.y + next.y) * (current.x - next.x);
            }
            m_Plane = new Plane(normal.normalized, Vertices[0].Position);
        }

        public Polygon DeepCopy()
        {
            Vertex[] vertices = new Vertex[Vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = Vertices[i].DeepCopy();
            }
            return new Polygon(vertices, Material, ExcludeFromFinal, UserExcludeFromFinal, UniqueIndex);
        }
    }
}
