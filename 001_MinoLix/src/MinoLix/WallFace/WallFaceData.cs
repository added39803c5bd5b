/*
 * Holds the geometry of one wall face: its blocks, holes, segment and the outline formed as the
 * union of the blocks, plus the owning room and its tiled area group. After the constructor,
 * HoleDatas must be assigned before InitAllPolygon builds the block, hole and outer polygons, and
 * InitAreaGroup attaches or creates the area group. WallFaceAreaMgr reads OuterPolygon, HoleDatas,
 * AreaGroup and Seg2D through InitWallFaceData. SetAreaGroupByCopy uses that manager to fit a
 * copied group onto this wall.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using PritaDex.OM.GPCWrapper;
using MinoLix.Game;

namespace MinoLix.WallFace
{
    public class WallFaceData
    {
        public List<WallFaceBlockData> BlockDatas;//墙面块
        public List<WallFaceHoleData> HoleDatas;//墙面孔洞
        public WallFaceAreaGroup AreaGroup;

        /// <summary>
        /// Block polygons are built relative to this segment's start point.
        /// </summary>
        public Segment2D Seg2D; 
        public float Height;
        public float Length;
        public Polygon OuterPolygon;
        public Game.HouseManager.Room OwnerRoom;

        /// <summary>
        /// HoleDatas is not set here. It must be assigned before InitAllPolygon or
        /// UpdateSkirtinglineHoleData runs.
        /// </summary>
        public WallFaceData(Game.HouseManager.Room room, List<WallFaceBlockData> datas, Segment2D seg)
        {
            OwnerRoom = room;
            BlockDatas = datas;
            Seg2D = seg;
            // Height is the tallest block's height, or 0 when there are no blocks.
            Height = GetMaxBlockHeight();
            Length = Seg2D.GetLength();
        }

        public void InitAreaGroup()
        {
            // Reuses the room's existing group for this segment when there is one. A new group
            // gets its own copy of the segment and is not added to the room here.
            AreaGroup = OwnerRoom.GetWallFaceAreaGroupBySegment2D(Seg2D);
            if (AreaGroup == null)
            {
                //初始化区域组
                AreaGroup = new WallFaceAreaGroup(OwnerRoom);
                AreaGroup.BaseSeg = Seg2D.Copy();
            }
        }
        
        public void InitAllPolygon()
        {
            for (int i = 0; i < BlockDatas.Count; i++)
            {
                BlockDatas[i].InitPolygon(Seg2D.m_vStart);
            }
            for (int i = 0; i < HoleDatas.Count; i++)
            {
                HoleDatas[i].InitPolygon(Seg2D);
            }
            // Runs after the block polygons are built, because the outline is their union.
            InitPolygon();
        }

        /// <summary>
        /// Keeps at most one skirting-line hole: it adds one when the room has skirting lines and
        /// none exists, and removes one otherwise.
        /// </summary>
        public void UpdateSkirtinglineHoleData()
        {
            if (OwnerRoom.HasSkirtingLines())
            {
                if (!HasSkirtinglineHoleData())
                {
                    WallFaceHoleData holeData = GetSkirtinglineHoleData();
                    holeData.InitPolygon(Seg2D);
                    HoleDatas.Add(holeData);
                }
            }
            else
            {
                RemoveSkirtinglineHoleData();
            }
        }

        WallFaceHoleData GetSkirtinglineHoleData()
        {
            float param_v = Sington<SkirtingLineOperation>.Instance().SkirtingLineSize.y;
            // The hole is built from the segment with the skirting-line size's y value and flagged
            // so it can be found and removed later.
            return new WallFaceHoleData(Seg2D, 0, param_v) { IsSkirtingLine = true };
        }

        bool HasSkirtinglineHoleData()
        {
            for (int i = 0; i < HoleDatas.Count; i++)
            {
                if (HoleDatas[i].IsSkirtingLine)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Removes only the first skirting-line hole it finds.
        /// </summary>
        void RemoveSkirtinglineHoleData()
        {
            int index = -1;
            for (int i = 0; i < HoleDatas.Count; i++)
            {
                if (HoleDatas[i].IsSkirtingLine)
                {
                    index = i; break;
                }
            }
            if (index >= 0)
            {
                HoleDatas.RemoveAt(index);
            }
        }

        void InitPolygon()
        {
            // Starts from an empty polygon, so with no blocks the outline stays empty.
            OuterPolygon = new Polygon();
            for (int i = 0; i < BlockDatas.Count; i++)
            {
                OuterPolygon = PritaDex.OM.GPCWrapper.GpcWrapper.Clip(GpcOperation.Union,
                    BlockDatas[i].Polygon, OuterPolygon);
            }
        }

        public float GetAcreage()
        {
            // Uses the bounding rectangle, so holes and gaps above shorter blocks are counted. A
            // wall of length 4 and height 2.8 gives 11.2.
            return Height * Length;
        }
        
        float GetMaxBlockHeight()
        {
            float retValue = 0;
            for (int i = 0; i < BlockDatas.Count; i++)
            {
                float height = BlockDatas[i].Height;
                if (height > retValue)
                {
                    retValue = height;
                }
            }
            return retValue;
        }
        
        public List<Vector2> GetOuterPoints()
        {
            // Returns the first outer contour of the wall outline.
            return OuterPolygon.GetContourNotHole(0).ToList();
        }

        public Vector2 GetCenter()
        {
            Vector2 center = Vector2.zero;
            if (Seg2D != null)
            {
                // Uses wall-local coordinates, with x along the wall and y negative downward.
                // Length 4 and height 2.8 give (2, -1.4).
                center = new Vector2(Length * 0.5f, -Height * 0.5f);
            }
            return center;
        }

        public void SetAreaGroupByCopy(WallFaceAreaGroup areaGroup)
        {
            // Points the manager at this wall before re-fitting the copy, because the manager's
            // clipping reads this object's outline and holes.
            Sington<WallFaceAreaMgr>.Instance().InitWallFaceData(this);
            Sington<WallFaceAreaMgr>.Instance().UpdateWallFaceAreaGroupByCopy(areaGroup);
            // The old group is deleted only when the copy replaces it; a copy that comes out
            // invalid leaves the wall's group and areas as they were.
            if (areaGroup.IsVaild)
            {
                AreaGroup.DeleteMe();
                AreaGroup = areaGroup;
                // The new group's tile objects are rebuilt and the group is registered with the
                // room only after it replaces the old one.
                AreaGroup.RebuildAllTileZoneObj();
                AreaGroup.SetOwner(OwnerRoom);
                OwnerRoom.AddWallFaceAreaGroup(AreaGroup);
            }
        }
    }

}
