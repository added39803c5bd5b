/*
 * Singleton that runs one interactive operation at a time on wall-mounted items: doors, windows,
 * wall holes and rails. The operation can place a new item, copy one, move an existing one along
 * walls, or drag one of its end points to resize it. A Begin* call fills the shared fields (floor,
 * drag info, dragged instance, dragged and fixed points). Update is then fed each pointer position
 * while IsOperating is true. EndOperation either commits the result or discards it, then clears
 * the fields. Helpers add and remove items, respawn a door as another type with the same real
 * size, and set single-door types for kitchens, bathrooms, entries and interiors.
 */
using System;
using System.Collections.Generic;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.Actions;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
namespace MinoLix.Game.WinDoor
{
    public class WinDoorOperation : Sington<WinDoorOperation>
    {
        /// <summary>
        /// TestProjection only counts a pointer as on a wall when its projection onto that wall is
        /// closer than this distance.
        /// </summary>
        const float TOLERENCE = 0.8f;
        #region Public Method
        public bool IsOperating()
        {
            return m_bInOperation;
        }
        public Drag2DInfo GetDragInfo()
        {
            return m_DragInfo;
        }

        // 添加新实例以供拖拽
        public void BeginAddDraggableItem(DragType eType, Floor floor)
        {
            // A null instance marks placement of a new item. Update then allows the item to follow
            // the pointer off any wall, and EndOperation creates a new item instead of updating
            // one.
            m_DragInstance = null;
            m_DragInfo = new Drag2DInfo(eType);
            m_bInOperation = true;
            m_Floor = floor;
        }

        //拷贝形体信息
        public void BeginCopyDraggableItem(Drag2DInfo copy, Floor floor)
        {
            m_DragInstance = null;
            m_DragPoint = null;
            // The copy starts detached from any wall, so Update must find a wall before it can be
            // committed.
            m_DragInfo = new Drag2DInfo(copy, false);
            m_DragInfo.m_Attached = null;
            m_bInOperation = true;
            m_Floor = floor;
        }

        /// <summary>
        /// Works like BeginCopyDraggableItem. It also keeps a copy of the source's material
        /// overrides and a deep copy of its resource, which EndOperation applies to the door or
        /// window it creates.
        /// </summary>
        public void BeginCopyWindoor(WinDoorBase windoorBase)
        {
            Drag2DInfo copy = windoorBase != null ? windoorBase.GetDragInfo() : null;
            Floor floor = windoorBase.GetOwner<Wall>().GetOwner<Floor>();

            m_DragInstance = null;
            m_DragPoint = null;
            m_DragInfo = new Drag2DInfo(copy, false);
            m_DragInfo.m_Attached = null;
            m_bInOperation = true;
            m_Floor = floor;
            m_windoorChangeMaterialInfo = windoorBase.GetDictChangeMaterialInfosCopy();
            if (windoorBase.Resource != null)
            {
                m_Resource = windoorBase.Resource.DeepCopy() as DatabaseTableObj.Resource;
            }
        }

        // 拖拽当前形体
        public void BeginDragDraggableItem(Draggable2DItem draggableItem, Vector2 vStartPos)
        {
            m_DragInstance = draggableItem;
            m_DragInfo = m_DragInstance.GetDragInfo();
            // Scale and wall at drag start are remembered so Update can restore the original scale
            // when the item comes back to its starting wall.
            m_vOrignalScale = m_DragInfo.GetScale();
            m_OrignalSegment = m_DragInfo.m_Attached;
            m_bInOperation = true;
            m_Floor = (m_DragInstance as LogicObject).GetOwner<Wall>().GetOwner<Floor>();
            m_DragPoint = null;

            Vector2 vStart = vStartPos;
            // The press point is snapped onto the attached wall, which must be non-null here; a
            // press farther than TOLERENCE leaves vStart unchanged. The offset from that point to
            // the item's drawn position is stored, and Update adds it back so the item does not
            // jump to centre on the pointer.
            TestProjection(m_DragInfo.m_Attached, ref vStart, ref m_DragInfo.m_DragItemNormal, ref m_DragInfo.m_StartPoint);
            m_vDragPosDelta = m_DragInfo.GetDrawPosition() - vStart;

            // The drag action started here is ended in EndOperation only on a commit whose drag
            // info is valid.
            Draggable2DItemDragAction.Begin(m_DragInstance);

        }

        // 拖拽形体的点
        public void BeginDragItemPoint(Draggable2DItem windoor, OperationVertex point)
        {
            m_DragInstance = windoor;
            m_DragInfo = m_DragInstance.GetDragInfo();
            m_bInOperation = true;
            m_Floor = windoor.GetOwner<Wall>().GetOwner<Floor>();
            m_DragPoint = point;
            // The end not being dragged becomes the fixed anchor that TestScaleDragItem measures
            // widths from. If point is not the start, the start is used as the fixed point.
            m_FixedPoint = m_DragInfo.GetDragStart() == point ? m_DragInfo.GetDragEnd() : m_DragInfo.GetDragStart();
            Draggable2DItemDragAction.Begin(m_DragInstance);
        }

        /// <summary>
        /// True only while moving an existing item as a whole. It is false while placing a new item
        /// (no instance) or resizing (a dragged point is set).
        /// </summary>
        public bool IsDragginItem()
        {
            return m_DragInstance != null && m_DragPoint == null;
        }

        public bool IsScalingItem()
        {
            return m_DragPoint != null;
        }

        // 结束拖拽操作
        public void EndOperation(bool bDispose)
        {
            // Cleared first so GetNewDragItem reports only an item created by this call.
            m_NewDraggable2DItem = null;
            if (!bDispose)
            {
                // An invalid drag info commits nothing, but the reset at the end still runs.
                if (m_DragInfo.IsValid())
                {
                    if (m_DragInstance == null)
                    {
                        if (m_DragInfo.m_Attached != null)
                        {
                            Draggable2DItem newDraggable = null;
                            //申请一个新的实例
                            if ((int)m_DragInfo.m_eType < (int)DragType.WallHole)
                            {
                                // Door and window kinds are recognised by enum value below
                                // WallHole, so this relies on the declaration order of DragType.
                                newDraggable = m_Floor.CreateNewWinDoor(m_DragInfo);
                                //双击封装部件，赋初值
                                WinDoorBase winDoorBase = newDraggable as WinDoorBase;
                                if (winDoorBase != null)
                                {
                                    if (this.m_Resource != null)
                                    {
                                        // The new item receives a deep copy rather than the stored
                                        // resource object.
                                        winDoorBase.Resource = this.m_Resource.DeepCopy() as DatabaseTableObj.Resource;
                                    }

                                    if (this.m_windoorChangeMaterialInfo != null)
                                    {
                                        winDoorBase.SetDictChangeMaterialInfos(this.m_windoorChangeMaterialInfo);
                                    }

                                    // The single-door type is set only after the door has been
                                    // created by the floor, so the classification runs on the
                                    // placed door.
                                    Sington<WinDoorOperation>.Instance().UpdateSingleDoorType(winDoorBase);
                                }
                            }
                            else if (m_DragInfo.m_eType == DragType.WallHole)
                            {
                                newDraggable = m_Floor.CreateNewWinDoor(m_DragInfo);
                            }
                            else if (m_DragInfo.m_eType == DragType.Rail)
                            {
                                newDraggable = m_Floor.CreateNewWinDoor(m_DragInfo);
                            }

                            // newDraggable stays null for drag types that none of the branches
                            // handle, and then nothing is recorded or redrawn.
                            if (newDraggable != null)
                            {
                                //action
                                Draggable2DItemCreateAction.DoAction(newDraggable);
                                // Kept so that callers can fetch the new item through
                                // GetNewDragItem after the operation ends.
                                m_NewDraggable2DItem = newDraggable;
                                m_DragInfo.UpdateDrawData();
                            }

                        }
                    }
                    else
                    {
                        // For a straight wall the normal is reset to the wall's reversed normal.
                        // On a curved wall the normal of the arc piece found during the drag is
                        // kept.
                        Segment attachSeg = m_DragInfo.GetAttachSeg();
                        if (attachSeg != null && attachSeg.StructType == SegmentStructType.Normal)
                        {
                            m_DragInfo.m_DragItemNormal = -attachSeg.GetNormal();
                        }

                        // Only a move resets validity and redraws here. A resize has already
                        // updated its points through UpdatePoint in TestScaleDragItem.
                        if (m_DragPoint == null)
                        {
                            m_DragInfo.ResetValid();
                            m_DragInfo.UpdateDrawData();
                        }
                        // The live instance is rebuilt from its drag info for both moves and
                        // resizes.
                        m_DragInstance.UpdateWithDragInfo();

                        Draggable2DItemDragAction.End();
                    }
                    // Any committed valid change, whether a creation or an edit, marks the house
                    // dirty.
                    Sington<House>.Instance().MarkDirty(true);
                }
            }

            // Reset runs for commit and dispose alike, so the next Begin* call starts from empty
            // state. m_NewDraggable2DItem is deliberately not cleared.
            m_bInOperation = false;
            m_DragInfo = null;
            m_DragInstance = null;
            m_DragPoint = null;
            m_FixedPoint = null;
            m_OrignalSegment = null;
            m_windoorChangeMaterialInfo = null;
            m_Resource = null;
        }

        public Draggable2DItem GetNewDragItem()
        {
            return m_NewDraggable2DItem;
        }

        

        //当窗门进行拖动的时候 头部封装更新拖拽信息
        public void Update(Vector2 vMeterPos)
        {
            // While resizing, the pointer drives only the dragged end point, and all wall snapping
            // below is skipped.
            if (m_DragPoint != null)
            {
                TestScaleDragItem(vMeterPos);
                return;
            }

            Segment seg = null;
            // The pointer is snapped onto the attached wall or onto another wall within TOLERENCE,
            // and the item's normal and start point in the drag info are updated. seg is null when
            // no wall is near.
            vMeterPos = AdjustPoint(m_DragInfo.GetWidth() * 0.5f, vMeterPos, out seg, ref m_DragInfo.m_DragItemNormal, ref m_DragInfo.m_StartPoint);

            // 如果是圆弧线上，则不应用拖拽位置偏移
            bool bCurverPath = (seg != null) ? seg.StructType == SegmentStructType.Curver : false;
            // New items have no instance, so they centre directly on the snapped pointer with no
            // grab offset.
            Vector2 vMeter = (m_DragInstance != null) && !bCurverPath ? vMeterPos + m_vDragPosDelta : vMeterPos;

            // 不在圆上
            if (!bCurverPath && seg != null)
            {
                Vector2 ss = seg.GetStart().GetVector();
                Vector2 e1 = seg.GetEnd().GetVector();

                // This is half the scaled width, passed to ClampPointOnSegment as the margin. Abs
                // is taken because x scale can be negative after a flip. Example: size.x 0.9 and
                // scale.x -1 give 0.45.
                float fTestSize = Mathf.Abs(m_DragInfo.GetSize().x * m_DragInfo.GetScale().x * 0.5f);
                if (CGMath.ClampPointOnSegment(ss, e1, fTestSize, ref vMeter))
                {
                    // When clamping moved the point, the stored offset becomes the clamped point
                    // minus the snapped pointer. The next Update for a moved item then lands on
                    // the clamped spot for the same pointer.
                    m_vDragPosDelta = vMeter - vMeterPos;
                }
            }

            WinDoorBase winDoorBase = m_DragInstance as WinDoorBase;
            // The instance's normal follows whichever wall is under the pointer on each update.
            if (winDoorBase != null)
            {
                (m_DragInstance as WinDoorBase).WinDoorNormal = m_DragInfo.m_DragItemNormal;
                // Away from the starting wall, flips are cleared by taking the absolute x and z
                // scale. Back on the starting wall but not yet reattached to it, the scale from
                // drag start is restored.
                if (seg != m_OrignalSegment)
                {
                    Vector3 vCurScale = m_DragInfo.GetScale();
                    (m_DragInstance as WinDoorBase).SetScale(new Vector3(Mathf.Abs(vCurScale.x), vCurScale.y, Mathf.Abs(vCurScale.z)));
                }
                else if (seg != m_DragInfo.m_Attached)
                {
                    (m_DragInstance as WinDoorBase).SetScale(m_vOrignalScale);
                }
            }

            //如果当前线段非空
            if (seg != null)
            {
                //校验是否符合语义
                if (!m_DragInfo.TestCanMove(m_Floor.GetWall(seg), vMeter))
                {
                    // TestCanMove refused this spot, so the drag info records invalid data there
                    // and the grab offset is dropped. The next update then starts from the raw
                    // snapped pointer.
                    m_DragInfo.SetInvalidData(seg, vMeter);
                    m_vDragPosDelta = Vector2.zero;
                    return;
                }
            }
            //当前位置处无墙体 并且是拖拽行为或创建模式（根据m_DragInstance判断）
            else if (m_DragInstance != null)
            {
                // Moving an existing item off every wall is refused. Only a new item may follow
                // the pointer freely, with a null wall passed to AttachSegment.
                m_DragInfo.SetInvalidData(seg, vMeter);
                m_vDragPosDelta = Vector2.zero;
                return;
            }
            //当前墙存在 直接挂接
            //不属于任何墙体 自由视角
            m_DragInfo.AttachSegment(seg, vMeter);
        }

        public void DeleteDragItemAndHideEditView(Draggable2DItem draggableItem)
        {
            // The item is removed from its floor according to its concrete kind, and the matching
            // edit box is closed. The 2D menu is then hidden and divide-wall lines are refreshed.
            // Items with no owning wall are left alone, including their UI.
            Wall owner = (draggableItem as LogicObject).GetOwner<Wall>();
            if (owner != null)
            {
                if (draggableItem is WinDoorBase)
                {
                    owner.GetOwner<Floor>().RemoveWinDoor(draggableItem as WinDoorBase);
                    Sington<UIHelper>.Instance().ShowWinDoorEditBox(false);
                }
                else if (draggableItem is WallHole)
                {
                    owner.GetOwner<Floor>().RemoveWallHole(draggableItem as WallHole);

                    Sington<UIHelper>.Instance().ShowWallHoleBox(false);
                }
                else if (draggableItem is Rail)
                {
                    owner.GetOwner<Floor>().RemoveRail(draggableItem as Rail);
                    Sington<UIHelper>.Instance().ShowRailEditBox(false);
                }

                Sington<UIHelper>.Instance().ShowDraw2DMenuView(false, Vector2.zero, draggableItem as LogicObject);
                Sington<UIController>.Instance().GetView<Draw2DView>().UpdateDivideWallDesLine();
            }

        }

        public void DeleteDragItem(Draggable2DItem draggableItem)
        {
            // Performs the same removal as DeleteDragItemAndHideEditView without touching any UI.
            // Items with no owning wall, or of none of the three kinds, are ignored.
            Wall owner = (draggableItem as LogicObject).GetOwner<Wall>();
            if (owner != null)
            {
                if (draggableItem is WinDoorBase)
                {
                    owner.GetOwner<Floor>().RemoveWinDoor(draggableItem as WinDoorBase);
                }
                else if (draggableItem is WallHole)
                {
                    owner.GetOwner<Floor>().RemoveWallHole(draggableItem as WallHole);
                }
                else if (draggableItem is Rail)
                {
                    owner.GetOwner<Floor>().RemoveRail(draggableItem as Rail);
                }
            }
        }

        public void AddDragItem(Draggable2DItem draggableItem)
        {
            // The inverse of DeleteDragItem: it registers the item with its wall's floor again.
            // The item must already have its owning wall set, or nothing happens.
            Wall owner = (draggableItem as LogicObject).GetOwner<Wall>();
            if (owner != null)
            {
                if (draggableItem is WinDoorBase)
                {
                    owner.GetOwner<Floor>().AddWinDoor(draggableItem as WinDoorBase);
                }
                else if (draggableItem is WallHole)
                {
                    owner.GetOwner<Floor>().AddWallHole(draggableItem as WallHole);
                }
                else if (draggableItem is Rail)
                {
                    owner.GetOwner<Floor>().AddRail(draggableItem as Rail);
                }
            }
        }
        #endregion
        #region Protected Method
        //检测一个位置是否跟一个墙体相交
        //同时修改检测点对应的墙体的法向量和起点
        protected bool TestProjection(Segment seg, ref Vector2 vMeterPos, ref Vector2 vNormal, ref Vector2 startPoint)
        {

            // seg must be non-null. vNormal is overwritten with the reversed wall normal even when
            // the test fails, so while AdjustPoint scans walls, a miss on every wall leaves the
            // normal of the last wall tried.
            vNormal = -seg.GetNormal();
            OperationVertex vStart = seg.GetStart();
            OperationVertex vEnd = seg.GetEnd();

            Vector2 vRet = Vector2.zero;
            if (seg.StructType == SegmentStructType.Normal)
            {
                // Only a result of 1 from PointSegmentTest is treated as a hit. vRet, the point
                // found on the segment, is then checked against the tolerance.
                int nResult = CGMath.PointSegmentTest(vStart.GetVector(), vEnd.GetVector(), vMeterPos, out vRet);
                if (nResult == 1)
                {
                    // Example: a pointer 0.5 from the wall snaps onto it, while one at 0.8 or
                    // farther does not.
                    if (Vector2.Distance(vRet, vMeterPos) < TOLERENCE)
                    {
                        vMeterPos = vRet;
                        return true;
                    }
                }
            }
            else
            {
                bool bDireciton = false;
                // A curved wall is tested piece by piece along the polyline that
                // GetCirclePartPoints returns, and the first piece within tolerance wins.
                List<Vector2> vCirclePoints = seg.GetCirclePartPoints(out bDireciton);
                for (int i = 0; i < vCirclePoints.Count - 1; i++)
                {
                    int nIndex = i + 1;
                    int nResult = CGMath.PointSegmentTest(vCirclePoints[i], vCirclePoints[nIndex], vMeterPos, out vRet);
                    if (nResult == 1)
                    {
                        if (Vector2.Distance(vRet, vMeterPos) < TOLERENCE)
                        {
                            //更新点的加法从开始进行
                            startPoint = vCirclePoints[i];
                            // The normal runs from the circle centre to the midpoint of this piece
                            // and is not negated, unlike the straight-wall case.
                            vNormal = ((vCirclePoints[i] + vCirclePoints[nIndex]) * 0.5f - seg.CircleCenterPoint.GetVector()).normalized;

                            vMeterPos = vRet;
                            return true;
                        }
                    }
                }
            }

            // On a miss, vMeterPos is returned to the caller unchanged.
            return false;
        }

        //以当前点为起点向左和向右进行延伸，返回点是否在墙体上
        //同时修改检测点对应的墙体的法向量和起点
        protected Vector2 AdjustPoint(float fHalfWidth, Vector2 vMeterPos, out Segment seg, ref Vector2 vNormal, ref Vector2 startPoint)
        {
            // The attached wall is tried first so the item stays on it where walls meet. Otherwise
            // walls are scanned in floor order, skipping the attached one, and the first hit wins.
            // The result is the snapped point, or the pointer unchanged when seg stays null.
            seg = null;
            Segment attch = null;
            if (m_DragInfo.m_Attached != null)
            {
                attch = m_DragInfo.m_Attached;
                if (TestProjection(m_DragInfo.m_Attached, ref vMeterPos, ref vNormal, ref startPoint))
                {
                    seg = m_DragInfo.m_Attached;
                    return vMeterPos;
                }
            }

            List<Wall> walls = m_Floor.GetWalls();
            for (int i = 0; i < walls.Count; i++)
            {
                if (walls[i].GetSegment() != attch && TestProjection(walls[i].GetSegment(), ref vMeterPos, ref vNormal, ref startPoint))
                {
                    seg = walls[i].GetSegment();
                    break;
                }
            }

            return vMeterPos;
        }

        // 确保在墙体范围内
        private Vector2 MakesureInWall(Vector2 vPos)
        {
            // Keeps the item centre at least half its width from both ends of the attached wall. A
            // centre that is too close is pushed along the wall direction to exactly half a width
            // from the nearer end. Example: width 1 and a centre 0.3 from the start give start +
            // dir * 0.5. With no attached wall the position is returned as is.
            if (m_DragInfo.m_Attached == null)
            {
                return vPos;
            }

            OperationVertex ss = m_DragInfo.m_Attached.GetStart();
            OperationVertex e1 = m_DragInfo.m_Attached.GetEnd();
            float fLenToStart = Vector2.Distance(vPos, ss.GetVector());
            float fLenToEnd = Vector2.Distance(vPos, e1.GetVector());
            float fWidth = m_DragInfo.GetWidth() * 0.5f;
            if (fLenToEnd < fWidth || fLenToStart < fWidth)
            {
                Vector2 dir = m_DragInfo.m_Attached.GetDir();
                if (fLenToStart < fLenToEnd)
                {
                    vPos = ss.GetVector() + dir * fWidth;
                }
                else
                {
                    vPos = e1.GetVector() - dir * fWidth;
                }
            }
            return vPos;
        }

        //在反推
        private void TestScaleDragItem(Vector2 vPos)
        {
            // The pointer is projected onto the line through the two end points, so resizing stays
            // along the item's own axis.
            vPos = CGMath.ProjectPointToLine(m_DragPoint.GetVector(), m_FixedPoint - m_DragPoint, vPos);
            Vector2 v1 = (m_DragPoint - m_FixedPoint).normalized;
            Vector2 v2 = (vPos - m_FixedPoint.GetVector()).normalized;
            // The dragged end may not reach or cross the fixed point. A dot product of the unit
            // directions near zero or negative means the pointer is at or behind it.
            if (Vector2.Dot(v1, v2) < 0.0001f)
            {
                return;
            }

            // The minimum width is lowered by a small epsilon so a width exactly at the minimum
            // passes.
            float fMinLenth = 0;
            if (m_DragInfo.m_eType == DragType.Rail)
            {
                fMinLenth = DefaultProperty.MIN_RAIL_WIDTH - 0.0001f;
            }
            else
            {
                fMinLenth = DefaultProperty.MIN_WINDOOR_WIDTH - 0.0001f;
            }

            if (Vector2.Distance(m_FixedPoint.GetVector(), vPos) < fMinLenth)
            {
                return;
            }

            // These are the other items on the same wall. The dragged item is removed from its own
            // kind's list so it is not tested against itself.
            List<WinDoorBase> allWinDoors = m_Floor.GetWinDoors((m_DragInstance as LogicObject).GetOwner<Wall>());
            List<WallHole> wallHoles = m_Floor.GetWallHoles((m_DragInstance as LogicObject).GetOwner<Wall>());
            List<Rail> rails = m_Floor.GetRails((m_DragInstance as LogicObject).GetOwner<Wall>());
            if (m_DragInstance is WinDoorBase)
            {
                allWinDoors.Remove(m_DragInstance as WinDoorBase);
            }
            else if (m_DragInstance is WallHole)
            {
                wallHoles.Remove(m_DragInstance as WallHole);
            }
            else if (m_DragInstance is Rail)
            {
                rails.Remove(m_DragInstance as Rail);
            }
            //测试其他挂件
            for (int i = 0; i < allWinDoors.Count; i++)
            {
                // Any other item whose span the new end point would reach rejects the whole
                // update, and the old point is kept.
                Drag2DInfo info = allWinDoors[i].GetDragInfo();
                Vector2 vOtherWinDoorStart = info.GetDragStart().GetVector();
                Vector2 vOtherWinDoorEnd = info.GetDragEnd().GetVector();
                if (!TestDragPoint(vOtherWinDoorStart, vOtherWinDoorEnd, vPos))
                {
                    return;
                }
            }
            for (int i = 0; i < wallHoles.Count; i++)
            {
                Drag2DInfo info = wallHoles[i].GetDragInfo();
                Vector2 vOtherWinDoorStart = info.GetDragStart().GetVector();
                Vector2 vOtherWinDoorEnd = info.GetDragEnd().GetVector();
                if (!TestDragPoint(vOtherWinDoorStart, vOtherWinDoorEnd, vPos))
                {
                    return;
                }
            }
            for (int i = 0; i < rails.Count; i++)
            {
                Drag2DInfo info = rails[i].GetDragInfo();
                Vector2 vOtherWinDoorStart = info.GetDragStart().GetVector();
                Vector2 vOtherWinDoorEnd = info.GetDragEnd().GetVector();
                if (!TestDragPoint(vOtherWinDoorStart, vOtherWinDoorEnd, vPos))
                {
                    return;
                }
            }



            // The new span may not contain either end vertex of the wall, within 0.0001.
            Vector2 vWallStart = m_DragInfo.m_Attached.GetStart().GetVector();
            if (CGMath.IsPointOnSegment(m_FixedPoint.GetVector(), vPos, vWallStart, 0.0001f))
            {
                return;
            }

            Vector2 vWallEnd = m_DragInfo.m_Attached.GetEnd().GetVector();
            if (CGMath.IsPointOnSegment(m_FixedPoint.GetVector(), vPos, vWallEnd, 0.0001f))
            {
                return;
            }

            // The span may not exceed the maximum width either; the epsilon lets a width exactly
            // at the maximum pass.
            if (Vector2.Distance(m_FixedPoint.GetVector(), vPos) > DefaultProperty.MAX_WINDOOR_WIDTH + 0.0001f)
            {
                return;
            }

            // The point moves only after every check has passed, and the drag info is then
            // recomputed from its points.
            m_DragPoint.SetVector(vPos);
            m_DragInfo.UpdatePoint();
        }

        /// <summary>
        /// Checks a new end point against another item's span. The other item's ends are ordered by
        /// distance to the fixed point, so P1 is the end facing the resized item. vPos passes only
        /// if it lies on that item's line (cross product within 0.01) and on the side of P1 away
        /// from P2. Example: another item from (2,0) to (3,0) with the fixed point at (0,0) gives
        /// P1 (2,0); vPos (1.5,0) passes, while (2.5,0) or any off-line point fails.
        /// </summary>
        private bool TestDragPoint(Vector2 vStart, Vector2 vEnd, Vector2 vPos)
        {
            // 根据距离固定点的位置关系确定好vStart,vEnd的位置
            float fDisToFix1 = Vector2.Distance(vStart, m_FixedPoint.GetVector());
            float fDisToFix2 = Vector2.Distance(vEnd, m_FixedPoint.GetVector());

            Vector2 vP1 = Vector2.zero;
            Vector2 vP2 = Vector2.zero;
            if (fDisToFix1 < fDisToFix2)
            {
                vP1 = vStart;
                vP2 = vEnd;
            }
            else
            {
                vP1 = vEnd;
                vP2 = vStart;
            }

            Vector2 vP1ToP2 = (vP2 - vP1).normalized;
            Vector2 vP1Tovpos = (vPos - vP1).normalized;
            if (CGMath.IsZeroFloat(CGMath.VectorCross(vP1ToP2, vP1Tovpos), 0.01f))
            {
                //夹角
                float fCos = 0f;
                // The ratio uses a component of the pointer direction that is not near zero, to
                // avoid dividing by it. For collinear unit vectors it is +1 or -1, and its sign
                // tells same or opposite direction.
                if (CGMath.IsZeroFloat(vP1Tovpos.x, 0.01f))
                {
                    fCos = vP1ToP2.y / vP1Tovpos.y;
                }
                else
                {
                    fCos = vP1ToP2.x / vP1Tovpos.x;
                }
                //如果他们的方向是一致的 重合的 或者其他方向
                if (fCos > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
        public WinDoorBase GetNewWinDoorByChangeType(WinDoorBase winDoorBase, DragType eNewType)
        {
            WinDoorBase newDoor = null;
            Drag2DInfo oldDragInfo = winDoorBase.GetDragInfo();
            Drag2DInfo newDragInfo = new Drag2DInfo(eNewType);
            //拷贝数据
            newDragInfo.Copy3DData(oldDragInfo);
            LogicObject parent = winDoorBase.GetOwner<Wall>();
            //重新设置值
            newDragInfo.m_eType = eNewType;

            // The scale and size read here are the values copied from the old item's drag info.
            Vector3 vScale = newDragInfo.GetScale();
            Vector3 vSize = newDragInfo.GetSize();
            // Real size is scale times base size per axis. Dividing it by the new type's base size
            // keeps the door's dimensions. Example: scale x 1.2 on size x 0.8 gives 0.96, and a
            // new base x of 0.9 gives a new scale x of about 1.067.
            Vector3 vSize1 = new Vector3(vScale.x * vSize.x, vScale.y * vSize.y, vScale.z * vSize.z);
            // The resource path copied from the old item is resolved against the streaming assets
            // folder.
            string strResName = FilePathMgr.FilePathManager.GetStreamingAssetPath(newDragInfo.m_strResPath);
            // Drag types not listed below return null without spawning anything.
            switch (eNewType)
            {
                case DragType.SingleDoor:
                    Vector3 vNewScale0 = CalculateScale(vSize1, DefaultProperty.SINGLE_DOOR_SIZE);
                    // Each spawn goes under the old door's wall at the copied position with
                    // identity rotation. This method does not remove the old door.
                    newDoor = SpawnManager.Instance().Spawn<SingleDoor>(
                                         parent,
                                         strResName,
                                         DefaultProperty.SINGLE_DOOR_SIZE,
                                         newDragInfo.m_vPos,
                                         Quaternion.identity,
                                         vNewScale0,
                                         newDragInfo, PlaceType.DoorAndWindow
                                     );
                    break;
                case DragType.DoubleDoor:
                    Vector3 vNewScale1 = CalculateScale(vSize1, DefaultProperty.DOUBLE_DOOR_SIZE);
                    newDoor = SpawnManager.Instance().Spawn<DoubleDoor>(
                                         parent,
                                         strResName,
                                         DefaultProperty.DOUBLE_DOOR_SIZE,
                                         newDragInfo.m_vPos,
                                         Quaternion.identity,
                                         vNewScale1,
                                         newDragInfo, PlaceType.DoorAndWindow
                                     );
                    break;
                case DragType.MoveableDoor:
                    // The scale is computed from MOVE_DOOR_SIZE0, the same base size the spawn
                    // uses.
                    Vector3 vNewScale2 = CalculateScale(vSize1, DefaultProperty.MOVE_DOOR_SIZE0);
                    newDoor = SpawnManager.Instance().Spawn<MoveableDoor>(
                                         parent,
                                         strResName,
                                         DefaultProperty.MOVE_DOOR_SIZE0,
                                         newDragInfo.m_vPos,
                                         Quaternion.identity,
                                         vNewScale2,
                                         newDragInfo, PlaceType.DoorAndWindow
                                     );
                    break;
                case DragType.NormalWindow:
                    Vector3 vNewScale3 = CalculateScale(vSize1, DefaultProperty.WINDOW_SIZE);
                    newDoor = SpawnManager.Instance().Spawn<NormalWindow>(
                                         parent,
                                         strResName,
                                         DefaultProperty.WINDOW_SIZE,
                                         newDragInfo.m_vPos,
                                         Quaternion.identity,
                                         vNewScale3,
                                         newDragInfo, PlaceType.DoorAndWindow
                                     );
                    break;
                case DragType.FrenchWindow:
                    Vector3 vNewScale4 = CalculateScale(vSize1, DefaultProperty.FRENCH_WINDOW_SIZE);
                    newDoor = SpawnManager.Instance().Spawn<FrenchWindow>(
                                         parent,
                                         strResName,
                                         DefaultProperty.FRENCH_WINDOW_SIZE,
                                         newDragInfo.m_vPos,
                                         Quaternion.identity,
                                         vNewScale4,
                                         newDragInfo, PlaceType.DoorAndWindow
                                     );
                    break;
                case DragType.BayWindow:
                    Vector3 vNewScale5 = CalculateScale(vSize1, DefaultProperty.BAY_WINDOW_SIZE0);
                    newDoor = SpawnManager.Instance().Spawn<BayWindow>(
                                         parent,
                                         strResName,
                                         DefaultProperty.BAY_WINDOW_SIZE0,
                                         newDragInfo.m_vPos,
                                         Quaternion.identity,
                                         vNewScale5,
                                         newDragInfo, PlaceType.DoorAndWindow
                                     );
                    break;
                default:
                    break;
            }

            return newDoor;
        }
        public void UpdateSingleDoor()
        {
            // Runs the per-room update for every room of the current floor.
            List<Room> _RoomList = House.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < _RoomList.Count; i++)
            {
                UpdateSingleDoor(_RoomList[i]);
            }
        }

        /// <summary>
        /// 根据门窗是否在厨房卫生间临墙 更新单门类型并更新形体
        /// 门窗都放在了Wall上，所以可以判断其所在墙的两侧房间，两侧房间
        /// 都为卫生间或厨房则更新门类型为卫生间厨房类型
        /// </summary>
        public void UpdateSingleDoor(Room room)
        {
            Floor floor = House.Instance().GetCurrentFloor();
            Ring innerRing = room.GetRing();

            List<Wall> allWalls = floor.GetWalls();
            List<Wall> ringWalls = new List<Wall>();
            for (int i = 0; i < allWalls.Count; i++)
            {
                // Any index other than -1 counts as the wall's segment belonging to the room's
                // ring.
                int id = innerRing.GetSegmentStartIndex(allWalls[i].GetSegment());
                if (id != -1)
                {
                    ringWalls.Add(allWalls[i]);
                }
            }

            List<WinDoorBase> allDoors = new List<WinDoorBase>();
            for (int i = 0; i < ringWalls.Count; i++)
            {
                allDoors.AddRange(floor.GetWinDoors(ringWalls[i]));
            }

            for (int i = 0; i < allDoors.Count; i++)
            {
                Drag2DInfo dragInfo = allDoors[i].GetDragInfo();
                // Only single doors are changed, and only toward the kitchen/bathroom type. No
                // door type is reset here.
                if (dragInfo.m_eType == DragType.SingleDoor)
                {
                    if (this.IsKitchenOrBathRoomWindoor(allDoors[i]))
                    {
                        dragInfo.m_DoorType = DoorType.KitchenAndBathroomDoor;
                    }

                }
            }
        }

        // 新的窗门根据单门的类型 重新设置窗门
        public void UpdateSingleDoorType(WinDoorBase door)
        {
            // Entry beats interior, and the kitchen/bathroom check runs last so it overrides
            // either. Drag types other than single door are left untouched.
            Drag2DInfo dragInfo = door.GetDragInfo();
            if (dragInfo.m_eType == DragType.SingleDoor)
            {
                if (door.IsEntryDoor())
                {
                    dragInfo.m_DoorType = DoorType.EntryDoor;
                }
                else
                {
                    dragInfo.m_DoorType = DoorType.InteriorDoor;
                }

                if (door.IsKitchenOrBathroom())
                {
                    dragInfo.m_DoorType = DoorType.KitchenAndBathroomDoor;
                }
            }
        }
        #endregion
        #region Private Method
        private bool IsKitchenOrBathRoomWindoor(WinDoorBase door)
        {
            // Returns true when any room owning the door's wall segment has a name exactly equal
            // to the kitchen or bathroom string. A missing wall or room list gives false.
            Wall wall = door.GetOwner<Wall>();
            if (wall != null)
            {
                List<Room> rooms = wall.GetSegment().GetOwnerRooms();
                if (rooms != null)
                {
                    for (int i = 0; i < rooms.Count; i++)
                    {
                        if (rooms[i].RoomName.Equals("厨房") || rooms[i].RoomName.Equals("卫生间"))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private Vector3 CalculateScale(Vector3 sizeOne, Vector3 fixedSize)
        {
            // Per-axis ratio of real size to base size, used by GetNewWinDoorByChangeType to keep
            // a door's dimensions across types.
            return new Vector3(sizeOne.x / fixedSize.x, sizeOne.y / fixedSize.y, sizeOne.z / fixedSize.z);
        }
        #endregion
        #region Private Member
        /// <summary>
        /// True from any Begin* call until EndOperation.
        /// </summary>
        private bool m_bInOperation;
        private Floor m_Floor;
        /// <summary>
        /// Holds a fresh or copied drag info while placing. While moving or resizing it is the
        /// instance's own drag info, so edits reach the live item directly.
        /// </summary>
        private Drag2DInfo m_DragInfo;
        /// <summary>
        /// Null while placing a new item, and set while moving or resizing.
        /// </summary>
        private Draggable2DItem m_DragInstance;
        /// <summary>
        /// Set only during a resize: the end point being dragged.
        /// </summary>
        private OperationVertex m_DragPoint;
        /// <summary>
        /// The opposite end, which stays in place during a resize.
        /// </summary>
        private OperationVertex m_FixedPoint;
        /// <summary>
        /// The attached wall at drag start, compared in Update to decide how to treat the scale.
        /// </summary>
        private Segment m_OrignalSegment;
        /// <summary>
        /// Material overrides from BeginCopyWindoor, applied once by EndOperation and then cleared.
        /// </summary>
        private Dictionary<int, Object3DMaterialInfo> m_windoorChangeMaterialInfo;
        /// <summary>
        /// Resource copied by BeginCopyWindoor and deep-copied again into the created item.
        /// </summary>
        private DatabaseTableObj.Resource m_Resource;
        /// <summary>
        /// The item created by the most recent committed placement, or null if none was created.
        /// </summary>
        private Draggable2DItem m_NewDraggable2DItem;
        /// <summary>
        /// Offset from the snapped pointer to the item centre while moving an existing item.
        /// </summary>
        private Vector2 m_vDragPosDelta = Vector2.zero;
        /// <summary>
        /// The item's scale at drag start, restored when it returns to its starting wall.
        /// </summary>
        private Vector3 m_vOrignalScale = Vector3.zero;
        #endregion
    }
}
