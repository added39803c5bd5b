// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
using UnityEngine;

namespace Sellelia.SabreCSG
{
    public static class MeshExtensions
    {
        /// <summary>The mesh's triangle indices; an empty array for a mesh that has none.</summary>
        public static int[] GetTrianglesSafe(this Mesh mesh)
        {
            return mesh.triangles ?? new int[0];
        }

        /// <summary>
        /// Works out per-vertex tangents from the positions, normals and first UV set, with the
        /// handedness in w. Does nothing for a mesh without UVs or normals.
        /// </summary>
        public static void GenerateTangents(Mesh mesh)
        {
            Vector3[] vertices = mesh.vertices;
            Vector3[] normals = mesh.normals;
            Vector2[] uvs = mesh.uv;
            int[] triangles = mesh.triangles;
            if (uvs.Length != vertices.Length || normals.Length != vertices.Length)
            {
                return;
            }
            Vector3[] uDirections = new Vector3[vertices.Length];
            Vector3[] vDirections = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 edge1 = vertices[b] - vertices[a];
                Vector3 edge2 = vertices[c] - vertices[a];
                Vector2 uv1 = uvs[b] - uvs[a];
                Vector2 uv2 = uvs[c] - uvs[a];
                float fDet = uv1.x * uv2.y - uv2.x * uv1.y;
                float r = Mathf.Abs(fDet) < 1e-12f ? 0f : 1f / fDet;
                Vector3 uDir = (edge1 * uv2.y - edge2 * uv1.y) * r;
                Vector3 vDir = (edge2 * uv1.x - edge1 * uv2.x) * r;
                foreach (int index in new int[] { a, b, c })
                {
                    uDirections[index] += uDir;
                    vDirections[index] += vDir;
                }
            }
            Vector4[] tangents = new Vector4[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 n = normals[i];
                Vector3 t = (uDirections[i] - n * Vector3.Dot(n, uDirections[i])).normalized;
                float w = Vector3.Dot(Vector3.Cross(n, t), vDirections[i]) < 0f ? -1f : 1f;
                tangents[i] = new Vector4(t.x, t.y, t.z, w);
            }
            mesh.tangents = tangents;
        }
    }
}
