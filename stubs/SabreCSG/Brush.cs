// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
using UnityEngine;

namespace Sellelia.SabreCSG
{
    /// <summary>
    /// A solid placed under a CSG model; its polygons are in its own local space.
    /// </summary>
    public abstract class Brush : MonoBehaviour
    {
        [SerializeField]
        protected CSGMode mode = CSGMode.Add;

        private readonly BrushCache m_BrushCache = new BrushCache();

        /// <summary>Whether the brush adds to the model or is subtracted from it.</summary>
        public CSGMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        /// <summary>The brush's polygons in model space, as of the last RecachePolygons.</summary>
        public BrushCache BrushCache
        {
            get { return m_BrushCache; }
        }

        /// <summary>The brush's own polygons, in its local space.</summary>
        public abstract Polygon[] GetPolygons();

        /// <summary>
        /// Copies the polygons into the cache, moved into the space of the model above the brush
        /// (world space when there is none). markUnbuilt also drops the built polygons, so the
        /// next build makes them again.
        /// </summary>
        public void RecachePolygons(bool markUnbuilt)
        {
            CSGModelBase model = GetComponentInParent<CSGModelBase>();
            Matrix4x4 toModel = model != null ? model.transform.worldToLocalMatrix * transform.localToWorldMatrix : transform.localToWorldMatrix;
            Polygon[] source = GetPolygons();
            Polygon[] cached = new Polygon[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                cached[i] = source[i].DeepCopy();
                foreach (Vertex vertex in cached[i].Vertices)
                {
                    vertex.Position = toModel.MultiplyPoint3x4(vertex.Position);
                    vertex.Normal = toModel.MultiplyVector(vertex.Normal).normalized;
                }
                cached[i].CalculatePlane();
            }
            m_BrushCache.Set(cached, Mode, isActiveAndEnabled, markUnbuilt);
        }

        protected virtual void OnDestroy()
        {
            m_BrushCache.Destroyed = true;
        }
    }
}
