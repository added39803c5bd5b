/*
 * Holds the state of the drop-ceiling editing view. It keeps the pan centre and zoom (pixels per
 * meter times a scale factor, with 0.5 m grid cells) and the index of the room being edited. It
 * also holds hover and selection references for rooms, walls, windows and doors, vertices, lines,
 * curves and ceilings. Only SetCenter and ScalePixel call PostChanged; the other setters just
 * store their argument. ClearHover and ClearSelected reset their two groups.
 */
using MinoLix.Callback;
using MinoLix.OM;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.Modeling.Floor;
using MinoLix.Modeling;
using MinoLix;
using MinoLix.CameraMgr;
using MinoLix.CAMgr;
using MinoLix.UIMgr;
using MinoLix.UndoRedo;
using MinoLix.UndoRedo.Base;
using MinoLix.UndoRedo.Command;
using MinoLix.UndoRedo.Target;


namespace MinoLix.DropCeilings
{
    /// <summary>
    /// 吊顶编辑模块数据模型类
    /// </summary>
    public class DropCeilingEditModel : UIModel
    {
        /// <summary>
        /// Lower limit for the zoom factor; ScalePixel rejects a new scale that CGMath.IsZeroFloat
        /// treats as zero within this tolerance.
        /// </summary>
        const float MIN_PIXEL_SCALE = 0.1f;

        //################ 纯视图数据接口 #########################
        #region 纯视图数据
        private Vector2 m_vCenter = Vector2.zero;
        private float m_fMeterPerGrid = 0.5f;
        private float m_fPixelPerMeter = DefaultProperty.PIXEL_PER_METER;
        private float m_fPixelScale = 1f;

        /// <summary>
        /// Pixels across one grid cell. For example, at 100 pixels per meter and scale 1.2, a 0.5 m
        /// cell is 60 pixels.
        /// </summary>
        public float GetPixelPerGrid()
        {
            return m_fPixelPerMeter * m_fPixelScale * m_fMeterPerGrid;
        }


        public Vector2 GetPixelOrigin()
        {
            return m_vCenter;
        }
        
        private int m_nRestoreIndex;
        public int RestoreIndex
        {
            get
            {
                return m_nRestoreIndex;
            }

            set
            {
                // Negative values are stored as 0.
                if (value < 0)
                    value = 0;
                m_nRestoreIndex = value;
            }
        }

        #endregion


        //################ 纯模型数据接口 #########################
        #region 纯模型数据
        //当前施工蓝图索引
        private int m_EditRoomIndex = -1;

        public int EditRoomIndex
        {
            get
            {
                return m_EditRoomIndex;
            }

            set
            {
                m_EditRoomIndex = value;
            }
        }

        //每米像素数
        public float GetPixelPerMeter()
        {
            return m_fPixelPerMeter * m_fPixelScale;
        }

        public float GetPixelScale()
        {
            return m_fPixelScale;
        }

        public void ScalePixel(float fScale)
        {
            // The argument is added to the current scale, not multiplied. For example, 1.0 + 0.2
            // gives 1.2, which is stored and posted. A negative result, or one near zero, is
            // ignored with no notification.
            float fNewValue = m_fPixelScale + fScale;
            if (!CGMath.IsZeroFloat(fNewValue, MIN_PIXEL_SCALE) && fNewValue >= 0)
            {
                m_fPixelScale = fNewValue;
                PostChanged();
            }
        }

        /// <summary>
        /// A plain flag of this model, separate from DropCeiling.IsAttachLamp.
        /// </summary>
        public bool IsAttachLamp { get; set; }

        public void SetCenter(Vector2 vCenter)
        {
            m_vCenter = vCenter;
            // A pan notifies listeners at once.
            PostChanged();
        }

        //房间
        private Room m_ClickRoom;
        public void SetClickRoom(Room room)
        {
            m_ClickRoom = room;
        }
        public Room GetClickRoom()
        {
            return m_ClickRoom;
        }

        private Room m_HoverRoom;
        public void SetHoverRoom(Room room)
        {
            m_HoverRoom = room;
        }
        private Room m_OpeRoom;
        public Room GetCurOpeRoom()
        {
            return m_OpeRoom;
        }
        public void SetCurOpeRoom(Room room)
        {
            m_OpeRoom = room;    
        }
        public Room GetHoverRoom()
        {
            return m_HoverRoom;
        }

        //门窗
        private List<WinDoorBase> m_SelectWindoors;
        public List<WinDoorBase> GetDrawWindoors()
        {
            return m_SelectWindoors;
        }
        public void SetDrawWindoors(List<WinDoorBase> windoors)
        {
            m_SelectWindoors = windoors;
        }

        //墙体
        private List<Wall> m_SelectWalls;
        public List<Wall> GetDrawWalls()
        {
            return m_SelectWalls;
        }
        public void SetDrawWalls(List<Wall> walls)
        {
            m_SelectWalls = walls;
        }
        //房间
        private List<Room> m_SelectRooms;

        public void SetDrawRooms(List<Room> rooms)
        {
            m_SelectRooms = rooms;
        }

        public List<Room> GetDrawRooms()
        {
            return m_SelectRooms;
        }


        private OperationVertex m_SelectedPoint;
        public void SetSelectedPoint(OperationVertex vertex)
        {
            m_SelectedPoint = vertex;
        }
        public OperationVertex GetSelectedPoint()
        {
            return m_SelectedPoint;
        }
        public void ResetSelectedPoint()
        {
            // The selected vertex is cleared only when it is not also the hovered vertex (a
            // reference compare), so a vertex under the cursor stays selected.
            if (m_SelectedPoint != null && m_HoverPoint != m_SelectedPoint)
            {
                m_SelectedPoint = null;
            }
        }


        private OperationVertex m_HoverPoint;
        public void SetHoverPoint(OperationVertex vertex)
        {
            m_HoverPoint = vertex;
        }
        public OperationVertex GetHoverPoint()
        {
            return m_HoverPoint;
        }

        private DropCeilLine m_HoverLine;
        public void SetHoverLine(DropCeilLine line)
        {
            m_HoverLine = line;
        }
        public DropCeilLine GetHoverLine()
        {
            return m_HoverLine;
        }

        /// <summary>
        /// Owned list; SetHoverCurverLine copies the argument into it, and the getter hands out
        /// this same live list.
        /// </summary>
        private List<DropCeilLine> m_HoverCurverLines = new List<DropCeilLine>();
        public void SetHoverCurverLine(List<DropCeilLine> lines)
        {
            // Clear then AddRange copies the lines in, so later changes to the caller's list do
            // not show here; a null argument makes AddRange throw.
            m_HoverCurverLines.Clear();
            m_HoverCurverLines.AddRange(lines);
        }
        public List<DropCeilLine> GetHoverCurverLine()
        {
            return m_HoverCurverLines;
        }
        private Curver m_Curver;
        public void SetCurver(Curver curver)
        {
            m_Curver = curver;
        }
        /// <summary>
        /// Returns the curve set by SetCurver, which is the hover curve.
        /// </summary>
        public Curver GetHoveCurver()
        {
            return m_Curver;
        }

        private Curver m_SelectedCurver;
        public void SetSelectedCurver(Curver curver)
        {
            m_SelectedCurver = curver;
        }
        public Curver GetSelectedCurver()
        {
            return m_SelectedCurver;
        }

        private DropCeilLine m_SelectLine;
        public void SetSelectedLine(DropCeilLine line)
        {
            m_SelectLine = line;
        }
        public DropCeilLine GetSelectedLine()
        {
            return m_SelectLine;
        }


        private DropCeiling m_ClickDropCeil;

        public void SetSelectedDropCeil(DropCeiling dropCeil)
        {
            m_ClickDropCeil = dropCeil;
        }
        public DropCeiling GetSelectedDropCeil()
        {
            return m_ClickDropCeil;
        }
        private DropCeiling m_HoverDropCeil;

        public DropCeiling GetHoverDropCeil()
        {
            return m_HoverDropCeil;
        }

        public void SetHoverDropCeil(DropCeiling dropCeil)
        {
            m_HoverDropCeil = dropCeil;
        }


        //清除悬突数据
        public void ClearHover()
        {
            // Leaves the hover curve from SetCurver untouched.
            m_HoverDropCeil = null;
            m_HoverLine = null;
            m_HoverCurverLines.Clear();
            m_HoverPoint = null;
            m_HoverRoom = null;
        }

        //清除选择数据
        public void ClearSelected()
        {
            // Leaves the selected curve, the clicked room, the selected ceiling and the current
            // operation room untouched.
            m_SelectedPoint = null;
            m_SelectLine = null;
            m_SelectRooms = null;
            m_SelectWalls = null;
            m_SelectWindoors = null;
        }
        #endregion
    }
}
