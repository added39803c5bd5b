// Stand-in for the missing part of the CSG library (Sellelia.SabreCSG), whose first-commit part
// is in 001_MinoLix/src/Sellelia/SabreCSG; both build into the application. A CSG engine outgrows its callers, so this is a plain one: a build turns each
// enabled additive brush under the model into its own faces (no boolean cuts; subtractive brushes
// draw nothing), one mesh object per material under the model, indexed per face so single faces
// can change material later. Written from the project's calls (BrushModel, EmBrush, ThreeDState).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Sellelia.SabreCSG
{
    /// <summary>
    /// A CSG model: builds its child brushes into meshes.
    /// </summary>
    public class CSGModelBase : MonoBehaviour
    {
        /// <summary>A built mesh takes no more vertices than this; the next face starts another mesh.</summary>
        protected const int MESH_VERTEX_LIMIT = 65000;

        private static List<MethodInfo> s_PostProcessMethods;
        private static Material s_DefaultMaterial;

        protected List<Brush> brushes = new List<Brush>();
        protected CSGBuildSettings buildSettings = new CSGBuildSettings();
        protected MaterialMeshDictionary materialMeshDictionary = new MaterialMeshDictionary();
        protected BuildJob buildJob;

        private readonly List<Polygon> m_BuiltPolygons = new List<Polygon>();

        /// <summary>What the last build left behind.</summary>
        public BuildContext BuildContext { get; private set; } = new BuildContext();

        /// <summary>
        /// A build started by BuildAsync; Tick runs it and gives Incomplete until it is done.
        /// </summary>
        protected class BuildJob
        {
            private readonly CSGModelBase m_Model;
            private readonly bool m_bForceRebuild;

            public BuildJob(CSGModelBase model, bool bForceRebuild)
            {
                m_Model = model;
                m_bForceRebuild = bForceRebuild;
            }

            public BuildResult Tick()
            {
                return m_Model.Build(m_bForceRebuild);
            }
        }

        protected virtual void Start()
        {
        }

        /// <summary>Runs a started build and completes it.</summary>
        protected virtual void Update()
        {
            if (buildJob != null)
            {
                BuildResult result = buildJob.Tick();
                if (result != BuildResult.Incomplete)
                {
                    buildJob = null;
                    OnBuildComplete(result);
                }
            }
        }

        /// <summary>
        /// Starts a build (the model's Update runs it) and, with waitForBuild, waits until it has
        /// completed.
        /// </summary>
        public IEnumerator BuildAsync(bool forceRebuild, bool waitForBuild)
        {
            buildJob = new BuildJob(this, forceRebuild);
            while (waitForBuild && buildJob != null)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Calls every [PostProcessCSGBuild] method of the model's assembly with this model and
        /// the transform the meshes hang under.
        /// </summary>
        public virtual void OnBuildComplete(BuildResult buildResult)
        {
            if (s_PostProcessMethods == null)
            {
                s_PostProcessMethods = new List<MethodInfo>();
                foreach (Type type in GetType().Assembly.GetTypes())
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (method.IsDefined(typeof(PostProcessCSGBuildAttribute), false))
                        {
                            s_PostProcessMethods.Add(method);
                        }
                    }
                }
            }
            foreach (MethodInfo method in s_PostProcessMethods)
            {
                method.Invoke(null, new object[] { this, transform });
            }
        }

        /// <summary>Called for each built mesh object once its mesh is filled.</summary>
        public virtual void OnFinalizeVisualMesh(GameObject newGameObject, Mesh mesh)
        {
            if (buildSettings.GenerateCollisionMeshes && newGameObject.GetComponent<MeshCollider>() == null)
            {
                newGameObject.AddComponent<MeshCollider>().sharedMesh = mesh;
            }
        }

        /// <summary>The material faces without one are drawn with; one for all models.</summary>
        public Material GetDefaultMaterial()
        {
            if (s_DefaultMaterial == null)
            {
                s_DefaultMaterial = new Material(Shader.Find("Standard")) { name = "Default_Map" };
            }
            return s_DefaultMaterial;
        }

        /// <summary>The built entry of a face; null when it was not drawn or the index is out of range.</summary>
        public PolygonEntry GetVisualPolygonEntry(int uniqueIndex)
        {
            PolygonEntry[] index = BuildContext.VisualPolygonIndex;
            return uniqueIndex >= 0 && uniqueIndex < index.Length ? index[uniqueIndex] : null;
        }

        /// <summary>The built polygons made from the face with that index (at most one, as nothing is cut).</summary>
        public List<Polygon> GetBuiltPolygons(int uniqueIndex)
        {
            return new List<Polygon>(BuiltPolygonsByIndex(uniqueIndex));
        }

        public IEnumerable<Polygon> BuiltPolygonsByIndex(int uniqueIndex)
        {
            foreach (Polygon polygon in m_BuiltPolygons)
            {
                if (polygon.UniqueIndex == uniqueIndex)
                {
                    yield return polygon;
                }
            }
        }

        /// <summary>
        /// Rebuilds every mesh from the enabled child brushes. Each brush polygon gets its
        /// UniqueIndex; those of additive brushes not excluded from the final mesh are drawn.
        /// Always Changed, as the meshes are made anew (forceRebuild makes no difference).
        /// </summary>
        private BuildResult Build(bool forceRebuild)
        {
            foreach (MaterialMeshDictionary.MeshObjectMapping mapping in materialMeshDictionary.All())
            {
                if (mapping.GameObject != null)
                {
                    DestroyImmediate(mapping.GameObject);
                }
            }
            materialMeshDictionary.Clear();
            m_BuiltPolygons.Clear();

            brushes = new List<Brush>(GetComponentsInChildren<Brush>(false));
            List<PolygonEntry> entries = new List<PolygonEntry>();
            Dictionary<Mesh, MeshData> meshData = new Dictionary<Mesh, MeshData>();
            List<KeyValuePair<GameObject, Mesh>> created = new List<KeyValuePair<GameObject, Mesh>>();
            foreach (Brush brush in brushes)
            {
                brush.RecachePolygons(true);
                Polygon[] source = brush.GetPolygons();
                Polygon[] cached = brush.BrushCache.Polygons;
                for (int i = 0; i < source.Length; i++)
                {
                    source[i].UniqueIndex = entries.Count;
                    cached[i].UniqueIndex = entries.Count;
                    entries.Add(null);
                    if (brush.Mode != CSGMode.Add || source[i].ExcludeFromFinal || source[i].UserExcludeFromFinal || cached[i].Vertices.Length < 3)
                    {
                        continue;
                    }
                    Polygon built = cached[i].DeepCopy();
                    built.Material = source[i].Material ?? GetDefaultMaterial();
                    brush.BrushCache.BuiltVisualPolygons.Add(built);
                    m_BuiltPolygons.Add(built);
                    entries[entries.Count - 1] = AddToMesh(built, meshData, created);
                }
            }
            foreach (KeyValuePair<Mesh, MeshData> item in meshData)
            {
                item.Value.ApplyTo(item.Key);
            }
            foreach (KeyValuePair<GameObject, Mesh> item in created)
            {
                OnFinalizeVisualMesh(item.Key, item.Value);
            }
            BuildContext = new BuildContext { VisualPolygonIndex = entries.ToArray() };
            return BuildResult.Changed;
        }

        /// <summary>Vertex streams of one mesh while it is being built.</summary>
        private class MeshData
        {
            public readonly List<Vector3> Positions = new List<Vector3>();
            public readonly List<Vector3> Normals = new List<Vector3>();
            public readonly List<Vector2> UVs = new List<Vector2>();
            public readonly List<int> Triangles = new List<int>();

            public void ApplyTo(Mesh mesh)
            {
                mesh.vertices = Positions.ToArray();
                mesh.normals = Normals.ToArray();
                mesh.uv = UVs.ToArray();
                mesh.triangles = Triangles.ToArray();
                mesh.RecalculateBounds();
                MeshExtensions.GenerateTangents(mesh);
            }
        }

        /// <summary>Appends a face as a triangle fan to its material's current mesh.</summary>
        private PolygonEntry AddToMesh(Polygon polygon, Dictionary<Mesh, MeshData> meshData, List<KeyValuePair<GameObject, Mesh>> created)
        {
            int nVertices = polygon.Vertices.Length;
            Mesh mesh = null;
            if (materialMeshDictionary.Contains(polygon.Material))
            {
                List<MaterialMeshDictionary.MeshObjectMapping> list = materialMeshDictionary[polygon.Material];
                mesh = list[list.Count - 1].Mesh;
                if (meshData[mesh].Positions.Count + nVertices >= MESH_VERTEX_LIMIT)
                {
                    mesh = null;
                }
            }
            if (mesh == null)
            {
                mesh = new Mesh();
                GameObject gameObject = CSGFactory.CreateMaterialMesh(transform, polygon.Material, mesh);
                materialMeshDictionary.Add(polygon.Material, mesh, gameObject);
                meshData[mesh] = new MeshData();
                created.Add(new KeyValuePair<GameObject, Mesh>(gameObject, mesh));
            }
            MeshData data = meshData[mesh];
            PolygonEntry entry = new PolygonEntry
            {
                Positions = new Vector3[nVertices],
                Triangles = new int[(nVertices - 2) * 3],
                Material = polygon.Material,
                BuiltMesh = mesh,
                BuiltVertexOffset = data.Positions.Count,
                BuiltTriangleOffset = data.Triangles.Count,
            };
            for (int i = 0; i < nVertices; i++)
            {
                entry.Positions[i] = polygon.Vertices[i].Position;
                data.Positions.Add(polygon.Vertices[i].Position);
                data.Normals.Add(polygon.Plane.normal);
                data.UVs.Add(polygon.Vertices[i].UV);
            }
            for (int i = 1; i + 1 < nVertices; i++)
            {
                int k = (i - 1) * 3;
                entry.Triangles[k] = 0;
                entry.Triangles[k + 1] = i;
                entry.Triangles[k + 2] = i + 1;
            }
            foreach (int index in entry.Triangles)
            {
                data.Triangles.Add(entry.BuiltVertexOffset + index);
            }
            return entry;
        }
    }
}
