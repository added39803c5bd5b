/*
 * Lets the user set the scale of an imported image by laying an on-screen ruler across a known
 * distance and typing its real length, then saves the image as the current floor's background. On
 * show, UpdateWidth fits the image into the render panel and builds a dark mask around it. A
 * screenshot pass then uses RenderCall to draw the image into a screen-sized texture, which
 * OnRender redraws every frame, followed by a magnifier while a handle is dragged and the mask on
 * top. Mouse down, move and up drive a small drag state machine, and every ruler move recomputes
 * pixels per meter into the model. UpdateWidth must run before the screenshot, because RenderCall
 * reads the fitted corners it produces.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MinoLix.Main;
using MinoLix.Tool;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using MinoLix.ImportImage;
using MinoLix.HUD;
using MinoLix.SceneObject;
using MinoLix.CursorMgr;
using MinoLix.Game;
using MinoLix.Logic;
using MinoLix.Game.HouseManager;

namespace MinoLix.ImportImage
{
    public class ImportImageView : ViewPresenter
    {
        /// <summary>
        /// Tells mouse-move which part of the ruler is being dragged; None means no drag, and the
        /// close, OK and rotate handlers only act in that state.
        /// </summary>
        private enum DragState
        {
            DragStart,
            DragEnd,
            DragCenter,
            None
        }

        [SerializeField]
        public RectTransform m_panelRenderArea;

        // 关闭按钮
        [SerializeField]
        private Button m_btnClose;
        // 完成按钮
        [SerializeField]
        private Button m_btnOK;
        // 完成按钮图片
        [SerializeField]
        private Image m_imgOK;
        // 长度输入框
        [SerializeField]
        private InputField m_inputLength;
        //标尺 
        [SerializeField]
        private RectTransform m_RulerTrans;
        /// <summary>
        /// Set in OnLButtonDown from whichever handle was hit, and cleared in OnLButtonUp.
        /// </summary>
        private DragState m_DragState = DragState.None;
        /// <summary>
        /// Ruler endpoints are kept in screen pixels, the same space as mouse positions and the GL
        /// quads drawn in OnRender.
        /// </summary>
        private Vector2 m_vRulerStart = Vector2.zero;
        private Vector2 m_vRulerEnd = Vector2.zero;
        /// <summary>
        /// Its meaning depends on the drag state: for DragEnd it is the fixed offset from the
        /// cursor to the ruler end; for DragCenter it is the last cursor position, used to get each
        /// move's delta.
        /// </summary>
        private Vector2 m_vDragDelta = Vector2.zero;

        // 结束准备拖拽的尺寸 按钮
        [SerializeField]
        private RectTransform m_RulerDragEndTrans;
        // 中心准备拖拽的尺寸 按钮
        [SerializeField]
        private RectTransform m_RulerDragCenterTrans;
        // 旋转标尺按钮
        [SerializeField]
        private GameObject m_RotateRulerBtn;
        //标尺 图片
        [SerializeField]
        private Image[] m_RulerImgs;
        // 拖拽时 标尺 图片alpha 值
        private float m_DragRulerAlpha = 0.5f;

        [SerializeField]
        private GameObject m_imgTop;

        // 放大镜左上角与底图四边形左下角偏移值
        private Vector2 vBigImgOriOff = new Vector2(-80, 23);
        //mask
        private PritaDex.OM.GPCWrapper.Polygon m_MaskPoly;
        /// <summary>
        /// Triangle strips of the mask polygon, rebuilt by UpdateWidth and drawn last in OnRender
        /// so everything outside the image is darkened.
        /// </summary>
        private PritaDex.OM.GPCWrapper.Tristrip m_MaskTristrip;
        /// <summary>
        /// Alpha 206 of 255 leaves the area outside the image dim but still visible.
        /// </summary>
        private Color32 m_clrMaskColor = new Color32(20, 20, 20, 206);

        //image
        private List<Vector2> m_TexturePoints;
        /// <summary>
        /// Texture pixels per screen pixel of the fitted image. UpdateScale multiplies by it to
        /// convert the on-screen ruler length into image pixels.
        /// </summary>
        private float m_fTextureScale = 1.0f;

        /// <summary>
        /// Real length entered for the ruler, after division by DefaultProperty.UNIT_RATIO; it is
        /// the divisor in UpdateScale.
        /// </summary>
        private float m_fLength = 1.0f;
        /// <summary>
        /// Alternates the direction of each rotate click, so two clicks in a row bring the ruler
        /// back to where it was.
        /// </summary>
        private bool bHasClickRotateBtn = false;
        /// <summary>
        /// The magnifier needs both this flag and m_bMouseInTexture, so it appears only while
        /// dragging a handle with the cursor over the image.
        /// </summary>
        private bool m_bShowEnlargementMap = false;
        private bool m_bMouseInTexture = false;

        // 放大框线宽
        private float m_crossExten = 1.0f;
        /// <summary>
        /// Border lines of the magnifier are twice as thick as its centre cross lines.
        /// </summary>
        private float m_borderExten = 2.0f;

        // 底图画 底图的 UV
        private Vector2[] m_rectUVs = new Vector2[]
        {
            Vector2.zero,
            Vector2.up,
            Vector2.one,
            Vector2.right
        };


        #region 加载底图 截图
        /// <summary>
        /// Screen-sized render of the fitted image, taken once per show. It is drawn full screen in
        /// OnRender and also used as the magnifier's source.
        /// </summary>
        private Texture m_screenTexture;
        private Material m_material;

        /// <summary>
        /// Sets the screenshot tool to the current screen size, registers RenderCall as its draw
        /// step, renders once and returns the resulting texture. Any exception is logged and yields
        /// null.
        /// </summary>
        private Texture GetSceenTex()
        {
            try
            {
                Sington<ScreenShotTool>.Instance().Init(Screen.width, Screen.height);
                Sington<ScreenShotTool>.Instance().AddRenderCall(RenderCall);
                Sington<ScreenShotTool>.Instance().StartRender();
                return Sington<ScreenShotTool>.Instance().GetRenderTexture();
            }
            catch
            {
                Debug.LogWarning("GetScreenTex error!");
                return null;
            }
        }


        /// <summary>
        /// Draws the imported texture into the fitted quad during the screenshot pass. Nothing is
        /// drawn unless UpdateWidth has already produced four corners.
        /// </summary>
        private void RenderCall()
        {
            if (m_TexturePoints != null && m_TexturePoints.Count == 4)
            {
                Texture2D tex = m_Model.Cast<ImportImageModel>().GetTexture();
                Vector2[] uvs = new Vector2[] {
                        Vector2.zero, Vector2.up, Vector2.one, Vector2.right
                    };
                Material m_rectMat = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                m_rectMat.SetTexture("_MainTex", tex);
                m_rectMat.SetColor("_Color", new Color32(255, 255, 255, 255));
                GLDraw.DrawQuad2D(m_TexturePoints, uvs.ToList(), m_rectMat);
            }
        }

        #endregion

        #region 初始化

        /// <summary>
        /// Wires the close, OK and rotate buttons once; the ruler itself is driven by the mouse
        /// overrides below.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_btnClose.gameObject).onClick = OnClickClose;
            UIEventListener.Get(m_btnOK.gameObject).onClick = OnClickOK;

            UIEventListener.Get(m_RotateRulerBtn.gameObject).onClick = OnRotateRuler;

        }

        protected override void OnShow()
        {
            base.OnShow();
            // The order matters: UpdateWidth sets the image corners and initial ruler, UpdateRuler
            // lays out the ruler from them, UpdateScale turns them into pixels per meter, and only
            // then is the screenshot taken from those corners.
            UpdateWidth();
            UpdateRuler();
            UpdateScale();

            //底图
            m_material = DefaultProperty.SCREENSHOT_MATERIAL;
            m_screenTexture = GetSceenTex();
            m_material.SetTexture("_MainTex", m_screenTexture);
            m_material.SetColor("_Color", Color.white);

            // The end-edit handler is cleared while the text is set programmatically and
            // registered again afterwards, so filling in the field does not pass through
            // OnEndEdit.
            UIEventListener.AddInputOnEndEdit(m_inputLength.gameObject, null);
            m_inputLength.GetComponent<EmInputField>().SetText(m_fLength);
            UIEventListener.AddInputOnEndEdit(m_inputLength.gameObject, OnEndEdit);
            // A new show always starts rotate clicks clockwise again.
            bHasClickRotateBtn = false;
        }
        #endregion
        
        /// <summary>
        /// Each frame paints the screenshot full screen, then the magnifier if active, then the
        /// mask strips, so the mask covers anything drawn outside the image.
        /// </summary>
        public override void OnRender()
        {
            base.OnRender();

            // 画一次底图  
            GLDraw.DrawQuad2D(new Vector2[] { Vector2.zero, new Vector2(0, Screen.height), new Vector2(Screen.width, Screen.height), new Vector2(Screen.width, 00) }.ToList(), m_rectUVs.ToList(), m_material);

            // 画屏幕截图 GLDraw 
            if (m_bShowEnlargementMap && m_bMouseInTexture)
            {
                if (m_DragState == DragState.DragCenter || m_DragState == DragState.DragEnd)
                {
                    // 拖拽鼠标位置点
                    Vector2 vDragPoint = Vector2.zero;


                    if (m_DragState == DragState.DragCenter)
                    {
                        vDragPoint = m_vRulerStart;
                    }
                    else if (m_DragState == DragState.DragEnd)
                    {
                        vDragPoint = m_vRulerEnd;
                    }

                    // 底图左下角
                    Vector2 vTexPoint = m_TexturePoints[0];
                    // The magnifier is drawn only when the dragged point lies above and to the
                    // right of the image's first corner.
                    Vector2 vdif = vDragPoint - vTexPoint;

                    // 放大镜中心高亮框尺寸
                    float fCenterLightWidth = 160;
                    float fCenterLightHeight = 120;
                    if (vdif.x > 0 && vdif.y > 0)
                    {
                        // 计算高亮框halfwidth 和 halfheight
                        float fCenterLightHW = fCenterLightWidth / 4.0f;
                        float fCenterLightHH = fCenterLightHeight / 4.0f;
                        // 计算高亮框左上 左下 右上 右下的点
                        Vector2 vCenterLightLeftTop = new Vector2(vDragPoint.x - fCenterLightHW, vDragPoint.y + fCenterLightHH);
                        Vector2 vCenterLightLeftBottom = new Vector2(vDragPoint.x - fCenterLightHW, vDragPoint.y - fCenterLightHH);
                        Vector2 vCenterLightRightTop = new Vector2(vDragPoint.x + fCenterLightHW, vDragPoint.y + fCenterLightHH);
                        Vector2 vCenterLightRightBottom = new Vector2(vDragPoint.x + fCenterLightHW, vDragPoint.y - fCenterLightHH);

                        // 放大框颜色
                        Color32 clrLight = new Color32(20, 150, 220, 255);
                        Color clrLine = Color.green;

                        Vector2 vTopLeft = Vector2.zero, vTopRight = Vector2.zero, vBottomRight = Vector2.zero, vBottomLeft = Vector2.zero;
                        Vector2 vTopMid = Vector2.zero, vMidRight = Vector2.zero, vBottomMid = Vector2.zero, vMidLeft = Vector2.zero;

                        // 循环4次 4个方向看哪个不会超出 如果都超出 那么取最后一个
                        Vector2 vBigTex = Vector2.zero;
                        // Candidates are tried in order, and the first box lying wholly inside the
                        // image polygon is kept; if none fits, the last one computed stays. With
                        // offset (-80, 23), case 0 puts the box over x-80..x+80 and y-143..y-23
                        // (below the point), and case 1 over y+23..y+143 (above it).
                        for (int i = 0; i < 4; ++i)
                        {
                            switch (i)
                            {
                                case 0: // 右上
                                    vBigTex = new Vector2(vDragPoint.x + vBigImgOriOff.x, vDragPoint.y - vBigImgOriOff.y);
                                    break;
                                case 1:// 右下
                                    vBigTex = new Vector2(vDragPoint.x + vBigImgOriOff.x, vDragPoint.y + vBigImgOriOff.y + fCenterLightHeight);
                                    break;
                                case 2:// 左上
                                    vBigTex = new Vector2(vDragPoint.x - vBigImgOriOff.x - fCenterLightWidth, vDragPoint.y - vBigImgOriOff.y);
                                    break;
                                case 3:// 左下
                                    vBigTex = new Vector2(vDragPoint.x - vBigImgOriOff.x - fCenterLightWidth, vDragPoint.y + vBigImgOriOff.y + fCenterLightHeight);
                                    break;
                                default:
                                    break;
                            }

                            vTopMid = new Vector2(vBigTex.x + fCenterLightWidth / 2, vBigTex.y);
                            vBottomMid = new Vector2(vBigTex.x + fCenterLightWidth / 2, vBigTex.y - fCenterLightHeight);
                            vMidLeft = new Vector2(vBigTex.x, vBigTex.y - fCenterLightHeight / 2);
                            vMidRight = new Vector2(vBigTex.x + fCenterLightWidth, vBigTex.y - fCenterLightHeight / 2);

                            vTopLeft = vBigTex;
                            vTopRight = new Vector2(vBigTex.x + fCenterLightWidth, vBigTex.y);
                            vBottomLeft = new Vector2(vBigTex.x, vBigTex.y - fCenterLightHeight);
                            vBottomRight = new Vector2(vTopRight.x, vBottomLeft.y);

                            List<Vector2> Vcontours = new List<Vector2>();
                            Vcontours.Add(vTopLeft);
                            Vcontours.Add(vTopRight);
                            Vcontours.Add(vBottomRight);
                            Vcontours.Add(vBottomLeft);

                            if (CGMath.IsPolygonInPolygon(Vcontours, m_TexturePoints))
                                break;
                        }

                        // 左下 左上 右上 右下 UV
                        float halfwidth = Screen.width;
                        // The screenshot was rendered at Screen.width by Screen.height, so
                        // dividing a pixel position by the screen size gives its UV in that
                        // texture. For example, the point (480, 270) on a 1920x1080 screen maps to
                        // (0.25, 0.25).
                        float halfheight = Screen.height;
                        Vector2 vRTUV = new Vector2(vCenterLightRightBottom.x / halfwidth, vCenterLightRightBottom.y / halfheight);
                        Vector2 vLTUV = new Vector2(vCenterLightLeftTop.x / halfwidth, vCenterLightLeftTop.y / halfheight);
                        Vector2 vRDUV = new Vector2(vCenterLightRightTop.x / halfwidth, vCenterLightRightTop.y / halfheight);
                        Vector2 vLDUV = new Vector2(vCenterLightLeftBottom.x / halfwidth, vCenterLightLeftBottom.y / halfheight);

                        Material m_rectMat = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                        m_rectMat.SetTexture("_MainTex", m_screenTexture);
                        m_rectMat.SetColor("_Color", new Color32(255, 255, 255, 255));
                        // Vertex order bottom-left, top-left, top-right, bottom-right matches the
                        // UV list, so the 80x60 source rectangle fills the 160x120 box without
                        // flipping.
                        GLDraw.DrawQuad2D(new List<Vector2> { vBottomLeft, vTopLeft, vTopRight, vBottomRight },
                            new List<Vector2> { vLDUV, vLTUV, vRDUV, vRTUV }, m_rectMat);

                        // 画放大框
                        Vector2[] pointPos = null;
                        // 中间交叉区域
                        pointPos = CGMath.LineExtension(new Vector2[2] { vMidLeft, vMidRight }, m_crossExten, 0.01f);
                        GLDraw.DrawQuad2D(pointPos[0], pointPos[1], pointPos[2], pointPos[3], clrLight);
                        pointPos = CGMath.LineExtension(new Vector2[2] { vTopMid, vBottomMid }, m_crossExten, 0.01f);
                        GLDraw.DrawQuad2D(pointPos[0], pointPos[1], pointPos[2], pointPos[3], clrLight);
                        // 边线区域
                        pointPos = CGMath.LineExtension(new Vector2[2] { vTopLeft, vBottomLeft }, m_borderExten, 0.01f);
                        GLDraw.DrawQuad2D(pointPos[0], pointPos[1], pointPos[2], pointPos[3], clrLine);
                        pointPos = CGMath.LineExtension(new Vector2[2] { vTopRight, vBottomRight }, m_borderExten, 0.01f);
                        GLDraw.DrawQuad2D(pointPos[0], pointPos[1], pointPos[2], pointPos[3], clrLine);
                        pointPos = CGMath.LineExtension(new Vector2[2] { vTopLeft, vTopRight }, m_borderExten, 0.01f);
                        GLDraw.DrawQuad2D(pointPos[0], pointPos[1], pointPos[2], pointPos[3], clrLine);
                        pointPos = CGMath.LineExtension(new Vector2[2] { vBottomLeft, vBottomRight }, m_borderExten, 0.01f);
                        GLDraw.DrawQuad2D(pointPos[0], pointPos[1], pointPos[2], pointPos[3], clrLine);

                    }
                }
            }

            //画遮罩
            if (m_MaskTristrip != null)
            {
                // The mask is held as one or more triangle strips, and each strip is drawn in turn
                // with the same color.
                for (int i = 0; i < m_MaskTristrip.NofStrips; ++i)
                {
                    GLDraw.DrawTritrip2D(m_MaskTristrip.Strip[i].ToPoints(), m_clrMaskColor);
                }
            }
        }

        //标尺
        #region 标尺

        private void UpdateRuler()
        {
            // The ruler rect is placed at the start point, its width is set to the start-to-end
            // distance, and it is rotated about the z axis to point at the end.
            m_RulerTrans.position = m_vRulerStart;
            float fRulerDis = Vector2.Distance(m_vRulerStart, m_vRulerEnd);
            Vector2 vSize = m_RulerTrans.sizeDelta;
            vSize.x = fRulerDis;
            m_RulerTrans.sizeDelta = vSize;

            Vector2 vDir = (m_vRulerEnd - m_vRulerStart).normalized;
            // Vector2.Angle is unsigned, so the sign of the cross product's z chooses the
            // direction. For example, an end straight above the start gives z = 1 and +90°, while
            // straight below gives -90°.
            float fAngle = (Vector3.Cross(Vector2.right, vDir).z >= 0 ? 1 : -1) * Vector2.Angle(Vector2.right, vDir);
            m_RulerTrans.rotation = Quaternion.AngleAxis(fAngle, Vector3.forward);

            UpdateOkBtnTopimg();
        }

        //鼠标事件
        public override bool OnLButtonDown(Vector3 pos)
        {
            Vector2 vMousePos = (Vector2)pos; ;

            // The end handle is tested before the centre handle, so where the two overlap the end
            // wins.
            if (ScreenPointTest(m_RulerDragEndTrans, pos))
            {
                m_DragState = DragState.DragEnd;
                // 计算拖拽的距离
                m_vDragDelta = m_vRulerEnd - vMousePos;
                m_bShowEnlargementMap = true;
            }
            else if (ScreenPointTest(m_RulerDragCenterTrans, pos))
            {
                m_DragState = DragState.DragCenter;
                // 计算拖拽的距离
                m_vDragDelta = vMousePos;
                m_bShowEnlargementMap = true;
            }
            else
            {
                m_DragState = DragState.None;
            }
            if (m_DragState != DragState.None)
            {
                // While dragging, the OK button is hidden, the ruler is half transparent, and
                // hover cursors are told not to reset when the pointer leaves a handle.
                // OnLButtonUp restores all three.
                m_btnOK.gameObject.SetActive(false);
                SetRulerAlpha(m_DragRulerAlpha);
                SetRulerHoverCursorRecoverOnExit(false);
            }

            // This test runs for every press, even one that starts no drag; OnLButtonUp clears the
            // flag again.
            if (CGMath.IsPointInPolygon(pos, m_TexturePoints))
            {
                m_bMouseInTexture = true;
            }

            return true;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            if (m_DragState != DragState.None)
            {
                m_DragState = DragState.None;
                m_bShowEnlargementMap = false;
                m_btnOK.gameObject.SetActive(true);
                SetRulerAlpha(1.0f);
                SetRulerHoverCursorRecoverOnExit(true);
                // The cursor is reset to Normal on release, since hover cursor recovery was
                // switched off for the drag.
                Sington<CursorManager>.Instance().SetCursorType(CursorType.Normal, CursorTexturePos.Center);
            }

            m_bMouseInTexture = false;
            return true;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // Mouse moves change nothing unless a handle drag is in progress. Each move also
            // updates whether the magnifier may show, based on whether the cursor is inside the
            // image.
            if (m_DragState != DragState.None)
            {
                MoveRuler(pos);
                if (CGMath.IsPointInPolygon(pos, m_TexturePoints))
                {
                    m_bMouseInTexture = true;
                }
                else
                {
                    m_bMouseInTexture = false;
                }
            }
            return true;
        }

        /// <summary>
        /// 移动标尺
        /// </summary>
        /// <param name="vPos"></param>
        private void MoveRuler(Vector2 vPos)
        {
            if (m_DragState == DragState.DragStart)
            {
                // 计算起点位置
                Vector2 vStart = vPos + m_vDragDelta;
                // 吸附
                if (CGMath.IsZeroFloat(vStart.x - m_vRulerEnd.x, 5.0f))
                {
                    vStart.x = m_vRulerEnd.x;
                }
                if (CGMath.IsZeroFloat(vStart.y - m_vRulerEnd.y, 5.0f))
                {
                    vStart.y = m_vRulerEnd.y;
                }
                m_vRulerStart = vStart;
            }
            if (m_DragState == DragState.DragEnd)
            {
                // 计算终点位置
                Vector2 vEnd = vPos + m_vDragDelta;
                // 吸附
                if (CGMath.IsZeroFloat(vEnd.x - m_vRulerStart.x, 5.0f))
                {
                    vEnd.x = m_vRulerStart.x;
                }
                if (CGMath.IsZeroFloat(vEnd.y - m_vRulerStart.y, 5.0f))
                {
                    vEnd.y = m_vRulerStart.y;
                }
                m_vRulerEnd = vEnd;
            }
            else if (m_DragState == DragState.DragCenter)
            {
                // Both endpoints move by the cursor's step since the last move, and the stored
                // position then advances, so the ruler's length and angle stay the same.
                Vector2 vMove = vPos - m_vDragDelta;
                m_vRulerStart += vMove;
                m_vRulerEnd += vMove;
                m_vDragDelta = vPos;
            }

            // Every move refreshes the ruler layout and the model's pixels per meter, so the
            // stored scale always follows the ruler as drawn.
            UpdateRuler();
            UpdateScale();
        }

        #endregion

        //按钮响应处理
        #region 按钮类型

        //关闭按钮
        private void OnClickClose(GameObject obj)
        {
            if (m_DragState != DragState.None)
            {
                return;
            }
            // Returns to whatever state was active before this view, without saving anything.
            Sington<StateMgr>.Instance().GotoStateAsync(Sington<StateMgr>.Instance().GetPreState().GetType(), null);
        }

        //完成按钮
        private void OnClickOK(GameObject obj)
        {
            if (m_DragState != DragState.None)
            {
                return;
            }

            // Without a current floor the OK click does nothing and the view stays open.
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            if (floor == null)
            {
                return;
            }

            ImportImageModel model = m_Model.Cast<ImportImageModel>();
            string path = model.GetImagePath();

            // Any existing file at the target path is deleted before the temporary image is copied
            // over it.
            if (File.Exists(path))
            {
                EmFile.Delete(path);
            }

            EmFile.Copy(model.GetTempImagePath(), path);

            if (!File.Exists(path))
            {
                Sington<UIHelper>.Instance().LogMessage("图片导入出错，请重试！", MessageColor.Black);
            }

            // The floor receives the saved path, the loaded texture and the pixels per meter last
            // written by UpdateScale.
            floor.SetBackground(path, model.GetTexture(), model.GetPixelPerMeter());
            Sington<StateMgr>.Instance().GotoStateAsync(Sington<StateMgr>.Instance().GetPreState().GetType(), null);
        }

        // 旋转标尺换上下图片的状态
        void OnRotateRuler(GameObject obj)
        {
            if (m_DragState == DragState.None)
            {
                // The ruler vector is rotated by 90° around the start point, clockwise on odd
                // clicks and counter-clockwise on even ones. For example, (100, 0) becomes (0,
                // -100) on the first click and (100, 0) again on the second. The length does not
                // change, so the scale needs no update.
                float angle = (bHasClickRotateBtn ? 1.0f : -1.0f) * 90.0f * Mathf.Deg2Rad;
                Vector2 vRuler = m_vRulerEnd - m_vRulerStart;
                Vector2 vRulerCurRotateAngle = Vector2.zero;
                vRulerCurRotateAngle.x = vRuler.x * Mathf.Cos(angle) - vRuler.y * Mathf.Sin(angle);
                vRulerCurRotateAngle.y = vRuler.x * Mathf.Sin(angle) + vRuler.y * Mathf.Cos(angle);
                m_vRulerEnd = m_vRulerStart + vRulerCurRotateAngle;

                bHasClickRotateBtn = !bHasClickRotateBtn;
                UpdateRuler();
            }
        }
        
        //输入
        void OnEndEdit(string strValue)
        {
            float fLength;
            // Input that does not parse, or that is 0.1 or less, is ignored and leaves the current
            // scale unchanged.
            if (float.TryParse(strValue, out fLength)
                && fLength > 0.1f)
            {
                m_fLength = fLength / DefaultProperty.UNIT_RATIO;
                UpdateScale();
            }
        }

        #endregion

        #region 图片大小处理

        /// <summary>
        /// Fits the image into the render panel with a 50-pixel margin, keeping its aspect ratio.
        /// It stores the fitted corners and the texture-to-screen scale, builds the mask, and
        /// places the ruler at the image's top-left. Without a model it returns and changes
        /// nothing.
        /// </summary>
        private void UpdateWidth()
        {
            if (m_Model == null)
            {
                return;
            }
            Vector3[] points = new Vector3[4];
            m_panelRenderArea.GetWorldCorners(points);
            Vector2[] contour = new Vector2[4];
            for (int i = 0; i < 4; i++)
            {
                contour[i] = points[i];
            }
            m_MaskPoly = new PritaDex.OM.GPCWrapper.Polygon();
            // The first contour is the whole panel rectangle; the image rectangle is added later
            // with the hole flag, so the tristrip covers the panel except the image.
            m_MaskPoly.AddContour(new PritaDex.OM.GPCWrapper.VertexList(contour), false);
            //镂空
            Vector2 vCenter = (Vector2)(points[0] + points[1] + points[2] + points[3]);
            vCenter /= 4.0f;
            Texture2D texture = m_Model.Cast<ImportImageModel>().GetTexture();

            float halfWidth = texture.width * 0.5f;
            float halfHeight = texture.height * 0.5f;
            float fRenWidth = texture.width / m_panelRenderArea.rect.width;
            float fRenHeight = texture.height / m_panelRenderArea.rect.height;

            float fImageContinerWidthOff = 50f;

            // The axis that overflows more sets the fit. For example, a 2000x1000 texture in a
            // 1050x800 panel gives ratios 1.90 and 1.25, so width rules: halfWidth = 500,
            // halfHeight = 250, and m_fTextureScale = 2000 / 500 * 0.5 = 2 texture pixels per
            // screen pixel.
            if (fRenWidth > fRenHeight)
            {
                //以width为基准
                float texture2ScaleSize2 = texture.height * 1.0f / texture.width;
                halfWidth = (m_panelRenderArea.rect.width - fImageContinerWidthOff) * 0.5f;
                halfHeight = (m_panelRenderArea.rect.width - fImageContinerWidthOff) * texture2ScaleSize2 * 0.5f;
                m_fTextureScale = (texture.width / halfWidth) * 0.5f;
            }
            else
            {
                //以height为基准
                float texture2ScaleSize2 = texture.width * 1.0f / texture.height;
                halfWidth = (m_panelRenderArea.rect.height - fImageContinerWidthOff) * texture2ScaleSize2 * 0.5f;
                halfHeight = (m_panelRenderArea.rect.height - fImageContinerWidthOff) * 0.5f;
                m_fTextureScale = (texture.height / halfHeight) * 0.5f;
            }

            // Corner order is bottom-left, top-left, top-right, bottom-right. RenderCall's UVs and
            // the magnifier's use of the first corner both rely on this order.
            contour[0] = new Vector2(vCenter.x - halfWidth, vCenter.y - halfHeight);
            contour[1] = new Vector2(vCenter.x - halfWidth, vCenter.y + halfHeight);
            contour[2] = new Vector2(vCenter.x + halfWidth, vCenter.y + halfHeight);
            contour[3] = new Vector2(vCenter.x + halfWidth, vCenter.y - halfHeight);
            m_TexturePoints = contour.ToList();
            m_MaskPoly.AddContour(new PritaDex.OM.GPCWrapper.VertexList(contour), true);
            m_MaskTristrip = m_MaskPoly.ToTristrip();
            
            // The ruler starts 40 pixels below the image's top edge and runs horizontally from 50
            // to 150 pixels in from its left edge, which makes it 100 pixels long.
            m_vRulerStart = new Vector2(vCenter.x - halfWidth + fImageContinerWidthOff, vCenter.y + halfHeight - 40);
            m_vRulerEnd = new Vector2(vCenter.x - halfWidth + 150, vCenter.y + halfHeight - 40);
        }

        // 移动标尺时 上下 下上翻转
        private void UpdateOkBtnTopimg()
        {
            // eulerAngles.z lies in [0, 360). A value strictly between 90 and 270 means the ruler
            // points leftward, and scaling by (-1, -1) turns the OK and top images by 180° so they
            // read upright.
            float ang = m_RulerTrans.rotation.eulerAngles.z;
            if (ang > 90.0f && ang < 270.0f)
            {
                m_imgOK.transform.localScale = new Vector3(-1.0f, -1.0f, 1.0f);
                m_imgTop.transform.localScale = new Vector3(-1.0f, -1.0f, 1.0f);
            }
            else
            {
                m_imgOK.transform.localScale = Vector3.one;
                m_imgTop.transform.localScale = Vector3.one;

            }
        }

        // 更新底图大小
        private void UpdateScale()
        {
            // Pixels per meter is the ruler's screen length converted to texture pixels, divided
            // by the entered length. For example, a 100-pixel ruler at scale 2 with length 1 gives
            // 200. Without a model, only the input text is updated.
            m_inputLength.GetComponent<EmInputField>().SetText(m_fLength);
            float canvasRulerLength = Vector2.Distance(m_vRulerStart, m_vRulerEnd);
            canvasRulerLength *= m_fTextureScale;
            if (m_Model != null)
            {
                m_Model.Cast<ImportImageModel>().SetPixelPerMeter(canvasRulerLength / m_fLength);
            }
        }
        
        #endregion

        // 重置标尺 透明度 
        private void SetRulerAlpha(float fAlpha)
        {
            // Only the alpha channel is changed, so each image's tint is preserved.
            for (int i = 0; i < m_RulerImgs.Length; ++i)
            {
                Color clr = m_RulerImgs[i].color;
                clr.a = fAlpha;
                m_RulerImgs[i].color = clr;
            }
        }

        // 自动恢复状态
        private void SetRulerHoverCursorRecoverOnExit(bool bRecover)
        {
            // Both drag handles are switched together, because a drag can start from either.
            m_RulerDragCenterTrans.GetComponent<EmHoverCursor>().RecoverOnExit = bRecover;
            m_RulerDragEndTrans.GetComponent<EmHoverCursor>().RecoverOnExit = bRecover;
        }
    }
}
