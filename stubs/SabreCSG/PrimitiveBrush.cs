// Part of the stand-in for the CSG library's missing part (see CSGModelBase.cs).
using System.Collections.Generic;
using UnityEngine;

namespace Sellelia.SabreCSG
{
    /// <summary>
    /// A brush whose polygons are given from outside (by BrushFactory), remembering the shape
    /// they were made from.
    /// </summary>
    public class PrimitiveBrush : Brush
    {
        [SerializeField]
        private PrimitiveBrushType m_eBrushType = PrimitiveBrushType.Cube;

        [SerializeField]
        private Polygon[] m_Polygons = new Polygon[0];

        private List<Vector3> m_ThickFacePoints = new List<Vector3>();
        private float m_fThickness;

        public PrimitiveBrushType BrushType
        {
            get { return m_eBrushType; }
            set { m_eBrushType = value; }
        }

        /// <summary>Keeps the outline and thickness a thick-surface brush was generated from.</summary>
        public void SetThickFace(List<Vector3> facePoints, float fThickness)
        {
            m_ThickFacePoints = new List<Vector3>(facePoints);
            m_fThickness = fThickness;
        }

        /// <summary>Takes the polygons themselves (not copies), so callers may keep and change them.</summary>
        public void SetPolygons(Polygon[] polygons)
        {
            m_Polygons = polygons ?? new Polygon[0];
        }

        public override Polygon[] GetPolygons()
        {
            return m_Polygons;
        }
    }
}
