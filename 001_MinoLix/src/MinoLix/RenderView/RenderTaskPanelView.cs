/*
 * A side panel that submits render jobs. EnterRender builds a RenderTask for the chosen engine,
 * fills its camera type, level and image size from config through InitTask, and opens a price web
 * view. When that view reports success, RenderPriceCallback starts the StartRender coroutine,
 * which branches on CameraType. TopView renders one panorama per selected, visible camera flag,
 * using the shot camera for a preview image. OverLook hides the ceiling lines and facing walls and
 * waits for a BSP rebuild callback, which renders and then restores them. Roam renders from the
 * roam camera, tagged with the room it stands in. Each path collects the scene and then posts the
 * task to a URL chosen by camera type.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using System.Text;
using MinoLix.Utility;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.CameraMgr;
using MinoLix.Impl;
using MinoLix.Net;
using MinoLix.UploadMgr;
using MinoLix.Exporter;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.HUD;
using MinoLix.Manager.ConfigMgr;

namespace MinoLix.RenderView
{
    class RenderTaskPanelView : SidePanelViewPresenter
    {
        [SerializeField]
        private GameObject m_ScreenShotCamera;

        /// <summary>
        /// Instance of the serialized prefab, created in PostInit; it is placed over the floor for
        /// the preview shot and for mapping flag positions to pixels.
        /// </summary>
        private GameObject m_ShotCamera;
        /// <summary>
        /// The task built by EnterRender; the TopView and OverLook paths render this field rather
        /// than the task returned by the price view.
        /// </summary>
        private RenderTask m_task;
        /// <summary>
        /// True while an OverLook render is running; StartRender polls it each frame, and the
        /// completion action set in OnBspBuildComplete clears it.
        /// </summary>
        private bool m_OverLookRendering;
        /// <summary>
        /// InitTask copies this into the task, but StartRender reads this property again at
        /// callback time.
        /// </summary>
        public ECameraType CameraType { get; set; }
        public void EnterRender(ERenderEngine engine)
        {
            m_task = new RenderTask(engine);
            InitTask(ref m_task);

            //当时全景图数量
            int selectedCount = 1;
            if (m_task.Camera.Type == ECameraType.TopView)
            {
                RenderCameraSettingView panelView = UIController.Instance().GetView<RenderCameraSettingView>();
                selectedCount = ButtonSelected.Instance().GetCurrentSelecteds(panelView.PanoramaButtons).Length;
            }
            UIHelper.Instance().ShowRenderPriceWebView(true, m_task, selectedCount, RenderPriceCallback);
        }
        protected override void PostInit()
        {
            base.PostInit();
            // One instance is created when the panel is initialised and kept for the panel's
            // lifetime.
            m_ShotCamera = Instantiate(m_ScreenShotCamera) as GameObject;
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Closing the panel also closes any open price view, passing null and zero.
            UIHelper.Instance().ShowRenderPriceWebView(false, null, 0, null);
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            // The base handler takes priority; F5 is only handled here when the base does not
            // handle the key.
            if (base.OnKeyUp(key, eKeyStat))
            {
                return true;
            }
            if(key == KeyCode.F5)
            {
                //控制webview刷新点
                for (int i = 0; i < m_lstChildPanels.Count; ++i)
                {
                    // Only active child panels that are web panels are marked dirty; the as-cast
                    // gives null for the others.
                    var panel = m_lstChildPanels[i];
                    if (panel.gameObject.activeSelf)
                    {
                        var webPanel = panel as WebPage.WebPanel;
                        if (webPanel != null)
                            webPanel.MarkDirty();
                    }
                }
                return true;
            }
            return false;
        }

        private void RenderPriceCallback(bool bSuccess, object data)
        {
            // The price view is closed whether the user confirmed or cancelled.
            UIHelper.Instance().ShowRenderPriceWebView(false, null, 0, null);

            if (!bSuccess) return;//渲染取消

            // The price view hands the task back as an object; anything else is logged and
            // dropped.
            RenderTask task = data as RenderTask;
            if (task == null)
            {
                Debug.LogError("[RenderPriceCallback] return data is null.");
                return;
            }

            try
            {
                StartCoroutine(StartRender(task));
            }
            catch(Exception ex)
            {
                Logger.Error(ex.ToString(), true);
                UIHelper.Instance().LogMessage("渲染任务请求失败，请尝试重新登录或重启软件", MessageColor.Black);
            }
        }

        IEnumerator StartRender(RenderTask task)
        {
            Debug.Log("[StartRender] 开始渲染... Time : " + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            // Pushed here and popped at the end of the coroutine; the branches that only log a
            // message still reach the pop.
            WaitingViewMgr.Instance().PushWaitingStack();
            // The thumbnail is 400 by 225 pixels, a 16:9 image.
            task.GenThumbnailImage(400, 225);
            if(CameraType == ECameraType.TopView)
            {
                Debug.Log("[StartRender] TopView");
                // Frames the shot camera over the current floor before any flag is projected to
                // pixels.
                SetCurCameraPos();
                var flags = Sington<RenderCameraFlagMgr>.Instance().GetCameraFlags();
                if (flags.Count != 0)
                {
                    //根据选中情况过滤出全景图flag
                    RenderCameraSettingView panelView = UIController.Instance().GetView<RenderCameraSettingView>();
                    // The selected indices are positions among the panorama buttons and index the
                    // flags list directly, so both lists must be in the same order.
                    var idxs = ButtonSelected.Instance().GetCurrentSelecteds(panelView.PanoramaButtons);

                    if (idxs.Length == 0)
                    {
                        UIHelper.Instance().LogMessage("尚未选中全景相机，请选中后重新提交渲染任务！", MessageColor.Black);
                    }
                    else
                    {
                        // Ceiling furniture is shown for all the panorama renders and hidden again
                        // after the last one.
                        House.Instance().ShowCeilingFurnitures(true);
                        House.Instance().ShowDropCellingFurnitures(true);
                        for (int i = 0; i < idxs.Length; i++)
                        {
                            // Flags with an inactive billboard are skipped; RenderPanorama also
                            // skips flags whose IsAvtive is false.
                            if (flags[idxs[i]].GetBillBoard().activeSelf)
                            {
                                // Each panorama runs on SystemManager's coroutine and is awaited,
                                // so the renders run one after another.
                                yield return SingtonWithComponent<SystemManager>.Instance().StartCoroutine(RenderPanorama(flags[idxs[i]], m_task));
                            }
                        }
                        House.Instance().ShowDropCellingFurnitures(false);
                        House.Instance().ShowCeilingFurnitures(false);
                    }
                }
                else
                {
                    UIHelper.Instance().LogMessage("尚未选中全景相机，请选中后重新提交渲染任务！", MessageColor.Black);
                }
            }
            else if(CameraType == ECameraType.OverLook)
            {
                Debug.Log("[StartRender] OverLook");
                CeilingLienHide(true);
                m_OverLookRendering = true;
                // OverLookWallHide starts the facing-wall rebuild, and the render itself starts
                // from OnBspBuildComplete, so this loop waits until that render's completion
                // action clears the flag.
                yield return OverLookWallHide(true, OnBspBuildComplete);
                while (m_OverLookRendering)
                {
                    yield return null;
                }
            }
            else
            {
                Debug.Log("[StartRender] Roam");
                RoamCamera cameraCtrl = CameraManager.Instance().GetCtrl(CameraState.Roam) as RoamCamera;
                // The room that contains the camera's horizontal position, if any, names the task.
                MinoLix.Game.HouseManager.Room standRoom = GetStandRoom(cameraCtrl.GetCamera().transform.position);
                if (standRoom != null)
                {
                    task.RoomName = standRoom.RoomName;
                }
                yield return DoRenderAsync(task);
            }
            WaitingViewMgr.Instance().PopWaitingStack();
        }

        // 隐藏3D房屋天花线段
        void CeilingLienHide(bool bHide)
        {
            var lstCeilingLine = House.Instance().GetCurrentFloor().GetAllCeilingLine();
            for (int i = 0; i < lstCeilingLine.Count; i++)
            {
                lstCeilingLine[i].GetGameObject().SetActive(!bHide);
            }
        }

        //上帝模式隐藏面向摄像机的墙
        IEnumerator OverLookWallHide(bool bHide, OnBspBuildComplete callback = null)
        {
            if(bHide)
            {
                // Hiding runs in this order: outer wall transparency off, ceiling polygons hidden,
                // then facing walls; restoring runs the same steps in reverse.
                House.Instance().UpdateOuterWallTransparency(false);
                CsgModelFactory.Get("HouseBsp").PolygonHidden(PolygonFlag.Ceiling, true);
                yield return House.Instance().GetCurrentFloor().UpdateFaceWallHiddenOnRender(true, callback);
            }
            else
            {
                yield return House.Instance().GetCurrentFloor().UpdateFaceWallHiddenOnRender(false, null);
                CsgModelFactory.Get("HouseBsp").PolygonHidden(PolygonFlag.Ceiling, false);
                House.Instance().UpdateOuterWallTransparency(true);
            }
        }

        /// <summary>
        /// Builds a config key from the engine, camera type and level, then reads sizes from
        /// DefaultProperty. For example, VRAY with TopView at level 2 gives "Vray_P_2". Returns
        /// false for the NONE engine, for no checked resolution toggle, or for a config entry that
        /// fails to parse.
        /// </summary>
        public bool InitTask(ref RenderTask task)
        {
            Debug.Log("[InitRenderConfig]");
            task.Camera.Type = CameraType;

            StringBuilder sb = new StringBuilder();
            switch (task.Engine)
            {
                case ERenderEngine.HRAY:
                    sb.Append("Hray_");
                    break;
                case ERenderEngine.VRAY:
                    sb.Append("Vray_");
                    break;
                case ERenderEngine.NONE:
                    return false;
            }

            switch (task.Camera.Type)
            {
                case ECameraType.OverLook:
                case ECameraType.Roam:
                    sb.Append("N_");
                    break;
                case ECameraType.TopView:
                    sb.Append("P_");
                    break;
                // Other camera types add nothing to the key.
                default:
                    break;
            }

            int level = GetRenderLevel();
            if (level == -1)
            {
                Debug.LogError("InitTask error!!! toggle's index == -1");
                return false;
            }


            task.Level = level;
            sb.Append(level);

            try
            {
                // The returned array is read by position: width, then height, then for Hray the
                // iteration count and the light bounces. A missing slot or a non-numeric string
                // throws here and makes the method return false.
                object[] objs = DefaultProperty.GetRenderInfo(sb.ToString());
                switch (task.Engine)
                {
                    case ERenderEngine.HRAY:
                        task.Hray.Width = int.Parse((string)objs[0]);
                        task.Hray.Height = int.Parse((string)objs[1]);
                        task.Hray.MaxItration = int.Parse((string)objs[2]);
                        task.Hray.IndirectLightingBounces = int.Parse((string)objs[3]);
                        break;
                    case ERenderEngine.VRAY:
                        {
                            // The custom level takes its pixel size from VrayRenderSetting instead
                            // of the config, though the config lookup above still runs first and
                            // must succeed.
                            if (task.Level != (int)EResolution.V_CUSTOM)
                            {
                                task.Vray.Width = int.Parse((string)objs[0]);
                                task.Vray.Height = int.Parse((string)objs[1]);
                            }
                            else
                            {
                                task.Vray.Width = VrayRenderSetting.Instance().PixelsWidth;
                                task.Vray.Height = VrayRenderSetting.Instance().PixelsHeight;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("InitTask error of config!!!  ex : " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the number after the first underscore in the tag of the first toggle that is on,
        /// or -1 when none is on. For example, tag "Res_3" gives 3, and a tag with no underscore
        /// has the whole tag parsed.
        /// </summary>
        public int GetRenderLevel()
        {
            int level = -1;
            Toggle[] toggles = UIController.Instance().GetView<RenderSettingView>().ResolutionTgls;

            for (int i = 0; i < toggles.Length; ++i)
            {
                if (toggles[i].GetComponent<Toggle>().isOn)
                {
                    string strTag = toggles[i].tag;
                    level = int.Parse(strTag.Substring(strTag.IndexOf('_') + 1));
                    break;
                }
            }
            return level;
        }

        public void SetCurCameraPos()
        {
            if (m_ShotCamera != null)
            {
                var _cam = m_ShotCamera.GetComponent<Camera>();
                // The camera is turned off while it is placed; GetScreenShot and RenderPanorama
                // turn it on when they need it.
                _cam.enabled = false;
                m_ShotCamera.gameObject.SetActive(false);

                var _bound = House.Instance().GetCurrentFloor().GetBound();
                float _height = _bound.max.y - _bound.min.y;
                float _width = _bound.max.x - _bound.min.x;
                // orthographicSize is 0.55 of the larger floor extent. For example, a floor 10
                // wide and 8 deep gives size 5.5, a view 11 units high, so the floor has a margin
                // around it.
                if (_width <= _height)
                {
                    _cam.orthographicSize = _height * 0.55f;
                }
                else
                {
                    _cam.orthographicSize = _width * 0.55f;
                }

                Vector3 _center = CGMath.Vector2ToVector3(_bound.center, 0);
                // The camera keeps its own height; only x and z move to the floor centre.
                _cam.transform.position = new Vector3(_center.x, _cam.transform.position.y, _center.z);
            }
        }

        private MinoLix.Game.HouseManager.Room GetStandRoom(Vector3 position)
        {
            Floor floor = House.Instance().GetCurrentFloor();
            if (floor == null) return null;
            // Rooms are tested in order and the first one that contains the point wins; the result
            // is null when there is no floor or no room matches.
            Vector2 c2d = CGMath.Vector3ToVector2(position);
            List<MinoLix.Game.HouseManager.Room> rooms = floor.GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                if (rooms[i].IsPointInRoom(c2d, false))
                {
                    return rooms[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 渲染一张全景图
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        private IEnumerator RenderPanorama(CameraFlag flag,RenderTask task)
        {
            if (!flag.IsAvtive) yield break;
            Debug.Log("[RenderOnePanoramaCamera]");

            var floorBounds = House.Instance().GetCurrentFloor().GetBound();
            //制作一张预览图
            string shotPath = GetScreenShot(256, 256);

            //根据flag计算出位置设置RenderTask
            Vector3 cameraPos = flag.GetCameraPos();
            m_ShotCamera.gameObject.SetActive(true);
            Camera camera = m_ShotCamera.GetComponent<Camera>();
            camera.enabled = true;

            // The screen position is divided by 256 and flipped so that y counts from the top. For
            // example, a point at (64, 192) gives xPercent 0.25, yPercent 0.25 and Vect2Pixels
            // (64, 64).
            Vector3 position = camera.WorldToScreenPoint(cameraPos);

            Vector3 min = CGMath.Vector2ToVector3(floorBounds.min, 0);
            Vector3 max = CGMath.Vector2ToVector3(floorBounds.max, 0);

            float yPercent = (256f - position.y) / 256f;

            float xPercent = 0f;
            xPercent = position.x / 256f;

            task.Vect2Pixels = new Vector2(256 * xPercent, 256 * yPercent);

            task.HousePreviewImg = shotPath;
            task.Camera.Position = cameraPos;

            //生成全景图的callFlag在标注的房间中
            var room = flag.GetCameraFlagOwner();
            // The task is named after the room that owns the flag, when there is one.
            if(room != null)
                task.RoomName = room.RoomName;
            yield return DoRenderAsync(task);
        }

        private string GetScreenShot(int width, int height)
        {
            m_ShotCamera.gameObject.SetActive(true);
            Camera shotCamera = m_ShotCamera.GetComponent<Camera>();
            shotCamera.enabled = true;
            // Each shot gets a new GUID file name in the user's render cache folder, so preview
            // files do not overwrite each other.
            string shotPath = (Path.Combine(Sington<UserHelper>.Instance().GetRenderingTaskCache(), Guid.NewGuid().ToString() + ".jpg"));
            // On failure this returns null and leaves the camera on.
            if (GameClient.TakeScreenShot(shotCamera, shotPath, width, height))
            {
                shotCamera.enabled = false;
                m_ShotCamera.gameObject.SetActive(false);
                return shotPath;
            }
            else
                return null;
        }

        /// <summary>
        /// Runs whatever bSuccess is. It renders m_task, then restores the ceiling lines and walls
        /// and clears m_OverLookRendering so that StartRender can finish.
        /// </summary>
        private void OnBspBuildComplete(BrushModel model, bool bSuccess)
        {
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(
                DoRenderAsync(m_task,  
                    ()=> {
                        CeilingLienHide(false);
                        SingtonWithComponent<SystemManager>.Instance().StartCoroutine(OverLookWallHide(false));
                        m_OverLookRendering = false;
                    }));
        }

        IEnumerator DoRenderAsync(RenderTask task, System.Action action = null)
        {
            // A null task ends the coroutine at once, without running action.
            if (task == null) yield break;

            // Scene collection finishes before the submit starts.
            yield return SceneCollector.Instance().Collector(task);

            yield return RenderSubmit(task);

            if (action != null)
            {
                action.Invoke();
            }
        }

        IEnumerator RenderSubmit(RenderTask task)
        {
            Debug.LogFormat("渲染任务准备提交！Time : {0}",DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            string strUploadUrl = null;
            // Any other camera type leaves the URL null.
            switch (task.Camera.Type)
            {
                case ECameraType.OverLook:
                case ECameraType.Roam:
                    strUploadUrl = URLconfig.Instance().NormalTaskPostUrl;
                    break;
                case ECameraType.TopView:
                    strUploadUrl = URLconfig.Instance().Cube360TaskPostUrl;
                    break;
            }

            RenderSubmitReq req = ThreadHelper.CreateUploader<RenderSubmitReq>(strUploadUrl, House.Instance().GetHouseFileGuid(), task);
            // Waits for the network request; its state is read only after it completes.
            yield return new AsyncNetOp(req);//net wait

            UploadState ustate = req.GetState();
            if (UploadState.SUCCESS == ustate)
            {
                Debug.Log("[RenderTaskPanelView] 渲染任务提交成功.");
            }
            else
            {
                StringBuilder str = new StringBuilder();
                str.Append("渲染任务提交失败.");
                string errorMsg = req.GetErrorMsg();
                // The error text uses the request's own message first and then the web message;
                // with neither, only the base failure text appears in the native message box.
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    str.Append(" error : ");
                    str.Append(errorMsg);
                }
                else if (!string.IsNullOrEmpty(req.ErrorWebMsg))
                {
                    str.Append(" error : ");
                    str.Append(req.ErrorWebMsg);
                }
                errorMsg = str.ToString();
                Debug.LogError("[RenderTaskPanelView] " + errorMsg);
                Win32Wrapper.ShowMessageBox("错误", errorMsg, MB_DialogType.MB_OK);
            }
        }
    }
}
