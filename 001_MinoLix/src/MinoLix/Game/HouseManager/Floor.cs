using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MinoLix.DataMgr;
using MinoLix.DescribeMgr;
using MinoLix.Draw2D;
using MinoLix.Game.CombineGame;
using MinoLix.Game.WinDoor;
using MinoLix.OM;
using PritaDex.Utility;
using UnityEngine;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// One storey of the house. It owns the operation layer the plan is drawn in, builds its walls
    /// from the layer's segments and its rooms from the layer's closed rings, and holds the
    /// objects placed on it (doors and windows, wall holes, rails, pillars, flues, furniture,
    /// groups, lights, cupboard items). Its height and start height place it in the house.
    /// </summary>
    public class Floor : LogicObject
    {
        /// <summary>
        /// A convex piece of a curved wall's outline, as ResolveCurverWall hands it out.
        /// </summary>
        public class WallFacePolygonData
        {
            public List<Vector2> m_Polygon = new List<Vector2>();
        }

        protected OperationLayer m_OpLayer;
        protected float m_fStartHeight = 0f;
        protected float m_fHeight = DefaultProperty.MIN_FLOOR_HEIGHT;

        protected List<Wall> m_lstWalls = new List<Wall>();
        protected List<Room> m_lstRooms = new List<Room>();
        protected List<Room> m_lstWillDeleteRooms = new List<Room>();
        protected List<WinDoorBase> m_lstWinDoors = new List<WinDoorBase>();
        protected List<WallHole> m_lstWallHoles = new List<WallHole>();
        protected List<Rail> m_lstRails = new List<Rail>();
        protected List<Pillar> m_lstPillars = new List<Pillar>();
        protected List<Flue> m_lstFlues = new List<Flue>();
        protected List<Furniture> m_lstFurnitures = new List<Furniture>();
        protected List<CupboardItem> m_lstCupboardItems = new List<CupboardItem>();
        protected List<Main.Group> m_lstGroups = new List<Main.Group>();
        protected List<ObjectGroup> m_lstObjectGroups = new List<ObjectGroup>();
        protected List<ObjectGroup> m_lstLightsObjectGroups = new List<ObjectGroup>();
        protected List<EmLight> m_lstLights = new List<EmLight>();

        protected string m_strBackgroundImgPath = "";
        protected Texture2D m_texBackground = null;
        protected float m_fBgPixelPerMeter = DefaultProperty.PIXEL_PER_METER;

        private LightGroupMgr m_HSLightGroupMgr = new LightGroupMgr();
        private LightAppliedType m_eLightAppliedType = LightAppliedType.None;
        private CombineGameObjectMgr m_CombinGameObjMgr = new CombineGameObjectMgr();
        private TurnOverType m_eTurnOverType = TurnOverType.None;

        /// <summary>
        /// The material of the floor's skirting lines; null until one is chosen.
        /// </summary>
        public EmMaterial SkirtingLineMat { get; set; }

        public LightGroupMgr CurrentHSLightGroupMgr
        {
            get { return m_HSLightGroupMgr; }
        }

        public LightAppliedType CurrentLightAppliedType
        {
            get { return m_eLightAppliedType; }
            set { m_eLightAppliedType = value; }
        }

        public CombineGameObjectMgr CombinGameObjMgr
        {
            get { return m_CombinGameObjMgr; }
        }

        /// <summary>
        /// The last flip TurnOver applied (None before any); undo and redo put back the one they
        /// recorded.
        /// </summary>
        public TurnOverType TurnOverType
        {
            get { return m_eTurnOverType; }
            set { m_eTurnOverType = value; }
        }

        /// <summary>
        /// An empty floor with a new operation layer of the plan's default wall thickness.
        /// </summary>
        public Floor()
        {
            m_OpLayer = new OperationLayer();
            m_OpLayer.SetDefaultExtent(DefaultProperty.WALL_THICKNESS);
        }

        /// <summary>
        /// A floor drawn on a deep copy of layer (the plan of another floor), with its walls and
        /// rooms built from it.
        /// </summary>
        public Floor(OperationLayer layer)
        {
            m_OpLayer = OperationLayer.DeepCopyTo(layer);
            m_OpLayer.PostChanged(null);
            UpdateRegions();
            UpdateRoomRegion(true);
        }

        /// <summary>
        /// The layer the plan is drawn in; undo and redo put in a copy of a recorded one, after
        /// which the walls and rooms are rebuilt from it.
        /// </summary>
        public OperationLayer OpLayer
        {
            get { return m_OpLayer; }
            set { m_OpLayer = value; }
        }

        #region height and bounds
        public float GetStartHeight()
        {
            return m_fStartHeight;
        }

        public void SetStartHeight(float fStartHeight)
        {
            m_fStartHeight = fStartHeight;
        }

        public float GetHeight()
        {
            return m_fHeight;
        }

        /// <summary>
        /// Sets the storey height; walls that follow the floor height (not special ones) take it.
        /// </summary>
        public void SetHeight(float fHeight)
        {
            m_fHeight = fHeight;
            for (int i = 0; i < m_lstWalls.Count; i++)
            {
                if (!m_lstWalls[i].IsSpecial())
                {
                    m_lstWalls[i].SetFloorHeight();
                }
            }
            Sington<House>.Instance().MarkRecreate();
        }

        /// <summary>
        /// The box round every vertex of the plan; an empty rect for an empty plan.
        /// </summary>
        public Rect GetBound()
        {
            List<Vector2> arrPoints = m_OpLayer.GetLayerVertexList().ConvertAll(v => v.GetVector());
            if (arrPoints.Count == 0)
            {
                return new Rect();
            }
            return CGMath.GetBoxRect(arrPoints);
        }

        /// <summary>
        /// The box of the room with the largest area, or GetBound when there is no room.
        /// </summary>
        public Rect GetBiggestBound()
        {
            Room biggest = null;
            for (int i = 0; i < m_lstRooms.Count; i++)
            {
                if (biggest == null || m_lstRooms[i].GetRealtimeAcreage() > biggest.GetRealtimeAcreage())
                {
                    biggest = m_lstRooms[i];
                }
            }
            return biggest != null ? biggest.GetInnerBox() : GetBound();
        }

        /// <summary>
        /// The middle of the plan's box, at the floor's start height.
        /// </summary>
        public Vector3 GetCenter()
        {
            return CGMath.Vector2ToVector3(GetBound().center, m_fStartHeight);
        }

        /// <summary>
        /// Sum of the rooms' areas: as they stand now when bRealtime, else as last computed.
        /// </summary>
        public float GetAcreage(bool bRealtime)
        {
            float fAcreage = 0f;
            for (int i = 0; i < m_lstRooms.Count; i++)
            {
                fAcreage += bRealtime ? m_lstRooms[i].GetRealtimeAcreage() : m_lstRooms[i].GetAcreage();
            }
            return fAcreage;
        }

        /// <summary>
        /// No wall has been drawn.
        /// </summary>
        public bool IsEmpty()
        {
            return m_OpLayer.GetLayerSegmentList().Count == 0;
        }

        public bool IsRoomsEmpty()
        {
            return m_lstRooms.Count == 0;
        }
        #endregion

        #region walls and rooms
        public List<Wall> GetWalls()
        {
            return new List<Wall>(m_lstWalls);
        }

        /// <summary>
        /// The wall built on seg, or null.
        /// </summary>
        public Wall GetWall(Segment seg)
        {
            return m_lstWalls.Find(wall => wall.GetSegment() == seg);
        }

        public void AddWall(Wall wall)
        {
            m_lstWalls.ListAddUnique(wall);
        }

        public void DeleteWall(Wall wall)
        {
            if (m_lstWalls.Remove(wall))
            {
                wall.DeleteMe();
            }
        }

        public List<Room> GetRooms()
        {
            return new List<Room>(m_lstRooms);
        }

        public int GetRoomsCount()
        {
            return m_lstRooms.Count;
        }

        public void AddRoom(Room room)
        {
            m_lstRooms.ListAddUnique(room);
        }

        /// <summary>
        /// Takes room off the floor and deletes it (the room queues itself for destruction).
        /// </summary>
        public void DeleteRoom(Room room)
        {
            if (m_lstRooms.Remove(room))
            {
                room.DeleteMe();
            }
        }

        /// <summary>
        /// Takes room off the floor without deleting it.
        /// </summary>
        public void RemoveRoom(Room room)
        {
            m_lstRooms.Remove(room);
        }

        public void AddWillDeleteRoom(Room room)
        {
            m_lstWillDeleteRooms.ListAddUnique(room);
        }

        public void RemoveWillDeleteRoom(Room room)
        {
            m_lstWillDeleteRooms.Remove(room);
        }

        /// <summary>
        /// Destroys for good the rooms deleted since the last call.
        /// </summary>
        public void DestroyWillDeleteRooms()
        {
            List<Room> rooms = new List<Room>(m_lstWillDeleteRooms);
            m_lstWillDeleteRooms.Clear();
            for (int i = 0; i < rooms.Count; i++)
            {
                rooms[i].ForceDestroy();
            }
        }

        /// <summary>
        /// Called when an operation on the layer ends: the walls and rooms follow the layer and
        /// the 3D house is rebuilt.
        /// </summary>
        public void OnFinishDraw(OperationLayer layer)
        {
            UpdateRegions();
            UpdateRoomRegion(false);
            Sington<House>.Instance().MarkRecreate();
            Sington<House>.Instance().MarkDirty();
        }

        /// <summary>
        /// Called while a wall or corner is dragged: walls whose segment moved follow it at once.
        /// </summary>
        public void OnDragWallAndPoint(OperationLayer layer)
        {
            UpdateRegions();
        }

        /// <summary>
        /// Makes the walls follow the layer's segments: a segment with no wall gets a new one, a
        /// wall whose segment changed is rebuilt, and its 2D length label (if it has one) is
        /// measured again, on its inner line too; a wall whose segment left the layer is deleted.
        /// </summary>
        public void UpdateRegions()
        {
            List<Segment> segments = m_OpLayer.GetLayerSegmentList();
            for (int i = m_lstWalls.Count - 1; i > -1; i--)
            {
                Segment seg = m_lstWalls[i].GetSegment();
                if (seg == null || seg.IsDelete() || !segments.Contains(seg))
                {
                    Wall wall = m_lstWalls[i];
                    m_lstWalls.RemoveAt(i);
                    wall.DeleteMe();
                }
            }
            for (int i = 0; i < segments.Count; i++)
            {
                Wall wall = GetWall(segments[i]);
                if (wall == null)
                {
                    wall = new Wall(this);
                    wall.Init(segments[i]);
                    m_lstWalls.Add(wall);
                }
                else if (segments[i].IsDirty())
                {
                    wall.Init(segments[i]);
                    Sington<DescribeManager>.Instance().SetSegDesInter(wall, wall.InterStart, wall.InterEnd);
                    Sington<DescribeManager>.Instance().UpdateSegDes(wall, segments[i].GetStart().GetVector(), segments[i].GetEnd().GetVector());
                }
            }
        }

        /// <summary>
        /// Makes the rooms follow the layer's closed rings: a ring with no room gets a new room, a
        /// room whose ring changed (every room when bUpdateAll) is rebuilt, and a room whose ring
        /// left the layer is deleted.
        /// </summary>
        public void UpdateRoomRegion(bool bUpdateAll)
        {
            List<Ring> rings = m_OpLayer.GetLayerClosedRingList();
            for (int i = m_lstRooms.Count - 1; i > -1; i--)
            {
                Ring ring = m_lstRooms[i].GetRing();
                if (ring == null || ring.IsDelete() || !rings.Contains(ring))
                {
                    Room room = m_lstRooms[i];
                    m_lstRooms.RemoveAt(i);
                    room.DeleteMe();
                }
            }
            for (int i = 0; i < rings.Count; i++)
            {
                Room room = m_lstRooms.Find(r => r.GetRing() == rings[i]);
                if (room == null)
                {
                    room = new Room(this);
                    InitRoom(room, rings[i]);
                    m_lstRooms.Add(room);
                }
                else if (bUpdateAll || rings[i].IsDirty())
                {
                    InitRoom(room, rings[i]);
                }
            }
            MapWallFaces();
        }

        /// <summary>
        /// Sets the room on its ring, then cuts the walls out of it: the ring runs along the walls'
        /// centre lines, the room's outline along their inner faces. The area the room keeps (its
        /// label reads it) is measured again on the cut outline.
        /// </summary>
        private void InitRoom(Room room, Ring ring)
        {
            room.Init(ring);
            for (int i = 0; i < m_lstWalls.Count; i++)
            {
                if (m_lstWalls[i].IsValid() && m_lstWalls[i].GetPolygon() != null)
                {
                    room.Cut(m_lstWalls[i].GetPolygon());
                }
            }
            room.GetRealtimeAcreage();
        }

        /// <summary>
        /// Gives each wall a face towards every room it bounds, its normal pointing from the wall
        /// into the room; a face keeps its material (a new one gets the default wall material).
        /// Faces that no room takes any more stay unmapped, for RemoveUnusedFaces.
        /// </summary>
        protected void MapWallFaces()
        {
            for (int i = 0; i < m_lstRooms.Count; i++)
            {
                Ring ring = m_lstRooms[i].GetRing();
                for (int j = 0; ring != null && j < m_lstWalls.Count; j++)
                {
                    Segment seg = m_lstWalls[j].GetSegment();
                    if (seg == null || ring.GetSegmentStartIndex(seg) < 0)
                    {
                        continue;
                    }
                    Vector3 vNormal = CGMath.Vector2ToVector3(ring.LineNormal(seg), 0f);
                    FaceInfo face = m_lstWalls[j].GetFaceInfo(vNormal);
                    EmMaterial material = (face != null && face.m_Material != null) ? face.m_Material : DefaultProperty.WALL_MATERIAL;
                    m_lstWalls[j].AddFace(vNormal, material, m_lstRooms[i]);
                }
            }
        }

        /// <summary>
        /// Splits the rings that pass a vertex twice into separate rooms' rings.
        /// </summary>
        public void SplitRooms()
        {
            m_OpLayer.SplitSelfIntersectedRings();
        }

        /// <summary>
        /// Mirrors the plan about its centre and rebuilds walls and rooms. They are rebuilt inside
        /// PostChanged, while the moved segments are still marked dirty (PostChanged clears it).
        /// </summary>
        public void TurnOver(TurnOverType type)
        {
            m_OpLayer.TurnOver(GetBound().center, type);
            m_OpLayer.RecaculateAllIntersection();
            m_eTurnOverType = type;
            m_OpLayer.PostChanged(layer => { UpdateRegions(); UpdateRoomRegion(true); });
            Sington<House>.Instance().MarkRecreate();
        }

        public void RemoveUnusedFaces()
        {
            for (int i = 0; i < m_lstWalls.Count; i++)
            {
                m_lstWalls[i].RemoveUnusedFace();
            }
        }

        public void RemoveInvalidWallFaceArea()
        {
            for (int i = 0; i < m_lstRooms.Count; i++)
            {
                m_lstRooms[i].RemoveInvalidWallFaceAreaGroup();
            }
        }

        /// <summary>
        /// Cuts the outline of a curved wall (lstPoints, seg's wall) into convex pieces, which is
        /// what a brush can be made of.
        /// </summary>
        public List<WallFacePolygonData> ResolveCurverWall(List<Vector2> lstPoints, Segment seg)
        {
            List<List<Vector2>> arrConvexes = new List<List<Vector2>>();
            CGMath.Polygon2Convex(new List<Vector2>(lstPoints), ref arrConvexes);
            List<WallFacePolygonData> arrDatas = new List<WallFacePolygonData>();
            for (int i = 0; i < arrConvexes.Count; i++)
            {
                WallFacePolygonData data = new WallFacePolygonData();
                data.m_Polygon = arrConvexes[i];
                arrDatas.Add(data);
            }
            return arrDatas;
        }
        #endregion

        #region doors, windows, holes, rails, pillars, flues
        public List<WinDoorBase> GetWinDoors()
        {
            return new List<WinDoorBase>(m_lstWinDoors);
        }

        /// <summary>
        /// The doors and windows set in wall.
        /// </summary>
        public List<WinDoorBase> GetWinDoors(Wall wall)
        {
            return m_lstWinDoors.Where(item => item.GetOwner<Wall>() == wall).ToList();
        }

        public List<WinDoorBase> GetWinDoorsFromRoom(Room room)
        {
            List<Wall> walls = room.GetWalls();
            return m_lstWinDoors.Where(item => walls.Contains(item.GetOwner<Wall>())).ToList();
        }

        public List<WinDoorBase> GetAllWinDoorsByDragType(DragType dragType)
        {
            return m_lstWinDoors.Where(item => !item.IsDeleted() && item.GetDragInfo() != null && item.GetDragInfo().m_eType == dragType).ToList();
        }

        public void AddWinDoor(WinDoorBase winDoor)
        {
            m_lstWinDoors.ListAddUnique(winDoor);
        }

        public void RemoveWinDoor(WinDoorBase winDoor)
        {
            m_lstWinDoors.Remove(winDoor);
        }

        public bool HasWindoorDirty()
        {
            return m_lstWinDoors.Any(item => item.IsDirty());
        }

        public List<WallHole> GetWallHoles()
        {
            return new List<WallHole>(m_lstWallHoles);
        }

        public List<WallHole> GetWallHoles(Wall wall)
        {
            return m_lstWallHoles.Where(item => item.GetOwner<Wall>() == wall).ToList();
        }

        public void AddWallHole(WallHole wallHole)
        {
            m_lstWallHoles.ListAddUnique(wallHole);
        }

        public void RemoveWallHole(WallHole wallHole)
        {
            m_lstWallHoles.Remove(wallHole);
        }

        public List<Rail> GetRails()
        {
            return new List<Rail>(m_lstRails);
        }

        public List<Rail> GetRails(Wall wall)
        {
            return m_lstRails.Where(item => item.GetOwner<Wall>() == wall).ToList();
        }

        public void AddRail(Rail rail)
        {
            m_lstRails.ListAddUnique(rail);
        }

        public void RemoveRail(Rail rail)
        {
            m_lstRails.Remove(rail);
        }

        /// <summary>
        /// Every door, window, wall hole and rail of the floor.
        /// </summary>
        public List<Draggable2DItem> GetAllDraggable2DItems()
        {
            List<Draggable2DItem> items = new List<Draggable2DItem>();
            items.AddRange(m_lstWinDoors.Cast<Draggable2DItem>());
            items.AddRange(m_lstWallHoles.Cast<Draggable2DItem>());
            items.AddRange(m_lstRails.Cast<Draggable2DItem>());
            return items;
        }

        /// <summary>
        /// A new door, window, wall hole or rail like dragInfo's, set in the wall of its segment;
        /// null for a type that is none of these.
        /// </summary>
        public Draggable2DItem CreateNewWinDoor(Drag2DInfo dragInfo)
        {
            Drag2DInfo info = new Drag2DInfo(dragInfo);
            Wall owner = GetWall(info.GetAttachSeg());
            string strPath = string.IsNullOrEmpty(info.m_strResPath) ? "" : FilePathMgr.FilePathManager.GetStreamingAssetPath(info.m_strResPath);
            Vector3 vPos = CGMath.Vector2ToVector3(info.m_vPos, m_fStartHeight);
            switch (info.m_eType)
            {
                case DragType.SingleDoor:
                    return Object3D.Spawn<SingleDoor>(owner, strPath, info.GetSize(), vPos, Quaternion.identity, info.GetScale(), info, PlaceType.DoorAndWindow);
                case DragType.DoubleDoor:
                    return Object3D.Spawn<DoubleDoor>(owner, strPath, info.GetSize(), vPos, Quaternion.identity, info.GetScale(), info, PlaceType.DoorAndWindow);
                case DragType.MoveableDoor:
                    return Object3D.Spawn<MoveableDoor>(owner, strPath, info.GetSize(), vPos, Quaternion.identity, info.GetScale(), info, PlaceType.DoorAndWindow);
                case DragType.NormalWindow:
                    return Object3D.Spawn<NormalWindow>(owner, strPath, info.GetSize(), vPos, Quaternion.identity, info.GetScale(), info, PlaceType.DoorAndWindow);
                case DragType.BayWindow:
                    return Object3D.Spawn<BayWindow>(owner, strPath, info.GetSize(), vPos, Quaternion.identity, info.GetScale(), info, PlaceType.DoorAndWindow);
                case DragType.FrenchWindow:
                    return Object3D.Spawn<FrenchWindow>(owner, strPath, info.GetSize(), vPos, Quaternion.identity, info.GetScale(), info, PlaceType.DoorAndWindow);
                case DragType.WallHole:
                    return Object3D.Spawn<WallHole>(owner, strPath, info.GetSize(), vPos, Quaternion.identity, info.GetScale(), info, PlaceType.Floor);
                case DragType.Rail:
                    return Object3D.Spawn<Rail>(owner, strPath, info.GetSize(), vPos, Quaternion.identity, info.GetScale(), info, PlaceType.Handrail);
            }
            return null;
        }

        public List<Pillar> GetPillars()
        {
            return new List<Pillar>(m_lstPillars);
        }

        public void AddPillar(Pillar pillar)
        {
            m_lstPillars.ListAddUnique(pillar);
        }

        /// <summary>
        /// Takes pillar off the floor and deletes it; undo recovers it and adds it back.
        /// </summary>
        public void DeletePillar(Pillar pillar)
        {
            if (m_lstPillars.Remove(pillar))
            {
                pillar.DeleteMe();
            }
        }

        public void ClearPillars()
        {
            for (int i = 0; i < m_lstPillars.Count; i++)
            {
                m_lstPillars[i].DeleteMe();
            }
            m_lstPillars.Clear();
        }

        public List<Flue> GetFlues()
        {
            return new List<Flue>(m_lstFlues);
        }

        public void AddFlue(Flue flue)
        {
            m_lstFlues.ListAddUnique(flue);
        }

        /// <summary>
        /// Takes flue off the floor and deletes it; undo recovers it and adds it back.
        /// </summary>
        public void DeleteFlue(Flue flue)
        {
            if (m_lstFlues.Remove(flue))
            {
                flue.DeleteMe();
            }
        }

        public void ClearFlues()
        {
            for (int i = 0; i < m_lstFlues.Count; i++)
            {
                m_lstFlues[i].DeleteMe();
            }
            m_lstFlues.Clear();
        }
        #endregion

        #region furniture, groups, cupboards
        public List<Furniture> GetFurnitures()
        {
            return new List<Furniture>(m_lstFurnitures);
        }

        /// <summary>
        /// Furniture not deleted, and visible unless bIgnoreVisible.
        /// </summary>
        public List<Furniture> GetAllFurnitures(bool bIgnoreVisible = false)
        {
            return m_lstFurnitures.Where(fur => !fur.IsDeleted() && (bIgnoreVisible || fur.IsVisible())).ToList();
        }

        public List<Furniture> GetAllNotDeletedFurnitures()
        {
            return m_lstFurnitures.Where(fur => !fur.IsDeleted()).ToList();
        }

        public void AddFurniture(Furniture fur)
        {
            m_lstFurnitures.ListAddUnique(fur);
        }

        /// <summary>
        /// Takes fur off the floor; false when it was not on it.
        /// </summary>
        public bool DeleteFurniture(Furniture fur)
        {
            return m_lstFurnitures.Remove(fur);
        }

        public List<CupboardItem> GetCupboardItems()
        {
            return new List<CupboardItem>(m_lstCupboardItems);
        }

        public List<CupboardItem> GetAllCupboardItems(bool bIgnoreVisible = false)
        {
            return m_lstCupboardItems.Where(cup => !cup.IsDeleted() && (bIgnoreVisible || cup.IsVisible())).ToList();
        }

        public void AddCupboardItem(CupboardItem cup)
        {
            m_lstCupboardItems.ListAddUnique(cup);
        }

        public bool DeleteCupboardItems(CupboardItem cup)
        {
            return m_lstCupboardItems.Remove(cup);
        }

        public void ClearAllCupboardItem()
        {
            for (int i = 0; i < m_lstCupboardItems.Count; i++)
            {
                m_lstCupboardItems[i].DeleteMe();
            }
            m_lstCupboardItems.Clear();
        }

        public List<Main.Group> GetGroups()
        {
            return new List<Main.Group>(m_lstGroups);
        }

        public void AddGroup(Main.Group group)
        {
            m_lstGroups.ListAddUnique(group);
        }

        public bool DeleteGroup(Main.Group group)
        {
            return m_lstGroups.Remove(group);
        }

        public void ClearAllGroup()
        {
            for (int i = 0; i < m_lstGroups.Count; i++)
            {
                m_lstGroups[i].DeleteMe();
            }
            m_lstGroups.Clear();
        }

        public List<ObjectGroup> GetObjectGroups()
        {
            return new List<ObjectGroup>(m_lstObjectGroups);
        }

        public List<ObjectGroup> GetAllObjGroups(bool bIgnoreVisible = false)
        {
            return m_lstObjectGroups.Where(grp => !grp.IsDeleted() && (bIgnoreVisible || grp.IsVisible())).ToList();
        }

        public void AddObjectGroup(ObjectGroup objgrp)
        {
            m_lstObjectGroups.ListAddUnique(objgrp);
        }

        public bool DeleteObjectGroup(ObjectGroup objgrp)
        {
            return m_lstObjectGroups.Remove(objgrp);
        }

        public void ClearAllObjectGroups()
        {
            for (int i = 0; i < m_lstObjectGroups.Count; i++)
            {
                m_lstObjectGroups[i].DeleteMe();
            }
            m_lstObjectGroups.Clear();
        }

        public List<SkirtingLine> GetAllSkirtingLine()
        {
            List<SkirtingLine> lines = new List<SkirtingLine>();
            for (int i = 0; i < m_lstRooms.Count; i++)
            {
                lines.AddRange(m_lstRooms[i].GetSkirtingLines());
            }
            return lines;
        }

        public void DestroySkirtintLines()
        {
            for (int i = 0; i < m_lstRooms.Count; i++)
            {
                m_lstRooms[i].DestroySkirtintLines();
            }
        }

        public List<CeilingLine> GetAllCeilingLine()
        {
            List<CeilingLine> lines = new List<CeilingLine>();
            for (int i = 0; i < m_lstRooms.Count; i++)
            {
                if (m_lstRooms[i].IsExistCeilingLine())
                {
                    lines.Add(m_lstRooms[i].GetCeilingLine());
                }
            }
            return lines;
        }

        /// <summary>
        /// The floor's cupboard items that are exported with the scene and its furniture.
        /// </summary>
        public List<Object3D> GetExportableMeshes(bool bIgnoreVisible = false)
        {
            List<Object3D> lst = new List<Object3D>();
            lst.AddRange(m_lstCupboardItems.Where(cup => cup.IsExportable(bIgnoreVisible)).Cast<Object3D>());
            lst.AddRange(GetAllFurnitures(bIgnoreVisible).Cast<Object3D>());
            return lst;
        }

        /// <summary>
        /// Shows or hides the furniture hung from the ceiling.
        /// </summary>
        public void ShowCeiling(bool bShow)
        {
            ShowFurnitures(bShow, type => type == PlaceType.Ceiling);
        }

        /// <summary>
        /// Shows or hides the furniture set on drop ceilings.
        /// </summary>
        public void ShowDropCeiling(bool bShow)
        {
            ShowFurnitures(bShow, type => type == PlaceType.DropCeiling);
        }

        public void ShowFurnituresExcludeCeiling(bool bShow)
        {
            ShowFurnitures(bShow, type => type != PlaceType.Ceiling && type != PlaceType.DropCeiling);
        }

        private void ShowFurnitures(bool bShow, System.Func<PlaceType, bool> match)
        {
            for (int i = 0; i < m_lstFurnitures.Count; i++)
            {
                Furniture fur = m_lstFurnitures[i];
                if (!fur.IsDeleted() && fur.GetGameObject() != null && match(fur.GetSpawnInfo().GetPlaceType()))
                {
                    fur.GetGameObject().gameObject.SetActive(bShow);
                }
            }
        }

        /// <summary>
        /// Ceiling furniture, drop-ceiling furniture and ceiling lights shown or hidden together.
        /// </summary>
        public void ShowCeilingStuff(bool bVisible)
        {
            ShowCeiling(bVisible);
            ShowDropCeiling(bVisible);
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                EmLight light = m_lstLights[i];
                if (!light.IsDeleted() && light.GetGameObject() != null && light.GetSpawnInfo().GetPlaceType() == PlaceType.Ceiling)
                {
                    light.GetGameObject().gameObject.SetActive(bVisible);
                }
            }
        }

        public void ShowGroups(bool bShow)
        {
            for (int i = 0; i < m_lstGroups.Count; i++)
            {
                if (m_lstGroups[i].MainItem != null && m_lstGroups[i].MainItem.GetGameObject() != null)
                {
                    m_lstGroups[i].MainItem.GetGameObject().gameObject.SetActive(bShow);
                }
            }
        }

        public void ShowObjGroups(bool bShow)
        {
            for (int i = 0; i < m_lstObjectGroups.Count; i++)
            {
                List<Object3D> children = m_lstObjectGroups[i].Children;
                for (int j = 0; children != null && j < children.Count; j++)
                {
                    if (children[j].GetGameObject() != null)
                    {
                        children[j].GetGameObject().gameObject.SetActive(bShow);
                    }
                }
            }
        }
        #endregion

        #region lights
        public void AddLight(EmLight light)
        {
            m_lstLights.ListAddUnique(light);
        }

        public bool DeleteLight(EmLight light)
        {
            return m_lstLights.Remove(light);
        }

        public void DeleteAllLights()
        {
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                m_lstLights[i].DeleteMe();
            }
            m_lstLights.Clear();
        }

        /// <summary>
        /// Lights not deleted, and visible unless bIgnoreVisible.
        /// </summary>
        public List<EmLight> GetAllLights(bool bIgnoreVisible = false)
        {
            return m_lstLights.Where(light => !light.IsDeleted() && (bIgnoreVisible || light.IsVisible())).ToList();
        }

        public List<EmLight> GetAllAreaLights(bool bIgnoreVisible = false)
        {
            return GetAllLights(bIgnoreVisible).Where(light => light.GetLightType() == LightType.Area).ToList();
        }

        public List<EmLight> GetAllSpotAndPointLights(bool bIgnoreVisible = false)
        {
            return GetAllLights(bIgnoreVisible).Where(light => light.GetLightType() == LightType.Spot || light.GetLightType() == LightType.Point).ToList();
        }

        public List<ObjectGroup> GetAllLightsObjGroups(bool bIgnoreVisible = false)
        {
            return m_lstLightsObjectGroups.Where(grp => !grp.IsDeleted() && (bIgnoreVisible || grp.IsVisible())).ToList();
        }

        public void AddLightsObjectGroup(ObjectGroup objgrp)
        {
            m_lstLightsObjectGroups.ListAddUnique(objgrp);
        }

        public bool DeleteLightsObjectGroup(ObjectGroup objgrp)
        {
            return m_lstLightsObjectGroups.Remove(objgrp);
        }

        public void ClearAllLightsObjectGroups()
        {
            for (int i = 0; i < m_lstLightsObjectGroups.Count; i++)
            {
                m_lstLightsObjectGroups[i].DeleteMe();
            }
            m_lstLightsObjectGroups.Clear();
        }

        /// <summary>
        /// Lays out the default lights of every room.
        /// </summary>
        public void AutoLights(bool bReset)
        {
            for (int i = 0; i < m_lstRooms.Count; i++)
            {
                m_lstRooms[i].AutoLights(bReset);
            }
        }

        /// <summary>
        /// The house's sun as the parameters a light group keeps.
        /// </summary>
        public UnrealSun.UnrealSunParameters GetCurrentUnrealSunParameters()
        {
            UnrealSun.UnrealSunParameters parameters = new UnrealSun.UnrealSunParameters();
            parameters.AngleX = Sington<House>.Instance().UnrealSun.AngleX;
            parameters.AngleY = Sington<House>.Instance().UnrealSun.AngleY;
            parameters.SunColor = Sington<House>.Instance().UnrealSun.SunColor;
            parameters.Intensity = Sington<House>.Instance().UnrealSun.Intensity;
            parameters.Position = Sington<House>.Instance().UnrealSun.Postion;
            parameters.IsActive = Sington<House>.Instance().UnrealSun.IsLightOn;
            return parameters;
        }
        #endregion

        #region background image
        /// <summary>
        /// The imported plan image drawn under the 2D plan, pixelPerMeter pixels to a metre.
        /// </summary>
        public void SetBackground(string strPath, Texture2D texture, float fPixelPerMeter)
        {
            m_strBackgroundImgPath = strPath;
            m_texBackground = texture;
            m_fBgPixelPerMeter = fPixelPerMeter;
        }

        public Texture2D GetBackground()
        {
            return m_texBackground;
        }

        public void SetBackgroundImg(Texture2D texture)
        {
            m_texBackground = texture;
        }

        public string GetBackgroundImgPath()
        {
            return m_strBackgroundImgPath;
        }

        public void SetBackgroundImgPath(string strPath)
        {
            m_strBackgroundImgPath = strPath;
        }

        public float GetBgPixelPerMeter()
        {
            return m_fBgPixelPerMeter;
        }
        #endregion

        #region brushes
        /// <summary>
        /// Floor and ceiling brushes of every room (the HouseBsp model); each room's ceiling
        /// outline is first reset to its floor outline, which the room's brushes are made from.
        /// </summary>
        public List<BrushData> GetBrushDatas()
        {
            List<BrushData> datas = new List<BrushData>();
            for (int i = 0; i < m_lstRooms.Count; i++)
            {
                m_lstRooms[i].ResetCeilingPoly();
                datas.AddRange(m_lstRooms[i].GetBrushDatas());
            }
            return datas;
        }

        /// <summary>
        /// The walls, each cut into convex prisms from the floor's start height up to the wall's
        /// height, and the flues and wall holes cut into them (the HouseBspToWall model). Doors,
        /// windows and rails put their own holes in when UpdateBrushes marks them.
        /// </summary>
        public List<BrushData> GetWallBrushDatas()
        {
            List<BrushData> datas = new List<BrushData>();
            for (int i = 0; i < m_lstWalls.Count; i++)
            {
                Wall wall = m_lstWalls[i];
                if (!wall.IsValid() || wall.GetPolygon() == null || wall.GetPolygon().NofContours < 1)
                {
                    continue;
                }
                List<WallFacePolygonData> pieces = ResolveCurverWall(wall.GetPolygon().Contour[0].ToPoints().ToList(), wall.GetSegment());
                for (int j = 0; j < pieces.Count; j++)
                {
                    BrushData data = CreatePrismBrush(wall, pieces[j].m_Polygon, BrushFlag.Wall, DefaultProperty.WALL_MATERIAL,
                        m_fStartHeight + wall.GetHeight(), wall.GetHeight(), "wall_" + i + "_" + j);
                    data.m_cbOnCreate = OnWallPolygonCreate;
                    datas.Add(data);
                }
            }
            for (int i = 0; i < m_lstFlues.Count; i++)
            {
                AddIfNotNull(datas, m_lstFlues[i].GetBrushData());
            }
            for (int i = 0; i < m_lstWallHoles.Count; i++)
            {
                AddIfNotNull(datas, m_lstWallHoles[i].GetBrushData());
            }
            return datas;
        }

        /// <summary>
        /// The cover over the storey: one slab over each room and each wall, just above the
        /// ceiling (the CoverBsp model).
        /// </summary>
        public List<BrushData> GetCoverData()
        {
            List<BrushData> datas = new List<BrushData>();
            float fTop = m_fStartHeight + m_fHeight + DefaultProperty.LAYER_THICKNESS * 2f;
            List<List<Vector2>> outlines = new List<List<Vector2>>();
            for (int i = 0; i < m_lstRooms.Count; i++)
            {
                outlines.Add(m_lstRooms[i].GetInnerPoints());
            }
            for (int i = 0; i < m_lstWalls.Count; i++)
            {
                if (m_lstWalls[i].IsValid() && m_lstWalls[i].GetPolygon() != null && m_lstWalls[i].GetPolygon().NofContours > 0)
                {
                    outlines.Add(m_lstWalls[i].GetPolygon().Contour[0].ToPoints().ToList());
                }
            }
            for (int i = 0; i < outlines.Count; i++)
            {
                List<List<Vector2>> convexes = new List<List<Vector2>>();
                CGMath.Polygon2Convex(outlines[i], ref convexes);
                for (int j = 0; j < convexes.Count; j++)
                {
                    datas.Add(CreatePrismBrush(this, convexes[j], BrushFlag.Ceiling, DefaultProperty.BSP_COVER_MATEIRAL,
                        fTop, DefaultProperty.LAYER_THICKNESS, "cover_" + i + "_" + j));
                }
            }
            return datas;
        }

        /// <summary>
        /// Marks dirty the doors and windows set in changed (all of them when null), so each cuts
        /// its hole in the wall again; bUpdate also has the house rebuilt.
        /// </summary>
        public void UpdateBrushes(LogicObject changed, bool bUpdate = true)
        {
            for (int i = 0; i < m_lstWinDoors.Count; i++)
            {
                if (changed == null || m_lstWinDoors[i].GetOwner<Wall>() == changed)
                {
                    m_lstWinDoors[i].MarkDirty();
                }
            }
            if (bUpdate)
            {
                Sington<House>.Instance().MarkRecreate();
            }
        }

        /// <summary>
        /// Hides (bHidden) or shows again the outer wall faces, so a render from above sees into
        /// the rooms; callback is told when done.
        /// </summary>
        public IEnumerator UpdateFaceWallHiddenOnRender(bool bHidden, OnBspBuildComplete callback)
        {
            CsgModelFactory.Get("HouseBspToWall").PolygonHidden(PolygonFlag.OuterWall, bHidden);
            yield return null;
            if (callback != null)
            {
                callback(null, true);
            }
        }

        /// <summary>
        /// Flags a face of a wall brush and binds it to its wall, so the wall can be picked and
        /// painted: a side facing a room the wall bounds is Wall and takes that face's material,
        /// any other side is OuterWall (recorded as a face of no room); the top and bottom are
        /// OuterWallTop / OuterWallBottom and stay unbound.
        /// </summary>
        private static LogicObject OnWallPolygonCreate(BrushData inst, FlagPolygon polygon)
        {
            Wall wall = inst.m_objOwner as Wall;
            Vector3 vNormal = polygon.GetNormal();
            if (Mathf.Abs(vNormal.y) > 0.5f)
            {
                polygon.PolyFlag = vNormal.y > 0f ? PolygonFlag.OuterWallTop : PolygonFlag.OuterWallBottom;
                return null;
            }
            FaceInfo face = wall.GetFaceInfo(vNormal);
            polygon.PolyFlag = (face != null && face.m_Owner != null) ? PolygonFlag.Wall : PolygonFlag.OuterWall;
            if (face != null && face.m_Material != null)
            {
                polygon.SetMaterial(face.m_Material);
            }
            else
            {
                wall.AddFace(vNormal, polygon.Material, null);
            }
            return wall;
        }

        private static void AddIfNotNull(List<BrushData> datas, BrushData data)
        {
            if (data != null)
            {
                datas.Add(data);
            }
        }

        /// <summary>
        /// A brush of convexPoly at fTop, reaching fThickness down (the thickness is stored
        /// negated, as the room brushes do).
        /// </summary>
        private static BrushData CreatePrismBrush(LogicObject owner, List<Vector2> convexPoly, BrushFlag eFlag, EmMaterial material, float fTop, float fThickness, string strName)
        {
            BrushData data = new BrushData();
            data.m_objOwner = owner;
            data.m_eFlag = eFlag;
            data.m_eCsgMode = Sellelia.SabreCSG.CSGMode.Add;
            data.m_FacePoints = convexPoly.ConvertAll(v => CGMath.Vector2ToVector3(v, fTop));
            data.m_fThickness = -fThickness;
            data.m_Material = material;
            data.name = strName;
            return data;
        }
        #endregion

        #region life cycle
        /// <summary>
        /// Refreshes the rooms and walls when the floor becomes the current one.
        /// </summary>
        public void UpdateFloorData()
        {
            UpdateRegions();
            UpdateRoomRegion(true);
            Sington<House>.Instance().MarkRecreate();
        }

        /// <summary>
        /// Destroys the floor's plan (rooms, walls) and its pillars and flues, leaving the placed
        /// 3D objects to the spawn manager.
        /// </summary>
        public void DestroyExceptObject3D()
        {
            DestroyWillDeleteRooms();
            for (int i = 0; i < m_lstRooms.Count; i++)
            {
                m_lstRooms[i].ForceDestroy();
            }
            m_lstRooms.Clear();
            for (int i = 0; i < m_lstWalls.Count; i++)
            {
                m_lstWalls[i].DeleteMe();
            }
            m_lstWalls.Clear();
            ClearPillars();
            ClearFlues();
            m_OpLayer.Reset(null);
        }

        /// <summary>
        /// Destroys the floor for good: its goods first, through the spawn manager (so a room
        /// torn down after them hands none to the house, which has no current floor by then), then
        /// the plan; the other placed objects are only forgotten.
        /// </summary>
        public override void ForceDestroy()
        {
            base.ForceDestroy();
            for (int i = 0; i < m_lstFurnitures.Count; i++)
            {
                Sington<SpawnManager>.Instance().Destroy(m_lstFurnitures[i]);
            }
            m_lstFurnitures.Clear();
            DestroyExceptObject3D();
            m_lstWinDoors.Clear();
            m_lstWallHoles.Clear();
            m_lstRails.Clear();
            m_lstCupboardItems.Clear();
            m_lstGroups.Clear();
            m_lstObjectGroups.Clear();
            m_lstLightsObjectGroups.Clear();
            m_lstLights.Clear();
        }
        #endregion

        #region serialization
        /// <summary>
        /// Writes the storey: name, height, background image, the operation layer, walls and rooms
        /// (which refer to the layer's vertices and rings by index), then the placed objects and
        /// the light groups.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateNode(doc, parent, "Name", GetName());
            XmlWrapper.CreateNode(doc, parent, "Height", m_fHeight.ToString());
            XmlWrapper.CreateNode(doc, parent, "Background", m_strBackgroundImgPath);
            XmlWrapper.CreateNode(doc, parent, "BgPixelPerMeter", m_fBgPixelPerMeter.ToString());

            m_OpLayer.SerializeOut(doc, XmlWrapper.CreateSubNode(doc, parent, "Operation"));

            XmlNode nodeWalls = XmlWrapper.CreateSubNode(doc, parent, "Walls");
            for (int i = 0; i < m_lstWalls.Count; i++)
            {
                if (!m_lstWalls[i].IsDeleted() && m_lstWalls[i].IsValid())
                {
                    m_lstWalls[i].SerializeOut(doc, nodeWalls);
                }
            }
            XmlNode nodeRooms = XmlWrapper.CreateSubNode(doc, parent, "Rooms");
            for (int i = 0; i < m_lstRooms.Count; i++)
            {
                if (!m_lstRooms[i].IsDeleted())
                {
                    m_lstRooms[i].SerializeOut(doc, nodeRooms);
                }
            }

            SerializeOutItems(doc, parent, "WinDoors", "WinDoor", m_lstWinDoors.Cast<LogicObject>());
            SerializeOutItems(doc, parent, "WallHoles", "WallHole", m_lstWallHoles.Cast<LogicObject>());
            SerializeOutItems(doc, parent, "Rails", "Rail", m_lstRails.Cast<LogicObject>());
            SerializeOutItems(doc, parent, "Pillars", "Pillar", m_lstPillars.Cast<LogicObject>());
            SerializeOutItems(doc, parent, "Flues", "Flue", m_lstFlues.Cast<LogicObject>());
            SerializeOutItems(doc, parent, "Furnitures", "Furniture", m_lstFurnitures.Cast<LogicObject>());
            SerializeOutItems(doc, parent, "Groups", "Group", m_lstGroups.Cast<LogicObject>());
            SerializeOutItems(doc, parent, "ObjGroups", "ObjGroup", m_lstObjectGroups.Cast<LogicObject>());

            XmlNode nodeLights = XmlWrapper.CreateSubNode(doc, parent, "LightGroups");
            m_HSLightGroupMgr.SerializeOutCurrentLightAPPlyType(doc, nodeLights, this);
            m_HSLightGroupMgr.SerializeOutCurrentLightGroup(doc, nodeLights);
            m_HSLightGroupMgr.SerializeOutLightGroup(doc, nodeLights);
        }

        private static void SerializeOutItems(XmlDocument doc, XmlNode parent, string strListName, string strItemName, IEnumerable<LogicObject> items)
        {
            XmlNode nodeList = XmlWrapper.CreateSubNode(doc, parent, strListName);
            foreach (LogicObject item in items)
            {
                if (!item.IsDeleted())
                {
                    item.SerializeOut(doc, XmlWrapper.CreateSubNode(doc, nodeList, strItemName));
                }
            }
        }

        /// <summary>
        /// Reads a storey written by SerializeOut. The floor must be the house's current floor,
        /// since walls and placed objects look their layer up there. The layer comes first, then
        /// walls and rooms (built on the layer's segments and rings), then, a frame later, the
        /// placed objects and lights. A wall or room that does not read is skipped with a warning.
        /// </summary>
        public IEnumerator SerializeInCoroutine(XmlDocument doc, XmlNode parent)
        {
            string strName = XmlWrapper.GetNodeValue(parent, "Name");
            if (!string.IsNullOrEmpty(strName))
            {
                SetName(strName);
            }
            float fValue;
            if (float.TryParse(XmlWrapper.GetNodeValue(parent, "Height"), out fValue))
            {
                m_fHeight = fValue;
            }
            m_strBackgroundImgPath = XmlWrapper.GetNodeValue(parent, "Background");
            if (float.TryParse(XmlWrapper.GetNodeValue(parent, "BgPixelPerMeter"), out fValue))
            {
                m_fBgPixelPerMeter = fValue;
            }

            m_OpLayer = new OperationLayer();
            m_OpLayer.SetDefaultExtent(DefaultProperty.WALL_THICKNESS);
            XmlNode nodeOperation = parent.SelectSingleNode("Operation");
            if (nodeOperation == null)
            {
                throw new LoadFloorException("Floor without an operation layer");
            }
            m_OpLayer.SerializeIn(doc, nodeOperation);
            m_OpLayer.RecaculateAllIntersection();
            m_OpLayer.PostChanged(null);

            m_lstWalls.Clear();
            foreach (XmlNode node in SelectItems(parent, "Walls", "Wall"))
            {
                Wall wall = new Wall(this);
                if (wall.SerializeIn(doc, node))
                {
                    wall.Init(wall.GetSegment());
                    m_lstWalls.Add(wall);
                }
            }
            m_lstRooms.Clear();
            foreach (XmlNode node in SelectItems(parent, "Rooms", "Room"))
            {
                Room room = new Room(this);
                if (room.SerializeIn(doc, node))
                {
                    InitRoom(room, room.GetRing());
                    // The room's drop ceilings are built from its loaded layer, as
                    // SerializeInDropCeilingDataFromDoc does.
                    room.CreateDropCeiling();
                    m_lstRooms.Add(room);
                }
            }
            // Segments without a stored wall (and rings without a stored room) get new ones.
            UpdateRegions();
            UpdateRoomRegion(false);
            yield return null;

            foreach (string strItem in new string[] { "WinDoors/WinDoor", "WallHoles/WallHole", "Rails/Rail" })
            {
                string[] names = strItem.Split('/');
                foreach (XmlNode node in SelectItems(parent, names[0], names[1]))
                {
                    XmlAttribute attrType = node.Attributes["type"];
                    LogicObject item = attrType == null ? null : Drag2DInfo.CreateEmpty(attrType.Value);
                    if (item == null || !item.SerializeIn(doc, node))
                    {
                        Debug.LogWarning("[Floor.SerializeIn] Invalid " + names[1] + " skipped.");
                    }
                }
            }
            foreach (XmlNode node in SelectItems(parent, "Pillars", "Pillar"))
            {
                Pillar pillar = Object3D.Spawn<Pillar>(this, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, null, PlaceType.Pillar);
                if (pillar != null && pillar.SerializeIn(doc, node))
                {
                    AddPillar(pillar);
                }
            }
            foreach (XmlNode node in SelectItems(parent, "Flues", "Flue"))
            {
                Flue flue = new Flue(this);
                if (flue.SerializeIn(doc, node))
                {
                    AddFlue(flue);
                }
            }
            foreach (XmlNode node in SelectItems(parent, "Furnitures", "Furniture"))
            {
                XmlAttribute attrType = node.Attributes["type"];
                Furniture fur = attrType == null ? null : Furniture.Create(attrType.Value);
                if (fur == null)
                {
                    Debug.LogWarning("[Floor.SerializeIn] Furniture of invalid type found.");
                    continue;
                }
                XmlAttribute attrName = node.Attributes["name"];
                if (attrName != null)
                {
                    fur.SetName(attrName.Value);
                }
                if (fur.SerializeIn(doc, node))
                {
                    AddFurniture(fur);
                }
            }
            foreach (XmlNode node in SelectItems(parent, "Groups", "Group"))
            {
                new Main.Group().SerializeIn(doc, node);
            }
            foreach (XmlNode node in SelectItems(parent, "ObjGroups", "ObjGroup"))
            {
                if (ObjectGroupTemplate.Instance.SerializeIn(doc, node))
                {
                    ObjectGroupTemplate.Instantiate();
                }
            }

            XmlNode nodeLights = parent.SelectSingleNode("LightGroups");
            if (nodeLights != null)
            {
                int nType;
                if (int.TryParse(XmlWrapper.GetNodeValue(nodeLights, "CurrentLightApplyType"), out nType))
                {
                    m_eLightAppliedType = (LightAppliedType)nType;
                }
                m_HSLightGroupMgr.SerializeInCurrentGroupLights(this, doc, nodeLights);
                m_HSLightGroupMgr.SerializeInGroupLights(doc, nodeLights);
            }
            yield return null;
        }

        private static IEnumerable<XmlNode> SelectItems(XmlNode parent, string strListName, string strItemName)
        {
            XmlNode nodeList = parent.SelectSingleNode(strListName);
            if (nodeList == null)
            {
                return new List<XmlNode>();
            }
            return nodeList.SelectNodes(strItemName).Cast<XmlNode>().ToList();
        }
        #endregion
    }
}
