/*
 * Handles mouse and keyboard input for the cupboard editing scenes. Each mouse-button and
 * mouse-move handler first offers the event to the OperationManager's current operation. Left
 * press and move then go to the shared Axis3D gizmo, and only after that does the code ray-cast
 * the scene and update the SelectionManager. A left press on a cupboard item starts a GroupMode3D
 * or CupboardMode3D operation through OperateMgr.Goto, and a button release that the operation
 * handles ends it with Goto(null). m_CanvasViewFlag remembers which right-side menu is open, so
 * RightMenuSwitch can hide it before recording the next one. The derived CupboardEditState shows
 * the cupboard panels on Enter, hides them and clears the cupboard undo history on Exit, and opens
 * the type panel when a group is clicked.
 */
using UnityEngine;
using PritaDex;
using MinoLix.Tool;
using MinoLix.CupboardTool;
using MinoLix.Actions;
using MinoLix.StatMgr;
using MinoLix.UIMgr;
using MinoLix.CameraMgr;
using MinoLix.OM;

using MinoLix.Game.RightMenu;
using MinoLix.Game.Main;
using MinoLix.Main;
using MinoLix.MainBar;
using OBBIntersectionCheck;
using MinoLix.AutoSaveMgr;
using MinoLix.Actions;
using MinoLix.Game.HouseManager;
using MinoLix.SidePanel;
using PritaDexWrapper;
using MinoLix.HUD;


namespace MinoLix.Game.States
{
    /// <summary>
    /// 橱柜操作场景的状态基类.
    /// </summary>
    public class CupboardBaseState : BaseState
    {
        /// <summary>
        /// 相机移动定义
        /// </summary>
        protected bool m_bMovingCamera = false;
        /// <summary>
        /// Screen position of the last accepted middle-button press, stored by OnMButtonDown.
        /// </summary>
        protected Vector2 m_vMidPos = Vector2.zero;
        protected Vector2 m_vLeftPos = Vector2.zero;
        /// <summary>
        /// Screen position of the last accepted right-button press, stored by OnRButtonDown.
        /// </summary>
        protected Vector2 m_vRightPos = Vector2.zero;
        protected bool m_bMidButtonDown = false;
        /// <summary>
        /// OnMouseScroll and OnKeyHold read this flag: while it is true and something is selected,
        /// they swallow scroll and held-key events.
        /// </summary>
        protected bool m_bLeftButtonDown = false;
        protected bool m_bRightButtonDown = false;

        /// <summary>
        /// 移动菜单定义
        /// </summary>
        protected Object3D m_objMoving = null;
        protected bool m_bRotate = false;
        protected bool m_bLeftCtrlIsHold = false;
        protected bool m_bIsMultipleChoice = false;
        protected Object3D m_CtrlObj = null;
        /// <summary>
        /// Set by ShowRightMenu in the base class to the object that was released on; the
        /// CupboardEditState override does not set it.
        /// </summary>
        protected Object3D m_CurrentSelect = null;
        /// <summary>
        /// Each state instance owns its own manager, which holds the current 3D operation. Goto
        /// switches the operation, and Goto(null) ends it.
        /// </summary>
        OperationManager m_OperateMgr;
        protected OperationManager OperateMgr
        {
            get {return m_OperateMgr;}
            set { m_OperateMgr = value; }
        }
        /// <summary>
        /// Filled by OnRButtonDown and compared in OnRButtonUp with m_RUpHit, to tell whether the
        /// right button was pressed and released over the same object.
        /// </summary>
        protected HitResult m_RDownHit;
        protected HitResult m_RUpHit;

        public CupboardBaseState()
        {
            // The constructor creates the manager, so it exists before Enter. Tick, OnRender and
            // every mouse handler use it without a null check.
            OperateMgr = new OperationManager(this);
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            // The waiting-view push here is matched by the pop at the end of Enter, so the waiting
            // view covers the possible house rebuild.
            Sington<WaitingViewMgr>.Instance().PushWaitingStack();
            Sington<UIHelper>.Instance().ShowUserCenterWebView(false);
            Sington<UIController>.Instance().GetView<SystemOperationView>().StateCtrl();

            // Coming back from ThreeDState or SaveState skips the map texture update and the house
            // recreate or ceiling/wall setup. Entering from any other state runs them once.
            if (!(PreState is ThreeDState || PreState is SaveState))
            {
                MainGameLoop.Get().UpdateMapTexture();
                //如果标记为true，则创建户型
                if (Sington<House>.Instance().IsWillRecreate())
                {
                    // When the house is flagged for recreation it is rebuilt. Otherwise the
                    // ceiling is hidden and the outer walls are switched to their transparent
                    // display.
                    Sington<House>.Instance().Create();
                }
                else
                {
                    Sington<House>.Instance().ShowCeiling(false);
                    Sington<House>.Instance().UpdateOuterWallTransparency(true);
                }
                Sington<UIHelper>.Instance().ShowMainBarBackground(false);
            }

            Floor currentFloor = Sington<House>.Instance().GetCurrentFloor();
            if (null != currentFloor)
            {   //打开窗户门、进入别的状态进行过修改
                // Doors or windows on the current floor were changed in another state, so the
                // skirting lines and ceiling lines are marked dirty to be rebuilt.
                if (currentFloor.HasWindoorDirty())
                {   //重新构建踢脚线线和天花顶线
                    Sington<SkirtingLineOperation>.Instance().MarkDirty();
                    Sington<CeilingLineOperation>.Instance().MarkDirty();
                }
            }
            Sington<WaitingViewMgr>.Instance().PopWaitingStack();
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            // Exit hides the gizmo and closes whatever right menu is open, because switching to
            // None opens nothing new.
            Sington<Axis3D>.Instance().HideAxis();
            RightMenuSwitch(View3DFlag.None);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Per-frame order: spawn manager, gizmo, current operation, shadow map refresh, then
            // the drag-assist axis.
            Sington<SpawnManager>.Instance().Tick(deltaTime);
            Sington<Axis3D>.Instance().Tick(deltaTime);
            OperateMgr.Tick(deltaTime);

            // 自动刷新阴影图
            Sington<ShadowManager>.Instance().Tick();
            Sington<MoveObjAxisManager>.Instance().Tick();
        }

        #region 3D对象的选取/移动/旋转

        /// <summary>
        /// Hides the menu or menus tied to the current flag, then records the new flag. Calling it
        /// with the flag already set does nothing. For example, going from CupboardTypeView to None
        /// hides both the type menu and the group edit menu.
        /// </summary>
        public void RightMenuSwitch(View3DFlag vFlag)
        {
            if (m_CanvasViewFlag != vFlag)
            {
                if (m_CanvasViewFlag == View3DFlag.CupboardTypeView)
                {
                    Sington<UIHelper>.Instance().ShowCupboardTypeMenu(false);
                    Sington<UIHelper>.Instance().ShowGroupEditMenu(false);
                }
                else if (m_CanvasViewFlag == View3DFlag.CupboardDetailView)
                {
                    Sington<UIHelper>.Instance().ShowCupboardDetailMenu(false);
                }
                else if (m_CanvasViewFlag == View3DFlag.CupboardExchangeView)
                {
                    Sington<UIHelper>.Instance().ShowCupboardExchangeMenu(false);
                }
                else if (m_CanvasViewFlag == View3DFlag.NewCupboardView)
                {
                    Sington<UIHelper>.Instance().ShowCupboardEditMenu(false);
                }

                m_CanvasViewFlag = vFlag;
            }
        }

        /// <summary>
        /// Set on a left press while several items are selected. OnLButtonUp then keeps that
        /// selection instead of clearing it.
        /// </summary>
        private bool m_bMultiSelect = false;
        /// <summary>
        /// Starts at the enum's zero value until RightMenuSwitch records a flag.
        /// </summary>
        private View3DFlag m_CanvasViewFlag;

        /// <summary>
        /// 鼠标左键按下事件
        /// </summary>
        /// <param name="pos">鼠标的2D屏幕坐标</param>
        /// <returns>事件是否被当前State处理</returns>
        public override bool OnLButtonDown(Vector3 pos)
        {
            // If the active operation consumes the press, nothing else below runs.
            if (OperateMgr.OnLButtonDown(pos))
            {
                return true;
            }

            // Any mouse key state other than PK_LeftMouseButton leaves the press unhandled.
            if (Sington<InputController>.Instance().GetMouseKeyState() != PressedKey.PK_LeftMouseButton)
            {
                return false;
            }
            // Reset on every accepted left press, so a multi-select flag from an earlier click
            // cannot affect this click's release.
            m_bMultiSelect = false;

            //3D对象的辅助移动轴
            if (Sington<Axis3D>.Instance().OnLButtonDown(pos))
            {
                return true;
            }

            Ray ray = Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);
            HitResult hr;
            if (HitCheck.HSRaycast(ray, out hr, HitCheck.DefaultCheckedLayers))
            {
                CupboardItem item = hr.HitObject3D as CupboardItem;
                // An operation starts only when the hit is a CupboardItem and the SelectionManager
                // accepts it as the selection.
                if (item != null && Sington<SelectionManager>.Instance().SelectCupboardItem(item))
                {
                    // In every state except NewCupboardEditState, a press on an item drags its
                    // whole group through GroupMode3D, if it has one. NewCupboardEditState moves
                    // the single item through CupboardMode3D, unless several items are selected.
                    if (!(this is NewCupboardEditState))
                    {
                        Group group = item.BelongGroup;
                        if (group != null)
                        {
                            Sington<UIController>.Instance().GetModel<CupboardEditView, CupboardEditModel>().SetSelectedGroup(group);
                            OperateMgr.Goto(new GroupMode3D(group, ray, hr.HitInfo.point));
                        }
                    }
                    else
                    {
                        if (Sington<SelectionManager>.Instance().HasMultiSelected)
                        {
                            // Returning false with the flag set means the release path will not
                            // clear the multi-selection.
                            m_bMultiSelect = true;
                            return false;
                        }
                        OperateMgr.Goto(new CupboardMode3D(item, ray, hr.HitInfo.point));
                    }
                }
            }
            // Reports the press as unhandled even when an operation was just started.
            return false;
        }

        /// <summary>
        /// 鼠标左键弹起事件
        /// </summary>
        /// <param name="pos">鼠标的2D屏幕坐标</param>
        /// <returns>事件是否被当前State处理</returns>
        public override bool OnLButtonUp(Vector3 pos)
        {
            // When the operation handles the release, it is ended here.
            if (OperateMgr.OnLButtonUp(pos))
            {
                OperateMgr.Goto(null);
                return true;
            }

            //控制，即旋转/移动完成时候，松开鼠标按键
            if (Sington<Axis3D>.Instance().OnLButtonUp(pos))
            {
                return true;
            }

            // With a single selection, releasing over that same object shows its right menu.
            // Releasing anywhere else clears the selection, closes the menu, clears the selected
            // group in the edit model and clears the description input.
            if (Sington<SelectionManager>.Instance().HasSingleSelected)
            {
                Ray ray = Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);
                HitResult hr;
                if (HitCheck.HSRaycast(ray, out hr, HitCheck.DefaultCheckedLayers)
                    && hr.HitObject3D == Sington<SelectionManager>.Instance().Selected0)
                {
                    ShowRightMenu(hr.HitObject3D);
                }
                else
                {
                    Sington<SelectionManager>.Instance().Clear();
                    RightMenuSwitch(View3DFlag.None);
                    ClearModelSelected();
                    ClearDescribe();
                }
            }
            else
            {
                //3D对象的辅助移动轴
                if (Sington<MoveObjAxisManager>.Instance().IsReleaseDragAssistAxis())
                {
                    return true;
                }

                // Skipped when the left press flagged a multi-selection, so that selection
                // survives the release.
                if (m_bMultiSelect == false)
                {
                    Sington<SelectionManager>.Instance().Clear();
                    ClearDescribe();
                    RightMenuSwitch(View3DFlag.None);
                    m_bMultiSelect = false;
                }
            }

            // The gizmo is hidden on every path that reaches here, and the release is then
            // reported as handled.
            Sington<Axis3D>.Instance().HideAxis();
            return true;
        }
        #endregion

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        /// <param name="pos">鼠标的2D屏幕坐标</param>
        /// <returns>事件是否被当前State处理</returns>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // A move goes to the active operation first and then to the gizmo. If neither takes
            // it, it is reported unhandled.
            if (OperateMgr.OnMouseMove(pos, ePressedKey))
            {
                return true;
            }

            if (Sington<Axis3D>.Instance().OnMouseMove(pos, ePressedKey))
            {
                return true;
            }

            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (OperateMgr.OnRButtonDown(pos))
            {
                return true;
            }
            // Only a pure right-button state is processed. Any other key state leaves the press
            // unhandled.
            if (Sington<InputController>.Instance().GetMouseKeyState() != PressedKey.PK_RightMouseButton)
            {
                return false;
            }

            m_vRightPos = pos;

            Ray ray = Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);
            // The press hit is kept in m_RDownHit, and the press counts as handled only when the
            // ray hits something.
            if (HitCheck.HSRaycast(ray, out m_RDownHit, HitCheck.DefaultCheckedLayers))
            {
                return true;
            }
            return false;
        }

        public override bool OnRButtonUp(Vector3 pos)
        {
            //3D对象的辅助移动轴
            if (OperateMgr.OnRButtonUp(pos))
            {
                OperateMgr.Goto(null);
                return true;
            }

            Ray ray = Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);
            // Only objects whose exact runtime type is CupboardItem open a menu. Other hit objects
            // change nothing here except that the gizmo is hidden.
            if (HitCheck.HSRaycast(ray, out m_RUpHit, HitCheck.DefaultCheckedLayers) && m_RUpHit.HitObject3D != null)
            {
                if (m_RUpHit.HitObject3D.GetType() == typeof(CupboardItem))
                {
                    // With several items selected, the menu receives the whole Selected collection
                    // as its userData.
                    if (Sington<SelectionManager>.Instance().HasMultiSelected)
                    {
                        RightMenuParamter param = new RightMenuParamter();
                        param.userData = Sington<SelectionManager>.Instance().Selected;
                        Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.UploadCup, param, "柜体部件");
                    }
                    else if (m_RDownHit.HitObject3D == m_RUpHit.HitObject3D)
                    {
                        RightMenuParamter param = new RightMenuParamter();
                        param.userData = m_RUpHit.HitObject3D;
                        CupboardItem item = m_RUpHit.HitObject3D as CupboardItem;
                        Sington<SelectionManager>.Instance().SelectCupboardItem(item);
                        Sington<UIController>.Instance().GetModel<CupboardEditView, CupboardEditModel>().
                            SetSelectedGroup(item.BelongGroup);
                        if (!IsAnimatingCupboard(item))
                        {
                            Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.OpenClose, param, "橱柜");
                        }
                    }
                    else
                    {
                        // Pressing on one item and releasing on another clears the selection and
                        // the edit model's group.
                        Sington<SelectionManager>.Instance().Clear();
                        ClearDescribe();
                        ClearModelSelected();
                    }
                }
            }
            else
            {
                // Releasing over empty space clears the selection and closes any right menu.
                Sington<SelectionManager>.Instance().Clear();
                ClearDescribe();
                RightMenuSwitch(View3DFlag.None);
            }
            Sington<Axis3D>.Instance().HideAxis();
            return true;
        }

        public override bool OnMButtonDown(Vector3 pos)
        {
            if (OperateMgr.OnMButtonDown(pos))
            {
                return true;
            }
            if (Sington<InputController>.Instance().GetMouseKeyState() != PressedKey.PK_MiddleMouseButton)
            {
                return false;
            }
            // Recorded only when the key state is the middle button alone, and the press is then
            // reported handled.
            m_vMidPos = pos;
            return true;
        }

        public override bool OnMButtonUp(Vector3 pos)
        {
            if (OperateMgr.OnMButtonUp(pos))
            {
                OperateMgr.Goto(null);
                return true;
            }
            // The middle release is always reported handled, whether or not an operation took it.
            return true;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // The base result is ignored, and the gizmo decides whether the key release counts as
            // handled.
            base.OnKeyUp(key, eKeyStat);
            return Sington<Axis3D>.Instance().OnKeyUp(key, eKeyStat);
        }

        public override bool OnMouseScroll(float delta)
        {
            Object3D obj3D = Sington<SelectionManager>.Instance().Selected0;

            //按住鼠标左键和选中对象时，截断事件
            if (m_bLeftButtonDown && obj3D != null)
            {
                return true;
            }
            return false;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            Object3D obj3D = Sington<SelectionManager>.Instance().Selected0;

            //按住鼠标左键和选中对象时，截断事件
            if (m_bLeftButtonDown && obj3D != null)
            {
                return true;
            }
            return false;
        }

        public override void OnRender()
        {
            base.OnRender();
            Sington<Axis3D>.Instance().OnRender();
            OperateMgr.OnRender();

        }

        /// <summary>
        /// The base version only records the object. CupboardEditState replaces this to open the
        /// group panels.
        /// </summary>
        public virtual void ShowRightMenu(Object3D obj)
        {
            m_CurrentSelect = obj;
        }
        void ClearModelSelected()
        {
            Sington<UIController>.Instance().GetModel<CupboardEditView, CupboardEditModel>().SetSelectedGroup(null);
        }

        /// <summary>
        /// Returns true only when the item and its group both exist and the group reports that it
        /// is animating. A null item or an item without a group counts as not animating.
        /// </summary>
        bool IsAnimatingCupboard(CupboardItem cup)
        {
            if (cup == null)
            {
                return false;
            }
            if (cup.BelongGroup == null)
            {
                return false;
            }
            if (cup.BelongGroup.IsGroupAnimating())
            {
                return true;
            }
            return false;
        }

        void ClearDescribe()
        {
            Sington<UIController>.Instance().GetView<CupboardEditView>().ClearReloadDesInput();
        }
    }


    /// <summary>
    /// 橱柜编辑状态.
    /// </summary>
    class CupboardEditState : CupboardBaseState
    {
        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            // The cupboard view and the left panel are shown after the base Enter has prepared the
            // house.
            Sington<UIHelper>.Instance().ShowCupboard(true);
            Sington<UIHelper>.Instance().ShowCupLeftPanelView(true);
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);
            Sington<UIHelper>.Instance().ShowCupboard(false);
            Sington<UIHelper>.Instance().ShowCupLeftPanelView(false);

            // Leaving the state clears the cupboard action history, passing the view's
            // UpdateUndoRedo as the callback.
            ActionManager.Get(ActionType.AMT_Cupboard).Clear(Sington<UIController>.Instance().GetView<CupboardEditView>().UpdateUndoRedo);
        }

        /// <summary>
        /// Only a Group opens the type panel; any other object does nothing. This override does not
        /// call the base, so m_CurrentSelect is not updated.
        /// </summary>
        public override void ShowRightMenu(Object3D obj)
        {
            CupboardEditModel edit = Sington<UIController>.Instance().GetModel<CupboardEditView, CupboardEditModel>();
            CupboardEditView editView = Sington<UIController>.Instance().GetView<CupboardEditView>();

            Group group = obj as Group;
            if (group != null)
            {
                RightMenuSwitch(View3DFlag.CupboardTypeView);
                edit.SetSelectedGroup(group);
                editView.RefreshRightPanelData();
                // Each panel is hidden and then shown again with this group, so an already open
                // panel gets a fresh show for the new selection.
                editView.ShowTypePanel(group, false);
                editView.ShowTypePanel(group, true);
                Sington<UIHelper>.Instance().ShowGroupEditMenu(false, group);
                Sington<UIHelper>.Instance().ShowGroupEditMenu(true, group);
            }
        }
    }
}
