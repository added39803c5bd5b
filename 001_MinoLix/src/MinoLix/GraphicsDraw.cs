/*
 * Draws a texture on a cached unit square through Graphics.DrawMesh. The square mesh and the
 * material from Resources are created on first access and kept in static fields. DrawTexture2D
 * places the square with a TRS matrix and binds the texture through a shared
 * MaterialPropertyBlock. The square spans -0.5 to 0.5 in x and y at z = 0.5, with UVs from 0 to 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix
{
    public static class GraphicsDraw
    {
        private static  Mesh s_SquareMesh = null;
        public static Mesh SquareMesh
        {
            get {
                if (null == s_SquareMesh)
                {
                    s_SquareMesh = new Mesh();
                    // Vertices go bottom-left, top-left, bottom-right, top-right. The indices
                    // below form triangles (0, 1, 2) and (1, 3, 2) over them.
                    s_SquareMesh.SetVertices(
                        new List<Vector3>
                        {
                        new Vector3(-0.5f, -0.5f, 0.5f),
                        new Vector3(-0.5f, 0.5f, 0.5f),
                        new Vector3(0.5f, -0.5f, 0.5f),
                        new Vector3(0.5f, 0.5f, 0.5f),
                        });

                    s_SquareMesh.SetTriangles(new int[] { 0, 1, 2, 1, 3, 2 }, 0);
                    s_SquareMesh.SetUVs(0,
                        new List<Vector2>
                        {
                        Vector2.zero,
                        new Vector2(0, 1),
                        new Vector2(1, 0),
                        new Vector2(1, 1),
                        });

                    s_SquareMesh.SetNormals(
                        new List<Vector3>
                        {
                        new Vector3(0, 0, -1),
                        new Vector3(0, 0, -1),
                        new Vector3(0, 0, -1),
                        new Vector3(0, 0, -1),
                        });

                    // This replaces the normals set just above with normals computed from the
                    // triangle winding.
                    s_SquareMesh.RecalculateNormals();
                }             

                return s_SquareMesh;
            }
        }

        private static Material s_UIMaterial = null;

        public static Material UIMaterial
        {
            get
            {
                if (null == s_UIMaterial)
                {
                    // Resources.Load returns null when the asset is missing, and DrawTexture2D
                    // then returns without drawing.
                    s_UIMaterial = Resources.Load<Material>("Materials/Material-UI");
                }

                return s_UIMaterial;
            }
        }

        //渲染一张图片在规定的位置
        private static MaterialPropertyBlock s_MatProBlock = new MaterialPropertyBlock();

        public static void DrawTexture2D(Texture2D texture, Vector3 vPos, Quaternion qRot, Vector2 vScale2D)
        {
            Mesh mesh = SquareMesh;
            if (null == mesh)
                return;

            Material mat = UIMaterial;
            if (null == mat)
                return;

            // The property block is shared across calls. A null texture leaves the previous call's
            // _MainTex in place instead of clearing it.
            if (null != texture)
            {
                s_MatProBlock.SetTexture("_MainTex", texture);
            }

            Matrix4x4 matrix = Matrix4x4.TRS(vPos, qRot, new Vector3(vScale2D.x, vScale2D.y, 1));
            // The mesh is drawn on layer 5 for all cameras (camera null), submesh 0, with no
            // shadows cast or received. Graphics.DrawMesh draws for one frame only, so this must
            // be called every frame.
            Graphics.DrawMesh(mesh, matrix, mat, 5, null, 0, s_MatProBlock, false, false);
        }
    }
}
