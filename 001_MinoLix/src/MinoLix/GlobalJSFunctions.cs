/*
 * Bridges JavaScript calls from embedded browser pages into the Unity editor UI. Init scans the
 * game script assemblies by reflection for non-public static methods tagged with FuncNameAttribute
 * and registers each one with JsFuncManager under its JavaScript name. When a page calls one of
 * those names, the handler gets the calling browser's id and the positional JSON argument list.
 * Most handlers climb the scene hierarchy from that browser to its enclosing WebView or WebPanel
 * and forward the arguments to whichever concrete view type they find. Two pairs of handlers share
 * static state: CombosGuid links save-combo to upload-combo, and the guid-to-url list links
 * list-init to the full-screen picture viewer.
 */
using MinoLix.Database;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Edit3D;
using MinoLix.Game;
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;
using MinoLix.Impl;
using MinoLix.RenderView;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Utility;
using MinoLix.WebPage;
using PritaDex;
using PritaDex.Utility;
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix
{
    /// <summary>
    /// Every handler has the same contract. The first parameter is an id that Browser.GetBrowser
    /// resolves. The second is the argument array sent from the page, read by index as
    /// node[i].Value. A handler that finds no matching host view returns silently, so a call from a
    /// page hosted by an unexpected view type does nothing and reports nothing back to JavaScript.
    /// </summary>
    public static class GlobalJSFunctions
    {
        /// <summary>
        /// Written from the first argument of MH_ShowSaveCombo and read by MH_UploadCombosData, so
        /// an upload carries the intended guid only if a save-combo call came first; until then it
        /// is null. Being static, one value is shared by every browser and every page.
        /// </summary>
        public static string CombosGuid { get; set; }

        /// <summary>
        /// Guid and image-url pairs, kept in the order the page sent them.
        /// MH_InitNormalRenderPicUrlList replaces the whole list, and
        /// MH_ShowFullSceenNormalRenderPic hands it to the full-screen viewer. Duplicate guids are
        /// kept as separate entries.
        /// </summary>
        private static List<KeyValuePair<string, string>> m_lstGuidToUrl = new List<KeyValuePair<string, string>>();

        public static void NewInit()
        {
        }
        /// <summary>
        /// Must run before any page calls an MH_ function, since no names are registered with
        /// JsFuncManager until then. A second call passes every name to AddGlobalSubFunction again;
        /// what happens to a repeated name is decided inside JsFuncManager.
        /// </summary>
        public static void Init()
        {
            var curDomain = AppDomain.CurrentDomain;
            var assemblies = curDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                // This is a prefix match, so every loaded assembly whose full name begins with
                // Assembly-CSharp is scanned, including suffixed variants such as the firstpass
                // assembly.
                if (assembly.FullName.StartsWith("Assembly-CSharp"))
                {
                    var types = assembly.GetTypes();
                    foreach(var tp  in types)
                    {
                        // Only static non-public methods are collected, and from every type in the
                        // assembly, not just this class. The public OpenDefaultBrowser overload
                        // below falls outside this filter and carries no attribute.
                        var allmethods = tp.GetMethods(BindingFlags.Static | BindingFlags.NonPublic);
                        for(int i=0;i< allmethods.Length;i++)
                        {
                            if(Attribute.IsDefined(allmethods[i],typeof(FuncNameAttribute)))
                            {
                                var attributes = Attribute.GetCustomAttributes(allmethods[i]);
                                string funcName = "";
                                foreach (var attribute in attributes)
                                {
                                    // Only the first FuncNameAttribute on a method counts. The
                                    // break below runs whether or not that attribute led to a
                                    // registration, so an attribute naming another delegate type,
                                    // or one with an empty name, leaves the method unregistered.
                                    var customAttribute = attribute as FuncNameAttribute;
                                    if (null != customAttribute)
                                    {
                                        funcName = customAttribute.FuncName;
                                        if (customAttribute.FuncType == typeof(Browser.GlobalSubJsCallback) && !string.IsNullOrEmpty(funcName))
                                        {
                                            // CreateDelegate throws ArgumentException when the
                                            // method signature does not match GlobalSubJsCallback,
                                            // so every tagged method must take exactly an int
                                            // browser id and a JSONNode and return void.
                                            Browser.GlobalSubJsCallback globalCall = (Browser.GlobalSubJsCallback)Delegate.CreateDelegate(typeof(Browser.GlobalSubJsCallback), allmethods[i]);
                                            JsFuncManager.AddGlobalSubFunction(funcName, globalCall);
                                        }
                                        break;
                                    }
                                }
                                
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Finds the WebView that hosts a browser. The walk starts at the browser's parent
        /// transform and returns the first WebView component it meets going up; the browser's own
        /// GameObject is never checked. It returns null on reaching the root or an inactive
        /// ancestor, even when a WebView sits higher up, so a hidden host makes the handlers below
        /// ignore the call.
        /// </summary>
        private static MinoLix.WebPage.WebView GetDetailView(int browserId)
        {
            var domparent = Browser.GetBrowser(browserId).transform.parent;
            while (null != domparent && domparent.gameObject.activeSelf)
            {
                // If one object carries several WebView components, the first one GetComponents
                // returns is used.
                var domTransformComponent = domparent.GetComponents<MinoLix.WebPage.WebView>();
                if (domTransformComponent.Length != 0)
                {
                    return domTransformComponent[0];
                }
                else
                {
                    domparent = domparent.parent;
                }
            }

            return null;
        }

        /// <summary>
        /// Same upward walk as GetDetailView, but looking for the nearest active WebPanel. Handlers
        /// use it to tell whether a goods view sits inside a ResourceInfoWebView panel, because the
        /// nearest WebView and the nearest WebPanel can be different objects on the same chain.
        /// </summary>
        private static MinoLix.WebPage.WebPanel GetDeatailPanel(int browserId)
        {
            var views = Browser.GetBrowser(browserId).transform.parent;
            while (null != views && views.gameObject.activeSelf)
            {
                var domTransformComponent = views.GetComponents<MinoLix.WebPage.WebPanel>();
                if (domTransformComponent.Length != 0)
                {
                    return domTransformComponent[0];
                }
                else
                {
                    views = views.parent;
                }
            }

            return null;
        }


        /// <summary>
        /// MH_CreateHouseModel: only a DesignNavWebView host acts. Any other host type, or a null
        /// argument list, is ignored.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_CreateHouseModel")]
        static private void CreateHouseModel(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as DesignNavWebView != null && node != null)
            {
                (pWebView as DesignNavWebView).CreateHouseModel(node);
                return;
            }
        }

        /// <summary>
        /// MH_OpenBluePrint is accepted from three host types. The checks are separate ifs rather
        /// than an else-if chain, so a view deriving from more than one of these types would
        /// receive each matching call in turn.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OpenBluePrint")]
        static void OpenBluePrint(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as DesignNavWebView != null && node != null)
            {
                (pWebView as DesignNavWebView).OpenBluePrint(node);
            }

            if (pWebView as CustomUrlWebView != null && node != null)
            {
                (pWebView as CustomUrlWebView).OpenBluePrint(node);
            }

            if ((pWebView as UserCenterWebView) != null && (node != null))
            {
                (pWebView as UserCenterWebView).OpenBluePrint(node);
            }
        }

        /// <summary>
        /// MH_OpenHouseModel mirrors MH_OpenBluePrint: the same three host types are tested
        /// independently, and each receives the argument list unchanged.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OpenHouseModel")]
        static void OpenHouseModel(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as DesignNavWebView != null && node != null)
            {
                (pWebView as DesignNavWebView).OpenHouseModel(node);
            }

            if (pWebView as CustomUrlWebView != null && node != null)
            {
                (pWebView as CustomUrlWebView).OpenHouseModel(node);
            }

            if ((pWebView as UserCenterWebView) != null && (node != null))
            {
                (pWebView as UserCenterWebView).OpenHouseModel(node);
            }

            
        }

        /// <summary>
        /// MH_OpenDefaultBrowser only requires the calling browser to sit under an active WebView
        /// or an active WebPanel. The host type is not checked, and the node goes straight to the
        /// public overload.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OpenDefaultBrowser")]
        static void OpenDefaultBrowser(int browserId, JSONNode node)
        {
            WebView pWebView  = GetDetailView(browserId);
            WebPanel pWebPanel = GetDeatailPanel(browserId);
            if (null == pWebView && null == pWebPanel)
            {
                return;
            }
            OpenDefaultBrowser(node);
        }
        /// <summary>
        /// Reads the url from the first argument and hands it to the WebBrowser singleton. It can
        /// be called from C# without a browser id. It has no count or null check, so callers must
        /// pass a node with at least one element.
        /// </summary>
        public static void OpenDefaultBrowser(JSONNode node)
        {
            var Url = node[0].Value.ToString();
            Sington <WebBrowser>.Instance().Open(Url);
        }

        /// <summary>
        /// MH_OpenUserCenter is handled only when the host is a DesignNavWebView; every other
        /// page's call is dropped.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OpenUserCenter")]
        static void OpenUserCenter(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as DesignNavWebView != null && node != null)
            {
                (pWebView as DesignNavWebView).OpenUserCenter(node);
                return;
            }
        }

        /// <summary>
        /// MH_OpenCustomUrlWebView does no host lookup, so any browser may call it. Arguments are
        /// positional, [url, title, width, height, showPanel], and only the url is required.
        /// Missing trailing arguments keep the defaults: an empty title, a 1200 by 780 size and a
        /// hidden operation panel. For example, width "900", height "600" and flag "1" give a 900
        /// by 600 page with the panel shown. Three arguments with width "900" give 900 by 780.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OpenCustomUrlWebView")]
        static void OpenCustomUrlWebView(int browserId, JSONNode node)
        {
            var url = node[0].Value.ToString();
            var title = "";
            if (node.Count >= 2)
            {
                title = node[1].Value.ToString();
            }

            float width = 1200;
            float height = 780;

            if (node.Count >= 3)
            {
                // float.Parse throws FormatException on non-numeric text and follows the current
                // culture's decimal separator, so the page should send plain numbers.
                width = float.Parse(node[2].Value.ToString());
            }

            if (node.Count >= 4)
            {
                height = float.Parse(node[3].Value.ToString());
            }

            Vector2 vSize = new Vector2(width, height);

            bool bShowOpePanel = false;

            if (node.Count >= 5)
            {
                // Only the exact string "1" shows the panel; any other value, including "true",
                // leaves it hidden.
                bShowOpePanel = node[4].Value.ToString().Equals("1");
            }


            OpenCustomUrlWebView(url, title, bShowOpePanel, vSize);
        }

        /// <summary>
        /// Configures the single CustomUrlWebView obtained from UIController and then displays it.
        /// Url, size, title and panel visibility are all set before MarkDirty and
        /// ShowCustomUrlWebView, so the view is flagged and shown only once it already holds the
        /// new settings.
        /// </summary>
        static void OpenCustomUrlWebView(string url, string title, bool bShowOpePanel, Vector2 vSize)
        {
            CustomUrlWebView cw = Sington<UIController>.Instance().GetView<CustomUrlWebView>();

            cw.PageInfo.CurrentUrl = url;
            cw.PageInfo.PageSize = vSize;

            cw.SetTitle(title);

            cw.SetOperationPanelVisible(bShowOpePanel);

            cw.MarkDirty();

            Sington<UIHelper>.Instance().ShowCustomUrlWebView(true);

        }

        /// <summary>
        /// MH_ClickResItem routes by host type. For a goods view, the nearest enclosing panel
        /// decides the method: inside a ResourceInfoWebView the sub-view variant handles the click,
        /// otherwise the main list does. Drop-ceiling preview and wall-face panel hosts are then
        /// tested separately.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickResItem")]
        static void ClickResItem(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as GoodsWebView != null && node != null)
            {
                var pWebPanel = GetDeatailPanel(browserId);
                var goodsWebVie = (pWebView as GoodsWebView);
                if ((pWebPanel as ResourceInfoWebView) != null)
                {
                    goodsWebVie.ClickSubViewResItem(node);
                }
                else
                {
                    goodsWebVie.ClickResItem(node);
                }

            }

            if (pWebView as DropCeilPreviewWebView != null && node != null)
            {
                (pWebView as DropCeilPreviewWebView).ClickResItem(node);
            }

            if (pWebView as WallFaceLeftPanelWebView != null && node != null)
            {
                (pWebView as WallFaceLeftPanelWebView).OnClickResItem(node);
            }
        }
		
		/// <summary>
		/// MH_ClickGoodsItem reaches only a GoodsWebView host; the early return ends the handler
		/// once that call is made.
		/// </summary>
		[FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickGoodsItem")]
        static void ClickGoodsItem(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.GoodsWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.GoodsWebView).ClickGoodsItem(node);
                return;
            }
        }

        /// <summary>
        /// MH_DownloadObjGroupItem is forwarded only to a GoodsWebView host; other hosts and a null
        /// argument list are ignored.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_DownloadObjGroupItem")]
        static void DownloadObjGroupItem(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.GoodsWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.GoodsWebView).DownloadObjGroupItem(node);
                return;
            }
        }

        /// <summary>
        /// MH_PlaceObjGroupItem follows the same goods-only rule as the download call above, with
        /// the same argument list passed through.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_PlaceObjGroupItem")]
        static void PlaceObjGroupItem(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.GoodsWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.GoodsWebView).PlaceObjGroupItem(node);
                return;
            }
        }
        
        /// <summary>
        /// MH_UpdateObjGroupInfo is likewise handled only by a GoodsWebView host.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateObjGroupInfo")]
        static void UpdateObjGroupInfo(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.GoodsWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.GoodsWebView).UpdateObjGroupInfo(node);
                return;
            }
        }

        /// <summary>
        /// MH_UpdateResInfo uses the same routing as MH_ClickResItem. A goods view splits on
        /// whether a ResourceInfoWebView panel encloses it, and the two other host types are tested
        /// independently afterwards.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateResInfo")]
        static void UpdateResInfo(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as GoodsWebView != null && node != null)
            {
                GoodsWebView goodsWebView = (pWebView as GoodsWebView);
                var pWebPanel = GetDeatailPanel(browserId);
                if ((pWebPanel as ResourceInfoWebView) != null)
                {
                    goodsWebView.UpdateSubViewResInfo(node);
                }
                else
                {
                    goodsWebView.UpdateResInfo(node);
                }
            }

            if (pWebView as DropCeilPreviewWebView != null && node != null)
            {
                (pWebView as DropCeilPreviewWebView).UpdateResInfo(node);
            }

            if (pWebView as WallFaceLeftPanelWebView != null && node != null)
            {
                (pWebView as WallFaceLeftPanelWebView).UpdateResInfo(node);
            }
        }

        /// <summary>
        /// MH_UpdateGoodsInfo reaches only a GoodsWebView host.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateGoodsInfo")]
        static void UpdateGoodsInfo(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.GoodsWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.GoodsWebView).UpdateGoodsInfo(node);
                return;
            }
        }

        /// <summary>
        /// MH_ShowBigImg is accepted from four host types, each tested with its own if, so the
        /// first match does not stop the later checks.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ShowBigImg")]
        static void ShowBigImg(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            if (pWebView as GoodsWebView != null && node != null)
            {
                (pWebView as GoodsWebView).ShowBigImg(node);
            }
            if (pWebView as MinoLix.WebPage.DropCeilPreviewWebView != null && node != null)
            {
                (pWebView as MinoLix.WebPage.DropCeilPreviewWebView).ShowBigImg(node);
            }

            if (pWebView as MinoLix.WebPage.FloorTileWebView != null && node != null)
            {
                (pWebView as MinoLix.WebPage.FloorTileWebView).ShowBigImg(node);
            }

            if (pWebView as MinoLix.WebPage.WallFaceLeftPanelWebView != null && node != null)
            {
                (pWebView as MinoLix.WebPage.WallFaceLeftPanelWebView).ShowBigImg(node);
            }
        }

        /// <summary>
        /// MH_HideBigImg checks the same four host types as MH_ShowBigImg, so any page that can
        /// open a big image through this path can also close it.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_HideBigImg")]
        static void HideBigImg(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            if (pWebView as GoodsWebView != null && node != null)
            {
                (pWebView as GoodsWebView).HideBigImg(node);
            }

            if (pWebView as DropCeilPreviewWebView != null && node != null)
            {
                (pWebView as DropCeilPreviewWebView).HideBigImg(node);
            }

            if (pWebView as MinoLix.WebPage.FloorTileWebView != null && node != null)
            {
                (pWebView as MinoLix.WebPage.FloorTileWebView).HideBigImg(node);
            }

            if (pWebView as MinoLix.WebPage.WallFaceLeftPanelWebView != null && node != null)
            {
                (pWebView as MinoLix.WebPage.WallFaceLeftPanelWebView).HideBigImg(node);
            }
        }

        /// <summary>
        /// MH_ShowGoodsDetail reaches only a GoodsWebView host.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ShowGoodsDetail")]
        static private void ShowGoodsDetail(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            if (pWebView as GoodsWebView != null && node != null)
            {
                (pWebView as GoodsWebView).ShowGoodsDetail(node);
                return;
            } 
        }

        /// <summary>
        /// MH_ClickSelfDefineBtn and the two cupboard handlers after it act only when the host is a
        /// CupboardWebView.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickSelfDefineBtn")]
        static void ClickSelfDefineBtn(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            if (pWebView as CupboardWebView != null && node != null)
            {
                (pWebView as CupboardWebView).ClickSelfDefineBtn(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickCupboardItem")]
        static void ClickCupboardItem(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            if (pWebView as CupboardWebView != null && node != null)
            {
                (pWebView as CupboardWebView).ClickCupboardItem(node);
                return;
            }
        }

        /// <summary>
        /// The JavaScript name MH_UpdateCupResInfo maps to the C# method UpdateGroupInfo, which
        /// calls CupboardWebView.UpdateGroupInfo. Pages must use the JavaScript name, since that is
        /// the one Init registers.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateCupResInfo")]
        static void UpdateGroupInfo(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            if (pWebView as CupboardWebView != null && node != null)
            {
                (pWebView as CupboardWebView).UpdateGroupInfo(node);
                return;
            }
        }

        /// <summary>
        /// The host lookup here only gates the call: any active WebView host passes. The arguments
        /// then go unchecked to the OneKeyVROperation singleton, including a null node.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OneKeyVR")]
        static private void OneKeyVR(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            Sington<OneKeyVROperation>.Instance().OneKeyVR(node);
        }

        /// <summary>
        /// MH_OneKeyVR_Roam applies the same gate as MH_OneKeyVR and sends the arguments to the
        /// roaming variant on the same singleton.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OneKeyVR_Roam")]
        static private void OneKeyVRRoam(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            Sington<OneKeyVROperation>.Instance().OneKeyVRRoam(node);
        }

        /// <summary>
        /// MH_OnClickShowNormalPic and MH_OnClickShowPanoramaPic both reuse the custom url handler,
        /// so they take the same [url, title, width, height, showPanel] arguments and skip the host
        /// check.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OnClickShowNormalPic")]
        static private void ShowNormalPic(int browserId, JSONNode node)
        {
            OpenCustomUrlWebView(browserId, node);            
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OnClickShowPanoramaPic")]
        static private void ShowPanoramaPic(int browserId, JSONNode node)
        {
             OpenCustomUrlWebView(browserId, node);
        }

        /// <summary>
        /// MH_ClickDrawLine and the other line, rectangle and circle draw calls below act on a
        /// DropCeilWebView host; only the rectangle call also accepts a floor tile host.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawLine")]
        static private void ClickDrawLine(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as DropCeilWebView) != null && (node != null))
            {
                (pWebView as DropCeilWebView).ClickDrawLine(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawLineLamp")]
        static private void ClickDrawLineLamp(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as DropCeilWebView) != null && (node != null))
            {
                (pWebView as DropCeilWebView).ClickDrawLineLamp(node);
                return;
            }
        }

        /// <summary>
        /// MH_ClickDrawRect tests both host types with separate ifs, so a drop-ceiling page and a
        /// floor-tile page share this one JavaScript name.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawRect")]
        static private void ClickDrawRect(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as DropCeilWebView) != null && (node != null))
            {
                (pWebView as DropCeilWebView).ClickDrawRect(node);
            }

            if ((pWebView as MinoLix.WebPage.FloorTileWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.FloorTileWebView).ClickDrawRect(node);
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawRectLamp")]
        static private void ClickDrawRectLamp(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as DropCeilWebView) != null && (node != null))
            {
                (pWebView as DropCeilWebView).ClickDrawRectLamp(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawCircle")]
        static private void ClickDrawCircle(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as DropCeilWebView) != null && (node != null))
            {
                (pWebView as DropCeilWebView).ClickDrawCircle(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawCircleLamp")]
        static private void ClickDrawCircleLamp(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as DropCeilWebView) != null && (node != null))
            {
                (pWebView as DropCeilWebView).ClickDrawCircleLamp(node);
                return;
            }
        }

        /// <summary>
        /// MH_ClickFastMat maps to ClickMatItem on a FastMatWebView host, and MH_UpdateFastMat
        /// below targets the same host type.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickFastMat")]
        static private void ClickMatItem(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as FastMatWebView) != null && (node != null))
            {
                (pWebView as FastMatWebView).ClickMatItem(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateFastMat")]
        static private void UpdateFastMat(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as FastMatWebView) != null && (node != null))
            {
                (pWebView as FastMatWebView).UpdateFastMat(node);
                return;
            }
        }

        /// <summary>
        /// MH_ClickCustomDesign and the next three floor handlers act only on a FloorTileWebView
        /// host.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickCustomDesign")]
        static private void ClickCustomDesign(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.FloorTileWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.FloorTileWebView).ClickCustomDesign(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateFloorResInfo")]
        static private void UpdateFloorResInfo(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.FloorTileWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.FloorTileWebView).UpdateFloorResInfo(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickFloorItems")]
        static private void ClickFloorItems(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.FloorTileWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.FloorTileWebView).ClickFloorItems(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickWavelineMatItem")]
        static private void ClickWavelineMatItem(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.FloorTileWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.FloorTileWebView).ClickWavelineMatItem(node);
                return;
            }
        }

        /// <summary>
        /// MH_ChangeHouseModel maps to ReplaceHouseModel on a HouseModelWebView host.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ChangeHouseModel")]
        static private void ReplaceHouseModel(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.HouseModelWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.HouseModelWebView).ReplaceHouseModel(node);
                return;
            }
        }

        /// <summary>
        /// MH_ShowSaveCombo stores the combo guid for a later MH_UploadCombosData call, hides the
        /// combos manage view, then opens the combos view. If the current house has no file guid
        /// yet, the view opens only from the callback passed to SaveIn3DState, after that save
        /// step; otherwise it opens at once.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ShowSaveCombo")]
        static private void ShowSaveCombo(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            // The guid is stored before either branch runs, so it is already set by the time the
            // deferred view can call back for an upload.
            CombosGuid = node[0].Value.ToString();

            Sington<UIHelper>.Instance().ShowModelCombosManageWebView(false);
            // A null or empty m_strFileGuid is treated as a house that has not been saved yet.
            if (string.IsNullOrEmpty(Sington<House>.Instance().HouseInfos.m_strFileGuid))
            {
                Action action = () =>
                {
                    Sington<UIHelper>.Instance().ShowModelCombosWebView(true);
                };

                Sington<UIController>.Instance().GetView<Edit3DView>().SaveIn3DState(new Game.States.StateCallBackFunc(action));  
            }
            else
            {
                Sington<UIHelper>.Instance().ShowModelCombosWebView(true);
            }
           
        }

        /// <summary>
        /// MH_CombosCancelBtn closes the general web view. Because of the explicit cast, a host of
        /// another WebView type throws InvalidCastException instead of returning quietly; only a
        /// null lookup takes the early return.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_CombosCancelBtn")]
        static private void ClickCombosCancelBtn(int browserId, JSONNode node)
        {
            GeneralWebView pWebView = (GeneralWebView)GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            Sington<UIHelper>.Instance().ShowGeneralWebView(false, "", ""); 
        }

        /// <summary>
        /// MH_HideSaveCombo closes the general web view in the same way as the cancel handler, with
        /// the same cast rule, so both buttons leave the UI in the same state.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_HideSaveCombo")]
        static private void ClickCombosSaveBtn(int browserId, JSONNode node)
        {           
            GeneralWebView pWebView = (GeneralWebView)GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }      
            Sington<UIHelper>.Instance().ShowGeneralWebView(false, "", "");
            
        }

        /// <summary>
        /// MH_GotoRender hides the general web view first and then starts the render on the
        /// Edit3DView, so the render step begins with that web view already closed.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_GotoRender")]
        static private void ClickGoRenderBtn(int browserId, JSONNode node)
        {
          
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            Sington<UIHelper>.Instance().ShowGeneralWebView(false, "", "");
            Sington<UIController>.Instance().GetView<Edit3DView>().GotoHrayRender();
        }

        /// <summary>
        /// MH_UploadCombosData does no host check and ignores its arguments. It serialises a
        /// ModelCombos built around the stored CombosGuid and passes the JSON text back to the same
        /// browser through its editorClient_setComboExt JavaScript function, so the page that asked
        /// receives the answer.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UploadCombosData")]
        static private void UploadCombosData(int browserId, JSONNode node)
        {          
            var comboInfo = new ModelCombos { CombosGuid = CombosGuid };
            var sJsonData = comboInfo.GetModelCombosJson().ToJson();

            Browser.GetBrowser(browserId).CallFunction("editorClient_setComboExt", sJsonData);
        }

        /// <summary>
        /// MH_DownloadNormalRenderPic expects exactly two arguments, [guid, imageUrl]. Any other
        /// count is ignored without a message.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_DownloadNormalRenderPic")]
        static private void DownloadNormalRenderPic(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (2 == node.Count)
            {
                string guid = node[0].Value.ToString();
                string imgurl = node[1].Value.ToString();
                DownloadImg(guid, imgurl);
            }
        }

        /// <summary>
        /// Saves a render picture for the user and reuses a local copy when there is one. The guid
        /// is looked up in the ScreenShotInfo table. If a row exists and its file is on disk, the
        /// save dialog opens immediately and the file is copied. Otherwise the image is downloaded
        /// to a fresh screenshot path, and the dialog opens from the download event.
        /// </summary>
        static void DownloadImg(string guid, string imgUrl)
        {
            ScreenShotInfo screenShotInfo = new ScreenShotInfo();
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields.Add("Guid", guid);
            ScreenShotInfo back_screenShotInfo = Sington<DatabaseHelper>.Instance().SelectDataOne<ScreenShotInfo>(
                                screenShotInfo.GetTableName(), fields);
            // Both conditions must hold. A row whose file has been removed falls through to a new
            // download, which records the new path for that guid.
            if (null != back_screenShotInfo && File.Exists(back_screenShotInfo.File))
            {
                string dir = null;

                var dialogRes = StaticFuncs.DisplaySaveDialog(PcWindowsSetting.ParentHandle, "保存为", "", "",
                    "jpg", "图片文件(*.jpg *.png)| *.jpg; *.png||", ref dir);

                // A zero dialog result counts as cancel; the directory check that follows covers a
                // dialog that was confirmed but returned no path.
                if (0 == dialogRes)
                {
                    return;
                }
                if (string.IsNullOrEmpty(dir))
                {
                    return;
                }
                EmFile.Copy(back_screenShotInfo.File, dir);
                return;

            }

            // Each download is named with a new random guid, so repeated downloads never overwrite
            // an earlier file.
            string newfilename = Sington<UserHelper>.Instance().GetScreenShotPath(System.Guid.NewGuid()+".jpg");

            var ev = new RenderPicDownLoadEvent(newfilename);

            // The listener is registered before the download starts, with the same event object
            // that is handed to ImgDownload. The event carries the target path, which
            // ShowFileDialog reads back.
            Sington<EventDispatcher>.Instance().RegistEventListener(ev, ShowFileDialog);

            ImageDownload.ImgDownload(imgUrl, newfilename, 0, ev);

            // The table row is written right after the download is started, not when it finishes.
            // A repeat request that arrives before the file is on disk finds no file and downloads
            // again.
            screenShotInfo.Guid = guid;
            screenShotInfo.File = newfilename;

            Sington<DatabaseHelper>.Instance().ScreenShotDataOne(screenShotInfo);


        }


        /// <summary>
        /// Event handler for a finished render-picture download. It shows the save dialog and
        /// copies the downloaded file from the path carried by the event. It requires the event to
        /// be a RenderPicDownLoadEvent, and it applies the same cancel and empty-path checks as the
        /// cached branch.
        /// </summary>
        static void ShowFileDialog(EventBase eb)
        {
            string dir = null;

            var dialogRes = StaticFuncs.DisplaySaveDialog(PcWindowsSetting.ParentHandle, "保存为", "", "",
              "jpg", "图片文件(*.jpg*.png)|*.jpg;*.png||", ref dir);
            if (0 == dialogRes)
            {
                return;
            }
            if (string.IsNullOrEmpty(dir))
            {
                return;
            }

            EmFile.Copy((eb as RenderPicDownLoadEvent).ImgPath, dir);
        }

        /// <summary>
        /// MH_InitNormalRenderPicUrlList replaces the shared guid-to-url list. The first argument
        /// is a JSON string holding an array of two-element arrays, parsed with LitJson. For
        /// example, [["a","u1"],["b"],["c","u3"]] yields two pairs, (a,u1) and (c,u3), because the
        /// middle entry has only one element.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_InitNormalRenderPicUrlList")]
        static private void InitNormalRenderPicUrlList(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            // With no arguments the previous list is left as it was. With an argument the list is
            // cleared before parsing, so text that fails to parse leaves it empty.
            if (node.Count > 0)
            {
                m_lstGuidToUrl.Clear();
                var Arr = LitJson.JsonMapper.ToObject(node[0].Value.ToString());
                for(int i=0;i<Arr.Count;i++)
                {
                    JsonData jd = Arr[i];
                    if(jd.Count==2)
                    {
                        string guid = jd[0].ToString();
                        string imgurl = jd[1].ToString();

                        KeyValuePair<string, string> kp = new KeyValuePair<string, string>(guid, imgurl);
                        m_lstGuidToUrl.Add(kp);
                    }
                }
            }
        }

        /// <summary>
        /// MH_ShowFullSceenNormalRenderPic opens the full-screen viewer at the guid given as the
        /// first argument. It does nothing until a list call has filled the shared list, and
        /// nothing checks that the start guid appears in that list.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ShowFullSceenNormalRenderPic")]
        static private void ShowFullSceenNormalRenderPic(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView || null == node)
            {
                return;
            }

            if (node.Count > 0)
            {
                
                var guid = node[0].Value.ToString();               
                if(m_lstGuidToUrl.Count>0)
                {
                    // The list is passed to the viewer before the start guid, and the viewer is
                    // shown last, so it has both when it appears.
                    FullScreenImgCheckView fsic = Sington<UIController>.Instance().GetView<FullScreenImgCheckView>();
                    fsic.InitGuidToUrlList(m_lstGuidToUrl);
                    fsic.InitStartPicGuid(guid);
                    Sington<UIHelper>.Instance().ShowFullScreenImgCheckView(true);
                }                
            }
        }

        /// <summary>
        /// MH_ClickClose is handled by two kinds of host. A render price view closes itself. For a
        /// goods view, the close goes to the enclosing panel only when that panel is a
        /// ResourceInfoWebView; a goods view outside such a panel ignores it.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickClose")]
        static private void ClickClose(int browserId, JSONNode node)
        {

            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as RenderPriceWebView != null && node != null)
            {
                (pWebView as RenderPriceWebView).OnClickClose(node);
            }

            if ((pWebView as GoodsWebView) != null && (node != null))
            {
                var pWebPanel = GetDeatailPanel(browserId);
                if ((pWebPanel as ResourceInfoWebView) != null)
                {
                    (pWebPanel as ResourceInfoWebView).OnClickClose(node);
                }
            }
        }

        /// <summary>
        /// MH_ClickRender and MH_ClickRecharge below act only on a RenderPriceWebView host and pass
        /// the argument list through unchanged.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickRender")]
        static private void ClickRender(int browserId, JSONNode node)
        {

            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as RenderPriceWebView != null && node != null)
            {
                (pWebView as RenderPriceWebView).OnClickRender(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickRecharge")]
        static private void ClickRecharge(int browserId, JSONNode node)
        {

            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as RenderPriceWebView != null && node != null)
            {
                (pWebView as RenderPriceWebView).OnClickRecharge(node);
                return;
            }
        }

        /// <summary>
        /// MH_SetLightSetting and MH_SetSunSetting both require the light setting view as host. The
        /// as test guarantees that the explicit cast which follows succeeds.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_SetLightSetting")]
        static private void SetLightSetting(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as VrayLightSettingWebView != null && node != null)
            {
                VrayLightSettingWebView vl = (VrayLightSettingWebView)pWebView;
                vl.SetLightSetting(node);
                return;
            }
        }

        /// <summary>
        /// Sun settings go to the same light setting view as the light call above, through its own
        /// method.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_SetSunSetting")]
        static private void SetSunSetting(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as VrayLightSettingWebView != null && node != null)
            {
                VrayLightSettingWebView vl = (VrayLightSettingWebView)pWebView;
                vl.SetSunSetting(node);
                return;
            }
        }
        //MH_SetRendingSetting
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_SetRendingSetting")]
        static private void SetRendingSetting(int browserId, JSONNode node)
        {
            // Rendering settings go to a different view type from the light and sun handlers
            // above, so the two settings pages do not share these calls.
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as VrayRendingSettingWebView != null && node != null)
            {
                VrayRendingSettingWebView vl = (VrayRendingSettingWebView)pWebView;
                vl.SetRendingSetting(node);
                return;
            }
        }

        /// <summary>
        /// MH_OnClickOK closes the rendering settings UI through CloseUIFromWeb, and
        /// MH_OnClickDefault below resets it. Both act only on the rendering settings host, so an
        /// OK button on any other page does nothing here.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OnClickOK")]
        static private void OnClickOK(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as VrayRendingSettingWebView != null && node != null)
            {
                VrayRendingSettingWebView vl = (VrayRendingSettingWebView)pWebView;
                vl.CloseUIFromWeb(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OnClickDefault")]
        static private void OnClickDefault(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if (pWebView as VrayRendingSettingWebView != null && node != null)
            {
                VrayRendingSettingWebView vl = (VrayRendingSettingWebView)pWebView;
                vl.ResetFromWeb(node);
                return;
            }
        }

        /// <summary>
        /// MH_ClickDrawLineBtn and the rectangle and waist-line buttons below act only on a
        /// WallFaceLeftPanelWebView host, each reaching its own OnClick method.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawLineBtn")]
        static private void ClickDrawLineBtn(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            if (pWebView as WallFaceLeftPanelWebView != null && node != null)
            {
                (pWebView as WallFaceLeftPanelWebView).OnClickDrawLineBtn(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawRectBtn")]
        static private void ClickDrawRectBtn(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            if (pWebView as WallFaceLeftPanelWebView != null && node != null)
            {
                (pWebView as WallFaceLeftPanelWebView).OnClickDrawRectBtn(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDrawWaistLineBtn")]
        static private void ClickDrawWaistLineBtn(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            if (pWebView as WallFaceLeftPanelWebView != null && node != null)
            {
                (pWebView as WallFaceLeftPanelWebView).OnClickDrawWaistLineBtn(node);
                return;
            }
        }

        /// <summary>
        /// MH_ClickWindoorItem and MH_UpdateWindoorInfo call the generically named ClickResItem and
        /// UpdateResInfo on WindoorWebView under their own JavaScript names; MH_ClickResItem above
        /// does not test for this host type.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickWindoorItem")]
        static private void ClickWindoorItem(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.WindoorWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.WindoorWebView).ClickResItem(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateWindoorInfo")]
        static private void UpdateWindoorInfo(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.WindoorWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.WindoorWebView).UpdateResInfo(node);
                return;
            }
        }

        /// <summary>
        /// MH_SetToken reaches only the WxLoginWebView host; from any other page the token
        /// arguments are dropped.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_SetToken")]
        static private void SetToken(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.WxLoginWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.WxLoginWebView).SetToken(node);
                return;
            }
        }

        /// <summary>
        /// MH_ClickOpenBtn and the delete, delete-all, ignore and send-data calls below act only on
        /// an AutoSaveWebView host.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickOpenBtn")]
        static private void ClickOpenBtn(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.AutoSaveWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.AutoSaveWebView).ClickOpenBtn(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDeleteBtn")]
        static private void ClickDeleteBtn(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.AutoSaveWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.AutoSaveWebView).ClickDeleteBtn(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickDeleteAllBtn")]
        static private void ClickDeleteAllBtn(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.AutoSaveWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.AutoSaveWebView).ClickDeleteAllBtn(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickIgnoreBtn")]
        static private void ClickIgnoreBtn(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.AutoSaveWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.AutoSaveWebView).ClickIgnoreBtn(node);
                return;
            }
        }

        /// <summary>
        /// MH_sendDataToMH goes to the AutoSaveWebView's SendData; despite the generic name, no
        /// other host type handles it.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_sendDataToMH")]
        static private void SendData(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.AutoSaveWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.AutoSaveWebView).SendData(node);
                return;
            }
        }

        /// <summary>
        /// Unlike most handlers here, the two host checks form an else-if chain, so at most one
        /// commit runs. An ObjectGroupUploadWebView takes CommitObjGroup, and the light object
        /// group upload view takes Commit.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_Commit")]
        static private void Commit(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.ObjectGroupUploadWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.ObjectGroupUploadWebView).CommitObjGroup(node);
                return;
            }
            else if ((pWebView as MinoLix.WebPage.EmLightObjGroupUploadWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.EmLightObjGroupUploadWebView).Commit(node);
                return;
            }
        }

        /// <summary>
        /// MH_Cancel uses the same else-if split as MH_Commit, and both upload view types cancel
        /// through their CancelUpload method.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_Cancel")]
        static private void Cancel(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.ObjectGroupUploadWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.ObjectGroupUploadWebView).CancelUpload(node);
                return;
            }
            else if ((pWebView as MinoLix.WebPage.EmLightObjGroupUploadWebView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.EmLightObjGroupUploadWebView).CancelUpload(node);
                return;
            }
        }

        /// <summary>
        /// MH_ClickCupItems and MH_UpdateCupItems act on a CupboardReplaceView host, a different
        /// type from the CupboardWebView handled by the cupboard calls above.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickCupItems")]
        static private void ClickCupItems(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.CupboardReplaceView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.CupboardReplaceView).ClickCupItems(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_UpdateCupItems")]
        static private void UpdateCupItems(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as MinoLix.WebPage.CupboardReplaceView) != null && (node != null))
            {
                (pWebView as MinoLix.WebPage.CupboardReplaceView).UpdateCupItems(node);
                return;
            }
        }

        /// <summary>
        /// MH_Reload is passed to whatever WebView hosts the browser, with no type test and no null
        /// check on the node, so every WebView subtype receives it.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_Reload")]
        static private void Reload(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            pWebView.Reload(node);
        }

        /// <summary>
        /// MH_ClickRedirectGoodsView acts only for a goods view inside a ResourceInfoWebView panel,
        /// and the call goes to the panel rather than to the goods view.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_ClickRedirectGoodsView")]
        static private void OnClickRedirectGoodsWebView(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }
            if ((pWebView as MinoLix.WebPage.GoodsWebView) != null && (node != null))
            {
                var pWebPanel = GetDeatailPanel(browserId);
                if ((pWebPanel as ResourceInfoWebView) != null)
                {
                    (pWebPanel as ResourceInfoWebView).OnClickRedirectGoodsWebView(node);
                }
            }
        }
        
        /// <summary>
        /// MH_OnClickExport and the two export handlers after it act only on an Export3DmaxWebView
        /// host.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_OnClickExport")]
        static private void OnClickExport(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as Export3DmaxWebView) != null && (node != null))
            {
                (pWebView as Export3DmaxWebView).OnClickExport(node);
                return;
            }
        }

        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_GetExportTaskState")]
        static private void GetExportTaskState(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as Export3DmaxWebView) != null && (node != null))
            {
                (pWebView as Export3DmaxWebView).GetExportTaskState(node);
                return;
            }
        }

        /// <summary>
        /// MH_GotoHrayRender from the export page goes through the export view. It is a separate
        /// path from MH_GotoRender above, which drives Edit3DView directly once any host is found.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_GotoHrayRender")]
        static private void GotoHrayRender(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as Export3DmaxWebView) != null && (node != null))
            {
                (pWebView as Export3DmaxWebView).GotoHrayRender(node); 
                return;
            }
        }

        /// <summary>
        /// MH_LightGroupItem maps to ClickLightGroupItem and reaches only an
        /// EmLightGroupListWebView host.
        /// </summary>
        [FuncName(typeof(Browser.GlobalSubJsCallback), "MH_LightGroupItem")]
        static private void ClickLightGroupItem(int browserId, JSONNode node)
        {
            WebView pWebView = GetDetailView(browserId);
            if (null == pWebView)
            {
                return;
            }

            if ((pWebView as EmLightGroupListWebView) != null && (node != null))
            {
                (pWebView as EmLightGroupListWebView).ClickLightGroupItem(node);
                return;
            }
        }
    }
}
