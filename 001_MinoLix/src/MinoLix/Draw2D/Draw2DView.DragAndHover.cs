/*
 * Draws the live feedback of the 2D floor-plan editor: wall and measure lines, rectangle rooms,
 * the crosshair, snap guides, window and door previews, pillar previews and the floor's background
 * image. It also converts between screen pixels and plan meters, and runs hit tests that write the
 * hovered wall, vertex, pillar, flue or drag item into Draw2DModel. Drawing goes through GLDraw,
 * and every plan-space point passes through MeterToScreen, which reads the current scale and pixel
 * origin from Draw2DModel each call, so geometry stays in meters and only the view mapping changes
 * when panning or zooming. Each hover test stops at its first match and records it as a side
 * effect, so the order in which a caller runs them decides which object wins. The rest handles
 * canvas panning, re-running the active tool, tip rotation, room naming and console commands that
 * start pillar or flue creation at the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.Game.NewBuilt;
using MinoLix.UIMgr;
using PritaDex.OM.GPCWrapper;
using MinoLix.CursorMgr;
using MinoLix.OM;
using MinoLix.Main;
using MinoLix.Log;
using MinoLix.I2D;
using MinoLix.Tool;
using MinoLix.HUD;
using MinoLix.BU;
using ShLibV8Net;
using LitJson;
using Tween;
using PanelNameId = MinoLix.Game.PanelNameId;

namespace MinoLix.Draw2D
{
    public partial class Draw2DView : MinoLix.UIMgr.ViewPresenter
    {
        #region draw2dView

        /// <summary>
        /// Chooses the screen point where the current drag ends, based on the OpVertexManager mode.
        /// It may draw the crosshair there, then draws snap guides. The wall-snap guide takes
        /// precedence over the horizontal and vertical guides.
        /// </summary>
        private void DrawDragging()
        {
            OpVertexManager opVertexHelper = Sington<OpVertexManager>.Instance();
            bool isDrawDragPoint = true;
            Vector2 dragPoint = Vector2.zero;
            // Measuring shares the dashed-line path with drawing a new wall, so both show the same
            // line and assist guides.
            if (opVertexHelper.IsDraggingNewLine() || opVertexHelper.IsMeasure())
            {
                dragPoint = DrawDraggingLine();
            }
            else if (opVertexHelper.IsDraggingNewPoly())
            {
                dragPoint = DrawDraggingPoly();
            }
            else
            {
                // When an existing point or line is dragged, only the crosshair is suppressed; the
                // second drag point is still used as the anchor for the snap guides below.
                if (opVertexHelper.IsDraggingPoint() || opVertexHelper.IsDragginLine())
                {
                    isDrawDragPoint = false;
                }
                dragPoint = MeterToScreen(opVertexHelper.GetSecondDragPoint());
            }

            // Converts the layer's point tolerance from meters to pixels, e.g. 0.1 m at 100 px/m
            // gives 10 px, which is how far each snap guide overshoots its target.
            float lineLen = opVertexHelper.CurFloorOpLayer.GetPointTolerace() * Draw2DModel.GetPixelPerMeter();
            // The crosshair needs the mode check above, the view-wide drag-point flag, and
            // measuring switched off.
            if (isDrawDragPoint && m_bDrawDragPoint && !m_bMeasure)
            {
                DrawCrossHair(dragPoint);
            }
            // A snap onto a wall only draws a guide when a hovered wall is also recorded, because
            // the guide's direction comes from that wall's segment.
            OperationVertex adsorbPoint = opVertexHelper.GetLineAdsorbPoint();
            Wall wall = Draw2DModel.GetHoverWall();
            if (adsorbPoint != null && wall != null)
            {
                Vector2 dir = wall.GetSegment().GetDir();
                // The guide runs 50 units each way along the wall in plan meters before
                // conversion, e.g. point (2,3) with direction (1,0) gives (52,3) to (-48,3), which
                // spans far past the screen at normal zoom.
                Vector2 start = adsorbPoint.GetVector() + dir * 50;
                Vector2 end = adsorbPoint.GetVector() - dir * 50;
                GLDraw.DrawLine2D(MeterToScreen(start), MeterToScreen(end), m_cAdsorbLineColor);
            }
            else
            {
                OperationVertex horizontalAdsorbPoint = opVertexHelper.GetHorizontalAdsorbPoint();
                OperationVertex verticalAdsorbPoint = opVertexHelper.GetVerticalAdsorbPoint();
                if (horizontalAdsorbPoint != null)
                {
                    Vector2 hDragPoint = MeterToScreen(horizontalAdsorbPoint.GetVector());
                    // Direction from the drag point toward the snap point, used to extend the
                    // guide lineLen pixels past the snap point; if both points coincide, Unity's
                    // normalized yields zero and the guide has no overshoot.
                    Vector2 dir = (hDragPoint - dragPoint).normalized;
                    GLDraw.DrawLine2D(dragPoint, hDragPoint + dir * lineLen, m_cAdsorbLineColor);
                }
                if (verticalAdsorbPoint != null)
                {
                    Vector2 vDragPoint = MeterToScreen(verticalAdsorbPoint.GetVector());
                    Vector2 dir = (vDragPoint - dragPoint).normalized;
                    GLDraw.DrawLine2D(dragPoint, vDragPoint + dir * lineLen, m_cAdsorbLineColor);
                }
            }
        }

        /// <summary>
        /// Draws the crosshair cursor texture as a 32x32 pixel quad centred on the given point or
        /// the raw mouse position.
        /// </summary>
        private void DrawCrossHair(Vector2 dragPoint)
        {
            // With the house's Mouse2DAdj flag set, the crosshair follows the snapped drag point
            // instead of the raw mouse, so it shows where a point will actually land.
            Vector2 mousePos = Sington<MinoLix.Game.HouseManager.House>.Instance().Mouse2DAdj ? dragPoint : (UnityEngine.Vector2)Input.mousePosition;
            Vector2 pos = new Vector2(mousePos.x, mousePos.y);
            Vector2 leftTop = new Vector2(pos.x - 16f,
                pos.y + 16f);
            Vector2 rightTop = new Vector2(pos.x + 16f,
                pos.y + 16f);
            Vector2 leftBottom = new Vector2(pos.x - 16f,
                pos.y - 16f);
            Vector2 rightBottom = new Vector2(pos.x + 16f,
                pos.y - 16f);

            // UVs are matched to vertices by list position only: vertex 0 (left-bottom) takes
            // (0,0), vertex 1 (left-top) takes (0,1), vertex 2 (right-top) takes (1,1) and vertex
            // 3 (right-bottom) takes (1,0); go by these values, not the variable names.
            Vector2 uvLeftTop = new Vector2(0, 0);
            Vector2 uvLeftBottom = new Vector2(0, 1);
            Vector2 uvRightTop = new Vector2(1, 1);
            Vector2 uvRightBottom = new Vector2(1, 0);

            Texture2D texture = Sington<CursorMgr.CursorManager>.Instance().GetCursorTexture(CursorMgr.CursorType.Crosshair);

            List<Vector2> vs = new List<Vector2>();
            vs.Add(leftBottom);           //0  左下
            vs.Add(leftTop);              //1    左上
            vs.Add(rightTop);             //2  右上
            vs.Add(rightBottom);          //3  右下
            List<Vector2> uv = new List<Vector2>();
            uv.Add(uvLeftTop);            //按照顶点对应的顺序排列，顶点0对应第一个
            uv.Add(uvLeftBottom);
            uv.Add(uvRightTop);
            uv.Add(uvRightBottom);
            GLDraw.DrawQuad2D(vs, uv, texture);
        }

        /// <summary>
        /// Draws the new window or door preview only while WinDoorOperation reports no item being
        /// dragged and a drag info is available.
        /// </summary>
        private void DrawDraggingWinDoor()
        {
            if (!Sington<WinDoorOperation>.Instance().IsDragginItem())
            {
                Drag2DInfo drag = Sington<WinDoorOperation>.Instance().GetDragInfo();
                if (null != drag)
                {
                    DrawDragWinDoor(drag, Sington<WinDoorOperation>.Instance().GetNewDragItem());
                }
            }
        }

        /// <summary>
        /// Chooses the window or door image by state, then draws it. It uses the selected image
        /// when this drag info belongs to the selected item, and then also draws both endpoint
        /// handles. Otherwise it uses the hover image when the hovered item matches or the passed
        /// item is a selected Object3D. An invalid drag info keeps the default image whatever its
        /// state.
        /// </summary>
        private void DrawDragWinDoor(Drag2DInfo windoor, Draggable2DItem item)
        {
            if (null == windoor)
            {
                return;
            }
            Quad2D quad = windoor.GetDrawQuad();
            if (null != quad)
            {
                List<Vector2> vs = null;
                List<Vector2> uv = null;
                // Quad corners are stored in meters; the MeterToScreen delegate maps them into
                // screen pixels as the render data is built.
                quad.GetRenderData(out vs, out uv, new Quad2D.DelTransform(MeterToScreen));
                Draggable2DItem selectedItem = Draw2DModel.GetSelectedDragItem();

                Texture2D image = windoor.GetImage();
                bool isSelected = false;
                if (windoor.IsValid())
                {
                    if (null != selectedItem && selectedItem.GetDragInfo() == windoor)//在选中状态下
                    {
                        image = windoor.GetSelectedImage();
                        isSelected = true;
                    }
                    else
                    {
                        // The same local is reused for the hover item, so from here on it no
                        // longer holds the selection.
                        selectedItem = Draw2DModel.GetHoverDragItem();

                        if (null != selectedItem && selectedItem.GetDragInfo() == windoor)//在悬浮状态下
                        {
                            image = windoor.GetHoverImage();
                        }
                        if (null != item && (item as MinoLix.Game.Object3D).IsSelected)
                        {
                            image = windoor.GetHoverImage();
                        }
                    }
                }
                GLDraw.DrawQuad2D(vs, uv, image);
                if (isSelected)
                {
                    // The handle radius comes in meters and is scaled by pixels-per-meter, e.g.
                    // 0.15 m at 100 px/m draws 15 px circles at both ends.
                    float ptRadius = GetWinDoorPointRadius(windoor);
                    float newRadius = ptRadius * Draw2DModel.GetPixelPerMeter();
                    GLDraw.DrawRoundFace2D(MeterToScreen(windoor.GetDragStart().GetVector()), newRadius, m_cHoverPointColor);
                    GLDraw.DrawRoundFace2D(MeterToScreen(windoor.GetDragEnd().GetVector()), newRadius, m_cHoverPointColor);
                }
            }
        }

        /// <summary>
        /// Draws the pillar placement preview, using the error image while the current pillar is
        /// not valid so an illegal spot shows at once.
        /// </summary>
        void DrawDraggingPillar()
        {
            Quad2D quad = Sington<PillarOperation>.Instance().GetDrawQuad();
            if (null != quad)
            {
                List<Vector2> vs = null;
                List<Vector2> uv = null;
                quad.GetRenderData(out vs, out uv, new Quad2D.DelTransform(MeterToScreen));
                Texture2D image = Sington<PillarOperation>.Instance().GetCurrentPillar().IsValid ? Sington<PillarOperation>.Instance().GetImage() : Sington<PillarOperation>.Instance().GetErrorImage();
                GLDraw.DrawQuad2D(vs, uv, image);
            }
        }

        /// <summary>
        /// Draws the dashed line from the first to the second drag point and returns the second
        /// point in screen pixels. Before the first point is set, GetFirstDragPoint yields the
        /// INVALID_VECTOR2 sentinel; then nothing is drawn and Vector2.zero is returned, which
        /// DrawDragging uses as the crosshair anchor.
        /// </summary>
        private Vector2 DrawDraggingLine()
        {
            OpVertexManager opVertexHelper = Sington<OpVertexManager>.Instance();
            Vector2 firstDragPoint = opVertexHelper.GetFirstDragPoint();

            if (firstDragPoint == CGMath.INVALID_VECTOR2)
            {
                return Vector2.zero;
            }
            Vector2 first = MeterToScreen(firstDragPoint);
            Vector2 second = MeterToScreen(opVertexHelper.GetSecondDragPoint());
            // Assist guides are drawn before the dashed line so the line stays on top where they
            // overlap.
            DrawAssistLine(first, second);
            // The line colour signals whether OpVertexManager accepts the current point.
            GLDraw.DrawDashLine2D(first, second, opVertexHelper.IsPointValid() ? m_cDraggingLineNormalColor : m_cDraggingLineErrorColor, 10);
            return second;
        }

        /// <summary>
        /// Draws a full-screen green guide when the dragged segment is exactly vertical or
        /// horizontal in screen space, within 0.0001 px. For example (100,50) to (100,300) has dx
        /// 0, so a vertical guide is drawn at x=100. A zero-length segment or any slanted one draws
        /// nothing.
        /// </summary>
        private void DrawAssistLine(Vector2 vStart, Vector2 vEnd)
        {
            Vector2 vDir = vStart - vEnd;
            if (!CGMath.IsZeroVector2(vDir, 0.0001f))
            {
                if (CGMath.IsZeroFloat(vDir.x, 0.0001f))
                {
                    DrawAdsorptionVerticalLine(vStart.x);
                }
                else if (CGMath.IsZeroFloat(vDir.y, 0.0001f))
                {
                    DrawAdsorptionHorizontalLine(vStart.y);
                }
            }
        }

        /// <summary>
        /// Spans the whole screen width at the given screen y, independent of zoom.
        /// </summary>
        private void DrawAdsorptionHorizontalLine(float y)
        {
            Vector2 vStart = new Vector2(0, y);
            Vector2 vEnd = new Vector2(Screen.width, y);
            GLDraw.DrawLine2D(vStart, vEnd, Color.green);
        }

        /// <summary>
        /// Spans the whole screen height at the given screen x, independent of zoom.
        /// </summary>
        private void DrawAdsorptionVerticalLine(float x)
        {
            Vector2 vStart = new Vector2(x, 0);
            Vector2 vEnd = new Vector2(x, Screen.height);
            GLDraw.DrawLine2D(vStart, vEnd, Color.green);
        }

        /// <summary>
        /// Draws an axis-aligned dashed rectangle with the two drag points as opposite corners and
        /// returns the second corner in screen pixels, or zero before a first point exists.
        /// </summary>
        private Vector2 DrawDraggingPoly()
        {
            OpVertexManager opVertexHelper = Sington<OpVertexManager>.Instance();
            Vector2 firstDragPoint = opVertexHelper.GetFirstDragPoint();
            if (firstDragPoint == CGMath.INVALID_VECTOR2)
            {
                return Vector2.zero;
            }
            Vector2 secondDragPoint = opVertexHelper.GetSecondDragPoint();
            Color lineColor = opVertexHelper.IsPointValid() ? m_cDraggingLineNormalColor : m_cDraggingLineErrorColor;
            firstDragPoint = MeterToScreen(firstDragPoint);
            secondDragPoint = MeterToScreen(secondDragPoint);
            // The two remaining corners mix the coordinates, e.g. corners (10,20) and (110,80)
            // give (10,80) and (110,20); the four edges then run first, (110,20), second, (10,80)
            // and back to first.
            Vector2 vector2 = new Vector2(firstDragPoint.x, secondDragPoint.y);
            Vector2 vector3 = new Vector2(secondDragPoint.x, firstDragPoint.y);
            GLDraw.DrawDashLine2D(firstDragPoint, vector3, lineColor, 10);
            GLDraw.DrawDashLine2D(vector3, secondDragPoint, lineColor, 10);
            GLDraw.DrawDashLine2D(secondDragPoint, vector2, lineColor, 10);
            GLDraw.DrawDashLine2D(vector2, firstDragPoint, lineColor, 10);
            return secondDragPoint;
        }

        /// <summary>
        /// Draws the floor's background image centred on the plan origin, sized from the image's
        /// pixels and the floor's own pixels-per-meter, mirrored as the floor's TurnOverType says
        /// and faded by fTransparency.
        /// </summary>
        private void DrawBackground(float fTransparency)
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            Texture2D background = floor.GetBackground();
            if (background != null)
            {
                float pixelPerMeter = floor.GetBgPixelPerMeter();
                // Size in meters: a 2000x1000 image at 100 px/m gives halfWidth 10 and halfHeight
                // -5, so the image spans 20 m by 10 m.
                float halfWidth = background.width * 0.5f / pixelPerMeter;
                // halfHeight is negated so that, after MeterToScreen flips y, the corners come out
                // on screen in the order bottom-left, top-left, top-right, bottom-right.
                float halfHeight = -background.height * 0.5f / pixelPerMeter;
                Vector2[] positionArray = new Vector2[]
                {
                    MeterToScreen(new Vector2(-halfWidth,-halfHeight)),
                    MeterToScreen(new Vector2(-halfWidth,halfHeight)),
                    MeterToScreen(new Vector2(halfWidth,halfHeight)),
                    MeterToScreen(new Vector2(halfWidth,-halfHeight))
                };

                Vector2[] mVectorArr;
                TurnOverType turnOverType = floor.TurnOverType;
                // UVs line up with that corner order: the default maps the image unmirrored,
                // Horizontal swaps left and right UVs to mirror it sideways, and Vertical swaps
                // top and bottom UVs to mirror it upside down.
                switch (turnOverType)
                {
                    case TurnOverType.Horizontal:
                        {
                            mVectorArr = new Vector2[]{
                            Vector2.right,
                            Vector2.one,
                            Vector2.up,
                            Vector2.zero
                        };
                            break;
                        }
                    case TurnOverType.Vertical:
                        {
                            mVectorArr = new Vector2[]{
                            Vector2.up,
                            Vector2.zero,
                            Vector2.right,
                            Vector2.one
                        };
                            break;
                        }
                    default:
                        mVectorArr = new Vector2[]{
                            Vector2.zero,
                            Vector2.up,
                            Vector2.one,
                            Vector2.right
                        };
                        break;
                }

                Material material = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                material.SetTexture("_MainTex", background);
                // Alpha is the inverse of transparency, e.g. 0.3 gives a 0.7 opacity tint.
                material.SetColor("_Color", new Color(1, 1, 1, 1 - fTransparency));
                GLDraw.DrawQuad2D(positionArray.ToList<Vector2>(), mVectorArr.ToList<Vector2>(), material, 1);
            }
        }




        #endregion draw

        #region coordinate

        /// <summary>
        /// The camera the plan is laid out for: the off-screen map camera while the view renders
        /// for it (ExtraRenderCamera), else the main camera.
        /// </summary>
        protected Camera CameraInUse
        {
            get
            {
                return ExtraRenderCamera != null ? ExtraRenderCamera : Camera.main;
            }
        }

        /// <summary>
        /// Viewport point (0..1 on each axis) of CameraInUse in its screen pixels; (0.5, 0.5) is
        /// its centre.
        /// </summary>
        protected Vector2 ViewportToScreen(Vector2 ptInViewport)
        {
            return CameraInUse.ViewportToScreenPoint(ptInViewport);
        }

        /// <summary>
        /// Inverse of MeterToScreen. It removes the pixel origin, flips y (plan y and screen y
        /// point opposite ways) and divides by the scale. For example, origin (400,300) at 50 px/m
        /// maps screen (500,200) to (100,-100), then (100,100), then (2,2) m.
        /// </summary>
        public Vector2 ScreenToMeter(Vector2 ptInScreen)
        {
            Vector2 meterPos = ptInScreen - Draw2DModel.GetPixelOrigin();
            meterPos.y = -meterPos.y;
            meterPos /= Draw2DModel.GetPixelPerMeter();
            return meterPos;
        }

        /// <summary>
        /// Flips y, scales and adds the pixel origin; with the same origin and scale, (2,2) m goes
        /// to (2,-2), then (100,-100), then (500,200), so the two conversions round-trip.
        /// </summary>
        public Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer *= Draw2DModel.GetPixelPerMeter();
            return ptInOpLayer + Draw2DModel.GetPixelOrigin();
        }

        #endregion coordinate

        #region 鼠标消息处理

        /// <summary>
        /// A mouse event counts only inside the drawing area and outside the info and tool panels;
        /// the panels block it only while they are active.
        /// </summary>
        private bool IsMouseEventCanProcess(Vector2 vPoint)
        {
            bool bInDraw = ScreenPointTest(m_rcDrawBg, vPoint);
            if (bInDraw)
            {
                if (m_InfoBG.activeSelf && ScreenPointTest(m_rcInfoBg, vPoint))
                {
                    return false;
                }
                if (m_ToolBG.activeSelf && ScreenPointTest(m_rcToolBg, vPoint))
                {
                    return false;
                }
            }
            return bInDraw;
        }

        /// <summary>
        /// Tests the point against each wall's first (outer) contour in list order; the first hit
        /// becomes the hover wall. A miss returns false without clearing any earlier hover wall.
        /// </summary>
        private bool IsHoverOnWall(Vector2 vMeterPos)
        {
            List<Wall> Walls = Sington<House>.Instance().GetCurrentFloor().GetWalls();
            for (int i = 0; i < Walls.Count; i++)
            {
                Wall wall = Walls[i];
                List<Vector2> Points = wall.GetPolygon().Contour[0].ToPoints().ToList();
                if (CGMath.IsPointInPolygonByScanline(vMeterPos, Points))
                {
                    Draw2DModel.SetHoverWall(wall);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first room in list order whose outline contains the point, or null; nothing
        /// is recorded in Draw2DModel.
        /// </summary>
        private Room GetHoverOnRoom(Vector2 vMeterPos)
        {
            List<Room> Rooms = Sington<House>.Instance().GetCurrentFloor().GetRooms();

            for (int i = 0; i < Rooms.Count; i++)
            {
                bool bNowClockwise = false;
                if (Rooms[i].IsPointInRoomByScanLine(vMeterPos, bNowClockwise))
                {
                    return Rooms[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Only works while a drag item is selected and has both endpoints. It draws both endpoint
        /// circles and reports a hit when the point lies strictly inside the radius of either one.
        /// Start is tested first, so when the circles overlap the start point wins.
        /// </summary>
        private bool IsHoverOnWinDoorCorner(Vector2 vMeterPos)
        {
            if (Draw2DModel.GetSelectedDragItem() != null)
            {
                Drag2DInfo info = Draw2DModel.GetSelectedDragItem().GetDragInfo();
                if (info.GetDragStart() == null || info.GetDragEnd() == null)
                {
                    return false;
                }
                float pointRadius = GetWinDoorPointRadius(info);
                GLDraw.DrawRoundFace2D(MeterToScreen(info.GetDragStart().GetVector()), pointRadius, m_cHoverPointColor);
                GLDraw.DrawRoundFace2D(MeterToScreen(info.GetDragEnd().GetVector()), pointRadius, m_cHoverPointColor);
                // Distance and radius are both in meters here.
                if (CGMath.VectorSize(vMeterPos - info.GetDragStart().GetVector()) < pointRadius)
                {
                    Draw2DModel.SetHoverDragItemPoint(info.GetDragStart());
                    return true;
                }
                if (CGMath.VectorSize(vMeterPos - info.GetDragEnd().GetVector()) < pointRadius)
                {
                    Draw2DModel.SetHoverDragItemPoint(info.GetDragEnd());
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// First pillar whose own 2D hit test accepts the point becomes HoverObj; list order
        /// decides between overlapping pillars.
        /// </summary>
        private bool IsHoverOnPillar(Vector2 vMeterPos)
        {
            List<Pillar> pillars = Sington<House>.Instance().GetCurrentFloor().GetPillars();
            for (int i = 0; i < pillars.Count(); ++i)
            {
                Pillar obj = pillars[i];
                if (obj.HitTest2D(vMeterPos))
                {
                    Draw2DModel.HoverObj = obj;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same first-hit rule as pillars, writing the flue into HoverObj.
        /// </summary>
        private bool IsHoverOnFlue(Vector2 vMeterPos)
        {
            List<Flue> flues = Sington<House>.Instance().GetCurrentFloor().GetFlues();
            for (int i = 0; i < flues.Count(); ++i)
            {
                Flue obj = flues[i];
                if (obj.HitTest2D(vMeterPos))
                {
                    Draw2DModel.HoverObj = obj;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Picks the first vertex in list order within the point tolerance, not the nearest one, so
        /// for close vertices the earlier one in the layer list wins; the bound is strict, so a
        /// point exactly at tolerance distance misses.
        /// </summary>
        private bool IsHoverOnCorner(Vector2 vMeterPos)
        {
            Floor currentFloor = Sington<House>.Instance().GetCurrentFloor();
            List<OperationVertex> lstVertices = currentFloor.OpLayer.GetLayerVertexList();
            float fPointTolerace = currentFloor.OpLayer.GetPointTolerace();
            for (int i = 0; i < lstVertices.Count; ++i)
            {
                if (CGMath.VectorSize(vMeterPos - lstVertices[i].GetVector()) < fPointTolerace)
                {
                    Draw2DModel.SetHoverPoint(lstVertices[i]);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Yes/no form of the room test; it records nothing in Draw2DModel.
        /// </summary>
        private bool IsHoverOnRoom(Vector2 vMeterPos)
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            List<Room> rooms = floor.GetRooms();
            // Iterates up to the floor's reported room count while indexing the list fetched
            // above.
            for (int Loop = 0; Loop < floor.GetRoomsCount(); ++Loop)
            {
                bool nowClockwire = false;
                if (rooms[Loop].IsPointInRoomByScanLine(vMeterPos, nowClockwire))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hit-tests each window or door by its drawn quad in meters; items without drag info or
        /// quad are skipped, and the first hit becomes the hover drag item.
        /// </summary>
        private bool IsHoverOnDragItemWindoor(Vector2 vMeterPos)
        {
            List<WinDoorBase> winDoors = Sington<House>.Instance().GetCurrentFloor().GetWinDoors();
            for (int Loop = 0; Loop < winDoors.Count; ++Loop)
            {
                Drag2DInfo info = winDoors[Loop].GetDragInfo();
                Quad2D quad = info != null ? info.GetDrawQuad() : null;
                if (null != quad && CGMath.IsPointInPolygonByScanline(vMeterPos, quad.GetVertices()))
                {
                    Draw2DModel.SetHoverDragItem(winDoors[Loop]);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same quad hit test and first-hit rule, applied to wall holes.
        /// </summary>
        private bool IsHoverOnDragItemWallHole(Vector2 vMeterPos)
        {
            List<WallHole> wallHoles = Sington<House>.Instance().GetCurrentFloor().GetWallHoles();
            for (int Loop = 0; Loop < wallHoles.Count; ++Loop)
            {
                Drag2DInfo info = wallHoles[Loop].GetDragInfo();
                Quad2D quad = info != null ? info.GetDrawQuad() : null;
                if (null != quad && CGMath.IsPointInPolygonByScanline(vMeterPos, quad.GetVertices()))
                {
                    Draw2DModel.SetHoverDragItem(wallHoles[Loop]);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same quad hit test and first-hit rule, applied to rails.
        /// </summary>
        private bool IsHoverOnDragItemRail(Vector2 vMeterPos)
        {
            List<Rail> rails = Sington<House>.Instance().GetCurrentFloor().GetRails();
            for (int Loop = 0; Loop < rails.Count; ++Loop)
            {
                Drag2DInfo info = rails[Loop].GetDragInfo();
                Quad2D quad = info != null ? info.GetDrawQuad() : null;
                if (null != quad && CGMath.IsPointInPolygonByScanline(vMeterPos, quad.GetVertices()))
                {
                    Draw2DModel.SetHoverDragItem(rails[Loop]);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the selected wall's curve control points are tested, each within the point
        /// tolerance; the first in list order becomes the hover point.
        /// </summary>
        private bool IsHoverBezierCtrlPoint(Vector2 vMeterPos)
        {
            float fPointTolerace = Sington<House>.Instance().GetCurrentFloor().OpLayer.GetPointTolerace();

            if (null != Draw2DModel.GetSelectedWall())
            {
                Segment wall = Draw2DModel.GetSelectedWall().GetSegment();
                for (int i = 0; i < wall.m_CurverCtrlPoints.Count; ++i)
                {
                    if (CGMath.VectorSize(vMeterPos - wall.m_CurverCtrlPoints[i].GetVector()) < fPointTolerace)
                    {
                        Draw2DModel.SetHoverPoint(wall.m_CurverCtrlPoints[i]);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tests only the selected wall's circle-curve control point, which may be null, against
        /// the point tolerance.
        /// </summary>
        private bool IsHoverCircleCenterPoint(Vector2 vMeterPos)
        {
            float fPointTolerace = Sington<House>.Instance().GetCurrentFloor().OpLayer.GetPointTolerace();
            if (null != Draw2DModel.GetSelectedWall())
            {
                Segment wall = Draw2DModel.GetSelectedWall().GetSegment();
                if (null != wall.CircleCurverCtrlPoint && CGMath.VectorSize(vMeterPos - wall.CircleCurverCtrlPoint.GetVector()) < fPointTolerace)
                {
                    Draw2DModel.SetHoverPoint(wall.CircleCurverCtrlPoint);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Pans the canvas, with the drag cursor, in canvas or room drag mode or while a vertex
        /// operation is running.
        /// </summary>
        private void ProcessDrag(Vector2 pos)
        {
            if (DragMode.Canvas == m_eDragMode || DragMode.Room == m_eDragMode || Sington<OpVertexManager>.Instance().IsOperating())
            {
                Sington<CursorManager>.Instance().SetCursorType(CursorType.Drag, CursorTexturePos.Center);
                DragCanvas(pos);
            }
        }

        /// <summary>
        /// 拖动画面
        /// </summary>
        /// <param name="vPos"></param>
        private void DragCanvas(Vector2 vPos)
        {
            // The offset is measured from the press position, and the result is applied to the
            // centre saved at that moment, so each frame recomputes the pan from the drag start
            // instead of adding up small moves.
            Vector2 vMove = vPos - m_vClick;
            // A jump larger than the screen on either axis is ignored for this frame, e.g. x
            // moving 2000 px on a 1920 px wide screen leaves the centre unchanged.
            if (Mathf.Abs(vMove.x) > Screen.width || Mathf.Abs(vMove.y) > Screen.height)
            {
                return;
            }
            Draw2DModel.SetCenter(m_vCanvasCenter + vMove);
        }

        /// <summary>
        /// Requires a Toggle component on obj; switches it on and remembers it as both the enabled
        /// toggle and the current tool.
        /// </summary>
        private void UpdateEnabledToggle(GameObject obj)
        {
            Toggle newE = obj.GetComponent<Toggle>();
            newE.isOn = true;
            m_EnableToggle = newE;
            m_CurrentSelectToggle = obj;
        }

        /// <summary>
        /// 结束当前操作
        /// </summary>
        private void GoBackPreToggle()
        {
            // Does nothing while any vertex, flue, pillar or window/door operation is running.
            // Otherwise it calls the click handler of the current tool toggle again, so the tool
            // ends its current pass and restarts. A toggle not listed below does nothing.
            if (null == m_CurrentSelectToggle)
            {
                return;
            }
            if (Sington<OpVertexManager>.Instance().IsOperating())
            {
                return;
            }
            if (Sington<FlueOperation>.Instance().IsOperating())
            {
                return;
            }
            if (Sington<PillarOperation>.Instance().IsOperating())
            {
                return;
            }
            if (Sington<WinDoorOperation>.Instance().IsOperating())
            {
                return;
            }

            if (m_tglDrawWall == m_CurrentSelectToggle)
            {
                ClickDrawWall(m_tglDrawWall);
                return;
            }
            if (m_tglDrawRoom == m_CurrentSelectToggle)
            {
                ClickDrawRoom(m_tglDrawRoom);
                return;
            }
            if (m_tglAddBayWindow == m_CurrentSelectToggle)
            {
                ClickAddBayWindow(m_tglAddBayWindow);
                return;
            }
            if (m_tglAddDoor == m_CurrentSelectToggle)
            {
                ClickAddDoor(m_tglAddDoor);
                return;
            }
            if (m_tglAddDoubleDoor == m_CurrentSelectToggle)
            {
                ClickAddDoubleDoor(m_tglAddDoubleDoor);
                return;
            }
            if (m_tglAddFrenchWindow == m_CurrentSelectToggle)
            {
                ClickAddFrenchWindow(m_tglAddFrenchWindow);
                return;
            }
            if (m_tglAddMoveDoor == m_CurrentSelectToggle)
            {
                ClickAddMoveDoor(m_tglAddMoveDoor);
                return;
            }
            if (m_tglAddPillar == m_CurrentSelectToggle)
            {
                ClickAddPillar(m_tglAddPillar);
                return;
            }
            if (m_tglAddWallOpening == m_CurrentSelectToggle)
            {
                ClickAddWallOpening(m_tglAddWallOpening);
                return;
            }
            if (m_tglAddWindow == m_CurrentSelectToggle)
            {
                ClickAddWindow(m_tglAddWindow);
            }
        }

        /// <summary>
        /// Handle radius in meters: the larger of the layer's point radius and half the attached
        /// item's extent, e.g. point radius 0.1 and extent 0.3 give 0.15. Returns 0 when the info
        /// or its attachment is missing.
        /// </summary>
        private float GetWinDoorPointRadius(Drag2DInfo info)
        {
            if ((null == info) || (null == info.m_Attached))
            {
                return 0.0f;
            }
            float ptRadius = Sington<House>.Instance().GetCurrentFloor().OpLayer.GetPointRadius();
            float angleRadius = info.m_Attached.GetExtent() * 0.5f;
            if (angleRadius > ptRadius)
            {
                ptRadius = angleRadius;
            }
            return ptRadius;
        }

        /// <summary>
        /// The counter rises on every call and the tip is logged only on the first, so later calls
        /// stay silent until the counter is reset somewhere else.
        /// </summary>
        private void TipsOnlyOnce(string tip)
        {
            m_TipsCalledCount += 1;
            if (1 == m_TipsCalledCount)
            {
                Sington<UIHelper>.Instance().LogMessage(tip, MinoLix.HUD.MessageColor.Black);
            }
        }

        /// <summary>
        /// Once the interval has passed since the last change, moves to the next tip, wrapping
        /// around, e.g. with 3 tips index 2 goes back to 0. A tip not in the list is replaced by
        /// the first tip and the method returns at once; the label text is set only in the advance
        /// branch.
        /// </summary>
        private void TipsCarousel()
        {
            if (m_TipsShowTime + m_TipsIntervalTime < Time.time)
            {
                m_TipsShowTime = Time.time;
                {
                    if (!m_lstTips.Contains(m_strTip))
                    {
                        m_strTip = m_lstTips[0];
                        return;
                    }
                    else
                    {
                        int index = m_lstTips.IndexOf(m_strTip);
                        if (index == m_lstTips.Count - 1)
                        {
                            m_strTip = m_lstTips[0];
                        }
                        else
                        {
                            m_strTip = m_lstTips[index + 1];
                        }
                        m_textTip.text = m_strTip;
                    }
                }
            }
        }

        private void HouseModelNameChanged(string name)
        {
            // Edits a copy of the house info and writes it back with SetHouseInfo; a null name is
            // replaced before it is stored.
            HouseInfo info = Sington<House>.Instance().GetHouseInfoCopy();
            if (name == null)
            {
                name = "";
            }
            info.m_strName = name;
            Sington<House>.Instance().SetHouseInfo(info);
        }
        #endregion

        #region 菜单相关

        public void OnTransparentsWall(float tranValue)
        {
            // Scales a percentage to a fraction, e.g. 40 becomes 0.4.
            m_fWallTransparentValue = tranValue * 0.01f;
        }

        /// <summary>
        /// Clears the right-click menu flag, the hover state, the selected drag item and the pillar
        /// and flue selections in one step.
        /// </summary>
        public void ClearSelectState()
        {
            RightMenuCtrl(ref m_canvasViewFlag, View2DFlag.None);
            Draw2DModel.ClearHover();
            Draw2DModel.ResetSelectedDragItem();
            Sington<PillarOperation>.Instance().ClearSelected();
            Sington<FlueOperation>.Instance().ClearSelected();
        }


        #endregion

        void SetWallColor()
        {
            // Loads the wall colour from the house info into the normal wall colour, then shows it
            // in the global view's colour panel.
            HouseInfo houseInfo = Sington<House>.Instance().GetHouseInfoCopy();
            m_cNormalWallColor = houseInfo.m_cWall2DColor;
            Sington<UIController>.Instance().GetView<Draw2DGlobalView>().SetColorPanel(m_cNormalWallColor);
        }

        /// <summary>
        /// Gives the living-room name literal to the largest room when no room already has that
        /// name. With one room or none it does nothing. Ties keep the earlier room, e.g. areas 12,
        /// 30, 30 pick index 1, and when no area is above 0 the room at index 0 is named.
        /// </summary>
        void SetDefaultLivingRoom()
        {
            List<Room> Rooms = Sington<House>.Instance().GetCurrentFloor().GetRooms();
            if (Rooms.Count <= 1)
            {
                return;
            }

            int nMarkIndex = 0;
            float fMarkAccreage = 0;
            for (int i = 0; i < Rooms.Count; ++i)
            {
                Room room = Rooms[i];
                if (room.RoomName == "客厅")
                {
                    return;
                }
                float fAccareage = room.GetAcreage();
                if (fAccareage > fMarkAccreage)
                {
                    fMarkAccreage = fAccareage;
                    nMarkIndex = i;
                }
            }

            Room livingRoom = Rooms[nMarkIndex];
            livingRoom.RoomName = "客厅";
        }

        #region 框选

        /// <summary>
        /// While a box selection runs without Control held, builds a rectangle from the press point
        /// to the current mouse, draws it in blue with LINECOUNT as its alpha, and selects the
        /// objects inside it.
        /// </summary>
        void MultipleOperation()
        {
            if (m_bIsMultipleSelected && !m_IsPressControl)
            {
                Rect rect = Sington<Draw2DMultipleSelectedOperation>.Instance().GetRectData(m_vClick, Input.mousePosition);
                GLDraw.DrawTritrip2D(Sington<Draw2DMultipleSelectedOperation>.Instance().GetRectPoints(rect), new Color32(6, 152, 255, (byte)LINECOUNT));
                Sington<Draw2DMultipleSelectedOperation>.Instance().MultipleSelectOperation(rect);
            }
        }

        #endregion

        #region  鼠标位置是否点击在UI界面上

        /// <summary>
        /// Reports a hit when the position is inside the toolbar or the main menu.
        /// </summary>
        bool IsMousePointOnUI(Vector3 vPos)
        {
            if (ScreenPointTest(m_ToolBar, vPos) || ScreenPointTest(m_MainMenu, vPos))
            {
                return true;
            }
            return false;
        }

        #endregion

        [MinoLix.Game.ConsoleAttribute]
        static void CenterHouse()
        {
            // Console command that recentres the 2D view on the house through Draw2DView.
            Sington<UIController>.Instance().GetView<Draw2DView>().AdjustToCenter(false, 7.0f);
        }

        [MinoLix.Game.ConsoleAttribute]
        static void TestRoom(int nIndex)
        {
            // Console command: checks the room index, then runs a convex split on each contour of
            // that room's inner polygon.
            List<Room> rooms = Sington<House>.Instance().GetCurrentFloor().GetRooms();
            if (nIndex < 0 || nIndex >= rooms.Count)
                return;

            Polygon hallPoly = rooms[nIndex].GetInnerPolygon();
            for (int i = 0; i < hallPoly.NofContours; ++i)
            {
                Vector2[] hall = hallPoly.Contour[i].ToPoints();
                List<List<Vector2>> convexPolys = new List<List<Vector2>>();
                CGMath.Polygon2Convex(hall.ToList(), ref convexPolys);
            }
        }

        #region 添加柱子

        [MinoLix.Game.ConsoleAttribute()]
        static void pillar()
        {
            // Console command: turns the current mouse position into plan meters and starts a
            // pillar Add operation there.
            Vector2 mousePos = Sington<InputController>.Instance().GetMousePos();
            mousePos = Sington<UIController>.Instance().GetView<Draw2DView>().ScreenToMeter(mousePos);
            Sington<PillarOperation>.Instance().Begin(EStructure2DOperation.Add, mousePos);
        }

        #endregion

        #region 添加烟道

        [MinoLix.Game.ConsoleAttribute()]
        static void flue()
        {
            // Console command: turns the current mouse position into plan meters and starts
            // creating a flue there.
            Vector2 mousePos = Sington<InputController>.Instance().GetMousePos();
            mousePos = Sington<UIController>.Instance().GetView<Draw2DView>().ScreenToMeter(mousePos);
            Sington<FlueOperation>.Instance().BeginCreateFlue(mousePos);
        }

        #endregion
    }
}
