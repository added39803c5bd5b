/*
 * Adds console commands to the 2D drawing view and declares the view's drawing fields. The
 * commands are static, so they get the view, house, operations and state machine through their
 * Sington instances, not through an instance of the view. rail starts a rail drag at the cursor.
 * Save and LoadPure hand their work to the async state machine: SaveState with a cache path,
 * LoadHpackState with a path stored on House. Z clears hover, selection and description. The
 * fields hold fixed colours, show/hide switches, a line buffer and the canvas points.
 */
using System;
using System.Linq;
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.HUD;
using MinoLix.Game.HouseManager;
using MinoLix.DescribeMgr;
using MinoLix.Tool;
using MinoLix.Game.States;
using MinoLix.Game.WinDoor;
using MinoLix.ImportImage;
using MinoLix.Game.InnerLine;
using PritaDex;
using PritaDex.Utility;
using MinoLix.Actions;
using MinoLix.StatMgr;
using MinoLix.MainBar;
using MinoLix.Utility;

namespace MinoLix.Draw2D
{
    public partial class Draw2DView : ViewPresenter
    {
        [Console]
        static void rail()
        {
            var drawView = Sington<UIController>.Instance().GetView<Draw2DView>();
            drawView.EnableCapture(false);
            Sington<UIController>.Instance().GetView<MainBarView>().EnableCapture(false);

            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            Sington<WinDoorOperation>.Instance().BeginAddDraggableItem(DragType.Rail, floor);
            Sington<WinDoorOperation>.Instance().Update(drawView.ScreenToMeter(Sington<InputController>.Instance().GetMousePos()));
        }

        [Console]
        static void Save(string loupan)
        {
            // An empty current floor only logs a message, and nothing is changed or saved.
            if (Sington<House>.Instance().GetCurrentFloor().IsEmpty())
            {
                Sington<UIHelper>.Instance().LogMessage("空户型不能保存.", MessageColor.Black);
            }
            else
            {
                // The label is written into a copy of the house info, and that copy is stored back
                // with the flag true. This happens before the path check, so the info stays
                // changed even when no cache path can be made and no save follows.
                HouseInfo info = Sington<House>.Instance().GetHouseInfoCopy();
                info.m_strLoupan = loupan;
                Sington<House>.Instance().SetHouseInfo(info, true);

                string localpath = Sington<UserHelper>.Instance().GenerateCacheFilePath();
                if (!string.IsNullOrEmpty(localpath))
                {
                    // Any file already at the cache path is deleted before SaveState is entered.
                    // That way the save does not start with an earlier file at that location.
                    if (System.IO.File.Exists(localpath))
                    {
                        EmFile.Delete(localpath);
                    }
                    // The save runs asynchronously. The options carry Draw2DState, the 2D house
                    // type and the cache path; the trailing false and null are passed as shown.
                    Sington<StateMgr>.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(typeof(Draw2DState), HouseType.e_2DType, localpath, false, null));
                }
            }
        }

        [Console]
        static void LoadPure()
        {
            string filePath = null;
            // A dialog result of 0 ends the command. An empty path returned through ref also leads
            // to no load.
            if (StaticFuncs.DisplayFileSelect(PcWindowsSetting.ParentHandle, "打开户型文件", "hpack文件(*.hpack)|*.hpack||", ref filePath) == 0)
                return;
            if (!string.IsNullOrEmpty(filePath))
            {
                // LoadHpackState is entered with null options, so the path set on House here is
                // the only file reference this command hands over. If the state change is refused,
                // a failure message is logged.
                Sington<House>.Instance().SetLoadingPath(filePath);
                if (!Sington<StateMgr>.Instance().GotoStateAsync(typeof(LoadHpackState), null))
                {
                    Sington<UIHelper>.Instance().LogMessage("打开文件失败！", MessageColor.Black);
                }
            }
        }

        [Console]
        static void Z()
        {
            var drawView = Sington<UIController>.Instance().GetView<Draw2DView>();
            drawView.GetModel().Cast<Draw2DModel>().ClearHover();
            drawView.GetModel().Cast<Draw2DModel>().ResetSelectedDragItem();
            Sington<DescribeManager>.Instance().OnClear();
        }

        /// <summary>
        /// Pairs a pixel scale and a canvas center, defaulting to scale 1 and the origin.
        /// </summary>
        public class BackupData
        {
            public float m_fPixelScale = 1.0f;
            public Vector2 m_vCenter = Vector2.zero;
        };

        /// <summary>
        /// Fixed buffer of 202 coloured segments, allocated once when the view is created.
        /// </summary>
        private ColorSegment2D[] m_DrawLines = new ColorSegment2D[202];

        private bool m_bDrawGrid = true;
        private Color m_cGridColor = new Color32(210, 210, 210, 255);                           // 网格颜色
        private Color m_cMidGridColor = new Color32(102, 102, 102, 255);                        // 中线颜色
        private Color m_cWallLineColor = new Color32(102, 102, 102, 255);                       // 墙线颜色
        private Color m_cAdsorbLineColor = new Color32(122, 228, 255, 255);                     // 吸附线颜色
        private Color m_cNormalWallColor = new Color32(188, 188, 188, 255);                     // 正常墙体颜色
        private Color m_cMainWallColor = Color.black;                                           // 主墙颜色
        private Color m_cSpecialWallColor = Color.white;                                        // 特殊墙体颜色
        private Color m_cHoverWallColor = new Color32(68, 136, 225, 255);	                    // 悬停墙颜色
        private Color m_cNormalPointColor = new Color32(153, 153, 153, 127);                    // 正常点颜色
        private Color m_cHoverPointColor = new Color32(68, 136, 225, 255);	                    // 悬停点颜色
        private Color m_cDraggingLineNormalColor = new Color(0.2f, 0.2f, 0.2f, 1.0f);          // 拖动边线正常颜色
        private Color m_cDraggingLineErrorColor = Color.red;                                    // 拖动边线错误颜色
        private Color m_cTempWallColor = new Color32(122, 228, 255, 136);                       // 临时墙颜色
        private Color32 col = new Color32(127, 127, 127, 255);

        private bool m_bRoomState = true;
        private bool m_bShowRoom = true;
        private bool m_bShowName = true;

        private float m_TipsIntervalTime = 13.0f;

        private WallDesLineType m_wallLineType = WallDesLineType.Center;

        // 选中房间的颜色
        private Color m_IsSelectedColor = new Color32(6, 152, 255, 100);

        private bool m_bShowProportion = true;          // 是显示比例尺

        private Vector2 m_vClick = Vector2.zero;

        private Vector2 m_vCanvasCenter = Vector2.zero;

        private WallDesLineType m_tempWallDesLineType = WallDesLineType.Center;   // 获取临时的外维墙面积类型
    }
}
