/*
 * Fits user-drawn tile areas and waist lines onto one wall face and keeps the neighbouring shapes
 * consistent. InitWallFaceData must be called first, because every method reads the wall's
 * outline, holes and area group from m_WallFaceData. A new or moved shape is intersected with the
 * wall outline, has the wall holes subtracted, and for plain areas has the existing waist lines
 * subtracted. Existing shapes it overlaps are then cut back, split into pieces or deleted. Each
 * remaining outer contour becomes a WallFaceArea, and each hole contour is attached to the area
 * that encloses it. A waist line keeps an outline taken before hole clipping, while its tiled
 * areas come from the version with holes removed.
 */
using MinoLix.DatabaseTableObj;
using MinoLix.FloorTile;
using MinoLix.Game;
using MinoLix.Tool;
using MinoLix.TileSpace;
using PritaDex.OM.GPCWrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MinoLix.WallFace
{
    public class WallFaceAreaMgr : Sington<WallFaceAreaMgr>
    {
        /// <summary>
        /// Wall currently being edited; set by InitWallFaceData and shared by every clipping and
        /// creation method below.
        /// </summary>
        WallFaceData m_WallFaceData;

        /// <summary>
        /// Cached default tile style, built on the first call to GetDefaultTileStyleInfo and reused
        /// afterwards.
        /// </summary>
        TileStyleInfo defaultInfo = null;

        public void InitWallFaceData(WallFaceData data)
        {
            m_WallFaceData = data;
        }

        //生成墙面区域
        public List<WallFaceArea> CreateWallFaceAreaAndClipPolygon(List<Vector2> arrVertex)
        {
            // Returns an empty list when clipping leaves nothing. The areas it returns are not
            // added to AreaGroup here.
            List<WallFaceArea> areas = new List<WallFaceArea>();
            Polygon arrea_polygon = new Polygon() ;

            arrea_polygon.AddContour(new VertexList(arrVertex.ToArray()), false);

            arrea_polygon = ClipWithWallFaceOuterPolygon(arrea_polygon);
            arrea_polygon = ClipWithWallFaceHolePolygon(arrea_polygon);
            arrea_polygon = ClipWithWaistLinePolygon(arrea_polygon);
            if (arrea_polygon.NofContours < 1)
            {
                return areas;
            }

            // Existing areas are cut back before the new areas are built, and selfArea is null, so
            // every existing area loses the part the new shape covers.
            ClipOtherWallFaceAreaByPolygon(arrea_polygon, null);
            areas = CreateWallFaceAreas(arrea_polygon);
            if (areas.Count > 0)
            {
                AddHoleDataForWallFaceAreas(areas, arrea_polygon);
            }
            return areas;
        }

        //生成腰线
        public WallFaceWaistLine CreateWallFaceWaistLine(List<Vector2> arrVertex)
        {
            // Builds a waist line from a drawn outline, or returns null when nothing of it is left
            // on the wall.
            Polygon waistLine_polygon = new Polygon();
            waistLine_polygon.AddContour(new VertexList(arrVertex.ToArray()), false);

            waistLine_polygon = ClipWithWallFaceOuterPolygon(waistLine_polygon);
            // The outline is copied after outer clipping but before hole clipping. The waist line
            // stores this copy as its outline, and other waist lines are cut by it, so a waist
            // line still spans a hole while its tiled areas leave the hole out.
            Polygon waistLine_polygon_backup = waistLine_polygon.Copy();

            waistLine_polygon = ClipWithWallFaceHolePolygon(waistLine_polygon);
            if (waistLine_polygon.NofContours < 1)
            {
                return null;
            }
            ClipOtherWaistLineByPolygon(waistLine_polygon_backup, null);
            ClipOtherWallFaceAreaByPolygon(waistLine_polygon, null);
            WallFaceWaistLine waistLine = null;
            List<WallFaceArea> waist_areas = CreateWallFaceAreas(waistLine_polygon);
            if (waist_areas.Count > 0)
            {
                AddHoleDataForWallFaceAreas(waist_areas, waistLine_polygon);
                // Each new object gets its own copy of the wall segment.
                waistLine = new WallFaceWaistLine(m_WallFaceData.Seg2D.Copy(), waistLine_polygon_backup, waist_areas);
            }
            return waistLine;
        }

        /// <summary>
        /// Fills the gap that contains vPos, meaning the wall outline minus existing waist lines,
        /// with a new waist line. It returns null if vPos lies in no such piece or no area can be
        /// built. Neighbouring shapes are not clipped because existing areas are subtracted from
        /// this one instead.
        /// </summary>
        public WallFaceWaistLine CreateWallFaceWaistLineOnBlankSpace(Vector2 vPos)
        {
            WallFaceWaistLine waistLine = null;

            Polygon arrea_polygon = m_WallFaceData.OuterPolygon.Copy();
            arrea_polygon = ClipWithWaistLinePolygon(arrea_polygon);

            for (int i = 0; i < arrea_polygon.NofContours; i++)
            {
                if (arrea_polygon.ContourIsHole[i])
                {
                    continue;
                }
                List<Vector2> arrVertex = arrea_polygon.GetContour(i).ToList();
                if (CGMath.IsPointInPolygonByScanline(vPos, arrVertex))
                {
                    Polygon waistLine_polygon = new Polygon();
                    // Only the outer contour is kept as the stored outline; hole contours of the
                    // clipped polygon are not carried into it.
                    waistLine_polygon.AddContour(new VertexList(arrVertex.ToArray()), false);
                    Polygon waistLine_polygon1 = waistLine_polygon.Copy();

                    waistLine_polygon1 = ClipWithWallFaceHolePolygon(waistLine_polygon1);
                    waistLine_polygon1 = ClipWithWallFaceAreasPolygon(waistLine_polygon1);
                    List<WallFaceArea> waist_areas = CreateWallFaceAreas(waistLine_polygon1);
                    if (waist_areas.Count <= 0)
                    {
                        break;
                    }
                    AddHoleDataForWallFaceAreas(waist_areas, waistLine_polygon1);
                    waistLine = new WallFaceWaistLine(m_WallFaceData.Seg2D.Copy(), waistLine_polygon, waist_areas);
                    break;
                }
            }
            return waistLine;
        }

        //更新一个墙面区域
        public bool UpdateWallFaceArea(WallFaceArea area)
        {
            // Re-fits an existing area after it has been edited and returns false when a piece
            // collapses below three points. If clipping leaves no outer contour, the loop never
            // runs, the area keeps its old polygon and true is returned.
            Polygon arrea_polygon = area.GetInnerPolygon();

            arrea_polygon = ClipWithWallFaceOuterPolygon(arrea_polygon);
            arrea_polygon = ClipWithWallFaceHolePolygon(arrea_polygon);
            arrea_polygon = ClipWithWaistLinePolygon(arrea_polygon);
            // Passing the area itself keeps it from being cut by its own polygon.
            ClipOtherWallFaceAreaByPolygon(arrea_polygon, area);
            List<Polygon> separatedPolygon = new List<Polygon>();
            int iContourNoHole = arrea_polygon.NofNoHoleContour;
            for (int i = 0; i < iContourNoHole; i++)
            {
                List<Vector2> arrea_points = arrea_polygon.GetContourNotHole(i).ToList();
                // Points closer than 0.05 to a straight run are merged, so a sliver can drop below
                // three vertices and return false.
                arrea_points = CGMath.MergeCollinearPoints(arrea_points, 0.05f);
                if (arrea_points.Count < 3)
                {
                    return false;
                }
                Polygon arrea_polygon_new = new Polygon();
                arrea_polygon_new.AddContour(new VertexList(arrea_points.ToArray()), false);
                for (int j = 0; j < arrea_polygon.NofContours; j++)
                {
                    if (arrea_polygon.ContourIsHole[j])
                    {
                        List<Vector2> arrVertex_hole = arrea_polygon.GetContour(j).ToList();
                        // A hole is kept only if it lies inside this outer contour, so each piece
                        // carries just its own holes.
                        if (CGMath.IsPolygonInPolygonByScanline(arrVertex_hole, arrea_points))
                        {
                            arrea_polygon_new.AddContour(new VertexList(arrVertex_hole.ToArray()), true);
                        }
                    }
                }
                // The first outer contour stays on the existing area object. Any further pieces,
                // for example the two halves of an area cut in two by a waist line, become new
                // areas.
                if (i == 0)
                {
                    area.SetInnerPolygon(arrea_polygon_new);
                    area.RefreshTileZone();      
                }
                else
                {
                    separatedPolygon.Add(arrea_polygon_new);
                }
            }
            if (separatedPolygon.Count > 0)
            {
                for (int i = 0; i < separatedPolygon.Count; i++)
                {
                    List<WallFaceArea> areas = CreateWallFaceAreas(separatedPolygon[i]);
                    AddHoleDataForWallFaceAreas(areas, separatedPolygon[i]);
                    for (int j = 0; j < areas.Count; j++)
                    {
                        // Each new piece is given the same tile data and pave type as the original
                        // area before it joins the group.
                        TileStyleInfo info = new TileStyleInfo();
                        info.TileData = area.TileData;
                        info.TileType = area.TileData.TileParamsData.Type;
                        Sington<WallFaceAreaMgr>.Instance().CreateCustomModelByTileStyleInfo(areas[j], info);
                    }
                    m_WallFaceData.AreaGroup.AddWallFaceArea(areas);
                }
            }
            return true;
        }
        
        //更新一个腰线
        public bool UpdateWallFaceWaistLine(WallFaceWaistLine waistLine)
        {
            // Re-fits a waist line after an edit, using the same steps as CreateWallFaceWaistLine.
            // It returns false and leaves the waist line unchanged when nothing remains or no area
            // can be built.
            Polygon waistLine_polygon = waistLine.GetOuterPolygon();

            waistLine_polygon = ClipWithWallFaceOuterPolygon(waistLine_polygon);
            Polygon waistLine_polygon_backup = waistLine_polygon.Copy();
            waistLine_polygon = ClipWithWallFaceHolePolygon(waistLine_polygon);
            if (waistLine_polygon.NofContours < 1)
            {
                return false;
            }
            // The waist line itself is skipped, but all areas are clipped, including any it
            // already owns.
            ClipOtherWaistLineByPolygon(waistLine_polygon_backup, waistLine);
            ClipOtherWallFaceAreaByPolygon(waistLine_polygon, null);

            List<WallFaceArea> waist_areas = CreateWallFaceAreas(waistLine_polygon);
            if (waist_areas.Count > 0)
            {
                AddHoleDataForWallFaceAreas(waist_areas, waistLine_polygon);
                waistLine.UpdatePolygon(waistLine_polygon_backup);
                waistLine.UpdateAreas(waist_areas);
                return true;
            }
            else
            {
                return false;
            }
        }

        //生成墙面区域
        List<WallFaceArea> CreateWallFaceAreas(Polygon polygon)
        {
            // Builds one area per outer contour. Contours that CreateWallFaceArea rejects are
            // dropped, so the list can be shorter than the contour count, or empty.
            List<WallFaceArea> areas = new List<WallFaceArea>();

            for (int i = 0; i < polygon.NofContours; i++)
            {
                if (!polygon.ContourIsHole[i])
                {
                    List<Vector2> arrVertex = polygon.GetContour(i).ToList();
                    WallFaceArea area = CreateWallFaceArea(arrVertex);
                    if (area != null)
                    {
                        areas.Add(area);
                    }
                }
            }
            return areas;
        }

        //墙面区域分割记录Hole
        void AddHoleDataForWallFaceAreas(List<WallFaceArea> areas, Polygon polygon)
        {
            // Each hole contour goes to the first area whose inner outline encloses it. A hole
            // that lies in no area is not recorded.
            for (int i = 0; i < polygon.NofContours; i++)
            {
                if (polygon.ContourIsHole[i])
                {
                    List<Vector2> arrVertex = polygon.GetContour(i).ToList();
                    for (int j = 0; j < areas.Count; j++)
                    {
                        WallFaceArea area = areas[j];
                        List<Vector2> area_vertex = area.GetInnerPoints();
                        if (CGMath.IsPolygonInPolygonByScanline(arrVertex, area_vertex))
                        {
                            area.AddHoleContour(new VertexList(arrVertex.ToArray()));
                            break;
                        }
                    }
                }
            }
        }

        Polygon ClipWithWallFaceOuterPolygon(Polygon polygon)
        {
            // Returns the part of the polygon that lies on the wall outline, as a new polygon.
            return GpcWrapper.Clip(GpcOperation.Intersection, m_WallFaceData.OuterPolygon, polygon);
        }

        Polygon ClipWithWallFaceHolePolygon(Polygon polygon)
        {
            // Holes are subtracted one by one. With no holes the input polygon is returned as it
            // is.
            for (int i = 0; i < m_WallFaceData.HoleDatas.Count; i++)
            {
                WallFaceHoleData hole = m_WallFaceData.HoleDatas[i];
                polygon = GpcWrapper.Clip(GpcOperation.Difference, polygon, hole.Polygon);
            }
            return polygon;
        }

        Polygon ClipWithWaistLinePolygon(Polygon polygon)
        {
            List<WallFaceWaistLine> waistLines = m_WallFaceData.AreaGroup.GetWaistLines();
            for (int i = 0; i < waistLines.Count; i++)
            {
                // Subtracts each waist line's stored outline, which spans holes, so the areas
                // between waist lines keep their own hole clipping.
                polygon = GpcWrapper.Clip(GpcOperation.Difference, polygon, waistLines[i].GetOuterPolygon());
            }
            return polygon;
        }

        Polygon ClipWithWallFaceAreasPolygon(Polygon polygon)
        {
            List<WallFaceArea> areas = m_WallFaceData.AreaGroup.GetWallFaceAreas();
            for (int i = 0; i < areas.Count; i++)
            {
                polygon = GpcWrapper.Clip(GpcOperation.Difference, polygon, areas[i].GetInnerPolygon());
            }
            return polygon;
        }


        /// <summary>
        /// Cuts every area except selfArea by the given polygon. An area with no outer contour left
        /// is deleted, one piece replaces its polygon, and several pieces are split up. For
        /// example, an area from x 0 to 4 cut by a full-height strip from 1 to 2 leaves two pieces:
        /// the first in contour order stays on the area, and the other becomes a new area with
        /// copied tile and layout data.
        /// </summary>
        void ClipOtherWallFaceAreaByPolygon(Polygon polygon, WallFaceArea selfArea)
        {
            List<WallFaceArea> allAreas = m_WallFaceData.AreaGroup.GetWallFaceAreas();
            for (int i = 0; i < allAreas.Count; i++)
            {
                WallFaceArea area = allAreas[i];
                if (area != selfArea)
                {
                    Polygon areaPolygon = area.GetInnerPolygon();
                    Polygon newPolygon = GpcWrapper.Clip(GpcOperation.Difference, areaPolygon, polygon);
                    int iAreaNoPolygon = newPolygon.NofNoHoleContour;
                    if (iAreaNoPolygon <= 0)
                    {
                        area.DeleteMe();
                    }
                    else if (iAreaNoPolygon == 1)
                    {
                        area.SetInnerPolygon(newPolygon);
                        area.RefreshTileZone();
                    }
                    else
                    {
                        List<Polygon> separatedPolygon = SeparatePolygon(newPolygon);
                        area.SetInnerPolygon(separatedPolygon[0]);
                        area.RefreshTileZone();
                        for (int j = 1; j < separatedPolygon.Count; j++)
                        {
                            WallFaceArea newArea = CreateWallFaceAreaByPolygon(separatedPolygon[j]);
                            newArea.CopyTileZone(area.TileData.Copy(), area.LayoutData.Copy());
                            m_WallFaceData.AreaGroup.AddWallFaceArea(newArea);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same for waist lines, using the unholed outline. A waist line is also deleted
        /// when a remaining piece yields no valid area once wall holes are removed.
        /// </summary>
        void ClipOtherWaistLineByPolygon(Polygon polygon, WallFaceWaistLine selfWaistline)
        {
            List<WallFaceWaistLine> allWaistlines = m_WallFaceData.AreaGroup.GetWaistLines();
            for (int i = 0; i < allWaistlines.Count; i++)
            {
                WallFaceWaistLine waistLine = allWaistlines[i];
                if (waistLine != selfWaistline)
                {
                    Polygon waistLine_Polygon = waistLine.GetOuterPolygon();
                    Polygon newPolygon = GpcWrapper.Clip(GpcOperation.Difference, waistLine_Polygon, polygon);
                    int iWaistLineNoPolygon = newPolygon.NofNoHoleContour;
                    if (iWaistLineNoPolygon <= 0)
                    {
                        waistLine.DeleteMe();
                    }
                    else if (iWaistLineNoPolygon == 1)
                    {
                        if (!UpdateWallFaceWaistLineByPolygon(waistLine, newPolygon))
                        {
                            waistLine.DeleteMe();
                        }
                    }
                    else
                    {
                        List<Polygon> separatedPolygon = SeparatePolygon(newPolygon);
                        WallFaceArea baseArea = waistLine.GetBaseArea();
                        for (int j = 1; j < separatedPolygon.Count; j++)
                        {
                            WallFaceWaistLine newLine = CreateWaistLineByPolygon(separatedPolygon[j]);
                            if (newLine == null)
                            {
                                continue;
                            }
                            // Split-off pieces inherit the base area's tile and layout data only
                            // when that area has a tile zone.
                            if (baseArea.TileZone != null)
                            {
                                newLine.CopyTileZone(baseArea.TileData.Copy(),
                                    baseArea.LayoutData.Copy());
                            }
                            m_WallFaceData.AreaGroup.AddWaistLine(newLine);
                        }
                        // Rebuilding the original waist line from the first piece happens after
                        // the other pieces have been created.
                        if (!UpdateWallFaceWaistLineByPolygon(waistLine, separatedPolygon[0]))
                        {
                            waistLine.DeleteMe();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike CreateWallFaceArea, the polygon is used as given, with no collinear merging or
        /// ring check, and its holes are kept.
        /// </summary>
        WallFaceArea CreateWallFaceAreaByPolygon(Polygon polygon)
        {
            WallFaceArea area = new WallFaceArea(m_WallFaceData.Seg2D.Copy());
            area.SetInnerPolygon(polygon);
            area.RefreshTileZone();
            return area;
        }

        /// <summary>
        /// Returns null when the polygon leaves no valid area after wall holes are removed. The
        /// unclipped copy becomes the waist line outline.
        /// </summary>
        WallFaceWaistLine CreateWaistLineByPolygon(Polygon polygon)
        {
            Polygon waistLine_polygon_backup = polygon.Copy();
            polygon = ClipWithWallFaceHolePolygon(polygon);
            List<WallFaceArea> waist_areas = CreateWallFaceAreas(polygon);
            if (waist_areas.Count > 0)
            {
                AddHoleDataForWallFaceAreas(waist_areas, polygon);
                WallFaceWaistLine waistLine = new WallFaceWaistLine(m_WallFaceData.Seg2D.Copy(), waistLine_polygon_backup, waist_areas);
                return waistLine;
            }
            return null;
        }

        /// <summary>
        /// Makes one polygon per outer contour, in contour order, then puts each hole into the
        /// first piece whose outline encloses it. Callers rely on index 0 being the first outer
        /// contour, which stays on the existing object.
        /// </summary>
        List<Polygon> SeparatePolygon(Polygon polygon)
        {
            List<Polygon> separatedPolygon = new List<Polygon>();
            for(int i = 0; i < polygon.NofContours; i++)
            {
                if (polygon.ContourIsHole[i])
                {
                    continue;
                }
                Polygon newPolygon = new Polygon();
                newPolygon.AddContour(new VertexList(polygon.GetContour(i)), false);
                separatedPolygon.Add(newPolygon);
            }
            for (int i = 0; i < polygon.NofContours; i++)
            {
                if (polygon.ContourIsHole[i])
                {
                    List<Vector2> arrVertex = polygon.GetContour(i).ToList();
                    for (int j = 0; j < separatedPolygon.Count; j++)
                    {
                        Polygon newPolygon = separatedPolygon[j];
                        List<Vector2> row_arrVertex = newPolygon.GetContourNotHole(0).ToList();
                        if (CGMath.IsPolygonInPolygonByScanline(arrVertex, row_arrVertex))
                        {
                            newPolygon.AddContour(new VertexList(polygon.GetContour(i)), true);
                            break;
                        }
                    }
                }
            }
            return separatedPolygon;
        }

        bool UpdateWallFaceWaistLineByPolygon(WallFaceWaistLine waistLine, Polygon polygon)
        {
            // The polygon is stored as the outline before hole clipping. It returns false without
            // touching the waist line when no area results.
            Polygon waistLine_polygon_backup = polygon.Copy();

            polygon = ClipWithWallFaceHolePolygon(polygon);
            List<WallFaceArea> waist_areas = CreateWallFaceAreas(polygon);
            if (waist_areas.Count > 0)
            {
                AddHoleDataForWallFaceAreas(waist_areas, polygon);
                waistLine.UpdatePolygon(waistLine_polygon_backup);
                waistLine.UpdateAreas(waist_areas);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the contour is too small or yields no valid ring.
        /// </summary>
        WallFaceArea CreateWallFaceArea(List<Vector2> points)
        {
            WallFaceArea area = null;

            List<Vector2> arrea_points = CGMath.MergeCollinearPoints(points, 0.05f);
            // Repeating the first point closes the ring, so a count above 3 means at least three
            // distinct vertices. A square gives 5 and a triangle 4, while two points give 3 and
            // are rejected.
            arrea_points.Add(arrea_points[0]);
            if (arrea_points.Count > 3)
            {
                OM.OperationLayer operationLayer = new OM.OperationLayer();
                operationLayer.PointTolerance = 0f;
                operationLayer.AddPolygon(arrea_points, 0f, false);
                // Only the first valid closed ring is used to build the area.
                List<OM.Ring> rings = operationLayer.GetLayerClosedRingList();
                for (int j = 0; j < rings.Count; j++)
                {
                    if (rings[j].IsValid())
                    {
                        area = new WallFaceArea(m_WallFaceData.Seg2D.Copy());
                        area.Init(rings[j]);
                        break;
                    }
                }
            }
            return area;
        }

        /// <summary>
        /// Re-fits every area and waist line of a copied group to the current wall, areas first.
        /// InitWallFaceData must already point at the target wall.
        /// </summary>
        public void UpdateWallFaceAreaGroupByCopy(WallFaceAreaGroup areaGroup)
        {
            List<WallFaceArea> areas = areaGroup.GetWallFaceAreas();
            for (int i = 0; i < areas.Count; i++)
            {
                UpdateWallFaceAreaByCopy(areas[i]);
            }
            List<WallFaceWaistLine> waistlines = areaGroup.GetWaistLines();
            for (int i = 0; i < waistlines.Count; i++)
            {
                UpdateWaistLineByCopy(waistlines[i]);
            }
        }

        /// <summary>
        /// Unlike UpdateWallFaceArea, this does not clip waist lines or other areas. It keeps only
        /// the first outer contour and discards any other pieces. The area is deleted when nothing
        /// remains or fewer than three points survive merging.
        /// </summary>
        void UpdateWallFaceAreaByCopy(WallFaceArea area)
        {
            Polygon arrea_polygon = area.GetInnerPolygon();

            arrea_polygon = ClipWithWallFaceOuterPolygon(arrea_polygon);
            arrea_polygon = ClipWithWallFaceHolePolygon(arrea_polygon);

            if (arrea_polygon.NofNoHoleContour < 1)
            {
                area.DeleteMe();
                return;
            }
            List<Vector2> arrea_points = arrea_polygon.GetContourNotHole(0).ToList();
            arrea_points = CGMath.MergeCollinearPoints(arrea_points, 0.05f);
            if (arrea_points.Count < 3)
            {
                area.DeleteMe();
                return;
            }
            Polygon arrea_polygon_new = new Polygon();
            arrea_polygon_new.AddContour(new VertexList(arrea_points.ToArray()), false);
            for (int j = 0; j < arrea_polygon.NofContours; j++)
            {
                if (arrea_polygon.ContourIsHole[j])
                {
                    List<Vector2> arrVertex_hole = arrea_polygon.GetContour(j).ToList();
                    if (CGMath.IsPolygonInPolygonByScanline(arrVertex_hole, arrea_points))
                    {
                        arrea_polygon_new.AddContour(new VertexList(arrVertex_hole.ToArray()), true);
                    }
                }
            }
            area.SetInnerPolygon(arrea_polygon_new);
            area.RefreshTileZone();
        }

        /// <summary>
        /// Deletes the waist line when it lies fully outside the wall, inside holes, or yields no
        /// valid area; otherwise it replaces its outline and areas.
        /// </summary>
        void UpdateWaistLineByCopy(WallFaceWaistLine waistline)
        {
            Polygon waistLine_polygon = waistline.GetOuterPolygon();

            waistLine_polygon = ClipWithWallFaceOuterPolygon(waistLine_polygon);
            Polygon waistLine_polygon_backup = waistLine_polygon.Copy();
            waistLine_polygon = ClipWithWallFaceHolePolygon(waistLine_polygon);
            if (waistLine_polygon.NofContours < 1)
            {
                waistline.DeleteMe(); return;
            }
            List<WallFaceArea> waist_areas = CreateWallFaceAreas(waistLine_polygon);
            if (waist_areas.Count <= 0)
            {
                waistline.DeleteMe();
                return;
            }
            AddHoleDataForWallFaceAreas(waist_areas, waistLine_polygon);
            waistline.UpdatePolygon(waistLine_polygon_backup);
            waistline.UpdateAreas(waist_areas);
        }

        /// <summary>
        /// Applies a tile style to one area. It returns false and leaves the area unchanged when
        /// TileType is not a PaveStyle member name.
        /// </summary>
        public bool CreateCustomModelByTileStyleInfo(WallFaceArea selectedArea ,TileStyleInfo info)
        {
            PaveStyle type;
            try
            {   
                type = (PaveStyle)Enum.Parse(typeof(PaveStyle), info.TileType);
            }
            catch
            {
                Sington<UIHelper>.Instance().LogMessage("类型出错！", HUD.MessageColor.Black); return false;
            }

            LayoutData layoutData = selectedArea.LayoutData;

            // Only these three pave styles set a layout style; any other type keeps the area's
            // current one.
            switch (type)
            {
                case PaveStyle.lianxuzhipu:
                    layoutData.LayoutWayStyle = LayoutWayStyle.e_Flat;
                    break;
                case PaveStyle.gongzipu:
                    layoutData.LayoutWayStyle = LayoutWayStyle.e_IShaper;
                    break;
                case PaveStyle.fengchepu:
                    layoutData.LayoutWayStyle = LayoutWayStyle.e_Flat;
                    break;
                default:
                    break;
            }
            TileZone tileZone = selectedArea.TileZone;
            if (tileZone != null)
            {
                // An area that already has a tile zone keeps its tile side height. This writes
                // into the caller's info.TileData before it is copied.
                info.TileData.SideData.Height = tileZone.TileData.SideData.Height;
            }
            selectedArea.TileData = info.TileData.Copy();
            List<MatData.MatInfo> matInfos = selectedArea.TileData.MatData.MatInfos;
            for (int i = 0; i < matInfos.Count; i++)
            {
                // Materials are applied by index, and entries whose Guid is shorter than 5
                // characters are skipped.
                if (matInfos[i].Guid.Length >= 5)
                {
                    selectedArea.ChangeTileMaterial(new EmMaterial(matInfos[i].Guid), i);
                }
            }
            return true;
        }


        /// <summary>
        /// Applies one style to every area of a waist line. XScale is forced to 1, and YScale is
        /// set to the waist line width when requested. Both are written into the caller's info. A
        /// failed area makes the result false, but the remaining areas are still processed.
        /// </summary>
        public bool CreateCustomModel(WallFaceWaistLine waistLine,TileStyleInfo info, bool bAutoAdjustYScale = false)
        {
            bool bRs = true;
            List<WallFaceArea> areas = waistLine.GetWaistLineAreas();
            float height = waistLine.GetWidth();
            info.TileData.XScale = 1;
            if (bAutoAdjustYScale)
            {
                info.TileData.YScale = height;
            }
            for (int i = 0; i < areas.Count; i++)
            {
                bRs &= CreateCustomModelByTileStyleInfo(areas[i], info);
            }
            return bRs;
        }


        /// <summary>
        /// The geometry is built only once. The material is replaced on every call with defaultGuid
        /// or the built-in id, and a copy is returned so callers never share the cached object.
        /// </summary>
        public TileStyleInfo GetDefaultTileStyleInfo(string defaultGuid = null)
        {
            if (defaultInfo == null)
            {
                defaultInfo = new TileStyleInfo();
                defaultInfo.TileType = "lianxuzhipu";
                TileData tileData = new TileData();
                tileData.XScale = 1;
                tileData.YScale = 1;
                ComposeData.SubComposeData sub00 = new ComposeData.SubComposeData();
                sub00.MatIdx = 0;
                // One unit square from (0,0) to (1,1) using material index 0.
                sub00.Vertices = new Vector2[]
                {
                    new Vector2(0,0),
                    new Vector2(0,1),
                    new Vector2(1,1),
                    new Vector2(1,0)
                };

                tileData.ComposeData = new ComposeData()
                {
                    SubDatas = new List<ComposeData.SubComposeData>()
                    {
                        sub00,
                    }
                };

                // Four gap edges trace the square's border: left, top, right, then bottom.
                GapData.SubGapData sub01 = new GapData.SubGapData()
                {
                    Start = new Vector2(0, 0),
                    End = new Vector2(0, 1),
                };
                GapData.SubGapData sub02 = new GapData.SubGapData()
                {
                    Start = new Vector2(0, 1),
                    End = new Vector2(1, 1),
                };
                GapData.SubGapData sub03 = new GapData.SubGapData()
                {
                    Start = new Vector2(1, 1),
                    End = new Vector2(1, 0),
                };
                GapData.SubGapData sub04 = new GapData.SubGapData()
                {
                    Start = new Vector2(1, 0),
                    End = new Vector2(0, 0),
                };

                tileData.GapData = new GapData()
                {
                    SubDatas = new List<GapData.SubGapData>()
                    {
                        sub01,
                        sub02,
                        sub03,
                        sub04,
                    }
                };

                tileData.SideData = new SideData();
                tileData.SideData.MatIdx = 0;
                // A side height of 0.001 makes the default tile almost flat.
                tileData.SideData.Height = 0.001f;

                tileData.TileParamsData.Type = defaultInfo.TileType;

                defaultInfo.TileData = tileData;
            }



            MatData matData = new MatData();
            MatData.MatInfo info = new MatData.MatInfo();
            info.Guid = (defaultGuid != null) ? defaultGuid : "A58F7261-F482-B76E-50F6-F2A5ACBECC62";
            matData.MatInfos = new List<MatData.MatInfo>()
            {
                info
            };
            defaultInfo.TileData.MatData = matData;


            return defaultInfo.Copy();
        }
    }
}
