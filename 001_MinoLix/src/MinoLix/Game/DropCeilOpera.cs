/*
 * Edits the drop-ceiling outline of one room as a singleton. It supports drawing new polylines,
 * rectangles and circles, and dragging an existing point, line or curve control point. A Begin*
 * call resets the shared state and binds the room, its drop-ceiling operation layer, the mode and
 * an end callback. Update is then fed cursor positions in meters: UpdatePoint snaps them to nearby
 * coordinates and moves m_vFirst/m_vSecond according to m_eClickMode, and the drag modes move
 * layer geometry. FinishDragging advances the click state on each click, and SetLength applies
 * typed lengths from the length input view. Every commit goes through PostChange and is framed by
 * Begin/End of the AMT_DropCeiling2D action so it lands in one undo step.
 */
using MinoLix.DropCeilings;
using MinoLix.Game.HouseManager;
using MinoLix.OM;
using MinoLix.Draw2D;
using MinoLix.UIMgr;
using System.Collections.Generic;
using MinoLix.Tool;
using UnityEngine.UI;
using System.Linq;
using UnityEngine;
using System;
using MinoLix.Actions;
using PritaDex.OM.GPCWrapper;
using Newtonsoft.Json.Linq;

namespace MinoLix.Game
{
    public class DropCeilOpera : Sington<DropCeilOpera>
    {
        /// <summary>
        /// Chooses what Update and FinishDragging do with the cursor; the three draw modes use the
        /// click state machine, while the three drag modes move existing geometry.
        /// </summary>
        public enum OpMode
        {
            OM_None,                    // None

            OM_DragPoint,               // 拖拽点
            OM_DragLine,                // 拖拽线
            OM_DrawNewLine,
            OM_DrawNewRect,
            OM_DrawCircle,
            OM_DragCurver,              // 拖拽曲线控制点
        };

        /// <summary>
        /// Click state for the draw modes: CM_First waits for the start point and CM_Second follows
        /// the cursor after it. CM_ConfirmedOnePoint is reached only for rectangles, once a typed
        /// width has fixed the x of the second corner.
        /// </summary>
        public enum ClickMode
        {
            CM_None,            // None
            CM_First,           // CM_First
            CM_Second,          // CM_Second
            CM_ConfirmedOnePoint// 已经确定矩形第一个边

        };

        /// <summary>
        /// Per-axis snap distance in meters used by IsAdsorbPointX/IsAdsorbPointY. The cursor's x
        /// or y jumps to a reference point's coordinate when it is closer than 0.06 on that axis
        /// alone.
        /// </summary>
        private const float AdsorbThreshold = 0.06f;

        private float m_fAnchorPointTolerance = 0.121f;

        /// <summary>
        /// Minimum radius in meters (0.35) for a new circle and for a dragged curve control point;
        /// smaller radii are ignored rather than applied.
        /// </summary>
        private float m_ValideRadius = 35.0f / 100.0f;//曲线最低范围为35cm

        /// <summary>
        /// True between a Begin* call and Reset or SetOpModel(OM_None); Update does nothing while
        /// it is false.
        /// </summary>
        private bool m_bInOperation = false;

        private bool m_bDirty = false;

        /// <summary>
        /// Set by BeginDragLine and BeginDragPoint so the undo action is opened lazily, on the
        /// first move that passes the validity checks, and cleared once it has been opened.
        /// </summary>
        private bool m_BeginActoin2D = false;

        /// <summary>
        /// Refilled on every UpdateAdsorbPoints call with the reference points that supplied the
        /// snapped y (horizontal list) or x (vertical list), and exposed read-only below.
        /// </summary>
        private List<OperationVertex> lstHorizontalAdsorbPoints=new List<OperationVertex>();
        private List<OperationVertex> lstVerticalAdsorbPoints = new List<OperationVertex>();
        public List<OperationVertex> HorizontalAdsorbPoints { get { return lstHorizontalAdsorbPoints; } }
        public List<OperationVertex> VerticalAdsorbPoints { get { return lstVerticalAdsorbPoints; } }
        private OperationLayer m_OpeLayer = null;
        private OperationVertex m_OpeVert = null;//操作点
        private Segment m_OpeLine = null;//操作线
        private Curver m_OpeCurver = null;//正在拖拽的曲线
        private HouseManager.Room m_OpeRoom = null;

        /// <summary>
        /// Shared by UpdatePoint, FinishDragging, SetLength and DeleteCurrentPoint; together with
        /// m_vFirst and m_vSecond it is the whole state of a shape being drawn.
        /// </summary>
        private ClickMode m_eClickMode = ClickMode.CM_First;
        private Vector2 m_vFirst = Vector2.zero;
        private Vector2 m_vSecond = Vector2.zero;
        public Vector2 SecondPoint { get { return m_vSecond; } }
        public Vector2 FirstPoint { get { return m_vFirst; } }


        /// <summary>
        /// Outside the drag modes this holds committed points of the current shape. IniVertexList
        /// first fills it with a snapshot of the layer's vertex positions.
        /// </summary>
        List<Vector2> m_lstVertex = new List<Vector2>();//上一次的点集合
        //拖动的点坐标集合
        List<Vector2> m_lstDragingPoint = new List<Vector2>();
        List<OperationLayer> m_SaveOpLayer = new List<OperationLayer>();
        //黄色顶点集合
        List<OperationVertex> m_lstOpeVertex = new List<OperationVertex>();
        //新增线段或矩形，拖动前的闭环的个数，用于polygon布尔运算
        int m_OldCloseRingCount = 0;
        public int OldCloseRingCount { get { return m_OldCloseRingCount; } }
        /// <summary>
        /// Resolved once, when the singleton is constructed, and used for meter/screen conversion
        /// while drawing.
        /// </summary>
        DropCeilingEditView m_editView=Sington<UIController>.Instance().GetView<DropCeilingEditView>();
        OperationLayer.OnEndOperation m_cbOnEndOperation = null;
        /// <summary>
        /// 返回之前点击的模式
        /// </summary>
        /// <returns></returns>
        public ClickMode GetCurClickMode()
        {
            return m_eClickMode;
        }
        /// <summary>
        /// 当前编辑板是否修改
        /// </summary>
        /// <returns></returns>
        public bool IsDirty()
        {
            return m_bDirty;
        }
        /// <summary>
        /// 标记为是否修改; without an argument, marks it modified.
        /// </summary>
        /// <param name="dirty"></param>
        public void MarkDirty(bool dirty = true)
        {
            m_bDirty = dirty;
        }
        /// <summary>
        /// 插入操作的点
        /// </summary>
        /// <param name="opePos"></param>
        public void InsertPoint(OperationVertex opePos)
        {
            if (!m_lstOpeVertex.Contains(opePos))
            {
                m_lstOpeVertex.Add(opePos);
            }
        }

        /// <summary>
        /// 获取当前绘制的点
        /// </summary>
        /// <returns></returns>
        public List<OperationVertex> GetVertexList()
        {
            return m_lstOpeVertex;
        }

        private float m_fPointTolerance;
        public float PointTolerance { get { return m_fPointTolerance; } set { m_fPointTolerance = value; } }

        public float AnchorPointTolerance { get { return m_fAnchorPointTolerance; } }

        /// <summary>
        /// 开始拖动
        /// </summary>
        /// <param name="room"></param>
        /// <param name="eMode"></param>
        public void BeginOperation(Floor floor, HouseManager.Room room, OpMode eMode, OperationLayer.OnEndOperation endOperation)
        {
            // Reset must run first: it clears the lists and forces OM_None and CM_First, and the
            // lines below then set the new mode and operating flag.
            Reset();
            UpdateRoomLayer(room.GetInnerPoints());
            m_OpeLayer = room.GetDropCeilsLayer();
            m_eOpMode = eMode;
            m_bInOperation = true;
            m_OpeRoom = room;
            m_cbOnEndOperation = endOperation;
            // Runs after m_OpeLayer is assigned, because it reads the layer's vertices.
            IniVertexList();
        }
        /// <summary>
        /// 拖动线
        /// </summary>
        /// <param name="room"></param>
        /// <param name="seg"></param>
        public void BeginDragLine(Floor floor, HouseManager.Room room, Segment seg, OperationLayer.OnEndOperation cbOnEndOperation = null)
        {
            Reset();
            UpdateRoomLayer(room.GetInnerPoints());
            m_OpeLayer = room.GetDropCeilsLayer();
            m_eOpMode = OpMode.OM_DragLine;
            m_OpeLine = seg;
            m_bInOperation = true;
            m_OpeRoom = room;
            m_cbOnEndOperation = cbOnEndOperation;
            m_BeginActoin2D = true;
            IniVertexList();
        }
        /// <summary>
        /// 拖动点
        /// </summary>
        /// <param name="room"></param>
        /// <param name="vertex"></param>
        public void BeginDragPoint(Floor floor,HouseManager.Room room, OperationVertex vertex, OperationLayer.OnEndOperation cbOnEndOperation = null, OperationLayer.OnEndOperation cbOnDragOperation = null)
        {
            Reset();
            UpdateRoomLayer(room.GetInnerPoints());
            m_OpeLayer = room.GetDropCeilsLayer();
            m_eOpMode = OpMode.OM_DragPoint;
            m_OpeVert = vertex;
            m_bInOperation = true;
            m_OpeRoom = room;
            m_cbOnEndOperation = cbOnEndOperation;
            m_BeginActoin2D = true;
            IniVertexList();
        }

        /// <summary>
        /// 拖动曲线控制点
        /// </summary>
        /// <param name="room"></param>
        /// <param name="floor"></param>
        /// <param name="cur"></param>
        /// <param name="cbOnEndOperation"></param>
        public void BeginDragCurver(Floor floor, HouseManager.Room room,Curver cur, OperationLayer.OnEndOperation cbOnEndOperation = null)
        {
            Reset();
            UpdateRoomLayer(room.GetInnerPoints());
            m_OpeLayer = room.GetDropCeilsLayer();
            m_eOpMode = OpMode.OM_DragCurver;
            m_OpeCurver = cur;
            m_bInOperation = true;
            m_OpeRoom = room;
            m_cbOnEndOperation = cbOnEndOperation;
            IniVertexList();
        }

        /// <summary>
        /// 结束拖拽曲线
        /// </summary>
        public void EndDragCurver()
        {
            m_eOpMode = OpMode.OM_None;
        }



        /// <summary>
        /// 房间点改变时，更新操作层
        /// </summary>
        /// <param name="roomPoints"></param>
        private void UpdateRoomLayer(List<Vector2> roomPoints)
        {
            //房间少于3个点则返回
            if (roomPoints == null || roomPoints.Count < 3) { return; }
            OperationLayer layer = new OperationLayer();
            Vector2 vPre = roomPoints[roomPoints.Count - 1];
            for (int i = 0; i < roomPoints.Count; ++i)
            {
                Vector2 vCur = roomPoints[i];
                layer.AddLine(vPre, vCur, true);
                vPre = vCur;
            }
        }

        /// <summary>
        /// Snapshots the current layer vertex positions into m_lstVertex and empties the
        /// in-progress polyline; TestAdsorbInfo later iterates this snapshot.
        /// </summary>
        private void IniVertexList()
        {
            m_lstVertex.Clear();
            m_lstDragingPoint.Clear();
            foreach (var vert in m_OpeLayer.GetLayerVertexList())
            {
                m_lstVertex.Add(vert.GetVector());
            }
        }

        /// <summary>
        /// 拖拽点
        /// </summary>
        /// <param name="vMeterPos">当前鼠标位置</param>
        private void DragPoint(Vector2 vMeterPos)
        {
            OperationVertex combined = null;
            AdsorbInfo adsorbInfo = new AdsorbInfo();
            // AdjustPoint may rewrite vMeterPos to a snapped position and reports which vertices
            // or segment it snapped to.
            adsorbInfo = m_OpeLayer.AdjustPoint(m_OpeVert.GetVector(), ref vMeterPos, true, true);
            // m_vSecond records the snapped cursor even when the move is rejected just below.
            m_vSecond = vMeterPos;
            if (!m_OpeLayer.TestCanMove(m_OpeVert, vMeterPos))
            {
                return;
            }

            // The undo action opens only here, after TestCanMove passes, so a press that never
            // produces a valid move records nothing.
            if (m_BeginActoin2D)
            {
                ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_OpeRoom);
                m_BeginActoin2D = false;
            }

            // Only an identical vertex on both axes counts as a coincident point; separate
            // horizontal and vertical snap targets just align the coordinates.
            if (adsorbInfo.HorOpPoint != null && adsorbInfo.VerOpPoint != null && adsorbInfo.HorOpPoint == adsorbInfo.VerOpPoint)
            {
                combined = adsorbInfo.HorOpPoint;
            }
            else
            {
                combined = null;
            }
            if (adsorbInfo.AdsorbSeg != null)
            {
                return;
            }
            m_OpeLayer.UpdatePointPosition(m_OpeVert, vMeterPos);
            if (combined != null)
            {
                // Merging happens after the position update, so the dragged vertex already sits on
                // the target when the layer combines them.
                m_OpeLayer.CombinePoints(m_OpeVert, combined);
            }
            m_bDirty = true;

        }

        /// <summary>
        /// 拖拽线
        /// </summary>
        /// <param name="vMeterPos">当前鼠标位置</param>
        private void DragLine(Vector2 vMeterPos)
        {
            OperationVertex opeStart = m_OpeLine.GetStart();
            OperationVertex opeEnd = m_OpeLine.GetEnd();
            Vector2 vDir = CGMath.VectorNormal(opeEnd - opeStart);
            Vector2 vStart = opeStart.GetVector();
            Vector2 vEnd = opeEnd.GetVector();

            //线的中点数据
            Vector2 vMid = (vStart + vEnd) * 0.5f;
            // vPos is the offset from the segment midpoint to the point CGMath.ProjectPointToLine
            // returns for the cursor. Both endpoints are shifted by this same vector, so the
            // segment keeps its length and direction.
            Vector2 vPos = CGMath.ProjectPointToLine(vMid, vDir, vMeterPos) - vMid;//求鼠标点到线段中垂线的距离向量

            if (!m_OpeRoom.IsPointInRoom(vStart + vPos) || !m_OpeRoom.IsPointInRoom(vEnd + vPos))
            {
                return;
            }


            if (m_BeginActoin2D)
            {
                ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_OpeRoom);
                m_BeginActoin2D = false;
            }
            bool snapHorz = true;
            // AdjustLine may shorten or redirect vPos so the moved line snaps to other geometry;
            // snapHorz is passed by reference and may be changed by it.
            m_OpeLayer.AdjustLine(m_OpeLine, ref vPos, ref snapHorz, true);//中间方法，操作点，操作线，线移动向量
            // An offset under 0.0001 on both axes means the snap cancelled the move. The
            // assignment to vMeterPos only changes the local copy.
            if (CGMath.IsZeroVector2(vPos, 0.0001f))
            {
                vMeterPos = m_vSecond;
                return;
            }
            // m_bDirty is set only when TestMove reports the line actually moved, while m_vSecond
            // is updated either way.
            if (m_OpeLayer.TestMove(m_OpeLine, vPos))
            {
                m_bDirty = true;
            }
            m_vSecond = vMeterPos;
        }

        /// <summary>
        /// 找到距离鼠标点最近的图层吸附点
        /// </summary>
        /// <param name="vMeterPos"></param>
        /// <param name="info"></param>
        /// <param name="opelayer"></param>
        private void TestAdsorbInfo(ref Vector2 vMeterPos, ref AdsorbInfo info, OperationLayer opelayer)
        {

            info = opelayer.AdjustPoint(m_vFirst, ref vMeterPos, bDragSecond, false);
            AdsorbInfo nfo = new AdsorbInfo();
            for (int i = 1; i < m_lstVertex.Count; i++)
            {
                nfo = opelayer.AdjustPoint(m_lstVertex[i], ref vMeterPos, bDragSecond, false);
                if (nfo.HorOpPoint != null)
                {
                    if (info.HorOpPoint == null)
                    {
                        info.HorOpPoint = nfo.HorOpPoint;
                    }
                    else if (Vector2.Distance(vMeterPos, info.HorOpPoint.GetVector()) > Vector2.Distance(vMeterPos, nfo.HorOpPoint.GetVector()))
                    {
                        info.HorOpPoint = nfo.HorOpPoint;
                    }
                }
                if (nfo.VerOpPoint != null)
                {
                    if (info.VerOpPoint == null)
                    {
                        info.VerOpPoint = nfo.VerOpPoint;
                    }
                    else if (Vector2.Distance(vMeterPos, info.VerOpPoint.GetVector()) > Vector2.Distance(vMeterPos, nfo.VerOpPoint.GetVector()))
                    {
                        info.VerOpPoint = nfo.VerOpPoint;
                    }
                }

            }
        }


        /// <summary>
        /// 拖拽曲线
        /// </summary>
        /// <param name="vMeterPos"></param>
        private void DragCurverCtrlPoint(Vector2 vMeterPos)
        {
            if (m_OpeCurver != null)
            {
                float radius = (m_OpeCurver.CenterPoint - vMeterPos).magnitude;
                // Samples the would-be circle as 64 points so DrawCircleValid can test containment
                // and crossings on a polygon.
                Vector3[] positions = CGMath.CirclePoints(m_OpeCurver.CenterPoint, Vector3.right, Vector3.up, radius,64);

                if (!m_OpeRoom.IsPointInRoom(vMeterPos) || !(DrawCircleValid(positions)))
                {
                    return;
                }
                // The length readout follows the cursor even when the radius is too small to
                // apply.
                UIController.Instance().GetView<LengthInputView>().SetVector(m_OpeCurver.CenterPoint, vMeterPos, 30f);

                // Example: a cursor 0.3 m from the center updates the readout, but the curve keeps
                // its old control point until the radius exceeds 0.35 m.
                if (radius > m_ValideRadius)
                {
                    m_OpeCurver.SetControlPoint(vMeterPos);
                }
            }
        }

        /// <summary>
        /// 重置 点的信息
        /// </summary>
        public void ResetPointInfo()
        {
            m_lstVertex.Clear();
            m_lstDragingPoint.Clear();
            m_SaveOpLayer.Clear();
            m_eClickMode = ClickMode.CM_First;
            Sington<UIHelper>.Instance().ShowLengthInputView(false, null, null);
            Sington<UIHelper>.Instance().ShowLengthLabelView(false, null, "");
        }
        /// <summary>
        /// Read by TestAdsorbInfo and cleared by Reset; no code in this class sets it to true.
        /// </summary>
        private bool bDragSecond = false;

        /// <summary>
        /// Handles a click in the draw modes. The first click opens the undo action and shows the
        /// length input; later clicks extend or commit the shape. A commit runs PostChange,
        /// ResetPointInfo and ActionManager End in that order, so the committed geometry is inside
        /// the undo step.
        /// </summary>
        public void FinishDragging()
        {
            Sington<UIController>.Instance().GetView<LengthInputView>().EndEdit();
            switch (m_eOpMode)
            {
                case OpMode.OM_DrawNewLine:
                    if (ClickMode.CM_First == m_eClickMode)//第一次
                    {
                        //开始行为记录
                        ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_OpeRoom);
                        //记录下当前编辑器区域的闭环数量
                        m_OldCloseRingCount = GetEditingRings().Count;

                        Sington<UIHelper>.Instance().ShowLengthInputView(true, Sington<UIController>.Instance().GetView<DropCeilingEditView>().MeterToScreen, SetLength);
                        m_eClickMode = ClickMode.CM_Second;
                        m_lstDragingPoint.Add(m_vFirst);
                        // The input view starts on a vector from m_vFirst to a point 0.0001 m to
                        // its right, so the two ends it receives are distinct.
                        UIController.Instance().GetView<LengthInputView>().SetVector(m_vFirst, m_vFirst+new Vector2(0.0001f,0), 30f);
                    }
                    else if (ClickMode.CM_Second == m_eClickMode)
                    {
                        // Appended before IsExistPoint runs; that is why IsExistPoint skips the
                        // last list entry.
                        m_lstDragingPoint.Add(m_vSecond);
                        //判断选择的 点是否连通(画好的点重新选择时)
                        if (!IsExistPoint(m_vSecond))
                        {
                            //后退  
                            m_vFirst = m_vSecond;
                            Vector2 vPosition = ScreenToMeter(Input.mousePosition);
                            UIController.Instance().GetView<LengthInputView>().SetVector(m_vSecond, vPosition, 30f);
                            // Once two points exist, a fixed length label is added for the segment
                            // just completed (the last two list entries).
                            if (m_lstDragingPoint.Count >= 2)
                            {
                                Sington<UIHelper>.Instance().ShowLengthLabelView(true, MeterToScreen, "");
                                UIController.Instance().GetView<LengthLabelView>().AddVector(m_lstDragingPoint[m_lstDragingPoint.Count - 2], m_lstDragingPoint[m_lstDragingPoint.Count - 1], 30f);
                            }


                        }
                        else
                        {
                            //结束画线
                            AddNewLineComplete();
                            PostChange();
                            ResetPointInfo();
                            ActionManager.Get(ActionType.AMT_DropCeiling2D).End(Sington<UIController>.Instance().GetView<DropCeilingEditView>().UpdateUndoRedoBtn);
                        }
                    }
                    break;
                case OpMode.OM_DrawNewRect:
                    if (ClickMode.CM_First == m_eClickMode)//第一次
                    {
                        //开始行为记录

                        ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_OpeRoom);
                        Sington<UIHelper>.Instance().ShowLengthInputView(true, m_editView.MeterToScreen, SetLength);
                        Sington<UIHelper>.Instance().ShowLengthLabelView(true, m_editView.MeterToScreen, "");
                        m_eClickMode = ClickMode.CM_Second;
                        m_lstVertex.Add(m_vFirst);
                        UIController.Instance().GetView<LengthInputView>().SetVector(m_vSecond, m_vSecond+ new Vector2(0.0001f, 0), 30f);
                        UIController.Instance().GetView<LengthLabelView>().SetVector(m_vSecond, m_vSecond+new Vector2(0,0.1f), 30f);
                    }
                    else if (ClickMode.CM_Second == m_eClickMode || m_eClickMode == ClickMode.CM_ConfirmedOnePoint)
                    {
                        // The rectangle is committed only when ClipPolygon adds at least one
                        // clipped contour; otherwise the click state stays unchanged and the user
                        // can pick another corner.
                        if (ClipPolygon(m_vFirst, m_vSecond))
                        {
                            m_lstVertex.Add(m_vSecond);
                            m_vFirst = m_vSecond;
                            PostChange();
                            ResetPointInfo();
                            ActionManager.Get(ActionType.AMT_DropCeiling2D).End(Sington<UIController>.Instance().GetView<DropCeilingEditView>().UpdateUndoRedoBtn);
                        }
                    }
                    break;
                case OpMode.OM_DrawCircle:
                    if (ClickMode.CM_First == m_eClickMode)//第一次
                    {
                        //开始行为记录
                        ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(m_OpeRoom);
                        Sington<UIHelper>.Instance().ShowLengthInputView(true, m_editView.MeterToScreen, SetLength);
                        m_eClickMode = ClickMode.CM_Second;
                        UIController.Instance().GetView<LengthInputView>().SetVector(m_vFirst, m_vFirst + new Vector2(0.0001f, 0), 30f);
                    }
                    else if (ClickMode.CM_Second == m_eClickMode || m_eClickMode == ClickMode.CM_ConfirmedOnePoint)
                    {
                        // m_vFirst is the center and m_vSecond a point on the rim.
                        float radius = (m_vFirst - m_vSecond).magnitude;
                        Vector3[] positions = CGMath.CirclePoints(m_vFirst, Vector3.right, Vector3.up, radius, 64);
                        if (positions.Length < 1)
                        {
                            return;
                        }
                        // A circle is committed only when all 64 sample points lie in the room, no
                        // sample edge crosses an existing layer segment, and the radius exceeds
                        // 0.35 m; otherwise the click is ignored and drawing continues.
                        if (DrawCircleValid(positions))
                        {
                            if (radius > m_ValideRadius)
                            {
                                List<Vector2> vertices = new List<Vector2>();

                                for (int i = 0; i < positions.Length; i++)
                                {
                                    vertices.Add(positions[i]);
                                }
                                Curver circle = new Curver(vertices);
                                // AddCurver's result gates the commit, so a rejected curve leaves
                                // the undo action open and the state in CM_Second.
                                if (m_OpeLayer.AddCurver(circle, m_OpeLayer.GetDefaultSegmentExtent(), true))
                                {
                                    PostChange();
                                    ResetPointInfo();
                                    circle.CenterPoint = m_vFirst;
                                    ActionManager.Get(ActionType.AMT_DropCeiling2D).End(Sington<UIController>.Instance().GetView<DropCeilingEditView>().UpdateUndoRedoBtn);
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Converts the clicked polyline into layer lines. The points are put in clockwise order
        /// and collinear points are merged. A closed shape (first and last point within 0.01 m)
        /// gets its start point appended so the last line returns to it. Vertices left with fewer
        /// than two links are then removed.
        /// </summary>
        public void AddNewLineComplete()
        {
            if (m_lstDragingPoint.Count > 1)
            {
                // Reversing a counter-clockwise list keeps every added outline clockwise; this
                // also moves the original last point to the front.
                bool isInClockOrder = CGMath.IsPolygonInClockOrder(m_lstDragingPoint);
                //如果创建矩形不为顺时针时，需要顺时针封闭
                if (!isInClockOrder)
                {
                    m_lstDragingPoint.Reverse();
                }

                // Closure is decided on the raw list, before MergeCollinearPoints may change its
                // ends.
                bool isClosed = false;
                //起点和终点是否相同
                if (CGMath.IsZeroVector2(m_lstDragingPoint[0] - m_lstDragingPoint[m_lstDragingPoint.Count - 1], 0.01f))
                {
                    isClosed = true;
                }

                //去掉共线部分
                var lst = CGMath.MergeCollinearPoints(m_lstDragingPoint);

                //保证图形为闭合图形
                if (isClosed)
                {
                    lst.Add(lst[0]);
                }

                m_lstVertex.AddRange(lst);
                // Adds one line per consecutive pair. Example: closed A,B,C plus the appended A
                // gives lines A-B, B-C, C-A.
                for (int i = 0; i < lst.Count - 1; i++)
                {
                    m_OpeLayer.AddLine(lst[i], lst[i + 1], true);
                }
            }

            m_vFirst = m_vSecond;
            // Removes dangling ends, for example an open polyline's end vertices, which have only
            // one linked line.
            DeleteFailurePoint();
        }
        /// <summary>
        /// Checks all points except the last; the last is the point FinishDragging has just
        /// appended. The comparison uses Vector2 ==, so in practice a match needs the cursor
        /// snapped onto an earlier point's coordinates.
        /// </summary>
        private bool IsExistPoint(Vector2 point)
        {
            for (int i = 0; i < m_lstDragingPoint.Count - 1; i++)
            {
                if (point == m_lstDragingPoint[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 刷新长度视图
        /// </summary>
        public void RefreshLengthView()
        {
            RefreshLengthLabelView();
            RefreshLengthInputView();
        }
        /// <summary>
        /// 刷新长度标签视图
        /// </summary>
        public void RefreshLengthLabelView()
        {
            // Each refresh runs only when its view is visible, so calling this with no drawing in
            // progress has no effect.
            var lengthLaHel = UIController.Instance().GetView<LengthLabelView>();
            if (lengthLaHel.IsVisible())
            {
                lengthLaHel.RefreshAllLengthLabel();
            }

        }
        /// <summary>
        /// 刷新长度输入框视图
        /// </summary>
        public void RefreshLengthInputView()
        {
            var lengthInHel = UIController.Instance().GetView<LengthInputView>();
            if (lengthInHel.IsVisible())
            {
                lengthInHel.Refresh();
            }

        }
        /// <summary>
        /// 设置固定长度
        /// </summary>
        /// <param name="fLength"></param>
        private void SetLength(float fLength)
        {
            if (m_eOpMode == OpMode.OM_DrawNewLine)
            {
                if (m_eClickMode == ClickMode.CM_Second)
                {
                    Vector2 tmpDir = (m_vSecond - m_vFirst).normalized;
                    // Example: first (0,0), second (3,4), typed 2 gives direction (0.6,0.8) and
                    // second (1.2,1.6), which FinishDragging then treats as a click.
                    m_vSecond = m_vFirst + tmpDir * fLength;
                    FinishDragging();
                }
            }
            else if (m_eOpMode == OpMode.OM_DrawNewRect)
            {
                if (m_eClickMode == ClickMode.CM_Second)
                {
                    m_eClickMode = ClickMode.CM_ConfirmedOnePoint;
                    //判断顶点和二点的关系
                    fLength = m_vSecond.x > m_vFirst.x ? fLength : -fLength;
                    m_vSecond.x = m_vFirst.x + fLength;
                    // Re-anchors the input and label views for the remaining height input, which
                    // follows the cursor's y only (see UpdatePoint).
                    SetLengthViewVectorSecond();
                }
                else if (m_eClickMode == ClickMode.CM_ConfirmedOnePoint)
                {
                    fLength = m_vSecond.y > m_vFirst.y ? fLength : -fLength;
                    m_vSecond.y = m_vFirst.y + fLength;
                    FinishDragging();
                }
            }
            else if (m_eOpMode == OpMode.OM_DrawCircle)
            {
                if (m_eClickMode == ClickMode.CM_Second)
                {
                    Vector2 tmpDir = (m_vSecond - m_vFirst).normalized;
                    m_vSecond = m_vFirst + tmpDir * fLength;
                    FinishDragging();
                }
            }
        }

        private Vector2 ScreenToMeter(Vector2 ptInScreen)
        {
            return m_editView.ScreenToMeter(ptInScreen);
        }
        private Vector2 MeterToScreen(Vector2 vPos)
        {
            return m_editView.MeterToScreen(vPos);
        }

        /// <summary>
        /// 提交修改
        /// </summary>
        public void PostChange()
        {
            m_OpeLayer.PostChanged(m_cbOnEndOperation);

            m_bDirty = true;
        }

        /// <summary>
        /// The same as PostChange() but for an explicit layer, used when the layer is not
        /// m_OpeLayer, as in DeleteDropCeiling.
        /// </summary>
        public void PostChange(OperationLayer layer)
        {
            layer.PostChanged(m_cbOnEndOperation);
            m_bDirty = true;
        }

        /// <summary>
        /// 删除错误的点
        /// </summary>
        public void DeleteFailurePoint()
        {
            if(m_OpeLayer == null)
            {
                return;
            }
            List<OperationVertex> lstOpeVertex = m_OpeLayer.GetLayerVertexList();
            for (int i=0;i<lstOpeVertex.Count;i++)
            {
                if (lstOpeVertex[i].GetLinkedCount() < 2)
                {
                    m_OpeLayer.DeletePoint(lstOpeVertex[i]);
                }
            }
        }


        /// <summary>
        /// Marks the ring of every drop ceiling in every room on the current floor as dirty; a drop
        /// ceiling without a ring is skipped.
        /// </summary>
        public void DropCeilsRingMarkDirty()
        {
            foreach(var room in Sington<HouseManager.House>.Instance().GetCurrentFloor().GetRooms())
            {
                foreach (var drop in room.GetDropCeils())
                {
                    var ring = drop.GetRing();
                    if (ring != null)
                    {
                        ring.MarkDirty();
                    }

                }
            }

        }

        /// <summary>
        /// Commits the current layer, clears all state, then closes the undo action that a Begin*
        /// or the first move opened.
        /// </summary>
        public void EndOperation()
        {
            PostChange();
            Reset();
            ActionManager.Get(ActionType.AMT_DropCeiling2D).End(Sington<UIController>.Instance().GetView<DropCeilingEditView>().UpdateUndoRedoBtn);
        }

        /// <summary>
        /// 刷新点坐标
        /// </summary>
        /// <param name="vMeterPos"></param>
        public bool UpdatePoint(Vector2 vMeterPos)
        {
            if (m_eOpMode != OpMode.OM_DrawCircle)
            {
                // Circles skip axis snapping; instead their first click snaps to an existing
                // circle center in NearlyCenterPoit.
                UpdateAdsorbPoints(ref vMeterPos);
            }
            if (m_eOpMode == OpMode.OM_DrawNewLine) //绘制线
            {
                if (m_eClickMode == ClickMode.CM_First)
                {
                    m_vFirst = vMeterPos;
                    m_vSecond = m_vFirst;
                }
                else if (m_vFirst == vMeterPos)//如果鼠标再次点击最初的实心点，不重置操作模式
                {
                }
                else if(m_eClickMode == ClickMode.CM_Second)
                {
                    // A rejected segment leaves m_vSecond at its previous valid position.
                    if (!IsValidDrawCurverData(m_vFirst, vMeterPos))
                    {
                        return false;
                    }
                    m_vSecond = vMeterPos;
                    UIController.Instance().GetView<LengthInputView>().SetVector(m_vFirst, m_vSecond, 30f);
                }
                
            }
            else if (m_eOpMode == OpMode.OM_DrawNewRect)
            {
                if (m_eClickMode == ClickMode.CM_First)//如果是第一次点击
                {
                    m_vFirst = vMeterPos;
                    m_vSecond = m_vFirst;
                }
                else if(ClickMode.CM_ConfirmedOnePoint == m_eClickMode)//如果是确定了矩形的横坐标
                {
                    m_vSecond.y = vMeterPos.y;
                    SetLengthViewVectorSecond();
                }
                else if (m_vFirst == vMeterPos)//如果鼠标再次点击最初的实心点，不重置操作模式
                {

                }
                else if( m_eClickMode == ClickMode.CM_Second)//如果第二次点击
                {
                    m_vSecond = vMeterPos;
                    SetLengthViewVectorFirst();
                }
            }
            else if (m_eOpMode == OpMode.OM_DrawCircle)
            {
                if (m_eClickMode == ClickMode.CM_First)//如果是第一次点击
                {
                    NearlyCenterPoit(ref vMeterPos);
                    m_vFirst = vMeterPos;
                    m_vSecond = m_vFirst;
                }
                else if (m_vFirst == vMeterPos)//如果鼠标再次点击最初的实心点，不重置操作模式
                {
                }
                else if (m_eClickMode == ClickMode.CM_Second)//如果第二次点击
                {

                    float radius = (m_vFirst - vMeterPos).magnitude;
                    Vector3[] positions = CGMath.CirclePoints(m_vFirst, Vector3.right, Vector3.up, radius,64);
                    if (m_OpeRoom.IsPointInRoom(vMeterPos) && DrawCircleValid(positions))
                    {
                      
                    }

                    // The second point follows the cursor without validation; DrawCircleValid is
                    // applied when the click is finished.
                    m_vSecond = vMeterPos;
                    UIController.Instance().GetView<LengthInputView>().SetVector(m_vFirst, m_vSecond, 30f);
                }
            }

            return true;
        }

        /// <summary>
        /// 判断以第一个点为圆心、到鼠标点为半径的圆是否可以绘制
        /// </summary>
        /// <param name="vMeterPos"></param>
        /// <returns></returns>
        public bool IsDrawCircle(Vector2 vMeterPos)
        {
            float radius = (m_vFirst - vMeterPos).magnitude;
            Vector3[] positions = CGMath.CirclePoints(m_vFirst, Vector3.right, Vector3.up, radius, 64);
            if (!DrawCircleValid(positions))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断圆上的点都在房间内，且不与已有线段相交
        /// </summary>
        /// <param name="vertices"></param>
        /// <returns></returns>
        private bool DrawCircleValid(Vector3[] vertices)
        {
            int count = vertices.Length;
            if (count < 1)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                if (!m_OpeRoom.IsPointInRoom(vertices[i]))
                {
                    return false;
                }
            }
            List<Segment> segments = m_OpeRoom.GetDropCeilsLayer().GetLayerSegmentList();
            for (int i = 0; i < segments.Count; i++)
            {
                for (int j = 0; j < count; j++)
                {
                    int index = (j + 1) % count;
                    Vector2 a;
                    if (CGMath.SegmentsIntersection(segments[i].GetStart().GetVector(), segments[i].GetEnd().GetVector(), vertices[j], vertices[index], out a, 0.1f, 0.001f) == 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 鼠标吸附到附近的圆心
        /// </summary>
        /// <param name="vPoint"></param>
        private void NearlyCenterPoit(ref Vector2 vPoint)
        {
            var CurverList = m_OpeLayer.GetCurvers();
            for (int i = 0; i < CurverList.Count; i++)
            {
                if (CGMath.VectorSize(CurverList[i].CenterPoint - vPoint) < 0.08f)
                {
                    vPoint = CurverList[i].CenterPoint;
                }
            }
        }

        /// <summary>
        /// 判断变量合法性
        /// </summary>
        /// <param name="pointOne"></param>
        /// <param name="PointTwo"></param>
        /// <returns></returns>
        private bool IsValidDrawCurverData(Vector2 pointOne, Vector2 PointTwo)
        {
            List<Curver> curverLis = m_OpeLayer.GetCurvers();
            for (int i = 0; i < curverLis.Count; i++)
            {
                Curver curver = curverLis[i];
                List<Vector2> points = curver.CurverPoints;
                int count = points.Count;
                for (int j = 0; j < count; j++)
                {
                    int index = (j + 1) % count;
                    Vector2 a;
                    if (CGMath.SegmentsIntersection(points[j], points[index],pointOne, PointTwo, out a, 0.001f, 0.001f) == 0)
                    {
                        return false;
                    }
                }
            }
            return true;

        }
        /// <summary>
        /// 判定绘制的矩形是合法的
        /// </summary>
        /// <param name="vFirst"></param>
        /// <param name="vSecond"></param>
        /// <returns></returns>
        private bool DrawRectIsValid(Vector2 vFirst, Vector2 vSecond)
        {
            float xOffset = vSecond.x - vFirst.x;
            float yOffset = vSecond.y - vFirst.y;
            Vector2 vFirstOffset = new Vector2(m_vFirst.x + xOffset, m_vFirst.y);
            Vector2 vSecondOffset = new Vector2(m_vFirst.x, m_vFirst.y + yOffset);
            List<Vector2> pointList = new List<Vector2>() { m_vFirst, vFirstOffset, vSecond, vSecondOffset };
            bool isValid = true;
            for (int i = 0; i < pointList.Count; i++)
            {
                if (!m_OpeRoom.IsPointInRoom(pointList[i]))
                {
                    isValid = false;
                    break;
                }
                var index = (i + 1) % pointList.Count;
                if (!IsValidDrawCurverData(pointList[i], pointList[index]))
                {
                    isValid = false;
                    break;
                }
            }
            return isValid;
        }

        /// <summary>
        /// 画矩形时，设置输入框的点位，根据第二个点，设置第一个点
        /// </summary>
        private void SetLengthViewVectorFirst()
        {
            var labelFirst = new Vector2(m_vSecond.x, m_vFirst.y);
            var labelSec = new Vector2(m_vFirst.x, m_vSecond.y);
            switch (CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecond, m_vFirst))
            {
                case Quadrant.First:
                case Quadrant.Third:
                    UIController.Instance().GetView<LengthInputView>().SetVector(m_vFirst, labelFirst, 30f);
                    UIController.Instance().GetView<LengthLabelView>().SetVector(labelSec, m_vFirst, 30f);
                    break;
                case Quadrant.Second:
                case Quadrant.Fourth:
                    UIController.Instance().GetView<LengthInputView>().SetVector(labelFirst, m_vFirst, 30f);
                    UIController.Instance().GetView<LengthLabelView>().SetVector(m_vFirst, labelSec, 30f);
                    break;
            }
        }
        /// <summary>
        /// 画矩形时，设置输入框的点位，根据第一个点，设置第二个点
        /// </summary>
        private void SetLengthViewVectorSecond()
        {
            var labelFirst = new Vector2(m_vFirst.x, m_vSecond.y);
            var labelSec = new Vector2(m_vSecond.x, m_vFirst.y);
            switch (CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecond, m_vFirst))
            {
                case Quadrant.First:
                case Quadrant.Third:
                    UIController.Instance().GetView<LengthInputView>().SetVector(labelFirst, m_vFirst, 30f);
                    UIController.Instance().GetView<LengthLabelView>().SetVector(m_vFirst, labelSec, 30f);
                    break;
                case Quadrant.Second:
                case Quadrant.Fourth:
                    UIController.Instance().GetView<LengthInputView>().SetVector(m_vFirst, labelFirst, 30f);
                    UIController.Instance().GetView<LengthLabelView>().SetVector(labelSec, m_vFirst, 30f);
                    break;
            }
        }
        public bool IsOperating()
        {
            return m_bInOperation;
        }

        public bool IsDrawNewLine()
        {
            return ClickMode.CM_Second == m_eClickMode && m_eOpMode == OpMode.OM_DrawNewLine;
        }

        /// <summary>
        /// Unlike the other two, this also returns true for CM_Second in any mode.
        /// </summary>
        public bool IsDrawNewRect()
        {
            return (ClickMode.CM_Second == m_eClickMode || (m_eClickMode == ClickMode.CM_ConfirmedOnePoint && m_eOpMode == OpMode.OM_DrawNewRect));
        }
        public bool IsDrawNewCircle()
        {
            return ClickMode.CM_Second == m_eClickMode && m_eOpMode == OpMode.OM_DrawCircle;
        }
        public bool IsDragCircle()
        {
            return m_eOpMode == OpMode.OM_DragCurver;
        }

        public OpMode GetOpMode()
        {
            return m_eOpMode;
        }

        /// <summary>
        /// Switching to OM_None also clears m_bInOperation, which stops Update from running; other
        /// modes leave the flag as it was.
        /// </summary>
        public void SetOpModel(OpMode mode)
        {
            m_eOpMode = mode;
            if (m_eOpMode == OpMode.OM_None)
            {
                m_bInOperation = false;
            }
        }

        OpMode m_eOpMode = OpMode.OM_None;

        /// <summary>
        /// Public flag with no reads or writes in this class.
        /// </summary>
        public bool m_IsSelectedCircleCenter = false;
        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            m_vFirst = CGMath.INVALID_VECTOR2;
            m_vSecond = CGMath.INVALID_VECTOR2;

            m_lstVertex.Clear();
            m_lstDragingPoint.Clear();
            m_SaveOpLayer.Clear();
            bDragSecond = false;
            m_eClickMode = ClickMode.CM_First;
            m_eOpMode = OpMode.OM_None;
            m_bInOperation = false;
            lstHorizontalAdsorbPoints.Clear();
            lstVerticalAdsorbPoints.Clear();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="vMeterPos"></param>
        public bool Update(Vector2 vMeterPos)
        {
            if (!m_bInOperation)
            {
                return false;
            }

            // vMeterPos is passed by value here, so the drag steps below get the raw cursor
            // position, not the snapped one.
            if(!UpdatePoint(vMeterPos))
            {
                return false;
            }

            switch (m_eOpMode)
            {
                case OpMode.OM_DragLine:
                    DragLine(vMeterPos);
                    break;
                case OpMode.OM_DragPoint:
                    // A zero move is skipped, so an unmoved cursor never opens the undo action or
                    // marks the editor dirty.
                    if (vMeterPos - m_OpeVert.GetVector() != Vector2.zero)
                    {
                        DragPoint(vMeterPos);
                    }
                    break;
                case OpMode.OM_DragCurver:
                    DragCurverCtrlPoint(vMeterPos);
                    break;
            }
            return true;
        }

        /// <summary>
        /// 更新吸附点集合
        /// </summary>
        /// <param name="vMeterPos"></param>
        private void UpdateAdsorbPoints(ref Vector2 vMeterPos)
        {
            lstHorizontalAdsorbPoints.Clear();
            lstVerticalAdsorbPoints.Clear();
            // float.MaxValue marks an axis that has not snapped yet.
            Vector2 adsorbPoint = new Vector2(float.MaxValue, float.MaxValue);
            if (m_lstDragingPoint!=null&&m_lstDragingPoint.Count>0)
            {
                AdsorbPointByPointList(vMeterPos, ref adsorbPoint, m_lstDragingPoint);
            }
            List<Vector2> soryByReDist = new List<Vector2>();
            var points = GetLayerVertexWithoutCurver();
            SortPointsByDistance(vMeterPos, points, ref soryByReDist);
            if (soryByReDist!=null&&soryByReDist.Count>0)
            {
                AdsorbPointByPointList(vMeterPos, ref adsorbPoint, soryByReDist);
            }
            List<Vector2> innerPoints = m_OpeRoom.GetInnerPoints();
            List<Vector2> soryByPoDist = new List<Vector2>();
            SortPointsByDistance(vMeterPos, innerPoints, ref soryByPoDist);
            if (soryByPoDist != null && soryByPoDist.Count > 0)
            {
                AdsorbPointByPointList(vMeterPos, ref adsorbPoint, soryByPoDist);
            }
            //更新 
            if (adsorbPoint.x != float.MaxValue)
            {
                vMeterPos.x = adsorbPoint.x;
            }
            if (adsorbPoint.y != float.MaxValue)
            {
                vMeterPos.y = adsorbPoint.y;
            }
        }


        /// <summary>
        /// 将坐标按照与鼠标点位的距离排序
        /// </summary>
        /// <param name="vMeterPos"></param>
        /// <param name="sortList"></param>
        /// <param name="points"></param>
        private void SortPointsByDistance(Vector2 vMeterPos, List<Vector2> sortList, ref List<Vector2> points)
        {
            for (int i = 0; i < sortList.Count; i++)
            {
                float maxDist = 0;
                Vector2 tempPoint=Vector2.zero;
                for (int j = 0; j < sortList.Count; j++)
                {
                    if (!points.Contains(sortList[j]) && maxDist < Vector2.Distance(vMeterPos, sortList[j]))
                    {
                        maxDist = Vector2.Distance(vMeterPos, sortList[j]);
                        tempPoint = sortList[j];
                    }
                }
                points.Add(tempPoint);
            }
        }
        /// <summary>
        /// 通过排序好的坐标集合得到最靠近点坐标
        /// </summary>
        /// <param name="vMeterPos">鼠标坐标点</param>
        /// <param name="adsorbPoint">最近坐标点</param>
        /// <param name="points">按照距离排序的坐标集合</param>
        private void AdsorbPointByPointList(Vector2 vMeterPos,ref Vector2 adsorbPoint, List<Vector2> points)
        {
            for (int i = points.Count - 1; i >= 0; i--)
            {
                if (adsorbPoint.x == float.MaxValue && IsAdsorbPointX(vMeterPos, points[i], AdsorbThreshold))
                {
                    adsorbPoint.x = points[i].x;
                    lstVerticalAdsorbPoints.Add(new OperationVertex(points[i], false));
                }
                if (adsorbPoint.y == float.MaxValue && IsAdsorbPointY(vMeterPos, points[i], AdsorbThreshold))
                {
                    adsorbPoint.y = points[i].y;
                    lstHorizontalAdsorbPoints.Add(new OperationVertex(points[i], false));
                }

            }
        }
        private bool IsAdsorbPointX(Vector2 vMeterPos,Vector2 point, float exent)
        {
            if (Mathf.Abs(vMeterPos.x - point.x) < exent)
            {
                return true;
            }
            return false;
        }

        private bool IsAdsorbPointY(Vector2 vMeterPos, Vector2 point, float exent)
        {
            if (Mathf.Abs(vMeterPos.y - point.y) < exent)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取正在编辑的石膏顶闭环列表
        /// </summary>
        /// <returns></returns>
        public List<Ring> GetEditingRings()
        {
            return m_OpeLayer.GetLayerClosedRingList();
        }

        /// <summary>
        /// 获取绘制层的顶点列表
        /// </summary>
        /// <returns></returns>
        public List<Vector2> GetLayerVertex()
        {
            List<Vector2> lstRetVert = new List<Vector2>();
            foreach (var vert in m_OpeLayer.GetLayerVertexList())
            {
                lstRetVert.Add(vert.GetVector());
            }
            return lstRetVert;
        }

        /// <summary>
        /// 获取绘制层的顶点列表(去掉圆曲线上的点，但保留圆心)
        /// </summary>
        /// <returns></returns>
        public List<Vector2> GetLayerVertexWithoutCurver()
        {
            var curveList = m_OpeLayer.GetCurvers();

            List<Vector2> lstRetVert = new List<Vector2>();
            foreach (var vert in m_OpeLayer.GetLayerVertexList())
            {
                lstRetVert.Add(vert.GetVector());
            }
            for (int j = 0; j < curveList.Count; j++)
            {
                var curver = curveList[j];
                var points=curver.CurverPoints;
                for (int i = 0; i < points.Count; i++)
                {
                    lstRetVert.Remove(points[i]);
                }
                lstRetVert.Add(curver.CenterPoint);
            }

            return lstRetVert;
        }

        /// <summary>
        /// 获取拖拽的点
        /// </summary>
        /// <returns></returns>
        public List<Vector2> GetDraggingPoint()
        {
            return new List<Vector2>(m_lstDragingPoint);
        }

        /// <summary>
        /// 删除当前
        /// </summary>
        public void DeleteCurrentPoint()
        {
            if (m_vFirst != Vector2.zero)
            {
                if (m_lstDragingPoint.Count > 0)
                {
                    
                    // Remove deletes the first entry equal to m_vFirst, which is the last click
                    // unless the same coordinates occur earlier in the list.
                    m_lstDragingPoint.Remove(m_vFirst);
                    if (m_lstDragingPoint.Count > 0)
                    {
                        m_vFirst = m_lstDragingPoint[m_lstDragingPoint.Count - 1];
                    }
                    else
                    {
                        ResetPointInfo();
                        m_vFirst = m_vSecond;
                    }

                    LengthLabelView view = UIController.Instance().GetView<LengthLabelView>();
                    int count = view.transform.childCount;
                    if (count > 0)
                    {
                        // Destroys the view's last child; this assumes the most recently added
                        // label is the last child.
                        GameObject.Destroy(view.transform.GetChild(count - 1).gameObject);
                    }

                    if (m_lstDragingPoint.Count>0)
                    {
                        Vector2 vPosition = ScreenToMeter(Input.mousePosition);
                        UIController.Instance().GetView<LengthInputView>().EndEdit();
                        UIController.Instance().GetView<LengthInputView>().SetVector(m_lstDragingPoint[m_lstDragingPoint.Count-1], vPosition, 30f);
                    }
                    
                }

            }
        }

        /// <summary>
        /// Deletes a drop ceiling from its room as one undo step, posting the change on that room's
        /// layer rather than on m_OpeLayer.
        /// </summary>
        public void DeleteDropCeiling(DropCeilings.DropCeiling ceil)
        {
            ActionManager.Get(ActionType.AMT_DropCeiling2D).Begin<DropCeiling2DAction>(ceil.AttachRoom);
            ceil.AttachRoom.DeleteDropCeil(ceil);
            DropCeilOpera.Instance().PostChange(ceil.AttachRoom.GetDropCeilsLayer());
            ActionManager.Get(ActionType.AMT_DropCeiling2D).End(Sington<UIController>.Instance().GetView<DropCeilingEditView>().UpdateUndoRedoBtn);
        }

        /// <summary>
        /// Builds the axis-aligned rectangle with corners first and second and intersects it with
        /// the room's inner polygon using the GPC clipper. Each resulting outer contour, with holes
        /// skipped, is merged for collinearity, closed by repeating its first point and added to
        /// the layer. The result reflects only the last AddPolygon call. Example: a rectangle half
        /// outside the room is trimmed to its inside part.
        /// </summary>
        private bool ClipPolygon(Vector2 first, Vector2 second)
        {
            bool isSuccess = false;
            List<Vector2> pointList = new List<Vector2>();
            pointList.Add(first);
            pointList.Add(new Vector2(first.x, second.y));
            pointList.Add(second);
            pointList.Add(new Vector2(second.x, first.y));
            Polygon polyGon = new Polygon();
            polyGon.AddContour(new VertexList(pointList.ToArray()), false);
            polyGon = GpcWrapper.Clip(GpcOperation.Intersection, m_OpeRoom.GetInnerPolygon(), polyGon);
            VertexList[] result = polyGon.Contour;
            if (result != null && result.Length != 0)
            {
                for (int i = 0; i < result.Length; i++)
                {
                    if (!polyGon.ContourIsHole[i])
                    {
                        List<Vector2> pointList2 = result[i].ToPoints().ToList();
                        pointList2 = CGMath.MergeCollinearPoints(pointList2, 0.0001f);
                        pointList2.Add(new Vector2(pointList2[0].x, pointList2[0].y));
                        isSuccess=m_OpeLayer.AddPolygon(pointList2,0, true);
                    }
                }
            }
            // Runs even when nothing was added, removing any vertex with fewer than two links.
            DeleteFailurePoint();
            return isSuccess;
        }

     
    }
    
}
