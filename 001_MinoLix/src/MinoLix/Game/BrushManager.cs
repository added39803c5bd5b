using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// One named CSG model of the house ("HouseBsp", "HouseBspToWall", "CoverBsp", a drop
    /// ceiling…): a GameObject of that name carrying a BrushModel, made on first use, and the
    /// brushes added to it by BrushData name. Faces are found by the logic object they belong to
    /// or by their flag, to change, hide, see through or hit them. Got through CsgModelFactory.
    /// </summary>
    public class BrushManager
    {
        string m_strName;
        BrushModel m_Model;
        Dictionary<string, EmBrush> m_dictBrushes = new Dictionary<string, EmBrush>();

        public BrushManager(string name)
        {
            m_strName = name;
        }

        /// <summary>
        /// The model, made (named after the manager) when there is none yet and bCreate is set.
        /// </summary>
        BrushModel GetModel(bool bCreate)
        {
            if (m_Model == null && bCreate)
            {
                GameObject obj = new GameObject(m_strName);
                m_Model = obj.AddComponent<BrushModel>();
                m_dictBrushes.Clear();
            }
            return m_Model;
        }

        IEnumerable<EmBrush> LiveBrushes()
        {
            foreach (EmBrush brush in m_dictBrushes.Values)
            {
                if (brush != null)
                    yield return brush;
            }
        }

        #region Brushes
        /// <summary>
        /// Makes the brush the data describes under the model and binds its faces to their logic
        /// objects. A brush of the same name stays (every room's pieces share names such as
        /// "floor_add"; callers that replace a brush remove it first); RemoveBrush by that name
        /// finds the first one. The model is not rebuilt until UpdateBrushes. Data that gives no
        /// faces adds nothing.
        /// </summary>
        public void AddBrush(BrushData data)
        {
            if (data == null)
                return;

            BrushModel model = GetModel(true);
            List<Sellelia.SabreCSG.Polygon> polys;
            GameObject obj = model.CreateThickSurfaceBrush<EmBrush>(data, out polys);
            if (obj == null)
                return;
            EmBrush brush = obj.GetComponent<EmBrush>();
            brush.BrushData = data;
            brush.SetPolygons(model, polys);
            string strKey = string.IsNullOrEmpty(data.name) || m_dictBrushes.ContainsKey(data.name) ? obj.GetInstanceID().ToString() : data.name;
            m_dictBrushes[strKey] = brush;
            model.MarkHitablePolysDirty();
        }

        /// <summary>
        /// Takes the named brush out of the model (it stops counting at once, and is destroyed
        /// at the end of the frame); an unknown name changes nothing.
        /// </summary>
        public void RemoveBrush(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            EmBrush brush;
            if (!m_dictBrushes.TryGetValue(name, out brush))
                return;
            m_dictBrushes.Remove(name);
            if (brush != null)
            {
                brush.gameObject.SetActive(false);
                Object.Destroy(brush.gameObject);
            }
            if (m_Model != null)
                m_Model.MarkHitablePolysDirty();
        }

        /// <summary>
        /// Asks the model to build its meshes from the brushes again; the callback is told when
        /// the build completes.
        /// </summary>
        public void UpdateBrushes(bool bRebuild, OnBspBuildComplete callback = null)
        {
            GetModel(true).MarkDirty(bRebuild, callback);
        }

        /// <summary>
        /// Destroys the model with all its brushes and meshes; the next AddBrush makes a new one.
        /// </summary>
        public void DestroyObject(bool bImmediately)
        {
            if (m_Model != null)
            {
                if (bImmediately)
                    Object.DestroyImmediate(m_Model.gameObject);
                else
                    Object.Destroy(m_Model.gameObject);
            }
            m_Model = null;
            m_dictBrushes.Clear();
        }

        /// <summary>
        /// Destroys the model when obj is its GameObject (a model left without brushes).
        /// </summary>
        public void DestroyObject(GameObject obj)
        {
            if (m_Model != null && m_Model.gameObject == obj)
                DestroyObject(false);
        }

        /// <summary>
        /// The mesh objects the last build made (the model's children that are not brushes).
        /// </summary>
        public List<GameObject> GetBrushMeshes()
        {
            List<GameObject> lst = new List<GameObject>();
            if (m_Model == null)
                return lst;
            foreach (Transform child in m_Model.transform)
            {
                if (child.GetComponent<Sellelia.SabreCSG.Brush>() == null && child.GetComponent<MeshFilter>() != null)
                    lst.Add(child.gameObject);
            }
            return lst;
        }

        public void ShowCsgModel(bool bShow)
        {
            if (m_Model != null)
                m_Model.Show(bShow);
        }
        #endregion

        #region Faces
        /// <summary>
        /// Faces that belong to the logic object.
        /// </summary>
        public List<FlagPolygon> GetPolygons(LogicObject owner)
        {
            List<FlagPolygon> lst = new List<FlagPolygon>();
            if (owner == null)
                return lst;
            foreach (EmBrush brush in LiveBrushes())
            {
                lst.AddRange(brush[owner]);
            }
            return lst;
        }

        /// <summary>
        /// Faces carrying the flag.
        /// </summary>
        public List<FlagPolygon> GetPolygons(PolygonFlag eFlag)
        {
            List<FlagPolygon> lst = new List<FlagPolygon>();
            foreach (EmBrush brush in LiveBrushes())
            {
                lst.AddRange(brush[eFlag]);
            }
            return lst;
        }

        /// <summary>
        /// Leaves the face out of (or puts it back into) the built meshes; the model is rebuilt.
        /// </summary>
        public void PolygonHidden(FlagPolygon polygon, bool bHidden)
        {
            if (polygon == null || polygon.Polygon == null)
                return;
            polygon.Polygon.UserExcludeFromFinal = bHidden;
            UpdateBrushes(false);
        }

        public void PolygonHidden(PolygonFlag eFlag, bool bHidden)
        {
            List<FlagPolygon> lst = GetPolygons(eFlag);
            foreach (FlagPolygon polygon in lst)
            {
                if (polygon.Polygon != null)
                    polygon.Polygon.UserExcludeFromFinal = bHidden;
            }
            if (lst.Count > 0)
                UpdateBrushes(false);
        }

        /// <summary>
        /// Shows the face with the see-through material, or with its own material again.
        /// </summary>
        public void PolygonTransparency(FlagPolygon polygon, bool bTransparent)
        {
            if (polygon == null || m_Model == null)
                return;
            Material mat = bTransparent ? DefaultProperty.TRANS_MATERIAL : polygon.GetMaterial();
            if (mat == null)
                mat = m_Model.GetDefaultMaterial();
            m_Model.ChangePolygonMaterial(polygon, mat);
        }

        /// <summary>
        /// Gives the face the material (kept on the face, shown without a rebuild); false for a
        /// face of another model or an empty material.
        /// </summary>
        public bool ChangeMaterial(FlagPolygon polygon, EmMaterial mat)
        {
            if (polygon == null || mat == null || mat.IsEmpty() || m_Model == null || polygon.Owner != m_Model)
                return false;
            polygon.Material = mat;
            m_Model.ChangePolygonMaterial(polygon, mat.material);
            return true;
        }

        /// <summary>
        /// Gives the material to every face of the owner that carries the flag.
        /// </summary>
        public void ChangeMaterial(LogicObject owner, PolygonFlag eFlag, EmMaterial mat)
        {
            foreach (FlagPolygon polygon in GetPolygons(owner))
            {
                if (polygon.PolyFlag == eFlag)
                    ChangeMaterial(polygon, mat);
            }
        }

        /// <summary>
        /// Gives the material to the faces of the owner that carry the flag and face one of the
        /// normals (within 0.01), as the pieces of a curved wall face do.
        /// </summary>
        public void ChangeMaterial(LogicObject owner, List<Vector3> lstNormals, PolygonFlag eFlag, EmMaterial mat)
        {
            if (lstNormals == null)
                return;
            foreach (FlagPolygon polygon in GetPolygons(owner))
            {
                if (polygon.PolyFlag != eFlag)
                    continue;
                Vector3 vNormal = polygon.GetNormal();
                if (lstNormals.Exists(n => CGMath.IsZeroVector(n - vNormal, 0.01f)))
                    ChangeMaterial(polygon, mat);
            }
        }

        /// <summary>
        /// The nearest face the ray hits among the model's faces that can be hit (bound to an
        /// object, not see-through) and turned towards the ray; null when none.
        /// </summary>
        public FlagPolygon Raycast(Ray ray)
        {
            if (m_Model == null)
                return null;
            FlagPolygon nearest = null;
            float fNearest = float.MaxValue;
            foreach (FlagPolygon polygon in m_Model.GetHitableFlagPolys())
            {
                if (polygon.Polygon == null || polygon.Brush == null || polygon.Polygon.Vertices.Length < 3)
                    continue;
                // Like the physics (mesh colliders), a face turned away from the ray is not hit.
                if (Vector3.Dot(polygon.Brush.transform.TransformDirection(polygon.GetNormal()), ray.direction) >= 0)
                    continue;
                float fDistance;
                if (HitPolygon(ray, polygon.Polygon, polygon.Brush.transform.localToWorldMatrix, out fDistance) && fDistance < fNearest)
                {
                    fNearest = fDistance;
                    nearest = polygon;
                }
            }
            return nearest;
        }

        /// <summary>
        /// Ray against a convex face: the plane hit point must lie inside every edge.
        /// </summary>
        static bool HitPolygon(Ray ray, Sellelia.SabreCSG.Polygon polygon, Matrix4x4 toWorld, out float fDistance)
        {
            fDistance = 0;
            var vertices = polygon.Vertices;
            Vector3[] points = new Vector3[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                points[i] = toWorld.MultiplyPoint(vertices[i].Position);
            }
            Vector3 vNormal = Vector3.Cross(points[1] - points[0], points[2] - points[0]);
            if (vNormal.sqrMagnitude < 1e-12f)
                return false;
            Plane plane = new Plane(vNormal.normalized, points[0]);
            if (!plane.Raycast(ray, out fDistance) || fDistance < 0)
                return false;
            Vector3 vHit = ray.GetPoint(fDistance);
            float fSign = 0;
            for (int i = 0; i < points.Length; i++)
            {
                Vector3 a = points[i];
                Vector3 b = points[(i + 1) % points.Length];
                float fSide = Vector3.Dot(Vector3.Cross(b - a, vHit - a), plane.normal);
                if (Mathf.Abs(fSide) < 1e-6f)
                    continue;
                if (fSign == 0)
                    fSign = Mathf.Sign(fSide);
                else if (Mathf.Sign(fSide) != fSign)
                    return false;
            }
            return true;
        }
        #endregion
    }
}
