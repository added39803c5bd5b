/*
 * Drives an embedded browser page that exports the current house scene and submits it as a render
 * task. OnShow loads the page URL with the house guid and a light flag, resets state when the
 * house changes, and sets up the top-down camera and the two mode toggles; after the page loads,
 * CallRoomData sends it a JSON list of furniture counted by resource guid. In area mode, clicks on
 * the camera image are mapped to world coordinates and raycast to pick rooms, which OnRenderUI
 * draws highlighted. The page then calls OnClickExport with its choices; DoRenderAsync collects
 * the scene file and RenderSubmit uploads it, returning the task guid to the page or showing an
 * error. m_bExporting and the mask panel track a running export across these page callbacks and
 * later shows.
 */
using ZenFulcrum.EmbeddedBrowser;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using MinoLix.Game.HouseManager;
using MinoLix.Game;
using MinoLix.Tool;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Utility;
using MinoLix.Net;
using MinoLix.Impl;
using MinoLix.Exporter;
using MinoLix.Game.AreaOpe;
using MinoLix.UploadMgr;

namespace MinoLix.Edit3D
{
    public class Export3DmaxWebView : WebPage.WebView
    {
        [SerializeField]
        GameObject m_CloseBtn;
        [SerializeField]
        RawImage screenTexturImage;
        [SerializeField]
        Toggle m_ToggleAllRoom;
        [SerializeField]
        Toggle m_ToggleArea;
        [SerializeField]
        Text m_TextAreaNames;
        [SerializeField]
        GameObject m_MaskPanel;

        public override string WebName { get { return "home_scene_url"; } }
        /// <summary>
        /// One entry per resource sent to the page; count is how many furniture objects in the
        /// current scope share that guid.
        /// </summary>
        struct ModelInfo
        {
            public string guid;
            public string name;
            public int count;
        }
        /// <summary>
        /// Fill colour for selected room overlays; alpha 200 leaves the camera image partly visible
        /// underneath.
        /// </summary>
        Color m_colRoomSelected = new Color32(0x00, 0x7A, 0xCC, 200);
        /// <summary>
        /// Top-down camera taken from SystemManager in InitCameraPos and hidden in OnHide; while
        /// null, clicks do not pick rooms.
        /// </summary>
        Camera CurCamera;
        /// <summary>
        /// Rooms picked in area mode, in click order; the order sets the numbering in the label and
        /// the joined area name.
        /// </summary>
        List<Room> m_SelectedRooms = new List<Room>();
        /// <summary>
        /// Day count taken from the page in OnClickExport and passed with the render submission.
        /// </summary>
        int m_SaveDay;
        bool m_bExportLights = true;

        /// <summary>
        /// Resource guids the page chose to include; their count is sent as the furniture count.
        /// </summary>
        List<string> m_IncludeObj3DGUIDList = new List<string>();
        /// <summary>
        /// Keyed by resource guid and rebuilt from scratch by GetAllFurniture or
        /// GetSelectRoomsModelInfo.
        /// </summary>
        Dictionary<string, ModelInfo> ModelInfos = new Dictionary<string, ModelInfo>();
        /// <summary>
        /// World units per pixel of the camera image; written in OnLButtonDown and divided by in
        /// MeterToScreen.
        /// </summary>
        float m_fPixelScale;
        enum EExportType
        {
            AllROOM = 0,
            AREA,
            NULL
        }
        /// <summary>
        /// NULL marks an unset mode; InitUI treats it as a fresh start and switches to AllROOM.
        /// </summary>
        EExportType m_ExportType = EExportType.NULL;
        /// <summary>
        /// Name sent with the submission: the fixed all-rooms label, or the selected room names
        /// joined by '-'.
        /// </summary>
        string m_AreaName = "全屋";
        /// <summary>
        /// Guid of the house the current selection belongs to; a different guid on show resets the
        /// export mode.
        /// </summary>
        string m_CurrentHomeGuid = string.Empty;

        /// <summary>
        /// 根据场景判断是否正在导出
        /// </summary>
        bool m_bExporting;
        protected override void PostInit()
        {
            base.PostInit();
            // Turns off the base refresh-on-show flag; OnShow loads its own URL each time the view
            // is shown.
            IsRefreshOnShow = false;
            UIMgr.UIEventListener.Get(m_CloseBtn).onClick = OnClickCloseBtn;
        }

        protected override void PreShow()
        {
            base.PreShow();

            // Leaves roam state for the overlook state before showing; the state change is started
            // asynchronously and not awaited here.
            if (Sington<StatMgr.StateMgr>.Instance().GetCurState() is Game.States.RoamState)
            {
                Sington<StatMgr.StateMgr>.Instance().GotoStateAsync(typeof(Game.States.OverlookState), null);
            }
        }

        void SetPanelWidthAndHeight(Vector2 size)
        {
            m_BrowserImgPanel.GetComponent<RectTransform>().sizeDelta = size;
        }

        protected override void OnShow()
        {
            base.OnShow();

            string guid = Sington<Game.HouseManager.House>.Instance().GetHouseFileGuid();
            // Switching to another house resets the mode to NULL, so InitUI clears the selection
            // and recounts all furniture.
            if (m_CurrentHomeGuid != guid)
            {
                m_CurrentHomeGuid = guid;
                m_ExportType = EExportType.NULL;
            }

            var houseLights = Sington<Game.HouseManager.House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.GetCurrenterLightLogicGroup(Game.HouseManager.LightAppliedType.Applied3dMaxVary);
            List<EmLight> lights = houseLights.HSLights;
            // The page gets 1 when the applied light group holds any lights and 0 when it is
            // empty.
            int has_vray_light = 0;
            if (lights.Count > 0)
            {
                has_vray_light = 1;
            }
            // Example: guid "abc" with lights present appends "&home_guid=abc&has_vray_light=1";
            // the parameters are joined with '&', not '?'.
            string url = m_pageInfo.Url + "&home_guid=" + m_CurrentHomeGuid+"&has_vray_light="+ has_vray_light;
            LoadUrl(url);

            // Drops deleted rooms before InitUI counts furniture from the selection.
            UpdateSelectRooms();
            InitUI();
            // Restores the mask from m_bExporting, so an export still running from an earlier show
            // keeps the page covered.
            m_MaskPanel.SetActive(m_bExporting);
        }

        protected override void OnHide()
        {
            base.OnHide();
            // Only the camera is hidden; mode, selection and model list survive for the next show
            // of the same house.
            if (CurCamera != null)
            {
                CurCamera.gameObject.SetActive(false);
            }
        }

        void UpdateSelectRooms()
        {
            // Walks backwards so removing an entry does not skip the one after it.
            for (int i = m_SelectedRooms.Count - 1; i >= 0; i--)
            {
                if (m_SelectedRooms[i].IsDeleted())
                    m_SelectedRooms.Remove(m_SelectedRooms[i]);
            }
        }
        protected override void OnBrowserLoad(ZenFulcrum.EmbeddedBrowser.JSONNode obj)
        {
            base.OnBrowserLoad(obj);
            // Once the page reports it has loaded, the panel is sized to the page and the current
            // model list is pushed to it.
            SetPanelWidthAndHeight(m_pageInfo.PageSize);
            CallRoomData();
        }

        void InitUI()
        {
            InitCameraPos();
            if (m_ExportType == EExportType.NULL)
            {
                m_ToggleAllRoom.isOn = true;
                // The checked toggle is disabled so it cannot be unchecked directly; mode changes
                // only by checking the other toggle.
                m_ToggleAllRoom.enabled = false;

                m_ToggleArea.isOn = false;
                m_ToggleArea.enabled = true;
                m_ExportType = EExportType.AllROOM;

                m_SelectedRooms.Clear();
                UpdateTextAreaNames();

                GetAllFurniture();
              
                m_bExporting = false;
                m_MaskPanel.SetActive(m_bExporting);
            }
            // These listeners are removed before being added on every OnShow, so each handler
            // runs once per toggle change.
            m_ToggleAllRoom.onValueChanged.RemoveListener(OnSelectAllRoomToggleValueChange);
            m_ToggleArea.onValueChanged.RemoveListener(OnSelectAreaToggleValueChange);
            m_ToggleAllRoom.onValueChanged.AddListener(OnSelectAllRoomToggleValueChange);
            m_ToggleArea.onValueChanged.AddListener(OnSelectAreaToggleValueChange);

            // After a fresh reset GetAllFurniture has already run, so the counting and
            // CallRoomData happen twice in that case.
            UpdateModelInfos();
            UpdateTextAreaNames();
        }

        void UpdateTextAreaNames()
        {
            // Example: selecting Kitchen then Bath gives the label "1、Kitchen\n2、Bath\n" and area
            // name "Kitchen-Bath"; with nothing selected both are empty.
            if (m_ExportType == EExportType.AllROOM)
            {
                m_TextAreaNames.text = "";
                m_AreaName = "全屋";
                return;
            }
            m_TextAreaNames.text = "";
            m_AreaName = "";
            for (int i = 0; i < m_SelectedRooms.Count; ++i)
            {
                string roomName = (i+1) + "、" + m_SelectedRooms[i].RoomName + "\n";
                m_TextAreaNames.text += roomName;
                m_AreaName += m_SelectedRooms[i].RoomName;
                if (i < m_SelectedRooms.Count - 1)
                {
                    m_AreaName += "-";
                }
            }
        }

        void CallRoomData()
        {
            LitJson.JsonData hasArea = new LitJson.JsonData();
            // HaveArea is false only in area mode with no room picked.
            if (m_ExportType == EExportType.AllROOM || m_SelectedRooms.Count > 0)
            {
                hasArea["HaveArea"] = new LitJson.JsonData(true);
            }
            else
            {
                hasArea["HaveArea"] = new LitJson.JsonData(false);
            }

            LitJson.JsonData modelList = new LitJson.JsonData();
            // Typed as an array so an empty model dictionary still serializes as a list under
            // "fur".
            modelList.SetJsonType(LitJson.JsonType.Array);
            foreach (KeyValuePair<string, ModelInfo> item in ModelInfos)
            {
                LitJson.JsonData modelInfo = new LitJson.JsonData();
                modelInfo["guid"] = item.Value.guid;
                modelInfo["name"] = item.Value.name;
                modelInfo["count"] = item.Value.count;
                modelList.Add(modelInfo);
            }
            hasArea["fur"] = modelList;
            var strRef = hasArea.ToJson();
            // The page receives {"HaveArea":bool,"fur":[{"guid","name","count"},...]}.
            CallFunction("EC_SetModelList", strRef);
        }

        void InitCameraPos()
        {
            CurCamera = SingtonWithComponent<SystemManager>.Instance().HouseTopCamera;
            if (CurCamera == null)
            {
                return;
            }
            CurCamera.gameObject.SetActive(true);
            Rect roomBound = Sington<House>.Instance().GetCurrentFloor().GetBound();
            // Orthographic size is half the longer side of the floor bound; a 12 by 8 bound gives
            // 6.
            if (roomBound.width <= roomBound.height)
            {
                CurCamera.orthographicSize = (float)roomBound.height / 2;
            }
            else
            {
                CurCamera.orthographicSize = (float)roomBound.width / 2;
            }
            Vector3 v = CGMath.Vector2ToVector3(roomBound.center, 0);
            // Centres over the bound while keeping the camera's current height.
            CurCamera.transform.position = new Vector3(v.x, CurCamera.transform.position.y, v.z);
        }
        /// <summary>
        /// Fires on every value change but acts only when this toggle turns on, so the off event
        /// caused by unchecking the other toggle does nothing.
        /// </summary>
        void OnSelectAllRoomToggleValueChange(bool isChanged)
        {
            if (m_ToggleAllRoom.isOn)
            {
                m_ToggleAllRoom.enabled = false;
                m_ToggleArea.isOn = false;
                m_ToggleArea.enabled = true;
                m_ExportType = EExportType.AllROOM;
                // Leaving area mode clears the selection, so area mode always starts with no rooms
                // picked.
                m_SelectedRooms.Clear();

                UpdateTextAreaNames();

                GetAllFurniture();
            }
        }
        void OnSelectAreaToggleValueChange(bool isChanged)
        {
            if (m_ToggleArea.isOn)
            {
                m_ToggleArea.enabled = false;
                m_ToggleAllRoom.isOn = false;
                m_ToggleAllRoom.enabled = true;
                m_ExportType = EExportType.AREA;

                UpdateTextAreaNames();

                // The page gets an empty model list until rooms are picked.
                ModelInfos.Clear();
                CallRoomData();
            }
        }

        void OnClickCloseBtn(GameObject obj)
        {
            Sington<MinoLix.Tool.UIHelper>.Instance().ShowExport3DmaxView(false);
        }

        void OnClickCancelBtn(GameObject obj)
        {
        }

        /// <summary>
        /// Returns false in all-rooms mode or without a camera so the click passes on; otherwise
        /// the click is consumed even if no room is hit.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            if (m_ExportType == EExportType.AllROOM)
            {
                return false;
            }

            if (CurCamera == null)
            {
                return false;
            }
            // 1. 计算对应坐标点在RawImage图片中的坐标
            Vector3[] corners = new Vector3[4];
            screenTexturImage.rectTransform.GetWorldCorners(corners);
            Rect roomBound = Sington<House>.Instance().GetCurrentFloor().GetBound();
            // 世界坐标系系每个像素代表的长度
            Rect imageRealSize = screenTexturImage.rectTransform.rect;
            float realSizePerPixel;
            // The longer side of the bound spans the image, matching InitCameraPos. Example: bound
            // 12 by 8 and image 600 pixels tall gives scale 0.02; realSizePerPixel holds the full
            // extent 12.
            if (roomBound.width <= roomBound.height)
            {
                realSizePerPixel = (float)roomBound.height;
                m_fPixelScale = (float)roomBound.height / imageRealSize.height;
            }
            else
            {
                realSizePerPixel = (float)roomBound.width;
                m_fPixelScale = (float)roomBound.width / imageRealSize.width;
            }

            //计算鼠标点击处对应的世界坐标
            float MousePosToRectX = m_fPixelScale * (Input.mousePosition.x - corners[1].x);
            float MousePosToRectY = m_fPixelScale * (Input.mousePosition.y - corners[1].y);
            Vector3 screenCenter = CGMath.Vector2ToVector3(roomBound.center, 0);
            float HitPosX = screenCenter.x - realSizePerPixel / 2 + MousePosToRectX;
            float HitPosZ = screenCenter.z + realSizePerPixel / 2 + MousePosToRectY;
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            // The ray starts at the top of the current floor, its start height plus height, and
            // runs along the camera's forward direction.
            Vector3 FarPoint = new Vector3(HitPosX, floor.GetStartHeight() + floor.GetHeight(), HitPosZ);
            Ray pickRay = new Ray(FarPoint, CurCamera.transform.forward);

            bool HittingSpace = false;
            HitResult hitRes;
            // A hit resolves to a room either directly, or through an Area's tile and its owning
            // room, for both polygon and custom-mesh hits.
            if (HitCheck.HSRaycast(pickRay, out hitRes, HitCheck.BSPCheckedLayers))
            {
                Room HitRoom = null;
                if (hitRes.HitPolyon != null)
                {
                    if (hitRes.HitPolyon.ObjRelated is Area)
                    {
                        Area _Area = hitRes.HitPolyon.ObjRelated as Area;//实际是Area
                        TileArea _tileArea = Sington<AreaOperation>.Instance().GetTile(_Area);
                        if (_tileArea != null)
                        {
                            HitRoom = _tileArea.GetOwner<Room>();
                        } 
                    }
                    else if (hitRes.HitPolyon.ObjRelated is Room)
                    {
                        HitRoom = hitRes.HitPolyon.ObjRelated as Room;
                    }
                }
                else if (hitRes.HitCustomMesh != null && hitRes.HitCustomMesh.Owner is Area)
                {
                    TileArea _tileArea = Sington<AreaOperation>.Instance().GetTile(hitRes.HitCustomMesh.Owner as Area);
                    if (_tileArea != null)
                    {
                        HitRoom = _tileArea.GetOwner<Room>();
                    }
                }
                if (HitRoom != null)
                {
                    HittingSpace = true;
                    // Rooms are matched by reference, so clicking a room that is already selected
                    // removes it. Two rooms with the same name count as two.
                    int index = m_SelectedRooms.FindIndex(x => x == HitRoom);
                    if (index == -1)
                    {
                        m_SelectedRooms.Add(HitRoom);
                    }
                    else
                    {
                        m_SelectedRooms.RemoveAt(index);
                    }
                }
            }
            // Counts and names are refreshed only when a room was toggled; missed clicks change
            // nothing.
            if (HittingSpace == true)
            {
                GetSelectRoomsModelInfo();
                UpdateTextAreaNames();
            }
            return true;
        }

        /// <summary>
        /// NULL mode leaves the model list untouched.
        /// </summary>
        void UpdateModelInfos()
        {
            if (m_ExportType == EExportType.AllROOM)
            {
                GetAllFurniture();
            }
            else if (m_ExportType == EExportType.AREA)
            {
                GetSelectRoomsModelInfo();
            }
        }
        /// <summary>
        /// Counts furniture, groups included, across all selected rooms by resource guid; two rooms
        /// each holding one chair of the same resource give one entry with count 2.
        /// </summary>
        void GetSelectRoomsModelInfo()
        {
            ModelInfos.Clear();
            foreach (Room room in m_SelectedRooms)
            {
                List<Object3D> objs = room.GetRoomFurnituresIncludeGroup(true);
                for (int i = 0; i < objs.Count; i++)
                {
                    var res = objs[i].GetSpawnInfo().GetUserData() as DatabaseTableObj.Resource;
                    if (ModelInfos.ContainsKey(res.Guid))
                    {
                        ModelInfo _minfo = ModelInfos[res.Guid];
                        _minfo.count += 1;
                        ModelInfos[res.Guid] = _minfo;
                    }
                    else
                    {
                        ModelInfo msingleinfo = new ModelInfo();
                        msingleinfo.guid = res.Guid;
                        msingleinfo.name = res.Name;
                        msingleinfo.count = 1;
                        ModelInfos.Add(res.Guid, msingleinfo);
                    }
                }
            }
            CallRoomData();
        }

        /// <summary>
        /// Same counting as GetSelectRoomsModelInfo but over the whole house.
        /// </summary>
        public void GetAllFurniture()
        {
            ModelInfos.Clear();
            List<Object3D> objs = Sington<House>.Instance().GetAllFurnituresIncludeGroup(true);
            for (int i = 0; i < objs.Count; i++)
            {
                var res = objs[i].GetSpawnInfo().GetUserData() as DatabaseTableObj.Resource;
                if (ModelInfos.ContainsKey(res.Guid))
                {
                    ModelInfo _minfo = ModelInfos[res.Guid];
                    _minfo.count += 1;
                    ModelInfos[res.Guid] = _minfo;
                }
                else
                {
                    ModelInfo msingleinfo = new ModelInfo();
                    msingleinfo.guid = res.Guid;
                    msingleinfo.name = res.Name;
                    msingleinfo.count = 1;
                    ModelInfos.Add(res.Guid, msingleinfo);
                }
            }
            CallRoomData();
        }

        public override void OnRenderUI()
        {
            // Passes the selection list, so DrawRooms' fallback to every room on the floor is not
            // used here; an empty selection draws nothing.
            DrawRooms(m_SelectedRooms);
        }

        void DrawRooms(List<Room> Rooms = null)
        {
            if (Rooms == null)
            {
                Rooms = Sington<House>.Instance().GetCurrentFloor().GetRooms();
            }
            for (int index = 0; index < Rooms.Count; ++index)
            {
                PritaDex.OM.GPCWrapper.Tristrip meterTritrip = Rooms[index].GetDrawData();
                if (meterTritrip != null)
                {
                    DrawMeterTristri(meterTritrip, m_colRoomSelected);
                }
            }
        }

        void DrawMeterTristri(PritaDex.OM.GPCWrapper.Tristrip tristrip, Color clor)
        {
            // Every strip's points are converted from floor metres to screen positions before
            // drawing.
            for (int i = 0; i < tristrip.NofStrips; ++i)
            {
                Vector2[] points = tristrip.Strip[i].ToPoints();
                for (int j = 0; j < points.Length; ++j)
                {
                    points[j] = MeterToScreen(points[j]);
                }
                GLDraw.DrawTritrip2D(points, clor);
            }
        }
        /// <summary>
        /// Maps a floor point to the screen: subtract the bound centre, flip y, divide by
        /// m_fPixelScale, then add the image centre. Example: scale 0.02 and offset (2,-1) from the
        /// centre give (100,50) pixels from the image centre.
        /// </summary>
        public Vector2 MeterToScreen( Vector2 ptInOpLayer)
        {
            // 1. 计算对应坐标点在RawImage图片中的坐标
            Rect roomBound = Sington<House>.Instance().GetCurrentFloor().GetBound();

            ptInOpLayer -= roomBound.center;
            ptInOpLayer.y = -ptInOpLayer.y;
            ptInOpLayer /= m_fPixelScale;

            Vector3[] corners = new Vector3[4];
            Vector2 imagepoint3d = Vector2.zero;
            screenTexturImage.rectTransform.GetWorldCorners(corners);
            // Image centre x averages corners 0 and 3 (bottom edge), y averages corners 0 and 1
            // (left edge).
            imagepoint3d.x = (corners[0].x + corners[3].x) * 0.5f;
            imagepoint3d.y = (corners[0].y + corners[1].y) * 0.5f;

            return ptInOpLayer + imagepoint3d;
        }
        /// <summary>
        /// Page callback. args[0] is a list of guid nodes, args[1] the light flag, args[2] a day
        /// count as a double truncated to int. With fewer than three args, no state changes but the
        /// export still starts with the previous values.
        /// </summary>
        public void OnClickExport(JSONNode args)
        {
            if (args.Count >= 3)
            {
                List<JSONNode> guidList = (List<JSONNode>)args[0].Value;
                List<string> newList = new List<string>();
                for (int i = 0; i < guidList.Count; ++i)
                {
                    newList.Add(guidList[i].Value.ToString());
                }
                m_IncludeObj3DGUIDList = newList;
                m_bExportLights = (bool)args[1].Value;
                double saveDay = (double)args[2].Value;
                m_SaveDay = (int)saveDay;

                m_bExporting = true;
                m_MaskPanel.SetActive(m_bExporting);
            }

            //导出场景文件
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(DoRenderAsync());
        }

        /// <summary>
        /// The page reports whether an export task is running; the flag and mask follow its first
        /// argument.
        /// </summary>
        public void GetExportTaskState(JSONNode args)
        {
            m_bExporting = (bool)args[0].Value;
            m_MaskPanel.SetActive(m_bExporting);
        }

        /// <summary>
        /// Closes this panel and hands off to Edit3DView's GotoVrayRender.
        /// </summary>
        public void GotoHrayRender(JSONNode args)
        {
            Sington<Tool.UIHelper>.Instance().ShowExport3DmaxView(false);
            Sington<UIMgr.UIController>.Instance().GetView<MinoLix.Edit3D.Edit3DView>().GotoVrayRender();
        }
        /// <summary>
        /// SceneFile is filled by the collector callback; RenderSubmit receives it after the
        /// collect step has been yielded.
        /// </summary>
        System.Collections.IEnumerator DoRenderAsync()
        {
            string SceneFile = "";
            var async1 = Sington<SceneCollector>.Instance().CollectorMaxScene(m_SelectedRooms, m_IncludeObj3DGUIDList, m_bExportLights, (string strfile) =>
            {
                SceneFile = strfile;
            });
            yield return async1;
            //开放渲染提交 
            var async2 = RenderSubmit(SceneFile);
            yield return async2;
        }

        System.Collections.IEnumerator RenderSubmit(string SceneFile)
        {
            // The whole-house area from house info in all-rooms mode, otherwise the sum of each
            // selected room's realtime acreage.
            float area = 0.0f;
            if (m_ExportType == EExportType.AllROOM)
            {
                area = Sington<House>.Instance().GetHouseInfoCopy().m_fArea;
            }
            else
            {
                for (int i = 0; i < m_SelectedRooms.Count; ++i)
                {
                    area += m_SelectedRooms[i].GetRealtimeAcreage();
                }
            }
            int furniturecount = m_IncludeObj3DGUIDList.Count;
            // The submission carries the house guid, day count, number of included guids, area,
            // area name, scene file and light flag.
            var req = ThreadHelper.CreateUploader<ExportMaxSubmitReq>(Sington<URLconfig>.Instance().MaxSceneTaskPostUrl, Sington<House>.Instance().GetHouseFileGuid(),
                m_SaveDay, furniturecount, area, m_AreaName, SceneFile, m_bExportLights);
            yield return new AsyncNetOp(req);

            var retstate = req.GetState();
            // On success the task guid goes to the page and the mask stays up; only failure clears
            // it here.
            if (retstate == UploadState.Success)
            {
                Debug.Log("[Export3DmaxWebView] 渲染任务提交成功.");
                CallFunction("EC_SetSceneGuid", req.TaskGuid);
            }
            else
            {
                // The error text uses GetErrorMsg if it is set, otherwise ErrorWebMsg. It is
                // logged and shown in a dialog, and the export flag is cleared.
                StringBuilder strerrsb = new StringBuilder();
                strerrsb.Append("渲染任务提交失败.");

                string strerr = req.GetErrorMsg();
                if (!string.IsNullOrEmpty(strerr))
                {
                    strerrsb.Append(" error : ");
                    strerrsb.Append(strerr);
                }
                else if (!string.IsNullOrEmpty(req.ErrorWebMsg))
                {
                    strerrsb.Append(" error : ");
                    strerrsb.Append(req.ErrorWebMsg);
                }
                strerr = strerrsb.ToString();
                Debug.LogError("[Export3DmaxWebView] " + strerr);

                Win32Wrapper.ShowMessageBox("错误", strerr, MB_DialogType.MB_OK);

                m_bExporting = false;
                m_MaskPanel.SetActive(m_bExporting);
            }
        }

    }
}
