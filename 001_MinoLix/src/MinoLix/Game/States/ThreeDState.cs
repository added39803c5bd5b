/*
 * Handles the interactive 3D editing state. On Enter it rebuilds the house scene and shows the 3D
 * panels when arriving from outside 3D. On Exit it clears the selection and hides the 3D UI unless
 * the next state is another 3D or save state. Each input handler first offers the event to the
 * OperationManager, whose current mode gets priority, then usually to the Axis3D gizmo, and only
 * then runs its own selection, copy, menu, grouping, delete or arrow-move logic. Selection lives
 * in the SelectionManager singleton, and edits go through the AMT_3D ActionManager so the
 * Edit3DView undo/redo buttons can refresh. Static console commands report scene statistics,
 * change shadows and export selection info.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using MinoLix;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Actions;
using MinoLix.OM;
using MinoLix.CameraMgr;
using MinoLix.StatMgr;
using MinoLix.MainBar;
using MinoLix.Edit3D;
using MinoLix.HUD;
using MinoLix.Game;
using MinoLix.Game.WinDoor;
using MinoLix.Game.Main;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using MinoLix.Game.RightMenu;
using MinoLix.Game.Snapshot;
using MinoLix.SidePanel;
using MinoLix.GoodsContextMenu;
using MinoLix.WebPage;
using MinoLix.Main;
using MinoLix.Editor;
using MinoLix.DatabaseTableObj;
using MinoLix.Utility;
using UnityEngine;
using PritaDex.Utility;
using Sellelia.SabreCSG;

namespace MinoLix.Game.States
{
    /// <summary>
    /// 3D状态类
    /// </summary>
    public class ThreeDState : BaseState
    {
        /// <summary>
        /// Screen position where the middle button went down, recorded by OnMButtonDown only when
        /// the middle button alone is pressed.
        /// </summary>
        protected Vector3 m_vMidPos = Vector3.zero; // 按住鼠标中键位置
        /// <summary>
        /// 操作管理
        /// </summary>
        private OperationManager m_OperateMgr;
        /// <summary>
        /// Holds the current operation mode. Handlers forward events here first, and Goto(null)
        /// ends the mode after it consumes a button release.
        /// </summary>
        protected OperationManager OperateMgr
        {
            get { return m_OperateMgr; }
            set { m_OperateMgr = value; }
        }

        protected bool m_bMovingCamera;         // 移动摄像机
        protected bool m_bRotate;               // 旋转灯光模式
        /// <summary>
        /// Screen position of the last right press that passed the checks in OnRButtonDown.
        /// </summary>
        protected Vector3 m_vRightPos = Vector3.zero;   // 按住右键位置

        /// <summary>
        /// True between left press and release. OnKeyUp reads it so that releasing Ctrl during a
        /// left drag does not end the active operation mode.
        /// </summary>
        protected bool m_bLDown;
        /// <summary>
        /// Set by OnLButtonDown when the click produced a multi-selection or hit an item of an
        /// object group. OnLButtonUp keeps the selection while either flag is true.
        /// </summary>
        private bool m_bMultiSelected;
        private bool m_bObjGroupSelected;
        /// <summary>
        /// OnRButtonUp compares the down and up hits, so object menus open only when press and
        /// release land on the same object.
        /// </summary>
        protected HitResult m_RDownHit;     // 3D右键按下时的射线检测结果
        protected HitResult m_RUpHit;       // 3D右键抬起时的射线检测结果
        /// <summary>
        /// Cleared on every key release in OnKeyUp, together with m_IsPressShift.
        /// </summary>
        protected bool m_IsPressCtrlAndShift;
        protected bool m_IsPressShift;      // 3D下拷贝物体判断
        protected MovableObject m_arrowMoveObj; // 方向键移动的物体
        /// <summary>
        /// Counts arrow key presses from OnKeyDown; ValidArrowMove refuses to move anything while
        /// it is zero.
        /// </summary>
        protected int m_nArrowCmd;     // 方向键移动命令数
        /// <summary>
        /// Menu view currently open. RightMenuSwitch hides the view this names before storing a new
        /// one, and AfterCopyObj reopens a menu only when it is not None.
        /// </summary>
        private View3DFlag m_CanvasViewFlag; // 3D右键菜单状态

        public ThreeDState()
        {
            // The operation manager is created once per state instance and is given this state.
            OperateMgr = new OperationManager(this);
        }

        public override void Enter(BaseState PreState, object UserData)
        {
            base.Enter(PreState, UserData);
            // The waiting stack is pushed before all setup below and popped just before the
            // caller's callback, so every branch runs while it is pushed.
            Sington<WaitingViewMgr>.Instance().PushWaitingStack();
            Sington<UIHelper>.Instance().ShowUserCenterWebView(false);
            Sington<UIController>.Instance().GetView<SystemOperationView>().StateCtrl();
            // Axis3D is handed the Edit3DView's UpdateUndoRedo method as its refresh delegate.
            Sington<Axis3D>.Instance().UpdateUndoRedo = Sington<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo;
            Sington<House>.Instance().UnrealSun.SetSunActive(false);

            // Fetched before the branches because both the rebuild branch and the dimension switch
            // branch use it.
            Floor currentFloor = Sington<House>.Instance().GetCurrentFloor();
            //如果前一状态不是3D设计，生成模型信息                    
            if (!(PreState is ThreeDState)
                && (PreState as SaveState) == null || ((PreState as SaveState) != null && !((PreState as SaveState).PreState is ThreeDState)))
            {
                // Reached when the previous state is neither ThreeDState nor SaveState, or is a
                // SaveState whose own previous state was not ThreeDState; && binds tighter than
                // ||, so returning from a save made inside 3D skips this rebuild.
                MainGameLoop.Get().UpdateMapTexture();

                OutDoorType eOutDoorType = Sington<House>.Instance().GetOutDoorType();
                Sington<LevelManager>.Instance().LoadOutDoor(eOutDoorType);

                // Dirty doors or windows mark skirting and ceiling lines dirty before the
                // automatic line creation below runs.
                if (currentFloor.HasWindoorDirty())
                {
                    Sington<SkirtingLineOperation>.Instance().MarkDirty();
                    Sington<CeilingLineOperation>.Instance().MarkDirty();
                }

                if (Sington<House>.Instance().IsWillRecreate())
                {
                    // The house is recreated only when flagged, and before skirting and ceiling
                    // lines are generated.
                    Sington<House>.Instance().Create();
                }

                Sington<SkirtingLineOperation>.Instance().AutoCreateAllSkirtingLines();
                Sington<CeilingLineOperation>.Instance().AutoCreateAllCeilingLines();
                Sington<UIHelper>.Instance().Show3DSidePanelCtrlView(true);
                Sington<UIHelper>.Instance().ShowEdit3D(true);
                Sington<UIHelper>.Instance().ShowMainBarBackground(false);

                Sington<SidePanelMgr>.Instance().OnEnterEdit3DState();
            }

            if (PreState is DimensionSwitchState)
            {

                //设置房子guid 由后到此
                HouseInfo tempHouseInfo = Sington<House>.Instance().GetHouseInfoCopy();
                // The old file guid becomes both the from guid and the house guid, then the file
                // guid takes the house id, and the copy is written back with the 3D house type.
                tempHouseInfo.m_strFromGuid = tempHouseInfo.m_strFileGuid;
                tempHouseInfo.m_strHouseGuid = tempHouseInfo.m_strFileGuid;//理论上这两个guid 在7d数据删除后已经没多大作用了
                tempHouseInfo.m_strFileGuid = Sington<House>.Instance().GetHouseId();
                tempHouseInfo.m_eHouseType = HouseType.e_3DType;
                Sington<House>.Instance().SetHouseInfo(tempHouseInfo, true);
            }

            // Areas are clipped after a dimension switch, floor tile editing or a hpack load.
            // After a dimension switch, invalid wall face areas of the current floor are also
            // removed.
            if (PreState is DimensionSwitchState)
            {
                Sington<AreaOperation>.Instance().ClipAllAreas();

                currentFloor.RemoveInvalidWallFaceArea();
            }
            else if (PreState is FloorTileEditState || PreState is LoadHpackState)
            {
                Sington<AreaOperation>.Instance().ClipAllAreas();
            }

            Sington<WaitingViewMgr>.Instance().PopWaitingStack();

            // UserData is treated as an optional StateCallBackFunc; null or any other type is
            // ignored, and the callback runs only after the waiting stack is popped.
            StateCallBackFunc callback = UserData as StateCallBackFunc;
            if (callback != null)
            {
                callback();
            }
        }

        public override void Exit(BaseState NextState)
        {
            base.Exit(NextState);

            // Selection is cleared on every exit, including switches to another ThreeDState or a
            // SaveState.
            Sington<SelectionManager>.Instance().Clear();            
            // 3D panels and light editing are torn down only when leaving for a state that is
            // neither ThreeDState nor SaveState.
            if (!(NextState is ThreeDState || NextState is SaveState))
            {
                Exit3D(NextState);     
                Sington<UIController>.Instance().GetView<Edit3DView>().ExitLights();
            }
            // The AMT_3D undo history is cleared only when going to a dimension switch or the
            // desktop.
            if (NextState is DimensionSwitchState || NextState is DeskTopState)
            {
                ActionManager.Get(ActionType.AMT_3D).Clear(Sington<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo);
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Per frame the order is spawning, the axis gizmo, the current operation mode,
            // shadows, then the move axis helper.
            Sington<SpawnManager>.Instance().Tick(deltaTime);
            Sington<Axis3D>.Instance().Tick(deltaTime);
            OperateMgr.Tick(deltaTime);
            Sington<ShadowManager>.Instance().Tick();
            Sington<MoveObjAxisManager>.Instance().Tick();
        }

        public void RightMenuSwitch(View3DFlag vFlag)
        {
            // Switching to the flag already stored does nothing, so the open menu is not closed
            // and reopened.
            if (m_CanvasViewFlag == vFlag)
            {
                return;
            }

            // Only the view named by the old flag is hidden here. Callers show the new view
            // themselves, as ShowRightMenu does.
            if (m_CanvasViewFlag == View3DFlag.GoodsContextMenuView)
            {
                ((Sington<UIController>.Instance().GetModel<GoodsContextMenuView>() as GoodsContextMenuModel)).ClearSelected();
                Sington<UIHelper>.Instance().ShowGoodsContextMenu(false, null);
            }
            else if (m_CanvasViewFlag == View3DFlag.GroupContextMenuView)
            {
                Sington<UIHelper>.Instance().ShowGroupContextMenu(false);
            }
            else if (m_CanvasViewFlag == View3DFlag.WindoorListView)
            {
                Sington<UIHelper>.Instance().ShowWindoorList(false, null);
            }
            else if (m_CanvasViewFlag == View3DFlag.CupboardTypeView)
            {
                Sington<UIHelper>.Instance().ShowCupboardTypeMenu(false, null);
                // 如果退出了右键菜单界面，那么也切换回初始界面
                Sington<UIHelper>.Instance().ShowGroupEditMenu(false, null);
            }
            else if (m_CanvasViewFlag == View3DFlag.CupboardDetailView)
            {
                Sington<UIHelper>.Instance().ShowCupboardDetailMenu(false, null);
            }
            else if (m_CanvasViewFlag == View3DFlag.CupboardExchangeView)
            {
                Sington<UIHelper>.Instance().ShowCupboardExchangeMenu(false, null);
            }
            // Stored after closing, so the next switch knows which view to hide; switching to None
            // just closes the current view.
            m_CanvasViewFlag = vFlag;
        }

        public override bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
        {
            // A running operation mode gets the held key first.
            if (OperateMgr.OnKeyHold(key, eKeyStat))
            {
                return true;
            }

            // Ctrl is tested on the modifier state, not the key, so any key held with Ctrl sets
            // this flag. OnKeyDown then reads it to choose ungroup for Ctrl+Shift+G.
            if (eKeyStat == PressedKey.PK_LeftCtrl || eKeyStat == PressedKey.PK_RightCtrl)
            {
                m_IsPressCtrlAndShift = true;
                return true;
            }
            else if (key == KeyCode.LeftShift || key == KeyCode.RightShift)
            {
                m_IsPressShift = true;
                return true;
            }
            // Reached only when neither a Ctrl modifier nor Shift applies; arrow keys then move
            // the selected floor object.
            if (ArrowMove3D(key))
            {
                return true;
            }
            return false;
        }

        // 鼠标左键按下
        public override bool OnLButtonDown(Vector3 pos)
        {
            // Set before delegation, so OnKeyUp sees the button as down even when the operation
            // mode consumes the click.
            m_bLDown = true;

            // 操作
            if (OperateMgr.OnLButtonDown(pos))
            {
                return true;
            }

            // Selection runs only when the left button alone is reported pressed; chorded presses
            // stop here with false.
            if (Sington<InputController>.Instance().GetMouseKeyState() != PressedKey.PK_LeftMouseButton)
            {
                return false;
            }
            // Reset on each new left click; the branches below set them again for OnLButtonUp.
            m_bMultiSelected = false;
            m_bObjGroupSelected = false;
            // The gizmo gets the click before any scene raycast.
            if (Sington<Axis3D>.Instance().OnLButtonDown(pos))
            {
                return true;
            }
            Ray ray = Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);
            HitResult rt;
            // Select must succeed on the hit object; otherwise nothing else happens and the click
            // returns false.
            if (HitCheck.HSRaycast(ray, out rt, HitCheck.DefaultCheckedLayers) && Sington<SelectionManager>.Instance().Select(rt.HitObject3D))
            {
                // A multi-selection hides the group menu. A single item of an object group
                // switches from the goods menu to the group menu.
                if (Sington<SelectionManager>.Instance().HasMultiSelected)
                {
                    Sington<UIHelper>.Instance().ShowGroupContextMenu(false);
                    m_bMultiSelected = true;
                }
                else if (ObjectGroupTemplate.IsObjectGroupItem(rt.HitObject3D))
                {   // 柜子组里的柜子
                    Sington<UIHelper>.Instance().ShowGoodsContextMenu(false, null);
                    Sington<UIHelper>.Instance().ShowGroupContextMenu(true);
                    m_bObjGroupSelected = true;
                }

                // Shift copy applies only to a plain single object. The copy action is begun and
                // ended at once, then a coroutine waits for the copy to load before selecting and
                // dragging it.
                if (m_IsPressShift && !m_bMultiSelected && !m_bObjGroupSelected)
                {   // 如果按住了shift，复制一个物体出来
                    ActionManager action = ActionManager.Get(ActionType.AMT_3D);
                    Obj3DCopyAction copyAction = action.Begin<Obj3DCopyAction>(rt.HitObject3D);
                    action.End((Sington<UIController>.Instance().StateMainView as Edit3DView).UpdateUndoRedo);

                    // The coroutine runs on the SystemManager component and receives the ray and
                    // hit point, so the copy is dragged from where the click landed.
                    SingtonWithComponent<SystemManager>.Instance().StartCoroutine(CopyInstanceLoad(copyAction, ray, rt.HitInfo.point));
                }
                else
                {
                    MovableObject obj = Sington<SelectionManager>.Instance().Selected0 as MovableObject;
                    if (obj != null)
                    {
                        // Without Shift, a movable selection enters MovableObjMode3D at the hit
                        // point, and later mouse events reach that mode through OperateMgr.
                        OperateMgr.Goto(new MovableObjMode3D(obj, ray, rt.HitInfo.point, Sington<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo));
                    }
                }
            }
            // Returns false even after selecting, so the click is still reported as unhandled.
            return false;
        }

        // 鼠标移动
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            // Only the operation mode and the gizmo react to movement; the state itself does
            // nothing with it.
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

        // 鼠标左键抬起
        public override bool OnLButtonUp(Vector3 pos)
        {
            m_bLDown = false;
            if (OperateMgr.OnLButtonUp(pos))
            {
                // A release consumed by the mode also ends it, so each drag mode lasts from one
                // press to its release.
                OperateMgr.Goto(null);
                return true;
            }

            if (Sington<Axis3D>.Instance().OnLButtonUp(pos))
            {
                return true;
            }

            // A single selected drop ceiling item keeps its selection and shows its menu only when
            // the release ray hits it again. A release anywhere else clears the selection.
            if (Sington<SelectionManager>.Instance().HasSingleSelected && Sington<SelectionManager>.Instance().Selected0 is DropCeilingFurniture)
            {
                HitResult rt;
                if (HitCheck.HSRaycast(Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos), out rt, HitCheck.DefaultCheckedLayers)
                    && rt.HitObject3D == Sington<SelectionManager>.Instance().Selected0)
                    ShowRightMenu(rt.HitObject3D);
                else
                    Sington<SelectionManager>.Instance().Clear();
            }
            else
            {
                // Releasing a drag assist axis keeps the selection.
                if (Sington<MoveObjAxisManager>.Instance().IsReleaseDragAssistAxis())
                {
                    return true;
                }
                // Other releases clear the selection unless the press made a multi or group
                // selection.
                if (!m_bMultiSelected && !m_bObjGroupSelected)
                {
                    Sington<SelectionManager>.Instance().Clear();
                    m_bMultiSelected = false;
                    m_bObjGroupSelected = false;
                }
            }
            // Returns true on every path past the gizmo check.
            return true;
        }

        // 鼠标右键按下
        public override bool OnRButtonDown(Vector3 pos)
        {
            if (OperateMgr.OnRButtonDown(pos))
                return true;
            // As with the left button, only a pure right-button press is recorded.
            if (Sington<InputController>.Instance().GetMouseKeyState() != PressedKey.PK_RightMouseButton)
                return false;
            m_vRightPos = pos;
            Ray ray = Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);
            // The down hit is stored for OnRButtonUp; true is returned only when something was
            // hit.
            if (HitCheck.HSRaycast(ray, out m_RDownHit, HitCheck.DefaultCheckedLayers))
            {
                return true;
            }
            return false;
        }

        // 鼠标右键抬起
        public override bool OnRButtonUp(Vector3 pos)
        {
            if (OperateMgr.OnRButtonUp(pos))
            {
                // A consumed release ends the operation mode, as for the left button.
                OperateMgr.Goto(null);
                return true;
            }

            Ray ray = Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos);

            // Layers are tested in order: blue box placeholders first, then default object layers,
            // then BSP faces still carrying the loading material. The first match decides the
            // menu.
            if (HitCheck.HSRaycast(ray, out m_RUpHit, HitCheck.BuleBoxCheckLayers))
            {
                Sington<SelectionManager>.Instance().Select(m_RUpHit.HitObject3D);
                RightMenuParamter para = new RightMenuParamter();
                para.userData = m_RUpHit.HitObject3D;
                Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.FurnitureBlueBox3D, para, "更新材质");
            }
            else if (HitCheck.HSRaycast(ray, out m_RUpHit, HitCheck.DefaultCheckedLayers) && m_RUpHit.HitObject3D != null)
            {                
                // GetType equality admits only Furniture and DropCeilingFurniture themselves, not
                // other derived types.
                if (m_RUpHit.HitObject3D.GetType() == typeof(Furniture) || m_RUpHit.HitObject3D.GetType() == typeof(DropCeilingFurniture))
                {   // 家具右键菜单
                    if (ObjectGroupTemplate.IsObjectGroupItem(m_RUpHit.HitObject3D))
                    {   // 柜体右键菜单
                        RightMenuParamter para = new RightMenuParamter();
                        Sington<SelectionManager>.Instance().Select(m_RUpHit.HitObject3D);
                        // The group menu gets the object the item is attached to, not the item
                        // itself.
                        Object3D attached = m_RUpHit.HitObject3D.GetAttached();
                        para.userData = attached;
                        Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.ObjectGroup, para, "打组菜单");
                    }
                    else if (Sington<SelectionManager>.Instance().HasMultiSelected)
                    {
                        // With several objects selected, the menu receives the whole selection
                        // list.
                        RightMenuParamter para = new RightMenuParamter();
                        para.userData = Sington<SelectionManager>.Instance().Selected;
                        Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.MultiMenu, para, "多选菜单");
                    }
                    else if (m_RDownHit.HitObject3D == m_RUpHit.HitObject3D)
                    {
                        // Selects the hit object unless it is already the sole selection, so an
                        // existing single selection is not reset.
                        if (!(Sington<SelectionManager>.Instance().HasSingleSelected && Sington<SelectionManager>.Instance().Selected0 == m_RUpHit.HitObject3D))
                        {
                            Sington<SelectionManager>.Instance().Select(m_RUpHit.HitObject3D);
                        }
                        RightMenuParamter para = new RightMenuParamter();
                        para.userData = m_RUpHit.HitObject3D;
                        Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Object3D, para, "家具");
                    }
                    else
                    {
                        // Press and release on different objects clears the selection instead of
                        // opening a menu.
                        Sington<SelectionManager>.Instance().Clear();
                    }
                }
                else if (m_RUpHit.HitObject3D is WinDoorBase)
                {   // 门窗右键菜单                       
                    // Door and window menus use the same press-and-release match.
                    if (m_RDownHit.HitObject3D == m_RUpHit.HitObject3D)
                    {
                        Sington<SelectionManager>.Instance().Select(m_RUpHit.HitObject3D);
                        RightMenuParamter para = new RightMenuParamter();
                        para.userData = m_RUpHit.HitObject3D;
                        Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.WinDoor3D, para, "门窗");
                    }
                    else
                    {
                        Sington<SelectionManager>.Instance().Clear();
                    }
                }
                else
                {
                    Sington<SelectionManager>.Instance().Clear();
                }
            }
            else if (HitCheck.HSRaycast(ray, out m_RUpHit, HitCheck.BSPCheckedLayers)
                && m_RUpHit.HitPolyon.Material.material == EmMaterial.LOADING_MATERIAL)
            {
                RightMenuParamter para = new RightMenuParamter();
                // The clicked BSP polygon itself is passed to the menu.
                para.userData = m_RUpHit.HitPolyon;
                Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.FloorBlueBox3D, para, "更新材质");
            }
            else
            {
                Sington<SelectionManager>.Instance().Clear();
            }

            // Always true, whether or not a menu opened.
            return true;
        }

        // 鼠标中发按下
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
            // Only recorded; the rest of this class does not read it.
            m_vMidPos = pos;
            return true;
        }

        // 鼠标中键抬起
        public override bool OnMButtonUp(Vector3 pos)
        {
            // 操作
            if (OperateMgr.OnMButtonUp(pos))
            {
                // A consumed release ends the mode; the release is reported as handled either way.
                OperateMgr.Goto(null);
                return true;
            }
            return true;
        }

        // 键盘按下
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
        {
            if (OperateMgr.OnKeyDown(key, eKeyStat))
            {
                return true;
            }

            if (Sington<Axis3D>.Instance().OnKeyDown(key, eKeyStat))
            {
                return true;
            }

            // G is consumed even when nothing changes. The Ctrl+Shift flag from OnKeyHold ungroups
            // a selected ObjectGroup, and Ctrl alone groups a multi-selection.
            if (key == KeyCode.G)
            {
                if (m_IsPressCtrlAndShift)
                {
                    ObjectGroup group = Sington<SelectionManager>.Instance().Selected0 as ObjectGroup;
                    if (group != null)
                    {
                        Sington<GroupActionMgr>.Instance().UnPack(group);
                    }
                }
                else if (eKeyStat == PressedKey.PK_LeftCtrl || eKeyStat == PressedKey.PK_RightCtrl)
                {
                    if (Sington<SelectionManager>.Instance().HasMultiSelected)
                    {
                        Sington<GroupActionMgr>.Instance().Group(Sington<SelectionManager>.Instance().Selected);
                    }
                }
                return true;
            }
            switch (key)
            {
                case KeyCode.UpArrow:
                case KeyCode.DownArrow:
                case KeyCode.LeftArrow:
                case KeyCode.RightArrow:
                    {
                        // Arrow presses only bump m_nArrowCmd and are always reported handled. The
                        // movement itself happens in OnKeyHold through ArrowMove3D.
                        if (ArrowMoveBegin())
                        {
                            return true;
                        }
                    }
                    break;
                default:
                    break;
            }

            return false;
        }

        // 键盘键抬起
        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // Both modifier flags reset on any key release, before delegation, so a flag never
            // outlives the next key up.
            m_IsPressCtrlAndShift = false;
            m_IsPressShift = false;
            if (OperateMgr.OnKeyUp(key, eKeyStat))
            {
                // Releasing Ctrl ends the operation mode only when the left button is up; during a
                // left drag the mode continues.
                if ((key == KeyCode.RightControl || key == KeyCode.LeftControl) && (!m_bLDown))
                {
                    OperateMgr.Goto(null);
                }
                return true;
            }
            if (Sington<Axis3D>.Instance().OnKeyUp(key, eKeyStat))
            {
                return true;
            }

            if (key == KeyCode.Delete)
            {
                ActionBase action = null;
                Object3D obj = Sington<SelectionManager>.Instance().Selected0;
                // A real ObjectGroup is deleted as a group. Templates and all other selections go
                // through Obj3DDeleteAction with the whole selection.
                if (obj is ObjectGroup && (!(obj is ObjectGroupTemplate)))
                {
                    ActionManager actionManager = ActionManager.Get(ActionType.AMT_3D);
                    List<ObjectGroup> list = new List<ObjectGroup>();
                    list.Add(obj as ObjectGroup);
                    action = (actionManager.Begin<ObjGroupDeleteAction>(list));
                }
                else
                {
                    action = (ActionManager.Get(ActionType.AMT_3D).Begin<Obj3DDeleteAction>(Sington<SelectionManager>.Instance().Selected));
                }
                // A successful execute ends the action with false and refreshes the undo buttons.
                // A failed one ends it with true and no refresh callback.
                if (action.Execute())
                {
                    ActionManager.Get(ActionType.AMT_3D).End(false, (Sington<UIController>.Instance().StateMainView as Edit3DView).UpdateUndoRedo);
                    return true;
                }
                else
                {
                    ActionManager.Get(ActionType.AMT_3D).End(true, null);
                }
            }

            return false;
        }

        protected virtual void CloseLightShadow()
        {
            // Both shadow helpers do nothing when the sun object is absent; otherwise they set its
            // Light shadows to None or Soft.
            GameObject obj = Sington<House>.Instance().UnrealSun.GetSun();
            if (obj != null)
            {
                obj.GetComponent<Light>().shadows = LightShadows.None;
            }
        }

        protected virtual void RecoverLightShadow()
        {
            GameObject obj = Sington<House>.Instance().UnrealSun.GetSun();
            if (obj != null)
            {
                obj.GetComponent<Light>().shadows = LightShadows.Soft;
            }
        }

        //设置旋转灯模式下的旋转速度
        [Console]
        static void rspeed(float fAngles)
        {
            // Angles within ±0.0001 count as zero and reset the speed to the default 10. For
            // example, rspeed 0 gives 10 and rspeed -5 gives -5.
            if (fAngles < -0.0001f || fAngles > 0.0001f)
            {
                s_fRotateAngle = fAngles;
            }
            else
            {
                s_fRotateAngle = 10.0f;
            }
        }

        /// <summary>
        /// Static, so one value is shared by all states; in this class it is set only through the
        /// rspeed console command.
        /// </summary>
        private static float s_fRotateAngle = 10.0f;

        /// <summary>
        /// 鼠标滚动
        /// </summary>
        /// <param name="delta">
        /// -1: 往前滚动
        /// 1: 往后滚动
        /// </param>
        public override bool OnMouseScroll(float delta)
        {
            // Scrolling is handled only by the current operation mode.
            if (OperateMgr.OnMouseScroll(delta))
            {
                return true;
            }
            return false;
        }

        // 渲染
        public override void OnRender()
        {
            base.OnRender();
            // The gizmo is drawn after the base render and before the operation mode's overlay.
            Sington<Axis3D>.Instance().OnRender();
            OperateMgr.OnRender();
        }

        /// <summary>
        /// Runs after the CSG geometry has built and assets have been removed.
        /// </summary>
        /// <param name="brushModel">Built model.</param>
        /// <param name="trans">Created transform.</param>
        [PostProcessCSGBuild]
        public static void OnBspBuilt(CSGModelBase brushModel, Transform trans)
        {
            // Only the CSG model named HouseBsp triggers this; other builds return at once.
            if (brushModel.gameObject.name != "HouseBsp")
            {
                return;
            }
            BrushModel model = brushModel as BrushModel;
            // For a new build, unused faces are removed. If the current state's exact type is one
            // of the listed overhead or top view states, the ceiling is hidden and the outer walls
            // are made transparent.
            if (model != null && model.IsNew())
            {
                Sington<House>.Instance().RemoveUnusedFaces();
                Type _type = Sington<StateMgr>.Instance().GetCurState().GetType();
                if (typeof(OverlookState) == _type ||
                    typeof(TopViewState) == _type ||
                    typeof(FloorToolEnterState) == _type ||
                    typeof(LightsEditOverlookState) == _type ||
                    typeof(LightsEditTopViewState) == _type ||
                    typeof(Render_OverlookState) == _type ||
                    typeof(Render_TopView) == _type ||
                    typeof(CupTVState) == _type ||
                    typeof(CupOLState) == _type ||
                    typeof(NewcupOLState) == _type ||
                    typeof(NewcupTVState) == _type)
                {
                    Sington<House>.Instance().ShowCeiling(false);
                    Sington<House>.Instance().UpdateOuterWallTransparency(true);
                }
            }
        }

        public static void Exit3D(BaseState NextState)
        {
            // Hides the 3D editing panels and the web views. The side panel control stays visible
            // only when the next state is a RenderState.
            Sington<UIHelper>.Instance().ShowEdit3D(false);
            Sington<UIHelper>.Instance().ShowEdit3DSeting(false);
            if (!(NextState is RenderState))
            {
                Sington<UIHelper>.Instance().Show3DSidePanelCtrlView(false);
            }
            Sington<UIHelper>.Instance().ShowUserCenterWebView(false);
            Sington<UIHelper>.Instance().ShowPanoramaListWebView(false);
            Sington<UIHelper>.Instance().ShowHouseQuotationWebView(false);
        }

        public void AfterCopyObj(Object3D obj3D)
        {
            // After a copy, the copy is selected with the move axis shown, and a menu is reopened
            // for it only if one was already open.
            Sington<SelectionManager>.Instance().Select(obj3D);
            Sington<Axis3D>.Instance().ShowAxis(obj3D, Axis3D.EAxisType.AT_Move);
            if (m_CanvasViewFlag != View3DFlag.None)
            {
                ShowRightMenu(obj3D);
            }
        }

        /// <summary>
        /// 3D各种情境下右键显示处理逻辑
        /// </summary>
        /// <param name="obj">点击右键打中的物体</param>
        public virtual void ShowRightMenu(Object3D obj)
        {
            // Furniture and doors or windows get menus; any other object leaves the current menu
            // flag unchanged.
            if (obj is Furniture)
            {
                // An ungrouped item gets the goods menu; a group item only switches the flag to the
                // group menu.
                if (!ObjectGroupTemplate.IsObjectGroupItem(obj))
                {
                    Furniture fur = obj as Furniture;
                    RightMenuSwitch(View3DFlag.GoodsContextMenuView);

                    GoodsContextMenuModel model = Sington<UIController>.Instance().GetModel<GoodsContextMenuView, GoodsContextMenuModel>();
                    if (model != null)
                    {
                        model.ClearSelected();
                    }
                    if ((!(ObjectGroupTemplate.IsObjectGroupItem(fur))))
                    {
                        Sington<UIHelper>.Instance().ShowGoodsContextMenu(true, fur);
                    }
                }
                else
                {
                    RightMenuSwitch(View3DFlag.GroupContextMenuView);
                }
            }
            else if (obj is WinDoorBase)
            {
                (Sington<UIController>.Instance().GetModel<WindoorWebView, WindoorListModel>()).SelectObj = obj;
                // The windoor model's SelectObj is set before the flag switch, and the list view
                // is then shown for the same object.
                RightMenuSwitch(View3DFlag.WindoorListView);
                Sington<UIHelper>.Instance().ShowWindoorList(true, obj);
            }
        }

        /// <summary>
        /// 合计当前场景的所有顶点和三角数据 nChangeMat
        /// </summary>
        [Console]
        public static void TriCount(int nChangeMat = 0)
        {
            // Counts over every MeshFilter in the scene. triangles.Length is the index count, so
            // it is divided by 3 when logged; a cube with 36 indices reports 12 triangles.
            MeshFilter[] meshfilter = GameObject.FindObjectsOfType<MeshFilter>();
            long nTotalTriCount = 0;
            long nTotalVerCount = 0;
            foreach (MeshFilter o in meshfilter)
            {
                if (o.sharedMesh != null)
                {
                    nTotalTriCount += o.sharedMesh.triangles.Length;
                    nTotalVerCount += o.sharedMesh.vertexCount;
                }
            }

            //获取MeshRenderer 
            MeshRenderer[] meshRenderer = GameObject.FindObjectsOfType<MeshRenderer>();
            // Materials are gathered without duplicates through ListAddUnique to give the material
            // count.
            List<Material> mList = new List<Material>();
            foreach (MeshRenderer mr in meshRenderer)
            {
                foreach (Material mat in mr.materials)
                {
                    StaticFuncs.ListAddUnique<Material>(ref mList, mat);
                }

                //修改模型材质球
                if (mr.gameObject.GetComponentInParent<MonoActor>() != null)
                {
                    // nChangeMat 1 swaps shaders to Custom/TextureColor and 2 swaps them to
                    // Standard, only for renderers under a MonoActor; other values change nothing.
                    // The edited array is assigned back to the renderer.
                    if (nChangeMat == 1)
                    {
                        Material[] mrmats = mr.materials;
                        foreach (Material mat in mrmats)
                        {
                            mat.shader = Shader.Find("Custom/TextureColor");
                        }
                        mr.materials = mrmats;
                    }
                    else if (nChangeMat == 2)
                    {
                        Material[] mrmats = mr.materials;
                        foreach (Material mat in mrmats)
                        {
                            mat.shader = Shader.Find("Standard");
                        }
                        mr.materials = mrmats;
                    }
                }
            }

            //获取当前光源数
            Light[] lights = GameObject.FindObjectsOfType<Light>();

            //获取生成的模型信息
            PeformanceTest.Get().GetSpawnObjectInfo();

            // Only these four totals are logged; the light array is used just for its length.
            Sington<UIHelper>.Instance().LogMessage("Total triangle count: " + (nTotalTriCount / 3), MessageColor.Black);
            Sington<UIHelper>.Instance().LogMessage("Total vertex cont: " + nTotalVerCount, MessageColor.Black);
            Sington<UIHelper>.Instance().LogMessage("Total material count: " + mList.Count, MessageColor.Black);
            Sington<UIHelper>.Instance().LogMessage("Light count: " + lights.Length, MessageColor.Black);
        }

        /// <summary>
        /// 测试阴影效果
        /// </summary>
        [Console]
        public static void ShadowTest(int nType, int nReceiveShadow)
        {
            MonoActor[] monoActors = GameObject.FindObjectsOfType<MonoActor>();
            foreach (MonoActor actor in monoActors)
            {
                // Only the first MeshRenderer in each actor's children changes. nType is cast
                // straight to ShadowCastingMode, and nReceiveShadow 1 turns receiving on while any
                // other value turns it off.
                MeshRenderer meshrender = actor.gameObject.GetComponentInChildren<MeshRenderer>();
                if (meshrender != null)
                {
                    meshrender.shadowCastingMode = (UnityEngine.Rendering.ShadowCastingMode)nType;
                    meshrender.receiveShadows = nReceiveShadow == 1;
                }
            }
        }

        /// <summary>
        /// 获取选择物体的信息 依次点 多选信息将一次记录到单个文件中，增高找到对应物体
        /// </summary>
        [Console]
        public static void GetSelectedInfo()
        {
            List<Object3D> objlist = Sington<SelectionManager>.Instance().Selected;

            StringBuilder strBuilder = new StringBuilder();
            for (int i = 0; i < objlist.Count; ++i)
            {
                SpawnInfo spawnInfo = objlist[i].GetSpawnInfo();
                Resource res = spawnInfo.GetUserData() as Resource;
                // One line is written per selected object whose spawn info carries a Resource;
                // other objects are skipped.
                if (res != null)
                {
                    string strGuid = res.Guid;
                    string strName = res.Name;
                    string strplaceType = spawnInfo.GetPlaceType().ToString();
                    strBuilder.AppendLine("Name : " + strName + "\t Guid : " + strGuid + " \t PlaceType : " + strplaceType);
                }
            }

            string strFilePath = null;
            // A zero result from the save dialog ends without writing anything.
            if (0 == StaticFuncs.DisplaySaveDialog(PcWindowsSetting.ParentHandle, "保存为", "", "", "txt", "txt文件|*.txt", ref strFilePath))
            {
                return;
            }
            if (!string.IsNullOrEmpty(strFilePath))
            {
                // An existing file is deleted through EmFile before the text is written.
                if (File.Exists(strFilePath))
                {
                    EmFile.Delete(strFilePath);
                }
                File.WriteAllText(strFilePath, strBuilder.ToString());
            }
        }

        private bool ArrowMoveBegin()
        {
            // Always returns true, so OnKeyDown treats every arrow press as handled.
            ++m_nArrowCmd;
            return true;
        }

        private bool ArrowMoveEnd()
        {
            // The counter is kept from going below zero.
            --m_nArrowCmd;
            if (m_nArrowCmd < 0)
            {
                m_nArrowCmd = 0;
            }
            return true;
        }

        protected bool ValidArrowMove()
        {
            // Needs at least one recorded arrow press and a selected MovableObject; the object is
            // cached in m_arrowMoveObj for ArrowMove3D.
            if (m_nArrowCmd == 0 || Sington<SelectionManager>.Instance().NoneObjectSelected)
            {
                return false;
            }
            MovableObject obj = Sington<SelectionManager>.Instance().Selected0 as MovableObject;
            if (obj == null)
            {
                return false;
            }
            m_arrowMoveObj = obj;
            return true;
        }

        private bool ArrowMove3D(KeyCode key)
        {
            if (!ValidArrowMove())
            {
                return false;
            }

            SpawnInfo spawnInfo = m_arrowMoveObj.GetSpawnInfo();
            // Only floor-placed objects move with the arrow keys.
            if (spawnInfo.GetPlaceType() != PlaceType.PT_Floor)
            {
                return false;
            }

            Vector3 dir = new Vector3();
            // Directions come from the camera's right vector flattened onto the floor, so the keys
            // move objects relative to the view.
            Vector3 cRight = Sington<CameraManager>.Instance().Current.GetCamera().transform.right; // 摄像机右方向
            switch (key)
            {
                case KeyCode.LeftArrow:
                    {
                        dir = -FloorPlaceNormalizedRight(cRight);
                    }
                    break;
                case KeyCode.RightArrow:
                    {
                        dir = FloorPlaceNormalizedRight(cRight);
                    }
                    break;
                case KeyCode.UpArrow:
                    {
                        dir = FloorPlaceNormalizedForword(FloorPlaceNormalizedRight(cRight));
                    }
                    break;
                case KeyCode.DownArrow:
                    {
                        dir = -FloorPlaceNormalizedForword(FloorPlaceNormalizedRight(cRight));
                    }
                    break;
                default:
                    return false;
            }
            // Speed is 0.5 units per second scaled by frame time. At a deltaTime of 0.02, each
            // call moves the object 0.01 units.
            Vector3 vNewPos = m_arrowMoveObj.GetPosition() + 0.5f * dir * Time.deltaTime;
            m_arrowMoveObj.SetPosition(vNewPos);
            ActionManager.Get(ActionType.AMT_3D).End(Sington<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo);
            return true;
        }

        /// <summary>
        /// The base version handles nothing and returns false.
        /// </summary>
        protected virtual bool ArrowMove(KeyCode key)
        {
            return false;
        }

        private IEnumerator CopyInstanceLoad(Obj3DCopyAction action, Ray ray, Vector3 point)
        {
            // Waits for the copy to instantiate before selecting action.Copied and starting the
            // drag with the original click ray and point.
            yield return action.InstanceCorutine();

            Sington<SelectionManager>.Instance().Select(action.Copied);

            MovableObject obj = Sington<SelectionManager>.Instance().Selected0 as MovableObject;
            if (obj != null)
            {
                OperateMgr.Goto(new MovableObjMode3D(obj, ray, point, Sington<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo));
            }
        }

        private Vector3 FloorPlaceNormalizedRight(Vector3 carRight)
        {
            // Drops y and renormalizes; a right vector of (0.6, 0.8, 0) becomes (1, 0, 0).
            Vector3 tmp = carRight;
            tmp.y = 0;
            return tmp.normalized;
        }

        private Vector3 FloorPlaceNormalizedForword(Vector3 norimalizeRight)
        {
            // Rotates the flat right vector a quarter turn about y; (1, 0, 0) gives (0, 0, 1),
            // which UpArrow uses as forward and DownArrow negates.
            return new Vector3(-norimalizeRight.z, 0, norimalizeRight.x);
        }

    }
}
