/*
 * Acts as a single-instance facade that turns "show or hide this screen" requests into calls on
 * the UIController singleton and the SidePanelMgr, so callers never handle views directly.
 * DoBindWork must run before any other member: it initialises the main UI, binds each view type to
 * a named canvas with a model, and then loads the side-panel control views, and every later
 * GetView/GetModel lookup here relies on those bindings. The Show methods either pick a display
 * manner (Main, StateMain, Popup, OverLapped) or route the view into the 2D or 3D side panel, and
 * many push selection or init data into the view or its model before it appears. SetResolution
 * resizes the window and starts a coroutine that waits for the new size to take effect before
 * re-spacing menus, refreshing the toolbar and reloading web views. The Log helpers forward
 * non-empty text to the HUD model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MinoLix.UIMgr;
using MinoLix.MessageBox;
using MinoLix.LoginUI;
using MinoLix.Draw2D;
using MinoLix.MainBar;
using MinoLix.ImportImage;
using MinoLix.Edit3D;
using MinoLix.HUD;
using MinoLix.GoodsContextMenu;
using MinoLix.Setting;
using MinoLix.StatMgr;
using MinoLix.RenderView;
using MinoLix.LightsEdit;
using MinoLix.DropCeilings;
using MinoLix.CupboardTool;
using MinoLix.FloorTile;
using MinoLix.WallFace;
using UnityEngine.UI;
using UnityEngine;
using MinoLix.Game.States;
using MinoLix.WebPage;
using MinoLix.RightMenu;
using MinoLix.SidePanel;
using MinoLix.Game;
using MinoLix.Utility;
using MinoLix.Mask;
using MinoLix.Game.HouseManager;

namespace MinoLix.Tool
{
    /// <summary>
    /// Declares no fields, so every piece of state it touches lives in the controller, the
    /// side-panel manager or a bound model that is looked up again on each call.
    /// </summary>
    class UIHelper : Sington<UIHelper>
    {
        /// <summary>
        /// Registers every screen once; each Bind pairs a view type with a canvas name and a model
        /// (or null when the view has none), and later Show/GetView/GetModel calls find the view by
        /// that type.
        /// </summary>
        public void DoBindWork()
        {
            // Runs before any Bind so the main UI is in place when the views are attached.
            Sington<UIController>.Instance().InitMainUI();

            Sington<UIController>.Instance().Bind<MinoLix.MessageBox.MessageBoxView>("MessageBoxCanvas", new MessageBoxModel(), false);
            Sington<UIController>.Instance().Bind<LoginView>("LoginCanvas", new LoginModel(), false);
            Sington<UIController>.Instance().Bind<MainBarView>("MainBarCanvas", new MainBarModel(), false);

            // The 2D panels that follow are bound after Draw2DView and share its model.
            Sington<UIController>.Instance().Bind<Draw2DView>("Draw2DCanvas", new Draw2DModel(), false);
            Sington<UIController>.Instance().Bind<DrawRectModelView>("DrawRectModelCanvas", Sington<UIController>.Instance().GetModel<Draw2DView>(), false);                        
            Sington<UIController>.Instance().Bind<MinoLix.Draw2D.WallEditView>("Wall2DPanel", Sington<UIController>.Instance().GetModel<Draw2DView>(), false);
            Sington<UIController>.Instance().Bind<MinoLix.Draw2D.Draw2DGlobalView>("2DGlobalPanel", Sington<UIController>.Instance().GetModel<Draw2DView>(), false);
            Sington<UIController>.Instance().Bind<MinoLix.Draw2D.WinDoorEditView>("WindoorPanel", Sington<UIController>.Instance().GetModel<Draw2DView>(), false);
            Sington<UIController>.Instance().Bind<MinoLix.Draw2D.WallHoleView>("WallHolePanel", Sington<UIController>.Instance().GetModel<Draw2DView>(), false);
            Sington<UIController>.Instance().Bind<MinoLix.Draw2D.RailEditView>("RailEditPanel", Sington<UIController>.Instance().GetModel<Draw2DView>(), false);
            Sington<UIController>.Instance().Bind<MinoLix.Draw2D.WallLengthInputView>("WallLengthInputCanvas", Sington<UIController>.Instance().GetModel<Draw2DView>(), false);
            Sington<UIController>.Instance().Bind<MinoLix.Draw2D.PillarEditView>("PillarEditPanel", Sington<UIController>.Instance().GetModel<Draw2DView>(), false);
            Sington<UIController>.Instance().Bind<MinoLix.Draw2D.FlueEditView>("FlueEditPanel", Sington<UIController>.Instance().GetModel<Draw2DView>(), false);
            Sington<UIController>.Instance().Bind<MinoLix.Draw2D.DrawLineModelView>("DrawLineModelCanvas", Sington<UIController>.Instance().GetModel<Draw2DView>(), false);
            // HouseInfoEditorView sits inside the 2D group but is bound with a null model instead
            // of the shared Draw2D one.
            Sington<UIController>.Instance().Bind<MinoLix.Draw2D.HouseInfoEditorView>("HouseInfoCanvas", null, false);

            // Also reuses the Draw2DModel fetched from Draw2DView, so this line must stay below
            // the Draw2DView binding.
            Sington<UIController>.Instance().Bind<MinoLix.Draw2D.Draw2DMenuView>("Draw2DMenuCanvas", Sington<UIController>.Instance().GetModel<Draw2DView>(), false);

            Sington<UIController>.Instance().Bind<ImportImageView>("ImportImageCanvas", new ImportImageModel(), false);
            Sington<UIController>.Instance().Bind<MinoLix.Edit3D.Edit3DView>("Edit3DCanvas", new Edit3DModel(), false);
            // Bound with a null model; it is shown later only as a popup by ShowExport3DmaxView.
            Sington<UIController>.Instance().Bind<MinoLix.Edit3D.Export3DmaxWebView>("Export3DmaxWebView", null, false);

            // The 3D settings panel and the mini map reuse the Edit3DModel passed at the
            // Edit3DView binding just above, so Edit3DView has to be bound first.
            Sington<UIController>.Instance().Bind<Edit3DSettingView>("3DSettingPanel", Sington<UIController>.Instance().GetModel<MinoLix.Edit3D.Edit3DView>(), false);
            Sington<UIController>.Instance().Bind<MiniMapView>("MiniMapPanel", Sington<UIController>.Instance().GetModel<MinoLix.Edit3D.Edit3DView>(), false);

            Sington<UIController>.Instance().Bind<RenderIn3DView>("RenderIn3DCanvas", new RenderIn3DModel(), false);
            // The three render side panels share the RenderIn3DModel created for RenderIn3DView on
            // the previous line.
            Sington<UIController>.Instance().Bind<RenderSettingView>("RenderSettingPanel", Sington<UIController>.Instance().GetModel<RenderIn3DView>(), false);
            Sington<UIController>.Instance().Bind<RenderCameraSettingView>("CameraRenderSettingPanel", Sington<UIController>.Instance().GetModel<RenderIn3DView>(), false);
            Sington<UIController>.Instance().Bind<RenderTaskPanelView>("RenderTaskPanel", Sington<UIController>.Instance().GetModel<RenderIn3DView>(), false);

            Sington<UIController>.Instance().Bind<MinoLix.GoodsContextMenu.GoodsContextMenuView>("GoodsContextPanel", new GoodsContextMenuModel(), false);
            Sington<UIController>.Instance().Bind<GroupContextMenuView>("GroupContextPanel", null, false);

            // Leaves Bind's third argument at its default instead of the explicit false used by
            // most bindings; several later bindings do the same.
            Sington<UIController>.Instance().Bind<HouseSettingView>("2DSettingPanel", new HouseSettingModel());

            Sington<UIController>.Instance().Bind<MinoLix.Edit3D.BluePrintInfoView>("BluePrintInfoCanvas", new BluePrintInfoModel());
            Sington<UIController>.Instance().Bind<MinoLix.HUD.HUDView>("HUDCanvas", new HUDModel(), false);

            Sington<UIController>.Instance().Bind<DropCeilingEditView>("DropCeilingCanvas", new DropCeilingEditModel(), false);
            Sington<UIController>.Instance().Bind<SimpleCeilingSettingView>("SimpleCeilingSettingCanvas", null);

            Sington<UIController>.Instance().Bind<CupboardEditView>("CupnboardCanvas", new CupboardEditModel(), false);
            Sington<UIController>.Instance().Bind<CupboardUploadView>("CupboardUploadCanvas", new CupboardUploadModel());
            Sington<UIController>.Instance().Bind<NewCupboardEditView>("NewCupnboardCanvas", new NewCupboardEditModel());

            Sington<UIController>.Instance().Bind<RightMenuView>("RightMenuCanvas", null, false);
            //渲染图
            Sington<UIController>.Instance().Bind<RenderPictureView>("RenderPictureCanvas", null);
            //地砖
            Sington<UIController>.Instance().Bind<FloorToolEnterView>("FloorToolEnterCanvas", null, false);
            Sington<UIController>.Instance().Bind<FloorTileEditView>("FloorTileEditCanvas", new FloorTileEditModel());

            Sington<UIController>.Instance().Bind<LengthInputView>("LengthInputCanvas", null, false);
            Sington<UIController>.Instance().Bind<LengthLabelView>("LengthLabelCanvas", null, false);

            // Bound with only a canvas name, so both the model and the third argument take Bind's
            // defaults.
            Sington<UIController>.Instance().Bind<SettingView>("SettingViewCanvas");

            Sington<UIController>.Instance().Bind<MinoLix.WebPage.WindoorWebView>("3DWindoorPanel", new WindoorListModel());
            Sington<UIController>.Instance().Bind<GoodItemDetailView>("GoodItemDetailCanvas");
            // Constructs a separate Edit3DModel for the goods web view rather than reusing the one
            // bound to Edit3DView.
            Sington<UIController>.Instance().Bind<MinoLix.WebPage.GoodsWebView>("GoodsWebCanvas", new Edit3DModel());
            Sington<UIController>.Instance().Bind<MinoLix.WebPage.UserCenterWebView>("UserCenterWebCanvas", null, false);
            Sington<UIController>.Instance().Bind<MinoLix.WebPage.DesignNavWebView>("DesignNavWebCanvas", null, false);

            Sington<UIController>.Instance().Bind<LightsEditView>("LightsEditCanvas", new LightsEditModel(), false);
            Sington<UIController>.Instance().Bind<LightsEditTopView>("LightsEditTopViewCanvas", new LightsEditTopViewModel(), false);
            Sington<UIController>.Instance().Bind<AreaLightPanelView>("AreaLightPanel", null, false);
            Sington<UIController>.Instance().Bind<SpotLightPanelView>("SpotLightPanel", null, false);
            Sington<UIController>.Instance().Bind<PointLightPanelView>("PointLightPanel", null, false);
            Sington<UIController>.Instance().Bind<SunLightPanelView>("SunLightPanel", null, false);
            Sington<UIController>.Instance().Bind<LightsHeightPanelView>("LightsHeightPanel", null, false);

            // CupboardWebView and CupboardReplaceView each receive their own new
            // CupboardEditModel; the cupboard menu methods below write the selected group only
            // into the model bound to CupboardEditView.
            Sington<UIController>.Instance().Bind<CupboardWebView>("CupLeftPanel", new CupboardEditModel());
            Sington<UIController>.Instance().Bind<CupboardReplaceView>("CupReplaceCanvas", new CupboardEditModel(), false);

            // Like the cupboard views, the floor-tile web view gets a new FloorTileEditModel
            // distinct from FloorTileEditView's.
            Sington<UIController>.Instance().Bind<FloorTileWebView>("FloorTileWebCanvas", new FloorTileEditModel());
            Sington<UIController>.Instance().Bind<RenderPicWebView>("RenderPicWebCanvas", null, false);

            Sington<UIController>.Instance().Bind<HouseModelWebView>("ReplaceHouseModelCanvas", null, false);

            // The quick-material panel shares the Draw2DModel, so it depends on Draw2DView being
            // bound earlier in this method.
            Sington<UIController>.Instance().Bind<FastMatWebView>("FastMatPanel", Sington<UIController>.Instance().GetModel<Draw2DView>());

            Sington<UIController>.Instance().Bind<CameraVisualView>("CameraAngleCanvas", null);

            Sington<UIController>.Instance().Bind<CustomUrlWebView>("CustomUrlWebCanvas", null);

            Sington<UIController>.Instance().Bind<VrayLightSettingWebView>("VrayLightSettingWebCanvas", null);
            Sington<UIController>.Instance().Bind<VrayRendingSettingWebView>("VrayRendingSettingWebCanvas", null);

            Sington<UIController>.Instance().Bind<WallFaceToolEnterView>("WallFaceToolEnterCanvas", null, false);
            // The wall-face edit view and its left web panel are each given a fresh
            // WallFaceEditModel.
            Sington<UIController>.Instance().Bind<WallFaceEditView>("WallFaceEditCanvas", new WallFaceEditModel());
            Sington<UIController>.Instance().Bind<WallFaceLeftPanelWebView>("WallFaceLeftPanelWebCanvas", new WallFaceEditModel());

            Sington<UIController>.Instance().Bind<HouseQuotationWebView>("HouseQuotationWebCanvas", null, false);

            Sington<UIController>.Instance().Bind<WxLoginWebView>("WxLoginCanvas", null);
            Sington<UIController>.Instance().Bind<FullScreenImgCheckView>("FullScreenImgCheckCanvas", null);

            Sington<UIController>.Instance().Bind<SystemOperationView>("SystemOperationCanvas", null, false);

            Sington<UIController>.Instance().Bind<SidePanel2DCtrlView>("SidePanel2DCanvas", null, false);
            Sington<UIController>.Instance().Bind<SidePanel3DCtrlView>("SidePanel3DCanvas", null, false);
            Sington<UIController>.Instance().Bind<AlertImgView>("MainBarAlertImgCanvas", null, false);
            Sington<UIController>.Instance().Bind<AlertSubPanelView>("AlertSubPanelCanvas", null, false);
            Sington<UIController>.Instance().Bind<MaskView>("MaskCanvas", null, false);

            Sington<UIController>.Instance().Bind<DropCeilingPreview3DView>("DropCeilingPreviewCanvas", null, false);

            Sington<UIController>.Instance().Bind<DropCeilWebView>("DropCeilWebCanvas", null);
            Sington<UIController>.Instance().Bind<DropCeilPreviewWebView>("DropCeilPreviewWebCanvas", null);
            Sington<UIController>.Instance().Bind<AutoSaveWebView>("AutoSaveWebCanvas", null);
            Sington<UIController>.Instance().Bind<RenderPriceWebView>("RenderPriceWebCanvas", null);

            Sington<UIController>.Instance().Bind<HouseModifyView>("HouseModifyCanvas", null, false);
            Sington<UIController>.Instance().Bind<ObjectGroupUploadWebView>("ObjectGroupUploadWebCanvas", null);
            Sington<UIController>.Instance().Bind<EmLightObjGroupUploadWebView>("HSLightObjGroupUploadWebCanvas", null);

            Sington<UIController>.Instance().Bind<EmLightGroupListWebView>("HSLightGroupListWebViewCanvas", null);

            Sington<UIController>.Instance().Bind<GeneralWebView>("GeneralWebCanvas", null);

            // Runs after all bindings, so the side-panel control views load only once every
            // side-panel view type is registered.
            Sington<SidePanelMgr>.Instance().InitLoadSidePanelCtrlView();
        }


        /// <summary>
        /// Forwards to the controller; ShowDraw2DMenuView uses it to place the menu next to a logic
        /// object.
        /// </summary>
        public void SetViewPosition<T>(Vector2 vPos) where T : ViewPresenter
        {
            Sington<UIController>.Instance().SetViewPosition<T>(vPos);
        }

        /// <summary>
        /// Login and the main bar are the only views shown with ShowManner.Main.
        /// </summary>
        public void ShowLogin(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(LoginView), bShow, ShowManner.Main);
        }
         
        /// <summary>
        /// StateMain is the manner used for the main view of an editing mode (2D drawing, ceiling,
        /// cupboard, floor tile, wall face, 3D edit, lights).
        /// </summary>
        public void ShowDraw2D(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(Draw2DView), bShow, ShowManner.StateMain);
        }

        public void ShowHouseInfoEditorView(bool bShow)
        {
            // HouseInfoEditorView was bound with a null model, so this only toggles the popup.
            Sington<UIController>.Instance().ShowView(typeof(HouseInfoEditorView), bShow, MinoLix.UIMgr.ShowManner.Popup);
        }

        //动态物体详情
        public void ShowGoodItemDetailView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(GoodItemDetailView), bShow, MinoLix.UIMgr.ShowManner.OverLapped);
        }
        
        public void ShowDrawRectModelBox(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(DrawRectModelView), bShow, ShowManner.OverLapped);
        }

        public void ShowSuspendCelling(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(DropCeilingEditView), bShow, ShowManner.StateMain);
        }

        public void ShowCeilingLampEditView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(SimpleCeilingSettingView), bShow, ShowManner.OverLapped);
        }

        public void ShowCupboard(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(CupboardEditView), bShow, ShowManner.StateMain);
        }

        public void ShowNewCupboard(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(NewCupboardEditView), bShow, ShowManner.StateMain);
        }

        /// <summary>
        /// When showing, pushes the chosen cupboard parts into the upload model before the popup
        /// opens; hiding skips the model entirely.
        /// </summary>
        public void ShowCupboardUpload(bool bShow, List<CupboardItem> objs = null)
        {
            if (bShow)
            {
                CupboardUploadModel model3 = Sington<UIController>.Instance().GetModel<CupboardUploadView>() as CupboardUploadModel;
                // A null model, a null list or an empty list all skip SetSelectCupboardParts, so
                // no new selection is pushed and the popup opens with whatever the model already
                // holds.
                if (model3 != null && objs != null && objs.Count>0)
                {
                    model3.SetSelectCupboardParts(objs);                   
                }
            }
            Sington<UIController>.Instance().ShowView(typeof(CupboardUploadView), bShow, ShowManner.Popup);
        }

        public void ShowCupLeftPanelView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(CupboardWebView), bShow, ShowManner.OverLapped);
        }

        public void ShowFloorTileEditView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(FloorTileEditView), bShow, ShowManner.StateMain);
        }

        public void ShowFloorTileWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(FloorTileWebView), bShow, ShowManner.OverLapped);
        }

        public void ShowFloorToolEnterView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(FloorToolEnterView), bShow, ShowManner.StateMain);
        }

        public void ShowWallFaceToolEnterView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(WallFaceToolEnterView), bShow, ShowManner.StateMain);
        }

        public void ShowWallFaceEditView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(WallFaceEditView), bShow, ShowManner.StateMain);
        }

        public void ShowWallFaceLeftPanelWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(WallFaceLeftPanelWebView), bShow, ShowManner.OverLapped);
        }

        /// <summary>
        /// Besides the popup, switches the mini map's camera drawing off while the quotation page
        /// is open and back on when it closes.
        /// </summary>
        public void ShowHouseQuotationWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(HouseQuotationWebView), bShow, ShowManner.Popup);
            Sington<UIController>.Instance().GetView<MiniMapView>().SetDrawCamera(!bShow);
        }

        //主菜单
        public void ShowMainBar(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(MainBarView), bShow, ShowManner.Main);
        }

        /// <summary>
        /// One flag drives the render main view and four 3D side panels together: the task panel,
        /// the mini map, render settings and camera settings.
        /// </summary>
        public void ShowRenderIn3DView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(RenderIn3DView), bShow, ShowManner.StateMain);
            RenderTaskPanelView(bShow);
            ShowMiniMapView(bShow);
            ShowRenderSettingView(bShow);
            ShowRenderCameraSettingView(bShow);
        }

        /// <summary>
        /// Pairs the ceiling preview with the mini map, using the same flag for both.
        /// </summary>
        public void ShowDropCeilingPreview3DView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(DropCeilingPreview3DView), bShow, ShowManner.StateMain);
            ShowMiniMapView(bShow);
        }

        //渲染图
        public void ShowRenderSettingView(bool bShow)
        {
            // Render settings live in the 3D side panel, so SidePanelMgr decides placement instead
            // of a ShowManner.
            Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(RenderSettingView), bShow);
        }

        public void ShowRenderCameraSettingView(bool bShow)
        {
            Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(RenderCameraSettingView), bShow);
        }

        /// <summary>
        /// Same side-panel toggle as its neighbours despite lacking the Show prefix;
        /// ShowRenderIn3DView calls it.
        /// </summary>
        public void RenderTaskPanelView(bool bShow)
        {
            Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(RenderTaskPanelView), bShow);
        }

        public void ShowRenderPictureView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(RenderPictureView), bShow, ShowManner.Popup);
        }

        public void ShowNormalPicView(bool bShow, string url = null, string title = null, int width = 0, int height = 0)
        {
            RenderPicWebView view = Sington<UIController>.Instance().GetView<RenderPicWebView>() as RenderPicWebView;
            Sington<UIController>.Instance().ShowView(typeof(RenderPicWebView), bShow, ShowManner.OverLapped);
        }

        //显示渲染图的价格
        public void ShowRenderPriceWebView(bool bShow, RenderTask task = null, int num = 0 , Action<bool, object> callback = null)
        {
            // The view is fetched on both paths, but task, count and callback reach it only when
            // showing.
            RenderPriceWebView view = Sington<UIController>.Instance().GetView<RenderPriceWebView>() as RenderPriceWebView;

            if (bShow)
            {
                // Init runs before ShowView so the page opens with this task's price data; hiding
                // leaves the last values in the view.
                view.Init(task, num, callback);
            }

             
            Sington<UIController>.Instance().ShowView(typeof(RenderPriceWebView), bShow, ShowManner.OverLapped);
        }

        public void ShowCameraVisualView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(CameraVisualView), bShow, ShowManner.OverLapped);
        }

        /// <summary>
        /// Toggles the 3D edit view, the mini map and the 3D settings side panel as a unit.
        /// </summary>
        public void ShowEdit3D(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(Edit3DView), bShow, ShowManner.StateMain);
            ShowMiniMapView(bShow);
            ShowEdit3DSeting(bShow);
        }

        public void ShowExport3DmaxView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(Export3DmaxWebView), bShow, ShowManner.Popup);
        }

        public void ShowEdit3DSeting(bool bShow)
        {
            Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(Edit3DSettingView), bShow);
        }

        public void ShowMiniMapView(bool bShow)
        {
            Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(MiniMapView), bShow);
        }

        public void ShowLightsEdit(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(LightsEditView), bShow, ShowManner.StateMain);
            ShowMiniMapView(bShow);
        }

        public void ShowLightsEditTopView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(LightsEditTopView), bShow, ShowManner.OverLapped);
        }

        public void ShowRightMenuView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(RightMenuView), bShow, ShowManner.OverLapped);
        }

        public void ShowSettingView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(SettingView), bShow, ShowManner.Popup);
        }

        public void ShowHouseSettingPanel(bool bShow)
        {
            Sington<SidePanelMgr>.Instance().Show2DSidePanel(typeof(HouseSettingView), bShow);
        }

        public void ShowFastMatWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(FastMatWebView), bShow, ShowManner.OverLapped);
        }

        public void ShowAutoSaveWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(AutoSaveWebView), bShow, ShowManner.Popup);
        }
        
        /// <summary>
        /// Convenience overload that passes no state object; callers may also leave out the style (MB_OK)
        /// and the submit callback (none).
        /// </summary>
        public void ShowMessageBox(string title, string content, MessageBoxStyle eStyle = MessageBoxStyle.MB_OK, UIEventListener.VoidDelegate onSubmit = null, bool bShowCloseBtn = true)
        {
            ShowMessageBox(title, content, eStyle, onSubmit, null,bShowCloseBtn);
        }

        /// <summary>
        /// Opens the message box first, then sets the close button and fills the model; PostChanged
        /// at the end lets the view pick up all fields at once.
        /// </summary>
        public void ShowMessageBox(string title, string content, MessageBoxStyle eStyle, UIEventListener.VoidDelegate onSubmit, object state, bool bShowCloseBtn = true)
        {
            // Passes true unconditionally; this overload has no hide path.
            Sington<UIController>.Instance().ShowView(typeof(MessageBoxView), true, ShowManner.Popup);
            Sington<UIController>.Instance().GetView<MessageBoxView>().ShowCloseBtn(bShowCloseBtn);
            MessageBoxModel model = Sington<UIController>.Instance().GetModel<MessageBoxView>() as MessageBoxModel;
            if (model != null)
            {
                model.MgbStyle = eStyle;
                // Every message raised through here is marked custom, whatever the caller's style.
                model.MgbType = MessageBoxType.MB_TYPE_CUSTOM;
                model.Title = title;
                model.Content = content;
                model.Submit = onSubmit;
                // Kept on the model so whatever handles the submit can read back the object the
                // caller passed; the shorter overload supplies null.
                model.State = state;

                // Without this notification the view keeps showing the previous title and content
                // even though the model fields changed.
                model.PostChanged();
            }
        }

        /// <summary>
        /// Toggles the box without touching its model, so re-showing displays the last message set.
        /// </summary>
        public void ShowMessageBox(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(MessageBoxView), bShow, ShowManner.Popup);
        }

        public void HideMessageBox()
        {
            // Hides with OverLapped instead of the Popup manner used to open the box.
            Sington<UIController>.Instance().ShowView(typeof(MessageBoxView), false, ShowManner.OverLapped);
        }

        /// <summary>
        /// Changes only the model flag and notifies the main bar; no show or hide call is made.
        /// </summary>
        public void ShowMainBarBackground(bool isShow)
        {
            // Cast converts the generic model reference to MainBarModel; the fields are then set
            // directly without a null check.
            MainBarModel model = Sington<UIController>.Instance().GetModel<MainBarView>().Cast<MainBarModel>();
            model.isShowBackground = isShow;
            model.PostChanged();
        }

        //绘制墙线
        public void ShowWallEditBox(bool bShow)
        {
            // The wall editor is a 2D side panel, so SidePanelMgr handles its placement.
            Sington<SidePanelMgr>.Instance().Show2DSidePanel(typeof(WallEditView), bShow);
        }

        public void ShowDraw2DGlobalView(bool bShow)
        {
            Sington<SidePanelMgr>.Instance().Show2DSidePanel(typeof(Draw2DGlobalView), bShow);
        }

        public void ShowWallLengthInputView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(WallLengthInputView), bShow, ShowManner.OverLapped);
        }

        /// <summary>
        /// On show, hands the meter-to-screen converter and length setter to the view before
        /// displaying it; on hide the delegates are ignored.
        /// </summary>
        public void ShowLengthInputView(bool bShow, DelMeterToScreen delMeterToScreen = null,
            DelSetLength delSetLength = null)
        {
            if (bShow)
            {
                LengthInputView view = Sington<UIController>.Instance().GetView<LengthInputView>();
                // Init has to precede ShowView so the input box has its converters when it
                // appears; null delegates are passed through as given.
                view.Init(delMeterToScreen, delSetLength);

                Sington<UIController>.Instance().ShowView(typeof(LengthInputView), true, ShowManner.OverLapped);
            }
            else
            {
                Sington<UIController>.Instance().ShowView(typeof(LengthInputView), false, ShowManner.OverLapped);
            }
        }

        /// <summary>
        /// Same pattern as the length input: the converter and prefab path go to the label view
        /// only when showing, and an empty path is passed on as is.
        /// </summary>
        public void ShowLengthLabelView(bool bShow, DelMeterToScreen delMeterToScreen = null, string prefabPath ="")
        {
            if (bShow)
            {
                LengthLabelView view = Sington<UIController>.Instance().GetView<LengthLabelView>();
                view.Init(delMeterToScreen,prefabPath);
                
                Sington<UIController>.Instance().ShowView(typeof(LengthLabelView), true, ShowManner.OverLapped);
            }
            else
            {
                Sington<UIController>.Instance().ShowView(typeof(LengthLabelView), false, ShowManner.OverLapped);
            }
        }

        /// <summary>
        /// Places the context menu at the logic object's position and binds the object before
        /// showing or hiding.
        /// </summary>
        public void ShowDraw2DMenuView(bool bShow, Vector2 vPos, LogicObject obj)
        {
            MinoLix.Draw2D.Draw2DMenuView view = Sington<UIController>.Instance().GetView<MinoLix.Draw2D.Draw2DMenuView>();
            // The position comes from the view's own GetLogicObjectPos for obj.
            SetViewPosition<MinoLix.Draw2D.Draw2DMenuView>(view.GetLogicObjectPos(obj));
            // Assigned on both show and hide, so hiding also replaces the menu's object with the
            // one passed in.
            view.Obj3d = obj;
            if (bShow)
            {
                // InitUI rebuilds the menu only when it is about to appear.
                Sington<UIController>.Instance().GetView<MinoLix.Draw2D.Draw2DMenuView>().InitUI();
            }
            Sington<UIController>.Instance().ShowView(typeof(MinoLix.Draw2D.Draw2DMenuView), bShow, ShowManner.OverLapped);
        }

        public void ShowHouseModifyView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(HouseModifyView), bShow, MinoLix.UIMgr.ShowManner.Popup);
        }


        //开门窗
        public void ShowWinDoorEditBox(bool bShow)
        {
            // InitData refreshes the door/window panel before the side panel opens; hiding skips
            // it.
            if (bShow)
            {
                Sington<UIController>.Instance().GetView<WinDoorEditView>().InitData();
            }
            Sington<SidePanelMgr>.Instance().Show2DSidePanel(typeof(WinDoorEditView), bShow);
        }

        /// <summary>
        /// Private helper: toggles the door/window list panel for the current state, then asks the
        /// web view to list door/window models.
        /// </summary>
        private void ShowWindoorReplacePanel(bool isShow)
        {
            ShowWindoorList(isShow);
            Sington<UIController>.Instance().GetView<WindoorWebView>().ShowWindoorList();
        }

        /// <summary>
        /// Rail editor follows the same refresh-then-show order as the door/window panel.
        /// </summary>
        public void ShowRailEditBox(bool bShow)
        {
            if (bShow)
            {
                Sington<UIController>.Instance().GetView<RailEditView>().InitData();
            }
            
            Sington<SidePanelMgr>.Instance().Show2DSidePanel(typeof(RailEditView), bShow);
        }

        public void ShowPillarEditBox(bool bShow)
        {
            Sington<SidePanelMgr>.Instance().Show2DSidePanel(typeof(PillarEditView), bShow);
        }

        public void ShowFlueEditBox(bool bShow)
        {
            if (bShow)
            {
                Sington<UIController>.Instance().GetView<FlueEditView>().InitData();
            }
            Sington<SidePanelMgr>.Instance().Show2DSidePanel(typeof(FlueEditView), bShow);
        }

        /// <summary>
        /// Calls RefreshData instead of InitData, still only on show and before the side panel
        /// opens.
        /// </summary>
        public void ShowWallHoleBox(bool bShow)
        {
            if (bShow)
            {
                Sington<UIController>.Instance().GetView<WallHoleView>().RefreshData();
            }

            Sington<SidePanelMgr>.Instance().Show2DSidePanel(typeof(WallHoleView), bShow);
        }

        public void ShowDrawLineModelBox(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(DrawLineModelView), bShow, ShowManner.OverLapped);
        }

        /// <summary>
        /// Shows the furniture context menu in the 3D side panel for the given furniture; asking to
        /// show with no furniture hides it instead.
        /// </summary>
        public void ShowGoodsContextMenu(bool bShow, Furniture SelectedFur = null)
        {
            // Folds the null check into the flag: bShow true with SelectedFur null becomes a hide.
            bShow = bShow && SelectedFur != null;

            GoodsContextMenuView view = Sington<UIController>.Instance().GetView<MinoLix.GoodsContextMenu.GoodsContextMenuView>();

            if (bShow)
            {
                // Stores the selection on the model before the panel is toggled.
                view.Model.Selected = SelectedFur;

                // If the menu is already on screen, PostChanged makes it redraw for the new
                // furniture; if not, only the Selected field is set before Show3DSidePanel.
                if (view.IsVisible())
                {
                    view.Model.PostChanged();
                }
            }

            Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(GoodsContextMenuView), bShow);
        }

        public void ShowGroupContextMenu(bool bShow)
        {
            Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(GroupContextMenuView), bShow);
        }

        public void ShowMaskView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(MaskView), bShow, ShowManner.OverLapped);
        }

        /// <summary>
        /// Toggles the new-cupboard edit panel through PanelOnShow rather than ShowView, then on
        /// show hands the selected item to both the model and the view.
        /// </summary>
        public void ShowCupboardEditMenu(bool bShow, CupboardItem SelectedFur = null)
        {
            Sington<UIController>.Instance().GetView<NewCupboardEditView>().PanelOnShow(bShow);

            if (bShow)
            {
                NewCupboardEditModel model = Sington<UIController>.Instance().GetModel<NewCupboardEditView, NewCupboardEditModel>();
                // A null model or null item skips both the model and the view update, leaving the
                // panel's previous selection in place.
                if (model!=null && SelectedFur!=null)
                {
                    model.SetSelectedCup(SelectedFur);

                    Sington<UIController>.Instance().GetView<NewCupboardEditView>().SetSelectCup(SelectedFur);
                }
            }
 
        }

        /// <summary>
        /// Toggles the group panel inside CupboardEditView; on show, writes the selected group into
        /// that view's CupboardEditModel when both are non-null.
        /// </summary>
        public void ShowGroupEditMenu(bool bShow, Game.Main.Group SelectedGroup = null)
        {
            Sington<UIController>.Instance().GetView<CupboardEditView>().ShowGroupPanel(bShow);

            if (bShow)
            {
                CupboardEditModel model = Sington<UIController>.Instance().GetModel<CupboardEditView, CupboardEditModel>();
                if (model!=null && SelectedGroup != null)
                {
                    model.SetSelectedGroup(SelectedGroup);
                }
            }
        }

        /// <summary>
        /// The view receives SelectedGroup directly (even null) and the model is updated only when
        /// showing with a non-null group.
        /// </summary>
        public void ShowCupboardTypeMenu(bool bShow, Game.Main.Group SelectedGroup=null)
        {
            Sington<UIController>.Instance().GetView<CupboardEditView>().ShowTypePanel(SelectedGroup, bShow);

            if (bShow)
            {
                CupboardEditModel model = Sington<UIController>.Instance().GetModel<CupboardEditView, CupboardEditModel>();
                if (model != null && SelectedGroup != null)
                {
                    model.SetSelectedGroup(SelectedGroup);
                    
                }
            }
        }

        /// <summary>
        /// Same order as the type menu: the view gets the group and flag first, then the model gets
        /// the group on show.
        /// </summary>
        public void ShowCupboardDetailMenu(bool bShow, Game.Main.Group SelectedGroup = null)
        {
            Sington<UIController>.Instance().GetView<CupboardEditView>().ShowDetailPanel(SelectedGroup,bShow);
            if (bShow)
            {
                CupboardEditModel model = Sington<UIController>.Instance().GetModel<CupboardEditView, CupboardEditModel>();
                if (model != null && SelectedGroup != null)
                {
                    model.SetSelectedGroup(SelectedGroup);
                    
                }
            }


        }

        /// <summary>
        /// CatId is set on both show and hide, before the view is toggled.
        /// </summary>
        public void ShowCupReplacePanel(bool bShow,int cID)
        {
            Sington<UIController>.Instance().GetView<CupboardReplaceView>().CatId = cID;
            Sington<UIController>.Instance().ShowView(typeof(CupboardReplaceView), bShow, ShowManner.OverLapped);
        }

        public void ShowCupboardExchangeMenu(bool bShow, Game.Main.Group SelectedGroup = null)
        {
            // Opens the replace panel with category id 0, then records the selected group on
            // CupboardEditView's model when showing.
            ShowCupReplacePanel(bShow, 0);
            if (bShow)
            {
                CupboardEditModel model = Sington<UIController>.Instance().GetModel<CupboardEditView, CupboardEditModel>();
                if (model != null && SelectedGroup != null)
                {
                    model.SetSelectedGroup(SelectedGroup);

                }
            }
        }

        //模型替换
        public void ShowWindoorList(bool bShow, Object3D obj3d = null)
        {
            // Picks the side panel from the current state: the 2D panel in drawing or image-import
            // state, the 3D panel in the 3D state; in any other state nothing is shown or hidden.
            if (Sington<StateMgr>.Instance().GetCurState() is Draw2DState || Sington<StateMgr>.Instance().GetCurState() is ImportImageState)
            {
                Sington<SidePanelMgr>.Instance().Show2DSidePanel(typeof(WindoorWebView), bShow);
            }
            else if (Sington<StateMgr>.Instance().GetCurState() is ThreeDState)
            {
                Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(WindoorWebView), bShow);
            }
        }

        /// <summary>
        /// Only toggles the house-model replacement view; obj3d is not read.
        /// </summary>
        public void ShowReplaceHouseModelView(bool bShow, Object3D obj3d = null)
        {
            Sington<UIController>.Instance().ShowView(typeof(HouseModelWebView), bShow, ShowManner.OverLapped);
        }



        /// <summary>
        /// Shown as a popup; its model was created at bind time.
        /// </summary>
        public void ShowBluePrintInfo(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(BluePrintInfoView), bShow, ShowManner.Popup);
        }

        //导入图
        public void ShowImportImageView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(ImportImageView), bShow, ShowManner.Popup);
        }

        public void ShowGoodsWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(GoodsWebView), bShow, ShowManner.OverLapped);
        }

        /// <summary>
        /// Hides the mini map camera drawing while the user center page is open, as the quotation
        /// and panorama pages do.
        /// </summary>
        public void ShowUserCenterWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(UserCenterWebView), bShow, ShowManner.OverLapped);
            Sington<UIController>.Instance().GetView<MiniMapView>().SetDrawCamera(!bShow);
        }

        public void ShowCustomUrlWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(CustomUrlWebView), bShow, ShowManner.OverLapped);
        }

        /// <summary>
        /// The light is selected on the view before it appears; hiding leaves the view's selection
        /// unchanged.
        /// </summary>
        public void ShowVrayLightSettingWebView(bool bShow, EmLight light = null)
        {
            if (bShow)
            {
                Sington<UIController>.Instance().GetView<VrayLightSettingWebView>().SelectLight(light);
            }
            Sington<UIController>.Instance().ShowView(typeof(VrayLightSettingWebView), bShow, ShowManner.OverLapped);
        }

        /// <summary>
        /// Reuses VrayLightSettingWebView for the sun: SelectSun replaces SelectLight, the rest
        /// matches the light variant.
        /// </summary>
        public void ShowVraySunSettingWebView(bool bShow, UnrealSun sun = null)
        {
            if (bShow)
            {
                Sington<UIController>.Instance().GetView<VrayLightSettingWebView>().SelectSun(sun);
            }
            Sington<UIController>.Instance().ShowView(typeof(VrayLightSettingWebView), bShow, ShowManner.OverLapped);
        }

        public void ShowVrayRendingSettingWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(VrayRendingSettingWebView), bShow, ShowManner.OverLapped);
        }

        public void ShowDesignNavWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(DesignNavWebView), bShow, ShowManner.StateMain);
        }

        /// <summary>
        /// Opens the general web view with the "home_panorama_url" entry plus a "&amp;home_guid="
        /// query part built from the current house's file guid, and pauses mini map camera drawing
        /// while it is open.
        /// </summary>
        public void ShowPanoramaListWebView(bool bShow)
        {
            ShowGeneralWebView(bShow, "home_panorama_url", "&home_guid="+ Sington<House>.Instance().GetHouseInfoCopy().m_strFileGuid);
            Sington<UIController>.Instance().GetView<MiniMapView>().SetDrawCamera(!bShow);
        }

        //微信扫码登录
        public void ShowWxLoginWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(WxLoginWebView), bShow, MinoLix.UIMgr.ShowManner.OverLapped);
        }

        public void ShowDropCeilWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(DropCeilWebView), bShow, MinoLix.UIMgr.ShowManner.OverLapped);
        }

        public void ShowDropCeilPreviewWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(DropCeilPreviewWebView), bShow, MinoLix.UIMgr.ShowManner.OverLapped);
        }

        /// <summary>
        /// Unlike the Vray light page, the panel is toggled first and the light is selected
        /// afterwards, only when showing.
        /// </summary>
        public void ShowAreaLightEditPanelView(bool bShow, EmLight light = null)
        {
            Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(AreaLightPanelView), bShow);
            if (bShow)
            {
                Sington<UIController>.Instance().GetView<AreaLightPanelView>().SelectLight(light);
            }
        }

        /// <summary>
        /// Same toggle-then-select order as the area light panel, for spot lights.
        /// </summary>
        public void ShowSpotLightEditPanelView(bool bShow, EmLight light = null)
        {
            Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(SpotLightPanelView), bShow);
            if (bShow)
            {
                Sington<UIController>.Instance().GetView<SpotLightPanelView>().SelectLight(light);
            }
        }

        /// <summary>
        /// Same toggle-then-select order, for point lights.
        /// </summary>
        public void ShowPointLightEditPanelView(bool bShow, EmLight light = null)
        {
            Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(PointLightPanelView), bShow);
            if (bShow)
            {
                Sington<UIController>.Instance().GetView<PointLightPanelView>().SelectLight(light);
            }
        }

        public void ShowSunLightEditPanelView(bool bShow)
        {
            Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(SunLightPanelView), bShow);
        }

        public void ShowLightsHeightPanelView(bool bShow)
        {
            Sington<SidePanelMgr>.Instance().Show3DSidePanel(typeof(LightsHeightPanelView), bShow);
        }


        /// <summary>
        /// Thin wrapper: looks up "combo_save_url" in the web page registry and shows it in the
        /// general web view.
        /// </summary>
        public void ShowModelCombosWebView(bool bShow)
        {
            ShowGeneralWebView(bShow, "combo_save_url");
        }

        /// <summary>
        /// Same wrapper for the "combo_manage_url" entry.
        /// </summary>
        public void ShowModelCombosManageWebView(bool bShow)
        {
            ShowGeneralWebView(bShow, "combo_manage_url");
        }

        /// <summary>
        /// Full-screen image view also pauses the mini map camera while visible.
        /// </summary>
        public void ShowFullScreenImgCheckView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(FullScreenImgCheckView), bShow, ShowManner.OverLapped);
            Sington<UIController>.Instance().GetView<MiniMapView>().SetDrawCamera(!bShow);
        }

        public void ShowSystemOperationView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(SystemOperationView), bShow, ShowManner.Popup);
        }

        public void Show2DSidePanelCtrlView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(SidePanel2DCtrlView), bShow, ShowManner.OverLapped);
        }

        public void Show3DSidePanelCtrlView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(SidePanel3DCtrlView), bShow, ShowManner.OverLapped);
        }

        /// <summary>
        /// Sprite and position are written even when hiding, so a hide call with defaults clears
        /// them to null and the zero vector.
        /// </summary>
        public void ShowAlertImgView(bool bShow, Sprite sprite = null, Vector2 pos = default(Vector2))
        {
            Sington<UIController>.Instance().GetView<AlertImgView>().Sprite = sprite;
            Sington<UIController>.Instance().GetView<AlertImgView>().ImgPos = pos;
            Sington<UIController>.Instance().ShowView(typeof(AlertImgView), bShow, ShowManner.OverLapped);
        }

        /// <summary>
        /// On show, copies the type, the position of go's parent and a clone source (that parent's
        /// GameObject) into the view before toggling it.
        /// </summary>
        public void ShowAlertSubPanelView(bool bShow, AlertSubPanelView.SubPanelType type, GameObject go)
        {
            if (bShow)
            {
                Sington<UIController>.Instance().GetView<AlertSubPanelView>().Type = type;
                // Uses the parent transform, so go needs a parent when bShow is true.
                Sington<UIController>.Instance().GetView<AlertSubPanelView>().PanelPos = go.transform.parent.position;
                Sington<UIController>.Instance().GetView<AlertSubPanelView>().SetClonedPanel(go.transform.parent.gameObject);
            }
            Sington<UIController>.Instance().ShowView(typeof(AlertSubPanelView), bShow, ShowManner.OverLapped);
        }

        public void ShowObjectGroupUploadWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(ObjectGroupUploadWebView), bShow, ShowManner.Popup);
        }

        /// <summary>
        /// Object group and URL parameter are set on both show and hide, before the popup is
        /// toggled.
        /// </summary>
        public void ShowHSLightObjGroupUploadWebView(bool bShow, int upload, ObjectGroup objGroup = null)
        {
            Sington<UIController>.Instance().GetView<EmLightObjGroupUploadWebView>().SetObjGroup(objGroup);
            Sington<UIController>.Instance().GetView<EmLightObjGroupUploadWebView>().SetURLParameter(upload);
            Sington<UIController>.Instance().ShowView(typeof(EmLightObjGroupUploadWebView), bShow, ShowManner.Popup);
        }

        public void ShowHSLightGroupListWebView(bool bShow)
        {
            Sington<UIController>.Instance().ShowView(typeof(EmLightGroupListWebView), bShow, ShowManner.OverLapped);
        }

        /// <summary>
        /// Resolves a registered page by key and shows it with the stored size and title;
        /// specialUrl is appended to the stored URL.
        /// </summary>
        public void ShowGeneralWebView(bool bShow, string webName = "" ,string specialUrl = "")
        {
            Dictionary<string, WebPageInfo> infos = Sington<WebPageManager>.Instance().GetAllPageInfo();
            WebPageInfo info =null;
            // TryGetValue leaves info null when the key is absent; an empty webName works for
            // hiding because the hide path never reads info.
            infos.TryGetValue(webName, out info);

            if (bShow)
            {
                // An unknown key on show logs an error and returns without touching the view.
                if(info == null)
                {
                    Debug.LogError("the web is not exist");
                    return;
                }

                string url = info.Url + specialUrl;
                ShowGeneralWebViewDetail(bShow, info.PageSize.x, info.PageSize.y, url, info.TitleName);
            }
            else
            {
                // Hiding goes through the detail method with empty values, which skips
                // SetPageInfo.
                ShowGeneralWebViewDetail(bShow, 0, 0, "","");
            }
        }

        /// <summary>
        /// Builds a fresh WebPageInfo from the raw URL, size and title and hands it to
        /// GeneralWebView before showing; callers can use this directly for pages not in the
        /// registry.
        /// </summary>
        public void ShowGeneralWebViewDetail(bool bShow, float x = 0, float y = 0, string url = "",string titleName = "")
        {
            if (bShow)
            {
                // A new object is created on each show, so settings from the previous page do not
                // carry over.
                WebPageInfo info = new WebPageInfo(url);
                info.PageSize = new Vector2(x, y);
                info.TitleName = titleName;
                Sington<UIController>.Instance().GetView<GeneralWebView>().SetPageInfo(info);
            }
            Sington<UIController>.Instance().ShowView(typeof(GeneralWebView), bShow, ShowManner.OverLapped);
        }

        /// <summary>
        /// 在界面上输出日志信息
        /// </summary>
        public void LogMessage(string strMsg, MessageColor mesColor = MessageColor.Black)
        {
            // Null or empty text is dropped before the HUD model is looked up.
            if (string.IsNullOrEmpty(strMsg))
            {
                return;
            }
            // If the HUD model cannot be cast, the message is silently skipped.
            HUDModel model = Sington<UIController>.Instance().GetModel<HUDView>().Cast<HUDModel>();
            if (model != null)
            {
                model.AddMessage(strMsg, mesColor);
            }
        }
        /// <summary>
        /// 在界面上输出 加载状态日志信息
        /// </summary>
        public void LogResLoadingMsg(string strMsg = "", float holdTime = 3f, MessageColor mesColor = MessageColor.Black)
        {
            // Loading messages use the HUD's separate loading slot with a hold time, 3 seconds by
            // default; empty text is ignored.
            if (string.IsNullOrEmpty(strMsg))
            {
                return;
            }
            HUDModel model = Sington<UIController>.Instance().GetModel<HUDView>().Cast<HUDModel>();
            if (model != null)
            {
                model.SetResLoadingMsg(strMsg, mesColor, holdTime);
            }
        }

        /// <summary>
        /// 在界面上输出 统计状态日志信息
        /// </summary>
        public void LogStatisticalMsg(string strMsg = "", float holdTime = 3f, MessageColor mesColor = MessageColor.Black)
        {
            // Statistics messages go to another HUD slot with the same empty-text guard and
            // hold-time default.
            if (string.IsNullOrEmpty(strMsg))
            {
                return;
            }
            HUDModel model = Sington<UIController>.Instance().GetModel<HUDView>().Cast<HUDModel>();
            if (model != null)
            {
                model.SetResStatisticalMsg(strMsg, mesColor, holdTime);
            }
        }

        /// <summary>
        /// Records the requested size in DefaultProperty.VCURRENT_RESOLUTION, fits it to the usable
        /// screen area, applies it as a window, and lets a coroutine finish layout once the size
        /// takes effect.
        /// </summary>
        public void SetResolution(Vector2 vSize)
        {
            // Saved before any clamping, so the stored value is the request itself, including a
            // negative width.
            Game.DefaultProperty.VCURRENT_RESOLUTION = vSize;
            Vector2 screenSize = PcWindowsSetting.GetScreenSize();
            int nTaskMenuHeight = PcWindowsSetting.GetTaskMenuHeight();
            int nCaptionHeight = PcWindowsSetting.GetCaptionHeight();
            // Usable height excludes the taskbar and title bar; for example a 1080 px screen with
            // a 40 px taskbar and 30 px caption gives 1010.
            int nMaxHeight = (int)screenSize.y - nTaskMenuHeight - nCaptionHeight;

            //窗口全屏
            if (vSize.x < 0)
            {
                // A negative width means fill the usable area: the window becomes full screen
                // width by the usable height, still windowed.
                Screen.SetResolution((int)screenSize.x, nMaxHeight, FullScreenMode.Windowed);
                vSize = new Vector2(screenSize.x, nMaxHeight);
                // The coroutine runs on the SystemManager component, and true asks it to move the
                // window to the top center.
                SingtonWithComponent<SystemManager>.Instance().StartCoroutine(OnPostSetResolution(vSize, true));
                return;
            }

            // Only the height is clamped; a 1920x1200 request on the screen above becomes
            // 1920x1010 while the width stays as asked.
            if (vSize.y > nMaxHeight)
            {
                vSize.y = nMaxHeight;
            }
           
            Screen.SetResolution((int)vSize.x, (int)vSize.y, FullScreenMode.Windowed);
            // Top-center positioning is requested only when the height reached the usable maximum,
            // which includes every clamped request.
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(OnPostSetResolution(vSize, vSize.y >= nMaxHeight));
        }

        /// <summary>
        /// Chooses wide or compact menu spacing from the window width and applies it to the main
        /// view of the current state.
        /// </summary>
        private void AdjustMenuSpacing(Vector2 vSize)
        {
            // Strictly greater than 1680: a 1680 px wide window gets the compact spacing, 1681 px
            // gets the normal one.
            bool bNormalSize = (vSize.x > 1680);

            // Only the 3D, 2D drawing and ceiling-edit states have spacing to adjust; any other
            // state is left untouched.
            BaseState curState = Sington<StateMgr>.Instance().GetCurState();
            if (curState is MinoLix.Game.States.ThreeDState)
            {
                Sington<UIController>.Instance().GetView<MinoLix.Edit3D.Edit3DView>().ChangeMenuSpacing(bNormalSize);
            }
            else if (curState is MinoLix.Game.States.Draw2DState)
            {
                Sington<UIController>.Instance().GetView<MinoLix.Draw2D.Draw2DView>().ChangeMenuSpacing(bNormalSize);
            }
            else if (curState is DropCeilingEditState)
            {
                Sington<UIController>.Instance().GetView<DropCeilingEditView>().ChangeMenuSpacing(bNormalSize);
            }
            
        }

        /// <summary>
        /// Leaves exclusive full screen, then reapplies the stored resolution, which may be the
        /// negative-width fill request.
        /// </summary>
        public void InitResolution()
        {
            Screen.fullScreen = false;
            SetResolution(Game.DefaultProperty.VCURRENT_RESOLUTION);
        }

        /// <summary>
        /// Screen.SetResolution does not take effect immediately, so this polls once per frame
        /// until Screen.width and height match the requested size, then runs the follow-up layout
        /// once.
        /// </summary>
        IEnumerator OnPostSetResolution(Vector2 size, bool bAdjustToTopCenter)
        {
            // Gives up after about 3 seconds of accumulated frame time; if the size never matches,
            // centering, spacing, toolbar update and web view reload are all skipped.
            float limitTime = 3f;
            float timer = 0f;
            while (timer < limitTime)
            {
                timer += Time.deltaTime;
                // Compares the int screen size with the float request, so the match happens only
                // when both dimensions are equal.
                if (Screen.width == size.x && Screen.height == size.y)
                {
                    //调整窗体到屏幕中央
                    if(bAdjustToTopCenter)
                        PcWindowsSetting.SetWindowsTopCenter();

                    //重设菜单栏按钮间距
                    AdjustMenuSpacing(size);

                    // The Unity object test skips the toolbar update when no MainBarView is found.
                    if (Sington<UIController>.Instance().GetView<MainBarView>())
                    {
                        Sington<UIController>.Instance().GetView<MainBarView>().UpdateToolBar();
                    }
                    // Reloads all web views after the resize so their pages are laid out for the
                    // new window size.
                    Sington<WebPageManager>.Instance().ReloadAllWebView();
                    break;
                }

                // Waits one frame before checking the size again.
                yield return null;
            }    
        }

        /// <summary>
        /// Returns true only when the EventSystem's currently selected object carries a legacy
        /// InputField component; no selection or any other selected object gives false.
        /// </summary>
        public bool IsSelectedInputFiled()
        {
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
            {
                return false;
            }
            else if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<UnityEngine.UI.InputField>() != null)
            {
                return true;
            }
            return false;
        }
    }
}
