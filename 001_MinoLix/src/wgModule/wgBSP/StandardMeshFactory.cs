/*
 * Collects mesh data streamed in through the MeshFactory callbacks into lists. It turns them into
 * one Unity Mesh with a submesh per material range and attaches it to a fresh child of the model.
 * The calls must come in order: Reset empties everything, the OnInsert calls append, OnPostSetting
 * builds StaticMesh, and OnMeshCreated attaches it. If OnMeshCreated ran first, the filter would
 * get no mesh. Without Reset between builds, new data would be appended to the old.
 */
using System.Collections.Generic;
using System.Linq;

namespace wgModule.wgBSP
{
    using UnityEngine;

    public class StandardMeshFactory : MeshFactory
    {
        List<Vector3> Vertices = new List<Vector3>();
        List<Vector3> Normals = new List<Vector3>();
        List<Vector3> Tangents = new List<Vector3>();
        List<Vector3> Binoramls = new List<Vector3>();
        List<Vector2> UVs = new List<Vector2>();
        List<int> Indices = new List<int>();

        Mesh StaticMesh;

        /// <summary>
        /// One material range: triangleCount triangles whose indices start at startIndex in
        /// Indices, plus the surface flags and material name for that submesh.
        /// </summary>
        struct Element
        {
            public int startIndex;
            public int triangleCount;
            public int surfFlags;
            public string materialName;
        }
        List<Element> Elements = new List<Element>();

        public override void OnCreateMeshFailed(BaseModel model, int error)
        {
            Debug.LogWarningFormat("OnCreateMeshFailed on {0}", model.gameObject.name);
            model.DestroyMesh();
        }
        public override void OnInsertBinormal(BaseModel model, float x, float y, float z)
        {
            Binoramls.Add(new Vector3(x,y,z));
        }
        public override void OnInsertMaterial(BaseModel model, string pszMatName, uint nStartIndex, uint nTriangleCount, int nSurfFlags)
        {
            Element element = new Element();
            element.materialName = pszMatName;
            element.startIndex = (int)nStartIndex;
            element.triangleCount = (int)nTriangleCount;
            element.surfFlags = nSurfFlags;
            Elements.Add(element);
        }
        public override void OnInsertNormal(BaseModel model, float x, float y, float z)
        {
            Normals.Add(new Vector3(x, y, z));
        }
        public override void OnInsertTangent(BaseModel model, float x, float y, float z)
        {
            Tangents.Add(new Vector3(x, y, z));
        }
        public override void OnInsertUV(BaseModel model, float u, float v)
        {
            UVs.Add(new Vector2(u, v));
        }
        public override void OnInsertVertex(BaseModel model, float x, float y, float z)
        {
            Vertices.Add(new Vector3(x, y, z));
        }
        public override void OnInsertVertexIndex(BaseModel model, int nIndex)
        {
            Indices.Add(nIndex);
        }
        public override void OnMeshCreated(BaseModel model)
        {
            Debug.LogWarningFormat("OnMeshCreated on {0}", model.gameObject.name);
            SurfFlagsMapping surfFlagsMapping = model.CreateEmptyMesh();
            Transform mesh = surfFlagsMapping.transform;
            var meshFitler = mesh.gameObject.AddComponent<MeshFilter>();
            meshFitler.sharedMesh = StaticMesh;
            MeshRenderer render = mesh.gameObject.AddComponent<MeshRenderer>();
            // Submesh i, material slot i and surface flag entry i all come from Elements[i], so
            // the material id stored in SurfFlagsMapping is the element's position.
            Material[] materials = new Material[Elements.Count];
            for (int i = 0;i< Elements.Count;i++)
            {
                var element = Elements[i];
                surfFlagsMapping.Map(i, element.surfFlags);
                // A name that GetMaterial doesn't know leaves a null slot.
                materials[i] = model.GetMaterial(element.materialName);
            }
            render.sharedMaterials = materials;
        }        
        public override void OnPostSetting(BaseModel model)
        {
            Debug.LogWarningFormat("OnPostSetting on {0}", model.gameObject.name);
            StaticMesh = new Mesh();
            StaticMesh.vertices = Vertices.ToArray();
            StaticMesh.normals = Normals.ToArray();
            StaticMesh.uv = UVs.ToArray();
            // Each tangent gets w = sign(dot(cross(N, T), B)) to record handedness. With N =
            // (0,1,0) and T = (1,0,0) the cross product is (0,0,-1), so B = (0,0,1) gives w = -1
            // and B = (0,0,-1) gives 1. There must be at least as many normals and binormals as
            // tangents.
            Vector4[] tangents = new Vector4[Tangents.Count];
            for (int i = 0;i< Tangents.Count;i++)
            {
                tangents[i] = Tangents[i];
                tangents[i].w = Mathf.Sign(Vector3.Dot(Vector3.Cross(Normals[i], Tangents[i]), Binoramls[i]));
            }
            StaticMesh.tangents = tangents;
            StaticMesh.triangles = Indices.ToArray();
            StaticMesh.subMeshCount = Elements.Count;
            for (int i = 0; i < Elements.Count; i++)
            {
                var element = Elements[i];
                // Each slice spans triangleCount * 3 indices from startIndex. An element with
                // start 6 and 2 triangles takes indices 6 to 11. A range past the end of Indices
                // makes GetRange throw.
                StaticMesh.SetTriangles(Indices.GetRange(element.startIndex, element.triangleCount * 3), i);
            }
        }
        public override void Reset(BaseModel model)
        {
            Debug.LogWarningFormat("Reset on {0}", model.gameObject.name);
            Vertices.Clear();
            Normals.Clear();
            Tangents.Clear();
            Binoramls.Clear();
            UVs.Clear();
            Indices.Clear();
            Elements.Clear();
            // With StaticMesh cleared, an OnMeshCreated call before the next OnPostSetting would
            // attach no mesh.
            StaticMesh = null;
        }
    }
}
