/*
 * Runs the top menu of the 3D editing screen. PostInit binds a UIEventListener callback to each
 * button, and the callbacks do one of four things: show or hide a subpanel, open a view through
 * the UIHelper singleton, switch state through StateMgr, or save the house. Saves that feed a
 * later step carry a callback in SavingOptions, and SaveState runs it when the save is done.
 * Opening a house works in two steps: m_loadHpackPath and m_funRequestHouseFile are set first, and
 * ConfirmSaveHouseFile then runs that action either at once or after a save. Undo and redo go
 * through the AMT_3D ActionManager, and UpdateUndoRedo keeps the button states, which also gate
 * the keyboard shortcuts, in step with its history.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

using UIEventListener = MinoLix.UIMgr.UIEventListener;
using ViewPresenter = MinoLix.UIMgr.ViewPresenter;
using MinoLix.UIMgr;
using MinoLix.Game.States;
using MinoLix.StatMgr;
using MinoLix.Actions;
using MinoLix.Game.Main;
using MinoLix.Game;
using MinoLix.Game.ToolState;
using MinoLix.Game.HouseManager;
using MinoLix.Game.RightMenu;
using MinoLix.Setting;
using MinoLix.Tool;
using MinoLix.WebPage;
using MinoLix.LightsEdit;
using MinoLix.MessageBox;
using MinoLix.Utility;
using MinoLix.Main;
using MinoLix.MainBar;
using MinoLix.HUD;
using MinoLix.AutoSaveMgr;
using MinoLix.DropCeilings;
using MinoLix.Game.WinDoor;
using PritaDex.Utility;

namespace MinoLix.Edit3D
{
	/// <summary>
	/// Presenter for the 3D edit screen. It also answers mouse and key input, which lets it keep
	/// clicks on its top menu, or made during a drag, away from whatever handles them next.
	/// </summary>
	public class Edit3DView : ViewPresenter
    {
        public delegate void OnClickGoodsItem(GameObject obj, object userObj);

        /// <summary>
        /// Cleared only in ExitLights within this class; it is public so that it can be set from
        /// outside.
        /// </summary>
        [HideInInspector]
        public bool m_IsLightModel = false;
        /// <summary>
        /// While true, the drag quad is drawn on each UI render and every mouse button handler here
        /// swallows the click. Left-button up ends the drag through EndClickUIItem; right-button up
        /// clears only this flag.
        /// </summary>
        [HideInInspector]
        public bool m_IsDragMove = false;
        [SerializeField]
        private GameObject m_HouseModelBtn;
        [SerializeField]
        private GameObject m_ToolBtn;
        [SerializeField]
        private GameObject ToolPanel;
        [SerializeField]
        private GameObject m_PlanInfoBtn;
        [SerializeField]
        private GameObject m_CloseChangeHouseBtn;
        [SerializeField]
        private GameObject m_ChangeHousePanel;
        [SerializeField]
        private GameObject m_ChangeHouseBtn;
        [SerializeField]
        private GameObject m_ReplaceHouseBtn;
        [SerializeField]
        private GameObject m_ChangeHouseModelBtn;
        [SerializeField]
        private GameObject m_HouseBtnSubpanel;
        [SerializeField]
        private GameObject m_OpenHouseBtn;
        [SerializeField]
        private GameObject m_SaveBtn;
        [SerializeField]
        private GameObject m_SaveAsBtn;
        [SerializeField]
        private GameObject m_ClearBtn;
        [SerializeField]
        private GameObject m_ClearSubpanel;
        [SerializeField]
        private GameObject m_ClearFurnituresBtn;
        [SerializeField]
        private GameObject m_ClearObjGroupBtn;
        [SerializeField]
        private GameObject m_ClearLightsBtn;
        [SerializeField]
        private GameObject m_NewCombosBtn;
        [SerializeField]
        private GameObject m_CombosMgrBtn;
        [SerializeField]
        private GameObject m_UndoBtn;
        [SerializeField]
        private GameObject m_RecoverBtn;
        [SerializeField]
        private GameObject m_ExportBtn;
        [SerializeField]
        private GameObject m_ExportSubPanel;
        [SerializeField]
        private GameObject m_ExportQuotationBtn;
        [SerializeField]
        private GameObject m_Export3DmaxBtn;
        [SerializeField]
        private GameObject m_RenderBtn;
        [SerializeField]
        private GameObject m_RenderSubBtn;
        [SerializeField]
        private GameObject m_HRayRender;
        [SerializeField]
        private GameObject m_VRayRender;
        [SerializeField]
        private GameObject m_2DDraw;
        [SerializeField]
        private GameObject m_ShowOrder;
        [SerializeField]
        private GameObject m_ShowGoodsBtn;
        [SerializeField]
        private GameObject m_ShowGoodsSubPanel;
        [SerializeField]
        private Toggle m_ShowFurniture;
        [SerializeField]
        private Toggle m_ShowDecorativeLighting;
        [SerializeField]
        private Toggle m_ShowDropCelling;
        [SerializeField]
        private GameObject m_ShowPanoramaList;
        [SerializeField]
        private GameObject m_ComboBtn;
        [SerializeField]
        private GameObject m_ComboSubBtn;
        /// <summary>
        /// Three parallel arrays read by the same index in ChangeMenuSpacing. Both position arrays
        /// need at least as many entries as this one.
        /// </summary>
        [SerializeField]
        private GameObject[] m_ListPanelItems;
        /// <summary>
        /// Placeholders whose anchoredPosition is copied onto the menu items at narrow screen
        /// widths.
        /// </summary>
        [SerializeField]
        private GameObject[] m_ListPanelItemsPos;
        /// <summary>
        /// Placeholders whose anchoredPosition is copied onto the menu items at wide screen widths.
        /// </summary>
        [SerializeField]
        private GameObject[] m_ListPanelItemsWPos;
        /// <summary>
        /// Screen points inside this rect are consumed by the mouse handlers so they do not act on
        /// the scene underneath.
        /// </summary>
        [SerializeField]
        private RectTransform m_TopMenuPanel;
        [SerializeField]
        private GameObject LeftLightsPanel;
        [SerializeField]
        private GameObject m_CondoletopBtn;
        [SerializeField]
        private GameObject m_AmbryBtn;
        [SerializeField]
        private GameObject m_FlootBtn;
        [SerializeField]
        private GameObject m_WallFaceToolBtn;
        
        /// <summary>
        /// Refreshed on each OnMouseMove; it is the centre of the dragged quad.
        /// </summary>
        private Vector2 m_MousePos; //鼠标的位置
        /// <summary>
        /// EndClickUIItem resets the drag state only when both this and m_ObjUserData are non-null.
        /// </summary>
        private GameObject m_lightItem = null;
        private object m_ObjUserData = null;
        /// <summary>
        /// Texture drawn on the drag quad; while it is null, DrawUIImg draws nothing.
        /// </summary>
        private Texture2D m_Texture = null;

        /// <summary>
        /// Holds the chosen hpack path until OpenHouse runs, which may happen only after an
        /// asynchronous save.
        /// </summary>
        private string m_loadHpackPath;
        /// <summary>
        /// The action waiting behind the save prompt. It must be set before ConfirmSaveHouseFile is
        /// called, because that method either invokes it directly or passes it to the save as its
        /// completion callback.
        /// </summary>
        private StateCallBackFunc m_funRequestHouseFile;
        /// <summary>
        /// Completion callback kept for the new-combo flow; it opens the combo web view.
        /// </summary>
        private StateCallBackFunc m_saveSuccess;

        /// <summary>
        /// Calls the base first, then initialises the spawn load progress singleton, then binds
        /// every listener. Each handler receives the GameObject that raised the event.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            Sington<SpawnsLoadProgress>.Instance().Init();
            
            UIEventListener.Get(m_HouseModelBtn).onEnter = EnterHouseModelBtn;
            UIEventListener.Get(m_HouseModelBtn).onExit = ExitHouseModelBtn;

            UIEventListener.Get(m_ChangeHouseBtn).onClick = ClickChangeHouseBtn;
            UIEventListener.Get(m_OpenHouseBtn).onClick = ClickOpenHouseBtn;
            
            UIEventListener.Get(m_PlanInfoBtn).onClick = ClickPlanInfoBtn;
            
            UIEventListener.Get(m_ToolBtn).onEnter = EnterToolBtn;
            UIEventListener.Get(m_ToolBtn).onExit = ExitToolBtn;
            UIEventListener.Get(m_CondoletopBtn).onClick = ClickCondoletopBtn;
            UIEventListener.Get(m_AmbryBtn).onClick = ClickAmbryBtn;
            UIEventListener.Get(m_FlootBtn).onClick = ClickFloorBtn;
            UIEventListener.Get(m_WallFaceToolBtn).onClick = ClickWallFaceToolBtn;
            
            UIEventListener.Get(m_SaveBtn).onClick = ClickSaveBtn;
            UIEventListener.Get(m_SaveAsBtn).onClick = ClickSaveAsBtn;
            // Save, Save As, Undo and Redo share the hover handlers that show the icon of the
            // hovered button as an alert image.
            UIEventListener.Get(m_SaveBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_SaveBtn).onExit = OnExitAlert;
            UIEventListener.Get(m_SaveAsBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_SaveAsBtn).onExit = OnExitAlert;

            UIEventListener.Get(m_ClearBtn).onEnter = EnterClearBtn;
            UIEventListener.Get(m_ClearFurnituresBtn).onClick = ClickClearFurnituresBtn;
            UIEventListener.Get(m_ClearObjGroupBtn).onClick = ClickClearObjGroupBtn;
            UIEventListener.Get(m_ClearLightsBtn).onClick = ClickClearLightsBtn;
            UIEventListener.Get(m_ChangeHouseModelBtn).onClick = ClickChangeHouseModelBtn;
            UIEventListener.Get(m_NewCombosBtn).onClick = ClickNewCombosBtn;
            UIEventListener.Get(m_CombosMgrBtn).onClick = ClickCombosMgrBtn;

            // The same toggle handler is bound to enter and exit. Entering flips the subpanel on
            // and leaving flips it back off, provided it starts hidden and the two events stay
            // paired. The render, show-goods and combo buttons below use the same pattern.
            UIEventListener.Get(m_ExportBtn).onEnter = OnEnterExportBtn;
            UIEventListener.Get(m_ExportBtn).onExit = OnEnterExportBtn;
            UIEventListener.Get(m_ExportQuotationBtn).onClick = OnClickExportQuotationBtn;
            UIEventListener.Get(m_Export3DmaxBtn).onClick = OnClickExport3DmaxBtn;

            UIEventListener.Get(m_RenderBtn).onEnter = OnEnterRender;
            UIEventListener.Get(m_RenderBtn).onExit = OnEnterRender;
            UIEventListener.Get(m_HRayRender).onClick = OnClickHrayRender;
            UIEventListener.Get(m_VRayRender).onClick = OnClickVrayRender;

            UIEventListener.Get(m_UndoBtn).onClick = OnClickUndo;
            UIEventListener.Get(m_RecoverBtn).onClick = OnClickRecover;
            UIEventListener.Get(m_UndoBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_UndoBtn).onExit = OnExitAlert;
            UIEventListener.Get(m_RecoverBtn).onEnter = OnEnterAlert;
            UIEventListener.Get(m_RecoverBtn).onExit = OnExitAlert;

            UIEventListener.Get(m_ShowOrder).onClick = ClickShowOrder;

            UIEventListener.Get(m_ShowGoodsBtn).onEnter = EnterShowGoods;
            UIEventListener.Get(m_ShowGoodsBtn).onExit = EnterShowGoods;
            UIEventListener.Get(m_ComboBtn).onEnter = EnterComboBtn;
            UIEventListener.Get(m_ComboBtn).onExit = EnterComboBtn;
            UIEventListener.Get(m_ShowFurniture.gameObject).onClick = ClickShowFurniture;
            UIEventListener.Get(m_ShowDecorativeLighting.gameObject).onClick = ClickShowDecorativeLighting;
            UIEventListener.Get(m_ShowDropCelling.gameObject).onClick = ClickShowDropCelling;

            UIEventListener.Get(m_2DDraw).onClick = Click2DDraw;
            UIEventListener.Get(m_ReplaceHouseBtn).onClick = ClickReplaceHouseBtn;

            UIEventListener.Get(m_CloseChangeHouseBtn).onClick = ClickCloseChangeHouseBtn;

            UIEventListener.Get(m_ShowPanoramaList).onClick = ClickPanoramaList;
        }

        /// <summary>
        /// Closes the change-house panel before opening the combo manager web view.
        /// </summary>
        void ClickCombosMgrBtn(GameObject go)
        {
            m_ChangeHousePanel.SetActive( false );
            Sington<UIHelper>.Instance().ShowModelCombosManageWebView( true );
        }

        /// <summary>
        /// Clears GlobalJSFunctions.CombosGuid so the web view starts a new combo. A house with no
        /// file GUID is first saved through SaveIn3DState, and the view opens from that save's
        /// callback; a house that already has a file GUID opens the view immediately.
        /// </summary>
        void ClickNewCombosBtn(GameObject go)
        {
            m_saveSuccess = CombosSaveSuccessCB;
            GlobalJSFunctions.CombosGuid = "";
            if( string.IsNullOrEmpty( Sington<House>.Instance().HouseInfos.m_strFileGuid ) )
            {
                SaveIn3DState( m_saveSuccess );
            }
            else
            {
                m_ChangeHousePanel.SetActive( false );
                CombosSaveSuccessCB();
            }
        }

        void CombosSaveSuccessCB()
        {
            Sington<UIHelper>.Instance().ShowModelCombosWebView( true );
        }

        void ClickReplaceHouseBtn(GameObject go)
        {
            m_ChangeHousePanel.SetActive( false );
            Sington<UIHelper>.Instance().ShowReplaceHouseModelView( true );
        }

        void ClickChangeHouseModelBtn(GameObject go)
        {
            Sington<UIHelper>.Instance().ShowHouseModifyView( true );
        }

        void ClickCloseChangeHouseBtn(GameObject go)
        {
            m_ChangeHousePanel.SetActive( false );
        }

        void ClickPanoramaList(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowPanoramaListWebView( true );
        }

        /// <summary>
        /// Needs a child named "Image" that carries an Image component. Its sprite is shown at that
        /// child's world position.
        /// </summary>
        void OnEnterAlert(GameObject obj)
        {
            Transform tImageTran = obj.transform.Find( "Image" );
            Sington<UIHelper>.Instance().ShowAlertImgView( true, tImageTran.GetComponent<Image>().sprite, tImageTran.position );
        }

        void OnExitAlert(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowAlertImgView( false );
        }

        /// <summary>
        /// Enables Undo only when UndoCount is above zero and Recover only when RedoCount is above
        /// zero. It is passed as the completion callback to every End, Undo and Redo here so the
        /// buttons follow the history. Undo and Redo read these interactable flags, so a stale
        /// state also blocks Ctrl+Z and Ctrl+Y.
        /// </summary>
        public void UpdateUndoRedo()
        {
            var actionMgr = ActionManager.Get( ActionType.AMT_3D );
            m_UndoBtn.GetComponent<Button>().interactable = (actionMgr.UndoCount > 0);
            m_RecoverBtn.GetComponent<Button>().interactable = (actionMgr.RedoCount > 0);
        }

        /// <summary>
        /// Resets the autosave timer and shows the goods web view. It then picks the menu layout by
        /// screen width: 1920 gives the wide positions, while exactly 1680 gives the narrow ones
        /// because the test is strict. Finally it re-applies the three show flags stored on House,
        /// so the toggles and the scene match.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            Sington<SettingOperation>.Instance().ResetAutoSaveTime();
            Sington<UIHelper>.Instance().ShowGoodsWebView( true );
            if( Screen.width > 1680 )
            {
                ChangeMenuSpacing( true );
            }
            else
            {
                ChangeMenuSpacing( false );
            }

            UpdateUndoRedo();
            ShowDropCelling( Sington<House>.Instance().IsShowDropCeiling);
            ShowDecorativeLighting(Sington<House>.Instance().IsShowDecLight);
            ShowFurnitures( Sington<House>.Instance().IsShowFurniture);
        }

        /// <summary>
        /// Hides the two web views that this screen opens and that would otherwise stay on screen.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
            Sington<UIHelper>.Instance().ShowGoodsWebView( false );
            Sington<UIHelper>.Instance().ShowReplaceHouseModelView( false );
        }

        /// <summary>
        /// Clears the selection after base.Show, whether the view is being shown or hidden.
        /// </summary>
        public override void Show(bool active , ViewType eType)
        {

            base.Show(active,eType);
            Sington<SelectionManager>.Instance().Clear();
        }

        void ClickPlanInfoBtn( GameObject obj )
        {
            Sington<UIHelper>.Instance().ShowBluePrintInfo(true);
        }

        void OnEnterExportBtn(GameObject obj)
        {
            m_ExportSubPanel.SetActive(!m_ExportSubPanel.activeInHierarchy);
        }

        /// <summary>
        /// A dirty house must be saved before the quotation view opens, so the user is asked first;
        /// a clean house opens the view directly.
        /// </summary>
        void OnClickExportQuotationBtn(GameObject obj)
        {
            if (Sington<House>.Instance().IsDirty())
            {
                Sington<UIHelper>.Instance().ShowMessageBox

                    ( "提示", "导出清单会保存当前方案,是否继续?",
                      MessageBoxStyle.MB_YESNO,
                      OnClickExportQuotationBtnCallBack, true
                    );
            }
            else
            {
                Sington<UIHelper>.Instance().ShowHouseQuotationWebView( true );
            }
        }

        /// <summary>
        /// The message box passes the clicked button, and its name decides the outcome. "YesBtn"
        /// saves and then opens the quotation view from the save callback; any other button only
        /// closes the box.
        /// </summary>
        void OnClickExportQuotationBtnCallBack(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            string strType = obj.name;
            if (strType == "YesBtn")
            {
                SaveIn3DState(() =>
                {
                    Sington<UIHelper>.Instance().ShowHouseQuotationWebView( true );
                });
            }
        }

        void OnClickExport3DmaxBtn(GameObject obj)
        {
            if (Sington<House>.Instance().IsDirty())
            {
                Sington<UIHelper>.Instance().ShowMessageBox

                    ( "提示", "导出场景会保存当前方案,是否继续?",
                      MessageBoxStyle.MB_YESNO,
                      OnClickExport3DmaxBtnCallBack, true
                    );
            }
            else
            {
                Sington<UIHelper>.Instance().ShowExport3DmaxView( true );
            }
        }

        /// <summary>
        /// Same flow as the quotation callback: "YesBtn" saves and then opens the export view, and
        /// anything else just closes the box.
        /// </summary>
        void OnClickExport3DmaxBtnCallBack(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            string strType = obj.name;
            if (strType == "YesBtn")
            {
                SaveIn3DState(() =>
                {
                    Sington<UIHelper>.Instance().ShowExport3DmaxView( true );
                });
            }
        }

        private void OnEnterRender(GameObject obj)
        {
            m_RenderSubBtn.SetActive(!m_RenderSubBtn.activeInHierarchy);
        }

        private void OnClickHrayRender(GameObject obj)
        {
            GotoHrayRender();
        }

        private void OnClickVrayRender(GameObject obj)
        {
            GotoVrayRender();
        }

        /// <summary>
        /// Sets CurrentLightAppliedType before GotoRender because LightsProsses reads that value to
        /// choose which light logic group to check and update.
        /// </summary>
        public void GotoVrayRender()
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor(); 
            floor.CurrentLightAppliedType = LightAppliedType.Applied3dMaxVary;
            floor.CurrentHSLightGroupMgr.ApplideVrayLightGroup(floor);
            GotoRender();
        }

        /// <summary>
        /// Same sequence as GotoVrayRender, but with the AppliedRenderServer type and the Hray
        /// light group.
        /// </summary>
        public void GotoHrayRender()
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            floor.CurrentLightAppliedType = LightAppliedType.AppliedRenderServer;
            floor.CurrentHSLightGroupMgr.ApplideHrayLightGroup( floor );
            GotoRender();
        }

        /// <summary>
        /// Lights are processed first so that the saved file or the render state sees the final
        /// layout. A dirty house has its cache file deleted and is saved via SaveState.DoSave
        /// toward Render_RoamState. A clean house switches to Render_RoamState without saving.
        /// </summary>
        public void GotoRender()
        {
            LightsProsses();
            if (Sington<House>.Instance().IsDirty())
            {
                var cachePath = Sington<UserHelper>.Instance().GenerateCacheFilePath();

                if ( !string.IsNullOrEmpty(cachePath) && System.IO.File.Exists(cachePath) )
                {
                    EmFile.Delete(cachePath);
                }
                    
                // Render_RoamState is given as the state type, and the current state is recorded
                // separately in preStateType.
                var svO = new SavingOptions( typeof(Render_RoamState), HouseType.e_3DType, cachePath, false );
                var bs = Sington<StateMgr>.Instance().GetCurState();
                svO.preStateType = bs.GetType();
                SaveState.DoSave(svO);
            }
            else
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof(Render_RoamState));
            }
        }

        /// <summary>
        /// Turns light mode off in the settings panel, slides the goods panel in and the lights
        /// panel out, and clears m_IsLightModel.
        /// </summary>
        public void ExitLights()
        {
            Sington<UIController>.Instance().GetView<Edit3DSettingView>().Get3DSettingPanleInstance().UpdateLightModelState(false);
            SetLeftPanel(ThreeDLeftPanel.GoodsPanel, true);
            SetLeftPanel(ThreeDLeftPanel.LightsPanel, false);
            m_IsLightModel = false;
        }

        /// <summary>
        /// Hands m_ClearSubpanel to the alert subpanel view, which shows it as the Edit3DClear
        /// type.
        /// </summary>
        void EnterClearBtn(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowAlertSubPanelView(true, AlertSubPanelView.SubPanelType.Edit3DClear, m_ClearSubpanel);
        }

        void ExitClearBtn(GameObject obj)
        {

        }

        /// <summary>
        /// Uses GetAllFurnitures(true) to check for furniture. An empty result only logs a message;
        /// otherwise the user confirms and ClearFurnitures does the deletion.
        /// </summary>
        public void ClickClearFurnituresBtn(GameObject obj)
        {
            if (Sington<House>.Instance().GetAllFurnitures(true).Count <= 0)
            {
                Sington<UIHelper>.Instance().LogMessage("当前无单独家具！", MessageColor.Black);
            }
            else
            {
                Sington<UIHelper>.Instance().ShowMessageBox
                    ( "提示", "确定要清空家具吗？",
                        MessageBoxStyle.MB_YESNO, ClearFurnitures, true
                    );
            }
        }

        /// <summary>
        /// Same pattern as the furniture clear, but counts object groups through
        /// GetAllObjGroup(true).
        /// </summary>
        public void ClickClearObjGroupBtn(GameObject obj)
        {
            if (Sington<House>.Instance().GetAllObjGroup(true).Count <= 0)
            {
                Sington<UIHelper>.Instance().LogMessage("当前无打组家具！", MessageColor.Black);
            }
            else
            {
                Sington<UIHelper>.Instance().ShowMessageBox
                    ( "提示", "确定要清空家具打组吗？",
                        MessageBoxStyle.MB_YESNO, ClearObjGroup, true
                    );
            }
        }

        /// <summary>
        /// Unlike the other two clear buttons, there is no empty check, so the confirmation is
        /// always shown.
        /// </summary>
        void ClickClearLightsBtn(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowMessageBox

                ( "提示", "确定要清空灯光吗？",
                  MessageBoxStyle.MB_YESNO, ClearLights, true
                );
        }

        /// <summary>
        /// Runs only on "YesBtn". All furniture goes into one Obj3DDeleteAction between Begin and
        /// End, so a single undo restores it all. Afterwards the right menu is switched to None and
        /// the axis and menu are hidden.
        /// </summary>
        void ClearFurnitures(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            string strType = obj.name;
            if (strType == "YesBtn")
            {
                var furList = Sington<House>.Instance().GetAllFurnitures(true);
                // Copies the items into a List<Object3D>, which is the argument Obj3DDeleteAction
                // receives here.
                var objs = new List<Object3D>();
                for (int i = 0; i < furList.Count; ++i)
                {
                    objs.Add(furList[i]);
                }

                var actionMgr = ActionManager.Get(ActionType.AMT_3D);
                actionMgr.Begin<Obj3DDeleteAction>( objs );
                actionMgr.End( UpdateUndoRedo );
                ( Sington<StateMgr>.Instance().GetCurState() as ThreeDState).RightMenuSwitch( View3DFlag.None );
                Sington<Axis3D>.Instance().HideAxis();
                Sington<RightMenuImplement>.Instance().HideMenu();
            }
        }

        /// <summary>
        /// Hides the right menu and the axis before deleting. The object-group list goes straight
        /// into ObjGroupDeleteAction as one undoable step.
        /// </summary>
        void ClearObjGroup(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            string strType = obj.name;
            if (strType == "YesBtn")
            {
                ( Sington<StateMgr>.Instance().GetCurState() as ThreeDState).RightMenuSwitch( View3DFlag.None );
                Sington<Axis3D>.Instance().HideAxis();
                var objs = Sington<House>.Instance().GetAllObjGroup(true);
                var actionMgr = ActionManager.Get( ActionType.AMT_3D );
                actionMgr.Begin<ObjGroupDeleteAction>( objs );
                actionMgr.End( UpdateUndoRedo );
                Sington<RightMenuImplement>.Instance().HideMenu();
            }
        }

        /// <summary>
        /// Same as ClearFurnitures but for GetAllLights(true); the right-click menu is not hidden
        /// here.
        /// </summary>
        void ClearLights(GameObject obj)
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            string strType = obj.name;
            if (strType == "YesBtn")
            {
                var lightsList = Sington<House>.Instance().GetAllLights(true);
                var objs = new List<Object3D>();
                for (int i = 0; i < lightsList.Count; ++i)
                {
                    objs.Add(lightsList[i]);
                }

                var actionMgr = ActionManager.Get(ActionType.AMT_3D);
                actionMgr.Begin<Obj3DDeleteAction>(objs);
                actionMgr.End( UpdateUndoRedo );
                ( Sington<StateMgr>.Instance().GetCurState() as ThreeDState).RightMenuSwitch( View3DFlag.None );
                Sington<Axis3D>.Instance().HideAxis();
            }
        }

        void EnterHouseModelBtn(GameObject obj)
        {
            m_HouseBtnSubpanel.SetActive(true);
        }

        void ExitHouseModelBtn(GameObject obj)
        {
            m_HouseBtnSubpanel.SetActive(false);
        }

        void Click2DDraw(GameObject obj)
        {
            DoEnter2D();
        }

        /// <summary>
        /// Closes the house subpanel and the change-house panel, restores the goods panel and hides
        /// the lights panel, then starts the asynchronous switch to DimensionSwitchState.
        /// </summary>
        void DoEnter2D()
        {
            ExitHouseModelBtn( null );
            SetLeftPanel(ThreeDLeftPanel.GoodsPanel,true);
            SetLeftPanel(ThreeDLeftPanel.LightsPanel,false);
            m_ChangeHousePanel.SetActive( false );
            Sington<StateMgr>.Instance().GotoStateAsync(typeof( DimensionSwitchState ) );
        }

        /// <summary>
        /// After asking for the 2D switch, sets House.ClearCanvas and deletes every light on the
        /// current floor.
        /// </summary>
        void ClickChangeHouseBtn(GameObject obj)
        {
            DoEnter2D();
            Sington<House>.Instance().ClearCanvas = true;
			Sington<House>.Instance().GetCurrentFloor().DeleteAllLights();
        }
        
        
        /// <summary>
        /// A file dialog returning 0 ends the method. For a non-empty path it resets the House show
        /// flags and the matching toggles, requests camera initialisation, and clears the 3D undo
        /// history with a null callback, so the undo buttons are not refreshed here. It then queues
        /// OpenHouse behind the save prompt.
        /// </summary>
        void ClickOpenHouseBtn(GameObject obj)
        {
            ExitHouseModelBtn( null );
            string outPath = null;
            if( StaticFuncs.DisplayFileSelect( PcWindowsSetting.ParentHandle, "打开方案", "hpack文件(*.hpack)|*.hpack||", ref outPath ) == 0 )
            {
                return;
            }
            if (!string.IsNullOrEmpty(outPath))
            {
                Sington<House>.Instance().IsLocalOpen = true;
                Sington<House>.Instance().ResetShowStatus();
                ResetShowBtnStatus();
                Sington<House>.Instance().InitCamera = true;
                ActionManager.Get(ActionType.AMT_3D).Clear(null);
                m_loadHpackPath = outPath;
                m_funRequestHouseFile = OpenHouse;
                ConfirmSaveHouseFile();
            }
            m_HouseBtnSubpanel.SetActive( false );
        }

        /// <summary>
        /// The loading path must be set on House before LoadHpackState is entered.
        /// </summary>
        void OpenHouse()
        {
            Sington<House>.Instance().SetLoadingPath(m_loadHpackPath);
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(LoadHpackState));
        }

        /// <summary>
        /// Precondition: m_funRequestHouseFile is set. A dirty house triggers the save prompt; a
        /// clean one runs the pending action now.
        /// </summary>
        protected void ConfirmSaveHouseFile()
        {
            if (Sington<House>.Instance().IsDirty() )
            {
                Sington<UIHelper>.Instance().ShowMessageBox
                    (
                        "提示", "是否保存?",
                        MessageBoxStyle.MB_YESNO,
                        OnConfirmHasDirty, true
                    );
            }
            else
            {
                m_funRequestHouseFile();
            }
        }

        /// <summary>
        /// "YesBtn" starts DoSaveOffState as a coroutine on SystemManager, with an empty path and
        /// the pending action as its completion callback. "NoBtn" deletes the autosave file and
        /// then runs the action. Any other name does nothing, which drops the pending action.
        /// </summary>
        protected void OnConfirmHasDirty( GameObject obj )
        {
            Sington<UIHelper>.Instance().HideMessageBox();
            string strName = obj.name;

            if (strName == "YesBtn")
            {
                SingtonWithComponent<SystemManager>.Instance().StartCoroutine(
                    SaveState.DoSaveOffState(
                        new SavingOptions(Sington<StateMgr>.Instance().GetCurState().GetType(),
                            HouseType.e_3DType, "", false, m_funRequestHouseFile
                        )
                    )
                );
            }
            else if (strName == "NoBtn")
            {
                Sington<AutoSaveManager>.Instance().DeleteAutoSaveFile(false);
                m_funRequestHouseFile();
            }
        }

        /// <summary>
        /// Marks the model with OpenOrder, deletes the cache file, and starts a DoSaveState
        /// coroutine to that path. There is no dirty check, so this always saves.
        /// </summary>
        private void ClickShowOrder(GameObject obj)
        {
            var model = m_Model.Cast<Edit3DModel>();
            model.OpenOrder = true;

            var cachePath = Sington<UserHelper>.Instance().GenerateCacheFilePath();

            if (System.IO.File.Exists(cachePath))
            {
                EmFile.Delete(cachePath);
            }

			SingtonWithComponent<SystemManager>.Instance().StartCoroutine(
				SaveState.DoSaveState(
					new SavingOptions
					(
						Sington<StateMgr>.Instance().GetCurState().GetType(), HouseType.e_3DType, cachePath, false
					)
				)
			);
        }

        void EnterShowGoods( GameObject obj )
        {
            m_ShowGoodsSubPanel.SetActive( !m_ShowGoodsSubPanel.activeInHierarchy );
        }

        void EnterComboBtn(GameObject obj)
        {
            m_ComboSubBtn.SetActive(!m_ComboSubBtn.activeInHierarchy);
        }

        void ClickShowFurniture(GameObject obj)
        {
            ShowFurnitures( m_ShowFurniture.isOn );

        }

        void ClickShowDecorativeLighting( GameObject obj )
        {
            ShowDecorativeLighting( m_ShowDecorativeLighting.isOn );
        }

        void ClickShowDropCelling(GameObject obj)
        {
            ShowDropCelling( m_ShowDropCelling.isOn );
        }

        /// <summary>
        /// Sets the toggle as well, so calls from OnShow keep it in step. Furniture, object groups
        /// and cupboard groups are all switched together, and the flag is stored on House so the
        /// next OnShow restores it.
        /// </summary>
        public void ShowFurnitures( bool bShow )
        {
            m_ShowFurniture.isOn = bShow;
			Sington<House>.Instance().ShowFurnitures( bShow );
			Sington<House>.Instance().ShowObjGroup( bShow );
			Sington<House>.Instance().ShowCupboardGroups( bShow );
			Sington<House>.Instance().IsShowFurniture = bShow;
        }

        /// <summary>
        /// Changes only the toggles, not House: furniture on, drop ceiling and decorative lighting
        /// off. ClickOpenHouseBtn pairs it with House.ResetShowStatus.
        /// </summary>
        public void ResetShowBtnStatus()
        {
            m_ShowFurniture.isOn = true;
            m_ShowDropCelling.isOn = false;
            m_ShowDecorativeLighting.isOn = false;
        }

        /// <summary>
        /// Updates the toggle, the visibility of drop-ceiling furniture, and the House flag that
        /// OnShow reads back.
        /// </summary>
        public void ShowDropCelling( bool bShow )
        {
            m_ShowDropCelling.isOn = bShow;
			Sington<House>.Instance().ShowDropCellingFurnitures( bShow );
            Sington<House>.Instance().IsShowDropCeiling = bShow;
        }

        /// <summary>
        /// Walks every drop ceiling in every room of the current floor and hides the SimpleCeiling
        /// polygons of its brush manager when bShow is false, or unhides them when it is true.
        /// </summary>
        private void ShowSimpleDropCeiling(bool bShow)
        {
            var rooms = Sington<House>.Instance().GetCurrentFloor().GetRooms();
            for (int i = 0; i < rooms.Count; ++i)
            {
                var dropCeilList = rooms[i].GetDropCeils();
                for (int j = 0; j < dropCeilList.Count; j++)
                {
                    BrushManager brushMgr = dropCeilList[j].GetBrushManager();
                    List<FlagPolygon> flagPolygons = brushMgr.GetPolygons(dropCeilList[j].SimpleCeiling);
                    for (int k = 0; k < flagPolygons.Count; k++)
                    {
                        brushMgr.PolygonHidden(flagPolygons[k], !bShow);
                    }
                }
            }
        }

        /// <summary>
        /// Decorative lighting is driven through the House ceiling-furniture visibility, and the
        /// flag is stored for OnShow.
        /// </summary>
        public void ShowDecorativeLighting( bool bShow )
        {
            m_ShowDecorativeLighting.isOn = bShow;
			Sington<House>.Instance().ShowCeilingFurnitures( bShow );
            Sington<House>.Instance().IsShowDecLight = bShow;
        }

        void EnterToolBtn(GameObject obj)
        {
            ToolPanel.SetActive(true);
        }

        void ExitToolBtn(GameObject obj)
        {
            ToolPanel.SetActive(false);
        }

        /// <summary>
        /// Saves first (only if dirty, with no callback), enters DropCeilingEditState, and disables
        /// the main bar buttons.
        /// </summary>
        void ClickCondoletopBtn(GameObject obj)
        {
            ToolPanel.SetActive(false);
            SaveIn3DState();
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(DropCeilingEditState));
			Sington<UIController>.Instance().GetView<MainBarView>().DisableBtnOrActiveBtn( false );
        }

        /// <summary>
        /// Picks the cupboard state that matches the current view: Overlook goes to CupOLState,
        /// TopView to CupTVState, and Roam to CupRState. Any other state causes no transition, yet
        /// the House dirty mark is still called with false.
        /// </summary>
        void ClickAmbryBtn(GameObject obj)
        {
            ToolPanel.SetActive(false);
            SetLeftPanel(ThreeDLeftPanel.GoodsPanel,true);
            SetLeftPanel(ThreeDLeftPanel.LightsPanel,false);

            var curState = Sington<StateMgr>.Instance().GetCurState();
            if ( curState as OverlookState != null )
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof (CupOLState));
            }
            else if ( curState as TopViewState != null )
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof (CupTVState));
            }
            else if ( curState as RoamState != null )
            {
                Sington<StateMgr>.Instance().GotoStateAsync(typeof (CupRState), false);
            }
            Sington<House>.Instance().MarkDirty(false);
        }

        /// <summary>
        /// Closes the tool panel, enters the floor tool state, and disables the main bar buttons.
        /// </summary>
        void ClickFloorBtn(GameObject obj)
        {
            ToolPanel.SetActive(false);
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(FloorToolEnterState));
			Sington<UIController>.Instance().GetView<MainBarView>().DisableBtnOrActiveBtn( false );
        }
        
        /// <summary>
        /// Same steps as the floor tool, but enters WallFaceToolEnterState.
        /// </summary>
        void ClickWallFaceToolBtn(GameObject obj)
        {
            ToolPanel.SetActive(false);
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(WallFaceToolEnterState));
			Sington<UIController>.Instance().GetView<MainBarView>().DisableBtnOrActiveBtn( false );
        }

        void ClickSaveBtn(GameObject obj)
        {
            SaveIn3DState();
        }

        /// <summary>
        /// Shows drop ceilings while the lights are laid out, then hides them. It therefore ends
        /// with drop ceilings hidden and IsShowDropCeiling false, whatever they were before. A
        /// non-Custom layout type gets the default auto layout when its group holds no lights and
        /// no light object groups, and then has its drop-ceiling lights updated and its positions
        /// reset. Custom layouts are left as they are.
        /// </summary>
        void LightsProsses()
        {
            ShowDropCelling(true);
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            LightsAutoLayout.LightsLayoutType type = floor.CurrentHSLightGroupMgr.CurrentLightOperationType;
            LightLogicGroup hsGroup = floor.CurrentHSLightGroupMgr.GetCurrenterLightLogicGroup( floor.CurrentLightAppliedType );
            if (type != LightsAutoLayout.LightsLayoutType.Custom
                && hsGroup.HSLights.Count == 0
                && hsGroup.HSLightObjectGroup.Count == 0)
            {
                Sington<LightsAutoLayout>.Instance().AutoLightsDefault();
            }

            if (type != LightsAutoLayout.LightsLayoutType.Custom)
            {
                Sington<LightsAutoLayout>.Instance().UpdateDropCellingLight(type, Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType);
                Sington<LightsPositionDetection>.Instance().ResetLightsPos();
            }
            ShowDropCelling(false);
        }

        

        /// <summary>
        /// Does nothing when the house is clean or the cache path is empty, and in those cases
        /// stateCbFun never runs. Otherwise it deletes the old cache file, resets the autosave
        /// timer, and enters SaveState with the current state type and the callback.
        /// </summary>
        public void SaveIn3DState( StateCallBackFunc stateCbFun = null)
        {
            if (Sington<House>.Instance().IsDirty())
            {
                string cachePath = Sington<UserHelper>.Instance().GenerateCacheFilePath();
                if( !string.IsNullOrEmpty(cachePath) ){
                    if (System.IO.File.Exists(cachePath))
                    {
                        EmFile.Delete(cachePath);
                    }
                    Sington<SettingOperation>.Instance().ResetAutoSaveTime();
                    Sington<StateMgr>.Instance().GotoStateAsync(typeof(SaveState), 
                          new SavingOptions
                          (
                             Sington<StateMgr>.Instance().GetCurState().GetType(), HouseType.e_3DType, cachePath, false, stateCbFun
                          )
                    );
                }
            }
        }

        /// <summary>
        /// A dialog result of 0 cancels. Any existing file at the chosen path is deleted before
        /// SaveState is entered. This saves whether or not the house is dirty, and it passes true
        /// as the fourth option where the other saves pass false.
        /// </summary>
        void ClickSaveAsBtn(GameObject obj)
        {
            string outPath = null;
            if( StaticFuncs.DisplaySaveDialog( PcWindowsSetting.ParentHandle, "保存为", "", "", "hpack", "hpack文件(*.hpack)|*.hpack||", ref outPath ) == 0 )
            {
                return;
            }
            if( !string.IsNullOrEmpty( outPath ) )
            {
                if( System.IO.File.Exists( outPath ) )
                {
                    EmFile.Delete( outPath );
                }

                Sington<StateMgr>.Instance().GotoStateAsync
                (
                    typeof( SaveState ), new SavingOptions
                    (
                        Sington<StateMgr>.Instance().GetCurState().GetType(), HouseType.e_3DType, outPath, true
                    )
                );
            }
        }

        public void UpdateMousePos()
        {
            m_MousePos = Input.mousePosition;
        }

        // 拖拽绘画UI
        void DrawGoodsItem()
        {
            // Draws only while a drag is in progress.
            if( m_IsDragMove )
            {
                DrawUIImg();
            }
        }

        /// <summary>
        /// Builds a 30x30 quad centred on m_MousePos, with corners bottom-left, top-left, top-right
        /// and bottom-right and UVs in the same order. For a mouse at (100, 200), x runs from 85 to
        /// 115 and y from 185 to 215. An alpha of 170 out of 255 makes it about two-thirds opaque.
        /// </summary>
        void DrawUIImg()
        {
            float pointSize = 15;
            Vector2[] vertices = new Vector2[]
            {
                new Vector2( m_MousePos.x - pointSize, m_MousePos.y - pointSize ),
                new Vector2(m_MousePos.x - pointSize,m_MousePos.y + pointSize),
                new Vector2(m_MousePos.x + pointSize,m_MousePos.y + pointSize),
                new Vector2(m_MousePos.x + pointSize ,m_MousePos.y - pointSize)
            };
            Vector2[] uvs = new Vector2[]
            {
                Vector2.zero,Vector2.up,Vector2.one, Vector2.right
            };
			Material drawMat = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
            if (drawMat != null && m_Texture != null)
            {
                drawMat.SetTexture("_MainTex", m_Texture);
                drawMat.SetColor("_Color", new Color32(255, 255, 255, 170));
                GLDraw.DrawQuad2D(vertices.ToList(), uvs.ToList(), drawMat, 1);
            }
        }

        /// <summary>
        /// Forwards the UI render hook to the drag drawing.
        /// </summary>
        public override void OnRenderUI()
        {
            DrawGoodsItem();
        }

        /// <summary>
        /// If either value is null, nothing is reset, but OnLButtonUp still consumes the click.
        /// </summary>
        public void EndClickUIItem()
        {
            if (m_ObjUserData != null && m_lightItem != null)
            {
                //先判断，不要先清理状态，导致创建列表对象还没来得及使用就给清理了
                m_IsDragMove = false;
                m_ObjUserData = null;
                m_lightItem = null;
            }
        }

        /// <summary>
        /// Ctrl+Z undoes and Ctrl+Y redoes; only a single left or right Ctrl state matches. Y and Z
        /// return true even without Ctrl, so the key is consumed; other keys return false.
        /// </summary>
        public override bool OnKeyDown(KeyCode key, PressedKey eKeyStat )
        {
            switch (key)
            {
                case KeyCode.Y:
                    {
                        if (eKeyStat == PressedKey.PK_LeftCtrl || eKeyStat == PressedKey.PK_RightCtrl)
                        {
                            Redo();
                        }
                        return true;
                    }
                case KeyCode.Z:
                    {
                        if (eKeyStat == PressedKey.PK_LeftCtrl || eKeyStat == PressedKey.PK_RightCtrl)
                        {
                            Undo();
                        }
                        return true;
                    }
            }

            return false;
        }

        void OnClickUndo(GameObject obj)
        {
            Undo();
        }

        void OnClickRecover(GameObject obj)
        {
            Redo();
        }

        /// <summary>
        /// Goes through the button's interactable flag, so keyboard undo follows the same rule as
        /// the button. UpdateUndoRedo refreshes both buttons afterwards.
        /// </summary>
        void Undo()
        {
            Button undoBtn = m_UndoBtn.GetComponent<Button>();
            if ( undoBtn && undoBtn.interactable )
            {
                ActionManager.Get( ActionType.AMT_3D ).Undo( UpdateUndoRedo );
            }
        }

        /// <summary>
        /// Mirrors Undo, gated on the Recover button's interactable flag.
        /// </summary>
        void Redo()
        {
            Button redoBtn = m_RecoverBtn.GetComponent<Button>();
            if ( redoBtn && redoBtn.interactable )
            {
                ActionManager.Get( ActionType.AMT_3D ).Redo( UpdateUndoRedo );
            }
        }

        /// <summary>
        /// Copies onto each menu item the anchoredPosition of the placeholder at the same index,
        /// taken from the wide or the narrow array.
        /// </summary>
        public void ChangeMenuSpacing(bool isWide)
        {
            for (int i = 0; i < m_ListPanelItems.Length; i++)
            {
                var rectTrans = m_ListPanelItems[i].GetComponent<RectTransform>();
                if (isWide)
                {
                    var posRe = m_ListPanelItemsWPos[i].GetComponent<RectTransform>();
                    rectTrans.anchoredPosition = posRe.anchoredPosition;
                }
                else
                {
                    var posRe = m_ListPanelItemsPos[i].GetComponent<RectTransform>();
                    rectTrans.anchoredPosition = posRe.anchoredPosition;
                }
            }
        }

        /// <summary>
        /// A camera switch refreshes the minimap. A menu-list change re-applies the width-based
        /// layout and then clears its flag, so it runs once per request; IsCameraSwitch is not
        /// cleared here.
        /// </summary>
        public override void ApplyModelChanged()
        {
            var model = m_Model.Cast<Edit3DModel>();
            if (model.IsCameraSwitch)
            {
                Sington<UIController>.Instance().GetView<MiniMapView>().ApplyModelChange();
            }

            if (model.IsChangeMenuList)
            {
                if (Screen.width > 1680)
                {
                    ChangeMenuSpacing(true);
                }
                else
                {
                    ChangeMenuSpacing(false);
                }

                model.IsChangeMenuList = false;
            }
        }

        /// <summary>
        /// After the base handling, the map texture is rebuilt, and a top view re-fits itself to
        /// the house at the new size.
        /// </summary>
        public override void OnResolutionChanged(float width, float height)
        {
            base.OnResolutionChanged(width, height);
			MainGameLoop.Get().UpdateMapTexture();
            StateMgr stateMgr = Sington<StateMgr>.Instance();
            BaseState baseState = stateMgr.GetCurState();
            if (baseState as TopViewState != null)
            {
                ((TopViewState)baseState).AdjustToHouse();
            }
        }

        /// <summary>
        /// Returning true consumes the press, which happens during a drag or when the point is
        /// inside the top menu.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                return true;
            }

            if (ScreenPointTest(m_TopMenuPanel, pos))
            {
                return true;
            }

            if (ScreenPointTest(m_TopMenuPanel, pos))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A release during a drag ends it through EndClickUIItem and is consumed.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                EndClickUIItem();

                return true;
            }


            if (ScreenPointTest(m_TopMenuPanel, pos))
            {
                return true;
            }
            return false;
        }

        public override bool OnRButtonDown(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                return true;
            }

            if (ScreenPointTest(m_TopMenuPanel, pos))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A right release during a drag cancels it by clearing only m_IsDragMove; the item and
        /// user data stay set.
        /// </summary>
        public override bool OnRButtonUp(Vector3 pos)
        {
            if (m_IsDragMove)
            {
                m_IsDragMove = false;
                return true;
            }


            if (ScreenPointTest(m_TopMenuPanel, pos))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records the position and returns false, so the move still reaches other handlers.
        /// </summary>
        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            UpdateMousePos();
            return false;
        }

        /// <summary>
        /// The goods panel slides only if its browser panel exists and is not in the unfolded
        /// state. Showing moves it to x = 0; hiding moves it to x = -(width + 32), for example -332
        /// for a width of 300. The y position is kept. The lights panel hides at exactly -width.
        /// </summary>
        void SetLeftPanel(ThreeDLeftPanel panel, bool bShow)
        {
            switch (panel)
            {
                case ThreeDLeftPanel.GoodsPanel:
                    {
                        var viewPresenter = Sington<UIController>.Instance().GetView<GoodsWebView>();
                        var goodPanel = viewPresenter.GetBrowserPanel();
                        if( goodPanel != null && !(viewPresenter.IsUnFoldState() ) )
                        {
                            var goodRect = goodPanel.GetComponent<RectTransform>();
                            var strat = goodRect.anchoredPosition;
                            if (bShow)
                            {
                                UITweenPos.MoveTo(goodPanel, new Vector2(0, strat.y), 1);
                            }
                            else
                            {
                                UITweenPos.MoveTo
                                    (
                                        Sington<UIController>.Instance().GetView<GoodsWebView>()
                                                             .GetBrowserPanel(),
                                       new Vector2( -goodRect.rect.width-32, strat.y ), 1
                                    );
                            }
                        }
                        break;
                    }
                case ThreeDLeftPanel.LightsPanel:
                    {
                        var leftLigPanel = LeftLightsPanel.GetComponent<RectTransform>();
                        var strat = leftLigPanel.anchoredPosition;
                        if (bShow)
                        {
                            UITweenPos.MoveTo(LeftLightsPanel, new Vector2(0, strat.y), 1);
                        }
                        else
                        {
                            UITweenPos.MoveTo(LeftLightsPanel, new Vector2(-leftLigPanel.rect.width, strat.y), 1);
                        }
                        break;
                    }
            }
        }


        /// <summary>
        /// Console command that sets the global SpawnManager flag for showing lights.
        /// </summary>
        [Console]
        public static void Show3DLights()
        {
            SpawnManager.GlobalShowLight = true;
        }

        /// <summary>
        /// Console command that checks the first selected object as a WinDoorBase and logs whether
        /// it faces outward, along with its normal. If nothing is selected or the selection is not
        /// a window or door, it logs the empty message. The unit and outer outputs are not used.
        /// </summary>
        [Console]
        public static void CheckWindoor()
        {
            WinDoorBase windoor = Sington<SelectionManager>.Instance().Selected0 as WinDoorBase;
            if (windoor != null)
            {
                bool bUnit = false, bOuter = false;
                Vector3 normal;
                bool isOuter = windoor.IsFacingOuter(out normal, out bUnit, out bOuter);
                Sington<UIHelper>.Instance().LogMessage("选中门窗是 " + (isOuter ? "户外 的，方向是" : "户内 的, 方向是") + normal, HUD.MessageColor.Black);
            }
            else
            {
                Sington<UIHelper>.Instance().LogMessage("选中门窗是空的~", HUD.MessageColor.Black);
            }
        }

        /// <summary>
        /// Console command that runs the default auto layout, has LightsEditView keep the resulting
        /// lights as its initial set, and then enters the top-view light edit state.
        /// </summary>
        [Console]
        public static void OpenLightEditor()
        {
            Sington<LightsAutoLayout>.Instance().AutoLightsDefault();
            Sington<UIController>.Instance().GetView<LightsEditView>().TempSaveInitLights();
            Sington<StateMgr>.Instance().GotoStateAsync(typeof(LightsEditTopViewState));
        }
    }
}
