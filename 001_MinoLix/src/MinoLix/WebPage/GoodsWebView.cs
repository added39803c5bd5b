using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MinoLix.CameraMgr;
using MinoLix.DatabaseTableObj;
using MinoLix.Edit3D;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Main;
using MinoLix.Impl;
using MinoLix.Net;
using MinoLix.Actions;
using MinoLix.ResManager;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.UploadMgr;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    /// <summary>
    /// The goods library of the 3D editor, a page on the left that Edit3DView slides in and out
    /// while it is folded. Its resource panel (ResourceInfoWebView) shows one resource's details.
    /// Clicking a goods or resource item (MH_ClickGoodsItem, MH_ClickResItem; node[0] the resource
    /// guid) fetches the resource's info, downloads its model unless the local one is current, and
    /// starts dragging it: the next left release in the room places it where the pointer hits, as
    /// MainGameLoop.ProcessDrag finds the spot for its place type, as an undoable creation.
    /// </summary>
    public class GoodsWebView : WebView
    {
        [SerializeField]
        private ResourceInfoWebView m_ResourceInfoPanel;

        private bool m_bUnFold;
        /// <summary>
        /// The fetched resource being dragged into the room; null when no drag is on.
        /// </summary>
        private Resource m_DragRes;
        /// <summary>
        /// The object groups the page listed, by guid.
        /// </summary>
        private Dictionary<string, ObjGroupResource> m_dicObjGroups = new Dictionary<string, ObjGroupResource>();

        public override string WebName
        {
            get { return "goods_panel_url"; }
        }

        protected override void PostInit()
        {
            base.PostInit();
            // The resource panel is a part of this view, not a view of its own: it is set up here.
            m_ResourceInfoPanel.Init(null, m_Canvas);
            m_ResourceInfoPanel.gameObject.SetActive(false);
            m_ResourceInfoPanel.RegistBeginDragGoodsItemCallFunction(BeginDragGoods);
        }

        /// <summary>
        /// The object the page is drawn on, which Edit3DView slides.
        /// </summary>
        public GameObject GetBrowserPanel()
        {
            return m_BrowserImgPanel;
        }

        /// <summary>
        /// Whether the library is unfolded in place; it is then not slid with the left panels.
        /// </summary>
        public bool IsUnFoldState()
        {
            return m_bUnFold;
        }

        /// <summary>
        /// Unfolds the library in place, at the left edge.
        /// </summary>
        public void Unfold()
        {
            m_bUnFold = true;
            RectTransform rect = m_BrowserImgPanel.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(0, rect.anchoredPosition.y);
        }

        /// <summary>
        /// Opens the resource panel on the resource of that guid.
        /// </summary>
        public void ShowResourceInfoPanel(string strGuid)
        {
            m_ResourceInfoPanel.gameObject.SetActive(true);
            m_ResourceInfoPanel.ResourceGuid = strGuid;
        }

        /// <summary>
        /// Shows the goods of a door or window kind: asks the backend the goods link of that map
        /// id and loads it; a failed request leaves the page as it was.
        /// </summary>
        public void SetMapId(string strMapId)
        {
            StartCoroutine(LoadMapIdGoods(strMapId));
        }

        private IEnumerator LoadMapIdGoods(string strMapId)
        {
            MapIdUrlRequest req = MapIdUrlRequest.PostRequest(strMapId);
            yield return new AsyncNetOp(req);
            if (req.GetState() != UploadState.Succeed)
            {
                Sington<UIHelper>.Instance().LogMessage("商品列表请求失败(~@~)");
                yield break;
            }
            LoadUrl(req.GetRefreshUrl());
        }

        /// <summary>
        /// The resource panel's list of resources: marks those already downloaded there.
        /// </summary>
        public void UpdateSubViewResInfo(JSONNode node)
        {
            m_ResourceInfoPanel.UpdateResInfo(node);
        }

        /// <summary>
        /// The goods list's resources: marks those already downloaded (as UpdateResInfo).
        /// </summary>
        public void UpdateGoodsInfo(JSONNode node)
        {
            UpdateResInfo(node);
        }

        public void ClickGoodsItem(JSONNode node)
        {
            BeginDragGoods(node[0].Value.ToString(), null);
        }

        /// <summary>
        /// Fetches the resource of that guid and, once it is on this machine, drags it (a failed
        /// fetch starts no drag). The second argument, the page's goods guid, is not needed here.
        /// </summary>
        private void BeginDragGoods(string strGuid, string strGoodsGuid)
        {
            StartCoroutine(FetchResource(strGuid, res => m_DragRes = res));
        }

        /// <summary>
        /// During a drag the press belongs to the drop, not to the scene.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            return m_DragRes != null;
        }

        /// <summary>
        /// Ends a drag: the resource goes where the pointer's ray hits, if ProcessDrag finds a
        /// spot there for its place type (else it tells the user where it belongs); a release
        /// over nothing places nothing.
        /// </summary>
        public override bool OnLButtonUp(Vector3 pos)
        {
            if (m_DragRes == null)
            {
                return false;
            }
            Resource res = m_DragRes;
            m_DragRes = null;
            HitResult hit;
            if (HitCheck.HSRaycast(Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(pos), out hit, HitCheck.DefaultCheckedLayers))
            {
                MainGameLoop.Get().ProcessDrag(hit, res, PlaceDraggedGoods);
            }
            return true;
        }

        /// <summary>
        /// A resource item of the list (node[0] its guid) is placed as a goods item is.
        /// </summary>
        public void ClickResItem(JSONNode node)
        {
            ClickGoodsItem(node);
        }

        /// <summary>
        /// A resource item of the resource panel (node[0] its guid) starts a drag through the
        /// panel's begin-drag callback.
        /// </summary>
        public void ClickSubViewResItem(JSONNode node)
        {
            m_ResourceInfoPanel.BeginDragGoodsItem(node);
        }

        /// <summary>
        /// Fetches a resource's info and, unless the local model is current, downloads its model;
        /// then hands the resource on. A failure is reported and hands nothing on.
        /// </summary>
        internal static IEnumerator FetchResource(string strGuid, Action<Resource> onReady)
        {
            DownloadResInfo resInfo = DownloadResInfo.PostRequestDownloadResInfo(strGuid);
            yield return new AsyncNetOp(resInfo);
            if (!resInfo.IsUploadSuccess())
            {
                Sington<UIHelper>.Instance().LogMessage("下载资源失败：" + resInfo.GetErrorMsg());
                yield break;
            }

            Resource res = ResourceManager.Instance().GetResourcesByGuid(strGuid);
            if (res == null || !File.Exists(res.GetAssetPathByLevel()) || resInfo.TrySetUpdate(res))
            {
                res = resInfo.GetResource();
                DownloadRes downloader = DownloadRes.PostDowloadRes(res);
                yield return new AsyncNetOp(downloader);
                if (!downloader.IsDownloadSuccess() || !File.Exists(res.GetAssetPathByLevel()))
                {
                    Sington<UIHelper>.Instance().LogMessage("下载资源失败：" + res.Name);
                    yield break;
                }
            }
            onReady(res);
        }

        /// <summary>
        /// Where a placed item goes: the point where the centre of the current camera's view
        /// meets the current floor; a view that does not look down at the floor gives the floor's
        /// centre.
        /// </summary>
        internal static Vector3 GetDropPoint(Floor floor)
        {
            Plane ground = new Plane(Vector3.up, new Vector3(0, floor.GetStartHeight(), 0));
            Camera cam = Sington<CameraManager>.Instance().GetCamera();
            float fEnter;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
                if (ground.Raycast(ray, out fEnter))
                {
                    return ray.GetPoint(fEnter);
                }
            }
            return CGMath.Vector2ToVector3(floor.GetBound().center, floor.GetStartHeight());
        }

        /// <summary>
        /// Spawns the resource at the drop point of the current floor as an undoable creation.
        /// </summary>
        internal static void PlaceGoods(Resource res)
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            ActionManager mgr = ActionManager.Get(ActionType.AMT_3D);
            Obj3DCreateAction action = mgr.Begin<Obj3DCreateAction>(floor);
            if (action.Spawn<Furniture>(res.GetAssetPathByLevel(), res.GetSize(), GetDropPoint(floor), Quaternion.identity, Vector3.one, res.DeepCopy(), (PlaceType)res.Position) != null)
            {
                mgr.End(action, Sington<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo);
            }
            else
            {
                mgr.End(true, null);
            }
        }

        /// <summary>
        /// ProcessDrag's answer to a dragged good: spawns it on its owner at that spot as an
        /// undoable creation; a material drop (a door or window resource on a polygon) places
        /// nothing.
        /// </summary>
        private static void PlaceDraggedGoods(Resource res, bool bIsMaterial, object objOwner, Vector3 vPos, Quaternion qRot, Object3D obj)
        {
            if (bIsMaterial)
            {
                return;
            }
            ActionManager mgr = ActionManager.Get(ActionType.AMT_3D);
            Obj3DCreateAction action = mgr.Begin<Obj3DCreateAction>(objOwner);
            if (action.Spawn<Furniture>(res.GetAssetPathByLevel(), res.GetSize(), vPos, qRot, Vector3.one, res.DeepCopy(), (PlaceType)res.Position) != null)
            {
                mgr.End(action, Sington<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo);
            }
            else
            {
                mgr.End(true, null);
            }
        }

        /// <summary>
        /// The page's object groups: node[0] is an array of {"guid", "name", "ext"} (ext the
        /// group's description); they are kept for downloading and placing.
        /// </summary>
        public void UpdateObjGroupInfo(JSONNode node)
        {
            for (int i = 0; i < node[0].Count; ++i)
            {
                JSONNode group = node[0][i];
                ObjGroupResource res = new ObjGroupResource();
                res.Guid = (string)group["guid"];
                res.Name = (string)group["name"];
                res.ObjGroupDescription = (string)group["ext"];
                m_dicObjGroups[res.Guid] = res;
            }
        }

        /// <summary>
        /// node[0] is a listed group's guid: every member's model is fetched, then the page is
        /// told the group is downloaded (editorClient_downloadSchedule at 100).
        /// </summary>
        public void DownloadObjGroupItem(JSONNode node)
        {
            ObjGroupResource res;
            if (m_dicObjGroups.TryGetValue((string)node[0], out res))
            {
                StartCoroutine(DownloadObjGroup(res));
            }
        }

        private IEnumerator DownloadObjGroup(ObjGroupResource res)
        {
            ObjGroupDataInfo dataInfo = ObjGroupDataInfo.FromJsonString(res.ObjGroupDescription, res.Guid);
            if (dataInfo == null)
            {
                yield break;
            }
            int nReady = 0;
            foreach (SingleDetailInfo info in dataInfo.SingleInfos)
            {
                yield return FetchResource(info.m_GUID, r => ++nReady);
            }
            if (nReady == dataInfo.SingleInfos.Count)
            {
                CallFunction("editorClient_downloadSchedule", res.Guid, 100);
            }
        }

        /// <summary>
        /// node[0] is a listed group's guid: the group is placed at the drop point as an undoable
        /// creation (its members must be downloaded).
        /// </summary>
        public void PlaceObjGroupItem(JSONNode node)
        {
            ObjGroupResource res;
            if (m_dicObjGroups.TryGetValue((string)node[0], out res))
            {
                PlaceObjGroup(res);
            }
        }

        internal static void PlaceObjGroup(ObjGroupResource res)
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            ActionManager mgr = ActionManager.Get(ActionType.AMT_3D);
            mgr.Begin<ObjGroupCreateAction>(floor, res, GetDropPoint(floor), Quaternion.identity);
            mgr.End(Sington<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo);
        }

        /// <summary>
        /// The page's hover on a goods item: node[0] is its guid and node[1], while hovered, its
        /// {"name", "brand", "price", "img"}; the detail panel shows them beside the library, and
        /// hides when node[1] is missing.
        /// </summary>
        public void ShowGoodsDetail(JSONNode node)
        {
            string strGuid = (string)node[0];
            GoodItemDetailView detailView = Sington<UIController>.Instance().GetView<GoodItemDetailView>();
            if (node.Count < 2)
            {
                detailView.ShowGoodItemInfo(strGuid, false);
                return;
            }
            GoodsInfo info = new GoodsInfo();
            info.Name = (string)node[1]["name"];
            info.Brand = (string)node[1]["brand"];
            info.Price = (string)node[1]["price"];
            info.ImgUrl = (string)node[1]["img"];
            info.ImgPath = Sington<UserHelper>.Instance().GetScreenShotPath(strGuid + ".jpg");
            detailView.AddGoodItem(strGuid, m_BrowserImgPanel, info);
            detailView.ShowGoodItemInfo(strGuid, true);
        }
    }
}
