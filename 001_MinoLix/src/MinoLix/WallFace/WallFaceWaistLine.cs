/*
 * Holds one waist line of a wall face: an outer polygon in the face's 2D space and a list of
 * WallFaceArea objects that share its tile settings. UpdatePolygon normalizes the polygon by
 * merging collinear points, forcing clockwise order, and nudging points near either end of the
 * base segment just past it. Tile properties are written to all areas and read back from the first
 * area, which acts as the base area, so these accessors need at least one area. XML output writes
 * the polygon and then the areas, and SerializeIn reads them back in that same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MinoLix.DataMgr;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using PritaDex.OM.GPCWrapper;
using MinoLix.OM;
using MinoLix.TileSpace;
using UnityEngine;

namespace MinoLix.WallFace
{
    public class WallFaceWaistLine : LogicObject
    {
        /// <summary>
        /// Stays null until UpdatePolygon accepts at least four points, so the polygon accessors
        /// fail on a line whose polygon was never set.
        /// </summary>
        private Polygon m_outerPolygon;
        /// <summary>
        /// Segment the line is measured against; its length bounds the x range in AdjustPoints, and
        /// SerializeInAreas gives each loaded area a copy of it.
        /// </summary>
        private Segment2D m_baseSeg;
        private List<WallFaceArea> m_Areas = new List<WallFaceArea>();

        /// <summary>
        /// Leaves the polygon null and the area list empty; SerializeIn can fill both.
        /// </summary>
        public WallFaceWaistLine(Segment2D baseSeg)
        {
            m_baseSeg = baseSeg;
        }

        public WallFaceWaistLine(Segment2D baseSeg, Polygon outerPolygon, List<WallFaceArea> areas)
        {
            m_baseSeg = baseSeg;
            UpdatePolygon(outerPolygon);
            // The given list is stored as is, and each area in it is then told that this line owns
            // it.
            m_Areas = areas;
            SetAreasOwner();
        }

        private void SetAreasOwner()
        {
            for (int i = 0; i < m_Areas.Count; ++i)
            {
                m_Areas[i].SetOwner(this);
            }
        }

        public List<WallFaceArea> GetWaistLineAreas()
        {
            return m_Areas;
        }

        /// <summary>
        /// Throws when the list is empty; every property getter below relies on this same first
        /// entry.
        /// </summary>
        public WallFaceArea GetBaseArea() { return m_Areas[0]; }

        public Polygon GetOuterPolygon()
        {
            return m_outerPolygon;
        }

        private void UpdatePolygon(List<Vector2> points)
        {
            // Merge collinear points so that the points of outer polygon is minimum.
            var pts = CGMath.MergeCollinearPoints(points, 0.05f);
            // If fewer than four points remain after merging, the current polygon is kept and the
            // update is skipped without notice.
            if (pts.Count >= 4)
            {
                if (!CGMath.IsPolygonInClockOrder(pts))
                {
                    // Counter-clockwise input is reversed, so the stored contour is clockwise.
                    pts.Reverse();
                }

                pts = AdjustPoints(pts);

                Polygon poly = new Polygon();
                poly.AddContour(new VertexList(pts.ToArray()));
                m_outerPolygon = poly;
            }
        }

        List<Vector2> AdjustPoints(List<Vector2> points)
        {
            // Works on a copy of the list, so the caller's list is left unchanged.
            var pts = new List<Vector2>(points);
            for (int i = 0; i < pts.Count; ++i)
            {
                var p = pts[i];
                // Points within 0.01 of x = 0 move to -0.0001, and points within 0.01 of the base
                // length move to length + 0.0001; for example, with a length of 3.0, an x of 2.995
                // becomes 3.0001.
                if (CGMath.IsZeroFloat(p.x, 0.01f))
                {
                    p.x = -0.0001f;
                    pts[i] = p;
                }
                else if (CGMath.IsZeroFloat(p.x - m_baseSeg.GetLength(), 0.01f))
                {
                    p.x = m_baseSeg.GetLength() + 0.0001f;
                    pts[i] = p;
                }
            }

            return pts;
        }

        public void UpdatePolygon(Polygon outerPolygon)
        {
            // Only the first non-hole contour is used, so any holes in the given polygon are
            // dropped.
            var contour = outerPolygon.GetContourNotHole(0);
            UpdatePolygon(contour.ToList());
        }

        public void UpdatePolygon(Ring ring)
        {
            List<Vector2> points = ring.GetPolyon(false);
            UpdatePolygon(points);
        }

        /// <summary>
        /// Update wallface data while ajust area alignment.
        /// </summary>
        /// <param name="areas"></param>
        public void UpdateAreas(List<WallFaceArea> areas)
        {
            // The base area is captured before the deletion loop below destroys it.
            var fAreaBase = m_Areas[0];
            
            // If Base has tile zone, copy it to the dest areas.
            if (fAreaBase.CanCreateTileZone)
            {
                for (int i = 0; i < areas.Count; ++i)
                {
                    // Copy() is called afresh for each target area rather than once for all of
                    // them.
                    var tile = fAreaBase.TileData.Copy();
                    var layout = fAreaBase.LayoutData.Copy();
                    areas[i].CopyTileZone(tile, layout);
                }
            }

            // Delete all old areas.
            for (int i = 0; i < m_Areas.Count; ++i)
            {
                // Old areas are deleted before the list is refilled, and the new areas are then
                // bound to this line.
                m_Areas[i].DeleteMe();
            }
            m_Areas.Clear();
            m_Areas.AddRange(areas);

            SetAreasOwner();
        }

        public void CopyTileZone(TileData data, LayoutData layout)
        {
            // The same data and layout objects are passed to every area.
            for (int i = 0; i < m_Areas.Count; ++i)
            {
                m_Areas[i].CopyTileZone(data, layout);
            }
        }


        public List<Vector2> GetOuterPoints()
        {
            // Reads the first non-hole contour; throws if no polygon has been set.
            return m_outerPolygon.GetContourNotHole(0).ToList();
        }

        public override void DeleteMe()
        {
            // Deleting the line also deletes every area it owns and then empties the list.
            base.DeleteMe();
            for (int i = 0; i < m_Areas.Count; ++i)
            {
                m_Areas[i].DeleteMe();
            }
            m_Areas.Clear();
        }

        public bool HasTileZone()
        {
            // Only the first area is checked.
            return m_Areas[0].TileZone != null;
        }

        public void ChangeTileMaterial(EmMaterial material, int index)
        {
            for (int i = 0; i < m_Areas.Count; ++i)
            {
                m_Areas[i].ChangeTileMaterial(material, index);
            }
        }

        public void RefreshTileZone()
        {
            for (int i = 0; i < m_Areas.Count; ++i)
            {
                m_Areas[i].RefreshTileZone();
            }
        }

        /// <summary>
        /// 地砖面整体旋转角度
        /// </summary>
        public float RotateAngle
        {
            // Each setter here and below writes the value to every area, while each getter reads
            // area 0 only, so it reports the base area even if other areas differ.
            set
            {
                for (int i = 0; i < m_Areas.Count; ++i)
                {
                    m_Areas[i].RotateAngle = value;
                }
            }
            get
            {
                return m_Areas[0].RotateAngle;
            }
        }

        public float Thinkness
        {
            set
            {
                for (int i = 0; i < m_Areas.Count; ++i)
                {
                    m_Areas[i].Thinkness = value;
                }
            }
            get
            {
                return m_Areas[0].Thinkness;
            }
        }

        public AreaAlignment Alignment
        {
            set
            {
                for (int i = 0; i < m_Areas.Count; ++i)
                {
                    m_Areas[i].Alignment = value;
                }
            }
            get
            {
                return m_Areas[0].Alignment;
            }
        }

        public float GapWidth
        {
            set
            {
                for (int i = 0; i < m_Areas.Count; ++i)
                {
                    m_Areas[i].GapWidth = value;
                }
            }
            get
            {
                return m_Areas[0].GapWidth;
            }
        }

        public Color GapColor
        {
            set
            {
                for (int i = 0; i < m_Areas.Count; ++i)
                {
                    m_Areas[i].GapColor = value;
                }
            }
            get
            {
                return m_Areas[0].GapColor;
            }
        }

        public Vector2 Offset
        {
            set
            {
                for (int i = 0; i < m_Areas.Count; ++i)
                {
                    m_Areas[i].Offset = value;
                }
            }
            get
            {
                return m_Areas[0].Offset;
            }
        }

        public float UScale
        {
            set
            {
                for (int i = 0; i < m_Areas.Count; ++i)
                {
                    m_Areas[i].UScale = value;
                }
            }
            get
            {
                return m_Areas[0].UScale;
            }
        }

        public float VScale
        {
            set
            {
                for (int i = 0; i < m_Areas.Count; ++i)
                {
                    m_Areas[i].VScale = value;
                }
            }
            get
            {
                return m_Areas[0].VScale;
            }
        }

        /// <summary>
        /// Largest x difference between any two outer points, which is the horizontal extent; for
        /// (0,0), (3,0), (3,2.8), (0,2.8) it is 3. The loop compares every pair, so its cost grows
        /// with the square of the point count.
        /// </summary>
        public float GetLength()
        {
            float length = 0;
            List<Vector2> points = GetOuterPoints();
            for (int i = 0; i < points.Count; ++i)
            {
                for (int j = i + 1; j < points.Count; ++j)
                {
                    float value = Mathf.Abs(points[i].x - points[j].x);
                    if (value > length)
                    {
                        length = value;
                    }
                }
            }

            return length;
        }

        /// <summary>
        /// Works like GetLength but on y; the rectangle above gives 2.8.
        /// </summary>
        public float GetWidth()
        {
            float width = 0;
            List<Vector2> points = GetOuterPoints();
            for (int i = 0; i < points.Count; ++i)
            {
                for (int j = i + 1; j < points.Count; ++j)
                {
                    float value = Mathf.Abs(points[i].y - points[j].y);
                    if (value > width)
                    {
                        width = value;
                    }
                }
            }

            return width;
        }

        /// <summary>
        /// Get minimum height of the wallface rect.
        /// </summary>
        /// <returns></returns>
        public float GetMinHeight()
        {
            float height = 0.0f;
            List<Vector2> points = GetOuterPoints();
            if (points.Count > 0)
            {
                height = points[0].y;
                for (int i = 1; i < points.Count; ++i)
                {
                    if (points[i].y > height)
                    {
                        height = points[i].y;
                    }
                }
            }

            return Mathf.Abs(height);
        }

        /// <summary>
        /// GetCenterPointY
        /// </summary>
        /// <returns></returns>
        public float GetCenterPointY()
        {
            // Averages y over all contour points rather than taking the midpoint of the extent.
            // The rectangle above gives 1.4, but an extra point at y = 0 would pull the result
            // down to 5.6 / 5 = 1.12. With no points it returns 0.
            float height = 0.0f;
            List<Vector2> points = GetOuterPoints();
            if (points.Count > 0)
            {
                for (int i = 0; i < points.Count; ++i)
                {
                    height += points[i].y;
                }
                height /= points.Count;
            }

            return height;
        }

        public void AutoAdjustVScale()
        {
            // Does nothing without a tile zone. Otherwise VScale becomes the vertical extent (2.8
            // for the rectangle above) and the zone is refreshed to apply it.
            if (HasTileZone())
            {
                float verticalLength = GetWidth();
                VScale = verticalLength;
                RefreshTileZone();
            }
        }

        public void MoveOuterPolygonPointsOnXAxis(float srcX, float destX)
        {
            var points = GetOuterPoints();
            for (int i = 0; i < points.Count; ++i)
            {
                var point = points[i];
                // Uses the default tolerance of IsZeroFloat, and matched points keep their y.
                if (CGMath.IsZeroFloat(point.x - srcX))
                {
                    points[i] = new Vector2(destX, point.y);
                }
            }

            // The moved points go through the full normalization again, so they may be merged or
            // nudged, and too few points leave the polygon as it was.
            UpdatePolygon(points);
        }

        #region SerializeOut

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            // The children are OuterPoly and then AreasRoot, which are the names SerializeIn looks
            // up.
            XmlNode wasitlineNode = doc.CreateNode(XmlNodeType.Element, "WaistLine", null);
            parent.AppendChild(wasitlineNode);
            SerializeOutPolygon(doc, wasitlineNode);
            SerializeOutAreas(doc, wasitlineNode);
        }

        #endregion SerializeOut

        #region SerializeIn

        public override bool SerializeIn(XmlDocument doc, XmlNode waistlineNode)
        {
            // Reads the polygon first and then the areas, and returns true without reporting
            // missing nodes.
            SerializeInPolygon(doc, waistlineNode);
            SerializeInAreas(doc, waistlineNode);
            return true;
        }

        #endregion SerializeIn

        #region SerializeOut

        private void SerializeOutPolygon(XmlDocument doc, XmlNode parent)
        {
            XmlNode outer_polygonNode = doc.CreateNode(XmlNodeType.Element, "OuterPoly", null);
            parent.AppendChild(outer_polygonNode);
            XmlNode vlistNode = doc.CreateNode(XmlNodeType.Element, "VertexList", null);
            outer_polygonNode.AppendChild(vlistNode);

            Vector2[] pts;
            // Only the first non-hole contour is written, with each point as a "point" child of
            // VertexList.
            pts = m_outerPolygon.GetContourNotHole(0);
            for (int loop = 0; loop < pts.Length; loop++)
            {
                XmlWrapper.CreateVector2Node(doc, vlistNode, "point", pts[loop]);
            }
        }

        private void SerializeOutAreas(XmlDocument doc, XmlNode parent)
        {
            XmlNode areasRootNode = doc.CreateNode(XmlNodeType.Element, "AreasRoot", null);
            parent.AppendChild(areasRootNode);

            for (int i = 0; i < m_Areas.Count; ++i)
            {
                m_Areas[i].SerializeOut(doc, areasRootNode);
            }
        }

        #endregion SerializeOut

        #region SerializeIn

        private void SerializeInPolygon(XmlDocument doc, XmlNode parent)
        {
            // A missing OuterPoly or VertexList node makes the next SelectSingleNode or
            // SelectNodes call throw a NullReferenceException.
            var outerNode = parent.SelectSingleNode("OuterPoly");
            var list = outerNode.SelectSingleNode("VertexList");
            XmlNodeList vlistNode = list.SelectNodes("point");

            List<Vector2> points = new List<Vector2>();
            for (int loop = 0; loop < vlistNode.Count; loop++)
            {
                XmlNode node = vlistNode[loop];
                Vector2 v = Vector2.zero;
                XmlWrapper.GetVector2(node, out v);
                points.Add(v);
            }

            // Loaded points are normalized like any other update, so a saved contour with fewer
            // than four points leaves the polygon unset.
            UpdatePolygon(points);
        }

        private void SerializeInAreas(XmlDocument doc, XmlNode parent)
        {
            var areasRootNode = parent.SelectSingleNode("AreasRoot");
            // Only WallFaceArea elements directly under AreasRoot are read.
            var areasNode = areasRootNode.SelectNodes("WallFaceArea");

            for (int i = 0; i < areasNode.Count; ++i)
            {
                var node = areasNode[i];
                var seg = m_baseSeg.Copy();
                var area = new WallFaceArea(seg);
                area.SerializeIn(doc, node);
                // Loaded areas are appended to any already in the list, which is not cleared
                // first.
                m_Areas.Add(area);
            }

            SetAreasOwner();
        }

        #endregion SerializeIn
    }
}
