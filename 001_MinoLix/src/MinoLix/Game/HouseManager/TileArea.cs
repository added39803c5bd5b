/*
 * Models one floor tile region of a room as an inner Area plus optional wave line strip areas,
 * with an outer outline polygon that covers both. Create registers a new tile with its room,
 * either as the main tile, which makes the AreaOperation singleton clip every tile of the room, or
 * as a sub tile with the next creation index. UpdatePolygon recomputes the outline after the inner
 * area or wave lines change, and flags the cached OperationLayer so the Layer getter rebuilds it
 * on its next read. SerializeIn and SerializeOut use the same Tile XML layout, and SerializeIn
 * needs the owning Room set first.
 */
namespace MinoLix.Game.HouseManager
{
    using MinoLix.FloorTile;
    using PritaDex.OM.GPCWrapper;
    using MinoLix.OM;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using UnityEngine;

    public class TileArea : LogicObject
    {
        /// <summary>
        /// The tile's own paved region; the private constructor, DeleteWaveLine and SerializeIn all
        /// replace this reference.
        /// </summary>
        private Area m_InnerArea = new Area();
        /// <summary>
        /// Outline of the whole tile: a copy of the inner polygon, or its union with every wave
        /// line area when wave lines exist.
        /// </summary>
        private Polygon m_OuterPoly;
        /// <summary>
        /// Layer built from OuterPoly and cached; it is only used while wave lines exist.
        /// </summary>
        private OperationLayer m_Layer;
        /// <summary>
        /// -1 marks the main tile; sub tiles get room maximum + 1, so later tiles get larger
        /// values.
        /// </summary>
        private int m_CreareIndex = -1;
        private WaveLines m_WaveLine = new WaveLines();
        private PaveStyle m_PaveStyle;
        /// <summary>
        /// Set whenever OuterPoly changes with wave lines present; the Layer getter clears it once
        /// it has rebuilt m_Layer.
        /// </summary>
        private bool m_bUpdateLayer;

        public TileArea()
        {
        }

        private TileArea(Area InnerArea)
        {
            this.m_InnerArea = InnerArea;
            // The outline starts equal to the inner area because a new tile has no wave lines yet.
            this.m_OuterPoly = this.m_InnerArea.GetInnerPolygon();
        }

        public static TileArea Create(Room room, Area innerArea, bool isMain = false)
        {
            if (innerArea == null)
            {
                // Callers get null and no room is changed.
                return null;
            }
            TileArea area = new TileArea(innerArea);
            // The inner area points back to its tile before the tile is attached to the room.
            innerArea.SetOwner(area);
            if (isMain)
            {
                room.MainTile = area;
                // The main tile keeps -1, so it sits below every sub tile created after it.
                room.MainTile.CreateIndex = -1;
                List<TileArea> allTile = room.GetAllTile();
                for (int i = 0; i < allTile.Count; i++)
                {
                    // Every tile in the room is clipped again, presumably against the new main
                    // tile.
                    Sington<AreaOpe.AreaOperation>.Instance().ClipAreas(room, allTile[i], false);
                }
            }
            else
            {
                int maxCreateIndex = room.GetMaxCreateIndex();
                // Example: tiles with indices 0 and 3 give this tile index 4.
                area.CreateIndex = maxCreateIndex + 1;
                room.AddSubTile(area);
            }
            // Both branches set the room as owner, which SerializeIn and other GetOwner<Room>
            // callers depend on.
            area.SetOwner(room);
            return area;
        }

        public void DeleteWaveLine()
        {
            if (this.WaveLines.Exist)
            {
                // The wave line areas go first, but OuterPoly still holds their union with the
                // inner area because UpdatePolygon has not run yet; reading it next lets the inner
                // area grow to that full outline.
                this.WaveLines.DeleteMe();
                List<Vector2> list = Enumerable.ToList<Vector2>(this.OuterPoly.GetContourNotHole(0));
                // Points closer than 0.0001 to a straight run are merged so the new area has no
                // redundant vertices.
                list = CGMath.MergeCollinearPoints(list, 0.0001f);
                if (list.Count > 0)
                {
                    // The ring is closed by repeating the first vertex, as the other
                    // OperationLayer builders here also do.
                    list.Add(list[0]);
                    this.m_InnerArea.AreaLayer = new OperationLayer();
                    this.m_InnerArea.AreaLayer.PointTolerance = 0f;
                    this.m_InnerArea.AreaLayer.AddPolygon(list, 0f, false);
                    Sington<AreaOpe.AreaOperation>.Instance().CurOperationArea = this.m_InnerArea;
                    // The current layer gets a copy, so the operation can change it without
                    // touching the inner area's layer.
                    Sington<AreaOpe.AreaOperation>.Instance().CurrentLayer = new OperationLayer(this.m_InnerArea.AreaLayer);
                    // OnFinishDrawArea returns the redrawn area, which replaces the old inner
                    // area.
                    this.m_InnerArea = Sington<AreaOpe.AreaOperation>.Instance().OnFinishDrawArea(false);
                    // With no wave lines left, this sets OuterPoly to a copy of the new inner
                    // polygon.
                    this.UpdatePolygon();
                }
            }
        }

        public override void DeleteMe()
        {
            base.DeleteMe();
            this.m_InnerArea.DeleteMe();
            this.WaveLines.DeleteMe();
        }

        public List<Area> GetAllAreas()
        {
            List<Area> collection = new List<Area>();
            if (this.m_InnerArea != null)
            {
                // The inner area always comes first, followed by the wave line areas in stored
                // order.
                collection.Add(this.m_InnerArea);
            }
            if (this.WaveLines.Exist)
            {
                collection.AddRange(this.WaveLines.GetAreas());
            }
            return collection;
        }

        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            XmlNode node = parent.SelectSingleNode("Tile");
            if (node != null)
            {
                XmlNode node2 = node.SelectSingleNode("TileInfo");
                if (node2 != null)
                {
                    // PaveStyle must be an enum member name; Enum.Parse throws on any other
                    // non-empty text.
                    string nodeValue = DataMgr.XmlWrapper.GetNodeValue(node2, "PaveStyle");
                    if (string.IsNullOrEmpty(nodeValue))
                    {
                        Debug.LogWarning("[Area.SerializeIn] Invalid PaveStyle!");
                    }
                    else
                    {
                        this.PaveStyle = (PaveStyle)Enum.Parse(typeof(PaveStyle), nodeValue);
                    }
                }
                XmlNode node3 = node.SelectSingleNode("InnerArea");
                if (node3 != null)
                {
                    Area area = new Area();
                    // The inner area reads its own data from the InnerArea node, the mirror of
                    // SerializeOut.
                    area.SerializeIn(doc, node3);
                    this.m_InnerArea = area;
                    this.m_InnerArea.SetOwner(this);
                    // The area's pack guid is used to rebuild its custom model; with no matching
                    // pack the area is kept as read.
                    TileSpace.TileDataPack tileDataPack = Sington<TileSpace.TileDataManager>.Instance().GetTileDataPack(area.TileDataPackGuid);
                    if (tileDataPack != null)
                    {
                        Sington<AreaOpe.AreaOperation>.Instance().CreateCustomModel(area, tileDataPack);
                    }
                }
                // The owner must already be a Room: its maximum creation index is read below.
                Room owner = base.GetOwner<Room>();
                int num = 0;
                if (!DataMgr.XmlWrapper.GetInt(node, "CreateIndex", out num))
                {
                    Debug.LogWarning("[Area.SerializeIn] Invalid CreateIndex!");
                }
                // A missing or stale index is raised past every tile already in the room. Example:
                // stored 2 with room maximum 5 becomes 6; a missing index reads as 0 and also
                // becomes 6.
                int num2 = owner.GetMaxCreateIndex() + 1;
                if (num < num2)
                {
                    num = num2;
                }
                this.CreateIndex = num;
                XmlNode waveRoot = node.SelectSingleNode("WaveLines");
                if ((waveRoot != null) && !this.WaveLines.SerializeIn(doc, waveRoot, this.m_InnerArea))
                {
                    // Failure means the wave lines name a tile data pack that cannot be found, so
                    // the tile loads without wave lines.
                    this.WaveLines.DeleteMe();
                }
            }
            // Runs even when no Tile node was found, so OuterPoly always matches whatever was
            // loaded.
            this.UpdatePolygon();
            // Every path returns false.
            return false;
        }

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            // Writes Tile with children TileInfo/PaveStyle, InnerArea, CreateIndex and WaveLines;
            // SerializeIn reads the same names.
            XmlNode newChild = doc.CreateNode(XmlNodeType.Element, "Tile", null);
            parent.AppendChild(newChild);
            XmlNode node2 = doc.CreateNode(XmlNodeType.Element, "TileInfo", null);
            DataMgr.XmlWrapper.CreateNode(doc, node2, "PaveStyle", this.PaveStyle.ToString());
            newChild.AppendChild(node2);
            XmlNode node3 = doc.CreateNode(XmlNodeType.Element, "InnerArea", null);
            this.m_InnerArea.SerializeOut(doc, node3);
            newChild.AppendChild(node3);
            DataMgr.XmlWrapper.CreateNode(doc, newChild, "CreateIndex", this.CreateIndex.ToString());
            XmlNode node4 = doc.CreateNode(XmlNodeType.Element, "WaveLines", null);
            // The WaveLines node is written even when there are no wave lines; it then holds only
            // the pave style and tile data entries.
            this.WaveLines.SerializeOut(doc, node4);
            newChild.AppendChild(node4);
        }

        public void UpdatePolygon()
        {
            Polygon polygon = new Polygon();
            if (this.m_InnerArea != null)
            {
                // With no inner area the outline starts as an empty polygon.
                polygon = this.m_InnerArea.GetInnerPolygon();
            }
            if (!this.WaveLines.Exist)
            {
                // A copy, so later edits to OuterPoly do not change the inner area's polygon; the
                // layer flag is left alone because Layer does not cache in this case.
                this.OuterPoly = polygon.Copy();
            }
            else
            {
                List<Area> areas = this.WaveLines.GetAreas();
                for (int i = 0; i < areas.Count; i++)
                {
                    // Each wave line area is added by a GPC union, so the result covers the inner
                    // area and every strip.
                    polygon = polygon.Clip(GpcOperation.Union, areas[i].GetInnerPolygon());
                }
                List<Vector2> list2 = Enumerable.ToList<Vector2>(polygon.GetContourNotHole(0));
                list2 = CGMath.MergeCollinearPoints(list2, 0.0001f);
                // The merged contour is made clockwise before it replaces contour 0 of the union.
                if (!CGMath.IsPolygonInClockOrder(list2))
                {
                    list2.Reverse();
                }
                VertexList list3 = new VertexList(list2.ToArray());
                polygon.Contour[0] = list3;
                this.OuterPoly = polygon;
                // The cached Layer is now stale and is rebuilt on its next read.
                this.m_bUpdateLayer = true;
            }
        }

        /// <summary>
        /// Replaces the outline with one clockwise contour taken from the ring. It marks the
        /// layer stale.
        /// </summary>
        public void UpdatePolygon(Ring ring)
        {
            List<Vector2> polyon = ring.GetPolyon(false);
            if (!CGMath.IsPolygonInClockOrder(polyon))
            {
                polyon.Reverse();
            }
            Vector2[] vertices = polyon.ToArray();
            // The new outline has one contour and no holes.
            this.OuterPoly = new Polygon();
            this.OuterPoly.AddContour(new VertexList(vertices), false);
            this.m_bUpdateLayer = true;
        }

        public OperationLayer Layer
        {
            get
            {
                if (!this.WaveLines.Exist)
                {
                    // Without wave lines each read returns a new copy of the inner area's layer,
                    // so callers can change it freely.
                    return new OperationLayer(this.InnerArea.AreaLayer);
                }
                if ((this.m_Layer == null) || this.m_bUpdateLayer)
                {
                    this.m_Layer = new OperationLayer();
                    List<Vector2> list = Enumerable.ToList<Vector2>(this.OuterPoly.GetContour(0));
                    // Closes the ring by repeating the first vertex.
                    list.Add(new Vector2(list[0].x, list[0].y));
                    this.m_Layer.PointTolerance = 0f;
                    this.m_Layer.AddPolygon(list, 0f, false);
                    this.m_bUpdateLayer = false;
                }
                return this.m_Layer;
            }
        }

        public Area InnerArea
        {
            get
            {
                return this.m_InnerArea;
            }
        }

        public int CreateIndex
        {
            get
            {
                return this.m_CreareIndex;
            }
            set
            {
                this.m_CreareIndex = value;
            }
        }

        public WaveLines WaveLines
        {
            get
            {
                return this.m_WaveLine;
            }
            set
            {
                this.m_WaveLine = value;
            }
        }

        public Polygon OuterPoly
        {
            get
            {
                return this.m_OuterPoly;
            }
            set
            {
                this.m_OuterPoly = value;
            }
        }

        public PaveStyle PaveStyle
        {
            get
            {
                return this.m_PaveStyle;
            }
            set
            {
                this.m_PaveStyle = value;
            }
        }
    }
}
