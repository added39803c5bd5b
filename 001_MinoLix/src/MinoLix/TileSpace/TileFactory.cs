using System.Collections.Generic;
using PritaDex.OM.GPCWrapper;
using UnityEngine;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// Builds the flat meshes of tile pieces and gaps. A plane point (x, y) becomes the mesh
    /// vertex (x, 0, y).
    /// </summary>
    public static class TileFactory
    {
        /// <summary>
        /// The mesh of a piece: its polygon split into the triangle strips of
        /// Polygon.ToTristrip, their points in strip order as the vertices. uv holds one UV per
        /// such vertex (see GetStripPoints); a null or short uv leaves the mesh without UVs.
        /// </summary>
        public static Mesh BuildComposedMesh(Polygon localPoly, Vector2[] uv)
        {
            List<Vector2> points = GetStripPoints(localPoly);
            Mesh mesh = BuildMesh(points, localPoly.ToTristrip());
            if (uv != null && uv.Length == points.Count)
            {
                mesh.uv = uv;
            }
            return mesh;
        }

        /// <summary>
        /// The mesh of a gap outline; an empty outline gives an empty mesh.
        /// </summary>
        public static Mesh BuildGapMesh(List<Vector2> localVertexs)
        {
            Polygon poly = new Polygon();
            if (localVertexs != null && localVertexs.Count >= 3)
            {
                poly.AddContour(new VertexList(localVertexs.ToArray()), false);
            }
            return BuildMesh(GetStripPoints(poly), poly.ToTristrip());
        }

        /// <summary>
        /// The points of the polygon's triangle strips, strip after strip: the vertex order of the
        /// meshes built here.
        /// </summary>
        public static List<Vector2> GetStripPoints(Polygon poly)
        {
            List<Vector2> points = new List<Vector2>();
            Tristrip tristrip = poly.ToTristrip();
            for (int i = 0; i < tristrip.NofStrips; i++)
            {
                points.AddRange(tristrip.Strip[i].ToPoints());
            }
            return points;
        }

        private static Mesh BuildMesh(List<Vector2> points, Tristrip tristrip)
        {
            Vector3[] vertices = new Vector3[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                vertices[i] = new Vector3(points[i].x, 0, points[i].y);
            }

            // Each strip of n points gives the n - 2 triangles (k, k+1, k+2), each turned
            // clockwise seen from above, so they face up.
            List<int> triangles = new List<int>();
            int nBase = 0;
            for (int i = 0; i < tristrip.NofStrips; i++)
            {
                int n = tristrip.Strip[i].NofVertices;
                for (int k = 0; k + 2 < n; k++)
                {
                    int a = nBase + k, b = nBase + k + 1, c = nBase + k + 2;
                    Vector2 ab = points[b] - points[a];
                    Vector2 ac = points[c] - points[a];
                    if (ab.x * ac.y - ab.y * ac.x > 0)
                    {
                        int t = b;
                        b = c;
                        c = t;
                    }
                    triangles.Add(a);
                    triangles.Add(b);
                    triangles.Add(c);
                }
                nBase += n;
            }

            Mesh mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.triangles = triangles.ToArray();
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
