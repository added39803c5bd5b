/*
 * A singleton that owns two SidePanelCtrl instances, one for the 2D drawing views and one for the
 * 3D editing views, and registers each editing view with one of them under a title and a dock
 * side. InitLoadSidePanelCtrlView must run first, since every other method goes through the
 * controllers it creates. Later calls address a panel by its view's System.Type. The same
 * WindoorWebView is registered with both controllers, and the state entry methods append it again
 * and resize it for the editor being entered.
 */
using MinoLix.UIMgr;
using UnityEngine;
using MinoLix.Game.States;
using MinoLix.StatMgr;
using MinoLix.RenderView;
using MinoLix.Edit3D;
using MinoLix.LightsEdit;
using MinoLix.GoodsContextMenu;
using MinoLix.Draw2D;
using MinoLix.Bases;
using MinoLix.WebPage;
using MinoLix.Setting;
namespace MinoLix.SidePanel
{
    class SidePanelMgr: Sington<SidePanelMgr>
    {
        /// <summary>
        /// These stay null until InitLoadSidePanelCtrlView runs.
        /// </summary>
        private SidePanelCtrl m_Draw2DPanleCtrl = null;
        private SidePanelCtrl m_Edit3DPanelCtrl = null;
        private SidePanel2DCtrlView m_Draw2DPanleCtrlView;
        private SidePanel3DCtrlView m_Edit3DPanelCtrlView;
        public void InitLoadSidePanelCtrlView()
        {
            m_Draw2DPanleCtrlView= UIController.Instance().GetView<SidePanel2DCtrlView>();
            m_Edit3DPanelCtrlView= UIController.Instance().GetView<SidePanel3DCtrlView>();
            m_Draw2DPanleCtrl = new SidePanelCtrl(new Vector2(0,-60),m_Draw2DPanleCtrlView);
            m_Edit3DPanelCtrl = new SidePanelCtrl(new Vector2(0,-60),m_Edit3DPanelCtrlView);
            // The 3D panel view starts hidden; only the 2D one is active after loading.
            m_Edit3DPanelCtrlView.gameObject.SetActive(false);
            //2D编辑界面侧边面板
            var draw2DglobalView = UIController.Instance().GetView<Draw2DGlobalView>();
            // Each registration passes a title, an offset of (0, -40), a dock side and the view
            // itself.
            m_Draw2DPanleCtrl.InitLoadSidePanel("全局", new Vector2(0, -40), SidePanelType.Right, draw2DglobalView);

            var walleditView = UIController.Instance().GetView<WallEditView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("墙体", new Vector2(0, -40), SidePanelType.Right, walleditView);

            var wallholeView = UIController.Instance().GetView<WallHoleView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("墙洞", new Vector2(0, -40), SidePanelType.Right, wallholeView);

            var windooreditView = UIController.Instance().GetView<WinDoorEditView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("门窗", new Vector2(0, -40), SidePanelType.Right, windooreditView);

            var raileditView = UIController.Instance().GetView<RailEditView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("栏杆", new Vector2(0, -40), SidePanelType.Right, raileditView);

            var pillareditView = UIController.Instance().GetView<PillarEditView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("柱子", new Vector2(0, -40), SidePanelType.Right, pillareditView);

            var flueeditView = UIController.Instance().GetView<FlueEditView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("烟道", new Vector2(0, -40), SidePanelType.Right, flueeditView);

            var houseSetpanel = UIController.Instance().GetView<HouseSettingView>();
            m_Draw2DPanleCtrl.InitLoadSidePanel("地面", new Vector2(0, -40), SidePanelType.Right, houseSetpanel);

            // Puts the quick material view inside the HouseSettingView just registered, so it
            // appears within that panel's content.
            AttachFastMaterialView();
            //3D编辑界面侧边面板
            var edit3DsettingView = UIController.Instance().GetView<Edit3DSettingView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("设置", new Vector2(0, -40), SidePanelType.Right, edit3DsettingView);

            var minimapView = UIController.Instance().GetView<MiniMapView>();
            // The minimap panel has an empty title, and its title bar is then set to 32 high;
            // SetTitlePanelSize adds the change in title height to the panel's height.
            m_Edit3DPanelCtrl.InitLoadSidePanel("", new Vector2(0, -40), SidePanelType.Right, minimapView);
            m_Edit3DPanelCtrl.SetSidePanelTitleSize(minimapView.GetType(), new Vector2(0, 32));
            // The view's IsDrawCamera becomes the listener for this panel's scale changes.
            m_Edit3DPanelCtrl.AddSidePanelItemScaleListener(minimapView.GetType(), minimapView.IsDrawCamera);

            var goodsContextView = UIController.Instance().GetView<GoodsContextMenuView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("物品操作", new Vector2(0, -40), SidePanelType.Right, goodsContextView);
            
            var groupContextView = UIController.Instance().GetView<GroupContextMenuView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("组操作", new Vector2(0, -40), SidePanelType.Right, groupContextView);


            //渲染ui
            var renderView = UIController.Instance().GetView<RenderSettingView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("渲染设置", new Vector2(0, -40), SidePanelType.Right, renderView);

            var cameraview = UIController.Instance().GetView<RenderCameraSettingView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("相机设置", new Vector2(0, -40), SidePanelType.Right, cameraview);

            var taskview = UIController.Instance().GetView<RenderTaskPanelView>();
            // The render task panel is the only one docked on the left.
            m_Edit3DPanelCtrl.InitLoadSidePanel("渲染任务", new Vector2(0, -40), SidePanelType.Left, taskview);

            //灯光编辑侧边面板
            var arealightView = UIController.Instance().GetView<AreaLightPanelView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("面光", new Vector2(0, -40), SidePanelType.Right, arealightView);
            // The area and spot light panels get scale listeners; the point and sun light panels
            // do not.
            m_Edit3DPanelCtrl.AddSidePanelItemScaleListener(arealightView.GetType(), arealightView.IsDrawLightHandel);
            var spotlightView = UIController.Instance().GetView<SpotLightPanelView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("聚光灯", new Vector2(0, -40), SidePanelType.Right, spotlightView);
            m_Edit3DPanelCtrl.AddSidePanelItemScaleListener(spotlightView.GetType(), spotlightView.IsDrawLightHandel);
            var pointlightView = UIController.Instance().GetView<PointLightPanelView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("点光", new Vector2(0, -40), SidePanelType.Right, pointlightView);
            var sunlightView = UIController.Instance().GetView<SunLightPanelView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("太阳光", new Vector2(0, -40), SidePanelType.Right, sunlightView);

            var lightHeightView = UIController.Instance().GetView<LightsHeightPanelView>();
            m_Edit3DPanelCtrl.InitLoadSidePanel("高度", new Vector2(0, -40), SidePanelType.Right, lightHeightView);

            //门窗面板
            var windoorView = UIController.Instance().GetView<WindoorWebView>();
            // The same view object goes to both controllers; OnEnterDraw2DState and
            // OnEnterEdit3DState append it to the one in use.
            m_Draw2DPanleCtrl.InitLoadSidePanel("门窗", new Vector2(0, -40), SidePanelType.Right, windoorView);
            m_Edit3DPanelCtrl.InitLoadSidePanel("门窗", new Vector2(0, -40), SidePanelType.Right, windoorView);

        }

        private void AttachFastMaterialView()
        {
            HouseSettingView parentView = UIController.Instance().GetView<HouseSettingView>();
            var mat = UIController.Instance().GetView<FastMatWebView>();
            // Reparented keeping world position; anchors from 0 to 1 with zero offsets then make
            // it fill HouseSettingView, and the scale is reset to one.
            mat.transform.SetParent(parentView.transform, true);
            var rectTransform = mat.GetComponent<RectTransform>();
            rectTransform.anchorMax = Vector2.one;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
            rectTransform.offsetMin = Vector2.zero;
            mat.transform.localScale = Vector3.one;
        }

        public void OnEnterDraw2DState()
        {
            var winoor = UIController.Instance().GetView<WindoorWebView>();
            // Sized 230×200 here and 230×320 in 3D before appending; the item is then sized to
            // width 230 and the height the view reports.
            winoor.SetSize(new Vector2(230,200));
            m_Draw2DPanleCtrl.AppendSidePanel(winoor);
            var size = winoor.GetSize();
            Set2DSidePanelItemSize(winoor.GetType(),new Vector2(230,size.y));
        }
        public void OnEnterEdit3DState()
        {
            var winoor = UIController.Instance().GetView<WindoorWebView>();
            winoor.SetSize(new Vector2(230, 320));
            m_Edit3DPanelCtrl.AppendSidePanel(winoor);
            var size = winoor.GetSize();
            Set3DSidePanelItemSize(winoor.GetType(), new Vector2(230, size.y));
        }
        /// <summary>
        /// Shows or hides the panel registered for viewType in the 2D controller; Show3DSidePanel
        /// does the same in the 3D one.
        /// </summary>
        public void Show2DSidePanel(System.Type viewType, bool isShow)
        { 
            m_Draw2DPanleCtrl.ShowSidePanel(viewType, isShow);
        }
        public void Show3DSidePanel(System.Type viewType, bool isShow)
        {
            m_Edit3DPanelCtrl.ShowSidePanel(viewType, isShow);
        }

        public void SetSidePanleTitieName(System.Type viewType,string name)
        {
            // The current state picks the controller; a state that is neither Draw2DState nor
            // ThreeDState leaves titles unchanged.
            if (StateMgr.Instance().GetCurState() is Draw2DState)
            {
                Set2DSidePanelTitleName(viewType, name);
            }
            else if (StateMgr.Instance().GetCurState() is ThreeDState)
            {
                Set3DSidePanelTitleName(viewType, name);
            }
        }
        public void Set2DSidePanelTitleName(System.Type viewType, string name)
        {
            m_Draw2DPanleCtrl.SetSidePanelItemTitleName(viewType, name);
        }
        public void Set3DSidePanelTitleName(System.Type viewType, string name)
        { 
            m_Edit3DPanelCtrl.SetSidePanelItemTitleName(viewType, name);
        }
        public void Set3DSidePanelItemSize(System.Type viewType, Vector2 size)
        {
            m_Edit3DPanelCtrl.SetSidePanelSize(viewType, size);
        }
        public void Set2DSidePanelItemSize(System.Type viewType, Vector2 size)
        {
            m_Draw2DPanleCtrl.SetSidePanelSize(viewType, size);
        }
        /// <summary>
        /// Only the 2D controller's item state is exposed here.
        /// </summary>
        public SidePanelScaleState Get2DSidePanelItemState(System.Type viewType)
        {
            return m_Draw2DPanleCtrl.GetSidePanelState(viewType);
        }
    }
}
