/*
 * Holds the 2D floor-plan view state: the pixel origin, the zoom that turns meters into pixels,
 * and the hovered and selected walls, points, drag items and rooms. It also provides a singleton
 * that does box multi-selection on the current floor. Selection projects each wall, room, pillar
 * and flue into screen pixels through the model's origin and zoom, then writes the result into
 * that object's IsSelected flag. The query, clear and delete helpers all read those flags back
 * from the floor's lists, together with the singleton's None/Multiple state. Deletion runs between
 * FloorBaseStructureChangeAction.Begin and End, and the UI is refreshed afterwards.
 */
using System.Collections.Generic;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.Actions;
using UnityEngine;
using MinoLix.OM;
using System;
using DG.Tweening;
using MinoLix.Attachment;
using LitJson;

namespace MinoLix.Draw2D
{
    /// <summary>
    /// Only Init, SetCenter, SetPixelScale, ScalePixel and the ViewTargetPos setter call
    /// PostChanged; the hover and selection setters just store references.
    /// </summary>
    public class Draw2DModel : UIMgr.UIModel
    {
        //！ 2D空间中心点位置.
        Vector2 m_vCenter = Vector2.zero;
        //! 2D空间中一格0.5米.
        float m_fMeterPerGrid = 0.5f;
        //! 2D空间中1米对应的像素值
        float m_fPixelPerMeter = MinoLix.Game.DefaultProperty.PIXEL_PER_METER;

        /// <summary>
        /// A zoom multiplier applied on top of m_fPixelPerMeter; GetPixelPerMeter and
        /// GetPixelPerGrid both include it, so changing it rescales every meter-to-pixel
        /// conversion.
        /// </summary>
        float m_fPixelScale = 1.0f;
        /// <summary>
        /// ScalePixel passes this to CGMath.IsZeroFloat together with the new scale, and ignores
        /// the zoom step when that check holds.
        /// </summary>
        const float MIN_PIXEL_SCALE = 0.1f;

        /// <summary>
        /// A one-shot request flag: SetAdjust2Center raises it and the next IsAdjust2Center call
        /// consumes it.
        /// </summary>
        bool m_bAdjustToCenter = false;

        /// <summary>
        /// Hover references track what is under the pointer and are all dropped by ClearHover,
        /// while selected references persist; the ResetSelected* methods keep a selection only
        /// while it is also the hovered item.
        /// </summary>
        Wall m_HoverWall = null;
        Wall m_SelectedWall = null;

        OperationVertex m_HoverPoint = null;
        OperationVertex m_SelectedPoint = null;

        Draggable2DItem m_HoverDragItem = null;
        OperationVertex m_HoverWinDoorPoint = null;
        Draggable2DItem m_SelectedDragItem = null;

        Room m_SelectedRoom = null;

        Vector2 m_SelectSegmentInitPos = Vector2.zero;//记录选中线段的起始点坐标

        /// <summary>
        /// Exposed as DragDrawLineModel; it starts at DrawLineCenter and no method here resets it.
        /// </summary>
        DrawLineModelView.DrawLineSchema m_DrawLineModel = DrawLineModelView.DrawLineSchema.DrawLineCenter;
        /// <summary>
        /// This class raises it only from the ViewTargetPos setter and never clears it; clearing is
        /// left to whoever reads it, through the public setter.
        /// </summary>
        public bool PositionChanged { get; set; } = false;
        private Vector2 m_ViewTargetPos = Vector2.zero;
        public Vector2 ViewTargetPos
        {
            get
            {
                return m_ViewTargetPos;
            }
            set
            {
                m_ViewTargetPos = value;
                // The flag is raised before PostChanged, so anything reacting to the change can
                // already read PositionChanged as true.
                this.PositionChanged = true;
                this.PostChanged();
            }
        }

        /// <summary>
        /// A plain reference with no notification; ClearSelected sets it to null.
        /// </summary>
        LogicObject m_SelectedObj = null;
        public LogicObject SelectedObj
        {
            get
            {
                return m_SelectedObj;
            }
            set
            {
                m_SelectedObj = value;
            }
        }

        /// <summary>
        /// ClearHover sets this to null together with the other hover references.
        /// </summary>
        LogicObject m_HoverObj = null;
        public LogicObject HoverObj
        {
            get
            {
                return m_HoverObj;
            }
            set
            {
                m_HoverObj = value;
            }
        }

        WallHole m_CurrentWallHole = null;
        /// <summary>
        /// Backed by m_CurrentWallHole, which neither ClearHover nor ClearSelected touches, so it
        /// stays set until assigned again.
        /// </summary>
        public WallHole DragWallHole {
            get { return this.m_CurrentWallHole; }
            set { this.m_CurrentWallHole = value; }
        }

        /// <summary>
        /// A public, mutable list of six entries, so any index into it must lie between 0 and 5.
        /// </summary>
        public List<float> LstWallExtents = new List<float>()
        {
            0.06f,
            0.1f,
            0.12f,
            0.18f,
            0.2f,
            0.24f,
        };
        /// <summary>
        /// Does the same as SetCenter: it stores the pixel origin that MeterToScreen adds to every
        /// converted point, then posts the change.
        /// </summary>
        public void Init(Vector2 vCenter)
        {
            m_vCenter = vCenter;
            PostChanged();
        }

        /// <summary>
        /// Multiplies three factors. For example, with a pixel-per-meter of 100 and a scale of 1.5,
        /// one 0.5 m grid cell spans 100 * 1.5 * 0.5 = 75 pixels.
        /// </summary>
        public float GetPixelPerGrid()
        {
            return m_fPixelPerMeter * m_fPixelScale * m_fMeterPerGrid;
        }

        /// <summary>
        /// Returns the pixel position of the meter-space origin, which is the offset MeterToScreen
        /// adds after scaling.
        /// </summary>
        public Vector2 GetPixelOrigin()
        {
            return m_vCenter;
        }

        /// <summary>
        /// The zoomed conversion factor; MeterToScreen multiplies meter coordinates by it.
        /// </summary>
        public float GetPixelPerMeter()
        {
            return m_fPixelPerMeter * m_fPixelScale;
        }

        public float GetPixelScale()
        {
            return m_fPixelScale;
        }

        /// <summary>
        /// A negative value is ignored with no PostChanged, and zero is accepted. ScalePixel
        /// additionally runs the IsZeroFloat check on its result.
        /// </summary>
        public void SetPixelScale(float value)
        {
            if(value < 0)
            {
                return;
            }
            m_fPixelScale = value;
            PostChanged();
        }

        /// <summary>
        /// Adds a delta rather than multiplying. For example, from 1.0 a step of -0.25 gives 0.75
        /// and is kept, while a step of -1.2 gives -0.2, is rejected by the sign check, and leaves
        /// 1.0 with no PostChanged.
        /// </summary>
        public void ScalePixel(float fScale)
        {
            var fNewScale = m_fPixelScale + fScale;
            if (CGMath.IsZeroFloat(fNewScale, MIN_PIXEL_SCALE) || fNewScale < 0)
            {
                return;
            }
            m_fPixelScale = fNewScale;
            PostChanged();
        }

        public void SetCenter(Vector2 vCenter)
        {
            m_vCenter = vCenter;
            PostChanged();
        }

        public void SetHoverWall(Wall wall)
        {
            m_HoverWall = wall;
        }

        public void SetSelectedWall(Wall wall)
        {
            m_SelectedWall = wall;
        }

        public void SetSelectedRoom(Room room)
        {
            m_SelectedRoom = room;
        }

        public void SetHoverPoint(OperationVertex vertex)
        {
            m_HoverPoint = vertex;
        }

        public void SetSelectedPoint(OperationVertex vertex)
        {
            m_SelectedPoint = vertex;
        }

        public void SetHoverDragItem(Draggable2DItem dragItem)
        {
            m_HoverDragItem = dragItem;
        }

        public void SetSelectedDragItem(Draggable2DItem dragItem)
        {
            m_SelectedDragItem = dragItem;
        }

        public Wall GetHoverWall()
        {
            return m_HoverWall;
        }

        public Wall GetSelectedWall()
        {
            return m_SelectedWall;
        }

        public Room GetSelectedRoom()
        {
            return m_SelectedRoom;
        }

        public OperationVertex GetHoverPoint()
        {
            return m_HoverPoint;
        }

        public OperationVertex GetSelectedPoint()
        {
            return m_SelectedPoint;
        }

        public Draggable2DItem GetHoverDragItem()
        {
            return m_HoverDragItem;
        }

        public Draggable2DItem GetSelectedDragItem()
        {
            return m_SelectedDragItem;
        }

        /// <summary>
        /// Clears all five hover references, including HoverObj and the win-door point. It leaves
        /// every selected reference, m_SelectedRoom and m_ClickRoom untouched.
        /// </summary>
        public void ClearHover()
        {
            m_HoverObj = null;
            m_HoverPoint = null;
            m_HoverWall = null;
            m_HoverDragItem = null;
            m_HoverWinDoorPoint = null;
        }

        /// <summary>
        /// The point is cleared only if it is not currently hovered, while the wall and drag item
        /// are cleared unconditionally. Calling ClearHover first therefore makes the point clear
        /// too. Selected and click rooms, BeginCorner and BeginSegment are kept.
        /// </summary>
        public void ClearSelected()
        {
            ResetSelectedPoint();
            SetSelectedWall(null);
            SetSelectedDragItem(null);
            SelectedObj = null;
        }

        public void ResetSelectedPoint()
        {
            // Keeps the selection while the pointer is still over the same vertex. If the hovered
            // and selected points are the same object, the selection survives; if hover is null, a
            // non-null selection is dropped.
            if (m_SelectedPoint != null && m_HoverPoint != m_SelectedPoint)
            {
                m_SelectedPoint = null;
            }
        }

        public void ResetSelectedWall()
        {
            // Same rule as ResetSelectedPoint, applied to walls.
            if (m_SelectedWall != null && m_HoverWall != m_SelectedWall)
            {
                m_SelectedWall = null;
            }
        }

        public void ResetSelectedDragItem()
        {
            // Same rule as ResetSelectedPoint, applied to drag items.
            if (m_SelectedDragItem != null && m_HoverDragItem != m_SelectedDragItem)
            {
                m_SelectedDragItem = null;
            }
        }
        /// <summary>
        /// Stores m_HoverWinDoorPoint, which is separate from m_HoverPoint; ClearHover also sets it
        /// to null.
        /// </summary>
        public void SetHoverDragItemPoint(OperationVertex operationVertex)
        {
            m_HoverWinDoorPoint = operationVertex;
        }
        public OperationVertex GetHoverDragItemPoint()
        {
            return m_HoverWinDoorPoint;
        }

        /// <summary>
        /// Kept apart from m_SelectedRoom. No clear or reset method here touches it; only
        /// SetClickRoom changes it.
        /// </summary>
        private Room m_ClickRoom = null;

        public void SetClickRoom(Room room)
        {
            this.m_ClickRoom = room;
        }

        public Room GetClickRoom()
        {
            return m_ClickRoom;
        }
        public void SetAdjust2Center()
        {
            m_bAdjustToCenter = true;
        }

        /// <summary>
        /// Read-and-reset: the first call after SetAdjust2Center returns true, and every later call
        /// returns false until the flag is set again.
        /// </summary>
        public bool IsAdjust2Center()
        {
            var temp = m_bAdjustToCenter;
            m_bAdjustToCenter = false;
            return temp;
        }


        public DrawLineModelView.DrawLineSchema DragDrawLineModel
        {
            get { return m_DrawLineModel; }
            set { m_DrawLineModel = value; }
        }

        public Vector2 SelectSegmentInitPos
        {
            get
            {
                return m_SelectSegmentInitPos;
            }
            set
            {
                m_SelectSegmentInitPos = value;
            }
        }

        /// <summary>
        /// Plain auto-properties that ClearHover and ClearSelected do not reset.
        /// </summary>
        public OperationVertex BeginCorner { get; set; }
        public Segment BeginSegment { get; set; }


        //! 墙厚索引
        int m_WallThicknessindex = 2;
        /// <summary>
        /// The field defaults to 2, and the setter does no range check.
        /// </summary>
        public int WallThicknessIndex {
            get {
                return m_WallThicknessindex;
            }
            set
            {
                m_WallThicknessindex = value;
            }
        }
    }
    /// <summary>
    /// 绘墙 多选操作
    /// </summary>
    class Draw2DMultipleSelectedOperation: Sington<Draw2DMultipleSelectedOperation>
    {
        #region 整体逻辑
        public enum MultipleOperationType
        {
            None,
            Multiple,
        }

        private MultipleOperationType m_OperationType = MultipleOperationType.None;

        public MultipleOperationType OperationType
        {
            get
            {
                return m_OperationType;
            }
            set
            {
                m_OperationType = value;
            }
        }

        /// <summary>
        /// 判断是否是多选状态
        /// </summary>
        public bool InMultipleState
        {
            get
            {
                return m_OperationType == MultipleOperationType.Multiple;
            }
        }

        /// <summary>
        /// 多选操作
        /// </summary>
        /// <param name="rect"> 多选框</param>
        public void MultipleSelectOperation(Rect rect)
        {
            // Overwrites IsSelected on every wall, room, pillar and flue, so earlier box
            // selections of those four kinds are replaced. Win-doors, wall holes and rails keep
            // their flags. The state is only raised to Multiple, never lowered, so a box that hits
            // nothing leaves it as it was.
            var floor = Sington<House>.Instance().GetCurrentFloor();
            //墙  控制点
            List<Wall> lstWall = floor.GetWalls();
            for (int i = 0; i < lstWall.Count; i++)
            {
                // The rect is in screen pixels, because every tested point goes through
                // MeterToScreen first.
                lstWall[i].IsSelected = IsSelectedWalls(rect, lstWall[i]);
                if (lstWall[i].IsSelected)
                    m_OperationType = MultipleOperationType.Multiple;
            }
            //房间
            var lstRoom = floor.GetRooms();
            for (int i = 0; i < lstRoom.Count; i++)
            {
                lstRoom[i].IsSelected = IsSelectedRoom(rect, lstRoom[i]);
                if (lstRoom[i].IsSelected)
                    m_OperationType = MultipleOperationType.Multiple;
            }
            //柱子
            List<Pillar> listPillars = floor.GetPillars();
            for (int i = 0; i < listPillars.Count; i++)
            {
                listPillars[i].IsSelected = IsSelectedPillars(rect, listPillars[i]);
                if (listPillars[i].IsSelected)
                    m_OperationType = MultipleOperationType.Multiple;
            }
            //烟囱
            List<Flue> lstFlues = floor.GetFlues();
            for (int i = 0; i < lstFlues.Count; i++)
            {
                lstFlues[i].IsSelected = IsSelectedFlues(rect, lstFlues[i]);
                if (lstFlues[i].IsSelected)
                    m_OperationType = MultipleOperationType.Multiple;
            }
        }

        /// <summary>
        /// 判断是否有多选
        /// </summary>
        public bool HasMultipleObj()
        {
            // The out lists are discarded, and the || chain stops at the first kind that has a
            // selected object.
            List<Room> rooms = null;
            List<Wall> walls = null;
            List<Pillar> listPillar = null;
            List<Flue> lstFlues = null;
            List<WinDoorBase> lstWindoors = null;
            List<WallHole> lstWallholes = null;
            List<Rail> lstRail = null;
            if (RoomsIsSelected(out rooms) || WallsIsSelected(out walls) || PillarIsSelected(out listPillar) || FlueIsSelected(out lstFlues)
                || WindoorsSelected(out lstWindoors) || WallHolesSelected(out lstWallholes) || RailsSelected(out lstRail))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查多选状态
        /// </summary>
        public void UpdateMultipleSelectedState()
        {
            // Only lowers the state to None when no object of the seven kinds is flagged; it never
            // raises it to Multiple.
            if (!HasMultipleObj())
                m_OperationType = MultipleOperationType.None;
        }

        /// <summary>
        /// 删除多选物体
        /// </summary>
        public void DeleteMultipleObj()
        {
            // The deletions below are bracketed by Begin and End on the current floor. Rails,
            // win-doors and wall holes go first, then rooms, walls, pillars and flues. Each helper
            // re-reads the IsSelected flags, so whatever is flagged when this is called decides
            // what gets removed.
            FloorBaseStructureChangeAction.Begin(Sington<House>.Instance().GetCurrentFloor());

            //轨道
            DeletedRails();
            //门窗
            DeletedWinDoors();
            //墙洞
            DeletedWallHoles();
            //房间
            DeletedRooms();
            //墙
            DeletedWalls();
            //柱子
            DeletePillars();
            //烟囱
            DeleteFlues();

            m_OperationType = MultipleOperationType.None;

            FloorBaseStructureChangeAction.End(false);
            // Runs after End, so the divide-wall description line is redrawn from the floor as it
            // stands after all removals.
            UIMgr.UIController.Instance().GetView<Draw2DView>().UpdateDivideWallDesLine();
        }

        /// <summary>
        /// 删除多选门窗
        /// </summary>
        void DeletedWinDoors()
        {
            List<WinDoorBase> lstWindoors = null;
            // The selected items are first collected into a new list, and removal walks that list
            // instead of the floor's own list. Each removed item also gets
            // ShowDraw2DMenuView(false, ...).
            if (WindoorsSelected(out lstWindoors))
            {
                for (int i = 0; i < lstWindoors.Count; i++)
                {
                    var winDoor = lstWindoors[i];
                    Sington<House>.Instance().GetCurrentFloor().RemoveWinDoor(winDoor);

                    //去掉验收点文字墙面的菜单
                    Tool.UIHelper.Instance().ShowDraw2DMenuView(false, Vector2.zero, winDoor);
                }
            }
        }

        /// <summary>
        /// 删除多选墙洞
        /// </summary>
        void DeletedWallHoles()
        {
            List<WallHole> lstwallHoles = null;
            // Same collect-then-remove pattern as DeletedWinDoors, applied to wall holes.
            if (WallHolesSelected(out lstwallHoles))
            {
                for (int i = 0; i < lstwallHoles.Count; i++)
                {
                    Sington<House>.Instance().GetCurrentFloor().RemoveWallHole(lstwallHoles[i]);

                    //去掉验收点文字墙面的菜单
                    Tool.UIHelper.Instance().ShowDraw2DMenuView(false, Vector2.zero, lstwallHoles[i]);
                }
            }
        }

        /// <summary>
        /// 删除多选轨道
        /// </summary>
        void DeletedRails()
        {
            List<Rail> lstRail = null;
            // Same collect-then-remove pattern as DeletedWinDoors, applied to rails.
            if (RailsSelected(out lstRail))
            {
                for (int i = 0; i < lstRail.Count; i++)
                {
                    Sington<House>.Instance().GetCurrentFloor().RemoveRail(lstRail[i]);

                    //去掉验收点文字墙面的菜单
                    Tool.UIHelper.Instance().ShowDraw2DMenuView(false, Vector2.zero, lstRail[i]);
                }
            }
        }

        /// <summary>
        /// 删除多选房间
        /// </summary>
        void DeletedRooms()
        {
            List<Room> roomes = null;
            // The panel, view and area updates below run once, and only when at least one room was
            // removed.
            if (RoomsIsSelected(out roomes))
            {
                Floor floor = Sington<House>.Instance().GetCurrentFloor();
                for (int i = 0; i < roomes.Count; i++)
                {
                    floor.RemoveRoom(roomes[i]);
                }
                //如果有删除房间了 需要关闭界面菜单 
                Tool.UIHelper.Instance().ShowHouseSettingPanel(false);

                Tool.UIHelper.Instance().ShowFastMatWebView(false);
                //房屋数据信息重计算
                Sington<House>.Instance().UpdataHouseInfoParameter();
                UIMgr.UIController.Instance().GetView<Draw2DGlobalView>().SetViewArea(Sington<House>.Instance().GetHouseInfoCopy().m_fArea);

                UIMgr.UIController.Instance().GetModel<Draw2DView, Draw2DModel>().SetSelectedWall(null);
                Tool.UIHelper.Instance().ShowWallEditBox(false);
            }
        }

        /// <summary>
        /// 删除多选墙
        /// </summary>
        void DeletedWalls()
        {
            var floor = Sington<House>.Instance().GetCurrentFloor();
            List<Wall> walls = null;
            // Each wall's segment is deleted from the floor's OpLayer with OnDeleteWalls as the
            // callback. Clearing the model's selected wall and hiding the edit box repeat for
            // every wall.
            if (WallsIsSelected(out walls))
            {
                for (int i = 0; i < walls.Count; i++)
                {
                    UIMgr.UIController.Instance().GetModel<Draw2DView, Draw2DModel>().SetSelectedWall(null);
                    OpVertexManager.Instance().DeleteSegment(floor.OpLayer, walls[i].GetSegment(), OnDeleteWalls);
                    Tool.UIHelper.Instance().ShowWallEditBox(false);
                }
            }
        }
        #endregion

        #region 复合操作

        /// <summary>
        /// 检测房间是否在多选框内
        /// </summary>
        /// <param name="rect">多选框 </param>
        /// <param name="room">房间</param>
        /// <returns></returns>
        bool IsSelectedRoom(Rect rect, Room room)
        {
            // A null point array means the room is never selected. Otherwise one room vertex
            // inside the rect is enough, so a room only partly inside the box still counts.
            Vector2[] checkPoint = room.GetRoomPoints();

            if (checkPoint != null)
            {
                for (int i = 0; i < checkPoint.Length; i++)
                {
                    var point = MeterToScreen(checkPoint[i]);
                    if (rect.Contains(point))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 检测墙是否在多选框内
        /// </summary>
        /// <param name="rect">多选框 </param>
        /// <param name="wall">墙</param>
        /// <returns></returns>
        bool IsSelectedWalls(Rect rect, Wall wall)
        {
            // Tests the start and end of every draw line. A wall crossing the box with no endpoint
            // inside it is not selected.
            List<Segment2D> lstSegment = wall.GetDrawLines();
            for (int i = 0; i < lstSegment.Count; i++)
            {
                var pointStart = MeterToScreen(lstSegment[i].m_vStart);
                if (rect.Contains(pointStart))
                {
                    return true;
                }
                var pointEnd = MeterToScreen(lstSegment[i].m_vEnd);
                if (rect.Contains(pointEnd))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 检测柱子是否在多选框内
        /// </summary>
        /// <param name="rect">多选框 </param>
        /// <param name="pillar">柱子</param>
        bool IsSelectedPillars(Rect rect, Pillar pillar)
        {
            // Tests only the single point from Get2DPos, not the pillar's outline.
            var point = MeterToScreen(pillar.Get2DPos());
            if (rect.Contains(point))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检测烟囱是否在多选框内
        /// </summary>
        /// <param name="rect">多选框 </param>
        /// <param name="flue">烟囱</param>
        /// <returns></returns>
        bool IsSelectedFlues(Rect rect, Flue flue)
        {
            // Selected if any vertex of FluePoints falls inside the rect.
            List<Vector2> lstPolygon = flue.FluePoints;
            for (int i = 0; i < lstPolygon.Count; i++)
            {
                var point = MeterToScreen(lstPolygon[i]);
                if (rect.Contains(point))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 房间是否有多选
        /// </summary>
        /// <returns></returns>
        public bool RoomsIsSelected(out List<Room> lstRoom)
        {
            // The out list is always a new, non-null list, empty when nothing is selected, and the
            // return value equals "list is non-empty". The six sibling methods below follow the
            // same pattern.
            lstRoom = new List<Room>();
            var rooms = Sington<House>.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                if (rooms[i].IsSelected)
                {
                    lstRoom.Add(rooms[i]);
                }
            }
            return lstRoom.Count > 0;
        }
        /// <summary>
        /// 墙是否有多选
        /// </summary>
        /// <returns></returns>
        public bool WallsIsSelected(out List<Wall> lstWalls)
        {
            lstWalls = new List<Wall>();
            var Walls = Sington<House>.Instance().GetCurrentFloor().GetWalls();
            for (int i = 0; i < Walls.Count; i++)
            {
                if (Walls[i].IsSelected)
                {
                    lstWalls.Add(Walls[i]);
                }
            }
            return lstWalls.Count > 0;
        }

        /// <summary>
        /// 柱子是否有多选
        /// </summary>
        /// <returns></returns>
        public bool PillarIsSelected(out List<Pillar> listPillars)
        {
            listPillars = new List<Pillar>();
            var lstPillars = Sington<House>.Instance().GetCurrentFloor().GetPillars();
            for (int i = 0; i < lstPillars.Count; i++)
            {
                if (lstPillars[i].IsSelected)
                {
                    listPillars.Add(lstPillars[i]);
                }
            }
            return listPillars.Count > 0;
        }

        /// <summary>
        /// 烟囱是否有多选
        /// </summary>
        /// <returns></returns>
        public bool FlueIsSelected(out List<Flue> lstFlues)
        {
            lstFlues = new List<Flue>();
            var flues = Sington<House>.Instance().GetCurrentFloor().GetFlues();
            for (int i = 0; i < flues.Count; i++)
            {
                if (flues[i].IsSelected)
                {
                    lstFlues.Add(flues[i]);
                }
            }
            return lstFlues.Count > 0;
        }

        /// <summary>
        /// 门窗是否有多选
        /// </summary>
        /// <returns></returns>
        public bool WindoorsSelected(out List<WinDoorBase> LstWindoors)
        {
            LstWindoors = new List<WinDoorBase>();
            var lstWinDoors = Sington<House>.Instance().GetCurrentFloor().GetWinDoors();
            for (int i = 0; i < lstWinDoors.Count; i++)
            {
                if (lstWinDoors[i].IsSelected)
                {
                    LstWindoors.Add(lstWinDoors[i]);
                }
            }
            return LstWindoors.Count > 0;
        }

        /// <summary>
        /// 墙洞是否有多选
        /// </summary>
        /// <returns></returns>
        public bool WallHolesSelected(out List<WallHole> LstWallHoles)
        {
            LstWallHoles = new List<WallHole>();
            var lstWallHoles = Sington<House>.Instance().GetCurrentFloor().GetWallHoles();
            for (int i = 0; i < lstWallHoles.Count; i++)
            {
                if (lstWallHoles[i].IsSelected)
                {
                    LstWallHoles.Add(lstWallHoles[i]);
                }
            }
            return LstWallHoles.Count > 0;
        }

        /// <summary>
        /// 轨道是否有多选
        /// </summary>
        /// <param name="LstRail"></param>
        /// <returns></returns>
        public bool RailsSelected(out List<Rail> LstRail)
        {
            LstRail = new List<Rail>();
            var lstRails = Sington<House>.Instance().GetCurrentFloor().GetRails();
            for (int i = 0; i < lstRails.Count; i++)
            {
                if (lstRails[i].IsSelected)
                {
                    LstRail.Add(lstRails[i]);
                }
            }
            return LstRail.Count > 0;
        }

        /// <summary>
        /// 清空多选状态
        /// </summary>
        public void ClearMultipleSelecteOperation()
        {
            // Resets the state to None and clears IsSelected on all seven object kinds of the
            // current floor.
            m_OperationType = MultipleOperationType.None;
            ClearSelectedRails();
            ClearSelectedWallHoles();
            ClearSelectedWinDoors();
            ClearSelectedRooms();
            ClearSelectedWalls();
            ClearSelectedFlues();
            ClearSelectedPillars();
        }
        /// <summary>
        /// 去掉房间多选状态
        /// </summary>
        void ClearSelectedRooms()
        {
            var rooms = Sington<House>.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                rooms[i].IsSelected = false;
            }
        }
        /// <summary>
        /// 清空墙选中状态
        /// </summary>
        void ClearSelectedWalls()
        {
            var walls = Sington<House>.Instance().GetCurrentFloor().GetWalls();
            for (int i = 0; i < walls.Count; i++)
            {
                walls[i].IsSelected = false;
            }
        }

        /// <summary>
        /// 清空门窗选择
        /// </summary>
        void ClearSelectedWinDoors()
        {
            var lstWindoors = Sington<House>.Instance().GetCurrentFloor().GetWinDoors();
            for (int i = 0; i < lstWindoors.Count; i++)
            {
                lstWindoors[i].IsSelected = false;
            }
        }
        /// <summary>
        /// 清空墙洞选择
        /// </summary>
        void ClearSelectedWallHoles()
        {
            var lstWallHoles = Sington<House>.Instance().GetCurrentFloor().GetWallHoles();
            for (int i = 0; i < lstWallHoles.Count; i++)
            {
                lstWallHoles[i].IsSelected = false;
            }
        }
        /// <summary>
        /// 清空轨道花洒折射杆选择状态
        /// </summary>
        void ClearSelectedRails()
        {
            var lstRails = Sington<House>.Instance().GetCurrentFloor().GetRails();
            for (int i = 0; i < lstRails.Count; i++)
            {
                lstRails[i].IsSelected = false;
            }
        }
        /// <summary>
        /// 清空柱子选中状态
        /// </summary>
        void ClearSelectedPillars()
        {
            var pillars = Sington<House>.Instance().GetCurrentFloor().GetPillars();
            for (int i = 0; i < pillars.Count; i++)
            {
                pillars[i].IsSelected = false;
            }
        }

        /// <summary>
        /// 清空烟囱选中状态
        /// </summary>
        void ClearSelectedFlues()
        {
            var flues = Sington<House>.Instance().GetCurrentFloor().GetFlues();
            for (int i = 0; i < flues.Count; i++)
            {
                flues[i].IsSelected = false;
            }
        }

        /// <summary>
        /// 由两个对角点得到矩形框
        /// </summary>
        /// <returns></returns>
        public Rect GetRectData(Vector2 firstPoint, Vector2 secondPoint)
        {
            // Accepts the two corners in any order. For example, (10,50) and (30,20) give min
            // (10,20) and max (30,50), a 20 by 30 rect. The search starts from ±1e8, so
            // coordinates are assumed to lie within that range.
            Vector2[] points = new Vector2[4];

            points[0] = firstPoint;
            points[1] = new Vector2(firstPoint.x, secondPoint.y);
            points[2] = secondPoint;
            points[3] = new Vector2(secondPoint.x, firstPoint.y);

            Rect rect = new Rect();
            Vector2 vMin = new Vector2(100000000f, 100000000f);
            Vector2 vMax = -vMin;
            for (int i = 0; i < points.Length; i++)
            {

                vMin.x = Mathf.Min(vMin.x, points[i].x);
                vMin.y = Mathf.Min(vMin.y, points[i].y);

                vMax.x = Mathf.Max(vMax.x, points[i].x);
                vMax.y = Mathf.Max(vMax.y, points[i].y);
            }
            rect.min = vMin;
            rect.max = vMax;
            return rect;

        }
        /// <summary>
        /// 获取矩框四个点
        /// </summary>
        /// <returns></returns>
        public Vector2[] GetRectPoints(Rect rect)
        {
            // Index layout: 0 is min, 1 is (max.x, min.y), 2 is (min.x, max.y) and 3 is max.
            var min = rect.min;
            var max = rect.max;
            Vector2[] points = new Vector2[4];
            points[0] = min;
            points[2] = new Vector2(min.x, max.y);
            points[3] = max;
            points[1] = new Vector2(max.x, min.y);
            return points;
        }

        /// <summary>
        /// 将操作层空间坐标转屏幕空间坐标
        /// </summary>
        /// <param name="ptInOpLayer">操作层空间坐标</param>
        /// <returns></returns>
        Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            // Negates y, scales by the zoomed pixels per meter, then adds the pixel origin. For
            // example, with 100 pixels per meter and origin (400,300), the point (2,1) becomes
            // (2,-1) * 100 + (400,300) = (600,200).
            var model = UIMgr.UIController.Instance().GetModel<Draw2DView, Draw2DModel>();
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer *= model.GetPixelPerMeter();
            return ptInOpLayer + model.GetPixelOrigin();
        }

        /// <summary>
        /// 删除墙回调
        /// </summary>
        /// <param name="layer"></param>
        void OnDeleteWalls(OperationLayer layer)
        {
            // Passes the layer from DeleteSegment to floor.OnFinishDraw, then refreshes the view's
            // descriptions for that floor.
            var floor = Sington<House>.Instance().GetCurrentFloor();
            floor.OnFinishDraw(layer);
            UIMgr.UIController.Instance().GetView<Draw2DView>().OnRefreshDes(floor);
        }
        #endregion

        #region 封修改逻辑
        /// <summary>
        /// 删除烟囱
        /// </summary>
        void DeleteFlues()
        {
            // Each selected flue is deleted through the FlueOperation singleton rather than
            // directly on the floor.
            var lstFlues = Sington<House>.Instance().GetCurrentFloor().GetFlues();
            for (int i = 0; i < lstFlues.Count; i++)
            {
                if (lstFlues[i].IsSelected)
                {
                    Sington<FlueOperation>.Instance().DeleteFlue(lstFlues[i]);
                }
            }
        }
        /// <summary>
        /// 删除柱子
        /// </summary>
        void DeletePillars()
        {
            // Each selected pillar is deleted through the PillarOperation singleton rather than
            // directly on the floor.
            var lstPillars = Sington<House>.Instance().GetCurrentFloor().GetPillars();
            for (int i = 0; i < lstPillars.Count; i++)
            {
                if (lstPillars[i].IsSelected)
                {
                    Sington<PillarOperation>.Instance().DeletePillar(lstPillars[i]);
                }
            }
        }
        #endregion
    }
}
