/*
 * Drives the corner minimap side panel in the 3D, render, lights edit and drop ceiling preview
 * modes. It sends the perspective, overlook and top view buttons and the 1, 2 and 3 keys to
 * whichever state family is current. It highlights the button that matches the current state.
 * While IsDrawCamera is set on the Edit3DModel, each UI render pass draws a camera marker at the
 * player's map position. In roam-type states, a click on the map without a drag moves the camera
 * to that point when it lies inside a room of the current floor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using MinoLix.Main;
using MinoLix.Edit3D;
using MinoLix.Game;
using MinoLix.Game.States;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using MinoLix.CameraMgr;
using MinoLix.RenderView;
using MinoLix.LightsEdit;
using MinoLix.StatMgr;
using MinoLix.SidePanel;
using MinoLix.Tool;
namespace MinoLix
{
    namespace Edit3D
    {
        /// <summary>
        /// Reads and writes IsDrawCamera on m_Model cast to Edit3DModel. All state checks go
        /// through the current state reported by StateMgr.
        /// </summary>
        internal class MiniMapView : SidePanelViewPresenter
        {
            [SerializeField] GameObject m_PerspectiveBtn;
            [SerializeField] GameObject m_OverlookBtn;
            [SerializeField] GameObject m_TopViewBtn;
            [SerializeField] GameObject m_RenderTopViewBtn;
            [SerializeField] RectTransform m_CornerMap;                   //小地图

            bool m_bMouseMoved = false;                                   //鼠标是否移动
            GameObject[] m_StateBtn;                                      //小地图按钮
            /// <summary>
            /// Set only by IsDrawCamera. While it is Shrink, SetDrawCamera has no effect.
            /// </summary>
            SidePanelScaleState m_curSidePanelState;
            /// <summary>
            /// Slot 2 starts as the normal top view button. SwichTopView may later swap in the
            /// render top view button.
            /// </summary>
            protected override void PostInit()
            {
                base.PostInit();
                m_StateBtn = new GameObject[3];
                m_StateBtn[0] = m_PerspectiveBtn;
                m_StateBtn[1] = m_OverlookBtn;
                m_StateBtn[2] = m_TopViewBtn;
                UIEventListener.Get(m_PerspectiveBtn).onClick = ClickPerspectiveBtn;
                UIEventListener.Get(m_OverlookBtn).onClick = ClickOverlookBtn;
                UIEventListener.Get(m_TopViewBtn).onClick = ClickTopViewBtn;
                // Both top view buttons share one handler, which picks its action from the current
                // state rather than from the button clicked.
                UIEventListener.Get(m_RenderTopViewBtn).onClick = ClickTopViewBtn;
            }

            protected override void OnShow()
            {
                base.OnShow();

                // SwichTopView has to run first, so that slot 2 already holds the visible top view
                // button when SetStateBtnSprite highlights it.
                SwichTopView();
                SetStateBtnSprite();
            }


            /// <summary>
            /// Shrink turns the camera marker off and Unwind turns it on. Any other value is
            /// recorded but leaves the flag as it is.
            /// </summary>
            public void IsDrawCamera(SidePanelScaleState state)
            {
                m_curSidePanelState = state;
                switch (state)
                {
                    case SidePanelScaleState.Shrink:
                        m_Model.Cast<Edit3DModel>().IsDrawCamera = false;
                        break;
                    case SidePanelScaleState.Unwind:
                        m_Model.Cast<Edit3DModel>().IsDrawCamera = true;
                        break;
                }
            }

            /// <summary>
            /// Has no effect while the panel is shrunk, so a shrunk panel keeps the marker hidden.
            /// </summary>
            public void SetDrawCamera(bool isDraw)
            {
                if (m_curSidePanelState != SidePanelScaleState.Shrink)
                {
                    m_Model.Cast<Edit3DModel>().IsDrawCamera = isDraw;
                }
            }

            public override void OnRenderUI()
            {
                if (m_Model.Cast<Edit3DModel>().IsDrawCamera)
                {//绘制相机方向
                    DrawCamera();
                }
            }

            #region

            /// <summary>
            /// Highlights the button for the current state family and toggles camera input and half
            /// walls to match. A state outside these three groups, such as a drop ceiling preview
            /// state, leaves everything unchanged.
            /// </summary>
            public void ApplyModelChange()
            {
                BaseState curState = Sington<StateMgr>.Instance().GetCurState();
                if (curState is RoamState || curState is Render_RoamState || curState is LightsEditRoamState)
                {
                    SetStateBtnSpriteState(m_StateBtn[0]);
                    EnterPerspectiveState();
                }
                else if (curState is OverlookState || curState is Render_OverlookState || curState is LightsEditOverlookState)
                {
                    SetStateBtnSpriteState(m_StateBtn[1]);
                    EnterOverlookState();
                }
                else if (curState is TopViewState || curState is Render_TopView || curState is LightsEditTopViewState)
                {
                    SetStateBtnSpriteState(m_StateBtn[2]);
                    EnterTopViewState();
                }
            }



            /// <summary>
            /// Keys 1, 2 and 3 act like clicks on the matching button, but only on the Pressed
            /// event and only while no input field is selected.
            /// </summary>
            public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
            {
                switch (key)
                {
                    case KeyCode.Alpha1:
                        if (eKeyStat == PressedKey.Pressed && !Sington<UIHelper>.Instance().IsSelectedInputFiled())
                        {
                            ClickPerspectiveBtn(m_PerspectiveBtn);
                        }
                        // The key is reported as handled even when nothing happened, so other
                        // handlers never receive it.
                        return true;
                    case KeyCode.Alpha2:
                        if (eKeyStat == PressedKey.Pressed && !Sington<UIHelper>.Instance().IsSelectedInputFiled())
                        {
                            ClickOverlookBtn(m_OverlookBtn);
                        }
                        return true;
                    case KeyCode.Alpha3:
                        if (eKeyStat == PressedKey.Pressed && !Sington<UIHelper>.Instance().IsSelectedInputFiled())
                        {
                            ClickTopViewBtn(m_TopViewBtn);
                        }
                        return true;
                    default:
                        return false;
                }
            }

            /// <summary>
            /// Clears the drag flag for the new press and claims the press only if it lands inside
            /// m_CornerMap.
            /// </summary>
            public override bool OnLButtonDown(Vector3 pos)
            {
                m_bMouseMoved = false;
                if (ViewPresenter.ScreenPointTest(m_CornerMap, (Vector2)pos))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Returns false, so other handlers still get the move.
            /// </summary>
            public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
            {
                m_bMouseMoved = true;
                return false;
            }

            /// <summary>
            /// Ignores clicks while the camera marker is hidden. Any release inside the map after a
            /// press with no movement is consumed, whether or not the camera moves.
            /// </summary>
            public override bool OnLButtonUp(Vector3 pos)
            {
                if (!m_Model.Cast<Edit3DModel>().IsDrawCamera)
                    return false;
                if (!m_bMouseMoved && ViewPresenter.ScreenPointTest(m_CornerMap, (Vector2)pos))
                {
                    // Uses is, so subclasses of these roam states also count. DrawCamera compares
                    // exact types instead.
                    if (Sington<StateMgr>.Instance().GetCurState() is RoamState || Sington<StateMgr>.Instance().GetCurState() is LightsEditRoamState
                        || Sington<StateMgr>.Instance().GetCurState() is Render_RoamState || Sington<StateMgr>.Instance().GetCurState() is DropCeilingPreviewRoamState)//去指定地方
                    {
                        Vector3[] corners = new Vector3[4];
                        Vector2 cornerMapLTPos = Vector2.zero;
                        m_CornerMap.GetWorldCorners(corners);
                        // GetWorldCorners returns bottom-left, top-left, top-right and
                        // bottom-right, so this averages to the centre of the map rect, not its
                        // top-left. For example, corners (100,50) and (300,250) give (200,150).
                        cornerMapLTPos.x = (corners[0].x + corners[3].x) * 0.5f;
                        cornerMapLTPos.y = (corners[0].y + corners[1].y) * 0.5f;
                        Vector2 localPos = (Vector2)pos - cornerMapLTPos;
                        // The offset from the map centre is divided by the canvas scale factor
                        // before conversion, which reverses the multiply done in DrawCamera.
                        Vector2 targetPos = MainGameLoop.Get().MapPos2WorldPos(localPos / m_Canvas.scaleFactor);
                        int idInBound = CGMath.PointRectTest(Sington<House>.Instance().GetCurrentFloor().GetBound(), targetPos);
                        // The target must pass both tests: PointRectTest has to return 1 against
                        // the floor bound, and IsPos2DInRoom has to accept it. Otherwise the
                        // camera stays where it is.
                        if (1 == idInBound && Sington<House>.Instance().IsPos2DInRoom(targetPos))//在边界内
                        {
                            Floor currFloor = Sington<House>.Instance().GetCurrentFloor();
                            // The 2D point is lifted to the current floor's start height.
                            Vector3 pos3D = CGMath.Vector2ToVector3(targetPos, currFloor.GetStartHeight());
                            Sington<CameraManager>.Instance().Current.SetPosition(pos3D);
                            return true;
                        }
                    }
                    // Clicks inside the map in other states, or outside every room, are still
                    // consumed.
                    return true;
                }
                return false;
            }

            /// <summary>
            /// In a RenderState, the render top view button takes slot 2 and the normal one is
            /// hidden. In all other states the normal one is used. This keeps highlighting and
            /// ApplyModelChange pointed at the visible button.
            /// </summary>
            void SwichTopView()
            {
                if (Sington<StateMgr>.Instance().GetCurState() is RenderState)
                {
                    m_RenderTopViewBtn.SetActive(true);
                    m_TopViewBtn.SetActive(false);
                    m_StateBtn[2] = m_RenderTopViewBtn;
                    return;
                }
                m_RenderTopViewBtn.SetActive(false);
                m_TopViewBtn.SetActive(true);
                m_StateBtn[2] = m_TopViewBtn;
            }

            /// <summary>
            /// Draws a 30 by 30 camera-texture quad that points along the camera's horizontal
            /// forward direction, plus a small yellow round face at the player's map position. It
            /// does nothing when the current camera is not a RoamCamera or has no Character.
            /// </summary>
            void DrawCamera()
            {
                // Compares exact runtime types, so a subclass of these states draws no marker.
                if (Sington<StateMgr>.Instance().GetCurState().GetType() == typeof(RoamState) || Sington<StateMgr>.Instance().GetCurState().GetType() == typeof(Render_RoamState)
                  || Sington<StateMgr>.Instance().GetCurState().GetType() == typeof(LightsEditRoamState) || Sington<StateMgr>.Instance().GetCurState().GetType() == typeof(DropCeilingPreviewRoamState))
                {
                    RoamCamera curCamera = Sington<CameraManager>.Instance().Current as RoamCamera;

                    if (curCamera == null || curCamera.Character == null)
                    {
                        return;
                    }

                    Vector3 playerPos3D = curCamera.Character.transform.position;
                    // The map position is scaled by the canvas scale factor to get screen units.
                    Vector2 mapPlayerPos = MainGameLoop.Get().WorldPosMapPos2(playerPos3D) * m_Canvas.scaleFactor;

                    Vector2 cornerMapLTPos = Vector2.zero;
                    Vector3[] corners = new Vector3[4];
                    m_CornerMap.GetWorldCorners(corners);
                    cornerMapLTPos.x = (corners[0].x + corners[3].x) * 0.5f;
                    cornerMapLTPos.y = (corners[0].y + corners[1].y) * 0.5f;

                    Vector2 cornerPlayerPos = Vector2.zero;
                    // Offsets the scaled player position from the map centre, which gives the
                    // marker's screen point.
                    cornerPlayerPos = mapPlayerPos + cornerMapLTPos;

                    Vector2 upDir = CGMath.Vector3ToVector2(Sington<CameraManager>.Instance().Current.GetCamera().transform.forward).normalized;
                    // The y component of the projected forward direction is negated before the
                    // quad is built.
                    upDir.y *= -1;
                    Vector2 rightDir = CGMath.VectorNormal(upDir);

                    // The quad's base runs 15 units to each side of the player along rightDir and
                    // reaches 30 units along upDir. The UVs below map its four corners onto the
                    // full texture.
                    Vector2[] vertices = new Vector2[] {
                            cornerPlayerPos - rightDir * 0.5f * 30,
                            cornerPlayerPos - rightDir * 0.5f * 30 + upDir * 30,
                            cornerPlayerPos + rightDir * 0.5f * 30 + upDir * 30,
                            cornerPlayerPos + rightDir * 0.5f * 30,
                        };

                    Vector2[] uva = new Vector2[] {
                            Vector2.zero,
                            Vector2.up,
                            Vector2.one,
                            Vector2.right,
                        };

                    // The pooled material gets its texture and colour set again on every draw.
                    Material dragUIMaterial = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
                    dragUIMaterial.SetTexture("_MainTex", DefaultProperty.CAMERA_TARGET_TEXTURE);
                    dragUIMaterial.SetColor("_Color", Color.white);
                    GLDraw.DrawQuad2D(vertices.ToList<Vector2>(), uva.ToList<Vector2>(), dragUIMaterial);
                    GLDraw.DrawRoundFace2D(cornerPlayerPos, 3, Color.yellow, 64);//绘制圆形和三角形小地图模型
                }
            }

            /// <summary>
            /// ThreeDState is handled by this view. The render, lights edit and drop ceiling
            /// preview states hand off to their own views. Any other state ignores the click.
            /// </summary>
            void ClickPerspectiveBtn(GameObject obj)
            {
                BaseState curState = Sington<StateMgr>.Instance().GetCurState();
                if (curState is ThreeDState)
                {
                    SwitchToPerspective();
                }
                else if (curState is RenderState)
                {
                    Sington<UIController>.Instance().GetView<RenderCameraSettingView>().OnClickRenderRoam();
                }
                else if (curState is LightsEditState)
                {
                    Sington<UIController>.Instance().GetView<LightsEditView>().SwitchToPerspective();
                }
                else if (curState is DropCeilingPreview3DState)
                {
                    Sington<UIController>.Instance().GetView<DropCeilingPreview3DView>().SwitchToPerspective();
                }
            }

            void ClickOverlookBtn(GameObject obj)
            {
                BaseState curState = Sington<StateMgr>.Instance().GetCurState();
                if (curState is ThreeDState)
                {
                    SwitchToOverLook();
                }
                else if (curState is RenderState)
                {
                    Sington<UIController>.Instance().GetView<RenderCameraSettingView>().OnClickRenderOverLook();
                }
                else if (curState is LightsEditState)
                {
                    Sington<UIController>.Instance().GetView<LightsEditView>().SwitchToOverLook();
                }
                else if (curState is DropCeilingPreview3DState)
                {
                    Sington<UIController>.Instance().GetView<DropCeilingPreview3DView>().SwitchToOverLook();
                }
            }

            void ClickTopViewBtn(GameObject obj)
            {
                BaseState curState = Sington<StateMgr>.Instance().GetCurState();
                if (curState is ThreeDState)
                {
                    SwitchToTopView();
                }
                else if (curState is RenderState)
                {
                    Sington<UIController>.Instance().GetView<RenderCameraSettingView>().OnClickRenderPanorama();
                }
                else if (curState is LightsEditState)
                {
                    Sington<UIController>.Instance().GetView<LightsEditView>().SwitchToTopView();
                }
                else if (curState is DropCeilingPreview3DState)
                {
                    Sington<UIController>.Instance().GetView<DropCeilingPreview3DView>().SwitchToTopView();
                }
            }

            /// <summary>
            /// Enabling camera input and reloading the half walls makes perspective the only mode
            /// with camera input and full walls restored.
            /// </summary>
            void EnterPerspectiveState()
            {
                Sington<UIController>.Instance().GetView<Edit3DSettingView>().Get3DSettingPanleInstance().EnableCameraInput(true);
                ExitOverlookState();
            }

            /// <summary>
            /// Overlook loads the half walls and disables camera input.
            /// </summary>
            void EnterOverlookState()
            {
                Sington<UIController>.Instance().GetView<Edit3DSettingView>().LoadHalfWall();
                ExitPerspectiveState();
            }

            /// <summary>
            /// Top view undoes both: no camera input, and the half walls are reloaded.
            /// </summary>
            void EnterTopViewState()
            {
                ExitPerspectiveState();
                ExitOverlookState();
            }

            void ExitPerspectiveState()
            {
                Sington<UIController>.Instance().GetView<Edit3DSettingView>().Get3DSettingPanleInstance().EnableCameraInput(false);
            }

            void ExitOverlookState()
            {
                Sington<UIController>.Instance().GetView<Edit3DSettingView>().ReloadHalfWall();
            }

            /// <summary>
            /// Skips the request when the state is already OverlookState, so the same state is not
            /// entered again.
            /// </summary>
            public void SwitchToOverLook()
            {
                if (!(Sington<StateMgr>.Instance().GetCurState() is OverlookState))
                {
                    Sington<StateMgr>.Instance().GotoStateAsync(typeof(OverlookState), null);
                }
            }

            /// <summary>
            /// Skips the request when already in RoamState.
            /// </summary>
            public void SwitchToPerspective()
            {
                if (!(Sington<StateMgr>.Instance().GetCurState() is RoamState))
                {
                    if (Sington<House>.Instance().InitCamera)//已经初始化，导入时设置的相机位置与方向
                    {
                        // The argument passed to RoamState is the House InitCamera flag, true or
                        // false, as in the else branch.
                        Sington<StateMgr>.Instance().GotoStateAsync(typeof(RoamState), true);
                    }
                    else
                    {
                        Sington<StateMgr>.Instance().GotoStateAsync(typeof(RoamState), false);
                    }
                }
            }

            public void SwitchToTopView()
            {
                if (!(Sington<StateMgr>.Instance().GetCurState() is TopViewState))
                {
                    Sington<StateMgr>.Instance().GotoStateAsync(typeof(TopViewState), null);
                }
            }


            //根据当前状态显示小地图转换view样式
            public void SetStateBtnSprite()
            {
                BaseState curState = Sington<StateMgr>.Instance().GetCurState();
                // Each family is checked roam first, then overlook. Any other state in the family
                // falls back to the top view button in slot 2.
                if (curState is ThreeDState)
                {
                    if (curState is RoamState)
                    {
                        SetStateBtnSpriteState(m_StateBtn[0]);
                    }
                    else if (curState is OverlookState)
                    {
                        SetStateBtnSpriteState(m_StateBtn[1]);
                    }
                    else
                    {
                        SetStateBtnSpriteState(m_StateBtn[2]);
                    }
                }
                else if (curState is RenderState)
                {
                    if (curState is Render_RoamState)
                    {
                        SetStateBtnSpriteState(m_StateBtn[0]);
                    }
                    else if (curState is Render_OverlookState)
                    {
                        SetStateBtnSpriteState(m_StateBtn[1]);
                    }
                    else
                    {
                        SetStateBtnSpriteState(m_StateBtn[2]);
                    }
                }
                else if (curState is LightsEditState)//设置灯光之间切换简洁地图按钮
                {
                    if (curState is LightsEditRoamState)
                    {
                        SetStateBtnSpriteState(m_StateBtn[0]);
                    }
                    else if (curState is LightsEditOverlookState)
                    {
                        SetStateBtnSpriteState(m_StateBtn[1]);
                    }
                    else
                    {
                        SetStateBtnSpriteState(m_StateBtn[2]);
                    }
                }
                else if (curState is DropCeilingPreview3DState)
                {
                    if (curState is DropCeilingPreviewRoamState)
                    {
                        SetStateBtnSpriteState(m_StateBtn[0]);
                    }
                    else if (curState is DropCeilingPreviewOverLookState)
                    {
                        SetStateBtnSpriteState(m_StateBtn[1]);
                    }
                    else
                    {
                        SetStateBtnSpriteState(m_StateBtn[2]);
                    }
                }
            }
            //设置小地图按钮焦点状态
            void SetStateBtnSpriteState(GameObject obj)
            {
                // Uses each Button's highlighted sprite for the chosen button and its disabled
                // sprite for the rest, set directly on the Image.
                obj.GetComponent<Image>().sprite = obj.GetComponent<Button>().spriteState.highlightedSprite;
                for (int i = 0; i < m_StateBtn.Length; i++)
                {
                    // Compared with Equals, so an obj not in m_StateBtn still gets highlighted
                    // while all three slots get the disabled sprite.
                    if (!obj.Equals(m_StateBtn[i]))
                    {
                        m_StateBtn[i].GetComponent<Image>().sprite = m_StateBtn[i].GetComponent<Button>().spriteState.disabledSprite;
                    }
                }
            }
            #endregion
        }
    }
}
