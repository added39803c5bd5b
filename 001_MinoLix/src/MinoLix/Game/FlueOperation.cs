/*
 * A singleton that creates, selects, drags, copies, deletes and draws flues in the 2D floor-plan
 * view. A mode field decides what Update does with each pointer position. A press while Selected
 * starts a drag. Move applies the stored pointer offset, snaps to room points and re-checks every
 * flue and pillar for overlap. Add moves a preview quad until EndCreateOperation builds the flue.
 * Drags are wrapped by FlueMoveAction.Begin and End, and drawing picks a normal, hover or error
 * texture from selection, hover and validity.
 */
using MinoLix.Base;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using MinoLix.Tool;
using MinoLix.UIMgr;

using MinoLix.Game.HouseManager;
using MinoLix.Draw2D;

namespace MinoLix.Game {
	public class FlueOperation : Sington<FlueOperation> {
        /// <summary>
        /// Only snaps the preview quad; no flue exists until EndCreateOperation.
        /// </summary>
        public void BeginCreateFlue(Vector2 vPos) {
            m_OpeType = EStructure2DOperation.Add;
            m_vCurPos = vPos;
            UpdateDrawDataOnCreateFlue();
        }

        /// <summary>
        /// The offset is measured from m_vCurPos as last set by Update or BeginCopy, so the flue
        /// keeps its distance to the pointer. For example, a flue at (2,3) and a pointer at
        /// (1.8,3.1) give an offset of (0.2,-0.1).
        /// </summary>
        public void BeginDragFlue(Flue flue) {
            m_SelectedFlue = flue;
            m_OpeType = EStructure2DOperation.Move;
            m_vDPos = m_SelectedFlue.Get2DPos() - m_vCurPos;
            MinoLix.Actions.FlueMoveAction.Begin(m_SelectedFlue);
        }

        public void SelectFlue(Flue flue) {
            m_SelectedFlue = flue;
            m_OpeType = EStructure2DOperation.Selected;
        }

        public void ClearSelected() {
            m_SelectedFlue = null;
        }
        

        /// <summary>
        /// m_vCurPos is set before the drag starts so the offset is measured from vPos.
        /// </summary>
        public void BeginCopy(Vector2 vPos, Flue flue) {
            Flue copyFlue = Copy(flue);

            m_vCurPos = vPos;
            BeginDragFlue(copyFlue);
        }
        
        /// <summary>
        /// The copy goes on the source's floor at the same position, size and angle; its faces and
        /// materials start fresh.
        /// </summary>
        public Flue Copy(Flue flue) {
            Floor floor = flue.GetOwner<Floor>();
            Flue copyFlue = NewFlue(floor, flue.Get2DPos());
            
            copyFlue.SetSize(flue.GetSize());
            copyFlue.SetAngle(flue.GetAngle());
            return copyFlue;
        }

        /// <summary>
        /// Uses m_vCurPos, which Update in Add mode has already snapped, then clears mode and
        /// selection.
        /// </summary>
        public Flue EndCreateOperation() {
            Floor currentFloor = Sington<House>.Instance().GetCurrentFloor();
            Flue createFlue = NewFlue(currentFloor, m_vCurPos);

            EndOperation();
            return createFlue;
        }
        
        /// <summary>
        /// A Move closes its FlueMoveAction. Add and Move fall back to None, while Selected stays
        /// so the next press can start a drag. Calling this in None clears the selection.
        /// </summary>
        public void EndOpeStep() {
            if (m_OpeType != EStructure2DOperation.None) {                
                if (m_OpeType == EStructure2DOperation.Move) {
                    MinoLix.Actions.FlueMoveAction.End();
                }
                if (m_OpeType != EStructure2DOperation.Selected) {
                    m_OpeType = EStructure2DOperation.None;
                }
            } else {
                m_SelectedFlue = null;
            }
        }
        
        public void EndOperation() {
            m_OpeType = EStructure2DOperation.None;
            m_SelectedFlue = null;
        }

        /// <summary>
        /// The position is stored first so BeginDragFlue measures the offset from it. A press while
        /// selected starts a drag before the drag or preview branches are tried.
        /// </summary>
        public void Update(Vector2 vPos, bool bLPress) {
            m_vCurPos = vPos;
            if (bLPress && OnSelectFlue()) {
                BeginDragFlue(m_SelectedFlue);
            } else if (OnDragFlue()) {
                UpdateOnDrag();
            } else if (OnCreateFlue()) {
                UpdateDrawDataOnCreateFlue();
            }
        }
        /// <summary>
        /// After moving the flue, which rebuilds its brush, it re-marks validity for every flue and
        /// pillar on the current floor, so objects freed by the move turn valid again.
        /// </summary>
        private void UpdateOnDrag() {
            m_vCurPos += m_vDPos;
            m_vCurPos = AbsorbPoint(m_vCurPos);
            m_SelectedFlue.SetvPos(m_vCurPos);
            m_SelectedFlue.IsValid = IsValidLogicobj(m_SelectedFlue);
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            List<Flue> flues = floor.GetFlues();
            for (int idx = 0; idx < flues.Count; idx++) {
                flues[idx].IsValid = IsValidLogicobj(flues[idx]);
            }
            List<Pillar> pillars = floor.GetPillars();
            for (int idx = 0; idx < pillars.Count; idx++) {
                pillars[idx].IsValid = IsValidLogicobj(pillars[idx]);
            }
        }

        /// <summary>
        /// Snaps a quad centred at vPos to the inner-contour points of the room that holds vPos.
        /// The quad is sized as the selected flue, or the default if none is selected. The first
        /// point within tolerance of a corner puts that corner on it and returns. A point whose x
        /// or y alone is near the top-right or bottom-left corner aligns that coordinate and the
        /// scan goes on.
        /// </summary>
        private Vector2 AbsorbPoint(Vector2 vPos) {
            Vector2 vSize = m_SelectedFlue == null ? m_DefaultSize : m_SelectedFlue.GetSize();
            float width = vSize.x / 2.0f, height = vSize.y / 2.0f;
            
            Vector2 leftTop = new Vector2(-width, height);
            Vector2 leftBottom = new Vector2(-width, -height);
            Vector2 rightBottom = new Vector2(width, -height);
            Vector2 rightTop = new Vector2(width, height);
            
            Vector2 absorbLFT = vPos + leftTop;
            Vector2 absorbLFB = vPos + leftBottom;
            Vector2 absorbRFB = vPos + rightBottom;
            Vector2 absorbRFT = vPos + rightTop;

            Room room = GetCurrentRoom(vPos);
            if (room != null) {
                List<Vector2> points = new List<Vector2>();
                PritaDex.OM.GPCWrapper.Polygon innerPolygon = room.GetInnerPolygon();
                for (int idx = 0; idx < innerPolygon.NofContours; idx++) {
                    points.AddRange(innerPolygon.GetContour(idx).ToList());
                }

                for (int idx = 0; idx < points.Count; idx++) {
                    Vector2 absorbPoint = points[idx];

                    // For example, a 0.5 quad at (1.03,1.0) near room point (0.8,0.8) has its
                    // bottom-left at (0.78,0.75), off by (0.02,0.05). That corner snaps to
                    // (0.8,0.8), giving a centre of (1.05,1.05).
                    if (IsAbsorbPoint(absorbPoint, ref absorbLFT)) {
                        vPos = absorbLFT - leftTop; return vPos;
                    } else if (IsAbsorbPoint(absorbPoint, ref absorbLFB)) {
                        vPos = absorbLFB - leftBottom; return vPos;
                    } else if (IsAbsorbPoint(absorbPoint, ref absorbRFB)) {
                        vPos = absorbRFB - rightBottom; return vPos;
                    } else if (IsAbsorbPoint(absorbPoint, ref absorbRFT)) {
                        vPos = absorbRFT - rightTop; return vPos;
                    } else if (IsAbsorbX(absorbPoint, ref absorbRFT) || IsAbsorbY(absorbPoint, ref absorbRFT)) {
                        vPos = absorbRFT - rightTop; continue;
                    } else if (IsAbsorbX(absorbPoint, ref absorbLFB) || IsAbsorbY(absorbPoint, ref absorbLFB)) {
                        vPos = absorbLFB - leftBottom; continue;
                    }
                }
            }
            return vPos;
        }

        /// <summary>
        /// Matches against each room's first non-hole contour with tolerance 1e-3; null means no
        /// snapping.
        /// </summary>
        private Room GetCurrentRoom(Vector2 vPos) {
            List<Room> rooms = Sington<House>.Instance().GetCurrentFloor().GetRooms();
            for (int idx = 0; idx < rooms.Count; idx++) {
                List<Vector2> points = rooms[idx].GetInnerPolygon().GetContourNotHole(0).ToList();
                if (CGMath.IsPointInPolygon(vPos, points, 1e-3f)) {
                    return rooms[idx];
                }
            }
            return null;
        }

        /// <summary>
        /// On a match the ref corner becomes the room point, which AbsorbPoint uses to shift the
        /// centre.
        /// </summary>
        private bool IsAbsorbPoint(Vector2 vAbsorbPoint, ref Vector2 vPoint) {
            if (CGMath.IsZeroVector2(vPoint - vAbsorbPoint, m_fAbsorbTolerance)) {
                vPoint = vAbsorbPoint;
                return true;
            }
            return false;
        }
        
        private bool IsAbsorbX(Vector2 vAbsorbPoint, ref Vector2 vPoint) {
            if (CGMath.IsZeroFloat(vPoint.x - vAbsorbPoint.x, m_fAbsorbTolerance)) {
                vPoint.x = vAbsorbPoint.x;
                return true;
            }
            return false;
        }
        private bool IsAbsorbY(Vector2 vAbsorbPoint, ref Vector2 vPoint) {
            if (CGMath.IsZeroFloat(vPoint.y - vAbsorbPoint.y, m_fAbsorbTolerance)) {
                vPoint.y = vAbsorbPoint.y;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A selected flue has its edit box and menu hidden and the selection cleared before the
        /// floor removes it.
        /// </summary>
        public void DeleteFlue(Flue flue) {
            if (flue == m_SelectedFlue) {
                Sington<UIHelper>.Instance().ShowFlueEditBox(false);
                Sington<UIHelper>.Instance().ShowDraw2DMenuView(false, Vector2.zero, flue);
                m_SelectedFlue = null;
            }
            flue.GetOwner<Floor>().DeleteFlue(flue);
        }

        public Flue GetCurrentFlue() {
            return m_SelectedFlue;
        }

        /// <summary>
        /// Each created or copied flue passes here. Its position is set before it joins the floor,
        /// which builds its corners and brush, and then a FlueCreateAction is recorded.
        /// </summary>
        private Flue NewFlue(Floor floor, Vector2 vSpawnPos) {
            Flue flue = new Flue(floor);
            flue.SetvPos(vSpawnPos);
            floor.AddFlue(flue);
            
            MinoLix.Actions.FlueCreateAction.DoAction(flue);
            return flue;
        }
        
        //判断是否在创建的状态
        public bool OnCreateFlue() {
            return m_OpeType == EStructure2DOperation.Add;
        }
        public bool OnSelectFlue() {
            return m_OpeType == EStructure2DOperation.Selected && m_SelectedFlue != null;
        }
        public bool OnDragFlue() {
            return m_OpeType == EStructure2DOperation.Move && m_SelectedFlue != null;
        }

        public bool IsOperating()
        {
            return m_SelectedFlue != null || OnCreateFlue();
        }
        
        //物体是否有效
        private bool IsValidLogicobj(LogicObject logObj) {
            if (logObj != null) {
                Floor curFloor = Sington<House>.Instance().GetCurrentFloor();
                List<LogicObject> logObjs = new List<LogicObject>();
                List<Flue> flues = curFloor.GetFlues();
                List<Pillar> pillars = curFloor.GetPillars();
                for (int i = 0; i < flues.Count; i++) {
                    logObjs.Add(flues[i]);
                }
                for (int i = 0; i < pillars.Count; i++) {
                    logObjs.Add(pillars[i]);
                }

                float width = 0;
                float height = 0;
                Vector2 vDestpos = Vector2.zero;
                
                Flue destFlue = logObj as Flue;
                if (destFlue != null) {
                    Vector2 size = destFlue.GetSize();
                    width = size.x * 0.5f;
                    height = size.y * 0.5f;
                    vDestpos = destFlue.Get2DPos();
                }
                else {
                    Pillar pillar = logObj as Pillar;
                    if (pillar != null) {
                        Vector2 size = new Vector2(pillar.GetOtherSizeY(), pillar.GetOtherSizeY());
                        width = size.x * 0.5f;
                        height = size.y * 0.5f;
                        vDestpos = pillar.Get2DPos();
                    }
                }
                
                for (int idx = 0; idx < logObjs.Count; idx++) {
                    if (logObj != logObjs[idx]) {
                        Vector2 vSrcPos = Vector2.zero;
                        Vector2 vSrcSize = Vector2.zero;
                        
                        Flue flue = logObjs[idx] as Flue;
                        if (flue != null) {
                            vSrcPos = flue.Get2DPos();
                            vSrcSize = flue.GetSize();
                        } else {
                            Pillar pillar = logObjs[idx] as Pillar;
                            vSrcPos = pillar.Get2DPos();
                            vSrcSize = new Vector2(pillar.GetOtherSizeY(), pillar.GetOtherSizeY());
                        }
                        
                        float Width = vSrcSize.x * 0.5f;
                        float Height = vSrcSize.y * 0.5f;
                        if (Mathf.Abs(vDestpos.x - vSrcPos.x) < width + Width 
                        && Mathf.Abs(vDestpos.y - vSrcPos.y) < height + Height) {
                            return false;
                        }

                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The preview always uses the default size and no rotation; the Quad2D is built on the
        /// first call and reused after that.
        /// </summary>
        private void UpdateDrawDataOnCreateFlue() {
            m_vCurPos = AbsorbPoint(m_vCurPos);
            List<Vector2> vFoints = GetQuad2DSize(m_DefaultSize, 0);
            if (m_DrawData != null) {
                m_DrawData.UpdateVertices(m_vCurPos, vFoints[0], 
                    vFoints[1], vFoints[2], vFoints[3]);
            } else {
                m_DrawData = new Quad2D(m_vCurPos, vFoints[0], 
                    vFoints[1], vFoints[2], vFoints[3]);          
            }
        }

        public Texture2D GetNormalImage() { 
            if (m_NormalImage == null) {
                m_NormalImage = DefaultProperty.NORMAL_FLUE_TEXTURE;          
            }
            return m_NormalImage;
        }
        public Texture2D GetHoverImage() { 
            if (m_HoverImage == null) {
                m_HoverImage = DefaultProperty.HOVER_FLUE_TEXTURE;         
            }
            return m_HoverImage;
        }
        public Texture2D GetErrorImage()
        {
            if (m_ErrorImage == null)
            {
                m_ErrorImage = DefaultProperty.ERROR_FLUE_TEXTURE;
            }
            return m_ErrorImage;
        }

        /// <summary>
        /// Returns the top, bottom, left and right edge midpoints of a box of size vScale centred
        /// on the origin, rotated by angle. For example, (0.6,0.4) at angle 0 gives (0,0.2),
        /// (0,-0.2), (-0.3,0), (0.3,0), which is the order Quad2D takes after the centre.
        /// </summary>
        public List<Vector2> GetQuad2DSize(Vector2 vScale, float angle) {
            List<Vector2> vFoints = new List<Vector2>();

            Vector2 vTop =      new Vector2(0, 0.5f);
            Vector2 vButtom =   new Vector2(0, -0.5f);
            Vector2 vLeft =     new Vector2(-0.5f, 0);
            Vector2 vRight =    new Vector2(0.5f, 0);

            vFoints.Add(vTop * vScale.y);
            vFoints.Add(vButtom * vScale.y);
            vFoints.Add(vLeft * vScale.x);
            vFoints.Add(vRight * vScale.x);

            return CGMath.RotateVectors(vFoints, Vector2.zero, angle);
        }

        public void DrawCreatingFlue(Quad2D.DelTransform delMeterToScreen) {
            if (m_DrawData != null) {
                List<Vector2> vertexs = null;
                List<Vector2> textures = null;
                m_DrawData.GetRenderData(out vertexs, out textures, delMeterToScreen);
                
                GLDraw.DrawQuad2D(vertexs, textures, GetNormalImage());
            }
        }
        
        /// <summary>
        /// Builds a fresh quad from the flue's size and angle on each call. A flue selected here,
        /// or through its own IsSelected, shows hover, or error when IsValid is false. Other flues
        /// show hover only when they are the 2D view's hover object.
        /// </summary>
        public void DrawFlue(Flue flue, Quad2D.DelTransform delMeterToScreen) {
            List<Vector2> vFoints = GetQuad2DSize(flue.GetSize(), flue.GetAngle());
            Quad2D FlueDrawData = new Quad2D(flue.Get2DPos(), vFoints[0], vFoints[1], vFoints[2], vFoints[3]);
            List<Vector2> vertexs = null;
            List<Vector2> textures = null;
            FlueDrawData.GetRenderData(out vertexs, out textures, delMeterToScreen);

            Texture2D fillImage;
            if (flue == m_SelectedFlue || flue.IsSelected) {
                fillImage = flue.IsValid ? GetHoverImage() : GetErrorImage();
                
            } else {
                Flue hvObj = Sington<UIController>.Instance().GetView<Draw2DView>().Draw2DModel.HoverObj as Flue;
                fillImage = flue == hvObj ? GetHoverImage() : GetNormalImage();
            }
            GLDraw.DrawQuad2D(vertexs, textures, fillImage);
        }

        private Vector2 m_vCurPos = Vector2.zero;
        
        /// <summary>
        /// Selected survives EndOpeStep, while Add and Move fall back to None.
        /// </summary>
        private EStructure2DOperation m_OpeType = EStructure2DOperation.None;
        
        private Texture2D m_NormalImage;
        private Texture2D m_HoverImage;
        private Texture2D m_ErrorImage;
        
        private Flue m_SelectedFlue;

        /// <summary>
        /// Used for the creation preview and for snapping when nothing is selected.
        /// </summary>
        private Vector2 m_DefaultSize = new Vector2(0.5f,0.5f);
        
        private Quad2D m_DrawData;
        
        private Vector2 m_vDPos = Vector3.zero;  //拖动时和鼠标的偏移

        /// <summary>
        /// Distance within which AbsorbPoint snaps a corner or a single coordinate.
        /// </summary>
        private float m_fAbsorbTolerance = 0.06f;
	}
}
