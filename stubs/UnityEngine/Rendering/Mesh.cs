// Stand-in for the Unity engine: Mesh (geometry data), MeshFilter, Renderer, MeshRenderer.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>Vertices, per-vertex data and triangle lists (one per sub-mesh).</summary>
    public sealed class Mesh : Object
    {
        private Vector3[] m_aVertices = new Vector3[0];
        private Vector3[] m_aNormals = new Vector3[0];
        private Vector4[] m_aTangents = new Vector4[0];
        private Vector2[] m_aUv = new Vector2[0];
        private Vector2[] m_aUv2 = new Vector2[0];
        private Color[] m_aColors = new Color[0];
        private List<int[]> m_lstSubMeshes = new List<int[]> { new int[0] };
        private Bounds m_bounds;

        public Mesh() { }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_aVertices.Clone(); }
            set
            {
                m_aVertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
                RecalculateBounds();
            }
        }

        public int vertexCount { get { return m_aVertices.Length; } }
        public Vector3[] normals { get { return (Vector3[])m_aNormals.Clone(); } set { m_aNormals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public Vector4[] tangents { get { return (Vector4[])m_aTangents.Clone(); } set { m_aTangents = value != null ? (Vector4[])value.Clone() : new Vector4[0]; } }
        public Vector2[] uv { get { return (Vector2[])m_aUv.Clone(); } set { m_aUv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public Vector2[] uv2 { get { return (Vector2[])m_aUv2.Clone(); } set { m_aUv2 = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public Color[] colors { get { return (Color[])m_aColors.Clone(); } set { m_aColors = value != null ? (Color[])value.Clone() : new Color[0]; } }

        /// <summary>All sub-meshes' triangles together; setting makes a single sub-mesh (and recalculates the bounds, as Unity does).</summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] s in m_lstSubMeshes) all.AddRange(s);
                return all.ToArray();
            }
            set
            {
                m_lstSubMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get { return m_lstSubMeshes.Count; }
            set
            {
                while (m_lstSubMeshes.Count < value) m_lstSubMeshes.Add(new int[0]);
                if (value >= 0 && m_lstSubMeshes.Count > value) m_lstSubMeshes.RemoveRange(value, m_lstSubMeshes.Count - value);
            }
        }

        public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

        public int[] GetTriangles(int submesh) { return (int[])m_lstSubMeshes[submesh].Clone(); }

        public void SetTriangles(int[] triangles, int submesh)
        {
            // This stub grows the sub-mesh list when the index is past the end, and it never
            // checks the indices against vertexCount. Unity reports an error for an out-of-range
            // sub-mesh and rejects indices that point past the vertices.
            if (submesh >= m_lstSubMeshes.Count) subMeshCount = submesh + 1;
            m_lstSubMeshes[submesh] = (int[])triangles.Clone();
            RecalculateBounds();
        }

        public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh); }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            // Channels other than 0 and 1 are silently ignored in this stub. Unity accepts UV
            // channels 0 to 7.
            if (channel == 0) uv = uvs.ToArray();
            else if (channel == 1) uv2 = uvs.ToArray();
        }
        public void GetVertices(List<Vector3> result) { result.Clear(); result.AddRange(m_aVertices); }

        public void Clear() { Clear(true); }

        public void Clear(bool keepVertexLayout)
        {
            // keepVertexLayout is ignored here, and everything is reset the same way whichever
            // value is passed. Unity uses it to decide whether to keep the vertex attribute
            // layout.
            m_aVertices = new Vector3[0];
            m_aNormals = new Vector3[0];
            m_aTangents = new Vector4[0];
            m_aUv = new Vector2[0];
            m_aUv2 = new Vector2[0];
            m_aColors = new Color[0];
            m_lstSubMeshes = new List<int[]> { new int[0] };
            m_bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_aVertices.Length == 0)
            {
                m_bounds = new Bounds();
                return;
            }
            Vector3 lo = m_aVertices[0], hi = m_aVertices[0];
            foreach (Vector3 v in m_aVertices)
            {
                lo = Vector3.Min(lo, v);
                hi = Vector3.Max(hi, v);
            }
            m_bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        /// <summary>Per-vertex normals as the normalized sum of the adjacent faces' normals (left-handed winding, as Unity's).</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_aVertices.Length];
            foreach (int[] tris in m_lstSubMeshes)
            {
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 a = m_aVertices[tris[i]], b = m_aVertices[tris[i + 1]], c = m_aVertices[tris[i + 2]];
                    Vector3 fn = Vector3.Cross(b - a, c - a);
                    n[tris[i]] += fn;
                    n[tris[i + 1]] += fn;
                    n[tris[i + 2]] += fn;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_aNormals = n;
        }

        /// <summary>Merges the meshes (transformed by each instance's matrix) into this one.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> verts = new List<Vector3>();
            List<Vector3> norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                int baseIndex = verts.Count;
                Matrix4x4 m = useMatrices ? ci.transform : Matrix4x4.identity;
                foreach (Vector3 v in ci.mesh.m_aVertices) verts.Add(m.MultiplyPoint3x4(v));
                foreach (Vector3 nn in ci.mesh.m_aNormals) norms.Add(m.MultiplyVector(nn).normalized);
                uvs.AddRange(ci.mesh.m_aUv);
                int[] tris = ci.mesh.GetTriangles(Mathf.Clamp(ci.subMeshIndex, 0, ci.mesh.subMeshCount - 1));
                for (int i = 0; i < tris.Length; i++) tris[i] += baseIndex;
                if (mergeSubMeshes) merged.AddRange(tris);
                else subs.Add(tris);
            }
            // Clear empties tangents, colors and uv2, and the loop above never collects them, so a
            // combined mesh has none of those. Unity carries that per-vertex data into the result.
            Clear();
            m_aVertices = verts.ToArray();
            m_aNormals = norms.Count == verts.Count ? norms.ToArray() : new Vector3[0];
            m_aUv = uvs.Count == verts.Count ? uvs.ToArray() : new Vector2[0];
            m_lstSubMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : (subs.Count > 0 ? subs : new List<int[]> { new int[0] });
            RecalculateBounds();
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }

        internal override Object CloneAsset()
        {
            Mesh copy = new Mesh();
            copy.name = name;
            copy.m_aVertices = (Vector3[])m_aVertices.Clone();
            copy.m_aNormals = (Vector3[])m_aNormals.Clone();
            copy.m_aTangents = (Vector4[])m_aTangents.Clone();
            copy.m_aUv = (Vector2[])m_aUv.Clone();
            copy.m_aUv2 = (Vector2[])m_aUv2.Clone();
            copy.m_aColors = (Color[])m_aColors.Clone();
            copy.m_lstSubMeshes = m_lstSubMeshes.ConvertAll(s => (int[])s.Clone());
            copy.m_bounds = m_bounds;
            return copy;
        }

        /// <summary>Unit cube (or quad/plane as a flat square) centred on the origin.</summary>
        internal static Mesh CreatePrimitive(PrimitiveType type)
        {
            Mesh m = new Mesh();
            m.name = type.ToString();
            if (type == PrimitiveType.Quad || type == PrimitiveType.Plane)
            {
                float s = type == PrimitiveType.Plane ? 5f : 0.5f;
                if (type == PrimitiveType.Plane)
                {
                    // Unity's Plane is the same 10-unit square but divided into a grid of quads.
                    // Here it is a single quad of two triangles with four vertices.
                    m.vertices = new[] { new Vector3(-s, 0f, -s), new Vector3(-s, 0f, s), new Vector3(s, 0f, s), new Vector3(s, 0f, -s) };
                }
                else
                {
                    m.vertices = new[] { new Vector3(-s, -s, 0f), new Vector3(-s, s, 0f), new Vector3(s, s, 0f), new Vector3(s, -s, 0f) };
                }
                m.uv = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
                m.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            }
            else
            {
                // Every other primitive type, including Sphere, Capsule and Cylinder, gets this
                // 24-vertex cube in this stub, and no UVs are set for it. Unity builds a distinct
                // mesh for each type, with UVs.
                List<Vector3> v = new List<Vector3>();
                List<int> t = new List<int>();
                Vector3[] dirs = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
                foreach (Vector3 n in dirs)
                {
                    Vector3 a = Mathf.Abs(n.y) > 0.5f ? Vector3.forward : Vector3.up;
                    Vector3 b = Vector3.Cross(n, a);
                    int i0 = v.Count;
                    v.Add((n - a - b) * 0.5f);
                    v.Add((n + a - b) * 0.5f);
                    v.Add((n + a + b) * 0.5f);
                    v.Add((n - a + b) * 0.5f);
                    t.AddRange(new[] { i0, i0 + 1, i0 + 2, i0, i0 + 2, i0 + 3 });
                }
                m.vertices = v.ToArray();
                m.triangles = t.ToArray();
            }
            m.RecalculateNormals();
            return m;
        }
    }

    /// <summary>A mesh with its transform, for Mesh.CombineMeshes.</summary>
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    /// <summary>Holds the mesh a MeshRenderer draws.</summary>
    public sealed class MeshFilter : Component
    {
        private Mesh m_sharedMesh;
        private bool m_bInstanced;

        public Mesh sharedMesh
        {
            get { return m_sharedMesh; }
            set
            {
                m_sharedMesh = value;
                m_bInstanced = false;
            }
        }

        /// <summary>This filter's own copy of the mesh (made on first use, as Unity does).</summary>
        public Mesh mesh
        {
            get
            {
                if (m_sharedMesh == null)
                {
                    m_sharedMesh = new Mesh();
                    m_bInstanced = true;
                }
                else if (!m_bInstanced)
                {
                    m_sharedMesh = (Mesh)m_sharedMesh.CloneAsset();
                    m_sharedMesh.name += " Instance";
                    m_bInstanced = true;
                }
                return m_sharedMesh;
            }
            set { sharedMesh = value; m_bInstanced = true; }
        }
    }

    /// <summary>Draws something with materials; drawing itself is not done here.</summary>
    public class Renderer : Component
    {
        private Material[] m_aSharedMaterials = new Material[0];
        private bool m_bInstanced;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        /// <summary>
        /// In this stub, visible only means enabled and active in the hierarchy. Unity's isVisible
        /// is true only when some camera actually renders the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        public Material sharedMaterial
        {
            get { return m_aSharedMaterials.Length > 0 ? m_aSharedMaterials[0] : null; }
            set
            {
                if (m_aSharedMaterials.Length == 0) m_aSharedMaterials = new Material[1];
                m_aSharedMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_aSharedMaterials.Clone(); }
            set
            {
                m_aSharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                m_bInstanced = false;
            }
        }

        /// <summary>This renderer's own copies of its materials (made on first use, as Unity does).</summary>
        public Material[] materials
        {
            get
            {
                if (!m_bInstanced)
                {
                    for (int i = 0; i < m_aSharedMaterials.Length; i++)
                    {
                        if (m_aSharedMaterials[i] != null)
                        {
                            Material copy = new Material(m_aSharedMaterials[i]);
                            copy.name = m_aSharedMaterials[i].name + " (Instance)";
                            m_aSharedMaterials[i] = copy;
                        }
                    }
                    m_bInstanced = true;
                }
                return (Material[])m_aSharedMaterials.Clone();
            }
            set
            {
                m_aSharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                m_bInstanced = true;
            }
        }

        public Material material
        {
            get
            {
                Material[] all = materials;
                return all.Length > 0 ? all[0] : null;
            }
            set
            {
                sharedMaterial = value;
                m_bInstanced = true;
            }
        }

        /// <summary>World-space box around the mesh of this object's MeshFilter (or a point at its position).</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = gameObject.FindComponent(typeof(MeshFilter)) as MeshFilter;
                if (mf == null || mf.sharedMesh == null || mf.sharedMesh.vertexCount == 0) return new Bounds(transform.position, Vector3.zero);
                return Physics.TransformBounds(mf.sharedMesh.bounds, transform.localToWorldMatrix);
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }
}
