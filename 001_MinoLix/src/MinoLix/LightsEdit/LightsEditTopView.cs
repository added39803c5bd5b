/*
 * Draws the lights of the current floor onto a top-down camera view, and turns mouse input on that
 * view into selecting, moving, rotating and resizing lights, groups and the sun. Lights live in
 * three LightLayer lists: area lights, spot and point lights, and a fixed layer. The hit-test
 * helpers and the draw methods both project world points through the same top-view camera, so what
 * is clicked matches what is drawn. A left press picks one operation on the Lights2DOperation
 * singleton, mouse moves feed it positions, and the release ends it. Each press also opens an undo
 * action on the AMT_Light2D ActionManager, and the release closes it.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix.UIMgr;
using MinoLix.LightsEdit;
using MinoLix.Tool;
using MinoLix.HUD;
using MinoLix.Game;
using System.Linq;
using MinoLix.Game.HouseManager;
using MinoLix.Game.HSLights2D;
using MinoLix.Game.HSLightLayers;
using MinoLix.CameraMgr;
using MinoLix.HSView.WorkFlow;
using MinoLix.Game.RightMenu;
using MinoLix.Actions;

namespace MinoLix.LightsEdit{
    /// <summary>
    /// 多光顶视界面
    /// </summary>
    internal class LightsEditTopView : ViewPresenter, IObserver
    {
        #region 变量
        /// <summary>
        /// Top-view projection camera, fetched in PostInit. Hit tests and drawing return early or
        /// do nothing while it is null.
        /// </summary>
        private Camera m_topViewCamera;
        /// <summary>
        /// Translucent fill (alpha 120) for light footprints. The outline colour below uses the
        /// same RGB at full opacity.
        /// </summary>
        private Color m_cLightsColor = new Color32(251, 215, 9, 120);
        private Color m_cLightsLineColor = new Color32(251, 215, 9, 255);
        /// <summary>
        /// Outline and handle colour for selected lights and for the group handle.
        /// </summary>
        private Color m_cSelectLightColor = new Color32(6, 152, 255, 255);
        private Color m_cSunOffColor = new Color32(197, 171, 139, 255);                         //黄昏时灯光的颜色
        private Color m_cLightCtrlColor =  new Color32(73, 255, 232, 255);                      //青色的灯光控制点

        private bool m_bIsDayTime = true;                                                       //是否是白天

        /// <summary>
        /// Set by the middle-button handlers. While it is true, OnMouseMove returns before it can
        /// forward drag positions to Lights2DOperation.
        /// </summary>
        private bool m_bIsMiddleBtnPress = false;
        /// <summary>
        /// Gates DrawRectCtrlPoint. A rectangle selection or a multi-light drag sets it when it
        /// ends, and a left press that reaches the light or empty-space branch clears it.
        /// </summary>
        private bool m_bIsDrawRect = false;
        /// <summary>
        /// Screen point of the last left press that got past the gizmo. MultipleOperation uses it
        /// as the fixed corner of the selection rectangle.
        /// </summary>
        private Vector2 m_vClick = Vector2.zero;

        LightLayer m_AreaLightLayer;          //面光灯组
        LightLayer m_SpotAndPointLayer;       //点光灯组
        LightLayer m_FixedLayer;              //固光灯灯组

        /// <summary>
        /// Read-only access to the layers. AddLightToList reaches them through the UIController's
        /// registered view rather than through this.
        /// </summary>
        public LightLayer AreaLightLayer
        {
            get { return m_AreaLightLayer; }
        }

        public LightLayer SpotAndPointLayer
        {
            get { return m_SpotAndPointLayer; }
        }
     
        public LightLayer FixedLayer
        {
            get { return m_FixedLayer; }
        }
     
        private enum MouseBtnType
        {
            MLeft,      //左键：描边
            MRight,     //右键：擦除
        }
        #endregion

        #region Presenter
        /// <summary>
        /// Caches the top-view camera from the CameraManager's TopView controller. All screen-space
        /// hit tests and drawing depend on this cache.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
             //获取顶视图投影相机
            TopViewCamera topCamCtrl = Sington<CameraManager>.Instance().GetCtrl(CameraState.TopView) as TopViewCamera;
            m_topViewCamera = topCamCtrl.GetCamera();
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        /// <summary>
        /// Rebuilds the layers from the current floor: area lights, then spot and point lights,
        /// then the children of each light object group sorted in by type. It must create both
        /// layers before AddHSLightLayer runs, because that method adds to them directly. The fixed
        /// layer starts empty, so IsInFixedLayer returns false for every light until something
        /// fills it.
        /// </summary>
        public void InitLightLayer()
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            m_AreaLightLayer = new LightLayer(floor.GetAllAreaLights(false));
            m_SpotAndPointLayer = new LightLayer(floor.GetAllSpotAndPointLights(false));
            // Group children are added to the same layers as loose lights. They are drawn and
            // hit-tested alike, and OnLButtonDown tells them apart through
            // ObjectGroupTemplate.IsObjectGroupItem.
            var objGroupLights = floor.GetAllLightsObjGroups(false);
            for (int i = 0; i < objGroupLights.Count; i++)
            {
                var objGroupLight = objGroupLights[i];
                List < Object3D> groupItems = objGroupLight.Children;
                AddHSLightLayer(groupItems);
            }
            m_FixedLayer = new LightLayer();
        }

        /// <summary>
        /// Sorts each entry into a layer by light type: area lights go to the area layer, point and
        /// spot lights go to the shared spot/point layer, and any other type is skipped. Every
        /// entry is cast to EmLight and read at once, so the list is expected to hold only lights,
        /// and both layers must already exist.
        /// </summary>
        public void AddHSLightLayer(List< Object3D> lstLight)
        {
            for(int i = 0; i < lstLight.Count; i++)
            {
                EmLight light = lstLight[i] as EmLight;
                switch (light.GetLightType())
                {
                    case LightType.Area:
                        m_AreaLightLayer.AddLight(light);
                        continue;
                    case LightType.Point:
                    case LightType.Spot:
                        m_SpotAndPointLayer.AddLight(light);
                        continue;
                }
            }
        }

        /// <summary>
        /// Replaces the area layer and the spot/point layer with lights filtered from lstHSLights,
        /// then appends the children of each logic group through AddHSLightLayer. The fixed layer
        /// is left as it was.
        /// </summary>
        public void SetHSLightLayer(List<EmLight> lstHSLights, List<ObjectGroup> logicGroup)
        {
            // LINQ Where plus ToList always yields a list, possibly an empty one, so the area
            // layer is rebuilt on every call.
            List<EmLight> areaLights = lstHSLights.Where(light => light.GetLightType() == LightType.Area).ToList();
            if (areaLights != null)
            {
                m_AreaLightLayer = new LightLayer(areaLights);
            }

            List<EmLight> spotLights = lstHSLights.Where(light => light.GetLightType() == LightType.Point || light.GetLightType() == LightType.Spot).ToList();
            if (spotLights != null)
            {
                m_SpotAndPointLayer = new LightLayer(spotLights);
            }
            for (int i = 0; i < logicGroup.Count; i++)
            {
                var objGroupLight = logicGroup[i];
                List<Object3D> groupItems = objGroupLight.Children;
                AddHSLightLayer(groupItems);
            }
        }
        // 添加灯光到顶视 list 当中
        public void AddLightToList(EmLight light)
        { 
            // Sends a new light to the matching layer of the LightsEditTopView that UIController
            // returns. Light types other than spot, point and area are ignored.
            LightType lightType = light.GetLightType();
            switch (lightType)
            {
                case LightType.Spot:
                case LightType.Point:
                    Sington<UIController>.Instance().GetView<LightsEditTopView>().SpotAndPointLayer.AddLight(light);
                    break;
                case LightType.Area:
                    Sington<UIController>.Instance().GetView<LightsEditTopView>().AreaLightLayer.AddLight(light);
                    break;
            }
        }

        /// <summary>
        /// On hide, closes the right-click menu and the V-Ray sun web view so neither stays open
        /// once this view is gone.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            //隐藏右键菜单
            Sington<RightMenuImplement>.Instance().HideMenu();
            Sington<UIHelper>.Instance().ShowVraySunSettingWebView(false);
        }
        #endregion

        #region IObserver
        /// <summary>
        /// Reacts only when the sender is an EmLight and the event is an ObjDeleteEvent. The
        /// deleted light is then removed from the current floor's associated-light list in its
        /// light group manager.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            EmLight light = sender as EmLight;
            if (null != light)
            {
                if (e is ObjDeleteEvent)
                {
                    Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.RemoveAssociatedLights(light);
                }
            }
        }
        #endregion


        #region 键鼠事件
        //中键按下
        public override bool OnMButtonDown(Vector3 pos)
        {
            // Only records that the middle button is down. OnMouseMove reads the flag, and the
            // false return matches OnLButtonUp.
            m_bIsMiddleBtnPress = true;
            return false;
        }
        //中键抬起
        public override bool OnMButtonUp(Vector3 pos)
        {
            m_bIsMiddleBtnPress = false;
            return false;
        }

        /// <summary>
        /// Tries handlers in a fixed priority order, and the first match wins: the 3D axis gizmo,
        /// the rotation handle of the selected light, the handle of a selected group, the sun icon,
        /// an area-light resize handle, a light body, then empty space. Each branch that starts a
        /// drag also begins the matching undo action, and OnLButtonUp ends it by checking the same
        /// Lights2DOperation state flags.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            // When the axis gizmo consumes the press, none of the state below changes, not even
            // the anchor point.
            if (Sington<Axis3D>.Instance().OnLButtonDown(pos))
            {
                return true;
            }

             // Saved before any branch so a rectangle selection begun further down has its start
             // corner.
             m_vClick = pos;
            EmLight lightSelected = Sington<LightsEditOperation>.Instance().SelectedLight;
            // Reset on every press. The multi-drag branch and MultipleOperation set it again when
            // two or more lights end up selected.
            Sington<LightsEditOperation>.Instance().MultiSelect = false;
            //点击过程中碰到旋转控制点，而且不是点光
            if(lightSelected != null
                && lightSelected.GetLightType() != LightType.Point && IsHoverLightHandle(pos))
            {
                // Point lights have no rotation handle, so only spot and area lights can reach
                // this branch. The light is handed to Lights2DOperation before the handle drag
                // begins so that Update knows what to rotate.
                Sington<Lights2DOperation>.Instance().CurrentLight = lightSelected;
                Sington<Lights2DOperation>.Instance().BeginHandleOperation(pos);
                OnRotateDown(lightSelected);
            }
            //当选中的灯光组时，碰到光组控制点
            else if(Sington<SelectionManager>.Instance().Selected0 is ObjectGroup
                && IsHoverGroupHandle(pos)
                && !Sington<SelectionManager>.Instance().HasMultiSelected)
            {
                // This branch needs exactly one selection, and that selection must be an
                // ObjectGroup. DrawHSLights uses the same test before it draws the group handle.
                ObjectGroup objGroup = Sington<SelectionManager>.Instance().Selected0 as ObjectGroup;
                Sington<Lights2DOperation>.Instance().LightGroup = objGroup;
                Sington<Lights2DOperation>.Instance().BeginGroupHandleOperation(pos);
                // Opens a rotate action on the group itself. The group-handle branch of
                // OnLButtonUp closes it.
                ActionManager.Get(ActionType.AMT_Light2D).Begin<Obj3DRotateAction>(objGroup);
            }
            //太阳
            else if (IsHoverSunLight(pos))
            {
                // The floor bound's centre is the pivot of the sun drag. DrawSunLight also draws a
                // line from this centre to the sun.
                Rect bound = Sington<House>.Instance().GetCurrentFloor().GetBound();
                Sington<Lights2DOperation>.Instance().BeginSunOperation(pos, bound.center);
                // The sun gets its own move action, and IsSunOperation in OnLButtonUp ends it.
                OnMoveDownSun(Sington<House>.Instance().UnrealSun);
                // Grabbing the sun clears light, group and selection-manager state so no light
                // handles remain drawn during the drag.
                Sington<LightsEditOperation>.Instance().SelectLight(null);              //取消灯光的选中
                Sington<LightsEditOperation>.Instance().SelectLightGroup(null);         //取消灯光组的选中
                Sington<SelectionManager>.Instance().Clear();
                //如果当前已经存在现有的UI了，就保持当前的Ui不变
                if (Sington<UIController>.Instance().GetView<SunLightPanelView>().IsVisible())
                {
                    // The early return leaves an open sun panel as it is and skips the panel calls
                    // below. The drag itself has already begun.
                    return true;
                }
                //3DMax渲染器
                if(Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary)
                {
                    // With the 3ds Max V-Ray lighting type, the V-Ray sun web view opens first.
                    // The plain sun edit panel below opens for either lighting type.
                    Sington<UIHelper>.Instance().ShowVraySunSettingWebView(true,Sington<House>.Instance().UnrealSun);
                }
                //sample渲染器
                Sington<UIHelper>.Instance().ShowSunLightEditPanelView(true);
            }
            else
            {
                //碰到面光控制点
                if (IsHoveAreaLightCtrlPoint(pos, out EmLight hoverAreaLight, out int index, out Vector3 hoverAreaPoint))
                {
                    //判断灯光方向
                    if (CGMath.IsZeroFloat(Mathf.Abs(hoverAreaLight.GetGameObject().transform.rotation.eulerAngles.x) - 90, 5)
                        || CGMath.IsZeroFloat(Mathf.Abs(hoverAreaLight.GetGameObject().transform.rotation.eulerAngles.x) - 270, 5))
                    {
                        // Resizing is only allowed when the light's X rotation is within the
                        // tolerance of 5 passed to IsZeroFloat of either 90 or 270 degrees. The
                        // handle index (0–3 corners, 4–7 edge midpoints) and its screen point tell
                        // Lights2DOperation which side to move.
                        Sington<Lights2DOperation>.Instance().BeginAreaLightCtrlOperation(hoverAreaLight, pos, index, hoverAreaPoint);
                        OnDragMoveDown(hoverAreaLight);
                    }
                    else
                    {
                        // For any other tilt the press only logs this message. No operation or
                        // undo action begins.
                        Sington<UIHelper>.Instance().LogMessage("当前灯光与顶视平面不平行，不支持拖动。");
                    }
                }
                //碰到灯光
                else if (IsHoverSpotLight(pos, out EmLight hoverLight)
                        || IsHoverPointLight(pos, out hoverLight)
                        || IsHoverAreaLight(pos, out hoverLight))
                {
                    //固光层的灯光不能选中
                    if (!IsInFixedLayer(hoverLight) && Sington<SelectionManager>.Instance().Select(hoverLight))
                    {
                        // A light inside a group moves the whole group: the attached ObjectGroup
                        // becomes the drag target and the group selection.
                        if(ObjectGroupTemplate.IsObjectGroupItem(hoverLight))
                        {
                            ObjectGroup objGroup = hoverLight.GetAttached() as ObjectGroup;
                            Sington<Lights2DOperation>.Instance().BeginObjectGroupOperation(objGroup, pos);
                            OnMoveDown(objGroup);
                            Sington<LightsEditOperation>.Instance().SelectLightGroup(objGroup);
                        }
                        //碰到的灯光通过selecetManager已经处于选中状态
                        else if(Sington<SelectionManager>.Instance().HasMultiSelected)
                        {
                            // The light was added to a selection that already held others, so all
                            // selected objects move together. The single-light selection is
                            // cleared, so no single-light handles or menu appear.
                            Sington<LightsEditOperation>.Instance().MultiSelect = true;
                            Sington<Lights2DOperation>.Instance().BeginMultiSelectOperation(Sington<SelectionManager>.Instance().Selected, pos);
                            OnMoveDown(Sington<SelectionManager>.Instance().Selected);
                            Sington<LightsEditOperation>.Instance().SelectLight(null);              //仅选择灯光的时候才显示右键菜单
                        }
                        else if(Sington<SelectionManager>.Instance().Selected.Count > 0)
                        {
                            // Single selection: the first selected object is the light that moves,
                            // and the move action covers the whole selected list.
                            EmLight selectedLight = Sington<SelectionManager>.Instance().Selected[0] as EmLight;
                            Sington<Lights2DOperation>.Instance().BeginOperation(selectedLight, pos);
                            OnMoveDown(Sington<SelectionManager>.Instance().Selected);
                            Sington<LightsEditOperation>.Instance().SelectLight(selectedLight);     //仅选择灯光的时候才显示右键菜单
                        }
                        else//碰到的灯光无法选中
                        {
                            // The light is not selectable, so any remaining light or group
                            // selection is cleared.
                            Sington<LightsEditOperation>.Instance().SelectLight(null);
                            Sington<LightsEditOperation>.Instance().SelectLightGroup(null);
                        }
                    }
                }
                //按住ctrl键进行加选的情况下不取消当前灯光和灯光组的选中状态
                else if(Sington<InputController>.Instance().GetKeyState() != PressedKey.PK_LeftCtrl)
                {
                    // Only the left Ctrl key keeps the selection here. A plain press on empty
                    // space clears light, group and manager selection and starts a rectangle
                    // selection that MultipleOperation draws each frame.
                    Sington<LightsEditOperation>.Instance().SelectLight(null);
                    Sington<LightsEditOperation>.Instance().SelectLightGroup(null);
                    //3D max 渲染器
                    if (Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary)
                    {
                        Sington<UIHelper>.Instance().ShowVraySunSettingWebView(false);
                    }
                    //清除灯光的选中状态
                    Sington<SelectionManager>.Instance().Clear();
                    //否则灯光多选
                    Sington<Lights2DOperation>.Instance().BeginRectSelect();
                }
                //隐藏日光和阳光设置界面
                Sington<UIHelper>.Instance().ShowSunLightEditPanelView(false);
                // The light and empty-space branches both reach this line, so a new press hides
                // the multi-selection control frame until a rectangle or multi-drag ends again.
                m_bIsDrawRect = false;
            }
            // Every path past the gizmo reports the press as handled.
            return true;
        }

        public override void OnResolutionChanged(float width, float height)
        {
            // On resolution change, MainGameLoop's UpdateMapTexture is called.
            MainGameLoop.Get().UpdateMapTexture();
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            // The gizmo sees the release first, mirroring OnLButtonDown.
            if (Sington<Axis3D>.Instance().OnLButtonUp(pos))
            {
                return true;
            }

            // Read before the operation ends, so OnRotateUp closes the rotate action begun for
            // this light.
            EmLight lightSelected = Sington<LightsEditOperation>.Instance().SelectedLight;
            //旋转
            if(Sington<Lights2DOperation>.Instance().IsHandleOperation)
            {
                // The state flags are checked in a fixed order and only the first active one is
                // ended. Each branch mirrors a branch of OnLButtonDown.
                Sington<Lights2DOperation>.Instance().EndHandleOperatoin();
                OnRotateUp(lightSelected);
            }
            else if(Sington<Lights2DOperation>.Instance().IsGroupHandleOperation)
            {
                Sington<Lights2DOperation>.Instance().EndGroupHandleOperation();
                // Closes the group rotate action and passes LightsEditView.UpdateRedoUndo as the
                // callback, as every other End call in this view does.
                ActionManager.Get(ActionType.AMT_Light2D).End(Sington<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
            else if(Sington<Lights2DOperation>.Instance().IsOperation)
            {
                //单选
                Sington<Lights2DOperation>.Instance().EndOperatoin();
                // OnMoveUp only checks for null, so a non-null selection list always closes the
                // open move action.
                OnMoveUp(Sington<SelectionManager>.Instance().Selected);
            }
            else if(Sington<Lights2DOperation>.Instance().IsMultiSelectOperation)
            { 
                //多选灯光移动
                Sington<Lights2DOperation>.Instance().EndMultiSelectOperatoin();
                // After a multi-light drag the selection frame becomes drawable again.
                OnMoveUp(Sington<SelectionManager>.Instance().Selected);
                //不再绘画框框
                m_bIsDrawRect = true;                           
            }
            //太阳
            else if (Sington<Lights2DOperation>.Instance().IsSunOperation)
            {
                //完成灯光选择和移动
                Sington<Lights2DOperation>.Instance().EndSunOperation();
                // The UnrealSun argument picks the sun overload of OnMoveUp at compile time.
                OnMoveUp(Sington<House>.Instance().UnrealSun);
            }
            //灯光组
            else if (Sington<Lights2DOperation>.Instance().IsObjectGroupOperation)
            {
                Sington<Lights2DOperation>.Instance().EndObjectGroupOperatoin();
                // For a group drag the group is read back from Lights2DOperation, where
                // BeginObjectGroupOperation set it.
                OnMoveUp(Sington<Lights2DOperation>.Instance().LightGroup);
            }
            //面光控制点
            else if(Sington<Lights2DOperation>.Instance().IsAreaLightCtrlOperation)
            {
                Sington<Lights2DOperation>.Instance().EndAreaLightCtrlOperatoin();
                // Closes the drag action opened by OnDragMoveDown when the area handle was
                // grabbed.
                OnDragMoveUp(Sington<SelectionManager>.Instance().Selected);
            }
            //框选
            else if(Sington<Lights2DOperation>.Instance().IsRectSelect)
            {
                // Rectangle selection ends with no undo action, since none was opened for it.
                m_bIsDrawRect = true;
                Sington<Lights2DOperation>.Instance().EndRectSelect();
            }
            // The release is reported as not handled, whichever branch ran.
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            //如果正在移动灯光，就结束灯光移动和灯光组移动
            Sington<Lights2DOperation>.Instance().EndOperatoin();
            // Stops single, group and multi drags before the menu logic runs. A right press in the
            // middle of a drag therefore leaves Lights2DOperation idle, while the undo action
            // begun on the left press remains open.
            Sington<Lights2DOperation>.Instance().EndObjectGroupOperatoin();
            Sington<Lights2DOperation>.Instance().EndMultiSelectOperatoin();
            // Hit tests run in the same order as the left press: spot, then point, then area.
            if (IsHoverSpotLight(pos, out EmLight hoverLight)
                || IsHoverPointLight(pos, out hoverLight)
                || IsHoverAreaLight(pos, out hoverLight))
            {
                //如果是多选但还没有移动的情况下不显示右键菜单
                if (Sington<InputController>.Instance().GetKeyState() == PressedKey.PK_LeftCtrl
                    || Sington<InputController>.Instance().GetKeyState() == PressedKey.PK_RightCtrl)
                {
                    return true;
                }
                // A light inside a group opens the group menu, with the group as the menu's user
                // data.
                if (ObjectGroupTemplate.IsObjectGroupItem(hoverLight))
                {
                    ObjectGroup objGroup = hoverLight.GetAttached() as ObjectGroup;
                    // The menu is placed at the cursor by storing the press position before
                    // ShowMenu.
                    Sington<RightMenuImplement>.Instance().MousePosOnShow = pos;
                    ShowGroupLightRightMenu(objGroup);
                    return true;
                }

                //进行右键弹出菜单
                 //点击右键时菜单在鼠标位置显示
                Sington<RightMenuImplement>.Instance().MousePosOnShow = pos;
                // Any other light opens the light menu with the light itself as user data.
                ShowLightRightMenu(hoverLight);
            }
            //如果在空白处点击右键的情况下就把所有选择移除
            else
            {
                // A right press on empty space hides the menu and clears every selection.
                Sington<RightMenuImplement>.Instance().HideMenu();                          //隐藏
                Sington<LightsEditOperation>.Instance().SelectLight(null);                  //取消灯光的选中
                Sington<LightsEditOperation>.Instance().SelectLightGroup(null);         //取消灯光组的选中
                Sington<SelectionManager>.Instance().Clear();
            }
            return true;
        }

        /// <summary>
        /// 显示灯光右键菜单
        /// </summary>
        /// <param name="light"></param>
        private void ShowLightRightMenu(EmLight light)
        {
            if(light != null)
            {
                // The menu title depends on the light type. Any type not listed keeps the generic
                // label.
                string strType = "灯光";
                switch(light.LightType)
                {
                    case LightType.Area:
                        strType = "面光";
                        break;
                    case LightType.Point:
                        strType = "点光";
                        break;
                    case LightType.Spot:
                        strType = "聚光灯";
                        break;
                }
                // Every light uses the Light2D menu content. Only the title and the user data
                // differ.
                Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Light2D, new RightMenuParamter { userData = light }, strType);
            }
        }

        /// <summary>
        /// 显示灯光组的右键菜单
        /// </summary>
        private void ShowGroupLightRightMenu(ObjectGroup obj)
        {
            if(obj != null)
            {
                // Group menus share the Light2D content with a fixed group title.
                string strType = "灯光打组";
                Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Light2D, new RightMenuParamter { userData = obj}, strType);
            }
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // The gizmo gets the move first and can consume it.
            if (Sington<Axis3D>.Instance().OnMouseMove(pos, ePressedKey))
            {
                return true;
            }
            // Returns before any drag update while the middle button is held.
            if (m_bIsMiddleBtnPress) { return false; }
            //灯光移动
            if (Sington<Lights2DOperation>.Instance().IsOperation
                || Sington<Lights2DOperation>.Instance().IsHandleOperation
                || Sington<Lights2DOperation>.Instance().IsGroupHandleOperation
                || Sington<Lights2DOperation>.Instance().IsSunOperation
                || Sington<Lights2DOperation>.Instance().IsMultiSelectOperation
                || Sington<Lights2DOperation>.Instance().IsObjectGroupOperation
                || Sington<Lights2DOperation>.Instance().IsAreaLightCtrlOperation)
            {
                // Only these seven drag states receive positions. Rectangle selection is not here,
                // because MultipleOperation reads Input.mousePosition directly at render time.
                Sington<Lights2DOperation>.Instance().Update(pos);
            }
            return false;
        }
        #endregion

        #region 绘画算法

        public override void OnRender()
        {
            // The base view renders first, and the lights are drawn on top of it.
            base.OnRender();
            DrawHSLights();
            //画灯光的智能辅助线
            if (Sington<Lights2DOperation>.Instance().CurrentAdsorbData.IsPress)
            {
                // While an adsorb (snap) is pressed, a dashed line with dash parameter 4 runs from
                // the dragged target position to each nearby snap position.
                AdsorbData ads = Sington<Lights2DOperation>.Instance().CurrentAdsorbData;
                for (int i = 0; i < ads.NearlyPositions.Count; i++)
                {
                    GLDraw.DrawDashLine2D(ads.TargetPosition, ads.NearlyPositions[i], m_cLightsLineColor, 4);
                }
            }
        }

        private void DrawHSLights()
        {
            // Nothing draws until PostInit has cached the camera.
            if(null == m_topViewCamera)
            {
                return;
            }
            // Deleted lights stay in the layers and are skipped here each frame. The hit tests
            // skip them the same way.
            if(m_SpotAndPointLayer != null)
            {
                List<EmLight> spotLights = m_SpotAndPointLayer.GetLights();
                for (int i = 0; i < spotLights.Count; i++)
                {
                    // The spot/point layer is split by type here. Any other type in it is neither
                    // drawn nor reported.
                    switch (spotLights[i].LightType)
                    {
                        case LightType.Spot:
                        {
                            if(spotLights[i].IsDeleted())
                            continue;
                            DrawSpotLight(spotLights[i]);
                            continue;
                        }
                        case LightType.Point:
                        {
                            if(!spotLights[i].IsDeleted())
                            {
                            DrawPointLight(spotLights[i]);
                            }
                            continue;
                        }
                    }
                }
            }
            // Area lights are drawn after spot and point lights, so they paint over them where
            // they overlap.
            if(m_AreaLightLayer != null)
            {
                List<EmLight> areaLights = m_AreaLightLayer.GetLights();
                for (int i = 0; i < areaLights.Count; i++)
                {
                    if (!areaLights[i].IsDeleted())
                    {
                        DrawAreaLight(areaLights[i]);
                    }
                }
            }
            //绘制灯光组控制点
            if(Sington<SelectionManager>.Instance().Selected0 is ObjectGroup
                && !Sington<SelectionManager>.Instance().HasMultiSelected)
            {
                // The group handle is drawn only for a single selected group. IsHoverGroupHandle
                // uses the same condition when testing clicks.
                DrawGroupHandle(Sington<SelectionManager>.Instance().Selected0 as ObjectGroup);
            }
            // Draws the live selection rectangle and updates the multi-select flag while a
            // rectangle selection is active.
            MultipleOperation();
            // The sun is drawn last so its icon stays on top of the lights.
            if (m_bIsDayTime)
                DrawSunLight();
        }

        /// <summary>
        /// Draws the group's rotation handle as a 10-pixel circle joined to the group position.
        /// During a group handle drag, the circle follows the live HandlePos from Lights2DOperation
        /// instead of the stored handle point.
        /// </summary>
        public void DrawGroupHandle(ObjectGroup group)
        {
            Color color = m_cSelectLightColor;
            // ExtraRenderCamera, when set, overrides the top camera. Drawing then stops unless
            // that camera is the top camera itself, the same check every Draw method makes.
            Camera currentCamera = ExtraRenderCamera == null ? m_topViewCamera : ExtraRenderCamera;
            if (currentCamera != m_topViewCamera)
            {
                return;
            }
            Vector3 postion = group.GetHandle3DPos();
            if(Sington<Lights2DOperation>.Instance().IsGroupHandleOperation)
            {
                GLDraw.DrawCircle2D(Sington<Lights2DOperation>.Instance().HandlePos, 10, color);
                GLDraw.DrawLine2D(Sington<Lights2DOperation>.Instance().HandlePos, currentCamera.WorldToScreenPoint(group.GetPosition()), color);
            }
            else
            {
                GLDraw.DrawCircle2D(currentCamera.WorldToScreenPoint(postion), 10, color);
                GLDraw.DrawLine2D(currentCamera.WorldToScreenPoint(postion), currentCamera.WorldToScreenPoint(group.GetPosition()), color);
            }
        }

        /// <summary>
        /// Fills the area light's quad, outlines its four edges, and draws both diagonals dashed. A
        /// selected light that is neither part of a multi-selection nor a group item also gets a
        /// rotation handle and eight resize handles: four corners and four edge midpoints.
        /// </summary>
        public void DrawAreaLight(EmLight light)
        {
            Color color = new Color();
            color = m_cLightsLineColor;
             //判断灯光是否是选中状态
            if (light.IsSelected)
            {
                color = m_cSelectLightColor;
            }
            Camera currentCamera = ExtraRenderCamera == null ? m_topViewCamera : ExtraRenderCamera;
            //不是在当前摄像机工作状态下就不进行绘画
            if (currentCamera != m_topViewCamera)
            {
                return;
            }
            // The four returned corners are treated as consecutive around the rectangle, as the
            // midpoint handles below also assume.
            Vector3[] area3Dpoints = light.GetAreaLightPoints();
            //增加绘画区域
            Vector2[] points = new Vector2[area3Dpoints.Length];
            // Corners are stored in the order 0,1,3,2. The strip fill then covers the quad as two
            // triangles instead of a crossed shape.
            points[0] = currentCamera.WorldToScreenPoint(area3Dpoints[0]);
            points[1] = currentCamera.WorldToScreenPoint(area3Dpoints[1]);
            points[2] = currentCamera.WorldToScreenPoint(area3Dpoints[3]);
            points[3] = currentCamera.WorldToScreenPoint(area3Dpoints[2]);
            GLDraw.DrawTritrip2D(points, m_cLightsColor);
            // Under this reordering, points[0]–points[2] is corner 0 to 3 and points[1]–points[3]
            // is corner 1 to 2. Together with the next two lines, these draw the perimeter.
            GLDraw.DrawLine2D(points[0], points[2], color);
            GLDraw.DrawLine2D(points[1], points[3], color);
            GLDraw.DrawLine2D(points[2], points[3], color);
            GLDraw.DrawLine2D(points[1], points[0], color);
            // points[1]–points[2] joins corners 1 and 3, and points[3]–points[0] joins corners 2
            // and 0. These are the two diagonals, drawn dashed.
            GLDraw.DrawDashLine2D(points[1], points[2], color, 4);
            GLDraw.DrawDashLine2D(points[3], points[0], color, 4);

            //选中状态的面光控制点
            if (light.IsSelected
                && !Sington<SelectionManager>.Instance().HasMultiSelected&&!ObjectGroupTemplate.IsObjectGroupItem(light))
            {
                // 绘制旋转手柄
                Vector3 handle3DPos = light.GetHandle3DPos();
                // 如果正在操作手柄则跟随移动
                if (Sington<Lights2DOperation>.Instance().IsHandleOperation)
                {
                    GLDraw.DrawCircle2D(Sington<Lights2DOperation>.Instance().HandlePos, 10, color);
                    GLDraw.DrawLine2D(Sington<Lights2DOperation>.Instance().HandlePos, currentCamera.WorldToScreenPoint(light.GetPosition()), color);
                }
                // 如果没有操作手柄则跟随光照位置
                else
                {
                    GLDraw.DrawCircle2D(currentCamera.WorldToScreenPoint(handle3DPos), 10, color);
                    GLDraw.DrawLine2D(currentCamera.WorldToScreenPoint(handle3DPos), currentCamera.WorldToScreenPoint(light.GetPosition()), color);
                }

                // Handle positions use the corners in their natural order, and slots 4–7 hold edge
                // midpoints. IsHoveAreaLightCtrlPoint builds the same eight points, so a handle
                // index means the same thing in both places.
                Vector2[] pointsTemp = new Vector2[area3Dpoints.Length * 2];
                pointsTemp[0] = currentCamera.WorldToScreenPoint(area3Dpoints[0]);
                pointsTemp[1] = currentCamera.WorldToScreenPoint(area3Dpoints[1]);
                pointsTemp[2] = currentCamera.WorldToScreenPoint(area3Dpoints[2]);
                pointsTemp[3] = currentCamera.WorldToScreenPoint(area3Dpoints[3]);

                // Example: with corner 0 at (100,100) and corner 1 at (200,100), handle 4 sits at
                // (150,100).
                pointsTemp[4] = (pointsTemp[0] + pointsTemp[1]) * 0.5f;
                pointsTemp[5] = (pointsTemp[1] + pointsTemp[2]) * 0.5f;
                pointsTemp[6] = (pointsTemp[2] + pointsTemp[3]) * 0.5f;
                pointsTemp[7] = (pointsTemp[3] + pointsTemp[0]) * 0.5f;
                // Each point becomes a 14-pixel square. The loop outlines each square and fills it
                // in cyan using the same 0,1,3,2 strip order.
                List<List<Vector3>> liPoints = GetLightCtrlPoints(pointsTemp);
                for (int i = 0; i < liPoints.Count; i++)
                {
                    for (int j = 0; j < liPoints[i].Count; j++)
                    {
                        GLDraw.DrawLine2D(liPoints[i][j], liPoints[i][(j + 1) % liPoints[i].Count], color);         //内框
                    }
                    //绘制控制点
                    GLDraw.DrawTritrip2D(new Vector2[] { liPoints[i][0], liPoints[i][1], liPoints[i][3], liPoints[i][2] }, m_cLightCtrlColor);
                }
            }
        }

        /// <summary>
        /// Draws the spot light's footprint as a filled disc with a coloured outline and a 5-pixel
        /// centre dot. A selected spot light that is neither part of a multi-selection nor a group
        /// item also gets a rotation handle that follows HandlePos during a handle drag.
        /// </summary>
        public void DrawSpotLight(EmLight light)
        {
            Camera currentCamera = ExtraRenderCamera == null ? m_topViewCamera : ExtraRenderCamera;
            //不是在当前摄像机工作状态下就不进行绘画
            if (currentCamera != m_topViewCamera)
            {
                return;
            }
            // The screen radius is the pixel distance from the projected light position to the
            // projected radius point. Example: light at (200,200) and radius point at (260,280)
            // gives a radius of 100.
            var lightPostion = currentCamera.WorldToScreenPoint(light.GetPosition());
            var handlePostion = currentCamera.WorldToScreenPoint(light.GetHandle3DPos());
            var lightRadius = currentCamera.WorldToScreenPoint(light.GetSpotLightRadius());
            // Colour is chosen here for any selected light. The branch below assigns the same blue
            // again and adds the handle.
            Color color = light.IsSelected ? m_cSelectLightColor : m_cLightsLineColor;
            //聚光灯照亮范围
            var radius = (lightRadius - lightPostion).magnitude;
            //判断是否为选中状态
            if (light.IsSelected
                && !Sington<SelectionManager>.Instance().HasMultiSelected&&!ObjectGroupTemplate.IsObjectGroupItem(light))
            {
                color = m_cSelectLightColor;
                // 绘制旋转手柄
                //如果正在操作手柄则跟随移动
                if (Sington<Lights2DOperation>.Instance().IsHandleOperation)
                {
                    GLDraw.DrawCircle2D(Sington<Lights2DOperation>.Instance().HandlePos, 10, color);
                    GLDraw.DrawLine2D(Sington<Lights2DOperation>.Instance().HandlePos, lightPostion, color);
                }
                //如果没有操作手柄则跟随光照位置
                else
                {
                    GLDraw.DrawCircle2D(handlePostion, 10, color);
                    GLDraw.DrawLine2D(handlePostion, lightPostion, color);
                }
            }

            // The fill is drawn before the outline so the outline stays visible.
            GLDraw.DrawRoundFace2D(lightPostion, radius, m_cLightsColor);
            GLDraw.DrawCircle2D(lightPostion, radius, color);
            //绘制光源断面
            GLDraw.DrawRoundFace2D(lightPostion, 5, m_cLightsLineColor);
        }

        /// <summary>
        /// Draws a point light as a filled disc with an outline and a cross through its centre,
        /// sized by the projected radius point in the same way as DrawSpotLight. Point lights have
        /// no rotation handle.
        /// </summary>
        public void DrawPointLight(EmLight light)
        {
            Camera currentCamera = ExtraRenderCamera == null ? m_topViewCamera : ExtraRenderCamera;
            //不是在当前摄像机工作状态下就不进行绘画
            if (currentCamera != m_topViewCamera)
            {
                return;
            }
            //点光
            var lightPostion = currentCamera.WorldToScreenPoint(light.GetPosition());
            var lightRadius = currentCamera.WorldToScreenPoint(light.GetPointLightRadius());
            Color color = m_cLightsLineColor;
            //点光的照亮范围
            var radius = (lightRadius - lightPostion).magnitude;
            if (light.IsSelected)
            {
                color = m_cSelectLightColor;
            }
            GLDraw.DrawRoundFace2D(lightPostion, radius, m_cLightsColor);
            GLDraw.DrawCircle2D(lightPostion, radius, color);
            // The cross arms reach the circle exactly, one vertical and one horizontal, each of
            // length twice the radius.
            GLDraw.DrawLine2D(lightPostion - Vector3.up * radius, lightPostion + Vector3.up * radius, color);
            GLDraw.DrawLine2D(lightPostion - Vector3.right * radius, lightPostion + Vector3.right * radius, color);
        }

        /// <summary>
        /// Draws the sun as a 15-pixel circle with eight rays from 18 to 30 pixels out, plus a line
        /// from the floor bound's centre to the sun. During a sun drag, the drawn position comes
        /// from CurrSunPos rather than from the sun's stored position.
        /// </summary>
        private void DrawSunLight()
        {
            Vector3 vSunPos = Vector3.zero;
            if (Sington<Lights2DOperation>.Instance().IsSunOperation)
            {
                vSunPos = Sington<Lights2DOperation>.Instance().CurrSunPos;
            }
            else
            {
                // Casting to Vector2 drops the depth that WorldToScreenPoint returns.
                vSunPos = (Vector2)m_topViewCamera.WorldToScreenPoint(Sington<House>.Instance().UnrealSun.Postion);
            }
            // A sun with intensity exactly zero is drawn in the dusk colour, and any other
            // intensity uses the normal line colour.
            Color color = Sington<House>.Instance().UnrealSun.Intensity == 0 ? m_cSunOffColor : m_cLightsLineColor;
            GLDraw.DrawCircle2D(vSunPos, 15, color);
            Vector2 v2 = vSunPos;
            // The rays start 3 pixels outside the 15-pixel circle, so they never touch it.
            float offset = 18;
            float length = 30;
            GLDraw.DrawLine2D(v2 + Vector2.up * offset, v2 + Vector2.up * length, color);
            GLDraw.DrawLine2D(v2 + Vector2.down * offset, v2 + Vector2.down * length, color);
            GLDraw.DrawLine2D(v2 + Vector2.left * offset, v2 + Vector2.left * length, color);
            GLDraw.DrawLine2D(v2 + Vector2.right * offset, v2 + Vector2.right * length, color);
            // The diagonals are normalised so they use the same 18 to 30 pixel span as the
            // straight rays. Without normalising, (1,1) would stretch them by about 1.41.
            Vector2 upLeft = (Vector2.up + Vector2.left).normalized;
            Vector2 upRight = (Vector2.up + Vector2.right).normalized;
            Vector2 downLeft = (Vector2.down + Vector2.left).normalized;
            Vector2 downRight = (Vector2.down + Vector2.right).normalized;
            GLDraw.DrawLine2D(v2 + upLeft * offset, v2 + upLeft * length, color);
            GLDraw.DrawLine2D(v2 + upRight * offset, v2 + upRight * length, color);
            GLDraw.DrawLine2D(v2 + downLeft * offset, v2 + downLeft * length, color);
            GLDraw.DrawLine2D(v2 + downRight * offset, v2 + downRight * length, color);

            // The floor bound's centre is the same pivot passed to BeginSunOperation.
            var bound = Sington<House>.Instance().GetCurrentFloor().GetBound();
            GLDraw.DrawLine2D(m_topViewCamera.WorldToScreenPoint(CGMath.Vector2ToVector3(bound.center)), vSunPos, color);
        }

        /// <summary>
        /// 将位置从米转像素坐标
        /// </summary>
        /// <param name="ptInOpLayer"></param>
        /// <returns></returns>
        private Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            // Converts model-space metres to pixels: flip Y, scale by pixels per metre, then add
            // the pixel origin. Example: 50 px/m, origin (400,300) and point (2,1) give (100,-50)
            // + (400,300) = (500,250).
            LightsEditTopViewModel topModel = m_Model.Cast<LightsEditTopViewModel>();
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer *= topModel.GetPixelPerMeter();
            return ptInOpLayer + topModel.GetPixelOrigin();
        }

        /// <summary>
        /// 将位置从像素转换为米
        /// </summary>
        /// <param name="ptInScreen"></param>
        /// <returns></returns>
        private Vector2 ScreenToMeter(Vector2 ptInScreen)
        {
            // Exact inverse of MeterToScreen. (500,250) minus (400,300) gives (100,-50); flipped
            // that is (100,50), and dividing by 50 gives (2,1).
            LightsEditTopViewModel topModel = m_Model.Cast<LightsEditTopViewModel>();
            Vector2 ptInOpLayer = ptInScreen - topModel.GetPixelOrigin();
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer /= topModel.GetPixelPerMeter();
            return ptInOpLayer;
        }

        /// <summary>
        /// Returns the first non-deleted area light whose projected quad contains vPos, or whose
        /// edge strip from IsHoverLineFromLight does. Iteration runs from the end of the layer, so
        /// the last-added light wins where lights overlap.
        /// </summary>
        private bool IsHoverAreaLight(Vector2 vPos,out EmLight light)
        {
            light = null;
            if(null==m_topViewCamera || m_AreaLightLayer == null)
            {
                return false;
            }
            List<EmLight> areaLights = m_AreaLightLayer.GetLights();
            // Walking backwards gives priority to lights added later.
            for (int i = areaLights.Count - 1; i >= 0; i--)
            {
                EmLight areaLight = areaLights[i];
                if (areaLight.LightType == LightType.Area && !areaLight.IsDeleted())
                {
                    // Unlike DrawAreaLight, the corners keep their natural order here, because the
                    // scanline polygon test needs them in perimeter order.
                    Vector3[] area3Dpoints = areaLight.GetAreaLightPoints();
                    Vector2[] points = new Vector2[area3Dpoints.Length];
                    points[0] = m_topViewCamera.WorldToScreenPoint(area3Dpoints[0]);
                    points[1] = m_topViewCamera.WorldToScreenPoint(area3Dpoints[1]);
                    points[2] = m_topViewCamera.WorldToScreenPoint(area3Dpoints[2]);
                    points[3] = m_topViewCamera.WorldToScreenPoint(area3Dpoints[3]);

                    if (CGMath.IsPointInPolygonByScanline(vPos, new List<Vector2>(points)))
                    {
                        light = areaLight;
                        return true;
                    }
                    if (IsHoverLineFromLight(light, new List<Vector2>(points), vPos))
                    {
                        light = areaLight;
                        return true;
                    }
                }

            }
            return false;
        }
        
        /// <summary>
        /// Tests only the currently selected light, and only if it is an area light. The eight
        /// handle squares are built as in DrawAreaLight. On a hit, index is the handle number (0–3
        /// corners, 4–7 edge midpoints) and point is that handle's screen position.
        /// </summary>
        private bool IsHoveAreaLightCtrlPoint(Vector2 vPos,out EmLight light,out int index, out Vector3 point)
        {
            light = null;
            index = -1;
            point = Vector3.zero;
            // With no selected light the method falls through to false, with light left null and
            // index left at -1.
            EmLight currentSelectedLight = Sington<LightsEditOperation>.Instance().SelectedLight;
            if (currentSelectedLight != null)
            {
                if(currentSelectedLight.GetLightType() != LightType.Area)
                {
                    return false;
                }
                light = currentSelectedLight;
                Vector3[] area3Dpoints = light.GetAreaLightPoints();

                //增加绘画区域
                Vector2[] points = new Vector2[area3Dpoints.Length*2];
                // The midpoints in slots 4–7 match the drawn handle positions, so a click on any
                // drawn cyan square hits.
                points[0] = m_topViewCamera.WorldToScreenPoint(area3Dpoints[0]);
                points[1] = m_topViewCamera.WorldToScreenPoint(area3Dpoints[1]);
                points[2] = m_topViewCamera.WorldToScreenPoint(area3Dpoints[2]);
                points[3] = m_topViewCamera.WorldToScreenPoint(area3Dpoints[3]);
                points[4] = (points[0] + points[1]) * 0.5f;
                points[5] = (points[1] + points[2]) * 0.5f;
                points[6] = (points[2] + points[3]) * 0.5f;
                points[7] = (points[3] + points[0]) * 0.5f;
                // Each square is 14 pixels wide. Example: a corner at (100,200) hits for clicks
                // inside (93..107, 193..207).
                List<List<Vector3>> liPoints = GetLightCtrlPoints(points);
                for (int i = 0; i < liPoints.Count; i++)
                {
                    List<Vector2> point2ds = new List<Vector2>();
                    for (int j = 0; j < liPoints[i].Count; j++)
                    {
                        point2ds.Add(liPoints[i][j]);
                    }
                    if (CGMath.IsPointInPolygonByScanline(vPos, point2ds))
                    {
                        index = i;
                        // The returned point is the screen-space handle centre, which becomes the
                        // drag's starting reference.
                        point = points[i];
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the topmost non-deleted spot light whose projected footprint polygon, taken from
        /// its first four points, contains vPos. Later lights in the layer take priority.
        /// </summary>
        private bool IsHoverSpotLight(Vector2 vPos, out EmLight light)
        {
            light = null;
            if (null == m_topViewCamera || m_SpotAndPointLayer == null)
            {
                return false;
            }
            List<EmLight> spotLights = m_SpotAndPointLayer.GetLights();
            for (int i = spotLights.Count - 1; i >= 0; i--)
            {
                EmLight spotLight = spotLights[i];
                if (spotLight.LightType == LightType.Spot && !spotLight.IsDeleted())
                {
                    // Point lights also take their hit shape from GetSpotLightArea3DPoints (see
                    // IsHoverPointLight), so both types are hit-tested against a four-point quad
                    // and not against the circle drawn for them.
                    List<Vector3> listPoint3D = spotLight.GetSpotLightArea3DPoints();
                    Vector2[] lightAreaPoint = new Vector2[listPoint3D.Count];
                    lightAreaPoint[0] = m_topViewCamera.WorldToScreenPoint(listPoint3D[0]);
                    lightAreaPoint[1] = m_topViewCamera.WorldToScreenPoint(listPoint3D[1]);
                    lightAreaPoint[2] = m_topViewCamera.WorldToScreenPoint(listPoint3D[2]);
                    lightAreaPoint[3] = m_topViewCamera.WorldToScreenPoint(listPoint3D[3]);
                    if (CGMath.IsPointInPolygonByScanline(vPos, new List<Vector2>(lightAreaPoint)))
                    {
                        light = spotLight;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same as IsHoverSpotLight but filtered to point lights. Spot lights are tested first in
        /// every caller, so a spot light wins where it overlaps a point light.
        /// </summary>
        private bool IsHoverPointLight(Vector2 vPos, out EmLight light)
        {
            light = null;
            if (null == m_topViewCamera || m_SpotAndPointLayer == null)
            {
                return false;
            }
            List<EmLight> spotLights = m_SpotAndPointLayer.GetLights();
            for (int i = spotLights.Count - 1; i >= 0; i--)
            {
                EmLight spotLight = spotLights[i];
                if (spotLight.LightType == LightType.Point && !spotLight.IsDeleted())
                {
                    List<Vector3> listPoint3D = spotLight.GetSpotLightArea3DPoints();
                    Vector2[] lightAreaPoint = new Vector2[listPoint3D.Count];
                    lightAreaPoint[0] = m_topViewCamera.WorldToScreenPoint(listPoint3D[0]);
                    lightAreaPoint[1] = m_topViewCamera.WorldToScreenPoint(listPoint3D[1]);
                    lightAreaPoint[2] = m_topViewCamera.WorldToScreenPoint(listPoint3D[2]);
                    lightAreaPoint[3] = m_topViewCamera.WorldToScreenPoint(listPoint3D[3]);
                    if (CGMath.IsPointInPolygonByScanline(vPos, new List<Vector2>(lightAreaPoint)))
                    {
                        light = spotLight;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reports a hit when the point lies inside a strip built around any edge of the closed
        /// polygon. The last edge wraps from the final vertex back to the first.
        /// </summary>
        private bool IsHoverLineFromLight(EmLight light, List<Vector2> listVect2, Vector2 point)
        {
            int count = listVect2.Count;
            for (int i = 0; i < count; i++)
            {
                // This index wraps, so with four vertices the edges are 0–1, 1–2, 2–3 and 3–0.
                int motherFucker = (i + 1) % count;
                Vector2 start = listVect2[i];
                Vector2 end = listVect2[motherFucker];

                //获取以start和end为边，但是平行移动的线，从而得到一个矩形区域
                List<Vector2> rect = GetExtensionPoinsFromNormal(start, end);
                if (CGMath.IsPointInPolygonByScanline(point, rect))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns the segment into a four-corner strip by offsetting both endpoints 5 times the
        /// CGMath.VectorNormal vector to each side. Corner order start+, end+, end-, start- keeps
        /// the polygon in perimeter order for the scanline test.
        /// </summary>
        private List<Vector2> GetExtensionPoinsFromNormal(Vector2 start, Vector2 end)
        {
            List<Vector2> listRect = new List<Vector2>();
            Vector2 normal = CGMath.VectorNormal(start - end);
            listRect.Add(start + normal * 5);
            listRect.Add(end + normal * 5);
            listRect.Add(end - normal * 5);
            listRect.Add(start - normal * 5);

            return listRect;
        }

        /// <summary>
        /// Hit-tests the 40-pixel square around the sun's projected position that GetSunVect2List
        /// builds.
        /// </summary>
        private bool IsHoverSunLight(Vector2 vPos)
        {
            if (null == m_topViewCamera)
            {
                return false;
            }

            var vector2s = GetSunVect2List();
            if (CGMath.IsPointInPolygonByScanline(vPos, vector2s))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否移动到灯光控制点
        /// </summary>
        /// <param name="vPos"></param>
        /// <returns></returns>
        private bool IsHoverLightHandle(Vector2 vPos)
        {
            //获取当前选择的灯光
            EmLight selectedLight = Sington<LightsEditOperation>.Instance().SelectedLight;
            // Requires both the camera and a selected light. Otherwise no handle exists to test.
            if (null == m_topViewCamera
                || selectedLight == null)
            {
                return false;
            }
            // The handle's extent comes from the light itself. The Quad2D built from it is centred
            // on the projected handle point.
            List<Vector2> listVec = selectedLight.GetHandleSize();
            Quad2D ctrl = new Quad2D(m_topViewCamera.WorldToScreenPoint(selectedLight.GetHandle3DPos()),
                                     listVec[0],listVec[1], listVec[2], listVec[3]);
            if (CGMath.IsPointInPolygonByScanline(vPos, ctrl.GetVertices()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same test as IsHoverLightHandle, for the handle of the selected ObjectGroup. A light or
        /// any non-group selection returns false.
        /// </summary>
        private bool IsHoverGroupHandle(Vector2 vPos)
        {
            //获取当前选择的灯光组
            ObjectGroup currentSelected = Sington<SelectionManager>.Instance().Selected0 as ObjectGroup;
            if (null == m_topViewCamera
                || currentSelected == null)
            {
                return false;
            }
            //硬编码控制点的大小
            Vector2 one = new Vector2(0, 20);
            // These offsets are the same ±20 values GetSunVect2List uses for the sun's hit square.
            Vector2 two = new Vector2(0, -20);
            Vector2 three = new Vector2(-20, 0);
            Vector2 four = new Vector2(20, 0);
            List<Vector2> listVec = new List<Vector2> { one, two, three, four };
            
            // The hit test follows the stored handle point, not the HandlePos drawn during a drag.
            // This matters only when a press starts, so a drag in progress is unaffected.
            Quad2D ctrl = new Quad2D(m_topViewCamera.WorldToScreenPoint(currentSelected.GetHandle3DPos()),
                                     listVec[0], listVec[1], listVec[2], listVec[3]);
            if (CGMath.IsPointInPolygonByScanline(vPos, ctrl.GetVertices()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A linear search by reference. Lights in the fixed layer are skipped when OnLButtonDown
        /// selects.
        /// </summary>
        public bool IsInFixedLayer(EmLight light)
        {
            if (m_FixedLayer != null)
            {
                List<EmLight> lightsLayers = m_FixedLayer.GetLights();
                for (int i = 0; i < lightsLayers.Count; i++)
                {
                    if (light == lightsLayers[i])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when there is no camera. IsHoverSunLight checks the camera before calling,
        /// so it never receives that null.
        /// </summary>
        List<Vector2> GetSunVect2List()
        {
            if (null == m_topViewCamera)
            {
                return null;
            }

            // WorldToScreenPoint's depth is dropped by the Vector2 assignment.
            Vector2 sunPos = m_topViewCamera.WorldToScreenPoint(Sington<House>.Instance().UnrealSun.Postion);
            Vector2 one = new Vector2(0, 20);
            Vector2 two = new Vector2(0, -20);
            Vector2 three = new Vector2(-20, 0);
            Vector2 four = new Vector2(20, 0);

            // Corners in perimeter order: bottom-left, top-left, top-right, bottom-right. Example:
            // sun at (300,400) gives the square 280..320 by 380..420.
            return new List<Vector2> { sunPos + two + three, sunPos + one + three, sunPos + one + four, sunPos + two + four };
        }


        /// <summary>
        /// Collects the area lights of all non-deleted groups. Every child is treated as an EmLight
        /// and read without a null check.
        /// </summary>
        private List<EmLight> GetAreaLightsInObjectGroup(List<ObjectGroup> lstObjGroup)
        {
            var areaLightList = new List<EmLight>();
            for (int i = 0; i < lstObjGroup.Count; i++)
            {
                //逻辑层已删除的灯光组及灯光均不显示
                if (!lstObjGroup[i].IsDeleted())
                {
                    var groupChildren = lstObjGroup[i].Children;
                    for (int j = 0; j < groupChildren.Count; j++)
                    {
                        // The `as` cast is used directly, so a non-light child would fail on the
                        // next line.
                        EmLight light = groupChildren[j] as EmLight;
                        if (light.GetLightType() == LightType.Area)
                        {
                            areaLightList.Add(light);
                        }
                    }
                }
            }
            return areaLightList;
        }


        /// <summary>
        /// Same walk as GetAreaLightsInObjectGroup, keeping only spot lights.
        /// </summary>
        private List<EmLight> GetSpotLightsInObjectGroup(List<ObjectGroup> lstObjGroup)
        {
            var spotLightList = new List<EmLight>();
            for (int i = 0; i < lstObjGroup.Count; i++)
            {
                //逻辑层已删除的灯光组及灯光均不显示
                if (!lstObjGroup[i].IsDeleted())
                {
                    var groupChildren = lstObjGroup[i].Children;
                    for (int j = 0; j < groupChildren.Count; j++)
                    {
                        EmLight light = groupChildren[j] as EmLight;
                        if (light.GetLightType() == LightType.Spot)
                        {
                            spotLightList.Add(light);
                        }
                    }
                }
            }
            return spotLightList;
        }

        /// <summary>
        /// Same walk again, keeping only point lights.
        /// </summary>
        private List<EmLight> GetPointLightsInObjectGroup(List<ObjectGroup> lstObjGroup)
        {
            var pointLightList = new List<EmLight>();
            for (int i = 0; i < lstObjGroup.Count; i++)
            {
                //逻辑层已删除的灯光组及灯光均不显示
                if (!lstObjGroup[i].IsDeleted())
                {
                    var groupChildren = lstObjGroup[i].Children;
                    for (int j = 0; j < groupChildren.Count; j++)
                    {
                        EmLight light = groupChildren[j] as EmLight;
                        if (light.GetLightType() == LightType.Point)
                        {
                            pointLightList.Add(light);
                        }
                    }
                }
            }
            return pointLightList;
        }

        /// <summary>
        /// Wraps each screen point in a square 14 pixels wide (7 each side). Corners come in
        /// perimeter order: bottom-left, top-left, top-right, bottom-right. Callers fill a square
        /// with the strip order 0,1,3,2.
        /// </summary>
        private List<List<Vector3>> GetLightCtrlPoints(Vector2[] lightPoint)
        {
            float width = 7;
            List<List<Vector3>> listLightCtrPoints = new List<List<Vector3>>();
            for (int i = 0; i < lightPoint.Length; i++)
            {
                //控制起始位置大小
                Vector2 pointCtrl = lightPoint[i];
                List<Vector3> listPointTemp = new List<Vector3>();
                Vector2 offsetX = Vector2.right * width;
                Vector2 offsetY = Vector2.up * width;

                // Example: point (50,50) gives (43,43), (43,57), (57,57), (57,43).
                listPointTemp.Add(pointCtrl - offsetX - offsetY);
                listPointTemp.Add(pointCtrl - offsetX + offsetY);
                listPointTemp.Add(pointCtrl + offsetX + offsetY);
                listPointTemp.Add(pointCtrl + offsetX - offsetY);
                listLightCtrPoints.Add(listPointTemp);
            }
            return listLightCtrPoints;
        }

        /// <summary>
        /// Computes the screen-space bounding rectangle of the given lights. Area lights contribute
        /// their four projected corners; point and spot lights contribute the four axis-extreme
        /// points of their projected circle. Entries are cast to EmLight, and other light types add
        /// nothing.
        /// </summary>
        private Rect GetHSLight2DBounds(List<Object3D> lstLight)
        {
            List<Vector3> rectPoints = new List<Vector3>();
            for (int i = 0; i < lstLight.Count; i++)
            {
                EmLight light = lstLight[i] as EmLight;
                switch (light.GetLightType())
                {
                    case LightType.Area:
                        {
                            Vector3[] area3Dpoints = light.GetAreaLightPoints();
                            for (int j = 0; j < area3Dpoints.Length; j++)
                            {
                                rectPoints.Add(m_topViewCamera.WorldToScreenPoint(area3Dpoints[j]));
                            }
                            break;
                        }
                    case LightType.Point:
                        {
                            Vector3 postion = m_topViewCamera.WorldToScreenPoint(light.GetPosition());
                            var lightRadius = m_topViewCamera.WorldToScreenPoint(light.GetPointLightRadius());
                            var radius = (lightRadius - postion).magnitude;
                            // Example: centre (200,200) with radius 50 adds (250,200), (150,200),
                            // (200,250) and (200,150).
                            rectPoints.Add(postion + new Vector3(1, 0, 0) * radius);
                            rectPoints.Add(postion + new Vector3(-1, 0, 0) * radius);
                            rectPoints.Add(postion + new Vector3(0, 1, 0) * radius);
                            rectPoints.Add(postion + new Vector3(0, -1, 0) * radius);
                            break;
                        }
                    case LightType.Spot:
                        {
                            Vector3 postion = m_topViewCamera.WorldToScreenPoint(light.GetPosition());
                            var lightRadius = m_topViewCamera.WorldToScreenPoint(light.GetSpotLightRadius());
                            var radius = (lightRadius - postion).magnitude;
                            rectPoints.Add(postion + new Vector3(1, 0, 0) * radius);
                            rectPoints.Add(postion + new Vector3(-1, 0, 0) * radius);
                            rectPoints.Add(postion + new Vector3(0, 1, 0) * radius);
                            rectPoints.Add(postion + new Vector3(0, -1, 0) * radius);
                            break;
                        }
                }
            }
            return GetRect(rectPoints);
        }

        /// <summary>
        /// A min/max scan over X and Y; Z is ignored. An empty list leaves min at 100000000 and max
        /// at -100000000, which gives an inverted rectangle.
        /// </summary>
        public Rect GetRect(List<Vector3> rectPoints)
        {
            Rect rectTemp = new Rect();
            // Seeding min with a large value and max with its negation lets the first point
            // replace both.
            Vector2 min = new Vector2(100000000, 100000000);
            Vector2 max = -min;
            for (int i = 0; i < rectPoints.Count; i++)
            {
                min.x = Mathf.Min(min.x, rectPoints[i].x);
                min.y = Mathf.Min(min.y, rectPoints[i].y);

                max.x = Mathf.Max(max.x, rectPoints[i].x);
                max.y = Mathf.Max(max.y, rectPoints[i].y);
            }
            // min is set before max, so the resulting Rect spans exactly from the computed min to
            // the computed max.
            rectTemp.min = min;
            rectTemp.max = max;
            return rectTemp;
        }


        #endregion

        #region LihgtEdit Action

        /// <summary>
        /// Begins a move action for a light, a selection list or a group. A null target skips it,
        /// and the matching OnMoveUp skips its End too.
        /// </summary>
        private void OnMoveDown(object light)
        {
            if (light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Begin<Obj3DMoveAction>(light);
            }
        }

        /// <summary>
        /// Ends whatever action is open on the AMT_Light2D manager, with
        /// LightsEditView.UpdateRedoUndo as the callback. The argument only guards against null.
        /// </summary>
        private void OnMoveUp(object light)
        {
            if (light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).End(Sington<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }

        /// <summary>
        /// Opens the drag action used for area-light handle resizing, paired with OnDragMoveUp.
        /// </summary>
        private void OnDragMoveDown(object light)
        {
            if(light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Begin<HsLightsDragMoveAction>(light);
            }
        }
        /// <summary>
        /// Closes the resize action. The argument is the current selection list, not the light that
        /// was dragged.
        /// </summary>
        private void OnDragMoveUp(object light)
        {
            if(light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).End(Sington<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }

        /// <summary>
        /// Opens a rotate action for a single light, paired with OnRotateUp.
        /// </summary>
        private void OnRotateDown(EmLight light)
        {
            if(light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Begin<Obj3DRotateAction>(light);
            }
        }

        /// <summary>
        /// Ends the rotate action with the usual undo/redo refresh callback.
        /// </summary>
        private void OnRotateUp(EmLight light)
        {
            if(light != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).End(Sington<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }

        /// <summary>
        /// Opens the sun's own move action type.
        /// </summary>
        private void OnMoveDownSun(UnrealSun sun)
        {
            if (sun != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Begin<UnrealSunMoveAction>(sun);
            }
        }

        /// <summary>
        /// Overload picked when the argument is statically an UnrealSun. It ends the action the
        /// same way as the object overload.
        /// </summary>
        private void OnMoveUp(UnrealSun sun)
        {
            if (sun != null)
            {
                ActionManager.Get(ActionType.AMT_Light2D).End(Sington<UIController>.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }

        #endregion

        /// <summary>
        /// Runs every frame during a rectangle selection. It draws the live rectangle and asks
        /// Lights2DOperation which lights fall inside it. MultiSelect is true only while two or
        /// more lights are inside; one or zero clears it.
        /// </summary>
        private void MultipleOperation()
        {
            if (Sington<Lights2DOperation>.Instance().IsRectSelect)
            {
                // The rectangle spans from the press point saved in OnLButtonDown to the current
                // mouse position, so it follows the cursor without mouse-move events.
                Rect rcGie = Sington<Lights2DOperation>.Instance().GetRectData(m_vClick, Input.mousePosition);
                // Filled with the selection blue at alpha 50.
                GLDraw.DrawTritrip2D(Sington<Lights2DOperation>.Instance().GetRectPoints(rcGie), new Color32(6, 152, 255, 50));
                List<EmLight> saveLights;
                //筛选框选出来的灯光
                Sington<Lights2DOperation>.Instance().MultipleSelectOperation(rcGie, out saveLights);
                // Example: a rectangle covering three lights sets MultiSelect true; shrinking it
                // until only one light remains resets it.
                if (saveLights.Count >= 2)
                {
                    Sington<LightsEditOperation>.Instance().MultiSelect = true;
                    return;
                }
                else
                {
                    Sington<LightsEditOperation>.Instance().MultiSelect = false;
                }
            }
        }
        /// <summary>
        /// Draws a frame with eight handles around the screen bounds of the selected lights. It
        /// needs more than one selection and m_bIsDrawRect set, the flag set when a rectangle
        /// selection or multi-drag ends.
        /// </summary>
        private void DrawRectCtrlPoint()
        {
            //绘制控制点
            List<Object3D> selectedLights = Sington<SelectionManager>.Instance().Selected;
            if (selectedLights.Count > 1 && m_bIsDrawRect)
            {
                Rect rcTopPane = GetHSLight2DBounds(selectedLights);
                Vector2[] ctrlPoints = new Vector2[8];
                // Half extents of the bounds. Example: centre (300,200) and size (100,60) give
                // offsets of 50 and 30.
                Vector2 offsetX = Vector2.right * rcTopPane.size.x * 0.5f;
                Vector2 offsetY = Vector2.up * rcTopPane.size.y * 0.5f;
                // With the example, the corners are (250,170), (250,230), (350,230) and (350,170):
                // bottom-left, top-left, top-right, bottom-right.
                ctrlPoints[0] = rcTopPane.center - offsetX - offsetY;
                ctrlPoints[1] = rcTopPane.center - offsetX + offsetY;
                ctrlPoints[2] = rcTopPane.center + offsetX + offsetY;
                ctrlPoints[3] = rcTopPane.center + offsetX - offsetY;

                // Edge midpoints in slots 4–7 are left, top, right and bottom; in the example,
                // (250,200), (300,230), (350,200) and (300,170).
                ctrlPoints[4] = rcTopPane.center - offsetX;
                ctrlPoints[5] = rcTopPane.center + offsetY;
                ctrlPoints[6] = rcTopPane.center + offsetX;
                ctrlPoints[7] = rcTopPane.center - offsetY;

                //控制点列表
                List<List<Vector3>> liPoints = GetLightCtrlPoints(ctrlPoints);

                // Each handle square is outlined and then filled in cyan, the same way
                // DrawAreaLight draws its handles.
                for (int i = 0; i < liPoints.Count; i++)
                {
                    for (int j = 0; j < liPoints[i].Count; j++)
                    {
                        int nextPoint = (j + 1) % (liPoints[i].Count);
                        GLDraw.DrawLine2D(liPoints[i][j], liPoints[i][nextPoint], m_cLightCtrlColor);
                    }
                    GLDraw.DrawTritrip2D(new Vector2[] { liPoints[i][0], liPoints[i][1], liPoints[i][3], liPoints[i][2] }, m_cLightCtrlColor);
                }

                // Only the four corners are joined, so the frame traces the bounding rectangle.
                for (int i = 0; i < 4; i++)
                {
                    int newCount = (i + 1) % (4);
                    GLDraw.DrawLine2D(ctrlPoints[i], ctrlPoints[newCount], m_cLightCtrlColor);
                }
            }
        }
    }
}
