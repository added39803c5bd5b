/*
 * Builds a 0.6 by 0.5 tile piece moved by an offset of (2, 3), and a 0.002-wide gap strip. Checks
 * the piece's world outline, one UV per mesh vertex, the triangle-summed mesh area, an upward
 * normal and the strip's area.
 */
using System.Collections.Generic;
using MinoLix.TileSpace;
using PritaDex.OM.GPCWrapper;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Decoration
{
    /// <summary>
    /// A tile piece and a gap strip, placed by their offset, build flat upward meshes that cover
    /// their outline, with one UV per mesh point.
    /// </summary>
    public class TileMeshTests
    {
        [Fact]
        public void PieceAndGapBuildMeshesOverTheirOutline()
        {
            Polygon poly = new Polygon();
            poly.AddContour(new VertexList(new[] { new Vector2(0, 0), new Vector2(0, 0.5f), new Vector2(0.6f, 0.5f), new Vector2(0.6f, 0) }), false);
            TileCompose compose = new TileCompose();
            compose.LocalPoly = poly;
            // The offset shifts the local outline, so corner (0.6, 0.5) lands at (2.6, 3.5).
            compose.SetOffset(new Vector2(2, 3));
            Assert.Equal(new Vector2(2.6f, 3.5f), compose.WorldPoly.GetContour(0)[2]);

            // Dividing the strip points by the piece's width and height puts the UVs in the 0 to 1
            // range.
            compose.UV = TileFactory.GetStripPoints(compose.LocalPoly).ConvertAll(p => new Vector2(p.x / 0.6f, p.y / 0.5f)).ToArray();
            Mesh mesh = compose.Build3D("piece").GetComponent<MeshFilter>().mesh;
            Assert.Equal(mesh.vertexCount, mesh.uv.Length);
            // 0.6 times 0.5 gives 0.3.
            Assert.Equal(0.3f, MeshArea(mesh), 4);
            mesh.RecalculateNormals();
            Assert.True(mesh.normals[0].y > 0.99f);

            TileGap gap = new TileGap();
            gap.LocalVertexs = new List<Vector2> { new Vector2(-0.001f, 0), new Vector2(-0.001f, 0.5f), new Vector2(0.001f, 0.5f), new Vector2(0.001f, 0) };
            // The strip runs from x = -0.001 to 0.001 and is 0.5 long, so 0.002 times 0.5 gives
            // 0.001.
            Assert.Equal(0.001f, MeshArea(gap.Build3D("gap").GetComponent<MeshFilter>().mesh), 5);
        }

        /// <summary>
        /// Each index triple is one triangle, whose area is half the magnitude of the cross product
        /// of its two edges from the first vertex.
        /// </summary>
        private static float MeshArea(Mesh mesh)
        {
            Vector3[] v = mesh.vertices;
            int[] t = mesh.triangles;
            float fArea = 0;
            for (int i = 0; i < t.Length; i += 3)
            {
                fArea += Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).magnitude / 2;
            }
            return fArea;
        }
    }
}
