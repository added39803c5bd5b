using System.Collections.Generic;
using MinoLix.Game.HouseManager;
using PritaDex.OM.GPCWrapper;
using UnityEngine;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// Lays tiles over tile zones. A zone is made with CreateTileZone (which also makes it the
    /// current zone) or chosen with SetTileZone; RebuildTileZoneStructure lays the current zone's
    /// tiles and RebuildTileZoneU3DObj builds their meshes.
    /// </summary>
    public class TileMgr : Sington<TileMgr>
    {
        private TileZone m_curTileZone;

        /// <summary>
        /// A zone over the outline points, laid with tileData after layoutData (a new default
        /// layout when null). The zone becomes the current one; it holds no tiles yet.
        /// </summary>
        public TileZone CreateTileZone(List<Vector2> points, TileData tileData, LayoutData layoutData)
        {
            TileZone zone = new TileZone();
            zone.Points = points;
            zone.TileData = tileData;
            zone.LayoutData = layoutData ?? new LayoutData();
            m_curTileZone = zone;
            return zone;
        }

        /// <summary>
        /// Makes zone the current one (null leaves no current zone).
        /// </summary>
        public void SetTileZone(TileZone zone)
        {
            m_curTileZone = zone;
        }

        /// <summary>
        /// Lays the tiles of the current zone again: the pattern of its layout (rows shifted by
        /// half a tile for e_IShaper, by a third more each row for e_369), rotated by the layout
        /// angle, aligned to the zone's bounding box by the layout alignment and shifted by its
        /// offset. Each tile is clipped with clipPolygon by op (the zone outline when
        /// clipPolygon is null), then with each polygon of the layout's DicClipPolygon by its
        /// operation; tiles left empty are dropped. Old tiles are deleted first. Nothing happens
        /// without a current zone, and no tiles are laid for a tile size that is not positive or
        /// an outline of fewer than three points.
        /// </summary>
        public void RebuildTileZoneStructure(List<Vector2> clipPolygon = null, GpcOperation op = GpcOperation.Intersection)
        {
            TileZone zone = m_curTileZone;
            if (zone == null)
            {
                return;
            }

            for (int i = 0; i < zone.Tiles.Count; i++)
            {
                zone.Tiles[i].DeleteMe();
            }
            zone.Tiles.Clear();

            TileData data = zone.TileData;
            LayoutData layout = zone.LayoutData ?? new LayoutData();
            if (data == null || zone.Points == null || zone.Points.Count < 3 || data.XScale <= 0 || data.YScale <= 0)
            {
                return;
            }

            List<Vector2> outline = clipPolygon ?? zone.Points;
            float w = data.XScale;
            float h = data.YScale;
            float fAngle = layout.RotationAngle;

            // The pattern is laid in axes turned by the layout angle.
            List<Vector2> framePoints = CGMath.RotateVectors(zone.Points, Vector2.zero, -fAngle);
            Vector2 vMin = framePoints[0];
            Vector2 vMax = framePoints[0];
            for (int i = 1; i < framePoints.Count; i++)
            {
                vMin = new Vector2(Mathf.Min(vMin.x, framePoints[i].x), Mathf.Min(vMin.y, framePoints[i].y));
                vMax = new Vector2(Mathf.Max(vMax.x, framePoints[i].x), Mathf.Max(vMax.y, framePoints[i].y));
            }

            Vector2 vAlign = GetAlignmentFactor(layout.Alignment);
            Vector2 vAnchor = new Vector2(Mathf.Lerp(vMin.x, vMax.x, vAlign.x), Mathf.Lerp(vMin.y, vMax.y, vAlign.y));
            Vector2 vOrigin = vAnchor - new Vector2(vAlign.x * w, vAlign.y * h) + layout.Offset;

            int nRowStart = (int)System.Math.Floor((vMin.y - vOrigin.y) / h);
            int nRowEnd = Mathf.CeilToInt((vMax.y - vOrigin.y) / h);
            for (int r = nRowStart; r < nRowEnd; r++)
            {
                float fShift = GetRowShift(layout.LayoutWayStyle, r, w);
                int nColStart = (int)System.Math.Floor((vMin.x - vOrigin.x - fShift) / w);
                int nColEnd = Mathf.CeilToInt((vMax.x - vOrigin.x - fShift) / w);
                for (int c = nColStart; c < nColEnd; c++)
                {
                    Vector2 vCenter = vOrigin + new Vector2(c * w + fShift + w / 2, r * h + h / 2);
                    vCenter = CGMath.RotateVectors(new List<Vector2> { vCenter }, Vector2.zero, fAngle)[0];

                    Tile tile = CreateTile(data, w, h);
                    tile.Rotate(fAngle);
                    tile.SetPosition(vCenter);
                    if (!ClipTile(tile, outline, op, layout.DicClipPolygon))
                    {
                        tile.DeleteMe();
                        continue;
                    }

                    SetTileUVs(tile, w, h, fAngle);
                    zone.Tiles.Add(tile);
                }
            }
        }

        /// <summary>
        /// Builds the meshes of the current zone's tiles under a new zone object (replacing the
        /// old one), raised by the tile thickness. For a floor area (owner an Area) the object
        /// also stands at its floor's start height; a wall area turns the object onto its wall
        /// itself afterwards. Each material slot gets its material object first; the pieces take
        /// what is loaded.
        /// </summary>
        public void RebuildTileZoneU3DObj(object owner)
        {
            TileZone zone = m_curTileZone;
            if (zone == null)
            {
                return;
            }

            if (zone.U3DObject != null)
            {
                GameObject.DestroyImmediate(zone.U3DObject);
            }

            TileData data = zone.TileData;
            data.MatData.GetMaterials();
            GameObject root = new GameObject("TileZone");
            for (int i = 0; i < zone.Tiles.Count; i++)
            {
                GameObject obj = zone.Tiles[i].Build3D(null);
                obj.transform.SetParent(root.transform);
            }
            Area area = owner as Area;
            Floor floor = area != null ? area.GetOwner<Floor>() : null;
            float fBase = floor != null ? floor.GetStartHeight() : 0;
            root.transform.position = new Vector3(0, fBase + (data.SideData != null ? data.SideData.Height : 0), 0);
            zone.U3DObject = root;
        }

        /// <summary>
        /// One tile of size w by h in its own coordinates (0..w, 0..h, centre at the middle): a
        /// piece per compose entry and a gap strip of the gap width along each gap edge.
        /// </summary>
        private Tile CreateTile(TileData data, float w, float h)
        {
            Tile tile = new Tile();
            tile.V2Center = new Vector2(w / 2, h / 2);
            tile.MatData = data.MatData;
            tile.TileComposes = new List<TileCompose>();
            tile.TileGaps = new List<TileGap>();

            if (data.ComposeData != null)
            {
                for (int i = 0; i < data.ComposeData.SubDatas.Count; i++)
                {
                    ComposeData.SubComposeData sub = data.ComposeData.SubDatas[i];
                    if (sub.Vertices == null || sub.Vertices.Length < 3)
                    {
                        continue;
                    }

                    Vector2[] points = new Vector2[sub.Vertices.Length];
                    for (int k = 0; k < points.Length; k++)
                    {
                        points[k] = new Vector2(sub.Vertices[k].x * w, sub.Vertices[k].y * h);
                    }
                    Polygon poly = new Polygon();
                    poly.AddContour(new VertexList(points), false);

                    TileCompose compose = new TileCompose();
                    compose.MatIdx = sub.MatIdx;
                    compose.RawData = sub;
                    compose.LocalPoly = poly;
                    tile.TileComposes.Add(compose);
                }
            }

            if (data.GapData != null)
            {
                tile.GapColor = data.GapData.Color;
                float fHalf = data.GapData.Width / 2;
                for (int i = 0; fHalf > 0 && i < data.GapData.SubDatas.Count; i++)
                {
                    Vector2 vStart = Vector2.Scale(data.GapData.SubDatas[i].Start, new Vector2(w, h));
                    Vector2 vEnd = Vector2.Scale(data.GapData.SubDatas[i].End, new Vector2(w, h));
                    Vector2 vDir = vEnd - vStart;
                    if (vDir.sqrMagnitude <= 0)
                    {
                        continue;
                    }
                    Vector2 vSide = new Vector2(-vDir.y, vDir.x).normalized * fHalf;

                    TileGap gap = new TileGap();
                    gap.LocalVertexs = new List<Vector2> { vStart + vSide, vEnd + vSide, vEnd - vSide, vStart - vSide };
                    tile.TileGaps.Add(gap);
                }
            }
            return tile;
        }

        /// <summary>
        /// Clips the tile with the outline and then each extra polygon; false when nothing of it
        /// is left.
        /// </summary>
        private bool ClipTile(Tile tile, List<Vector2> outline, GpcOperation op, Dictionary<Polygon, GpcOperation> dicClip)
        {
            if (!tile.ClipInPolygon(outline, op))
            {
                return false;
            }

            if (dicClip == null)
            {
                return true;
            }

            foreach (KeyValuePair<Polygon, GpcOperation> kvp in dicClip)
            {
                for (int i = 0; i < kvp.Key.NofContours; i++)
                {
                    if (kvp.Key.ContourIsHole[i])
                    {
                        continue;
                    }
                    if (!tile.ClipInPolygon(new List<Vector2>(kvp.Key.GetContour(i)), kvp.Value))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Gives each piece the texture coordinates of its mesh points (UV) and of its drawing
        /// strips (TwoDUVs): the point's place in the unturned tile, 0..1 on both axes.
        /// </summary>
        private void SetTileUVs(Tile tile, float w, float h, float fAngle)
        {
            for (int i = 0; i < tile.TileComposes.Count; i++)
            {
                TileCompose compose = tile.TileComposes[i];

                List<Vector2> meshPoints = TileFactory.GetStripPoints(compose.LocalPoly);
                compose.UV = ToUVs(meshPoints, tile.V2Center, w, h, fAngle);

                // Drawing strips are in painter coordinates (y flipped) of the world polygon.
                Tristrip tristrip = compose.GetDrawData();
                Vector2[][] uvs = new Vector2[tristrip.NofStrips][];
                for (int k = 0; k < tristrip.NofStrips; k++)
                {
                    List<Vector2> local = new List<Vector2>();
                    Vector2[] strip = tristrip.Strip[k].ToPoints();
                    for (int j = 0; j < strip.Length; j++)
                    {
                        local.Add(new Vector2(strip[j].x, -strip[j].y) - compose.L2WOffset);
                    }
                    uvs[k] = ToUVs(local, tile.V2Center, w, h, fAngle);
                }
                compose.TwoDUVs = uvs;
            }
        }

        private static Vector2[] ToUVs(List<Vector2> localPoints, Vector2 vCenter, float w, float h, float fAngle)
        {
            List<Vector2> unturned = CGMath.RotateVectors(localPoints, vCenter, -fAngle);
            Vector2[] uvs = new Vector2[unturned.Count];
            for (int i = 0; i < unturned.Count; i++)
            {
                uvs[i] = new Vector2(unturned[i].x / w, unturned[i].y / h);
            }
            return uvs;
        }

        /// <summary>
        /// Where the alignment puts the first full tile, as fractions of the box: x 0 left, 1
        /// right; y 0 bottom, 1 top. An unknown value counts as Center.
        /// </summary>
        private static Vector2 GetAlignmentFactor(AreaAlignment alignment)
        {
            switch (alignment)
            {
                case AreaAlignment.UpLeft:
                    return new Vector2(0, 1);
                case AreaAlignment.Up:
                    return new Vector2(0.5f, 1);
                case AreaAlignment.UpRight:
                    return new Vector2(1, 1);
                case AreaAlignment.Left:
                    return new Vector2(0, 0.5f);
                case AreaAlignment.Right:
                    return new Vector2(1, 0.5f);
                case AreaAlignment.DownLeft:
                    return new Vector2(0, 0);
                case AreaAlignment.Down:
                    return new Vector2(0.5f, 0);
                case AreaAlignment.DownRight:
                    return new Vector2(1, 0);
                default:
                    return new Vector2(0.5f, 0.5f);
            }
        }

        /// <summary>
        /// How far row r of the pattern is shifted along the rows.
        /// </summary>
        private static float GetRowShift(LayoutWayStyle style, int r, float w)
        {
            switch (style)
            {
                case LayoutWayStyle.e_IShaper:
                    return ((r % 2 + 2) % 2) * w / 2;
                case LayoutWayStyle.e_369:
                    return ((r % 3 + 3) % 3) * w / 3;
                default:
                    return 0;
            }
        }
    }
}
