using UnityEngine;

namespace PritaDex.Exporter
{
    /// <summary>
    /// One mesh of a scene in render space: world positions in centimeters, normals, first UV set
    /// and triangle indices.
    /// </summary>
    public struct CppMesh
    {
        public string Name;
        public FVector[] Vertices;
        public FVector[] Normals;
        public FVector2D[] UVs;
        public int[] Indices;

        /// <summary>
        /// Fills mesh from the MeshFilter on obj, moved into world space by obj's transform. An
        /// object without a MeshFilter or mesh gives an empty mesh with obj's name.
        /// </summary>
        public static void InitFromMesh(GameObject obj, ref CppMesh mesh)
        {
            mesh.Name = obj.name;
            MeshFilter filter = obj.GetComponent<MeshFilter>();
            Mesh source = filter != null ? filter.sharedMesh : null;
            if (source == null)
            {
                mesh.Vertices = new FVector[0];
                mesh.Normals = new FVector[0];
                mesh.UVs = new FVector2D[0];
                mesh.Indices = new int[0];
                return;
            }
            Matrix4x4 toWorld = obj.transform.localToWorldMatrix;
            Vector3[] vertices = source.vertices;
            Vector3[] normals = source.normals;
            Vector2[] uvs = source.uv;
            mesh.Vertices = new FVector[vertices.Length];
            for (int i = 0; i < vertices.Length; ++i)
            {
                mesh.Vertices[i] = DataUtilsWrapper.ToRenderPoint(toWorld.MultiplyPoint3x4(vertices[i]));
            }
            mesh.Normals = new FVector[normals.Length];
            for (int i = 0; i < normals.Length; ++i)
            {
                mesh.Normals[i] = DataUtilsWrapper.ToRenderVector(toWorld.MultiplyVector(normals[i]).normalized);
            }
            mesh.UVs = new FVector2D[uvs.Length];
            for (int i = 0; i < uvs.Length; ++i)
            {
                mesh.UVs[i] = new FVector2D(uvs[i].x, uvs[i].y);
            }
            // Swapping two axes mirrors the space, so each triangle's winding is reversed to keep
            // its front face.
            int[] triangles = source.triangles;
            mesh.Indices = new int[triangles.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                mesh.Indices[i] = triangles[i];
                mesh.Indices[i + 1] = triangles[i + 2];
                mesh.Indices[i + 2] = triangles[i + 1];
            }
        }
    }
}
