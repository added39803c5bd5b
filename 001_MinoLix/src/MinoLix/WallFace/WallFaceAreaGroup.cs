/*
 * Gathers the tiled regions on one wall: waist lines, each with regions below it, and free
 * regions, all placed relative to a shared base segment. Queries return only entries that are
 * non-null and not deleted, and GetAllWallFaceArea lists waist-line regions before free regions.
 * Saving writes the segment, then waist lines under WaistLineRoot and free regions under AreaRoot.
 * Loading reads the segment first, so each rebuilt child gets its own copy of it. Copy reuses the
 * XML round trip to move the regions onto another segment, then stretches waist lines that spanned
 * the old wall.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MinoLix.DataMgr;
using MinoLix.Game.HouseManager;
using Room = MinoLix.Game.HouseManager.Room;

namespace MinoLix.WallFace
{
    /// <summary>
    /// 墙面背景
    /// </summary>
    public class WallFaceAreaGroup : LogicObject
    {
        // 内部区域列表
        private List<WallFaceArea> m_WallFaceAreas = new List<WallFaceArea>();
        /// <summary>
        /// Waist lines hold further regions, which are reached through GetWaistLineAreas.
        /// </summary>
        private List<WallFaceWaistLine> m_WallFaceWaistLines = new List<WallFaceWaistLine>();

        // 构造
        public WallFaceAreaGroup(Room room)
        {
            SetOwner(room);
        }

        public bool IsVaild
        {
            get
            {
                // True when at least one live waist line or region remains; deleted entries still
                // in the lists do not count.
                return GetWaistLineCount() > 0 || GetWallFaceAreaCount() > 0;
            }
        }

        /// <summary>
        /// 艺术墙是由线段分割组成，线段信息，目前控制起始点
        /// </summary>
        public Segment2D BaseSeg { get; set; }

        /// <summary>
        /// 获得所有
        /// </summary>
        /// <returns></returns>
        public List<WallFaceArea> GetAllWallFaceArea()
        {
            List<WallFaceArea> areas = new List<WallFaceArea>();
            areas.AddRange(GetWaistLineAreas());
            areas.AddRange(GetWallFaceAreas());
            return areas;
        }

        /// <summary>
        /// 请求重建所有WallFaceArea
        /// </summary>
        public void RebuildAllTileZoneObj()
        {
            List<WallFaceArea> areas = GetAllWallFaceArea();
            for(int i = 0; i < areas.Count; i++)
            {
                // Each area builds its mesh from a coroutine once its materials are ready; areas
                // without a zone start nothing.
                areas[i].RequestRebuildTileZoneObj();
            }
        }
        #region 区域
        /// <summary>
        /// 删除逻辑对象
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();
            // Children are deleted, not just dropped, so their tile zones are cleared as well.
            ClearAllWallFaceArea();
        }

        /// <summary>
        /// 清空所有内部区域
        /// </summary>
        public void ClearAllWallFaceArea()
        {
            for(int i = 0; i < m_WallFaceAreas.Count; i++)
            {
                // DeleteMe is called on every entry without checking IsDeleted, and each list is
                // then emptied.
                m_WallFaceAreas[i].DeleteMe();
            }
            m_WallFaceAreas.Clear();

            for (int i = 0; i < m_WallFaceWaistLines.Count; i++)
            {
                m_WallFaceWaistLines[i].DeleteMe();
            }
            m_WallFaceWaistLines.Clear();
        }

        /// <summary>
        /// 获取内部区域
        /// </summary>
        /// <returns></returns>
        public List<WallFaceArea> GetWallFaceAreas()
        {
            List<WallFaceArea> areas = new List<WallFaceArea>();
            foreach (var v in m_WallFaceAreas)
            {
                // A new list is built on each call, so callers can change it without affecting the
                // group.
                if (v != null && !v.IsDeleted())
                {
                    areas.Add(v);
                }
            }
            return areas;
        }

        /// <summary>
        /// 添加背景区域
        /// </summary>
        /// <param name="areas"></param>
        public void AddWallFaceArea(List<WallFaceArea> areas)
        {
            m_WallFaceAreas.AddRange(areas);
        }

        /// <summary>
        /// 添加背景区域
        /// </summary>
        /// <param name="area"></param>
        public void AddWallFaceArea(WallFaceArea area)
        {
            m_WallFaceAreas.Add(area);
        }

        /// <summary>
        /// 区域个数
        /// </summary>
        /// <returns></returns>
        public int GetWallFaceAreaCount()
        {
            // Counts only live regions, not the length of the raw list.
            return GetWallFaceAreas().Count;
        }
        #endregion //区域

        #region 腰线

        public void AddWaistLine(WallFaceWaistLine waistLine)
        {
            m_WallFaceWaistLines.Add(waistLine);
        }

        public void AddWaistLine(List<WallFaceWaistLine> waistLines)
        {
            m_WallFaceWaistLines.AddRange(waistLines);
        }

        /// <summary>
        /// 获取腰线
        /// </summary>
        /// <returns></returns>
        public List<WallFaceWaistLine> GetWaistLines()
        {
            List<WallFaceWaistLine> waistLines = new List<WallFaceWaistLine>();
            foreach(var v in m_WallFaceWaistLines)
            {
                if(v != null && !v.IsDeleted())
                {
                    waistLines.Add(v);
                }
            }
            return waistLines;
        }

        /// <summary>
        /// 获取腰线下方区域
        /// </summary>
        /// <returns></returns>
        public List<WallFaceArea> GetWaistLineAreas()
        {
            List<WallFaceArea> areas = new List<WallFaceArea>();
            List<WallFaceWaistLine> waistLines = GetWaistLines();
            foreach(var waistLine in waistLines)
            {
                if(waistLine != null && !waistLine.IsDeleted())
                {
                    // Each waist line supplies the regions below it; the group does not store
                    // those regions itself.
                    areas.AddRange(waistLine.GetWaistLineAreas());
                }
            }
            return areas;
        }

        public int GetWaistLineCount()
        {
            return GetWaistLines().Count;
        }
        #endregion // 腰线

        #region 序列化文件

        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlNode groupNode = doc.CreateNode(XmlNodeType.Element, "WallFaceAreaGroup", null);
            parent.AppendChild(groupNode);

            // The segment is written before the areas so that SerializeIn can read it first.
            SerializeOutSegment(doc, groupNode);
            SerializeOutAreaDatas(doc, groupNode);
        }

        public override bool SerializeIn(XmlDocument doc, XmlNode wallFaceAreaGroupNode)
        {
            SerializeInSegment(doc, wallFaceAreaGroupNode);
            SerializeInAreaDatas(doc, wallFaceAreaGroupNode);
            return true;
        }

        /// <summary>
        /// 序列化线段
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        private void SerializeOutSegment(XmlDocument doc, XmlNode parent)
        {
            XmlNode segNode = doc.CreateNode(XmlNodeType.Element, "Segment", null); //线段结点
            parent.AppendChild(segNode);

            // BaseSeg must be set before saving.
            XmlWrapper.CreateVector2Node(doc, segNode, "Start", BaseSeg.m_vStart);
            XmlWrapper.CreateVector2Node(doc, segNode, "End", BaseSeg.m_vEnd);
        }

        /// <summary>
        /// 序列化保存贴砖区数据
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        private void SerializeOutAreaDatas(XmlDocument doc, XmlNode parent)
        {
            XmlNode waistLineRoot = doc.CreateNode(XmlNodeType.Element, "WaistLineRoot", null); //腰线根结点
            parent.AppendChild(waistLineRoot);

            List<WallFaceWaistLine> waistLines = GetWaistLines();
            // Only live waist lines and regions are written.
            for (int i = 0; i < waistLines.Count; i++)
            {
                waistLines[i].SerializeOut(doc, waistLineRoot);
            }

            XmlNode areaRootNode = doc.CreateNode(XmlNodeType.Element, "AreaRoot", null); //根TileZone结点
            parent.AppendChild(areaRootNode);

            List<WallFaceArea> areas = GetWallFaceAreas();
            for (int i = 0; i < areas.Count; i++)
            {
                areas[i].SerializeOut(doc, areaRootNode);
            }
        }

        /// <summary>
        /// 反序列化线段
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        private void SerializeInSegment(XmlDocument doc, XmlNode parent)
        {
            XmlNode segNode = parent.SelectSingleNode("Segment");

            XmlNode startNode = segNode.SelectSingleNode("Start");
            XmlNode endNode = segNode.SelectSingleNode("End");
            UnityEngine.Vector2 s = UnityEngine.Vector2.zero;
            UnityEngine.Vector2 e = UnityEngine.Vector2.zero;
            XmlWrapper.GetVector2(startNode, out s);
            XmlWrapper.GetVector2(endNode, out e);
            BaseSeg = new Segment2D(s, e);
        }

        /// <summary>
        /// 反序列化贴砖区数据
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        private void SerializeInAreaDatas(XmlDocument doc, XmlNode parent)
        {
            // Deletes the current children first, so a load replaces them rather than adding to
            // them.
            ClearAllWallFaceArea();

            XmlNode waistLineRoot = parent.SelectSingleNode("WaistLineRoot");
            // WaistLineRoot and AreaRoot must both exist; an empty root simply yields no children.
            XmlNodeList waistLineNodeList = waistLineRoot.SelectNodes("WaistLine");
            for (int i = 0; i < waistLineNodeList.Count; i++)
            {
                // Each child gets its own copy of BaseSeg, so BaseSeg must be set before this
                // runs; SerializeIn and Copy both set it first.
                WallFaceWaistLine waistLine = new WallFaceWaistLine(BaseSeg.Copy());
                waistLine.SerializeIn(doc, waistLineNodeList[i]);

                AddWaistLine(waistLine);
            }

            XmlNode areaRootNode = parent.SelectSingleNode("AreaRoot");
            XmlNodeList areaNodeList = areaRootNode.SelectNodes("WallFaceArea");
            for (int i = 0; i < areaNodeList.Count; ++i)
            {
                WallFaceArea area = new WallFaceArea(BaseSeg.Copy());
                area.SerializeIn(doc, areaNodeList[i]);

                AddWallFaceArea(area);
            }
        }

        /// <summary>
        /// 序列化保存背景区域
        /// </summary>
        /// <param name="doc"></param>
        public void SerializeOutAreaDatas(XmlDocument doc)
        {
            XmlNode root = doc.CreateNode(XmlNodeType.Element, "Root", null);
            // XmlDocument accepts only one document element, so the passed document must not have
            // one yet.
            doc.AppendChild(root);
            SerializeOutAreaDatas(doc, root);
        }

        /// <summary>
        /// 反序列化背景区域
        /// </summary>
        /// <param name="doc"></param>
        public void SerializeInAreaDatas(XmlDocument doc)
        {
            // Expects the Root element written by the method above.
            XmlNode root = doc.SelectSingleNode("Root");
            SerializeInAreaDatas(doc, root);
        }

        public WallFaceAreaGroup Copy(Segment2D newSeg2d)
        {
            // The copy goes through XML: only the waist lines and regions are written, not the
            // segment, and the copy takes newSeg2d instead.
            XmlDocument doc = new XmlDocument();
            SerializeOutAreaDatas(doc);

            // Created with no owning room.
            WallFaceAreaGroup copyObj = new WallFaceAreaGroup(null);
            copyObj.BaseSeg = newSeg2d.Copy();
            copyObj.SerializeInAreaDatas(doc);
            // Passes the source wall's length so that full-length waist lines can be matched.
            copyObj.AdjustWaistlinesByCopyToNewWall(this.BaseSeg.GetLength());

            return copyObj;
        }

        //墙变长之后，重新调整腰线的大小
        private void AdjustWaistlinesByCopyToNewWall(float fOldSegLength)
        {
            float fNewSegLength = BaseSeg.GetLength();
            List<WallFaceWaistLine> aWaistlines = GetWaistLines();
            for (int i = 0; i < aWaistlines.Count; i++)
            {
                //只调整跟墙一样长的腰线
                WallFaceWaistLine pWaistline = aWaistlines[i];
                float fLength = pWaistline.GetLength();
                if (CGMath.IsZeroFloat(fLength - fOldSegLength, 0.01f))
                {
                    pWaistline.MoveOuterPolygonPointsOnXAxis(fLength, fNewSegLength);
                }
            }
        }
        #endregion // 序列化文件
    }
}
