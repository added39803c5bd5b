/*
 * Drives the 3D render screen: it wires its buttons once, and each time it is shown it resets the
 * camera to roam mode and picks the render engine from the current floor's light type. Leaving for
 * the overlook or the light-editing view either saves the house to a fresh cache file through
 * SaveState, which then continues to the target state, or switches state directly. The three
 * toggles push furniture, decorative-light and drop-ceiling visibility into the House and store it
 * there. In top view, the mouse handlers share m_bLDown and m_vCamFlagPosOffset: left-button down
 * picks a camera flag and records its offset, move drags it in x/z, and up ends the drag.
 * Right-click opens a menu for an existing flag, or for adding one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using MinoLix.Actions;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.StatMgr;
using MinoLix.Game;
using MinoLix.Game.States;
using MinoLix.Game.RightMenu;
using UnityEngine.EventSystems;
using MinoLix.Game.HouseManager;
using MinoLix.Edit3D;
using MinoLix.Edit3D.CmdImplement;
using MinoLix.CameraMgr;
using MinoLix.Exporter;
using UnityEngine.UI;
using MinoLix.LightsEdit;
namespace MinoLix.RenderView
{
    public class RenderIn3DView : ViewPresenter
    {
        #region - variable -

        [SerializeField]
        GameObject m_RenderBtn;
        [SerializeField]
        GameObject m_ligthViewBtn;
        [SerializeField]
        GameObject m_exitBtn;
        [SerializeField]
        GameObject m_showBtn;
        [SerializeField]
        GameObject m_showSubPanel;

        [SerializeField]
        Toggle m_ShowFurniture;
        [SerializeField]
        Toggle m_ShowDecorativeLighting;
        [SerializeField]
        Toggle m_ShowDropCelling;

        RenderTaskPanelView m_RenderTaskView;

        //鼠标左键按下
        bool m_bLDown = false;

        RenderIn3DModel m_viewModel;

        //临时存储拖动相机标志的偏移
        Vector3 m_vCamFlagPosOffset = Vector3.zero;
        /// <summary>
        /// Set from outside through InTopView; every camera-flag pick, drag and right-click menu
        /// below runs only while this is true.
        /// </summary>
        private bool m_bInTopView;//是否在顶视图
        /// <summary>
        /// Chooses in OnExit between saving to a cache file first and leaving directly; Enter
        /// resets it to false on every show.
        /// </summary>
        private bool m_bSaveVisual;
        #endregion

        #region - method -
        public bool InTopView
        {
            get { return m_bInTopView; }
            set { m_bInTopView = value; }
        }

        public bool SaveVisual
        {
            get { return m_bSaveVisual; }
            set { m_bSaveVisual = value; }
        }
        protected override void PostInit()
        {
            base.PostInit();
            // The render-engine flag is kept on this model; Enter writes it and OnClickEnterRender
            // reads it.
            m_viewModel = m_Model.Cast<RenderIn3DModel>();
            UIEventListener.Get(m_RenderBtn).onClick = OnClickEnterRender;
            UIEventListener.Get(m_exitBtn).onClick = this.OnExit;
            UIEventListener.Get(m_showBtn).onEnter = OnEnterShowBtn;
            UIEventListener.Get(m_ShowFurniture.gameObject).onClick = ClickShowFurniture;
            UIEventListener.Get(m_ShowDecorativeLighting.gameObject).onClick = ClickShowDecorativeLighting;
            UIEventListener.Get(m_ShowDropCelling.gameObject).onClick = ClickShowDropCelling;
            UIEventListener.Get(m_ligthViewBtn).onClick = OnClickShowLightView;
            // Cached once here, so OnClickEnterRender depends on PostInit having run.
            m_RenderTaskView = Sington<UIController>.Instance().GetView<RenderTaskPanelView>();
        }

        protected override void OnShow()
        {
            base.OnShow();
            Enter();
        }
        void OnEnterShowBtn(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowAlertSubPanelView(true, AlertSubPanelView.SubPanelType.Render3DShow, m_showSubPanel);
        }

        void OnClickEnterRender(GameObject obj)
        {
            // IsVrayRender comes from Enter, so a floor whose lights were applied as
            // Applied3dMaxVary sends the job to renderServer, and any other floor uses Default.
            ERenderEngine type = m_viewModel.IsVrayRender ? ERenderEngine.renderServer : ERenderEngine.Default;
            m_RenderTaskView.EnterRender(type);
        }
        public void OnExit(GameObject obj)
        {
            if (m_bSaveVisual)
            {
                // An empty path skips both the save and the state change, but the settings web
                // view below is still hidden.
                string filePath = Sington<UserHelper>.Instance().GenerateCacheFilePath();
                if (!string.IsNullOrEmpty(filePath))
                {
                    if (File.Exists(filePath))
                    {
                        // Removes any file already at the path so the save writes a fresh one.
                        EmFile.Delete(filePath);
                    }
                    // The AMT_Light2D action history is cleared before the save state is entered.
                    ActionManager.Get(ActionType.AMT_Light2D).Clear();
                    // SaveState writes the 3D house to filePath and then continues to
                    // OverlookState.
                    Sington<StateMgr>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(typeof(OverlookState), HouseType.e_3DType, filePath));
                }
            }
            else
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(OverlookState));
            }
            Sington<UIHelper>.Instance().ShowVrayRendingSettingWebView(false);
        }

        public void ClickShowFurniture(GameObject obj)
        {
            // The click arrives after the toggle has flipped, so isOn already holds the new value.
            ShowFurnitures(m_ShowFurniture.isOn);
        }

        public void ClickShowDecorativeLighting(GameObject obj)
        {
            ShowDecorativeLighting(m_ShowDecorativeLighting.isOn);
        }
        public void ClickShowDropCelling(GameObject obj)
        {
            ShowDropCelling(m_ShowDropCelling.isOn);
        }
        void OnClickShowLightView(GameObject obj)
        {
            // Stores the current lights before leaving, whichever branch follows.
            Sington<UIController>.Instance().GetView<LightsEditView>().TempSaveInitLights();
            // Only a dirty house goes through SaveState; a clean one goes straight to
            // LightsEditTopViewState.
            if (Sington<House>.Instance().IsDirty())
            {
                string filePath = Sington<UserHelper>.Instance().GenerateCacheFilePath();
                if (!string.IsNullOrEmpty(filePath))
                {
                    if (File.Exists(filePath))
                    {
                        EmFile.Delete(filePath);
                    }
                    Sington<StateMgr>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(typeof(LightsEditTopViewState), HouseType.e_3DType, filePath));
                }
            }
            else
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(LightsEditTopViewState));
            }
            Sington<UIHelper>.Instance().ShowVrayRendingSettingWebView(false);
        }

        /// <summary>
        /// Also sets the toggle, so code that calls this directly keeps the UI in step; furniture,
        /// object groups and cupboard groups are switched together.
        /// </summary>
        public void ShowFurnitures(bool bShow)
        {
            m_ShowFurniture.isOn = bShow;
            Sington<House>.Instance().ShowFurnitures(bShow);
            Sington<House>.Instance().ShowObjGroup(bShow);
            Sington<House>.Instance().ShowCupboardGroups(bShow);
            Sington<House>.Instance().IsShowFurniture = bShow;
        }

        public void ShowDropCelling(bool bShow)
        {
            m_ShowDropCelling.isOn = bShow;
            Sington<House>.Instance().ShowDropCellingFurnitures(bShow);
            Sington<House>.Instance().IsShowDropCeiling = bShow;
        }
        public void ShowDecorativeLighting(bool bShow)
        {
            m_ShowDecorativeLighting.isOn = bShow;
            Sington<House>.Instance().ShowCeilingFurnitures(bShow);
            Sington<House>.Instance().IsShowDecLight = bShow;
        }

        /// <summary>
        /// Runs on every show, so the engine choice, the camera type, the FOV and the save flag are
        /// recomputed each time the view opens.
        /// </summary>
        void Enter()
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            Sington<VrayRenderSetting>.Instance().CameraType = ECameraType.Roam;
            // True only for Applied3dMaxVary; any other light-applied type yields false.
            m_viewModel.IsVrayRender = floor.CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary;
            //进来是默认是漫游 初始化漫游参数
            float tempRoamFov = Sington<UIController>.Instance().GetView<RenderCameraSettingView>().tempRoamCameraFocalLength;
            // Copies the stored roam focal length into both the slider and the roam camera, so the
            // UI and the camera start at the same value.
            Sington<UIController>.Instance().GetView<RenderCameraSettingView>().SliderCameraFov.value = tempRoamFov;
            Sington<CameraManager>.Instance().SetRoamCameraFOV(tempRoamFov);
            m_bSaveVisual = false;
        }
        /// <summary>
        /// Flag i in the manager's list maps to panorama button i, so the list order must match the
        /// button order. Inactive flags get a disabled image and active flags a normal one.
        /// </summary>
        public void RefreshDisableCameraFlagButton()
        {
            //禁用相机
            List<CameraFlag> cameraFlags = Sington<RenderCameraFlagMgr>.Instance().GetCameraFlags();
            for (int i = 0; i < cameraFlags.Count; i++)
            {
                if (cameraFlags[i].IsAvtive == false)
                {
                    Sington<ButtonSelected>.Instance().SetButtonImgDisable(Sington<UIController>.Instance().GetView<RenderCameraSettingView>().PanoramaButtons, i, true);
                }
                else
                {
                    Sington<ButtonSelected>.Instance().SetButtonImgDisable(Sington<UIController>.Instance().GetView<RenderCameraSettingView>().PanoramaButtons, i, false);
                }
            }
        }
        /// <summary>
        /// The index is not used; every button is refreshed from the flag list.
        /// </summary>
        public void OnAddCameraFlag(int index)
        {
            RefreshDisableCameraFlagButton();
        }

        public void OnDeleteCameraFlag(int index)
        {
            // Resets only the button at the deleted index to its normal image.
            Sington<ButtonSelected>.Instance().SetButtonImgNormal(Sington<UIController>.Instance().GetView<RenderCameraSettingView>().PanoramaButtons, index);
        }
        #region - override -
        /// <summary>
        /// Order matters: clicks over UI stop first, then the 3D axis takes the click, and only
        /// then is a camera flag picked in top view. Only an axis hit returns true.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            // Set before the UI test, so OnMouseMove sees the button as held even when the press
            // began over UI.
            m_bLDown = true;
            if (!ScreenPointTest(m_objTransform, pos))//如果UI点击，则return
            {
                return false;
            }

            if (Sington<Axis3D>.Instance().OnLButtonDown(pos))
            {
                return true;
            }
            if (m_bInTopView)
            {
                //设置全景相机
                RaycastHit hitInfo;
                // Casts up to 10000 units from the mouse, masked to the BillBoard layer alone (1
                // << layer index), so only flag billboards can be picked.
                if (Physics.Raycast(Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition),
                    out hitInfo, 10000f, 1 << LayerMask.NameToLayer("BillBoard")))
                {
                    //开始拖动
                    Sington<RenderCameraFlagMgr>.Instance().SelectdFlagObj(hitInfo.collider.gameObject);
                    CameraFlag cam = Sington<RenderCameraFlagMgr>.Instance().GetSelectedFlag();
                    // The flag is selected from the hit collider; if no flag matches it, the click
                    // is not handled.
                    if (cam == null)
                        return false;
                    cam.CanMove = true;
                    // Keeps the grab point relative to the flag; e.g. a flag at (5,1,5) hit at
                    // (4,0,6) stores (1,1,-1), so the flag does not jump to the cursor when
                    // dragging begins.
                    m_vCamFlagPosOffset = cam.Position - hitInfo.point;
                }
                else
                {
                    //结束拖动
                    CameraFlag cam = Sington<RenderCameraFlagMgr>.Instance().GetCanMoveFlag();
                    if (cam != null)
                        cam.CanMove = false;
                }
                // The axis gizmo is hidden after either branch in top view.
                Sington<Axis3D>.Instance().HideAxis();
            }

            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            m_bLDown = false;
            // Release over UI returns before the drag state is cleared, so the movable flag and
            // the offset stay set.
            if (!ScreenPointTest(m_objTransform, pos))//如果UI点击，则return
            {
                return false;
            }
            if (Sington<Axis3D>.Instance().OnLButtonUp(pos))
            {
                return true;
            }
            if (m_bInTopView)
            {
                //结束拖动
                CameraFlag cam = Sington<RenderCameraFlagMgr>.Instance().GetCanMoveFlag();
                if (cam != null)
                    cam.CanMove = false;
                // Cleared so the next grab starts from a fresh offset.
                m_vCamFlagPosOffset = Vector3.zero;
            }
            return false;
        }

        /// <summary>
        /// Dragging needs all three: top view, the axis not consuming the move, and the left button
        /// held with a movable flag.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            if (m_bInTopView)
            {
                if (Sington<Axis3D>.Instance().OnGameObjectMouseMove())
                {
                    return true;
                }
                //设置拖动相机flag
                if (m_bLDown)
                {
                    CameraFlag cam = Sington<RenderCameraFlagMgr>.Instance().GetCanMoveFlag();
                    RaycastHit hitInfo;
                    // This ray uses HitCheck.DefaultCheckedLayers rather than BillBoard, so the
                    // dragged flag follows the surfaces under the cursor.
                    if (cam != null && Physics.Raycast(Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition),
                        out hitInfo, 10000f, HitCheck.DefaultCheckedLayers))
                    {
                        Vector3 v = hitInfo.point + m_vCamFlagPosOffset;
                        //鼠标移动只移动x和z方向
                        float y = Sington<RenderCameraFlagMgr>.Instance().GetSelectedFlag().Position.y;
                        cam.Position = new Vector3(v.x, y, v.z);

                    }
                }
            }
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            //右键菜单
            if (m_bInTopView)
            {
                //相机设置
                Camera cam = Sington<CameraManager>.Instance().GetCamera();
                // Captured before the raycast so the menu opens where the click happened.
                Vector2 mousePos2D = Input.mousePosition;
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                RaycastHit hitInfo;
                if (Physics.Raycast(ray, out hitInfo, 10000f, 1 << LayerMask.NameToLayer("BillBoard")))
                {
                    //全景相机右键菜单
                    Sington<RenderCameraFlagMgr>.Instance().SelectdFlagObj(hitInfo.collider.gameObject);
                    if (Sington<RenderCameraFlagMgr>.Instance().GetSelectedFlag() != null)
                    {
                        RightMenuParamter info = new RightMenuParamter();
                        CameraFlag camera = Sington<RenderCameraFlagMgr>.Instance().GetSelectedFlag();
                        info.userData = camera.GetBillBoard();
                        info.mousePos2D = mousePos2D;
                        // The label adds 1 to the flag's index, so the flag at index 0 is shown as
                        // number 1.
                        Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.CameraFlag, info, "全景相机" + (camera.GetIndex() + 1));
                    }
                }
                else
                {
                    //添加相机
                    HitResult result;
                    // The add menu needs a hit on the default layers, so clicking empty space
                    // shows nothing.
                    if (HitCheck.HSRaycast(ray, out result, HitCheck.DefaultCheckedLayers))
                    {
                        // Adding is offered only below three active flags: with 2 active the menu
                        // opens, with 3 it does not.
                        if (Sington<RenderCameraFlagMgr>.Instance().GetActiveCount() < 3)
                        {
                            RightMenuParamter info = new RightMenuParamter();
                            info.mousePos2D = mousePos2D;
                            Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.CameraFlag, info, "全景相机");
                        }
                    }
                }
                // The gizmo is hidden whenever a top-view right-click is handled, whether or not a
                // menu opened.
                Sington<Axis3D>.Instance().HideAxis();
            }
            return false;
        }

        public override void OnRender()
        {
            // Every frame's render is passed to the axis gizmo.
            Sington<Axis3D>.Instance().OnRender();
        }
        /// <summary>
        /// Expects at least three toggles, in the order furniture, decorative lighting, drop
        /// ceiling; they replace the serialized fields that the Show methods write to.
        /// </summary>
        public void SetShowFur(Toggle[] tgl)
    {
        m_ShowFurniture = tgl[0];
        m_ShowDecorativeLighting = tgl[1];
        m_ShowDropCelling = tgl[2];
    }
        #endregion
        #endregion
    }
}
